using System;
using System.Threading;
using NUnit.Framework;
using Paratext.PTLive;

namespace ParatextTools.Tests
{
	/// <summary>The local live-editing server, called as its clients call it (each call on a thread of its own)</summary>
	[TestFixture]
	public class PTLiveServerTests
	{
		[Test]
		public void ShutdownRequestWhileClientsJoinAndLeaveAnswersWithTheLoad()
		{
			var server = new WCFSyncService();
			server.BringUpServer();
			for (int i = 0; i < 200; i++)
				server.JoinSession("ABC+1", "user" + i, "rev", 1, "1", "computer", "9");
			string error = null;
			var watch = System.Diagnostics.Stopwatch.StartNew();
			var clients = new Thread(() =>
			{
				// another client keeps joining and leaving the session, for less time than the shutdown warning (15 s
				// before the 59 s shutdown) and the 30 s after which the first users count as idle
				for (int i = 0; i < 20000 && error == null && watch.Elapsed < TimeSpan.FromSeconds(10); i++)
				{
					string join = server.JoinSession("ABC+1", "other", "rev", 1, "1", "computer", "9");
					if (!join.StartsWith("<Join", StringComparison.Ordinal))
					{
						error = join;
						break;
					}
					int clientId = int.Parse(join.Split('"')[1]);
					server.LeaveSession(clientId, 2, true);
				}
			});
			clients.Start();
			while (clients.IsAlive && error == null)
			{
				string load = server.BringDownLocalServer();
				if (!load.StartsWith("<Load>", StringComparison.Ordinal))
					error = load;
			}
			clients.Join();
			server.BringUpServer();
			Assert.That(error, Is.Null);
		}
	}
}
