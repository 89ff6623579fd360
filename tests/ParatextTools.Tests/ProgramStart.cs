using System;
using System.IO;
using System.Reflection;
using NUnit.Framework;
using Paratext;
using Paratext.Data;

namespace ParatextTools.Tests
{
	/// <summary>The main program's set-up steps that follow the registration (the registration itself is not run): they run
	/// once in a test run (a second run of them can't make the program's log again), as the program runs them once</summary>
	internal static class ProgramStart
	{
		private static readonly Assembly program = typeof(MainForm).Assembly;
		private static bool started;
		private static bool holdsLock;

		/// <summary>The program's projects folder (the one in the home folder: mono reads HOME once), made for the test with
		/// the style sheets and custom tools an installer puts there; the test is skipped where it exists</summary>
		public static string MakeProjectsFolder()
		{
			string bin = TestContext.CurrentContext.TestDirectory;
			string projects = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "My Paratext Projects");
			Assume.That(Directory.Exists(projects), Is.False);
			Directory.CreateDirectory(Path.Combine(projects, "cms"));
			foreach (string file in new[] { "usfm.sty", "usfm_sb.sty", Path.Combine("cms", "regEx_utf8.py") })
				File.Copy(Path.Combine(bin, file), Path.Combine(projects, file));
			return projects;
		}

		/// <summary>Runs the set-up steps (afterCommonSetup right after the common set-up, which makes the error reporter);
		/// when they ran before in this test run, the projects folder is read again</summary>
		public static void Run(Action afterCommonSetup = null)
		{
			if (started)
			{
				afterCommonSetup?.Invoke();
				ScrTextCollection.Initialize();
				return;
			}
			started = holdsLock = true;
			object settings = program.GetType("Paratext.Properties.Settings").GetProperty("Default").GetValue(null);
			settings.GetType().GetProperty("InterfaceLanguageId").SetValue(settings, "en");
			Step("SetLinuxEnvironmentVars");
			Step("CommonSetup", new object[] { new[] { "-nosplashscreen" } });
			afterCommonSetup?.Invoke();
			foreach (string step in new[] { "SetupHelpWithInternetUsageDisabled", "StaticInitialization", "EnsureRequiredFilesExist" })
				Step(step);
			Paratext.Data.Repository.VersioningManager.Initialize();
			Paratext.Base.SafeMode.SafeModeManager.Default = Paratext.Base.SafeMode.SafeModeManager.Get("");
			Paratext.Base.Keyboarding.KeyboardHelper.Initialize();
			Step("InitializePlugins");
		}

		/// <summary>As at the program's end, lets the other-instance lock go (a later test starts the program), and takes back
		/// what a closed main window set</summary>
		public static void End()
		{
			PtxUtils.Progress.ProgressUtils.IsMainFormClosing = false;
			if (!holdsLock)
				return;
			holdsLock = false;
			((CrossPlatformMutex)program.GetType("Paratext.Program")
				.GetField("paratextApplicationMutex", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).ReleaseMutex();
		}

		private static void Step(string name, object[] args = null) =>
			program.GetType("Paratext.Program").GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, args);
	}
}
