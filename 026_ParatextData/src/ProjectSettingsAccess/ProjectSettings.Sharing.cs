namespace Paratext.Data.ProjectSettingsAccess
{
	public partial class ProjectSettings
	{
		/// <summary>Whether others may read the project (setting AllowReadAccess)</summary>
		public bool AllowReadAccess
		{
			get { return GetFlag("AllowReadAccess", false); }
			set { SetFlag("AllowReadAccess", value); }
		}

		/// <summary>Whether the project's language data may be shared with the SLDR (setting AllowSharingWithSLDR)</summary>
		public bool AllowSharingWithSLDR
		{
			get { return GetFlag("AllowSharingWithSLDR", false); }
			set { SetFlag("AllowSharingWithSLDR", value); }
		}

		/// <summary>Whether a derived project registers on its own instead of sharing its base's license</summary>
		public bool AllowDerivedProjectRegistration
		{
			get { return GetFlag("AllowDerivedProjectRegistration", false); }
			set { SetFlag("AllowDerivedProjectRegistration", value); }
		}

		/// <summary>Whether the footnotes of the base text may be hidden (setting AllowHidingOfBaseFootnotes)</summary>
		public bool AllowHidingOfBaseFootnotes
		{
			get { return GetFlag("AllowHidingOfBaseFootnotes", false); }
			set { SetFlag("AllowHidingOfBaseFootnotes", value); }
		}
	}
}
