using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace PtxUtils.UI
{
	public class SafeDataGridView : DataGridView
	{
		protected override void OnPaint(PaintEventArgs e)
		{
			try
			{
				// ArgumentOutOfRangeException and GDI+ errors (found by the message text) end this
				// paint pass silently or with a trace warning. Any other exception is rethrown
				// with its stack.
				base.OnPaint(e);
			}
			catch (ArgumentOutOfRangeException)
			{
				// Do nothing.
			}
			catch (Exception ex)
			{
				if (ex.Message.Contains("GDI+"))
					Trace.TraceWarning($"DataGridView produced and ignored GDI+ error : {ex.Message} {ex}");
				else
					throw;
			}
		}

		protected override bool ProcessDialogKey(Keys keyData)
		{
			// Ctrl+Tab and Ctrl+Shift+Tab are not processed by the grid.
			var ctrlBackspace = Keys.LButton | Keys.Back | Keys.Control;
			// Keys.LButton (1) | Keys.Back (8) is Keys.Tab (9). Returning false without the base
			// call keeps the grid from acting on these keys.
			var ctrlShiftBackspace = Keys.LButton | Keys.Back | Keys.Shift | Keys.Control;
			if (keyData == ctrlBackspace || keyData == ctrlShiftBackspace)
				return false;

			return base.ProcessDialogKey(keyData);
		}

		/// <summary>
		/// Ignores mouse-leave events for header cells (column or row index of -1).
		/// </summary>
		protected override void OnCellMouseLeave(DataGridViewCellEventArgs e)
		{
			if (e.ColumnIndex == -1 || e.RowIndex == -1)
				return;
			base.OnCellMouseLeave(e);
		}

		/// <summary>
		/// Ignores cell-leave events for header cells (column or row index of -1).
		/// </summary>
		protected override void OnCellLeave(DataGridViewCellEventArgs e)
		{
			if (e.ColumnIndex == -1 || e.RowIndex == -1)
				return;
			base.OnCellLeave(e);
		}
	}
}
