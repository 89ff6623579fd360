namespace PtxUtils.UI
{
	/// <summary>Windows message numbers the windows compare in their message handlers.</summary>
	public static class Win32
	{
		public const int WM_KEYDOWN = 0x0100;

		public enum WM
		{
			SETFOCUS = 0x0007,
		}
	}
}
