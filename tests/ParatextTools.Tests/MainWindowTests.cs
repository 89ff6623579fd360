using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using NUnit.Framework;
using Paratext;
using Paratext.Base.ParatextWindows;
using Paratext.Data;

namespace ParatextTools.Tests
{
	/// <summary>The main window, started with the steps that follow the registration (the registration itself is not run)</summary>
	[TestFixture]
	public class MainWindowTests
	{
		[Test]
		public void MainWindowShowsItsMenusAndOpensAProjectsTextAndNotesWindows()
		{
			// The program's projects folder is the one in the home folder (mono reads HOME once): made for the test, then removed
			string bin = TestContext.CurrentContext.TestDirectory;
			string projects = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "My Paratext Projects");
			Assume.That(Directory.Exists(projects), Is.False);
			Directory.CreateDirectory(Path.Combine(projects, "MWT"));
			Directory.CreateDirectory(Path.Combine(projects, "cms"));
			foreach (string file in new[] { "usfm.sty", "usfm_sb.sty", Path.Combine("cms", "regEx_utf8.py") })
				File.Copy(Path.Combine(bin, file), Path.Combine(projects, file));
			File.WriteAllText(Path.Combine(projects, "MWT", "Settings.xml"),
				"<ScriptureText><Name>MWT</Name><Guid>0e4f</Guid><FileNamePostPart>MWT.SFM</FileNamePostPart></ScriptureText>");
			File.WriteAllText(Path.Combine(projects, "MWT", "41MATMWT.SFM"), "\\id MAT\r\n\\c 1\r\n\\p\r\n\\v 1 Text.\r\n");
			Assembly program = typeof(MainForm).Assembly;
			object settings = program.GetType("Paratext.Properties.Settings").GetProperty("Default").GetValue(null);
			settings.GetType().GetProperty("InterfaceLanguageId").SetValue(settings, "en");
			Action<string, object[]> run = (name, args) => program.GetType("Paratext.Program")
				.GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, args);
			try
			{
				run("SetLinuxEnvironmentVars", null);
				run("CommonSetup", new object[] { new[] { "-nosplashscreen" } });
				foreach (string step in new[] { "SetupHelpWithInternetUsageDisabled", "StaticInitialization", "EnsureRequiredFilesExist" })
					run(step, null);
				Paratext.Data.Repository.VersioningManager.Initialize();
				Paratext.Base.SafeMode.SafeModeManager.Default = Paratext.Base.SafeMode.SafeModeManager.Get("");
				Paratext.Base.Keyboarding.KeyboardHelper.Initialize();
				run("InitializePlugins", null);
				using (var main = new MainForm())
				{
					main.Show();
					Application.DoEvents();
					Assert.That(main.MainMenuStrip.Items.Count, Is.EqualTo(4));
					ScrText scrText = ScrTextCollection.Get("MWT");
					main.Windows.OpenNewWindows(new List<ItemToOpen> { new ItemToOpen { Project = scrText } }, OpenAsType.Default, false);
					Application.DoEvents();
					Assert.That(main.Windows.ParatextWindows.OfType<TextForm>().Single().ScriptureText, Is.SameAs(scrText));
					main.OpenNotesWindowFor(scrText, default(SIL.Scripture.VerseRef));	// the text window's notes list
					Application.DoEvents();
					Assert.That(main.Windows.ParatextWindows.OfType<Paratext.ProjectComments.CommentListForm>().Single().ScriptureText, Is.SameAs(scrText));
					main.Close();
				}
			}
			finally
			{
				Directory.Delete(projects, true);
			}
		}
	}
}
