using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using NetLoc;
using quavitra;
using Paratext.Base.ScriptureEditor;
using Paratext.Base.Themes;
using Paratext.Data;
using Paratext.Data.ProjectSettingsAccess;
using ProjectSettingsAccess = Paratext.Data.ProjectSettingsAccess;
using Paratext.Data.Themes;
using PtxUtils;
using SIL.Scripture;

namespace Paratext.Checking.Reference
{
	/// <summary>
	/// UserControl that allows single click edit of book names in a DataGridView.
	/// </summary>
	public class BookNamesGrid : UserControl
	{
		private readonly Color conflictBackColor = Theme.Current.GetColor("background_red");
		private readonly Color normalBackColor = Theme.Current.GetColor("background_window");
		public const int localizedBookNameColumnIndex = 0;
		public const int abbreviationColumnIndex = 1;
		private const int shortBookNameColumnIndex = 2;
		private const int longBookNameColumnIndex = 3;
		private readonly ScrText scrText;
		private readonly List<int> bookNums = new List<int>();
		private readonly Font cellFont;
		private readonly bool showConflicts;
		private bool showWhitespace;
		private bool wholeGridReadOnly;

		private System.ComponentModel.IContainer components;
		private HtmlScrDataGridView dgvBookNames;
		private DataGridViewColumn BookName;
		private DataGridViewColumn Abbreviation;
		private DataGridViewColumn parallelReference;
		private DataGridViewColumn LongName;

		/// <summary>
		/// This event is triggered when a book name has changed.
		/// </summary>
		public event Action<int, int, string> BookNameChanged;

		/// <summary>
		/// This event is triggered when a cell has been clicked.
		/// </summary>
		public event Action<int, int> CellClicked;

		/// <summary>
		/// This event is triggered when tab was pressed.
		/// </summary>
		public event Action<int, int> TabPressed;

		#region Constructors and initializer

		private BookNamesGrid()
		{
			InitializeComponent();
			ParatextLocalizer.Ctrl(this);
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public BookNamesGrid(ScrText scrText, bool showConflicts = false) : this()
		{
			// Localized headers and tooltips replace the designer text.
			Abbreviation.HeaderText = GetNameForSource(ProjectSettingsAccess.BookNameSource.abbreviation);
			Abbreviation.ToolTipText = GetNameForSource(ProjectSettingsAccess.BookNameSource.bookAbbreviation);
			parallelReference.HeaderText = GetNameForSource(ProjectSettingsAccess.BookNameSource.shortName);
			parallelReference.ToolTipText = GetNameForSource(ProjectSettingsAccess.BookNameSource.bookShortName);
			LongName.HeaderText = GetNameForSource(ProjectSettingsAccess.BookNameSource.longName);
			LongName.ToolTipText = GetNameForSource(ProjectSettingsAccess.BookNameSource.bookLongName);
			this.scrText = scrText;
			this.showConflicts = showConflicts;

			// For right-to-left languages every name column is right-aligned. The book label
			// column keeps its default alignment.
			if (scrText.Language.RightToLeft)
			{
				foreach (DataGridViewColumn column in dgvBookNames.Columns)
				{
					if (column.Name != nameof(BookName))
					{
						column.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
					}
				}
			}

			// One font from the project language is shared by every name cell.
			cellFont = new Font(scrText.Language.FontName, scrText.Language.FontSize);
		}

		#endregion

		#region Public properties

		/// <summary>
		/// Gets number of rows
		/// </summary>
		public int RowCount => dgvBookNames.Rows.Count;

		/// <summary>
		/// Gets the development abbreviations.
		/// </summary>
		/// <value>Abbreviations keyed by 1-based book number (array slot 0 has no data)</value>
		public string[] Abbreviations
		{
			get
			{
				string[] abbrs = new string[Canon.LastBook + 1];
				// Rows map to book numbers through bookNums, so the array is sparse. Books with no
				// row or an empty cell stay null.
				for (int i = 0; i < dgvBookNames.Rows.Count; i++)
				{
					if (!string.IsNullOrEmpty((string)dgvBookNames.Rows[i].Cells[abbreviationColumnIndex].Value))
						abbrs[bookNums[i]] = (string)dgvBookNames.Rows[i].Cells[abbreviationColumnIndex].Value;
				}
				return abbrs;
			}
		}

		/// <summary>
		/// Gets the short names.
		/// </summary>
		/// <value>Short names keyed by 1-based book number (array slot 0 has no data)</value>
		public string[] ShortNames
		{
			get
			{
				string[] shortNames = new string[Canon.LastBook + 1];
				for (int i = 0; i < dgvBookNames.Rows.Count; i++)
				{
					if (!string.IsNullOrEmpty((string)dgvBookNames.Rows[i].Cells[shortBookNameColumnIndex].Value))
						shortNames[bookNums[i]] = (string)dgvBookNames.Rows[i].Cells[shortBookNameColumnIndex].Value;
				}
				return shortNames;
			}
		}

		/// <summary>
		/// Gets the long names.
		/// </summary>
		/// <value>Long names keyed by 1-based book number (array slot 0 has no data)</value>
		public string[] LongNames
		{
			get
			{
				string[] longNames = new string[Canon.LastBook + 1];
				for (int i = 0; i < dgvBookNames.Rows.Count; i++)
				{
					if (!string.IsNullOrEmpty((string)dgvBookNames.Rows[i].Cells[longBookNameColumnIndex].Value))
						longNames[bookNums[i]] = (string)dgvBookNames.Rows[i].Cells[longBookNameColumnIndex].Value;
				}
				return longNames;
			}
		}

		/// <summary>
		/// Gets the count of unhandled names (with '/' characters).
		/// </summary>
		/// <value>The unhandled names count.</value>
		public int UnhandledNamesCount
		{
			get
			{
				int count = 0;
				for (int i = 0; i < dgvBookNames.Rows.Count; i++)
				{
					DataGridViewCellCollection cells = dgvBookNames.Rows[i].Cells;
					// Starts at 1 to skip the read-only book label column, so only the three name
					// columns are searched. A cell counts once however many '/' it holds.
					for (int j = 1; j <= longBookNameColumnIndex; j++)
					{
						if (StringUtils.Contains((string)cells[j].Value, '/'))
							count++;
					}
				}
				return count;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the view is readonly.
		/// </summary>
		/// <value>
		/// <c>true</c> if readonly view; otherwise, <c>false</c>.
		/// </value>
		public bool ReadonlyView { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether the whole grid is readonly.
		/// </summary>
		/// <value>
		/// <c>true</c> if whole grid is readonly; otherwise, <c>false</c>.
		/// </value>
		public bool WholeGridReadOnly
		{
			get { return wholeGridReadOnly; }
			set
			{
				wholeGridReadOnly = value;
				dgvBookNames.WholeGridReadOnly = wholeGridReadOnly;
				dgvBookNames.ApplyChanges();
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether to show whitespace.
		/// </summary>
		/// <value>
		/// <c>true</c> if show whitespace; otherwise, <c>false</c>.
		/// </value>
		public bool ShowWhitespace
		{
			get { return showWhitespace; }
			set
			{
				showWhitespace = value;
				dgvBookNames.ShowWhitespace = showWhitespace;
				dgvBookNames.ApplyChanges();
			}
		}

		#endregion

		#region Public methods

		public string GetCellValue(int rowIndex, int columnIndex)
		{
			// A cell that was never set reads as an empty string, not null.
			return (string)dgvBookNames.Rows[rowIndex].Cells[columnIndex].Value ?? "";
		}

		public int GetBookAtRow(int rowIndex)
		{
			return bookNums[rowIndex];
		}

		/// <summary>
		/// Save the book names that are displayed in the view from the data in the grid that was potentially edited by the
		/// user with this control.
		/// </summary>
		public bool SaveBookNamesFromDataGrid()
		{
			bool anyChanged = false;
			for (int i = 0; i < dgvBookNames.Rows.Count; i++)
			{
				// |= rather than || so every setter runs for every row, even after one change is
				// found.
				anyChanged |= scrText.BookNames.SetAbbreviation(bookNums[i],
					((string)dgvBookNames.Rows[i].Cells[abbreviationColumnIndex].Value ?? "").Trim());
				anyChanged |= scrText.BookNames.SetShortName(bookNums[i],
					((string)dgvBookNames.Rows[i].Cells[shortBookNameColumnIndex].Value ?? "").Trim());
				anyChanged |= scrText.BookNames.SetLongName(bookNums[i],
					((string)dgvBookNames.Rows[i].Cells[longBookNameColumnIndex].Value ?? "").Trim());
			}

			// Save book names
			scrText.BookNames.Save(false);
			return anyChanged;
		}

		public string GetNameForSource(ProjectSettingsAccess.BookNameSource source)
		{
			switch (source)
			{
				case ProjectSettingsAccess.BookNameSource.abbreviation: return Localizer.Str("BookNamesGrid_1", "Abbreviation (toc3)");
				case ProjectSettingsAccess.BookNameSource.bookAbbreviation: return Localizer.Str("BookNamesGrid_2", "Book Abbreviation (toc3)");
				case ProjectSettingsAccess.BookNameSource.shortName: return Localizer.Str("BookNamesGrid_3", "Short Name (toc2)");
				case ProjectSettingsAccess.BookNameSource.bookShortName: return Localizer.Str("BookNamesGrid_4", "Book Short Name (toc2)");
				case ProjectSettingsAccess.BookNameSource.longName: return Localizer.Str("BookNamesGrid_5", "Long Name (toc1)");
				case ProjectSettingsAccess.BookNameSource.bookLongName: return Localizer.Str("BookNamesGrid_6", "Book Long Name (toc1)");
			}
			// Only the six header and tooltip sources have text. Any other source is rejected.
			throw new ArgumentException("Unhandled source: " + source);
		}

		/// <summary>
		/// Sets up the book name fields.
		/// </summary>
		public void SetupBookNamesFields(BookNames bookNamesToDisplay)
		{
			// Rows and bookNums are cleared and filled together, so bookNums[i] is always the book
			// number for row i. Every indexer on this class depends on that.
			bookNums.Clear();
			dgvBookNames.Rows.Clear();
			dgvBookNames.SetDefaultScrText(scrText);
			// Deuterocanonical rows appear only if the project has such a book selected or any
			// book already has a name set. Otherwise only OT and NT rows are added.
			var hasAnyDc = scrText.Settings.BooksPresentSet.SelectedBookNumbers.Any(Canon.IsBookDC) || scrText.BookNames.GetBookNames().Any(bni => bni.AnyNameSet);
			for (int i = 1; i <= Canon.LastBook; i++)
			{
				if (Canon.IsBookOT(i) || Canon.IsBookNT(i) || ( hasAnyDc && Canon.IsBookDC(i) ))
				{
					var rowIndex = dgvBookNames.Rows.Add();
					var bookName = CanonX.BookNumberToName(i);
					DataGridViewCellCollection cells = dgvBookNames.Rows[rowIndex].Cells;
					cells[localizedBookNameColumnIndex].Value = Canon.BookNumberToId(i) + " - " + bookName;
					SetBookNameCell(cells[abbreviationColumnIndex], bookNamesToDisplay, i, ProjectSettingsAccess.BookNameSource.abbreviation);
					SetBookNameCell(cells[shortBookNameColumnIndex], bookNamesToDisplay, i, ProjectSettingsAccess.BookNameSource.shortName);
					SetBookNameCell(cells[longBookNameColumnIndex], bookNamesToDisplay, i, ProjectSettingsAccess.BookNameSource.longName);
					// Added in the same step as the row so the index alignment holds.
					bookNums.Add(i);
				}
			}
			dgvBookNames.ApplyChanges();
		}

		/// <summary>
		/// Chooses the name.
		/// </summary>
		/// <param name="choiceIndex">Index of the choice.</param>
		public void ChooseName(int choiceIndex)
		{
			if (choiceIndex != 0 && choiceIndex != 1)
				throw new ArgumentException("Choice index must be 0 or 1 but was " + choiceIndex);

			for (int i = 0; i < dgvBookNames.Rows.Count; i++)
			{
				DataGridViewCellCollection cells = dgvBookNames.Rows[i].Cells;
				for (int j = 1; j <= longBookNameColumnIndex; j++)
				{
					var str = (string)cells[j].Value ?? "";
					// SetBookNameCell joins a conflict as "local / other", so choice 0 keeps the
					// project's own name and choice 1 takes the conflicting one. Trim removes the
					// spaces around the separator.
					string[] options = str.Split('/');
					// A cell without '/' has one option and is left untouched, keeping its current
					// colour.
					if (options.Length > 1)
					{
						cells[j].Value = options[choiceIndex].Trim();
						cells[j].Style.BackColor = normalBackColor;
					}
				}
			}
			dgvBookNames.ApplyChanges();
		}

		/// <summary>
		/// End editing of any active cell
		/// </summary>
		public void EndEdit()
		{
			dgvBookNames.EndEdit();
		}

		/// <summary>
		/// Sets the column widths based on what is stored in project memento.
		/// </summary>
		/// <remarks>Should be called after the view is changed</remarks>
		public void RestoreColumnSizes()
		{
			if (scrText?.Guid == null)
				return;

			ScriptureReferenceSettingsMemento settings = Memento.Get<ScriptureReferenceSettingsMemento>(
				typeof(ScriptureReferenceSettingsMemento), scrText.Guid.ToString());
			// A zero BookNameWidth is taken to mean no layout has been saved, so the designer
			// widths stay.
			if (settings.BookNameWidth != 0)
			{
				var widths = new int[4];
				// Stored widths are parts of 10000 of this available width. With 560 pixels
				// available and BookNameWidth 2500, the book column gets 2500 * 560 / 10000 = 140.
				int totalColumnAvailableWidth = dgvBookNames.Width - 16 - 20 - 3; // the 16 here is a buffer account for the vertical scrollbar
				widths[0] = settings.BookNameWidth * totalColumnAvailableWidth / 10000;
				widths[1] = settings.AbbreviationWidth * totalColumnAvailableWidth / 10000;
				widths[2] = settings.ShortNameWidth * totalColumnAvailableWidth / 10000;
				// The long name column takes whatever is left, so the four widths always add up to
				// the available width even after integer division truncates the other three.
				widths[3] = totalColumnAvailableWidth - widths[0] - widths[1] - widths[2];
				dgvBookNames.ColumnWidths = widths;
			}
		}

		/// <summary>
		/// Save the column widths to project memento.
		/// </summary>
		public void SaveColumnSizes()
		{
			if (scrText?.Guid == null)
				return;

			int[] widths = dgvBookNames.ColumnWidths;
			if (widths is null)
				return; // We never displayed the tab, so no widths to save.

			var settings = new ScriptureReferenceSettingsMemento();
			int totalColWidth = widths.Sum();
			// Each width is saved as its share of the total in parts of 10000. Widths 200, 120,
			// 150 and 150 (total 620) save as 3225, 1935, 2419 and 2419.
			settings.BookNameWidth = widths[0] * 10000 / totalColWidth;
			settings.AbbreviationWidth = widths[1] * 10000 / totalColWidth;
			settings.ShortNameWidth = widths[2] * 10000 / totalColWidth;
			settings.LongNameWidth = widths[3] * 10000 / totalColWidth;

			Memento.Set(typeof(ScriptureReferenceSettingsMemento), scrText.Guid.ToString(), settings);
		}

		/// <summary>
		/// Used to update the style of a cell after setting the value directly.
		/// </summary>
		public void UpdateBookCellStyle(int rowIndex, int colIndex)
		{
			DataGridViewCell cell = dgvBookNames.Rows[rowIndex].Cells[colIndex];
			ICellStyle bookCellStyle = dgvBookNames.GetCellStyle(colIndex, rowIndex);
			// A '/' typed by the user also triggers the conflict colour, the same test
			// UnhandledNamesCount uses.
			if (showConflicts && ((string)cell.Value).Contains("/"))
			{
				// The grid's own cell style and the DataGridView cell style are both set, so they
				// stay in step.
				bookCellStyle.BackgroundColor = cell.Style.BackColor = conflictBackColor;
			}
			else
			{
				bookCellStyle.BackgroundColor = cell.Style.BackColor = normalBackColor;
			}
		}

		/// <summary>
		/// Refreshes column widths.
		/// </summary>
		public void RefreshColumnWidths()
		{
			dgvBookNames?.RefreshColumnWidths();
		}

		public void SetBookNameCell(int rowIndex, int colIndex, string value)
		{
			dgvBookNames.Rows[rowIndex].Cells[colIndex].Value = value;
			dgvBookNames.ApplyChanges();
		}

		/// <summary>
		/// This gets called whenever layout related changes have been made that
		/// may impact the sizes of the different components.
		/// </summary>
		protected override void OnLayout(LayoutEventArgs e)
		{
			base.OnLayout(e);
			// Runs on every layout pass, so the saved proportions are reapplied whenever the
			// control is resized.
			RestoreColumnSizes();
		}
		#endregion

		#region Private Methods

		private void SetBookNameCell(DataGridViewCell cell, BookNames bookNamesToDisplay, int bookNum, ProjectSettingsAccess.BookNameSource type)
		{
			cell.Style.Font = cellFont;
			// The Tag captures ReadonlyView at setup time. Changing the property later leaves
			// existing cells as they were until SetupBookNamesFields runs again.
			cell.Tag = ReadonlyView;

			string localName = bookNamesToDisplay.GetName(bookNum, type);
			string otherName = bookNamesToDisplay.GetConflictingTocBookName(bookNum, type);
			// Conflicts are shown only when showConflicts was set at construction. Otherwise the
			// local name appears alone and the cell colour is not touched.
			if (showConflicts && otherName != null)
			{
				cell.Value = localName + " / " + otherName;
				cell.Style.BackColor = conflictBackColor;
			}
			else if (showConflicts)
			{
				cell.Value = localName;
				cell.Style.BackColor = normalBackColor;
			}
			else
			{
				cell.Value = localName;
			}
		}

		#endregion

		private void dgvBookNames_CellTextChanged(IHtmlDataGridCellState cellState, int columnIndex, int rowIndex)
		{
			if (BookNameChanged != null)
				BookNameChanged(rowIndex, columnIndex, cellState.Text);
		}

		private void dgvBookNames_CellClicked(int columnIndex, int rowIndex)
		{
			if (CellClicked != null)
				CellClicked(rowIndex, columnIndex);
		}

		private void dgvBookNames_TabPressed(int columnIndex, int rowIndex)
		{
			if (TabPressed != null)
				TabPressed(rowIndex, columnIndex);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && ( components != null ))
				components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			DataGridViewRow dataGridViewRow1 = new DataGridViewRow();
			DataGridViewCellStyle dataGridViewCellStyle2 = new DataGridViewCellStyle();
			this.dgvBookNames = new HtmlScrDataGridView();
			this.BookName = new DataGridViewColumn();
			this.Abbreviation = new DataGridViewColumn();
			this.parallelReference = new DataGridViewColumn();
			this.LongName = new DataGridViewColumn();
			( (System.ComponentModel.ISupportInitialize)( this.dgvBookNames ) ).BeginInit();
			this.SuspendLayout();
			// 
			// dgvBookNames
			// 
			this.dgvBookNames.AllowUserToAddRows = false;
			this.dgvBookNames.AllowUserToDeleteRows = false;
			this.dgvBookNames.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom )
									| System.Windows.Forms.AnchorStyles.Left )
									| System.Windows.Forms.AnchorStyles.Right ) ) );
			this.dgvBookNames.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
			this.dgvBookNames.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
			this.BookName, this.Abbreviation, this.parallelReference, this.LongName});
			this.dgvBookNames.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dgvBookNames.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
			this.dgvBookNames.Location = new System.Drawing.Point(0, 0);
			this.dgvBookNames.Name = "dgvBookNames";
			this.dgvBookNames.RowHeadersVisible = false;
			dataGridViewRow1.Height = 24;
			this.dgvBookNames.RowTemplate = dataGridViewRow1;
			this.dgvBookNames.Size = new System.Drawing.Size(599, 480);
			this.dgvBookNames.TabIndex = 5;
			this.dgvBookNames.CellTextChanged += new System.Action<quavitra.IHtmlDataGridCellState, int, int>(this.dgvBookNames_CellTextChanged);
			this.dgvBookNames.CellClicked += new System.Action<int, int>( this.dgvBookNames_CellClicked );
			this.dgvBookNames.TabPressed += new System.Action<int, int>( this.dgvBookNames_TabPressed );
			// 
			// BookName
			// 
			dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.ControlLight;
			this.BookName.DefaultCellStyle = dataGridViewCellStyle2;
			this.BookName.HeaderText = "Book";
			this.BookName.Name = "BookName";
			this.BookName.ReadOnly = true;
			this.BookName.Width = 200;
			// 
			// Abbreviation
			// 
			this.Abbreviation.HeaderText = "Abbreviation (toc3)";
			this.Abbreviation.Name = "Abbreviation";
			this.Abbreviation.ToolTipText = "Book Abbreviation (toc3)";
			this.Abbreviation.Width = 120;
			// 
			// parallelReference
			// 
			this.parallelReference.HeaderText = "Short Name (toc2)";
			this.parallelReference.Name = "parallelReference";
			this.parallelReference.ToolTipText = "Book Short Name (toc2)";
			this.parallelReference.Width = 150;
			// 
			// LongName
			// 
			this.LongName.HeaderText = "Long Name (toc1)";
			this.LongName.Name = "LongName";
			this.LongName.ToolTipText = "Book Long Name (toc1)";
			this.LongName.Width = 150;
			// 
			// BookNamesGrid
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add( this.dgvBookNames );
			this.Name = "BookNamesGrid";
			this.Size = new System.Drawing.Size(599, 480);
			( (System.ComponentModel.ISupportInitialize)( this.dgvBookNames ) ).EndInit();
			this.ResumeLayout( false );

		}
	}
}
