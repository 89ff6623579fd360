/*
 * Windows message numbers, kept as plain integer constants so code can compare them with the
 * number an incoming message carries.
 */
namespace Paratext
{
	/// <summary>Windows message numbers MainForm's message filter compares</summary>
	static class NativeMethods
	{
		public const int WM_KEYDOWN = 0x0100;
		public const int WM_KEYUP = 0x0101;
		public const int WM_SYSKEYDOWN = 0x0104;
		public const int WM_SYSKEYUP = 0x0105;
		public const int WM_SYSCHAR = 0x0106;
		public const int WM_LBUTTONDOWN = 0x0201;
		public const int WM_RBUTTONDOWN = 0x0204;
	}
}
