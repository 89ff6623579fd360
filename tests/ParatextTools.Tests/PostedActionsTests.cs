using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using NUnit.Framework;
using Paratext;
using Paratext.Base.CommonForms;
using Paratext.Base.ParatextWindows;
using Paratext.Data;
using Paratext.ParallelPassages;
using PtxUtils.Progress;
using SIL.Scripture;

namespace ParatextTools.Tests
{
	/// <summary>Windows that finish their set-up with work posted to the UI thread (ProgressUtils.InvokeLaterOnUIThread),
	/// opened in the main window's message loop as the program runs it, after a modal dialog has closed</summary>
	[TestFixture]
	public class PostedActionsTests
	{
		/// <summary>Runs the main window as the program starts it on a projects folder (project PAT, Matthew 1) made for the
		/// test; the steps run one by one on its message loop (again, half a second later, until one gives true), then the
		/// windows close</summary>
		private static void RunMainWindow(params Func<MainForm, bool>[] steps)
		{
			string projects = ProgramStart.MakeProjectsFolder();
			Directory.CreateDirectory(Path.Combine(projects, "PAT"));
			File.WriteAllText(Path.Combine(projects, "PAT", "Settings.xml"), "<ScriptureText><Name>PAT</Name><Guid>0e6f</Guid>" +
				"<FileNamePostPart>PAT.SFM</FileNamePostPart><LanguageID>eng</LanguageID><Versification>4</Versification></ScriptureText>");
			File.WriteAllText(Path.Combine(projects, "PAT", "41MATPAT.SFM"), "\\id MAT\r\n\\c 1\r\n\\p\r\n" +
				"\\v 1 The book of the genealogy of Jesus Christ, the son of David.\r\n\\v 6 David was the king.\r\n");
			try
			{
				ProgramStart.Run();
				ProgressUtils.Implementation = new PtxUtils.UI.Progress.ProgressUtilsImpl();	// as Main sets it
				using (var main = new MainForm())
				using (var timer = new Timer { Interval = 500 })
				{
					int step = 0, tries = 0;
					timer.Tick += (s, e) =>
					{
						timer.Stop();	// a step's dialog runs its own message loop
						if (steps[step](main))
							step++;
						if (step == steps.Length || ++tries == 60)
						{
							foreach (ParatextWindow window in main.Windows.ParatextWindows.ToList())
								window.Close();	// (the layout saved keeps none for the next test)
							main.Close();
						}
						else
							timer.Start();
					};
					main.Shown += (s, e) => timer.Start();
					Application.Run(main);
				}
			}
			finally
			{
				ProgramStart.End();
				Directory.Delete(projects, true);
			}
		}

		/// <summary>Paratext > Open...: the project is chosen in the dialog and opened with OK</summary>
		private static bool OpenProjectThroughTheOpenDialog(MainForm main)
		{
			var choose = new Timer { Interval = 200, Enabled = true };
			choose.Tick += (s, e) =>
			{
				var dialog = Application.OpenForms.OfType<SelectScrTextsForm>().FirstOrDefault();
				if (dialog == null)
					return;
				choose.Dispose();
				dialog.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(c.Controls.Cast<Control>())).OfType<ListView>().Single()
					.Items.Cast<ListViewItem>().Single(i => ((ScrText)i.Tag).Name == "PAT").Selected = true;
				((Button)dialog.AcceptButton).PerformClick();
			};
			main.UpdateMenuStatus();
			((ToolStripItem)typeof(MainForm).GetField("openToolStripMenuItem", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(main)).PerformClick();
			return true;
		}

		[Test]
		public void BiblicalTermsWindowOpenedAfterADialogListsTheChaptersTerms()
		{
			DataGridView grid = null;
			List<string> terms = null;
			RunMainWindow(OpenProjectThroughTheOpenDialog,
				main =>
				{
					// the Biblical Terms window of MAT 1, as the text window's View Biblical Terms > Current chapter(s) opens it
					Paratext.Terms.BiblicalTermsAccess.CreateToolWindow(null, new VerseRef("MAT 1:0"), new VerseRef("MAT 1:25"),
						new VerseRef("MAT 1:0"), ScrTextCollection.Get("PAT"), main.Windows.GlobalScrollingGroup, null, false);
					return true;
				},
				main =>
				{
					grid = grid ?? main.Windows.ParatextWindows.SelectMany(w => w.Controls.Find("btGrid", true)).OfType<DataGridView>().SingleOrDefault();
					terms = grid?.Rows.Cast<DataGridViewRow>().SelectMany(r => r.Cells.Cast<DataGridViewCell>().Select(c => c.FormattedValue as string)).ToList();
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
					((ToolStripItem)typeof(MainForm).GetField("uiParallelPassagesButton", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(main)).PerformClick();
					return true;
				},
				main =>
				{
					ParallelPassagesTool window = main.Windows.ParatextWindows.OfType<ParallelPassagesTool>().SingleOrDefault();
					status = ((StatusStrip)window?.Controls.Find("statusStrip1", true).Single())?.Items[0].Text;
					return status?.Contains("sets of parallels") == true;
				});

			Assert.That(status, Does.Match(@"PAT: .*; \d+ sets of parallels"));
		}
	}
}
