using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using NUnit.Framework;
using Paratext;
using Paratext.Data;
using Paratext.Data.RegistryServerAccess;
using Paratext.Data.Users;

namespace ParatextTools.Tests
{
	/// <summary>Jobs of the start path: the registration window's check, the other-instance lock</summary>
	[TestFixture]
	public class StartPathTests
	{
		[Test]
		public void MadeUpRegistrationIsRefusedAndTakenBackOut()
		{
			string path = Path.Combine(ParatextInfo.AppDataFolder, "RegistrationInfo.xml");
			string before = File.Exists(path) ? File.ReadAllText(path) : null;
			RegistryServer.Initialize(null, RegistrationInfo.DefaultUser);
			Assert.That(RegistrationForm.Register("Some User", "ABCDEF-123456-GHIJKL", "some@example.org"), Is.False);
			Assert.That(File.Exists(path) ? File.ReadAllText(path) : null, Is.EqualTo(before));
			Assert.That(RegistrationInfo.DefaultUser.IsValid, Is.False);
		}

		[Test]
		public void FirstStartHoldsTheOtherInstanceLockAndWaitsForTheUser()
		{
			// A first start in an installed home (the projects folder with the files the installer puts there) takes its
			// "Paratext8" lock and holds it while it waits at its dialogs (interface language, then the registration); a
			// start fault ends the program. It runs with a temp folder of its own, whose lock file this process names by
			// its full path.
			string bin = TestContext.CurrentContext.TestDirectory;
			string home = Path.Combine(Path.GetTempPath(), "ck019m-" + Guid.NewGuid().ToString("N"));
			string projects = Path.Combine(home, "My Paratext Projects");
			Directory.CreateDirectory(Path.Combine(projects, "cms"));
			foreach (string file in new[] { "usfm.sty", "usfm_sb.sty", Path.Combine("cms", "regEx_utf8.py") })
				File.Copy(Path.Combine(bin, file), Path.Combine(projects, file));
			var start = new ProcessStartInfo("mono", "\"" + Path.Combine(bin, "Paratext.exe") + "\"") { UseShellExecute = false, RedirectStandardError = true };
			start.EnvironmentVariables["HOME"] = home;
			start.EnvironmentVariables["TMPDIR"] = home;
			string name = Path.Combine(home, "Paratext8");
			bool refused = false, ended;
			string errors;
			using (Process program = Process.Start(start))
			{
				for (int i = 0; i < 60 && !refused && !program.HasExited; i++)
				{
					Thread.Sleep(500);
					var second = new CrossPlatformMutex(false, name);
					refused = !second.WaitOne(0);
					if (!refused)
						second.ReleaseMutex();
				}
				ended = program.WaitForExit(15000);
				if (!ended)
					program.Kill();
				errors = program.StandardError.ReadToEnd();
				program.WaitForExit();
			}
			Assert.That(refused, Is.True);
			Assert.That(ended, Is.False, errors);
			Assert.That(new CrossPlatformMutex(false, name).WaitOne(0), Is.True, "freed when the program ends");
			Directory.Delete(home, true);
		}
	}
}
