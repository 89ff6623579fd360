using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;

namespace PtxUtils.Extensions
{
	/// <summary>
	/// Extensions for application settings.
	/// </summary>
	public static class SettingsExtensions
	{
		/// <summary>
		/// Saves the settings; a settings file that can't be written is logged, not thrown.
		/// </summary>
		public static void SafeSave(this ApplicationSettingsBase settings)
		{
			try
			{
				settings.Save();
			}
			catch (ConfigurationException e)
			{
				Trace.TraceError("Saving the settings failed: " + e.Message);
			}
		}

		/// <summary>
		/// Each settings class runs this before it is saved (its SettingsSaving). Mono writes every setting, and one still
		/// at its default (not read, or read as the default) with an empty value, which the next run reads as "" or
		/// Color.Empty; given its default as its value, it is written as that.
		/// </summary>
		public static void KeepDefaults(object sender, CancelEventArgs e)
		{
			if (!Platform.IsMono)
				return;
			foreach (SettingsPropertyValue value in ((SettingsBase)sender).PropertyValues)
			{
				object current = value.PropertyValue;
				if (value.UsingDefaultValue)
					value.PropertyValue = current;
			}
		}
	}
}
