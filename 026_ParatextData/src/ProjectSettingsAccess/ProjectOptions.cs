namespace Paratext.Data.ProjectSettingsAccess
{
	/// <summary>Version of USFM a project's text follows.</summary>
	public enum UsfmVersionOption
	{
		Usfm2,
		Usfm3,
		USFM2 = Usfm2,
		USFM3 = Usfm3
	}

	/// <summary>Who may see a project on the sharing servers.</summary>
	public enum ProjectVisibility
	{
		Private,
		Public,
		HostOnly
	}
}

namespace Paratext.Data.ProjectSettingsAccess
{
	/// <summary>The verse a note's origin reference names when the note stands in a verse bridge.</summary>
	public enum OriginRangeOption
	{
		/// <summary>The whole bridge (e.g. 3-5)</summary>
		EntireVerseBridge,
		/// <summary>The verse of the translation the note is spread to</summary>
		SpreadTranslationVerse
	}
}
