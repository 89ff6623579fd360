namespace ConcordanceTool.Properties
{
	/// <summary>
	/// The user settings of the Concordance Builder.
	/// </summary>
	internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
	{
		private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

		public Settings()
		{
			SettingsSaving += global::PtxUtils.Extensions.SettingsExtensions.KeepDefaults;
		}

		public static Settings Default
		{
			get { return defaultInstance; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		public global::System.Collections.Specialized.StringCollection MRUFiles
		{
			get { return ((global::System.Collections.Specialized.StringCollection)(this["MRUFiles"])); }
			set { this["MRUFiles"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("")]
		public string LanguageId
		{
			get { return ((string)(this["LanguageId"])); }
			set { this["LanguageId"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("0")]
		public int BookDisplayFormat
		{
			get { return ((int)(this["BookDisplayFormat"])); }
			set { this["BookDisplayFormat"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute(":")]
		public string ChapterVerseDivider
		{
			get { return ((string)(this["ChapterVerseDivider"])); }
			set { this["ChapterVerseDivider"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("0")]
		public int LengthUnit
		{
			get { return ((int)(this["LengthUnit"])); }
			set { this["LengthUnit"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("Yellow")]
		public global::System.Drawing.Color CutStringHighlightColor
		{
			get { return ((global::System.Drawing.Color)(this["CutStringHighlightColor"])); }
			set { this["CutStringHighlightColor"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("Blue")]
		public global::System.Drawing.Color SelectionHighlightColor
		{
			get { return ((global::System.Drawing.Color)(this["SelectionHighlightColor"])); }
			set { this["SelectionHighlightColor"] = value; }
		}
	}
}
