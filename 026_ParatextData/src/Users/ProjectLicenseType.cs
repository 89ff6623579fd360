namespace Paratext.Data.Users
{
	/// <summary>
	/// Kind of licence the registry server gave a project. A project has none (Unlicensed) until
	/// the registry server gives it one. Callers name the limited licence, whose project may not
	/// go past chapter 1000 of a book, in several ways; the names share its value.
	/// </summary>
	public enum ProjectLicenseType
	{
		Unlicensed,
		Normal,
		Sample,
		Trial,
		Eval = Trial,
		Viewer = Trial,
		ClosedEnded = Trial,
		/// <summary>Licence of a project other projects are derived from</summary>
		BaseLicense,
		/// <summary>Base licence of a private project</summary>
		PrivowBaseLicense,
	}

	public static class ProjectLicenseTypeExtensions
	{
		/// <summary>True if the registry server gave the project a licence</summary>
		public static bool IsValidRegisteredProject(this ProjectLicenseType licenseType)
		{
			return licenseType != ProjectLicenseType.Unlicensed;
		}
	}
}
