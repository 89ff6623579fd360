using Paratext.Data;

namespace Paratext.Checks.CMS
{
	// ---------------------
	// Structure for holding CMS option information.
	// ---------------------
	public sealed class CMSOption
	{
		public readonly string Name;                // e.g. "a_autocorrect_checks".... keep lower-case

		public string LocalizedName;
		public string LocalizedDescription;
		public string DefaultValue;

		public bool Hide;                   // Hide from UI; often because the flag can't be set by the users
		public bool AllowAutoCorrect;       // Means the option can be an autocorrection, status can be "Auto"

		// ------------------
		//	Constructors
		// ------------------
		public CMSOption(string name)
		{
			Name = name;
		}

		// Supply lots of default values
		public CMSOption(string name, string localizedName, string localizedDescription, string defaultValue)
		{
			Name = name;
			LocalizedName = localizedName;
			LocalizedDescription = localizedDescription;
			DefaultValue = defaultValue;
		}

		// null value for strings = setting was never set (default)
		public const string nullValue = "NullValue";

		public string GetValue(ScrText sText)
		{
			// The empty string fallback plus Trim means a missing, empty or whitespace-only
			// setting counts as never set.
			string value = sText.Settings.GetSetting(Name, "").Trim();

			// An explicit "NullValue" setting returns an empty string, not the default.
			if (value == nullValue) // our special value to explicitly say 'never set'
				return "";
			else if (value == "")
				return DefaultValue; // never set
			else
				return value;
		}
	} // end of class CMSOption
}
