using System.Windows.Forms;
using NetLoc;
using Paratext.Base.ParatextWindows;
using SIL.Windows.Forms.Scripture;

namespace ParatextBase
{
	/// <summary>The reference keys a main or floating window handles for all its windows</summary>
	public static class VerseShortCuts
	{
		private const int WM_KEYDOWN = 0x0100;
		private const int WM_SYSKEYDOWN = 0x0104;

		/// <summary>
		/// Alt+Left/Alt+Right go back/forward in the reference history (swapped right to left); the verse control's
		/// keys (Ctrl+Down/Up, F8/Ctrl+F8, F9/Ctrl+F9) move its reference by verse, chapter or book wherever the focus
		/// is in the window. True when the key was handled.
		/// </summary>
		public static bool ProcessVerseShortCuts(ref Message msg, Keys keyData, IActiveWindowProvider window,
			VerseControl verseControl)
		{
			if (msg.Msg != WM_KEYDOWN && msg.Msg != WM_SYSKEYDOWN)
				return false;
			bool rtl = Localizer.RightToLeft;
			switch (keyData)
			{
				case Keys.Alt | Keys.Left:
				case Keys.Alt | Keys.Right:
					if ((keyData == (Keys.Alt | Keys.Left)) != rtl)
						window.ReferenceHistoryBackward();
					else
						window.ReferenceHistoryForward();
					return true;
			}
			if (verseControl == null)
				return false;
			switch (keyData)
			{
				case Keys.Control | Keys.Down: verseControl.NextVerse(); return true;
				case Keys.Control | Keys.Up: verseControl.PrevVerse(); return true;
				case Keys.F8: verseControl.NextChapter(); return true;
				case Keys.Control | Keys.F8: verseControl.PrevChapter(); return true;
				case Keys.F9: verseControl.NextBook(); return true;
				case Keys.Control | Keys.F9: verseControl.PrevBook(); return true;
			}
			return false;
		}
	}
}
