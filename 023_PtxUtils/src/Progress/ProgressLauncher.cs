using System;
using System.Diagnostics;
using System.Threading;
using JetBrains.Annotations;
using PtxUtils;

namespace PtxUtils.Progress
{
	/// <summary>
	/// Helper class to encapsulate some of the ugliness of starting a separate thread for execution of
	/// an action while waiting to determine whether it has started or, once started, has completed.
	/// This is used by <see cref="ProgressUtils"/> and is unlikely to be useful for most application code.
	/// </summary>
	public class ProgressLauncher : IDisposable
	{
		/// <summary>Unit testing uses this to cover a bug in .NET 2.0, and as perf opt if desired</summary>
		internal static bool DisableAsyncDelegates { get; set; }

		/// <summary>
		/// Async delegates are used only when no debugger is attached, the platform is not Linux
		/// and tests have not turned them off; otherwise a named Thread runs RunAction, and only
		/// then is thread set before the action starts.
		/// </summary>
		readonly bool useAsyncDelegates = !Debugger.IsAttached && !Platform.IsLinux && !DisableAsyncDelegates;
		readonly ManualResetEvent actionStartedEvent = new ManualResetEvent(false);
		readonly ManualResetEvent actionCompletedEvent = new ManualResetEvent(false);
		readonly CancelModes cancelMode;
		readonly ThreadStart action;
		private Thread thread;
		/// <summary>
		/// Volatile because the worker thread writes it and Start polls it on the calling thread;
		/// it stays null until RunAction has reset and configured Progress.Mgr.
		/// </summary>
		volatile Progress mgr;
		private IAsyncResult ar;
		private ThreadStart dlgt;
		private volatile Exception exception;
		private bool cleanedup;

		public ProgressLauncher(ThreadStart action, CancelModes cancelMode)
		{
			this.action = action;
			this.cancelMode = cancelMode;
		}

		public Progress Manager => mgr;

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Open things up and starts the other thread.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		public void Start()
		{
			this.dlgt = RunAction;
			if (useAsyncDelegates)
				ar = dlgt.BeginInvoke(null, null);
			else
			{
				// This is needed for running on Mono for some reason.  Don't know why.
				thread = new Thread(this.dlgt)
				{
					// This name can potentially be used in a log file to diagnose issues.
					Name = "Progress Launcher Task"
				};

				// Fundamentally, Starting the thread doesn't wait for the thread itself to start
				// executing the function (however long that might take) but rather starts a timer
				// that guarantees the thread will start executing at some point.
				// So the main thread has to now wait for the newly created worker thread to start executing.
				thread.Start();
			}

			// This time period starts at the point where the thread is kicked off to run RunAction. At the
			// end of this first wait we have effectively waited for the thread to start running RunAction.
			actionStartedEvent.WaitOne(10000, false);

			// This is to give us more info on what seems to be intermittent problem. If nothing else it
			// can help us determine if we're possibly waiting in too short an interval.
			int numSecondsWaited = 10;
			// Waits at most nine 10-second slices in all, 10 before the loop plus 8 more, about 90
			// seconds, and stops early once mgr is set or the worker has recorded an exception.
			while (mgr == null && exception == null && numSecondsWaited <= 80)
			{
				Trace.TraceInformation("### Waited {0} seconds.  Still waiting for the thread to start.", numSecondsWaited);
				numSecondsWaited += 10;

				// This final wait for up the thread to start executing RunAction is what used to be the only
				// wait, which is now repeated (with a total time for waiting of the entire period that used
				// to be the entire wait).
				actionStartedEvent.WaitOne(10000, false);
			}

			// A null mgr here means RunAction never reached the point of publishing the manager,
			// so callers can rely on Manager being non-null after Start returns.
			if (mgr == null)
			{
				if (exception != null)
					ErrorUtils.LogException(exception);

				throw new InvalidOperationException("Worker thread died unexpectedly");
			}
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// After starting, wait this long for the thread to finish. If the thread is aborted,
		/// this throws a ProgressCancelledException
		/// </summary>
		/// <returns>True if completed before the timeout, False if not</returns>
		/// ------------------------------------------------------------------------------------
		public bool Wait(int milliseconds)
		{
			// After cleanup the result is already settled, so later calls report completion
			// without waiting or rethrowing.
			if (cleanedup)
				return true;

			if (!actionCompletedEvent.WaitOne(milliseconds, false))
			{
				// The dlgt.RemoteInvoke seems to get somehow hung and doesn't quit when the user presses Cancel
				// even though the RunAction (or whatever it points to) call returns and no exception is thrown.
				// In case that is really happening, we need to have another way of detecting that the thread has
				// exited, as well as know if it exited normally or aborted. The funky timing we have to use above
				// when we wait for the task to start doesn't apply here because we're actually waiting for the task
				// to finish; so a simple timeout is OK.
				if (thread != null && !thread.IsAlive)
				{
					// The thread ended without RunAction signalling, so the event is set here so
					// that Completed and Abort also see it as finished.
					actionCompletedEvent.Set();
					mgr.Reset();
					cleanedup = true;
					if (exception != null)
						throw exception;
					return true;
				}
				return false;
			}
			try
			{
				// Set before EndInvoke or Join so that any exception rethrown below still leaves
				// the launcher marked as finished.
				cleanedup = true;
				if (useAsyncDelegates)
				{
					// EndInvoke rethrows whatever RunAction rethrew, but
					// ProgressCancelledException was swallowed there, so cancellation is seen
					// through mgr.Cancelled instead.
					dlgt.EndInvoke(ar);
				}
				else
				{
					thread.Join();
					if (exception != null)
					{
						ErrorUtils.SaveStackTrace(exception);
						throw exception;
					}
				}
				// In non-abortable modes a cancelled run still counts as a normal completion; only
				// Abortable turns it into ProgressCancelledException.
				if (mgr.Cancelled)
				{
					cleanedup = true;
					if (cancelMode == CancelModes.Abortable)
						throw new ProgressCancelledException();
				}
				return true;
			}
			catch (Exception ex)
			{
				// The abort may arrive wrapped, so the whole InnerException chain is searched
				// rather than only the outer exception.
				if (IsThreadAbort(ex))
				{
					// This really ought to be unreachable...
					cleanedup = true;
					throw new ProgressCancelledException();
				}
				throw;
			}
		}

		/// <summary>
		/// True while an abortable, cancelled worker thread is still running; with async delegates
		/// thread is only set once RunAction runs.
		/// </summary>
		public bool Aborting => thread != null && thread.IsAlive &&
			cancelMode == CancelModes.Abortable && mgr.Cancelled;

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Check if the main processing has completed, i.e. calling <see cref="Wait"/> won't block.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		public bool Completed
		{
			get
			{
				if (cleanedup)
					return true;

				if (actionCompletedEvent.WaitOne(0, false))
					return true;
				// also check the thread, since the actionCompletedEvent won't be set if the thread was aborted.
				if (thread != null && !thread.IsAlive)
				{
					actionCompletedEvent.Set();
					return true;
				}

				return false;
			}
		}

		public void Abort()
		{
			if (cleanedup || actionCompletedEvent.WaitOne(0, false))
				return;
			// Marked first so that Wait and Completed short-circuit even if the thread outlives
			// the 500 ms grace period below.
			cleanedup = true;
			if (thread != null && thread.IsAlive)
			{
				thread.Abort();
				int count = 0;
				// Up to 500 msec for the thread to finish.
				while (thread.IsAlive && count++ < 20)
					Thread.Sleep(25);
			}
			// The shared manager is reset and completion signalled even if the thread is still
			// alive after the grace period.
			mgr.Reset();
			actionCompletedEvent.Set();
		}

		private void RunAction()
		{
			try
			{
				if (thread == null)
				{
					// Remember the thread in case we need to decide if it is
					// dead before completing.
					thread = Thread.CurrentThread;
				}
				// Clear the Mgr first, in case the user has tried again...  Not
				// sure why, but I thought I needed this; otherwise the code
				// seems to hang forever waiting for m_actionStarted above.
				Progress.Mgr.Reset();
				Progress.Mgr.AllowAbort = cancelMode == CancelModes.Abortable;
				// Publishing mgr is the signal Start waits for, so it must follow the Reset and
				// AllowAbort setup or Start could return with a stale manager.
				mgr = Progress.Mgr;		// yes, this must come after the lines above.
				actionStartedEvent.Set();
				action();
			}
			catch (Exception ex)
			{
				exception = ex;
				if (IsThreadAbort(ex))
					Trace.TraceInformation("### {0}", "The following ThreadAbortException probably happened because the thread was cancelled. " +
						"The stack trace is helpful because it shows where the execution was interrupted.");
				ErrorUtils.LogException(ex);

				// With a dedicated thread the exception is kept for Wait to rethrow; with async
				// delegates it is rethrown here so EndInvoke surfaces it, except for cancellation.
				if (useAsyncDelegates)
				{
					mgr.Reset();
					if (!(ex is ProgressCancelledException))
						throw;
				}
			}
			finally
			{
				// Always signalled, even on failure, so Wait never blocks on a worker that threw.
				actionCompletedEvent.Set();
			}
		}

		private static bool IsThreadAbort(Exception ex)
		{
			do
			{
				if (ex is ThreadAbortException)
					return true;
				ex = ex.InnerException;
			} while (ex != null);
			return false;
		}

		#region IDisposable Members

		public void Dispose()
		{
			actionStartedEvent.Close();
			actionCompletedEvent.Close();
		}
		#endregion
	}
}
