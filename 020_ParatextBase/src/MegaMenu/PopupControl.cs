using System;
using System.Reflection;
using System.Windows.Forms;
using PtxUtils;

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

		protected override void OnClosed(ToolStripDropDownClosedEventArgs e)
		{
			// Mono gives the shown drop-down the keyboard (Application.KeyboardCapture) and takes it back only when it
			// dismisses the drop-down itself; closed by the menus, the drop-down lets go of it here, or Mono reads its
			// handle on the next mouse-down or key, after its disposal too
			if (Platform.IsMono)
				typeof(ToolStrip).GetProperty("KeyboardActive", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(this, false);
			base.OnClosed(e);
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
