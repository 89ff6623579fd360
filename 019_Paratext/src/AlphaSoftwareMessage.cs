/*
 * Shows a modal warning that this build is alpha software, then records in user settings the last
 * alpha version the user was warned about. After the dialog closes, the current version is
 * compared with the stored one. Only when the current one is newer, or none is stored, are the new
 * version saved and automatic updates possibly turned on.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using Paratext.Base.Themes;
using Paratext.Data;
using PtxUtils;
using PtxUtils.Extensions;
using PtxUtils.Progress;

namespace Paratext
{
	public class AlphaSoftwareMessage : Form
	{
		private IContainer components;
		private TableLayoutPanel tableLayoutPanel1;
		private TextBox txtMessage;
		private ThemeExtender themeExtender1;
		private Button cmdUnderstand;

		private AlphaSoftwareMessage()
		{
			InitializeComponent();
		}

		public static void ShowMessage(Form owner)
		{
			ProgressUtils.InvokeLaterOnUIThread(new ThreadStart(() =>
			{
				var asm = new AlphaSoftwareMessage();
				asm.ShowDialog(owner);
				// The dialog appears on every call, but settings are written only for a newer
				// version.
				if (UsingNewerAlphaVersion())
				{
					// Automatic updates are switched on only while internet use is still Ask or
					// Unknown; any other status leaves the setting untouched.
					if (InternetAccess.RawStatus == InternetUse.Ask ||
						InternetAccess.RawStatus == InternetUse.Unknown)
					{
						Properties.Settings.Default.AutomaticUpdates = true;
					}

					Properties.Settings.Default.LastAlphaVersion =
						ParatextInfo.ParatextVersion.ToString(3);
					Properties.Settings.Default.SafeSave();
				}
			}));
		}

		/// <summary>
		/// Compares major.minor.build: a stored "9.0.5" against a current "9.1.0" gives true, and
		/// an empty stored value also gives true.
		/// </summary>
		private static bool UsingNewerAlphaVersion()
		{
			if (string.IsNullOrEmpty(Properties.Settings.Default.LastAlphaVersion))
				return true;
			var currentVersion = new Version(ParatextInfo.ParatextVersion.ToString(3));
			var builtFrom = new Version(Properties.Settings.Default.LastAlphaVersion);
			return currentVersion > builtFrom;
		}

		private void AlphaSoftwareMessage_Shown(object sender, EventArgs e)
		{
			// A focused TextBox can show its text fully selected; clearing the selection leaves
			// the warning unhighlighted.
			txtMessage.SelectionLength = 0;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
				components.Dispose();
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.txtMessage = new System.Windows.Forms.TextBox();
			this.cmdUnderstand = new System.Windows.Forms.Button();
			this.themeExtender1 = new Paratext.Base.Themes.ThemeExtender();
			this.tableLayoutPanel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.themeExtender1)).BeginInit();
			this.SuspendLayout();
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.AutoSize = true;
			this.tableLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.tableLayoutPanel1.BackColor = System.Drawing.SystemColors.Control;
			this.tableLayoutPanel1.ColumnCount = 2;
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.AutoSize));
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			this.tableLayoutPanel1.Controls.Add(this.txtMessage, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.cmdUnderstand, 1, 1);
			this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 2;
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
			this.tableLayoutPanel1.Size = new System.Drawing.Size(552, 129);
			this.tableLayoutPanel1.TabIndex = 0;
			this.themeExtender1.SetThemeForeColor(this.tableLayoutPanel1, "text_normal");
			// 
			// txtMessage
			// 
			this.txtMessage.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(191)))), ((int)(((byte)(143)))));
			this.txtMessage.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.txtMessage.CausesValidation = false;
			this.tableLayoutPanel1.SetColumnSpan(this.txtMessage, 2);
			this.txtMessage.Dock = System.Windows.Forms.DockStyle.Fill;
			this.txtMessage.Location = new System.Drawing.Point(3, 3);
			this.txtMessage.Multiline = true;
			this.txtMessage.Name = "txtMessage";
			this.txtMessage.ReadOnly = true;
			this.txtMessage.Size = new System.Drawing.Size(546, 94);
			this.txtMessage.TabIndex = 0;
			this.txtMessage.Text = "This is an alpha version of Paratext. You will encounter bugs.\r\n\r\nOnly use this a" +
    "lpha version on project data that you have backed up, or on a copy of that data." +
    "";
			this.themeExtender1.SetThemeBackColor(this.txtMessage, "background_orange");
			this.themeExtender1.SetThemeForeColor(this.txtMessage, "text_normal");
			// 
			// cmdUnderstand
			// 
			this.cmdUnderstand.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.cmdUnderstand.Location = new System.Drawing.Point(474, 103);
			this.cmdUnderstand.Name = "cmdUnderstand";
			this.cmdUnderstand.Size = new System.Drawing.Size(75, 23);
			this.cmdUnderstand.TabIndex = 1;
			this.cmdUnderstand.Text = "I understand";
			this.themeExtender1.SetThemeForeColor(this.cmdUnderstand, "text_normal");
			this.cmdUnderstand.UseVisualStyleBackColor = true;
			// 
			// AlphaSoftwareMessage
			// 
			this.AcceptButton = this.cmdUnderstand;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(552, 129);
			this.Controls.Add(this.tableLayoutPanel1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "AlphaSoftwareMessage";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Use ALPHA software carefully";
			this.TopMost = true;
			this.Shown += new System.EventHandler(this.AlphaSoftwareMessage_Shown);
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.themeExtender1)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
