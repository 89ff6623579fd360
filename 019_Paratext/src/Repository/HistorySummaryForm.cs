/*
 * A dockable window that lists a project's revision history and lets the user filter it, open
 * differences for a revision, or restore books from one. Setup binds the window to a project and
 * builds a filter adapter. FinalizeInitialLoad then schedules UpdateRevisionList, which loads
 * every revision once in a background execution, filters them through the adapter, and hands the
 * result to the revisions control on the UI thread. Filter changes, debounced search text and
 * writes to the project repository each call UpdateRevisionList again, and each call cancels the
 * previous run. A memento saves the project, filters, reference and expand state so SetState and
 * then LoadMemento can rebuild the window.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using NetLoc;
using PtxUtils;
using PtxUtils.Progress;
using Paratext.Base;
using Paratext.Base.CommonForms;
using Paratext.Base.Filters;
using Paratext.Base.ParatextWindows;
using Paratext.Data;
using Paratext.Data.Filters;
using Paratext.Data.Repository;
using Paratext.Repository.Filters;
using Paratext.ToolsMenu;
using SIL.Scripture;
using PtxUtils.UI.Winforms;

namespace Paratext.Repository
{
	/// <summary>
	/// This window is used for informing the user about changes that have occurred in their project.
	/// </summary>
	public class HistorySummaryForm : ParatextWindowWithMenus
	{
		/// <summary>
		/// Gets revision ids lazily from allRevisions, so it yields nothing until the first load
		/// has finished.
		/// </summary>
		private readonly CollapsibleItemsHelper collapsibleItemsHelper;
		private VersionedText versionedText;
		private RevisionsFilterSelectionAdapter filterAdapter;
		private FilterUIManager<RevisionChangeInfo> filterUIManager;
		private BackgroundExecution filterRevisionsExecution;
		/// <summary>
		/// Null means the revisions must be loaded on the next UpdateRevisionList; Setup resets it
		/// to null, so each Setup triggers one fresh load.
		/// </summary>
		private HgRevisionCollection allRevisions;
		private HgRevisionCollection filteredRevisions;
		private ScrText scrText;
		private bool initiallyExpandAll;
		/// <summary>
		/// Guard flag set while the form itself changes filter or text state, so
		/// filterAdapter_FilterChanged and txtSearchText_TextChanged ignore those changes.
		/// </summary>
		private bool initializing;

		private IContainer components;
		private RevisionsControl uiRevList;
		private MenuStrip menuStrip1;
		private ToolStrip toolStrip1;
		private ToolStripButton uiRevertBooks;
		private ToolStripSeparator toolStripSeparator2;
		private ToolStripDropDownButton cmbxFilter;
		private ToolStripSeparator toolStripSeparator1;
		private ToolStripDropDownButton cmbxLocationFilter;
		private ToolStripSeparator toolStripSeparator3;
		private ToolStripButton btnExpandCollapse;
		private ToolStripTextBox txtSearchText;
		private Timer searchTextTimer;
		private Base.Themes.ThemeExtender theme;

		public HistorySummaryForm() : base(true)
		{
			InitializeComponent();
			PtxUtils.UI.DialogRestorer.Register(this);
			ParatextLocalizer.Ctrl(this);

			WriteLockManager.Default.AddFormChangeListener(this, ChangeListener);

			// The lambda reads the allRevisions field at call time rather than capturing a
			// snapshot, so revisions loaded later are still seen.
			collapsibleItemsHelper = new CollapsibleItemsHelper(btnExpandCollapse, () =>
				allRevisions == null ? Enumerable.Empty<string>() : allRevisions.Select(rev => rev.Id));
			uiRevList.CollapsableItemsHelper = collapsibleItemsHelper;
			var caption = Localizer.Str("HistorySummaryForm_1", "Search project history");
			var searchTextBoxTextBoxPrompt = PtxUtils.UI.PromptHelper.CreatePrompt(txtSearchText.TextBox, caption,
				Base.Themes.ThemeEx.GetColor(Data.Themes.Theme.Current, "text_dimmed"), false);
			searchTextBoxTextBoxPrompt.TooltipText = caption;
		}

		/// <summary>
		/// Can run more than once (LoadMemento calls it), so it disposes any earlier
		/// FilterUIManager before building new filter state.
		/// </summary>
		public void Setup(ScrText scrText, VerseRef verseRef, CustomLocationFilterBase locationFilter = null, CustomCompoundFilter filter = null, bool initiallyExpandAll = false)
		{
			// Assigning the filter states and reference below could raise FilterChanged; the flag
			// keeps that from starting a list update before loading is scheduled.
			initializing = true;
			filterUIManager?.Dispose();

			this.scrText = scrText;
			versionedText = VersioningManager.Get(scrText);
			allRevisions = null;
			this.initiallyExpandAll = initiallyExpandAll;

			filterAdapter = new RevisionsFilterSelectionAdapter(scrText);

			if (locationFilter != null)
				filterAdapter.LocationFilterState = locationFilter;

			if (filter != null)
				filterAdapter.CompoundFilterState = filter;

			Reference = verseRef;
			filterAdapter.Update(verseRef, false);
			filterAdapter.FilterChanged += filterAdapter_FilterChanged;

			initializing = false;

			// FilterUIManager and the admin-only revert button are set up on a later UI-thread
			// pass, after the adapter is fully configured.
			ProgressUtils.InvokeLaterOnUIThread(() =>
			{
				filterUIManager =
					new FilterUIManager<RevisionChangeInfo>(filterAdapter, cmbxFilter, cmbxLocationFilter);
				uiRevertBooks.Enabled = ScriptureText.Permissions.AmAdministrator;
				UpdateWindowTitle();
			});
		}

		private HgRevision Revision => uiRevList.SelectedRevision;

		public override WindowCategory WindowCategory => WindowCategory.Default;

		public override ScrText ScriptureText => scrText;

		protected override void OnReferenceChanged(VerseRef oldReference, VerseRef newReference)
		{
			// Passes false so moving the reference updates the adapter without refiltering the
			// list on its own.
			filterAdapter.Update(newReference, shouldExecuteFilterChange: false);
			base.OnReferenceChanged(oldReference, newReference);
		}

		protected override ParatextWindowMemento CreateMementoInternal()
		{
			var memento = new HistorySummaryFormMemento();
			memento.SaveLocation(this);
			memento.ScrTextName = ScriptureText.Name;
			memento.ScrTextId = ScriptureText.Guid;
			memento.LocationFilter = filterAdapter.LocationFilterState;
			memento.Filter = filterAdapter.CompoundFilterState;
			memento.Reference = Reference;
			memento.ExpandAllVersions = collapsibleItemsHelper.AllItemsExpanded;
			memento.ScrollingGroup = ScrollingGroup;
			return memento;
		}

		protected override void SetState(ParatextWindowMemento memento)
		{
			// Must run before LoadMemento, which passes the scrText found here on to Setup.
			var mem = (HistorySummaryFormMemento)memento;
			mem.RestoreLocation(this);
			scrText = ScrTextCollection.FindById(mem.ScrTextId, mem.ScrTextName, false, false, true);
			// A project that can no longer be found aborts the restore through
			// RestoreMementoException.
			if (scrText == null)
				throw new RestoreMementoException();
		}

		protected override void LoadMemento(ParatextWindowMemento memento)
		{
			var mem = (HistorySummaryFormMemento)memento;
			Setup(scrText, Reference, mem.LocationFilter, mem.Filter, mem.ExpandAllVersions);
		}

		/// <summary>
		/// This method is called after the dock panel has finished its load/layout.
		/// This work can slow down initial load, so postpone until we know the user
		/// sees something.
		/// </summary>
		protected override void FinalizeInitialLoad()
		{
			ProgressUtils.InvokeLaterOnUIThread(UpdateRevisionList);
		}

		public override void UpdateWindowTitle()
		{
			// For example, a count of 1 gives "Project History (1 Version)" and a count of 3 gives
			// "Project History (3 Versions)".
			var title = $"Project History ({uiRevList.RevisionCount} {(uiRevList.RevisionCount == 1 ? Localizer.Str("HistorySummaryForm_2", "Version") : Localizer.Str("HistorySummaryForm_3", "Versions"))})";
			ControlExtensions.SetCaptionText(this, title + ": " + ScriptureText.Name);
			DockHandler.ToolTipText = $"{title}\n{ScriptureText}";
		}

		public override void Save()
		{
			//Nothing to save
		}

		public override bool PrepareToClose() => true;

		#region Privates and Overridden methods
		/// <summary>
		/// Called when changes have been made to the project.
		/// </summary>
		private void ChangeListener(WriteLock writeLock, WriteScope writeScope)
		{
			// Deferred to the UI thread. A null versionedText means Setup has not run yet. The
			// window closes if the project was removed and refreshes only when the write touched
			// this project's repository.
			ProgressUtils.InvokeLaterOnUIThread(() =>
			{
				if (versionedText == null)
					return;

				if (!ScrTextCollection.IsPresent(ScriptureText))
				{
					Close();
					return;
				}

				if (writeScope.Contains(WriteScope.ProjectRepository(ScriptureText)))
					UpdateRevisionList();
			});
		}

		private void filterAdapter_FilterChanged()
		{
			if (initializing || IsDisposed)
				return;

			// Raising the guard while writing the text box stops TextChanged from restarting the
			// timer and sending the same text back into the adapter.
			initializing = true;
			txtSearchText.Text = filterAdapter.FilterText;
			initializing = false;

			UpdateRevisionList();
		}

		private void uiRevList_GotoLinkClick(object sender, GotoLinkClickEventArgs e)
		{
			//Show the differences for this revision and all older revisions using this version's reference.
			var form = (DifferencesToolForm)MainForm.Current.Windows.FindOrCreateDifferenceToolWindow(ScriptureText, false);
			form.Setup(DiffToolConfigurationInfo.ForRevisions(ScriptureText,
				allRevisions[e.RevisionId], null, e.VerseRef, DiffToolDisplayOptions.All), true);
			MainForm.Current.Windows.ShowWindow(form, OpenAsType.Default);
		}

		private void txtSearchText_TextChanged(object sender, EventArgs e)
		{
			// Only act on user-change events
			if (initializing)
			{
				return;
			}
			// Restarting the timer on each keystroke debounces input: typing "abc" quickly gives a
			// single tick 300 ms after the last key.
			searchTextTimer.Stop();
			searchTextTimer.Start();
		}

		private void searchTextTimer_Tick(object sender, EventArgs e)
		{
			// One-shot use: stopping here means one tick per pause in typing.
			searchTextTimer.Stop();

			filterAdapter.FilterText = txtSearchText.Text;
		}

		private void uiRevertBooks_Click(object sender, EventArgs e)
		{
			// The button is already disabled for non-administrators, but the permission is checked
			// again here before any restore.
			if (!ScriptureText.Permissions.WarnIfNotAdministrator())
				return; // We don't have this permission, so even though this button shouldn't have been enabled, go ahead and exit

			if (Revision == null)
			{
				Alert.Show(Localizer.Str("HistorySummaryForm_4", "Please first select a revision"),
					Localizer.Str("HistorySummaryForm_5", "Paratext"),
					AlertButtons.OK, AlertLevel.Information);
				return;
			}

			// Only books known in the selected revision are offered in the chooser.
			BookSet versionsBooks = new BookSet();
			foreach (var bookId in versionedText.GetKnownBooks(Revision))
				versionsBooks.Add(bookId);

			using (var bookChooserForm = new BookChooserForm(Localizer.Str("HistorySummaryForm_6", "Select which books to restore"),
				versionsBooks, new BookSet(), null, false, true))
			{
				if (bookChooserForm.ShowDialog(this) == DialogResult.OK)
				{
					var bookSelection = (BookSet)bookChooserForm.SelectedPassages;
					// An OK with no books selected ends quietly, without a confirmation prompt.
					if (bookSelection.Count == 0)
						return;

					var alertMsg = string.Format(
						Localizer.Str("HistorySummaryForm_7", "Overwrite {0} with the version from {1}?"),
						bookSelection.Summary(), Revision.CommitTimeStamp.DateTime.ToLongDateString());
					var result = Alert.Show(alertMsg, Localizer.Str("HistorySummaryForm_8", "Restore Over Books?"), AlertButtons.OKCancel,
						AlertLevel.Warning);
					if (result == AlertResult.OK)
					{
						// Attempt to restore books; if successful, close this form
						if (versionedText.RestoreRevision(Revision, bookSelection))
							Close();
					}
				}
			}
		}

		private void HistorySummaryForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Cancel any queued process.
			filterRevisionsExecution?.Cancel();
		}

		/// <summary>
		/// Any queued run is cancelled first so that only the newest filter state reaches the list.
		/// </summary>
		private void UpdateRevisionList()
		{
			// Cancel any queued process.
			filterRevisionsExecution?.Cancel();

			filterRevisionsExecution = uiRevList.ExecuteInBackground("", CancelModes.RequestCancel,
				progressControl =>
				{
					// Bring up all the revisions when first opening - then never again.
					if (allRevisions == null)
					{
						// The toolbar is disabled during the first load so filters can't change
						// mid-load; both the success and error paths re-enable it.
						ProgressUtils.InvokeOnUIThread(() => toolStrip1.Enabled = false);
						progressControl.Title = Localizer.Str("HistorySummaryForm_9", "Loading revisions...");
						allRevisions = HgRevisionCollection.Get(ScriptureText, true);
						// The adapter gets the full collection before filtering.
						filterAdapter.AllRevisions = allRevisions;
						ProgressUtils.InvokeOnUIThread(() =>
						{
							toolStrip1.Enabled = true;
							if (initiallyExpandAll)
								collapsibleItemsHelper.ExpandCollapseAll(true);
						});
					}

					// Filter the revisions
					progressControl.Title = Localizer.Str("HistorySummaryForm_10", "Filtering revisions...");
					filterAdapter.Initialize();
					// Filtering runs on the background thread; only the control updates are
					// marshalled to the UI thread.
					filteredRevisions = allRevisions.FilterRevisions(filterAdapter);
					ProgressUtils.InvokeOnUIThread(() =>
					{
						uiRevList.Setup(filteredRevisions, true);
						// The first revision is selected only when the filtered list is non-empty,
						// so an empty result leaves no selection.
						if (filteredRevisions.Count > 0)
							uiRevList.SelectedIndex = 0;
						UpdateWindowTitle();
					});
					filterRevisionsExecution = null;
				}, () => { }, exception =>
				{
					// Queued rather than invoked directly, with an IsDisposed check, because the
					// form may have closed before the error is shown.
					ProgressUtils.InvokeLaterOnUIThread(() =>
					{
						if (IsDisposed)
							return;
						toolStrip1.Enabled = true;
						Alert.Show(exception.Message, Localizer.Str("HistorySummaryForm_5", "Paratext"),
							AlertButtons.OK, AlertLevel.Warning);
					});
				}, null);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}
		#endregion

		private void InitializeComponent()
		{
			this.components = new Container();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(HistorySummaryForm));
			this.toolStrip1 = new ToolStrip();
			this.cmbxFilter = new ToolStripDropDownButton();
			this.toolStripSeparator1 = new ToolStripSeparator();
			this.cmbxLocationFilter = new ToolStripDropDownButton();
			this.toolStripSeparator2 = new ToolStripSeparator();
			this.txtSearchText = new ToolStripTextBox();
			this.toolStripSeparator3 = new ToolStripSeparator();
			this.btnExpandCollapse = new ToolStripButton();
			this.uiRevertBooks = new ToolStripButton();
			this.menuStrip1 = new MenuStrip();
			this.uiRevList = new RevisionsControl();
			this.searchTextTimer = new Timer(this.components);
			this.theme = new Base.Themes.ThemeExtender();
			this.toolStrip1.SuspendLayout();
			((ISupportInitialize)this.theme).BeginInit();
			this.SuspendLayout();
			// 
			// toolStrip1
			// 
			this.toolStrip1.AllowMerge = false;
			this.toolStrip1.Items.AddRange(new ToolStripItem[] {
				this.cmbxFilter,
				this.toolStripSeparator1,
				this.cmbxLocationFilter,
				this.toolStripSeparator2,
				this.txtSearchText,
				this.toolStripSeparator3,
				this.btnExpandCollapse,
				this.uiRevertBooks});
			this.toolStrip1.Location = new Point(0, 0);
			this.toolStrip1.Name = "toolStrip1";
			this.toolStrip1.Size = new Size(613, 25);
			this.toolStrip1.TabIndex = 0;
			this.theme.SetThemeForeColor(this.toolStrip1, "text_normal");
			// 
			// cmbxFilter
			// 
			this.cmbxFilter.AutoSize = false;
			this.cmbxFilter.AutoToolTip = false;
			this.cmbxFilter.DisplayStyle = ToolStripItemDisplayStyle.Text;
			this.cmbxFilter.Image = (Image)resources.GetObject("cmbxFilter.Image");
			this.cmbxFilter.ImageTransparentColor = Color.Magenta;
			this.cmbxFilter.Name = "cmbxFilter";
			this.cmbxFilter.Size = new Size(150, 22);
			this.theme.SetThemeForeColor(this.cmbxFilter, "text_normal");
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new Size(6, 25);
			// 
			// cmbxLocationFilter
			// 
			this.cmbxLocationFilter.AutoSize = false;
			this.cmbxLocationFilter.DisplayStyle = ToolStripItemDisplayStyle.Text;
			this.cmbxLocationFilter.Image = (Image)resources.GetObject("cmbxLocationFilter.Image");
			this.cmbxLocationFilter.ImageTransparentColor = Color.Magenta;
			this.cmbxLocationFilter.Name = "cmbxLocationFilter";
			this.cmbxLocationFilter.Size = new Size(120, 22);
			this.theme.SetThemeForeColor(this.cmbxLocationFilter, "text_normal");
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			this.toolStripSeparator2.Size = new Size(6, 25);
			// 
			// txtSearchText
			// 
			this.txtSearchText.AutoSize = false;
			this.txtSearchText.Font = new Font("Segoe UI", 9F);
			this.txtSearchText.Name = "txtSearchText";
			this.txtSearchText.Size = new Size(150, 22);
			this.txtSearchText.TextChanged += new EventHandler(this.txtSearchText_TextChanged);
			// 
			// toolStripSeparator3
			// 
			this.toolStripSeparator3.Name = "toolStripSeparator3";
			this.toolStripSeparator3.Size = new Size(6, 25);
			// 
			// btnExpandCollapse
			// 
			this.btnExpandCollapse.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.btnExpandCollapse.Image = (Image)resources.GetObject("btnExpandCollapse.Image");
			this.btnExpandCollapse.ImageTransparentColor = Color.Magenta;
			this.btnExpandCollapse.Name = "btnExpandCollapse";
			this.btnExpandCollapse.Size = new Size(23, 22);
			this.theme.SetThemeForeColor(this.btnExpandCollapse, "text_normal");
			// 
			// uiRevertBooks
			// 
			this.uiRevertBooks.Image = (Image)resources.GetObject("uiRevertBooks.Image");
			this.uiRevertBooks.Name = "uiRevertBooks";
			this.uiRevertBooks.Size = new Size(104, 22);
			this.uiRevertBooks.Text = "Revert Books...";
			this.theme.SetThemeForeColor(this.uiRevertBooks, "text_normal");
			this.uiRevertBooks.ToolTipText = "Select and revert books to the specified revision";
			this.uiRevertBooks.Click += new EventHandler(this.uiRevertBooks_Click);
			// 
			// menuStrip1
			// 
			this.menuStrip1.Location = new Point(0, 0);
			this.menuStrip1.Name = "menuStrip1";
			this.menuStrip1.Size = new Size(629, 20);
			this.menuStrip1.TabIndex = 2;
			this.menuStrip1.Text = "menuStrip1";
			this.theme.SetThemeForeColor(this.menuStrip1, "text_normal");
			this.menuStrip1.Visible = false;
			// 
			// uiRevList
			// 
			this.uiRevList.Dock = DockStyle.Fill;
			this.uiRevList.Location = new Point(0, 25);
			this.uiRevList.Margin = new Padding(4);
			this.uiRevList.Name = "uiRevList";
			this.uiRevList.ShowHeader = true;
			this.uiRevList.Size = new Size(613, 321);
			this.uiRevList.TabIndex = 1;
			this.uiRevList.GotoLinkClick += new EventHandler<GotoLinkClickEventArgs>(this.uiRevList_GotoLinkClick);
			// 
			// searchTextTimer
			// 
			this.searchTextTimer.Interval = 300;
			this.searchTextTimer.Tick += new EventHandler(this.searchTextTimer_Tick);
			// 
			// HistorySummaryForm
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(613, 346);
			this.Controls.Add(this.uiRevList);
			this.Controls.Add(this.toolStrip1);
			this.Controls.Add(this.menuStrip1);
			this.Icon = (Icon)resources.GetObject("$this.Icon");
			this.MainMenuStrip = this.menuStrip1;
			this.Name = "HistorySummaryForm";
			this.Text = "Project History";
			this.FormClosing += new FormClosingEventHandler(this.HistorySummaryForm_FormClosing);
			this.toolStrip1.ResumeLayout(false);
			this.toolStrip1.PerformLayout();
			((ISupportInitialize)this.theme).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}

	/// <summary>
	/// Saved window state that CreateMementoInternal fills and SetState with LoadMemento read back
	/// when the window is restored.
	/// </summary>
	public class HistorySummaryFormMemento : ParatextWindowMemento
	{
		/// <summary>
		/// Names the form type this memento recreates.
		/// </summary>
		public override string WindowType => typeof(HistorySummaryForm).AssemblyQualifiedName;
		public override string LocalizedName => 
			string.Format(Localizer.Str("HistorySummaryForm_11", "Version History window for {0}"), ScrTextName);

		/// <summary>
		/// These filters, together with ExpandAllVersions, are handed straight to Setup by
		/// LoadMemento.
		/// </summary>
		public CustomLocationFilterBase LocationFilter;
		public CustomCompoundFilter Filter;
		public bool ExpandAllVersions;
		public double Zoom = 1.0;

		public HistorySummaryFormMemento()
		{
		}
	}
}
