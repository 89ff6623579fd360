using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Paratext.Base
{
	/// <summary>
	/// A header strip over a view with one column per title: the titles share the width equally,
	/// each drawn centred in its column.
	/// </summary>
	public class ColumnHeader : Control
	{
		private List<string> headerTitles = new List<string>();

		public ColumnHeader()
		{
			SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint |
				ControlStyles.AllPaintingInWmPaint, true);
		}

		/// <summary>The column titles, left to right; setting them sizes the header to the font and redraws it.</summary>
		public IEnumerable<string> HeaderTitles
		{
			get { return headerTitles; }
			set
			{
				headerTitles = value?.ToList() ?? new List<string>();
				Height = headerTitles.Count == 0 ? MinimumSize.Height : Font.Height + 6;
				Invalidate();
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			if (headerTitles.Count == 0)
				return;
			int width = ClientSize.Width / headerTitles.Count;
			for (int i = 0; i < headerTitles.Count; i++)
			{
				Rectangle bounds = new Rectangle(i * width, 0, width, ClientSize.Height);
				TextRenderer.DrawText(e.Graphics, headerTitles[i], Font, bounds, ForeColor,
					TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
			}
		}
	}
}
