/*
 * A dialog with a font-name combo and a size spinner, filled from the concordance's display format
 * and copied back to it when OK is clicked.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using CBUtilities;
using ConcordanceTool.Data;
using NetLoc;

namespace ConcordanceTool
{
	/// <summary>
	/// The display options of a concordance: the font and size its quotations are shown in on screen.
	/// </summary>
	public class OptionsForm : Form
	{
		public OptionsForm(Concordance conc, TextSource textSource)
		{
			Text = Localizer.Str("OptionsForm_Title", "Display options");
			Width = 320;
			Height = 150;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			// The combo is editable, so a name not in the installed font list can be typed, and it
			// is stored as typed.
			var fontName = new ComboBox { Dock = DockStyle.Top, Text = conc.Format.DisplayFontName };
			fontName.Items.AddRange(FontFamily.Families.Select(f => f.Name).ToArray());
			// A stored size outside 4 to 72 makes the Value assignment throw.
			var fontSize = new NumericUpDown { Dock = DockStyle.Top, Minimum = 4, Maximum = 72, DecimalPlaces = 1,
				Value = (decimal)conc.Format.DisplayFontSize };
			var ok = new Button { Dock = DockStyle.Bottom, Text = Localizer.Str("OptionsForm_OK", "OK"), DialogResult = DialogResult.OK };
			ok.Click += (s, e) =>
			{
				conc.Format.DisplayFontName = fontName.Text;
				conc.Format.DisplayFontSize = (float)fontSize.Value;
			};
			Controls.Add(fontSize);
			Controls.Add(fontName);
			Controls.Add(ok);
			AcceptButton = ok;
		}
	}
}
