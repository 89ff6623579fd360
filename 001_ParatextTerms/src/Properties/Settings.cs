using System.Configuration;
using PtxUtils.Extensions;

namespace Paratext.Terms
{
	/// <summary>
	/// The Biblical Terms tool's settings of the user, kept in the user's settings file between runs.
	/// </summary>
	internal sealed class Settings : ApplicationSettingsBase
	{
		private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

		public Settings()
		{
			SettingsSaving += SettingsExtensions.KeepDefaults;
		}

		public static Settings Default => defaultInstance;

		/// <summary>The layout of the last Biblical Terms window closed (the next one opens with it)</summary>
		[UserScopedSetting]
		[SettingsSerializeAs(SettingsSerializeAs.Xml)]
		public BiblicalTermsFormMemento BiblicalTermsFormMemento
		{
			get { return (BiblicalTermsFormMemento)this[nameof(BiblicalTermsFormMemento)]; }
			set { this[nameof(BiblicalTermsFormMemento)] = value; }
		}
	}
}
