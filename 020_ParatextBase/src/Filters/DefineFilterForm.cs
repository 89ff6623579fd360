/*
 * A base dialog for editing a compound filter: the user names it, saves it into one or more
 * projects' filter managers, and sees a live count of matching items. Derived forms supply the
 * editor through the virtual hooks: CurrentFilterInternal, ResetFilter, UpdateForSelectedItem,
 * GetCurrentFilterMatches and UpdateAdapter. Calling UpdateFilterMatchStatus restarts a 200 ms UI
 * timer. Its tick pushes settings into the adapter on the UI thread, then counts matches on a
 * background thread and marshals the label text back. The SettingSaverControl save, select and
 * delete events all update savedFilterState. It is the baseline that the current editor state is
 * compared against to decide the dirty label and the SelectedFilter result.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using NetLoc;
using Paratext.Base.CommonForms;
using Paratext.Base.Themes;
using Paratext.Data;
using Paratext.Data.Filters;
using PtxUtils;
using PtxUtils.Progress;

namespace Paratext.Base.Filters
{
    /// <summary>
    /// Base form for adding filter to a project
    /// </summary>
    public class DefineFilterForm : Form, IDefineFilterForm
    {
        #region Private Member Variables
		/// <summary>
		/// A WinForms timer, so its Tick runs on the UI thread; that is why UpdateAdapter can touch
		/// controls there.
		/// </summary>
		private readonly System.Windows.Forms.Timer labelUpdateTimer = new System.Windows.Forms.Timer();

	    /// <summary>
	    /// The first entry's name appears in the match label and is preselected in the save-into
	    /// dialog; saving is disabled if any entry is a resource project.
	    /// </summary>
	    private List<ScrText> scrTexts;
        /// <summary>
        /// The first of filterManagers; used for single-manager saves and for every delete.
        /// </summary>
        private CustomFilterManager<CustomCompoundFilter> customFilterManager;
        /// <summary>
        /// The filter passed in, applied to the editor in DefineFilterForm_Load.
        /// </summary>
        private CustomCompoundFilter initialFilterState;
        /// <summary>
        /// Last filter saved, selected or accepted at construction; null means nothing is saved,
        /// which makes CurrentFilterSaved false.
        /// </summary>
        private CustomCompoundFilter savedFilterState;

        /// <summary>
        /// The newest match-count thread; volatile because worker threads read it to learn whether
        /// they are still current, and a worker whose reference no longer matches drops its result.
        /// </summary>
        private volatile Thread itemMatchesThread = null;

        /// <summary>
        /// With more than one manager, saving asks which projects to save into.
        /// </summary>
        private List<CustomFilterManager<CustomCompoundFilter>> filterManagers;

        private IContainer components;
        private Button btnResetAll;
        private Button btnOk;
        private Button btnCancel;
        private TableLayoutPanel tableLayoutPanel1;
        protected Panel pnlFilterSpec;
        protected SettingSaverControl settingSaver;
        private Label lblFilterMatchStatus;
        private TableLayoutPanel tableLayoutPanel2;
        private Label lblUnsavedChanges;
        private ThemeExtender theme;
        #endregion

	    #region Constructors, destructors, finalizers

        /// <summary>
        /// Only builds the controls; the fields set by the other constructors stay null.
        /// </summary>
        protected DefineFilterForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// filterManagers must be non-empty (First throws otherwise) and filterState non-null; an
        /// unnamed, non-factory filterState is not taken as saved, so the dialog opens showing it
        /// as unsaved.
        /// </summary>
        protected DefineFilterForm(List<ScrText> scrTexts, IEnumerable<CustomFilterManager<CustomCompoundFilter>> filterManagers,
            CustomCompoundFilter filterState)
            : this()
        {
            this.scrTexts = scrTexts;
            this.filterManagers = filterManagers.ToList();

            // Set up the filter matching fields timer. This performs the "Filter Matches..." label text updates
            // after the given interval
            labelUpdateTimer.Interval = 200;
            labelUpdateTimer.Tick += labelUpdateTimer_Tick;

            // Overrides the designer's combo width of 122.
            settingSaver.ComboWidth = 180;

            customFilterManager = filterManagers.First();
            // The combo lists every manager's filters, with duplicates removed by GetAllFilters.
            settingSaver.Setup(GetAllFilters(filterManagers));

            if(filterState.IsFactoryFilter || !String.IsNullOrEmpty(filterState.Description))
                savedFilterState = filterState;

            initialFilterState = filterState;

            // These lambdas are evaluated by settingSaver on each query, so dirtiness is always
            // recomputed from the current editor state.
            settingSaver.IsDataDirty = () => !CurrentFilterSaved;
            settingSaver.SaveEnabled = () => !scrTexts.Exists(scr => scr.IsResourceProject);
        }

        protected DefineFilterForm(ScrText scrText, IEnumerable<CustomFilterManager<CustomCompoundFilter>> filterManagers,
            CustomCompoundFilter filterState) : this(new List<ScrText> {scrText}, filterManagers, filterState)
        {
        }

        /// <summary>
        /// Unhooking Tick stops a still-pending tick from starting a count thread after disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();

            labelUpdateTimer.Tick -= labelUpdateTimer_Tick;

            base.Dispose(disposing);
        }
        #endregion


        /// <summary>
        /// If nothing changed since the last save or selection, the saved object itself is
        /// returned; otherwise a newly built filter named from the combo text.
        /// </summary>
        public CustomCompoundFilter SelectedFilter
        {
            get { return CurrentFilterSaved ? savedFilterState :  CurrentFilter; }
        }

        public bool CurrentFilterSaved
        {
            // Compares the stored baseline with the editor's present state; always false when
            // nothing is saved.
            get { return savedFilterState != null && savedFilterState.Equals(CurrentFilterInternal, false); }
        }

        protected virtual CustomCompoundFilter CurrentFilterInternal
        {
            // The base throws, so every derived form must override this.
            get { throw new NotImplementedException("Derived classes must override the CurrentFilter property!"); }
        }

        /// <summary>
        /// Each read stamps the trimmed combo text as Description, e.g. "  Names  " yields "Names".
        /// </summary>
        private CustomCompoundFilter CurrentFilter
        {
            get
            {
                CustomCompoundFilter filter = CurrentFilterInternal;
                filter.Description = CurrentItemName;
                return filter;
            }
        }

        private string CurrentItemName { get { return settingSaver.CurrentItemName.Trim(); } }


        /// <summary>
        /// Maps WinForms results: OK, Yes and Retry become OK; Abort and No become Abort; Cancel
        /// stays Cancel; any other result, such as Ignore, throws.
        /// </summary>
        public DialogResultAdapter ShowDialog()
        {
            DialogResult result = base.ShowDialog();
            switch (result)
            {
                case DialogResult.OK:
                case DialogResult.Yes:
                case DialogResult.Retry:
                    return DialogResultAdapter.OK;

                case DialogResult.Abort:
                case DialogResult.No:
                    return DialogResultAdapter.Abort;

                case DialogResult.Cancel:
                    return DialogResultAdapter.Cancel;

                default:
                    throw new NotImplementedException(result.ToString());
            }
        }

        protected void UpdateFilterMatchStatus()
        {
			// Call immediately so that the user has an indication that 
			// something is happening.
			lblFilterMatchStatus.Text = Localizer.Str("DefineFilterForm_1", "Updating...");

			// Restart the timer that does the text update so that we don't update the text while
			// the user is with in a non-sensitive interval.
			labelUpdateTimer.Stop();
			// Stop then Start restarts the interval, so edits 50 ms apart produce one tick 200 ms
			// after the last one.
			labelUpdateTimer.Start();

			// The unsaved-changes label is updated at once, not debounced like the count.
			UpdateUnsavedFilterLabel();
        }

		#region Protected Methods to be overridden by children
		protected virtual void ResetFilter()
        {
            throw new NotImplementedException("Derived classes must override the ResetFilter method!");
        }

        protected virtual void UpdateForSelectedItem(CustomCompoundFilter item)
        {
            throw new NotImplementedException("Derived classes must override the UpdateForSelectedItem method!");
        }

        /// <summary>
        /// Called on a background thread; a negative locationFilterMatches or a null description
        /// selects the shorter label text.
        /// </summary>
        protected virtual void GetCurrentFilterMatches(out int allBooksMatches, out int locationFilterMatches, out string locationFilterDescription)
        {
            throw new NotImplementedException("Derived classes must override the GetCurrentFilterMatches method!");
        }

        protected virtual void UpdateAdapter()
        {
            throw new NotImplementedException("Derived classes must override the UpdateAdapter method!");
        }
        #endregion

		#region Event handlers
		private void btnResetAll_Click(object sender, EventArgs e)
        {
            settingSaver_reset();
        }

        /// <summary>
        /// Reloads filters from storage and rebuilds the combo, then clears the name and baseline
        /// before ResetFilter clears the derived editor; the unsaved label is blanked directly
        /// rather than recomputed.
        /// </summary>
        private void settingSaver_reset()
        {
            foreach (var ctrp in filterManagers)
		        ctrp.ReloadFilters();

            settingSaver.Setup(GetAllFilters(filterManagers));
           
            settingSaver.CurrentItemName = "";
            savedFilterState = null;

             ResetFilter();
            lblUnsavedChanges.Text = "";
        }

        private void settingSaver_ItemSave(object sender, EventArgs e)
        {
            // Captured once so every selected project receives the same name.
            string currentItemName = CurrentItemName;

            // If saving in multiple projects' filter managers, ask which project(s) to save this into
            if (filterManagers.Count > 1)
            {
                using (var dialog = new SelectScrTextsForm(Localizer.Str("DefineFilterForm_2", "Select Projects to Save Into"),
                                                           filterManagers.Select(fm => fm.ScrText), new List<ScrText>
                                                               {
                                                                   scrTexts[0]
                                                               }, false, false))
                {
                    dialog.AllowMultipleSelections = true;
                    dialog.DisplayProjectFilters = true;

                    // Cancelling or selecting nothing returns before anything is saved or the
                    // combo is rebuilt.
                    if (dialog.ShowDialog() != DialogResult.OK || dialog.Selections.Count == 0)
                        return;

                    foreach (var fm in filterManagers)
                        if (dialog.Selections.Contains(fm.ScrText))
                            SaveFilter(fm, currentItemName);
                }
            }
            // Otherwise, save filter into the current project's filter manager.
            else
            {
                SaveFilter(customFilterManager, currentItemName);
            }

            // Rebuilds the combo so newly saved names appear, then recomputes the dirty label
            // against the new baseline.
            settingSaver.Setup(GetAllFilters(filterManagers));
            UpdateUnsavedFilterLabel();
        }

        /// <summary>
        /// An existing filter of the same name is replaced only if the user answers Yes; on No,
        /// neither the manager nor the baseline changes. Each save creates a fresh CurrentFilter,
        /// so after saving into two projects the baseline is the one added last.
        /// </summary>
        private void SaveFilter(CustomFilterManager<CustomCompoundFilter> filterManager, string currentItemName)
        {
            CustomCompoundFilter filter = filterManager.GetFilterWithName(currentItemName);
            if (filter != null)
            {
                // Overwrite existing
                if (Alert.Show(string.Format(Localizer.Str("DefineFilterForm_3", "Replace existing selection in {0}?"),
                                             filterManager.ScrText.Name), Localizer.Str("DefineFilterForm_4", "Paratext"),
                               AlertButtons.YesNo, AlertLevel.Warning, AlertDefaultButton.Button1, false) != AlertResult.Yes)
                    return;
                filterManager.DeleteFilter(filter);
            }

            savedFilterState = CurrentFilter;
            filterManager.AddFilter(savedFilterState);
        }

        /// <summary>
        /// Deletes through customFilterManager only, passing all scrTexts, then performs a full
        /// reset.
        /// </summary>
        private void settingSaver_ItemDeleted(object sender, EventArgs e)
        {
            // Delete the filter, if one is selected
            CustomCompoundFilter filter = (CustomCompoundFilter) settingSaver.CurrentItem;
            if (filter != null)
                customFilterManager.DeleteFilter(filter, scrTexts);

            savedFilterState = null;
            settingSaver_reset();
        }

        private void settingSaver_ItemSelected(object sender, EventArgs e)
        {
            // A chosen combo item becomes the saved baseline; a null selection falls back to a
            // full reset.
            savedFilterState = (CustomCompoundFilter) settingSaver.CurrentItem;

            if (savedFilterState != null)
            {
                UpdateForSelectedItem(savedFilterState);
			    UpdateUnsavedFilterLabel();
            }
            else
                settingSaver_reset();
		}

		private void labelUpdateTimer_Tick(object sender, EventArgs e)
		{
			// Stopping makes each tick one-shot until UpdateFilterMatchStatus restarts the timer.
			labelUpdateTimer.Stop();

			// Cancel the last update thread that hasn't done its job yet, since it will just be overwritten
			if (itemMatchesThread != null && itemMatchesThread.IsAlive)
				itemMatchesThread.Priority = ThreadPriority.Lowest;
			itemMatchesThread = null;

			if (IsDisposed)
				return;

			// Update the filter adapter with the latest filter settings so that the updated filter can be
			// tested.
			UpdateAdapter();

			itemMatchesThread = new Thread(() =>
				{
					int locationFilterMatches;
					string locationFilterDescription;
					int filterMatches;
					// Kept for the staleness comparison below.
					var thisThread = Thread.CurrentThread;
					Thread.Sleep(100);
					try
					{
						// Get the latest number of matching items as this is a time-expensive operation that we 
						// don't want to do on the UI thread.
						GetCurrentFilterMatches(out filterMatches, out locationFilterMatches,
							out locationFilterDescription);
					}
					catch (Exception)
					{
						// Quick check: if we are now making updates to the labels in a thread that received
						// out-of-date data, then make sure that these results don't get displayed. For
						// example, if we at one point have selected the "Books" view, but we have changed it
						// to the "Chapters" view before this thread has finished.
						return;
					}

					// A newer tick has replaced the field, or FormClosing has cleared it, so this
					// result is stale and must not touch the labels.
					if (thisThread != itemMatchesThread)
						return;

					try
					{
						// Use matching rows if book count is different and tabs aren't simplified 
						if (locationFilterMatches >= 0 && locationFilterDescription != null)
						{
							// Example: 12 matches in the location, 340 in a project named ABC
							// gives "Filter matches 12 items in <description>, 340 items in
							// project ABC".
							ProgressUtils.InvokeOnUIThread(() =>
							                               lblFilterMatchStatus.Text = string.Format(Localizer.Str("DefineFilterForm_5", "Filter matches {0} items in "
							                                   + "{1}, {2} items in project {3}"),
							                                                                         locationFilterMatches, locationFilterDescription,
							                                                                         filterMatches, scrTexts[0].Name));
						}
						else
						{
							ProgressUtils.InvokeOnUIThread(() =>
							                               lblFilterMatchStatus.Text = string.Format(
							                                   Localizer.Str("DefineFilterForm_6", "Filter matches {0} items in project {1}"),
							                                   filterMatches, scrTexts[0].Name));
						}
					}
					catch
					{
					}

					// Reached only by the current worker, marking that no count is in flight.
					itemMatchesThread = null;
				});
			itemMatchesThread.Name = "FindItemMatches";
			itemMatchesThread.Priority = ThreadPriority.BelowNormal;
			itemMatchesThread.IsBackground = true;
			itemMatchesThread.Start();
		}

        /// <summary>
        /// Runs after construction; the combo name is set only for a described filter, so an
        /// unnamed one keeps the default combo text.
        /// </summary>
        private void DefineFilterForm_Load(object sender, EventArgs e)
        {
            if (initialFilterState == null)
                return;

            if (!string.IsNullOrEmpty(initialFilterState.Description))
                settingSaver.CurrentItemName = initialFilterState.Description;

            UpdateForSelectedItem(initialFilterState);
            UpdateUnsavedFilterLabel();
        }

        /// <summary>
        /// Clearing itemMatchesThread makes any running worker fail its staleness check, so no
        /// label is written after closing.
        /// </summary>
        private void DefineFilterForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            labelUpdateTimer.Stop();
            labelUpdateTimer.Tick -= labelUpdateTimer_Tick;
            itemMatchesThread = null;
        }
		#endregion


		#region Helper methods
		/// <summary>
		/// An empty or default name means the filter was never saved; a typed name means an
		/// existing filter has unsaved edits.
		/// </summary>
		private void UpdateUnsavedFilterLabel()
        {
            if (CurrentFilterSaved)
                lblUnsavedChanges.Text = "";
            else
            {
                bool unsaved = String.IsNullOrEmpty(settingSaver.CurrentItemName) ||
                               settingSaver.CurrentItemName == SettingSaverControl.defaultText;
                lblUnsavedChanges.Text = unsaved ? Localizer.Str("DefineFilterForm_7", "This filter is not saved.") : Localizer.Str("DefineFilterForm_8", "The changes are not saved.");
            }

            settingSaver.UpdateUI();
        }

        /// <summary>
        /// Keeps the first filter for each distinct ToString text, in manager order; two projects
        /// each holding a filter with the same text yield one entry, taken from the first manager.
        /// </summary>
        private static List<CustomCompoundFilter> GetAllFilters(IEnumerable<CustomFilterManager<CustomCompoundFilter>> filterManagers)
        {
            List<CustomCompoundFilter> result = new List<CustomCompoundFilter>();

            // Only add the filters concatenated with the setting filters that aren't already showing
            foreach (var filter in filterManagers.SelectMany(fm => fm.Filters))
            {
                if (!result.Any(fil => fil.ToString().Equals(filter.ToString())))
                    result.Add(filter);
            }

            return result;
        }
        #endregion

        /// <summary> 
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.lblFilterMatchStatus = new System.Windows.Forms.Label();
            this.btnResetAll = new System.Windows.Forms.Button();
            this.pnlFilterSpec = new System.Windows.Forms.Panel();
            this.settingSaver = new Paratext.Base.SettingSaverControl();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.lblUnsavedChanges = new System.Windows.Forms.Label();
            this.theme = new ThemeExtender();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.theme)).BeginInit();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.AutoSize = true;
            this.tableLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel1.ColumnCount = 3;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.btnOk, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.btnCancel, 2, 1);
            this.tableLayoutPanel1.Controls.Add(this.lblFilterMatchStatus, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.btnResetAll, 0, 1);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 299);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(532, 52);
            this.tableLayoutPanel1.TabIndex = 0;
            this.theme.SetThemeForeColor(this.tableLayoutPanel1, "text_normal");
            // 
            // btnOk
            // 
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Location = new System.Drawing.Point(373, 26);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.TabIndex = 6;
            this.btnOk.Text = "OK";
            this.theme.SetThemeForeColor(this.btnOk, "text_normal");
            this.btnOk.UseVisualStyleBackColor = true;
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(454, 26);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 7;
            this.btnCancel.Text = "Cancel";
            this.theme.SetThemeForeColor(this.btnCancel, "text_normal");
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // lblFilterMatchStatus
            // 
            this.lblFilterMatchStatus.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.lblFilterMatchStatus.AutoSize = true;
            this.tableLayoutPanel1.SetColumnSpan(this.lblFilterMatchStatus, 3);
            this.lblFilterMatchStatus.ForeColor = System.Drawing.SystemColors.GrayText;
            this.lblFilterMatchStatus.Location = new System.Drawing.Point(5, 5);
            this.lblFilterMatchStatus.Margin = new System.Windows.Forms.Padding(5);
            this.lblFilterMatchStatus.Name = "lblFilterMatchStatus";
            this.lblFilterMatchStatus.Size = new System.Drawing.Size(522, 13);
            this.lblFilterMatchStatus.TabIndex = 8;
            this.lblFilterMatchStatus.Text = "# Replace me (Don\'t localize)";
            this.theme.SetThemeForeColor(this.lblFilterMatchStatus, "text_normal");
            // 
            // btnResetAll
            // 
            this.btnResetAll.AutoSize = true;
            this.btnResetAll.Location = new System.Drawing.Point(3, 26);
            this.btnResetAll.MinimumSize = new System.Drawing.Size(75, 23);
            this.btnResetAll.Name = "btnResetAll";
            this.btnResetAll.Size = new System.Drawing.Size(75, 23);
            this.btnResetAll.TabIndex = 1;
            this.btnResetAll.Text = "Reset All";
            this.theme.SetThemeForeColor(this.btnResetAll, "text_normal");
            this.btnResetAll.UseVisualStyleBackColor = true;
            this.btnResetAll.Click += new System.EventHandler(this.btnResetAll_Click);
            // 
            // pnlFilterSpec
            // 
            this.pnlFilterSpec.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlFilterSpec.Location = new System.Drawing.Point(0, 34);
            this.pnlFilterSpec.Name = "pnlFilterSpec";
            this.pnlFilterSpec.Size = new System.Drawing.Size(532, 265);
            this.pnlFilterSpec.TabIndex = 0;
            this.theme.SetThemeForeColor(this.pnlFilterSpec, "text_normal");
            // 
            // settingSaver
            // 
            this.settingSaver.AutoSize = true;
            this.settingSaver.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.settingSaver.ComboWidth = 122;
            this.settingSaver.Location = new System.Drawing.Point(3, 3);
            this.settingSaver.MaxItemNameChars = 31;
            this.settingSaver.Name = "settingSaver";
            this.settingSaver.Size = new System.Drawing.Size(176, 28);
            this.settingSaver.TabIndex = 5;
            this.settingSaver.ItemDeleted += new System.EventHandler(this.settingSaver_ItemDeleted);
            this.settingSaver.ItemSelected += new System.EventHandler(this.settingSaver_ItemSelected);
            this.settingSaver.ItemSave += new System.EventHandler(this.settingSaver_ItemSave);
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.AutoSize = true;
            this.tableLayoutPanel2.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel2.ColumnCount = 2;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.Controls.Add(this.settingSaver, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.lblUnsavedChanges, 1, 0);
            this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Top;
            this.tableLayoutPanel2.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 1;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.Size = new System.Drawing.Size(532, 34);
            this.tableLayoutPanel2.TabIndex = 1;
            this.theme.SetThemeForeColor(this.tableLayoutPanel2, "text_normal");
            // 
            // lblUnsavedChanges
            // 
            this.lblUnsavedChanges.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.lblUnsavedChanges.AutoSize = true;
            this.lblUnsavedChanges.Location = new System.Drawing.Point(185, 10);
            this.lblUnsavedChanges.Name = "lblUnsavedChanges";
            this.lblUnsavedChanges.Size = new System.Drawing.Size(344, 13);
            this.lblUnsavedChanges.TabIndex = 6;
            this.lblUnsavedChanges.Text = "# Replace me (Don\'t localize)";
            this.theme.SetThemeForeColor(this.lblUnsavedChanges, "text_normal");
            // 
            // DefineFilterForm
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(532, 351);
            this.Controls.Add(this.pnlFilterSpec);
            this.Controls.Add(this.tableLayoutPanel2);
            this.Controls.Add(this.tableLayoutPanel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DefineFilterForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "REPLACE ME! (Don\'t localize)";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.DefineFilterForm_FormClosing);
            this.Load += new System.EventHandler(this.DefineFilterForm_Load);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.theme)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
