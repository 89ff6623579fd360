/*
 * Wraps a ScrTag as a read-only row for the marker dropdown, copying its marker, localized name,
 * color and font once at construction so the grid reads plain fields.
 */
using System.Drawing;
using Paratext.Data;

namespace Paratext.Base.ScriptureEditor
{
	public sealed class MarkerItem
	{
		public readonly ScrTag Tag;
		public readonly string Marker;
		public readonly string Name;
		public readonly bool Basic;
		public readonly Color ForeColor;
		public readonly Font Font;
		public MarkerItem(ScrTag tag)
		{
			Marker = tag.Marker;
			Name = tag.LocalizedName;
			Basic = tag.Description.Contains("(basic)");
			ForeColor = tag.Color.ToColor();
			// Font stays null when FontSize is not positive, and the dropdown then keeps the
			// grid's default font.
			if (tag.FontSize > 0)
				Font = new Font(tag.Fontname, tag.FontSize,
					(tag.Bold ? FontStyle.Bold : FontStyle.Regular)
					| (tag.Italic ? FontStyle.Italic : FontStyle.Regular)
					| (tag.Underline ? FontStyle.Underline : FontStyle.Regular));
			Tag = tag;
		}
	}
}
