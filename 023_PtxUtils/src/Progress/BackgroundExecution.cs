using System;
using System.Threading;
using JetBrains.Annotations;

namespace PtxUtils.Progress
{
	[StableAPI]
	public class BackgroundExecution : IDisposable
	{
		private readonly ProgressLauncher launcher;
		private readonly ManualResetEvent completedEvent = new ManualResetEvent(false);
		private readonly ManualResetEvent abortedEvent = new ManualResetEvent(false);
		private volatile bool disposed;

		public BackgroundExecution(ProgressLauncher launcher)
		{
			this.launcher = launcher;
		}

		public void MarkCompleted()
		{
			// Do not change out these lines. It guards against the ProgressOkToClose being called
			// after our binding helper has been disposed of. The reverse just won't work.
			if (IsDisposed)
				return;
			// Once set it stays set, so Wait and Cancel treat the execution as finished from then
			// on.
			completedEvent.Set();
		}

		[StableAPI]
		public void Cancel()
		{
			if (completedEvent.WaitOne(0, false))
				return;
			try
			{
				launcher.Manager.Cancel();

				// Gives the worker 250 ms to honour the cancel request; a timeout is only logged,
				// and the work may still be running when Cancel returns.
				if (!launcher.Wait(250))
				{
					ErrorUtils.LogStackTrace("Cancel did not complete in allotted time. Should check to see if more cancel checks need to be added to code.");
				}
			}
			catch (ProgressCancelledException)
			{
				// just catching this.
			}
		}

		[StableAPI]
		[Obsolete("This should no longer be used since aborting a thread can lead to instability")]
		public void Abort()
		{
			if (abortedEvent.WaitOne(0, false) || completedEvent.WaitOne(0, false))
				return;
			// Set before the launcher abort so a second Abort returns at once.
			abortedEvent.Set();
			launcher.Abort();
			MarkCompleted();
		}

		[StableAPI]
		public bool Aborted =>
			// Do not cache this (i.e. make it a property that is checked when Aborted is accessed).
			// We will dispose of this (generally before these lines are hit), which will
			// invalidate the ManualResetEvent
			abortedEvent.WaitOne(0, false);

		[StableAPI]
		public bool Wait(int milliseconds)
		{
			return completedEvent.WaitOne(milliseconds, false);
		}

		[StableAPI]
		public bool IsDisposed => disposed;

		[StableAPI]
		public void Dispose()
		{
			// Closed events make the other members throw when used; disposed is set only
			// afterwards, so MarkCompleted's IsDisposed check can still pass during Dispose.
			abortedEvent.Close();
			completedEvent.Close();
			disposed = true;
		}
	}
}
