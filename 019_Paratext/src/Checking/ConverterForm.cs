/*
 * Edits the rules for converting text from a source project to a target project, held in a
 * TextConverterData object that the constructor reads once. Most handlers write it back with
 * SaveAll after each change. The left grid mirrors data.Rules row for row, so grid row i shows
 * rule i, and handlers insert or remove at the same index in both to keep them aligned. The test
 * commands fill the right grid from NotYetApprovedConversions, and approving moves the selected
 * rows into the approved conversions. Cell text is stored with a leading space by SetCellValue and
 * read back without it by GetCellValue. Conversion and test commands call SortRules first, which
 * sorts, reloads and saves the rules.
 */
using Paratext.Base;
using Paratext.Base.Themes;
using Paratext.Data;
using Paratext.SubsystemInterfaces;
using NetLoc;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PtxUtils.Progress;
using SIL.Scripture;

namespace Paratext.Checking
{
	/// <summary>
	/// Dialog to edit TextConverter definitions
	/// </summary>
	[Paratext.Base.ParatextWindows.ParatextWMClass]
	public partial class ConverterForm : Form, INonModalWindow
	{
		private readonly VerseRef verseRef;
		private readonly TextConverterData data;
		/// <summary>
		/// True while LoadGrid fills a grid, so uiGrid_CellValueChanged ignores those programmatic
		/// edits instead of writing each one back into data.Rules and saving.
		/// </summary>
		private bool loadingGrid;
		private readonly Font fromFont;
		private readonly Font toFont;
		private readonly Paratext.Data.ProjectSettingsAccess.ProjectSettings settings;

		/// <summary>
		/// Shows a Converter Form
		/// </summary>
		/// <param name="scrTextFrom">The source project.</param>
		/// <param name="scrTextTo">The Converted project.</param>
		/// <param name="verseRef">A verse reference indicating the book/verse to update when operations are applied</param>
		public ConverterForm(ScrText scrTextFrom, ScrText scrTextTo, VerseRef verseRef)
		{
			if (scrTextFrom == null)
				throw new ArgumentNullException(nameof(scrTextFrom));
			if (scrTextTo == null)
				throw new ArgumentNullException(nameof(scrTextTo));
			InitializeComponent();
			settings = scrTextFrom.Settings;
			this.verseRef = verseRef;
			data = new TextConverterData(scrTextFrom, scrTextTo);
			// Both fonts are a quarter larger than the project's font, e.g. size 12 gives 12 +
			// 12/4 = 15.
			fromFont = new Font(scrTextFrom.Language.FontName, scrTextFrom.Language.FontSize + (scrTextFrom.Language.FontSize / 4));
			toFont = new Font(scrTextTo.Language.FontName, scrTextTo.Language.FontSize + (scrTextTo.Language.FontSize / 4));
			// ReadAll must run before the regex box and grid are filled, since both show data's
			// contents. Assigning the text can raise uiRegexs_TextChanged, which stores it back,
			// colours the box and saves.
			data.ReadAll();
			this.uiRegexs.Text = data.Regexs;
			this.uiRegexs.Refresh();
			LoadGrid(uiGrid, data.Rules);
		}

		public void Show(IComponent ownerWindow = null)
		{
			// A null owner shows the form without an owner; a component that is not a Form fails
			// the cast.
			base.Show((Form)ownerWindow);
		}

		public bool PrepareToClose()
		{
			return true;
		}

		private void convertBookToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// Sorting first also saves the rules, so the conversion runs against the stored,
			// ordered rule set. A cancel only ends the operation.
			SortRules();
			try
			{
				ProgressUtils.ExecuteOnSameThread("Converting", CancelModes.Cancelable, () =>
				{
					// ReSharper disable AccessToDisposedClosure
					data.ConvertBook(verseRef.BookNum);
					// ReSharper restore AccessToDisposedClosure
				});
			}
			catch (ProgressCancelledException)
			{
				// do nothing
			}
		}

		/// <summary>
		/// Reorders the rules while keeping the user's place. The current row is remembered by its
		/// FromPart, not its index, because sorting moves it. After the reload the grid scrolls to
		/// the first rule with that FromPart; it does not reselect the cell.
		/// </summary>
		private void SortRules()
		{
			// remember which rule was current
			var current = uiGrid.CurrentCell != null ? uiGrid.CurrentCell.RowIndex : -1;
			var currentFromPart = current >= 0 && current < data.Rules.Count ? data.Rules[current].FromPart : null;

			// sort
			data.SortRules();
			LoadGrid(uiGrid, data.Rules);

			// restore the current one
			var newCurrent = currentFromPart != null ? data.Rules.FindIndex(rule => rule.FromPart == currentFromPart) : -1;
			if (newCurrent >= 0)
				uiGrid.FirstDisplayedScrollingRowIndex = newCurrent;

			data.SaveAll();
		}

		private void deleteRuleToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (uiGrid.CurrentCell == null)
				return;
			var current = uiGrid.CurrentCell.RowIndex;
			// Rejects rows with no matching rule, such as the grid's blank new-entry row.
			if (current < 0 || current >= data.Rules.Count)
				return;
			data.Rules.RemoveAt(current);
			uiGrid.Rows.RemoveAt(current);
			data.SaveAll();
		}

		private void convertHexCharacterToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (uiGrid.CurrentCell == null)
				return;
			var current = uiGrid.CurrentCell.RowIndex;
			if (current < 0 || current >= data.Rules.Count)
				return;
			// Reads the To column. If it holds exactly four hex digits, it is replaced by that
			// character, e.g. "0041" becomes "A". The edit raises uiGrid_CellValueChanged, which
			// stores the new ToPart and saves.
			var val = GetCellValue(uiGrid, current, 1);
			if (HexValue(val) != 0)
				SetCellValue(uiGrid, current, 1, $"{HexValue(val)}");
		}

		private void addRuleToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (uiGrid.CurrentCell == null)
				return;
			var current = uiGrid.CurrentCell.RowIndex;
			if (current < 0 || current >= uiGrid.Rows.Count)
				return;
			// A blank rule is inserted above the current row in both list and grid. The cell
			// assignments raise CellValueChanged, which sets the new rule's parts to empty.
			data.Rules.Insert(current, new TextConverterRule());
			uiGrid.Rows.Insert(current, 1);
			SetCellValue(uiGrid, current, 0, "");
			SetCellValue(uiGrid, current, 1, "");
			uiGrid.CurrentCell = uiGrid.Rows[current].Cells[0];
			data.SaveAll();
		}

		private void saveToolStripMenuItem_Click(object sender, EventArgs e)
		{
			SortRules();
		}

		private void testWordsToolStripMenuItem_Click(object sender, EventArgs e)
		{
			SortRules();
			// Old unapproved results are cleared first so the Test tab shows only this run.
			// txtFormRE filters the forms gathered, and tab 0 is the Test tab.
			data.ClearUnapprovedConversions();
			data.AddTestFormsForBook(verseRef.BookNum, txtFormRE.Text);
			LoadGrid(uiTestGrid, data.NotYetApprovedConversions);
			uiTabControl.SelectTab(0);
		}

		private void testFormsProjectToolStripMenuItem_Click(object sender, EventArgs e)
		{
			SortRules();
			data.ClearUnapprovedConversions();
			var count = settings.BooksPresentSet.SelectedBookNumbers.Count();
			// Cancellation is checked after each book. The test grid is still loaded with whatever
			// forms were gathered before the cancel.
			ProgressUtils.ExecuteOnSameThread("Testing forms for all books".Localize(), CancelModes.Cancelable, () =>
			{
				using (var progress = Progress.Mgr.StartTask(0, count))
				{
					foreach (var bookNum in settings.BooksPresentSet.SelectedBookNumbers)
					{
						data.AddTestFormsForBook(bookNum, txtFormRE.Text);
						progress.Incr();
						if (Progress.Mgr.Cancelled)
							return;
					}
				}
			});
			LoadGrid(uiTestGrid, data.NotYetApprovedConversions);
			uiTabControl.SelectTab(0);
		}

		private void convertProjectToolStripMenuItem_Click(object sender, EventArgs e)
		{
			SortRules();
			var count = settings.BooksPresentSet.SelectedBookNumbers.Count();
			ProgressUtils.ExecuteOnSameThread("Converting all books".Localize(), CancelModes.Cancelable, () =>
			{
				using (var progress = Progress.Mgr.StartTask(0, count))
				{
					foreach (var bookNum in settings.BooksPresentSet.SelectedBookNumbers)
					{
						data.ConvertBook(bookNum);
						progress.Incr();
						if (progress.Cancelled)
							return;
					}
				}
			});
		}

		private void copyTestFormsToRulesToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// Walks bottom to top, inserting each form at the top, so the copied rules keep the
			// test grid's order. For example, selected rows 2 and 5 end up as rules 0 and 1 in
			// that order. Only FromPart is filled.
			for (var row = uiTestGrid.Rows.Count - 1; row >= 0; row--)
			{
				if (uiTestGrid.Rows[row].Selected)
				{
					uiGrid.Rows.Insert(0, 1);
					data.Rules.Insert(0, new TextConverterRule { FromPart = GetCellValue(uiTestGrid, row, 0) });
					SetCellValue(uiGrid, 0, 0, GetCellValue(uiTestGrid, row, 0));
				}
			}
			data.SaveAll();
		}

		private void approveTestFormsToolStripMenuItem_Click(object sender, EventArgs e)
		{
			var row = uiTestGrid.Rows.Count - 1;
			// Walks backwards so RemoveAt does not shift rows not yet visited.
			while(row >= 0)
			{
				if (uiTestGrid.Rows[row].Selected)
				{
					data.AddApprovedConversion(GetCellValue(uiTestGrid, row, 0), GetCellValue(uiTestGrid, row, 1));
					uiTestGrid.Rows.RemoveAt(row);
					row--;
				}
				else
					row--;
			}
			data.SaveAll();
		}

		private void addCharactersFromProjectToRulesToolStripMenuItem_Click(object sender, EventArgs e)
		{
			var count = settings.BooksPresentSet.SelectedBookNumbers.Count();
			ProgressUtils.ExecuteOnSameThread("Gathering forms from all books".Localize(), CancelModes.Cancelable, () =>
			{
				using (var progress = Progress.Mgr.StartTask(0, count))
				{
					foreach (var bookNum in settings.BooksPresentSet.SelectedBookNumbers)
					{
						data.GatherMissingCharacters(bookNum);
						progress.Incr();
						if (progress.Cancelled)
							return;
					}
				}
			});
			// The whole rule grid is reloaded because GatherMissingCharacters may have added rules
			// to data.Rules.
			LoadGrid(uiGrid, data.Rules);
			data.SaveAll();
		}

		private void markAsFollowingCharacterToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// Only selected rules whose From text is exactly one character after trimming are
			// used. Removing them from PreChars keeps a character from being marked both ways.
			// Refresh re-runs uiGrid_CellFormatting to show the new marking.
			var newChars = Rows(uiGrid).Where(row => row.Selected).Select(row => GetCellValue(uiGrid, row.Index, 0).Trim()).Where(cellValue => cellValue.Length == 1)
				.Select(cellValue => cellValue[0]).Distinct().ToList();
			data.PostChars.AddDistinct(newChars);
			data.PreChars.RemoveAll(newChars.Contains);
			uiGrid.Refresh();
			data.SaveAll();
		}

		private void markAsPrecedingCharacterToolStripMenuItem_Click(object sender, EventArgs e)
		{
			var newChars = Rows(uiGrid).Where(row => row.Selected).Select(row => GetCellValue(uiGrid, row.Index, 0).Trim()).Where(cellValue => cellValue.Length == 1)
				.Select(cellValue => cellValue[0]).Distinct().ToList();
			data.PreChars.AddDistinct(newChars);
			data.PostChars.RemoveAll(newChars.Contains);
			uiGrid.Refresh();
			data.SaveAll();
		}

		private void unmarkCharacterToolStripMenuItem_Click(object sender, EventArgs e)
		{
			var removeChars = Rows(uiGrid).Where(row => row.Selected).Select(row => GetCellValue(uiGrid, row.Index, 0).Trim()).Where(cellValue => cellValue.Length == 1)
				.Select(cellValue => cellValue[0]).Distinct().ToList();
			// Clears both markings for the selected single-character rules.
			data.PreChars.RemoveAll(removeChars.Contains);
			data.PostChars.RemoveAll(removeChars.Contains);
			uiGrid.Refresh();
			data.SaveAll();
		}

		private void editToolStripMenuItem_DropDownOpening(object sender, EventArgs e)
		{
			// Menu items that act on a selection are enabled only when that grid has a selected
			// row.
			var anyTestRowSelected = Rows(uiTestGrid).Any(row => row.Selected);
			copyTestFormsToRulesToolStripMenuItem.Enabled = anyTestRowSelected;
			approveTestFormsToolStripMenuItem.Enabled = anyTestRowSelected;
			var anyRuleRowSelected = Rows(uiGrid).Any(row => row.Selected);
			markAsPrecedingCharacterToolStripMenuItem.Enabled = anyRuleRowSelected;
			markAsFollowingCharacterToolStripMenuItem.Enabled = anyRuleRowSelected;
			unmarkCharacterToolStripMenuItem.Enabled = anyRuleRowSelected;
		}

		private void uiGrid_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
		{
			var cellValue = GetCellValue(uiGrid, e.RowIndex, e.ColumnIndex);
			// A following character is indented 80 and shown light blue, a preceding one is
			// unindented and light green, and any other cell is indented 40, so the marks are
			// visible at a glance.
			if (e.ColumnIndex == 0 && cellValue.Length == 1 && data.PostChars.Contains(cellValue[0]))
			{
				e.CellStyle.Padding = new Padding(80, 0, 0, 0);
				e.CellStyle.BackColor = Color.LightBlue;
			}
			else if (e.ColumnIndex == 0 && cellValue.Length == 1 && data.PreChars.Contains(cellValue[0]))
			{
				e.CellStyle.Padding = new Padding(0, 0, 0, 0);
				e.CellStyle.BackColor = Color.LightGreen;
			}
			else
			{
				e.CellStyle.Padding = new Padding(40, 0, 0, 0);
			}
			// Column 0 normally uses the source project's font and column 1 the target's.
			e.CellStyle.Font = e.ColumnIndex == 0 && !GetCellValue(uiGrid, e.RowIndex, e.ColumnIndex).StartsWith(" *") ? fromFont : toFont;
		}

		private void uiTestGrid_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
		{
			e.CellStyle.Font = e.ColumnIndex == 0 ? fromFont : toFont;
		}

		private void uiGrid_CellValueChanged(object sender, DataGridViewCellEventArgs e)
		{
			if (loadingGrid)
				return;
			// Ignores header indexes and the new-entry row, which has no rule yet.
			if (e.RowIndex == -1 || e.RowIndex >= data.Rules.Count)
				return;
			if (e.ColumnIndex == 0)
				data.Rules[e.RowIndex].FromPart = GetCellValue(uiGrid, e.RowIndex, 0);
			else
				data.Rules[e.RowIndex].ToPart =  GetCellValue(uiGrid, e.RowIndex, 1);
			data.SaveAll();
		}

		private void uiGrid_UserAddedRow(object sender, DataGridViewRowEventArgs e)
		{
			// Keeps data.Rules the same length as the grid when the user starts typing in the
			// new-entry row.
			data.Rules.Add(new TextConverterRule());
		}

		private void uiRegexs_TextChanged(object sender, EventArgs e)
		{
			data.Regexs = uiRegexs.Text;
			// Pink marks an invalid regex set. The text is still stored and saved on every change.
			this.uiRegexs.BackColor = data.RegexsValid ? Color.White : Color.LightPink;
			data.SaveAll();
		}

		private void LoadGrid(DataGridView grid, List<TextConverterRule> list)
		{
			loadingGrid = true;
			grid.Rows.Clear();
			foreach (var item in list)
			{
				var index = grid.Rows.Add();
				SetCellValue(grid, index, 0, item.FromPart.Trim());
				// Tooltips show the code units in hex so that invisible or look-alike characters
				// can be told apart.
				grid.Rows[index].Cells[0].ToolTipText = ConvertToHex(item.FromPart.Trim());
				SetCellValue(grid, index, 1, item.ToPart);
				grid.Rows[index].Cells[1].ToolTipText = ConvertToHex(item.ToPart.Trim());
			}
			loadingGrid = false;
		}
		/// <summary>
		/// Each UTF-16 unit becomes a space and four lowercase hex digits, e.g. "Ab" gives " 0041
		/// 0062". A surrogate pair shows as two units.
		/// </summary>
		private string ConvertToHex(string text)
		{
			var s = "";
			foreach (var ch in text)
			{
				s += $" {(int)ch:x4}";
			}

			return s;
		}
		private static string GetCellValue(DataGridView grid, int row, int col)
		{
			var cell = grid.Rows[row].Cells[col];
			if (cell.Value == null)
				return "";
			// Strips the leading space that SetCellValue adds. A null value reads as "".
			return ((string)cell.Value).TrimStart();
		}

		/// <summary>
		/// Returns 0 for anything that is not exactly four hex digits. Trimming every hex digit
		/// from both ends leaves a remainder only if some other character is present: for "12G4",
		/// trimming stops at G and leaves "G", which is rejected. Valid "00e9" is upper-cased to
		/// "00E9" and parses to 0xE9. "0000" also yields 0, so the caller ignores it.
		/// </summary>
		private static char HexValue(string val)
		{
			val = val.Trim();
			if (val.Length != 4)
				return (char)0;
			val = val.ToUpper();
			if (val.Trim("0123456789ABCDEF".ToCharArray()).Length != 0)
				return (char)0;

			var hexval = int.Parse(val , System.Globalization.NumberStyles.HexNumber);
			return (char)hexval;
		}
		private static void SetCellValue(DataGridView grid, int row, int col, string value)
		{
			var cell = grid.Rows[row].Cells[col];
			// Each stored value gets exactly one leading space regardless of the input's own
			// padding.
			cell.Value = " " + value.Trim();
		}

		/// <summary>
		/// Yields every row by index, including any new-entry row, so LINQ can be used on the grid.
		/// </summary>
		private static IEnumerable<DataGridViewRow> Rows(DataGridView grid)
		{
			for (var row = 0; row < grid.Rows.Count; row++)
				yield return grid.Rows[row];
		}
	}
}
