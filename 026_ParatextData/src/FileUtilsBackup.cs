using System;
using System.IO;

namespace Paratext.Data
{
	/// <summary>
	/// Writing a file outside a project through a temporary file, keeping the old one as a .bak.
	/// </summary>
	public static class BackupFileUtils
	{
		/// <param name="path">the file</param>
		/// <param name="writeFile">writes the temporary file (given its path)</param>
		/// <param name="validateFile">checks the temporary file (given its path) before it takes the file's place</param>
		public static void WriteFileCreatingBackup(string path, Action<string> writeFile, Action<string> validateFile)
		{
			string tempPath = path + ".tmp";
			writeFile(tempPath);
			validateFile?.Invoke(tempPath);
			if (File.Exists(path))
				File.Replace(tempPath, path, path + ".bak");
			else
				File.Move(tempPath, path);
		}
	}
}
