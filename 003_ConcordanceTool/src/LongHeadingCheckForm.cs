/*
 * A dialog listing, in topic order, the titles of the concordance topics whose measured width in
 * the chapter font exceeds the column width. LongHeadingsPresent tells the caller whether any were
 * found.
 */
using System.Linq;
using System.Windows.Forms;
using CBUtilities;
using ConcordanceTool.Data;
using NetLoc;

namespace ConcordanceTool
{
	/// <summary>
	/// Lists the headings too wide for the concordance's column in its printed font, so they can be shortened.
	/// </summary>
	public class LongHeadingCheckForm : Form
	{
		private readonly ListBox uiHeadings = new ListBox { Dock = DockStyle.Fill };

		public LongHeadingCheckForm(Concordance conc, TextSource textSource)
		{
			Text = Localizer.Str("LongHeadingCheckForm_Title", "Headings wider than the column");
			Width = 400;
			Height = 300;
			var measurer = new UniscribeMeasurer();
			// Only strictly wider titles are listed; a title exactly as wide as the column is not.
			uiHeadings.Items.AddRange(conc.Topics.Where(t => measurer.MeasureString(t.Title, conc.Format.ChapterFont) > conc.Format.ColumnWidth)
				.OrderBy(t => t, new TopicComparer(conc)).Select(t => t.Title).ToArray());
			var ok = new Button { Dock = DockStyle.Bottom, Text = Localizer.Str("LongHeadingCheckForm_OK", "OK"), DialogResult = DialogResult.OK };
			Controls.Add(uiHeadings);
			Controls.Add(ok);
			AcceptButton = ok;
		}

		public bool LongHeadingsPresent
		{
			get { return uiHeadings.Items.Count > 0; }
		}
	}
}
