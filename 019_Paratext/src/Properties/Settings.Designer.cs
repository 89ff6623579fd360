//------------------------------------------------------------------------------
// The user settings of the program (user.config), one property per setting the code reads.
//------------------------------------------------------------------------------

namespace Paratext.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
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
        [global::System.Configuration.DefaultSettingValueAttribute("0001-01-01")]
        public global::System.DateTime AdvanceLoggingStartDate {
            get {
                return ((global::System.DateTime)(this["AdvanceLoggingStartDate"]));
            }
            set {
                this["AdvanceLoggingStartDate"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool AllowUnrestrictedGC {
            get {
                return ((bool)(this["AllowUnrestrictedGC"]));
            }
            set {
                this["AllowUnrestrictedGC"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool AutomaticUpdates {
            get {
                return ((bool)(this["AutomaticUpdates"]));
            }
            set {
                this["AutomaticUpdates"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::Paratext.BackupRestore.BackupFormMemento BackupFormMemento {
            get {
                return ((global::Paratext.BackupRestore.BackupFormMemento)(this["BackupFormMemento"]));
            }
            set {
                this["BackupFormMemento"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool Check_CurrentBook {
            get {
                return ((bool)(this["Check_CurrentBook"]));
            }
            set {
                this["Check_CurrentBook"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool Check_ChapterVerse {
            get {
                return ((bool)(this["Check_ChapterVerse"]));
            }
            set {
                this["Check_ChapterVerse"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool Check_Markers {
            get {
                return ((bool)(this["Check_Markers"]));
            }
            set {
                this["Check_Markers"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool Check_Characters {
            get {
                return ((bool)(this["Check_Characters"]));
            }
            set {
                this["Check_Characters"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool Check_Punctuation {
            get {
                return ((bool)(this["Check_Punctuation"]));
            }
            set {
                this["Check_Punctuation"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool Check_CrossReferences {
            get {
                return ((bool)(this["Check_CrossReferences"]));
            }
            set {
                this["Check_CrossReferences"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool Check_QuotedText {
            get {
                return ((bool)(this["Check_QuotedText"]));
            }
            set {
                this["Check_QuotedText"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool Check_Capitalization {
            get {
                return ((bool)(this["Check_Capitalization"]));
            }
            set {
                this["Check_Capitalization"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool Check_RepeatedWords {
            get {
                return ((bool)(this["Check_RepeatedWords"]));
            }
            set {
                this["Check_RepeatedWords"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool Check_MatchedPairs {
            get {
                return ((bool)(this["Check_MatchedPairs"]));
            }
            set {
                this["Check_MatchedPairs"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool Check_Quotations {
            get {
                return ((bool)(this["Check_Quotations"]));
            }
            set {
                this["Check_Quotations"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool Check_QuotationTypes {
            get {
                return ((bool)(this["Check_QuotationTypes"]));
            }
            set {
                this["Check_QuotationTypes"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool Check_Numbers {
            get {
                return ((bool)(this["Check_Numbers"]));
            }
            set {
                this["Check_Numbers"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool Check_Schema {
            get {
                return ((bool)(this["Check_Schema"]));
            }
            set {
                this["Check_Schema"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("-1")]
        public int Check_FirstChapter {
            get {
                return ((int)(this["Check_FirstChapter"]));
            }
            set {
                this["Check_FirstChapter"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int Check_LastBookNum {
            get {
                return ((int)(this["Check_LastBookNum"]));
            }
            set {
                this["Check_LastBookNum"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("-1")]
        public int Check_LastChapter {
            get {
                return ((int)(this["Check_LastChapter"]));
            }
            set {
                this["Check_LastChapter"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string Check_SelectedBooks {
            get {
                return ((string)(this["Check_SelectedBooks"]));
            }
            set {
                this["Check_SelectedBooks"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string Check_SelectedPassages {
            get {
                return ((string)(this["Check_SelectedPassages"]));
            }
            set {
                this["Check_SelectedPassages"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string Check_SelectedPassagesSummary {
            get {
                return ((string)(this["Check_SelectedPassagesSummary"]));
            }
            set {
                this["Check_SelectedPassagesSummary"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int CmbxSearchText_SelectedIndex {
            get {
                return ((int)(this["CmbxSearchText_SelectedIndex"]));
            }
            set {
                this["CmbxSearchText_SelectedIndex"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("BlueGray")]
        public string CompareChangeStyle {
            get {
                return ((string)(this["CompareChangeStyle"]));
            }
            set {
                this["CompareChangeStyle"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ContextToLogos {
            get {
                return ((bool)(this["ContextToLogos"]));
            }
            set {
                this["ContextToLogos"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::Paratext.Data.HexId CreateBooksModelId {
            get {
                return ((global::Paratext.Data.HexId)(this["CreateBooksModelId"]));
            }
            set {
                this["CreateBooksModelId"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool DBLShowOverrides {
            get {
                return ((bool)(this["DBLShowOverrides"]));
            }
            set {
                this["DBLShowOverrides"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool DBLStatusColumnSR {
            get {
                return ((bool)(this["DBLStatusColumnSR"]));
            }
            set {
                this["DBLStatusColumnSR"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string DefaultPTLiveServer {
            get {
                return ((string)(this["DefaultPTLiveServer"]));
            }
            set {
                this["DefaultPTLiveServer"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string DisabledSurveryId {
            get {
                return ((string)(this["DisabledSurveryId"]));
            }
            set {
                this["DisabledSurveryId"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool DisableHardwareAcceleration {
            get {
                return ((bool)(this["DisableHardwareAcceleration"]));
            }
            set {
                this["DisableHardwareAcceleration"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool DisableSurvey {
            get {
                return ((bool)(this["DisableSurvey"]));
            }
            set {
                this["DisableSurvey"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool EnableDragAndDrop {
            get {
                return ((bool)(this["EnableDragAndDrop"]));
            }
            set {
                this["EnableDragAndDrop"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::Paratext.EditMenu.FindReplaceFormMemento FindReplaceFormMemento {
            get {
                return ((global::Paratext.EditMenu.FindReplaceFormMemento)(this["FindReplaceFormMemento"]));
            }
            set {
                this["FindReplaceFormMemento"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool HebrewSupportWarned {
            get {
                return ((bool)(this["HebrewSupportWarned"]));
            }
            set {
                this["HebrewSupportWarned"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool HelpGuidesEnabled {
            get {
                return ((bool)(this["HelpGuidesEnabled"]));
            }
            set {
                this["HelpGuidesEnabled"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool HighlightCurrentVerse {
            get {
                return ((bool)(this["HighlightCurrentVerse"]));
            }
            set {
                this["HighlightCurrentVerse"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public string InterfaceLanguageId {
            get {
                return ((string)(this["InterfaceLanguageId"]));
            }
            set {
                this["InterfaceLanguageId"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::Paratext.Interlinear.CssDisplaySettings InterlinearForm_CssDisplaySettings {
            get {
                return ((global::Paratext.Interlinear.CssDisplaySettings)(this["InterlinearForm_CssDisplaySettings"]));
            }
            set {
                this["InterlinearForm_CssDisplaySettings"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string InterlinearForm_ExportPaneName {
            get {
                return ((string)(this["InterlinearForm_ExportPaneName"]));
            }
            set {
                this["InterlinearForm_ExportPaneName"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool InterlinearForm_ShowExportPane {
            get {
                return ((bool)(this["InterlinearForm_ShowExportPane"]));
            }
            set {
                this["InterlinearForm_ShowExportPane"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool InterlinearForm_ShowWordParses {
            get {
                return ((bool)(this["InterlinearForm_ShowWordParses"]));
            }
            set {
                this["InterlinearForm_ShowWordParses"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string LastAlphaVersion {
            get {
                return ((string)(this["LastAlphaVersion"]));
            }
            set {
                this["LastAlphaVersion"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int LastAssignmentAction {
            get {
                return ((int)(this["LastAssignmentAction"]));
            }
            set {
                this["LastAssignmentAction"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0001-01-01")]
        public global::System.DateTime LastAssignmentOverwriteDate {
            get {
                return ((global::System.DateTime)(this["LastAssignmentOverwriteDate"]));
            }
            set {
                this["LastAssignmentOverwriteDate"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool LastParatextShutdownSuccessful {
            get {
                return ((bool)(this["LastParatextShutdownSuccessful"]));
            }
            set {
                this["LastParatextShutdownSuccessful"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string List_Directory {
            get {
                return ((string)(this["List_Directory"]));
            }
            set {
                this["List_Directory"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool List_ShowDeniedMessages {
            get {
                return ((bool)(this["List_ShowDeniedMessages"]));
            }
            set {
                this["List_ShowDeniedMessages"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool List_UseQuickMode {
            get {
                return ((bool)(this["List_UseQuickMode"]));
            }
            set {
                this["List_UseQuickMode"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool MarbleHideIrrelevantMeanings {
            get {
                return ((bool)(this["MarbleHideIrrelevantMeanings"]));
            }
            set {
                this["MarbleHideIrrelevantMeanings"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool MarbleShowFoundStatuses {
            get {
                return ((bool)(this["MarbleShowFoundStatuses"]));
            }
            set {
                this["MarbleShowFoundStatuses"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool MarbleShowGlosses {
            get {
                return ((bool)(this["MarbleShowGlosses"]));
            }
            set {
                this["MarbleShowGlosses"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool MarbleShowGreekScript {
            get {
                return ((bool)(this["MarbleShowGreekScript"]));
            }
            set {
                this["MarbleShowGreekScript"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool MarbleShowGreekTransliteration {
            get {
                return ((bool)(this["MarbleShowGreekTransliteration"]));
            }
            set {
                this["MarbleShowGreekTransliteration"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool MarbleShowHebrewScript {
            get {
                return ((bool)(this["MarbleShowHebrewScript"]));
            }
            set {
                this["MarbleShowHebrewScript"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool MarbleShowHebrewTransliteration {
            get {
                return ((bool)(this["MarbleShowHebrewTransliteration"]));
            }
            set {
                this["MarbleShowHebrewTransliteration"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool MarbleSortForward {
            get {
                return ((bool)(this["MarbleSortForward"]));
            }
            set {
                this["MarbleSortForward"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Lemma")]
        public string MarbleSortOrder {
            get {
                return ((string)(this["MarbleSortOrder"]));
            }
            set {
                this["MarbleSortOrder"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("50")]
        public int MarbleSplitterPercentage {
            get {
                return ((int)(this["MarbleSplitterPercentage"]));
            }
            set {
                this["MarbleSplitterPercentage"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string OverridePTLiveInternetURL {
            get {
                return ((string)(this["OverridePTLiveInternetURL"]));
            }
            set {
                this["OverridePTLiveInternetURL"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::PtxUtils.SerializableStringDictionary ProgressPlanUpdateDismissed {
            get {
                return ((global::PtxUtils.SerializableStringDictionary)(this["ProgressPlanUpdateDismissed"]));
            }
            set {
                this["ProgressPlanUpdateDismissed"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public string ProxyHost {
            get {
                return ((string)(this["ProxyHost"]));
            }
            set {
                this["ProxyHost"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public string ProxyMode {
            get {
                return ((string)(this["ProxyMode"]));
            }
            set {
                this["ProxyMode"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public string ProxyPassword {
            get {
                return ((string)(this["ProxyPassword"]));
            }
            set {
                this["ProxyPassword"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int ProxyPort {
            get {
                return ((int)(this["ProxyPort"]));
            }
            set {
                this["ProxyPort"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public string ProxyUsername {
            get {
                return ((string)(this["ProxyUsername"]));
            }
            set {
                this["ProxyUsername"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool PTLiveAutoSaveWarningSuppressed {
            get {
                return ((bool)(this["PTLiveAutoSaveWarningSuppressed"]));
            }
            set {
                this["PTLiveAutoSaveWarningSuppressed"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string RecentlyUsedLayouts {
            get {
                return ((string)(this["RecentlyUsedLayouts"]));
            }
            set {
                this["RecentlyUsedLayouts"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0, 0")]
        public global::System.Drawing.Size RegExPalFormSize {
            get {
                return ((global::System.Drawing.Size)(this["RegExPalFormSize"]));
            }
            set {
                this["RegExPalFormSize"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool ShowMarbleGuide {
            get {
                return ((bool)(this["ShowMarbleGuide"]));
            }
            set {
                this["ShowMarbleGuide"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool SimplifiedUi {
            get {
                return ((bool)(this["SimplifiedUi"]));
            }
            set {
                this["SimplifiedUi"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public global::System.Drawing.Color SLTCallerColor {
            get {
                return ((global::System.Drawing.Color)(this["SLTCallerColor"]));
            }
            set {
                this["SLTCallerColor"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int SLTDistance {
            get {
                return ((int)(this["SLTDistance"]));
            }
            set {
                this["SLTDistance"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public global::System.Drawing.Color SLTFormColor {
            get {
                return ((global::System.Drawing.Color)(this["SLTFormColor"]));
            }
            set {
                this["SLTFormColor"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public global::System.Drawing.Color SLTGloss2Color {
            get {
                return ((global::System.Drawing.Color)(this["SLTGloss2Color"]));
            }
            set {
                this["SLTGloss2Color"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public global::System.Drawing.Color SLTGlossColor {
            get {
                return ((global::System.Drawing.Color)(this["SLTGlossColor"]));
            }
            set {
                this["SLTGlossColor"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::System.Drawing.Font SLTGreekFont {
            get {
                return ((global::System.Drawing.Font)(this["SLTGreekFont"]));
            }
            set {
                this["SLTGreekFont"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::System.Drawing.Font SLTGreekLemmaFont {
            get {
                return ((global::System.Drawing.Font)(this["SLTGreekLemmaFont"]));
            }
            set {
                this["SLTGreekLemmaFont"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::System.Drawing.Font SLTHebrewFont {
            get {
                return ((global::System.Drawing.Font)(this["SLTHebrewFont"]));
            }
            set {
                this["SLTHebrewFont"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::System.Drawing.Font SLTHebrewLemmaFont {
            get {
                return ((global::System.Drawing.Font)(this["SLTHebrewLemmaFont"]));
            }
            set {
                this["SLTHebrewLemmaFont"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public global::System.Drawing.Color SLTHighlightColor {
            get {
                return ((global::System.Drawing.Color)(this["SLTHighlightColor"]));
            }
            set {
                this["SLTHighlightColor"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public global::System.Drawing.Color SLTHighlightSelectColor {
            get {
                return ((global::System.Drawing.Color)(this["SLTHighlightSelectColor"]));
            }
            set {
                this["SLTHighlightSelectColor"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public global::System.Drawing.Color SLTItemColor {
            get {
                return ((global::System.Drawing.Color)(this["SLTItemColor"]));
            }
            set {
                this["SLTItemColor"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public global::System.Drawing.Color SLTLemmaColor {
            get {
                return ((global::System.Drawing.Color)(this["SLTLemmaColor"]));
            }
            set {
                this["SLTLemmaColor"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public global::System.Drawing.Color SLTSelectColor {
            get {
                return ((global::System.Drawing.Color)(this["SLTSelectColor"]));
            }
            set {
                this["SLTSelectColor"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public ushort SLTShowTagElements {
            get {
                return ((ushort)(this["SLTShowTagElements"]));
            }
            set {
                this["SLTShowTagElements"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool SLTSplitAtnah {
            get {
                return ((bool)(this["SLTSplitAtnah"]));
            }
            set {
                this["SLTSplitAtnah"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool SLTSplitOleYored {
            get {
                return ((bool)(this["SLTSplitOleYored"]));
            }
            set {
                this["SLTSplitOleYored"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool SLTSplitRevia {
            get {
                return ((bool)(this["SLTSplitRevia"]));
            }
            set {
                this["SLTSplitRevia"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool SLTSplitSegoltaAndShalshelet {
            get {
                return ((bool)(this["SLTSplitSegoltaAndShalshelet"]));
            }
            set {
                this["SLTSplitSegoltaAndShalshelet"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool SLTSplitTifha {
            get {
                return ((bool)(this["SLTSplitTifha"]));
            }
            set {
                this["SLTSplitTifha"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool SLTSplitZaqefMagnum {
            get {
                return ((bool)(this["SLTSplitZaqefMagnum"]));
            }
            set {
                this["SLTSplitZaqefMagnum"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool SLTSplitZaqefParvum {
            get {
                return ((bool)(this["SLTSplitZaqefParvum"]));
            }
            set {
                this["SLTSplitZaqefParvum"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::System.Drawing.Font SLTStandardFont {
            get {
                return ((global::System.Drawing.Font)(this["SLTStandardFont"]));
            }
            set {
                this["SLTStandardFont"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::System.Drawing.Font SLTSyriacFont {
            get {
                return ((global::System.Drawing.Font)(this["SLTSyriacFont"]));
            }
            set {
                this["SLTSyriacFont"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::System.Drawing.Font SLTSyriacLemmaFont {
            get {
                return ((global::System.Drawing.Font)(this["SLTSyriacLemmaFont"]));
            }
            set {
                this["SLTSyriacLemmaFont"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public global::System.Drawing.Color SLTTransColor {
            get {
                return ((global::System.Drawing.Color)(this["SLTTransColor"]));
            }
            set {
                this["SLTTransColor"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool SLTUseByzantineText {
            get {
                return ((bool)(this["SLTUseByzantineText"]));
            }
            set {
                this["SLTUseByzantineText"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool SLTUseTABs {
            get {
                return ((bool)(this["SLTUseTABs"]));
            }
            set {
                this["SLTUseTABs"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool SLTViewFullChapter {
            get {
                return ((bool)(this["SLTViewFullChapter"]));
            }
            set {
                this["SLTViewFullChapter"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0,0,0,0,0,")]
        public string SLTViewInterlinearARM {
            get {
                return ((string)(this["SLTViewInterlinearARM"]));
            }
            set {
                this["SLTViewInterlinearARM"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0,0,0,0,0,")]
        public string SLTViewInterlinearGRK {
            get {
                return ((string)(this["SLTViewInterlinearGRK"]));
            }
            set {
                this["SLTViewInterlinearGRK"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0,0,0,0,0,")]
        public string SLTViewInterlinearHEB {
            get {
                return ((string)(this["SLTViewInterlinearHEB"]));
            }
            set {
                this["SLTViewInterlinearHEB"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0,0,0,0,0,")]
        public string SLTViewInterlinearLXX {
            get {
                return ((string)(this["SLTViewInterlinearLXX"]));
            }
            set {
                this["SLTViewInterlinearLXX"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0,0,0,0,0,")]
        public string SLTViewInterlinearSYR {
            get {
                return ((string)(this["SLTViewInterlinearSYR"]));
            }
            set {
                this["SLTViewInterlinearSYR"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool SLTViewToolbar {
            get {
                return ((bool)(this["SLTViewToolbar"]));
            }
            set {
                this["SLTViewToolbar"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool SLTViewWordInfo {
            get {
                return ((bool)(this["SLTViewWordInfo"]));
            }
            set {
                this["SLTViewWordInfo"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::Paratext.ProjectProgress.TasksChartSettings TasksChartSettings {
            get {
                return ((global::Paratext.ProjectProgress.TasksChartSettings)(this["TasksChartSettings"]));
            }
            set {
                this["TasksChartSettings"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool TextForm_AutoSaveChanges {
            get {
                return ((bool)(this["TextForm_AutoSaveChanges"]));
            }
            set {
                this["TextForm_AutoSaveChanges"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool UniscribeComplexLineBreaking {
            get {
                return ((bool)(this["UniscribeComplexLineBreaking"]));
            }
            set {
                this["UniscribeComplexLineBreaking"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Paratext")]
        public string UpdateApplicationName {
            get {
                return ((string)(this["UpdateApplicationName"]));
            }
            set {
                this["UpdateApplicationName"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool UploadUsageData {
            get {
                return ((bool)(this["UploadUsageData"]));
            }
            set {
                this["UploadUsageData"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool UsageDataWarningGiven {
            get {
                return ((bool)(this["UsageDataWarningGiven"]));
            }
            set {
                this["UsageDataWarningGiven"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::Paratext.WindowCollectionMemento WindowCollectionMemento {
            get {
                return ((global::Paratext.WindowCollectionMemento)(this["WindowCollectionMemento"]));
            }
            set {
                this["WindowCollectionMemento"] = value;
            }
        }
    }
}
