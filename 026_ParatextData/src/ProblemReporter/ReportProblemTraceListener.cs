using System;
using System.Diagnostics;

namespace Paratext.Data.ProblemReporter
{
	/// <summary>
	/// Trace listener that reports each failed assertion (Trace.Fail, Debug.Assert) as a problem
	/// through ErrorReporter.Default; other trace output is left to the other listeners.
	/// </summary>
	public class ReportProblemTraceListener : TraceListener
	{
		public override void Fail(string message, string detailMessage)
		{
			ErrorReporter.Default.ReportException(new Exception(string.IsNullOrEmpty(detailMessage)
				? "Assertion failed: " + message
				: "Assertion failed: " + message + " " + detailMessage));
		}

		public override void Write(string message)
		{
		}

		public override void WriteLine(string message)
		{
		}
	}
}
