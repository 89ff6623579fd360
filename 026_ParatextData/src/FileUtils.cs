using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Paratext.Data.Encodings;

namespace Paratext.Data
{
	/// <summary>
	/// File and folder operations the program uses on project and settings files.
	/// </summary>
	public static class FileUtils
	{
		/// <summary>Copies a file, creating the destination folder when needed.</summary>
		public static void CopyFile(string sourcePath, string destPath, bool overwrite = false)
		{
			string folder = Path.GetDirectoryName(destPath);
			if (!string.IsNullOrEmpty(folder))
				Directory.CreateDirectory(folder);
			File.Copy(sourcePath, destPath, overwrite);
		}

		/// <summary>
		/// Copies the files of a folder and its sub-folders (those acceptFile accepts, all when null) into another,
		/// calling fileCopied with the path of each copy.
		/// </summary>
		public static void CopyFolder(string sourceFolder, string destFolder, bool overwrite, Func<string, bool> acceptFile,
			Action<string> fileCopied)
		{
			Directory.CreateDirectory(destFolder);
			foreach (string file in Directory.GetFiles(sourceFolder))
			{
				if (acceptFile != null && !acceptFile(file))
					continue;
				string dest = Path.Combine(destFolder, Path.GetFileName(file));
				if (!overwrite && File.Exists(dest))
					continue;
				File.Copy(file, dest, true);
				fileCopied?.Invoke(dest);
			}
			foreach (string folder in Directory.GetDirectories(sourceFolder))
				CopyFolder(folder, Path.Combine(destFolder, Path.GetFileName(folder)), overwrite, acceptFile, fileCopied);
		}

		/// <summary>Creates the folder (and its parents); false when it can't be created.</summary>
		public static bool CreateFolder(string folder)
		{
			try
			{
				Directory.CreateDirectory(folder);
				return true;
			}
			catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException)
			{
				return false;
			}
		}

		/// <summary>True when a file can be created in the folder.</summary>
		public static bool FolderIsWritable(string folder)
		{
			string testFile = Path.Combine(folder, "write-test-" + Guid.NewGuid().ToString("N") + ".tmp");
			try
			{
				File.WriteAllText(testFile, "");
				File.Delete(testFile);
				return true;
			}
			catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException)
			{
				return false;
			}
		}

		/// <summary>True when the text is a well-formed file path.</summary>
		public static bool FileSpecIsValid(string fileSpec)
		{
			if (string.IsNullOrWhiteSpace(fileSpec) || fileSpec.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
				return false;
			string fileName = Path.GetFileName(fileSpec);
			return fileName != "" && fileName.IndexOfAny(Path.GetInvalidFileNameChars()) < 0;
		}

		/// <summary>The folder part of a file path.</summary>
		public static string GetFolderName(string filePath)
		{
			return Path.GetDirectoryName(filePath) ?? "";
		}

		/// <summary>The path of a file relative to a folder that holds it.</summary>
		public static string RelativeFileName(string baseFolder, string filePath)
		{
			string folder = Path.GetFullPath(baseFolder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
			string full = Path.GetFullPath(filePath);
			return full.StartsWith(folder, StringComparison.OrdinalIgnoreCase) ? full.Substring(folder.Length) : full;
		}

		public static long GetFileSize(string filePath)
		{
			return new FileInfo(filePath).Length;
		}

		public static IEnumerable<FileInfo> GetFilesInFolder(string folder, string searchPattern, bool recursive)
		{
			return new DirectoryInfo(folder).GetFiles(searchPattern, recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly);
		}

		/// <summary>Deletes a file (when it exists).</summary>
		public static void SHDeleteFile(string filePath)
		{
			if (File.Exists(filePath))
				File.Delete(filePath);
		}

		/// <summary>Reads a text file written in the given encoding; false when it can't be read.</summary>
		public static bool ReadFile(string filePath, out string text, StringEncoder encoder)
		{
			try
			{
				text = File.ReadAllText(filePath, encoder.Encoding);
				return true;
			}
			catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
			{
				text = null;
				return false;
			}
		}

		/// <summary>Writes text to a new file in the given encoding (an existing file is not overwritten: IOException).</summary>
		public static void WriteTextToFile(string text, string filePath, StringEncoder encoder)
		{
			using (var stream = new FileStream(filePath, FileMode.CreateNew))
			{
				byte[] bytes = encoder.Encoding.GetBytes(text);
				stream.Write(bytes, 0, bytes.Length);
			}
		}

		#region Hashes
		/// <summary>The MD5 of a file, as hexadecimal.</summary>
		public static string CalculateFileMD5(string filePath)
		{
			using (var md5 = MD5.Create())
			using (var stream = File.OpenRead(filePath))
				return ConvertHashToString(md5.ComputeHash(stream));
		}

		/// <summary>The MD5 of each block of the stream in order, followed by the MD5 of the whole stream.</summary>
		public static List<byte[]> CalculateMd5PerBlockAndTotal(Stream stream, long blockSize)
		{
			var hashes = new List<byte[]>();
			using (var total = MD5.Create())
			using (var block = MD5.Create())
			{
				var buffer = new byte[checked((int)blockSize)];
				int read;
				while ((read = ReadBlock(stream, buffer)) > 0)
				{
					hashes.Add(block.ComputeHash(buffer, 0, read));
					total.TransformBlock(buffer, 0, read, null, 0);
				}
				total.TransformFinalBlock(new byte[0], 0, 0);
				hashes.Add(total.Hash);
			}
			return hashes;
		}

		private static int ReadBlock(Stream stream, byte[] buffer)
		{
			int filled = 0;
			int read;
			while (filled < buffer.Length && (read = stream.Read(buffer, filled, buffer.Length - filled)) > 0)
				filled += read;
			return filled;
		}

		/// <summary>A hash as lower-case hexadecimal.</summary>
		public static string ConvertHashToString(byte[] hash)
		{
			var sb = new StringBuilder(hash.Length * 2);
			foreach (byte b in hash)
				sb.Append(b.ToString("x2"));
			return sb.ToString();
		}
		#endregion
	}
}
