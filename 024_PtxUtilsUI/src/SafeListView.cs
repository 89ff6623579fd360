/*
 * ListView whose painting swallows IndexOutOfRangeException from the base paint.
 */
using System;
using System.Windows.Forms;

namespace PtxUtils.UI
{
	public class SafeListView : ListView
	{
		protected override void OnPaint(PaintEventArgs e)
		{
			try
			{
				base.OnPaint(e);
			}
			catch (IndexOutOfRangeException)
			{
			}
		}
	}
}
