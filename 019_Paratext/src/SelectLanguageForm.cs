using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using NetLoc;

namespace Paratext
{
	/// <summary>
	/// Asked at the first start: the language of the user interface, from the languages in the LocData
	/// folder. The given language is chosen at first, English when there is no file for it.
	/// </summary>
	internal sealed class SelectLanguageForm : Form
	{
		private readonly ListBox uiLanguages;

		public SelectLanguageForm(string languageId)
		{
			Label message = new Label
			{
				Text = Localizer.Str("Choose the language of the Paratext user interface:"),
				Location = new Point(12, 12),
				Size = new Size(300, 20)
			};
			uiLanguages = new ListBox
			{
				Location = new Point(12, 36),
				Size = new Size(300, 200),
				DisplayMember = nameof(LocLanguage.CombinedName)
			};
			LocLanguage[] languages = (ParatextLocalizer.DefaultInternal?.Languages ?? Enumerable.Empty<LocLanguage>())
				.OrderBy(l => l.CombinedName).ToArray();
			uiLanguages.Items.AddRange(languages);
			uiLanguages.SelectedItem = languages.FirstOrDefault(l => l.Id == languageId) ?? languages.FirstOrDefault(l => l.Id == "en");
			Button okButton = new Button
			{
				Text = Localizer.Str("OK"),
				DialogResult = DialogResult.OK,
				Location = new Point(156, 248)
			};
			Button cancelButton = new Button
			{
				Text = Localizer.Str("Cancel"),
				DialogResult = DialogResult.Cancel,
				Location = new Point(237, 248)
			};
			uiLanguages.SelectedIndexChanged += (s, e) => okButton.Enabled = uiLanguages.SelectedItem != null;
			okButton.Enabled = uiLanguages.SelectedItem != null;
			Controls.AddRange(new Control[] { message, uiLanguages, okButton, cancelButton });
			AcceptButton = okButton;
			CancelButton = cancelButton;
			ClientSize = new Size(324, 283);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			StartPosition = FormStartPosition.CenterScreen;
			Text = Localizer.Str("Select language");
		}

		/// <summary>Id of the chosen language (e.g. "en")</summary>
		public string LanguageId => ((LocLanguage)uiLanguages.SelectedItem)?.Id;
	}
}
