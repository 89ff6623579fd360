using System;
using System.Collections.Generic;
using System.Linq;

namespace PtxUtils.Progress
{
	/// <summary>
	/// Whether, and how, the user may cancel an operation run with a progress display.
	/// NonCancelable hides the cancel button; Cancelable sets <see cref="Progress.Cancelled"/> for the
	/// operation to notice; Abortable also ends the operation at its next progress report.
	/// </summary>
	public enum CancelModes
	{
		NonCancelable,
		NotCancelable = NonCancelable,
		NoCancel = NonCancelable,
		None = NonCancelable,
		NoButtonOrBar = NonCancelable,
		HideCancel = NonCancelable,
		IgnoreCancel = NonCancelable,
		NoUI = NonCancelable,
		NoUndo = NonCancelable,
		SingleOperationNoUndo = NonCancelable,
		ForgotToProvideInformation = NonCancelable,
		Cancelable,
		CanCancel = Cancelable,
		AllowCancel = Cancelable,
		CanBeCancelled = Cancelable,
		Yes = Cancelable,
		RequestCancel = Cancelable,
		RequestConfirmation = Cancelable,
		CancelWithConfirm = Cancelable,
		CancelWithoutPrompt = Cancelable,
		CancelButtonWithSave = Cancelable,
		CancellableOutside = Cancelable,
		CancelChild = Cancelable,
		CancelLowerModeThreads = Cancelable,
		GiveUp = Cancelable,
		Stop = Cancelable,
		InterruptCancel = Cancelable,
		OptionalSource = Cancelable,
		OnSingle = Cancelable,
		AllOperations = Cancelable,
		Abortable,
		CancelImmediately = Abortable,
		CancelImmediate = Abortable,
	}

	/// <summary>Shows the progress of the running operation (a progress window or splash screen).</summary>
	public interface ProgressDisplay
	{
		void SetProgressText(string text);

		void SetProgressValue(double val);
	}

	/// <summary>A piece of work reported to <see cref="Progress.Mgr"/>; disposing it ends the piece.</summary>
	public interface IProgressSessionBase : IDisposable
	{
		string Text { get; set; }

		bool Cancelled { get; }
	}

	/// <summary>Work of a known number of steps, from Min to Max.</summary>
	public interface IProgressSession : IProgressSessionBase
	{
		int Value { get; set; }

		void Incr(int count = 1);
	}

	/// <summary>Work whose length is not known; each Incr shows that it is still going.</summary>
	public interface IIndefiniteProgressSession : IProgressSessionBase
	{
		void Incr();
	}

	/// <summary>Gives an action run in the background its progress reporting.</summary>
	public interface IProgressControl
	{
		/// <summary>Title shown on the progress bar.</summary>
		string Title { get; set; }
	}

	/// <summary>A switch for extra diagnostic logging.</summary>
	public sealed class DebuggingSwitch
	{
		public bool Enabled { get; set; }
	}

	/// <summary>
	/// The progress of the running operation, shared by the operation (which starts tasks and reports steps)
	/// and the display (which shows <see cref="AbsValue"/> and <see cref="Text"/> and passes on a cancel).
	/// Tasks nest: a task started inside another fills one step of the outer one.
	/// </summary>
	public sealed class Progress
	{
		public static readonly DebuggingSwitch ExhaustiveDebugging = new DebuggingSwitch();

		/// <summary>The manager of the running operation.</summary>
		public static Progress Mgr { get; } = new Progress();

		private readonly object sync = new object();
		private readonly List<Session> sessions = new List<Session>();
		private volatile bool cancelled;
		private string text = "";
		private ProgressDisplay display;

		/// <summary>True once the user asked to cancel.</summary>
		public bool Cancelled => cancelled;

		/// <summary>When set, a cancel ends the operation at its next progress report.</summary>
		public bool AllowAbort { get; set; }

		/// <summary>Text describing the current step (that of the innermost task that has one).</summary>
		public string Text
		{
			get
			{
				lock (sync)
				{
					for (int i = sessions.Count - 1; i >= 0; i--)
					{
						if (!string.IsNullOrEmpty(sessions[i].OwnText))
							return sessions[i].OwnText;
					}
					return text;
				}
			}
			set
			{
				lock (sync)
					text = value ?? "";
				Report(d => d.SetProgressText(Text));
			}
		}

		/// <summary>Fraction done, 0 to 1; negative while the length of the current task is not known.</summary>
		public double AbsValue
		{
			get
			{
				lock (sync)
				{
					if (sessions.Count == 0)
						return 0;
					if (sessions[sessions.Count - 1].Indefinite)
						return -1;
					double start = 0, width = 1;
					foreach (var session in sessions)
					{
						// A task of unknown length around known ones: the known ones show the progress.
						if (session.Indefinite)
						{
							start = 0;
							width = 1;
							continue;
						}
						int range = session.Max - session.Min;
						if (range <= 0)
							continue;
						double step = width / range;
						start += step * Math.Min(Math.Max(session.Value - session.Min, 0), range);
						width = step;
					}
					return Math.Min(start, 1);
				}
			}
		}

		/// <summary>Asks the operation to stop.</summary>
		public void Cancel()
		{
			cancelled = true;
		}

		/// <summary>Clears tasks, text, cancel and display, for a new operation.</summary>
		public void Reset()
		{
			lock (sync)
			{
				sessions.Clear();
				text = "";
				display = null;
			}
			cancelled = false;
			AllowAbort = false;
		}

		/// <summary>Sends the progress reports to this display.</summary>
		public void SetDisplay(ProgressDisplay progressDisplay)
		{
			lock (sync)
				display = progressDisplay;
		}

		/// <summary>Throws <see cref="ProgressCancelledException"/> when the user has cancelled.</summary>
		public void EndProgressIfCancelled()
		{
			if (cancelled)
				throw new ProgressCancelledException();
		}

		public IProgressSession StartTask(int min, int max, string taskText = null)
		{
			var session = new Session(this, min, max, false, taskText);
			lock (sync)
				sessions.Add(session);
			Report(d => d.SetProgressText(Text));
			return session;
		}

		public IIndefiniteProgressSession StartIndefiniteTask(string taskText = null)
		{
			var session = new Session(this, 0, 0, true, taskText);
			lock (sync)
				sessions.Add(session);
			Report(d => d.SetProgressText(Text));
			return session;
		}

		/// <summary>Runs the action on each item as one step of a task; stops early when cancelled.</summary>
		public void ForEach<T>(IEnumerable<T> items, Action<T> action, string taskText = null)
		{
			ForEach(items, (session, item) => { action(item); return true; }, taskText);
		}

		public void ForEach<T>(IEnumerable<T> items, Action<IProgressSession, T> action, string taskText = null)
		{
			ForEach(items, (session, item) => { action(session, item); return true; }, taskText);
		}

		/// <summary>As above; the action returns false to stop.</summary>
		public void ForEach<T>(IEnumerable<T> items, Func<IProgressSession, T, bool> action, string taskText = null)
		{
			var list = items.ToList();
			using (var session = StartTask(0, list.Count, taskText))
			{
				foreach (var item in list)
				{
					if (cancelled || !action(session, item))
						break;
					session.Incr();
				}
			}
		}

		private void EndSession(Session session)
		{
			lock (sync)
				sessions.Remove(session);
		}

		private void Report(Action<ProgressDisplay> report)
		{
			ProgressDisplay current;
			lock (sync)
				current = display;
			if (current != null)
				report(current);
			if (cancelled && AllowAbort)
				throw new ProgressCancelledException();
		}

		private sealed class Session : IProgressSession, IIndefiniteProgressSession
		{
			private readonly Progress owner;
			private int value;

			public Session(Progress owner, int min, int max, bool indefinite, string text)
			{
				this.owner = owner;
				Min = min;
				Max = max;
				value = min;
				Indefinite = indefinite;
				OwnText = text;
			}

			public int Min { get; }
			public int Max { get; }
			public bool Indefinite { get; }
			public string OwnText { get; private set; }

			public string Text
			{
				get { return owner.Text; }
				set
				{
					OwnText = value;
					owner.Report(d => d.SetProgressText(owner.Text));
				}
			}

			public bool Cancelled => owner.Cancelled;

			public int Value
			{
				get { return value; }
				set
				{
					this.value = value;
					owner.Report(d => d.SetProgressValue(owner.AbsValue));
				}
			}

			public void Incr(int count = 1)
			{
				Value = value + count;
			}

			public void Incr()
			{
				Incr(1);
			}

			public void Dispose()
			{
				owner.EndSession(this);
			}
		}
	}
}
