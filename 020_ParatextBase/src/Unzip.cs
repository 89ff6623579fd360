using System;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

namespace Paratext.Base
{
	/// <summary>
	/// Reads a zip file (see <see cref="Zip"/> for writing one) and extracts its entries into a folder.
	/// </summary>
	public class Unzip : IDisposable
	{
		private ZipFile zipFile;

		public void Load(string zipFilePath)
		{
			zipFile = new ZipFile(zipFilePath);
		}

		/// <summary>Extracts the file entries whose names the filter accepts into the folder, keeping their paths</summary>
		public void Extract(Func<string, bool> filter, string folder)
		{
			foreach (ZipEntry entry in zipFile)
			{
				if (!entry.IsFile || !filter(entry.Name))
					continue;
				string path = Path.Combine(folder, entry.Name);
				Directory.CreateDirectory(Path.GetDirectoryName(path));
				using (Stream input = zipFile.GetInputStream(entry))
				using (FileStream output = File.Create(path))
					input.CopyTo(output);
			}
		}

		public void Dispose()
		{
			((IDisposable)zipFile)?.Dispose();
			zipFile = null;
		}
	}
}
