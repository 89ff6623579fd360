using System;
using System.Diagnostics;
using Paratext.Data.Feedback;

namespace Paratext.Data.ProblemReporter
{
	/// <summary>
	/// Where the program's code hands exceptions it can't deal with. This one writes them to the
	/// trace log; a program sets Default to one that shows them to the user (ParatextErrorReporter).
	/// </summary>
	public class ErrorReporter
	{
		public static ErrorReporter Default { get; set; } = new ErrorReporter();

		/// <summary>Raised for an exception no code caught, in place of reporting it</summary>
		public event UnhandledExceptionEventHandler ApplicationUnknownExceptionThrown;

		/// <summary>Makes exceptions no code caught come here</summary>
		public virtual void InitializeExceptionHandlers()
		{
			AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
		}

		public virtual void ReportException(Exception exception, FeedbackAttachment[] attachments = null)
		{
			Trace.TraceError("Exception reported: " + exception);
		}

		private void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			if (ApplicationUnknownExceptionThrown != null)
				ApplicationUnknownExceptionThrown(sender, e);
			else
				ReportException(e.ExceptionObject as Exception ?? new Exception(Convert.ToString(e.ExceptionObject)));
		}
	}
}
