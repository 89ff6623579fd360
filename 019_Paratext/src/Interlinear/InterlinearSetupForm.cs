using System;
using System.Linq;
using System.Windows.Forms;
using NetLoc;
using Paratext.Data;
using Paratext.Data.Interlinear;
using PtxUtils;

namespace Paratext.Interlinear
{
	/// <summary>
	/// Asks how a project is interlinearized: the model text whose glosses are guessed (or none, to type glosses in a
	/// gloss language), whether related languages' lexemes help the guesses, and the project approved glosses are
	/// output to. The choice is kept in the project's interlinear setups.
	/// </summary>
	public partial class InterlinearSetupForm : Form
	{
		private readonly ScrText prjText;
		private readonly InterlinearSetups setups;
		private readonly InterlinearSetupFormMemento memento;
		private InterlinearSetup oldSetup;

		/// <param name="scrText">The project to interlinearize</param>
		/// <param name="activeBookNum">The book being worked on: a model text that has it is offered first</param>
		/// <param name="languageId">The gloss language to start with (that language's setup), if any</param>
		public InterlinearSetupForm(ScrText scrText, int activeBookNum, string languageId = null)
		{
			InitializeComponent();
			ParatextLocalizer.Ctrl(this);
			prjText = scrText;
			Text += " " + scrText.Name;
			setups = new InterlinearSetups(scrText);
			memento = Memento.Get<InterlinearSetupFormMemento>(typeof(InterlinearSetupFormMemento));

			cmbModel.AllowNone = true;
			cmbModel.SetNoneText(Localizer.Str("InterlinearSetupForm_1", "(none: type glosses in)"));
			cmbModel.Load(st => st != scrText && st.Settings.TranslationInfo.Type.IsScripture());
			cmbExport.AllowNone = true;
			cmbExport.Load(st => st != scrText && st.IsEditableText() && st.FileManager.IsWritable);

			if (languageId == null)
				memento.LastUsedLanguages.TryGetValue(scrText.Guid, out languageId);
			oldSetup = languageId != null ? setups.FindByLanguage(languageId) : null;
			if (oldSetup != null)
			{
				cmbModel.ScrTextId = oldSetup.Type == InterlinearType.Dynamic ? oldSetup.MdlScrTextId : null;
				txtLanguage.Text = oldSetup.LanguageId;
				chkRelatedLanguages.Checked = oldSetup.RelatedLanguages;
				cmbExport.ScrTextId = oldSetup.ExportScrTextId;
			}
			else
			{
				txtLanguage.Text = languageId ?? "";
				// The project's own model text, else the first text that has the book
				ScrText model = ScrTextCollection.Find(scrText.Settings.InterlinearModelText, false) ??
					ScrTextCollection.ScrTexts(IncludeProjects.ScriptureOnly).FirstOrDefault(st => st != scrText && st.BookPresent(activeBookNum));
				cmbModel.SelectById(model?.Guid, true);
				cmbExport.SelectById(null, true);
			}
			cmbModel_SelectedIndexChanged(null, EventArgs.Empty);
		}

		/// <summary>The setup chosen (after OK)</summary>
		public InterlinearSetup Setup { get; private set; }

		private void cmbModel_SelectedIndexChanged(object sender, EventArgs e)
		{
			// The gloss language is the model's language, and is typed in only when there is no model
			txtLanguage.Enabled = cmbModel.ScrText == null;
			if (cmbModel.ScrText != null)
				txtLanguage.Text = cmbModel.ScrText.Language.Id;
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			ScrText model = cmbModel.ScrText;
			string language = txtLanguage.Text.Trim();
			if (language == "")
			{
				Alert.Show(this, Localizer.Str("InterlinearSetupForm_2", "Enter the language of the glosses."),
					Localizer.Str("InterlinearSetupForm_3", "Paratext"));
				return;
			}

			var setup = new InterlinearSetup
			{
				Type = model != null ? InterlinearType.Dynamic : InterlinearType.BlankGlosses,
				LanguageId = language,
				RelatedLanguages = chkRelatedLanguages.Checked,
				ExportScrTextId = cmbExport.ScrText?.Guid,
				ExportScrTextName = cmbExport.ScrText?.Name,
				ExportOnApprove = oldSetup?.ExportOnApprove ?? false
			};
			InterlinearSetup existing = setups.FindByLanguage(language);
			if (model != null)
			{
				setup.MdlScrTextId = model.Guid;
				setup.MdlScrTextName = model.Name;
			}
			else
			{
				// Glosses typed in have no model project: the setup's own id names its empty model text
				setup.MdlScrTextId = existing?.Type == InterlinearType.BlankGlosses ? existing.MdlScrTextId : HexId.CreateNew();
				setup.MdlScrTextName = "__EMPTY__";
				setup.FontName = prjText.Settings.DefaultFont;
				setup.FontSize = prjText.Settings.DefaultFontSize;
			}

			setups.UpdateSetup(existing ?? setup, setup);
			memento.LastUsedLanguages[prjText.Guid] = language;
			Memento.Set(typeof(InterlinearSetupFormMemento), memento);
			Setup = setup;
			DialogResult = DialogResult.OK;
			Close();
		}
	}
}
