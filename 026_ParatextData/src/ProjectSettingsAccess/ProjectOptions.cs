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
