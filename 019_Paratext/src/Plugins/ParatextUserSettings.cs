/*
 * Exposes read-only user preferences to plugins, each property reading its current value from
 * stored application settings, internet access status or safe mode at call time instead of caching
 * it. The constructor subscribes to the shared localizer's language change and the finalizer
 * removes that handler; in between, each change is forwarded as UiLocaleChanged.
 */
using Paratext.Base;
using Paratext.Base.SafeMode;
using Paratext.Data;
using Paratext.PluginInterfaces;

namespace Paratext.Plugins
{
	#region ParatextUserSettings class
	////////////////////////////////////////////////////////////////////////////////////
	/// <summary>
	/// Provides the standard implementation of the <see cref="IUserSettings"/> interface,
	/// which allows plugins to obtain basic user settings.
	/// </summary>
	////////////////////////////////////////////////////////////////////////////////////
	internal sealed class ParatextUserSettings : IUserSettings
	{
		public ParatextUserSettings()
		{
			// The handler is attached to the shared default localizer, so every instance that
			// exists raises its own UiLocaleChanged for a single language change.
			NetLoc.Localizer.Default.LanguageChanged += Default_LanguageChanged;
		}

		/// <summary>
		/// Removes the handler added in the constructor when the object is finalized.
		/// </summary>
		~ParatextUserSettings()
		{
			NetLoc.Localizer.Default.LanguageChanged -= Default_LanguageChanged;
		}

		/// ------------------------------------------------------------------------------------
		public event UiLocaleChangedHandler UiLocaleChanged;

		/// ------------------------------------------------------------------------------------
		public string UiLocale => Properties.Settings.Default.InterfaceLanguageId;

		/// ------------------------------------------------------------------------------------
		public bool IsDragAndDropEnabled =>
			Properties.Settings.Default.EnableDragAndDrop;

		/// ------------------------------------------------------------------------------------
		public bool IsInternetAccessEnabled =>
			InternetAccess.Status == InternetUse.AllowedByUser;

		/// ------------------------------------------------------------------------------------
		public bool IsFirefoxHardwareAccelerationEnabled =>
			!Properties.Settings.Default.DisableHardwareAcceleration;

		/// ------------------------------------------------------------------------------------
		public bool IsSynchronizedScriptureReferencesEnabled =>
			Properties.Settings.Default.ContextToLogos;

		/// ------------------------------------------------------------------------------------
		public bool ShowFullMenus => !SafeModeManager.Default.SafeMode;

		/// ------------------------------------------------------------------------------------
		public bool AutoSave => Properties.Settings.Default.TextForm_AutoSaveChanges;

		/// ------------------------------------------------------------------------------------
		private void Default_LanguageChanged(object sender, System.EventArgs e)
		{
			// Passes the localizer's current language id, read from the localizer itself and not
			// from the stored InterfaceLanguageId that UiLocale returns.
			UiLocaleChanged?.Invoke(NetLoc.Localizer.Default.LanguageId);
		}
	}
	#endregion
}
