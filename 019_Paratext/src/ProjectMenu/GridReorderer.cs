using System;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Paratext.ProjectMenu
{
	/// <summary>
	/// Adds a handle column to a grid and raises Reordered as a dragged row passes over other rows.
	/// </summary>
	class GridReorderer
	{
		DataGridView grid;
		DataGridViewImageColumn col;
		int columnIndex;

		/// <summary>
		/// Empty means no drag may start; set only when the press lands on a data row in the handle
		/// column.
		/// </summary>
		Rectangle dragBoxFromMouseDown;
		int rowIndexStartDrag;
		int rowIndexEndDrag;

		public GridReorderer(DataGridView grid, Image icon, int columnIndex)
		{
			this.grid = grid;
			this.columnIndex = columnIndex;
			col = new DataGridViewImageColumn();
			col.AutoSizeMode = DataGridViewAutoSizeColumnMode.DisplayedCells;
			col.ImageLayout = DataGridViewImageCellLayout.Zoom;
			col.DefaultCellStyle = new DataGridViewCellStyle
			{
				Alignment = DataGridViewContentAlignment.MiddleCenter,
				BackColor = System.Drawing.SystemColors.Control,
				NullValue = icon,
			};

			// Insert the column into the grid, at position columnIndex
			grid.Columns.Insert(columnIndex, col);
			// Add the mouse handlers to the grid
			grid.AllowDrop = true;
			grid.MouseDown += grid_MouseDown;
			grid.MouseMove += grid_MouseMove;
			grid.DragOver += grid_DragOver;
		}

		void grid_MouseDown(object sender, MouseEventArgs e)
		{
			DataGridView.HitTestInfo hit = grid.HitTest(e.X, e.Y);
			rowIndexStartDrag = hit.RowIndex;
			// Only allow dragging on cells in the given column
			if (rowIndexStartDrag != -1 && rowIndexStartDrag != grid.NewRowIndex && hit.ColumnIndex == columnIndex)
			{
				Size dragSize = SystemInformation.DragSize;
				// Create a rectangle using the DragSize, with the mouse position being
				// at the center of the rectangle.
				dragBoxFromMouseDown = new Rectangle(new Point(e.X - (dragSize.Width / 2), e.Y - (dragSize.Height / 2)), dragSize);
			}
			else
				// Reset the rectangle if the mouse is not over a row in the drag column.
				dragBoxFromMouseDown = Rectangle.Empty;
		}

		void grid_MouseMove(object sender, MouseEventArgs e)
		{
			if ((e.Button & MouseButtons.Left) == MouseButtons.Left)
			{
				// If the mouse moves outside the rectangle, start the drag.
				if (dragBoxFromMouseDown != Rectangle.Empty && !dragBoxFromMouseDown.Contains(e.X, e.Y))
				{
					Console.WriteLine("Starting dragdrop");
					grid.ClearSelection();
					grid.Rows[rowIndexStartDrag].Selected = true;

					// Begin the drag and drop operation with the dragged row.
					grid.DoDragDrop(grid.Rows[rowIndexStartDrag], DragDropEffects.Move);
				}
			}
		}

		public event ReorderedHandler Reordered;

		void grid_DragOver(object sender, DragEventArgs e)
		{
			if (!e.Data.GetDataPresent(typeof(DataGridViewRow)))
			{
				e.Effect = DragDropEffects.None;
				return;
			}
			e.Effect = DragDropEffects.Move;

			var mouse = grid.PointToClient(new Point(e.X, e.Y));
			rowIndexEndDrag = grid.HitTest(mouse.X, mouse.Y).RowIndex;
			// A drop point outside any row (header or empty area) gives -1 and is ignored.
			if (rowIndexEndDrag == -1)
				return;
			// Dropping onto the new-row placeholder would report an index with no item behind it.
			if (rowIndexEndDrag == grid.NewRowIndex)
				return;
			if (rowIndexStartDrag != rowIndexEndDrag && e.Effect == DragDropEffects.Move)
			{
				Console.WriteLine("From {0} to {1}", rowIndexStartDrag, rowIndexEndDrag);
				if (Reordered != null)
					Reordered(rowIndexStartDrag, rowIndexEndDrag);

				// Update the row values
				for (int i=Math.Min(rowIndexStartDrag, rowIndexEndDrag); i<=Math.Max(rowIndexStartDrag, rowIndexEndDrag); i++)
					for (int j=0; j<grid.ColumnCount; j++)
						grid.UpdateCellValue(j, i);
				
				// Unfortunately, the grid may be replaced, losing our stored indexes, so update before
				// closing the drag-drop event
				rowIndexStartDrag = rowIndexEndDrag;
				// Update the current selection
				grid.ClearSelection();
				grid.Rows[rowIndexStartDrag].Selected = true;
			}
		}
	}
}
