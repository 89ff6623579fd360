namespace Paratext
{
	/// <summary>
	/// The link that sends the main window's reference to Logos; on while the user chose so
	/// (Settings.ContextToLogos), off when the main window closes.
	/// </summary>
	static class LiSaFT
	{
		public static bool IsEnabled { get; set; }

		public static void Close()
		{
			IsEnabled = false;
		}
	}
}
