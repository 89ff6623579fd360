/*
 * Runs a step-by-step dialog that settles conflicting book names between the \toc markers in a
 * project's books and the book names kept in its settings. The form builds one
 * SyncTocMarkersControl per inconsistency type and shows one at a time, with Previous and Next
 * moving between them. On the last page Next becomes OK, which pulls every control's view state,
 * writes each selected name back to the book text, the settings, or both, and closes the form.
 * TocMarkerSink is the parser sink that UpdateTocMarkerInText uses to find the matching \toc
 * paragraph before the introduction or the first chapter.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using NetLoc;
using Paratext.Base;
using Paratext.Base.Themes;
using Paratext.Data;
using ProjectSettingsAccess = Paratext.Data.ProjectSettingsAccess;
using PtxUtils;
using SIL.Scripture;

namespace Paratext.Checking.Reference
{
    /// <summary>
    /// This form will be used to sync the Toc lines in the books with the usfm or settings target.
    /// </summary>
    public class SyncTocMarkersForm : Form
    {
        protected readonly ScrText scrText;
        /// <summary>
        /// Index into tocMarkersSyncCtrls of the control currently placed in the layout panel; only
        /// UpdateStatus changes it.
        /// </summary>
        private int ctrlIndex;
        /// <summary>
        /// One control per inconsistency type, in the order the constructor received the types; the
        /// navigation buttons walk this list.
        /// </summary>
        protected readonly List<SyncTocMarkersControl> tocMarkersSyncCtrls = new List<SyncTocMarkersControl>();
        private readonly Data.Users.ProjectPermissionManager manager;
        /// <summary>
        /// Set once names have been written, so the closing handler does not offer to save them a
        /// second time.
        /// </summary>
        private bool haveSyncedBooks;
        /// <summary>
        /// Set after the first transliteration warning, so the user sees that alert at most once
        /// per form.
        /// </summary>
        private bool warnedCannotUpdateBooks;

        private IContainer components;
        private TableLayoutPanel tableLayoutPanel1;
        private Button btnNext;
        private Button btnPrev;
        private ToolTip toolTip;
        private ThemeExtender theme;
        private Button btnCancel;

        private SyncTocMarkersForm()
        {
            InitializeComponent();

            ParatextLocalizer.Ctrl(this);
        }

        /// <summary>
        /// inconsistentBookTypes must yield at least one type, because UpdateStatus(0) indexes the
        /// first control straight away.
        /// </summary>
        public SyncTocMarkersForm(ScrText scrText, IEnumerable<InconsistentBookNameTypes> inconsistentBookTypes):
            this()
        {
            this.scrText = scrText;
            this.manager = scrText.Permissions;

            foreach (InconsistentBookNameTypes type in inconsistentBookTypes)
            {
                SyncTocMarkersControl sourceCtrl = new SyncTocMarkersControl(scrText, type);
                sourceCtrl.HandleStatusChange += Ctrl_HandleStatusChange;
                tocMarkersSyncCtrls.Add(sourceCtrl);
            }

            ctrlIndex = 0;
            // An increment of 0 adds the first control without removing anything, since the panel
            // holds no control yet.
            UpdateStatus(0);
        }

        /// <summary>
        /// Raised by a control when its state changes, so Next can become enabled as soon as a book
        /// name is selected.
        /// </summary>
        private void Ctrl_HandleStatusChange()
        {
            UpdateEnabledStates();
        }

        private void btnPrev_Click(object sender, EventArgs e)
        {
            UpdateStatus(-1);
        }

        private void btnNext_Click(object sender, EventArgs e)
        {
            // On the last page this button reads OK, so it commits all changes instead of moving
            // forward.
            if (ctrlIndex == tocMarkersSyncCtrls.Count - 1)
                SyncBookNames();
            else
                UpdateStatus(1);
        }

        private void SyncBookNames()
        {
            // Every control, not just the visible one, copies its on-screen choices into its book
            // list before anything is written.
            foreach (var tocMarkersSyncCtrl in tocMarkersSyncCtrls)
            {
                tocMarkersSyncCtrl.UpdateInconsistentBooksFromView();
            }

            UpdateBookNames();
            haveSyncedBooks = true;
            DialogResult = DialogResult.OK;
            Close();
        }

        private void SyncTocMarkersForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Also runs after Cancel and the title-bar close. The prompt appears only if some book
            // has a selection that has not yet been written.
            if (BookNamesSelected && !haveSyncedBooks)
            {
                string extraInfo = Localizer.Str("SyncTocMarkersForm_1", "Would you like to save the changes that you have made to book names?");
                if (Alert.Show(this, extraInfo, Localizer.Str("SyncTocMarkersForm_2", "Paratext"), AlertButtons.YesNo, AlertLevel.Warning) == AlertResult.Yes)
                    SyncBookNames();
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Moves by viewIncrement (-1, 0 or 1) and refreshes the page. With three controls at index
        /// 1, Prev reads "Previous (marker of control 0)" and Next reads "Next (marker of control
        /// 2)"; at index 2 Next reads "OK".
        /// </summary>
        private void UpdateStatus(int viewIncrement)
        {
            // The outgoing control is taken out of cell (0,0) before the index changes, so the
            // panel holds only one page at a time.
            if (viewIncrement != 0)
                tableLayoutPanel1.Controls.Remove(tocMarkersSyncCtrls[ctrlIndex]);

            ctrlIndex += viewIncrement;

            UpdateEnabledStates();
            AddHtmlView(tocMarkersSyncCtrls[ctrlIndex]);

            Text = string.Format(Localizer.Str("SyncTocMarkersForm_3", "Scripture Reference conflicts: {0}"), tocMarkersSyncCtrls[ctrlIndex].MarkerName);
            btnPrev.Text = (ctrlIndex == 0) ? Localizer.Str("SyncTocMarkersForm_4", "Previous") : string.Format(Localizer.Str("SyncTocMarkersForm_5", "Previous ({0})"), tocMarkersSyncCtrls[ctrlIndex - 1].MarkerName);
            btnNext.Text = (ctrlIndex == tocMarkersSyncCtrls.Count - 1) ? Localizer.Str("SyncTocMarkersForm_6", "OK") : string.Format(Localizer.Str("SyncTocMarkersForm_7", "Next ({0})"), tocMarkersSyncCtrls[ctrlIndex + 1].MarkerName);
        }

        private void UpdateEnabledStates()
        {
            btnPrev.Enabled = ctrlIndex > 0;
            // Previous is hidden entirely when there is only one page.
            btnPrev.Visible = tocMarkersSyncCtrls.Count > 1;
            // Next is always enabled before the last page; on the last page, where it acts as OK,
            // it needs at least one selected book name.
            btnNext.Enabled = ctrlIndex < tocMarkersSyncCtrls.Count - 1 || BookNamesSelected;
        }

        /// <summary>
        /// Places the control in the top row spanning all three columns and anchors it on every
        /// side, so it resizes with the form above the button row.
        /// </summary>
        private void AddHtmlView(SyncTocMarkersControl ctrl)
        {
            tableLayoutPanel1.Controls.Add(ctrl, 0, 0);

            ctrl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            tableLayoutPanel1.SetColumnSpan(ctrl, 3);

            ctrl.Location = new System.Drawing.Point(4, 4);

            ctrl.TabIndex = 2;
        }

        private bool BookNamesSelected
        {
            get
            {
                // True if any book in any control, visible or not, has a chosen name.
                return tocMarkersSyncCtrls.Any(ctrl => ctrl.BookList.Any(b => b.HasSelection));
            }
        }

        /// <summary>
        /// Maps each of the six \toc inconsistency types to the matching book-name source; any
        /// other value throws ArgumentException.
        /// </summary>
        public static ProjectSettingsAccess.BookNameSource GetSourceFromInconsistencyType(InconsistentBookNameTypes type)
        {
            switch (type)
            {
                    case InconsistentBookNameTypes.tocLong:
                        return ProjectSettingsAccess.BookNameSource.toc1_tocBook;
                    case InconsistentBookNameTypes.tocLongAbbrev:
                        return ProjectSettingsAccess.BookNameSource.toc1a_tocBook;
                    case InconsistentBookNameTypes.tocShort:
                        return ProjectSettingsAccess.BookNameSource.toc2_tocBook;
                    case InconsistentBookNameTypes.tocShortAbbrev:
                        return ProjectSettingsAccess.BookNameSource.toc2a_tocBook;
                    case InconsistentBookNameTypes.tocAbbrev:
                        return ProjectSettingsAccess.BookNameSource.toc3_tocBook;
                    case InconsistentBookNameTypes.tocAbbrevAbbrev:
                        return ProjectSettingsAccess.BookNameSource.toc3a_tocBook;
                    default:
                        throw new ArgumentException("Should not attempt to get BookNameSource when there isn't an inconsistency");
            }
        }

        /// <summary>
        /// Rewrites the book's matching \toc text with the selected name and returns false when the
        /// book could not be changed. Transliteration projects are refused, with one warning shown
        /// and false returned on every call.
        /// </summary>
        private bool UpdateTocMarkerInText(SyncTocMarkersControl.InconsistentBookInfo bookInfo, InconsistentBookNameTypes inconsistencyType)
        {
            if (scrText.Settings.TranslationInfo.Type == ProjectType.TransliterationWithEncoder)
            {
                if (warnedCannotUpdateBooks)
                    return false;

                var caption = Localizer.Str("SynTocMarkersForm_CannotUpdateCaption", "Cannot update \\toc markers in {0}");
                caption = string.Format(caption, scrText.Name);

                var msg = Localizer.Str("SynTocMarkersForm_CannotUpdateMsg", "Project {0} is a {1} project and the \\toc markers in the books cannot be updated.");
                msg = string.Format(msg, scrText.Name, ProjectType.TransliterationWithEncoder.LocalizedString());
                Alert.Show(this, msg, caption, AlertButtons.OK, AlertLevel.Warning);
                warnedCannotUpdateBooks = true;
                return false;
            }

            int bookNum = Canon.BookIdToNumber(bookInfo.bookId);
            bool success = true;

            scrText.Permissions.RunWithEditPermision(bookNum, () =>
            {
                WriteLock writeLock = scrText.ObtainLock(bookNum);
                // A missing lock or a read-only book leaves the text untouched; any lock that was
                // obtained is released first.
                if ((writeLock == null) || !scrText.Writable(bookNum))
                {
                    if (writeLock != null)
                        writeLock.Release();
                    success = false;
                    return;
                }

                // Chapter 1, verse 0 is the reference whose tokens hold the \toc markers that come
                // before the first chapter.
                VerseRef tocRef = new VerseRef(bookNum, 1, 0, scrText.Settings.Versification);
                List<UsfmToken> tokens = scrText.Parser.GetUsfmTokens(tocRef);
                bool changedBook = false;
                // The sink watches only the source that matches this inconsistency type, so other
                // \toc markers in the header are left alone.
                TocMarkerSink sink = new TocMarkerSink(new List<ProjectSettingsAccess.BookNameSource> { GetSourceFromInconsistencyType(inconsistencyType) });

                var state = new UsfmParserState(scrText, scrText.ScrStylesheet(bookNum), tocRef);
                UsfmParser parser = new UsfmParser(scrText, scrText.ScrStylesheet(bookNum), tokens, state, sink, false);

                // Parsing stops at the first introduction marker or chapter, when the sink reports
                // SearchComplete.
                while (parser.ProcessToken())
                {
                    if (sink.SearchComplete)
                        break;

                    if (sink.TocFound)
                    {
                        // The token right after the matched marker is taken as its text and
                        // replaced with the new name plus a trailing space. TocFound is then
                        // cleared so that match is written only once.
                        tokens[parser.Index + 1].Text = bookInfo.SelectedBookName + " ";
                        sink.TocFound = false;
                        changedBook = true;
                    }
                }

                // The book is saved only if a marker was rewritten; the lock is released with
                // notification in either case.
                if (changedBook)
                    scrText.PutText(bookNum, 1, true, UsfmToken.NormalizeTokenUsfm(tokens, scrText, false), writeLock);
                writeLock.ReleaseAndNotify(null);
            });
            return success;
        }

        /// <summary>
        /// Applies each selected name according to its source. Settings means the settings value
        /// wins, so the book text is updated. Usfm means the text wins, so the settings are
        /// updated. Other updates both.
        /// </summary>
        protected void UpdateBookNames()
        {
            bool shouldSaveBookNames = false;
            HandleUncommittedChangesFromLastView();
            foreach (var tocMarkerSyncCtrl in tocMarkersSyncCtrls)
            {
                foreach (var bookInfo in tocMarkerSyncCtrl.BookList)
                {
                    if (bookInfo.HasSelection)
                    {
                        if (bookInfo.Source == SelectedNameSource.Other || bookInfo.Source == SelectedNameSource.Settings)
                            UpdateTocMarkerInText(bookInfo, tocMarkerSyncCtrl.Type);

                        if (bookInfo.Source == SelectedNameSource.Other || bookInfo.Source == SelectedNameSource.Usfm)
                        {
                            int bookNum = Canon.BookIdToNumber(bookInfo.bookId);
                            scrText.BookNames.SetName(bookNum, bookInfo.SelectedBookName, GetSourceFromInconsistencyType(tocMarkerSyncCtrl.Type));
                            shouldSaveBookNames = true;
                        }
                    }
                }

                // The flag is not reset between controls, so once a name has been set the book
                // names are saved after that control and after each later one.
                if (shouldSaveBookNames)
                    scrText.BookNames.Save();
            }
        }

        /// <summary>
        /// Copies the visible control's edits into its book list; subclasses can override this
        /// step.
        /// </summary>
        protected virtual void HandleUncommittedChangesFromLastView()
        {
            tocMarkersSyncCtrls[ctrlIndex].UpdateInconsistentBooksFromView();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out a three-column, two-row panel. The first column and the first row take the
        /// spare space for the current page, and the buttons sit in the bottom row. The placeholder
        /// title is replaced by UpdateStatus.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.btnNext = new Button();
            this.btnPrev = new Button();
            this.toolTip = new ToolTip(this.components);
            this.btnCancel = new Button();
            this.theme = new ThemeExtender();
            this.tableLayoutPanel1.SuspendLayout();
            ((ISupportInitialize)this.theme).BeginInit();
            this.SuspendLayout();
            //
            // tableLayoutPanel1
            //
            this.tableLayoutPanel1.ColumnCount = 3;
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.btnNext, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.btnPrev, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.btnCancel, 2, 1);
            this.tableLayoutPanel1.Dock = DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.MinimumSize = new System.Drawing.Size(547, 334);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.Padding = new Padding(1);
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(628, 396);
            this.tableLayoutPanel1.TabIndex = 0;
            this.theme.SetThemeForeColor(this.tableLayoutPanel1, "text_normal");
            //
            // btnNext
            //
            this.btnNext.Anchor = AnchorStyles.Right;
            this.btnNext.AutoSize = true;
            this.btnNext.Location = new System.Drawing.Point(468, 369);
            this.btnNext.Name = "btnNext";
            this.btnNext.Size = new System.Drawing.Size(75, 23);
            this.btnNext.TabIndex = 0;
            this.btnNext.Text = "Next";
            this.theme.SetThemeForeColor(this.btnNext, "text_normal");
            this.btnNext.UseVisualStyleBackColor = true;
            this.btnNext.Click += new EventHandler(this.btnNext_Click);
            //
            // btnPrev
            //
            this.btnPrev.Anchor = AnchorStyles.Right;
            this.btnPrev.AutoSize = true;
            this.btnPrev.Location = new System.Drawing.Point(387, 369);
            this.btnPrev.Name = "btnPrev";
            this.btnPrev.Size = new System.Drawing.Size(75, 23);
            this.btnPrev.TabIndex = 1;
            this.btnPrev.Text = "Previous";
            this.theme.SetThemeForeColor(this.btnPrev, "text_normal");
            this.btnPrev.UseVisualStyleBackColor = true;
            this.btnPrev.Click += new EventHandler(this.btnPrev_Click);
            //
            // btnCancel
            //
            this.btnCancel.Location = new System.Drawing.Point(549, 369);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Cancel";
            this.theme.SetThemeForeColor(this.btnCancel, "text_normal");
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
            //
            // SyncTocMarkersForm
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(628, 396);
            this.Controls.Add(this.tableLayoutPanel1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(564, 370);
            this.Name = "SyncTocMarkersForm";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Replace me! (Don't localize)";
            this.FormClosing += new FormClosingEventHandler(this.SyncTocMarkersForm_FormClosing);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            ((ISupportInitialize)this.theme).EndInit();
            this.ResumeLayout(false);
        }
    }

    /// <summary>
    /// Parser sink that reports when a paragraph marker for one of the listed book-name sources is
    /// reached, and stops the search at the first introduction marker or chapter.
    /// </summary>
    internal sealed class TocMarkerSink : UsfmParserSink
    {
        public TocMarkerSink(List<ProjectSettingsAccess.BookNameSource> sourceList)
        {
            this.sourceList = sourceList;
        }

        /// <summary>
        /// Once true it stays true; the caller breaks out of its parsing loop on it.
        /// </summary>
        public bool SearchComplete { get; private set; }

        /// <summary>
        /// Set by a matching \toc marker; the caller clears it after using the match. Any non-\toc
        /// paragraph marker also clears it.
        /// </summary>
        public bool TocFound { get; set; }

        /// <summary>
        /// Null unless the last text came right after a matching \toc marker; otherwise it tells
        /// whether that text was blank or whitespace.
        /// </summary>
        public bool? TocEmpty { get; set; }

        private bool PreviousMarkerToc { get; set; }

        private readonly List<ProjectSettingsAccess.BookNameSource> sourceList;

        /// <summary>
        /// Every paragraph start is checked against the six \toc markers.
        /// </summary>
        public override void StartPara(UsfmParserState state, string marker, bool unknown, NamedAttribute[] namedAttributes)
        {
            MarkerMatchesSource(marker);
        }

        public override void Text(UsfmParserState state, string text)
        {
            TocEmpty = null;

            if (PreviousMarkerToc)
                TocEmpty = string.IsNullOrWhiteSpace(text);
        }

        public override void GotMarker(UsfmParserState state, string marker)
        {
            if (IsIntroTextMarker(marker))
                SearchComplete = true;
        }

        public override void Chapter(UsfmParserState state, string number, string marker, string altNumber, string pubNumber)
        {
            SearchComplete = true;
        }

        /// <summary>
        /// A \toc marker whose source is not in the list leaves TocFound as it was. For example,
        /// with only toc2_tocBook listed, "\toc1" changes nothing and "\toc2" sets TocFound.
        /// </summary>
        void MarkerMatchesSource(string markerStr)
        {
            PreviousMarkerToc = false;

            switch (markerStr)
            {
                case "toc3":
                    UpdateMatchStatus (ProjectSettingsAccess.BookNameSource.toc3_tocBook);
                    return;

                case "toc2":
                    UpdateMatchStatus (ProjectSettingsAccess.BookNameSource.toc2_tocBook);
                    return;

                case "toc1":
                    UpdateMatchStatus(ProjectSettingsAccess.BookNameSource.toc1_tocBook);
                    return;

                case "toc3a":
                    UpdateMatchStatus (ProjectSettingsAccess.BookNameSource.toc3a_tocBook);
                    return;

                case "toc2a":
                    UpdateMatchStatus (ProjectSettingsAccess.BookNameSource.toc2a_tocBook);
                    return;

                case "toc1a":
                    UpdateMatchStatus (ProjectSettingsAccess.BookNameSource.toc1a_tocBook);
                    return;

                default:
                    TocFound = false;
                    return;
            }
        }

        /// <summary>
        /// Any of these introduction markers shows that the header block containing the \toc lines
        /// is over.
        /// </summary>
        private bool IsIntroTextMarker(string marker)
        {
            return marker == "iex" || marker == "ib" || marker == "ie" || marker == "im" ||
                marker == "imq" || marker == "imi" || marker == "ipi" || marker == "imt" || marker == "imte" ||
                marker == "io" || marker == "ior" || marker == "iot" || marker == "ip" || marker == "iq" ||
                marker == "ipq" || marker == "iqt" || marker == "ipr" || marker == "is";
        }

        private void UpdateMatchStatus(ProjectSettingsAccess.BookNameSource source)
        {
            if (sourceList.Contains(source))
            {
                TocFound = true;
                PreviousMarkerToc = true;
            }
        }
    }
}
