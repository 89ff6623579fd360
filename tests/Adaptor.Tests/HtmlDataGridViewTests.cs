/*
 * Hosts the HTML-backed grid in a shown form and waits for its page to load. It then checks that
 * cell values appear as input elements of the embedded browser, and that an edit reported by the
 * page updates both the grid cell and the CellTextChanged handler.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Gecko;
using Gecko.DOM;
using NUnit.Framework;
using quavitra;

namespace Adaptor.Tests
{
	[TestFixture]
	public class HtmlDataGridViewTests
	{
		[Test]
		public void GridShowsItsRowsAsCellsAndTakesAnEditedCell()
		{
			using (var form = new Form())
			{
				// The settings the grid supports, as the book names grid sets them.
				var grid = new HtmlDataGridView
				{
					Dock = DockStyle.Fill, AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells,
					ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize,
					EditMode = DataGridViewEditMode.EditOnEnter, RowTemplate = new DataGridViewRow { Height = 24 }
				};
				grid.Columns.AddRange(new DataGridViewColumn { HeaderText = "Book", ReadOnly = true }, new DataGridViewColumn { HeaderText = "Abbreviation" });
				int row = grid.Rows.Add();
				grid.Rows[row].Cells[0].Value = "GEN - Genesis";
				grid.Rows[row].Cells[1].Value = "Gen";
				string changed = null;
				// The handler records column, row and text, so the expected string "1,0:Gn" pins
				// the edit to column 1, row 0.
				grid.CellTextChanged += (cell, col, r) => changed = col + "," + r + ":" + cell.Text;
				form.Controls.Add(grid);
				form.Show();
				// The page loads asynchronously, so the loop pumps messages and idle events at
				// most 100 times before the assertion gives up.
				for (int i = 0; i < 100 && !grid.ControlReady; i++)
				{
					Application.DoEvents();
					Application.RaiseIdle(EventArgs.Empty);
				}
				Assert.That(grid.ControlReady, Is.True, "the grid's page did not load");

				var browser = (GeckoWebBrowser)((IHtmlEditorAdaptor)grid.Controls.OfType<HtmlEditorAdaptor>().Single()).Control;
				// Element ids name the column and then the row: "id-1-0" is the Abbreviation cell
				// of the first row, which holds "Gen".
				var abbreviation = (GeckoInputElement)browser.Document.GetElementById("id-1-0");
				Assert.That(abbreviation.Value, Is.EqualTo("Gen"));
				Assert.That(grid.ColumnWidths.Length, Is.EqualTo(2));

				// The page reports an edit by the navigation its cells' script makes.
				abbreviation.Value = "Gn";
				// The query "1&0" gives the column and then the row, the same order as the element
				// id.
				browser.Navigate("file:///textchanged.php?1&0");
				Assert.That(changed, Is.EqualTo("1,0:Gn"));
				Assert.That(grid.Rows[0].Cells[1].Value, Is.EqualTo("Gn"));
			}
		}
	}
}
