/*
 * Windows Forms dialog that fetches tool usage records from UsageTracker.Default, shows them in a
 * virtual HTML list with sortable columns, and can save them to a tab-separated file. The version
 * combo box and the two check boxes set the query; Preview or Save runs ReloadDataAsync, which
 * fills usageItems, and DisplayData then sets how many rows the list asks RenderItem for. Clicking
 * a column heading runs script that navigates, and HtmlEditor_BeforeNavigate turns that navigation
 * into a sort of usageItems. After saving, all current counts can be reset, but only when every
 * version is selected.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using Paratext.Base;
using Paratext.Data;
using Paratext.Data.Themes;
using PtxUtils;
using PtxUtils.UI;
using System.Text;
using Paratext.Base.Themes;
using System.Threading;
using System.Threading.Tasks;

namespace Paratext.ToolsMenu
{
	/// <summary>
	/// Dialog to show Paratext Tool usage data.
	/// </summary>
	public class UsageDataForm : Form
	{
		/// <summary>
		/// Non-null only while a load is running; cmdCancel_Click uses this to choose between
		/// cancelling the load and closing the dialog.
		/// </summary>
		private CancellationTokenSource cancellationSource;
		private const string versionCol = "version";
		private const string nameCol = "name";
		private const string itemTypeCol = "itemType";
		private const string itemNameCol = "itemName";
		private const string itemUINameCol = "itemUIName";
		private const string itemActionCol = "itemAction";
		private const string countCol = "count";
		private const string allVersions = "All";

		private string sortedColumn;
		private bool sortForward;
		/// <summary>
		/// Either 1 or -1, set from sortForward, and multiplied into every comparer result so one
		/// comparer serves both directions.
		/// </summary>
		private int sortDirection;

		/// <summary>
		/// Gives each user name a small number in the order it is first met, so the list shows
		/// User1, User2 and so on instead of names; it is never cleared, so numbers stay the same
		/// across reloads.
		/// </summary>
		private Dictionary<string, int> userNameToNumber = new Dictionary<string, int>();
		private List<UsageDataItem> usageItems = new List<UsageDataItem>();

		/// <summary>
		/// Set while the constructor picks the first combo item, so
		/// cmbVersions_SelectedIndexChanged does not clear data during setup.
		/// </summary>
		private bool loading;
		private System.ComponentModel.IContainer components = null;
		private TableLayoutPanel tableLayoutPanel1;
		private Button cmdSave;
		private Button cmdCancel;
		private HtmlVirtualListControl htmlVirtualListControl1;
		private Label lblVersion;
		private ComboBox cmbVersions;
		private CheckBox chkCurrentCounts;
		private SaveFileDialogAdapter saveTsvFielDialog;
		private Button cmdPreview;
		private ThemeExtender theme;
		private CheckBox chkHelpItemsOnly;

		/// <summary>
		/// Create a Paratext Usage Data dialog.
		/// </summary>
		public UsageDataForm()
		{
			InitializeComponent();

			htmlVirtualListControl1.HtmlEditor.BeforeNavigate += HtmlEditor_BeforeNavigate;

			// Item 0 is always the all-versions entry and item 1 is always the running major.minor
			// version; chkHelpItemsOnly_Click depends on index 1 being the current version.
			cmbVersions.Items.Add(allVersions);
			cmbVersions.Items.Add(string.Format("{0}.{1}", ParatextInfo.ParatextVersion.Major, ParatextInfo.ParatextVersion.Minor));
			if (ParatextInfo.ParatextVersion.Minor == 6)
			{
				cmbVersions.Items.Add("9.5");
			}
			cmbVersions.Items.Add("9.4");
			loading = true;
			cmbVersions.SelectedIndex = 0;	// all versions
			chkCurrentCounts.Checked = true;
			loading = false;
		}

		/// <summary>
		/// Query pattern for the selected version: the all-versions entry gives "Paratext %", and
		/// "9.4" gives "Paratext 9.4".
		/// </summary>
		private string SearchPattern
		{
			get
			{
				if (cmbVersions.SelectedItem.ToString() == allVersions)
				{
					return "Paratext %";
				}

				return string.Format("Paratext {0}", cmbVersions.SelectedItem);
			}
		}

		private void UsageDataForm_Shown(object sender, EventArgs e)
		{
			htmlVirtualListControl1.Css = GetCSS();
		}

		// Reload current data - executes on the UI thread
		private async Task ReloadDataAsync()
		{
			// Any failure, whether from the fetch or from awaiting it, is traced and shown, and
			// usageItems keeps its old contents; the finally block restores the buttons either
			// way.
			try
			{
				cancellationSource = new CancellationTokenSource();
				cmdPreview.Enabled = false;
				cmdSave.Enabled = false;
				cmdCancel.Text = "Cancel";
				UseWaitCursor = true;
				// The check box values are read only here, so changing a check box later does not
				// refilter the data until the next reload.
				var task = UsageTracker.Default.GetUsageDataAsync(SearchPattern, chkCurrentCounts.Checked, chkHelpItemsOnly.Checked, cancellationSource.Token);
				await task;
				usageItems = task.Result;
			}
			catch (Exception ex)
			{
				Trace.TraceError("Error getting usage data: {0}", ex);
				Alert.Show(this, "Error while getting usage data: " + ex.Message, "Error getting usage data", AlertButtons.OK, AlertLevel.Error, AlertDefaultButton.Button1);
			}
			finally
			{
				UseWaitCursor = false;
				cmdPreview.Enabled = true;
				cmdSave.Enabled = true;
				cancellationSource = null;
				cmdCancel.Text = "Close";
			}

			// Runs after success or failure, so the list always matches usageItems once loading
			// ends.
			DisplayData();
		}

		private void DisplayData()
		{
			sortedColumn = null;    // this is a big list, sorting is slow, have user select column when they want to sort
			UpdateHeaders();
			// At most 5000 rows are shown, while CreateTsvFile writes every item; with 12000 items
			// the list renders only the first 5000 in their current order.
			htmlVirtualListControl1.ItemCount = Math.Min(usageItems.Count, 5000);
		}

		void HtmlEditor_BeforeNavigate(object s, quavitra.BeforeNavigateEventArgs e)
		{
			string col;

			// Heading clicks arrive as a navigation whose target ParseUrl recognises as
			// sortby.php; col gets the column name passed by the togglesort script.
			if (StringUtils.ParseUrl(e.Target, "sortby.php", out col))
			{
				// Clicking the sorted column again reverses the direction, and clicking a
				// different column starts it ascending.
				if (sortedColumn == col)
				{
					sortForward = !sortForward;
				}
				else
				{
					sortedColumn = col;
					sortForward = true;
				}

				sortDirection = (sortForward ? 1 : -1);

				UpdateHeaders();
				SortUsageData();
				htmlVirtualListControl1.Reload();
			}
		}

		/// <summary>
		/// Sorts the whole list in place, not just the visible 5000 rows; a null or unknown
		/// sortedColumn leaves the order unchanged.
		/// </summary>
		private void SortUsageData()
		{
			if (sortedColumn == versionCol)
			{
				usageItems.Sort(SortByVersion);
			}

			if (sortedColumn == nameCol)
			{
				usageItems.Sort(SortByUserName);
			}

			if (sortedColumn == itemTypeCol)
			{
				usageItems.Sort(SortByItemType);
			}

			if (sortedColumn == itemNameCol)
			{
				usageItems.Sort(SortByItemName);
			}

			if (sortedColumn == itemUINameCol)
			{
				usageItems.Sort(SortByItemUIName);
			}

			if (sortedColumn == itemActionCol)
			{
				usageItems.Sort(SortByItemAction);
			}

			if (sortedColumn == countCol)
			{
				usageItems.Sort(SortByCount);
			}
		}

		private int SortByVersion(UsageDataItem item1, UsageDataItem item2)
		{
			return sortDirection * item1.Application.CompareTo(item2.Application);
		}

		/// <summary>
		/// Orders by the number given when each user was first seen, not alphabetically; a user not
		/// yet numbered gets a new number during the sort.
		/// </summary>
		private int SortByUserName(UsageDataItem item1, UsageDataItem item2)
		{
			int userNumber1 = GetUserNumber(item1);
			int userNumber2 = GetUserNumber(item2);
			return sortDirection * (userNumber1 - userNumber2);
		}

		private int SortByItemType(UsageDataItem item1, UsageDataItem item2)
		{
			return sortDirection * item1.ItemType.CompareTo(item2.ItemType);
		}

		private int SortByItemName(UsageDataItem item1, UsageDataItem item2)
		{
			return sortDirection * item1.ItemName.CompareTo(item2.ItemName);
		}

		private int SortByItemUIName(UsageDataItem item1, UsageDataItem item2)
		{
			// A null UI name sorts as an empty string, so such rows come first when ascending.
			string ui1 = item1.ItemUIName ?? string.Empty;
			string ui2 = item2.ItemUIName ?? string.Empty;
			return sortDirection * (ui1.CompareTo(ui2));
		}

		private int SortByItemAction(UsageDataItem item1, UsageDataItem item2)
		{
			return sortDirection * item1.ItemAction.CompareTo(item2.ItemAction);
		}

		/// <summary>
		/// Compares whichever count the list is showing, which depends on the check box as it is at
		/// sort time.
		/// </summary>
		private int SortByCount(UsageDataItem item1, UsageDataItem item2)
		{
			if (chkCurrentCounts.Checked)
			{
				return sortDirection * (item1.CurrentCount - item2.CurrentCount);
			}

			return sortDirection * (item1.Count - item2.Count);
		}

		private void htmlVirtualListControl1_RenderItem(object sender, HtmlVirtualListItemRenderEventArgs e)
		{
			// Ignores indexes outside usageItems, which can happen if the list asks for a row
			// after the data was cleared.
			if (e.Index < 0 || e.Index >= usageItems.Count)
			{
				return;
			}

			UsageDataItem item = usageItems[e.Index];
			int userNumber = GetUserNumber(item);
			StringBuilder b = new StringBuilder();

			b.AppendFormat("<td class='{0}'>{1}</td>", versionCol, item.Application);
			// Only the user number is shown here; the TSV file gets the real user name.
			b.AppendFormat("<td class='{0}'>User{1}</td>", nameCol, userNumber);
			b.AppendFormat("<td class='{0}'>{1}</td>", itemTypeCol, item.ItemType);
			b.AppendFormat("<td class='{0}'>{1}</td>", itemNameCol, item.ItemName);
			b.AppendFormat("<td class='{0}'>{1}</td>", itemUINameCol, item.ItemUIName ?? string.Empty);
			b.AppendFormat("<td class='{0}'>{1}</td>", itemActionCol, item.ItemAction);
			// The count cell shows CurrentCount when the check box is ticked and the total Count
			// otherwise, matching the heading text set in UpdateHeaders.
			b.AppendFormat("<td class='{0}'>{1}</td>", countCol, chkCurrentCounts.Checked ? item.CurrentCount : item.Count);

			e.Html = b.ToString();
		}

		private int GetUserNumber(UsageDataItem item)
		{
			int userNumber;

			if (!userNameToNumber.TryGetValue(item.Username, out userNumber))
			{
				// Numbers start at 1 and rise by one for each new name: the third distinct user
				// becomes 3.
				userNumber = userNameToNumber.Count + 1;
				userNameToNumber[item.Username] = userNumber;
			}
			return userNumber;
		}

		private string GetCSS()
		{
			// Column widths add up to 100% (20+10+10+30+10+10+10), and the class names match the
			// column constants used in RenderItem; Theme.Current fills in the color token.
			return Theme.Current.ReplaceTokens(@"
th, td {
	padding: 3px 5px 5px 5px;
}

th.sortable:hover {
    background-color: (color:sortableHeading_mouseover_background);
}

th img
{
    position: relative;
    top: -1px;
    left: 6px;
}

.version {
    width: 20%;
    text-align: left;
}

.name {
    width: 10%;
    text-align: left;
}

.itemType {
    width: 10%;
    text-align: left;
}

.itemName {
    width: 30%;
    text-align: left;
}

.itemUIName {
    width: 10%;
    text-align: left;
}

.itemAction {
    width: 10%;
    text-align: left;
}

.count {
    width: 10%;
    text-align: left;
}


", true);
		}

		private void UpdateHeaders()
		{
			// The togglesort script sends a heading click as a navigation that
			// HtmlEditor_BeforeNavigate intercepts.
			htmlVirtualListControl1.JavaScript = "function togglesort(colName) { location.href = 'http://somehost.com/sortby.php?' + colName; return false; }\n\n";
			StringBuilder b = new StringBuilder();
			b.Append(HtmlVirtualListControl.CreateSortableHeading(versionCol, versionCol, "Version", sortedColumn == versionCol, sortForward));
			b.Append(HtmlVirtualListControl.CreateSortableHeading(nameCol, nameCol, "User", sortedColumn == nameCol, sortForward));
			b.Append(HtmlVirtualListControl.CreateSortableHeading(itemTypeCol, itemTypeCol, "Item Type", sortedColumn == itemTypeCol, sortForward));
			b.Append(HtmlVirtualListControl.CreateSortableHeading(itemNameCol, itemNameCol, "Item Name", sortedColumn == itemNameCol, sortForward));
			b.Append(HtmlVirtualListControl.CreateSortableHeading(itemUINameCol, itemUINameCol, "Item UI Name", sortedColumn ==itemUINameCol, sortForward));
			b.Append(HtmlVirtualListControl.CreateSortableHeading(itemActionCol, itemActionCol, "Action", sortedColumn == itemActionCol, sortForward));
			// Only the sorted column shows a direction marker, so a null sortedColumn, as
			// DisplayData sets, marks none.
			b.Append(HtmlVirtualListControl.CreateSortableHeading(countCol, countCol, chkCurrentCounts.Checked ? "Current Count" : "Total Count", sortedColumn == countCol, sortForward));
			htmlVirtualListControl1.HeaderHtml = Theme.Current.ReplaceTokens(b.ToString(), true);
		}

		private void cmbVersions_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (loading)
			{
				return;
			}

			// With all versions selected, the current-counts filter is turned back on.
			if (cmbVersions.SelectedItem.ToString() == allVersions)
			{
				chkCurrentCounts.Checked = true;
			}

			// Clearing the items makes the next Save fetch again for the new version instead of
			// saving stale rows.
			usageItems.Clear();
			htmlVirtualListControl1.ItemCount = 0;
		}

		private async void cmdSave_Click(object sender, EventArgs e)
		{
			// Save fetches first if nothing is loaded, so Save works without a Preview.
			if (usageItems.Count == 0)
			{
				await ReloadDataAsync();
			}

			if ((usageItems.Count > 0) && CreateTsvFile())
			{
				// Current counts are offered for reset only after a file was written and only when
				// the data was not limited to help items.
				if (!chkHelpItemsOnly.Checked)
				{
					ClearCurrentCounts();
				}
			}

			// Otherwise just close the form...

			DialogResult = DialogResult.OK;
		}

		private void cmdCancel_Click(object sender, EventArgs e)
		{
			if (cancellationSource != null)
			{
				// Shows whatever usageItems holds at once and resets the button, without waiting
				// for the pending reload to finish.
				cancellationSource.Cancel();
				DisplayData();
				cancellationSource = null;
				cmdCancel.Text = "Close";
			}
			else
			{
				DialogResult = DialogResult.Cancel;
			}
		}

		private void ClearCurrentCounts()
		{
			// The reset is offered only when all versions are selected, so SearchPattern here is
			// always "Paratext %".
			if (cmbVersions.SelectedItem.ToString() != allVersions)
			{
				return;
			}

			string msg = "It is helpful to reset Current Count each quarter, immediately after downloading current data for all versions of Paratext.\r\n\r\nDo you want to set Current Count to zero for all rows in the entire database?";

			if (Alert.Show(this, msg, "Reset all Current Counts?", AlertButtons.YesNo, AlertLevel.Question, AlertDefaultButton.Button1) != AlertResult.Yes)
			{
				return;
			}

			try
			{
				Cursor.Current = Cursors.WaitCursor;
				UsageTracker.Default.ClearCurrentCounts(SearchPattern);
			}
			catch (Exception ex)
			{
				Trace.TraceError("Error clearing current counts: {0}", ex);
				Alert.Show(this, "Error while clearing current counts: " + ex.Message, "Error Clearing Current Counts", AlertButtons.OK, AlertLevel.Error, AlertDefaultButton.Button1);
			}
			finally
			{
				Cursor.Current = Cursors.Default;
			}
		}

		private bool CreateTsvFile()
		{
			// Year*10000 + month*100 + day gives a year-month-day number, and D8 pads it to eight
			// digits so the file names sort by date.
			saveTsvFielDialog.FileName = string.Format("Paratext Usage {0:D8} - {1} - {2}.TSV", DateTime.Now.Year * 10000 + DateTime.Now.Month * 100 + DateTime.Now.Day, cmbVersions.SelectedItem, chkCurrentCounts.Checked ? "Current Counts" : "All Counts");

			if (saveTsvFielDialog.ShowDialog() == DialogResult.OK)
			{
				using (TextWriter xmlFile = File.CreateText(saveTsvFielDialog.FileName))
				{
					// Both counts are written for every row, whichever count the list is showing.
					xmlFile.WriteLine("Version\tUser\tItem Type\tItem Name\tItem UI Name\tItem Action\tCurrent Count\tTotal Count");

					foreach (UsageDataItem item in usageItems)
					{
						xmlFile.WriteLine("{0}\t{1}\t{2}\t{3}\t{4}\t{5}\t{6}\t{7}", item.Application, item.Username, item.ItemType, item.ItemName, item.ItemUIName ?? string.Empty, item.ItemAction, item.CurrentCount, item.Count);
					}
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Only redisplays: the header and count column switch at once, but which rows are loaded
		/// changes only on the next Preview or Save.
		/// </summary>
		private void chkCurrentCounts_Click(object sender, EventArgs e)
		{
			DisplayData();
		}

		private async void cmdPreview_Click(object sender, EventArgs e)
		{
			await ReloadDataAsync();
		}

		private void chkHelpItemsOnly_Click(object sender, EventArgs e)
		{
			// Help data is read only for the current version; changing the selection here fires
			// cmbVersions_SelectedIndexChanged, which clears the loaded rows.
			if (cmbVersions.SelectedIndex != 1)
			{
				cmbVersions.SelectedIndex = 1;
			}

			DisplayData();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && (components != null) )
				components.Dispose();
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.cmdSave = new System.Windows.Forms.Button();
			this.cmdCancel = new System.Windows.Forms.Button();
			this.htmlVirtualListControl1 = new Paratext.Base.HtmlVirtualListControl();
			this.lblVersion = new System.Windows.Forms.Label();
			this.cmbVersions = new System.Windows.Forms.ComboBox();
			this.chkCurrentCounts = new System.Windows.Forms.CheckBox();
			this.saveTsvFielDialog = new PtxUtils.UI.SaveFileDialogAdapter();
			this.cmdPreview = new System.Windows.Forms.Button();
			this.theme = new Paratext.Base.Themes.ThemeExtender();
			this.chkHelpItemsOnly = new System.Windows.Forms.CheckBox();
			this.tableLayoutPanel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.theme)).BeginInit();
			this.SuspendLayout();
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.AutoSize = true;
			this.tableLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.tableLayoutPanel1.ColumnCount = 5;
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel1.Controls.Add(this.cmdSave, 3, 3);
			this.tableLayoutPanel1.Controls.Add(this.cmdCancel, 4, 3);
			this.tableLayoutPanel1.Controls.Add(this.htmlVirtualListControl1, 0, 2);
			this.tableLayoutPanel1.Controls.Add(this.lblVersion, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.cmbVersions, 1, 0);
			this.tableLayoutPanel1.Controls.Add(this.chkCurrentCounts, 0, 1);
			this.tableLayoutPanel1.Controls.Add(this.saveTsvFielDialog, 1, 3);
			this.tableLayoutPanel1.Controls.Add(this.cmdPreview, 2, 3);
			this.tableLayoutPanel1.Controls.Add(this.chkHelpItemsOnly, 2, 1);
			this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 4;
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.Size = new System.Drawing.Size(787, 500);
			this.tableLayoutPanel1.TabIndex = 0;
			this.theme.SetThemeForeColor(this.tableLayoutPanel1, "text_normal");
			// 
			// cmdSave
			// 
			this.cmdSave.Location = new System.Drawing.Point(628, 474);
			this.cmdSave.Name = "cmdSave";
			this.cmdSave.Size = new System.Drawing.Size(75, 23);
			this.cmdSave.TabIndex = 0;
			this.cmdSave.Text = "Save";
			this.theme.SetThemeForeColor(this.cmdSave, "text_normal");
			this.cmdSave.UseVisualStyleBackColor = true;
			this.cmdSave.Click += new System.EventHandler(this.cmdSave_Click);
			// 
			// cmdCancel
			// 
			this.cmdCancel.Location = new System.Drawing.Point(709, 474);
			this.cmdCancel.Name = "cmdCancel";
			this.cmdCancel.Size = new System.Drawing.Size(75, 23);
			this.cmdCancel.TabIndex = 1;
			this.cmdCancel.Text = "Close";
			this.theme.SetThemeForeColor(this.cmdCancel, "text_normal");
			this.cmdCancel.UseVisualStyleBackColor = true;
			this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
			// 
			// htmlVirtualListControl1
			// 
			this.htmlVirtualListControl1.AutoSize = true;
			this.htmlVirtualListControl1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.htmlVirtualListControl1.BackColor = System.Drawing.Color.White;
			this.tableLayoutPanel1.SetColumnSpan(this.htmlVirtualListControl1, 5);
			this.htmlVirtualListControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.htmlVirtualListControl1.FollowHtml = null;
			this.htmlVirtualListControl1.FooterHtml = "";
			this.htmlVirtualListControl1.HeaderHtml = "";
			this.htmlVirtualListControl1.Location = new System.Drawing.Point(2, 52);
			this.htmlVirtualListControl1.Margin = new System.Windows.Forms.Padding(2);
			this.htmlVirtualListControl1.Name = "htmlVirtualListControl1";
			this.htmlVirtualListControl1.Size = new System.Drawing.Size(783, 417);
			this.htmlVirtualListControl1.SmallChange = 0;
			this.htmlVirtualListControl1.TabIndex = 2;
			this.htmlVirtualListControl1.RenderItem += new System.EventHandler<Paratext.Base.HtmlVirtualListItemRenderEventArgs>(this.htmlVirtualListControl1_RenderItem);
			// 
			// lblVersion
			// 
			this.lblVersion.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.lblVersion.AutoSize = true;
			this.lblVersion.Location = new System.Drawing.Point(3, 7);
			this.lblVersion.Name = "lblVersion";
			this.lblVersion.Size = new System.Drawing.Size(45, 13);
			this.lblVersion.TabIndex = 3;
			this.lblVersion.Text = "Version:";
			this.theme.SetThemeForeColor(this.lblVersion, "text_normal");
			// 
			// cmbVersions
			// 
			this.cmbVersions.FormattingEnabled = true;
			this.cmbVersions.Location = new System.Drawing.Point(54, 3);
			this.cmbVersions.Name = "cmbVersions";
			this.cmbVersions.Size = new System.Drawing.Size(121, 21);
			this.cmbVersions.TabIndex = 4;
			this.theme.SetThemeForeColor(this.cmbVersions, "text_normal");
			this.cmbVersions.SelectedIndexChanged += new System.EventHandler(this.cmbVersions_SelectedIndexChanged);
			// 
			// chkCurrentCounts
			// 
			this.chkCurrentCounts.AutoSize = true;
			this.tableLayoutPanel1.SetColumnSpan(this.chkCurrentCounts, 2);
			this.chkCurrentCounts.Location = new System.Drawing.Point(3, 30);
			this.chkCurrentCounts.Name = "chkCurrentCounts";
			this.chkCurrentCounts.Size = new System.Drawing.Size(208, 17);
			this.chkCurrentCounts.TabIndex = 5;
			this.chkCurrentCounts.Text = "Show only rows with Current Count > 0";
			this.theme.SetThemeForeColor(this.chkCurrentCounts, "text_normal");
			this.chkCurrentCounts.UseVisualStyleBackColor = true;
			this.chkCurrentCounts.Click += new System.EventHandler(this.chkCurrentCounts_Click);
			// 
			// saveTsvFielDialog
			// 
			this.saveTsvFielDialog.AddExtension = true;
			this.saveTsvFielDialog.CheckFileExists = false;
			this.saveTsvFielDialog.CheckPathExists = true;
			this.saveTsvFielDialog.DefaultExt = "tsv";
			this.saveTsvFielDialog.DereferenceLinks = true;
			this.saveTsvFielDialog.FileName = "";
			this.saveTsvFielDialog.Filter = "TSV Files (*.tsv)|*.tsv";
			this.saveTsvFielDialog.FilterIndex = 1;
			this.saveTsvFielDialog.InitialDirectory = "";
			this.saveTsvFielDialog.Location = new System.Drawing.Point(54, 474);
			this.saveTsvFielDialog.Name = "saveTsvFielDialog";
			this.saveTsvFielDialog.OverwritePrompt = true;
			this.saveTsvFielDialog.ReadOnlyChecked = false;
			this.saveTsvFielDialog.RestoreDirectory = false;
			this.saveTsvFielDialog.ShowHelp = false;
			this.saveTsvFielDialog.ShowReadOnly = false;
			this.saveTsvFielDialog.Size = new System.Drawing.Size(75, 23);
			this.saveTsvFielDialog.SupportMultiDottedExtensions = false;
			this.saveTsvFielDialog.TabIndex = 6;
			this.saveTsvFielDialog.Title = "Save Usage Data in TSV file...";
			this.saveTsvFielDialog.ValidateNames = true;
			// 
			// cmdPreview
			// 
			this.cmdPreview.Location = new System.Drawing.Point(547, 474);
			this.cmdPreview.Name = "cmdPreview";
			this.cmdPreview.Size = new System.Drawing.Size(75, 23);
			this.cmdPreview.TabIndex = 7;
			this.cmdPreview.Text = "Preview";
			this.theme.SetThemeForeColor(this.cmdPreview, "text_normal");
			this.cmdPreview.UseVisualStyleBackColor = true;
			this.cmdPreview.Click += new System.EventHandler(this.cmdPreview_Click);
			// 
			// chkHelpItemsOnly
			// 
			this.chkHelpItemsOnly.AutoSize = true;
			this.tableLayoutPanel1.SetColumnSpan(this.chkHelpItemsOnly, 3);
			this.chkHelpItemsOnly.Location = new System.Drawing.Point(547, 30);
			this.chkHelpItemsOnly.Name = "chkHelpItemsOnly";
			this.chkHelpItemsOnly.Size = new System.Drawing.Size(126, 17);
			this.chkHelpItemsOnly.TabIndex = 8;
			this.chkHelpItemsOnly.Text = "Help usage data only";
			this.theme.SetThemeForeColor(this.chkHelpItemsOnly, "text_normal");
			this.chkHelpItemsOnly.UseVisualStyleBackColor = true;
			this.chkHelpItemsOnly.Click += new System.EventHandler(this.chkHelpItemsOnly_Click);
			// 
			// UsageDataForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(787, 500);
			this.Controls.Add(this.tableLayoutPanel1);
			this.Name = "UsageDataForm";
			this.Text = "Paratext Usage Data";
			this.Shown += new System.EventHandler(this.UsageDataForm_Shown);
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.theme)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
