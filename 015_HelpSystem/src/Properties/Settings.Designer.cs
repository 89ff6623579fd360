namespace HelpSystem.Properties {
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "14.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool ShowGuide {
            get {
                return ((bool)(this["ShowGuide"]));
            }
            set {
                this["ShowGuide"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public double Zoom {
            get {
                return ((double)(this["Zoom"]));
            }
            set {
                this["Zoom"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::System.Collections.Specialized.StringCollection HiddenGuides {
            get {
                return ((global::System.Collections.Specialized.StringCollection)(this["HiddenGuides"]));
            }
            set {
                this["HiddenGuides"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool UpgradeNeeded {
            get {
                return ((bool)(this["UpgradeNeeded"]));
            }
            set {
                this["UpgradeNeeded"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0, 0, 0, 0")]
        public global::System.Drawing.Rectangle HelpBrowserBounds {
            get {
                return ((global::System.Drawing.Rectangle)(this["HelpBrowserBounds"]));
            }
            set {
                this["HelpBrowserBounds"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Normal")]
        public global::System.Windows.Forms.FormWindowState HelpBrowserWindowState {
            get {
                return ((global::System.Windows.Forms.FormWindowState)(this["HelpBrowserWindowState"]));
            }
            set {
                this["HelpBrowserWindowState"] = value;
            }
        }

        private Settings() {
            this.SettingsLoaded += this.Settings_SettingsLoaded;
            this.SettingsSaving += global::PtxUtils.Extensions.SettingsExtensions.KeepDefaults;
        }

        void Settings_SettingsLoaded(object sender, global::System.Configuration.SettingsLoadedEventArgs e)
        {
            // Mono raises SettingsLoaded again when a value is read here, before loading completes; once is enough.
            this.SettingsLoaded -= this.Settings_SettingsLoaded;
            if (UpgradeNeeded)
            {
                PtxUtils.ErrorUtils.IgnoreErrors("Upgrading help settings is not critical", Upgrade);
                UpgradeNeeded = false;
                Save();
            }
        }
    }
}
