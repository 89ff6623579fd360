namespace Paratext.Data
{
	/// <summary>
	/// Which kinds of project the registry server licenses: translations need a licence of their
	/// own, projects derived from one (back translations, transliterations, study Bible additions)
	/// share their base project's licence, auxiliary projects may be registered, and notes and
	/// resources need none.
	/// </summary>
	public static class ProjectTypeLicenseExtensions
	{
		public static bool NeedOwnProjectLicense(this ProjectType type)
		{
			return type == ProjectType.Standard || type == ProjectType.Daughter || type == ProjectType.StudyBible;
		}

		public static bool SharesProjectLicenseWithParent(this ProjectType type)
		{
			return type == ProjectType.BackTranslation || type == ProjectType.Transliteration ||
				type == ProjectType.TransliterationManual || type == ProjectType.TransliterationWithEncoder ||
				type == ProjectType.StudyBibleAdditions;
		}

		public static bool OptionalRegistrationSupported(this ProjectType type)
		{
			return type == ProjectType.Auxiliary;
		}
	}
}
