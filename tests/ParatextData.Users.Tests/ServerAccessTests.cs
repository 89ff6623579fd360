/*
 * Shared fixture, spread over partial files, that runs one local StandInServer for all its tests.
 * It also redirects the program's config folder to a unique temp folder. Setup finds a free port,
 * starts the server there, and writes InternetSettings.xml so all server access goes to the
 * server's BaseAddress. The tests check registration refusal, plain REST reads and errors, and
 * problem reports. The server counts refused registry requests across tests, so each test compares
 * against the count it saw at its start.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Xml.Linq;
using NUnit.Framework;
using Paratext.Data;
using Paratext.Data.Feedback;
using Paratext.Data.ProblemReporter;
using Paratext.Data.RegistryServerAccess;
using Paratext.Data.Users;
using ServerStandIns;

namespace ParatextData.Users.Tests
{
	[TestFixture]
	public partial class ServerAccessTests
	{
		/// <summary>
		/// Unique per run; teardown deletes it with everything the tests wrote.
		/// </summary>
		private string folder;
		private StandInServer server;

		[OneTimeSetUp]
		public void StartServer()
		{
			folder = Path.Combine(Path.GetTempPath(), "UsersTests" + Guid.NewGuid().ToString("N"));
			// The program's data folder (under the user's config folder) is made here, before
			// anything reads it, with the internet settings pointing at the local stand-in.
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(folder, "config"));
			// Both variables point at the same folder, so the config lookup lands there whichever
			// variable the platform reads.
			Environment.SetEnvironmentVariable("APPDATA", Path.Combine(folder, "config"));
			// Port 0 lets the system pick a free loopback port; the listener is stopped so the
			// server can bind that port.
			var portFinder = new TcpListener(IPAddress.Loopback, 0);
			portFinder.Start();
			int port = ((IPEndPoint)portFinder.LocalEndpoint).Port;
			portFinder.Stop();
			server = new StandInServer(port, Path.Combine(folder, "server"));
			Directory.CreateDirectory(ParatextInfo.AppDataFolder);
			// InternetUse "Unrestricted" allows access, and ServerBase sends it to the local
			// server.
			new XElement("InternetSettings",
				new XElement("InternetUse", "Unrestricted"),
				new XElement("ServerBase", server.BaseAddress)).Save(Path.Combine(ParatextInfo.AppDataFolder, "InternetSettings.xml"));
		}

		[OneTimeTearDown]
		public void StopServer()
		{
			server.Dispose();
			// Recursive delete removes the projects and server files the tests left.
			Directory.Delete(folder, true);
		}

		[Test]
		public void Registration_WithNameAndCode_IsRefusedByRegistryServer()
		{
			int refusedBefore = server.RegistryRequestsRefused;
			RegistryServer.Initialize(null, RegistrationInfo.DefaultUser);
			Assert.That(RegistrationInfo.DefaultUser.IsValid, Is.False, "no registration");
			// With no registration, nothing is sent, so the refusal count stays the same.
			Assert.That(server.RegistryRequestsRefused, Is.EqualTo(refusedBefore), "no registration is not sent to the server");

			// Without this, the registration already read would be used instead of the file
			// written next.
			RegistrationInfo.DeleteRegistration(); // forgets the empty registration read above
			new XElement("RegistrationInfo",
				new XElement("Name", "Some User"),
				new XElement("Code", "ABCDEF-123456-GHIJKL")).Save(Path.Combine(ParatextInfo.AppDataFolder, "RegistrationInfo.xml"));
			RegistryServer.Initialize(null, RegistrationInfo.DefaultUser);

			Assert.That(RegistrationInfo.DefaultUser.Name, Is.EqualTo("Some User"));
			Assert.That(RegistrationInfo.DefaultUser.IsValid, Is.False);
			// The name and code are read, but the server refuses them, so validation fails.
			Assert.That(RegistryServer.Default.ValidateRegistration(), Is.False);
			Assert.That(server.RegistryRequestsRefused, Is.GreaterThan(refusedBefore), "the registry server was asked");
		}

		[Test]
		public void RESTClient_ReadsAnswerOfLocalServer_AndErrorAnswerThrows()
		{
			// Files under the server folder's "update" subfolder are answered at "update/".
			string updateFolder = Path.Combine(folder, "server", "update");
			Directory.CreateDirectory(updateFolder);
			File.WriteAllText(Path.Combine(updateFolder, "UpdateInfo.xml"), "<UpdateInfo/>");
			// The registry address comes from the ServerBase written in setup.
			Assert.That(new Uri(InternetAccess.RegistryServer).Host, Is.EqualTo("127.0.0.1"));

			var client = new RESTClient(server.BaseAddress + "update/", ApplicationProduct.DefaultVersion);

			Assert.That(client.Get("UpdateInfo.xml"), Is.EqualTo("<UpdateInfo/>"));
			// The extra arguments are one query name and value; the file does not exist.
			var e = Assert.Throws<HttpException>(() => client.Get("Missing.xml", "version", "1"));
			// The error status and the server's answer body are both carried on the HttpException.
			Assert.That(e.Code, Is.EqualTo(HttpStatusCode.NotFound));
			Assert.That(e.Body, Is.EqualTo("not found"));
		}

		[Test]
		public void ProblemReport_ReachesFeedbackServer_WithExtraDetails()
		{
			Action<ExtraDetailsEventArgs> addDetails = args => args.AddDetails("Loaded plugin: Test");
			// The handler is on a static event, so it is removed in finally to keep it out of
			// later tests.
			ProblemReporter.ExtraDetailsNeeded += addDetails;
			try
			{
				ProblemReporter.ReportProblem(new ParatextSupportFeedbackData("PT", FeedbackType.SupportQuestion,
					"It broke", "User : Some User", "user@example.org", null, false,
					new[] { new FeedbackAttachment("Stack.txt", new byte[] { 65 }) }));
			}
			finally
			{
				ProblemReporter.ExtraDetailsNeeded -= addDetails;
			}

			// The server stores each report in its ReceivedFolder under a name ending in
			// feedback_reports.txt; the first such file is read.
			string report = File.ReadAllText(Directory.GetFiles(server.ReceivedFolder, "*feedback_reports.txt")[0]);
			StringAssert.Contains("It broke", report);
			StringAssert.Contains("Loaded plugin: Test", report);
			// The attachment's file name appears in the stored report.
			StringAssert.Contains("Stack.txt", report);
		}
	}
}
