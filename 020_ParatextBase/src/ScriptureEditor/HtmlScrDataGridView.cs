/*
 * A grid whose cells get auto-replace and then the project's auto-correct as their text changes.
 * The project comes from the cell's column, or from a default when the column has no mapping.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using quavitra;
using Paratext.Data;
using Paratext.Data.AutoReplace;
using Paratext.FormattedEditor;
using SIL.Scripture;

namespace Paratext.Base.ScriptureEditor
{
	public class HtmlScrDataGridView : HtmlDataGridView
	{
		private ScrText _defaultScrText;
		private Dictionary<int, ScrText> _columnToScrText = new Dictionary<int, ScrText>();

		public void SetDefaultScrText(ScrText scrText)
		{
			_defaultScrText = scrText;
		}

		public void SetColumnScrText(int col, ScrText scrText)
		{
			_columnToScrText[col] = scrText;
		}

		protected override void OnCellTextChanged(IHtmlDataGridCellState cell, int col, int row)
		{
			var scrText = _defaultScrText;
			if (_columnToScrText.ContainsKey(col))
				scrText = _columnToScrText[col];
			if (scrText != null)
			{
				string newText;
				int newSelection;
				// Auto-correct runs only when auto-replace makes no change. When either one
				// changes the text, the caret goes to the returned position with nothing selected.
				if (AutoReplaceAdapter.Adapter.AutoReplace(cell.Text, cell.SelectionStart, out newText, out newSelection) ||
					scrText.AutoCorrect.AutoCorrect(cell.Text, cell.SelectionStart, out newText, out newSelection))
				{
					cell.Text = newText;
					cell.SelectionStart = newSelection;
					cell.SelectionLength = 0;
				}
			}

			base.OnCellTextChanged(cell, col, row);
		}
	}
}
