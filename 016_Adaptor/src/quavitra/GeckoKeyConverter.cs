using System;
using System.Windows.Forms;
using Gecko;

namespace quavitra
{
	/// <summary>
	/// Turns a key event of the browser into the window message and key data WinForms key handling expects.
	/// The browser's key codes are the Windows virtual-key codes.
	/// </summary>
	public class GeckoKeyConverter
	{
		private const int WM_KEYDOWN = 0x0100;
		private const int WM_KEYUP = 0x0101;
		private const int WM_CHAR = 0x0102;

		public GeckoKeyConverter(IntPtr handle, GeckoKeyConverterMode mode, DomKeyEventArgs args)
		{
			// A key press without a key code (a typed character) is known by its character.
			var keyCode = mode == GeckoKeyConverterMode.KeyPress && args.KeyCode == 0 ? ConvertKeyCharCodeToKeys(args.KeyChar) : (Keys)FirefoxVKtoWinVK(args.KeyCode);
			Keys = keyCode | (args.CtrlKey ? Keys.Control : Keys.None) | (args.ShiftKey ? Keys.Shift : Keys.None) | (args.AltKey ? Keys.Alt : Keys.None);
			var msg = mode == GeckoKeyConverterMode.KeyDown ? WM_KEYDOWN : mode == GeckoKeyConverterMode.KeyUp ? WM_KEYUP : WM_CHAR;
			var wParam = mode == GeckoKeyConverterMode.KeyPress ? (IntPtr)args.KeyChar : (IntPtr)(int)keyCode;
			Message = Message.Create(handle, msg, wParam, IntPtr.Zero);
		}

		public Message Message { get; }

		/// <summary>The key with the modifier keys held.</summary>
		public Keys Keys { get; }

		public static int FirefoxVKtoWinVK(uint keyCode)
		{
			return (int)keyCode;
		}

		/// <summary>The key of a typed character: letters and digits map to their keys, others to the character code.</summary>
		public static Keys ConvertKeyCharCodeToKeys(int keyChar)
		{
			var c = (char)keyChar;
			if (char.IsLetter(c) && c < 128)
				return (Keys)char.ToUpperInvariant(c);
			return (Keys)keyChar;
		}
	}
}
