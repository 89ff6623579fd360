using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using Paratext.Data.Feedback;

namespace CBUtilities
{
	/// <summary>
	/// Shows and logs the exceptions the Concordance Builder and the Names Index Tool don't handle.
	/// </summary>
	public static class ExceptionReporter
	{
		public static void CBExceptionReporter(Exception exception, FeedbackAttachment[] attachments)
		{
			Trace.TraceError("### " + CBGlobal.ApplicationName + " error: " + exception);
			Trace.Flush();
			MessageBox.Show(string.Format(NetLoc.Localizer.Str("ExceptionReporter_1",
				"An error occurred in {0}:\n\n{1}\n\nThe details are written to the log file."),
				CBGlobal.ApplicationName, exception.Message), CBGlobal.ApplicationName,
				MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		public static void CBThreadExceptionHandler(object sender, ThreadExceptionEventArgs e)
		{
			// A cancelled job is not an error.
			if (e.Exception is CBCancelledException)
				return;
			CBExceptionReporter(e.Exception, new FeedbackAttachment[0]);
		}

		public static void CBUnknownExceptionHandler(object sender, UnhandledExceptionEventArgs e)
		{
			if (e.ExceptionObject is Exception exception)
				CBExceptionReporter(exception, new FeedbackAttachment[0]);
		}
	}
}
