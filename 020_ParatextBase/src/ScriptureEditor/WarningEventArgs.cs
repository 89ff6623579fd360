/*
 * Carries a warning message and how many milliseconds to show it; HandledEventArgs lets a handler
 * mark the warning handled.
 */
using System.ComponentModel;

namespace Paratext.Base.ScriptureEditor
{
	public class WarningEventArgs : HandledEventArgs
	{
		public WarningEventArgs(string message, uint showTimeMilliseconds)
		{
			Message = message;
			ShowTimeMilliseconds = showTimeMilliseconds;
		}

		public string Message { get; private set; }
		public uint ShowTimeMilliseconds { get; private set; }
		public bool ShowDismissCountdownForWarnings { get; set; }
	}
}
