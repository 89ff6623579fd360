using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using System.Timers;
using System.Windows.Forms;
using PtxUtils.Progress;

namespace PtxUtils.UI.Progress
{
	/// <summary>
	/// Provide a way to execute a long-running task in background and provide a progress indicator,
	/// periodically retrieving results.
	/// This class derives from PtxUtils.Progress.ProgressUtils, thus
	/// implementing all of the ProgressUtils interface; thus preventing the need to
	/// compile in Windows.Forms references into the base ProgressUtils class.
	/// </summary>
	public class ProgressUtilsImpl : ProgressUtils
	{
		/// <summary>
		/// True only while a posted InvokeLaterOnUIThread action runs. Posts that arrive meanwhile
		/// go to the postponed list instead of nesting.
		/// </summary>
		private bool runningInvokeLaterOnUIThreadAction;
		/// <summary>
		/// True while ExecuteOnSameThread shows its popup. Exclusive InvokeOnUIThread calls skip
		/// their action during that time and retry afterwards.
		/// </summary>
		private bool inExecuteOnSameThread;
		private readonly SynchronizationContext uiSynchronizationContext;
		private readonly Thread uiSynchronizationThread;
		private readonly List<ThreadStart> postponedInvokeLaterOnUIThreadActions = new List<ThreadStart>();
		/// <summary>True once the UI thread's main message loop has ended (read under Mono only)</summary>
		private bool mainLoopEnded;
		public static bool RightToLeft = false;

		/// <summary>
		/// Must be constructed on the UI thread, because the current thread and its synchronization
		/// context are captured as the UI identity.
		/// </summary>
		public ProgressUtilsImpl()
		{
			// Force instantiation of the Windows.Forms.CursorToolTip class, in case we end up using
			// it on a thread-pool thread. .NET may complain because it hasn't been created on an STA
			// thread if we rely on lazy initialization.
			System.Windows.Forms.Control c = new Control();

			uiSynchronizationContext = SynchronizationContext.Current;
			uiSynchronizationThread = Thread.CurrentThread;
			Application.ThreadExit += (s, e) => mainLoopEnded |= Thread.CurrentThread == uiSynchronizationThread;
		}


		public bool IsRunningInvokeLaterOnUIThreadAction { get { return runningInvokeLaterOnUIThreadAction; } }

		// ------ Methods ------

		protected override bool OnMainUiThreadInternal
		{
			get
			{
				// With no context captured, every thread counts as the UI thread, so all invoke
				// calls run inline.
				if (uiSynchronizationContext == null)
					return true;	// prevent infinite loop when Props.Instance.MainWindow is called in a unit test where the main form didn't get instantiated.

				if (uiSynchronizationThread != null && uiSynchronizationThread.Equals(Thread.CurrentThread))
					return true;

				return uiSynchronizationContext.Equals(SynchronizationContext.Current);
			}
		}

		/// <summary>
		/// Invokes the specified method immediately - blocks execution on the current thread until
		/// after the method has completed execution.
		/// <para/>
		/// WARNING: any second thread that had the UI Thread blocked with Invokeing itself, e.g., a background worker
		/// using the default behavior of Control.Invoke(), is subject to hanging the MainUIThread if the second thread
		/// tries to do anything that requires the MainUIThread.
		/// </summary>
		/// <param name="action">Type of action to invoke.</param>
		/// <param name="exclusively">True to prevent simultaneous execution of ExecuteOnSameThread() and InvokeOnUIThread().</param>
		protected override void InvokeOnUIThreadInternal(ThreadStart action, bool exclusively)
		{
			if (action == null)
				return;

			// Already on the UI thread: the action runs directly and its exceptions propagate
			// unchanged.
			if (OnMainUiThread)
			{
				action();
				return;
			}

			#region Description of bugfix for Send
			// Background:
			// Both Send() and Invoke() take a SendOrPostCallback parameter and execute the callback on the UI thread.
			// The advantage of Send() is that results are immediately available to the 2nd thread, whereas Invoke()'s
			// synchronization semantics gives us a race condition where the results could potentially not be available.
			//
			// Problem:
			// When there is a deadlock between threads, Send() will continue to deadlock whereas Invoke() still works.
			// At first it looked as if this was caused by the 2nd thread holding a lock whenever InvokeOnUIThread() is
			// called. This was kind of true, but only happens if the UI thread asks the 2nd thread to do something before
			// it returns from its long-running task.
			//
			// Analysis:
			// Apparently, Invoke() "yields" to windows events to let the UI respond, whereas Send() will absolutely prevent
			// any message from being processed by the UI thread except for the [enqueued] event handling code.
			// Although Invoke()'s default operation execute actions enqueued by PostMessage after the completion of the
			// Post()'ed action - hence the race condition mentioned, above.
			//
			// But because of this yielding behavior, Invoke() doesn't necessarily process any callbacks in the UI thread
			// when called by the 2nd background thread. So when the 2nd thread "blocks" on acquiring a lock, the call to
			// InvokeOnUIThread() will probably not be processed - deadlocking that 2nd thread.
			//
			// Also see: http://msdn2.microsoft.com/en-us/library/system.windows.forms.control.invoke.aspx
			//
			// In order to get around this, we call Send() in a loop until the result is known to have been set.
			// That prevents the 2nd thread from enqueueing anything other than the callback we want Send()'ed.
			// Thus Send() will complete before the thread blocking onthe lock can grab it, preventing the potential for a deadlock.
			// I don't know the secret to Invoke()'s yielding, but if I did, maybe this wouldn't be necessary.
			#endregion
			Exception caughtException = null;
			bool finished = false;
			// An exclusive call made while ExecuteOnSameThread is running returns from Send
			// without running the action, so finished stays false. The caller then blocks on
			// executeOnSameThreadComplete and retries.
			while (!finished)
			{
				// Raised again on every retry, not once per call.
				BeforeUIThreadSynchronization(Thread.CurrentThread, EventArgs.Empty);
				if (PtxUtils.Progress.Progress.ExhaustiveDebugging.Enabled)
					ErrorUtils.LogStackTrace("Invoking the UI thread");
				uiSynchronizationContext.Send(delegate
				{
					if (exclusively && inExecuteOnSameThread)
						return;
					try
					{
						action();
					}
					catch (Exception e)
					{
						ErrorUtils.SaveStackTrace(e);
						// The exception is stored and rethrown on the calling thread after Send
						// returns, so it leaves the UI thread without unwinding it.
						caughtException = e;
					}
					finally
					{
						finished = true;
					}
				}, null);

				if (!finished)
				{
					executeOnSameThreadComplete.WaitOne();
				}
			}
			if (caughtException != null)
			{
				Trace.TraceError("Original exception before being re-thrown: {0}", caughtException);
				throw caughtException;
			}
		}

		public event Action<Exception> HandleError;
		/// <summary>
		/// An empty default handler lets the event be raised without a null check.
		/// </summary>
		public event EventHandler BeforeUIThreadSynchronization = delegate
		{
		};

		/// <summary>
		/// Executes a delegate asynchronously on the UI thread.
		/// Unlike all the other Invoke members, this one is special - the delegate is definitely executed on another thread.
		/// </summary>
		/// <param name="action">Type of action to invoke.</param>
		protected override void InvokeLaterOnUIThreadInternal(ThreadStart action)
		{
			if (action == null)
				return;

			// Without a context, the action runs at once on the calling thread.
			if (uiSynchronizationContext == null)
			{
				action();
				return;
			}

            SendOrPostCallback postAction = state =>
            {
	            if (PtxUtils.Progress.Progress.ExhaustiveDebugging.Enabled)
		            ErrorUtils.LogStackTrace("Invoking the UI thread Later. Post-invoke.");
	            // An action that pumps messages could otherwise receive another posted action
	            // nested inside it. Instead, that action waits until the current one finishes.
	            if (runningInvokeLaterOnUIThreadAction)
	            {
		            postponedInvokeLaterOnUIThreadActions.Add((ThreadStart)state);
		            return;
	            }

	            // Once the message loop has ended, the action is dropped without running. Mono's MessageLoop
	            // also turns false when a modal dialog's loop ends; there the main loop's end is told by ThreadExit.
	            if (!Application.MessageLoop && (Platform.IsDotNet || mainLoopEnded))
		            return; // Information of last resort could not be delivered because MessageLoop was smashed.

	            //=> Block re-entrancy
	            runningInvokeLaterOnUIThreadAction = true;
	            try
	            {
		            ThreadStart act = (ThreadStart)state;
		            // The action is skipped when the main form is closing or its target's form is
		            // disposed.
		            if (IsMainFormClosing || IsTargetDisposed(act))
			            return;
		            act();
	            }
	            finally
	            {
		            runningInvokeLaterOnUIThreadAction = false;
	            }
	            //<= Allow re-entrancy now

	            //=> Execute postponed actions now
	            foreach (ThreadStart postponedAction in postponedInvokeLaterOnUIThreadActions)
		            InvokeLaterOnUIThread(postponedAction);

	            // Each postponed action was re-posted, not run, so the list does not change during
	            // the loop and clearing it loses nothing.
	            postponedInvokeLaterOnUIThreadActions.Clear();
	            //<= Execute postponed actions now
            };
            
			if (PtxUtils.Progress.Progress.ExhaustiveDebugging.Enabled)
				ErrorUtils.LogStackTrace("Invoking the UI thread Later. Pre-invoke.");
			uiSynchronizationContext.Post(postAction, action);
		}


		/// <summary>
		/// Executes a delegate asynchronously on the UI thread, allowing reentrancy.
		/// Unlike all the other Invoke members, this one is special - the delegate is definitely executed on another thread.
		/// </summary>
		/// <param name="action">Type of action to invoke.</param>
		protected override void InvokeLaterOnUIThreadAllowingReEntryInternal(ThreadStart action)
		{
			if (uiSynchronizationContext == null)
			{
				action();
				return;
			}
			
			// No re-entrancy guard and no closing or disposal checks: the action runs even inside
			// another posted action.
			SendOrPostCallback postAction = delegate
			{
				if (PtxUtils.Progress.Progress.ExhaustiveDebugging.Enabled)
					ErrorUtils.LogStackTrace("Invoking the UI thread Later. Post-invoke.");
				action();
			};
			
			if (PtxUtils.Progress.Progress.ExhaustiveDebugging.Enabled)
				ErrorUtils.LogStackTrace("Invoking the UI thread Later. Pre-invoke.");
			uiSynchronizationContext.Post(postAction, null);
		}

		/// <summary>
		/// Invoke a delegate some time in the near future when Windows is idle.
		/// </summary>
		/// <param name="action"></param>
		/// <returns>Idle event handler. Handler must be passed into this method when a subsequent
		///			call to CancelInvokeLaterOnIdleInternal is required.</returns>
		protected override EventHandler InvokeLaterOnIdleInternal(ThreadStart action, EventHandler cancelIdleEvent)
		{
			return InvokeLaterOnIdleInternal(action, cancelIdleEvent, 0);
		}

		/// <summary>
		/// Identical to other InvokeLaterOnIdle except it takes an additional parameter allowing
		/// the Invoke to be scheduled for a time at least "msDelay" milliseconds into the future.
		/// The msDelay value should be no larger than a few hundred milliseconds.
		/// </summary>
		/// <param name="action"></param>
		/// <param name="cancelIdleEvent"></param>
		/// <param name="msDelay"></param>
		/// <returns></returns>
		protected override EventHandler InvokeLaterOnIdleInternal(ThreadStart action, EventHandler cancelIdleEvent, int msDelay)
		{
			// Application.Idle belongs to the calling thread's message loop, so this has to run on
			// the UI thread.
			AssertOnMainUiThread();
			// Passing back the handler returned by an earlier call replaces that pending call
			// instead of adding a second one.
			if (cancelIdleEvent != null)
				Application.Idle -= cancelIdleEvent;

			EventHandler idleAction = null;
			var waitUntilTime = DateTime.Now + TimeSpan.FromMilliseconds(msDelay);
			idleAction = delegate
			{
				// Idle fires only when the queue empties, and the deadline is checked at each
				// firing. With msDelay 300, the action runs at the first idle after 300 ms; if
				// nothing wakes the loop after that, it waits.
				if (DateTime.Now < waitUntilTime)
					return;
				// Unsubscribed before running, so the action runs at most once, even if it throws.
				Application.Idle -= idleAction;
				if (IsMainFormClosing || IsTargetDisposed(action))
					return;
				action?.Invoke();
			};
			Application.Idle += idleAction;
			return idleAction;
		}

		/// <summary>
		/// Cancels a previous delegate registered via InvokeLaterOnIdle.
		/// </summary>
		/// <param name="idleEvent"></param>
		protected override void CancelInvokeLaterOnIdleInternal(EventHandler idleEvent)
		{
			if (idleEvent != null)
				Application.Idle -= idleEvent;
		}

		private readonly Dictionary<string, EventHandler> actionToEventHandlers = new Dictionary<string, EventHandler>();

		/// <summary>
		/// Invoke delegate on idle, but only invoke the latest delegate that was most recently
		/// sent to this method. Once the action is completed a subsequent call to
		/// InvokeLaterOnIdleInternal will be able to register another delegate.
		/// </summary>
		/// <param name="action"></param>
		protected override void InvokeLaterOnIdleInternal(ThreadStart action)
		{
			// The key is the target's hash code plus the method. Repeated calls for the same
			// target and method keep only the newest pending handler. For a static method the key
			// is the method alone.
			string key = action.Target?.GetHashCode().ToString() + action.Method.ToString();

			EventHandler newIdleAction = null;
			newIdleAction = delegate
			{
				lock (actionToEventHandlers)
				{
					// Removed before running, so the action can register itself again.
					actionToEventHandlers.Remove(key);
					Application.Idle -= newIdleAction;
				}
				try
				{
					if (IsMainFormClosing || IsTargetDisposed(action))
						return;
					action();
				}
				catch (Exception e)
				{
					// With no HandleError subscriber, the exception propagates out of the Idle
					// event.
					if (HandleError != null)
						HandleError(e);
					else
						throw;
				}
			};
			lock (actionToEventHandlers)
			{
				// The older pending handler for this key is dropped, so only the latest
				// registration runs.
				if (actionToEventHandlers.TryGetValue(key, out var existingHandler))
				{
					Application.Idle -= existingHandler;
				}
				actionToEventHandlers[key] = newIdleAction;
				Application.Idle += newIdleAction;
			}
		}

		/// <summary>
		/// Executes a delegate while displaying the progress dialog.
		/// </summary>
		/// <param name="title">Progress dialog title.</param>
		/// <param name="cancelMode">Whether the action maybe cancelled by the user.</param>
		/// <param name="action">Action to invoke. The action may call methods on the progress dialog from the current thread.</param>
		protected override void ExecuteInternal(string title, CancelModes cancelMode, ThreadStart action, bool topMost)
		{
			// Off the UI thread, the action runs synchronously with no popup and no wait cursor.
			if (!OnMainUiThread)
			{
				action();
				return;
			}

			using (ProgressLauncher launcher = new ProgressLauncher(action, cancelMode))
			{
				Form appForm = Form.ActiveForm;
				Cursor oldCursor = appForm != null ? appForm.Cursor : null;
				try
				{
					if (appForm != null)
						appForm.Cursor = Cursors.WaitCursor;
					// Actions that finish within 200 ms return without ever showing the popup;
					// only the wait cursor appears.
					launcher.Start();

					// Wait a little bit before displaying the progress bar.
					if (launcher.Wait(200))
						return;

					// No luck, let's display the progress bar form.
					using (ProgressPopupForm dlg = new ProgressPopupForm(launcher, cancelMode, title))
					{
						// Made TopMost when the active form is TopMost, so the popup is not hidden
						// behind it.
						if ((Form.ActiveForm != null && Form.ActiveForm.TopMost) || topMost)
							dlg.TopMost = true;
						dlg.ShowDialog();
					}
					// Note: Exceptions are handled inside of the separate thread.
					// Control will never return here until the thread is done.
					launcher.Wait(-1);
				}
				finally
				{
					// The cursor is restored even if the launcher throws.
					if (appForm != null)
						appForm.Cursor = oldCursor;
				}
			}
		}

		// This can not be a bit bool because setting it is not threadsafe.
		private volatile ManualResetEvent executeOnSameThreadComplete = new ManualResetEvent(true);

		/// <summary>
		/// Executes the specified delegate with a progress dialog, on the main thread.
		/// The main thread is blocked until the delegate finishes execution.
		/// </summary>
		/// <param name="title"></param>
		/// <param name="action"></param>
		/// <param name="cancelMode"></param>
		protected override void ExecuteOnSameThreadInternal(string title, CancelModes cancelMode, ThreadStart action)
		{
			// If our InvokeOnUIThreadInternal below blocks until it can invoke us on the main thread,
			// we don't want to then attempt an exclusive InvokeOnUIThreadInternal from our progress dialog.
			// That could block forever.
			if (inExecuteOnSameThread || !OnMainUiThread)
			{
				// Nested calls and calls from other threads run inline with no popup.
				action();
				return;
			}
			inExecuteOnSameThread = true;
			// Reset here and Set in finally: exclusive InvokeOnUIThread callers wait on this event
			// until the popup has finished.
			executeOnSameThreadComplete.Reset();
			try
			{
				using (PtxUtils.Progress.Progress.Mgr.StartIndefiniteTask(title))
				{
					using (ProgressPopupForm dlg = new ProgressPopupForm(action, cancelMode, title))
					{
						dlg.ShowDialog();
						// Cancellation is checked before dlg.Exception, so an Abortable cancel is
						// reported even if the action also failed.
						if (PtxUtils.Progress.Progress.Mgr.Cancelled && cancelMode == CancelModes.Abortable)
						{
							Trace.TraceInformation("{0}", "~~~ User cancelled ExecuteOnSameThread.");
							throw new ProgressCancelledException();
						}

						if (dlg.Exception != null)
						{
							ErrorUtils.LogException(dlg.Exception);
							ErrorUtils.SaveStackTrace(dlg.Exception);
							throw dlg.Exception;
						}
					}
				}
			}
			finally
			{
				PtxUtils.Progress.Progress.Mgr.Reset();
				// The flag is cleared before Set, so woken waiters do not find it still true when
				// they retry.
				inExecuteOnSameThread = false;
				executeOnSameThreadComplete.Set();
			}
		}

		protected override BackgroundExecution CurrentExecutingBackgroundSingleAsyncInternal(ProgressUtils.BackgroundExecutionAction action)
		{
			// Returns null when nothing is registered under the key.
			string key = BackgroundExecutionDetails.GetKey(action);
			lock (queuedBackgroundExecution)
			{
				return queuedBackgroundExecution.ContainsKey(key)
					? queuedBackgroundExecution[key].CurrentRunningBackgroundExecution
					: null;
			}
		}

		private sealed class BackgroundExecutionActionDetails
		{
			public Control ParentControl;
			public ProgressUtils.BackgroundExecutionAction Action;
			public string Title;
			public CancelModes CancelMode;
			public ThreadStart CancelAction;
			public ProgressUtils.ExceptionHandlerDelegate ExceptionHandler;
		}

		private sealed class BackgroundExecutionDetails
		{
			public BackgroundExecutionActionDetails QueuedAction;
			public BackgroundExecution CurrentRunningBackgroundExecution;

			/// <summary>
			/// Targets with equal ToString values share a key, so their executions replace one
			/// another.
			/// </summary>
			public static string GetKey(ProgressUtils.BackgroundExecutionAction action)
			{
				// You can have numerous instances of a Form, and this will create the same hashcode for
				// all instances of the same form, thus doubling (or more) the time until background execution excutes
				// after a change.
				// You need to watch out for disposals, however. Which is what you should be doing anyway.
				return action.Target?.ToString() + action.Method.ToString();
			}
		};

		private readonly Dictionary<string, BackgroundExecutionDetails> queuedBackgroundExecution =
			new Dictionary<string, BackgroundExecutionDetails>();

		protected override void ExecuteInBackgroundSingleAsyncInternal(IComponent parentControl, string title, CancelModes cancelMode,
			ProgressUtils.BackgroundExecutionAction action, ThreadStart cancelAction = null,
			ProgressUtils.ExceptionHandlerDelegate exceptionHandler = null)
		{
			if (cancelMode == CancelModes.Abortable)
			{
				// Abort mechanism isn't safe.
				throw new ArgumentException("cancelMode - CancelModes.Abortable is unsafe.");
			}

			string key;
			lock (queuedBackgroundExecution)
			{
				// If we are currently running, remember 2nd instance, and ask first instance to quit and process 2nd instance
				key = BackgroundExecutionDetails.GetKey(action);
				// Only while an execution is running is the request queued. A later request
				// replaces an earlier queued one, so only the latest runs after the current one
				// finishes.
				if (queuedBackgroundExecution.ContainsKey(key))
				{
					BackgroundExecutionDetails details = queuedBackgroundExecution[key];
					if (details.CurrentRunningBackgroundExecution != null)
					{
						if (!details.CurrentRunningBackgroundExecution.IsDisposed)
							details.CurrentRunningBackgroundExecution.Dispose(); // sets control.Enabled = true;

						// Now that we have Disposed, cleanup operations will begin, but will need to
						// wait to get onto the UI thread before it completes. But we can't wait here
						// till they complete, because we're also on the UI thread. So there might
						// still be cleanup going on, with the same parent control.
						details.QueuedAction = new BackgroundExecutionActionDetails
						{
							ParentControl = (Control)parentControl,
							Title = title,
							Action = action,
							CancelMode = cancelMode,
							CancelAction = cancelAction,
							ExceptionHandler = exceptionHandler
						};
						return;
					}
				}
			}
			// Handshake: the worker waits for registration, and this method waits for the worker
			// to get past its first wait.
			EventWaitHandle waitUntilWorkerThreadStartedExecution = new EventWaitHandle(false, EventResetMode.ManualReset);
			EventWaitHandle waitUntilExecuteInBackgroundReturned = new EventWaitHandle(false, EventResetMode.ManualReset);
			BackgroundExecution newInstance = null;

			ThreadStart actionChecker = delegate
			{
				// Wait for ExecuteInBackground to return; allows us to eliminate ISupportInitializeNotification from the
				// API, making it safer and easier to use.
				waitUntilExecuteInBackgroundReturned.WaitOne();
				waitUntilWorkerThreadStartedExecution.Set();

				// See if the ExecuteInBackground() operation was cancelled
				// Since be set it as the current execution, we must clear it below even when cancelled,
				// so that the next call doesn't get hung up waiting for this cancelled execution to finish.
				if (newInstance != null && !newInstance.IsDisposed)
					action(newInstance);

				// No need to Dispose the progress display; ExecuteInBackground will do that for us.

				BackgroundExecutionActionDetails queueDetails;
				// Clearing the current execution and taking the queued one under the same lock
				// means a request either joins the queue or starts fresh, never neither.
				lock (queuedBackgroundExecution)
				{
					// Remove ourselves from the list.
					queuedBackgroundExecution[key].CurrentRunningBackgroundExecution = null;
					queueDetails = queuedBackgroundExecution[key].QueuedAction;
					queuedBackgroundExecution[key].QueuedAction = null;
				}
				if (queueDetails != null)
				{
					// Re-execute ourselves into a background thread if called.
					// Can't do this inside the lock because the 2nd return statement will
					// returned while the UI is trying to process the ExecuteInBackground, and the
					// two will interlock and result in a corrupt state.
					InvokeOnUIThread(delegate
					{
						// A queued request whose parent control has since been disposed is
						// dropped.
						if (queueDetails.ParentControl.IsDisposed)
							return;
						ExecuteInBackgroundSingleAsync(queueDetails.ParentControl,
							queueDetails.Title, queueDetails.CancelMode, queueDetails.Action,
							queueDetails.CancelAction,
							queueDetails.ExceptionHandler);
					});
				}
			};
			newInstance = ExecuteInBackground(parentControl, title, cancelMode, actionChecker,
				cancelAction, exceptionHandler);

			// The worker cannot reach its lock block before this entry exists, because it is
			// released only by the Set after this block.
			lock (queuedBackgroundExecution)
			{
				// using initialization to insert atomically couples initialization with registration, so
				// we prevent a subsequent concurrent initialization.
				queuedBackgroundExecution[key] = new BackgroundExecutionDetails
				{
					CurrentRunningBackgroundExecution = newInstance
				};
			}

			// Make it possible for the thread wait above to continue; it wont;
			// because it takes the lock on queuedBackgroundExecution before proceeding.
			waitUntilExecuteInBackgroundReturned.Set();

			// Wait until actionChecker has entered the block that requires the lock
			// before allowing this method to continue. This allows the next call to this method
			// to properly register that it also wants to execute the action.
			waitUntilWorkerThreadStartedExecution.WaitOne();
		}

		/// <summary>
		/// Execute the specified operation in a background thread, while displaying a Progress Bar on the parent
		/// control.
		/// </summary>
		/// <remarks>
		/// You may also execute another operation anytime afterwards - previously scheduled images will be discarded,
		/// and the most recent overall image will be displayed in the most recently specified Progress Bar.
		/// </remarks>
		/// <param name="parent"></param>
		/// <param name="title"></param>
		/// <param name="cancelMode"></param>
		/// <param name="action"></param>
		/// <param name="cancelAction"></param>
		/// <returns></returns>
		protected override BackgroundExecution ExecuteInBackgroundInternal(IComponent parent, string title, CancelModes cancelMode,
			Action<IProgressControl> action, ThreadStart cancelAction, ProgressUtils.ExceptionHandlerDelegate exceptionHandler,
			ProgressBarOptions options = null)
		{
			if (options == null)
				options = new ProgressBarOptions();

			var parentControl = (Control)parent;
			var miniCtrl = new ProgressControl {Title = title};

			if (options.CancelButtonText != null)
				miniCtrl.SetCancelText(options.CancelButtonText);
			miniCtrl.BorderStyle = options.ShowProgressControlBorder ? BorderStyle.FixedSingle : BorderStyle.None;
			if (options.AutoSizeControlToProgressBar)
			{
				miniCtrl.AutoSize = true;
				miniCtrl.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			}

			// Fills the parent when the parent has no parent, sits in a TableLayoutPanel, or is a
			// Form. Otherwise the bar overlays the parent as a sibling with the same bounds, and
			// the parent is disabled.
			if (parentControl.Parent == null || parentControl.Parent is TableLayoutPanel || parentControl is Form)
			{
				miniCtrl.Dock = DockStyle.Fill;
				parentControl.Controls.Add(miniCtrl);
			}
			else
			{
				miniCtrl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
				parentControl.Enabled = false;
				parentControl.Parent.Controls.Add(miniCtrl);
				miniCtrl.Bounds = parentControl.Bounds;
			}

			miniCtrl.BringToFront();

			var launcher = new ProgressLauncher(() => action(miniCtrl), cancelMode);

			launcher.Start();
			miniCtrl.Setup(launcher.Manager, cancelMode);
			var retval = new BackgroundExecution(launcher);
			var timer = new System.Timers.Timer();
			timer.Interval = 50;
			// Elapsed is marshalled onto the UI thread through miniCtrl, so control changes here
			// happen on that thread.
			timer.SynchronizingObject = miniCtrl;

			timer.Elapsed += (sender, args) =>
			{
				// Once miniCtrl is disposed, ticks do nothing; until then the timer keeps running.
				if (miniCtrl.IsDisposed)
					return;

				try
				{
					if (launcher.Completed)
					{
						timer.Enabled = false;
						timer.Dispose();
						ErrorUtils.IgnoreErrors("Errors removing control can occur because control already disposed", () =>
						{
							parentControl.Controls.Remove(miniCtrl);
							parentControl.Enabled = true;
							miniCtrl.Dispose();
						}
						);
						// A disposed or aborted execution has had its cleanup done elsewhere, so
						// cancelAction and MarkCompleted are skipped.
						if (retval.IsDisposed || retval.Aborted)
							return; // We had been aborted, no need to touch anything.

						try
						{
							try
							{
								// Cancellation can show up as Manager.Cancelled or as
								// ProgressCancelledException; cancelAction runs in both cases.
								launcher.Wait(-1);
								if (launcher.Manager.Cancelled && cancelAction != null)
									cancelAction();
							}
							catch (ProgressCancelledException)
							{
								cancelAction?.Invoke();
							}
						}
						finally
						{
							// Marked completed even if cancelAction throws.
							retval.MarkCompleted();
						}
					}
					else if (launcher.Aborting)
					{
						if (retval.IsDisposed || retval.Aborted)
							return;
						timer.Enabled = false;
						timer.Dispose();
						parentControl.Controls.Remove(miniCtrl);
						parentControl.Enabled = true;
						miniCtrl.Dispose();
						cancelAction?.Invoke();
						retval.MarkCompleted();
					}
				}
				catch (Exception e)
				{
					// With no exceptionHandler, exceptions from this tick are discarded.
					exceptionHandler?.Invoke(e);
				}
			};
			timer.Enabled = true;

			return retval;
		}

		private bool IsTargetDisposed(ThreadStart action)
		{
			if (action?.Target == null)
				return false;

			if (action.Target is Form f)
			{
				return f.IsDisposed;
			}
			if(action.Target is Control c)
			{
				// A control not placed on any form counts as disposed.
				return c.FindForm()?.IsDisposed ?? true;
			}
			return false;
		}
	}
}
