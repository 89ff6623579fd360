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
	}
}
