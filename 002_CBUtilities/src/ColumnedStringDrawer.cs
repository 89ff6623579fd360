using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace CBUtilities
{
	/// <summary>
	/// Draws strings in columns whose widths fit the widest of the sample strings given for each, left or right
	/// justified within the column.
	/// </summary>
	public class ColumnedStringDrawer
	{
		public enum Justification { Left, Right }

		private readonly List<Font> fonts = new List<Font>();
		private readonly List<Justification> justifications = new List<Justification>();
		private readonly List<float> widths = new List<float>();

		public void AddColumn(Graphics graphics, Font font, Justification justification, params string[] samples)
		{
			fonts.Add(font);
			justifications.Add(justification);
			widths.Add(samples.Select(s => graphics.MeasureString(s, font).Width).DefaultIfEmpty(0).Max());
		}

		/// <summary>
		/// The width of all the columns.
		/// </summary>
		public float Width
		{
			get { return widths.Sum(); }
		}

		public void Draw(Graphics graphics, int x, int y, Color color, params string[] strings)
		{
			float left = x;
			using (var brush = new SolidBrush(color))
			{
				for (int i = 0; i < strings.Length && i < widths.Count; i++)
				{
					float offset = justifications[i] == Justification.Right ? widths[i] - graphics.MeasureString(strings[i], fonts[i]).Width : 0;
					graphics.DrawString(strings[i], fonts[i], brush, left + offset, y);
					left += widths[i];
				}
			}
		}
	}
}
