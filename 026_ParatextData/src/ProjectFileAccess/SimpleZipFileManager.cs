using System;
using System.IO;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;

namespace Paratext.Data.ProjectFileAccess
{
	/// <summary>
	/// Read access to the files of a project zipped in one file (e.g. a backup), by their paths in the zip file. Files
	/// written go to a temporary folder (of the given name), deleted when this is disposed.
	/// </summary>
	public class SimpleZipFileManager : ProjectFileManager, IDisposable
	{
		private readonly ZipFile zipFile;

		public SimpleZipFileManager(ZipFile zipFile, string tempFolder)
			: base(null, Path.Combine(Path.GetTempPath(), tempFolder))
		{
			this.zipFile = zipFile;
		}

		public override bool Exists(string relFilePath)
		{
			return zipFile.GetEntry(relFilePath.Replace('\\', '/')) != null || base.Exists(relFilePath);
		}

		public override TextReader OpenFileForRead(string relFilePath, Encoding encoding = null)
		{
			ZipEntry entry = zipFile.GetEntry(relFilePath.Replace('\\', '/'));
			if (entry == null)
				return base.OpenFileForRead(relFilePath, encoding);
			return new StreamReader(zipFile.GetInputStream(entry), encoding ?? Encoding.UTF8, true);
		}

		public void Dispose()
		{
			if (Directory.Exists(ProjectDirectory))
				Directory.Delete(ProjectDirectory, true);
		}
	}
}
