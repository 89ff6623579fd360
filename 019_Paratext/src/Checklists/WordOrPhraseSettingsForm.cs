/*
 * Shows one label and text box row per project so the user can enter a word or phrase for each,
 * and keeps a SearchStringMap updated as they type. The constructor parses the saved settings
 * string into the map, builds a ProjectSearchSetting for every project and subscribes to its
 * change event. Each edit writes the text back to the map, refreshes that box's error icon and
 * re-evaluates whether OK is enabled. After OK the caller reads SearchStringMapping and
 * MatchByMorphology, which reflect the trimmed map and the checkbox.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using NetLoc;
using Paratext.Data;
using Paratext.Data.Themes;
using PtxUtils;
using Paratext.Base;
using Paratext.Base.ScriptureEditor;
using Paratext.Base.Themes;

namespace Paratext.Checklists
{
	/// <summary>
	/// This form allows the user to configure the settings for doing a search for words/phrases.
	/// </summary>
	public partial class WordOrPhraseSettingsForm : Form
	{
		readonly SearchStringMap scrTextToSettingMap;
		readonly List<ProjectSearchSetting> uiSearchSettings = new List<ProjectSearchSetting>();

		private WordOrPhraseSettingsForm()
		{
			// The form localizes its own controls
			InitializeComponent();
			ParatextLocalizer.Ctrl(this);
		}

		public WordOrPhraseSettingsForm(string searchSettings, List<ScrText> scrTexts, bool doMorphologicalMatching)
			: this()
		{
			// Passing scrTexts makes the map hold an entry for every listed project, plus any
			// other projects named in the settings string.
			scrTextToSettingMap = new SearchStringMap(searchSettings, scrTexts);
			lblHelpText.Text = scrTexts.Count == 1 ? Localizer.Str("WordOrPhraseSettingsForm_1", "Enter word or phrase to find in the text:") :
				Localizer.Str("WordOrPhraseSettingsForm_2", "Enter word or phrase to find in each text:");

			chkMatchByMorphology.Checked = doMorphologicalMatching;

			var row = 0;
			layoutPanelSearchSettings.SuspendLayout();
			layoutPanelSearchSettings.RowStyles.Clear();
			layoutPanelSearchSettings.RowCount = 0;
			// Each project fills one row: the name label in column 0 and its text box in column 1.
			foreach (var project in scrTexts)
			{
				// null has a different meaning from "" in the context of the map, but not for the UI.
				string searchString = scrTextToSettingMap.GetSearchStringFor(project);
				if (searchString == null)
				{
					scrTextToSettingMap.SetSearchStringFor(project, "");
					searchString = "";
				}
				var setting = new ProjectSearchSetting(project, searchString);
				setting.SearchStringChanged += setting_SearchStringChanged;
				uiSearchSettings.Add(setting);

				layoutPanelSearchSettings.Controls.Add(setting.ProjectLabel, 0, row);
				layoutPanelSearchSettings.Controls.Add(setting.TextBox, 1, row);

				errorProvider.SetIconAlignment(setting.TextBox, ErrorIconAlignment.MiddleLeft);
				SetErrorStatus(setting);
				row++;
			}
			// The count is one more than the number of projects, so 3 projects give 4 auto-sized
			// rows, the last one empty.
			layoutPanelSearchSettings.RowCount = scrTexts.Count + 1;
			for (int i = 0; i < layoutPanelSearchSettings.RowCount; ++i)
				layoutPanelSearchSettings.RowStyles.Add(new RowStyle());

			layoutPanelSearchSettings.ResumeLayout(true);
			// Sets OK's initial enabled state from the values loaded into the map.
			UpdateState();
		}

		/// <summary>
		/// This string matches via SearchStringMap.ctor()
		/// </summary>
		public string SearchStringMapping
		{
			get { return scrTextToSettingMap.SettingsString; }
		}

		/// <summary>
		/// This value matches via SearchStringMap.ctor()
		/// </summary>
		public bool MatchByMorphology
		{
			get { return chkMatchByMorphology.Checked; }
		}

		private void WordOrPhraseSettingsForm_Shown(object sender, EventArgs e)
		{
			// With no projects there is no text box to focus.
			if (uiSearchSettings.Count > 0)
				uiSearchSettings[0].TextBox.Focus();
		}

		private void setting_SearchStringChanged(ProjectSearchSetting setting)
		{
			scrTextToSettingMap.SetSearchStringFor(setting.Project, setting.SearchText);
			SetErrorStatus(setting);
			UpdateState();
		}

		private void btnOk_Click(object sender, EventArgs e)
		{
			// Trims each line and drops blank lines, so SearchStringMapping read after OK gives
			// the cleaned-up strings rather than the raw text box contents.
			scrTextToSettingMap.TrimSearchStrings();
			Close();
			DialogResult = DialogResult.OK;
		}

		private void UpdateState()
		{
			// Checks every entry in the map, including entries parsed from the settings string for
			// projects that have no row here; one whitespace-only value keeps OK disabled.
			btnOk.Enabled = scrTextToSettingMap.AllSearchStringsDefined;
		}

		private void SetErrorStatus(ProjectSearchSetting setting)
		{
			// Only a truly empty box gets the error icon; a box holding only spaces shows no icon,
			// yet still keeps OK disabled because AllSearchStringsDefined trims before testing.
			errorProvider.SetError(setting.TextBox,
				string.IsNullOrEmpty(setting.SearchText) ? Localizer.Str("WordOrPhraseSettingsForm_3", "A word or phrase must be entered.") : null);
		}

		#region ProjectSearchSetting Nested Class
		/// <summary>
		/// Controls for allowing a user to define a rule for a specific project.
		/// </summary>
		private class ProjectSearchSetting
		{
			/// <summary>
			/// Owns the label and text box for one project; the form places both in the layout and
			/// listens for SearchStringChanged.
			/// </summary>
			readonly Label projectLbl = new Label();
			readonly HtmlScrTextBox searchStringBx;

			public ProjectSearchSetting(ScrText project, string searchString)
			{
				projectLbl.Text = project.Name;
				projectLbl.AutoSize = true;
				projectLbl.Margin = new Padding(3);
				projectLbl.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
				projectLbl.ForeColor = ThemeEx.GetColor(Theme.Current, "text_normal");

				searchStringBx = new HtmlScrTextBox();
				searchStringBx.Margin = new Padding(3);
				searchStringBx.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
				searchStringBx.BackColor = ThemeEx.GetColor(Theme.Current, "background_window");
				searchStringBx.ForeColor = ThemeEx.GetColor(Theme.Current, "text_normal");
				searchStringBx.Multiline = true;
				searchStringBx.IsTextWrapped = false;
				searchStringBx.Size = new Size(100, 70);
				searchStringBx.ScrText = project;
				searchStringBx.Text = searchString;
				searchStringBx.TextChanged += searchStringBx_TextChanged;
			}

			/// <summary>
			/// Raises SearchStringChanged on every text change, so the form's map always matches
			/// what is shown.
			/// </summary>
			void searchStringBx_TextChanged(object sender, EventArgs e)
			{
				if (SearchStringChanged != null)
					SearchStringChanged(this);
			}

			public event Action<ProjectSearchSetting> SearchStringChanged;

			public Label ProjectLabel
			{
				get { return projectLbl; }
			}

			public HtmlScrTextBox TextBox
			{
				get { return searchStringBx; }
			}

			/// <summary>
			/// Read back from the text box, which was given the project in the constructor.
			/// </summary>
			public ScrText Project
			{
				get { return searchStringBx.ScrText; }
			}

			public string SearchText
			{
				get { return TextBox.Text; }
			}
		}
		#endregion
	}
}
