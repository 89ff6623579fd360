using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;

namespace PtxUtils.UI
{
	/// <summary>
	/// A combo box that draws a line in its list above the items added with <see cref="AddStringWithSeparator"/>,
	/// to set groups of items apart.
	/// </summary>
	public class SeparatorComboBox : ComboBox
	{
		/// <summary>The items that have a line above them (the very objects added, so an equal string added later
		/// without a line gets none).</summary>
		private readonly List<object> separatedItems = new List<object>();

		public SeparatorComboBox()
		{
			DrawMode = DrawMode.OwnerDrawVariable;
		}

		/// <summary>When true each item is as high as its text needs; otherwise all are ItemHeight high.</summary>
		public bool AutoAdjustItemHeight { get; set; }

		public Color SeparatorColor { get; set; } = Color.Black;

		/// <summary>Space above and below the line, in pixels.</summary>
		public int SeparatorMargin { get; set; } = 1;

		public DashStyle SeparatorStyle { get; set; } = DashStyle.Solid;

		public int SeparatorWidth { get; set; } = 1;

		public void AddString(string text)
		{
			Items.Add(text);
		}

		public void AddStringWithSeparator(string text)
		{
			separatedItems.RemoveAll(item => !Items.Cast<object>().Any(i => ReferenceEquals(i, item)));
			Items.Add(text);
			separatedItems.Add(text);
		}

		private bool HasSeparator(int index)
		{
			return index > 0 && index < Items.Count && separatedItems.Any(item => ReferenceEquals(item, Items[index]));
		}

		private int SeparatorHeight => SeparatorWidth + 2 * SeparatorMargin;

		protected override void OnMeasureItem(MeasureItemEventArgs e)
		{
			base.OnMeasureItem(e);
			if (e.Index < 0)
				return;
			if (AutoAdjustItemHeight)
				e.ItemHeight = TextRenderer.MeasureText(GetItemText(Items[e.Index]), Font).Height;
			if (HasSeparator(e.Index))
				e.ItemHeight += SeparatorHeight;
		}

		protected override void OnDrawItem(DrawItemEventArgs e)
		{
			e.DrawBackground();
			if (e.Index < 0)
				return;
			Rectangle bounds = e.Bounds;
			// The line is drawn in the dropped-down list only, not in the box showing the chosen item.
			if (HasSeparator(e.Index) && (e.State & DrawItemState.ComboBoxEdit) == 0)
			{
				int y = bounds.Top + SeparatorMargin + SeparatorWidth / 2;
				using (var pen = new Pen(SeparatorColor, SeparatorWidth) { DashStyle = SeparatorStyle })
					e.Graphics.DrawLine(pen, bounds.Left, y, bounds.Right, y);
				bounds = new Rectangle(bounds.Left, bounds.Top + SeparatorHeight, bounds.Width, bounds.Height - SeparatorHeight);
			}
			TextRenderer.DrawText(e.Graphics, GetItemText(Items[e.Index]), e.Font, bounds, e.ForeColor,
				TextFormatFlags.Left | TextFormatFlags.VerticalCenter);
			e.DrawFocusRectangle();
			base.OnDrawItem(e);
		}
	}
}
