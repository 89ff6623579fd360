using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using DblUploader;
using Newtonsoft.Json.Linq;
using NUnit.Framework;
using ServerStandIns;

namespace DblUploader.Tests
{
	[TestFixture]
	public class DblClientTests
	{
		[Test]
		public void UploadJobStart_ReachesLocalServer_AndAnswerIsRead()
		{
			string folder = Path.Combine(Path.GetTempPath(), "DblTests" + Guid.NewGuid().ToString("N"));
			var portFinder = new TcpListener(IPAddress.Loopback, 0);
			portFinder.Start();
			int port = ((IPEndPoint)portFinder.LocalEndpoint).Port;
			portFinder.Stop();
			using (var server = new StandInServer(port, folder))
			{
				// The stand-in runs on a free port here, not on the one of the ServerBase setting, so the
				// requests base is pointed at its upload path.
				typeof(DblConnectionInfo).GetField("RequestsBaseUrl", BindingFlags.Static | BindingFlags.NonPublic)
					.SetValue(null, server.BaseAddress + "dblnext/upload/v1/");
				var token = new DblToken { TokenId = "id", ExpiresIn = 3600 };

				var result = new DblAdapter(token).PostUploadJobStart(new JObject { ["project"] = "ABC" });

				string received = (string)result["received"];
				Assert.That(received, Does.EndWith("upload-job.txt"));
				Assert.That(File.ReadAllText(Path.Combine(server.ReceivedFolder, received)), Is.EqualTo(new JObject { ["project"] = "ABC" }.ToString()));
			}
			Directory.Delete(folder, true);
		}

		[Test]
		public void CallWithoutToken_OpensTheLoginWindow_AndEndsInAnAuthenticationErrorWhenNoLoginIsMade()
		{
			// The login window's browser (WebView2) is not available here, so the window closes without a token.
			Assert.Throws<System.Security.Authentication.AuthenticationException>(() => new DblAdapter(null).GetUserInfo());
		}
	}
}
