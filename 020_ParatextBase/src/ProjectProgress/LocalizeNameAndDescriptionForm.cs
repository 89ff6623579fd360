/*
 * Edits one language's translation of a name, and optionally a description, beside another
 * language's read-only text. The constructor copies the passed dictionaries into Names and
 * Descriptions, then fills both language combos; selecting an item raises each combo's handler,
 * which loads the text boxes and sets text direction. Edits to the target boxes are written back
 * under currentTargetLanguage, so callers read Names and Descriptions after OK. A null
 * descriptions argument hides the description row and shrinks the form.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using NetLoc;
using PtxUtils;
using PtxUtils.UI;

namespace Paratext.Base.ProjectProgress
{
	public partial class LocalizeNameAndDescriptionForm : Form
	{
		private DisplayValueList languages;
		private string currentTargetLanguage;

		public readonly SerializableStringDictionary Names;
		public readonly SerializableStringDictionary Descriptions;

		/// <summary>
		/// Takes the typed name and the target language id and returns an error message, or null
		/// when the name is acceptable; when absent, only emptiness is checked.
		/// </summary>
		private readonly Func<string, string, string> verifyNewName;

		#region constructors
		private LocalizeNameAndDescriptionForm()
		{
			InitializeComponent();
			ParatextLocalizer.Ctrl(this);
		}

		public LocalizeNameAndDescriptionForm(string sourceLangId, string targetLangId,
			SerializableStringDictionary names, SerializableStringDictionary descriptions,
			string title = null, Func<string, string, string> verifyNewName = null)
			: this()
		{
			Names = names.Clone();
			this.verifyNewName = verifyNewName;
			if (descriptions != null)
			{
				Descriptions = descriptions.Clone();
			}
			else
			{
				lblSourceDesc.Visible = false;
				lblTargetDesc.Visible = false;
				txtSourceDesc.Visible = false;
				txtTargetDesc.Visible = false;
				// Matches the form's minimum height, leaving room for just the language and name
				// rows.
				Height = 125;
			}

			// Languages
			LoadLanguageCombo(cmbSourceLanguage, sourceLangId);
			LoadLanguageCombo(cmbTargetLanguage, targetLangId);

			if (!string.IsNullOrEmpty(title))
				Text = title;
		}
		#endregion
		#region event handlers
		private void cmbSourceLanguage_SelectedIndexChanged(object sender, EventArgs e)
		{
			var sourceLanguage = (string)((DisplayValue)cmbSourceLanguage.SelectedItem).Value;
			if (!Names.TryGetValue(sourceLanguage, out var name))
			{
				name = "";
			}
			txtSourceName.Text = name;
			if (Descriptions != null)
			{
				if (!Descriptions.TryGetValue(sourceLanguage, out var description))
				{
					description = "";
				}
				txtSourceDesc.Text = description;
			}
			SetLanguageDirection(txtSourceName, txtSourceDesc, sourceLanguage);
		}

		private void cmbTargetLanguage_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Must be set before txtTargetName.Text changes, because that change raises
			// txtTargetName_TextChanged, which stores into Names under this key.
			currentTargetLanguage = (string)((DisplayValue)cmbTargetLanguage.SelectedItem).Value;
			if (!Names.TryGetValue(currentTargetLanguage, out var name))
			{
				name = "";
			}
			txtTargetName.Text = name;
			if (Descriptions != null)
			{
				if (!Descriptions.TryGetValue(currentTargetLanguage, out var description))
				{
					description = "";
				}
				txtTargetDesc.Text = description;
			}
			SetLanguageDirection(txtTargetName, txtTargetDesc, currentTargetLanguage);
		}

		private void txtTargetName_TextChanged(object sender, EventArgs e)
		{
			var name = txtTargetName.Text;
			var error = verifyNewName?.Invoke(name, currentTargetLanguage);
			// An empty name replaces any error from verifyNewName.
			if (string.IsNullOrEmpty(name))
				error = Localizer.Str("LocalizeNameAndDescriptionForm_1", "Name is empty");
			if (error != null)
			{
				// The error icon sits on the right when the interface is right-to-left, so it
				// stays beside the text start.
				errorProvider.SetIconAlignment(txtTargetName, NetLoc.Localizer.RightToLeft
					? ErrorIconAlignment.MiddleRight : ErrorIconAlignment.MiddleLeft);
				errorProvider.SetError(txtTargetName, error);
				cmdOk.Enabled = false;
			}
			else
			{
				errorProvider.SetError(txtTargetName, null);
				// Only valid names are stored, so an invalid edit leaves the previous value in
				// Names while OK stays disabled; the stored copy has its spaces normalized, the
				// box keeps the raw text.
				Names[currentTargetLanguage] = StringUtils.NormalizeSpaces(name);
				cmdOk.Enabled = true;
			}
		}

		private void txtTargetDesc_TextChanged(object sender, EventArgs e)
		{
			if (Descriptions != null)
				Descriptions[currentTargetLanguage] = txtTargetDesc.Text;
		}

		private void cmdOk_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.OK;
		}
		#endregion
		#region private methods
		private void LoadLanguageCombo(ComboBox languageCombo, string languageId)
		{
			// Only do this once. (Leaves one list per combo, but that's ok.)
			if (languages == null)
			{
				// Built once and shared by both combos.
				languages = new DisplayValueList();
				foreach (var language in ParatextLocalizer.DefaultInternal.Languages)
					languages.Add(new DisplayValue(language.CombinedName, language.Id));
			}
			languages.AddToComboBox(languageCombo, true);
			languageCombo.SelectedIndex = languages.LookupValueIndex(languageId);
		}

		internal static void SetLanguageDirection(Control nameControl, Control descControl, string languageId)
		{
			var loc = ParatextLocalizer.DefaultInternal?
				.Languages.FirstOrDefault(l => l.Id == languageId);
			// An unknown language id, or no localizer, gives left-to-right.
			var rtl = loc?.RightToLeft == true ? RightToLeft.Yes : RightToLeft.No;
			nameControl.RightToLeft = rtl;
			descControl.RightToLeft = rtl;
		}
		#endregion
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}
	}
}
