/*
 * Builds the whole printout text once in the constructor, with each item's project name followed
 * by one line per verse from firstRef to lastRef, then previews or prints it page by page.
 * BeginPrint resets the remaining text so every preview or print run starts from the top, and
 * PrintPage draws as much as fits and keeps the rest for the next page.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using NetLoc;
using Paratext.Base.TextCollection;
using SIL.Scripture;

namespace Paratext.TextRangePrint
{
	/// <summary>
	/// Previews and prints the verses firstRef..lastRef of each text, one text under the other (name, then its verses)
	/// </summary>
	public class TextRangePrintForm : Form
	{
		private readonly PrintDocument document = new PrintDocument();
		/// <summary>
		/// The part of Content not yet drawn in the current print run.
		/// </summary>
		private string remaining;

		public TextRangePrintForm(List<TextCollectionItem> items, VerseRef firstRef, VerseRef lastRef)
		{
			Text = Localizer.Str("TextRangePrintForm_1", "Print");
			ClientSize = new Size(600, 700);
			Content = string.Join(Environment.NewLine + Environment.NewLine,
				items.Select(item => item.ScrText.Name + Environment.NewLine + RangeText(item, firstRef, lastRef)));
			// Reset for every run, because the preview and the printer each print the same
			// document.
			document.BeginPrint += (s, e) => remaining = Content;
			document.PrintPage += PrintPage;

			var printButton = new Button { Text = Localizer.Str("TextRangePrintForm_2", "Print..."), Dock = DockStyle.Bottom };
			printButton.Click += (s, e) =>
			{
				using (var dialog = new PrintDialog { Document = document, UseEXDialog = true })
					if (dialog.ShowDialog(this) == DialogResult.OK)
						document.Print();
			};
			Controls.Add(new PrintPreviewControl { Document = document, Dock = DockStyle.Fill });
			Controls.Add(printButton);
		}

		/// <summary>The text printed</summary>
		public string Content { get; }

		private static string RangeText(TextCollectionItem item, VerseRef firstRef, VerseRef lastRef)
		{
			var text = new StringBuilder();
			// The walk runs in firstRef's versification; only a copy is converted to the item's
			// versification to read the text.
			VerseRef vref = firstRef;
			do
			{
				VerseRef inText = vref;
				inText.ChangeVersification(item.ScrText.Settings.Versification);
				text.AppendLine(inText.Verse + " " + item.ScrText.Parser.GetVerseTextSafe(inText));
			}
			while (vref.CompareTo(lastRef) < 0 && vref.NextVerse());
			return text.ToString().TrimEnd();
		}

		private void PrintPage(object sender, PrintPageEventArgs e)
		{
			using (var font = new Font(FontFamily.GenericSerif, 11))
			{
				// Finds how many characters fit in the margin box with this font.
				e.Graphics.MeasureString(remaining, font, e.MarginBounds.Size, StringFormat.GenericTypographic,
					out int charsFitted, out int _);
				e.Graphics.DrawString(remaining.Substring(0, charsFitted), font, Brushes.Black, e.MarginBounds,
					StringFormat.GenericTypographic);
				remaining = remaining.Substring(charsFitted);
			}
			// Asks for another page while any text is left.
			e.HasMorePages = remaining.Length > 0;
		}
	}
}
