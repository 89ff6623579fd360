namespace Paratext.Data.BooksAndScriptLoc
{
	/// <summary>The caller a project gives new notes of each note marker (kept in the project settings).</summary>
	public static class DefaultCallerMapper
	{
		public static void SetDefaultCaller(ScrText scrText, string marker, string caller)
		{
			scrText.Settings.SetSetting("DefaultCaller_" + marker, caller);
			scrText.Save();
		}
	}
}
