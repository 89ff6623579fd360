/*
 * Turns Ctrl-modified keys and the Ctrl+mouse wheel into zoom actions. The public entry points
 * read the live modifier keys through ControlExtensions.PortableModifierKeys and pass them to
 * private overloads. InterpretKeyCode maps a key code to a ZoomAction. KeyDown then either invokes
 * the matching callback or returns a new factor, and sets SuppressKeyPress when it acts.
 */
using System.Threading;
using System.Windows.Forms;

namespace PtxUtils.UI.Winforms
{
	public static class FormZoomer
	{
		/// <summary>
		/// Only the first four values are distinct and the rest are aliases, so a switch can use
		/// just one name for each value.
		/// </summary>
		public enum ZoomAction
		{
			Larger,
			Smaller,
			Actual,
			NoAction,
			ZoomIn = Larger,
			ZoomOut = Smaller,
			IncreaseZoom = Larger,
			DecreaseZoom = Smaller,
			ResetZoom = Actual,
			ZoomReset = Actual,
			ZoomNormal = Actual,
			Nothing = NoAction,
			None = NoAction
		}

		public static ZoomAction InterpretKeyCode(Keys keys)
		{
			return InterpretKeyCode(keys, ControlExtensions.PortableModifierKeys);
		}

		public static void KeyDown(KeyEventArgs e, ThreadStart zoomLarger, ThreadStart zoomSmaller, ThreadStart zoomActual)
		{
			KeyDown(e, zoomLarger, zoomSmaller, zoomActual, ControlExtensions.PortableModifierKeys);
		}

		public static double KeyDown(KeyEventArgs e, double zoomFactor)
		{
			return KeyDown(e, zoomFactor, ControlExtensions.PortableModifierKeys);
		}

		public static double MouseWheel(MouseEventArgs e, double zoomFactor)
		{
			return MouseWheel(e, zoomFactor, ControlExtensions.PortableModifierKeys);
		}

		private static ZoomAction InterpretKeyCode(Keys keys, Keys modifierKeys)
		{
			// Pressing Ctrl or Shift alone yields no action.
			if (keys == Keys.ControlKey || keys == Keys.ShiftKey)
			{
				return ZoomAction.NoAction;
			}
			if (keys == Keys.Oemplus || keys == Keys.Add)
			{
				return ZoomAction.Larger;
			}
			if (keys == Keys.OemMinus || keys == Keys.Subtract)
			{
				return ZoomAction.Smaller;
			}
			// These tests look only at the key code; Shift matters only for F3 and F2, and Ctrl is
			// checked by the KeyDown overloads, not here.
			if (keys == (Keys.NumPad0))
			{
				return ZoomAction.Actual;
			}
			if (keys == Keys.D6)
			{
				return ZoomAction.Smaller;
			}
			if (keys == Keys.F3 && (modifierKeys & Keys.Shift) != 0)
			{
				return ZoomAction.Larger;
			}
			if (keys == Keys.IMENonconvert)
			{
				return ZoomAction.Larger;
			}
			if (keys == Keys.BrowserFavorites)
			{
				return ZoomAction.Larger;
			}
			if (keys == Keys.IMEModeChange)
			{
				return ZoomAction.Smaller;
			}
			if (keys == Keys.F2 && (modifierKeys & Keys.Shift) != 0)
			{
				return ZoomAction.Smaller;
			}
			if (keys == Keys.D0)
			{
				return ZoomAction.Actual;
			}
			return ZoomAction.NoAction;
		}

		private static void KeyDown(KeyEventArgs e, ThreadStart zoomLarger, ThreadStart zoomSmaller, ThreadStart zoomActual, Keys modifierKeys)
		{
			// Requires Ctrl without Alt. Shift is allowed, so Ctrl+Shift+F3 and Ctrl+Shift+F2
			// reach their cases. Unrecognized keys do nothing and leave the key press
			// unsuppressed.
			if ((modifierKeys & Keys.Control) != 0 &&
			    (modifierKeys & Keys.Alt) == 0)
			{
				switch (InterpretKeyCode(e.KeyCode, modifierKeys))
				{
					case ZoomAction.Larger:
						zoomLarger.Invoke();
						e.SuppressKeyPress = true;
						break;
					case ZoomAction.Smaller:
						zoomSmaller.Invoke();
						e.SuppressKeyPress = true;
						break;
					case ZoomAction.Actual:
						zoomActual.Invoke();
						e.SuppressKeyPress = true;
						break;
				}
			}
		}

		private static double KeyDown(KeyEventArgs e, double zoomFactor, Keys modifierKeys)
		{
			if ((modifierKeys & Keys.Control) != 0 &&
			    (modifierKeys & Keys.Alt) == 0) // INTL: Exclusion of Alt prevents mis-capture of Alt+Ctrl hotkey
			{
				switch (InterpretKeyCode(e.KeyCode, modifierKeys))
				{
					case ZoomAction.Larger:
						e.SuppressKeyPress = true;
						// Each step scales by 1.07: from 1.0, Larger gives 1.07 and Smaller about
						// 0.9346. Steps compound with no upper or lower bound.
						return zoomFactor * 1.07;
					case ZoomAction.Smaller:
						e.SuppressKeyPress = true;
						return zoomFactor / 1.07;
					case ZoomAction.Actual:
						e.SuppressKeyPress = true;
						return 1;
				}
			}

			return zoomFactor;
		}

		private static double MouseWheel(MouseEventArgs e, double zoomFactor, Keys modifierKeys)
		{
			if ((modifierKeys & Keys.Control) != 0 && (modifierKeys & Keys.Alt) == 0)
			{
				// Any positive delta zooms one step in, and any other delta, including zero, zooms
				// one step out, whatever the wheel's magnitude.
				if (e.Delta > 0)
				{
					return zoomFactor * 1.07;
				}
				return zoomFactor / 1.07;
			}
			return zoomFactor;
		}
	}
}
