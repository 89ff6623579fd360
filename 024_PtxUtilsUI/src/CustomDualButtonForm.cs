/*
 * Builds a modal message dialog from a designer layout: an alert icon, a message, Yes/No buttons
 * with caller-supplied text, an optional Cancel button, a hidden "More help" button and a
 * confirmation checkbox. The public constructor reshapes that layout according to the options, and
 * the static Show overloads build it, show it modally, dispose it and return its DialogResult. Yes
 * returns Yes, No returns No, and Escape or Cancel returns Cancel.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using NetLoc;

namespace PtxUtils.UI
{
	public partial class CustomDualButtonForm : Form
	{
		/// <summary>
		/// Help callback taken from the options; while it is null the More help button stays hidden
		/// and clicking does nothing.
		/// </summary>
		Action displayHelp;

		/// <summary>
		/// Every public construction chains here, so the designer layout exists before the public
		/// constructor removes or moves controls, and right-to-left layout follows the Localizer
		/// setting.
		/// </summary>
		private CustomDualButtonForm()
		{
			this.InitializeComponent();
			if (Localizer.RightToLeft)
			{
			   this.RightToLeft = RightToLeft.Yes;
			   this.RightToLeftLayout = true;
			}
		}

		public CustomDualButtonForm(string message, string dialogTitle, string yesButtonText, string noButtonText,
						   AlertLevel level, CustomDualButtonFormOptions options = null) : this()
		{
			if (options == null)
				options = new CustomDualButtonFormOptions();

			this.lblMessage.Text = message;
			this.Text = dialogTitle;
			switch (level)
			{
				case AlertLevel.Info:
					this.pictureBoxIcon.Image = SystemIcons.Information.ToBitmap();
					break;
				case AlertLevel.Question:
					this.pictureBoxIcon.Image = SystemIcons.Question.ToBitmap();
					// In right-to-left layout the question icon is mirrored so it reads the right
					// way.
					if (Localizer.RightToLeft)
						this.pictureBoxIcon.Image.RotateFlip(RotateFlipType.RotateNoneFlipX);

					break;
				case AlertLevel.Warning:
					this.pictureBoxIcon.Image = SystemIcons.Warning.ToBitmap();
					break;
				case AlertLevel.Error:
					this.pictureBoxIcon.Image = SystemIcons.Error.ToBitmap();
					break;
			}

			if (options.DisplayHelp != null)
			{
				displayHelp = options.DisplayHelp;
				this.btnMoreHelp.Visible = true;
			}

			if (!options.ShowCancelButton)
			{
				this.tableLayoutPanel.Controls.Remove(this.btnCancel);
				// Without Cancel the message spans ColumnCount - 2 columns, so 3 of the 5, instead
				// of the designer's 4.
				this.tableLayoutPanel.SetColumnSpan(this.lblMessage, this.tableLayoutPanel.ColumnCount - 2);
			}

			this.btnYes.Text = yesButtonText;
			
			// An empty No text removes both buttons and puts Yes back in column 3, where No was;
			// if Yes is also empty, no Yes or No button is shown.
			if (!String.IsNullOrEmpty(noButtonText)) 
				this.btnNo.Text = noButtonText;
			else
			{
				this.tableLayoutPanel.Controls.Remove(this.btnNo);
				this.tableLayoutPanel.Controls.Remove(this.btnYes);

				if (!String.IsNullOrEmpty(yesButtonText))
					this.tableLayoutPanel.Controls.Add(this.btnYes, 3, 2);
			}
			
			// With Button2 as the default, No comes first in the tab order and takes focus.
			if (options.DefaultButton == AlertDefaultButton.Button2)
			{
				this.btnNo.TabIndex = 1;
				this.btnCancel.TabIndex = 2;
				this.btnYes.TabIndex = 3;
				this.btnNo.Focus();	
			}

			this.chkConfirm.Text = options.CheckBoxConfirmText;
			// Blank text collapses row 1 to zero height; otherwise Yes stays disabled until the
			// box is checked.
			if (string.IsNullOrWhiteSpace(options.CheckBoxConfirmText))
			{
				this.chkConfirm.Visible = false;
				this.tableLayoutPanel.RowStyles[1].SizeType = SizeType.Absolute;
				this.tableLayoutPanel.RowStyles[1].Height = 0;
			}
			else
			{
				this.chkConfirm.Visible = true;
				this.btnYes.Enabled = false;
			}

			if (options.Button1Image != null)
			{
				this.btnYes.Image = new Bitmap(options.Button1Image, new Size(16, 16));
				this.btnYes.ImageAlign = ContentAlignment.MiddleLeft;
				this.btnYes.TextImageRelation = TextImageRelation.ImageBeforeText;
				this.btnYes.TextAlign = ContentAlignment.MiddleCenter;
			}

			this.PerformLayout();
		}

		public static DialogResult Show(string message, string dialogTitle, string yesButtonText, string noButtonText,
						   AlertLevel level, CustomDualButtonFormOptions options = null)
		{
			using (var dlg = new CustomDualButtonForm(message, dialogTitle, yesButtonText, noButtonText, level, options))
			{
				return dlg.ShowDialog();
			}
		}

		public static DialogResult Show(IWin32Window owner, string message, string dialogTitle, string yesButtonText, string noButtonText,
						   AlertLevel level, CustomDualButtonFormOptions options = null)
		{
			using (var dlg = new CustomDualButtonForm(message, dialogTitle, yesButtonText, noButtonText, level, options))
			{
				return dlg.ShowDialog(owner);
			}
		}

		/// <summary>
		/// Escape closes with Cancel even when the Cancel button was removed.
		/// </summary>
		protected override bool ProcessDialogKey(Keys keyData)
		{
			if (keyData == Keys.Escape)
			{
				this.DialogResult = DialogResult.Cancel;
				return true;
			}

			return base.ProcessDialogKey(keyData);
		}

		private void btnKeep_Click(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.Yes;
		}

		private void btnDiscard_Click(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.No;
		}

		private void btnMoreHelp_Click(object sender, EventArgs e)
		{
			displayHelp?.Invoke();
		}

		private void chkConfirm_Checked(object sender, EventArgs e)
		{
			this.btnYes.Enabled = this.chkConfirm.Checked;
		}
	}
}
