/*
 * Builds the Linux-specific sections of a problem report by overriding three hooks of
 * ProblemReportDetailsCreator, each appending indented "Label: value" lines ending in CRLF to the
 * caller's StringBuilder. Values come from WinForms application info, environment variables,
 * helper utilities and the running runtime.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.Windows.Forms;
using Paratext.Data.ProblemReporter;
using NetLoc;
using PtxUtils;

namespace Paratext.Base
{
	public class LinuxProblemReporterDetailsCreator : ProblemReportDetailsCreator
	{
		protected override void AppendProductDetails(StringBuilder sb)
		{
			sb.AppendFormat("      Product Name: {0}\r\n", Application.ProductName);
			sb.AppendFormat("      Product Version: {0}\r\n", Application.ProductVersion);
		}

		protected override void AppendPlatformDetails(StringBuilder sb)
		{
			// An unset variable returns null, which AppendFormat writes as an empty value.
			sb.AppendFormat("      XDG_CURRENT_DESKTOP: {0}\r\n", Environment.GetEnvironmentVariable("XDG_CURRENT_DESKTOP"));
			sb.AppendFormat("      GDMSESSION: {0}\r\n", Environment.GetEnvironmentVariable("GDMSESSION"));
			sb.AppendFormat("      Linux Distrubution Codename: {0}\r\n", LsbReleaseUtil.Codename);
			sb.AppendFormat("      Linux Distrubution Description: {0}\r\n", LsbReleaseUtil.Description);
			sb.AppendFormat("      Linux Distrubution DistributorID: {0}\r\n", LsbReleaseUtil.DistributorID);
			sb.AppendFormat("      Linux Distrubution Release: {0}\r\n", LsbReleaseUtil.Release);
			// True when pointers are 8 bytes, meaning the current process runs as 64-bit.
			sb.AppendFormat("      64bit OS: {0}\r\n", IntPtr.Size == 8);
			sb.AppendFormat("      CPU: {0}\r\n", UnameUtil.Machine);
			sb.AppendFormat("      Scale-factor: {0}\r\n", DConfUtils.ScaleFactor);
			sb.AppendFormat("      Screen Size: {0}\r\n", Screen.PrimaryScreen.Bounds.Size);
			sb.AppendFormat("      Proc info (statm): {0}\r\n", Process.GetCurrentProcess().GetProcInfo("statm"));
		}

		protected override void AppendDotNetVersion(StringBuilder sb)
		{
			// Reads the product version from the file of the assembly that defines object, so it
			// reports the runtime actually loaded.
			sb.AppendFormat("      .NET Version: {0}\r\n", FileVersionInfo.GetVersionInfo(typeof(object).Assembly.Location).ProductVersion);
		}
	}
}
