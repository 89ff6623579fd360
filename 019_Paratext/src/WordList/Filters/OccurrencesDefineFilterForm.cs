/*
 * A Windows Forms dialog for building a word-occurrence filter from a multi-select spelling-status
 * list and a search-expression box. CurrentFilterInternal turns the control states into a
 * CustomCompoundFilter of named settings, and UpdateForSelectedItem loads a saved filter back into
 * the controls. Both use the keys defined on OccurrencesFilterSelectionAdapter, so they agree with
 * its ConvertToFilter and ConvertFromFilter. A change to either control calls
 * UpdateFilterMatchStatus on the base form. GetCurrentFilterMatches then counts the occurrences
 * that pass whatever filter was last pushed into the adapter by UpdateAdapter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Paratext.Base.Filters;
using Paratext.Data;
using Paratext.Data.Filters;
using Paratext.Data.Words;

namespace Paratext.WordList.Filters
{
    /// <summary>
    /// Provides user interface for creating custom filters for occurrences
    /// </summary>
    public class OccurrencesDefineFilterForm : DefineFilterForm
    {
        /// <summary>
        /// Owned by this form and separate from the words view's adapter, so editing here changes
        /// only the counts shown in this dialog.
        /// </summary>
        readonly OccurrencesFilterSelectionAdapter filterAdapter;
        readonly FilterUIManager<WordOccurrences> filterUIManager;
        readonly LocationFilter<WordOccurrences> locationFilter;
        /// <summary>
        /// Built once in the constructor by copying the cache's values into a new list, so the
        /// counts cover the occurrences that existed when the dialog opened.
        /// </summary>
        readonly List<WordOccurrences> allOccurrences;

        // Keep the parameterless constructor private since we don't want subclasses to inherit it.
        private OccurrencesDefineFilterForm()
        {
            InitializeComponent();
            NetLoc.ParatextLocalizer.Ctrl(this);
        }

        /// <summary>
        /// InitializeComponent must run first, because the lines after it use
        /// txtBxSearchExpression, which it creates.
        /// </summary>
        public OccurrencesDefineFilterForm(
            ScrText scrText,
            LocationFilter<WordOccurrences> locationFilter,
            IEnumerable<CustomFilterManager<CustomCompoundFilter>> filterManagers,
            CustomCompoundFilter filterState,
            bool ignoreDiacritics)
            : base(scrText, filterManagers, filterState)
        {
            InitializeComponent();
            NetLoc.ParatextLocalizer.Ctrl(this);
            this.locationFilter = locationFilter;

            txtBxSearchExpression.ScrText = scrText;

            // The whole project's occurrences are counted, not only those in the location filter;
            // location is applied separately in GetCurrentFilterMatches.
            allOccurrences = WordOccurrencesCache.Get(scrText).GetOccurrences().Values.ToList();

            filterAdapter = new OccurrencesFilterSelectionAdapter(scrText);
            // Copies the caller's diacritic setting so that the word text filters the adapter
            // builds match words the same way the words view does.
            filterAdapter.IgnoreDiacritics = ignoreDiacritics;
            filterUIManager = new FilterUIManager<WordOccurrences>(filterAdapter,
                                                     new ToolStripDropDownButton(),
                                                     new ToolStripDropDownButton());
        }

        /// <summary>
        /// The current filter.
        /// </summary>
        protected override CustomCompoundFilter CurrentFilterInternal
        {
            get
            {
                var retFilter = new CustomCompoundFilter();

                // Index 0 is "Any Status". If it is selected, no spelling setting is written, even
                // when other rows are also selected. With only Unknown and Incorrect selected, one
                // setting holds the integer of those two flags combined. With no row selected, the
                // value is 0.
                if (!lstSpellingStatus.SelectedIndices.Contains(0))
                    retFilter.Settings.Add(new FilterSetting(OccurrencesFilterSelectionAdapter.spellingStatusKey,
                                                             ((int)GetSelectedSpellingStatuses()).ToString()));

                // An empty box adds no text setting, so the default form state yields a filter
                // with no settings at all.
                if (!string.IsNullOrEmpty(txtBxSearchExpression.Text))
                    retFilter.Settings.Add(new FilterSetting(OccurrencesFilterSelectionAdapter.textFilterKey,
                                                             txtBxSearchExpression.Text));

                return retFilter;
            }
        }

        /// <summary>
        /// Resets the filter to the default.
        /// </summary>
        protected override void ResetFilter()
        {
            // Each assignment raises its control's change event, which runs UpdateFilter and
            // refreshes the match counts.
            lstSpellingStatus.SelectedIndex = 0;
            txtBxSearchExpression.Text = "";
        }

        /// <summary>
        /// Update the UI for the selected saved filter.
        /// </summary>
        protected override void UpdateForSelectedItem(CustomCompoundFilter item)
        {
            // Resetting first means any setting missing from the saved item falls back to Any
            // Status and an empty search box.
            ResetFilter();

            foreach (FilterSetting filterSetting in item.Settings)
            {
                switch (filterSetting.Name)
                {
                    case OccurrencesFilterSelectionAdapter.textFilterKey:
                        txtBxSearchExpression.Text = filterSetting.Value;
                        break;

                    case OccurrencesFilterSelectionAdapter.spellingStatusKey:
                        // Clearing removes the "Any Status" selection left by ResetFilter, so that
                        // only the saved flags are shown.
                        lstSpellingStatus.SelectedIndices.Clear();
                        int filterInt;
                        // If parsing fails, filterInt stays 0, so no flag matches and the list is
                        // left with nothing selected.
                        int.TryParse(filterSetting.Value, out filterInt);
                        var filterValue = (SpellingStatusType)filterInt;
                        // The flag-to-row mapping (Unknown 1, Correct 2, Incorrect 3) must mirror
                        // GetSelectedSpellingStatuses, or a saved filter would not reload as it
                        // was saved.
                        if ((filterValue & SpellingStatusType.Unknown) != 0)
                            lstSpellingStatus.SelectedIndices.Add(1);

                        if ((filterValue & SpellingStatusType.Correct) != 0)
                            lstSpellingStatus.SelectedIndices.Add(2);

                        if ((filterValue & SpellingStatusType.Incorrect) != 0)
                            lstSpellingStatus.SelectedIndices.Add(3);
                        break;
                }
            }
        }

        /// <summary>
        /// Loads current values for the two different word counts.
        /// </summary>
        protected override void GetCurrentFilterMatches(out int allBooksMatches, out int locationFilterMatches, out string locationFilterDescription)
        {
            // allBooksMatches counts every snapshot occurrence the adapter accepts, and
            // locationFilterMatches counts the subset the location filter also accepts. For
            // example, 40 accepted with 9 of them in the selected books gives 40 and 9.
            locationFilterMatches = 0;
            allBooksMatches = 0;
            locationFilterDescription = locationFilter.Description;

            foreach (WordOccurrences local in allOccurrences.Where(filterAdapter.Accept))
            {
                allBooksMatches++;
                if (locationFilter.Accept(local))
                    locationFilterMatches++;
            }
        }

        /// <summary>
        /// Update the adapter stored in the filter.
        /// </summary>
        protected override void UpdateAdapter()
        {
            // CurrentFilterInternal builds a new CustomCompoundFilter on each read, so the adapter
            // gets a fresh object every time.
            filterAdapter.CustomCompoundFilter = CurrentFilterInternal;
        }

        /// <summary>
        /// Wired in InitializeComponent to both the list's SelectedIndexChanged and the search
        /// box's TextChanged.
        /// </summary>
        void UpdateFilter(object sender, EventArgs e)
        {
            UpdateFilterMatchStatus();
        }

        /// <summary>
        /// Combines flags from the selected rows by OR. Row 0 adds nothing, so the result is 0 when
        /// only "Any Status" is selected or no row is selected.
        /// </summary>
        private SpellingStatusType GetSelectedSpellingStatuses()
        {
            var statuses = (SpellingStatusType)0;
            foreach (int selectedIndex in lstSpellingStatus.SelectedIndices)
            {
                switch (selectedIndex)
                {
                    case 1: statuses |= SpellingStatusType.Unknown; break;
                    case 2: statuses |= SpellingStatusType.Correct; break;
                    case 3: statuses |= SpellingStatusType.Incorrect; break;
                }
            }
            return statuses;
        }

        #region Designer

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components;
        private TableLayoutPanel tableLayoutPanel3;
        private GroupBox groupBox1;
        /// <summary>
        /// The item order set in InitializeComponent is relied on by index in
        /// CurrentFilterInternal, UpdateForSelectedItem and GetSelectedSpellingStatuses.
        /// </summary>
        private ListBox lstSpellingStatus;
        private Paratext.Base.ScriptureEditor.HtmlScrTextBox txtBxSearchExpression;
        private Paratext.Base.Themes.ThemeExtender theme;

        /// <summary>
        /// Adds the layout to pnlFilterSpec, a panel inherited from DefineFilterForm, and resizes
        /// it rather than creating its own host panel.
        /// </summary>
        private void InitializeComponent()
        {
            tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            groupBox1 = new System.Windows.Forms.GroupBox();
            lstSpellingStatus = new System.Windows.Forms.ListBox();
            txtBxSearchExpression = new Paratext.Base.ScriptureEditor.HtmlScrTextBox();
            theme = new Paratext.Base.Themes.ThemeExtender();
            pnlFilterSpec.SuspendLayout();
            tableLayoutPanel3.SuspendLayout();
            groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(txtBxSearchExpression)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(theme)).BeginInit();
            SuspendLayout();
            // 
            // pnlFilterSpec
            // 
            pnlFilterSpec.Controls.Add(tableLayoutPanel3);
            pnlFilterSpec.Size = new System.Drawing.Size(469, 169);
            theme.SetThemeForeColor(pnlFilterSpec, "text_normal");
            // 
            // tableLayoutPanel3
            // 
            tableLayoutPanel3.ColumnCount = 2;
            tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            tableLayoutPanel3.Controls.Add(groupBox1, 0, 0);
            tableLayoutPanel3.Controls.Add(txtBxSearchExpression, 0, 1);
            tableLayoutPanel3.Dock = System.Windows.Forms.DockStyle.Fill;
            tableLayoutPanel3.Location = new System.Drawing.Point(0, 0);
            tableLayoutPanel3.Name = "tableLayoutPanel3";
            tableLayoutPanel3.RowCount = 2;
            tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle());
            tableLayoutPanel3.Size = new System.Drawing.Size(469, 169);
            tableLayoutPanel3.TabIndex = 0;
            theme.SetThemeForeColor(tableLayoutPanel3, "text_normal");
            // 
            // groupBox1
            // 
            groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            groupBox1.Controls.Add(lstSpellingStatus);
            groupBox1.Location = new System.Drawing.Point(3, 3);
            groupBox1.Name = "groupBox1";
            groupBox1.Size = new System.Drawing.Size(218, 134);
            groupBox1.TabIndex = 0;
            groupBox1.TabStop = false;
            groupBox1.Text = "Spelling Status";
            // 
            // lstSpellingStatus
            // 
            lstSpellingStatus.Dock = System.Windows.Forms.DockStyle.Fill;
            lstSpellingStatus.FormattingEnabled = true;
            lstSpellingStatus.Items.AddRange(new object[] { "Any Status", "Unknown", "Correct", "Incorrect" });
            lstSpellingStatus.Location = new System.Drawing.Point(3, 16);
            lstSpellingStatus.Name = "lstSpellingStatus";
            lstSpellingStatus.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            lstSpellingStatus.Size = new System.Drawing.Size(212, 115);
            lstSpellingStatus.TabIndex = 0;
            lstSpellingStatus.SelectedIndexChanged += UpdateFilter;
            // 
            // txtBxSearchExpression
            // 
            txtBxSearchExpression.AcceptsReturn = false;
            txtBxSearchExpression.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            tableLayoutPanel3.SetColumnSpan(txtBxSearchExpression, 2);
            txtBxSearchExpression.FontFeatures = null;
            txtBxSearchExpression.IsTextWrapped = true;
            txtBxSearchExpression.Location = new System.Drawing.Point(3, 143);
            txtBxSearchExpression.MaxLength = 2147483647;
            txtBxSearchExpression.Multiline = false;
            txtBxSearchExpression.Name = "txtBxSearchExpression";
            txtBxSearchExpression.ReadOnly = false;
            txtBxSearchExpression.ScrollBars = System.Windows.Forms.ScrollBars.None;
            txtBxSearchExpression.SelectionLength = 0;
            txtBxSearchExpression.SelectionStart = 0;
            txtBxSearchExpression.Size = new System.Drawing.Size(463, 23);
            txtBxSearchExpression.TabIndex = 1;
            theme.SetThemeForeColor(txtBxSearchExpression, "text_normal");
            txtBxSearchExpression.Title = null;
            txtBxSearchExpression.TextChanged += UpdateFilter;
            // 
            // OccurrencesDefineFilterForm
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(469, 255);
            Name = "OccurrencesDefineFilterForm";
            this.Text = "Words Filter";
            pnlFilterSpec.ResumeLayout(false);
            tableLayoutPanel3.ResumeLayout(false);
            groupBox1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(txtBxSearchExpression)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(theme)).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
    }
}
