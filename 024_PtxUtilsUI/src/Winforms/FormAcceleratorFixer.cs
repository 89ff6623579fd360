using System;
using System.Windows.Forms;

namespace PtxUtils.UI.Winforms
{
	public static class FormAcceleratorFixer
	{
		/// <summary>
		/// Must run before the form is shown; on a visible form it does nothing. KeyPreview lets
		/// the form see keys before the focused control.
		/// </summary>
		public static void Register(Form form)
		{
			if (form.Visible) {
				return; // Nothing to do; call this method before form is shown.
			}
			form.KeyPreview = true;
			form.KeyDown += form_KeyDown;
		}

		/// <summary>
		/// Provide the functionality of a Microsoft key accelerator, regardless of whether Scroll Lock
		/// is on or off.
		/// </summary>
		private static bool ControlKeyDown(Control control, string code)
		{
			// Try handling either buttons...
			var button = control as Button;
			if (button != null && button.Text != null)
			{
				// Text is lowercased and escaped "&&" removed, so "Tom&&Jerry" does not answer
				// Alt+J, while "&File" answers "&f".
				if (button.Text.ToLowerInvariant().Replace("&&", "").Contains(code))
				{
					button.PerformClick();
					return true;
				}
				// A button or menu strip ends the search in its branch; its own children are not
				// searched.
				return false;
			}

			// ...or menu items.
			// Ideally we would explicitly handle any application-specific extension of MenuStrip, but
			// since none have been implemented as of this writing, handling the native MenuStrip class
			// will be sufficient. If more a more tailored implementation is needed later, a special
			// MenuStrip handler can be created and called from here before trying the MenuStrip native
			// handler.
			var menu = control as MenuStrip;
			// Only top-level menu items are matched.
			if (menu != null)
			{
				// Go through all the top level menu items.
				foreach (ToolStripItem item in menu.Items)
				{
					// Null checking is required because the Text property will be null if the item is a separator.
					if (item.Text != null)
					{
						// Check to see if the accelerator key is a match for this item.
						if (item.Text.ToLowerInvariant().Replace("&&", "").Contains(code))
						{
							// On match, register that it went down.
							// Focus the menu so it highlights properly.
							menu.Focus();
							item.PerformClick();
							return true;
						}
					}
				}
				return false;
			}

			// Since we're not handling this specific key code, keep going through the child controls.
			foreach (Control child in control.Controls)
			{
				// Searches depth-first in Controls order; the first match wins and the rest are
				// skipped.
				if (ControlKeyDown(child, code))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Provide the functionality of a Microsoft key accelerator, regardless of whether Scroll Lock
		/// is on or off.
		/// </summary>
		private static void form_KeyDown(object sender, KeyEventArgs e)
		{
			// First, only handle cases of the 'alt' key being down, regardless of whether the
			// Scroll Lock key is on or off.
			// Then, check to ensure the keystroke is printable (above space), so it can be used as an
			// accelerator.
			// The check for ctrl bypasses the below handling so that ctrl+alt combinations are left
			// to other handlers.
			if (e.Alt && !e.Control && (e.KeyValue > 32))
			{
				// Finally, make sure to only process the key if the control it falls on is a form.
				var form = sender as Form;
				if (form != null)
				{
					// For example, Alt+F has KeyValue 70, which gives "&f".
					if (ControlKeyDown(form, "&" + ((char) e.KeyValue).ToString()
						.ToLowerInvariant()))
						e.Handled = true;
				}
			}
		}
	}
}
