namespace HelpEditor.Properties {

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "14.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {

        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public Settings() {
            this.SettingsSaving += global::PtxUtils.Extensions.SettingsExtensions.KeepDefaults;
        }

        public static Settings Default {
            get {
                return defaultInstance;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::PtxUtils.StringList RecentlyClosed {
            get {
                return ((global::PtxUtils.StringList)(this["RecentlyClosed"]));
            }
            set {
                this["RecentlyClosed"] = value;
            }
        }
    }
}
