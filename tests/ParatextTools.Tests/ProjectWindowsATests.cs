using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using NUnit.Framework;
using Paratext;
using Paratext.Base.ParatextWindows;
using Paratext.Data;
using Paratext.Data.ProblemReporter;
using Paratext.Data.Repository;
using Paratext.SubsystemInterfaces;
using SIL.Scripture;

namespace ParatextTools.Tests
{
	/// <summary>Project windows the main program offers its parts (Program.ParatextAccessImpl), opened in the running
	/// program on a project with a history and its job done in them; needs Mercurial ("hg")</summary>
	[TestFixture]
	public class ProjectWindowsATests
	{
		private string projects;
		private MainForm main;
		private ScrText scrText;
		private readonly List<Exception> errors = new List<Exception>();
		private ErrorReporter programsReporter;

		[OneTimeSetUp]
		public void StartMainWindowOnAProject()
		{
			projects = ProgramStart.MakeProjectsFolder();	// removed at the end of the run
			MakeProject("PWA", "\\id MAT\r\n\\c 1\r\n\\p\r\n\\v 1 Text.\r\n");
			ProgramStart.Run(() =>
			{
				programsReporter = ErrorReporter.Default;
				ErrorReporter.Default = new ParatextErrorReporter((e, attachments) => errors.Add(e));
			});
			main = new MainForm();
			main.Show();
			Application.DoEvents();
			scrText = ScrTextCollection.Get("PWA");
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

		[TearDown]
		public void CloseTheJobsWindows()
		{
			foreach (ParatextWindow window in main.Windows.ParatextWindows.ToList())
				window.Close();
			Application.DoEvents();
			List<string> reported = errors.Select(e => e.ToString()).ToList();
			errors.Clear();
			Assert.That(reported, Is.Empty);
		}

		private string MakeProject(string name, string book, string settings = "")
		{
			string folder = Path.Combine(projects, name);
			Directory.CreateDirectory(folder);
			File.WriteAllText(Path.Combine(folder, "Settings.xml"), $"<ScriptureText><Name>{name}</Name><Guid>{name}01</Guid>" +
				$"<FileNamePostPart>{name}.SFM</FileNamePostPart><LanguageID>eng</LanguageID>{settings}</ScriptureText>");
			File.WriteAllText(Path.Combine(folder, $"41MAT{name}.SFM"), book);
			return folder;
		}

		/// <summary>Calls a method of the program's IParatextAccess (what the main program offers its parts)</summary>
		private static object Access(string method, params object[] args)
		{
			object access = PtxUtils.DependencyLookup.Get<IParatextAccess>();
			return access.GetType().GetMethod(method).Invoke(access, args);
		}

		/// <summary>Shows the modal window the program hands out and gives it to the check while it is up; then closes it</summary>
		private void WhileShown(IModalWindow window, Action<Form> check)
		{
			Exception failure = null;
			using (var timer = new System.Windows.Forms.Timer { Interval = 100, Enabled = true })
			{
				timer.Tick += (s, e) =>
				{
					var form = (Form)window;
					if (!form.Visible)
						return;
					timer.Stop();
					try
					{
						check(form);
					}
					catch (Exception ex)
					{
						failure = ex;
					}
					form.Close();
				};
				window.ShowModalWindow(main);
			}
			if (failure != null)
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(failure).Throw();
		}

		[Test]
		public void ProgressPlanEditorOpensOnTheProjectWithItsBasicChecks()
		{
			using (var editor = (IModalWindow)Access("CreateProgressPlanEditorWindow", scrText))
				WhileShown(editor, form => Assert.That(form.Controls.Find("tblBasicChecksLayout", true).Single().Controls.OfType<ComboBox>(), Is.Not.Empty));
		}

		[Test]
		public void HistorySummaryShowsTheProjectsVersions()
		{
			VersionedText versioned = VersioningManager.Get(scrText);
			for (int i = 2; i <= 3; i++)
			{
				scrText.PutText(40, 0, false, $"\\id MAT\r\n\\c 1\r\n\\p\r\n\\v 1 Text {i}.\r\n", null);
				versioned.Commit("Version " + i, true);
			}
			Access("DisplayHistorySummaryWindow", scrText, new VerseRef("MAT 1:1"));
			Application.DoEvents();
			var history = main.Windows.ParatextWindows.OfType<Paratext.Repository.HistorySummaryForm>().Single();
			Assert.That(history.Visible, Is.True);
			Assert.That(history.ScriptureText, Is.SameAs(scrText));
		}
	}
}
