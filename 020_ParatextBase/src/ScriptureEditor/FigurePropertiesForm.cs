using System.Windows.Forms;
using NetLoc;
using Paratext.Data;
using SIL.Scripture;

namespace Paratext.Base.ScriptureEditor
{
	/// <summary>
	/// Edits the content of a figure (\fig ...\fig*): its caption and attributes (src, size, ref), as USFM text.
	/// </summary>
	public class FigurePropertiesForm : Form
	{
		private readonly TextBox figureBox = new TextBox { Dock = DockStyle.Top };

		public FigurePropertiesForm(ScrText scrText)
		{
			Text = Localizer.Str("FigurePropertiesForm_1", "Figure Properties");
			var ok = new Button { Text = Localizer.Str("FigurePropertiesForm_2", "OK"), DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
			var cancel = new Button { Text = Localizer.Str("FigurePropertiesForm_3", "Cancel"), DialogResult = DialogResult.Cancel, Dock = DockStyle.Bottom };
			Controls.Add(figureBox);
			Controls.Add(ok);
			Controls.Add(cancel);
			AcceptButton = ok;
			CancelButton = cancel;
			ClientSize = new System.Drawing.Size(400, 80);
		}

		/// <summary>Shows the figure data; a new figure gets the reference of the verse.</summary>
		public bool LoadData(string figureData, VerseRef reference)
		{
			figureBox.Text = string.IsNullOrEmpty(figureData)
				? "|src=\"\" size=\"col\" ref=\"" + reference.Chapter + ":" + reference.Verse + "\""
				: figureData;
			return true;
		}

		public string SaveData()
		{
			return figureBox.Text.Trim();
		}

		/// <summary>Asks for the data of a new figure at the reference; null when cancelled.</summary>
		public static string CreateFigureData(ScrText scrText, VerseRef reference)
		{
			using (var form = new FigurePropertiesForm(scrText))
			{
				if (!form.LoadData(null, reference) || form.ShowDialog() != DialogResult.OK)
					return null;
				return form.SaveData();
			}
		}
	}
}
