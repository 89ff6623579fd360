using System;
using Gecko;
using PtxUtils.Progress;

namespace quavitra
{
	/// <summary>
	/// Performs an action on idle once the window has been painted again since this object was created,
	/// using GeckoWindow.MozPaintCount to detect the repaint.
	/// </summary>
	public class PerformAfterPaint : IDisposable
	{
		private readonly GeckoWindow _window;
		private readonly ulong _paintCount;
		private static EventHandler _idleToolTipReadyEvent;

		public PerformAfterPaint(GeckoWindow window, Action action)
		{
			_window = window;
			// This snapshot is the baseline, and any later change in the count counts as a
			// repaint.
			_paintCount = window.MozPaintCount;
			void InvokeOnIdle()
			{
				if (!Complete)
				{
					// When no repaint has happened yet, the call is queued again for the next
					// idle, so the action runs only once.
					_idleToolTipReadyEvent = ProgressUtils.InvokeLaterOnIdle(InvokeOnIdle, _idleToolTipReadyEvent);
					return;
				}
				action();
			}
			_idleToolTipReadyEvent = ProgressUtils.InvokeLaterOnIdle(InvokeOnIdle, _idleToolTipReadyEvent);
		}

		public bool Complete => _paintCount != _window.MozPaintCount;

		public void Dispose()
		{
			ProgressUtils.CancelInvokeLaterOnIdle(_idleToolTipReadyEvent);
		}
	}
}
