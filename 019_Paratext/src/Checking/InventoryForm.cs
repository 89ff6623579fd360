/*
 * Shows the inventory of one check over a project: each distinct item with its valid/invalid
 * status and filtered count, plus the places where the selected item occurs. Setup ties the
 * project, check and filters together and builds the inventory; FillItems then redraws the list
 * from the inventory, keeping the selection. Status changes go through an undo stack and then
 * SaveStatus, which writes the valid and invalid lists to the check, saves it and redraws.
 * SetState rebuilds the window from a memento by finding the project and check again before
 * calling Setup.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using NetLoc;
using Paratext.Base.ParatextWindows;
using Paratext.Checking.Filters;
using Paratext.Checks;
using Paratext.Data;
using Paratext.Data.Filters;
using Paratext.Data.Find;
using PtxUtils;
using PtxUtils.UndoRedo;

namespace Paratext.Checking
{
	/// <summary>
	/// The inventory window: lists the items a check finds in a project (characters, punctuation, markers...) with
	/// their status (valid/invalid) and count. Marking items valid or invalid saves them to the check's settings;
	/// the occurrences of the selected item are listed below (double-click one to go to its verse).
	/// </summary>
	public partial class InventoryForm : ParatextWindow
	{
		private ScrText scrText;
		private ChecksDataSource checksDataSource;
		private ScriptureInventoryBase check;
		private InventoryItemSelectionAdapter filterAdapter;
		/// <summary>
		/// The part of the text that is counted; chosen in cbTextType and stored in the memento.
		/// </summary>
		private InventoryTextType textType = InventoryTextType.AllText;
		/// <summary>
		/// Replaced by each BuildInventory; this empty one only stands until Setup runs.
		/// </summary>
		private TextInventory inventory = new TextInventory();
		/// <summary>
		/// Cleared whenever the inventory is rebuilt, since its changes hold the inventory object
		/// they were made on.
		/// </summary>
		private readonly UndoRedoStack undoStack = new UndoRedoStack();

		/// <summary>Used when the window is recreated from its memento</summary>
		public InventoryForm()
		{
			InitializeComponent();
			// The combo lists every InventoryTextType value; cbTextType_SelectionChangeCommitted
			// casts its SelectedItem back.
			cbTextType.DataSource = Enum.GetValues(typeof(InventoryTextType));
		}

		public InventoryForm(ScrText scrText, ChecksDataSource checksDataSource, ScriptureInventoryBase check)
			: this()
		{
			Setup(scrText, checksDataSource, check, InventoryTextType.AllText, null, null);
		}

		/// <summary>Help shown by the Help button</summary>
		public string HelpText { get; set; }

		/// <summary>The text of the (first) selected item; setting it selects that item</summary>
		public string SelectedItem
		{
			// Rows are keyed by item text through Name, which the Items indexer below looks up.
			get { return listItems.SelectedItems.Count > 0 ? listItems.SelectedItems[0].Name : null; }
			set
			{
				listItems.SelectedItems.Clear();
				// An item that is filtered out or unknown finds no row, and nothing is left
				// selected.
				ListViewItem row = value == null ? null : listItems.Items[value];
				if (row == null)
					return;
				row.Selected = true;
				row.EnsureVisible();
			}
		}

		public override ScrText ScriptureText => scrText;

		private void Setup(ScrText scrText, ChecksDataSource checksDataSource, ScriptureInventoryBase check,
			InventoryTextType textType, CustomLocationFilterBase locationFilter, CustomCompoundFilter compoundFilter)
		{
			this.scrText = scrText;
			this.checksDataSource = checksDataSource;
			this.check = check;
			this.textType = textType;
			// A new adapter for each setup; it decides which items FillItems shows and which
			// locations count toward each item.
			filterAdapter = new InventoryItemSelectionAdapter(scrText, checksDataSource, check.Type);
			filterAdapter.LocationFilterState = locationFilter;
			filterAdapter.CompoundFilterState = compoundFilter;
			colItem.Text = check.InventoryColumnHeader;
			// Set before BuildInventory; SelectionChangeCommitted fires only on a user's choice,
			// so this does not trigger a second rebuild.
			cbTextType.SelectedItem = textType;
			BuildInventory();
			UpdateWindowTitle();
		}

		/// <summary>Counts the items of the project anew and shows them</summary>
		private void BuildInventory()
		{
			// A fresh object each time, which is why the undo stack, holding the old one, is
			// cleared below.
			inventory = new TextInventory(textType);
			inventory.Build(checksDataSource, check);
			filterAdapter.ResetInventories();
			filterAdapter.AddInventory(inventory);
			undoStack.Clear();
			FillItems();
		}

		private void FillItems()
		{
			// The selected texts are read before the list is cleared, so the same items are
			// selected again after a redraw, e.g. after a status change.
			string[] selected = SelectedItemTexts();
			inventory.ResetFilterCounts();
			listItems.BeginUpdate();
			listItems.Items.Clear();
			// Ordinal order sorts by character code, not culture, so e.g. "B" comes before "a".
			foreach (TextInventoryItem item in inventory.Values.Where(filterAdapter.Accept).OrderBy(i => i.Text, StringComparer.Ordinal))
			{
				var row = new ListViewItem(new[] { item.Text, StatusText(inventory.GetStatus(item.Text)),
					item.GetFilteredCount(filterAdapter.LocationFilter, scrText.Settings.Versification).ToString() });
				row.Name = item.Text;
				// Selected rows raise SelectedIndexChanged as they are added, which redraws the
				// occurrence list.
				row.Selected = selected.Contains(item.Text);
				listItems.Items.Add(row);
			}
			listItems.EndUpdate();
		}

		private static string StatusText(TextInventory.ItemStatus status)
		{
			switch (status)
			{
				case TextInventory.ItemStatus.good:
					return Localizer.Str("InventoryForm_Valid", "Valid");
				case TextInventory.ItemStatus.bad:
					return Localizer.Str("InventoryForm_Invalid", "Invalid");
				default:
					// Items of unknown status show a blank status cell.
					return "";
			}
		}

		private string[] SelectedItemTexts()
		{
			return listItems.SelectedItems.Cast<ListViewItem>().Select(row => row.Name).ToArray();
		}

		/// <summary>Gives the selected items a status (undoably) and saves it to the check's settings</summary>
		private void SetSelectedStatus(TextInventory.ItemStatus status)
		{
			string[] items = SelectedItemTexts();
			// With nothing selected, no change is made, saved or added to the undo stack.
			if (items.Length == 0)
				return;
			var change = new InventoryUndoRedoChange(items, inventory, status);
			// The change is applied here before it is recorded on the undo stack.
			change.Redo();
			undoStack.AddChange(change);
			SaveStatus();
		}

		/// <summary>Saves the statuses of the inventory to the check's settings and shows them</summary>
		private void SaveStatus()
		{
			// The check's lists are replaced as a whole from the inventory, then saved.
			check.ValidItems = inventory.ValidItems;
			check.InvalidItems = inventory.InvalidItems;
			check.Save();
			// Some checks need the project reloaded to take up the saved lists.
			if (check.ReloadProjectWhenInventoryItemsSaved)
				scrText.Reload();
			// Statuses are recomputed from the check just saved, then the list is redrawn.
			inventory.RecalculateStatus(check);
			FillItems();
		}

		private void ShowOccurrences()
		{
			listOccurrences.BeginUpdate();
			listOccurrences.Items.Clear();
			// Occurrences are listed only when exactly one item is selected; with none or several
			// the list stays empty.
			if (listItems.SelectedItems.Count == 1 && inventory.TryGetValue(listItems.SelectedItems[0].Name, out TextInventoryItem item))
			{
				var finder = new TextInventoryItemInstanceFinder(scrText, checksDataSource, check, textType, filterAdapter.LocationFilter);
				foreach (VerseListItem found in finder.Find(item, 0, out bool _, () => false, l => { }))
				{
					var row = new ListViewItem(new[] { found.Selection.VerseRef.ToString(), found.Message });
					// Tag keeps the found VerseListItem for the double-click handler.
					row.Tag = found;
					listOccurrences.Items.Add(row);
				}
			}
			listOccurrences.EndUpdate();
		}

		#region Events
		private void listItems_SelectedIndexChanged(object sender, EventArgs e)
		{
			ShowOccurrences();
		}

		private void listOccurrences_DoubleClick(object sender, EventArgs e)
		{
			// With no parent window the double-click does nothing.
			if (listOccurrences.SelectedItems.Count > 0 && listOccurrences.SelectedItems[0].Tag is VerseListItem found)
				ParentWindow?.BaseWindows.GotoReference(found.Selection.VerseRef, this);
		}

		private void btnValid_Click(object sender, EventArgs e)
		{
			SetSelectedStatus(TextInventory.ItemStatus.good);
		}

		private void btnInvalid_Click(object sender, EventArgs e)
		{
			SetSelectedStatus(TextInventory.ItemStatus.bad);
		}

		private void btnUnknown_Click(object sender, EventArgs e)
		{
			// Clear sets the status back to unknown, which shows as a blank cell.
			SetSelectedStatus(TextInventory.ItemStatus.unknown);
		}

		private void btnUndo_Click(object sender, EventArgs e)
		{
			if (!undoStack.CanUndo)
				return;
			undoStack.Undo();
			// The undone state of the inventory is then saved to the check and redrawn; the redo
			// handler below does the same.
			SaveStatus();
		}

		private void btnRedo_Click(object sender, EventArgs e)
		{
			if (!undoStack.CanRedo)
				return;
			undoStack.Redo();
			SaveStatus();
		}

		private void btnRefresh_Click(object sender, EventArgs e)
		{
			// Refresh recounts the project and drops the undo history.
			BuildInventory();
		}

		private void btnHelp_Click(object sender, EventArgs e)
		{
			Alert.Show(this, HelpText, Text);
		}

		private void cbTextType_SelectionChangeCommitted(object sender, EventArgs e)
		{
			// A new text type needs a full recount, which also empties the undo stack.
			textType = (InventoryTextType)cbTextType.SelectedItem;
			BuildInventory();
		}
		#endregion

		#region ParatextWindow
		public override void UpdateWindowTitle()
		{
			// Before Setup, check is null and the title is left as it is.
			if (check != null)
				Text = scrText.Name + ": " + check.GetLocalizedCheckName(checksDataSource);
		}

		/// <summary>
		/// Nothing to save here: statuses are saved to the check as soon as they change.
		/// </summary>
		public override void Save()
		{
		}

		public override bool PrepareToClose() => true;

		/// <summary>
		/// Only the check type, filters and text type are stored here; the project id and name read
		/// in SetState are not set by this method.
		/// </summary>
		protected override ParatextWindowMemento CreateMementoInternal()
		{
			return new InventoryFormMemento
			{
				CheckType = check.Type,
				CompoundFilter = filterAdapter.CompoundFilterState,
				LocationFilter = filterAdapter.LocationFilterState,
				TextTypeFilter = textType
			};
		}

		protected override void SetState(ParatextWindowMemento memento)
		{
			var mem = (InventoryFormMemento)memento;
			ScrText memScrText = ScrTextCollection.FindById(mem.ScrTextId, mem.ScrTextName, false, false, true);
			var memCheck = BasicChecks.GetCheck(mem.CheckType) as ScriptureInventoryBase;
			// A missing project, or a check that is not an inventory check, ends the restore with
			// RestoreMementoException.
			if (memScrText == null || memCheck == null)
				throw new RestoreMementoException();
			var source = new ChecksDataSource(memScrText);
			// The check is initialised with the new data source before Setup builds the inventory
			// from it.
			memCheck.Initialize(source);
			Setup(memScrText, source, memCheck, mem.TextTypeFilter, mem.LocationFilter, mem.CompoundFilter);
		}

		protected override void LoadMemento(ParatextWindowMemento memento)
		{
		}
		#endregion
	}
}
