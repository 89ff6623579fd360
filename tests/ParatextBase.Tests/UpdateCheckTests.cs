/*
 * Checks the update check against a local HTTP server. It must report the newer version listed for
 * its own product. It must also treat an update whose file name carries the installed version as
 * not applying. Once for all tests, the fixture points the config environment variables at its
 * temporary folder and writes InternetSettings.xml with unrestricted internet use and the server's
 * address. The test serves an UpdateInfo.xml with one update for another product and one for
 * Editor.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Xml.Linq;
using NUnit.Framework;
using Paratext.Base;
using Paratext.Data;
using ServerStandIns;

namespace ParatextBase.Tests
{
	[TestFixture]
	public class UpdateCheckTests
	{
		private string folder;
		private StandInServer server;

		[OneTimeSetUp]
		public void StartServer()
		{
			folder = Path.Combine(Path.GetTempPath(), "BaseTests" + Guid.NewGuid().ToString("N"));
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(folder, "config"));
			Environment.SetEnvironmentVariable("APPDATA", Path.Combine(folder, "config"));
			// Port 0 lets the OS choose a free loopback port, which is released right away for the
			// server to use.
			var portFinder = new TcpListener(IPAddress.Loopback, 0);
			portFinder.Start();
			int port = ((IPEndPoint)portFinder.LocalEndpoint).Port;
			portFinder.Stop();
			server = new StandInServer(port, Path.Combine(folder, "server"));
			// The app data folder is created before InternetSettings.xml is saved into it.
			Directory.CreateDirectory(ParatextInfo.AppDataFolder);
			new XElement("InternetSettings",
				new XElement("InternetUse", "Unrestricted"),
				new XElement("ServerBase", server.BaseAddress)).Save(Path.Combine(ParatextInfo.AppDataFolder, "InternetSettings.xml"));
		}

		[OneTimeTearDown]
		public void StopServer()
		{
			server.Dispose();
			Directory.Delete(folder, true);
		}

		[Test]
		public void UpdateCheck_FindsNewerVersionOfProductOnUpdateServer()
		{
			Directory.CreateDirectory(Path.Combine(folder, "server", "updates"));
			new XElement("UpdateInfo",
				new XElement("Update", new XAttribute("Product", "Other"), new XAttribute("Version", "9.9"),
					new XElement("UpdateFile", new XAttribute("FileName", "Other_9.9.0.0.msi"), server.BaseAddress + "updates/Other_9.9.0.0.msi")),
				new XElement("Update", new XAttribute("Product", "Editor"), new XAttribute("Version", "9.4"),
					new XElement("UpdateFile", new XAttribute("FileName", "Editor_9.4.1.2.msp"), server.BaseAddress + "updates/Editor_9.4.1.2.msp")))
				.Save(Path.Combine(folder, "server", "updates", "UpdateInfo.xml"));

			// Setup names the product, the address UpdateInfo.xml is read from, a cache folder and
			// the installed product at 9.3.0.7.
			UpdateInfo.Setup("Editor", server.BaseAddress + "updates/UpdateInfo.xml", Path.Combine(folder, "cache"),
				new UpdateInfo.Product("Editor", "9.3.0.7"));
			// The cache folder is made after Setup and before the first query.
			Directory.CreateDirectory(Path.Combine(folder, "cache"));

			// Only the Editor entry counts: the other product's 9.9 is passed over, and 9.4 is
			// newer than the installed 9.3.0.7.
			Assert.That(UpdateManager.GetVersionOfAvailableUpdate(), Is.EqualTo("9.4"));
			Assert.That(UpdateInfo.LastQuerySuccessful, Is.True);
			// The same version installed: the update (found by the version in its file name) does not apply
			Assert.That(UpdateInfo.DoesUpdateApply(UpdateInfo.GetUpdateInfo().Updates[1], new UpdateInfo.Product("Editor", "9.4.1.2")), Is.False);
		}
	}
}
