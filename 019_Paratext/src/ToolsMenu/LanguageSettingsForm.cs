using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using NetLoc;
using Paratext.Data;
using Paratext.Data.Languages;
using Paratext.Data.ProjectSettingsAccess;

namespace Paratext.ToolsMenu
{
	/// <summary>
	/// Edits the language of a project: its font, size and direction ("general" tab), and the verse segment
	/// letters, note callers and word-medial punctuation ("other" tab). OK writes the language and settings files.
	/// </summary>
	public class LanguageSettingsForm : Form
	{
		private static int displayedCount;

		private readonly ScrLanguage language;
		private readonly ScrText scrText;
		private readonly bool saveOnOK;
		private TabControl tabs;
		private ComboBox cmbFont;
		private NumericUpDown numFontSize;
		private CheckBox chkRightToLeft;
		private TextBox txtVerseSegments;
		private TextBox txtFootnoteCallers;
		private TextBox txtCrossReferenceCallers;
		private TextBox txtMedialPunctuation;
		private Button cmdOK;
		private Button cmdCancel;

		/// <param name="language">the language edited</param>
		/// <param name="scrText">the project whose language it is</param>
		/// <param name="editable">false shows the settings without letting them change</param>
		/// <param name="languageId">the language's id, when it is not the project's (null: the project's)</param>
		/// <param name="languageName">the language's name, when it is not the project's (null: the project's)</param>
		/// <param name="newProject">the project is being created</param>
		/// <param name="saveOnOK">OK writes the language and settings files</param>
		/// <param name="baseScrText">project a new project's language is taken from (not used here)</param>
		public LanguageSettingsForm(ScrLanguage language, ScrText scrText, bool editable, LanguageId languageId, string languageName,
			bool newProject, bool saveOnOK, ScrText baseScrText)
		{
			this.language = language;
			this.scrText = scrText;
			this.saveOnOK = saveOnOK;
			InitializeComponent();
			ParatextLocalizer.Ctrl(this);
			Text = string.Format(Text, languageName ?? languageId?.Id ?? scrText.LanguageName);

			cmbFont.Items.AddRange(FontFamily.Families.Select(f => f.Name).Cast<object>().ToArray());
			cmbFont.Text = language.FontName ?? "";
			numFontSize.Value = Math.Max(numFontSize.Minimum, Math.Min(numFontSize.Maximum, language.FontSize));
			chkRightToLeft.Checked = language.RightToLeft;
			txtVerseSegments.Text = language.VerseSegments;
			txtFootnoteCallers.Text = language.FootnoteCallers;
			txtCrossReferenceCallers.Text = language.CrossReferenceCallers;
			txtMedialPunctuation.Text = language.MedialPunctuation;
			foreach (Control control in tabs.TabPages.Cast<TabPage>().SelectMany(p => p.Controls.Cast<Control>()))
				control.Enabled = editable || control is Label;
		}

		/// <summary>True while a language settings window is open.</summary>
		public static bool AlreadyDisplayed => displayedCount > 0;

		/// <summary>Shows the tab of the given name ("general" or "other").</summary>
		public void SetSelectedTabPage(string tabName)
		{
			TabPage page = tabs.TabPages.Cast<TabPage>().FirstOrDefault(p => p.Name.Equals("tab" + tabName, StringComparison.OrdinalIgnoreCase));
			if (page != null)
				tabs.SelectedTab = page;
		}

		protected override void OnShown(EventArgs e)
		{
			displayedCount++;
			base.OnShown(e);
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			displayedCount--;
			base.OnFormClosed(e);
		}

		private void cmdOK_Click(object sender, EventArgs e)
		{
			language.FontName = cmbFont.Text.Trim();
			language.FontSize = (int)numFontSize.Value;
			language.RightToLeft = chkRightToLeft.Checked;
			language.VerseSegments = txtVerseSegments.Text.Trim();
			ProjectSettings settings = scrText.Settings;
			settings.SetSetting("FootnoteCallers", txtFootnoteCallers.Text.Trim());
			settings.SetSetting("CrossReferenceCallers", txtCrossReferenceCallers.Text.Trim());
			settings.SetSetting("MedialPunctuation", txtMedialPunctuation.Text.Trim());
			if (saveOnOK)
			{
				scrText.Save();
				language.Save(scrText);
			}
			DialogResult = DialogResult.OK;
		}

		private static T AddRow<T>(TableLayoutPanel table, string name, string label, T control) where T : Control
		{
			control.Name = name;
			table.Controls.Add(new Label { Text = label, AutoSize = true, Anchor = AnchorStyles.Left }, 0, table.RowCount);
			table.Controls.Add(control, 1, table.RowCount++);
			return control;
		}

		private void InitializeComponent()
		{
			tabs = new TabControl { Name = "tabs", Location = new Point(12, 12), Size = new Size(460, 220) };
			cmdOK = new Button { Name = "cmdOK", Text = "OK", Location = new Point(316, 242) };
			cmdCancel = new Button { Name = "cmdCancel", Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(397, 242) };
			cmdOK.Click += cmdOK_Click;
			SuspendLayout();

			var general = new TableLayoutPanel { ColumnCount = 2, Dock = DockStyle.Fill };
			cmbFont = AddRow(general, "cmbFont", "Font:", new ComboBox { Width = 250 });
			numFontSize = AddRow(general, "numFontSize", "Font size:", new NumericUpDown { Minimum = 4, Maximum = 72, Width = 60 });
			chkRightToLeft = AddRow(general, "chkRightToLeft", "", new CheckBox { Text = "Right to left", AutoSize = true });
			var other = new TableLayoutPanel { ColumnCount = 2, Dock = DockStyle.Fill };
			txtVerseSegments = AddRow(other, "txtVerseSegments", "Verse segments:", new TextBox { Width = 200 });
			txtFootnoteCallers = AddRow(other, "txtFootnoteCallers", "Footnote callers:", new TextBox { Width = 200 });
			txtCrossReferenceCallers = AddRow(other, "txtCrossReferenceCallers", "Cross reference callers:", new TextBox { Width = 200 });
			txtMedialPunctuation = AddRow(other, "txtMedialPunctuation", "Word medial punctuation:", new TextBox { Width = 200 });

			var tabGeneral = new TabPage("General") { Name = "tabGeneral" };
			tabGeneral.Controls.Add(general);
			var tabOther = new TabPage("Other") { Name = "tabOther" };
			tabOther.Controls.Add(other);
			tabs.TabPages.Add(tabGeneral);
			tabs.TabPages.Add(tabOther);

			AcceptButton = cmdOK;
			CancelButton = cmdCancel;
			ClientSize = new Size(484, 277);
			Controls.AddRange(new Control[] { tabs, cmdOK, cmdCancel });
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Name = "LanguageSettingsForm";
			Text = "Language Settings: {0}";
			ResumeLayout(false);
		}
	}
}
