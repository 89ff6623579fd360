/*
 * Collects a lexeme form, a gloss and a gloss language for a new lexical entry, and exposes them
 * through read-only properties after the dialog closes. The public constructor fills the lexeme
 * box with the given text, using the project's font and direction. It lists only those lexicon
 * languages that match the language of a known project. Selecting a gloss language switches the
 * gloss box to that language's font and direction. Create stays disabled until a language is
 * selected and the lexeme text is not empty.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using NetLoc;
using quavitra;
using Paratext.Base.Themes;
using Paratext.Data;
using Paratext.Data.Languages;
using Paratext.LexicalContracts;

namespace Paratext.Linguistics
{
	/// <summary>Form for collecting parameters to create a lexical entry.</summary>
	public class CreateLexemeForm : Form
	{
		#region Designer Fields

		private IContainer components;
		private Button btnCancel;
		private Label LexemeLabel;
		private HtmlTextBox lexemeFormTextBox;
		private Panel lexemePanel;
		private Panel buttonPanel;
		private Button btnCreate;
		private HtmlTextBox glossTextBox;
		private Label label2;
		private ComboBox glossLangComboBox;
		private Panel glossPanel;
		private ThemeExtender theme;

		#endregion

		/// <summary>Initializes a new instance of the <see cref="CreateLexemeForm"/> class.</summary>
		/// <param name="initialText">The initial text.</param>
		/// <param name="scrText">The source text.</param>
		/// <param name="lexicon">The lexicon. Used to determine locales for gloss.</param>
		public CreateLexemeForm(string initialText, ScrText scrText, LexiconV2 lexicon) : this()
		{
			// The height before the font change is kept so the form can grow by the difference.
			// For example, going from 13 to 20 pixels adds 7 to Height, and the int cast truncates
			// any fraction toward zero.
			float oldTextHeight = lexemeFormTextBox.Font.GetHeight();
			lexemeFormTextBox.Text = initialText;
			lexemeFormTextBox.Select(0, lexemeFormTextBox.Text.Length);

			ScrLanguage sl = scrText.Language;
			Font newFont = new Font(scrText.Language.FontName, scrText.Language.FontSize);
			lexemeFormTextBox.Font = newFont;
			lexemeFormTextBox.RightToLeft = sl.RightToLeft ? RightToLeft.Yes : RightToLeft.No;
			Height += (int)(newFont.GetHeight() - oldTextHeight); // grow the form

			// The gloss box is measured the same way. If no lexicon language matches,
			// newGlossTextHeight stays 0 and Height changes by minus the old gloss font height.
			oldTextHeight = glossTextBox.Font.GetHeight();
			float newGlossTextHeight = 0;
			// Maps language ID strings to project languages so each ID in lexicon.ValidLanguages
			// can be matched; IDs without a match are left out of the combo box.
			var languageInfoFromLanguageId = ScrTextCollection.ScrTextsWithUniqueLanguages(false).Select(st => st.Language).ToDictionary(language => language.LanguageId.Id);
			foreach (string langId in lexicon.ValidLanguages)
			{
				if (languageInfoFromLanguageId.TryGetValue(langId, out var languageInfo))
				{
					LanguageInfo langInfo = new LanguageInfo(languageInfo.LanguageId.Id, languageInfo.ScrText.LanguageName);
					glossLangComboBox.Items.Add(langInfo);
					Font dummyFont = new Font(languageInfo.FontName, languageInfo.FontSize); // just to calculate height
					newGlossTextHeight = Math.Max(newGlossTextHeight, dummyFont.GetHeight());
				}
			}
			// now grow the form some more; use the tallest font from any of the gloss languages to future-proof in case we switch fonts
			Height += (int)(newGlossTextHeight - oldTextHeight);

			if (glossLangComboBox.Items.Count > 0)
			{
				// Selecting the first item raises SelectedIndexChanged, which sets the gloss font,
				// and SelectedValueChanged, which re-runs validation.
				glossLangComboBox.SelectedIndex = 0;
			}
		}

		private CreateLexemeForm()
		{
			InitializeComponent();
			ParatextLocalizer.Ctrl(this);
		}

		/// <summary>
		/// Gets the lexeme form.
		/// </summary>
		/// <value>The lexeme form.</value>
		public string LexemeForm => lexemeFormTextBox.Text;

		/// <summary>Gets the gloss text.</summary>
		/// <value>The gloss text.</value>
		public string GlossText => glossTextBox.Text;

		/// <summary>Gets the gloss language.</summary>
		/// <value>The gloss language.</value>
		public string GlossLangComboBox
		{
			// Returns the selected language's ID rather than its display name, or an empty string
			// when nothing is selected.
			get
			{
				if (glossLangComboBox.SelectedItem != null)
				{
					LanguageInfo langInfo = (LanguageInfo) glossLangComboBox.SelectedItem;
					return langInfo.LanguageId;
				}

				return "";
			}
		}

		/// <summary>Stores the language name and ID in a form suitable for a combo box.</summary>
		private sealed class LanguageInfo
		{
			/// <summary>Initializes an instance of the <see cref="LanguageInfo"/> class.</summary>
			/// <param name="languageId">The language ID.</param>
			/// <param name="languageName">Name of the language.</param>
			public LanguageInfo(string languageId, string languageName)
			{
				this.languageName = languageName;
				this.languageId = languageId;
			}

			/// <summary>Gets the language ID.</summary>
			/// <value>The language ID.</value>
			public string LanguageId => languageId;

			/// <summary>
			/// The combo box shows each item through ToString, so users see the language name while
			/// the ID stays behind it.
			/// </summary>
			public override string ToString()
			{
				return languageName;
			}

			private readonly string languageName;
			private readonly string languageId;
		}

		private void glossLangComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			LanguageInfo langInfo = (LanguageInfo)glossLangComboBox.SelectedItem;
			ScrLanguage sl = ScrTextCollection.GetLanguage(langInfo.LanguageId);
			glossTextBox.Font = new Font(sl.FontName, sl.FontSize);
			glossTextBox.RightToLeft = sl.RightToLeft ? RightToLeft.Yes : RightToLeft.No;
		}

		private void btnCreate_Click(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.OK;
		}

		/// <summary>
		/// Wired to both the lexeme text and the language selection, so Create is re-evaluated
		/// whenever either one changes.
		/// </summary>
		private void createLexmeForm_Validate(object sender, EventArgs e)
		{
			btnCreate.Enabled = false;

			if (glossLangComboBox.SelectedItem != null && lexemeFormTextBox.Text.Length > 0)
				btnCreate.Enabled = true;
		}

		/// <summary>Clean up any resources being used.</summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Designer

		private void InitializeComponent()
		{
			btnCancel = new Button();
			LexemeLabel = new Label();
			lexemePanel = new Panel();
			lexemeFormTextBox = new HtmlTextBox();
			glossLangComboBox = new ComboBox();
			label2 = new Label();
			buttonPanel = new Panel();
			btnCreate = new Button();
			glossPanel = new Panel();
			glossTextBox = new HtmlTextBox();
			theme = new ThemeExtender();
			lexemePanel.SuspendLayout();
			((ISupportInitialize)lexemeFormTextBox).BeginInit();
			buttonPanel.SuspendLayout();
			glossPanel.SuspendLayout();
			((ISupportInitialize)glossTextBox).BeginInit();
			((ISupportInitialize)theme).BeginInit();
			SuspendLayout();

			// btnCancel
			btnCancel.DialogResult = DialogResult.Cancel;
			btnCancel.Location = new Point(368, 12);
			btnCancel.Name = "btnCancel";
			btnCancel.Size = new Size(75, 23);
			btnCancel.TabIndex = 4;
			btnCancel.Text = "Cancel";
			theme.SetThemeForeColor(btnCancel, "text_normal");
			btnCancel.UseVisualStyleBackColor = true;

			// LexemeLabel
			LexemeLabel.AutoSize = true;
			LexemeLabel.Location = new Point(12, 12);
			LexemeLabel.Name = "LexemeLabel";
			LexemeLabel.Size = new Size(70, 13);
			LexemeLabel.TabIndex = 3;
			LexemeLabel.Text = "Lexeme Form";
			theme.SetThemeForeColor(LexemeLabel, "text_normal");

			// lexemePanel
			lexemePanel.AutoSize = true;
			lexemePanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			lexemePanel.Controls.Add(lexemeFormTextBox);
			lexemePanel.Controls.Add(LexemeLabel);
			lexemePanel.Dock = DockStyle.Top;
			lexemePanel.Location = new Point(0, 0);
			lexemePanel.Margin = new Padding(0, 10, 0, 0);
			lexemePanel.Name = "lexemePanel";
			lexemePanel.Padding = new Padding(0, 0, 0, 5);
			lexemePanel.Size = new Size(451, 43);
			lexemePanel.TabIndex = 0;
			theme.SetThemeForeColor(lexemePanel, "text_normal");

			// lexemeFormTextBox
			lexemeFormTextBox.AcceptsReturn = false;
			lexemeFormTextBox.FontFeatures = null;
			lexemeFormTextBox.IsTextWrapped = true;
			lexemeFormTextBox.Location = new Point(88, 12);
			lexemeFormTextBox.MaxLength = int.MaxValue;
			lexemeFormTextBox.Multiline = false;
			lexemeFormTextBox.Name = "lexemeFormTextBox";
			lexemeFormTextBox.ReadOnly = false;
			lexemeFormTextBox.ScrollBars = ScrollBars.None;
			lexemeFormTextBox.SelectionLength = 0;
			lexemeFormTextBox.SelectionStart = 0;
			lexemeFormTextBox.Size = new Size(351, 23);
			lexemeFormTextBox.TabIndex = 0;
			theme.SetThemeForeColor(lexemeFormTextBox, "text_normal");
			lexemeFormTextBox.Title = null;
			lexemeFormTextBox.TextChanged += createLexmeForm_Validate;

			// glossLangComboBox
			glossLangComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			glossLangComboBox.FormattingEnabled = true;
			glossLangComboBox.Location = new Point(331, 13);
			glossLangComboBox.Margin = new Padding(0, 0, 10, 0);
			glossLangComboBox.Name = "glossLangComboBox";
			glossLangComboBox.Size = new Size(110, 21);
			glossLangComboBox.TabIndex = 1;
			theme.SetThemeForeColor(glossLangComboBox, "text_normal");
			glossLangComboBox.SelectedIndexChanged += glossLangComboBox_SelectedIndexChanged;
			glossLangComboBox.SelectedValueChanged += createLexmeForm_Validate;

			// label2
			label2.AutoSize = true;
			label2.Location = new Point(12, 13);
			label2.Name = "label2";
			label2.Size = new Size(33, 13);
			label2.TabIndex = 3;
			label2.Text = "Gloss";
			theme.SetThemeForeColor(label2, "text_normal");

			// buttonPanel
			buttonPanel.Controls.Add(btnCreate);
			buttonPanel.Controls.Add(btnCancel);
			buttonPanel.Dock = DockStyle.Bottom;
			buttonPanel.Location = new Point(0, 94);
			buttonPanel.Margin = new Padding(0);
			buttonPanel.Name = "buttonPanel";
			buttonPanel.Size = new Size(451, 47);
			buttonPanel.TabIndex = 9;
			theme.SetThemeForeColor(buttonPanel, "text_normal");

			// btnCreate
			btnCreate.DialogResult = DialogResult.OK;
			btnCreate.Enabled = false;
			btnCreate.Location = new Point(285, 13);
			btnCreate.Name = "btnCreate";
			btnCreate.Size = new Size(75, 23);
			btnCreate.TabIndex = 5;
			btnCreate.Text = "Create";
			theme.SetThemeForeColor(btnCreate, "text_normal");
			btnCreate.UseVisualStyleBackColor = true;
			btnCreate.Click += btnCreate_Click;

			// glossPanel
			glossPanel.AutoSize = true;
			glossPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			glossPanel.Controls.Add(glossLangComboBox);
			glossPanel.Controls.Add(label2);
			glossPanel.Controls.Add(glossTextBox);
			glossPanel.Dock = DockStyle.Fill;
			glossPanel.Location = new Point(0, 43);
			glossPanel.Margin = new Padding(0);
			glossPanel.MinimumSize = new Size(458, 48);
			glossPanel.Name = "glossPanel";
			glossPanel.Size = new Size(458, 98);
			glossPanel.TabIndex = 11;
			theme.SetThemeForeColor(glossPanel, "text_normal");

			// glossTextBox
			glossTextBox.AcceptsReturn = false;
			glossTextBox.FontFeatures = null;
			glossTextBox.IsTextWrapped = true;
			glossTextBox.Location = new Point(88, 13);
			glossTextBox.MaxLength = int.MaxValue;
			glossTextBox.Multiline = false;
			glossTextBox.Name = "glossTextBox";
			glossTextBox.ReadOnly = false;
			glossTextBox.ScrollBars = ScrollBars.None;
			glossTextBox.SelectionLength = 0;
			glossTextBox.SelectionStart = 0;
			glossTextBox.Size = new Size(237, 23);
			glossTextBox.TabIndex = 0;
			theme.SetThemeForeColor(glossTextBox, "text_normal");
			glossTextBox.Title = null;

			// CreateLexemeForm
			AutoScaleDimensions = new SizeF(6F, 13F);
			AutoScaleMode = AutoScaleMode.Font;
			AutoSize = true;
			CancelButton = btnCancel;
			ClientSize = new Size(451, 141);
			Controls.Add(buttonPanel);
			Controls.Add(glossPanel);
			Controls.Add(lexemePanel);
			FormBorderStyle = FormBorderStyle.FixedSingle;
			IsMdiContainer = false;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "CreateLexemeForm";
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = "New Entry";
			lexemePanel.ResumeLayout(false);
			lexemePanel.PerformLayout();
			((ISupportInitialize)lexemeFormTextBox).EndInit();
			buttonPanel.ResumeLayout(false);
			glossPanel.ResumeLayout(false);
			glossPanel.PerformLayout();
			((ISupportInitialize)glossTextBox).EndInit();
			((ISupportInitialize)theme).EndInit();
			ResumeLayout(false);
			PerformLayout();
		}

		#endregion
	}
}
