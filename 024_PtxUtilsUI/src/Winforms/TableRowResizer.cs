/*
 * Keeps a TableLayoutPanel row at a control's preferred height: Register attaches only when the
 * control's direct parent is such a table, and every Resize of the control rewrites that row's
 * style to an absolute height. When no row uses percent sizing, the table itself is also resized
 * to the sum of its row heights.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace PtxUtils.UI.Winforms
{
	public class TableRowResizer
	{
		private readonly Control control;
		private readonly TableLayoutPanel table;
		private int rowIndex;
		private bool resizeTableToo;

		private TableRowResizer(Control control)
		{
			this.control = control;
			table = control.Parent as TableLayoutPanel;
		}

		private void Setup()
		{
			control.Resize += control_Resize;
			control.Disposed += control_Disposed;
			// The row index is read once here and reused on every later resize.
			rowIndex = table.GetRow(control);
			resizeTableToo = true;
			for (int i = 0; i < table.RowCount; i++)
			{
				if (table.RowStyles[i].SizeType == SizeType.Percent)
				{
					resizeTableToo = false;
					break;
				}
			}

			// Applies the sizing right away instead of waiting for the first resize.
			control_Resize(control, new EventArgs());
		}

		public static void Register(Control control)
		{
			var resizer = new TableRowResizer(control);
			if (resizer.table != null)
				resizer.Setup();
		}

		private void control_Disposed(object sender, EventArgs e)
		{
			control.Resize -= control_Resize;
			control.Disposed -= control_Disposed;
		}

		private void control_Resize(object sender, EventArgs e)
		{
			table.RowStyles[rowIndex] = new RowStyle(SizeType.Absolute, control.GetPreferredSize(new Size(0, 0)).Height);
			if (resizeTableToo)
			{
				var height = table.GetRowHeights().Sum();
				// When the sum already equals the current height, assigning it alone would leave
				// Size unchanged, so the height is first bumped by one.
				if (height == table.Height)
				{
					// Needed to force reconsideration
					table.Size = new Size(table.Width, height + 1);
				}
				table.Size = new Size(table.Width, height);
			}
		}
	}
}
