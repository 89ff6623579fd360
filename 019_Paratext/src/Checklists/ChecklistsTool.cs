/*
 * Builds one kind of checklist over a primary Scripture project and any comparative projects, and
 * shows it in an embedded HTML view. Initialize restores saved state from the memento, and the
 * Shown handler may first prompt for a range, comparative texts or settings. DisplayChecklists
 * then builds a CLData under a progress dialog and turns it into XML, which the display control
 * renders through the embedded XSLT and a generated stylesheet. Toolbar handlers change the state
 * fields, rebuild, and call PersistState so the memento matches the screen. Write-lock changes to
 * any shown project trigger a rebuild or close the window, and clicked "edit:" or "goto:" links
 * are intercepted.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Xsl;
using NetLoc; // For ParatextLocalizer
using quavitra;
using Paratext.Base;
using Paratext.Base.CommonForms;
using Paratext.Base.ScriptureEditor;
using Paratext.Base.Themes;
using Paratext.Data;
using Paratext.Data.ProjectSettingsAccess;
using Paratext.FormattedEditor;
using Paratext.InternalShared;
using Paratext.InternalShared.ScriptureEditor;
using Paratext.Properties;
using Paratext.SubsystemInterfaces;
using PtxUtils;
using PtxUtils.Extensions;
using PtxUtils.Progress;
using PtxUtils.UI;
using PtxUtils.UI.Winforms;
using SIL.IO;
using SIL.Scripture;
using ParatextAlert = PtxUtils.Alert;
using Trace = System.Diagnostics.Trace;

namespace Paratext.Checklists
{
    /// <summary>
    /// Window for one checklist type; the fields below hold the state that every rebuild reads and
    /// that PersistState saves.
    /// </summary>
    public class ChecklistsTool : ParatextSnappingForm, IChecklistsTool
    {
        /// <summary>
        /// Cap on rows kept by GetChecklistData; a build with 5001 rows shows an alert and keeps
        /// the first 5000.
        /// </summary>
        const int maxRows = 5000;

        /// <summary>
        /// Compiled once in the constructor from an embedded resource and passed to the display
        /// control on every CreateHtml call.
        /// </summary>
        readonly XslCompiledTransform xslForward;
        /// <summary>
        /// Primary project: always the first column; its versification is used to parse saved and
        /// clicked references.
        /// </summary>
        ScrText scrText;
        /// <summary>
        /// Holds the combo box entries in the same order, so a combo index maps straight to a
        /// project here.
        /// </summary>
        DisplayValueList scrTextList;
        /// <summary>
        /// Extra columns after the primary; the ScrTexts getter drops any entry equal to the
        /// primary.
        /// </summary>
        List<ScrText> comparativeTexts;
        ChecklistType checklistType;
        /// <summary>
        /// Result of the last build; null until one succeeds, and print and save do nothing while
        /// it is null.
        /// </summary>
        CLData checklistData;
        /// <summary>
        /// A default (IsDefault) reference on either end means no range was chosen; the title shows
        /// a range only when both ends are set.
        /// </summary>
        VerseRef firstVerseRef;
        VerseRef lastVerseRef;
        /// <summary>
        /// Passed to the row builder and saved in the memento; ChooseComparitiveTexts resets it to
        /// false.
        /// </summary>
        bool hideMatches;
        bool showVerseText;
        /// <summary>
        /// String settings for the data sources, keyed by data-source constants or
        /// "markerMapping"/"markerFilter"; saved whole in the memento.
        /// </summary>
        SerializableDictionary<string, string> initializationValueMap;
        private System.ComponentModel.IContainer components;
        private SaveFileDialogAdapter uiSaveFileDialog;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton saveToolStripButton;
        private System.Windows.Forms.ToolStripButton printToolStripButton;
        private System.Windows.Forms.ToolStripButton copyToolStripButton;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripButton uiComparativeTexts;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripButton uiVerseRange;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripButton uiHideMatches;
        private ToolStripLabel lblMatchCount;
        private ToolStripButton uiShowVerseText;
        private ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripComboBox cmbPrimaryScrText;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Label lblHelpText;
        private XmlDisplayControl uiXmlDisplayControl;
        private Paratext.Base.ColumnHeader columnHeader1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator6;
        private System.Windows.Forms.ToolStripButton uiSettings;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator7;
        private Paratext.Base.Themes.ThemeExtender theme;

        /// <summary>
        /// Localization runs after InitializeComponent so the designer texts exist to be
        /// translated.
        /// </summary>
        public ChecklistsTool()
        {
            InitializeComponent();

            this.Ctrl(); // Localization.

            // The localized "{0} ..." template is kept in Tag because Text is later overwritten
            // with a formatted count and the template would be lost.
            lblMatchCount.Tag = lblMatchCount.Text;

            DialogRestorer.Register(this);

            xslForward = new XslCompiledTransform();
            Assembly executingAssembly = Assembly.GetExecutingAssembly();
            // The stylesheet is read from a resource stream in the same namespace as this type.
            xslForward.Load(XmlReader.Create(executingAssembly.GetManifestResourceStream(GetType(), "ChecklistsView.xslt")));

            // Link clicks in the HTML view are routed to HtmlEditor_BeforeNavigate, which cancels
            // every navigation.
            this.uiXmlDisplayControl.HtmlEditor.BeforeNavigate += HtmlEditor_BeforeNavigate;
            this.uiXmlDisplayControl.HtmlEditor.HtmlEvent += HtmlDisplay_HtmlEvent;
            // Any write-lock change in the program reaches ChangeListener, which decides whether
            // this window cares.
            WriteLockManager.Default.AddFormChangeListener(this, new ChangeListenerDelegate(ChangeListener));
        }

        /// <summary>
        /// Getter returns the primary first, then the comparatives without it: primary A with
        /// comparatives [B, A, C] gives [A, B, C]; no primary gives an empty list. Setter makes the
        /// first element the primary and the rest comparatives, throws on null or empty, and needs
        /// comparativeTexts already to be a list, as Initialize leaves it.
        /// </summary>
        public List<ScrText> ScrTexts
        {
            private get
            {
                var result = new List<ScrText>();
                if (scrText == null)
                    return result;
                result.Add(scrText);
                result.AddRange(comparativeTexts.Where(p => p != scrText));
                return result;
            }
            set
            {
                if ((value == null) || (value.Count == 0))
                    throw new ArgumentException("Invalid ScrTexts");
                comparativeTexts.Clear();
                for (var idx = 1; idx < value.Count; idx++)
                    comparativeTexts.Add(value[idx]);
                scrText = value[0];
            }
        }

        /// <summary>
        /// Stored in initializationValueMap, which Initialize creates, so this must be set after
        /// Initialize.
        /// </summary>
        public string SearchStringsForWordsOrPhrases
        {
            set
            {
                initializationValueMap[CLTermDataSource.searchMappingKey] = value;
            }
        }

        /// <summary>
        /// Stored as bool.ToString() ("True"/"False"); GetWordOrPhraseSettings reads it back by
        /// comparing with bool.TrueString.
        /// </summary>
        public bool DoMorphologicalMappingForWordsOrPhrases
        {
            set
            {
                initializationValueMap[CLTermDataSource.byMorphMappingKey] = value.ToString();
            }
        }

        /// <summary>
        /// Restores comparatives, range, toggles, zoom and data-source settings from the memento
        /// for this form, then sets the toolbar to match the checklist type.
        /// </summary>
        public void Initialize(ScrText newScrText, ChecklistType newChecklistType)
        {
            scrText = newScrText;
            checklistType = newChecklistType;

            ChecklistsToolsMemento memento = MementoUI.Get<ChecklistsToolsMemento>(this);
            // Comparatives are found by ID when any IDs were saved, else by name; missing projects
            // and the primary itself are dropped.
            if ((memento.ComparativeTextIds != null) && (memento.ComparativeTextIds.Count > 0))
            {
                // Use new Id-based storage of ScrTexts if possible.
                comparativeTexts = memento.ComparativeTextIds
                    .Select(id => ScrTextCollection.FindById(id))
                    .Where(p => p != null && p != scrText).ToList();
            }
            else
            {
                // Fallback to legacy name-based lookup.
                comparativeTexts = memento.ComparativeTextNames
                    ?.Select(name => ScrTextCollection.Find(name))
                    .Where(p => p != null && p != scrText).ToList();
            }

            // Null only when no names were saved, since the null-conditional left the result null.
            if (comparativeTexts == null)
                comparativeTexts = new List<ScrText>();

            PopulateScriptureList();
            // Combo entries read "Name - FullName", so a prefix search on the name finds the
            // entry; with no match the first entry is selected.
            int index = cmbPrimaryScrText.FindString(scrText.Name);
            if (index < 0)
                index = 0;

            cmbPrimaryScrText.SelectedIndex = index;

            // Empty saved strings give default references, meaning the whole text.
            if (scrText == null
                || string.IsNullOrEmpty(memento.FirstVerseRef))
            {
                firstVerseRef = new VerseRef();
            }
            else
            {
                firstVerseRef = new VerseRef(memento.FirstVerseRef, scrText.Settings.Versification);
            }
            if (scrText == null
                || string.IsNullOrEmpty(memento.LastVerseRef))
            {
                lastVerseRef = new VerseRef();
            }
            else
            {
                lastVerseRef = new VerseRef(memento.LastVerseRef, scrText.Settings.Versification);
            }

            showVerseText = memento.ShowVerseText;
            hideMatches = memento.HideMatches;
            // Zoom is saved per primary project and form name, so each project keeps its own zoom.
            uiXmlDisplayControl.Zoom = DefaultZoomMemento.GetZoom(scrText, this.Name);
            initializationValueMap = memento.InitializationValueMap ?? new SerializableDictionary<string, string>();

            // The Settings button appears only for the four types that uiSettings_Click has a
            // dialog for.
            uiSettings.Visible = toolStripSeparator7.Visible = (
                checklistType == ChecklistType.Markers ||
                checklistType == ChecklistType.VerseText ||
                checklistType == ChecklistType.Punctuation ||
                checklistType == ChecklistType.WordOrPhrase);
            Text = GetTitleText();

            SetMatchStatus();
            SetVerseTextStatus();

            new ToolStripComboBoxHelper(cmbPrimaryScrText, ChangePrimaryScrText);
        }

        /// <summary>
        /// Shows the window modelessly, owned by the given component cast to a window handle; null
        /// shows it without an owner.
        /// </summary>
        public void Show(IComponent ownerWindow = null)
        {
            Show((IWin32Window)ownerWindow);
        }

        /// <summary>
        /// Nothing needs asking before closing; state is written by the FormClosed handler.
        /// </summary>
        public bool PrepareToClose()
        {
            return true;
        }

        /// <summary>
        /// The message depends on which project lacks reviewed reference settings: the primary gets
        /// a cross-reference message, a comparative gets a message about removing it.
        /// </summary>
        void HandleSettingsHaveNotBeenReviewedException(string scrTextName)
        {
            string msgTemplate;
            if (scrText.Name == scrTextName)
            {
                msgTemplate = Localizer.Str("In order to check cross references for the {0} project, you must " +
                    "first enter or verify the punctuation, abbreviations, and short names using the Project > " +
                    "Project settings > Scripture reference settings dialog. If this project is shared, only an " +
                    "administrator can do this.");
            }
            else
            {
                msgTemplate = Localizer.Str("Paratext cannot display {0} as a Comparative Text for this checklist " +
                    "because it is missing required Scripture Reference Settings.\n\n" +
                    "If you have permission to modify the settings, try again after you modify the settings using the " +
                    "Project > Project settings > Scripture reference settings dialog.\n\n" +
                    "Otherwise, you will need to remove this project from the Comparative Texts in order for any " +
                    "comparative text to display.");
            }
            ParatextAlert.Show(string.Format(msgTemplate, scrTextName), Localizer.Str("Paratext"),
                AlertButtons.Ok, AlertLevel.Warning);
        }

        /// <summary>
        /// Runs on every write-lock change but defers its work to the UI thread, so it may act
        /// after later changes have also arrived.
        /// </summary>
        void ChangeListener(WriteLock writeLock, WriteScope writeScope)
        {
            ProgressUtils.InvokeLaterOnUIThread(() =>
                {
                    if (scrText == null)
                        return;
                    // A whole-project change to any shown project can mean it was removed, so
                    // presence is checked before rebuilding.
                    if (writeScope.Contains(WriteScope.EntireProject(scrText))
                            || comparativeTexts.Any(p => writeScope.Contains(WriteScope.EntireProject(p))))
                    {
                        // Check to see if all of the texts still exist
                        if (!ScrTextCollection.IsPresent(scrText))
                        {
                            // Without its primary project the window has nothing to show.
                            Close();
                        }
                        else
                        {
                            // Missing comparatives are dropped so the rebuild never asks for a
                            // project that is gone.
                            List<ScrText> validComparativeTexts = comparativeTexts.Where(ScrTextCollection.IsPresent).ToList();
                            if (validComparativeTexts.Count != comparativeTexts.Count)
                                comparativeTexts = validComparativeTexts;

                            // Zoom is reloaded because the whole-project change may have altered
                            // the saved zoom.
                            uiXmlDisplayControl.Zoom = DefaultZoomMemento.GetZoom(scrText, this.Name);

                            DisplayChecklists();
                        }
                    }
                    else
                    {
                        // Here the project's text scope contains the written scope: a write inside
                        // one shown project's text triggers a rebuild, other writes are ignored.
                        if (WriteScope.ProjectText(scrText).Contains(writeScope)
                            || comparativeTexts.Any(ct => WriteScope.ProjectText(ct).Contains(writeScope)))
                            DisplayChecklists();
                    }
                }
            );
        }

        /// <summary>
        /// Builds the stylesheet for the HTML view from the embedded base CSS, font CSS for
        /// installed families, per-language match highlighting and per-project USFM styles, then
        /// hands it and the XSLT to the display control.
        /// </summary>
        void CreateHtml(double zoom)
        {
            string css = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream(GetType(), "ChecklistsView.css")).ReadToEnd();
            css += CSSCreator.CreateLanguagesCss(FontFamily.Families.Select(x => x.Name));
            // Taken once so every loop below styles the same primary-first list.
            var scrTexts = ScrTexts;

            // And for some types of checklists, ensure the comparative text styles are defined if there are any
            if (checklistType == ChecklistType.WordOrPhrase)
            {
                foreach (var scr in scrTexts)
                {
                    // Doubled braces are string.Format escapes for literal CSS braces; the
                    // "(color:...)" token is replaced later by the theme's ReplaceTokens. The
                    // class name joins the match marker and each project's language ID.
                    css += string.Format(".usfm_{0}_{1} {{background-color: (color:background_bluer); font-weight: bold; }}\n",
                        CLTermDataSource.matchMarkerStr, scr.Settings.LanguageID.Id);
                }
            }

            // Quotation-mark checklists get no USFM styles; every other type gets one block per
            // shown project at the current zoom.
            if (checklistType != ChecklistType.QuotationMarks)
            {
                foreach (var scr in scrTexts)
                    css += CSSCreator.CreateUsfmCss(scr, zoom, true, FontFamily.Families.Select(x => x.Name), true);
            }
            uiXmlDisplayControl.Setup(Paratext.Data.Themes.Theme.Current.ReplaceTokens(css, true), xslForward);
        }

        /// <summary>The title of a kind of checklist, as its window and the menus show it</summary>
        internal static string TitleOf(ChecklistType type)
        {
            // An unlisted type returns an empty title.
            switch (type)
            {
                case ChecklistType.BookTitles:
                    return Localizer.Str("Book Titles");
                case ChecklistType.CrossReferences:
                    return Localizer.Str("References");
                case ChecklistType.Footnotes:
                    return Localizer.Str("Footnotes");
                case ChecklistType.Markers:
                    return Localizer.Str("Markers");
                case ChecklistType.LongParagraphs:
                    return Localizer.Str("Long Paragraphs");
                case ChecklistType.LongSentences:
                    return Localizer.Str("Long Sentences");
                case ChecklistType.RelativelyLongVerses:
                    return Localizer.Str("Relatively Long Verses");
                case ChecklistType.RelativelyShortVerses:
                    return Localizer.Str("Relatively Short Verses");
                case ChecklistType.SectionHeadings:
                    return Localizer.Str("Section Headings");
                case ChecklistType.VerseText:
                    return Localizer.Str("Verse Text");
                case ChecklistType.WordOrPhrase:
                    return Localizer.Str("Word or Phrase");
                case ChecklistType.QuotationMarks:
                    return Localizer.Str("Quotation Marks");
                case ChecklistType.Punctuation:
                    return Localizer.Str("Punctuation");
            }
            return "";
        }

        /// <summary>
        /// Gives the type title, followed by " - (first-last)" in localized reference form only
        /// when both range ends are set.
        /// </summary>
        string GetTitleText()
        {
            StringBuilder stb = new StringBuilder();
            stb.Append(TitleOf(checklistType));
            if (!firstVerseRef.IsDefault && !lastVerseRef.IsDefault)
            {
                stb.Append(" - (");
                stb.Append(VerseRefX.ToLocalizedString(firstVerseRef));
                stb.Append("-");
                stb.Append(VerseRefX.ToLocalizedString(lastVerseRef));
                stb.Append(")");
            }
            return stb.ToString();
        }

        /// <summary>
        /// Hide Matches is offered for six types and only when at least one comparative text
        /// exists, since matches are found against comparatives.
        /// </summary>
        void SetMatchStatus()
        {
            if (((checklistType == ChecklistType.CrossReferences)
                    || (checklistType == ChecklistType.Markers)
                    || (checklistType == ChecklistType.QuotationMarks)
                    || (checklistType == ChecklistType.SectionHeadings)
                    || (checklistType == ChecklistType.Punctuation)
                    || (checklistType == ChecklistType.WordOrPhrase))
                && (comparativeTexts.Count > 0))
            {
                toolStripSeparator3.Visible = true;
                uiHideMatches.Visible = true;
                uiHideMatches.Checked = hideMatches;
                // The omitted-count label shows only while matches are being hidden.
                lblMatchCount.Visible = (hideMatches && (comparativeTexts.Count > 0));
            }
            else
            {
                toolStripSeparator3.Visible = false;
                uiHideMatches.Visible = false;
                lblMatchCount.Visible = false;
            }
        }

        /// <summary>
        /// The verse-text toggle applies only to cross-reference and marker checklists.
        /// </summary>
        void SetVerseTextStatus()
        {
            toolStripSeparator4.Visible = ((checklistType == ChecklistType.CrossReferences)
                    || (checklistType == ChecklistType.Markers));
            uiShowVerseText.Visible = ((checklistType == ChecklistType.CrossReferences)
                    || (checklistType == ChecklistType.Markers));
            uiShowVerseText.Checked = showVerseText;
        }

        /// <summary>
        /// Lists every project, excluded ones too, as "Name - FullName"; the list order is how
        /// ChangePrimaryScrText maps a combo index back to a project.
        /// </summary>
        void PopulateScriptureList()
        {
            scrTextList = new DisplayValueList();

            foreach (ScrText paratextProject in ScrTextCollection.ScrTexts(IncludeProjects.IncludeExcludedProjects))
            {
                scrTextList.Add(paratextProject.Name + " - " + paratextProject.Settings.FullName, paratextProject);
            }

            scrTextList.AddToComboBox(cmbPrimaryScrText);
        }

        /// <summary>
        /// Saves both names and IDs of the comparatives so Initialize can use IDs and still read
        /// older name-only state.
        /// </summary>
        void PersistState()
        {
            ChecklistsToolsMemento memento = new ChecklistsToolsMemento();
            memento.ComparativeTextNames = comparativeTexts.Select(s => s.Name).ToList();
            memento.ComparativeTextIds = comparativeTexts.Select(s => s.Guid).ToList();
            // Default references are saved as empty strings, which Initialize reads back as
            // default.
            memento.FirstVerseRef = (firstVerseRef.IsDefault ? "" : firstVerseRef.ToString());
            memento.LastVerseRef = (lastVerseRef.IsDefault ? "" : lastVerseRef.ToString());
            memento.HideMatches = hideMatches;
            memento.ShowVerseText = showVerseText;
            memento.InitializationValueMap = initializationValueMap;

            // Zoom is stored per primary project, apart from the memento.
            DefaultZoomMemento.SaveZoom(scrText, this.Name, uiXmlDisplayControl.Zoom);

            MementoUI.Set<ChecklistsToolsMemento>(this, memento);
        }

        /// <summary>
        /// Rebuilds and redraws the checklist and returns false only when there is no primary or a
        /// project's reference settings are unreviewed; a cancelled build still returns true.
        /// </summary>
        bool DisplayChecklists()
        {
            if (scrText == null)
                return false;
            // Captured before the HTML is replaced so the reader's scroll position survives the
            // rebuild.
            ScrollPositionRestorer scrollPositionRestorer = new ScrollPositionRestorer(uiXmlDisplayControl.HtmlEditor);
            // CSS is rebuilt each time because the primary and comparatives may have changed since
            // the last build.
            CreateHtml(uiXmlDisplayControl.Zoom);
            Text = GetTitleText();

            // Shows 0 at once while the possibly slow build runs.
            lblMatchCount.Text = string.Format((string)lblMatchCount.Tag, 0); // For fast feedback.
            List<ScrText> scrTexts = ScrTexts;

            // The build runs under a progress dialog that ignores cancel requests.
            try
            {
                ProgressUtils.Execute(Localizer.Str("Building Checklist"), CancelModes.IgnoreCancel,
                    () => { checklistData = GetChecklistData(scrTexts); }, false);
            }
            catch (ProgressCancelledException)
            {
            }
            catch (SettingsHaveNotBeenReviewedException e)
            {
                HandleSettingsHaveNotBeenReviewedException(e.ScrTextName);
                return false;
            }
            // When no data came back, the view keeps its previous XML and only the help text is
            // hidden.
            if (checklistData != null)
            {
                uiXmlDisplayControl.Xml = checklistData.ToXml();
                // Column headers follow the data's project order, the same order as the columns.
                columnHeader1.HeaderTitles = checklistData.ScrTexts.Select(s => s.Name);
                lblMatchCount.Text = string.Format((string)lblMatchCount.Tag, checklistData.ExcludedCount); // Cheap.
                if (!string.IsNullOrEmpty(checklistData.HelpText))
                    lblHelpText.Text = checklistData.HelpText;
            }
            // Any earlier help text stays in the label but is hidden when the new data has none.
            lblHelpText.Visible = (checklistData != null) && !string.IsNullOrEmpty(checklistData.HelpText);

            scrollPositionRestorer.Restore();
            return true;
        }

        /// <summary>
        /// Link targets encode spaces as %20, so "GEN%201:5" becomes "GEN 1:5", parsed with the
        /// primary's versification.
        /// </summary>
        VerseRef MakeVerseRef(string vrefStr)
        {
            // Replace encoded space
            vrefStr = vrefStr.Replace("%20", " ");
            VerseRef vref = new VerseRef(vrefStr, scrText.Settings.Versification);
            // For section headings 1:5 becomes 1:4, while 1:1 or 1:0 becomes 1:0.
            if (checklistType == ChecklistType.SectionHeadings)
            {
                // the scripture text for this checklist is off by 1
                if (vref.VerseNum > 1)
                    vref.PreviousVerse();
                else
                    vref.VerseNum = 0;
            }
            return vref;
        }

        /// <summary>
        /// Builds the rows for the current type, projects and range, caps and post-processes them,
        /// and returns null when the row builder reports failure.
        /// </summary>
        CLData GetChecklistData(IEnumerable<ScrText> scrTexts)
        {
            VerseRef verseRef = firstVerseRef;
            // Book-title checklists start at 1:0 of the first book; a clone is changed so the
            // stored range stays as the user chose it.
            if (!verseRef.IsDefault && AlwaysStartAtBeginningOfBook())
            {
                verseRef = verseRef.Clone();
                verseRef.ChapterNum = 1;
                verseRef.VerseNum = 0;
            }
            var data = new CLData(checklistType, scrTexts, GetTitleText());
            if (!CLDataSource.BuildRows(data, verseRef, lastVerseRef, initializationValueMap, showVerseText, hideMatches))
            {
                // Failure is also signalled to the running progress operation before returning
                // null.
                PtxUtils.Progress.Progress.Mgr.Cancel();
                return null;
            }
            if (data.Rows.Count > maxRows)
            {
                string alertMessage = Localizer.Str("Too many items to display; showing the first {0}.\n" +
                                                    "Please check a smaller range of books at a time in order to see all items.");
                ParatextAlert.Show(
                    string.Format(alertMessage, maxRows), Localizer.Str("Paratext"));
                data.Rows = data.Rows.Take(maxRows).ToList();
            }
            data.Rows.ForEach(SetCellEditability);
            // Integer percent per column: with 3 projects, 1/3 × 100 = 33.3 is truncated to 33;
            // with one project it is 100.
            data.ColumnWidth = (int)((1 / (float)data.ScrTexts.Count) * 100);
            return data;
        }

        /// <summary>
        /// Adds an "edit" link to the last paragraph of a row's first cell when the row allows edit
        /// links and the primary project permits editing that chapter.
        /// </summary>
        void SetCellEditability(CLRow row)
        {
            if (row.Cells.Count == 0 || row.Cells[0].VerseRef.IsDefault || !row.IncludeEditLink)
                return;
            // A reference covering several verses is checked by its first verse, so for 1:2-4 the
            // permission is tested on chapter 1.
            var location = row.Cells[0].VerseRef.AllVerses().First();
            if (!scrText.Settings.Editable || !scrText.Permissions.CanEdit(location.BookNum, location.ChapterNum))
                return;
            var link = new CLEditLink { Reference = location.ToString(),
                EditLinkText = Localizer.Str("edit") };
            var lastParagraph = row.Cells[0].Paragraphs.Last();
            lastParagraph.Items.Add(link);
        }

        /// <summary>
        /// Shows the selection dialog for comparative texts, preselecting the current ones, and on
        /// OK replaces them, clears hideMatches and saves state; returns whether OK was chosen.
        /// </summary>
        bool ChooseComparitiveTexts()
        {
            // A mapping with ScrTexts loaded from Ids should show up selected.
            List<ScrText> selectedScrTexts = new List<ScrText>();
            // Inside this loop scrText is the loop variable, shadowing the field; the filter
            // passed to the dialog below is outside the loop and uses the field, the primary.
            foreach (var scrText in comparativeTexts)
            {
                var shortName = scrText.Name;
                if (shortName == "LXX/GRK")
                    shortName = "LXX";
                else if (shortName == "HEB/GRK")
                    shortName = "HEB";
                // Names "LXX/GRK" and "HEB/GRK" are shortened above, so they fail this test and
                // are not preselected; others are preselected only if still found by ID.
                if (shortName == scrText.Name && ScrTextCollection.FindById(scrText.Guid, null) != null)
                    selectedScrTexts.Add(ScrTextCollection.GetById(scrText.Guid, null, false));
            }

            // The primary project is left out of the candidates by ID.
            using (var scrTextListSelectionForm = new ScrTextListSelectionForm("",
                ScrTextCollection.ScrTexts(IncludeProjects.IncludeExcludedProjects).Where(s => s.Guid != scrText.Guid),
                selectedScrTexts))
            {
                scrTextListSelectionForm.Text = Localizer.Str("Select Comparative Texts");
                if (scrTextListSelectionForm.ShowDialog() == DialogResult.OK)
                {
                    comparativeTexts = scrTextListSelectionForm.Selections;
                    hideMatches = false;
                    PersistState();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Lets the user pick a verse range and saves it; choosing all verses stores default
        /// references, which mean no limit and no range in the title. Returns whether OK was
        /// chosen.
        /// </summary>
        bool ChooseVerseRange()
        {
            using (VerseRangeChooserForm dialog = new VerseRangeChooserForm(scrText.Settings))
            {
                dialog.FirstVerseRef = firstVerseRef;
                dialog.LastVerseRef = lastVerseRef;
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    if (dialog.AllVersesChosen)
                    {
                        firstVerseRef = new VerseRef();
                        lastVerseRef = new VerseRef();
                    }
                    else
                    {
                        firstVerseRef = dialog.FirstVerseRef;
                        lastVerseRef = dialog.LastVerseRef;
                    }
                    PersistState();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Only book titles always start from the beginning of the first book; a new checklist type
        /// must be listed here or GetChecklistData throws.
        /// </summary>
        bool AlwaysStartAtBeginningOfBook()
        {
            switch (checklistType)
            {
                case ChecklistType.BookTitles:
                    return true;
                case ChecklistType.VerseText:
                case ChecklistType.SectionHeadings:
                case ChecklistType.Footnotes:
                case ChecklistType.CrossReferences:
                case ChecklistType.Markers:
                case ChecklistType.RelativelyLongVerses:
                case ChecklistType.RelativelyShortVerses:
                case ChecklistType.LongSentences:
                case ChecklistType.LongParagraphs:
                case ChecklistType.QuotationMarks:
                case ChecklistType.Punctuation:
                case ChecklistType.WordOrPhrase:
                    return false;
                default:
                    throw new ArgumentException("Unexpected check list type: " + checklistType);
            }
        }

        /// <summary>
        /// Rebuilds and then saves state even if the rebuild failed, returning the rebuild's
        /// result.
        /// </summary>
        bool UpdateCrossReferenceView()
        {
            var result = DisplayChecklists();
            PersistState();
            return result;
        }

        /// <summary>
        /// Opens the word-or-phrase settings only when the stored mapping lacks a search string for
        /// some currently shown project.
        /// </summary>
        void GetWordOrPhraseSettingsIfNeeded()
        {
            string mappingValue;
            initializationValueMap.TryGetValue(CLTermDataSource.searchMappingKey, out mappingValue);
            List<ScrText> scrTexts = ScrTexts;
            var searchStringMap = new SearchStringMap(mappingValue, scrTexts);
            if (!searchStringMap.AllSearchStringsDefined)
                GetWordOrPhraseSettings(mappingValue, scrTexts);
        }

        /// <summary>
        /// Edits the search mapping and morphology flag; a null mapping opens the dialog with an
        /// empty string. On OK both keys are overwritten, and the result says whether OK was
        /// chosen.
        /// </summary>
        bool GetWordOrPhraseSettings(string mappingValue, List<ScrText> scrTexts)
        {
            string v;
            initializationValueMap.TryGetValue(CLTermDataSource.byMorphMappingKey, out v);
            using (WordOrPhraseSettingsForm dialog = new WordOrPhraseSettingsForm(mappingValue ?? "", scrTexts, v == bool.TrueString))
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    initializationValueMap[CLTermDataSource.searchMappingKey] = dialog.SearchStringMapping;
                    initializationValueMap[CLTermDataSource.byMorphMappingKey] = dialog.MatchByMorphology.ToString();
                }
                return dialog.DialogResult == DialogResult.OK;
            }
        }

        /// <summary>
        /// Both branches rebuild and save the new primary; the zoom is not reloaded for the new
        /// project here.
        /// </summary>
        void ChangePrimaryScrText(ScrText scr)
        {
            scrText = scr;

            if (checklistType == ChecklistType.CrossReferences)
            {   // For cross references, we also display the verse text, so we need to reload the data.
                UpdateCrossReferenceView();
            }
            else
            {
                DisplayChecklists();
                PersistState();
            }
        }

        /// <summary>
        /// Every navigation is cancelled so the view never leaves the generated page; "edit:" and
        /// "goto:" targets, both five characters long, are handled by reference.
        /// </summary>
        void HtmlEditor_BeforeNavigate(object s, BeforeNavigateEventArgs e)
        {
            Trace.TraceInformation("CheckListsTool.BeforeNavigate target = {0}", e.Target);
            e.Cancel = true;
            if (e.Target.StartsWith("edit:"))
            {
                // The editor opens at the clicked reference; the list is rebuilt only when the
                // edit dialog returns OK.
                using (EditScrTextForm dialog = new EditScrTextForm(scrText,
                    MakeVerseRef(e.Target.Substring(5)),
                    true, Settings.Default.TextForm_AutoSaveChanges))
                {
                    if (dialog.ShowDialog() == DialogResult.OK)
                        DisplayChecklists();
                }
                e.Cancel = true;
            }
            else
            {
                if (e.Target.StartsWith("goto:"))
                {
                    // The main window moves to the reference; nothing here is rebuilt.
                    MainForm.Current.Windows.GotoReference(MakeVerseRef(e.Target.Substring(5)), null);
                    e.Cancel = true;
                }
            }
        }

        /// <summary>
        /// Builds the first list once the window is visible, asking first for the input some types
        /// need; the list is built even if that dialog is cancelled.
        /// </summary>
        private void ChecklistsTool_Shown(object sender, EventArgs e)
        {
            if (checklistType == ChecklistType.CrossReferences)
            {
                UpdateCrossReferenceView();
                return;
            }
            if (checklistType == ChecklistType.VerseText)
                ChooseVerseRange();
            else if ((checklistType == ChecklistType.RelativelyLongVerses)
                || (checklistType == ChecklistType.RelativelyShortVerses))
            {
                ChooseComparitiveTexts();
            }
            else if (checklistType == ChecklistType.WordOrPhrase)
                GetWordOrPhraseSettingsIfNeeded();
            DisplayChecklists();
        }

        /// <summary>
        /// Prints through a report form using the same CSS and transform as the screen; header and
        /// project names are set only for this XML and cleared in finally so later screen builds
        /// lack them.
        /// </summary>
        private void printToolStripButton_Click(object sender, EventArgs e)
        {
            if (checklistData == null)
                return;
            checklistData.AddHeader = true;
            checklistData.ScrTextNames = checklistData.ScrTexts.Select(s => s.Name).ToList();
            try
            {
                using (XmlReportForm form = new XmlReportForm())
                {
                    form.Setup(uiXmlDisplayControl.Css, uiXmlDisplayControl.Transform);
                    form.PerformAutoPrint = true;
                    form.Text = Localizer.Str("Print") + " " + Text;
                    form.Display(checklistData.ToXml());
                    form.ShowDialog(this);
                }
            }
            finally
            {
                checklistData.AddHeader = false;
                checklistData.ScrTextNames = null;
            }
        }

        /// <summary>
        /// Saves the list as a standalone HTML file: the XML is transformed with the display's
        /// transform and set into the editor's base page, replacing the CSS and body placeholders,
        /// then written as UTF-8.
        /// </summary>
        private void saveToolStripButton_Click(object sender, EventArgs e)
        {
            if ((checklistData == null) || (uiSaveFileDialog.ShowDialog() != DialogResult.OK))
                return;

            checklistData.AddHeader = true;
            checklistData.ScrTextNames = checklistData.ScrTexts.Select(s => s.Name).ToList();
            try
            {
                string xmlText = checklistData.ToXml();
                StringBuilder output = new StringBuilder();
                using (XmlReader reader = XmlReader.Create(new StringReader(xmlText)))
                using (XmlWriter writer = new XmlTextWriter(new StringWriter(output)))
                    uiXmlDisplayControl.Transform.Transform(reader, writer);
                var html = (FormattedEditorControl.EditorBaseHtml
                    .Replace("{$CSS}", uiXmlDisplayControl.Css)
                    .Replace("<!-- body -->", output.ToString()));
                RobustFile.WriteAllText(uiSaveFileDialog.FileName, html, Encoding.UTF8);
            }
            finally
            {
                checklistData.AddHeader = false;
                checklistData.ScrTextNames = null;
            }
        }

        /// <summary>
        /// Copies the plain text of the current selection in the HTML view; nothing is copied when
        /// no text range is returned.
        /// </summary>
        private void copyToolStripButton_Click(object sender, EventArgs e)
        {
            var selection = uiXmlDisplayControl.HtmlEditor.HtmlDocument2.GetSelection();
            var tr = (IHTMLTxtRange)selection.createRange();
            if (tr != null)
                ParatextUtils.CopyToClipboard(tr.text, TextDataFormat.UnicodeText);
        }

        /// <summary>
        /// Word-or-phrase lists may need search strings for newly added texts before rebuilding;
        /// the match controls are updated even after a cancel.
        /// </summary>
        private void uiComparativeTexts_Click(object sender, EventArgs e)
        {
            if (ChooseComparitiveTexts())
            {
                if (checklistType == ChecklistType.WordOrPhrase)
                    GetWordOrPhraseSettingsIfNeeded();
                DisplayChecklists();
            }
            SetMatchStatus();
        }

        private void uiVerseRange_Click(object sender, EventArgs e)
        {
            if (ChooseVerseRange())
                DisplayChecklists();
        }

        /// <summary>
        /// Flips Hide Matches and rebuilds; if the rebuild fails the flag falls back to false
        /// before the button state is refreshed.
        /// </summary>
        private void uiHideMatches_Click(object sender, EventArgs e)
        {
            hideMatches = !hideMatches;
            if (!UpdateCrossReferenceView())
                hideMatches = false;
            SetMatchStatus();
        }

        /// <summary>
        /// Same pattern as Hide Matches, for the verse-text toggle.
        /// </summary>
        private void uiShowVerseText_Click(object sender, EventArgs e)
        {
            showVerseText = !showVerseText;
            if (!UpdateCrossReferenceView())
                showVerseText = false;
            SetVerseTextStatus();
        }

        /// <summary>
        /// Opens the settings dialog for the current type and stores its values in
        /// initializationValueMap; cancelling any dialog skips the rebuild. Saving to the memento
        /// happens later, through PersistState.
        /// </summary>
        private void uiSettings_Click(object sender, EventArgs e)
        {
            bool displayChecklists = true;
            if (checklistType == ChecklistType.Markers)
            {
                string mappingValue, filterValue;
                initializationValueMap.TryGetValue("markerMapping", out mappingValue);
                initializationValueMap.TryGetValue("markerFilter", out filterValue);

                using (MarkerSettingsForm dialog = new MarkerSettingsForm())
                {
                    dialog.EquivalentMarkers = mappingValue;
                    dialog.MarkerFilter = filterValue;
                    if (dialog.ShowDialog(this) == DialogResult.OK)
                    {
                        initializationValueMap["markerMapping"] = dialog.EquivalentMarkers;
                        initializationValueMap["markerFilter"] = dialog.MarkerFilter;
                    }
                    else
                        displayChecklists = false;
                }
            }
            if (checklistType == ChecklistType.WordOrPhrase)
            {
                string mappingValue;
                initializationValueMap.TryGetValue(CLTermDataSource.searchMappingKey, out mappingValue);
                displayChecklists = GetWordOrPhraseSettings(mappingValue, ScrTexts);
            }
            if (checklistType == ChecklistType.Punctuation)
            {
                string filterSpec;
                initializationValueMap.TryGetValue(CLPunctuationDataSource.punctuationFilterKey, out filterSpec);

                using (PunctuationSettingsForm dialog = new PunctuationSettingsForm(scrText))
                {
                    dialog.PunctuationFilter = filterSpec;
                    if (dialog.ShowDialog(this) == DialogResult.OK)
                    {
                        initializationValueMap[CLPunctuationDataSource.punctuationFilterKey] = dialog.PunctuationFilter;
                    }
                    else
                        displayChecklists = false;
                }
            }
            if (checklistType == ChecklistType.VerseText)
            {
                string v1, v2;
                initializationValueMap.TryGetValue(CLVerseCellsDataSource.verseSectionHeadingsKey, out v1);
                initializationValueMap.TryGetValue(CLVerseCellsDataSource.verseFootnotesKey, out v2);
                using (VerseSettingsForm dialog = new VerseSettingsForm())
                {
                    // Verse settings are stored as lowercase "true"/"false", unlike the
                    // bool.ToString values of the word-or-phrase flag, so only exact lowercase
                    // "true" counts.
                    dialog.ShowSectionHeadings = v1 == "true";
                    dialog.ShowFootnotes = v2 == "true";
                    if (dialog.ShowDialog(this) == DialogResult.OK)
                    {
                        initializationValueMap[CLVerseCellsDataSource.verseSectionHeadingsKey] = dialog.ShowSectionHeadings ? "true" : "false";
                        initializationValueMap[CLVerseCellsDataSource.verseFootnotesKey] = dialog.ShowFootnotes ? "true" : "false";
                    }
                    else
                        displayChecklists = false;
                }
            }
            if (displayChecklists)
                DisplayChecklists();
        }

        /// <summary>
        /// An index of -1 or beyond the list is ignored; otherwise the entry's stored project
        /// becomes the primary.
        /// </summary>
        void ChangePrimaryScrText(object sender, System.EventArgs e)
        {
            if (cmbPrimaryScrText.SelectedIndex < 0 ||
                cmbPrimaryScrText.SelectedIndex >= scrTextList.Count)
                return;

            ChangePrimaryScrText((ScrText)scrTextList[cmbPrimaryScrText.SelectedIndex].Value);
        }

        /// <summary>
        /// FormZoomer gives the new zoom for the key pressed; it is saved with the other state when
        /// the window closes.
        /// </summary>
        private void ChecklistsTool_KeyDown(object sender, KeyEventArgs e)
        {
            uiXmlDisplayControl.Zoom = FormZoomer.KeyDown(e, uiXmlDisplayControl.Zoom);
        }

        /// <summary>
        /// Closing is the last point where the current state is written to the memento and zoom
        /// store.
        /// </summary>
        private void ChecklistsTool_FormClosed(object sender, FormClosedEventArgs e)
        {
            PersistState();
        }

        /// <summary>
        /// Shift with right-click offers a menu to open the page in a browser.
        /// </summary>
        void HtmlDisplay_HtmlEvent(object s, HtmlEventArgs e)
        {
            if (e.Event.EventType == "contextmenu" && e.Event.ShiftKey)
                HtmlForm.ShowOpenInBrowserMenu(uiXmlDisplayControl.HtmlEditor);
        }

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: the toolbar on top, then a table whose rows hold the help label, the
        /// column header and the HTML display filling the rest; lblMatchCount's "{0}" text set here
        /// is the template the constructor keeps in Tag.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChecklistsTool));
            this.uiSaveFileDialog = new PtxUtils.UI.SaveFileDialogAdapter();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.cmbPrimaryScrText = new System.Windows.Forms.ToolStripComboBox();
            this.saveToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.printToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            this.copyToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.uiComparativeTexts = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.uiVerseRange = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
            this.uiSettings = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.uiHideMatches = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.uiShowVerseText = new System.Windows.Forms.ToolStripButton();
            this.lblMatchCount = new System.Windows.Forms.ToolStripLabel();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.lblHelpText = new System.Windows.Forms.Label();
            this.uiXmlDisplayControl = new Paratext.FormattedEditor.XmlDisplayControl();
            this.columnHeader1 = new Paratext.Base.ColumnHeader();
            this.theme = new Paratext.Base.Themes.ThemeExtender();
            this.toolStrip1.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.theme)).BeginInit();
            this.SuspendLayout();
            // 
            // uiSaveFileDialog
            // 
            this.uiSaveFileDialog.AddExtension = true;
            this.uiSaveFileDialog.CheckFileExists = false;
            this.uiSaveFileDialog.CheckPathExists = true;
            this.uiSaveFileDialog.DefaultExt = "html";
            this.uiSaveFileDialog.DereferenceLinks = true;
            this.uiSaveFileDialog.FileName = "";
            this.uiSaveFileDialog.Filter = "HTML Files|*.html|All files|*.*";
            this.uiSaveFileDialog.FilterIndex = 1;
            this.uiSaveFileDialog.InitialDirectory = "";
            this.uiSaveFileDialog.Location = new System.Drawing.Point(0, 0);
            this.uiSaveFileDialog.Name = "uiSaveFileDialog";
            this.uiSaveFileDialog.OverwritePrompt = true;
            this.uiSaveFileDialog.ReadOnlyChecked = false;
            this.uiSaveFileDialog.RestoreDirectory = false;
            this.uiSaveFileDialog.ShowHelp = false;
            this.uiSaveFileDialog.ShowReadOnly = false;
            this.uiSaveFileDialog.Size = new System.Drawing.Size(0, 0);
            this.uiSaveFileDialog.SupportMultiDottedExtensions = false;
            this.uiSaveFileDialog.TabIndex = 0;
            this.uiSaveFileDialog.Title = "";
            this.uiSaveFileDialog.ValidateNames = true;
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cmbPrimaryScrText,
            this.saveToolStripButton,
            this.printToolStripButton,
            this.toolStripSeparator6,
            this.copyToolStripButton,
            this.toolStripSeparator2,
            this.uiComparativeTexts,
            this.toolStripSeparator1,
            this.uiVerseRange,
            this.toolStripSeparator7,
            this.uiSettings,
            this.toolStripSeparator3,
            this.uiHideMatches,
            this.toolStripSeparator4,
            this.uiShowVerseText,
            this.lblMatchCount});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(630, 25);
            this.toolStrip1.TabIndex = 3;
            this.theme.SetThemeForeColor(this.toolStrip1, "text_normal");
            // 
            // cmbPrimaryScrText
            // 
            this.cmbPrimaryScrText.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbPrimaryScrText.DropDownWidth = 300;
            this.cmbPrimaryScrText.Name = "cmbPrimaryScrText";
            this.cmbPrimaryScrText.Size = new System.Drawing.Size(121, 25);
            this.cmbPrimaryScrText.ToolTipText = "Select primary Scripture text";
            // 
            // saveToolStripButton
            // 
            this.saveToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.saveToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("saveToolStripButton.Image")));
            this.saveToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.saveToolStripButton.Name = "saveToolStripButton";
            this.saveToolStripButton.Size = new System.Drawing.Size(23, 22);
            this.saveToolStripButton.Text = "&Save";
            this.theme.SetThemeForeColor(this.saveToolStripButton, "text_normal");
            this.saveToolStripButton.Click += new System.EventHandler(this.saveToolStripButton_Click);
            // 
            // printToolStripButton
            // 
            this.printToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.printToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("printToolStripButton.Image")));
            this.printToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.printToolStripButton.Name = "printToolStripButton";
            this.printToolStripButton.Size = new System.Drawing.Size(23, 22);
            this.printToolStripButton.Text = "&Print";
            this.theme.SetThemeForeColor(this.printToolStripButton, "text_normal");
            this.printToolStripButton.Click += new System.EventHandler(this.printToolStripButton_Click);
            // 
            // toolStripSeparator6
            // 
            this.toolStripSeparator6.Name = "toolStripSeparator6";
            this.toolStripSeparator6.Size = new System.Drawing.Size(6, 25);
            // 
            // copyToolStripButton
            // 
            this.copyToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.copyToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("copyToolStripButton.Image")));
            this.copyToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.copyToolStripButton.Name = "copyToolStripButton";
            this.copyToolStripButton.Size = new System.Drawing.Size(23, 22);
            this.copyToolStripButton.Text = "Copy";
            this.theme.SetThemeForeColor(this.copyToolStripButton, "text_normal");
            this.copyToolStripButton.Click += new System.EventHandler(this.copyToolStripButton_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
            // 
            // uiComparativeTexts
            // 
            this.uiComparativeTexts.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.uiComparativeTexts.Image = ((System.Drawing.Image)(resources.GetObject("uiComparativeTexts.Image")));
            this.uiComparativeTexts.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.uiComparativeTexts.Name = "uiComparativeTexts";
            this.uiComparativeTexts.Size = new System.Drawing.Size(117, 22);
            this.uiComparativeTexts.Text = "Comparative Texts...";
            this.theme.SetThemeForeColor(this.uiComparativeTexts, "text_normal");
            this.uiComparativeTexts.ToolTipText = "Choose texts to compare";
            this.uiComparativeTexts.Click += new System.EventHandler(this.uiComparativeTexts_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // uiVerseRange
            // 
            this.uiVerseRange.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.uiVerseRange.Image = ((System.Drawing.Image)(resources.GetObject("uiVerseRange.Image")));
            this.uiVerseRange.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.uiVerseRange.Name = "uiVerseRange";
            this.uiVerseRange.Size = new System.Drawing.Size(87, 22);
            this.uiVerseRange.Text = "Select Range...";
            this.theme.SetThemeForeColor(this.uiVerseRange, "text_normal");
            this.uiVerseRange.ToolTipText = "Select verse range for checklist";
            this.uiVerseRange.Click += new System.EventHandler(this.uiVerseRange_Click);
            // 
            // toolStripSeparator7
            // 
            this.toolStripSeparator7.Name = "toolStripSeparator7";
            this.toolStripSeparator7.Size = new System.Drawing.Size(6, 25);
            // 
            // uiSettings
            // 
            this.uiSettings.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.uiSettings.Image = ((System.Drawing.Image)(resources.GetObject("uiSettings.Image")));
            this.uiSettings.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.uiSettings.Name = "uiSettings";
            this.uiSettings.Size = new System.Drawing.Size(62, 22);
            this.uiSettings.Text = "Settings...";
            this.theme.SetThemeForeColor(this.uiSettings, "text_normal");
            this.uiSettings.ToolTipText = "Enter or select settings to limit items that are displayed.";
            this.uiSettings.Click += new System.EventHandler(this.uiSettings_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(6, 25);
            // 
            // uiHideMatches
            // 
            this.uiHideMatches.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.uiHideMatches.Image = ((System.Drawing.Image)(resources.GetObject("uiHideMatches.Image")));
            this.uiHideMatches.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.uiHideMatches.Name = "uiHideMatches";
            this.uiHideMatches.Size = new System.Drawing.Size(84, 22);
            this.uiHideMatches.Text = "Hide Matches";
            this.theme.SetThemeForeColor(this.uiHideMatches, "text_normal");
            this.uiHideMatches.ToolTipText = "Hide exact matches between items in selected text and items in comparative texts.";
            this.uiHideMatches.Click += new System.EventHandler(this.uiHideMatches_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(6, 25);
            // 
            // uiShowVerseText
            // 
            this.uiShowVerseText.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.uiShowVerseText.Image = ((System.Drawing.Image)(resources.GetObject("uiShowVerseText.Image")));
            this.uiShowVerseText.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.uiShowVerseText.Name = "uiShowVerseText";
            this.uiShowVerseText.Size = new System.Drawing.Size(94, 19);
            this.uiShowVerseText.Text = "Show Verse Text";
            this.theme.SetThemeForeColor(this.uiShowVerseText, "text_normal");
            this.uiShowVerseText.ToolTipText = "Show text of referenced verses";
            this.uiShowVerseText.Click += new System.EventHandler(this.uiShowVerseText_Click);
            // 
            // lblMatchCount
            // 
            this.lblMatchCount.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.lblMatchCount.Name = "lblMatchCount";
            this.lblMatchCount.Size = new System.Drawing.Size(116, 15);
            this.lblMatchCount.Text = "{0} Matches Omitted";
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.BackColor = System.Drawing.SystemColors.Window;
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.lblHelpText, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.uiXmlDisplayControl, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.columnHeader1, 0, 1);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 25);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 3;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(630, 494);
            this.tableLayoutPanel1.TabIndex = 5;
            this.theme.SetThemeForeColor(this.tableLayoutPanel1, "text_normal");
            // 
            // lblHelpText
            // 
            this.lblHelpText.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.lblHelpText.AutoSize = true;
            this.lblHelpText.BackColor = System.Drawing.Color.FromArgb(255, 255, 192);
            this.lblHelpText.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F);
            this.lblHelpText.Location = new System.Drawing.Point(3, 3);
            this.lblHelpText.Margin = new System.Windows.Forms.Padding(3, 3, 3, 10);
            this.lblHelpText.Name = "lblHelpText";
            this.lblHelpText.Size = new System.Drawing.Size(624, 20);
            this.lblHelpText.TabIndex = 6;
            this.theme.SetThemeForeColor(this.lblHelpText, "text_normal");
            this.lblHelpText.Visible = false;
            // 
            // uiXmlDisplayControl
            // 
            this.uiXmlDisplayControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.uiXmlDisplayControl.BackColor = System.Drawing.Color.White;
            this.uiXmlDisplayControl.Location = new System.Drawing.Point(3, 52);
            this.uiXmlDisplayControl.Name = "uiXmlDisplayControl";
            this.uiXmlDisplayControl.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.uiXmlDisplayControl.Size = new System.Drawing.Size(624, 439);
            this.uiXmlDisplayControl.TabIndex = 7;
            // 
            // columnHeader1
            // 
            this.columnHeader1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.columnHeader1.BackColor = System.Drawing.Color.LightCyan;
            this.columnHeader1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold);
            this.columnHeader1.Location = new System.Drawing.Point(3, 36);
            this.columnHeader1.MinimumSize = new System.Drawing.Size(0, 10);
            this.columnHeader1.Name = "columnHeader1";
            this.columnHeader1.Size = new System.Drawing.Size(624, 10);
            this.columnHeader1.TabIndex = 8;
            this.columnHeader1.Text = "columnHeader1";
            this.theme.SetThemeBackColor(this.columnHeader1, "background_blue");
            this.theme.SetThemeForeColor(this.columnHeader1, "text_normal");
            // 
            // ChecklistsTool
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(630, 519);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Controls.Add(this.toolStrip1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(2);
            this.MinimumSize = new System.Drawing.Size(640, 100);
            this.Name = "ChecklistsTool";
            this.Text = "Checklists";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.ChecklistsTool_FormClosed);
            this.Shown += new System.EventHandler(this.ChecklistsTool_Shown);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ChecklistsTool_KeyDown);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.theme)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
