/*
 * A Windows Forms control that lists the available books in several columns and keeps a BookSet of
 * the user's choice in step with the list's selection. Setup fills the list from one BookSet,
 * preselects from a second, widens columns to the longest name, then runs the selection handler
 * once so SelectedBooks and BooksChanged reflect the starting state. The shortcut buttons only
 * change list selection and leave lstBooks_SelectedValueChanged to rebuild the set. When
 * EnableControls is false, that handler puts the original selection back instead. The
 * ignoreSelectionChanged flag mutes the handler during bulk list edits.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using NetLoc;
using Paratext.Base.Themes;
using SIL.Scripture;

namespace Paratext.Base.Filters
{
	public class BookChooserControl : UserControl
	{
		private const string otStart = "GEN";
		private const string otEnd = "MAL";
		private const string ntStart = "MAT";
		private const string ntEnd = "REV";

		/// <summary>
		/// Cleared and refilled on each accepted selection change; SelectedBooks returns this same
		/// instance, so a caller holding it sees later changes.
		/// </summary>
		private readonly BookSet selectedBooks = new BookSet();
		/// <summary>
		/// Reference kept from Setup and used to restore the selection while controls are disabled;
		/// null before Setup.
		/// </summary>
		private BookSet originallySelectedBooks;
		private bool enableControls = true;
		private bool ignoreSelectionChanged;

		private IContainer components;
		private TableLayoutPanel tableLayoutPanel1;
		private ListBox lstBooks;
		private Button btnReset;
		private Button btnDC;
		private Button btnOT;
		private Button btnNT;
		private Button btnAll;
		private Button btnExtraMaterial;
		private ThemeExtender theme;

		public event EventHandler<EventArgs> BooksChanged;

		public BookChooserControl()
		{
			InitializeComponent();
			ParatextLocalizer.Ctrl(this);
		}

		public BookSet SelectedBooks
		{
			get { return selectedBooks; }
		}

		[DefaultValue(false)]
		public bool UseStickySelect
		{
			// MultiSimple toggles each clicked item without modifier keys, while MultiExtended
			// needs Ctrl or Shift to keep earlier picks.
			get { return lstBooks.SelectionMode == SelectionMode.MultiSimple; }
			set { lstBooks.SelectionMode = value ? SelectionMode.MultiSimple : SelectionMode.MultiExtended; }
		}

		[DefaultValue(true)]
		public bool EnableControls
		{
			get { return enableControls; }
			set
			{
				enableControls = value;
				UpdateState();
			}
		}

		public bool AllBooksSelected
		{
			// Compares counts only, which holds because selectedBooks is filled solely from the
			// list's selected items; before Setup both are zero, so this reads true.
			get { return SelectedBooks.Count == lstBooks.Items.Count; }
		}

		[DefaultValue(false)]
		public bool RequireSelectedBook { get; set; }

		/// <summary>
		/// Hides "Deuterocanon" button.
		/// </summary>
		[DefaultValue(false)]
		public bool HideDeuterocanonButton { get; set; }

		/// <summary>
		/// Hides "Extra material" button.
		/// </summary>
		[DefaultValue(false)]
		public bool HideExtraMaterialButton { get; set; }

		public void Setup(BookSet availableBooks, BookSet selectedBooks)
		{
			originallySelectedBooks = selectedBooks;
			ignoreSelectionChanged = true;
			lstBooks.BeginUpdate();
			lstBooks.Items.Clear();
			var maxWidth = 0;
			// List order follows availableBooks.SelectedBookNumbers, and later name lookups
			// convert each entry back to its number.
			foreach (int i in availableBooks.SelectedBookNumbers)
			{
				string bookName = Data.CanonX.BookNumberToName(i);
				lstBooks.Items.Add(bookName);
				if (selectedBooks.IsSelected(i))
					lstBooks.SetSelected(lstBooks.Items.Count - 1, true);
				// Measure widest word
				int wordWidth = TextRenderer.MeasureText(bookName, lstBooks.Font).Width;
				if (wordWidth > maxWidth)
					maxWidth = wordWidth;
			}
			lstBooks.EndUpdate();
			UpdateState();
			// Adds 11 pixels of padding to the widest measured name.
			lstBooks.ColumnWidth = maxWidth + 11;
			ignoreSelectionChanged = false;
			// Forces one handler run with controls enabled so selectedBooks is built from the
			// preselection and BooksChanged fires even for a disabled control; finally restores
			// the flag if a subscriber throws.
			bool wasEnabled = enableControls;
			enableControls = true;
			try
			{
				lstBooks_SelectedValueChanged(null, null);
			}
			finally
			{
				enableControls = wasEnabled;
			}
		}

		private void btnAll_Click(object sender, EventArgs e)
		{
			// Selection changes made here reach lstBooks_SelectedValueChanged, which rebuilds
			// selectedBooks.
			for (var i = 0; i < lstBooks.Items.Count; i++)
				lstBooks.SetSelected(i, true);
		}

		private void btnNT_Click(object sender, EventArgs e)
		{
			// Adds to the current selection and does not clear books outside the range.
			SetRange(ntStart, ntEnd);
		}

		private void btnOT_Click(object sender, EventArgs e)
		{
			SetRange(otStart, otEnd);
		}

		private void btnExtraMaterial_Click(object sender, EventArgs e)
		{
			SuspendLayout();
			foreach (var bookId in GetExtraMaterialInList())
			{
				// Each book is selected as a one-book range.
				SetRange(bookId, bookId);
			}
			ResumeLayout(true);
		}

		private void btnDC_Click(object sender, EventArgs e)
		{
			SuspendLayout();
			foreach (string bookId in GetDeuterocanonBooksInList())
				SetRange(bookId, bookId);
			ResumeLayout(true);
		}

		private void btnReset_Click(object sender, EventArgs e)
		{
			for (var i = 0; i < lstBooks.Items.Count; i++)
				lstBooks.SetSelected(i, false);
		}

		private void lstBooks_SelectedValueChanged(object sender, EventArgs e)
		{
			if (ignoreSelectionChanged)
				return;

			// A disabled control still receives clicks, so each item is reset to whether
			// originallySelectedBooks contains it.
			if (!enableControls)
			{
				ignoreSelectionChanged = true;
				lstBooks.BeginUpdate();

				for (var i = 0; i < lstBooks.Items.Count; i++)
				{
					var bookName = (string)lstBooks.Items[i];
					lstBooks.SetSelected(i, originallySelectedBooks.IsSelected(Data.CanonX.BookNameToNumber(bookName)));
				}
				lstBooks.EndUpdate();
				ignoreSelectionChanged = false;
				return;
			}

			selectedBooks.Clear();
			foreach (string bookName in lstBooks.SelectedItems)
			{
				int bookId = Data.CanonX.BookNameToNumber(bookName);
				selectedBooks.Add(bookId);
			}
			if (BooksChanged != null)
				BooksChanged(this, EventArgs.Empty);
		}

		private void SetRange(string startId, string endId)
		{
			foreach (var index in GetBookIndicesInRange(startId, endId))
			{
				lstBooks.SetSelected(index, true);
			}
		}


		private void UpdateState()
		{
			// A category button is enabled only if the list holds at least one book of that
			// category and controls are enabled.
			btnOT.Enabled = GetBookIndicesInRange(otStart, otEnd).Any() && enableControls;
			btnNT.Enabled = GetBookIndicesInRange(ntStart, ntEnd).Any() && enableControls;
			btnExtraMaterial.Enabled = GetExtraMaterialInList().Any() && enableControls;
			// The hide flag takes effect only while the button is disabled.
			bool showExtraMaterial = !HideExtraMaterialButton || btnExtraMaterial.Enabled;
			btnExtraMaterial.Visible = showExtraMaterial;
			btnDC.Enabled = GetDeuterocanonBooksInList().Any() && enableControls;
			// The Deuterocanon button also stays visible whenever the extra-material button is
			// shown.
			btnDC.Visible = !HideDeuterocanonButton || btnDC.Enabled || showExtraMaterial;
			btnAll.Enabled = enableControls;
			btnReset.Enabled = enableControls;
		}

		private IEnumerable<int> GetBookIndicesInRange(string startId, string endId)
		{
			// Matches by canonical number, inclusive at both ends, so GEN to MAL selects every
			// listed book numbered between them, whatever the list order.
			int startBookNum = Canon.BookIdToNumber(startId);
			int endBookNum = Canon.BookIdToNumber(endId);
			for (var i = 0; i < lstBooks.Items.Count; i++)
			{
				string bookName = (string)lstBooks.Items[i];
				int bookNum = Data.CanonX.BookNameToNumber(bookName);
				if (bookNum >= startBookNum && bookNum <= endBookNum)
				{
					yield return i;
				}
			}
		}

		private IEnumerable<string> GetDeuterocanonBooksInList()
		{
			var stringList = lstBooks.Items.Cast<string>().ToList();
			// Deuterocanon here means scripture books numbered after REV.
			return stringList.Select(Data.CanonX.BookNameToNumber)
				.Where(bookNum => bookNum > Canon.BookIdToNumber(ntEnd) && Canon.ScriptureBooks.IsSelected(bookNum))
				.Select(Canon.BookNumberToId);
		}

		private IEnumerable<string> GetExtraMaterialInList()
		{
			var stringList = lstBooks.Items.Cast<string>().ToList();
			return stringList.Select(Data.CanonX.BookNameToNumber).Where(Canon.IsExtraMaterial).Select(Canon.BookNumberToId);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		/// <summary>
		/// Places the buttons in the left column and the list in the right column spanning all
		/// seven rows, and wires every handler; MultiExtended matches UseStickySelect's default of
		/// false.
		/// </summary>
		private void InitializeComponent()
		{
			this.tableLayoutPanel1 = new TableLayoutPanel();
			this.btnDC = new Button();
			this.btnOT = new Button();
			this.btnNT = new Button();
			this.btnAll = new Button();
			this.btnReset = new Button();
			this.btnExtraMaterial = new Button();
			this.lstBooks = new ListBox();
			this.theme = new ThemeExtender();
			this.tableLayoutPanel1.SuspendLayout();
			((ISupportInitialize)this.theme).BeginInit();
			this.SuspendLayout();
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.AutoSize = true;
			this.tableLayoutPanel1.ColumnCount = 2;
			this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
			this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			this.tableLayoutPanel1.Controls.Add(this.btnDC, 0, 3);
			this.tableLayoutPanel1.Controls.Add(this.btnOT, 0, 1);
			this.tableLayoutPanel1.Controls.Add(this.btnNT, 0, 2);
			this.tableLayoutPanel1.Controls.Add(this.btnAll, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.btnReset, 0, 6);
			this.tableLayoutPanel1.Controls.Add(this.btnExtraMaterial, 0, 4);
			this.tableLayoutPanel1.Controls.Add(this.lstBooks, 1, 0);
			this.tableLayoutPanel1.Dock = DockStyle.Fill;
			this.tableLayoutPanel1.Location = new Point(0, 0);
			this.tableLayoutPanel1.Margin = new Padding(4, 4, 4, 4);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 7;
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 25F));
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
			this.tableLayoutPanel1.Size = new Size(525, 289);
			this.tableLayoutPanel1.TabIndex = 26;
			this.theme.SetThemeForeColor(this.tableLayoutPanel1, "text_normal");
			// 
			// btnDC
			// 
			this.btnDC.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			this.btnDC.Location = new Point(3, 104);
			this.btnDC.Margin = new Padding(3, 2, 3, 2);
			this.btnDC.Name = "btnDC";
			this.btnDC.Size = new Size(175, 30);
			this.btnDC.TabIndex = 7;
			this.btnDC.Text = "Deuterocanon";
			this.theme.SetThemeForeColor(this.btnDC, "text_normal");
			this.btnDC.UseVisualStyleBackColor = true;
			this.btnDC.Click += new EventHandler(this.btnDC_Click);
			// 
			// btnOT
			// 
			this.btnOT.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			this.btnOT.Location = new Point(3, 36);
			this.btnOT.Margin = new Padding(3, 2, 3, 2);
			this.btnOT.Name = "btnOT";
			this.btnOT.Size = new Size(175, 30);
			this.btnOT.TabIndex = 6;
			this.btnOT.Text = "Old Testament";
			this.theme.SetThemeForeColor(this.btnOT, "text_normal");
			this.btnOT.UseVisualStyleBackColor = true;
			this.btnOT.Click += new EventHandler(this.btnOT_Click);
			// 
			// btnNT
			// 
			this.btnNT.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			this.btnNT.Location = new Point(3, 70);
			this.btnNT.Margin = new Padding(3, 2, 3, 2);
			this.btnNT.Name = "btnNT";
			this.btnNT.Size = new Size(175, 30);
			this.btnNT.TabIndex = 5;
			this.btnNT.Text = "New Testament";
			this.theme.SetThemeForeColor(this.btnNT, "text_normal");
			this.btnNT.UseVisualStyleBackColor = true;
			this.btnNT.Click += new EventHandler(this.btnNT_Click);
			// 
			// btnAll
			// 
			this.btnAll.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			this.btnAll.Location = new Point(3, 2);
			this.btnAll.Margin = new Padding(3, 2, 3, 2);
			this.btnAll.Name = "btnAll";
			this.btnAll.Size = new Size(175, 30);
			this.btnAll.TabIndex = 4;
			this.btnAll.Text = "All Books";
			this.theme.SetThemeForeColor(this.btnAll, "text_normal");
			this.btnAll.UseVisualStyleBackColor = true;
			this.btnAll.Click += new EventHandler(this.btnAll_Click);
			// 
			// btnReset
			// 
			this.btnReset.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.btnReset.AutoSize = true;
			this.btnReset.Location = new Point(3, 197);
			this.btnReset.Margin = new Padding(3, 2, 3, 2);
			this.btnReset.Name = "btnReset";
			this.btnReset.Size = new Size(175, 32);
			this.btnReset.TabIndex = 8;
			this.btnReset.Text = "Deselect All";
			this.theme.SetThemeForeColor(this.btnReset, "text_normal");
			this.btnReset.UseVisualStyleBackColor = true;
			this.btnReset.Click += new EventHandler(this.btnReset_Click);
			// 
			// btnExtraMaterial
			// 
			this.btnExtraMaterial.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			this.btnExtraMaterial.Location = new Point(3, 138);
			this.btnExtraMaterial.Margin = new Padding(3, 2, 3, 2);
			this.btnExtraMaterial.Name = "btnExtraMaterial";
			this.btnExtraMaterial.Size = new Size(175, 30);
			this.btnExtraMaterial.TabIndex = 20;
			this.btnExtraMaterial.Text = "Extra material";
			this.theme.SetThemeForeColor(this.btnExtraMaterial, "text_normal");
			this.btnExtraMaterial.UseVisualStyleBackColor = true;
			this.btnExtraMaterial.Click += new EventHandler(this.btnExtraMaterial_Click);
			// 
			// lstBooks
			// 
			this.lstBooks.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.lstBooks.BackColor = SystemColors.Window;
			this.lstBooks.ColumnWidth = 140;
			this.lstBooks.Cursor = Cursors.Default;
			this.lstBooks.Font = new Font("Arial", 8F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			this.lstBooks.IntegralHeight = false;
			this.lstBooks.ItemHeight = 14;
			this.lstBooks.Location = new Point(185, 4);
			this.lstBooks.Margin = new Padding(4, 4, 4, 4);
			this.lstBooks.MultiColumn = true;
			this.lstBooks.Name = "lstBooks";
			this.tableLayoutPanel1.SetRowSpan(this.lstBooks, 7);
			this.lstBooks.SelectionMode = SelectionMode.MultiExtended;
			this.lstBooks.Size = new Size(336, 281);
			this.lstBooks.TabIndex = 0;
			this.lstBooks.SelectedValueChanged += new EventHandler(this.lstBooks_SelectedValueChanged);
			// 
			// BookChooserControl
			// 
			this.AutoScaleDimensions = new SizeF(8F, 16F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.tableLayoutPanel1);
			this.Margin = new Padding(4, 4, 4, 4);
			this.Name = "BookChooserControl";
			this.Size = new Size(525, 289);
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			((ISupportInitialize)this.theme).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
