/*
 * Holds the fixture's window helpers and tests of the terms windows. UseMessageLoop prepares the
 * UI thread. Run shows a form with Application.Run, runs the given steps on a 500 ms timer and
 * closes the form after the last one. The tests restore the Biblical Terms or renderings window
 * from a memento. They check the terms listed for a chapter, that a cancelled copy of all terms
 * leaves My Biblical Terms empty, and that a rendering typed in the edit dialog is saved to the
 * project's renderings file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using NUnit.Framework;
using Paratext.Base.ParatextWindows;
using Paratext.Data;
using Paratext.Data.Terms;
using Paratext.Data.Terms.Filters;
using Paratext.Terms;
using Paratext.Terms.Internal;
using Paratext.Terms.Internal.UI;
using PtxUtils.Progress;
using PtxUtils.UI.Progress;
using SIL.Scripture;

namespace ParatextTerms.Tests
{
	/// <summary>The Biblical Terms window and the renderings window, restored from their mementos as a layout does.</summary>
	[Apartment(ApartmentState.STA)] // one UI thread for the fixture's windows
	public partial class TermRenderingsToolTests
	{
		/// <summary>Work the windows leave for later runs in the message loop, as in the program.</summary>
		private static void UseMessageLoop()
		{
			// Both are set on the test's thread before any form is made;
			// ProgressUtils.Implementation is global and stays set for later tests.
			SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
			ProgressUtils.Implementation = new ProgressUtilsImpl();
		}

		/// <summary>Shows the window in a message loop and runs the steps one by one, half a second apart; then closes it.</summary>
		private static void Run(Form form, params Action[] steps)
		{
			// The tick handler captures step, so each tick runs one step and the tick after the
			// last closes the form: two steps take three ticks, about 1.5 seconds.
			int step = 0;
			var timer = new System.Windows.Forms.Timer { Interval = 500 };
			timer.Tick += (s, e) =>
			{
				if (step < steps.Length)
					steps[step++]();
				else
					form.Close();
			};
			// The timer starts only when the form is shown, so the first step never runs before
			// the window is on screen.
			form.Shown += (s, e) => timer.Start();
			// Application.Run returns only when the form closes, so everything after Run sees the
			// final state.
			Application.Run(form);
			form.Dispose();
			timer.Dispose();
		}

		[Test]
		public void WindowListsTheTermsOfTheChapter()
		{
			UseMessageLoop();
			var form = new BiblicalTermsForm();
			form.RestoreMemento(new BiblicalTermsFormMemento { Projects = new List<string> { scrText.Name },
				ColumnWidths = new List<int>(), ColumnOrder = new List<int>(),
				MissingProjects = new List<ReferencedProject>(), MissingResources = new List<ReferencedProject>() }, new VerseRef("MAT 2:1"));
			var grid = form.Controls.Find("btGrid", true).OfType<BiblicalTermsGridControl>().Single();
			// These start values can never pass, so a step that never ran shows up as a failure.
			int rows = -1;
			string gloss = null;
			Run(form, () => form.UpdateFilter(TermsFactoryFilterType.All, new VerseRef("MAT 2:1"), null),
				() => { rows = grid.RowCount; gloss = grid.TrySelectTermById("βασιλεύς") ? grid.SelectedTerm.Gloss : null; });

			Assert.That(rows, Is.EqualTo(1));
			Assert.That(gloss, Is.EqualTo("king"));
		}

		/// <summary>
		/// Answers every alert with Cancel without showing anything.
		/// </summary>
		private class CancelAlert : PtxUtils.AlertImpl
		{
			protected override PtxUtils.AlertResult ShowInternal(System.ComponentModel.IComponent owner, string text, string caption,
				PtxUtils.AlertButtons alertButtons, PtxUtils.AlertLevel alertLevel, PtxUtils.AlertDefaultButton defaultButton,
				bool showInTaskbar) => PtxUtils.AlertResult.Cancel;
		}

		[Test]
		public void CancellingTheCopyOfAllTermsLeavesMyBiblicalTermsEmpty()
		{
			UseMessageLoop();
			var form = new BiblicalTermsForm();
			form.RestoreMemento(new BiblicalTermsFormMemento { Projects = new List<string> { scrText.Name },
				ColumnWidths = new List<int>(), ColumnOrder = new List<int>(),
				MissingProjects = new List<ReferencedProject>(), MissingResources = new List<ReferencedProject>() }, new VerseRef("MAT 2:1"));
			// The copy-all menu item is private to the form, so it is fetched by reflection.
			var copyAll = (ToolStripMenuItem)typeof(BiblicalTermsForm).GetField("copyAllTermsToolStripMenuItem",
				System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(form);
			// The global alert implementation is saved here and restored in finally, so later
			// tests get back the one they had.
			var alerts = PtxUtils.Alert.Implementation;
			PtxUtils.Alert.Implementation = new CancelAlert();
			try
			{
				Run(form, () => copyAll.PerformClick());
			}
			finally
			{
				PtxUtils.Alert.Implementation = alerts;
			}

			// After the cancel, My Biblical Terms must still have no terms.
			Assert.That(BiblicalTerms.GetMyBiblicalTerms().Terms, Is.Empty);
		}

		[Test]
		public void RenderingTypedInTheRenderingsWindowIsSaved()
		{
			UseMessageLoop();
			var form = new BiblicalTermsRenderingsForm();
			form.RestoreMemento(new BiblicalTermsRenderingsFormMemento { ScrTextName = scrText.Name, ShowLemmaColumn = true, Zoom = 1 },
				new VerseRef("MAT 1:6"));
			// The renderings window holds its grid directly among its own controls.
			var grid = form.Controls.OfType<BiblicalTermsGridControl>().Single();
			Run(form, () =>
			{
				// It waits for EditRenderingsForm in the same way as the counts test, then types
				// rey and confirms.
				var edit = new System.Windows.Forms.Timer { Interval = 300 };
				edit.Tick += (s, e) =>
				{
					var dialog = Application.OpenForms.OfType<EditRenderingsForm>().SingleOrDefault();
					if (dialog == null)
						return;
					edit.Dispose();
					var controls = dialog.Controls.Cast<Control>().SelectMany(c => c.Controls.Cast<Control>()).ToList();
					controls.OfType<TextBox>().First().Text = "rey";
					controls.OfType<Button>().First(b => b.DialogResult == DialogResult.None).PerformClick();
				};
				edit.Start();
				// The user double-clicks the renderings cell of the verse's term.
				typeof(DataGridView).GetMethod("OnCellDoubleClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
					.Invoke(grid, new object[] { new DataGridViewCellEventArgs(grid.Columns["uiRenderingsColumn"].Index, 0) });
			});

			// The renderings file is read straight from disk, which shows the edit was written and
			// not only held in memory.
			string saved = System.IO.File.ReadAllText(System.IO.Path.Combine(scrText.Directory, TermRenderings.FileName));
			Assert.That(saved, Does.Contain("βασιλεύς").And.Contain("<Renderings>rey</Renderings>"));
		}
	}
}
