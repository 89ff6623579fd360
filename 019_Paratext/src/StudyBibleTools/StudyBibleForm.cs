/*
 * Offers names built from the base project: its short name plus "SB" and its full name plus "
 * Study Bible". On OK, NewProject checks the name, copies the base's settings into a new project,
 * gives it a new Guid and its own file naming, then saves and registers it. CreateProject then
 * links the project to the base's name and Guid and sets the additions stylesheet. A rejected name
 * shows an alert and leaves the dialog open.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using NetLoc;
using Paratext.Data;
using Paratext.Data.Users;
using Paratext.SubsystemInterfaces;
using PtxUtils;
using PtxUtils.UI.Winforms;

namespace Paratext.StudyBibleTools
{
	/// <summary>Creates a Study Bible Additions project for a project (its base): the additions are kept apart from
	/// the base project's text.</summary>
	public class StudyBibleForm : Form, IModalWindow
	{
		private readonly ScrText baseText;

		public StudyBibleForm(ScrText baseText)
		{
			this.baseText = baseText;
			InitializeComponent();
			ParatextLocalizer.Ctrl(this);
			// The title from InitializeComponent holds {0}, which is filled here after localizing.
			Text = string.Format(Text, baseText.Name);
			txtName.Text = baseText.Name + "SB";
			txtFullName.Text = baseText.FullName + " Study Bible";
		}

		/// <summary>The project made (null until made).</summary>
		public ScrText CreatedProject { get; private set; }

		public AlertResult ShowModalWindow(IComponent owningControl = null)
		{
			return ShowDialog(owningControl as Control).ToAlertResult();
		}

		/// <summary>Makes the Study Bible Additions project of the given names.</summary>
		public ScrText CreateProject(string name, string fullName)
		{
			CreatedProject = NewProject(baseText, name, fullName,
				new TranslationInformation(ProjectType.StudyBibleAdditions, baseText.Name, baseText.Guid));
			// NewProject has already saved, so the project is saved again here to keep the
			// stylesheet.
			CreatedProject.Settings.DefaultStylesheetFileName = ProjectType.StudyBibleAdditions.StandardStyleSheetName();
			CreatedProject.Save();
			return CreatedProject;
		}

		/// <summary>A new project in the projects folder with the settings of another, the names and type given.</summary>
		internal static ScrText NewProject(ScrText from, string name, string fullName, TranslationInformation translationInfo)
		{
			// Rejects a name that is empty, holds a character invalid in a file name, or is
			// already used by a project; for example, "AB/C" fails on '/'.
			if (name.Length == 0 || name.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) >= 0 || ScrTextCollection.IsPresent(name, false))
				throw new ArgumentException(string.Format(Localizer.Str("A project cannot be named {0}."), name));
			var scrText = new ScrText(RegistrationInfo.DefaultUser);
			from.Settings.CopySettingsTo(scrText.Settings);
			scrText.Name = name;
			scrText.Settings.Name = name;
			scrText.Settings.FullName = fullName;
			// Replaces any Guid taken over from the base's settings.
			scrText.Settings.Guid = HexId.CreateNew();
			scrText.Settings.FileNamePrePart = "";
			// An empty prefix with this suffix names book files after the project; for example,
			// the name ABSB gives the suffix "ABSB.SFM".
			scrText.Settings.FileNamePostPart = name + ".SFM";
			scrText.Settings.TranslationInfo = translationInfo;
			scrText.Save();
			ScrTextCollection.Add(scrText);
			return scrText;
		}

		private void btnOk_Click(object sender, EventArgs e)
		{
			try
			{
				CreateProject(txtName.Text.Trim(), txtFullName.Text.Trim());
				DialogResult = DialogResult.OK;
			}
			catch (ArgumentException ex)
			{
				// Only ArgumentException is caught, so DialogResult stays unset and the user can
				// try another name.
				Alert.Show(this, ex.Message, Text);
			}
		}

		#region Windows Form Designer generated code

		private TextBox txtName;
		private TextBox txtFullName;

		private void InitializeComponent()
		{
			var lblName = new Label { Text = "Short name:", Location = new System.Drawing.Point(12, 15), AutoSize = true };
			txtName = new TextBox { Location = new System.Drawing.Point(100, 12), Width = 120 };
			var lblFullName = new Label { Text = "Full name:", Location = new System.Drawing.Point(12, 45), AutoSize = true };
			txtFullName = new TextBox { Location = new System.Drawing.Point(100, 42), Width = 260 };
			var btnOk = new Button { Text = "OK", Location = new System.Drawing.Point(204, 80) };
			btnOk.Click += btnOk_Click;
			var btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new System.Drawing.Point(285, 80) };
			ClientSize = new System.Drawing.Size(372, 115);
			Controls.AddRange(new Control[] { lblName, txtName, lblFullName, txtFullName, btnOk, btnCancel });
			AcceptButton = btnOk;
			CancelButton = btnCancel;
			Text = "Create Study Bible Additions for {0}";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			MinimizeBox = MaximizeBox = false;
		}

		#endregion
	}
}
