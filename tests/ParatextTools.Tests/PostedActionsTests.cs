/*
 * Opens tool windows from the running main window after the project has been opened through the
 * Open dialog. Each window finishes its set-up with work posted to the UI thread. Each test passes
 * RunMainWindow a list of steps: a step that clicks a menu item, then a step that looks for the
 * window's result and returns true only once that result has appeared. The values it finds are
 * copied to locals and asserted after the main window has closed.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using NUnit.Framework;
using Paratext;
using Paratext.ParallelPassages;
using static ParatextTools.Tests.WindowSteps;

namespace ParatextTools.Tests
{
	/// <summary>Windows that finish their set-up with work posted to the UI thread (ProgressUtils.InvokeLaterOnUIThread),
	/// opened in the main window's message loop as the program runs it, after a modal dialog has closed</summary>
	[TestFixture]
	public class PostedActionsTests
	{
		[Test]
		public void BiblicalTermsWindowOpenedAfterADialogListsTheChaptersTerms()
		{
			DataGridView grid = null;
			List<string> terms = null;
			RunMainWindow(OpenProjectThroughTheOpenDialog,
				main =>
				{
					ClickMenuItem(main.Windows.ParatextWindows.OfType<TextForm>().Single(), "biblicalTermsToolStripMenuItem");	// Tools > Biblical terms
					return true;
				},
				main =>
				{
					// The grid is looked up only until it is first found and then reused;
					// SingleOrDefault gives null while no window has a btGrid, and throws if more
					// than one does.
					grid = grid ?? main.Windows.ParatextWindows.SelectMany(w => w.Controls.Find("btGrid", true)).OfType<DataGridView>().SingleOrDefault();
					terms = grid?.Rows.Cast<DataGridViewRow>().SelectMany(r => r.Cells.Cast<DataGridViewCell>().Select(c => c.FormattedValue as string)).ToList();
					// An empty or missing grid gives false, so the step reports success only once
					// the grid holds formatted text.
					return terms?.Count > 0;
				});

			Assert.That(terms, Does.Contain("Ἰησοῦς").And.Contain("βασιλεύς"));
		}

		[Test]
		public void ParallelPassagesFromTheToolbarListThePassagesAtFirstOpening()
		{
			string status = null;
			RunMainWindow(OpenProjectThroughTheOpenDialog,
				main =>
				{
					ClickMenuItem(main, "uiParallelPassagesButton");
					return true;
				},
				main =>
				{
					ParallelPassagesTool window = main.Windows.ParatextWindows.OfType<ParallelPassagesTool>().SingleOrDefault();
					// Every part uses null-propagation, so the step yields null while the window
					// does not yet exist.
					status = ((StatusStrip)window?.Controls.Find("statusStrip1", true).Single())?.Items[0].Text;
					// The status reads "sets of parallels" only once the passages have been
					// counted; earlier text makes the step report false.
					return status?.Contains("sets of parallels") == true;
				});

			Assert.That(status, Does.Match(Project + @": .*; \d+ sets of parallels"));
		}
	}
}
