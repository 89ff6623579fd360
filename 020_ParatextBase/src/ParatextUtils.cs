using System;
using System.Windows.Forms;

namespace Paratext.Base
{
	/// <summary>
	/// Helpers of the program's windows.
	/// </summary>
	public static class ParatextUtils
	{
		/// <summary>Runs the action with the control's layout suspended, laying it out once afterwards</summary>
		public static void PerformWhileLayoutSuspended(Control control, Action action)
		{
			control.SuspendLayout();
			try
			{
				action();
			}
			finally
			{
				control.ResumeLayout(true);
			}
		}

		/// <summary>Puts the text on the clipboard in the given format (nothing for empty text, which the clipboard refuses)</summary>
		public static void CopyToClipboard(string text, TextDataFormat format)
		{
			if (!string.IsNullOrEmpty(text))
				Clipboard.SetText(text, format);
		}
	}
}
