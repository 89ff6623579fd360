using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using NUnit.Framework;
using Paratext;
using Paratext.Base.ParatextWindows;
using Paratext.Data;
using Paratext.Data.ProblemReporter;
using Paratext.SubsystemInterfaces;
using SIL.Scripture;
using static ParatextTools.Tests.WindowSteps;

namespace ParatextTools.Tests
{
	/// <summary>The jobs of the main program run from the main window, started with the steps that follow the registration
	/// (the registration itself is not run): its menu items, and the windows it and its project's text window open</summary>
	[TestFixture]
	public class MainWindowTests
	{
		private string projects;
		private MainForm main;
		private ScrText scrText;
		private TextForm textWindow;
		private readonly List<Exception> errors = new List<Exception>();
		private ErrorReporter programsReporter;

		[OneTimeSetUp]
		public void StartMainWindowOnAProject()
		{
			projects = ProgramStart.MakeProjectsFolder();	// removed at the end of the run
			Directory.CreateDirectory(Path.Combine(projects, "MWT"));
			File.WriteAllText(Path.Combine(projects, "MWT", "Settings.xml"),
				"<ScriptureText><Name>MWT</Name><Guid>0e4f</Guid><FileNamePostPart>MWT.SFM</FileNamePostPart><LanguageID>eng</LanguageID></ScriptureText>");
			File.WriteAllText(Path.Combine(projects, "MWT", "41MATMWT.SFM"), "\\id MAT\r\n\\c 1\r\n\\p\r\n\\v 1 Text.\r\n");
			// an enhanced resource with the research data it needs
			Directory.CreateDirectory(Path.Combine(projects, "_Resources", "MWTER"));
			Directory.CreateDirectory(Path.Combine(projects, "_Resources", "SDBG"));
			File.WriteAllText(Path.Combine(projects, "_Resources", "MWTER", "Settings.xml"), "<ScriptureText><Name>MWTER</Name>" +
				"<TranslationInfo>MarbleResource::</TranslationInfo><FileNamePostPart>MWTER.SFM</FileNamePostPart><LanguageID>eng</LanguageID></ScriptureText>");
			File.WriteAllText(Path.Combine(projects, "_Resources", "MWTER", "41MATMWTER.SFM"), "\\id MAT\r\n\\c 1\r\n\\p\r\n\\v 1 Text.\r\n");
			File.WriteAllText(Path.Combine(projects, "_Resources", "SDBG", "Settings.xml"), "<ScriptureText><Name>SDBG</Name>" +
				"<TranslationInfo>MarbleResource::</TranslationInfo><MarbleResearchData>T</MarbleResearchData><LanguageID>grc</LanguageID></ScriptureText>");
			ProgramStart.Run(() =>
			{
				// errors are kept for the test to fail on, not shown in the problem report window
				((ParatextErrorReporter)ErrorReporter.Default).ApplicationThreadExceptionThrown += (s, e) => errors.Add(e.Exception);
				programsReporter = ErrorReporter.Default;
				ErrorReporter.Default = new ParatextErrorReporter((e, attachments) => errors.Add(e));
			});
			main = new MainForm();
			main.Show();
			Application.DoEvents();
			scrText = ScrTextCollection.Get("MWT");
			Paratext.Data.Repository.VersioningManager.Get(scrText);	// its history
			main.Windows.OpenNewWindows(new List<ItemToOpen> { new ItemToOpen { Project = scrText } }, OpenAsType.Default, false);
			Application.DoEvents();
			textWindow = main.Windows.ParatextWindows.OfType<TextForm>().Single();
			textWindow.Reference = new VerseRef("MAT 1:1");	// the project's book
		}

		[OneTimeTearDown]
		public void CloseMainWindow()
		{
			if (projects == null)
				return;
			main?.Close();
			main?.Dispose();
			ErrorReporter.Default = programsReporter;
			ProgramStart.End();
			Directory.Delete(projects, true);
		}

		/// <summary>Each job starts from the project's text window being the active one</summary>
		[TearDown]
		public void CloseTheJobsWindows()
		{
			foreach (ParatextWindow window in main.Windows.ParatextWindows.Where(w => w != textWindow).ToList())
				window.Close();
			textWindow.MakeActive();
			Application.DoEvents();
			List<string> reported = errors.Select(e => e.ToString()).ToList();
			errors.Clear();
			Assert.That(reported, Is.Empty);
		}

		/// <summary>Clicks the text window's menu item as the user does: its menus are brought up to date first</summary>
		private void ClickInTextWindow(string menuItem)
		{
			textWindow.SetAllMenus(true);
			textWindow.UpdateMenuStatus();
			((ToolStripItem)typeof(TextForm).GetField(menuItem, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(textWindow)).PerformClick();
		}

		/// <summary>Clicks the menu item as the user does: the opened menu is brought up to date first</summary>
		private void Click(string menuItem)
		{
			main.UpdateMenuStatus();
			((ToolStripItem)typeof(MainForm).GetField(menuItem, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(main)).PerformClick();
		}

		private T Docked<T>() where T : ParatextWindow
		{
			Application.DoEvents();
			return main.Windows.ParatextWindows.OfType<T>().Single();
		}

		[Test]
		public void MainWindowShowsItsMenusAndTheProjectsText()
		{
			Assert.That(main.MainMenuStrip.Items.Count, Is.EqualTo(4));
			Assert.That(textWindow.ScriptureText, Is.SameAs(scrText));
			Assert.That(main.ActiveScriptureText, Is.SameAs(scrText));
		}

		[Test]
		public void TextWindowOpensItsNotesList()
		{
			main.OpenNotesWindowFor(scrText, default(VerseRef));
			Assert.That(Docked<Paratext.ProjectComments.CommentListForm>().ScriptureText, Is.SameAs(scrText));
		}

		[Test]
		public void EnhancedResourceOpensInItsOwnWindow()
		{
			ScrText bible = Paratext.Marble.MarbleDataAccess.Default.AvailableBibles.Single();
			// what the Open dialog does with the texts chosen
			main.Windows.OpenNewWindows(new List<ItemToOpen> { new ItemToOpen { Project = bible } }, OpenAsType.Default, false);
			Assert.That(Docked<Paratext.Marble.MarbleForm>().ScriptureText, Is.SameAs(bible));
		}

		[Test]
		public void EnhancedResourceImageOpensInTheMediaViewer()
		{
			ScrText bible = Paratext.Marble.MarbleDataAccess.Default.AvailableBibles.Single();
			main.Windows.OpenNewWindows(new List<ItemToOpen> { new ItemToOpen { Project = bible } }, OpenAsType.Default, false);
			var page = (TabPage)Docked<Paratext.Marble.MarbleForm>().Controls.Find("mediaTabPage", true).Single();
			((TabControl)page.Parent).SelectedTab = page;	// the Images tab, which lists the media of the reference
			var media = page.Controls.OfType<Paratext.Marble.MediaTab>().Single();
			media.ReferenceChanged();	// as the window tells its tabs when it goes to a reference: the tab lists its media
			// what the list's link to an image (launchViewer('<id>,<row>'), as MediaTab.GetOnClick writes it) calls
			typeof(Paratext.Marble.MediaTab).GetMethod("LaunchImageViewer", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(media, new object[] { "IMG1,0" });
			var viewer = ((Paratext.Marble.MediaViewer)typeof(Paratext.Marble.MediaTab).GetField("viewer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(media)).Viewer;
			for (int i = 0; i < 200 && viewer.DocumentHTML?.GetElementByID("pictureDiv") == null; i++)
			{
				Application.DoEvents();
				Application.RaiseIdle(EventArgs.Empty);
			}
			// the picture with its close button, and the script defining what the button calls
			Assert.That(viewer.DocumentHTML.GetElementByID("closeButton"), Is.Not.Null);
			Assert.That(viewer.GetDocument(), Does.Contain("function closeWindow()"));
		}

		[Test]
		public void ListMenuOpensTheListWindow()
		{
			Click("listToolStripMenuItem");
			Assert.That(Docked<Paratext.EditMenu.ListForm>().Visible, Is.True);
		}

		[Test]
		// (Replace as the source-language interlinear sends its search results)
		public void VersesSentToTheListWindowAreSearchedInTheirProject()
		{
			main.SendVerseList("Sent", ListWindowLoadType.Replace, new List<ScriptureSelection> { new ScriptureSelection(new VerseRef("MAT 1:1")) }, textWindow);
			var list = Docked<Paratext.EditMenu.ListForm>();
			var find = (ToolStripItem)typeof(Paratext.EditMenu.ListForm).GetField("findInProjectToolStripMenuItem", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(list);
			Opens<Paratext.EditMenu.FindReplaceForm>(() => find.PerformClick());
		}

		[Test]
		public void RegExPalMenuOpensRegExPal()
		{
			Opens<Paratext.RegExPal.RegexPalForm>(() => Click("regexPalToolStripMenuItem"));
		}

		[Test]
		public void SaveCurrentLayoutKeepsItUnderTheNameGiven()
		{
			using (var timer = new System.Windows.Forms.Timer { Interval = 100, Enabled = true })
			{
				timer.Tick += (s, e) =>
				{
					var form = Application.OpenForms.OfType<Paratext.WindowMenu.SaveTextCombinationsForm>().FirstOrDefault();
					if (form == null)
						return;
					timer.Stop();
					form.Controls[0].Controls.OfType<TextBox>().Single().Text = "Text alone";
					((Button)form.AcceptButton).PerformClick();
				};
				Click("saveTextCombinationToolStripMenuItem");
			}
			Assert.That(main.Windows.Manager.Exists("Text alone"), Is.True);
			Assert.That(new Paratext.WindowMenu.WindowCollectionManager(Path.Combine(ScrTextCollection.SettingsDirectory, "_WindowCollections")).Exists("Text alone"), Is.True, "saved");
			Opens<Paratext.WindowMenu.LayoutManagerForm>(() => Click("manageLayoutsToolStripMenuItem"));
		}

		[Test]
		public void BackupAndRestoreMenusOpenTheirDialogs()
		{
			Opens<Paratext.BackupRestore.BackupForm>(() => Click("backupToFileToolStripMenuItem"));
			Opens<Form>(() => Click("restoreFromFileToolStripMenuItem"));	// first asks for the backup file
		}

		[Test]
		public void SendReceiveMenuOpensTheSendReceiveWindow()
		{
			Opens<Paratext.Repository.SendReceiveProjectsForm>(() => Click("sendReceiveToolStripMenuItem"));
		}

		[Test]
		public void ScriptureBurritoImportAsksForTheBurrito()
		{
			Opens<Form>(() => Click("consumeScriptureBurritoToolStripMenuItem"));
		}

		[Test]
		public void CopyGlossesMenuOpensCopyGlosses()
		{
			Opens<Paratext.ToolsMenu.CopyGlossesForm>(() => Click("copyGlossesToProjectToolStripMenuItem"));
		}

		[Test]
		public void ProgressViewSettingsOpenCapitalizationSetupAndItsInventory()
		{
			// words in mixed case, after a sentence's end and in a marker begin in lower case: the check wants its inventories set up
			WithBasicCheckInThePlan("Capitalization", "Text. then McDonald and MacKay said \\nd lord\\nd*.", () =>
			{
				Paratext.Checking.CapitalizationSetupForm setup = null;
				string description = null;
				try
				{
					InMessageLoop(ClickInProgressView("settings:").Concat(new Func<bool>[]
					{
						() => (setup = Application.OpenForms.OfType<Paratext.Checking.CapitalizationSetupForm>().FirstOrDefault(f => f.Visible)) != null,
						() =>
						{
							description = Descendants(setup).Single(c => c.Name == "lblDescription").Text;
							var mixed = (LinkLabel)Descendants(setup).Single(c => c.Name == "linkMixedInventory");
							typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.NonPublic | BindingFlags.Instance)
								.Invoke(mixed, new object[] { new LinkLabelLinkClickedEventArgs(mixed.Links[0]) });
							return true;
						}
					}).ToArray());
				}
				finally
				{
					setup?.Close();
				}
				Assert.That(description, Does.Contain("MWT"));
				Assert.That(Docked<Paratext.Checking.InventoryForm>().ScriptureText, Is.SameAs(scrText));
			});
		}

		[Test]
		public void CapitalizationSetupOpenedAgainForAnotherBookChecksThatBook()
		{
			// Matthew's words in mixed case want the inventory set up; Mark, planned without text, has none
			WithBasicCheckInThePlan("Capitalization", "Text. then McDonald and MacKay said \\nd lord\\nd*.", () =>
			{
				using (scrText.Progress.UpdateLock())
					scrText.Progress.PlannedBooks.Add(41);
				Paratext.Checking.CapitalizationSetupForm setup = null;
				Func<bool> mixedLinkEnabled = () => Descendants(setup).Single(c => c.Name == "linkMixedInventory").Enabled;
				bool enabledForMatthew = false;
				try
				{
					InMessageLoop(ClickInProgressView("settings:").Concat(new Func<bool>[]
					{
						() => (setup = Application.OpenForms.OfType<Paratext.Checking.CapitalizationSetupForm>().FirstOrDefault(f => f.Visible)) != null,
						() =>
						{
							enabledForMatthew = mixedLinkEnabled();
							return true;
						}
					}).Concat(ClickInProgressView("settings:", 41).Skip(1)).ToArray());
					Application.DoEvents();
					Assert.That(enabledForMatthew, Is.True);
					Assert.That(mixedLinkEnabled(), Is.False);
				}
				finally
				{
					setup?.Close();
					using (scrText.Progress.UpdateLock())
						scrText.Progress.PlannedBooks.Remove(41);
				}
			});
		}

		[Test]
		public void ProgressViewCheckLinkRunsTheBasicCheckIntoTheListWindow()
		{
			// the book has its first verse alone: the chapter and verse check finds the others missing
			WithBasicCheckInThePlan("ChapterVerse", "Text.", () =>
			{
				Paratext.EditMenu.ListForm list = null;
				InMessageLoop(ClickInProgressView("check:").Concat(new Func<bool>[]
				{
					() => (list = main.Windows.ParatextWindows.OfType<Paratext.EditMenu.ListForm>().FirstOrDefault(l => !l.IsVerseListEmpty)) != null
				}).ToArray());
				Assert.That(list.Items.Select(i => i.Message), Has.Some.Contains("1:2 - 28:20"));
			});
		}

		[Test]
		public void StagesTableBookLinkShowsThatBooksTasks()
		{
			WithBasicCheckInThePlan("ChapterVerse", "Text.", () =>
			{
				Gecko.GeckoHtmlElement link = null;
				Func<IEnumerable<Gecko.GeckoWebBrowser>> pages = () =>
					Descendants(Docked<Paratext.ProjectProgress.AssignmentsAndProgressViewsForm>()).OfType<Gecko.GeckoWebBrowser>();
				InMessageLoop(
					() =>
					{
						ClickInTextWindow("assignmentsAndProgressToolStripMenuItem");
						return true;
					},
					() =>
					{
						// the window at another book: the link hands on its own
						var progress = Docked<Paratext.ProjectProgress.AssignmentsAndProgressViewsForm>();
						progress.Reference = new VerseRef("MRK 1:1");
						progress.ChangeView(ProgressViewType.StagesChart);
						return true;
					},
					() => (link = pages().SelectMany(b => b.Document.GetElementsByTagName("a")).FirstOrDefault(a => a.GetAttribute("href") == "alltasks:MAT")) != null,
					() =>
					{
						link.Click();
						return true;
					},
					() => pages().Any(b => b.Document.Body?.TextContent.Contains("Current book: MAT") == true));
			});
		}

		[Test]
		public void ProgressChartShowsTheBooksOfThePlan()
		{
			WithBasicCheckInThePlan("ChapterVerse", "Text.", () =>
			{
				InMessageLoop(
					() =>
					{
						ClickInTextWindow("progressChartsToolStripMenuItem");
						return true;
					},
					() => Descendants(Docked<Paratext.ProjectProgress.ProgressChartsViewsForm>()).OfType<Gecko.GeckoWebBrowser>()
						.Any(b => b.Document.Body?.TextContent.Contains("Matthew") == true));
			});
		}

		[Test]
		public void TasksTableShowsTheStagesOfThePlan()
		{
			WithBasicCheckInThePlan("ChapterVerse", "Text.", () =>
			{
				InMessageLoop(
					() =>
					{
						ClickInTextWindow("assignmentsAndProgressToolStripMenuItem");
						return true;
					},
					() =>
					{
						Docked<Paratext.ProjectProgress.AssignmentsAndProgressViewsForm>().ChangeView(ProgressViewType.TasksChart);
						return true;
					},
					() => Descendants(Docked<Paratext.ProjectProgress.AssignmentsAndProgressViewsForm>()).OfType<Gecko.GeckoWebBrowser>()
						.Any(b => b.Document.Body?.TextContent.Contains("Stage 1 - Drafting") == true));
			});
		}

		/// <summary>Gives the project's book the verse and its plan one stage with the basic check, for the job; then puts back
		/// the text and plan</summary>
		private void WithBasicCheckInThePlan(string check, string verse, Action job)
		{
			string text = scrText.GetText(40);
			scrText.PutText(40, 0, false, "\\id MAT\r\n\\c 1\r\n\\p\r\n\\v 1 " + verse + "\r\n", null);
			Paratext.Data.ProjectProgress.ProjectProgressInfo plan = scrText.Progress;
			Paratext.Data.ProjectProgress.Stage stage;
			using (plan.UpdateLock())
			{
				plan.PlannedBooks.Add(40);
				stage = plan.AddStage("Drafting", 0);
				stage.AddCheck(Paratext.Data.ProjectProgress.TaskType.BasicCheck, check, false);
			}
			plan.Save();
			try
			{
				job();
			}
			finally
			{
				using (plan.UpdateLock())
				{
					plan.RemoveStage(stage);
					plan.PlannedBooks.Remove(40);
				}
				plan.Save();
				scrText.PutText(40, 0, false, text, null);
			}
		}

		/// <summary>Steps that open the progress view from the main window at the book (on its tasks) and click the first link of
		/// the kind in it</summary>
		private Func<bool>[] ClickInProgressView(string kind, int bookNum = 0)
		{
			Gecko.GeckoHtmlElement link = null;
			return new Func<bool>[]
			{
				() =>
				{
					ClickInTextWindow("assignmentsAndProgressToolStripMenuItem");
					return true;
				},
				// its first stage opened
				() =>
				{
					Docked<Paratext.ProjectProgress.AssignmentsAndProgressViewsForm>().ChangeView(ProgressViewType.Overview, new Paratext.ProjectProgress.TasksViewSettings(0, bookNum));
					return true;
				},
				() => (link = Descendants(Docked<Paratext.ProjectProgress.AssignmentsAndProgressViewsForm>()).OfType<Gecko.GeckoWebBrowser>()
					.SelectMany(b => b.Document.GetElementsByTagName("a")).FirstOrDefault(a => a.GetAttribute("href").StartsWith(kind))) != null,
				() =>
				{
					link.Click();
					return true;
				}
			};
		}

		[Test]
		public void PTLiveButtonOffersNoSessionForAnUnsharedProject()
		{
			var button = (ToolStripSplitButton)typeof(MainForm).GetField("uiPTLiveButton", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(main);
			button.PerformButtonClick();
			Application.DoEvents();
			// only a shared project with a valid licence may start a session: the licence check stays in force
			Assert.That(button.DropDownItems.Cast<ToolStripItem>().Select(i => i.Text),
				Is.EqualTo(new[] { "No project here can start a Paratext Live session" }));
			button.HideDropDown();
		}
	}
}
