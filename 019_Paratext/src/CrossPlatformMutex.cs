using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using PtxUtils;

namespace Paratext
{
	/// <summary>
	/// A named mutex shared by all processes of this user. On Windows it is a named system mutex; elsewhere
	/// (Mono shares named mutexes only inside one process) it is a lock on a file in the temp folder, which
	/// the system frees when the owning process ends. As with a mutex, the owner may wait on it again and
	/// must release it as often.
	/// </summary>
	internal sealed class CrossPlatformMutex
	{
		private readonly Mutex mutex;
		private readonly string lockFilePath;
		private FileStream lockFile;
		private int ownedCount;

		public CrossPlatformMutex(bool initiallyOwned, string name)
		{
			if (Platform.IsWindows)
				mutex = new Mutex(initiallyOwned, name);
			else
			{
				lockFilePath = Path.Combine(Path.GetTempPath(), name + ".lock");
				if (initiallyOwned)
					WaitOne(0);
			}
		}

		public bool WaitOne(int millisecondsTimeout)
		{
			return WaitOne(millisecondsTimeout, false);
		}

		public bool WaitOne(int millisecondsTimeout, bool exitContext)
		{
			if (mutex != null)
				return mutex.WaitOne(millisecondsTimeout, exitContext);

			lock (this)
			{
				if (ownedCount > 0)
				{
					ownedCount++;
					return true;
				}
				Stopwatch waited = Stopwatch.StartNew();
				while (true)
				{
					FileStream file = new FileStream(lockFilePath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
					try
					{
						file.Lock(0, 1);
						lockFile = file;
						ownedCount = 1;
						return true;
					}
					catch (IOException)
					{
						file.Dispose();
						if (waited.ElapsedMilliseconds >= millisecondsTimeout)
							return false;
						Thread.Sleep(Math.Min(50, millisecondsTimeout));
					}
				}
			}
		}

		public void ReleaseMutex()
		{
			if (mutex != null)
			{
				mutex.ReleaseMutex();
				return;
			}

			lock (this)
			{
				if (ownedCount == 0)
					throw new ApplicationException("The mutex " + Path.GetFileNameWithoutExtension(lockFilePath) + " is not owned.");
				if (--ownedCount == 0)
				{
					lockFile.Unlock(0, 1);
					lockFile.Dispose();
					lockFile = null;
				}
			}
		}
	}
}
