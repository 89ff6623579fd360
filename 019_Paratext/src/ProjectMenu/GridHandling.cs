namespace Paratext.ProjectMenu
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Windows.Forms;
	using NetLoc;
	using Paratext.Data;
	using PtxUtils;
	using PtxUtils.Progress;
	using PtxUtils.UI.Winforms;

	/// <summary>
	/// Keeps the list of the names of projects that have been removed.
	/// </summary>
	public static class RemovedProjects
	{
		private const string removedProjectsFile = "RemovedProjects.txt";
		private static readonly string removedProjectsFilePath = System.IO.Path.Combine(ScrTextCollection.SettingsDirectory, removedProjectsFile);

		/// <summary>
		/// Adds the project with the specified <paramref name="scrTextName"/> to the list of removed
		/// projects.
		/// </summary>
		/// <param name="scrTextName">The name of the project.</param>
		public static void Add(string scrTextName)
		{
			// AppendText creates the file if it is missing. The same name can be appended more
			// than once.
			using (var removedProjects = System.IO.File.AppendText(removedProjectsFilePath))
			{
				removedProjects.WriteLine(scrTextName);
			}
		}

		/// <summary>
		/// Removes the project with the specified <paramref name="scrTextName"/> from the list of 
		/// removed projects.
		/// </summary>
		/// <param name="scrTextName">The name of the project.</param>
		public static void Remove(string scrTextName)
		{
			var removedProjectsList = ProjectList;
			// List.Remove drops only the first matching line. The file is rewritten, truncated via
			// FileMode.Create, only when a match was found.
			if (removedProjectsList.Remove(scrTextName))
			{
				using (var writer = new System.IO.StreamWriter(System.IO.File.Open(removedProjectsFilePath, System.IO.FileMode.Create)))
				{
					foreach (var projectName in removedProjectsList)
					{
						writer.WriteLine(projectName);
					}
				}
			}
		}

		/// <summary>
		/// Gets the text names of the projects that have been added but not yet removed.
		/// </summary>
		public static List<string> ProjectList
		{
			get
			{
				var projectList = new List<string>();
				// A missing file means an empty list. Each get reads the file again, so callers
				// receive an independent list.
				if (!System.IO.File.Exists(removedProjectsFilePath))
					return projectList;

				projectList.AddRange(SIL.IO.RobustFile.ReadAllLines(removedProjectsFilePath));
				return projectList;
			}
		}
	}

	[System.ComponentModel.DefaultEvent(nameof(ItemSelected))]
	public class InstagrowComboBox : System.Windows.Forms.ComboBox
	{
		/// <summary>
		/// Window in milliseconds after the popup closes during which a new DropDown request is
		/// ignored.
		/// </summary>
		const double ignoreDropDownMs = 50;
		private List<InstagrowItem> shortList;
		private List<InstagrowItem> additionalItems;
		private ContextMenuStrip popup;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Timer timerDropdownFixer;
		private DateTime timePopupClosed;
		private string growMenuText;
		private string shrinkMenuText;
		private bool showAll;
		private bool ignoreNextCloseAttempt;

		public delegate void ItemSelectedHandler(InstagrowItem selectedItem);

		public event ItemSelectedHandler ItemSelected;

		public InstagrowComboBox()
		{
			InitializeComponent();
			timePopupClosed = DateTime.Now;
		}

		public InstagrowItem SelectedItem { get; private set; }

		public string SelectedItemId
		{
			get { return SelectedItem?.Id; }
			set
			{
				if (value == null)
				{
					SelectedItem = null;
				}
				else
				{
					var item = shortList.Find(i => i.Id == value);
					if (item == null)
					{
						// An item found only among the additional items forces the expanded view,
						// so the selection is visible in the popup.
						item = additionalItems.Find(i => i.Id == value);
						if (item != null)
							showAll = true;
					}
					// An unknown id falls back to the first short-list item, so shortList must be
					// non-empty. Setup must have run first, or the lists are null.
					SetSelectedItem(item ?? shortList[0]);
				}
			}
		}

		/// <summary>
		/// Gets or sets a flag indicating whether to add a separator after the short list when
		/// "additional items" are displayed with it.
		/// </summary>
		public bool SeparatorAfterShortList { get; set; }

		public void Setup(IEnumerable<InstagrowItem> newShortList, IEnumerable<InstagrowItem> newAdditionalItems,
			string newGrowMenuText, string newShrinkMenuText, bool selectPreviousItemIfStillInList, bool showAll = false)
		{
			this.showAll = showAll;
			popup?.Close();

			var prevSelectedItemId = SelectedItem?.Id;
			shortList = newShortList.ToList();
			additionalItems = newAdditionalItems.ToList();
			growMenuText = newGrowMenuText;
			shrinkMenuText = newShrinkMenuText;

			InstagrowItem item = null;
			if (selectPreviousItemIfStillInList)
				item = shortList.Find(ii => ii.Id == prevSelectedItemId) ?? additionalItems.Find(ii => ii.Id == prevSelectedItemId);
			// Selecting the previous item is optional. Otherwise the selection always resets to
			// shortList[0], which throws if the short list is empty.
			SetSelectedItem(item ?? shortList[0]);
		}

		protected override void OnDropDown(EventArgs e)
		{
			base.OnDropDown(e);
			// The native list is closed straight away; DropDownHeight is 1, so it is effectively
			// invisible. The ContextMenuStrip is shown in its place.
			ProgressUtils.InvokeLaterOnUIThread(() => { DroppedDown = false; });

			// We've been having trouble where the mouse is over the InstagrowComboBox, there is a
			// left-click and a DropDown event, we show the popup, and then a Closing event followed
			// immediately by a Closed event. Presumably no one will complain if we ignore the
			// DropDown request when the popup was closed less than 50 msec. ago.
			if (DateTime.Now.Subtract(timePopupClosed).TotalMilliseconds > ignoreDropDownMs)
				ProgressUtils.InvokeLaterOnUIThread(ShowPopup); // WP-1407
		}

		private void Popup_Closing(object sender, ToolStripDropDownClosingEventArgs e)
		{
			// The cancel applies to a single close only, because the flag is reset right away. The
			// close time is recorded even when cancelled, and OnDropDown compares against it.
			e.Cancel = ignoreNextCloseAttempt;
			ignoreNextCloseAttempt = false;
			timePopupClosed = DateTime.Now;
		}

		/// <summary>
		/// Keeps trying to give the popup the focus until it has it.
		/// </summary>
		private void timerDropdownFixer_Tick(object sender, EventArgs e)
		{
			if (popup != null)
			{
				if (!popup.Focused)
					popup.Focus();

				if (popup.Focused)
					timerDropdownFixer.Enabled = false;
			}
		}

		private void HandleItemClicked(ToolStripItem clickedItem)
		{
			if (clickedItem is ToolStripSeparator)
				return;

			var item = (InstagrowItem)clickedItem.Tag;
			if (item != null)
			{
				popup.Close();
				SetSelectedItem(item);
				return;
			}

			// The grow/shrink item was clicked, so the end of the menu is rebuilt in place.
			popup.SuspendLayout();
			// Keeps the menu open while it is rebuilt. Every real menu item's click handler sets
			// AutoClose back to true.
			popup.AutoClose = false;
			// The menu's last two items are the separator and the grow/shrink item. Both exist
			// only when growMenuText is non-null and there are additional items, because the
			// grow/shrink item can only be clicked then.
			popup.Items.RemoveAt(popup.Items.Count - 1);
			popup.Items.RemoveAt(popup.Items.Count - 1);
			showAll = !showAll;
			if (showAll)
			{
				if (SeparatorAfterShortList)
					popup.Items.Add(new ToolStripSeparator());
				foreach (InstagrowItem additionalItem in additionalItems.Where(i => i.IncludeInDropdown))
					AddMenuItem(additionalItem.LocalizedText, additionalItem);
			}
			else
			{
				// Shrinking strips the additional items from the end. This count must match what
				// the grow branch or ShowPopup appended after the short list.
				int itemsToRemove = additionalItems.Count(i => i.IncludeInDropdown);
				for (int n = 0; n < itemsToRemove; n++)
					popup.Items.RemoveAt(popup.Items.Count - 1);
				if (SeparatorAfterShortList)
					popup.Items.RemoveAt(popup.Items.Count - 1);
				// If the selected item is about to disappear from view, the selection falls back
				// to the first short-list item.
				if (additionalItems.Exists(ig => ig.Id == SelectedItem.Id))
					SetSelectedItem(shortList[0]);
				// The next Closing event is cancelled once, so the menu stays open after
				// shrinking. Popup_Closing clears the flag.
				ignoreNextCloseAttempt = true;
			}

			if (growMenuText != null)
			{
				popup.Items.Add(new ToolStripSeparator());
				AddMenuItem(showAll ? shrinkMenuText : growMenuText, null);
			}
			popup.ResumeLayout(true);
		}

		private void AddMenuItem(string text, InstagrowItem item)
		{
			// Entries with null or empty text are skipped. A null shrinkMenuText therefore leaves
			// only a trailing separator.
			if (string.IsNullOrEmpty(text))
				return;

			if (item != null && item.AddSeparatorBefore)
				popup.Items.Add(new ToolStripSeparator());

			var menuItem = new ToolStripMenuItem(text, null, (s, e2) => { popup.AutoClose = true; });
			menuItem.ShowShortcutKeys = false;
			menuItem.AutoSize = true;
			menuItem.Tag = item;
			popup.Items.Add(menuItem);
		}

		private void ShowPopup()
		{
			// Each drop-down builds a fresh popup; the previous one is disposed first.
			popup?.Dispose();

			popup = new ContextMenuStrip();
			popup.AutoClose = true;
			popup.ShowImageMargin = false;
			popup.ShowCheckMargin = false;
			popup.RightToLeft = RightToLeft;
			// The popup is at least as wide as the combo box. A height cap of 500 with width 0
			// means width is unbounded.
			popup.MinimumSize = new System.Drawing.Size(Width, 0);
			popup.MaximumSize = new System.Drawing.Size(0, 500);
			popup.Closing += Popup_Closing;
			popup.ItemClicked += (s, ar) => { HandleItemClicked(ar.ClickedItem); };

			foreach (InstagrowItem item in shortList.Where(i => i.IncludeInDropdown))
			{
				AddMenuItem(item.LocalizedText, item);
			}

			if (additionalItems.Count > 0)
			{
				if (showAll)
				{
					if (SeparatorAfterShortList)
						popup.Items.Add(new ToolStripSeparator());
					foreach (InstagrowItem item in additionalItems.Where(i => i.IncludeInDropdown))
						AddMenuItem(item.LocalizedText, item);
				}
				if (growMenuText != null)
				{
					popup.Items.Add(new ToolStripSeparator());
					AddMenuItem(showAll ? shrinkMenuText : growMenuText, null);
				}
			}

			// In right-to-left layouts the popup is anchored at the combo box's right edge.
			popup.Show(this, Localizer.RightToLeft ? Width : 0, Height);
		}

		private void SetSelectedItem(InstagrowItem item)
		{
			SelectedItem = item;
			BeginUpdate();
			Items.Clear();
			// The combo box only ever holds one entry, the selected item's text.
			Items.Add(item.LocalizedText);
			SelectedIndex = 0;
			EndUpdate();
			// The event fires on every call, including from Setup and when re-selecting the same
			// item.
			ItemSelected?.Invoke(item);
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			timerDropdownFixer = new System.Windows.Forms.Timer(components);
			SuspendLayout();
			// 
			// timerDropdownFixer
			// 
			timerDropdownFixer.Interval = 20;
			timerDropdownFixer.Tick += timerDropdownFixer_Tick;
			// 
			// InstagrowComboBox
			// 
			DropDownHeight = 1;
			DropDownStyle = ComboBoxStyle.DropDownList;
			IntegralHeight = false;
			ItemHeight = 1;
			Size = new System.Drawing.Size(201, 21);
			ResumeLayout(false);
		}
	}

	public sealed class InstagrowItem
	{
		public readonly string LocalizedText;
		public readonly string Id;
		public readonly bool IncludeInDropdown;

		public bool AddSeparatorBefore;

		public InstagrowItem(string localizedText, string id, bool includeInDropdown = true)
		{
			LocalizedText = localizedText;
			Id = id;
			IncludeInDropdown = includeInDropdown;
		}
	}

	/// <summary>
	/// A base clase with common functions that allows us to decouple the server from the HTML
	/// provider. This class does not contain anything specific to one kind of grid, so it can be
	/// used for other HTML-based grids.
	/// </summary>
	public abstract class HtmlProvider
	{
		/// <summary>Constant used, in place of "-1", by derived classes.</summary>
		public const int True = -1;

		/// <summary>
		/// Returns the table's class list. Allows the derived Html provider to add classes specific
		/// to the provider or to the provider's state.
		/// </summary>
		public abstract string TableClassList(bool multipleSelectionMode);

		public abstract string GetHeadingClass(string columnName);

		/// <summary>
		/// For derived classes, indicates whether the row has a different category from the previous row.
		/// </summary>
		public abstract bool RowBeginsNewCategory(int rowIndex);

		public abstract bool HasFooter { get; }

		public abstract List<string> RowLabels { get; }

		/// <summary>Returns a string passed to the JavaScript in cases where a row/column combination must be disabled.</summary>
		public abstract string DisabledString();
		public abstract int GetRowIndex(string rowName);
		public abstract string GetRowHeader(string rowName);
		public abstract string GetCellClass(string rowName, string columnName);
		public abstract string GetCellContents(string rowName, string columnName);
		public abstract int GetValueForKey(string rowName, string columnName);
		public abstract void ToggleCell(string rowName, string columnName);
		public abstract string GetColumnHeading(string shortColumnName, string longColumnName = "");

		public abstract IEnumerable<string> GetColumnIds(bool preferShortName);

		public abstract string HeadingSpanText { get; }

		public abstract bool AllowRangeCopy { get; }

		/// <summary>Indicates whether the column headings should be drawn</summary>
		public virtual bool ShowHeader => true;

		/// <summary>Text to be displayed in the grid footer</summary>
		public virtual string FooterTooltip => throw new NotImplementedException();

		/// <summary>TH element style for the footer</summary>
		public virtual string FooterThElement => throw new NotImplementedException();

		/// <summary>Returns a CSS string with theme tokens replaced.</summary>
		public virtual string CSS
		{
			get
			{
				// Built once per instance and then cached. BASEPATH is substituted before theme
				// tokens are replaced.
				if (css == null)
				{
					// The basePath is needed to display the observer images.
					var basePath = UriHelper.CreateUri(ParatextInfo.BaseFolder).ToString();
					css = new System.IO.StreamReader(System.Reflection.Assembly.GetExecutingAssembly().
						GetManifestResourceStream("Paratext.ProjectMenu.GridPermissionsProgress.css")).
						ReadToEnd().Replace("BASEPATH", basePath);

					// Call the following function after acquiring the CSS, so it can change the
					// color --over-color token to --over-text-color if necessary
					css = Paratext.Data.Themes.Theme.Current.ReplaceTokens(css, true);
				}
				return css;
			}
		}

		private string css;

		/// <summary>Returns a string of css used only for printing.</summary>
		public virtual string PrintCss => "";

		/// <summary>Returns the embedded resource with HTML javascript.</summary>
		public virtual string JavaScript
		{
			get
			{
				// Read once per instance from the embedded resource and cached.
				if (javaScript == null)
				{
					javaScript = new System.IO.StreamReader(System.Reflection.Assembly.GetExecutingAssembly().
						GetManifestResourceStream("Paratext.ProjectMenu.GridHandling.js")).ReadToEnd();
				}
				return javaScript;
			}
		}

		private string javaScript;

		protected readonly List<string> columnHeadings;

		/// <summary>Initializes the HTML Provider that controls the grid content.</summary>
		/// <param name="columnHeadings">The list of items in the top row.</param>
		protected HtmlProvider(IEnumerable<string> columnHeadings)
		{
			// Copied so later changes to the caller's sequence do not affect column indexes.
			this.columnHeadings = columnHeadings.ToList();
		}

		public int ColumnCount => columnHeadings.Count;


		/// <summary>Returns the column headings previous to clickedColumnName, up to and
		/// including the column heading corresponding to sourceColumnName.</summary>
		/// <param name="clickedColumnName">Column last clicked by the user.</param>
		/// <param name="sourceColumnName">Column of the original check (where range started).</param>
		public IEnumerable<string> GetDestinationColumns(string clickedColumnName, string sourceColumnName)
		{
			var clickedColumnIndex = columnHeadings.IndexOf(clickedColumnName);
			var sourceColumnIndex = columnHeadings.IndexOf(sourceColumnName);

			// The two indexes are ordered so the range works in either direction, and the source
			// column is skipped. For example, with headings A to E, source B and clicked E yield
			// C, D, E; source D and clicked A yield A, B, C.
			var firstIndex = sourceColumnIndex > clickedColumnIndex ? clickedColumnIndex : sourceColumnIndex;
			var lastIndex = sourceColumnIndex > clickedColumnIndex ? sourceColumnIndex : clickedColumnIndex;

			for (var i = firstIndex; i <= lastIndex; i++)
			{
				if (i != sourceColumnIndex)
					yield return columnHeadings[i];
			}
		}

		/// <summary>
		/// Notifies subscribers that the value of a cell has changed.
		/// </summary>
		public event Action<string, string> ValueChanged;

		public event Action<string> RowHeaderChanged;

		public event Action<string, bool> ColumnChanged;

		public event Action<string> RowChanged;

		public event Action Reload;

		/// <summary>Returns the name of the column at the indicated index. Used when the user
		/// wishes to fill in a range of columns.</summary>
		public string GetColumnNameAt(int columnIndex)
		{
			return columnHeadings[columnIndex];
		}

		/// <summary>Returns the index of the column as used by the server. Each implementation
		/// calls the column something different, but the column index is used by the server when
		/// it processes a grid click.</summary>
		public int GetColumnIndex(string columnName)
		{
			return columnHeadings.IndexOf(columnName);
		}

		/// <summary>Gets the name of the row at the given index. The returned name will have had
		/// any spaces replaced with %20.</summary>
		public string GetRowNameAt(int rowIndex)
		{
			// Spaces become %20, presumably so the name can be used inside a link target.
			return RowLabels[rowIndex].Replace(" ", "%20");
		}


		/// <summary>
		/// Checks to see if the cell value can be toggled.
		/// </summary>
		/// <returns>true if the cell value can be toggled; otherwise, false.</returns>
		public bool CanCellValueBeToggled(string rowName, string columnName)
		{
			if (IsCellDisabled(rowName, columnName))
				return false;

			var val = GetValueForKey(rowName, columnName);
			// Only the values True (-1) and 0 count as toggleable; any other value is left alone.
			return (val == True || val == 0);
		}

		public virtual void RedrawStarted()
		{ }

		public virtual void CheckRow(string rowName)
		{
			throw new NotImplementedException();
		}

		public virtual void ClearRow(string rowName)
		{
			throw new NotImplementedException();
		}

		public virtual string GetRowClass(string rowName)
		{
			return null;
		}

		public virtual string GetColumnElementClass(string columnName)
		{
			return "";
		}

		public virtual string GetHeadingClassList(string columnName)
		{
			throw new NotImplementedException();
		}

		public virtual string GetCellId(int rowIndex, string rowName, string columnName)
		{
			// Uses the same "row:column" form as the link target; the row index is not used here.
			return $"{rowName}:{columnName}";
		}

		public virtual string GetCellClassList(string rowName, string columnName)
		{
			throw new NotImplementedException();
		}

		public virtual string GetFooterCell(string columnName)
		{
			throw new NotImplementedException();
		}

		public virtual string GetFooterClassList(string columnName, int columnTotal)
		{
			throw new NotImplementedException();
		}

		public virtual string GetFooterClass(string columnName, int columnTotal)
		{
			throw new NotImplementedException();
		}

		public virtual int GetColumnSummary(string columnName)
		{
			throw new NotImplementedException();
		}

		public virtual string GetPostTableContent()
		{
			return "";
		}

		protected virtual bool IsCellDisabled(string rowName, string columnName)
		{
			throw new NotImplementedException();
		}

		public virtual void SetCell(string rowName, string columnName, int newValue, bool isRangeOperation = false)
		{
			throw new NotImplementedException();
		}

		/// <summary>Processes a link clicked in the HTML page. Normally this toggles a cell. If
		/// the object is multi-cell copyable, and the shift key was held down, and the user has
		/// started a copy operation, then the last-clicked cell is the one to which the check
		/// should be copied.</summary>
		public virtual void HandleLinkClicked(string target, IWin32Window owningWindow, SelectedCellState selectedCell)
		{
			// Targets have the form "toggle:rowName:columnName".
			var parts = target.Split(':');

			// If the user has selected a cell source, then clicking on the destination cell will
			// copy the source cell's state to the destination cell(s). The user can also select a
			// single cell to change the value of the cell.
			if (AllowRangeCopy && ControlExtensions.PortableModifierKeys == Keys.Shift
				&& parts[0] == "toggle" && selectedCell != null && selectedCell.CanToggle)
			{
				var rowName = parts[1];
				var columnName = parts[2];

				if (IsCellDisabled(rowName, columnName))
				{
					// Simply update the current cell and exit without further action.
					UpdateCell(rowName, columnName);
					return;
				}

				// Cannot copy to the column that we started copying from, but cells in other
				// columns are eligible for copying as long as they are in the same row.
				if (rowName == selectedCell.RowName && columnName != selectedCell.ColumnName)
				{
					// The source value is read once, before any destination cell is set.
					var newValue = GetValueForKey(selectedCell.RowName, selectedCell.ColumnName);
					foreach (var columnToFill in GetDestinationColumns(columnName, selectedCell.ColumnName))
					{
						SetCell(rowName, columnToFill, newValue, true);
					}

					// Cleanup runs before the reload and the cell/column notifications so that
					// listeners see the final state.
					CleanupAfterRangeOperation();
					OnReload();
					UpdateCell(rowName, columnName);
					UpdateColumn(columnName);
					return;
				}
			}
			// The regular case when shift is not held down is to toggle the state of the cell
			// clicked.
			else if (parts[0] == "toggle")
			{
				var rowName = parts[1];
				var columnName = parts[2];
				if (IsCellDisabled(rowName, columnName))
				{
					// Simply update the current cell and exit without further action.
					UpdateCell(rowName, columnName);
					return;
				}

				ToggleCell(rowName, columnName);
			}
		}

		/// <summary>
		/// If need be, this virtual method executes any task that needs to be performed when a range
		/// copy is successfully completed.
		/// </summary>
		protected virtual void CleanupAfterRangeOperation()
		{ }

		protected bool IsDisabled()
		{
			// A null or empty disabled string means the grid is enabled.
			return !string.IsNullOrEmpty(DisabledString());
		}

		protected static string GetVerticalNumberHeading(int number)
		{
			// Full digits are shown only at multiples of 10 and at numbers above 10 that end in 9;
			// other numbers show just the last digit. For example, 19 gives "<br />1<br />9", 120
			// gives "1<br />2<br />0", and 7 gives "<br /><br />7".
			if ((number % 10) == 0 || ((number > 10) && ((number + 1) % 10 == 0)))
			{
				// For numbers from 100 up, the first line is always the literal "1", followed by
				// the tens and units digits.
				return (number >= 100) ?
					$"1<br />{(number % 100) / 10}<br />{number % 10}" :
					$"<br />{number / 10}<br />{number % 10}";
			}

			return $"<br /><br />{(number % 10)}";
		}

		protected const string selectionModeClass = "shift";
		protected const string uncreatedClass = "uncreated";
		protected const string completedClass = "completed";
		protected const string automaticClass = "automatic";
		protected const string missingClass = "missing";
		protected const string preventedClass = "prevented";

		protected void UpdateCell(string rowName, string columnName)
		{
			OnValueChanged(rowName, columnName);
		}

		/// <summary>Updates all cells in the indicated column.</summary>
		protected void UpdateColumn(string columnName, bool updateEntireColumn = false)
		{
			OnColumnChanged(columnName, updateEntireColumn);
		}

		protected void UpdateRow(string rowName)
		{
			OnRowChanged(rowName);
		}

		protected void OnRowHeaderChanged(string rowName)
		{
			RowHeaderChanged?.Invoke(rowName);
		}

		protected void OnValueChanged(string rowName, string columnName)
		{
			ValueChanged?.Invoke(rowName, columnName);
		}

		private void OnColumnChanged(string columnName, bool updateEntireColumn)
		{
			ColumnChanged?.Invoke(columnName, updateEntireColumn);
		}

		private void OnRowChanged(string rowName)
		{
			RowChanged?.Invoke(rowName);
		}

		protected void OnReload()
		{
			Reload?.Invoke();
		}

		/// <summary>HTML to show in Footer cell</summary>
		protected static string GetPercentageTooltip(int versesCompleted, int versesTotal,
			int chaptersCompleted, int chaptersTotal)
		{
			var chapters = Localizer.Str("HtmlProvider_1","chapters");
			var verses = Localizer.Str("HtmlProvider_2","verses");
			var verse = Localizer.Str("HtmlProvider_3", "verse");

			// When every verse is done, only the counts are shown and no division happens. This is
			// also what keeps versesTotal == 0 with versesCompleted == 0 from dividing by zero.
			if (versesCompleted == versesTotal)
			{
				return string.Format("{0} {1}&#xA;{2} {3}", chaptersCompleted, chapters, versesCompleted,
					versesTotal != 1 ? verses : verse);
			}

			// Grab the percent with 3 significant digits
			var percentComplete = versesCompleted * 1000 / versesTotal / 10.0;

			return
				$"{chaptersCompleted} / {chaptersTotal} {chapters} = {(100 * chaptersCompleted / chaptersTotal)}" +
				$"%&#xA;{versesCompleted} / {versesTotal} {(versesTotal != 1 ? verses : verse)} = " +
				$"{percentComplete:0.0}%";
		}
	}
}
