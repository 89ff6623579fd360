/*
 * Keeps per-user view choices, namely term-rendering highlighting per project and three
 * panel-closed flags, in the application settings. The object is loaded on first use, and every
 * setter writes the whole object back and saves at once. Only changes to term highlighting raise
 * ViewSettingChanged.
 */
using System;
using Paratext.Base.SharedSettings;
using Paratext.Data;

namespace Paratext.Base
{
    // this class manages per user and per project settings on how views are configured that
    // are not part of the ScrText object or other persisted user info such as ProjectCookies
    // but still want to persist them across runs of the program (but not across workstations)
    public static class UserViewSettingManager
    {
        public static event EventHandler<UserViewSettingChangedEventArgs> ViewSettingChanged;

        private static UserViewSettings userViewSettings;

        /// <summary>
        /// The first access loads the stored object, or a new empty one, and later accesses reuse
        /// it.
        /// </summary>
        private static UserViewSettings UserViewSettings => userViewSettings ?? (userViewSettings = RestoreSettings());

        private static UserViewSettings RestoreSettings()
        {
            var settings = Settings.Default.UserViewSettings;
            if (settings != null)
            {
                // Both sidebars are reset to open whenever settings are loaded, so their saved
                // state is not carried over. PreviewFootnotesClosed is kept.
                settings.SidebarClosed = false;
                settings.PreviewSidebarClosed = false;
                return settings;
            }
            return new UserViewSettings();
        }

        public static ProjectTermHighlight GetTermHighlighting(ScrText scrText, ProjectTermHighlight defaultSetting = ProjectTermHighlight.Missing)
        {
            // A null project or null Guid, or a project with no stored entry, gives
            // defaultSetting, which is Missing unless the caller passes another.
            return scrText?.Guid != null && UserViewSettings.HighlightTermRenderings.ContainsKey(scrText.Guid) ? UserViewSettings.HighlightTermRenderings[scrText.Guid] : defaultSetting;
        }

        public static void SetTermHighlighting(ScrText scrText, ProjectTermHighlight setting)
        {
            // scrText must not be null. The entry is added or overwritten and saved before
            // listeners are told.
            UserViewSettings.HighlightTermRenderings[scrText.Guid] = setting;
            Settings.Default.UserViewSettings = UserViewSettings;
            Settings.Default.SafeSave();
            ViewSettingChanged?.Invoke(null, new UserViewSettingChangedEventArgs(ViewSettingType.TermRenderingHighlight, scrText, setting));
        }

        public static bool SidebarClosed
        {
            get => UserViewSettings.SidebarClosed;
            set
            {
                UserViewSettings.SidebarClosed = value;
                Settings.Default.UserViewSettings = UserViewSettings;
                Settings.Default.SafeSave();
            }
        }

        public static bool PreviewSidebarClosed
        {
            get => UserViewSettings.PreviewSidebarClosed;
            set
            {
                UserViewSettings.PreviewSidebarClosed = value;
                Settings.Default.UserViewSettings = UserViewSettings;
                Settings.Default.SafeSave();
            }
        }

        public static bool PreviewFootnotesClosed
        {
            get => UserViewSettings.PreviewFootnotesClosed;
            set
            {
                UserViewSettings.PreviewFootnotesClosed = value;
                Settings.Default.UserViewSettings = UserViewSettings;
                Settings.Default.SafeSave();
            }
        }
    }

    public class UserViewSettings
    {
        /// <summary>
        /// Keyed by project Guid. Public fields on this type are what the settings serializer
        /// stores.
        /// </summary>
        public PtxUtils.SerializableDictionary<HexId, ProjectTermHighlight> HighlightTermRenderings = new PtxUtils.SerializableDictionary<HexId, ProjectTermHighlight>();
        public bool SidebarClosed;
        public bool PreviewSidebarClosed;
        public bool PreviewFootnotesClosed;
    }

    public class UserViewSettingChangedEventArgs: EventArgs
    {
        /// <summary>
        /// Identifies which setting changed; SetTermHighlighting always sends
        /// TermRenderingHighlight together with the project and the new value.
        /// </summary>
        public readonly ViewSettingType Type;
        public readonly ScrText ScrText;
        public readonly ProjectTermHighlight Value;

        public UserViewSettingChangedEventArgs(ViewSettingType type, ScrText scrText, ProjectTermHighlight newValue)
        {
            Type = type;
            ScrText = scrText;
            Value = newValue;
        }
    }
}
