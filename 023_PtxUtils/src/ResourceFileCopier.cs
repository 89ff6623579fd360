/*
 * Extracts each embedded resource whose name begins with the given prefix into the output
 * directory, creating the directory first and copying bytes through a 1 KB buffer.
 */
using System;
using System.IO;
using System.Reflection;

namespace PtxUtils
{
	public static class ResourceFileCopier
	{
		public static void CopyResourcesToFiles(Assembly assembly, string prefix, string outputPath)
		{
			// copy resources to files
			var buf = new byte[1024];
			Directory.CreateDirectory(outputPath);
			foreach (var name in assembly.GetManifestResourceNames())
			{
				if (name.StartsWith(prefix, StringComparison.Ordinal))
				{
					// The prefix is cut off to make the file name, so with prefix "Res." the
					// resource "Res.a.txt" becomes a.txt; FileMode.Create overwrites an existing
					// file.
					var outfile = new FileStream(Path.Combine(outputPath, name.Substring(prefix.Length)),
												 FileMode.Create);
					var stream = assembly.GetManifestResourceStream(name);
					for (;;)
					{
						var n = stream.Read(buf, 0, buf.Length);
						if (n <= 0)
							break;
						outfile.Write(buf, 0, n);
					}
					outfile.Close();
					stream.Close();
				}
			}
		}
	}
}
