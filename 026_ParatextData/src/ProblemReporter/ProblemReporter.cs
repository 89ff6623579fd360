using System;
using System.Diagnostics;
using Paratext.Data.Feedback;

namespace Paratext.Data.ProblemReporter
{
	/// <summary>
	/// Sends problem reports, with details of the program and the computer, to the feedback server.
	/// </summary>
	public static class ProblemReporter
	{
		/// <summary>Writes the details of the program and the computer into each report</summary>
		public static ProblemReportDetailsCreator ProblemReportDetailsCreator { get; set; }

		/// <summary>Raised while a report is made, so others (e.g. plug-ins) can add details</summary>
		public static event Action<ExtraDetailsEventArgs> ExtraDetailsNeeded;

		/// <summary>
		/// Sends the report. Throws if it can't be sent (it is then queued, see
		/// FeedbackManager.SendQueuedProblemReports).
		/// </summary>
		public static void ReportProblem(ParatextSupportFeedbackData data)
		{
			FeedbackManager.Send(data.ToJson(GetDetails()).ToString());
		}

		/// <summary>Details of the program and the computer, and the extra details others add</summary>
		public static string GetDetails()
		{
			string details = ProblemReportDetailsCreator?.CreateDetails() ?? "";
			var args = new ExtraDetailsEventArgs();
			try
			{
				ExtraDetailsNeeded?.Invoke(args);
			}
			catch (Exception e)
			{
				Trace.TraceWarning("Extra problem report details not added: " + e.Message);
			}
			return details + args.Details;
		}
	}
}
