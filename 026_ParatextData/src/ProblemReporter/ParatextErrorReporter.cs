using System;
using System.Threading;
using System.Windows.Forms;
using Paratext.Data.Feedback;

namespace Paratext.Data.ProblemReporter
{
	/// <summary>
	/// Error reporter of a windows program: exceptions go to the given reporter (which shows them to
	/// the user), and exceptions on the windows thread are caught as well.
	/// </summary>
	public class ParatextErrorReporter : ErrorReporter
	{
		private readonly Action<Exception, FeedbackAttachment[]> reportException;

		public ParatextErrorReporter(Action<Exception, FeedbackAttachment[]> reportException)
		{
			this.reportException = reportException;
		}

		/// <summary>Raised for an exception on the windows thread, in place of reporting it</summary>
		public event ThreadExceptionEventHandler ApplicationThreadExceptionThrown;

		public override void InitializeExceptionHandlers()
		{
			base.InitializeExceptionHandlers();
			Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
			Application.ThreadException += OnThreadException;
		}

		public override void ReportException(Exception exception, FeedbackAttachment[] attachments = null)
		{
			base.ReportException(exception, attachments);
			reportException(exception, attachments ?? new FeedbackAttachment[0]);
		}

		private void OnThreadException(object sender, ThreadExceptionEventArgs e)
		{
			if (ApplicationThreadExceptionThrown != null)
				ApplicationThreadExceptionThrown(sender, e);
			else
				ReportException(e.Exception);
		}
	}
}
