using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using NetLoc;
using quavitra;
using PtxUtils;
using PtxUtils.Extensions;
using PtxUtils.Progress;
using PtxUtils.UI;
using Adaptor;
using Paratext.Base;
using Paratext.Base.AutoReplace;
using Paratext.Base.Filters;
using Paratext.Base.MegaMenu;
using Paratext.Base.ParatextWindows;
using Paratext.Base.ScriptureEditor;
using Paratext.Base.Plugins;
using Paratext.Base.Themes;
using Paratext.Data;
using Paratext.Data.Checking;
using Paratext.Data.Languages;
using Paratext.Data.ProjectComments.TagIcons;
using Paratext.Data.ProjectFileAccess;
using Paratext.Data.ProjectSettingsAccess;
using Paratext.Data.Repository;
using Paratext.Data.Terms;
using Paratext.Data.Terms.Filters;
using Paratext.FormattedEditor;
using Paratext.InternalShared;
using Paratext.InternalShared.Terms;
using Paratext.SubsystemInterfaces;
using Paratext.Terms.Internal.Filters;
using Paratext.Terms.Internal.UI;
using SIL.Scripture;
#if __MonoCS__
#else
#endif

namespace Paratext.Terms.Internal
{
    internal partial class BiblicalTermsForm : ParatextWindowWithMenus, IZoomable, IBiblicalTermsWindow
    {
        #region Fields

        private Term termRequested;

        private readonly BiblicalTermsTextFilterAdapter textFilterAdapter;

        private BiblicalTermsHTMLBuilder htmlBuilder;
        private string referencesHtml;
        private string lastDisplayedTermId;

        private bool showReferencesOutsideOfVerseRange;
        private bool showReferencesOutsideOfCreatedBooks;

        private bool ignoreFilterTextChanged;

        private bool updateStateInProgress;

        private bool transliterateWhenActivated;
        private bool disabledDisplay;
        private readonly bool rtl;

        private TermFilterSelectionAdapter filterSelectionAdapter;
        private FilterUIManager<Term> filterUIManager;

        private Term _currentTerm;

        private int numberTermsAvailable;
        #endregion Fields

        /// <summary>
        /// Controller for the BT item grid
        /// </summary>
        private readonly BiblicalTermsGridControlLogic btGridLogic;
        private readonly EditHandlerManager editHandlerManager;

        private BiblicalTermsInfo btInfo;

        private HtmlZoomHelper zoomHelperWebBrowser;        //manages zooming in/out of the References textbox
        private HtmlZoomHelper zoomHelperRenderingPane;     //manages zooming in/out of the Renderings textbox
        private readonly Timer reloadTermsTimer = new Timer();
        private List<ScrText> projects = new List<ScrText>();
        private List<ReferencedProject> missingProjects = new List<ReferencedProject>();
        private List<ReferencedProject> missingResources = new List<ReferencedProject>();

        private Control lastActiveEditor;
        private readonly AutoReplaceButtonActions autoReplaceActions;

        private string requestedTermId = "";
        private bool limitCountOfOccurrences = true;
        private int lastBiblicalTermListCount = -1;
        private int lastBooksPresentCount = -1;

        #region Controls

        private IContainer components;
        private SplitContainer splitInner;
        private MenuStrip menuStrip1;
        private ToolStripMenuItem fileToolStripMenuItem;
        private ToolStripMenuItem saveToolStripMenuItem;
        private ToolStripMenuItem exitToolStripMenuItem;
        private ToolStripMenuItem viewToolStripMenuItem;
        private ToolStripMenuItem toolsToolStripMenuItem;
        private ToolStripMenuItem guessRenderingsToolStripMenuItem;
        private ToolStrip toolStrip1;
        private ToolStripButton printToolStripButton;
        private ToolStripSeparator toolStripSeparator;
        private ToolStripButton editRenderingstoolStripButton;
        private ToolStripButton addRenderingToolStripButton;
        private ToolStripMenuItem editStripMenuItem;
        private ToolStripMenuItem editRenderingsToolStripMenuItem;
        private ToolStripMenuItem addRenderingToolStripMenuItem;
        private ToolStripMenuItem selectComparativeScriptureTextsToolStripMenuItem;
        private ToolStripMenuItem buildBiblicalTermsAnnotationsToolStripMenuItem;
        private BinaryMenuItem notesToolStripMenuItem;
        private ZoomMenuItem zoomToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator10;
        private ToolStripSeparator toolStripSeparator11;
        private BinaryMenuItem transliterateLemmasToolStripMenuItem;
        private ToolStripMenuItem saveAsHTMLToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem9;
        private ToolStripMenuItem printStripMenuItem;
        private ToolStripSeparator toolStripMenuItem5;
        private SaveFileDialogAdapter saveFileDialog;
        private ToolStripMenuItem replaceRenderingToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripMenuItem clearGuessedRenderingsStripMenuItem;
        private ToolStripSeparator toolStripSeparator4;
        private ToolStripMenuItem buildBiblicalTermsLocalizationsFileToolStripMenuItem;
        private HtmlEditorAdaptorWithoutWsPreWrap webBrowser;
        private ToolStripSeparator toolStripSeparator6;
        private ToolStripButton btnSelectComparativeTexts;
        private ToolStripSeparator toolStripSeparator7;
        private StatusStrip statusStrip;
        private ToolStripStatusLabel lblTermCount;
        private ToolStripMenuItem wordPrefixesAndSuffixesStripMenuItem;
        private ToolStripMenuItem selectTermsListToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator8;
        private ToolStripMenuItem editBiblicalTermToolStripMenuItem;
        private ToolStripMenuItem copyAllTermsToolStripMenuItem;
        private BiblicalTermsGridControl btGrid;
        private ToolStripMenuItem copyTermsToProjectToolStripMenuItem;
        private ToolStripStatusLabel lblBtListNameFromOtherScrText;
        private BinaryMenuItem showSemanticDomainsToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem1;
        private ToolStripButton followDictionaryLinkToolstripButton;
        private ToolStripMenuItem markRenderingsAsCorrectlySpelledToolStripMenuItem;
        private ToolStrip toolStrip2;
        private ToolStripButton btnPrevFilter;
        private ToolStripSeparator toolStripSeparator9;
        private ToolStripStatusLabel lblRenderingsCount;
        private ToolStripMenuItem uiToolsAdaptNames;
        private ToolStripMenuItem addBiblicalTermToolStripMenuItem;
        private ToolStripMenuItem approveSelectedRenderingsToolStripMenuItem;
        private ToolStripMenuItem undoToolStripMenuItem;
        private ToolStripMenuItem redoToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem3;
        private BinaryMenuItem occurrencePercentagesToolStripMenuItem;
        private ToolStripMenuItem markGlossaryOccurrencesForSelectedTermsToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem4;
        private ToolStripButton btnNextFilter;
        private ToolStripDropDownButton cmbxFilters;
        private ToolStripDropDownButton cmbxLocationFilters;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripLabel lblFindText;
        private ToolStripComboBox cboTextFilter;
        private ToolStripButton translationSuggestionToolstripButton;
        private TableLayoutPanel tableLayoutPanel2;
        private SplitContainer splitOuter;
        private HtmlEditorAdaptorWithoutWsPreWrap renderingsPane;
        private ToolStripMenuItem insertStripMenuItem;
        private ToolStripMenuItem insertRenderingNoteToolStripMenuItem;
        private ToolStripButton openChecklist;
        private BinaryMenuItem sortNTAndDCOccurrencesTogetherToolStripMenuItem;
        private BinaryMenuItem alwaysShowAllOccurrencesToolStripMenuItem;
        private HtmlScrTextBoxToolStripHost txtTextFilter;
        private ToolStripStatusLabel lblMatchBasedOnStemStatus;
        private ThemeExtender theme;
        private ToolStripMenuItem unmarkSelectedTermsForGlossary;
        private ToolStripMenuItem unmarkAllTermsForGlossary;
        private ToolStripSeparator toolStripSeparator5;
        private ToolStripMenuItem importBtListMenuItem;
        private ToolStripMenuItem exportCurrentListMenuItem;
        private ToolStripMenuItem exportFilteredTermsMenuItem;
        private ToolStripMenuItem exportSelectedTermsMenuItem;
        private DisplayOptionsMenuItem glossLanguageColumnToolStripMenuItem;
        private ToolStripSplitButtonCheckable btnShowWhitespace;
        private BinaryMenuItem showInvisibleChars;

        #endregion Controls


        public static event Action<BiblicalTermsForm> Opened;

        public event Action SelectedItemChanged;

        /// <summary>Raised once the first load is done and the requested term is selected.</summary>
        public event Action LoadFinished;

        #region Construction and disposal

        public BiblicalTermsForm() : base(false)
        {
            InitializeComponent();
            ParatextLocalizer.Ctrl(this);

            SetProjectMenuText();

            rtl = Localizer.RightToLeft;
            if (rtl)
            {
                btGrid.RightToLeft = RightToLeft.Yes;
            }

            btGridLogic = new BiblicalTermsGridControlLogic();
            btGridLogic.ListChanged += btGrid_ListChanged;
            btGridLogic.BiblicalTermsListChanged += btGrid_BiblicalTermsListChanged;
            btGrid.Initialize(btGridLogic);

            copyTermsToProjectToolStripMenuItem.Tag = copyTermsToProjectToolStripMenuItem.Text;

            new TranslationSuggestionAdapter(translationSuggestionToolstripButton, btGrid, btGridLogic);

            textFilterAdapter =
                new BiblicalTermsTextFilterAdapter(cboTextFilter, txtTextFilter, btGridLogic);
            textFilterAdapter.FilterTextChanged += textFilterAdapter_FilterTextChanged;

            editHandlerManager = new EditHandlerManager(webBrowser);

            var contextMenuEditHandler = new ContextMenuEditHandler(webBrowser, true);
            contextMenuEditHandler.CreateContextMenu += webBrowser_CreateContextMenu;
            editHandlerManager.Add(contextMenuEditHandler);

            lblTermCount.Text = "";
            lblRenderingsCount.Text = "";

            this.autoReplaceActions = new AutoReplaceButtonActions(btnShowWhitespace, showInvisibleChars, null, true, false);
            this.autoReplaceActions.HideAutoReplaceColumn = true;
            this.autoReplaceActions.ShowInvisibleCharactersChanged += autoReplaceActions_ShowInvisibleCharactersChanged;
            showInvisibleChars.Image = ImageUtils.MakeThumbnail(showInvisibleChars.Image, 16, 16, Color.Transparent);

            reloadTermsTimer.Interval = 750;
            reloadTermsTimer.Tick += reloadTermsTimer_Tick;

            webBrowser.HtmlEvent += webBrowser_HtmlEvent;
            renderingsPane.HtmlEvent += renderingPane_HtmlEvent;

            btGrid.GotFocus += btGrid_GotFocus;

            var mgr = WriteLockManager.Default;
            mgr.AddFormChangeListener(this, ChangeListener);

            UpdateWindowTitle();

            insertRenderingNoteToolStripMenuItem.Image = TagIconManager.GetIcon("biblicalterm1", ProjectType.Standard).GetIcon(TagIconType.Default);

            AdditionalGlossesHelper.InitializeMenuItem(btGrid, glossLanguageColumnToolStripMenuItem, toolStrip1);

            Opened?.Invoke(this);
        }

        /// <summary>
        /// This function creates a new instance of the form and opens it to the specified reference range.
        /// </summary>
        /// <param name="requestedTermId">null or optionally specifies the term, if any, that should be focused in the window</param>
        /// <param name="firstVerseRef"></param>
        /// <param name="lastVerseRef"></param>
        /// <param name="currentVerseRef"></param>
        /// <param name="scrText"></param>
        /// <param name="termListOverride">when non-null and non-empty, specifies a biblical term list to use, which is possibly from a project other than <paramref name="scrText"/></param>
        /// <param name="clearFilters">When true, ensures the BT form does not start out with 
        /// a filter containing a verse reference range.</param>
        private BiblicalTermsForm(string requestedTermId, VerseRef firstVerseRef, VerseRef lastVerseRef, VerseRef currentVerseRef,
            ScrText scrText, BiblicalTermsInfo termListOverride, bool clearFilters) : this()
        {
            DialogRestorer.Register(this);
            Setup(requestedTermId, firstVerseRef, lastVerseRef, currentVerseRef, scrText, true, termListOverride, clearFilters);

            if (ScriptureText.IsResourceProject)
            {
                importBtListMenuItem.Enabled = false;
            }

            if (ScriptureText.Settings.TranslationInfo.Type == ProjectType.TransliterationWithEncoder &&
                    !string.IsNullOrEmpty(ScriptureText.Settings.TranslationInfo.BaseProjectName))
            {
                RefreshRenderings();
            }
        }

        #endregion

        #region IBiblicalTermsWindow

        public override WindowCategory WindowCategory
        {
            get
            {
                return ScriptureText?.IsResourceProject == true ?
                    WindowCategory.Tool | WindowCategory.Resource :
                    WindowCategory.Tool;
            }
        }

        public IEnumerable<Term> VisibleTerms { get { return btGridLogic.VisibleTerms;} }
        public IEnumerable<Term> SelectedTerms { get { return btGrid.SelectedTerms; } }

        public BiblicalTerms BiblicalTerms {get {return btGridLogic.BiblicalTerms;}}

        public void UpdateFilter(TermsFactoryFilterType factoryFilterType,
            Data.Filters.FactoryLocationFilterType factoryLocationFilterType)
        {
            filterSelectionAdapter.FactoryFilterType = factoryFilterType;
            filterSelectionAdapter.FactoryLocationFilter = factoryLocationFilterType;
        }

        public void UpdateFilter(TermsFactoryFilterType factoryFilterType,
            VerseRef filteredReference,
            Data.ProjectProgress.BookPriority bookPortion)
        {
            filterSelectionAdapter.FactoryFilterType = factoryFilterType;
            if (bookPortion != null)
            {
                filterSelectionAdapter.UpdateBookPortionFilter(bookPortion, ScriptureText.Settings.Versification);
            }
            else if (filteredReference.ChapterNum == 0) // book filter
            {
                filterSelectionAdapter.UpdateBookFilter(new BookSet(filteredReference.BookNum));
            }
            else // verse range filter
            {
                filterSelectionAdapter.UpdateVerseRangeFilter(filteredReference, new VerseRef(filteredReference.BookNum,
                    filteredReference.ChapterNum, filteredReference.LastVerse));
            }
        }

        public void UpdateTextFilter(string searchTerm, TextFilterType textType, LanguageId languageId = null)
        {
            filterSelectionAdapter.UpdateTextFilter(searchTerm, textType, languageId);
        }

        public void SelectFirstAvailableTerm(IList<string> termIds)
        {
            // If the currently selected term is among the list of termIds, then simply leave it alone.
            if (btGrid.SelectedTerm != null && termIds.Any(t => t == btGrid.SelectedTerm.Id))
            {
                return;
            }

            foreach (string id in termIds)
            {
                if (btGrid.TrySelectTermById(id, false))
                {
                    return;
                }
            }
        }

        #endregion


        public static BiblicalTermsForm Display(string requestedTermId, VerseRef firstVerseRef, VerseRef lastVerseRef, VerseRef currentRef, ScrText scrText, 
                            PtxUtils.Enum<ScrollGroup> scrollGroup, BiblicalTermsInfo termListOverride = null, bool clearFilters = false)
        {
            BiblicalTermsForm btForm = ParatextBase.MainWindow.BaseWindows.FindWindow<BiblicalTermsForm>(null, false);

            if (btForm != null)
            {
                btForm.MakeActive();

                btForm.Setup(requestedTermId, firstVerseRef, lastVerseRef, currentRef,
                    scrText, false, termListOverride, clearFilters);
            }
            else
            {
                btForm = new BiblicalTermsForm(requestedTermId, firstVerseRef, lastVerseRef, currentRef,
                    scrText, termListOverride, clearFilters);
                ParatextBase.MainWindow.BaseWindows.AddWindow(btForm);
                ParatextBase.MainWindow.BaseWindows.ShowWindow(btForm);
            }

            btForm.ScrollingGroup = scrollGroup;

            return btForm;
        }

        public override ScrText ScriptureText
        {
            get { return btGridLogic.ScrText ?? (projects != null && projects.Count > 0 ? projects[0] : null); }
        }

        protected override MenuType MenuType
        {
            get { return MenuType.BiblicalTermsTool; }
        }

        public override IEnumerable<ScrText> ProjectsToShowInProjectList
        {
            get { return ScrTextCollection.ScrTexts(Data.IncludeProjects.BibleAndAllResources); }
        }

        protected override IEnumerable<ScrText> ReferencedTexts
        {
            get
            {
                return this.projects ?? Enumerable.Empty<ScrText>();
            }
        }

        protected override void OnReferenceChanged(VerseRef oldReference, VerseRef newReference)
        {
            btGridLogic.Reference = newReference;
            base.OnReferenceChanged(oldReference, newReference);
        }

        public override void ChangeProject(ScrText newScrText)
        {
            ChangeProjectInternal(newScrText, null);
        }

        public override void Save()
        {
            btGridLogic.SaveChanges();
        }

        public override bool PrepareToClose()
        {
            btGridLogic.SaveChanges();
            return true;
        }

        protected override ParatextWindowMemento CreateMementoInternal()
        {
            BiblicalTermsFormMemento memento = new BiblicalTermsFormMemento();
            memento.Projects = this.projects.Select(p => p.Name).ToList();
            memento.ProjectIds = this.projects.Select(p => p.Guid).ToList();
            memento.MissingProjects = this.missingProjects;
            memento.MissingResources = this.missingResources;

            List<int> colWidths = new List<int>();
            List<int> colOrder = new List<int>();
            foreach (DataGridViewColumn col in btGrid.Columns)
            {
                colWidths.Add(col.Width);
                colOrder.Add(col.DisplayIndex);
            }
            memento.ColumnWidths = colWidths;
            memento.ColumnOrder = colOrder;

            memento.ScrollingGroup = ScrollingGroup;
            memento.Reference = Reference;
            memento.Size = this.Size;
            memento.SplitterDistance = this.splitOuter.SplitterDistance;
            memento.LowerSplitterDistance = this.splitInner.SplitterDistance;
            memento.NotesChecked = btGridLogic.ShowNotes;
            memento.ShowPercentages = btGrid.ShowCountPercentage;
            memento.AlwaysShowAllOccurrences = alwaysShowAllOccurrencesToolStripMenuItem.Checked;
            memento.LocationFilter = filterSelectionAdapter.LocationFilterState;
            memento.Filter = filterSelectionAdapter.CompoundFilterState;
            memento.TransliterateChecked = btGridLogic.TransliterateLemmas;
            memento.SortNTAndDCTogether = sortNTAndDCOccurrencesTogetherToolStripMenuItem.Checked;

            // zoom settings
            memento.GridZoom = btGrid.Zoom;
            memento.WebBrowserZoom = this.webBrowser.Zoom;
            memento.RenderingPaneZoom = this.renderingsPane.Zoom;
            
            memento.AdditionalGlosses = btGrid.AdditionalGlossColumns.Select(gc => gc.Id).ToList();
            return memento;
        }

        protected override void SetState(ParatextWindowMemento memento)
        {
            BiblicalTermsFormMemento btMemento = (BiblicalTermsFormMemento) memento;

            if (btMemento.Projects == null || btMemento.Projects.Count == 0)
                throw new RestoreMementoException();

            ScrText scrText = null;
            if (btMemento.ProjectIds != null && btMemento.ProjectIds.Count > 0)
                scrText = ScrTextCollection.FindById(btMemento.ProjectIds[0]);
            else if (btMemento.Projects != null && btMemento.Projects.Count > 0)
                scrText = ScrTextCollection.Find(btMemento.Projects[0]);

            if (scrText == null)
                throw new RestoreMementoException();

            this.projects = new List<ScrText> { scrText };

            this.btInfo = scrText.Settings.BiblicalTermsListInfo;
        }

        protected override void LoadMemento(ParatextWindowMemento memento)
        {
            RestoreMementoInternal(memento, true);
        }

        protected override void FinalizeInitialLoad()
        {
            new DictionaryLinkAdapter(followDictionaryLinkToolstripButton, btGrid);

            ProgressUtils.InvokeLaterOnUIThread(delegate
            {
                if (! string.IsNullOrEmpty(requestedTermId))
                    btGrid.SelectTermById(requestedTermId);

                // If this is the first time the form is opened, the selected term didn't exist to fire the
                // value changed event.
                if (lastDisplayedTermId == null && btGrid.SelectedTerm != null)
                    btGrid_SelectedTermChanged();
                LoadFinished?.Invoke();
            });
        }

        public override void UpdateWindowTitle()
        {
            const string defaultWindowCaption = "Biblical Terms";
            string windowCaption = Localizer.Str("BiblicalTermsForm_TileCaption", defaultWindowCaption);
            if (IsDisposed)
                return;
            string listName = "";
            bool isStudyAdditions = ScriptureText?.Settings.IsStudyBibleAdditions == true;
            if (btInfo != null)
            {
                if (btInfo.ListType == BiblicalTermsListType.Project)
                {
                    listName = isStudyAdditions ?
                        ScriptureText.Settings.TranslationInfo.BaseProjectName :
                        Localizer.Str("BiblicalTermsForm_1", "Project Biblical Terms");
                }
                else
                {
                    listName = btInfo.Display;
                }
            }
            ScrText st = projects.Count > 0 ? projects[0] : null;
            if (st != null && btGridLogic.BiblicalTerms != null && btInfo != null && this.btGridLogic.BiblicalTerms.IsDifferentProjectBiblicalTermsThan(ScriptureText))
            {
                listName = isStudyAdditions ? btInfo.ScrTextName : btInfo.ScrTextName + " " + listName;
            }

            if (isStudyAdditions)
            {
                listName = Localizer.Str("BiblicalTermsForm_2", "Project Biblical Terms from ")
                    + listName
                    + Localizer.Str("BiblicalTermsForm_3", " (Not editable)");
            }

            string longWindowCaption = listName + " (" + Localizer.Str("BiblicalTermsForm_4", "selected list") + ")";

            string tileText = (!string.IsNullOrEmpty(st?.Name)) ? st.Name : "";

            var reversedString = listName.ReverseRTLSegmentsInString();
            var isPalindrome = listName.Equals(reversedString);

            if (rtl & isPalindrome)
            {
                Text = "(" + listName + ") " + tileText + ": " + windowCaption;
            }
            else
            {
                Text = windowCaption + ": " + tileText + " (" + listName + ")";
            }

            if (rtl)
            {
                tileText = (!string.IsNullOrEmpty(st?.FullName) ? st.FullName : "") + " - " + tileText;
            }
            else
            {
                tileText = tileText + " - " + (!string.IsNullOrEmpty(st?.FullName) ? st.FullName : "");
            }
            DockHandler.ToolTipText = Localizer.Str("BiblicalTermsForm_5", "Biblical Terms") + "\n" + tileText + "\n" + longWindowCaption;
        }

    }
}
