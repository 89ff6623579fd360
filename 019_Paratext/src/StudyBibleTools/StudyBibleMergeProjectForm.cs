/*
 * Dialog that asks for a short and full name, then builds a new project from a Study Bible
 * Additions project and its base project. The constructor fills both boxes from the additions
 * project. OK passes the trimmed names to CreateMergedProject, and if that throws an
 * ArgumentException the message is shown while the dialog stays open.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using NetLoc;
using Paratext.Data;
using Paratext.Data.StudyBible;
using Paratext.SubsystemInterfaces;
using PtxUtils;
using PtxUtils.UI.Winforms;

namespace Paratext.StudyBibleTools
{
	/// <summary>Makes a new project holding the text of a Study Bible Additions project merged with its base project.</summary>
	public class StudyBibleMergeProjectForm : Form, IStudyBibleMergeProjectForm
	{
		private readonly ScrText additionsText;

		public StudyBibleMergeProjectForm(ScrText additionsText)
		{
			this.additionsText = additionsText;
			InitializeComponent();
			ParatextLocalizer.Ctrl(this);
			// The caption template set in InitializeComponent contains {0}, which is filled here
			// with the project name.
			Text = string.Format(Text, additionsText.Name);
			// The suggested short name is the additions name with "M" appended, so "ABC" becomes
			// "ABCM".
			txtName.Text = additionsText.Name + "M";
			txtFullName.Text = additionsText.FullName;
		}

		public AlertResult ShowModalWindow(IComponent owningControl = null)
		{
			return ShowDialog(owningControl as Control).ToAlertResult();
		}

		/// <summary>Makes the project of the given names: every book of the base project, with the additions.</summary>
		public ScrText CreateMergedProject(string name, string fullName)
		{
			ScrText baseText = additionsText.Settings.TranslationInfo.BaseScrText;
			ScrText merged = StudyBibleForm.NewProject(baseText, name, fullName, new TranslationInformation(ProjectType.StudyBible));
			merged.Settings.DefaultStylesheetFileName = ProjectType.StudyBible.StandardStyleSheetName();
			merged.Save();
			var mergedText = new MergedStudyBible(additionsText);
			// Only books present in the base project are written, and each is replaced whole with
			// the merged text.
			foreach (int bookNum in baseText.BooksPresentSet.SelectedBookNumbers)
				merged.PutText(bookNum, 0, false, mergedText.GetText(bookNum), null);
			return merged;
		}

		private void btnOk_Click(object sender, EventArgs e)
		{
			try
			{
				CreateMergedProject(txtName.Text.Trim(), txtFullName.Text.Trim());
				// The dialog closes only on success. Exceptions other than ArgumentException are
				// not caught here.
				DialogResult = DialogResult.OK;
			}
			catch (ArgumentException ex)
			{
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
			Text = "Merge {0} into a new project";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			MinimizeBox = MaximizeBox = false;
		}

		#endregion
	}
}
