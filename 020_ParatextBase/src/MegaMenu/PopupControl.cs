using System;
using System.Windows.Forms;

namespace Paratext.Base.MegaMenu
{
	/// <summary>Control padding popup</summary>
	public class PopupControl : ToolStripDropDown
	{
		protected override bool ProcessDialogKey(Keys keyData)
		{
			// Alt key presses are left unhandled so they do not act on the drop-down.
			if ((keyData & Keys.Menu) != 0)
				return false;
			return base.ProcessDialogKey(keyData);
		}

		protected override void WndProc(ref Message m)
		{
			const int WM_ACTIVATEAPP = 0x01C;
			switch (m.Msg)
			{
				case WM_ACTIVATEAPP:
					// A zero WParam means the application is being deactivated, so the popup
					// closes when focus moves to another app.
					if (m.WParam == IntPtr.Zero)
						Close();
					break;
			}
			base.WndProc(ref m);
		}
	}
}
