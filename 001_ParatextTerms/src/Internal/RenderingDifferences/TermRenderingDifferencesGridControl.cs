using System;
using System.Drawing;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using SIL.Extensions;
using NetLoc;
using Paratext.Base.Keyboarding;
using Paratext.Data;
using Paratext.Data.Terms;
using static Paratext.Data.Terms.TermLocalizations;
using Paratext.Terms.Internal.UI;

namespace Paratext.Terms.Internal.RenderingDifferences
{
    /// <summary>
    /// Virtual-mode grid over the rendering change history; cell values are fetched from the logic
    /// by row index, so row order always follows the logic's sort.
    /// </summary>
    internal class TermRenderingDifferencesGridControl : BiblicalTermsGridControlBase<TermRenderingDifferencesControlLogic, GridRenderingChange>
    {
        #region Constants

        /// <summary>
        /// These indexes must match both the order passed to Columns.AddRange and the
        /// RenderingDifferences ColumnTypes enum, because column type and index are converted by a
        /// plain cast.
        /// </summary>
        private const int colDateIndex = 0;
        private const int colUserIndex = 1;
        private const int colTermIdIndex = 2;
        private const int colGlossIndex = 3;
        private const int colRenderingIndex = 4;
        private const int colDescriptionIndex = 5;

        /// <summary>
        /// Diffs whose gap in the new text is shorter than this are merged under one pair of
        /// markers; with a gap of 2 characters the two diffs share a single "-&gt;" and "&lt;-".
        /// </summary>
        const int minDiffDistance = 3;

        #endregion

        #region Member data

        private DataGridViewTextBoxColumn colDate;
        private DataGridViewTextBoxColumn colUser;
        private DataGridViewTextBoxColumn colTermId;
        private DataGridViewTextBoxColumn colGloss;
        private DataGridViewTextBoxColumn colRendering;
        private DataGridViewTextBoxColumn colDescription;

        #endregion

        #region Overrides of BiblicalTermsGridControl<TermRenderingDifferencesControlLogic>

        /// <summary>
        /// Do not worry about overriden virtual calls since this just sets up the control.
        /// </summary>
        protected override void InitializeNonDesigner()
        {
            base.InitializeNonDesigner();

            // The user can edit the description column, commit with pressing Enter / leaving the cell
            EditMode = DataGridViewEditMode.EditOnKeystrokeOrF2;

            #region DisplayDatetime column

            // Programmatic sort mode means a header click only calls OnColumnHeaderMouseClick,
            // which asks the logic to re-sort; the grid never sorts its own cells.
            colDate = new DataGridViewTextBoxColumn
                {
                    HeaderText = Localizer.Str("TermRenderingDifferencesGridControl_1", "Date of Change"),
                    Name = "colDate",
                    ReadOnly = true,
                    Width = 150,
                    SortMode = DataGridViewColumnSortMode.Programmatic	// since custom comparer used
                };
            #endregion

            #region User column

            colUser = new DataGridViewTextBoxColumn
                {
                    HeaderText = Localizer.Str("TermRenderingDifferencesGridControl_2", "User"),
                    Name = "colUser",
                    ReadOnly = true,
                    SortMode = DataGridViewColumnSortMode.Programmatic  // since custom comparer used

                };
            #endregion

            #region Term column

            colTermId = new DataGridViewTextBoxColumn
                {
                    HeaderText = Localizer.Str("TermRenderingDifferencesGridControl_3", "Term"),
                    Name = "colTermId",
                    ReadOnly = true,
                    SortMode = DataGridViewColumnSortMode.Programmatic  // since custom comparer used
                };
            #endregion

            #region Gloss column

            colGloss = new DataGridViewTextBoxColumn
                {
                    HeaderText = Localizations.Language,
                    Name = "colGloss",
                    ReadOnly = true,
                    SortMode = DataGridViewColumnSortMode.Programmatic
                };

            #endregion

            #region Rendering column

            colRendering = new DataGridViewTextBoxColumn
                {
                    AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill,
                    HeaderText = Localizer.Str("TermRenderingDifferencesGridControl_4", "Renderings"),
                    Name = "colRendering",
                    ReadOnly = true,
                    SortMode = DataGridViewColumnSortMode.NotSortable
                };
            colRendering.DefaultCellStyle.WrapMode = DataGridViewTriState.True;
            colRendering.MinimumWidth = 150;
            #endregion

            #region Description column

            colDescription = new DataGridViewTextBoxColumn
                {
                    AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill,
                    MinimumWidth = 100,
                    HeaderText = Localizer.Str("TermRenderingDifferencesGridControl_5", "Why Changed?"),
                    Name = "colDescription",
                    ReadOnly = false,
                    SortMode = DataGridViewColumnSortMode.NotSortable
                };
            colDescription.DefaultCellStyle.WrapMode = DataGridViewTriState.True;
            #endregion


            Columns.AddRange(new DataGridViewColumn[]{
                colDate, colUser, colTermId, colGloss, colRendering, colDescription});
            
            // Rows automatically resize to accomodate wrapped data
            AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.DisplayedCellsExceptHeaders;
        }


        /// <summary>
        /// The number of selected changes.
        /// </summary>
        public int SelectedChangeCount
        {
            get { return SelectedChanges.Count(); }
        }

        /// <summary>
        /// The first selected change, or <c>null</c> if nothing is selected.
        /// </summary>
        public GridRenderingChange FirstSelectedChange
        {
            get { return SelectedChanges.FirstOrDefault(); }
        }

        /// <summary>
        /// A sequence of all selected changes.
        /// </summary>
        public virtual IEnumerable<GridRenderingChange> SelectedChanges
        {
            get
            {
                // Selected row indexes are mapped through the logic, so this reflects the current
                // sort order and must be read before a reload changes it.
                return SelectedRows.Cast<DataGridViewRow>().Select(row => logic.GetItemAt(row.Index));
            }
        }

        public void Setup(ScrText scrText, BiblicalTerms biblicalTerms, string filterTermId, GridRenderingChange pendingChange)
        {
            logic.Setup(scrText, biblicalTerms, filterTermId, pendingChange);
            // An empty filter lists every term, so the term and gloss columns are shown and
            // several rows may be selected; with a filter they are hidden and only one row can be
            // selected.
            bool showTermAndGloss = string.IsNullOrEmpty(filterTermId);
            colTermId.Visible = showTermAndGloss;
            colGloss.Visible = showTermAndGloss;
            // Observers and transliteration projects that use an encoder cannot add a reason for a
            // change.
            colDescription.ReadOnly = !scrText.Permissions.HaveRoleNotObserver ||
                scrText.Settings.TranslationInfo.Type == ProjectType.TransliterationWithEncoder;
            MultiSelect = showTermAndGloss;
            // Newest change first.
            logic.SetSort(ColumnTypes.Date, false);
            logic.ReloadList(true);
            if (pendingChange != null && RowCount > 0)
            {
                // Terms with rendering changes being made in this session cannot yet be found in the changes cache
                // When the dialog is opened for the single term, logic.ReloadList(true) will find nothing
                CurrentCell = Rows[0].Cells[colDescriptionIndex];
                // Opens the pop-up description editor straight away for the change that is
                // pending.
                BeginEdit(false);
            }
        }
        #endregion

        #region Overrides of BiblicalTermsGridControlBase<TermRenderingDifferencesControlLogic,GridRenderingChange>

        /// <summary>
        /// Override this to specify what the term column index is (use zero-based order of the column code
        /// definitions)
        /// </summary>
        protected override int TermColumnIndex
        {
            get { return GetColumnIndex(ColumnTypes.Term); }
        }

        /// <summary>
        /// Override this to specify what the rendering column index is (use zero-based order of the column code
        /// definitions)
        /// </summary>
        protected override int RenderingColumnIndex
        {
            get { return GetColumnIndex(ColumnTypes.Rendering); }
        }

        /// <summary>
        /// Override this to specify what the gloss column index is (use zero-based order of the column code
        /// definitions)
        /// </summary>
        protected override int GlossColumnIndex
        {
            get { return GetColumnIndex(ColumnTypes.Gloss); }
        }

        /// <summary>
        /// Overridden by implementing class to update columns after data list is reloaded
        /// </summary>
        protected override void UpdateColumnHeaders()
        {
            // Only the sorted column shows a glyph; every other header is cleared so that no stale
            // arrow is left behind.
            int sortIndex = GetColumnIndex(logic.SortColumn);
            for (int i = 0; i < Columns.Count; i++)
            {
                if (i != sortIndex)
                    Columns[i].HeaderCell.SortGlyphDirection = SortOrder.None; // Remove existing sort icon
                else
                {
                    Columns[i].HeaderCell.SortGlyphDirection =
                        logic.SortAscending ? SortOrder.Ascending : SortOrder.Descending;
                }
            }
        }
        #endregion

        #region Overrides of BiblicalTermsGridControl<TermRenderingDifferencesControlLogic>

        /// <summary>
        /// Reload the list for the appearance changes. Block action while this is happening.
        /// </summary>
        protected override void NonReentrantReloadList()
        {
            // The selection is captured before the reload, since FirstSelectedChange reads rows by
            // index and the indexes may move once the list is reloaded.
            var termId = FirstSelectedChange != null ? FirstSelectedChange.Rendering.Id : null;
            var changeTime = FirstSelectedChange != null ? FirstSelectedChange.Change.DateTime : DateTimeOffset.MinValue;
            base.NonReentrantReloadList();
            // A change is identified by term ID plus timestamp because one term can have many
            // changes.
            SelectChangeByIdAndTime(termId, changeTime);
        }

        /// <summary>
        /// This event handler is called when the grid requires new cell contents.
        /// Base class implementation is designed for use within virtual mode.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnCellValueNeeded(DataGridViewCellValueEventArgs e)
        {
            var change = logic.GetItemAt(e.RowIndex);
            // Set the cell values
            switch (e.ColumnIndex)
            {
                case colDateIndex:
                    e.Value = change.Change.DateStr;
                    break;
                case colUserIndex:
                    e.Value = change.Change.UserName;
                    break;
                case colTermIdIndex:
                    e.Value = logic.BiblicalTerms.Get(change.Rendering.Id).LemmaText(logic.TransliterateLemmas);
                    break;
                case colGlossIndex:
                    e.Value = logic.BiblicalTerms.Get(change.Rendering.Id).Gloss;
                    break;
                case colRenderingIndex:
                    // A double bar separates renderings in the stored text; it is shown as four
                    // spaces, so "a||b" appears as "a    b".
                    e.Value = change.Change.After.Replace("||", "    ");
                    break;
                case colDescriptionIndex:
                    e.Value = change.Change.Description;
                    break;
            }
        }
        
        /// <summary>
        /// This event handler is called when the value of a cell in the control needs to be committed to the
        /// appropriate data cache.  Base class implementation is designed for use within virtual mode.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnCellValuePushed(DataGridViewCellValueEventArgs e)
        {
            if (e.ColumnIndex != colDescriptionIndex)
                return;

            // Holds the renderings update lock while the description is written into the change.
            using (logic.Renderings.UpdateLock(true))
            {
                logic.GetItemAt(e.RowIndex).Change.Description = (string)e.Value;
            }
        }

        /// <summary>
        /// This event handler is called when the user clicks the header cell of the specified column.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnColumnHeaderMouseClick(DataGridViewCellMouseEventArgs e)
        {
            // These columns have NotSortable mode and have no sort order in the logic, so clicks
            // on them are ignored.
            if (e.ColumnIndex == colRenderingIndex ||
                e.ColumnIndex == colDescriptionIndex)
            {
                return;
            }

            // Clicking the column that is already sorted reverses the direction; clicking a
            // different column sorts it ascending.
            if (e.ColumnIndex == GetColumnIndex(logic.SortColumn))
                logic.SetSort(logic.SortColumn, !logic.SortAscending);
            else
            {
                logic.SetSort(GetColumnType(e.ColumnIndex), true);
            }
        }

        /// <summary>
        /// This event handler is called when the user starts editing the contents of a cell.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnCellBeginEdit(DataGridViewCellCancelEventArgs e)
        {
            // Handle editing the description in a text box
            if (e.ColumnIndex == colDescriptionIndex)
            {
                // Cancels the grid's built-in editor; the edit happens in the drop-down below.
                e.Cancel = true;

                var rowIndex = e.RowIndex;
                var cellRect = GetCellDisplayRectangle(e.ColumnIndex, rowIndex, false);

                // With AutoClose off, the drop-down stays open until the text box's LostFocus
                // handler closes it.
                var drop = new ToolStripDropDown { AutoClose = false };

                var textbox = new TextBox
                    {
                        Text = logic.GetItemAt(rowIndex).Change.Description,
                        Multiline = true,
                        WordWrap = true,
                        AutoSize = false,
                        BorderStyle = BorderStyle.None,
                        MinimumSize = new Size(cellRect.Width, DefaultCellStyle.Font.Height * 5),
                    };
                // Setting the maximum equal to the minimum fixes the box at the cell width and
                // five lines of text.
                textbox.MaximumSize = textbox.MinimumSize;

                var textboxHost = new ToolStripControlHost(textbox);
                drop.Items.Add(textboxHost);

                drop.Opened += (s, a) =>
                    {
                        textbox.Focus();
                        // Switches to the project's keyboard so the reason can be typed in the
                        // project's language.
                        KeyboardHelper.ActivateKeyboard(KeyboardHelper.GetKeyboard(logic.ScrText, true));
                    };

                // Starts as the original text, so closing before any focus loss writes back the
                // unchanged description.
                var updatedText = textbox.Text;
                drop.Closed += (s, a) =>
                    {
                        using (logic.Renderings.UpdateLock(true))
                        {
                            logic.GetItemAt(rowIndex).Change.Description = updatedText;
                        }

                        // The dialog may have been closed while the pop-up was open; the
                        // description is still saved, but the list is not reloaded on a disposed
                        // control.
                        if (IsDisposed)
                            return;

                        logic.ReloadList(true);
                    };

                // When user clicks away from the text box, it loses focus, we store the current text, 
                // and close the drop-down
                textbox.LostFocus += (s, a) =>
                    {
                        // Save the current value of the text box before the drop-down is closed,
                        // because when the drop-down is closed the text box gets disposed
                        updatedText = textbox.Text;
                        drop.Close();
                    };

                drop.Show(PointToScreen(cellRect.Location));
            }
            base.OnCellBeginEdit(e);
        }

        protected string GetChangeString(TermRenderingChange change)
        {
            // Marks the changed stretches of After with "->" before each one and "<-" after each
            // one, working from the end so earlier insertion indexes stay valid.
            var diffs = PtxUtils.DiffEngine.Diff<char>(change.Before.ToCharArray(), change.After.ToCharArray());
            var changeSb = new StringBuilder(change.After);
            var isLast = true;
            // In reverse order, since insertions will alter index
            for (var i = diffs.Count - 1; i >= 0; i--)
            {
                if (isLast)
                {
                    // Enclose final inserted phrase in indicators
                    changeSb.Insert(diffs[i].StartB + diffs[i].insertedB, "<-");
                }

                // When this diff starts within minDiffDistance of where the previous one ends, the
                // opening marker is skipped, so the merged run is enclosed by one pair of markers.
                if (i > 0 && diffs[i].StartB - (diffs[i - 1].StartB + diffs[i - 1].insertedB) < minDiffDistance)
                {
                    // Handle change if most recent change and earlier change are too close to indicate separately
                    isLast = false;
                }
                else
                {
                    changeSb.Insert(diffs[i].StartB, "->");
                    isLast = true;
                }
            }
            return changeSb.ToString();
        }
        #endregion

        #region Helper methods

        /// <summary>
        /// Select the term ID in the list.
        /// </summary>
        /// <param name="termId"></param>
        /// <param name="changeTime"></param>
        private void SelectChangeByIdAndTime(string termId, DateTimeOffset changeTime)
        {
            for (var rowInd = 0; rowInd < logic.ItemCount; rowInd++)
            {
                // Matches on both term ID and timestamp; a null term ID matches nothing, so the
                // first row ends up selected.
                if (logic.GetItemAt(rowInd).Rendering.Id == termId
                    && logic.GetItemAt(rowInd).Change.DateTime == changeTime)
                {
                    SelectedItemIndex = rowInd;
                    return;
                }
            }
            // Falls back to the first row when the earlier change is gone; an empty grid is left
            // with nothing selected.
            if (Rows.Count > 0)
            {
                SelectedItemIndex = 0;
                return;
            }
        }
        #endregion

        #region Conversion methods

        /// <summary>
        /// Convert from grid column index to the column type (ColumnTypes)
        /// NOTE: the order of columns is defined by the order of the columns as defined
        /// in the columns enum for this grid control.  Currently, they should be defined as follows:
        ///     Date at index 0
        ///     User at index 1
        ///     Term at index 2
        ///     Gloss at index 3
        ///     Rendering at index 4
        ///     Description at index 5
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        private static ColumnTypes GetColumnType(int index)
        {
            // Relies on the enum order equalling the column order; any index past Description
            // gives a value that is not a defined enum member.
            return (ColumnTypes)index;
        }

        /// <summary>
        /// Convert from a column type to the index of the column in this grid
        /// NOTE: the order of columns is defined by the order of the columns as defined
        /// in the columns enum for this grid control.  Currently, they should be defined as follows:
        ///     Date at index 0
        ///     User at index 1
        ///     Term at index 2
        ///     Gloss at index 3
        ///     Rendering at index 4
        ///     Description at index 5
        /// </summary>
        /// <param name="column"></param>
        /// <returns></returns>
        private static int GetColumnIndex(ColumnTypes column)
        {
            return (int)column;
        }
        #endregion

        #region Overrides of Control

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
        #endregion
    }
}
