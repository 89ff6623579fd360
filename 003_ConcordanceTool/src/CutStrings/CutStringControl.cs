using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using System.Drawing;
using CBUtilities;
using ConcordanceTool.Data;
using ConcordanceTool.Properties;
using NetLoc;
using PtxUtils;
using PtxUtils.Progress;
using System.ComponentModel;

namespace ConcordanceTool.CutStrings
{
	public partial class CutStringControl : UserControl
	{
        /// <summary>
        /// Orders entries with no quotation (CutStart == -1) first, then by ascending CutQuality.
        /// Entries on the same side of that split are compared only by quality.
        /// </summary>
        private class CutQualityComparer : Comparer<ConcEntry>
        {
            public override int Compare(ConcEntry x, ConcEntry y)
            {
                if (x.CutStart == ConcEntry.None && y.CutStart != ConcEntry.None)
                    return -1;

                if (x.CutStart != ConcEntry.None && y.CutStart == ConcEntry.None)
                    return 1;

                return x.CutQuality.CompareTo(y.CutQuality);
            }
        }

		Concordance conc;
		TextSource textSource;
		Font entryFont;

		List<ConcEntry> allEntries;
		List<ConcEntry> displayedEntries;
		int pageSize = 100;
        ReferenceFormatter formatter;

		public CutStringControl()
		{
			InitializeComponent();
			ParatextLocalizer.Ctrl(this);
		}

        public void Setup(Concordance conc, TextSource textSource)
        {
            this.conc = conc;
            this.textSource = textSource;
            this.formatter = new ReferenceFormatter(conc.Format, textSource);

            entryFont = conc.Format.DisplayFont;
            uiEntryList.VerseFont = entryFont;
            uiEntryList.ReferenceBookFormat = (ReferenceBookFormat)Settings.Default.BookDisplayFormat;
            uiEntryList.ChapterVerseDivider = conc.Format.ChapterVerseDivider;

			uiManualCutGroupBox.Font = entryFont;
			uiManualCutControl.DisplayFont = entryFont;
            uiManualCutControl.EntryContextFont = conc.Format.EntryContextFont;

			// Set the cut strings in the concordance entries 
			// automatically if the concordance doesn't have any
            allEntries = ConcordanceUtilities.GetSortedEntries(conc);
            // This is set when any entry already has an automatic (non-manual) cut. In that case
            // the automatic-selection prompt is skipped, so automatic selection is offered only
            // when every existing cut was made by hand.
            bool requiresCutStr = false;
            foreach (ConcEntry ce in allEntries)
            {
                if (ce.CutStart != ConcEntry.None && !ce.ManualCut)
                {
                    requiresCutStr = true;
                    break;
                }
            }

            if (!requiresCutStr && MessageBox.Show(
                Localizer.Str("CutStringControl_1", "Concordance Builder will now attempt to automatically determine quotations for the concordance. The process may take several minutes. Press OK to proceed (recommended) or Cancel to find all quotations manually."),
                Localizer.Str("CutStringControl_2", "Finding Quotations"), 
                MessageBoxButtons.OKCancel,
                MessageBoxIcon.Warning) == DialogResult.OK)
            {
                try
                {
                    ProgressUtils.ExecuteOnSameThread(Localizer.Str("CutStringControl_3", "Automatically selecting quotations"), CancelModes.CanCancel, new ThreadStart(() => 
                    {
                        ConcordanceUtilities.AutoCutStrings(conc, textSource, allEntries);
                    }));
                }
                catch (CBException ex)
                {
                    ex.ReportToUser();
                    // Something went wrong - probably calculating an entry took too
                    // long. Reset all autocut entries (leave the manually cut ones.
                    foreach (ConcEntry ce in allEntries)
                    {
                        // Only automatic cuts are cleared; cuts the user made by hand are kept.
                        if (!ce.ManualCut)
                        {
                            ce.CutStart = ConcEntry.None;
                            ce.CutLen = ConcEntry.None;
                        }
                    }
                }
            }

            // Counted after automatic selection, so this includes entries left uncut because the
            // user cancelled or because the run failed.
            int numVersesWithoutCuts = 0;
            foreach (ConcEntry ce in allEntries)
            {
                if (ce.CutStart == ConcEntry.None)
                {
                    ++numVersesWithoutCuts;
                }
            }
            if (numVersesWithoutCuts > 0)
            {
                MessageBox.Show(this,
                    string.Format(Localizer.Str("CutStringControl_4", "{0} quotations were not selected automatically. Please select quotations for these verses."),
                        numVersesWithoutCuts), Localizer.Str("CutStringControl_5", "Quotation Selection Incomplete"),
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

            // Set up the concordance entry list
            PopulateEntryList();
        }

        /// <summary>
        /// How many entries do not have a quotation selected yet.
        /// </summary>
        public int UncutEntriesCount
        {
            // Counts across all entries, not just those shown on the current screen or under the
            // current filter.
            get
            {
                int numEntries = 0;
                foreach (ConcEntry ce in allEntries)
                {
                    if (ce.CutStart == ConcEntry.None) ++numEntries;
                }
                return numEntries;
            }
        }

        private void PopulateEntryList()
        {
            Cursor = Cursors.WaitCursor;

            displayedEntries = new List<ConcEntry>();
            foreach (ConcEntry ce in allEntries)
            {
                // With Show All unchecked, only entries that still lack a quotation are listed.
                if (this.uiPopupShowAll.Checked || ce.CutStart == ConcEntry.None)
                    displayedEntries.Add(ce);
            }

            if (uiPopupSortWorstQuot.Checked)
                displayedEntries.Sort(new CutQualityComparer());

            // The paging control is still set up below so that the list shows an empty first
            // screen.
            if (displayedEntries.Count == 0)
            {
                MessageBox.Show(this, 
                    Localizer.Str("CutStringControl_6", "All quotations have been selected. Click Next >> to continue, or right-click on bottom list and choose Show All Verses to edit existing quotation selections."), 
                    Localizer.Str("CutStringControl_7", "Quotation Selection Complete"), 
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Information);
            }

            // Reset the paging control to the first page
            uiPageControl.Setup(1, displayedEntries.Count / pageSize + 1, 1,
                Localizer.Str("CutStringControl_8", "Screen {0} of {1}"));

            uiPageControl.Value = 1;

            uiVersesCount.Text = String.Format(Localizer.Str("CutStringControl_9", "{0} verses in concordance"), allEntries.Count);

            SelectNextManualCutEntry();

            Cursor = Cursors.Default;
        }

        /// <summary>
        /// Select the next verse that the user must manually enter quotations for.
        /// These are the verses that did not get automatically cut.
        /// </summary>
        private void SelectNextManualCutEntry()
        {
            // This searches only the entries on the current page. If none is uncut, FindIndex
            // returns -1 and that value is assigned as the selection.
            uiEntryList.SelectedIndex = uiEntryList.Entries.FindIndex(e => e.CutStart == ConcEntry.None);
        }

        /// <summary>
        /// Selection has changed. Load the manual cut screen to show the
        /// newly selected verse.
        /// </summary>
		private void uiEntryList_SelectedEntriesChanged(object sender, EventArgs e)
		{
			// The manual cut editor works on exactly one entry; no selection or a multiple
			// selection clears it.
			if (uiEntryList.SelectedEntries.Count != 1)
			{
				uiManualCutControl.Clear();
				return;
			}
			
			ConcEntry entry = uiEntryList.SelectedEntries[0];

            string verse = textSource.GetVerse(entry.VerseRef);
			CBUtilities.UniscribeMeasurer um = new UniscribeMeasurer();
            double concStrPixelLen = um.MeasureString(verse.Substring(entry.SelStart, entry.SelLen), conc.Format.EntrySelectionFont);
			// This is the width left for the quotation once the concordance word is measured in
			// the selection font. For example, a CutStringWidth of 300 with a 40-pixel word leaves
			// 260.
			double availablePixelLen = conc.Format.CutStringWidth - concStrPixelLen;

			uiManualCutControl.Setup(entry, textSource, availablePixelLen);

			// The title of the groupbox lets the user know which entry they
			// are working with
            uiManualCutGroupBox.Text = String.Format(Localizer.Str("CutStringControl_10", "{0}"), formatter.FormattedReference(entry.VerseRef));
		}
        
		private void uiManualCutControl_CutChanged(object sender, EventArgs e)
        {
			// Ignore the event if the values are default. This happens 
			// when the user clicks off of the verse text.
			if (uiManualCutControl.CutLen == -1
				|| uiManualCutControl.CutStart == -1)
				return;
            
            // Disregard cut changes if they happen when nothing is selected
            // in the entry list.  This could happen when a user clicks on the
            // manual cut control but not the item actually selected in the list.
            if (uiEntryList.SelectedEntries.Count == 0)
                return;

			// With single selection mode, this is the only selected entry.
			ConcEntry entry = uiEntryList.SelectedEntries[0];
			entry.CutStart = uiManualCutControl.CutStart;
			entry.CutLen = uiManualCutControl.CutLen;
            // Marking the cut as manual keeps it through the reset after a failed automatic run.
            // Quality 1.0 places it after lower-quality entries in the worst-first sort.
            entry.ManualCut = true;
            entry.CutQuality = 1.0;

			// Repaints child controls as well, so the new quotation highlight shows in the list.
			uiEntryList.Invalidate(true);

			OnCutChanged();
        }

		public event EventHandler CutChanged;
		/// <summary>
		/// Raised after every accepted manual cut so the owner can react to the change.
		/// </summary>
		protected void OnCutChanged()
		{
			if (CutChanged != null)
				CutChanged(this, new EventArgs());
		}

        /// <summary>
        /// Fired when the user chooses display options from the context menu.
        /// </summary>
		private void uiPopupDisplayOptions_Click(object sender, EventArgs e)
		{
			OptionsForm oForm = new OptionsForm(conc, textSource);
			oForm.ShowDialog(this);

            // The index is saved before the font change so it can be restored after the list
            // repopulates.
            int selectedIndex = uiEntryList.SelectedIndex;

			// Update the font.
			entryFont = conc.Format.DisplayFont;
			uiEntryList.VerseFont = entryFont;
			uiManualCutControl.DisplayFont = entryFont;

            // Replace selection since the control needs to repopulate everything.
            uiEntryList.SelectedIndex = selectedIndex;

            Refresh();
		}

        /// <summary>
        /// Clear the quotation of any selected verse.
        /// </summary>
		private void uiPopupUnselect_Click(object sender, EventArgs e)
		{
			foreach (ConcEntry ce in uiEntryList.SelectedEntries)
			{
				// ManualCut and CutQuality are left as they were; only the cut range is reset.
				ce.CutStart = ConcEntry.None;
				ce.CutLen = ConcEntry.None;
			}
            // Reset the selected index to force an update on the
            // manual cut screen.
            uiEntryList.SelectedIndex = uiEntryList.SelectedIndex;
            uiEntryList.Refresh();
		}

        /// <summary>
        /// Fired when the user selects the item to reload the list - even though it may not have changed.
        /// </summary>
        private void uiPopupRefresh_Click(object sender, EventArgs e)
        {
            PopulateEntryList();
        }

        /// <summary>
        /// Toggling when to display full verses.
        /// </summary>
		private void uiPopupShowEntireVerse_Click(object sender, EventArgs e)
		{
			Cursor = Cursors.WaitCursor;
			// The menu item uses CheckOnClick, so Checked already holds the new state here.
			uiEntryList.TrimVerses = !uiPopupShowEntireVerse.Checked;
            Cursor = Cursors.Default;
		}

        /// <summary>
        /// Fired when the user chooses to show only verses without quotations
        /// </summary>
		private void uiPopupShowUncut_Click(object sender, EventArgs e)
		{
			uiPopupShowAll.Checked = false;
			uiPopupShowUncut.Checked = true;
            PopulateEntryList();
		}

        /// <summary>
        /// Fired when the user chooses to show all verses
        /// </summary>
		private void uiPopupShowAll_Click(object sender, EventArgs e)
		{
			uiPopupShowAll.Checked = true;
			uiPopupShowUncut.Checked = false;
            PopulateEntryList();
		}

		private void uiPopupSort_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
		{
			// Unchecking every item first makes the sort items behave as a single choice.
			foreach (ToolStripMenuItem tsmi in uiPopupSort.DropDownItems)
				tsmi.Checked = false;

			((ToolStripMenuItem)e.ClickedItem).Checked = true;

            PopulateEntryList();
		}

		private void uiPopupChangeCutStringColor_Click(object sender, EventArgs e)
		{
			uiColorDialog.Color = Settings.Default.CutStringHighlightColor;

			// On Cancel the stored colour is left unchanged, but the list is still repainted.
			if (uiColorDialog.ShowDialog(this) == DialogResult.OK)
			{
				Settings.Default.CutStringHighlightColor = uiColorDialog.Color;
			}

			uiEntryList.Refresh();
		}

        /// <summary>
        /// Fired when the user skips to another screen. Update the entries displayed.
        /// </summary>
		private void uiPageControl_ValueChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
			// The page holds entries from (Value - 1) * pageSize onward, capped at the remaining
			// count. For example, with 250 entries, page 3 starts at 200 and takes 50.
			List<ConcEntry> pageOfEntries =
				displayedEntries.GetRange((uiPageControl.Value - 1) * pageSize,
				uiPageControl.Value * pageSize > displayedEntries.Count ? displayedEntries.Count - ((uiPageControl.Value - 1) * pageSize) : pageSize);

			uiEntryList.SetEntries(textSource, conc, pageOfEntries);

			if (uiEntryList.Entries.Count > 0)
				uiEntryList.SelectedIndex = 0;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Disable unselect menu item if no entry is selected or the selected item has
        /// no cut already.
        /// </summary>
        private void uiPopup_Opening(object sender, CancelEventArgs e)
        {
            // Enabled if at least one selected entry has a quotation to clear.
            uiPopupUnselect.Enabled = false;
            foreach (var entry in uiEntryList.SelectedEntries)
            {
                if (entry.CutStart != ConcEntry.None)
                    uiPopupUnselect.Enabled = true;
            }
        }
	}
}
