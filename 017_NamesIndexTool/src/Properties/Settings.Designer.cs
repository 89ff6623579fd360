namespace NamesIndexTool.Properties
{
	/// <summary>
	/// The user settings of the Names Index Tool.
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
	}
}
