using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace CBUtilities
{
	/// <summary>
	/// A rich text box whose formatted text (font, colour and back colour of each character, as set through its
	/// selection) is drawn by the owner into any Graphics, wrapped to a width: all of it, a range, or the lines
	/// around one character. Positions are looked up in the same layout.
	/// </summary>
	public class RichTextBoxEx : RichTextBox
	{
		// Lines drawn before and after the line holding the character of DrawContextLines.
		private const int contextLines = 1;

		private class Piece
		{
			public int Start;
			public string Text;
			public Font Font;
			public Color Color, BackColor;
			public RectangleF Bounds;
			public int Line;
		}

		[DllImport("user32.dll", EntryPoint = "HideCaret")]
		private static extern bool NativeHideCaret(IntPtr hWnd);

		// Measures and draws the spaces that end each word's piece, so pieces stand where the text's characters are.
		private static readonly StringFormat format = new StringFormat(StringFormat.GenericTypographic)
		{
			FormatFlags = StringFormat.GenericTypographic.FormatFlags | StringFormatFlags.MeasureTrailingSpaces
		};

		// The back colour of each character as set through the selection (none: the box's BackColor). Kept here, since
		// Mono's box gives its whole text the last back colour set on any range.
		private Color[] backColors = new Color[0];
		private List<Piece> pieces = new List<Piece>();
		private List<float> lineTops = new List<float>();
		private float height;

		public override string Text
		{
			get { return base.Text; }
			set
			{
				base.Text = value;
				backColors = new Color[0];
			}
		}

		/// <summary>
		/// The back colour of the selected characters, as Draw shades them.
		/// </summary>
		public new Color SelectionBackColor
		{
			get { return base.SelectionBackColor; }
			set
			{
				base.SelectionBackColor = value;
				if (backColors.Length < TextLength)
					Array.Resize(ref backColors, TextLength);
				for (int i = SelectionStart; i < SelectionStart + SelectionLength; i++)
					backColors[i] = value;
			}
		}

		/// <summary>
		/// Hides the caret of the box, for text that is shown to be read (Windows draws it; elsewhere there is none to hide).
		/// </summary>
		public void HideCaret()
		{
			if (PtxUtils.Platform.IsWindows)
				NativeHideCaret(Handle);
		}

		/// <summary>
		/// Draws characters start to end (-1: the end of the text) wrapped in the bounds.
		/// </summary>
		public void Draw(int start, int end, Graphics graphics, Rectangle bounds)
		{
			Layout(graphics, bounds.Width, start, end < 0 ? TextLength : end);
			DrawPieces(graphics, bounds, 0, lineTops.Count - 1);
		}

		public void DrawAllLines(Graphics graphics, Rectangle bounds)
		{
			Draw(0, -1, graphics, bounds);
		}

		public void DrawContextLines(int charIndex, Graphics graphics, Rectangle bounds)
		{
			Layout(graphics, bounds.Width, 0, TextLength);
			int line = LineOf(charIndex);
			DrawPieces(graphics, bounds, line - contextLines, line + contextLines);
		}

		public int MeasureAllLines(Graphics graphics, int width)
		{
			Layout(graphics, width, 0, TextLength);
			return (int)System.Math.Ceiling(height);
		}

		public int MeasureContextLines(int charIndex, Graphics graphics, int width)
		{
			Layout(graphics, width, 0, TextLength);
			int line = LineOf(charIndex);
			int first = System.Math.Max(0, line - contextLines), last = System.Math.Min(lineTops.Count - 1, line + contextLines);
			return (int)System.Math.Ceiling(LineBottom(last) - lineTops[first]);
		}

		/// <summary>
		/// The character at a point of the text: as the box draws it in its window, else as Draw lays it out at the box's width.
		/// </summary>
		public override int GetCharIndexFromPosition(Point pt)
		{
			// A box placed in a window draws its text itself: its own layout finds the character there. It gives the
			// nearest place between two characters; where that lies after the point, the character is the one before.
			if (Parent != null)
			{
				int index = base.GetCharIndexFromPosition(pt);
				Point place = GetPositionFromCharIndex(index);
				return index > 0 && (place.X > pt.X || place.Y > pt.Y) ? index - 1 : index;
			}
			// The screen's Graphics: creating the box's window here (a box only drawn into others has none) would lose
			// the formats set through its selection.
			using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
			{
				// Laid out anew: the text may have changed since it was last drawn or measured.
				Layout(g, Width, 0, TextLength);
				Piece piece = pieces.FirstOrDefault(p => p.Bounds.Contains(pt));
				if (piece == null)
					return pieces.Count == 0 ? 0 : pieces.Last().Start + pieces.Last().Text.Length - 1;
				for (int i = 1; i <= piece.Text.Length; i++)
					if (piece.Bounds.Left + Measure(g, piece.Text.Substring(0, i), piece.Font) > pt.X)
						return piece.Start + i - 1;
				return piece.Start + piece.Text.Length - 1;
			}
		}

		private void DrawPieces(Graphics graphics, Rectangle bounds, int firstLine, int lastLine)
		{
			firstLine = System.Math.Max(0, firstLine);
			if (firstLine >= lineTops.Count)
				return;
			float top = lineTops[firstLine];
			foreach (Piece piece in pieces.Where(p => p.Line >= firstLine && p.Line <= lastLine))
			{
				RectangleF r = piece.Bounds;
				r.Offset(bounds.X, bounds.Y - top);
				if (piece.BackColor != BackColor && !piece.BackColor.IsEmpty)
					using (var back = new SolidBrush(piece.BackColor))
						graphics.FillRectangle(back, r);
				using (var brush = new SolidBrush(piece.Color))
					graphics.DrawString(piece.Text, piece.Font, brush, r.Location, format);
			}
		}

		private int LineOf(int charIndex)
		{
			Piece piece = pieces.LastOrDefault(p => p.Start <= charIndex);
			return piece?.Line ?? 0;
		}

		private float LineBottom(int line)
		{
			return line + 1 < lineTops.Count ? lineTops[line + 1] : height;
		}

		private static float Measure(Graphics g, string text, Font font)
		{
			return g.MeasureString(text, font, PointF.Empty, format).Width;
		}

		/// <summary>
		/// Splits characters start to end into runs of one format and places them word by word on lines of the width.
		/// </summary>
		private void Layout(Graphics graphics, int width, int start, int end)
		{
			int selStart = SelectionStart, selLength = SelectionLength;
			var runs = new List<Piece>();
			for (int i = start; i < end; i++)
			{
				Select(i, 1);
				Font font = SelectionFont ?? Font;
				Color color = SelectionColor, back = i < backColors.Length && !backColors[i].IsEmpty ? backColors[i] : BackColor;
				Piece last = runs.LastOrDefault();
				bool wordStart = i > start && char.IsWhiteSpace(Text[i - 1]) && !char.IsWhiteSpace(Text[i]);
				if (last != null && !wordStart && last.Font.Equals(font) && last.Color == color && last.BackColor == back)
					last.Text += Text[i];
				else
					runs.Add(new Piece { Start = i, Text = Text[i].ToString(), Font = font, Color = color, BackColor = back });
			}
			Select(selStart, selLength);

			pieces = new List<Piece>();
			lineTops = new List<float> { 0 };
			float x = 0, lineHeight = Font.GetHeight(graphics);
			foreach (Piece run in runs)
			{
				float w = Measure(graphics, run.Text, run.Font);
				bool startsWord = run.Start == start || char.IsWhiteSpace(Text[run.Start - 1]);
				if (x > 0 && startsWord && x + w > width)
				{
					lineTops.Add(lineTops.Last() + lineHeight);
					x = 0;
					lineHeight = Font.GetHeight(graphics);
				}
				lineHeight = System.Math.Max(lineHeight, run.Font.GetHeight(graphics));
				run.Line = lineTops.Count - 1;
				run.Bounds = new RectangleF(x, lineTops.Last(), w, run.Font.GetHeight(graphics));
				pieces.Add(run);
				x += w;
			}
			height = lineTops.Last() + lineHeight;
		}
	}
}
