using System.Drawing;

namespace quavitra
{
	/// <summary>The text and selection of a cell of an HtmlDataGridView.</summary>
	public interface IHtmlDataGridCellState
	{
		string Text { get; set; }
		int SelectionStart { get; set; }
		int SelectionLength { get; set; }
	}

	/// <summary>The colours of a cell of an HtmlDataGridView.</summary>
	public interface ICellStyle
	{
		Color Color { get; set; }
		Color BackgroundColor { get; set; }
	}
}
