namespace Paratext.Data.Linguistics
{
	/// <summary>
	/// Stand-in for finding the FieldWorks host program (the lexicon program whose plug-in
	/// lives in its own folder). FieldWorks is not installed here, so there is no folder to
	/// load its plug-in from.
	/// </summary>
	public static class FieldWorks
	{
		public static bool IsInstalled => CodePath != null;

		/// <summary>The folder of the FieldWorks program, null when it is not installed</summary>
		public static string CodePath => null;
	}
}
