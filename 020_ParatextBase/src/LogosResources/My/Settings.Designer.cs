using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Configuration;
using System.Diagnostics;
using PtxUtils;
using PtxUtils.Extensions;

namespace LogosResources.My
{
	[GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "9.0.0.0")]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	internal sealed class MySettings : ApplicationSettingsBase
	{
		private static MySettings defaultInstance = (MySettings)Synchronized(new MySettings());

		public MySettings()
		{
			SettingsLoaded += MySettings_SettingsLoaded;
			SettingsSaving += SettingsExtensions.KeepDefaults;
		}

		public static MySettings Default
		{
			get { return defaultInstance; }
		}

		[UserScopedSetting]
		[DebuggerNonUserCode]
		[DefaultSettingValue("")]
		public string TypeString
		{
			get { return Convert.ToString(this["TypeString"]); }
			set { this["TypeString"] = value; }
		}

		[UserScopedSetting]
		[DebuggerNonUserCode]
		[DefaultSettingValue("")]
		public string ResourceString
		{
			get { return Convert.ToString(this["ResourceString"]); }
			set { this["ResourceString"] = value; }
		}

		[UserScopedSetting]
		[DebuggerNonUserCode]
		[DefaultSettingValue("")]
		public string HEBResources
		{
			get { return Convert.ToString(this["HEBResources"]); }
			set { this["HEBResources"] = value; }
		}

		[UserScopedSetting]
		[DebuggerNonUserCode]
		[DefaultSettingValue("")]
		public string ARMResources
		{
			get { return Convert.ToString(this["ARMResources"]); }
			set { this["ARMResources"] = value; }
		}

		[UserScopedSetting]
		[DebuggerNonUserCode]
		[DefaultSettingValue("")]
		public string GRKResources
		{
			get { return Convert.ToString(this["GRKResources"]); }
			set { this["GRKResources"] = value; }
		}

		[UserScopedSetting]
		[DebuggerNonUserCode]
		[DefaultSettingValue("")]
		public string LXXResources
		{
			get { return Convert.ToString(this["LXXResources"]); }
			set { this["LXXResources"] = value; }
		}

		[UserScopedSetting]
		[DebuggerNonUserCode]
		[DefaultSettingValue("")]
		public string SYRResources
		{
			get { return Convert.ToString(this["SYRResources"]); }
			set { this["SYRResources"] = value; }
		}

		[UserScopedSetting]
		[DebuggerNonUserCode]
		[DefaultSettingValue("")]
		public string OtherResources
		{
			get { return Convert.ToString(this["OtherResources"]); }
			set { this["OtherResources"] = value; }
		}

		[UserScopedSetting]
		[DebuggerNonUserCode]
		[DefaultSettingValue("True")]
		public bool UpgradeNeeded
		{
			get { return Convert.ToBoolean(this["UpgradeNeeded"]); }
			set { this["UpgradeNeeded"] = value; }
		}

		private void MySettings_SettingsLoaded(object sender, SettingsLoadedEventArgs e)
		{
			// Mono raises SettingsLoaded again when a value is read here, before loading completes; once is enough.
			SettingsLoaded -= MySettings_SettingsLoaded;
			if (UpgradeNeeded)
			{
				ErrorUtils.IgnoreErrors("Upgrade of settings not critical", new Action(Default.Upgrade));
				UpgradeNeeded = false;
				Save();
			}
		}

		/// <summary>Saves the settings; a settings file that can't be written is logged, not thrown</summary>
		public void SafeSave()
		{
			try
			{
				Save();
			}
			catch (ConfigurationException e)
			{
				Trace.TraceError("Saving the settings failed: " + e.Message);
			}
		}
	}

	internal static class MySettingsProperty
	{
		[HelpKeyword("My.Settings")]
		internal static MySettings Settings
		{
			get { return MySettings.Default; }
		}
	}
}
