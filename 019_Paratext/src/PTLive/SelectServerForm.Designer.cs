using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Paratext.Base.Themes;

namespace Paratext.PTLive
{
	partial class SelectServerForm
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private IContainer components;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.uiGroup = new System.Windows.Forms.GroupBox();
			this.uiInternetWCFWarning = new System.Windows.Forms.Label();
			this.uiInternetWarning = new System.Windows.Forms.Label();
			this.uiInternetWCFButton = new System.Windows.Forms.RadioButton();
			this.uiOtherName = new System.Windows.Forms.TextBox();
			this.uiOtherButton = new System.Windows.Forms.RadioButton();
			this.uiSelfButton = new System.Windows.Forms.RadioButton();
			this.uiDefaultButton = new System.Windows.Forms.RadioButton();
			this.uiInternetButton = new System.Windows.Forms.RadioButton();
			this.uiCancel = new System.Windows.Forms.Button();
			this.uiOK = new System.Windows.Forms.Button();
			this.uiError = new System.Windows.Forms.ErrorProvider(this.components);
			this.uiButtonFlow = new System.Windows.Forms.FlowLayoutPanel();
			this.theme = new Paratext.Base.Themes.ThemeExtender();
			this.uiGroup.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.uiError)).BeginInit();
			this.uiButtonFlow.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.theme)).BeginInit();
			this.SuspendLayout();
			// 
			// uiGroup
			// 
			this.uiGroup.AutoSize = true;
			this.uiGroup.Controls.Add(this.uiInternetWCFWarning);
			this.uiGroup.Controls.Add(this.uiInternetWarning);
			this.uiGroup.Controls.Add(this.uiInternetWCFButton);
			this.uiGroup.Controls.Add(this.uiOtherName);
			this.uiGroup.Controls.Add(this.uiOtherButton);
			this.uiGroup.Controls.Add(this.uiSelfButton);
			this.uiGroup.Controls.Add(this.uiDefaultButton);
			this.uiGroup.Controls.Add(this.uiInternetButton);
			this.uiGroup.Location = new System.Drawing.Point(18, 23);
			this.uiGroup.Margin = new System.Windows.Forms.Padding(0, 0, 20, 0);
			this.uiGroup.Name = "uiGroup";
			this.uiGroup.Size = new System.Drawing.Size(258, 249);
			this.uiGroup.TabIndex = 0;
			this.uiGroup.TabStop = false;
			this.uiGroup.Text = "Servers";
			this.theme.SetThemeForeColor(this.uiGroup, "text_normal");
			// 
			// uiInternetWCFWarning
			// 
			this.uiInternetWCFWarning.AutoEllipsis = true;
			this.uiInternetWCFWarning.Location = new System.Drawing.Point(38, 84);
			this.uiInternetWCFWarning.Name = "uiInternetWCFWarning";
			this.uiInternetWCFWarning.Size = new System.Drawing.Size(210, 13);
			this.uiInternetWCFWarning.TabIndex = 7;
			this.uiInternetWCFWarning.Text = "Not compatible with Paratext 9.2";
			this.theme.SetThemeForeColor(this.uiInternetWCFWarning, "text_normal");
			// 
			// uiInternetWarning
			// 
			this.uiInternetWarning.AutoEllipsis = true;
			this.uiInternetWarning.Location = new System.Drawing.Point(36, 42);
			this.uiInternetWarning.Name = "uiInternetWarning";
			this.uiInternetWarning.Size = new System.Drawing.Size(210, 13);
			this.uiInternetWarning.TabIndex = 6;
			this.uiInternetWarning.Text = "Not compatible with Paratext 9.1 and earlier";
			this.theme.SetThemeForeColor(this.uiInternetWarning, "text_normal");
			// 
			// uiInternetWCFButton
			// 
			this.uiInternetWCFButton.AutoEllipsis = true;
			this.uiInternetWCFButton.Location = new System.Drawing.Point(20, 65);
			this.uiInternetWCFButton.Name = "uiInternetWCFButton";
			this.uiInternetWCFButton.Size = new System.Drawing.Size(230, 17);
			this.uiInternetWCFButton.TabIndex = 5;
			this.uiInternetWCFButton.TabStop = true;
			this.uiInternetWCFButton.Text = "Internet (secondary)";
			this.theme.SetThemeForeColor(this.uiInternetWCFButton, "text_normal");
			this.uiInternetWCFButton.UseVisualStyleBackColor = true;
			this.uiInternetWCFButton.CheckedChanged += new System.EventHandler(this.uiInternetWCFButton_CheckedChanged);
			// 
			// uiOtherName
			// 
			this.uiError.SetIconAlignment(this.uiOtherName, System.Windows.Forms.ErrorIconAlignment.MiddleLeft);
			this.uiOtherName.Location = new System.Drawing.Point(39, 210);
			this.uiOtherName.Name = "uiOtherName";
			this.uiOtherName.Size = new System.Drawing.Size(213, 20);
			this.uiOtherName.TabIndex = 4;
			this.theme.SetThemeForeColor(this.uiOtherName, "text_normal");
			this.uiOtherName.TextChanged += new System.EventHandler(this.uiOtherName_TextChanged);
			this.uiOtherName.Enter += new System.EventHandler(this.uiOtherName_TextChanged);
			// 
			// uiOtherButton
			// 
			this.uiOtherButton.AutoEllipsis = true;
			this.uiOtherButton.Location = new System.Drawing.Point(20, 191);
			this.uiOtherButton.Name = "uiOtherButton";
			this.uiOtherButton.Size = new System.Drawing.Size(230, 17);
			this.uiOtherButton.TabIndex = 3;
			this.uiOtherButton.TabStop = true;
			this.uiOtherButton.Text = "Other computer name (or IPv4 address):";
			this.theme.SetThemeForeColor(this.uiOtherButton, "text_normal");
			this.uiOtherButton.UseVisualStyleBackColor = true;
			this.uiOtherButton.Click += new System.EventHandler(this.uiOtherButton_Click);
			// 
			// uiSelfButton
			// 
			this.uiSelfButton.AutoEllipsis = true;
			this.uiSelfButton.Location = new System.Drawing.Point(20, 149);
			this.uiSelfButton.Name = "uiSelfButton";
			this.uiSelfButton.Size = new System.Drawing.Size(230, 17);
			this.uiSelfButton.TabIndex = 2;
			this.uiSelfButton.TabStop = true;
			this.uiSelfButton.Text = "This computer";
			this.theme.SetThemeForeColor(this.uiSelfButton, "text_normal");
			this.uiSelfButton.UseVisualStyleBackColor = true;
			this.uiSelfButton.Click += new System.EventHandler(this.uiSelfButton_Click);
			// 
			// uiDefaultButton
			// 
			this.uiDefaultButton.AutoEllipsis = true;
			this.uiDefaultButton.Location = new System.Drawing.Point(20, 107);
			this.uiDefaultButton.Name = "uiDefaultButton";
			this.uiDefaultButton.Size = new System.Drawing.Size(230, 17);
			this.uiDefaultButton.TabIndex = 1;
			this.uiDefaultButton.TabStop = true;
			this.uiDefaultButton.Text = "Local default";
			this.theme.SetThemeForeColor(this.uiDefaultButton, "text_normal");
			this.uiDefaultButton.UseVisualStyleBackColor = true;
			this.uiDefaultButton.Click += new System.EventHandler(this.uiDefaultButton_Click);
			// 
			// uiInternetButton
			// 
			this.uiInternetButton.AutoEllipsis = true;
			this.uiInternetButton.Location = new System.Drawing.Point(20, 23);
			this.uiInternetButton.Name = "uiInternetButton";
			this.uiInternetButton.Size = new System.Drawing.Size(230, 17);
			this.uiInternetButton.TabIndex = 0;
			this.uiInternetButton.TabStop = true;
			this.uiInternetButton.Text = "Internet (primary)";
			this.theme.SetThemeForeColor(this.uiInternetButton, "text_normal");
			this.uiInternetButton.UseVisualStyleBackColor = true;
			this.uiInternetButton.Click += new System.EventHandler(this.uiInternetButton_Click);
			// 
			// uiCancel
			// 
			this.uiCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.uiCancel.Location = new System.Drawing.Point(168, 3);
			this.uiCancel.Name = "uiCancel";
			this.uiCancel.Size = new System.Drawing.Size(92, 30);
			this.uiCancel.TabIndex = 2;
			this.uiCancel.Text = "Cancel";
			this.theme.SetThemeForeColor(this.uiCancel, "text_normal");
			this.uiCancel.UseVisualStyleBackColor = true;
			// 
			// uiOK
			// 
			this.uiOK.AutoSize = true;
			this.uiOK.Location = new System.Drawing.Point(61, 3);
			this.uiOK.Name = "uiOK";
			this.uiOK.Size = new System.Drawing.Size(101, 30);
			this.uiOK.TabIndex = 3;
			this.uiOK.Text = "Start/Join session";
			this.theme.SetThemeForeColor(this.uiOK, "text_normal");
			this.uiOK.UseVisualStyleBackColor = true;
			this.uiOK.Click += new System.EventHandler(this.uiOK_Click);
			// 
			// uiError
			// 
			this.uiError.ContainerControl = this;
			// 
			// uiButtonFlow
			// 
			this.uiButtonFlow.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.uiButtonFlow.AutoSize = true;
			this.uiButtonFlow.Controls.Add(this.uiCancel);
			this.uiButtonFlow.Controls.Add(this.uiOK);
			this.uiButtonFlow.FlowDirection = System.Windows.Forms.FlowDirection.RightToLeft;
			this.uiButtonFlow.Location = new System.Drawing.Point(12, 286);
			this.uiButtonFlow.Name = "uiButtonFlow";
			this.uiButtonFlow.Size = new System.Drawing.Size(263, 36);
			this.uiButtonFlow.TabIndex = 4;
			this.theme.SetThemeForeColor(this.uiButtonFlow, "text_normal");
			// 
			// SelectServerForm
			// 
			this.AcceptButton = this.uiOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoSize = true;
			this.CancelButton = this.uiCancel;
			this.ClientSize = new System.Drawing.Size(305, 348);
			this.Controls.Add(this.uiButtonFlow);
			this.Controls.Add(this.uiGroup);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SelectServerForm";
			this.Text = "Select different server";
			this.Load += new System.EventHandler(this.SelectServerForm_Load);
			this.uiGroup.ResumeLayout(false);
			this.uiGroup.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.uiError)).EndInit();
			this.uiButtonFlow.ResumeLayout(false);
			this.uiButtonFlow.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.theme)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.GroupBox uiGroup;
		private System.Windows.Forms.RadioButton uiDefaultButton;
		private System.Windows.Forms.RadioButton uiInternetButton;
		private System.Windows.Forms.RadioButton uiSelfButton;
		private System.Windows.Forms.Button uiCancel;
		private System.Windows.Forms.Button uiOK;
		private System.Windows.Forms.RadioButton uiOtherButton;
		private System.Windows.Forms.TextBox uiOtherName;
		private System.Windows.Forms.ErrorProvider uiError;
		private System.Windows.Forms.FlowLayoutPanel uiButtonFlow;
		private Paratext.Base.Themes.ThemeExtender theme;
		private System.Windows.Forms.RadioButton uiInternetWCFButton;
		private System.Windows.Forms.Label uiInternetWCFWarning;
		private System.Windows.Forms.Label uiInternetWarning;
	}
}
