/*
 * Reads a dconf key by running the dconf tool and returning its raw output; the scale factor is
 * read once and then cached.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

namespace PtxUtils
{
	public class DConfUtils
	{
		private static string _scaleFactor = null;

		[SuppressMessage("Gendarme.Rules.Maintainability", "AvoidLackOfCohesionOfMethodsRule",
			Justification = "Static class")]
		public DConfUtils()
		{
		}

		public static string ScaleFactor
		{
			get
			{
				if (_scaleFactor == null)
				{
					_scaleFactor = Read("/com/ubuntu/user-interface/scale-factor").Trim(new[] { '\n', '\r' });
				}
				return _scaleFactor;
			}
		}

		public static string Read(string confSetting)
		{
			var p = new Process();
			p.StartInfo.FileName = "dconf";
			// Single quotes are removed so the key cannot close the quoted argument.
			p.StartInfo.Arguments = string.Format("read '{0}'", confSetting?.Replace("'", ""));
			p.StartInfo.UseShellExecute = false;
			p.StartInfo.RedirectStandardOutput = true;
			try
			{
				p.Start();
			}
			catch
			{
				// An empty string is returned when dconf cannot be started.
				return string.Empty;
			}
			p.WaitForExit();
			return p.StandardOutput.ReadToEnd();
		}
	}
}
