/*
 * Connects a window's toolbar filter controls to a FilterSelectionAdapter, which holds all filter
 * state: the current compound and location filters, the back and forward history stacks, and the
 * lists of unsaved filters. The adapter raises section and item events, and the handlers here
 * answer them by rebuilding the two drop-down menus piece by piece. Button, label and check-mark
 * refreshes are queued onto the UI thread. Menu clicks call back into the adapter, and entries
 * whose Tag is null open a dialog for defining a custom filter. The constructor subscribes to the
 * adapter and then loads it; Dispose detaches the handlers and disposes the adapter as well.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using NetLoc;
using PtxUtils.Progress;
using SIL.Scripture;
using Paratext.Data;
using Paratext.Data.Filters;

namespace Paratext.Base.Filters
{
	/// <summary>
	/// This class adapts interaction with filter controls for a window to a <see cref="FilterSelectionAdapter{T}"/>.
	/// </summary>
	/// <typeparam name="T">The type being filtered.</typeparam>
	public sealed class FilterUIManager<T> : IDisposable
	{
		/// <summary>
		/// Owns every piece of filter state; this manager reads and writes the current filters only
		/// through the properties near the end of the class.
		/// </summary>
		private readonly FilterSelectionAdapter<T> filterAdapter;
		private readonly ToolStripDropDownButton cmbxCompoundFilter;
		private readonly ToolStripDropDownButton cmbxLocationFilter;

		private readonly ToolStripButton btnPrevFilter;
		private readonly ToolStripButton btnNextFilter;
		private readonly ToolTip filterToolTip;

		/// <summary>
		/// Submenus that hold unsaved filters. The compound one exists only when the adapter allows
		/// custom compound filters.
		/// </summary>
		private readonly ToolStripMenuItem unsavedCompoundFiltersMenuItem;
		private readonly ToolStripMenuItem unsavedLocationFiltersMenuItem;

		/// <summary>
		/// Three-argument form for windows without history buttons. btnPrevFilter and btnNextFilter
		/// stay null, which is why UpdateButtonState and Dispose test for null.
		/// </summary>
		public FilterUIManager(
			FilterSelectionAdapter<T> filterAdapter,
			ToolStripDropDownButton cmbxCompoundFilter,
			ToolStripDropDownButton cmbxLocationFilter)
		{
			if (filterAdapter is null)
			{
				throw new ArgumentNullException(nameof(filterAdapter));
			}

			if (cmbxCompoundFilter is null)
			{
				throw new ArgumentNullException(nameof(cmbxCompoundFilter));
			}

			if (cmbxLocationFilter is null)
			{
				throw new ArgumentNullException(nameof(cmbxLocationFilter));
			}

			this.filterAdapter = filterAdapter;
			this.cmbxCompoundFilter = cmbxCompoundFilter;
			this.cmbxLocationFilter = cmbxLocationFilter;

			unsavedLocationFiltersMenuItem = new ToolStripMenuItem();

			cmbxLocationFilter.ToolTipText = Localizer.Str("FilterUIManager_1", "Verses filter");
			unsavedLocationFiltersMenuItem.Text = Localizer.Str("FilterUIManager_2", "Unsaved filter");

			// When custom compound filters are not allowed, no unsaved compound submenu is built,
			// and UpdateDropdownCheckedItems passes null in its place.
			if (filterAdapter.AllowCustomCompoundFilters)
			{
				unsavedCompoundFiltersMenuItem = new ToolStripMenuItem();
				unsavedCompoundFiltersMenuItem.Text = Localizer.Str("FilterUIManager_3", "Unsaved filter");
			}

			cmbxCompoundFilter.TextAlign = ContentAlignment.MiddleLeft;
			cmbxLocationFilter.TextAlign = ContentAlignment.MiddleLeft;

			// Asks the adapter to reload location filters each time the menu is about to open,
			// just before it shows.
			cmbxLocationFilter.DropDownOpening += CmbxLocationFilter_DropDownOpening;

			filterToolTip = new ToolTip();
			cmbxCompoundFilter.MouseEnter += CmbxFilterOnMouseEnter;
			cmbxCompoundFilter.MouseLeave += CmbxFilterOnMouseLeave;

			// The subscriptions come before the reload on the next lines, so any section or item
			// events it raises reach this manager's menus.
			this.filterAdapter.FilterChanged += FilterAdapterOnFilterChanged;
			this.filterAdapter.AvaliableCompoundFiltersChanged += FilterAdapterOnAvaliableCompoundFiltersChanged;
			this.filterAdapter.LocationFilterAdded += FilterAdapterOnLocationFilterAdded;
			this.filterAdapter.LocationFilterCreateSection += FilterAdapterOnLocationFilterCreateSection;
			this.filterAdapter.CompoundFilterAdded += FilterAdapterOnCompoundFilterAdded;
			this.filterAdapter.CompoundFilterCreateSection += FilterAdapterOnCompoundFilterCreateSection;

			filterAdapter.ReloadCompoundFilters();
			UpdateFilterDropdownsText();
			// Calling the handler directly queues the same button, text and check refresh that a
			// real filter change would.
			FilterAdapterOnFilterChanged();
		}

		/// <summary>
		/// Initializes a filter management object to provide the UI for a filter adapter.
		/// </summary>
		/// <param name="filterAdapter">The filter state manager.</param>
		/// <param name="cmbxCompoundFilter">The control for viewing and setting a compound filter.</param>
		/// <param name="cmbxLocationFilter">The control for viewing and setting a location filter.</param>
		/// <param name="btnPrevFilter">The optional &quot;Go to previous filter&quot; control.</param>
		/// <param name="btnNextFilter">The optional &quot;Go to next filter&quot; control.</param>
		public FilterUIManager(
			FilterSelectionAdapter<T> filterAdapter,
			ToolStripDropDownButton cmbxCompoundFilter,
			ToolStripDropDownButton cmbxLocationFilter,
			ToolStripButton btnPrevFilter,
			ToolStripButton btnNextFilter)
			: this(filterAdapter, cmbxCompoundFilter, cmbxLocationFilter)
		{
			// The chained constructor has already run and subscribed by the time these checks run,
			// and here both buttons are required.
			if (btnPrevFilter is null)
			{
				throw new ArgumentNullException(nameof(btnPrevFilter));
			}

			if (btnNextFilter is null)
			{
				throw new ArgumentNullException(nameof(btnNextFilter));
			}

			this.btnPrevFilter = btnPrevFilter;
			this.btnNextFilter = btnNextFilter;

			filterToolTip = new ToolTip();
			btnPrevFilter.Click += BtnPrevFilterOnClick;
			btnPrevFilter.MouseEnter += BtnPrevFilterOnMouseEnter;
			btnPrevFilter.MouseLeave += BtnPrevFilterOnMouseLeave;
			btnNextFilter.Click += BtnNextFilterOnClick;
			btnNextFilter.MouseEnter += BtnNextFilterOnMouseEnter;
			btnNextFilter.MouseLeave += BtnNextFilterOnMouseLeave;

			// Buttons start enabled only when the adapter's history stacks have entries.
			UpdateButtonState();
		}

		/// <summary>
		/// Go to the previous filter.
		/// </summary>
		public void PreviousFilter()
		{
			// These defaults apply when the back stack is empty: an empty compound filter and no
			// location filter. Clicking Previous with no history therefore clears the filters.
			CompoundFilter<T> compFilter = new CompoundFilter<T>();
			LocationFilter<T> locFilter = null;
			if (filterAdapter.FilterBackStack.Count > 0)
			{
				// The current settings are pushed onto the forward stack before the pop, so
				// NextFilter can return to them. For example, back [A, B] with current C becomes
				// back [A], forward [C], and current B.
				filterAdapter.FilterForwardStack.Push(new FilterSettings<T>(currentCompoundFilter, currentLocationFilter));
				FilterSettings<T> filter = filterAdapter.FilterBackStack.Pop();
				compFilter = filter.CompoundFilter;
				locFilter = filter.LocationFilter;
			}

			currentCompoundFilter = compFilter;
			currentLocationFilter = locFilter;
			// A restored location filter is brought up to date with the adapter's current verse
			// before the change is reported.
			currentLocationFilter?.Update(filterAdapter.CurrentVerseRef, false);
			// Listeners, this manager included through FilterChanged, refresh after the change is
			// reported.
			filterAdapter.OnFilterChanged();
		}

		/// <summary>
		/// Go to the next filter.
		/// </summary>
		public void NextFilter()
		{
			// Mirrors PreviousFilter: an empty forward stack resets to an empty compound filter
			// with no location filter.
			CompoundFilter<T> compFilter = new CompoundFilter<T>();
			LocationFilter<T> locFilter = null;
			if (filterAdapter.FilterForwardStack.Count > 0)
			{
				// The current settings go back onto the back stack, so the two buttons can step
				// over the same history in either direction.
				filterAdapter.FilterBackStack.Push(new FilterSettings<T>(currentCompoundFilter, currentLocationFilter));
				FilterSettings<T> filter = filterAdapter.FilterForwardStack.Pop();
				compFilter = filter.CompoundFilter;
				locFilter = filter.LocationFilter;
			}

			currentCompoundFilter = compFilter;
			// As in PreviousFilter, the restored location filter replaces the current one, even
			// when it is null.
			currentLocationFilter = locFilter;
			currentLocationFilter?.Update(filterAdapter.CurrentVerseRef, false);
			filterAdapter.OnFilterChanged();
		}

		private void FilterAdapterOnCompoundFilterCreateSection(FilterSection section)
		{
			// The adapter calls this with Clear first and then adds sections. Saved and Custom
			// each begin with a separator. Unsaved reattaches the submenu with its old children
			// removed, and enables it only when unsaved compound filters exist.
			switch (section)
			{
				case FilterSection.Clear:
					cmbxCompoundFilter.DropDownItems.Clear();
					break;
				case FilterSection.Saved:
					cmbxCompoundFilter.DropDownItems.Add(new ToolStripSeparator());
					break;
				case FilterSection.Unsaved:
					cmbxCompoundFilter.DropDownItems.Add(unsavedCompoundFiltersMenuItem);
					unsavedCompoundFiltersMenuItem.DropDownItems.Clear();
					unsavedCompoundFiltersMenuItem.Enabled = filterAdapter.unsavedCompoundFilters.Any();
					break;
				case FilterSection.Custom:
					cmbxCompoundFilter.DropDownItems.Add(new ToolStripSeparator());
					// The "New filter..." entry has a null Tag, which compoundFilterItem_Clicked
					// treats as a request to open the define-filter dialog.
					FilterAdapterOnCompoundFilterAdded(Localizer.Str("FilterUIManager_4", "New filter..."), null, false);
					break;
			}
		}

		private void FilterAdapterOnCompoundFilterAdded(string description, CompoundFilter<T> item, bool isUnsaved)
		{
			// A call with both description and item null means "add a separator" rather than a
			// filter entry.
			if (description == null && item == null)
			{
				cmbxCompoundFilter.DropDownItems.Add(new ToolStripSeparator());
				return;
			}

			// ToolStrip text treats a single & as a mnemonic marker, so it is doubled to show
			// literally; "A&B" becomes "A&&B".
			ToolStripMenuItem menuItem = new ToolStripMenuItem(
				description.Replace("&", "&&"),
				null,
				compoundFilterItem_Clicked);

			menuItem.Tag = item;
			menuItem.Image = item?.Icon;

			// The entry is checked only when its filter equals the adapter's current compound
			// filter; entries with a null item are never checked.
			menuItem.Checked = item != null && item.Equals(filterAdapter.CurrentCompoundFilter);

			if (isUnsaved)
			{
				unsavedCompoundFiltersMenuItem.DropDownItems.Add(menuItem);
			}
			else
			{
				cmbxCompoundFilter.DropDownItems.Add(menuItem);
			}
		}

		private void FilterAdapterOnAvaliableCompoundFiltersChanged()
		{
			// The reload and the check refresh are deferred to the UI thread, whichever thread
			// raised the event.
			ProgressUtils.InvokeLaterOnUIThread(
				() =>
				{
					filterAdapter.ReloadCompoundFilters();
					UpdateDropdownCheckedItems();
				});
		}

		private void compoundFilterItem_Clicked(object sender, EventArgs e)
		{
			ToolStripMenuItem menuItem = (ToolStripMenuItem)sender;
			// A null Tag marks the "New filter..." entry added by the Custom section.
			if (menuItem.Tag == null)
			{
				CreateCustomCompoundFilter();
				return;
			}

			filterAdapter.SetCompoundFilter((CompoundFilter<T>)menuItem.Tag, true);
		}

		private void CmbxLocationFilter_DropDownOpening(object sender, EventArgs e)
		{
			filterAdapter.ReloadLocationFilters();
		}

		private void FilterAdapterOnLocationFilterCreateSection(FilterSection section)
		{
			// Same section layout as the compound menu, but the unsaved submenu's check is reset
			// here and set again by FilterAdapterOnLocationFilterAdded.
			switch (section)
			{
				case FilterSection.Clear:
					cmbxLocationFilter.DropDownItems.Clear();
					break;
				case FilterSection.Saved:
					cmbxLocationFilter.DropDownItems.Add(new ToolStripSeparator());
					break;
				case FilterSection.Unsaved:
					cmbxLocationFilter.DropDownItems.Add(unsavedLocationFiltersMenuItem);
					unsavedLocationFiltersMenuItem.DropDownItems.Clear();
					unsavedLocationFiltersMenuItem.Enabled = filterAdapter.unsavedLocationFilters.Any();
					unsavedLocationFiltersMenuItem.Checked = false;
					break;
				case FilterSection.Custom:
					cmbxLocationFilter.DropDownItems.Add(new ToolStripSeparator());
					FilterAdapterOnLocationFilterAdded(Localizer.Str("FilterUIManager_5", "Choose..."), null, false);
					break;
			}
		}

		private void FilterAdapterOnLocationFilterAdded(string description, LocationFilter<T> item, bool isUnsaved)
		{
			// Unlike the compound path, a null description is tolerated here through the
			// null-conditional call.
			ToolStripMenuItem menuItem = new ToolStripMenuItem(
				description?.Replace("&", "&&"),
				null,
				locationFilterItem_Clicked);

			menuItem.Tag = item;

			// Location check marks are set only while the menu is built here;
			// UpdateDropdownCheckedItems handles only the compound menu.
			menuItem.Checked = item != null && item.Equals(currentLocationFilter);

			if (!isUnsaved)
			{
				cmbxLocationFilter.DropDownItems.Add(menuItem);
				return;
			}
			unsavedLocationFiltersMenuItem.DropDownItems.Add(menuItem);
			// The submenu is checked when the current location filter is one of its unsaved
			// entries.
			if (menuItem.Checked)
			{
				unsavedLocationFiltersMenuItem.Checked = true;
			}
		}

		private void locationFilterItem_Clicked(object sender, EventArgs e)
		{
			ToolStripMenuItem menuItem = (ToolStripMenuItem)sender;
			// A null Tag marks the "Choose..." entry, which opens the location filter dialog.
			if (menuItem.Tag == null)
			{
				CreateCustomLocationFilter();
				return;
			}

			filterAdapter.SetLocationFilter((LocationFilter<T>)menuItem.Tag);
		}

		private void FilterAdapterOnFilterChanged()
		{
			// All three refreshes run together, later, on the UI thread.
			ProgressUtils.InvokeLaterOnUIThread(
				() =>
				{
					UpdateButtonState();
					UpdateFilterDropdownsText();
					UpdateDropdownCheckedItems();
				});
		}

		private void BtnNextFilterOnMouseLeave(object sender, EventArgs eventArgs)
		{
			filterToolTip.Hide(btnNextFilter.Owner);
		}

		private void BtnNextFilterOnMouseEnter(object sender, EventArgs eventArgs)
		{
			// Previews the top of the forward stack without popping it. An empty stack passes
			// null, so the tooltip shows AllItemsDescription.
			ShowFilterTooltip(
				filterAdapter.FilterForwardStack.Count > 0 ? filterAdapter.FilterForwardStack.Peek() : null,
				Localizer.Str("FilterUIManager_6", "Next Filter Settings"),
				btnNextFilter.Owner,
				btnNextFilter.Bounds.Left,
				btnNextFilter.Bounds.Bottom);
		}

		private void BtnNextFilterOnClick(object sender, EventArgs eventArgs)
		{
			// The tooltip is hidden before switching, because it would otherwise describe settings
			// that are no longer next.
			filterToolTip.Hide(btnNextFilter.Owner);
			NextFilter();
		}

		private void BtnPrevFilterOnMouseLeave(object sender, EventArgs eventArgs)
		{
			filterToolTip.Hide(btnPrevFilter.Owner);
		}

		private void BtnPrevFilterOnMouseEnter(object sender, EventArgs eventArgs)
		{
			ShowFilterTooltip(
				filterAdapter.FilterBackStack.Count > 0 ? filterAdapter.FilterBackStack.Peek() : null,
				Localizer.Str("FilterUIManager_7", "Previous Filter Settings"),
				btnPrevFilter.Owner,
				btnPrevFilter.Bounds.Left,
				btnPrevFilter.Bounds.Bottom);
		}

		private void BtnPrevFilterOnClick(object sender, EventArgs eventArgs)
		{
			filterToolTip.Hide(btnPrevFilter.Owner);
			PreviousFilter();
		}

		private void CmbxFilterOnMouseEnter(object sender, EventArgs eventArgs)
		{
			// The compound drop-down's tooltip describes the current compound and location filters
			// together.
			ShowFilterTooltip(
				new FilterSettings<T>(currentCompoundFilter, currentLocationFilter),
				filterAdapter.CompoundFiltersTooltip,
				cmbxCompoundFilter.Owner,
				cmbxCompoundFilter.Bounds.Left,
				cmbxCompoundFilter.Bounds.Bottom);
		}

		private void CmbxFilterOnMouseLeave(object sender, EventArgs eventArgs)
		{
			filterToolTip.Hide(cmbxCompoundFilter.Owner);
		}

		private void ShowFilterTooltip(FilterSettings<T> settings, string toolTipHeader, IWin32Window owner, int x, int y)
		{
			filterToolTip.ToolTipTitle = toolTipHeader;
			// With null settings the text is the adapter's all-items description; otherwise it is
			// the full description of the given pair.
			filterToolTip.Show(
				settings == null
					? filterAdapter.AllItemsDescription
					: filterAdapter.GetFilterDescription(true, settings.CompoundFilter, settings.LocationFilter),
				owner, x, y);
		}

		private void UpdateFilterDropdownsText()
		{
			// Passing null for the location filter limits the button text to the compound filter's
			// description; ampersands are doubled for display.
			cmbxCompoundFilter.Text = filterAdapter.GetFilterDescription(false, currentCompoundFilter, null).Replace("&", "&&");
			// The location button is blank when no location filter is set.
			cmbxLocationFilter.Text = currentLocationFilter?.Description.Replace("&", "&&")
				?? "";
		}

		private void UpdateDropdownCheckedItems()
		{
			// The unsaved submenu is passed only when it was created in the constructor.
			UpdateDropdownCheckedItems(cmbxCompoundFilter, currentCompoundFilter, filterAdapter.AllowCustomCompoundFilters ? unsavedCompoundFiltersMenuItem : null);
		}

		private static void UpdateDropdownCheckedItems(
			ToolStripDropDownItem dropDown,
			IFilter<T> currentFilter,
			ToolStripMenuItem unsavedFilterMenuItem)
		{
			// With no current filter, every check mark is left as it was.
			if (currentFilter == null)
			{
				return;
			}

			// OfType skips separators. Each entry is checked only if its Tag equals the current
			// filter, so entries with a null Tag stay unchecked.
			foreach (ToolStripMenuItem menuItem in dropDown.DropDownItems.OfType<ToolStripMenuItem>())
			{
				menuItem.Checked = currentFilter.Equals(menuItem.Tag);
			}

			if (unsavedFilterMenuItem == null)
			{
				return;
			}

			// The submenu is first cleared and then checked if any unsaved child matches, so it
			// shows where the current filter lives.
			unsavedFilterMenuItem.Checked = false;

			foreach (ToolStripMenuItem menuItem in unsavedFilterMenuItem.DropDownItems.OfType<ToolStripMenuItem>())
			{
				if (currentFilter.Equals(menuItem.Tag))
				{
					menuItem.Checked = true;
					unsavedFilterMenuItem.Checked = true;
				}
				else
				{
					menuItem.Checked = false;
				}
			}
		}

		private void CreateCustomLocationFilter()
		{
			// Without a current verse reference the dialog is not opened and nothing changes.
			VerseRef verseRef = filterAdapter.CurrentVerseRef;
			if (verseRef.IsDefault)
			{
				return;
			}

			// The dialog always works with the first text and the first location filter manager
			// held by the adapter.
			var scrText = filterAdapter.scrTexts[0];
			var locationFilterManger = filterAdapter.locationFilterManagers[0];

			// The current verse is offered to the dialog only when verse-range filters are
			// allowed; otherwise it gets the default reference.
			VerseRef displayVerseRef = filterAdapter.AllowVerseRangeFilters ? filterAdapter.CurrentVerseRef : default;

			using(LocationFilterForm locFilterform = new LocationFilterForm(
				scrText,
				locationFilterManger,
				displayVerseRef,
				currentLocationFilter?.FilterState,
				filterAdapter.AllowPriorityFilters,
				filterAdapter.AvailableBooks))
			{
				locFilterform.HelpText = filterAdapter.HelpText;
				// Cancelling leaves the current location filter unchanged.
				if (locFilterform.ShowDialog() != DialogResult.OK)
				{
					return;
				}

				CustomLocationFilterBase selectedFilter = locFilterform.SelectedFilter;
				// An unsaved filter has its description cleared and is added to the unsaved list
				// only once, so picking the same filter again does not create duplicate menu
				// entries.
				if (!locFilterform.CurrentFilterSaved)
				{
					selectedFilter.Description = "";
					if (!filterAdapter.unsavedLocationFilters.Contains(selectedFilter))
					{
						filterAdapter.unsavedLocationFilters.Add(selectedFilter);
					}
				}

				filterAdapter.SetLocationFilter(filterAdapter.ConvertToLocationFilter(selectedFilter));
			}
		}

		private void CreateCustomCompoundFilter()
		{
			// The dialog edits a copy converted from the current compound filter; the copy's
			// description starts from the current filter's custom description, or empty.
			CustomCompoundFilter compoundFilter = this.filterAdapter.ConvertFromFilter(this.currentCompoundFilter);

			if (string.IsNullOrEmpty(this.currentCompoundFilter.CustomDescription))
			{
				compoundFilter.Description = "";
			}
			else
			{
				compoundFilter.Description = this.currentCompoundFilter.CustomDescription;
			}

			// A factory filter keeps its factory flag but always starts with an empty description.
			if (this.currentCompoundFilter.IsFactoryFilter)
			{
				compoundFilter.IsFactoryFilter = true;
				// Reset the default filter, in case the Factory Filter's Description has been changed by a previous custom compound filter
				compoundFilter.Description = "";
			}

			using (IDefineFilterForm defineFilterForm = this.filterAdapter.GetDefineFilterForm(
				this.filterAdapter.compoundFilterManagers,
				compoundFilter))
			{
				// On OK, an unsaved result gets an empty description and is added once to the
				// unsaved list. Compound filters are then reloaded, and the converted result is
				// set as the current filter.
				if (defineFilterForm.ShowDialog() == DialogResultAdapter.OK)
				{
					CustomCompoundFilter selectedFilter = defineFilterForm.SelectedFilter;
					if (!defineFilterForm.CurrentFilterSaved)
					{
						selectedFilter.Description = "";
						if (!this.filterAdapter.unsavedCompoundFilters.Contains(selectedFilter))
						{
							this.filterAdapter.unsavedCompoundFilters.Add(selectedFilter);
						}
					}

					this.filterAdapter.ReloadCompoundFilters();
					this.filterAdapter.SetCompoundFilter(this.filterAdapter.ConvertToFilter(selectedFilter), true);
				}
				else
				{
					// The reload also runs on cancel, so the menu is rebuilt either way.
					filterAdapter.ReloadCompoundFilters();
				}
			}
		}

		private void UpdateButtonState()
		{
			// The history buttons are set only together by the five-argument constructor, so
			// testing one of them covers both.
			if (btnPrevFilter != null)
			{
				btnPrevFilter.Enabled = filterAdapter.FilterBackStack.Count > 0;
				btnNextFilter.Enabled = filterAdapter.FilterForwardStack.Count > 0;
			}
		}

		/// <summary>
		/// These properties only forward to the adapter, so the manager keeps no filter state of
		/// its own.
		/// </summary>
		private CompoundFilter<T> currentCompoundFilter
		{
			get
			{
				return filterAdapter.CurrentCompoundFilter;
			}
			set
			{
				filterAdapter.CurrentCompoundFilter = value;
			}
		}

		private LocationFilter<T> currentLocationFilter
		{
			get
			{
				return filterAdapter.CurrentLocationFilter;
			}
			set
			{
				filterAdapter.CurrentLocationFilter = value;
			}
		}

		/// <summary>
		/// Dispose filter manager.
		/// </summary>
		public void Dispose()
		{
			// Detaches the button and drop-down handlers, disposes the tooltip, then unsubscribes
			// from the adapter and disposes it. The adapter must not be used after this manager is
			// disposed.
			if (btnPrevFilter != null)
			{
				btnPrevFilter.Click -= BtnPrevFilterOnClick;
				btnPrevFilter.MouseEnter -= BtnPrevFilterOnMouseEnter;
				btnPrevFilter.MouseLeave -= BtnPrevFilterOnMouseLeave;
			}

			if (btnNextFilter != null)
			{
				btnNextFilter.Click -= BtnNextFilterOnClick;
				btnNextFilter.MouseEnter -= BtnNextFilterOnMouseEnter;
				btnNextFilter.MouseLeave -= BtnNextFilterOnMouseLeave;
			}

			if (cmbxCompoundFilter != null)
			{
				cmbxCompoundFilter.MouseEnter -= CmbxFilterOnMouseEnter;
				cmbxCompoundFilter.MouseLeave -= CmbxFilterOnMouseLeave;
			}

			filterToolTip?.Dispose();

			filterAdapter.FilterChanged -= FilterAdapterOnFilterChanged;
			filterAdapter.AvaliableCompoundFiltersChanged -= FilterAdapterOnAvaliableCompoundFiltersChanged;
			filterAdapter.LocationFilterAdded -= FilterAdapterOnLocationFilterAdded;
			filterAdapter.LocationFilterCreateSection -= FilterAdapterOnLocationFilterCreateSection;
			filterAdapter.CompoundFilterAdded -= FilterAdapterOnCompoundFilterAdded;
			filterAdapter.CompoundFilterCreateSection -= FilterAdapterOnCompoundFilterCreateSection;

			filterAdapter?.Dispose();
		}
	}
}
