/*
 * Edits the basic properties of an existing project or, when constructed with null, creates a new
 * ScrText for the default user and fills it in. The constructor builds two tabs and loads the
 * controls from the project's settings. The short name can only be edited for a new project.
 * Before the dialog is shown, callers can preset the type, language and names through the public
 * members. On OK, GetError checks the input in a fixed order; the first problem is shown as a
 * warning and the dialog stays open. Otherwise the values entered, together with the project's
 * other settings passed through unchanged, go to ProjectPropertiesUtils.UpdateScrText.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NetLoc;
using Paratext.Base;
using Paratext.Data;
using Paratext.Data.Languages;
using Paratext.Data.Repository;
using Paratext.Data.Users;
using Paratext.ToolsMenu;
using PtxUtils;
using SIL.Scripture;

namespace Paratext.ProjectMenu
{
	/// <summary>
	/// Edits the basic settings of a project (names, language, versification, type, copyright, and the project it is
	/// based on), or, given no project, creates a new one with them.
	/// </summary>
	public class ProjectPropertiesForm : Form
	{
		/// <summary>The tab shown first</summary>
		public enum InitialTab
		{
			Default,
			StudyBible,
			/// <summary>
			/// Only this value makes the constructor open the second tab, where the base project is
			/// chosen.
			/// </summary>
			Associations
		}

		/// <summary>
		/// These are the kinds offered in the type list. A project whose type is not listed is
		/// still shown, because the ProjectTypeValue setter appends it.
		/// </summary>
		private static readonly Enum<ProjectType>[] projectTypes =
		{
			ProjectType.Standard, ProjectType.BackTranslation, ProjectType.Daughter, ProjectType.TransliterationManual,
			ProjectType.Auxiliary, ProjectType.StudyBible, ProjectType.StudyBibleAdditions, ProjectType.ConsultantNotes
		};

		/// <summary>
		/// True when the form was given no project. It decides the defaults, whether the short name
		/// is editable, and whether the short name is validated.
		/// </summary>
		private readonly bool newProject;
		private TabControl tabs;
		private TextBox txtShortName;
		private TextBox txtFullName;
		private TextBox txtLanguageId;
		private TextBox txtLanguageName;
		private ComboBox cmbVersification;
		private ComboBox cmbProjectType;
		private TextBox txtCopyright;
		private ComboBox cmbBaseProject;
		private Button cmdOK;
		private Button cmdCancel;

		/// <param name="scrText">the project to edit; null to create a new one</param>
		/// <param name="initialTab">the tab shown first (the study Bible settings are on the general tab)</param>
		/// <param name="readOnly">show the settings without letting them change</param>
		public ProjectPropertiesForm(ScrText scrText, InitialTab initialTab = InitialTab.Default, bool readOnly = false)
		{
			newProject = scrText == null;
			Project = scrText ?? new ScrText(RegistrationInfo.DefaultUser);
			InitializeComponent();
			ParatextLocalizer.Ctrl(this);
			Text = string.Format(Text, newProject ? Localizer.Str("ProjectPropertiesForm_1", "New Project") : Project.Name);

			var settings = Project.Settings;
			txtShortName.Text = newProject ? "" : Project.Name;
			txtShortName.ReadOnly = !newProject;
			txtFullName.Text = settings.FullName;
			txtLanguageId.Text = settings.LanguageID?.Id ?? "";
			txtLanguageName.Text = settings.LanguageName;
			cmbVersification.Items.AddRange(Enum.GetValues(typeof(ScrVersType)).Cast<object>().Where(t => (ScrVersType)t != ScrVersType.Unknown).ToArray());
			// A new project starts with English versification. Unknown is left out of the list
			// above, so it cannot be chosen.
			cmbVersification.SelectedItem = newProject ? ScrVersType.English : settings.Versification.Type;
			cmbProjectType.Items.AddRange(projectTypes.Cast<object>().ToArray());
			// This goes through the property so that a type missing from projectTypes is added
			// first. Changing the selection also raises cmbProjectType_SelectedIndexChanged, which
			// enables or disables the base-project list.
			ProjectTypeValue = newProject ? ProjectType.Standard : settings.TranslationInfo.Type;
			txtCopyright.Text = settings.Copyright;
			cmbBaseProject.Items.AddRange(ScrTextCollection.ScrTexts(IncludeProjects.ScrTextCollection)
				.Where(s => newProject || s.Name != Project.Name).Cast<object>().ToArray());
			// A new project starts with no base project. If a derived type is then chosen,
			// GetError fails until a base project is picked.
			cmbBaseProject.SelectedItem = newProject ? null : settings.TranslationInfo.BaseScrText;

			// Index 1 is the Associations tab because of the order in which InitializeComponent
			// adds the tabs.
			if (initialTab == InitialTab.Associations)
				tabs.SelectedIndex = 1;
			if (readOnly)
			{
				foreach (TabPage page in tabs.TabPages)
					page.Enabled = false;
				// Only Cancel stays usable, so a read-only dialog can be closed but cannot save
				// anything.
				cmdOK.Enabled = false;
			}
		}

		/// <summary>The project edited or created</summary>
		public ScrText Project { get; }

		/// <summary>Index of the tab to show</summary>
		public int IndexOfTabToShow
		{
			get { return tabs.SelectedIndex; }
			// The index is clamped to the existing tabs. With 2 tabs, 5 becomes 1 and -3 becomes
			// 0.
			set { tabs.SelectedIndex = Math.Max(0, Math.Min(tabs.TabCount - 1, value)); }
		}

		/// <summary>The kind of project chosen</summary>
		public Enum<ProjectType> ProjectTypeValue
		{
			// Standard is returned when nothing is selected.
			get { return cmbProjectType.SelectedItem is Enum<ProjectType> type ? type : ProjectType.Standard; }
			set
			{
				// A type that is not yet among the items is added first, so the assignment below
				// always finds it.
				if (!cmbProjectType.Items.Contains(value))
					cmbProjectType.Items.Add(value);
				cmbProjectType.SelectedItem = value;
			}
		}

		/// <summary>Whether the user may choose another kind of project</summary>
		public bool CanChangeProjectType
		{
			get { return cmbProjectType.Enabled; }
			set { cmbProjectType.Enabled = value; }
		}

		/// <summary>Sets the language of the project (which the user may then not change)</summary>
		public void ForceLanguageSelection(string languageId, string languageName)
		{
			txtLanguageId.Text = languageId;
			txtLanguageName.Text = languageName;
			// The boxes are made read-only so the user cannot change the forced language.
			txtLanguageId.ReadOnly = txtLanguageName.ReadOnly = true;
		}

		/// <summary>Sets the names of a new project</summary>
		public void SetProjectName(string longName, string shortName)
		{
			txtFullName.Text = longName;
			// The short name box may be read-only for an existing project, but setting its text
			// from code still works.
			txtShortName.Text = shortName;
		}

		private void cmbProjectType_SelectedIndexChanged(object sender, EventArgs e)
		{
			// A base project can only be chosen for a derived project type.
			cmbBaseProject.Enabled = ProjectTypeValue.IsDerivedType();
		}

		/// <summary>
		/// Returns the first problem found, or null if there is none. The short-name checks (a
		/// valid name, and no other project with that name) apply only to new projects.
		/// </summary>
		private string GetError(string shortName)
		{
			string nameError = newProject ? ParatextUtils.ValidateShortName(shortName) : null;
			if (nameError != null)
				return nameError;
			if (newProject && ScrTextCollection.IsPresent(shortName, false))
				return Localizer.Str("ProjectPropertiesForm_3", "A project of this short name exists already.");
			if (txtFullName.Text.Trim() == "")
				return Localizer.Str("ProjectPropertiesForm_4", "Enter the full name of the project.");
			if (txtLanguageId.Text.Trim() == "")
				return Localizer.Str("ProjectPropertiesForm_5", "Enter the language of the project.");
			if (ProjectTypeValue.IsDerivedType() && cmbBaseProject.SelectedItem == null)
				return Localizer.Str("ProjectPropertiesForm_6", "Choose the project this project is based on.");
			return null;
		}

		private void cmdOK_Click(object sender, EventArgs e)
		{
			string shortName = txtShortName.Text.Trim();
			string error = GetError(shortName);
			if (error != null)
			{
				// The method returns without setting DialogResult, so the dialog stays open for
				// the user to correct the input.
				Alert.Show(this, error, Text, AlertButtons.OK, AlertLevel.Warning);
				return;
			}

			var settings = Project.Settings;
			if (newProject)
				settings.MinParatextDataVersion = ParatextInfo.MinSupportedParatextDataVersion;
			// For a type that is not derived, the base is null, so a selection left in the
			// disabled list is ignored.
			ScrText baseText = ProjectTypeValue.IsDerivedType() ? cmbBaseProject.SelectedItem as ScrText : null;
			if (baseText != null)
				settings.Versification = baseText.Settings.Versification;
			// Each setting the form does not edit is passed back with its current value. A new
			// project gets a fixed file-name form, while an existing project keeps its own.
			ProjectPropertiesUtils.UpdateScrText(Project, newProject, shortName, txtFullName.Text.Trim(), txtCopyright.Text.Trim(),
				LanguageId.FromEthnologueCode(txtLanguageId.Text), txtLanguageName.Text.Trim(), settings.Encoder,
				new ScrVers((ScrVersType)cmbVersification.SelectedItem), ProjectPropertiesUtils.CalculateTranslationInfo(ProjectTypeValue, baseText),
				newProject ? "41MAT" : settings.FileNameForm, settings.FlexIntegration, editable: settings.Editable,
				associatedProjectName: settings.AssociatedLexicalProject.ToString(), btInfo: settings.BiblicalTermsListInfo,
				matchBasedOnStem: settings.MatchBasedOnStems, allowReadAccess: settings.AllowReadAccess,
				allowSharingWithSLDR: settings.AllowSharingWithSLDR, encodingConverter: settings.EncodingConverter,
				normalization: settings.NormalizationForm, visibility: settings.Visibility, usfmVersion: settings.UsfmVersion,
				allowHidingBaseFootnotes: settings.AllowHidingOfBaseFootnotes);
			DialogResult = DialogResult.OK;
		}

		private static T AddRow<T>(TableLayoutPanel table, string name, string label, T control) where T : Control
		{
			control.Name = name;
			table.Controls.Add(new Label { Text = label, AutoSize = true, Anchor = AnchorStyles.Left }, 0, table.RowCount);
			table.Controls.Add(control, 1, table.RowCount++);
			return control;
		}

		/// <summary>
		/// The General tab is added first and Associations second. The constructor and
		/// IndexOfTabToShow depend on this order of indexes.
		/// </summary>
		private void InitializeComponent()
		{
			tabs = new TabControl { Name = "tabs", Location = new Point(12, 12), Size = new Size(460, 270) };
			cmdOK = new Button { Name = "cmdOK", Text = "OK", Location = new Point(316, 292) };
			cmdCancel = new Button { Name = "cmdCancel", Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(397, 292) };
			cmdOK.Click += cmdOK_Click;
			SuspendLayout();

			var general = new TableLayoutPanel { ColumnCount = 2, Dock = DockStyle.Fill };
			txtShortName = AddRow(general, "txtShortName", "Short name:", new TextBox { Width = 120 });
			txtFullName = AddRow(general, "txtFullName", "Full name:", new TextBox { Width = 280 });
			txtLanguageId = AddRow(general, "txtLanguageId", "Language code:", new TextBox { Width = 120 });
			txtLanguageName = AddRow(general, "txtLanguageName", "Language name:", new TextBox { Width = 280 });
			cmbVersification = AddRow(general, "cmbVersification", "Versification:", new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 200 });
			cmbProjectType = AddRow(general, "cmbProjectType", "Type of project:", new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 200 });
			txtCopyright = AddRow(general, "txtCopyright", "Copyright:", new TextBox { Width = 280 });
			cmbProjectType.SelectedIndexChanged += cmbProjectType_SelectedIndexChanged;
			var associations = new TableLayoutPanel { ColumnCount = 2, Dock = DockStyle.Fill };
			cmbBaseProject = AddRow(associations, "cmbBaseProject", "Based on:", new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 280 });

			var tabGeneral = new TabPage("General") { Name = "tabGeneral" };
			tabGeneral.Controls.Add(general);
			var tabAssociations = new TabPage("Associations") { Name = "tabAssociations" };
			tabAssociations.Controls.Add(associations);
			tabs.TabPages.Add(tabGeneral);
			tabs.TabPages.Add(tabAssociations);

			AcceptButton = cmdOK;
			CancelButton = cmdCancel;
			ClientSize = new Size(484, 327);
			Controls.AddRange(new Control[] { tabs, cmdOK, cmdCancel });
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Name = "ProjectPropertiesForm";
			Text = "Project Properties: {0}";
			ResumeLayout(false);
		}
	}
}
