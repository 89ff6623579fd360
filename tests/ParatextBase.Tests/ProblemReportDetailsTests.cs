using System.Text.RegularExpressions;
using NUnit.Framework;
using Paratext.Base;

namespace ParatextBase.Tests
{
	[TestFixture]
	public class ProblemReportDetailsTests
	{
		/// <summary>On Linux a problem report's details include the process's memory figures from /proc (statm).</summary>
		[Test]
		public void LinuxDetails_IncludeProcStatm()
		{
			string details = new LinuxProblemReporterDetailsCreator().CreateDetails();
			Assert.That(Regex.IsMatch(details, @"Proc info \(statm\): \d+( \d+){6}\r\n"), Is.True, details);
		}
	}
}
