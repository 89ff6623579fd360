using System;
using System.Windows.Forms;

namespace PtxUtils.UI.Winforms
{
	public static class ApplicationExtensions
	{
		public static void DoEvents()
		{
			// Does nothing unless this thread is running a message loop, so calls from other
			// threads or before Application.Run are no-ops.
			if (System.Windows.Forms.Application.MessageLoop)
			{
				// Process all events in the message queue.
				System.Windows.Forms.Application.DoEvents();

				// Process any Idle processing necessary, since Idle Events may not have been
				// processed in loop above.
				// If you call DoEvents too frequently, only the period Timer controls have their Idle events called
				// (because Idle Events come once per message loop).  But most other controls (i.e., those that are
				// NOT period Timer Controls) then don't have their Idle events get called after the first call to
				// DoEvents.
				System.Windows.Forms.Application.RaiseIdle(EventArgs.Empty);
			}
		}
	}
}
