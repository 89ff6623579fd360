namespace ParatextInternalShared.UI.Winforms
{
	/// <summary>Window messages the windows watch for</summary>
	public static class SpyWindow
	{
		public const int WM_CLOSE = 0x0010;
	}
}
