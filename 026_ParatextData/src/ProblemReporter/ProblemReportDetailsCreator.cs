using System;
using System.Text;

namespace Paratext.Data.ProblemReporter
{
	/// <summary>
	/// Writes the details of the program and the computer at the end of a problem report; each
	/// platform has its own subclass.
	/// </summary>
	public abstract class ProblemReportDetailsCreator
	{
		public string CreateDetails()
		{
			var sb = new StringBuilder();
			sb.Append("Details:\r\n");
			AppendProductDetails(sb);
			sb.AppendFormat("      OS Version: {0}\r\n", Environment.OSVersion);
			AppendPlatformDetails(sb);
			AppendDotNetVersion(sb);
			sb.AppendFormat("      Culture: {0}\r\n", System.Globalization.CultureInfo.CurrentCulture.Name);
			sb.AppendFormat("      Working set: {0} MB\r\n", Environment.WorkingSet / (1024 * 1024));
			return sb.ToString();
		}

		protected abstract void AppendProductDetails(StringBuilder sb);

		protected abstract void AppendPlatformDetails(StringBuilder sb);

		protected abstract void AppendDotNetVersion(StringBuilder sb);
	}
}
