using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

namespace PtxUtils
{
	/// <summary>
	/// A folder entry that stands for another folder (an NTFS junction on Windows, a symbolic link elsewhere): what is
	/// opened through it is the target folder's.
	/// </summary>
	public static class JunctionPoint
	{
		[DllImport("libc", SetLastError = true)]
		private static extern int symlink(string target, string linkPath);

		[DllImport("libc", SetLastError = true)]
		private static extern int unlink(string path);

		/// <summary>Makes junctionPoint stand for targetDir; an existing junction there is replaced when overwrite.</summary>
		public static void Create(string junctionPoint, string targetDir, bool overwrite)
		{
			targetDir = Path.GetFullPath(targetDir);
			if (!Directory.Exists(targetDir))
				throw new IOException("Target folder does not exist: " + targetDir);
			if (Exists(junctionPoint))
			{
				if (!overwrite)
					throw new IOException("A junction point already exists: " + junctionPoint);
				Delete(junctionPoint);
			}
			else if (Directory.Exists(junctionPoint) || File.Exists(junctionPoint))
				throw new IOException("A folder or file already stands at: " + junctionPoint);

			if (Platform.IsWindows)
			{
				using (Process process = Process.Start(new ProcessStartInfo("cmd.exe",
					"/c mklink /J \"" + junctionPoint + "\" \"" + targetDir + "\"") { UseShellExecute = false, CreateNoWindow = true }))
				{
					process.WaitForExit();
					if (process.ExitCode != 0)
						throw new IOException("Could not create junction point " + junctionPoint);
				}
			}
			else if (symlink(targetDir, junctionPoint) != 0)
				throw new IOException("Could not create junction point " + junctionPoint, new Win32Exception(Marshal.GetLastWin32Error()));
		}

		/// <summary>Removes the junction (not the target folder); nothing happens when there is none.</summary>
		public static void Delete(string junctionPoint)
		{
			if (!Exists(junctionPoint))
				return;
			if (Platform.IsWindows)
				Directory.Delete(junctionPoint); // removes the reparse point only
			else if (unlink(junctionPoint) != 0)
				throw new IOException("Could not delete junction point " + junctionPoint, new Win32Exception(Marshal.GetLastWin32Error()));
		}

		/// <summary>True when the path is a junction (or symbolic link).</summary>
		public static bool Exists(string path)
		{
			try
			{
				return (File.GetAttributes(path) & FileAttributes.ReparsePoint) != 0;
			}
			catch (IOException)
			{
				return false; // nothing there
			}
		}
	}
}
