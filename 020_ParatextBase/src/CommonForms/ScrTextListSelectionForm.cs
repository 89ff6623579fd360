/*
 * A dialog for choosing and ordering scripture texts: the left list holds the available texts, the
 * right list holds the ordered selection, and "required" texts stay pinned in the selection. The
 * constructor splits the texts into leftItems and rightItems, and UpdateLeftList and
 * UpdateRightList rebuild the ListViews from those backing lists. The add, remove and move
 * handlers change the backing lists first and then refresh the views. The setting saver's events
 * save, delete and load named selections in an XML settings file through Memento, and each save
 * records where the required texts sat so that loading can put them back.
 */
using Paratext.Data;
using Paratext.Data.ProblemReporter;
using Paratext.Data.Themes;
using Paratext.Data.Users;
using PtxUtils;
using PtxUtils.UI;
using Paratext.Base.Keyboarding;
using Paratext.Base.ParatextWindows;
using Paratext.Base.Themes;
using NetLoc;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace Paratext.Base.CommonForms
{
	using ColumnHeader = System.Windows.Forms.ColumnHeader;

	[ParatextWMClass]
	public class ScrTextListSelectionForm : Form, ISelectedScrTexts
	{
		/// <summary>
		/// The file name is combined with ScrTextCollection.SettingsDirectory, and TextListSection
		/// names the section that both reading and writing use.
		/// </summary>
		public const string TextListFile = "TextLists.config";
		public const string TextListSection = "TextLists";
		public const string TextSetSection = "TextSets";

		/// <summary>
		/// Holds the unselected texts; UpdateLeftList re-sorts it by name each time it runs.
		/// </summary>
		private List<ScrText> leftItems = new List<ScrText>();
		private readonly List<ScrText> availableTexts;
		/// <summary>
		/// The ordered selection, required items included; the right ListView shows exactly this
		/// order.
		/// </summary>
		private List<ScrText> rightItems = new List<ScrText>();
		/// <summary>
		/// Texts that cannot be removed; they are matched by Guid and shown in the disabled text
		/// colour.
		/// </summary>
		private List<ScrText> requiredRightItems;
		/// <summary>
		/// When false, the move buttons refuse to move a required item past a non-required one, or
		/// the reverse.
		/// </summary>
		private bool allowMixedOrdering;
		private ColumnHeader colType;
		private ColumnHeader colName;
		private ColumnHeader colFullName;
		private ColumnHeader colLanguage;
		/// <summary>
		/// Raw change flag; IsDirty reports it only while the saver has a current item name.
		/// </summary>
		private bool listIsChanged;
		/// <summary>
		/// The saved list last loaded or saved; re-saving under its own name skips the replace
		/// prompt.
		/// </summary>
		private SavedScrTextList lastSelectedList;
		private readonly SavedScrTextLists savedLists;

		private IContainer components;
		private TableLayoutPanel tableLayoutPanel1;
		private Panel panel1;
		private ListView uiLeftList;
		private Label uiLeftLabel;
		private Panel panel2;
		private Button uiAdd;
		private Button uiRemove;
		private Panel panel3;
		private Label uiRightLabel;
		private Button uiCancel;
		private Button uiOk;
		private ContextMenuStrip uiLeftListMenu;
		private ToolStripMenuItem uiLeftListAdd;
		private ContextMenuStrip uiRightListMenu;
		private ToolStripMenuItem uiRightListRemove;
		private ToolTip uiToolTip;
		private Label label1;
		private Label label2;
		private Panel panel4;
		private Button uiMoveUp;
		private Button uiMoveDown;
		private ContextMenuStrip uiSavedSelectionsMenu;
		private SettingSaverControl uiSettingSaver;
		private ListView uiRightList;
		private ThemeExtender theme;

		#region Constructor

		/// <summary>
		/// In a right-to-left layout the add and remove images are swapped so their arrows still
		/// point toward the target list.
		/// </summary>
		private ScrTextListSelectionForm()
		{
			this.InitializeComponent();
			ParatextLocalizer.Ctrl(this);
			KeyboardHelper.ActivateDefaultKeyboard(null);
			if (this.RightToLeft == RightToLeft.No)
			{
				return;
			}
			Image image = uiAdd.Image;
			uiAdd.Image = uiRemove.Image;
			uiRemove.Image = image;
		}

		/// <summary>
		/// A null initialSelections counts as empty. Null and secondary texts are skipped on both
		/// sides. Initial selections go to the right list even if they are not in availableTexts.
		/// </summary>
		public ScrTextListSelectionForm(string caption, IEnumerable<ScrText> availableTexts,
			List<ScrText> initialSelections, List<ScrText> requiredSelections = null,
			bool allowMixedOrdering = false)
			: this()
		{
			DialogRestorer.Register(this);
			if (!String.IsNullOrEmpty(caption))
			{
				Text = caption;
			}

			this.availableTexts = availableTexts.ToList();

			// Setup the lists
			colType = new ColumnHeader();
			colType.Text = Localizer.Str("ScrTextListSelectionForm_1", "Type");
			colType.Width = 100;
			colName = new ColumnHeader();
			colName.Text = Localizer.Str("ScrTextListSelectionForm_2", "Name");
			colFullName = new ColumnHeader();
			colFullName.Text = Localizer.Str("ScrTextListSelectionForm_3", "Full Name");
			colFullName.Width = 290;
			colLanguage = new ColumnHeader();
			colLanguage.Text = Localizer.Str("ScrTextListSelectionForm_4", "Language");
			colLanguage.Width = 95;
			uiLeftList.Columns.AddRange(new ColumnHeader[] { colType, colName, colFullName, colLanguage });
			uiRightList.Columns.Add(Localizer.Str("ScrTextListSelectionForm_5", "Name"), 200);

			// Separate the available texts into left and right lists
			List<ScrText> allInitialSelections = initialSelections ?? new List<ScrText>();
			foreach (ScrText scrText in this.availableTexts)
			{
				// filter out secondary texts
				if (scrText == null || scrText.IsSecondaryText)
				{
					continue;
				}

				if (allInitialSelections.Contains(scrText))
				{
					continue;
				}

				leftItems.Add(scrText);
			}

			foreach (ScrText scrText in allInitialSelections)
			{
				// filter out secondary texts
				if (scrText == null || scrText.IsSecondaryText)
				{
					continue;
				}

				rightItems.Add(scrText);
			}

			// Missing required items are each inserted at index 0, so they end up reversed ahead
			// of the rest: required [A,B] with right [X] gives B,A,X.
			requiredRightItems = requiredSelections ?? new List<ScrText>();
			foreach (ScrText scrText in requiredRightItems)
			{
				if (rightItems.Contains(scrText))
				{
					continue;
				}
				rightItems.Insert(0, scrText);
			}

			this.allowMixedOrdering = allowMixedOrdering;

			UpdateLeftList();
			UpdateRightList();

			// Setup the saved selections store
			this.savedLists = GetSavedScrTextLists();
			// The saver asks this delegate for dirtiness; IsDirty is then cleared so the starting
			// state counts as unchanged.
			uiSettingSaver.IsDataDirty = () => IsDirty;
			uiSettingSaver.Setup(savedLists);
			IsDirty = false;
			UpdateState();
		}

		/// <summary>
		/// Setting the property only sets the raw flag. Reading it gives false whenever no saved
		/// selection name is current, even after edits.
		/// </summary>
		private bool IsDirty
		{
			get => listIsChanged && !String.IsNullOrEmpty(uiSettingSaver.CurrentItemName);
			set => listIsChanged = value;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Returns a new list of the right items with the required ones filtered out, in display
		/// order.
		/// </summary>
		public List<ScrText> Selections
		{
			get
			{
				return new List<ScrText>(
					rightItems.Where(x => !IsRequiredItem(x))
				);
			}
		}

		/// <summary>
		/// A copy that includes the required items in their current positions.
		/// </summary>
		public List<ScrText> AllSelections
		{
			get
			{
				return new List<ScrText>(rightItems);
			}
		}

		public List<string> SelectionNames
		{
			get
			{
				return Selections.Select(scrText => scrText.Name).ToList();
			}
		}

		/// <summary>
		/// Compares by Guid rather than by reference, so a different ScrText instance of the same
		/// project still counts as required.
		/// </summary>
		private bool IsRequiredItem(ScrText scrText)
		{
			if (requiredRightItems.Any(x => x.Guid == scrText.Guid))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// The right list has MultiSelect off, so checking only the first selected item is enough.
		/// </summary>
		private bool IsRequiredItemSelected()
		{
			ListViewItem listViewItem = uiRightList.SelectedIndices.Count > 0 ? uiRightList.SelectedItems[0] : null;
			if (listViewItem != null)
			{
				ScrText ScrText = (ScrText)listViewItem.Tag;
				if (IsRequiredItem(ScrText))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// An exact, case-sensitive name match decides which saved index field a required item
		/// uses.
		/// </summary>
		private bool IsGrkOrHebResource(ScrText scrText)
		{
			return scrText.Name == "HEB" || scrText.Name == "LXX/GRK" || scrText.Name == "HEB/GRK";
		}

		/// <summary>
		/// Reads and writes a static member of SettingSaverControl, so the change reaches every
		/// instance, not just this form's.
		/// </summary>
		public string SaveSelectionGhostText
		{
			get => SettingSaverControl.defaultText;
			set => SettingSaverControl.defaultText = value;
		}

		#endregion

		#region Public static methods

		/// <summary>
		/// Falls back to an empty collection when Memento returns null.
		/// </summary>
		public static SavedScrTextLists GetSavedScrTextLists()
		{
			return Memento.GetXml<SavedScrTextLists>(
				Path.Combine(ScrTextCollection.SettingsDirectory, TextListFile),
				TextListSection) ?? new SavedScrTextLists();
		}

		#endregion

		#region Private methods

		private static int CompareScrTexts(ScrText a, ScrText b)
		{
			return string.Compare(a.Name, b.Name, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// After sorting and refilling, the column widths are re-split 20/20/40/20 percent of the
		/// client width. BeginUpdate and EndUpdate stop redrawing while the items change.
		/// </summary>
		private void UpdateLeftList()
		{
			leftItems.Sort(CompareScrTexts);
			uiLeftList.BeginUpdate();
			uiLeftList.Items.Clear();

			foreach (ScrText scrText in leftItems)
			{
				uiLeftList.Items.Add(CreateListItem(scrText));
			}

			int width = uiLeftList.ClientRectangle.Width;
			colType.Width = (int)(width * .20f);
			colName.Width = (int)(width * .20f);
			colFullName.Width = (int)(width * .40f);
			colLanguage.Width = (int)(width * .20f);

			uiLeftList.EndUpdate();
		}

		/// <summary>
		/// Builds a row whose Text is the type column, followed by the Name, Full Name and Language
		/// sub-items; the ScrText goes in Tag for the handlers to read back.
		/// </summary>
		private static ListViewItem CreateListItem(ScrText scrText)
		{
			ListViewItem listViewItem = new ListViewItem();
			if (scrText.IsSourceLanguageText)
			{
				listViewItem.Text = scrText.Settings.TranslationInfo.Type.ToString();
			}
			else
			{
				listViewItem.Text = SelectScrTextsForm.GetProjectType(scrText);
			}

			//	SubItem name
			listViewItem.SubItems.Add(scrText.Name);

			//	SubItem full name  need to access the old functionality that removes the parenthetical language at the end of some project names
			listViewItem.SubItems.Add(SelectScrTextsForm.ProjNameWithoutLanguageName(scrText));

			// Add a note about unregistered projects
			if (!scrText.Settings.TranslationInfo.Type.IsNoteType() && scrText.Permissions.LicenseType == ProjectLicenseType.Unlicensed)
			{
				// SubItems[1] is the Name column, because SubItems[0] is the item's own Text.
				listViewItem.SubItems[1].Text += " (" + Localizer.Str("ScrTextListSelectionForm_6", "Unregistered") + ")";
			}

			listViewItem.SubItems.Add(scrText.LanguageName);
			listViewItem.Tag = scrText;

			return listViewItem;
		}

		/// <summary>
		/// Example with allowMixedOrdering false and right list [R1,R2,X] where R1 and R2 are
		/// required: selecting X disables Up because R2 is above it, and selecting R2 disables Down
		/// because X is below it. An index of -1 (nothing selected) disables both buttons.
		/// </summary>
		private void UpdateMoveUpAndDownButtons()
		{
			var indexOfSelectedItem = uiRightList.SelectedIndices.Count > 0 ? uiRightList.SelectedIndices[0] : -1;

			// Enable or disable uiMoveUp
			uiMoveUp.Enabled = true;
			if (indexOfSelectedItem <= 0 || (!allowMixedOrdering && !IsRequiredItemSelected() && IsRequiredItem((ScrText)uiRightList.Items[indexOfSelectedItem - 1].Tag)))
			{
				uiMoveUp.Enabled = false;
			}

			// Enable or disable uiMoveDown
			uiMoveDown.Enabled = true;
			if (indexOfSelectedItem < 0 || indexOfSelectedItem >= uiRightList.Items.Count - 1
				|| (!allowMixedOrdering && IsRequiredItemSelected() && !IsRequiredItem((ScrText)uiRightList.Items[indexOfSelectedItem + 1].Tag)))
			{
				uiMoveDown.Enabled = false;
			}
		}

		/// <summary>
		/// Remembers the selected ScrText before clearing the list, then reselects it at its new
		/// index in rightItems. That is how the selection follows an item after a move.
		/// </summary>
		private void UpdateRightList()
		{
			var scrText = uiRightList.SelectedItems.Count > 0 ? (ScrText)uiRightList.SelectedItems[0].Tag : null;

			uiRightList.BeginUpdate();
			uiRightList.Items.Clear();

			foreach (ScrText item in rightItems)
			{
				ListViewItem listViewItem = new ListViewItem() { Text = item.ToString() };

				listViewItem.SubItems.Add(item.LanguageName);
				listViewItem.Tag = item;
				if (IsRequiredItem(item))
				{
					listViewItem.ForeColor = ThemeEx.GetColor(Theme.Current, "text_disabled");
				}
				uiRightList.Items.Add(listViewItem);
			}

			uiRightList.EndUpdate();

			// Re-select previously selected item
			if (rightItems.Contains(scrText))
			{
				uiRightList.Items[rightItems.IndexOf(scrText)].Selected = true;
			}

			uiRightList.Select();
		}

		#endregion

		#region uiAdd

		/// <summary>
		/// Collects the selections first, because removing items from the ListView would change
		/// SelectedItems while it is being enumerated. Added texts are appended to the end of the
		/// selection.
		/// </summary>
		private void uiAdd_Click(object sender, EventArgs e)
		{
			List<ScrText> scrTextsToBeAdded = new List<ScrText>();
			foreach (ListViewItem listViewItem in uiLeftList.SelectedItems)
			{
				scrTextsToBeAdded.Add((ScrText)listViewItem.Tag);
			}

			foreach (ScrText scrText in scrTextsToBeAdded)
			{
				// Add to the right list
				rightItems.Add(scrText);

				// Remove from the left list
				leftItems.Remove(scrText);
				RemoveFromLeftListView(scrText);
			}

			UpdateRightList();
			IsDirty = true;
			UpdateState();
		}

		private void UpdateState()
		{
			uiSettingSaver.UpdateUI();
		}

		#endregion

		#region uiRemove

		/// <summary>
		/// Matches the Tag by reference and removes only the first match. Any exception thrown by
		/// RemoveAt is swallowed by IgnoreErrors.
		/// </summary>
		private void RemoveFromLeftListView(ScrText scrText)
		{
			for (int i = 0; i < uiLeftList.Items.Count; i++)
			{
				if (uiLeftList.Items[i].Tag == scrText)
				{
					PtxUtils.ErrorUtils.IgnoreErrors("fixes mono bug", () => uiLeftList.Items.RemoveAt(i));
					return;
				}
			}
		}

		private void RemoveFromRightListView(ScrText scrText)
		{
			for (int i = 0; i < uiRightList.Items.Count; i++)
			{
				if (uiRightList.Items[i].Tag == scrText)
				{
					uiRightList.Items.RemoveAt(i);
					return;
				}
			}
		}

		/// <summary>
		/// Required items are left out of the set to remove, so they stay on the right. The left
		/// list is rebuilt so returned texts land in sorted order.
		/// </summary>
		private void uiRemove_Click(object sender, EventArgs e)
		{
			List<ScrText> scrTextsToBeRemoved = new List<ScrText>();
			foreach (Int32 i in uiRightList.SelectedIndices)
			{
				ScrText scrText = (ScrText)uiRightList.Items[i].Tag;
				if (!IsRequiredItem(scrText))
				{
					scrTextsToBeRemoved.Add((ScrText)uiRightList.Items[i].Tag);
				}
			}

			foreach (ScrText scrText in scrTextsToBeRemoved)
			{
				// Move to the left list
				leftItems.Add(scrText);

				// Remove from the right list
				rightItems.Remove(scrText);
				RemoveFromRightListView(scrText);
			}

			UpdateLeftList();
			IsDirty = true;
			UpdateState();
		}
		#endregion

		#region Double click events

		/// <summary>
		/// PerformClick routes double-clicks through the same button handlers.
		/// </summary>
		private void uiLeftList_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			uiAdd.PerformClick();
		}

		private void uiRightList_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			uiRemove.PerformClick();
		}

		#endregion

		private void uiRightListRemove_Click(object sender, EventArgs e)
		{
			uiRemove.PerformClick();
		}

		private void uiLeftListAdd_Click(object sender, EventArgs e)
		{
			uiAdd.PerformClick();
		}

		#region uiMoveDown and uiMoveUp

		/// <summary>
		/// Inserts a copy above the item, then deletes the original, which has shifted down by one.
		/// [A,B,C] with index 2 selected: insert C at 1 gives A,C,B,C, and RemoveAt(3) gives A,C,B.
		/// </summary>
		private void uiMoveUp_Click(object sender, EventArgs e)
		{
			int indexOfSelectedItem = uiRightList.SelectedIndices.Count > 0 ? uiRightList.SelectedIndices[0] : -1;
			if (indexOfSelectedItem <= 0)
			{
				return;
			}
			rightItems.Insert(indexOfSelectedItem - 1, rightItems[indexOfSelectedItem]);
			rightItems.RemoveAt(indexOfSelectedItem + 1);
			UpdateRightList();
		}

		/// <summary>
		/// The guard keeps index+2 no greater than Count. [A,B,C] with index 0 selected: insert A
		/// at 2 gives A,B,A,C, and RemoveAt(0) gives B,A,C.
		/// </summary>
		private void uiMoveDown_Click(object sender, EventArgs e)
		{
			if (uiRightList.SelectedIndices.Count == 0)
			{
				return;
			}

			int indexOfSelectedItem = uiRightList.SelectedIndices[0];
			if (indexOfSelectedItem >= rightItems.Count - 1)
			{
				return;
			}
			rightItems.Insert(indexOfSelectedItem + 2, rightItems[indexOfSelectedItem]);
			rightItems.RemoveAt(indexOfSelectedItem);
			UpdateRightList();
		}
		#endregion

		#region Saved User Selections
		/// <summary>
		/// A name matching an existing entry is overwritten; the user is asked first unless that
		/// entry is lastSelectedList, and answering No aborts. A new name appends an entry. Only
		/// non-required names are stored, and required items are stored as positions instead.
		/// </summary>
		private void uiSettingSaver_ItemSave(object sender, EventArgs e)
		{
			SavedScrTextList itemToResave = null;

			// ask to replace if a saved selection list has the same CurrentItemName
			foreach (var savedSelection in savedLists)
			{
				if (savedSelection.Name == uiSettingSaver.CurrentItemName)
				{
					if (savedSelection != lastSelectedList &&
						Alert.Show(Localizer.Str("ScrTextListSelectionForm_7", "Replace existing selection?"), Localizer.Str("ScrTextListSelectionForm_8", "Paratext"),
						AlertButtons.YesNo) != AlertResult.Yes)
					{
						return;
					}
					itemToResave = savedSelection;
					break;
				}
			}

			// for a new name
			if (itemToResave == null)
			{
				itemToResave = new SavedScrTextList();
				itemToResave.Name = uiSettingSaver.CurrentItemName;
				savedLists.Add(itemToResave);
			}

			itemToResave.ScrTextNames = new List<string>();
			foreach (var scrText in Selections)
			{
				itemToResave.ScrTextNames.Add(scrText.Name);
			}

            // Records each required item's position in AllSelections; for [HEB(required),
            // P(required), X] this sets HebGrkIndex 0 and ScrProjectIndex 1. If two required items
            // share a category, the later one wins.
            for(int idx=0; idx<AllSelections.Count; ++idx)
            {
				var scrText = AllSelections[ idx ];
				if (!IsRequiredItem(scrText)) { continue; }
				if (IsGrkOrHebResource(scrText))
				{
					itemToResave.HebGrkIndex = idx;
				}
                else
				{
					itemToResave.ScrProjectIndex = idx;
				}
            }

			// A write failure is reported rather than thrown, and the saver state below is still
			// refreshed.
			try
			{
				Memento.SetXml(savedLists, Path.Combine(ScrTextCollection.SettingsDirectory, TextListFile),
					TextListSection);
			}
			catch (Exception ex)
			{
				ErrorReporter.Default.ReportException(ex);
			}

			IsDirty = false;
			// Setup repopulates the saver from the updated collection, and CurrentItemName then
			// points it back at the entry just saved.
			uiSettingSaver.Setup(savedLists);
			uiSettingSaver.CurrentItemName = itemToResave.Name;
			lastSelectedList = itemToResave;
			UpdateState();
		}

		private void uiSettingSaver_ItemDeleted(object sender, EventArgs e)
		{
			// Removes only the first entry with the current name. The file is rewritten even when
			// no entry matched.
			var nameToDelete = savedLists.FirstOrDefault(x => x.Name == uiSettingSaver.CurrentItemName);
			if (nameToDelete != null)
			{
				savedLists.Remove(nameToDelete);
			}
			try
			{
				Memento.SetXml(savedLists, Path.Combine(ScrTextCollection.SettingsDirectory, TextListFile),
					TextListSection);
			}
			catch (Exception ex)
			{
				ErrorReporter.Default.ReportException(ex);
			}

			IsDirty = false;
		}

		private void uiSettingSaver_ItemSelected(object sender, EventArgs e)
		{
			lastSelectedList = uiSettingSaver.CurrentItem as SavedScrTextList;
			if (lastSelectedList == null)
			{
				return;
			}

			// Names are resolved through ScrTextCollection.Find. Names that are not found or not
			// in availableTexts are dropped silently.
			rightItems = new List<ScrText>();
			foreach (string s in lastSelectedList.ScrTextNames)
			{
				var scrText = ScrTextCollection.Find(s);
				if (scrText != null && availableTexts.Contains(scrText))
				{
					rightItems.Add(scrText);
				}
			}

			// Inserting at the lower saved index first keeps both positions right. With required
			// [H,P], HebGrk 1, ScrProject 0 and right [X]: the list is reversed to [P,H], P goes
			// to 0 giving P,X, then H goes to 1 giving P,H,X.
			var localRequiredRightItems = new List<ScrText>(requiredRightItems);
			// insert required items in the order saved
			if (lastSelectedList.HebGrkIndex >= lastSelectedList.ScrProjectIndex)
			{
				localRequiredRightItems.Reverse();
			}
			foreach (var requiredRightItem in localRequiredRightItems)
			{
				if (rightItems.Contains(requiredRightItem)) { continue; }
				int indexToInsert = IsGrkOrHebResource(requiredRightItem) ? lastSelectedList.HebGrkIndex : lastSelectedList.ScrProjectIndex;
				// The index is clamped to 0..Count, so a saved position past the end of a shorter
				// list just appends.
				rightItems.Insert(Math.Max(0, Math.Min(indexToInsert, rightItems.Count)), requiredRightItem);
			}


			// The left list is recomputed from availableTexts as every non-secondary text that is
			// not now selected.
			leftItems = new List<ScrText>();
			foreach (ScrText scrText in availableTexts)
			{
				// filter out secondary texts
				if (scrText == null || scrText.IsSecondaryText)
				{
					continue;
				}

				if (rightItems.Contains(scrText))
				{
					continue;
				}
				leftItems.Add(scrText);
			}
			UpdateLeftList();
			UpdateRightList();
			// The view now matches the saved entry, so nothing is unsaved.
			IsDirty = false;

			UpdateState();
		}

		/// <summary>
		/// Sorts the view by the clicked column without touching leftItems. The next UpdateLeftList
		/// refills the view from the name-sorted leftItems.
		/// </summary>
		private void uiLeftList_ColumnClick(object sender, ColumnClickEventArgs e)
		{
			uiLeftList.ListViewItemSorter = new ListViewItemComparer(e.Column, true);
			uiLeftList.Sort();
		}

		private void uiRightList_SelectedIndexChanged(object sender, EventArgs e)
		{
			// A selected required item disables Remove and the matching hint label.
			uiRemove.Enabled = !IsRequiredItemSelected();
			label2.Enabled = !IsRequiredItemSelected();
			UpdateMoveUpAndDownButtons();
		}
		#endregion

		/// <summary>
		/// components owns the context menus and the tooltip created in InitializeComponent.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Lays out a four-row, five-column table: left list, add/remove panel, right list spanning
		/// two columns, and move panel, with the saver, OK and Cancel along the bottom. It also
		/// wires every event handler used above, and gives OK and Cancel their DialogResult values.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(ScrTextListSelectionForm));
			this.tableLayoutPanel1 = new TableLayoutPanel();
			this.panel1 = new Panel();
			this.uiLeftList = new ListView();
			this.uiLeftLabel = new Label();
			this.panel2 = new Panel();
			this.uiAdd = new Button();
			this.uiRemove = new Button();
			this.panel3 = new Panel();
			this.uiRightList = new ListView();
			this.uiRightLabel = new Label();
			this.uiSettingSaver = new SettingSaverControl();
			this.uiOk = new Button();
			this.uiCancel = new Button();
			this.label1 = new Label();
			this.label2 = new Label();
			this.panel4 = new Panel();
			this.uiMoveUp = new Button();
			this.uiMoveDown = new Button();
			this.uiLeftListMenu = new ContextMenuStrip(this.components);
			this.uiLeftListAdd = new ToolStripMenuItem();
			this.uiRightListMenu = new ContextMenuStrip(this.components);
			this.uiRightListRemove = new ToolStripMenuItem();
			this.uiToolTip = new ToolTip(this.components);
			this.uiSavedSelectionsMenu = new ContextMenuStrip(this.components);
			this.theme = new ThemeExtender();
			this.tableLayoutPanel1.SuspendLayout();
			this.panel1.SuspendLayout();
			this.panel2.SuspendLayout();
			this.panel3.SuspendLayout();
			this.panel4.SuspendLayout();
			this.uiLeftListMenu.SuspendLayout();
			this.uiRightListMenu.SuspendLayout();
			((ISupportInitialize)this.theme).BeginInit();
			base.SuspendLayout();
			this.tableLayoutPanel1.ColumnCount = 5;
			this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 67f));
			this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
			this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 20f));
			this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 12f));
			this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
			this.tableLayoutPanel1.Controls.Add(this.panel1, 0, 1);
			this.tableLayoutPanel1.Controls.Add(this.panel2, 1, 1);
			this.tableLayoutPanel1.Controls.Add(this.panel3, 2, 1);
			this.tableLayoutPanel1.Controls.Add(this.uiSettingSaver, 0, 3);
			this.tableLayoutPanel1.Controls.Add(this.uiOk, 2, 3);
			this.tableLayoutPanel1.Controls.Add(this.uiCancel, 3, 3);
			this.tableLayoutPanel1.Controls.Add(this.label1, 0, 2);
			this.tableLayoutPanel1.Controls.Add(this.label2, 2, 2);
			this.tableLayoutPanel1.Controls.Add(this.panel4, 4, 1);
			this.tableLayoutPanel1.Dock = DockStyle.Fill;
			this.tableLayoutPanel1.Location = new Point(0, 0);
			this.tableLayoutPanel1.Margin = new Padding(2);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 4;
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
			this.tableLayoutPanel1.Size = new Size(1031, 444);
			this.tableLayoutPanel1.TabIndex = 10;
			this.theme.SetThemeForeColor(this.tableLayoutPanel1, "text_normal");
			this.panel1.Controls.Add(this.uiLeftList);
			this.panel1.Controls.Add(this.uiLeftLabel);
			this.panel1.Dock = DockStyle.Fill;
			this.panel1.Location = new Point(2, 6);
			this.panel1.Margin = new Padding(2, 6, 2, 2);
			this.panel1.Name = "panel1";
			this.panel1.Size = new Size(690, 379);
			this.panel1.TabIndex = 0;
			this.theme.SetThemeForeColor(this.panel1, "text_normal");
			this.uiLeftList.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.uiLeftList.FullRowSelect = true;
			this.uiLeftList.HideSelection = false;
			this.uiLeftList.Location = new Point(2, 20);
			this.uiLeftList.Margin = new Padding(2);
			this.uiLeftList.Name = "uiLeftList";
			this.uiLeftList.Size = new Size(686, 357);
			this.uiLeftList.TabIndex = 0;
			this.uiToolTip.SetToolTip(this.uiLeftList, "Double-click item to add");
			this.uiLeftList.UseCompatibleStateImageBehavior = false;
			this.uiLeftList.View = View.Details;
			this.uiLeftList.ColumnClick += new ColumnClickEventHandler(this.uiLeftList_ColumnClick);
			this.uiLeftList.MouseDoubleClick += new MouseEventHandler(this.uiLeftList_MouseDoubleClick);
			this.uiLeftLabel.AutoSize = true;
			this.uiLeftLabel.Location = new Point(2, 3);
			this.uiLeftLabel.Margin = new Padding(2, 0, 2, 0);
			this.uiLeftLabel.Name = "uiLeftLabel";
			this.uiLeftLabel.Size = new Size(21, 13);
			this.uiLeftLabel.TabIndex = 1;
			this.uiLeftLabel.Text = "All:";
			this.theme.SetThemeForeColor(this.uiLeftLabel, "text_normal");
			this.panel2.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.panel2.Controls.Add(this.uiAdd);
			this.panel2.Controls.Add(this.uiRemove);
			this.panel2.Dock = DockStyle.Fill;
			this.panel2.Location = new Point(696, 2);
			this.panel2.Margin = new Padding(2);
			this.panel2.Name = "panel2";
			this.panel2.Size = new Size(45, 383);
			this.panel2.TabIndex = 1;
			this.theme.SetThemeForeColor(this.panel2, "text_normal");
			this.uiAdd.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.uiAdd.AutoSize = true;
			this.uiAdd.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.uiAdd.Image = (Image)componentResourceManager.GetObject("uiAdd.Image");
			this.uiAdd.Location = new Point(5, 98);
			this.uiAdd.Margin = new Padding(2);
			this.uiAdd.Name = "uiAdd";
			this.uiAdd.Size = new Size(38, 38);
			this.uiAdd.TabIndex = 4;
			this.theme.SetThemeForeColor(this.uiAdd, "text_normal");
			this.uiAdd.Click += new EventHandler(this.uiAdd_Click);
			this.uiRemove.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.uiRemove.AutoSize = true;
			this.uiRemove.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.uiRemove.Image = (Image)componentResourceManager.GetObject("uiRemove.Image");
			this.uiRemove.Location = new Point(4, 152);
			this.uiRemove.Margin = new Padding(2);
			this.uiRemove.Name = "uiRemove";
			this.uiRemove.Size = new Size(38, 38);
			this.uiRemove.TabIndex = 5;
			this.theme.SetThemeForeColor(this.uiRemove, "text_normal");
			this.uiRemove.Click += new EventHandler(this.uiRemove_Click);
			this.tableLayoutPanel1.SetColumnSpan(this.panel3, 2);
			this.panel3.Controls.Add(this.uiRightList);
			this.panel3.Controls.Add(this.uiRightLabel);
			this.panel3.Dock = DockStyle.Fill;
			this.panel3.Location = new Point(745, 6);
			this.panel3.Margin = new Padding(2, 6, 2, 2);
			this.panel3.Name = "panel3";
			this.panel3.Size = new Size(215, 379);
			this.panel3.TabIndex = 2;
			this.theme.SetThemeForeColor(this.panel3, "text_normal");
			this.uiRightList.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.uiRightList.FullRowSelect = true;
			this.uiRightList.HideSelection = false;
			this.uiRightList.Location = new Point(1, 18);
			this.uiRightList.Margin = new Padding(2);
			this.uiRightList.MultiSelect = false;
			this.uiRightList.Name = "uiRightList";
			this.uiRightList.Size = new Size(211, 359);
			this.uiRightList.TabIndex = 4;
			this.uiToolTip.SetToolTip(this.uiRightList, "Double-click item to remove");
			this.uiRightList.UseCompatibleStateImageBehavior = false;
			this.uiRightList.View = View.Details;
			this.uiRightList.SelectedIndexChanged += new EventHandler(this.uiRightList_SelectedIndexChanged);
			this.uiRightList.MouseDoubleClick += new MouseEventHandler(this.uiRightList_MouseDoubleClick);
			this.uiRightLabel.AutoSize = true;
			this.uiRightLabel.Location = new Point(2, 3);
			this.uiRightLabel.Margin = new Padding(2, 0, 2, 0);
			this.uiRightLabel.Name = "uiRightLabel";
			this.uiRightLabel.Size = new Size(52, 13);
			this.uiRightLabel.TabIndex = 3;
			this.uiRightLabel.Text = "Selected:";
			this.theme.SetThemeForeColor(this.uiRightLabel, "text_normal");
			this.uiSettingSaver.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left);
			this.uiSettingSaver.AutoSize = true;
			this.uiSettingSaver.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.uiSettingSaver.ComboWidth = 122;
			this.uiSettingSaver.Location = new Point(4, 414);
			this.uiSettingSaver.Margin = new Padding(4, 6, 4, 2);
			this.uiSettingSaver.Name = "uiSettingSaver";
			this.uiSettingSaver.Size = new Size(176, 28);
			this.uiSettingSaver.TabIndex = 11;
			this.uiSettingSaver.ItemDeleted += new EventHandler(this.uiSettingSaver_ItemDeleted);
			this.uiSettingSaver.ItemSelected += new EventHandler(this.uiSettingSaver_ItemSelected);
			this.uiSettingSaver.ItemSave += new EventHandler(this.uiSettingSaver_ItemSave);
			this.uiOk.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.uiOk.DialogResult = DialogResult.OK;
			this.uiOk.Location = new Point(873, 420);
			this.uiOk.Margin = new Padding(2);
			this.uiOk.Name = "uiOk";
			this.uiOk.Size = new Size(75, 22);
			this.uiOk.TabIndex = 8;
			this.uiOk.Text = "OK";
			this.theme.SetThemeForeColor(this.uiOk, "text_normal");
			this.uiCancel.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.tableLayoutPanel1.SetColumnSpan(this.uiCancel, 2);
			this.uiCancel.DialogResult = DialogResult.Cancel;
			this.uiCancel.Location = new Point(954, 420);
			this.uiCancel.Margin = new Padding(2);
			this.uiCancel.Name = "uiCancel";
			this.uiCancel.Size = new Size(75, 22);
			this.uiCancel.TabIndex = 9;
			this.uiCancel.Text = "Cancel";
			this.theme.SetThemeForeColor(this.uiCancel, "text_normal");
			this.label1.AutoSize = true;
			this.label1.Location = new Point(4, 389);
			this.label1.Margin = new Padding(4, 2, 2, 6);
			this.label1.Name = "label1";
			this.label1.Size = new Size(119, 13);
			this.label1.TabIndex = 14;
			this.label1.Text = "Double-click text to add";
			this.theme.SetThemeForeColor(this.label1, "text_normal");
			this.label2.AutoSize = true;
			this.label2.Location = new Point(745, 389);
			this.label2.Margin = new Padding(2, 2, 2, 0);
			this.label2.Name = "label2";
			this.label2.Size = new Size(136, 13);
			this.label2.TabIndex = 15;
			this.label2.Text = "Double-click text to remove";
			this.theme.SetThemeForeColor(this.label2, "text_normal");
			this.panel4.AutoSize = true;
			this.panel4.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.panel4.Controls.Add(this.uiMoveUp);
			this.panel4.Controls.Add(this.uiMoveDown);
			this.panel4.Dock = DockStyle.Fill;
			this.panel4.Location = new Point(964, 2);
			this.panel4.Margin = new Padding(2);
			this.panel4.Name = "panel4";
			this.panel4.Size = new Size(65, 383);
			this.panel4.TabIndex = 17;
			this.theme.SetThemeForeColor(this.panel4, "text_normal");
			this.uiMoveUp.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.uiMoveUp.AutoSize = true;
			this.uiMoveUp.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.uiMoveUp.Enabled = false;
			this.uiMoveUp.Image = (Image)componentResourceManager.GetObject("uiMoveUp.Image");
			this.uiMoveUp.Location = new Point(2, 106);
			this.uiMoveUp.Margin = new Padding(2);
			this.uiMoveUp.Name = "uiMoveUp";
			this.uiMoveUp.Size = new Size(28, 28);
			this.uiMoveUp.TabIndex = 4;
			this.theme.SetThemeForeColor(this.uiMoveUp, "text_normal");
			this.uiMoveUp.Click += new EventHandler(this.uiMoveUp_Click);
			this.uiMoveDown.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.uiMoveDown.AutoSize = true;
			this.uiMoveDown.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.uiMoveDown.Enabled = false;
			this.uiMoveDown.Image = (Image)componentResourceManager.GetObject("uiMoveDown.Image");
			this.uiMoveDown.Location = new Point(2, 142);
			this.uiMoveDown.Margin = new Padding(2);
			this.uiMoveDown.Name = "uiMoveDown";
			this.uiMoveDown.Size = new Size(28, 28);
			this.uiMoveDown.TabIndex = 5;
			this.theme.SetThemeForeColor(this.uiMoveDown, "text_normal");
			this.uiMoveDown.Click += new EventHandler(this.uiMoveDown_Click);
			this.uiLeftListMenu.Items.AddRange(new ToolStripItem[] { this.uiLeftListAdd });
			this.uiLeftListMenu.Name = "uiLeftListMenu";
			this.uiLeftListMenu.Size = new Size(168, 26);
			this.theme.SetThemeForeColor(this.uiLeftListMenu, "text_normal");
			this.uiLeftListAdd.Name = "uiLeftListAdd";
			this.uiLeftListAdd.Size = new Size(167, 22);
			this.uiLeftListAdd.Text = "Add Selected Text";
			this.theme.SetThemeForeColor(this.uiLeftListAdd, "text_normal");
			this.uiLeftListAdd.Click += new EventHandler(this.uiLeftListAdd_Click);
			this.uiRightListMenu.Items.AddRange(new ToolStripItem[] { this.uiRightListRemove });
			this.uiRightListMenu.Name = "uiRightListMenu";
			this.uiRightListMenu.Size = new Size(189, 26);
			this.theme.SetThemeForeColor(this.uiRightListMenu, "text_normal");
			this.uiRightListRemove.Name = "uiRightListRemove";
			this.uiRightListRemove.Size = new Size(188, 22);
			this.uiRightListRemove.Text = "Remove Selected Text";
			this.theme.SetThemeForeColor(this.uiRightListRemove, "text_normal");
			this.uiRightListRemove.Click += new EventHandler(this.uiRightListRemove_Click);
			this.uiSavedSelectionsMenu.Name = "uiSavedSelections";
			this.uiSavedSelectionsMenu.Size = new Size(61, 4);
			this.theme.SetThemeForeColor(this.uiSavedSelectionsMenu, "text_normal");
			base.AcceptButton = this.uiOk;
			base.AutoScaleDimensions = new SizeF(6f, 13f);
			base.AutoScaleMode = AutoScaleMode.Font;
			base.CancelButton = this.uiCancel;
			base.ClientSize = new Size(1031, 444);
			base.Controls.Add(this.tableLayoutPanel1);
			base.Icon = (Icon)componentResourceManager.GetObject("$this.Icon");
			base.Margin = new Padding(2);
			base.MinimizeBox = false;
			base.MinimumSize = new Size(380, 340);
			base.Name = "ScrTextListSelectionForm";
			this.Text = "Select Texts";
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.panel2.ResumeLayout(false);
			this.panel2.PerformLayout();
			this.panel3.ResumeLayout(false);
			this.panel3.PerformLayout();
			this.panel4.ResumeLayout(false);
			this.panel4.PerformLayout();
			this.uiLeftListMenu.ResumeLayout(false);
			this.uiRightListMenu.ResumeLayout(false);
			((ISupportInitialize)this.theme).EndInit();
			base.ResumeLayout(false);
		}
	}
}
