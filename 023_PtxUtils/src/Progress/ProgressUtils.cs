using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;

namespace PtxUtils.Progress
{
	/// <summary>
	/// Utilities for tracking progress and canceling long operations. See also ProgressDialogWithTask(?) for
	/// showing a progress bar for an operation.
	/// </summary>
	[StableAPI]
	public abstract class ProgressUtils
	{
		/// <summary>
		/// Normally false.  When the main form is closing, this is
		/// set to true to prevent applications from scheduling anything new to occur on
		/// idle.  This can happen when a background thread calls Refresh for a control
		/// while the main form is closing.
		/// </summary>
		public static bool IsMainFormClosing { get; set; } = false;

		[StableAPI]
		public delegate void BackgroundExecutionAction(BackgroundExecution backgroundExecution);
		[StableAPI]
		public delegate void ExceptionHandlerDelegate(Exception exception);
		[StableAPI]
		public static ProgressUtils Implementation = new DoNothingProgressUtils();

		[StableAPI]
		protected abstract bool OnMainUiThreadInternal { get; }

		[StableAPI]
		protected abstract void InvokeOnUIThreadInternal(ThreadStart action, bool exclusively);

		[StableAPI]
		protected abstract void InvokeLaterOnUIThreadInternal(ThreadStart action);

		protected abstract void InvokeLaterOnUIThreadAllowingReEntryInternal(ThreadStart action);

		[StableAPI]
		protected abstract EventHandler InvokeLaterOnIdleInternal(ThreadStart action, EventHandler cancelIdleEvent);

		protected abstract EventHandler InvokeLaterOnIdleInternal(ThreadStart action, EventHandler cancelIdleEvent, int msDelay);

		[StableAPI]
		protected abstract void CancelInvokeLaterOnIdleInternal(EventHandler idleEvent);

		[StableAPI]
		protected abstract void InvokeLaterOnIdleInternal(ThreadStart action);

		[StableAPI]
		protected abstract void ExecuteInternal(string title, CancelModes cancelMode, ThreadStart action, bool topMost);

		[StableAPI]
		protected abstract void ExecuteOnSameThreadInternal(string title, CancelModes cancelMode, ThreadStart action);

		protected abstract BackgroundExecution CurrentExecutingBackgroundSingleAsyncInternal(BackgroundExecutionAction action);

		[StableAPI]
		protected abstract void ExecuteInBackgroundSingleAsyncInternal(IComponent parentControl, string title,
			CancelModes cancelMode, BackgroundExecutionAction action, ThreadStart cancelAction,
			ExceptionHandlerDelegate exceptionHandler);

		[StableAPI]
		protected abstract BackgroundExecution ExecuteInBackgroundInternal(IComponent parentControl, string title,
			CancelModes cancelMode, Action<IProgressControl> action, ThreadStart cancelAction,
			ExceptionHandlerDelegate exceptionHandler, ProgressBarOptions options = null);

		private sealed class DoNothingProgressUtils : ProgressUtils
		{
			protected override bool OnMainUiThreadInternal => true;

			protected override void InvokeOnUIThreadInternal(ThreadStart action, bool exclusively)
			{
				// Do nothing.
			}

			protected override void InvokeLaterOnUIThreadInternal(ThreadStart action)
			{
				// Do nothing.
			}

			protected override void InvokeLaterOnUIThreadAllowingReEntryInternal(ThreadStart action)
			{
				// Do nothing.
			}

			protected override EventHandler InvokeLaterOnIdleInternal(ThreadStart action, EventHandler cancelIdleEvent)
			{
				// Do nothing.
				return null;
			}

			protected override EventHandler InvokeLaterOnIdleInternal(ThreadStart action, EventHandler cancelIdleEvent, int msDelay)
			{
				// Delayed idle invokes, background executions and lookups are unsupported here and
				// throw, unlike the other members, which silently do nothing.
				throw new NotSupportedException();
			}

			protected override void CancelInvokeLaterOnIdleInternal(EventHandler idleEvent)
			{
				// Do nothing.
			}

			protected override void InvokeLaterOnIdleInternal(ThreadStart action)
			{
				// Do nothing.
			}

			protected override void ExecuteInternal(string title, CancelModes cancelMode, ThreadStart action, bool topMost)
			{
				action();
			}

			protected override void ExecuteOnSameThreadInternal(string title, CancelModes cancelMode, ThreadStart action)
			{
				action();
			}

			protected override BackgroundExecution CurrentExecutingBackgroundSingleAsyncInternal(BackgroundExecutionAction action)
			{
				throw new NotSupportedException();
			}

			protected override void ExecuteInBackgroundSingleAsyncInternal(IComponent parentControl, string title,
				CancelModes cancelMode, BackgroundExecutionAction action, ThreadStart cancelAction,
				ExceptionHandlerDelegate exceptionHandler)
			{
				// Do nothing.
			}

			protected override BackgroundExecution ExecuteInBackgroundInternal(IComponent parentControl, string title,
				CancelModes cancelMode, Action<IProgressControl> action, ThreadStart cancelAction,
				ExceptionHandlerDelegate exceptionHandler, ProgressBarOptions options = null)
			{
				throw new NotSupportedException();
			}
		}

		// This doesn't really belong here. It's aSynchronous.
		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// "asynchronously" jump back to the application's UI thread to execute a particular
		/// delegate.
		/// </summary>
		/// <remarks>This method returns before the delegate executes.
		/// This method exists because it's common to start long running tasks in a background
		/// thread, then need to jump back to the UI thread to update part of the application.
		/// You can't use BeginInvoke or Invoke directly, because they require a window handle
		/// for the target thread. Furthermore BeginInvoke returns a AsyncResult which must
		/// eventually be checked.
		/// We need to both Control.Invoke and Control.BeginInvoke, so it's common code to
		/// implement async simply as a BeginInvoke which ignores the result, and leaves the
		/// Invoke to the inheritor.
		/// Usage:
		///	void SetText(string text)
		/// {
		///		ProgressUtils.InvokeOnUIThread(new ThreadStart(
		///			delegate { this.Text = text ; }));
		/// }
		/// 	Or, more accessibly,
		/// void SetText(string text)
		/// {
		///		ProgressUtils.InvokeOnUIThread(new ThreadStart(UpdateText));
		/// }
		///
		/// void UpdateText()
		/// {
		///		this.Text = this.FileName;
		/// }
		/// </remarks>
		/// ------------------------------------------------------------------------------------
		[StableAPI]
		public static void InvokeOnUIThread(ThreadStart action)
		{
			// exclusively is false here; InvokeExclusivelyOnUIThread is the same call with true.
			Implementation.InvokeOnUIThreadInternal(action, false);
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Asynchronously call an action on the UI thread, and ensure that there will be no other calls
		/// (asynchronous or in between from a UI control), until this one is complete.
		/// </summary>
		/// <example>
		/// void UpdateText()
		/// {
		///		ProgressUtils.InvokeExclusivelyOnUIThread(new ThreadStart(SetText));
		/// }
		/// </example>
		/// ------------------------------------------------------------------------------------
		[StableAPI]
		public static void InvokeExclusivelyOnUIThread(ThreadStart action)
		{
			Implementation.InvokeOnUIThreadInternal(action, true);
		}

		/// <summary>
		/// True if we are currently on the main GUI thread.
		/// </summary>
		[StableAPI]
		public static bool OnMainUiThread => Implementation.OnMainUiThreadInternal;

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Reset the implementation (before shutting down the application).
		/// </summary>
		/// ------------------------------------------------------------------------------------
		public static void ResetImplementation()
		{
			Implementation = new DoNothingProgressUtils();
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Asserts that this is the main thread (e.g. the user's GUI thread).
		/// </summary>
		[StableAPI]
		public static void AssertOnMainUiThread()
		{
			System.Diagnostics.Trace.Assert(OnMainUiThread, "This thread is not the main UI thread (but should be!).");
		}
		#region "Similar to above InvokeOnUIThread"

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Call 'action' on the UI thread as soon as possible after pending events have been
		/// processed.
		/// </summary>
		/// <intended mostly for background threads. For the foreground thread, consider
		/// ProgressUtils.InvokeNowOrLaterOnUIThread</intended>
		/// ------------------------------------------------------------------------------------
		[StableAPI]
		public static void InvokeLaterOnUIThread(ThreadStart action)
		{
			// Requests made while the main form is closing are dropped rather than queued.
			if (!IsMainFormClosing)
				Implementation.InvokeLaterOnUIThreadInternal(action);
		}

		/// <summary>
		/// Call 'action' on the UI thread as soon as possible after pending events have been
		/// processed. Always does an InvokeLater, even if already on the main thread.
		/// </summary>
		/// <remarks>This is useful, for example, when we need to ensure that an event such as a timer
		/// or click handler has completed.</remarks>
		public static void AlwaysInvokeLaterOnUiThread(ThreadStart action)
		{
			// runs no matter what thread
			void WrappedAction()
			{
				action();
			}

			// Unlike InvokeLaterOnUIThread this ignores IsMainFormClosing and always goes through
			// the idle queue.
			Implementation.InvokeLaterOnIdleInternal(WrappedAction);
		}

		/// <summary>
		/// When called from a back ground thread, invoke 'action' on the UI thread later;
		/// when called from the UI thread, invoke it now.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		public static void InvokeNowOrLaterOnUIThread(ThreadStart action)
		{
			if (OnMainUiThread)
			{
				// On the UI thread the action runs synchronously before this returns; from any
				// other thread it is only queued.
				action();
				return;
			}
			InvokeLaterOnUIThread(action);
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Calls an action on the UI thread later, if the specified condition is true.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		public static void InvokeLaterOnUIThreadConditional(bool condition, ThreadStart action)
		{
			if (!condition)
				return;

			InvokeLaterOnUIThread(action);
		}

		/// <summary>
		/// Invokes a delegate on the UI GUI thread after all pending system events are processed.
		/// </summary>
		public static void InvokeLaterOnUIThreadAllowingReEntry(ThreadStart action)
		{
			// Only Debug builds check this; in release it is forwarded from any thread.
			Debug.Assert(OnMainUiThread);

			Implementation.InvokeLaterOnUIThreadAllowingReEntryInternal(action);
		}

		#endregion

		#region Idle
		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Invokes an action on the UI thread when it goes idle (i.e. after all pending system events
		/// have been processed).
		/// </summary>
		/// ------------------------------------------------------------------------------------
		[StableAPI]
		public static EventHandler InvokeLaterOnIdle(ThreadStart action, EventHandler cancelIdleEvent)
		{
			if (!IsMainFormClosing)
				return Implementation.InvokeLaterOnIdleInternal(action, cancelIdleEvent);
			// Callers get null when the main form is closing, so nothing is there to cancel later.
			return null;
		}

		public static EventHandler InvokeLaterOnIdle(ThreadStart action, EventHandler cancelIdleEvent, int msMinDelay)
		{
			if (!IsMainFormClosing)
				return Implementation.InvokeLaterOnIdleInternal(action, cancelIdleEvent, msMinDelay);
			return null;
		}

		[StableAPI]
		public static void CancelInvokeLaterOnIdle(EventHandler idleEvent)
		{
			Implementation.CancelInvokeLaterOnIdleInternal(idleEvent);
		}

		[StableAPI]
		public static void InvokeLaterOnIdle(ThreadStart action)
		{
			Implementation.InvokeLaterOnIdleInternal(action);
		}
		#endregion

		#region Execute

		/// <summary>
		/// Execute an action on a background thread, showing a progress dialog while it runs. Returns only after
		/// the action has been completed or aborted by the user.
		/// </summary>
		/// <remarks>
		/// If the progress dialog is taking too long to be created, the foreground will wait. If this is unacceptable,
		/// consider starting things yourself and using WaitForeverOnDialog() instead.
		/// </remarks>
		[StableAPI]
		public static void Execute(string title, CancelModes cancelMode, ThreadStart action, bool topMost = false)
		{
			Implementation.ExecuteInternal(title, cancelMode, action, topMost);
		}

		/// <summary>
		/// Execute an action on the current thread, showing a progress dialog while it runs. Returns only after
		/// the action has been completed or aborted by the user.
		/// </summary>
		[StableAPI]
		public static void Execute(string title, ThreadStart action)
		{
			// These overloads are always NonCancelable and, with the first, not topmost; the last
			// also passes an empty title.
			Execute(title, CancelModes.NonCancelable, action);
		}

		/// <summary>
		/// Execute an action on the current thread, showing a progress dialog while it runs. Returns only after
		/// the action has been completed or aborted by the user.
		/// </summary>
		[StableAPI]
		public static void Execute(ThreadStart action)
		{
			Execute("", CancelModes.NonCancelable, action);
		}

		/// <summary>
		/// Same as <see cref="Execute"/> without the option of starting a thread, which is needed
		/// for operations that need to occur on the GUI thread.
		/// </summary>
		[StableAPI]
		public static void ExecuteOnSameThread(string title, CancelModes cancelMode, ThreadStart action)
		{
			Implementation.ExecuteOnSameThreadInternal(title, cancelMode, action);
		}

		#endregion

		/// <summary>
		/// Get the BackgroundExecution most recently queued for the specified action. This could
		/// result in a null, likely already completed, or active return value. Note that it
		/// considers "completed" (but not yet "press OK to close") a currently executing status
		/// in order to avoid racing with a new thread and losing the completed state.
		/// </summary>
		/// <returns> null if none queued, or the BackgroundExecution tracking the most recent background task queued.
		/// This would include a task that has completed if the PressOkToClose is still to come.
		/// Once the user closes the dialog, null might be returned, or the most recently completed
		/// task would be returned.</returns>
		public static BackgroundExecution CurrentExecutingBackgroundSingleAsync(BackgroundExecutionAction action)
		{
			return Implementation.CurrentExecutingBackgroundSingleAsyncInternal(action);
		}

		/// <summary>
		/// Execute an action on a background thread, showing a progress dialog while it runs. Returns promptly.
		/// If an existing execution with the same action is still running or pending, use that instead.
		/// </summary>
		/// <remarks>
		/// The caller may elect to use Wait to wait for the action to finish, which causes the event queue
		/// for the GUI thread to be processed.
		/// When using these asynchronous options, whether we are currently on the GUI thread will hurt us in
		/// some cases due to it being immediately executed even on adding the first queued background task.
		/// Be aware of that, because it can cause null reference exceptions when the background tasks release some
		/// resources that the remaining queued tasks expect to be there. For instance, if the kill flags get
		/// immediately stopped (disabling any still queued operations that check for restarting) after restarting
		/// the db mediator, an NRE occurs that huts the program. If you are on a background thread, you can
		/// upgrade the queued action to execute (on the background thread) immediately as the GUI thread moves
		/// on to what is expected to follow it.
		/// </remarks>
		[StableAPI]
		public static void ExecuteInBackgroundSingleAsync(IComponent parentControl, string title, CancelModes cancelMode,
			BackgroundExecutionAction action, ThreadStart cancelAction, ExceptionHandlerDelegate exceptionHandler)
		{
			Implementation.ExecuteInBackgroundSingleAsyncInternal(parentControl, title, cancelMode, action, cancelAction, exceptionHandler);
		}

		/// <summary>
		/// Execute an action on a background thread, showing a progress dialog while it runs. Returns promptly.
		/// If an existing execution with the same action is still running or pending, use that instead.
		/// </summary>
		[StableAPI]
		public static BackgroundExecution ExecuteInBackground(IComponent parentControl, string title, CancelModes cancelMode,
			ThreadStart action, ThreadStart cancelAction, ExceptionHandlerDelegate exceptionHandler,
			ProgressBarOptions options = null)
		{
			// The plain ThreadStart is wrapped to ignore the IProgressControl, so both overloads
			// share one implementation.
			return ExecuteInBackground(parentControl, title, cancelMode, control => action(), cancelAction, exceptionHandler, options);
		}

		/// <summary>
		/// Execute an action on a background thread, showing a progress dialog while it runs.
		/// Returns promptly. If an existing execution with the same action is still running or
		/// pending, use that instead. The action is passed an IProgressControl which it
		/// can update and monitor as it runs.
		/// </summary>
		[StableAPI]
		public static BackgroundExecution ExecuteInBackground(IComponent parentControl, string title, CancelModes cancelMode,
			Action<IProgressControl> action, ThreadStart cancelAction, ExceptionHandlerDelegate exceptionHandler,
			ProgressBarOptions options = null)
		{
			return Implementation.ExecuteInBackgroundInternal(parentControl, title, cancelMode, action, cancelAction, exceptionHandler, options);
		}

		/// <summary>
		/// Utility method for running a foreach loop in parallel on multiple threads. This is a convenience method for threads where the categorization of
		/// exceptions (AggregateExceptions) would prevent all code from both expecting a certain type of thrown exception.
		/// </summary>
		/// <param name="items">Collection</param>
		/// <param name="action">Action to execute on each item</param>
		/// <param name="options">Optional settings for the parallel loop</param>
		public static void RunInParallel<T>(IEnumerable<T> items, Action<T> action, ParallelOptions options = null)
		{
			try
			{
				if (options == null)
				{
					Parallel.ForEach(items, action);
				}
				else
				{
					Parallel.ForEach(items, options, action);
				}
			}
			catch (AggregateException ex)
			{
				// GetBaseException follows the first inner exception; if that is a cancellation it
				// is rethrown alone so callers can catch ProgressCancelledException directly.
				var baseException = ex.GetBaseException();
				if (baseException is ProgressCancelledException)
					throw baseException;

				// Any other failure keeps its AggregateException wrapper.
				throw;
			}
		}
	}
}
