using System;
using System.Text;

namespace Paratext.Data.ProblemReporter
{
	/// <summary>
	/// Collects extra lines for a problem report (see ProblemReporter.ExtraDetailsNeeded).
	/// </summary>
	public class ExtraDetailsEventArgs : EventArgs
	{
		private readonly StringBuilder details = new StringBuilder();

		public void AddDetails(string line)
		{
			details.Append("      ").Append(line).Append("\r\n");
		}

		public string Details => details.ToString();
	}
}
