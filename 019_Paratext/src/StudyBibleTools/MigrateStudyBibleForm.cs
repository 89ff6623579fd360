/*
 * The constructor localizes the controls and then puts the project name into the message's {0}.
 * Update runs the migration under a wait cursor and ends with OK, and Cancel ends with Cancel.
 * ShowModalWindow converts the dialog result to an AlertResult.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using NetLoc;
using Paratext.Data;
using Paratext.SubsystemInterfaces;
using PtxUtils;
using PtxUtils.UI.Winforms;

namespace Paratext.StudyBibleTools
{
	/// <summary>Asks to update the Study Bible additions of a project to the latest format, and updates them.</summary>
	public class MigrateStudyBibleForm : Form, IModalWindow
	{
		private readonly ScrText scrText;

		public MigrateStudyBibleForm(ScrText scrText)
		{
			this.scrText = scrText;
			InitializeComponent();
			ParatextLocalizer.Ctrl(this);
			// Runs after ParatextLocalizer.Ctrl, so the name goes into the label text as it stands
			// after localizing.
			lblMessage.Text = string.Format(lblMessage.Text, scrText.Name);
		}

		public AlertResult ShowModalWindow(IComponent owningControl = null)
		{
			// An owner that is not a Control becomes null, and the dialog is then shown with no
			// owner.
			return ShowDialog(owningControl as Control).ToAlertResult();
		}

		private void btnUpdate_Click(object sender, EventArgs e)
		{
			Cursor = Cursors.WaitCursor;
			try
			{
				// If this throws, the finally block still restores the cursor and DialogResult is
				// never set.
				StudyBibleAdditions2Migrator.MigrateAndConfirm(scrText);
			}
			finally
			{
				Cursor = Cursors.Default;
			}
			DialogResult = DialogResult.OK;
		}

		#region Windows Form Designer generated code

		private Label lblMessage;

		private void InitializeComponent()
		{
			lblMessage = new Label { Text = "The Study Bible additions of {0} must be updated to the latest format before they can be edited. " +
				"Older versions will no longer open them.", Location = new System.Drawing.Point(12, 12), Size = new System.Drawing.Size(360, 60) };
			var btnUpdate = new Button { Text = "Update", Location = new System.Drawing.Point(204, 80) };
			btnUpdate.Click += btnUpdate_Click;
			var btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new System.Drawing.Point(285, 80) };
			ClientSize = new System.Drawing.Size(372, 115);
			Controls.AddRange(new Control[] { lblMessage, btnUpdate, btnCancel });
			AcceptButton = btnUpdate;
			CancelButton = btnCancel;
			Text = "Update Study Bible Additions";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			MinimizeBox = MaximizeBox = false;
		}

		#endregion
	}
}
