/*
 * Dialog with one text box for the punctuation filter, shown in the project's font and writing
 * direction so that typed characters look as they do in the text. The caller sets and reads
 * PunctuationFilter around showing the dialog.
 */
using System.Drawing;
using System.Windows.Forms;
using NetLoc;
using Paratext.Data;

namespace Paratext.Checklists
{
	/// <summary>Settings of the punctuation checklist: the punctuation characters looked for (none: all), in the project's font</summary>
	public class PunctuationSettingsForm : Form
	{
		private readonly TextBox txtFilter = new TextBox { Width = 300 };

		public PunctuationSettingsForm(ScrText scrText)
		{
			Text = string.Format(Localizer.Str("PunctuationSettingsForm_1", "Punctuation Settings ({0})"), scrText.Name);
			txtFilter.Font = new Font(scrText.Language.FontName, 12);
			txtFilter.RightToLeft = scrText.RightToLeft ? RightToLeft.Yes : RightToLeft.No;
			ChecklistDialogLayout.Build(this,
				new Label { AutoSize = true, Text = Localizer.Str("PunctuationSettingsForm_2", "Punctuation to look for (empty: all punctuation):") }, txtFilter);
		}

		public string PunctuationFilter
		{
			get { return txtFilter.Text; }
			// Null is stored as empty, which means all punctuation.
			set { txtFilter.Text = value ?? ""; }
		}
	}
}
