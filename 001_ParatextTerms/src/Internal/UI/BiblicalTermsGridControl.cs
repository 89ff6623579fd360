//
// <remarks>
// The class is the main editing control of the Biblical terms screen. It shows the list of termId and
// renderings that have been defined. It handles navigating to a different term (single click) and
// display of verse references for renderings in tooltips. The main job is displaying the data
// it is told to display.
// </remark>
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Paratext.Base;
using Paratext.Base.MegaMenu;
using Paratext.Base.Themes;
using Paratext.Data;
using Paratext.Data.Languages;
using Paratext.Data.ProjectComments;
using Paratext.Data.ProjectComments.TagIcons;
using Paratext.Data.Terms;
using Paratext.Data.Terms.Filters;
using Paratext.Data.Themes;
using Paratext.Data.Users;
using Paratext.SubsystemInterfaces;
using PtxUtils;
using PtxUtils.Progress;
using PtxUtils.UI;
using PtxUtils.UI.Winforms;
using PtxUtils.UndoRedo;
using SIL.Scripture;

namespace Paratext.Terms.Internal.UI
{
    /// <summary>
    /// Control to view and edit biblical terms
    /// </summary>
    class BiblicalTermsGridControl : BiblicalTermsGridControlBase<BiblicalTermsGridControlLogic, Term>
    {
        /// <summary>
        /// This is a large list for a tool tip, but user testing showed that this can be the most
        /// helpful reference assistance in the Biblical Terms module.  Remember there will often
        /// be many tooltips requested as it is a SINGLE-CLICK (mouse goes over a cell), not a
        /// software standard DOUBLE-CLICK here.
        /// </summary>
        const int maxToolTipReferences = 500;

        /// <summary>
        /// Delimiter used between multiple renderings in a cell
        /// </summary>
        const string termRenderingDelimiter = "    ";

        /// <summary>
        /// This event fires when the change stack has been modified so that the main window can
        /// retitle with an asterisk and fix menus
        /// </summary>
        public event Action ChangeStackModified;

        /// <summary>
        /// This fires when selected term changes.
        /// </summary>
        public event Action SelectedTermChanged;

        #region Private Variables

        /// <summary>
        /// Orange image shown in the status column when renderings are missing.
        /// </summary>
        static readonly Image empty;

        /// <summary>
        /// This is the green checkmark image to show when a term has all renderings found where needed.
        /// </summary>
        static readonly Image checkMark;

        /// <summary>
        /// This is the red x image for when terms are missing renderings on some verses.
        /// </summary>
        static readonly Image checkMarkX;

        /// <summary>
        /// The gold star indicating a user or team biblicalTermsList term
        /// </summary>
        static readonly Image filledStar;

        /// <summary>
        /// The gray empty star for a non-BTL term
        /// </summary>
        static readonly Image emptyStar;

        /// <summary>
        /// This is the question mark image for when a guess rendering has been supplied
        /// </summary>
        static readonly Image questionMark;

        /// <summary>
        /// Used when term is missing renderings
        /// </summary>
        Font missingMessageFont;

        /// <summary>
        /// True iff ShowMainFormOnLemmaDoubleClick property is set to true
        /// </summary>
        bool showMainFormOnLemmaDoubleClick;

        /// <summary>
        /// Set to true when dragging from our own grid so we don't paste back on top of
        /// our source.
        /// </summary>
        bool dragFromMe;

        /// <summary>
        /// Skip mouse up code if true, used when doing our own mouse downs and mouse ups (dragging)
        /// </summary>
        bool skipCellMouseUp;

        /// <summary>
        /// The background color used for terms with unread notes
        /// </summary>
        Color unreadDiscussionNoteColor;

        /// <summary>
        /// This is used to refresh top row index after changes are made
        /// This will be accurate since we always edit from top to bottom so render count shouldn't change
        /// Used only when clicking in renderings
        /// </summary>
        int previousFirstIndex = -1;

        /// <summary>
        /// This is used to save the selected term id across refreshes and sorts
        /// </summary>
        string lastSelectedTermId;

        /// <summary>
        /// Whether display should be disabled.
        /// </summary>
        bool disabledDisplay;

        /// <summary>
        /// The column fields are created in InitializeNonDesigner and tagged with a ColumnInfo.
        /// Handlers locate them by that tag rather than by position, because users can move columns
        /// and additional gloss columns are inserted between Gloss and Counts.
        /// </summary>
        DataGridViewImageColumn uiNotesColumn;
        DataGridViewImageColumn uiProjectTermsColumn;
        DataGridViewTextBoxColumn uiLemmaColumn;
        DataGridViewTextBoxColumn uiCountColumn;
        DataGridViewImageColumn uiStatusColumn;
        DataGridViewTextBoxColumn uiCategoryColumn;
        DataGridViewTextBoxColumn uiDomainColumn;
        DataGridViewTextBoxColumn uiGlossColumn;
        DataGridViewTextBoxColumn uiRenderingsColumn;

        /// <summary>
        /// Text shown when a term has no renderings defined
        /// </summary>
        string noRenderingsStr;

        #endregion

        #region Constructors

        /// <summary>
        /// Static constructor to load bucket of images that we only need to load once
        /// </summary>
        static BiblicalTermsGridControl()
        {
            // Each image is fetched with a null-conditional call, so when no theme is loaded every
            // image stays null. The control then draws empty image cells instead of failing.
            checkMark = Theme.Current?.GetImage("Checkmark");
            checkMarkX = Theme.Current?.GetImage("CheckmarkWithX");
            filledStar = Theme.Current?.GetImage("FilledStar");
            emptyStar = Theme.Current?.GetImage("EmptyStar");
            questionMark = Theme.Current?.GetImage("QuestionMark");

            // The early return leaves the orange placeholder image null as well, because building
            // it needs a theme colour.
            if (Theme.Current == null)
            {
                return; // SplashForm does this.
            }

            // The placeholder for the Status column is built in code: a 16×16 transparent-capable
            // bitmap filled entirely with the theme's orange background colour. It is created once
            // and shared by every instance, like the other static images.
            empty = new Bitmap(16, 16, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            using (Graphics graphics = Graphics.FromImage(empty))
            {
                graphics.FillRectangle(new SolidBrush(Theme.Current.GetColor("background_orange")), 0, 0, empty.Width, empty.Height);
            }
        }

        /// <summary>
        /// Default constructor
        /// </summary>
        public BiblicalTermsGridControl()
        {
            // Ctrl-key and mouse-wheel zoom are wired here for every instance, even in design
            // mode, so Zoom can change before any project is set up.
            KeyDown += BiblicalTermsGridControl_KeyDown;
            MouseWheel += BiblicalTermsGridControl_MouseWheel;

            // Theme colours and the unread-note highlight are applied only at run time with a
            // theme present. Without a theme, unreadDiscussionNoteColor keeps its default value
            // and the grid keeps its stock colours.
            if (!ReallyInDesignMode && Theme.Current != null)
            {
                unreadDiscussionNoteColor = Colors.HighlightColorNameToColor(Base.SharedSettings.Settings.Default.HighlightColor, "UnreadNotes");
                // Initialize colors
                GridColor = Theme.Current.GetColor("line_darker_gray");
                BackgroundColor = Theme.Current.GetColor("line_darker_gray");
                ColumnHeadersDefaultCellStyle.BackColor = Theme.Current.GetColor("background_dark_gray");
                ColumnHeadersDefaultCellStyle.ForeColor = Theme.Current.GetColor("text_normal");
                EnableHeadersVisualStyles = false;
                ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.Single;

                // Once we are done with constructor, the localizer will be available, so set any text values needing
                // localization lazily, and the control will redraw when they become available.
                ProgressUtils.InvokeLaterOnUIThread(
                    () =>
                    {
                        // noRenderingsStr stays null until this deferred callback runs.
                        // GetCellValue therefore falls back to an empty string for terms without
                        // renderings until then.
                        noRenderingsStr = NetLoc.Localizer.Str("BiblicalTermsGridControl_1",
                            "Double click to enter rendering(s) from project text");
                        uiGlossColumn.HeaderText = TermLocalizations.Localizations.Language;

                        // logic can still be null if this callback runs before the base class has
                        // set it up. In that case the additional gloss columns are left untouched.
                        if (logic != null)
                        {
                            // cols is the current additional gloss list without the UI language,
                            // since that language already fills the main Gloss column. For
                            // example, with the UI in French and additional glosses French and
                            // Spanish, cols holds only Spanish.
                            var cols = logic.AdditionalGlossLanguages.Where(l => l.Id != NetLoc.Localizer.Default.LanguageId).ToList();
                            // The setter is called only when something was actually filtered out.
                            // The setter rebuilds columns and reloads the list, so assigning an
                            // unchanged list would just cost a full reload.
                            if (cols.Count != logic.AdditionalGlossLanguages.Count())
                            {
                                // Don't show the UI language as an additional gloss column
                                AdditionalGlossColumns = cols;
                            }
                        }
                    }
                );
            }
        }

        #endregion

        #region Overriden methods

        /// <summary>
        /// Initialize non-designer code.
        /// </summary>
        protected override void InitializeNonDesigner()
        {
            // Base initialisation runs first so the grid is set up before the columns are added to
            // it.
            base.InitializeNonDesigner();

            // Setup columns
            uiNotesColumn = new DataGridViewImageColumn();
            // Every column uses Programmatic sort mode. Clicks on a header do not sort the virtual
            // rows directly; OnColumnHeaderMouseClick passes the sort request to the logic, and
            // UpdateColumnHeaders draws the glyph.
            uiNotesColumn.HeaderText = "🚩";
            uiNotesColumn.Name = "uiNotesColumn";
            uiNotesColumn.Width = 25;
            uiNotesColumn.ReadOnly = true;
            uiNotesColumn.SortMode = DataGridViewColumnSortMode.Programmatic;
            // With a null NullValue, a Notes cell whose value is null shows nothing, rather than
            // the image column's default placeholder.
            uiNotesColumn.DefaultCellStyle.NullValue = null;
            // The ColumnInfo in Tag is what GetColumnType, GetColumnIndex, FindColumnIndex and the
            // sort code read. Any column added to this grid must carry one, or the casts in those
            // methods fail.
            uiNotesColumn.Tag = new ColumnInfo(ColumnTypes.Note, null);

            uiProjectTermsColumn = new DataGridViewImageColumn();
            uiProjectTermsColumn.HeaderText = "🟊";
            uiProjectTermsColumn.Name = "uiProjectTermsColumn";
            uiProjectTermsColumn.Width = 25;
            uiProjectTermsColumn.ReadOnly = true;
            uiProjectTermsColumn.SortMode = DataGridViewColumnSortMode.Programmatic;
            uiProjectTermsColumn.Tag = new ColumnInfo(ColumnTypes.MyTerms, null);

            uiLemmaColumn = new DataGridViewTextBoxColumn();
            uiLemmaColumn.HeaderText = NetLoc.Localizer.Str("BiblicalTermsGridControl_2", "Term");
            uiLemmaColumn.Name = "uiLemmaColumn";
            uiLemmaColumn.ReadOnly = true;
            uiLemmaColumn.SortMode = DataGridViewColumnSortMode.Programmatic;
            uiLemmaColumn.Tag = new ColumnInfo(ColumnTypes.Lemma, null);

            uiCountColumn = new DataGridViewTextBoxColumn();
            uiCountColumn.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            uiCountColumn.HeaderText = NetLoc.Localizer.Str("BiblicalTermsGridControl_3", "Counts");
            uiCountColumn.Name = "uiCountColumn";
            uiCountColumn.ReadOnly = true;
            uiCountColumn.SortMode = DataGridViewColumnSortMode.Programmatic;
            uiCountColumn.Tag = new ColumnInfo(ColumnTypes.Counts, null);

            uiStatusColumn = new DataGridViewImageColumn();
            uiStatusColumn.HeaderText = NetLoc.Localizer.Str("BiblicalTermsGridControl_4", "Found");
            uiStatusColumn.Name = "uiStatusColumn";
            uiStatusColumn.ReadOnly = true;
            uiStatusColumn.SortMode = DataGridViewColumnSortMode.Programmatic;
            uiStatusColumn.Width = 40;
            uiStatusColumn.MinimumWidth = 40;
            uiStatusColumn.Tag = new ColumnInfo(ColumnTypes.Status, null);

            uiCategoryColumn = new DataGridViewTextBoxColumn();
            uiCategoryColumn.HeaderText = NetLoc.Localizer.Str("BiblicalTermsGridControl_5", "Category");
            uiCategoryColumn.Name = "uiCategoryColumn";
            uiCategoryColumn.ReadOnly = true;
            uiCategoryColumn.SortMode = DataGridViewColumnSortMode.Programmatic;
            uiCategoryColumn.Tag = new ColumnInfo(ColumnTypes.Category, null);

            uiDomainColumn = new DataGridViewTextBoxColumn();
            uiDomainColumn.HeaderText = NetLoc.Localizer.Str("BiblicalTermsGridControl_6", "Domain");
            uiDomainColumn.Name = "uiDomainColumn";
            uiDomainColumn.ReadOnly = true;
            // The Domain column starts hidden. ShowDomainsColumn is the switch that shows it and
            // tells the logic to supply domain data.
            uiDomainColumn.Visible = false;
            uiDomainColumn.SortMode = DataGridViewColumnSortMode.Programmatic;
            uiDomainColumn.Tag = new ColumnInfo(ColumnTypes.Domain, null);

            uiGlossColumn = new DataGridViewTextBoxColumn();
            // The header is left empty here. The deferred callback in the constructor fills it
            // with the localized gloss language name.
            uiGlossColumn.HeaderText = "";
            uiGlossColumn.Name = "uiGlossColumn";
            uiGlossColumn.ReadOnly = true;
            uiGlossColumn.SortMode = DataGridViewColumnSortMode.Programmatic;
            uiGlossColumn.Tag = new ColumnInfo(ColumnTypes.Gloss, null);

            uiRenderingsColumn = new DataGridViewTextBoxColumn();

            // Fill the remaining space in the gridview.
            uiRenderingsColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;

            // The renderings column fills whatever width is left, but never gets narrower than 100
            // pixels, so it stays usable when other columns are wide.
            uiRenderingsColumn.MinimumWidth = 100;
            uiRenderingsColumn.HeaderText = "";
            uiRenderingsColumn.ToolTipText = NetLoc.Localizer.Str("BiblicalTermsGridControl_7", "Double-click to edit. Drag text from project to add.");
            uiRenderingsColumn.Name = "uiRenderingsColumn";
            // This is the only column that is not read-only. Edit mode is needed by DoDragDrop,
            // which uses the cell's TextBox to find the clicked rendering.
            uiRenderingsColumn.ReadOnly = false;
            uiRenderingsColumn.SortMode = DataGridViewColumnSortMode.Programmatic;
            uiRenderingsColumn.Tag = new ColumnInfo(ColumnTypes.Renderings, null);

            // The order added here is the starting column order. FindBestIndexForNewGlossColumn
            // assumes that the Gloss column comes before the Counts column and that only
            // additional gloss columns are placed between them.
            Columns.AddRange(
                uiNotesColumn,
                uiProjectTermsColumn,
                uiLemmaColumn,
                uiCategoryColumn,
                uiDomainColumn,
                uiGlossColumn,
                uiCountColumn,
                uiStatusColumn,
                uiRenderingsColumn);
        }

        /// <summary>
        /// Dispose of control's resources
        /// </summary>
        /// <param name="disposing">True to release both managed and unmanaged resources; false to release only unmanaged
        /// resources.</param>
        protected override void Dispose(bool disposing)
        {
            // The undo stack handlers are removed only on an explicit dispose. This stops the
            // renderings undo stack from keeping a disposed grid alive and calling into it.
            if (disposing)
            {
                if (logic?.Renderings != null)
                {
                    logic.Renderings.UndoStack.Modified -= UndoStack_Modified;
                    logic.Renderings.UndoStack.ChangeUndone -= UndoStack_Change;
                    logic.Renderings.UndoStack.ChangeRedone -= UndoStack_Change;
                }
            }

            // The base dispose runs last, after the handlers are removed, so no undo notification
            // can arrive during teardown.
            base.Dispose(disposing);
        }
        #endregion

        #region Public properties

        /// <summary>
        /// Gets or sets additional gloss columns
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IEnumerable<LanguageId> AdditionalGlossColumns
        {
            get
            {
                // The getter simply forwards to the logic. logic must have been created before
                // this property is used.
                return logic.AdditionalGlossLanguages;
            }
            set
            {
                // The incoming sequence is copied to a list once, so it is enumerated a single
                // time even when the caller passes a lazy query.
                var columns = value.ToList();

                // Look at the old collection for any old columns that are no longer included
                var colsToRemove = logic.AdditionalGlossLanguages.Except(columns).Select(langId => new ColumnInfo(ColumnTypes.AdditionalGlosses, langId)).ToList();
                // Both differences are computed against the old list before
                // SetAdditionalGlossColumns replaces it. For example, going from {French, German}
                // to {German, Spanish} removes French and adds Spanish, while the German column
                // stays where it is.
                var colsToAdd = columns.Except(logic.AdditionalGlossLanguages).Select(langId => new ColumnInfo(ColumnTypes.AdditionalGlosses, langId)).ToList();
                // The logic is updated before any columns change, so the list it reports matches
                // the columns that are about to exist.
                logic.SetAdditionalGlossColumns(columns);

                // Removals are done first, so the sorted-position search for new columns sees only
                // the gloss columns that remain.
                foreach (var col in colsToRemove)
                {
                    var colIndex = FindColumnIndex(col);
                    Columns.RemoveAt(colIndex);
                }

                foreach (var colInfo in colsToAdd)
                {
                    // The UI language name becomes the header text, and
                    // FindBestIndexForNewGlossColumn sorts on that text. New columns therefore
                    // stay in alphabetical order of their displayed names.
                    string columnHeaderText = LanguageIdHelper.GetUILanguageName(colInfo.LanguageId);
                    var glossColumn = new DataGridViewTextBoxColumn();
                    glossColumn.HeaderText = columnHeaderText;
                    glossColumn.Name = "additionalGlossColumn." + colInfo.LanguageId.Id;
                    glossColumn.ReadOnly = true;
                    glossColumn.SortMode = DataGridViewColumnSortMode.Programmatic;
                    // A new column starts with the main gloss font. LoadFonts later replaces it
                    // with one scaled by that language's own zoom factor.
                    glossColumn.DefaultCellStyle.Font = uiGlossColumn.DefaultCellStyle.Font;
                    glossColumn.Tag = colInfo;

                    int bestIndexForGlossColumn = FindBestIndexForNewGlossColumn(columnHeaderText);
                    Columns.Insert(bestIndexForGlossColumn, glossColumn);
                }

                // The list is reloaded so the virtual grid asks for values for the new columns and
                // drops any cached values from the removed ones.
                logic.ReloadList();
            }
        }

        /// <summary>
        /// Gets or sets whether the control should show the main form when double click on a lemma
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool ShowMainFormOnLemmaDoubleClick
        {
            // This flag is read by the lemma double-click handler and by the lemma tooltip, so
            // both follow the same setting.
            set { showMainFormOnLemmaDoubleClick = value; }
        }

        /// <summary>
        /// Gets or sets whether lemma column is visible
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool ShowLemmaColumn
        {
            // Setting Visible hides the column without removing it. Its ColumnInfo and index stay
            // valid for the lookup helpers.
            set { uiLemmaColumn.Visible = value; }
        }

        /// <summary>
        /// Gets or sets whether counts column is visible
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool ShowCountsColumn
        {
            set { uiCountColumn.Visible = value; }
        }

        /// <summary>
        /// Gets or sets whether gloss column is visible
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool ShowGlossColumn
        {
            get
            {
                return uiGlossColumn.Visible;
            }
            set
            {
                uiGlossColumn.Visible = value;
            }
        }

        /// <summary>
        /// Gets or sets whether category column is visible
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool ShowCategoryColumn
        {
            set { uiCategoryColumn.Visible = value; }
        }

        /// <summary>
        /// Gets or sets whether domain column is visible
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool ShowDomainsColumn
        {
            // The getter reports false before the logic exists, so callers can read it at any
            // time.
            get { return logic?.ShowDomainsColumn ?? false; }
            set
            {
                // The column and the logic flag are set together, so the column is never shown
                // while the logic skips filling it. This setter requires logic to be non-null.
                uiDomainColumn.Visible = value;
                logic.ShowDomainsColumn = value;
            }
        }

        /// <summary>
        /// Gets or sets whether count column is showing data as percentages
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool ShowCountPercentage
        {
            get { return logic?.ShowCountPercentage ?? false; }
            set
            {
                // Before setup the value is dropped silently; no pending state is kept.
                if (logic != null)
                {
                    logic.ShowCountPercentage = value;
                }
            }
        }

        /// <summary>
        /// Get the currently selected term (note that this relies on single selection).
        /// </summary>
        public Term SelectedTerm
        {
            get
            {
                // SelectedIndex already returns -1 for out-of-range rows. The check below guards
                // against ItemCount changing between the two reads.
                var index = SelectedIndex;
                // paranoid, but lets be safe
                if (index < 0 || index >= logic.ItemCount)
                {
                    return null;
                }
                // The term is looked up again in BiblicalTerms by id, so null is returned when the
                // row's term is not in that list.
                return logic.BiblicalTerms.GetIfPresent(logic.GetTermAtRow(index).Id);
            }
        }

        /// <summary>
        /// Get the guesses from the currently selected term(s).
        /// </summary>
        public List<TermRendering> SelectedGuesses
        {
            get
            {
                // For each selected row the rendering is fetched by term id. Only renderings that
                // are marked as guesses and actually hold renderings are kept, so an empty
                // selection gives an empty list.
                return SelectedRows.Cast<DataGridViewRow>()
                    .Select(row => logic.Renderings.GetRendering(logic.GetTermAtRow(row.Index).Id))
                    .Where(ren => ren.Guess && ren.HasRenderingsDefined).ToList();
            }
        }

        /// <summary>
        /// Provides the index of the selected term
        /// </summary>
        private int SelectedIndex
        {
            get
            {
                // With several rows selected, the first entry of SelectedRows decides the index,
                // which is why SelectedTerm is documented as relying on single selection.
                var selectedIndex = -1;
                if (SelectedRows.Count > 0)
                {
                    selectedIndex = SelectedRows[0].Index;
                }
                // paranoid, but lets be safe
                if (selectedIndex >= 0 && selectedIndex < logic.ItemCount)
                {
                    return selectedIndex;
                }
                return -1;
            }
        }

        /// <summary>
        /// Gets the selected terms
        /// </summary>
        public IEnumerable<Term> SelectedTerms
        {
            get
            {
                // Rows are ordered by index so callers get terms in the grid's display order.
                // Terms no longer present in BiblicalTerms are dropped. The query is lazy and
                // reads the selection each time it is enumerated.
                return SelectedRows.Cast<DataGridViewRow>()
                    .OrderBy(row => row.Index)
                    .Select(row => logic.BiblicalTerms.GetIfPresent(logic.GetTermAtRow(row.Index).Id))
                    .Where(term => term != null);
            }
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Sets the ScrText and filter that this grid will work with.  This method also tells this grid what to do the
        /// first time it is displayed.
        /// </summary>
        /// <param name="newScrText">The scripture text</param>
        /// <param name="newFilterAdapter">The terms filter</param>
        /// <param name="newReference">The starting reference</param>
        /// <param name="listToLoad">The BiblicalTermsInfo to load and display</param>
        /// <param name="newDisabledDisplay">Whether to disable display</param>
        public void Setup(
            ScrText newScrText,
            TermFilterSelectionAdapter newFilterAdapter,
            VerseRef newReference = new VerseRef(),
            BiblicalTermsInfo listToLoad = null,
            bool newDisabledDisplay = false
        )
        {
            // Setup depends on the logic object created during initialisation. Calling Setup
            // earlier is a programming error, so an exception is thrown instead of ignoring the
            // call.
            if (logic == null)
            {
                // We haven't inited.
                throw new InvalidOperationException("Grid must be initialized before being setup");
            }

            // disabledDisplay controls formatting, tooltips and whether double-click edits are
            // read-only. It is stored before logic.Setup so any redraw triggered by the setup
            // already sees the new value.
            disabledDisplay = newDisabledDisplay;
            if (logic.Renderings != null)
            {
                // Handlers are removed from the old undo stack before logic.Setup can replace
                // Renderings. Without this, a repeated Setup would leave handlers on the old stack
                // and add duplicates to the same stack.
                logic.Renderings.UndoStack.Modified -= UndoStack_Modified;
                logic.Renderings.UndoStack.ChangeUndone -= UndoStack_Change;
                logic.Renderings.UndoStack.ChangeRedone -= UndoStack_Change;
            }

            logic.Setup(newScrText, newFilterAdapter, newDisabledDisplay, newReference, listToLoad);
            // The new undo stack is subscribed only after logic.Setup, because Renderings may be a
            // different object afterwards.
            logic.Renderings.UndoStack.Modified += UndoStack_Modified;
            logic.Renderings.UndoStack.ChangeUndone += UndoStack_Change;
            logic.Renderings.UndoStack.ChangeRedone += UndoStack_Change;

            // Update rendering column header text (localize later if needed).
            ProgressUtils.InvokeLaterOnUIThread(
                () =>
                {
                    // The callback can run after the grid has been closed. Touching columns or
                    // raising events on a disposed control is skipped.
                    if (IsDisposed)
                    {
                        return;
                    }

                    // In disabled mode the header names the project given by SettingsScrText and
                    // marks it as not editable. Otherwise it names the project itself.
                    uiRenderingsColumn.HeaderText = newDisabledDisplay
                        ? string.Format(NetLoc.Localizer.Str("BiblicalTermsGridControl_8", "Renderings from {0} (Not editable)"), logic.ScrText.SettingsScrText.Name)
                        : string.Format(NetLoc.Localizer.Str("BiblicalTermsGridControl_9", "Renderings ({0})"), logic.ScrText.Name);
                    // Renderings and Found only make sense for projects whose type is scripture.
                    // For other project types both columns are hidden together.
                    uiRenderingsColumn.Visible = uiStatusColumn.Visible = logic.ScrText.Settings.TranslationInfo.Type.IsScripture();
                    // Calling the modified handler once updates listeners such as the main window
                    // title and menus for the newly loaded stack. Raising SelectedTermChanged lets
                    // dependent views load the current term.
                    UndoStack_Modified();
                    SelectedTermChanged?.Invoke();
                }
            );
        }

        /// <summary>
        /// Select the term with the specified id. Allow a sense or neutral sense wildcard.
        /// </summary>
        /// <param name="termId">The id to search for</param>
        /// <param name="allowFuzzyMatches">Whether to allow fuzzy matches where only the sense-neutral id matches (e.g. if there is
        /// searching for God-1, but there is only God-2, do you want to select God-2?)</param>
        /// <returns>True iff the match was found</returns>
        public bool TrySelectTermById(string termId, bool allowFuzzyMatches = false)
        {
            // TermId null case
            if (termId == null)
            {
                // A null id clears the selection and counts as success, so callers can deselect by
                // passing null.
                ClearSelection();
                return true;
            }

            // match the normalized id
            termId = TermExtensions.NormalizeIdIfNeeded(termId);
            // noSenseId is the normalized id with its sense number removed. senseId appends "-1"
            // to it, so fuzzy matching accepts either the bare id or the first sense.
            var noSenseId = BiblicalTerms.RemoveSenseNumber(TermExtensions.NormalizeIdIfNeeded(termId));

            // loop through to find the term
            // create sense id if fuzzy matching is desired
            var senseId = noSenseId + "-1";
            // Rows are scanned in display order and the first row that passes wins. With fuzzy
            // matching on, a fuzzy match in an earlier row is chosen before an exact match in a
            // later row. The scan costs one term lookup per row.
            for (var i = 0; i < logic.ItemCount; i++)
            {
                var term = logic.GetTermAtRow(i);
                if (term.Id == termId || (allowFuzzyMatches && (term.Id == senseId || term.Id == noSenseId)))
                {
                    SelectedItemIndex = i;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Select the term with the specified id. Yes, if it doesn't exist, this method
        /// will select the 0th row as a stupid fallback.
        /// </summary>
        public void SelectTermById(string termId)
        {
            // This restores the scroll position saved by OnCellDoubleClick before a rendering
            // edit, so the grid does not jump after the reload that follows the edit. The index is
            // checked against Rows.Count in case the list shrank.
            if (previousFirstIndex > -1 && previousFirstIndex < Rows.Count)
            {
                FirstDisplayedScrollingRowIndex = previousFirstIndex;
            }

            // The saved position is cleared straight away, so it is restored only once and a later
            // reload does not scroll back to it.
            previousFirstIndex = -1;

            if (TrySelectTermById(termId))
            {
                return;
            }

            // If the id is not found and rows exist, row 0 is selected. A grid with rows therefore
            // always ends up with a selection after this call.
            if (Rows.Count > 0)
            {
                SelectedItemIndex = 0;
            }
        }

        /// <summary>
        /// Mark the occurrences of the selected terms.
        /// </summary>
        public void MarkSelectedGlossaryOccurrences()
        {
            // The selection is copied to a list because ShowTermsMissingInformation can remove
            // terms from it in place. The scope form and the marking call then see only the terms
            // that remain.
            var terms = SelectedTerms.ToList();
            if (ShowTermsMissingInformation(terms))
            {
                return;
            }

            using (var scopeForm = new SelectOccurrenceScopeForm(terms.Count))
            {
                // Occurrences are marked only when the user confirms with OK. Cancelling leaves
                // the text unchanged.
                if (scopeForm.ShowModalWindow(this) == AlertResult.OK)
                {
                    logic.MarkSelectedGlossaryOccurrences(terms, scopeForm.Scope);
                }
            }
        }
        #endregion

        #region Protected properties

        /// <summary>
        /// Gets the index of the Term column
        /// </summary>
        protected override int TermColumnIndex
        {
            // These index properties return the column's current Index, or -1 if no column of that
            // type exists.
            get { return GetColumnIndex(ColumnTypes.Lemma); }
        }

        /// <summary>
        /// Gets the index of the rendering column
        /// </summary>
        protected override int RenderingColumnIndex
        {
            get { return GetColumnIndex(ColumnTypes.Renderings); }
        }

        /// <summary>
        /// Gets the index of the gloss column
        /// </summary>
        protected override int GlossColumnIndex
        {
            get { return GetColumnIndex(ColumnTypes.Gloss); }
        }
        #endregion

        #region Protected methods

        /// <summary>
        /// Loads the fonts for the control
        /// </summary>
        protected override void LoadFonts()
        {
            // The base fonts are loaded first, because the Category font is built from the base
            // cell font's name.
            base.LoadFonts();
            // Category, Domain and Counts share one regular 9-point font scaled by Zoom. For
            // example, at Zoom 1.5 it is 13.5 points.
            uiCategoryColumn.DefaultCellStyle.Font = InitializeFont(DefaultCellStyle.Font.Name, 9d * Zoom, FontStyle.Regular);
            uiDomainColumn.DefaultCellStyle.Font = uiCountColumn.DefaultCellStyle.Font = uiCategoryColumn.DefaultCellStyle.Font;
            // The italic font is used by OnCellFormatting for renderings cells of terms that have
            // no renderings, so the prompt text looks different from real renderings.
            missingMessageFont = InitializeFont(DefaultCellStyle.Font.Name, 9d * Zoom, FontStyle.Italic);

            foreach (DataGridViewColumn col in Columns)
            {
                var columnInfo = (ColumnInfo)col.Tag;
                if (columnInfo.ColumnType == ColumnTypes.AdditionalGlosses)
                {
                    // Each additional gloss column gets its own language's zoom factor on top of
                    // the grid zoom. For example, a factor of 1.2 at Zoom 1.5 gives 9 × 1.2 × 1.5
                    // = 16.2 points.
                    col.DefaultCellStyle.Font = InitializeFont(
                        DefaultCellStyle.Font.Name,
                        9f * logic.ZoomFactors.GetAdditionalGlossFactor(columnInfo.LanguageId.Id) * Zoom,
                        FontStyle.Regular);
                }
            }
        }

        /// <summary>
        /// Reload the control. Be sure to preserve the selected term id.
        /// </summary>
        protected override void NonReentrantReloadList()
        {
            // Save selected term id so it can be restored
            var selectedTermIdTemp = lastSelectedTermId;

            // The id is copied before the base reload because selection changes during the reload
            // run OnSelectionChanged, which can overwrite lastSelectedTermId.
            base.NonReentrantReloadList();

            // The saved term is selected again, or row 0 if it is gone, and any scroll position
            // saved by a double-click edit is applied.
            SelectTermById(selectedTermIdTemp);
            if (Rows.Count > 0)
            {
                // If the reload left more than one row selected, row 0 is deselected, so a
                // selection left on the first row from the reload does not add to the restored
                // one.
                if (SelectedRows.Count > 1)
                {
                    Rows[0].Selected = false;
                }
            }

            // Invalidate forces a repaint, so cells whose values changed are drawn again even when
            // the row count did not change.
            Invalidate();
        }

        /// <summary>
        /// Resets the row height strategically.
        /// However, one need be aware of the ToolTip grid growth effect on FontHeight
        /// </summary>
        protected override void SetRowHeight()
        {
            // The base height is computed first. The line below then makes sure the Category font
            // also fits with 6 pixels of padding. For example, a base height of 24 with a 20-pixel
            // category font gives max(18, 20) + 6 = 26; with a 15-pixel font it stays 24.
            base.SetRowHeight();
            cachedRowHeight = Math.Max(cachedRowHeight - 6, uiCategoryColumn.DefaultCellStyle.Font.Height) + 6;
        }

        /// <summary>
        /// Updates the sort image in column headers.
        /// </summary>
        protected override void UpdateColumnHeaders()
        {
            // Only the column whose ColumnInfo equals the logic's sort column shows a glyph. All
            // other columns are reset to None, so an old glyph never remains after the sort
            // changes.
            var sortColumn = logic.SortColumn;

            for (int i = 0; i < Columns.Count; ++i)
            {
                var columnInfo = (ColumnInfo)Columns[i].Tag;
                if (!columnInfo.Equals(sortColumn))
                {
                    Columns[i].HeaderCell.SortGlyphDirection = SortOrder.None;
                }
                else
                {
                    Columns[i].HeaderCell.SortGlyphDirection = logic.SortAscending ? SortOrder.Ascending : SortOrder.Descending;
                }
            }
        }

        /// <summary>
        /// If the selected term changes, fire the event so data can update in any open Term Editors.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnSelectionChanged(EventArgs e)
        {
            // Until Setup has supplied a project, selection changes are swallowed entirely,
            // including the base event. SelectedTerm would otherwise query logic data that does
            // not exist yet.
            if (logic?.ScrText == null)
            {
                return;
            }

            base.OnSelectionChanged(e);
            var currentSelectedTerm = SelectedTerm;

            // lastSelectedTermId is updated only while someone listens to SelectedTermChanged.
            // Without a listener the reload in NonReentrantReloadList restores whatever id was
            // last recorded.
            if (SelectedTermChanged != null)
            {
                // The event fires when the term id actually changes, and on every change to no
                // selection. Reselecting the same term, for example after a sort, does not notify
                // listeners again.
                if (currentSelectedTerm == null || lastSelectedTermId != currentSelectedTerm.Id)
                {
                    lastSelectedTermId = currentSelectedTerm?.Id;
                    SelectedTermChanged();
                }
            }
        }

        /// <summary>
        /// Overriden method to handle value needs of the control
        /// </summary>
        protected override void OnCellValueNeeded(DataGridViewCellValueEventArgs e)
        {
            // In virtual mode the grid can ask for rows past the data, such as the new-row
            // placeholder. Those cells get null instead of indexing past the list.
            if (e.RowIndex >= logic.ItemCount)
            {
                e.Value = null;
                return;
            }

            e.Value = GetCellValue(e.ColumnIndex, logic.GetTermAtRow(e.RowIndex));
        }

        /// <summary>
        /// Implement tooltips for references in the Renderings column.
        /// </summary>
        protected override void OnCellToolTipTextNeeded(DataGridViewCellToolTipTextNeededEventArgs e)
        {
            // Row -1 is the header row. Its tooltip points to the right-click column menu that
            // OnColumnHeaderMouseClick opens.
            if (e.RowIndex == -1)
            {
                // could be -1 for the column headers
                e.ToolTipText = NetLoc.Localizer.Str("BiblicalTermsGridControl_HeaderToolTip", "Right-click to move/hide column or change zoom");
                return;
            }

            var biblicalTerm = logic.GetTermAtRow(e.RowIndex);
            var colType = GetColumnType(e.ColumnIndex);
            switch (colType)
            {
                case ColumnTypes.Lemma:
                    e.ToolTipText = showMainFormOnLemmaDoubleClick ? NetLoc.Localizer.Str("BiblicalTermsGridControl_10",
                                                         "Double click term to view the item in the Biblical Terms Tool") : null;
                    break;
                case ColumnTypes.Note:
                    // Without permission to add notes, a tooltip is offered only when a note
                    // already exists, since the user can only view it. With permission, the text
                    // says whether double-click will edit or create a note.
                    if (!logic.ScrText.CanAddNotes())
                    {
                        if (logic.GetNoteForTerm(biblicalTerm) != null)
                        {
                            e.ToolTipText = NetLoc.Localizer.Str("BiblicalTermsGridControl_11",
                                              "Double-click to view the rendering discussion note for this term");
                        }
                    }
                    else
                    {
                        e.ToolTipText = logic.GetNoteForTerm(biblicalTerm) != null ? NetLoc.Localizer.Str("BiblicalTermsGridControl_12",
                                              "Double-click to edit the rendering discussion note for this term") : NetLoc.Localizer.Str("BiblicalTermsGridControl_13",
                                              "Double-click to create a rendering discussion note for this term");
                    }

                    break;
                case ColumnTypes.MyTerms:
                    // The terms-list permission is checked for the registered default user, so the
                    // tooltip tells that user whether a click will change the list or only
                    // describes membership.
                    var termsListPerms = logic.ScrText.Permissions;
                    bool currentUserHasProjectTermsListPerm = termsListPerms.CanEdit(PermissionType.TermsList, RegistrationInfo.DefaultUser.Name);
                    // Transliteration projects with an encoder get no tooltip in this column. The
                    // column's value is still filled by GetCellValue.
                    if (logic.ScrText.Settings.TranslationInfo.Type != ProjectType.TransliterationWithEncoder)
                    {
                        if (logic.IsProjectTerm(biblicalTerm))
                        {
                            e.ToolTipText = currentUserHasProjectTermsListPerm ?
                                            string.Format(NetLoc.Localizer.Str("BiblicalTermsGridControl_14", "Click to delete from {0}"),
                                                logic.ProjectBiblicalTerms.Caption) :
                                            string.Format(NetLoc.Localizer.Str("BiblicalTermsGridControl_15", "This term is in {0}"),
                                                logic.ProjectBiblicalTerms.Caption);
                        }
                        else
                        {
                            e.ToolTipText = currentUserHasProjectTermsListPerm ?
                                            string.Format(NetLoc.Localizer.Str("BiblicalTermsGridControl_16", "Click to add to {0}"), logic.ProjectBiblicalTerms.Caption) :
                                            string.Format(NetLoc.Localizer.Str("BiblicalTermsGridControl_17", "This term is not in {0}"), logic.ProjectBiblicalTerms.Caption);
                        }
                    }
                    break;

                case ColumnTypes.Gloss:
                    {
                        var lt = logic.TermLocalizations.GetTermLocalization(biblicalTerm.Id);
                        var gloss = lt.Gloss;
                        // When the localization has notes, NotesPopup builds the tooltip from the
                        // gloss followed by " - " and the notes. Otherwise the plain gloss is
                        // shown.
                        if (lt.Notes != "")
                        {
                            gloss = lt.NotesPopup(gloss + " - ");
                        }

                        e.ToolTipText = gloss;
                        break;
                    }

                case ColumnTypes.Status:
                    var status = logic.Renderings.GetRendering(biblicalTerm.Id);
                    // The wording follows the same status that picks the Found column image in
                    // GetCellValue. ForceFilterByReference switches between single-verse and
                    // every-verse wording.
                    switch (logic.GetCountsFor(biblicalTerm).Status)
                    {
                        case BiblicalTermStatus.AllFound:
                            if (status.Guess)
                            {
                                e.ToolTipText = logic.ForceFilterByReference
                                    ? NetLoc.Localizer.Str("BiblicalTermsGridControl_18", "Guessed Rendering found in this verse")
                                    : NetLoc.Localizer.Str("BiblicalTermsGridControl_19", "Guessed Renderings found in every verse");
                            }
                            else
                            {
                                e.ToolTipText = logic.ForceFilterByReference
                                    ? NetLoc.Localizer.Str("BiblicalTermsGridControl_20", "Rendering found in this verse")
                                    : NetLoc.Localizer.Str("BiblicalTermsGridControl_21", "Renderings found in every verse");
                            }

                            break;
                        case BiblicalTermStatus.AllFoundOrDenied:
                            e.ToolTipText = logic.ForceFilterByReference
                                ? NetLoc.Localizer.Str("BiblicalTermsGridControl_22", "Rendering missing in this verse but user denied that a rendering was needed")
                                : NetLoc.Localizer.Str("BiblicalTermsGridControl_23", "Renderings missing in one or more verses but user denied that a rendering was needed in those verses");
                            break;
                        default:
                            e.ToolTipText = logic.ForceFilterByReference
                                ? NetLoc.Localizer.Str("BiblicalTermsGridControl_24", "Rendering missing in this verse")
                                : NetLoc.Localizer.Str("BiblicalTermsGridControl_25", "Renderings missing in one or more verses");
                            break;
                    }
                    break;
                case ColumnTypes.Renderings:
                    var rendering = logic.Renderings.GetRendering(biblicalTerm.Id);
                    // Terms with renderings get the occurrence summary from
                    // CreateRenderingOccurrencesTooltip, which scans up to maxToolTipReferences
                    // matches each time the tooltip is requested. Terms without renderings get the
                    // double-click prompt.
                    e.ToolTipText = rendering.HasRenderingsDefined ? CreateRenderingOccurrencesTooltip(biblicalTerm, rendering) : noRenderingsStr;
                    // In disabled display the renderings cannot be edited, so the tooltip is
                    // cleared even after the occurrence summary has been built.
                    if (disabledDisplay)
                    {
                        e.ToolTipText = "";
                    }
                    break;
                default:
                    e.ToolTipText = "";
                    break;
            }
        }

        /// <summary>
        /// Overriden method to handle mouse down event
        /// </summary>
        protected override void OnCellMouseDown(DataGridViewCellMouseEventArgs e)
        {
            // The base handler runs first, so normal selection happens before the drag code takes
            // over the mouse.
            base.OnCellMouseDown(e);

            // Skip some cases: Header, dummy last row
            if (e.RowIndex < 0 || e.RowIndex >= logic.ItemCount || logic.ScrText == null)
            {
                return;
            }

            // A drag starts only on a single click in the renderings column, when no cell is being
            // edited and the logic does not block adding renderings. A double-click falls through
            // to OnCellDoubleClick instead.
            if (GetColumnType(e.ColumnIndex) == ColumnTypes.Renderings && !IsCurrentCellInEditMode && (e.Clicks < 2) && (logic.BlockedActions & BlockedAction.AddRenderings) == 0)
            {
                skipCellMouseUp = true;  // We are doing our own mouse down, so skip mouse up where DGV does its own cell setup. Setting this cell stops drag/drop.
                // The mouse-up is sent by hand so the grid finishes its click handling before
                // DoDragDrop starts a modal drag loop. The flag makes OnCellMouseUp return early
                // for this synthetic event.
                OnMouseUp(e);
                skipCellMouseUp = false;

                // Now our own drag/drop code
                DoDragDrop(e.Location, e.RowIndex);
            }
        }

        /// <summary>
        /// Overriden method to handle mouse up event
        /// </summary>
        protected override void OnCellMouseUp(DataGridViewCellMouseEventArgs e)
        {
            // skipCellMouseUp is checked after the base call, so the grid still processes the
            // synthetic mouse-up. Only this control's own handling is skipped.
            base.OnCellMouseUp(e);

            // Skip some cases: Header, skipCellMouseUp, dummy last row
            if (skipCellMouseUp || e.RowIndex < 0 || e.RowIndex >= logic.ItemCount || logic.ScrText == null)
            {
                return;
            }

            var columnInfo = (ColumnInfo)Columns[e.ColumnIndex].Tag;

            // Toggle membership of the selected terms in the project terms list
            if (columnInfo.ColumnType == ColumnTypes.MyTerms && logic.ScrText.Permissions.CanEdit(PermissionType.TermsList, null))
            {
                var biblicalTerm = logic.GetTermAtRow(e.RowIndex);
                bool deleting = logic.IsProjectTerm(biblicalTerm);
                var selectedTerms = SelectedTerms.ToList();
                // Confirmation is asked for only when more than one term would change. A
                // single-term toggle is applied at once.
                if (selectedTerms.Count > 1)
                {
                    // Ensure they are sure
                    string addMessage = NetLoc.Localizer.Str("BiblicalTermsGridControl_26", "Do you wish to add {0} items to the {1} Project Biblical Terms list?");
                    string deleteMessage = NetLoc.Localizer.Str("BiblicalTermsGridControl_27",
                                          "Do you wish to remove {0} items from the {1} Project Biblical Terms list?");
                    if (Alert.Show(string.Format(deleting ? deleteMessage : addMessage,
                            selectedTerms.Count, logic.ScrText.Name), NetLoc.Localizer.Str("BiblicalTermsGridControl_28", "Paratext"),
                        AlertButtons.OKCancel, AlertLevel.Question) == AlertResult.Cancel)
                    {
                        return;
                    }
                }

                // After the project list changes, Invalidate redraws the stars, since the virtual
                // cells do not know their values changed.
                logic.AddRemoveProjectTerms(selectedTerms, deleting);
                Invalidate();
            }
        }

        /// <summary>
        /// Overriden method to handle double-click event
        /// </summary>
        /// <param name="e"></param>
        protected override void OnCellDoubleClick(DataGridViewCellEventArgs e)
        {
            base.OnCellDoubleClick(e);
            // Header and placeholder rows are ignored, so GetTermAtRow is called only for rows
            // that hold data.
            if (e.RowIndex < 0 || e.RowIndex >= logic.ItemCount)
                return;

            var biblicalTerm = logic.GetTermAtRow(e.RowIndex);
            if (showMainFormOnLemmaDoubleClick && GetColumnType(e.ColumnIndex) == ColumnTypes.Lemma)
            {
                // The cast assumes the grid is hosted directly in a window that implements
                // IParatextWindow. Its scrolling group is passed on so the opened form scrolls
                // together with that window.
                var window = (IParatextWindow)Parent;
                BiblicalTermsForm.Display(biblicalTerm.Id, new VerseRef(), new VerseRef(), logic.Reference, logic.ScrText, window.ScrollingGroup);
            }
            else if (GetColumnType(e.ColumnIndex) == ColumnTypes.Note)
            {
                logic.CreateOrEditNote(biblicalTerm);
            }
            else
            {
                // Any column other than Lemma (when enabled) and Notes opens the renderings
                // editor. The scroll position is saved first so SelectTermById can restore it
                // after the edit causes a reload.
                previousFirstIndex = FirstDisplayedScrollingRowIndex;
                logic.EditRenderings(biblicalTerm, logic.ScrText, disabledDisplay);
            }
        }

        /// <summary>
        /// Overriden method to handle cell formatting event.
        /// </summary>
        protected override void OnCellFormatting(DataGridViewCellFormattingEventArgs e)
        {
            // The placeholder row past the data is left with default formatting, because there is
            // no term for it.
            if (e.RowIndex >= logic.ItemCount)
                return;

            base.OnCellFormatting(e);

            // Change color when the renderings are guessed or when no renderings are defined
            Term biblicalTerm = logic.GetTermAtRow(e.RowIndex);
            string id = biblicalTerm.Id;
            TermRendering rendering = logic.Renderings.GetRendering(id);

            // Selection colours are set to the theme's colours for every cell. Cases below
            // override them where a highlight must stay visible while the row is selected.
            e.CellStyle.SelectionBackColor = Theme.Current.GetColor("listItem_selected_background");
            e.CellStyle.SelectionForeColor = Theme.Current.GetColor("text_normal");
            e.CellStyle.ForeColor = Theme.Current.GetColor("text_normal");

            // The gray background for pending deletion is used only when the loaded list is a
            // project terms list.
            if (logic.IsPendingDeletion(biblicalTerm) && logic.BiblicalTerms.IsProjectBiblicalTerms)
            {
                e.CellStyle.BackColor = Theme.Current.GetColor("background_gray");
            }
            else
            {
                e.CellStyle.BackColor = Theme.Current.GetColor("background_window");
            }

            // Change color when there is an unread discussion note associated with this term
            var columnInfo = (ColumnInfo)Columns[e.ColumnIndex].Tag;
            if (columnInfo.ColumnType == ColumnTypes.Note)
            {
                // Unread notes colour both the normal and the selected background. The highlight
                // then stays visible while the term is selected.
                if (logic.TermHasUnreadNote(biblicalTerm))
                {
                    e.CellStyle.BackColor = unreadDiscussionNoteColor;
                    e.CellStyle.SelectionBackColor = unreadDiscussionNoteColor;
                }
            }
            else if (columnInfo.ColumnType == ColumnTypes.Renderings)
            {
                // The column's own font is applied explicitly, so a renderings cell that once
                // showed the italic missing-message font returns to the normal font after
                // renderings are added.
                e.CellStyle.Font = Columns[e.ColumnIndex].DefaultCellStyle.Font;

                if (disabledDisplay)
                {
                    e.CellStyle.ForeColor = Theme.Current.GetColor("text_disabled");
                }

                // The orange highlight marks guessed renderings. It also marks terms in the
                // project's settings list that have no renderings and whose status is not
                // AllFoundOrDenied. Terms outside that list or with denied occurrences stay
                // uncoloured.
                if (rendering.Guess
                    || (!rendering.HasRenderingsDefined && logic.ProjSettingsBiblicalTerms.GetIfPresent(id) != null &&
                        logic.GetTermStatus(biblicalTerm) != BiblicalTermStatus.AllFoundOrDenied))
                {
                    Color foreColor = Theme.Current.GetColor("text_medium");
                    Color backColor = Theme.Current.GetColor("background_orange");
                    e.CellStyle.ForeColor = foreColor;
                    e.CellStyle.BackColor = backColor;
                    e.CellStyle.SelectionForeColor = foreColor;
                    e.CellStyle.SelectionBackColor = backColor;
                }

                // This runs after the highlight, so a term without renderings always shows its
                // message in italics, whether or not it is highlighted.
                if (!rendering.HasRenderingsDefined)
                {
                    e.CellStyle.Font = missingMessageFont;
                }
            }
            else if (columnInfo.ColumnType == ColumnTypes.Status)
            {
                // The Found cell is orange both when occurrences are missing and when the
                // rendering is a guess. In the guess case it shows a question mark, because all
                // occurrences were found with guessed renderings.
                if (logic.GetTermStatus(biblicalTerm) == BiblicalTermStatus.SomeMissing || rendering.Guess)
                {
                    Color backColor = Theme.Current.GetColor("background_orange");
                    e.CellStyle.BackColor = backColor;
                    e.CellStyle.SelectionBackColor = backColor;
                }
            }
        }

        /// <summary>
        /// For right-to-left projects the renderings cells are drawn here with right-to-left,
        /// right-aligned text, and the default painting is skipped. Header rows and all other
        /// columns use the default painting.
        /// </summary>
        protected override void OnCellPainting(DataGridViewCellPaintingEventArgs e)
        {
            if (e.ColumnIndex == RenderingColumnIndex && logic.ScrText != null && logic.ScrText.Language.RightToLeft && e.RowIndex >= 0)
            {
                // The background is painted first, including selection colours, so the text drawn
                // on top keeps the formatting chosen in OnCellFormatting.
                e.PaintBackground(e.CellBounds, true);
                TextRenderer.DrawText(e.Graphics,
                    e.FormattedValue.ToString(),
                    e.CellStyle.Font,
                    e.CellBounds,
                    e.CellStyle.ForeColor,
                    TextFormatFlags.RightToLeft | TextFormatFlags.Right);
                e.Handled = true;
            }
            else
            {
                base.OnCellPainting(e);
            }
        }

        /// <summary>
        /// Overriden method to handle column header mouse click event
        /// </summary>
        protected override void OnColumnHeaderMouseClick(DataGridViewCellMouseEventArgs e)
        {
            // The ColumnInfo tag identifies the clicked column for both the menu and sorting, even
            // after users have moved columns.
            var columnInfo = (ColumnInfo)Columns[e.ColumnIndex].Tag;

            // if right click -> show column move menu
            if (e.Button == MouseButtons.Right)
            {
                ShowColumnMoveMenu(e, columnInfo);
                return;
            }

            // Clicking the current sort column reverses its direction. Clicking any other column
            // sorts it ascending. The logic then re-sorts and the header glyphs are refreshed.
            if (columnInfo.Equals(logic.SortColumn))
            {
                logic.SetSort(logic.SortColumn, !logic.SortAscending);
            }
            else
            {
                logic.SetSort(columnInfo, true);
            }
        }

        /// <summary>
        /// Overriden method to handle drag enter event.
        /// </summary>
        /// <param name="drgevent"></param>
        protected override void OnDragEnter(DragEventArgs drgevent)
        {
            // A drop is refused for drags started in this grid, for data without Unicode text, for
            // observers, for encoder-based transliteration projects, when adding renderings is
            // blocked, and for users without renderings edit permission.
            if (dragFromMe || !drgevent.Data.GetDataPresent(DataFormats.UnicodeText) || !logic.ScrText.Permissions.HaveRoleNotObserver ||
                logic.ScrText.Settings.TranslationInfo.Type == ProjectType.TransliterationWithEncoder || (logic.BlockedActions & BlockedAction.AddRenderings) != 0 ||
                 !logic.ScrText.Permissions.CanEdit(PermissionType.Renderings, null))
            {
                drgevent.Effect = DragDropEffects.None;
                return;
            }

            // Text containing markers cannot be dropped as a rendering
            var str = (string)drgevent.Data.GetData(DataFormats.UnicodeText);
            // Text with a backslash is refused because a backslash marks markup in project text.
            // The drop then shows the "none" cursor instead of failing later.
            drgevent.Effect = str.Contains(@"\") ? DragDropEffects.None : DragDropEffects.Copy;
        }

        /// <summary>
        /// Adds or replaces the rendering of the term at the given row with the dropped text
        /// </summary>
        /// <param name="dataObject">The dropped data</param>
        /// <param name="selectedItemIndex">The row the data was dropped on</param>
        internal void DoDrop(IDataObject dataObject, int selectedItemIndex)
        {
            // Exceptions are caught here because this runs from a drag-drop callback, where an
            // unhandled exception would end the drag without telling the user anything.
            try
            {
                // Permission is checked again at drop time. DoDrop is internal and can be called
                // without passing through OnDragEnter.
                if (!dataObject.GetDataPresent(DataFormats.UnicodeText) || !logic.ScrText.Permissions.CanEdit(PermissionType.Renderings, null))
                {
                    return;
                }

                string droppedStr = (string)dataObject.GetData(DataFormats.UnicodeText);

                // The target row is selected first because AddReplaceRendering works on
                // SelectedTerm. Dropping on a row therefore also moves the selection to it.
                SelectedItemIndex = selectedItemIndex;
                // Only Ctrl held alone adds the text as an extra rendering. Any other modifier
                // state, including Ctrl+Shift, replaces the existing renderings.
                bool addInsteadOfReplace = ControlExtensions.PortableModifierKeys == Keys.Control;
                logic.AddReplaceRendering(SelectedTerm, addInsteadOfReplace, droppedStr);
            }
            catch (ArgumentException argEx)
            {
                // ArgumentException is treated as the rendering text being rejected, and its
                // message is shown to the user. Other exceptions are only written to the trace
                // log.
                Alert.Show(
                    NetLoc.Localizer.Str("BiblicalTermsGridControl_29", "Invalid rendering cannot be added: ") + argEx.Message,
                    NetLoc.Localizer.Str("BiblicalTermsGridControl_30", "Paratext"),
                    AlertButtons.OK,
                    AlertLevel.Error);
            }
            catch (Exception ex)
            {
                // This can happen if the data gets dropped on the grid but NOT over a row
                Trace.TraceWarning("Drag and drop failed: " + ex.Message);
            }
        }

        /// <summary>
        /// Drops from outside the grid are mapped from screen coordinates to a row. Drops that land
        /// outside a data row are ignored.
        /// </summary>
        protected override void OnDragDrop(DragEventArgs drgevent)
        {
            // If we dragged from here, we just return, as we did a different type of drag/drop explicitly.
            // That is, dragging from cell to rendering cell.
            if (dragFromMe)
            {
                return;
            }

            var dataObject = drgevent.Data;
            var cp = PointToClient(new Point(drgevent.X, drgevent.Y));
            var hti = HitTest(cp.X, cp.Y);
            if (hti.RowIndex < 0)
            {
                return;
            }

            DoDrop(dataObject, hti.RowIndex);
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Handler for normal changes
        /// </summary>
        private void UndoStack_Change(UndoRedoChange change)
        {
            // Undo and redo replace the selection with the rows that the change touched, so the
            // user sees what was undone or redone.
            ClearSelection();

            if (logic == null)
            {
                return;
            }

            // The change is assumed to be a MultiItemChange whose parts are RenderingChange items.
            // The cast throws for any other change type.
            foreach (var c in ((MultiItemChange)change).AllChanges.Cast<RenderingChange>())
            {
                if (c != null)
                {
                    // FindIndexOfItem can return an index outside the current rows, for example
                    // when the term is filtered out. Such items are skipped.
                    var index = logic.FindIndexOfItem(c.ChangedItemID);
                    if (index >= 0 && index < Rows.Count)
                    {
                        Rows[index].Selected = true;
                    }
                }
            }

            // The grid scrolls to the first selected row, so the changed terms are in view after
            // undo or redo.
            if (SelectedRows.Count > 0)
            {
                FirstDisplayedScrollingRowIndex = SelectedRows[0].Index;
            }
        }

        /// <summary>
        /// Simply raise the change stack modified event since the main form can't hook the model's event.
        /// There is not really anything else for this control to do.
        /// </summary>
        private void UndoStack_Modified()
        {
            // The event is raised even when nothing is subscribed, through the null-conditional
            // call, so it can safely be called from Setup's deferred callback.
            ChangeStackModified?.Invoke();
        }

        /// <summary>
        /// FormZoomer works out the new zoom from the key press and the current Zoom. Assigning
        /// Zoom lets the base class react, which includes reloading fonts through LoadFonts.
        /// </summary>
        private void BiblicalTermsGridControl_KeyDown(object sender, KeyEventArgs e)
        {
            Zoom = FormZoomer.KeyDown(e, Zoom);
        }

        /// <summary>
        /// Mouse-wheel zoom works the same way as keyboard zoom; FormZoomer decides when the wheel
        /// event changes the value.
        /// </summary>
        private void BiblicalTermsGridControl_MouseWheel(object sender, MouseEventArgs e)
        {
            Zoom = FormZoomer.MouseWheel(e, Zoom);
        }

        /// <summary>
        /// Retrieves the column index of the provided column type
        /// </summary>
        /// <param name="column">Column type</param>
        /// <returns>Index of the column</returns>
        private int GetColumnIndex(ColumnTypes column)
        {
            // additional gloss columns are skipped, since there can be more than one of them.
            foreach (DataGridViewColumn col in Columns)
            {
                // The first matching column by collection order is returned. AdditionalGlosses is
                // never matched, since several such columns can exist and one index could not
                // identify them.
                var columnInfo = (ColumnInfo)col.Tag;
                if (columnInfo.ColumnType == column && columnInfo.ColumnType != ColumnTypes.AdditionalGlosses)
                {
                    return col.Index;
                }
            }

            return -1;
        }

        /// <summary>
        /// Holds the open column menu, so that at most one is open. It is cleared when the menu
        /// closes.
        /// </summary>
        private PopupControl showingContextMenu;

        /// <summary>
        /// Builds the header context menu for the clicked column: zoom, move left and right past
        /// hidden columns, and hide for additional gloss columns. Any menu already open is closed
        /// first.
        /// </summary>
        private void ShowColumnMoveMenu(DataGridViewCellMouseEventArgs e, ColumnInfo columnInfo)
        {
            if (showingContextMenu != null)
            {
                showingContextMenu.Close();
                showingContextMenu = null;
            }

            // Moving works on DisplayIndex, the position on screen, not on Index, because earlier
            // moves change only display positions.
            var displayIndex = Columns[e.ColumnIndex].DisplayIndex;
            var prevDisplayIndex = FindPreviousDisplayIndex(displayIndex);
            var nextDisplayIndex = FindNextDisplayIndex(displayIndex);

            // Zoom is offered only for Renderings, Gloss, additional gloss and Lemma columns.
            // ColumnZoomProvider also handles Category, but the menu never shows zoom for it.
            var zMenu = new ZoomMenuItem
            {
                Text = NetLoc.Localizer.Str("BiblicalTermsGridControl_ZoomMenuItem", "Zoom"),
                Name = "zoom",
                Visible =
                    columnInfo.ColumnType == ColumnTypes.Renderings ||
                    columnInfo.ColumnType == ColumnTypes.Gloss ||
                    columnInfo.ColumnType == ColumnTypes.AdditionalGlosses ||
                    columnInfo.ColumnType == ColumnTypes.Lemma
            };

            var moveLeft = new ToolStripMenuItem(NetLoc.Localizer.Str("BiblicalTermsGridControl_MoveLeftMenuItem", "Move Left"));
            moveLeft.Name = "moveLeft";
            // Move Left is enabled when a visible column exists to the left.
            // FindPreviousDisplayIndex returns -1 at the left edge.
            moveLeft.Enabled = prevDisplayIndex >= 0;
            moveLeft.Click += (sender, args) =>
            {
                Columns[e.ColumnIndex].DisplayIndex = prevDisplayIndex;
            };

            var moveRight = new ToolStripMenuItem(NetLoc.Localizer.Str("BiblicalTermsGridControl_MoveRightMenuItem", "Move Right"));
            moveRight.Name = "moveRight";
            // The next visible index is always at least 1, so greater than zero separates a found
            // column from the not-found result.
            moveRight.Enabled = nextDisplayIndex > 0; // -1 when not found
            moveRight.Click += (sender, args) =>
            {
                Columns[e.ColumnIndex].DisplayIndex = nextDisplayIndex;
            };

            var hide = new ToolStripMenuItem(NetLoc.Localizer.Str("BiblicalTermsGridControl_HideMenuItem", "Hide"));
            hide.Name = "hide";
            // Only additional gloss columns can be hidden. Hiding removes the language from the
            // logic's list and deletes its column.
            hide.Visible = columnInfo.ColumnType == ColumnTypes.AdditionalGlosses;
            hide.Click += (sender, args) =>
            {
                var glosses = logic.AdditionalGlossLanguages.ToList();
                // The remaining languages are passed in their current order, so the other
                // additional gloss columns are kept and only the clicked language is dropped.
                logic.SetAdditionalGlossColumns(glosses.Where(gc => !gc.Equals(columnInfo.LanguageId)));

                // The column is removed by the index captured when the menu opened. This relies on
                // the column collection not changing while the menu is open.
                Columns.RemoveAt(e.ColumnIndex);
                logic.ReloadList();
            };

            showingContextMenu = ContextMegaMenu.Show(
                this,
                PointToClient(MousePosition),
                new ColumnZoomProvider(columnInfo),
                null,
                zMenu,
                moveLeft,
                moveRight,
                hide);

            // Clearing the field on close means the next right-click does not try to close a menu
            // that is already gone.
            showingContextMenu.Closed += (sender, args) => showingContextMenu = null;
        }

        /// <summary>
        /// Walks left from displayIndex until it finds a visible column, or returns -1 past the
        /// left edge. For example, from display 3 with display 2 hidden and display 1 visible it
        /// returns 1.
        /// </summary>
        private int FindPreviousDisplayIndex(int displayIndex)
        {
            DataGridViewColumn col;
            do
            {
                displayIndex--;
                if (displayIndex < 0)
                    return -1;

                col = FindColumnForDisplayIndex(displayIndex);
            } while (!col.Visible);

            return displayIndex;
        }

        /// <summary>
        /// Walks right from displayIndex until it finds a visible column, or returns -1 past the
        /// last column. For example, from display 5 with display 6 visible it returns 6.
        /// </summary>
        private int FindNextDisplayIndex(int displayIndex)
        {
            DataGridViewColumn col;
            do
            {
                displayIndex++;
                if (displayIndex >= Columns.Count)
                    return -1;

                col = FindColumnForDisplayIndex(displayIndex);
            } while (!col.Visible);

            return displayIndex;
        }

        /// <summary>
        /// Searches the collection for the column at a given display position. It throws if there
        /// is none, so callers pass only indexes within the column count.
        /// </summary>
        private DataGridViewColumn FindColumnForDisplayIndex(int displayIndex)
        {
            foreach (DataGridViewColumn col in Columns)
            {
                if (col.DisplayIndex == displayIndex)
                    return col;
            }

            throw new IndexOutOfRangeException("displayIndex was not found");
        }

        /// <summary>
        /// Finds the best index in the collection of columns of the BiblicalTermsGridControl.Columns to add a new gloss additonal
        /// </summary>
        /// <param name="newColumnHeaderText"></param>
        /// <returns></returns>
        private int FindBestIndexForNewGlossColumn(string newColumnHeaderText)
        {
            // The search covers the additional gloss columns placed between Gloss and Counts, by
            // collection index, and finds where a header sorts in case-insensitive ordinal order.
            var startAdditionalGlosses = uiGlossColumn.Index + 1;          // additional gloss columns start next to gloss column (E.g: column first Lemma, second gloss, third additional gloss)
            var endAdditionalGlosses = uiCountColumn.Index;

            for (int i = startAdditionalGlosses; i < endAdditionalGlosses; i++)
            {
                var isPreviousLanguage = string.Compare(Columns[i].HeaderText, newColumnHeaderText, StringComparison.OrdinalIgnoreCase) < 0;
                var nextExists = i + 1 < endAdditionalGlosses;
                var isNextLanguage = nextExists && string.Compare(Columns[i + 1].HeaderText, newColumnHeaderText, StringComparison.OrdinalIgnoreCase) > 0;

                // A header that sorts at or before the first existing additional column goes in
                // front of it.
                if (i == startAdditionalGlosses && !isPreviousLanguage)
                {
                    return i;
                }

                // A header that falls after column i and before column i+1 goes between them. For
                // example, with French at 6, Spanish at 7 and Counts at 8, "German" returns 7,
                // "Arabic" returns 6 and "Zulu" falls through to 8.
                if (isPreviousLanguage && isNextLanguage)
                {
                    return i + 1;
                }
            }

            // With no additional columns, or when the new header sorts last, the column goes just
            // before Counts.
            return endAdditionalGlosses;
        }

        /// <summary>
        /// Finds the column based on the columnInfo received as parameter
        /// </summary>
        /// <param name="columnInfo"></param>
        /// <returns>the column index</returns>
        private int FindColumnIndex(ColumnInfo columnInfo)
        {
            // Matches by ColumnInfo equality. For additional glosses the language id must match
            // too. Returns -1 when no column matches.
            foreach (DataGridViewColumn col in Columns)
            {
                if (columnInfo.Equals((ColumnInfo)col.Tag))
                {
                    return col.Index;
                }
            }

            return -1;
        }

        /// <summary>
        /// Get the column type.
        /// </summary>
        /// <param name="columnIndex">The column index</param>
        /// <returns>The column type</returns>
        private ColumnTypes GetColumnType(int columnIndex)
        {
            // Every column must carry a ColumnInfo tag, as set in InitializeNonDesigner and the
            // gloss-column setter, or this cast fails.
            var columnInfo = (ColumnInfo)Columns[columnIndex].Tag;
            return columnInfo.ColumnType;
        }

        /// <summary>
        /// Supplies the value shown in each cell of the virtual grid, based on the column's
        /// ColumnInfo type. Columns of other types get null.
        /// </summary>
        private object GetCellValue(int columnIndex, Term term)
        {
            if (term == null)
            {
                // A null term means the row and the logic's list are out of step, so it is
                // reported as an error instead of showing an empty cell.
                throw new Exception("term null");
            }

            var columnInfo = (ColumnInfo)Columns[columnIndex].Tag;
            switch (columnInfo.ColumnType)
            {
                case ColumnTypes.Note:

                    var commentThread = logic.GetNoteForTerm(term);
                    // One tag icon set is fetched per request, and the note state chooses which of
                    // its variants to show.
                    ITagIcon commentTag = TagIconManager.GetIcon(CommentTag.BiblicalTermTag.Icon, logic.ScrText);
                    if (commentThread != null)
                    {
                        // Resolved notes always show the resolved icon, whoever they are assigned
                        // to.
                        if (commentThread.Status == NoteStatus.Resolved)
                        {
                            return commentTag.ResolvedIcon;
                        }

                        // An open note is shown in colour when it is assigned to the current user,
                        // to "Team", or to nobody (an empty name). Notes assigned to anyone else
                        // are grayed.
                        if (commentThread.AssignedUser == logic.ScrText.User.Name || commentThread.AssignedUser == "Team" || commentThread.AssignedUser == "")
                        {
                            // default icon
                            return commentTag.ColorIcon;
                        }

                        return commentTag.GrayedIcon;
                    }

                    // A term without a note shows the hollow icon, the target for creating a note
                    // by double-click.
                    return commentTag.HollowIcon;
                case ColumnTypes.MyTerms:
                    if (!logic.IsProjectTerm(term))
                        return emptyStar;
                    return filledStar;
                case ColumnTypes.Lemma:
                    return logic.GetLemma(term);
                case ColumnTypes.Counts:
                    RenderingCounts counts = logic.GetCountsFor(term);
                    // The format puts Handled in {0}, Total in {1} and the percentage in {2}. For
                    // example, with 3 of 4 handled it shows "3/4", or "75% (3/4)" in percentage
                    // mode.
                    string format = logic.ShowCountPercentage ? "{2}% ({0}/{1})" : "{0}/{1}";
                    // Integer division truncates (2 of 3 gives 66), and a zero total gives 0%
                    // instead of dividing by zero.
                    int percent = counts.Total > 0 ? (counts.Handled * 100) / counts.Total : 0;
                    return string.Format(format, counts.Handled, counts.Total, percent);
                case ColumnTypes.Status:
                    TermRendering rendering = logic.Renderings.GetRendering(term.Id);
                    // The Found image uses the same status as the Found tooltip: a question mark
                    // for all found by guessed renderings, a check for all found, a check with an
                    // X when missing ones were denied, and the orange placeholder otherwise.
                    switch (logic.GetCountsFor(term).Status)
                    {
                        case BiblicalTermStatus.AllFound:
                            if (rendering.Guess)
                                return questionMark;
                            else
                                return checkMark;

                        case BiblicalTermStatus.AllFoundOrDenied:
                            return checkMarkX;

                        default:
                            return empty;
                    }

                case ColumnTypes.Category:
                    return logic.GetCategory(term);

                case ColumnTypes.Domain:
                    return term.SemanticDomain;

                case ColumnTypes.Gloss:
                    return logic.GetGloss(term);

                case ColumnTypes.AdditionalGlosses:
                    return logic.GetAdditionalGlossesFromMarble(term, columnInfo.LanguageId);

                case ColumnTypes.Renderings:
                    TermRendering tr = logic.Renderings.GetRendering(term.Id);
                    if (tr.HasRenderingsDefined)
                    {
                        // Renderings are joined with the four-space delimiter. DoDragDrop relies
                        // on this delimiter to cut out the single rendering under the mouse.
                        return string.Join(termRenderingDelimiter, tr.RenderingsEntries);
                    }
                    else if (logic.ProjSettingsBiblicalTerms.GetIfPresent(term.Id) != null && !disabledDisplay)
                    {
                        // The double-click prompt appears only for terms in the project's settings
                        // list while editing is allowed. Before localization it falls back to an
                        // empty string.
                        return noRenderingsStr ?? "";
                    }
                    else
                    {
                        return "";
                    }
                default:
                    return null;
            }
        }

        /// <summary>
        /// Creates a tooltip to show all the occurrences of the rendering in the project
        /// </summary>
        /// <param name="biblicalTerm">The term</param>
        /// <param name="termRendering">The rendering</param>
        /// <returns>The tooltip to display</returns>
        private string CreateRenderingOccurrencesTooltip(Term biblicalTerm, TermRendering termRendering)
        {
            // Builds one line per rendering that has matches: the rendering, its total count and,
            // where needed, each matched form with its count. matchesCount is the number of
            // matches actually gathered.
            var sb = new StringBuilder();
            // The search stops at maxToolTipReferences. That cap keeps single-click tooltips fast.
            var occurrences = logic.GetAllRenderingMatches(biblicalTerm, termRendering, maxToolTipReferences, out var actualMatchesCount);

            // Embedding and reset marks keep the counts in place for RTL languages.
            string delimiter = logic.ScrText.Language.RightToLeft ? '\x202B'.ToString() : "";
            string reset = logic.ScrText.Language.RightToLeft ? '\x202C'.ToString() : "";
            foreach (var matchesForRendering in occurrences)
            {
                if (matchesForRendering.Value.Count == 0)
                {
                    continue;
                }

                // only one match and is named the same as the rendering
                //  otherwise, add the rendering name and the inflected forms listed with how many times it shows up
                sb.Append(matchesForRendering.Key);
                // The total for a rendering is the sum of its per-form counts. For example, "lord"
                // matched as "lords" 5 times and "lord" 2 times gives 7.
                int sortCount = matchesForRendering.Value.Sum(m => m.Value);

                sb.AppendFormat("{0}({1}){2}", delimiter, sortCount, reset);

                // When the only matched form is the rendering itself, just the total is shown,
                // such as "lord(3)". Otherwise the forms follow, most frequent first, giving
                // "lord(7): lords(5), lord(2)".
                if (matchesForRendering.Value.Count == 1 && matchesForRendering.Value.ContainsKey(matchesForRendering.Key))
                {
                    sb.Append("\n");
                }
                else
                {
                    sb.AppendFormat("{0}: {1}", delimiter, reset);
                    bool first = true;
                    // Ordering by negated count lists forms in descending frequency without a
                    // separate descending sort. Forms with equal counts keep their original order.
                    foreach (var inflectionForMatch in matchesForRendering.Value.OrderBy(m => -m.Value))
                    {
                        if (!first)
                        {
                            sb.Append(", ");
                        }

                        first = false;
                        sb.Append(inflectionForMatch.Key);
                        sb.Append(delimiter);
                        sb.Append("(" + inflectionForMatch.Value.ToString() + ")");
                        sb.Append(reset);
                    }

                    sb.Append("\n");
                }
            }

            // An empty builder means every rendering had zero matches, so a single "no matches"
            // line is shown.
            if (sb.Length == 0)
            {
                sb.Append(NetLoc.Localizer.Str("BiblicalTermsGridControl_31", "No matches found\n"));
            }

            // The guess notice is inserted at the front after the list is built, so it comes
            // before the counts.
            if (termRendering.Guess)
            {
                sb.Insert(0, NetLoc.Localizer.Str("BiblicalTermsGridControl_32", "Rendering guessed by Paratext: "));
            }

            // Reaching exactly the cap is taken to mean the search was cut short, so the note
            // saying the results are partial is added.
            if (actualMatchesCount == maxToolTipReferences)
            {
                sb.AppendFormat(NetLoc.Localizer.Str("BiblicalTermsGridControl_33", "\nResults based on first {0} verse references"), maxToolTipReferences);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Check the terms selected for missing renderings or glossary entries.
        /// </summary>
        /// <param name="terms">Terms to check. Only terms with renderings and glossary entries will remain.</param>
        /// <returns>True if all terms lack renderings or glossary entries, so no occurrences will be marked.</returns>
        private bool ShowTermsMissingInformation(List<Term> terms)
        {
            // Splits the terms into those that have both a glossary entry and renderings and those
            // missing either one. It warns the user and prunes the caller's list as needed.
            var termsMissingRendering = new List<Term>();
            var termsWithRendering = new List<Term>();
            int missingCount;

            foreach (Term term in terms)
            {
                if (string.IsNullOrEmpty(logic.Renderings.GetRendering(term.Id).Glossary) || !logic.Renderings.GetRendering(term.Id).HasRenderingsDefined)
                {
                    termsMissingRendering.Add(term);
                }
                else
                {
                    termsWithRendering.Add(term);
                }
            }

            missingCount = termsMissingRendering.Count;
            // When every term is missing something, a warning is shown and true is returned. An
            // empty list also takes this path, since zero missing equals zero terms.
            if (missingCount == terms.Count)
            {
                Alert.Show(NetLoc.Localizer.Str("BiblicalTermsGridControl_34", "None of the selected terms have both a rendering and a glossary entry.\n\nNo occurrences in text will be linked to a glossary entry."),
                    NetLoc.Localizer.Str("BiblicalTermsGridControl_35", "Paratext"), AlertButtons.OK, AlertLevel.Warning);
                return true;
            }

            if (missingCount > 0)
            {
                string errorMessage = NetLoc.Localizer.Str("BiblicalTermsGridControl_36",
                    "The following terms are missing either renderings or glossary entries. They will not be linked.\n{0}");
                // At most ten missing terms are listed, and "..." is added when there are more.
                // For example, 12 missing terms show ten lines and then an ellipsis.
                string termString = string.Join("\n", termsMissingRendering.Take(10).Select(FormatMissingTerm));
                if (missingCount > 10)
                {
                    termString += "\n...\n";
                }

                Alert.Show(string.Format(errorMessage, termString), NetLoc.Localizer.Str("BiblicalTermsGridControl_37", "Paratext"),
                    AlertButtons.OK, AlertLevel.Information);

                // The caller's list is rewritten in place to hold only the usable terms.
                // MarkSelectedGlossaryOccurrences then works with this smaller list.
                terms.Clear();
                terms.AddRange(termsWithRendering);
            }

            return false;
        }

        /// <summary>
        /// Formats a term for the missing-information message as its id, followed by " - " and its
        /// first rendering when one exists.
        /// </summary>
        private string FormatMissingTerm(Term term)
        {
            TermRendering rendering = logic.Renderings.GetRendering(term.Id);
            string firstRendering = rendering.RenderingsEntries.FirstOrDefault();
            if (firstRendering != null)
            {
                return $"{term.Id} - {firstRendering}";
            }

            return $"{term.Id}";
        }

        /// <summary>
        /// Once we know where in a term gloss/renderings the drag begins, go with it.
        /// Find the right term, and DIY.
        /// </summary>
        /// <param name="mouseLocation">The mouse down location from the event handler</param>
        /// <param name="selectedRowIndex">The selected row.</param>
        private void DoDragDrop(Point mouseLocation, int selectedRowIndex)
        {
            // Enter edit mode so the text box can locate the clicked rendering
            BeginEdit(false);
            // Edit mode is needed for the TextBox, which maps the mouse position to a character.
            // If the grid does not enter edit mode, nothing is dragged and only EndEdit runs.
            if (EditingControl is TextBox textBox && IsCurrentCellInEditMode)
            {
                // The TextBox is made read-only so keystrokes during the drag cannot change the
                // rendering text.
                textBox.ReadOnly = true; // no typing allowed while dragging

                textBox.Select(0, 0);

                // Find the inflection the user clicked on, starting from the left
                string allRenderings = textBox.Text;
                // The boundaries are the nearest delimiters before and after the clicked
                // character. For example, in "abc    def    gh" a click at index 8 finds the
                // delimiter at 3, so the rendering starts at 7, and the next delimiter at 10 gives
                // length 3, which is "def".
                int startOfInflections = textBox.GetCharIndexFromPosition(mouseLocation);
                startOfInflections = allRenderings.LastIndexOf(termRenderingDelimiter, startOfInflections, StringComparison.Ordinal);
                // With no delimiter before the click, the rendering starts at 0. With none after
                // it, the rendering runs to the end of the text.
                startOfInflections = startOfInflections >= 0 ? startOfInflections + termRenderingDelimiter.Length : 0;

                int lengthOfInflections = allRenderings.IndexOf(termRenderingDelimiter, startOfInflections, StringComparison.Ordinal);
                lengthOfInflections = lengthOfInflections >= 0 ? lengthOfInflections - startOfInflections : allRenderings.Length - startOfInflections;

                // The row is deselected while dragging so the drag carries only this rendering,
                // not the whole selection.
                Rows[selectedRowIndex].Selected = false; // Don't drag off the whole selection, just this one rendering
                textBox.Select(startOfInflections, lengthOfInflections);
                // dragFromMe makes OnDragEnter and OnDragDrop refuse this drag if it comes back
                // over the grid, so a rendering is not dropped onto its own source.
                dragFromMe = true;
                try
                {
                    // DoDragDrop blocks until the drop completes or is cancelled. The finally
                    // block always resets the flag and reselects the row if it still exists.
                    DoDragDrop(allRenderings.Substring(startOfInflections, lengthOfInflections).Trim(), DragDropEffects.Copy);
                }
                finally
                {
                    dragFromMe = false;
                    if (selectedRowIndex < Rows.Count)
                    {
                        Rows[selectedRowIndex].Selected = true; // Restore
                    }
                }
            }

            // OK, done dragging. Get out.
            EndEdit();
        }

        /// <summary>
        /// Connects the zoom menu to the stored zoom factor of one column type. The getter reads
        /// that column's factor, and the setter writes it and saves all factors at once.
        /// </summary>
        private sealed class ColumnZoomProvider : IZoomable
        {
            private readonly ColumnInfo columnInfo;

            public ColumnZoomProvider(ColumnInfo columnInfo)
            {
                this.columnInfo = columnInfo;
            }

            public double Zoom
            {
                get
                {
                    switch (columnInfo.ColumnType)
                    {
                        case ColumnTypes.Category:
                            return BiblicalTermsAccess.ZoomFactors.CategoryFactor;
                        case ColumnTypes.Lemma:
                            return BiblicalTermsAccess.ZoomFactors.LemmaFactor;
                        case ColumnTypes.Renderings:
                            return BiblicalTermsAccess.ZoomFactors.RenderingFactor;
                        case ColumnTypes.Gloss:
                            return BiblicalTermsAccess.ZoomFactors.GlossFactor;
                        case ColumnTypes.AdditionalGlosses:
                            return BiblicalTermsAccess.ZoomFactors.GetAdditionalGlossFactor(columnInfo.LanguageId.Id);
                        default:
                            // Column types without their own factor report 1.0, and setting their
                            // zoom changes no factor.
                            return 1.0;
                    }
                }
                set
                {
                    var zoom = (float)value;
                    switch (columnInfo.ColumnType)
                    {
                        case ColumnTypes.Category:
                            BiblicalTermsAccess.ZoomFactors.CategoryFactor = zoom;
                            break;
                        case ColumnTypes.Lemma:
                            BiblicalTermsAccess.ZoomFactors.LemmaFactor = zoom;
                            break;
                        case ColumnTypes.Renderings:
                            BiblicalTermsAccess.ZoomFactors.RenderingFactor = zoom;
                            break;
                        case ColumnTypes.Gloss:
                            BiblicalTermsAccess.ZoomFactors.GlossFactor = zoom;
                            break;
                        case ColumnTypes.AdditionalGlosses:
                            BiblicalTermsAccess.ZoomFactors.SetAdditionalGlossFactor(columnInfo.LanguageId.Id, zoom);
                            break;
                    }

                    // The factors are saved on every change, including types without a factor, so
                    // a zoom choice is kept without a separate save step.
                    BiblicalTermsAccess.ZoomFactors.Save();
                }
            }
        }
        #endregion
    }
}
