using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using NUnit.Framework;
using Paratext.Data;
using Paratext.Data.Repository;

namespace ParatextTools.Tests
{
	/// <summary>Jobs of the program's start: taking over an earlier installation's settings, fetching saved settings</summary>
	[TestFixture]
	public class StartupTests
	{
		[Test]
		public void EarlierVersionsSettingsFoldersAreCopiedUnderTheirNewNames()
		{
			string root = Path.Combine(Path.GetTempPath(), "ck019s-" + Guid.NewGuid().ToString("N"));
			string projects = Path.Combine(root, "new"), old = Path.Combine(root, "old");
			Directory.CreateDirectory(projects);
			Directory.CreateDirectory(Path.Combine(old, "Modules", "sub"));
			File.WriteAllText(Path.Combine(old, "Modules", "sub", "m.txt"), "module");
			try
			{
				ScrTextCollection.Initialize(projects, false);
				Paratext7ProjectLocator.Default.SettingsDirectory = old;
				Paratext7ProjectLocator.Default.CopyUserSettings(new[] { new KeyValuePair<string, string>("Modules", "_Modules"),
					new KeyValuePair<string, string>("pluginData", "_pluginData") });
				Assert.That(File.ReadAllText(Path.Combine(projects, "_Modules", "sub", "m.txt")), Is.EqualTo("module"));
				Assert.That(Directory.Exists(Path.Combine(projects, "_pluginData")), Is.False);
			}
			finally
			{
				Paratext7ProjectLocator.Default.SettingsDirectory = null;
				Directory.Delete(root, true);
			}
		}

		[Test]
		public void FirstStartWaitsForTheUserWithoutEnding()
		{
			// A first start in an installed home (the projects folder with the files the installer puts there)
			// waits at its dialogs (interface language, then the registration); a start fault ends the program.
			string bin = TestContext.CurrentContext.TestDirectory;
			string home = Path.Combine(Path.GetTempPath(), "ck019p-" + Guid.NewGuid().ToString("N"));
			string projects = Path.Combine(home, "My Paratext Projects");
			Directory.CreateDirectory(Path.Combine(projects, "cms"));
			foreach (string file in new[] { "usfm.sty", "usfm_sb.sty", Path.Combine("cms", "regEx_utf8.py") })
				File.Copy(Path.Combine(bin, file), Path.Combine(projects, file));
			var start = new ProcessStartInfo("mono", "\"" + Path.Combine(bin, "Paratext.exe") + "\"")
				{ UseShellExecute = false, RedirectStandardError = true };
			start.EnvironmentVariables["HOME"] = home;
			using (Process program = Process.Start(start))
			{
				bool ended = program.WaitForExit(30000);
				if (!ended)
					program.Kill();
				Assert.That(ended, Is.False, program.StandardError.ReadToEnd());
			}
			Directory.Delete(home, true);
		}

		[Test]
		public void ServerOutOfReachIsAConnectionProblem()
		{
			// The start offers to retry fetching the saved settings only on connection problems.
			string target = Path.Combine(Path.GetTempPath(), "ck019h-" + Guid.NewGuid().ToString("N"));
			Assert.Throws<HgConnectionException>(() => Hg.Default.RunCommand(null, "clone http://127.0.0.1:1/none \"" + target + "\""));
		}
	}
}
