/*
 * Fills in the Windows-specific sections of a problem report by overriding three append hooks of
 * ProblemReportDetailsCreator. Each hook writes indented "Label: value" lines, ended with CRLF,
 * into the StringBuilder it is given.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.Windows.Forms;
using Paratext.Data.ProblemReporter;
using PtxUtils;
using PtxUtils.UI;

namespace Paratext.Base
{
	public class WindowsProblemReportDetailsCreator : ProblemReportDetailsCreator
	{
		protected override void AppendProductDetails(StringBuilder sb)
		{
			sb.AppendFormat("      Product Name: {0}\r\n", Application.ProductName);
			sb.AppendFormat("      Product Version: {0}\r\n", Application.ProductVersion);
		}

		protected override void AppendPlatformDetails(StringBuilder sb)
		{
			sb.AppendFormat("      Graphics Device: {0} \r\n", Platform.GetSystemGraphicsCard());
			sb.AppendFormat("      Graphics Driver: {0} \r\n", Platform.GetSystemGraphicsDriver());
			sb.AppendFormat("      Windows Text Scaling: {0} \r\n", GDI32.GetScalingFactor());
		}

		protected override void AppendDotNetVersion(System.Text.StringBuilder sb)
		{
			// The version is read from the file version info of the assembly that defines object,
			// which is the core runtime library.
			sb.AppendFormat("      .NET Version: {0}\r\n", FileVersionInfo.GetVersionInfo(typeof(object).Assembly.Location).ProductVersion);
		}
	}
}
