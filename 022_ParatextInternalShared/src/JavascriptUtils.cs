/*
 * Reads the embedded UsfmUtils.js script on first access and keeps its text in a static field for
 * later calls; a missing resource raises FileNotFoundException.
 */
using System.Reflection;
using System.IO;

namespace Paratext.InternalShared
{
	public class JavascriptUtils
	{
		public static string UsfmUtils
		{
			get
			{
				if (usfmUtils == null)
				{
					Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Paratext.InternalShared.JavaScript.UsfmUtils.js");
					if (stream == null)
						throw new FileNotFoundException("UsfmUtils.js");
					usfmUtils = new StreamReader(stream).ReadToEnd();
				}
				return usfmUtils;
			}
		}

		private static string usfmUtils;
	}
}
