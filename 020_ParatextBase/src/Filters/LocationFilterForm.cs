using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using NetLoc;
using Paratext.Base.CommonForms;
using Paratext.Base.Help;
using Paratext.Base.ProjectProgress;
using Paratext.Base.Themes;
using Paratext.Data;
using Paratext.Data.Filters;
using PtxUtils;
using PtxUtils.UI;
using SIL.Scripture;

namespace Paratext.Base.Filters
{
	public partial class LocationFilterForm : Form
	{
		/// <summary>
		/// Saving or deleting a named filter changes this manager immediately, not when the dialog
		/// closes with OK.
		/// </summary>
		private readonly CustomFilterManager<CustomLocationFilterBase> customFilterManager;

		/// <summary> The books available </summary>
		private readonly BookSet availableBooks;

		/// <summary> The project versification scheme </summary>
		private readonly ScrVers versification;

		/// <summary> the ScrText </summary>
		private readonly ScrText scrText;

		/// <summary>
		/// State of the last filter we used/saved. If this is null, then the filter list is NOT what we last saved, because we just
		/// started or we modified the existing filter in some way. So then if the selected
		/// filter does match the saved filter state, it means user undid any changes they made.
		/// </summary>
		private CustomLocationFilterBase savedFilterState;

		/// <remarks>
		/// Set through the HelpText property
		/// </remarks>
		private LocationFilterHelpText helpText;

		/// <summary>
		/// This constructor is used by the Windows Forms designer.
		/// </summary>
		private LocationFilterForm()
		{
			InitializeComponent();
			// Localization runs after InitializeComponent because it needs the controls to exist.
			ParatextLocalizer.Ctrl(this);
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="scrText">Project involved.</param>
		/// <param name="customFilterManager">All filters for this project.</param>
		/// <param name="currentRef">Current verse reference.</param>
		/// <param name="filterState">Current filter state.</param>
		/// <param name="showPriorityTab">if set to <c>true</c> include priority filter options.</param>
		/// <param name="specifiedBookSet">Book set to use.</param>
		public LocationFilterForm(ScrText scrText, CustomFilterManager<CustomLocationFilterBase> customFilterManager, VerseRef currentRef,
			CustomLocationFilterBase filterState, bool showPriorityTab, BookSet specifiedBookSet) : this()
		{
			DialogRestorer.Register(this);
				
			this.scrText = scrText;
			this.customFilterManager = customFilterManager;

			// change book and verse choosers to match our versification
			this.versification = scrText.Settings.Versification;

			this.availableBooks = specifiedBookSet;

			pscPriorities.SetUp(scrText);

			// The chooser starts with no books selected; UpdateFormForFilter below selects the
			// incoming filter's books.
			this.bookChooserCtrl.Setup(this.availableBooks, new BookSet());
			bookChooserCtrl.BooksChanged += this.UpdateState;

			if (currentRef.IsDefault)
			{
				// Don't show Range tab since we have no current verse ref, and restrict
				// displayed filters to only book and priority filters.
				tabControl1.SelectedTab = tabBooks;
				tabControl1.TabPages.Remove(tabRange);
			}
			else
			{
				// Explicitly set before setting the verse refs because
				// AvailableBooks affects just the BooksPresentSet
				this.verseFrom.BooksPresentSet = this.availableBooks;

				// The start reference is moved into the project versification so the verse
				// choosers show it in that scheme.
				var startRef = currentRef.Clone();
				startRef.ChangeVersification(this.versification);
				verseFrom.VerseRef = startRef;

				this.verseTo.BooksPresentSet = this.availableBooks;
				// Both ends start at the current verse, giving a one-verse range.
				this.verseTo.VerseRef = startRef;
			}

			if (showPriorityTab == false)
				tabControl1.TabPages.Remove(tabPriorities);

			// convert the verse ranges to match the current versification if we need to
			List<CustomLocationFilterBase> filters;
			// Without a current verse, only book filters are offered, plus priority filters when
			// that tab is shown, sorted by name. Otherwise all filters are offered in manager
			// order.
			if (currentRef.IsDefault)
			{
				// exclude any verse range filters that were set because we have no current verse
				// Order exclusion list by name
				filters = customFilterManager.Filters.Where(
					filter => filter is CustomBookFilter ||
					(showPriorityTab && filter is CustomPriorityFilter))
					.OrderBy(filter => filter.Description).ToList();
			}
			else
				filters = customFilterManager.Filters.ToList();

			this.settingSaver.Setup(filters);

			// Don't restore factory settings, because we'll only end up getting our Whole Book filter.
			// Just let it default.
			if (filterState.IsFactoryFilter
				|| !String.IsNullOrEmpty(filterState.Description))
			{
				// An unnamed, non-factory incoming filter leaves the saved state null, so the
				// label reports it as unsaved from the start.
				savedFilterState = filterState;
			}

			// Set the item name shown in the textbox in situations where the
			// incoming filter is one of the custom filters (even if the custom filter
			// might possibly have been changed later by the user without saving)
			if (filterState.IsFactoryFilter == false && !string.IsNullOrEmpty(filterState.Description))
				this.settingSaver.CurrentItemName = filterState.Description;

			// Select the tab and fill the controls first, so UpdateState below computes the label,
			// OK button and help from the restored filter.
			UpdateFormForFilter(filterState);
			UpdateState(null, null);

			// Easy enough to tell when we you make a change made on any of the tabs.
			// Managing the status of the check while doing all the other things we
			// do was another matter, more subject to bugs
			settingSaver.IsDataDirty = () => !CurrentFilterSaved;
			// Resource projects can still pick and apply filters, but cannot save them by name.
			settingSaver.SaveEnabled = () => !this.scrText.IsResourceProject;
		}

		/// <summary>
		/// Gets the selected filter.
		/// </summary>
		/// <value>The selected filter.</value>
		public CustomLocationFilterBase SelectedFilter
		{
			get
			{
				// If the current filter state equals the saved filter state, then we
				// return the saved filter, whether it is the factory filter or a user-
				// saved filter. (If the factory filter is the last filter used, but the
				// user had been in case conversion before switching to the factory filter,
				// we want to return the factory filter.) Because of the complexity of all
				// the changes so far, this is an easy solution that works. The filter
				// managers ensure that our factory filter is a singleton.
				if (CurrentFilterSaved)
					return savedFilterState;

				// Even if whole book selected, need to return a book filter because visibility can change later e.g. with case conversion
				if ((tabControl1.SelectedIndex == 0) && bookChooserCtrl.AllBooksSelected)
				{
					return new FactoryLocationFilter(FactoryLocationFilterType.WholeBook);
				}

				// Otherwise the user has been selecting books or doing verse
				// selection, and we need to return filter that describes that.
				return CurrentFilter;
			}
		}

		/// <summary>
		/// HelpText should be processed once per filter type so that strings aren't preprocessed in the
		/// frequently called UpdateHelpText().  This helps with speed.
		/// </summary>
		public LocationFilterHelpText HelpText
		{
			set
			{
				helpText = value;
				// Setting help text refreshes the box at once; until it is set, the box stays
				// hidden.
				UpdateHelpText();
			}
		}

		/// <summary> Indicates whether the current filter state is the one that's already saved. </summary>
		public bool CurrentFilterSaved => savedFilterState != null && savedFilterState.Equals(CurrentFilter, false);

		private string CurrentItemName
		{
			// Names are trimmed, so surrounding spaces never become part of a saved filter's name.
			get { return settingSaver.CurrentItemName.Trim(); }
		}

		/// <summary>
		/// Gets the filter described by the current state of the form.
		/// </summary>
		private CustomLocationFilterBase CurrentFilter
		{
			get
			{
				// Books is always the first tab; the Priority tab is matched by page because
				// other tabs may have been removed.
				if (tabControl1.SelectedIndex == 0)
				{
					// Book
					return new CustomBookFilter(false, new BookSet(bookChooserCtrl.SelectedBooks), CurrentItemName);
				}
				if (tabControl1.SelectedTab == tabPriorities)
				{
					// Priority
					return new CustomPriorityFilter(false, pscPriorities.SelectedPriorityIds.ToList(), CurrentItemName);
				}

				// Verse range
				int startVerseRefbbbcccvvv = ScrVerseRefX.ToBCV(verseFrom.VerseRef);
				int endVerseRefbbbcccvvv = ScrVerseRefX.ToBCV(verseTo.VerseRef);
				// Both ends are stored as bbbcccvvv integers.
				return new CustomVerseRangeFilter(false, startVerseRefbbbcccvvv, endVerseRefbbbcccvvv, CurrentItemName);
			}
		}

		#region Event Handlers

		/// <summary>
		/// Item saved by name
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void settingSaver_ItemSave(object sender, EventArgs e)
		{
			string curItemName = this.CurrentItemName;
			// Names match case-insensitively, so "Gospels" and "gospels" count as the same saved
			// filter.
			CustomLocationFilterBase filterExisting = this.customFilterManager.Filters.FirstOrDefault(
				filter => String.Equals(filter.Description, curItemName, StringComparison.OrdinalIgnoreCase));
			if (filterExisting != null)
			{
				// Ask for confirmation if they've already used this name
				if (Alert.Show(
					Localizer.Str("LocationFilterForm_1", "Replace existing selection?"),
					Localizer.Str("LocationFilterForm_2", "Paratext"),
					AlertButtons.YesNo, AlertLevel.Warning, AlertDefaultButton.Button1, false) != AlertResult.Positive)
				{
					// If the user declines, the existing filter, the list and the saved state all
					// stay as they were.
					return;
				}
				// Removing the old filter before adding the new one leaves only one filter under
				// that name.
				this.customFilterManager.DeleteFilter(filterExisting);
			}
			// The new filter becomes the saved state, so the label clears right away.
			this.savedFilterState = CurrentFilter;
			this.customFilterManager.AddFilter(this.savedFilterState);
			IEnumerable<CustomLocationFilterBase> shownFilters = this.customFilterManager.Filters;
			if (!tabControl1.TabPages.Contains(tabRange))
			{
				shownFilters = shownFilters.Where(
					filter => filter is CustomBookFilter ||
					(tabControl1.TabPages.Contains(tabPriorities) && filter is CustomPriorityFilter))
					.OrderBy(filter => filter.Description);
			}
			this.settingSaver.Setup(shownFilters.ToList());
			this.UpdateUnsavedFilterLabel();
		}

		/// <summary>
		/// An item was deleted by the user
		/// </summary>
		private void settingSaver_ItemDeleted(object sender, EventArgs e)
		{
			CustomLocationFilterBase curItem =
				(CustomLocationFilterBase) this.settingSaver.CurrentItem;
			if (curItem != null)
				this.customFilterManager.DeleteFilter(curItem);
			// The saved state is cleared even when no item was selected, so the current controls
			// show as unsaved.
			this.savedFilterState = null;
			this.UpdateUnsavedFilterLabel();
		}

		/// <summary>
		/// An item (filter) was selected by the user
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void settingSaver_ItemSelected(object sender, EventArgs e)
		{
			// An explicit choice by the user so this is the current saved state.
			this.savedFilterState = (CustomLocationFilterBase) this.settingSaver.CurrentItem;
			// The saved state is set before the controls are refilled, so the label compares the
			// refilled controls against the chosen filter.
			this.UpdateFormForFilter(this.savedFilterState);
			this.UpdateUnsavedFilterLabel();
		}

		/// <summary>
		/// Verse from has changed
		/// </summary>
		private void verseFrom_Validating(object sender, CancelEventArgs e)
		{
			// Keep From no later than To. The bbbcccvvv integers order by book, then chapter, then
			// verse; for example book 40, chapter 5, verse 3 gives 40005003, which sorts before
			// 40006001.
			if (ScrVerseRefX.ToBCV(verseFrom.VerseRef) > ScrVerseRefX.ToBCV(verseTo.VerseRef))
				verseTo.VerseRef = verseFrom.VerseRef;
			UpdateState(sender, e);
		}

		/// <summary>
		/// Verse to has changed
		/// </summary>
		private void verseTo_Validating(object sender, CancelEventArgs e)
		{
			// This mirrors the From check: moving To before From pulls From back to it, so the
			// range never inverts.
			if (ScrVerseRefX.ToBCV(verseTo.VerseRef) < ScrVerseRefX.ToBCV(verseFrom.VerseRef))
				verseFrom.VerseRef = verseTo.VerseRef;
			UpdateState(sender, e);
		}

		/// <summary>
		/// Books were changed in the control
		/// </summary>
		private void bookChooserCtrl_BooksChanged(object sender, System.EventArgs e)
		{
			UpdateState(sender, e);
		}

		/// <summary>
		/// Launch the define priorities dialog
		/// </summary>
		private void btnDefinePriorities_Click(object sender, EventArgs e)
		{
			using (var definePriorityDlg = new TranslationPrioritiesForm(customFilterManager.ScrText))
			{
				// Refresh only on OK. UpdateState then rechecks OK against the rebuilt priority
				// list.
				if (definePriorityDlg.ShowDialog(this) == DialogResult.OK)
				{
					// Priorities may have changed
					pscPriorities.SetUp(customFilterManager.ScrText);
					UpdateState(null, null);
				}
			}
		}

		#endregion Event Handlers

		/// <summary>
		/// Changes have been made, update the UI, by Updating the labels and enabled things. Also enable OK button
		/// if something that be verified is valid.
		/// </summary>
		private void UpdateState(object sender, EventArgs e)
		{
			UpdateUnsavedFilterLabel();
			UpdateHelpText();

			// OK needs at least one book, at least one priority, or two references valid in the
			// project versification, depending on the tab.
			if(tabControl1.SelectedTab == this.tabBooks)
				this.btnOk.Enabled = bookChooserCtrl.SelectedBooks.Count > 0;
			else if(tabControl1.SelectedTab == this.tabPriorities)
				this.btnOk.Enabled = pscPriorities.SelectedPriorityIds.Any();
			else
				this.btnOk.Enabled = ScrVerseRefX.IsValid(verseFrom.VerseRef, versification) && ScrVerseRefX.IsValid(verseTo.VerseRef, versification);

			// Defining priorities only matters while the Priority tab is showing.
			this.btnDefinePriorities.Visible = (tabControl1.SelectedTab == this.tabPriorities);
		}

		/// <summary>
		/// Update the label to indicate whether the current filter is unsaved
		/// </summary>
		private void UpdateUnsavedFilterLabel()
		{
			// Show that we have unsaved changes on the current filter, but only if
			// different from saved
			if (CurrentFilterSaved)
			{
				this.lblUnsavedChanges.Text = "";
			}
			else
			{
				// An empty name or the saver's placeholder text means the filter was never named.
				bool isnew = String.IsNullOrEmpty(this.settingSaver.CurrentItemName) ||
					this.settingSaver.CurrentItemName == SettingSaverControl.defaultText;
				this.lblUnsavedChanges.Text = isnew ?
					Localizer.Str("LocationFilterForm_3", "This filter is not saved.") :
					Localizer.Str("LocationFilterForm_4", "The changes are not saved.");
			}

			settingSaver.UpdateUI();
		}

		/// <summary>
		/// Update the help text according to which of the tabs is showing
		/// </summary>
		private void UpdateHelpText()
		{
			if (helpText == null)
			{
				// Keep it hidden if helpText hasn't been set
				helpBoxControl1.Visible = false;
				return;
			}

			var tabPage = tabControl1.SelectedTab;
			if (tabPage == this.tabBooks)
			{
				// Only book help has a built-in fallback; priority and range help come solely from
				// the supplied text.
				helpBoxControl1.Text = !string.IsNullOrEmpty(helpText.BookHelpText)
						? helpText.BookHelpText
						: Localizer.Str("LocationFilterForm_5", "Click a book name to select just that book. Hold down the CTRL key and click a book to select additional books. Click a book and hold down the SHIFT key while clicking a second book to select all the books from the first book clicked to the second book clicked. Use the buttons on the left to select blocks of books.");
			}
			else if (tabPage == this.tabPriorities)
			{
				helpBoxControl1.Text = helpText.PriorityHelpText;
			}
			else if (tabPage == this.tabRange)
			{
				helpBoxControl1.Text = helpText.RangeHelpText;
			}

			// The box is hidden whenever the chosen text is empty.
			helpBoxControl1.Visible = !string.IsNullOrEmpty(helpBoxControl1.Text);
		}

		/// <summary>
		/// Update the form so it accurately displays the filter given,
		/// including what tab is selected and what books, verse range and translation priorities are selected.
		/// </summary>
		private void UpdateFormForFilter(CustomLocationFilterBase filterState)
		{
			if (filterState is CustomBookFilter)
			{
				this.tabControl1.SelectedTab = tabBooks;
				this.bookChooserCtrl.Setup(availableBooks, ((CustomBookFilter) filterState).Books);
			}
			else if (filterState is CustomVerseRangeFilter)
			{
				this.tabControl1.SelectedTab = tabRange;

				// Format is bbbcccvvv
				VerseRef endRef;
				var verseRangeFilter = (CustomVerseRangeFilter) filterState;
				try
				{
					// The stored numbers are read in the project versification.
					this.verseFrom.VerseRef = new VerseRef(verseRangeFilter.StartRefBBBCCCVVV, versification);
					endRef = new VerseRef(verseRangeFilter.EndRefBBBCCCVVV, versification);
				}
				catch (VerseRefException verseRefEx)
				{
					Trace.Fail(String.Format("Can't create VerseRefs with range: {0}-{1}\n",
						verseRangeFilter.StartRefBBBCCCVVV, verseRangeFilter.EndRefBBBCCCVVV) +
						"Error message:  " + verseRefEx.Message + "\n" +
						String.Format("filterState Type: {0}\n", filterState.GetType()) +
						"filterState Description: " + filterState.Description);
					return;
				}

				// Don't go past the last verse of the chapter
				if (endRef.VerseNum > endRef.LastVerse)
					endRef.VerseNum = endRef.LastVerse;

				// endRef has already been clamped here, so a stored end verse past the chapter's
				// end, such as 40 in a 31-verse chapter, becomes 31.
				this.verseTo.VerseRef = endRef;
			}
			else if (filterState is CustomPriorityFilter)
			{
				this.tabControl1.SelectedTab = this.tabPriorities;
				this.pscPriorities.SelectedPriorityIds = ((CustomPriorityFilter) filterState).TranslationPriorities;
			}
			else
			{
				// An unrecognised filter type leaves the tab and controls unchanged.
				Trace.Fail("Unknown filter type: " + filterState.GetType());
				return;
			}

		}
	}
}
