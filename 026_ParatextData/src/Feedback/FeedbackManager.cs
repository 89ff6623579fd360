using System;
using System.Diagnostics;
using System.IO;
using Paratext.Data.RegistryServerAccess;

namespace Paratext.Data.Feedback
{
	/// <summary>
	/// Sends feedback reports to the feedback server (under the internet settings' server base).
	/// A report that can't be sent is kept in the ProblemReports folder of the program's data and
	/// sent by SendQueuedProblemReports.
	/// </summary>
	public static class FeedbackManager
	{
		/// <summary>The program's tracker details (set by Initialize)</summary>
		public static TrackerDetailsManager TrackerManager { get; private set; }

		public static void Initialize(TrackerDetailsManager trackerManager)
		{
			TrackerManager = trackerManager;
		}

		private static string QueueFolder => Path.Combine(ParatextInfo.AppDataFolder, "ProblemReports");

		/// <summary>
		/// Sends a report (JSON) to the feedback server. If it can't be sent it is queued and the
		/// error is thrown on.
		/// </summary>
		internal static void Send(string reportJson)
		{
			try
			{
				Post(reportJson);
			}
			catch (Exception)
			{
				Directory.CreateDirectory(QueueFolder);
				File.WriteAllText(Path.Combine(QueueFolder, DateTime.UtcNow.Ticks + ".json"), reportJson);
				throw;
			}
		}

		/// <summary>Sends the reports that could not be sent before; those that still can't stay queued</summary>
		public static void SendQueuedProblemReports()
		{
			if (!Directory.Exists(QueueFolder) || InternetAccess.Status == InternetUse.Never)
				return;
			foreach (string file in Directory.GetFiles(QueueFolder, "*.json"))
			{
				try
				{
					Post(File.ReadAllText(file));
					File.Delete(file);
				}
				catch (Exception e)
				{
					Trace.TraceWarning("Queued problem report not sent: " + e.Message);
					return;
				}
			}
		}

		private static void Post(string reportJson)
		{
			var client = new RESTClient(InternetAccess.FeedbackServer, ApplicationProduct.DefaultVersion);
			client.PostJsonFormData(new RESTClient.CgiCallOptions(), "reports", reportJson);
		}
	}
}
