using System;
using System.Configuration;
using System.Diagnostics;
using PtxUtils;
using PtxUtils.Extensions;

namespace Paratext.Base.SharedSettings
{
	/// <summary>
	/// The user's settings that the program's parts share, kept in the user's settings file between runs.
	/// </summary>
	public sealed class Settings : ApplicationSettingsBase
	{
		private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

		public Settings()
		{
			SettingsSaving += SettingsExtensions.KeepDefaults;
		}

		public static Settings Default => defaultInstance;

		/// <summary>How each project's views are set up (term highlighting, sidebars)</summary>
		[UserScopedSetting]
		public UserViewSettings UserViewSettings
		{
			get { return (UserViewSettings)this[nameof(UserViewSettings)]; }
			set { this[nameof(UserViewSettings)] = value; }
		}

		/// <summary>Colours that mark differences and the current verse: "Light" or "Bright"</summary>
		[UserScopedSetting]
		[DefaultSettingValue("Light")]
		public string HighlightColor
		{
			get { return (string)this[nameof(HighlightColor)]; }
			set { this[nameof(HighlightColor)] = value; }
		}

		/// <summary>Whether typing replacements are on, by project</summary>
		[UserScopedSetting]
		public SerializableStringDictionary AutoReplaceEnabled
		{
			get { return (SerializableStringDictionary)this[nameof(AutoReplaceEnabled)]; }
			set { this[nameof(AutoReplaceEnabled)] = value; }
		}

		/// <summary>The font chosen for each project's text, by project name ("name:size:features:language")</summary>
		[UserScopedSetting]
		public SerializableStringDictionary ProjectFontOverrides
		{
			get { return (SerializableStringDictionary)this[nameof(ProjectFontOverrides)]; }
			set { this[nameof(ProjectFontOverrides)] = value; }
		}

		/// <summary>True when the bar of auto-hidden windows shows their names</summary>
		[UserScopedSetting]
		[DefaultSettingValue("True")]
		public bool AutoHideBarExpanded
		{
			get { return (bool)this[nameof(AutoHideBarExpanded)]; }
			set { this[nameof(AutoHideBarExpanded)] = value; }
		}

		/// <summary>True when new floating windows stay on top of the main window</summary>
		[UserScopedSetting]
		[DefaultSettingValue("False")]
		public bool PinFloatingWinByDefault
		{
			get { return (bool)this[nameof(PinFloatingWinByDefault)]; }
			set { this[nameof(PinFloatingWinByDefault)] = value; }
		}

		/// <summary>What the note editor remembers between runs</summary>
		[UserScopedSetting]
		public ProjectComments.CommentEditorFormMemento CommentEditorFormMemento
		{
			get { return (ProjectComments.CommentEditorFormMemento)this[nameof(CommentEditorFormMemento)]; }
			set { this[nameof(CommentEditorFormMemento)] = value; }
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
}
