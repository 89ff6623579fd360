using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using NUnit.Framework;
using Paratext;
using Paratext.Base.CommonForms;
using Paratext.Base.ParatextWindows;
using Paratext.Data;
using Paratext.SubsystemInterfaces;
using PtxUtils.Progress;

namespace ParatextTools.Tests
{
	/// <summary>Jobs of the main window tried from the program's start, in its message loop, as a user does them one after
	/// another (project MJT, Matthew 1 and Genesis 5, made for each test)</summary>
	[TestFixture]
	public class MergedJobsTests
	{
		private string projects;

		/// <summary>Runs the main window as the program starts it; the steps run one by one on its message loop (again, half
		/// a second later, until one gives true), then the windows close</summary>
		private void RunMainWindow(params Func<MainForm, bool>[] steps)
		{
			projects = ProgramStart.MakeProjectsFolder();
			string folder = Path.Combine(projects, "MJT");
			Directory.CreateDirectory(folder);
			File.WriteAllText(Path.Combine(folder, "Settings.xml"), "<ScriptureText><Name>MJT</Name><Guid>0e7f</Guid><FileNamePostPart>MJT.SFM</FileNamePostPart>" +
				"<LanguageID>eng</LanguageID><Versification>4</Versification><ReferenceSettingsHaveBeenReviewed>T</ReferenceSettingsHaveBeenReviewed></ScriptureText>");
			File.WriteAllText(Path.Combine(folder, "41MATMJT.SFM"), "\\id MAT\r\n\\c 1\r\n\\p\r\n\\v 1 The book of the genealogy.\r\n");
			File.WriteAllText(Path.Combine(folder, "01GENMJT.SFM"), "\\id GEN\r\n\\c 5\r\n\\p\r\n\\v 1 Book of generations.\r\n");
			File.WriteAllText(Path.Combine(folder, "BookNames.xml"), "<BookNames><book code=\"LUK\" abbr=\"Lk\" short=\"Luke\" long=\"Luke\" /></BookNames>");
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
						if (step == 0 && tries == 0)	// the layout an earlier test's main window left (its projects are gone)
							main.Windows.ParatextWindows.ToList().ForEach(window => window.Close());
						if (steps[step](main))
							step++;
						if (step == steps.Length || ++tries == 60)
						{
							foreach (ParatextWindow window in main.Windows.ParatextWindows.ToList())
								window.Close();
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
				ProgressUtils.ResetImplementation();
				ProgramStart.End();
				Directory.Delete(projects, true);
			}
		}

		private static void Click(MainForm main, string menuItem)
		{
			main.UpdateMenuStatus();
			((ToolStripItem)typeof(MainForm).GetField(menuItem, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(main)).PerformClick();
		}

		/// <summary>Answers the dialog the job opens (the first new visible window) as the user would</summary>
		private static void Answer(Action job, Action<Form> answer)
		{
			var before = Application.OpenForms.Cast<Form>().ToList();
			var wait = new Timer { Interval = 200, Enabled = true };
			wait.Tick += (s, e) =>
			{
				Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && !before.Contains(f));
				if (dialog == null)
					return;
				wait.Dispose();
				answer(dialog);
			};
			job();
		}

		/// <summary>Paratext > Open...: the project is chosen in the dialog and opened with OK</summary>
		private static bool OpenProjectThroughTheOpenDialog(MainForm main)
		{
			Answer(() => Click(main, "openToolStripMenuItem"), dialog =>
			{
				dialog.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(c.Controls.Cast<Control>())).OfType<ListView>().Single()
					.Items.Cast<ListViewItem>().Single(i => ((ScrText)i.Tag).Name == "MJT").Selected = true;
				((Button)((SelectScrTextsForm)dialog).AcceptButton).PerformClick();
			});
			return true;
		}

		[Test]
		public void ProjectOpenedIsTheActiveWindowAndUndoTabOpenKeepsIt()
		{
			string active = null, left = null;
			RunMainWindow(OpenProjectThroughTheOpenDialog,
				main =>
				{
					active = main.ActiveWindow?.GetType().Name + " " + main.ActiveScriptureText?.Name;
					Click(main, "listToolStripMenuItem");	// Paratext > Advanced > List...
					return true;
				},
				main =>
				{
					Click(main, "undoMoveToolStripMenuItem");	// Layout > Undo tab open
					return true;
				},
				main =>
				{
					left = string.Join(",", main.Windows.ParatextWindows.Where(w => w.Visible).Select(w => w.GetType().Name));
					return true;
				});

			Assert.That(active, Is.EqualTo("TextForm MJT"));
			Assert.That(left, Is.EqualTo("TextForm"));
		}

		[Test]
		public void ClosingTheActiveWindowMakesTheWindowShownInItsPlaceActive()
		{
			string active = null;
			RunMainWindow(OpenProjectThroughTheOpenDialog,
				main =>
				{
					Click(main, "uiParallelPassagesButton");	// the toolbar's Parallel passages opens in front of the text
					return true;
				},
				main =>
				{
					main.Windows.ParatextWindows.OfType<Paratext.ParallelPassages.ParallelPassagesTool>().Single().Close();	// its tab closed
					return true;
				},
				main =>
				{
					active = main.ActiveWindow?.GetType().Name + " " + main.ActiveScriptureText?.Name;
					return true;
				});

			Assert.That(active, Is.EqualTo("TextForm MJT"));
		}

		[Test]
		public void InsertCrossReferencesKeepsARangeWithinAChapter()
		{
			string genesis = null;
			RunMainWindow(main =>
			{
				Directory.CreateDirectory(Path.Combine(projects, "_Cross References"));
				File.WriteAllText(Path.Combine(projects, "_Cross References", "gen.xrf"),
					"Versification=English\r\nVerseSegmentCount=1\r\nGEN.5:1 {LUK.3:23--LUK.3:38}\r\n");
				ScrText scrText = ScrTextCollection.Get("MJT");
				object access = PtxUtils.DependencyLookup.Get<IParatextAccess>();
				using (var window = (IModalWindow)access.GetType().GetMethod("CreateInsertCrossReferencesWindow").Invoke(access, new object[] { scrText }))
					Answer(() => window.ShowModalWindow(main), form => ((Button)form.AcceptButton).PerformClick());
				genesis = scrText.GetText(1);
				return true;
			});

			Assert.That(genesis, Does.Contain("\\v 1 \\x - \\xo 5:1: \\xt Lk 3:23-38.\\x*"));
		}
	}
}
