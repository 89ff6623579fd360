// Stand-in for SIL.IO.RobustFile of the SIL core library: the file operations the callers use,
// retried a few times when the file is briefly locked by another process (e.g. a virus scanner).
using System;
using System.IO;
using System.Text;
using System.Threading;

namespace SIL.IO
{
	public static class RobustFile
	{
		private const int MaxAttempts = 10;
		private const int RetryDelayMs = 100;

		public static void Copy(string sourceFileName, string destFileName, bool overwrite = false)
		{
			Retry(() => File.Copy(sourceFileName, destFileName, overwrite));
		}

		public static void Move(string sourceFileName, string destFileName)
		{
			Retry(() => File.Move(sourceFileName, destFileName));
		}

		public static void Delete(string path)
		{
			Retry(() => File.Delete(path));
		}

		public static string ReadAllText(string path)
		{
			return Retry(() => File.ReadAllText(path));
		}

		public static string ReadAllText(string path, Encoding encoding)
		{
			return Retry(() => File.ReadAllText(path, encoding));
		}

		public static string[] ReadAllLines(string path)
		{
			return Retry(() => File.ReadAllLines(path));
		}

		public static string[] ReadAllLines(string path, Encoding encoding)
		{
			return Retry(() => File.ReadAllLines(path, encoding));
		}

		public static byte[] ReadAllBytes(string path)
		{
			return Retry(() => File.ReadAllBytes(path));
		}

		public static void WriteAllText(string path, string contents)
		{
			Retry(() => File.WriteAllText(path, contents));
		}

		public static void WriteAllText(string path, string contents, Encoding encoding)
		{
			Retry(() => File.WriteAllText(path, contents, encoding));
		}

		public static void WriteAllBytes(string path, byte[] bytes)
		{
			Retry(() => File.WriteAllBytes(path, bytes));
		}

		private static void Retry(Action action)
		{
			Retry(() => { action(); return true; });
		}

		/// <summary>
		/// Runs the operation, trying again after a short wait while it fails with an IO or access
		/// error; the last failure is passed on to the caller. A missing file or folder is not
		/// waited for.
		/// </summary>
		private static T Retry<T>(Func<T> operation)
		{
			for (int attempt = 1; ; attempt++)
			{
				try
				{
					return operation();
				}
				catch (Exception e) when ((e is IOException || e is UnauthorizedAccessException) &&
					!(e is FileNotFoundException) && !(e is DirectoryNotFoundException) && attempt < MaxAttempts)
				{
					Thread.Sleep(RetryDelayMs);
				}
			}
		}
	}
}
