using System;

namespace Paratext.Base.ProjectProgress
{
	partial class LocalizeNameAndDescriptionForm
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.tblMainPanel = new System.Windows.Forms.TableLayoutPanel();
			this.lblScrLang = new System.Windows.Forms.Label();
			this.cmbSourceLanguage = new System.Windows.Forms.ComboBox();
			this.lblTargetLanguage = new System.Windows.Forms.Label();
			this.cmbTargetLanguage = new System.Windows.Forms.ComboBox();
			this.lblSrcName = new System.Windows.Forms.Label();
			this.txtSourceName = new System.Windows.Forms.TextBox();
			this.lblTargetName = new System.Windows.Forms.Label();
			this.txtTargetName = new System.Windows.Forms.TextBox();
			this.lblSourceDesc = new System.Windows.Forms.Label();
			this.txtSourceDesc = new System.Windows.Forms.TextBox();
			this.txtTargetDesc = new System.Windows.Forms.TextBox();
			this.lblTargetDesc = new System.Windows.Forms.Label();
			this.tblButtonPanel = new System.Windows.Forms.TableLayoutPanel();
			this.cmdOk = new System.Windows.Forms.Button();
			this.cmdCancel = new System.Windows.Forms.Button();
			this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
			this.themeExtender = new Paratext.Base.Themes.ThemeExtender();
			this.tblMainPanel.SuspendLayout();
			this.tblButtonPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.themeExtender)).BeginInit();
			this.SuspendLayout();
			// 
			// tblMainPanel
			// 
			this.tblMainPanel.ColumnCount = 6;
			this.tblMainPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tblMainPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 10F));
			this.tblMainPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.tblMainPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tblMainPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 10F));
			this.tblMainPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.tblMainPanel.Controls.Add(this.lblScrLang, 0, 0);
			this.tblMainPanel.Controls.Add(this.cmbSourceLanguage, 2, 0);
			this.tblMainPanel.Controls.Add(this.lblTargetLanguage, 3, 0);
			this.tblMainPanel.Controls.Add(this.cmbTargetLanguage, 5, 0);
			this.tblMainPanel.Controls.Add(this.lblSrcName, 0, 1);
			this.tblMainPanel.Controls.Add(this.txtSourceName, 2, 1);
			this.tblMainPanel.Controls.Add(this.lblTargetName, 3, 1);
			this.tblMainPanel.Controls.Add(this.txtTargetName, 5, 1);
			this.tblMainPanel.Controls.Add(this.lblSourceDesc, 0, 2);
			this.tblMainPanel.Controls.Add(this.txtSourceDesc, 2, 2);
			this.tblMainPanel.Controls.Add(this.txtTargetDesc, 5, 2);
			this.tblMainPanel.Controls.Add(this.lblTargetDesc, 3, 2);
			this.tblMainPanel.Controls.Add(this.tblButtonPanel, 5, 3);
			this.tblMainPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tblMainPanel.Location = new System.Drawing.Point(0, 0);
			this.tblMainPanel.Name = "tblMainPanel";
			this.tblMainPanel.RowCount = 4;
			this.tblMainPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tblMainPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tblMainPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tblMainPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tblMainPanel.Size = new System.Drawing.Size(685, 396);
			this.tblMainPanel.TabIndex = 0;
			this.themeExtender.SetThemeForeColor(this.tblMainPanel, "text_normal");
			// 
			// lblScrLang
			// 
			this.lblScrLang.AutoSize = true;
			this.lblScrLang.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lblScrLang.Location = new System.Drawing.Point(3, 0);
			this.lblScrLang.Name = "lblScrLang";
			this.lblScrLang.Size = new System.Drawing.Size(95, 27);
			this.lblScrLang.TabIndex = 0;
			this.lblScrLang.Text = "Source Language:";
			this.lblScrLang.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.themeExtender.SetThemeForeColor(this.lblScrLang, "text_normal");
			// 
			// cmbSourceLanguage
			// 
			this.cmbSourceLanguage.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.cmbSourceLanguage.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbSourceLanguage.FormattingEnabled = true;
			this.cmbSourceLanguage.Location = new System.Drawing.Point(114, 3);
			this.cmbSourceLanguage.Name = "cmbSourceLanguage";
			this.cmbSourceLanguage.Size = new System.Drawing.Size(227, 21);
			this.cmbSourceLanguage.TabIndex = 0;
			this.themeExtender.SetThemeForeColor(this.cmbSourceLanguage, "text_normal");
			this.cmbSourceLanguage.SelectedIndexChanged += new System.EventHandler(this.cmbSourceLanguage_SelectedIndexChanged);
			// 
			// lblTargetLanguage
			// 
			this.lblTargetLanguage.AutoSize = true;
			this.lblTargetLanguage.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lblTargetLanguage.Location = new System.Drawing.Point(347, 0);
			this.lblTargetLanguage.Name = "lblTargetLanguage";
			this.lblTargetLanguage.Size = new System.Drawing.Size(92, 27);
			this.lblTargetLanguage.TabIndex = 2;
			this.lblTargetLanguage.Text = "Target Language:";
			this.lblTargetLanguage.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.themeExtender.SetThemeForeColor(this.lblTargetLanguage, "text_normal");
			// 
			// cmbTargetLanguage
			// 
			this.cmbTargetLanguage.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.cmbTargetLanguage.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbTargetLanguage.FormattingEnabled = true;
			this.cmbTargetLanguage.Location = new System.Drawing.Point(455, 3);
			this.cmbTargetLanguage.Name = "cmbTargetLanguage";
			this.cmbTargetLanguage.Size = new System.Drawing.Size(227, 21);
			this.cmbTargetLanguage.TabIndex = 3;
			this.themeExtender.SetThemeForeColor(this.cmbTargetLanguage, "text_normal");
			this.cmbTargetLanguage.SelectedIndexChanged += new System.EventHandler(this.cmbTargetLanguage_SelectedIndexChanged);
			// 
			// lblSrcName
			// 
			this.lblSrcName.AutoSize = true;
			this.lblSrcName.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lblSrcName.Location = new System.Drawing.Point(3, 27);
			this.lblSrcName.Name = "lblSrcName";
			this.lblSrcName.Size = new System.Drawing.Size(95, 26);
			this.lblSrcName.TabIndex = 4;
			this.lblSrcName.Text = "Name:";
			this.lblSrcName.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.themeExtender.SetThemeForeColor(this.lblSrcName, "text_normal");
			// 
			// txtSourceName
			// 
			this.txtSourceName.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.txtSourceName.Location = new System.Drawing.Point(114, 30);
			this.txtSourceName.MaxLength = 60;
			this.txtSourceName.Name = "txtSourceName";
			this.txtSourceName.ReadOnly = true;
			this.txtSourceName.Size = new System.Drawing.Size(227, 20);
			this.txtSourceName.TabIndex = 1;
			this.themeExtender.SetThemeForeColor(this.txtSourceName, "text_normal");
			// 
			// lblTargetName
			// 
			this.lblTargetName.AutoSize = true;
			this.lblTargetName.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lblTargetName.Location = new System.Drawing.Point(347, 27);
			this.lblTargetName.Name = "lblTargetName";
			this.lblTargetName.Size = new System.Drawing.Size(92, 26);
			this.lblTargetName.TabIndex = 6;
			this.lblTargetName.Text = "Name:";
			this.lblTargetName.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.themeExtender.SetThemeForeColor(this.lblTargetName, "text_normal");
			// 
			// txtTargetName
			// 
			this.txtTargetName.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.txtTargetName.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(252)))), ((int)(((byte)(252)))), ((int)(((byte)(252)))));
			this.errorProvider.SetIconAlignment(this.txtTargetName, System.Windows.Forms.ErrorIconAlignment.MiddleLeft);
			this.txtTargetName.Location = new System.Drawing.Point(455, 30);
			this.txtTargetName.MaxLength = 150;
			this.txtTargetName.Name = "txtTargetName";
			this.txtTargetName.Size = new System.Drawing.Size(227, 20);
			this.txtTargetName.TabIndex = 4;
			this.themeExtender.SetThemeBackColor(this.txtTargetName, "background_window");
			this.themeExtender.SetThemeForeColor(this.txtTargetName, "text_normal");
			this.txtTargetName.TextChanged += new System.EventHandler(this.txtTargetName_TextChanged);
			// 
			// lblSourceDesc
			// 
			this.lblSourceDesc.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.lblSourceDesc.AutoSize = true;
			this.lblSourceDesc.Location = new System.Drawing.Point(0, 58);
			this.lblSourceDesc.Margin = new System.Windows.Forms.Padding(0, 5, 0, 3);
			this.lblSourceDesc.Name = "lblSourceDesc";
			this.lblSourceDesc.Size = new System.Drawing.Size(101, 13);
			this.lblSourceDesc.TabIndex = 8;
			this.lblSourceDesc.Text = "Description:";
			this.lblSourceDesc.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.themeExtender.SetThemeForeColor(this.lblSourceDesc, "text_normal");
			// 
			// txtSourceDesc
			// 
			this.txtSourceDesc.Dock = System.Windows.Forms.DockStyle.Fill;
			this.txtSourceDesc.Location = new System.Drawing.Point(114, 56);
			this.txtSourceDesc.Multiline = true;
			this.txtSourceDesc.Name = "txtSourceDesc";
			this.txtSourceDesc.ReadOnly = true;
			this.txtSourceDesc.Size = new System.Drawing.Size(227, 302);
			this.txtSourceDesc.TabIndex = 2;
			this.themeExtender.SetThemeForeColor(this.txtSourceDesc, "text_normal");
			// 
			// txtTargetDesc
			// 
			this.txtTargetDesc.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(252)))), ((int)(((byte)(252)))), ((int)(((byte)(252)))));
			this.txtTargetDesc.Dock = System.Windows.Forms.DockStyle.Fill;
			this.txtTargetDesc.Location = new System.Drawing.Point(455, 56);
			this.txtTargetDesc.Multiline = true;
			this.txtTargetDesc.Name = "txtTargetDesc";
			this.txtTargetDesc.Size = new System.Drawing.Size(227, 302);
			this.txtTargetDesc.TabIndex = 5;
			this.themeExtender.SetThemeBackColor(this.txtTargetDesc, "background_window");
			this.themeExtender.SetThemeForeColor(this.txtTargetDesc, "text_normal");
			this.txtTargetDesc.TextChanged += new System.EventHandler(this.txtTargetDesc_TextChanged);
			// 
			// lblTargetDesc
			// 
			this.lblTargetDesc.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.lblTargetDesc.AutoSize = true;
			this.lblTargetDesc.Location = new System.Drawing.Point(344, 58);
			this.lblTargetDesc.Margin = new System.Windows.Forms.Padding(0, 5, 0, 3);
			this.lblTargetDesc.Name = "lblTargetDesc";
			this.lblTargetDesc.Size = new System.Drawing.Size(98, 13);
			this.lblTargetDesc.TabIndex = 11;
			this.lblTargetDesc.Text = "Description";
			this.lblTargetDesc.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.themeExtender.SetThemeForeColor(this.lblTargetDesc, "text_normal");
			// 
			// tblButtonPanel
			// 
			this.tblButtonPanel.AutoSize = true;
			this.tblButtonPanel.ColumnCount = 2;
			this.tblButtonPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tblButtonPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tblButtonPanel.Controls.Add(this.cmdOk, 0, 0);
			this.tblButtonPanel.Controls.Add(this.cmdCancel, 1, 0);
			this.tblButtonPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tblButtonPanel.Location = new System.Drawing.Point(455, 364);
			this.tblButtonPanel.Name = "tblButtonPanel";
			this.tblButtonPanel.RowCount = 1;
			this.tblButtonPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tblButtonPanel.Size = new System.Drawing.Size(227, 29);
			this.tblButtonPanel.TabIndex = 12;
			this.themeExtender.SetThemeForeColor(this.tblButtonPanel, "text_normal");
			// 
			// cmdOk
			// 
			this.cmdOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.cmdOk.Location = new System.Drawing.Point(68, 3);
			this.cmdOk.Name = "cmdOk";
			this.cmdOk.Size = new System.Drawing.Size(75, 23);
			this.cmdOk.TabIndex = 0;
			this.cmdOk.Text = "OK";
			this.themeExtender.SetThemeForeColor(this.cmdOk, "text_normal");
			this.cmdOk.UseVisualStyleBackColor = true;
			this.cmdOk.Click += new System.EventHandler(this.cmdOk_Click);
			// 
			// cmdCancel
			// 
			this.cmdCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cmdCancel.Location = new System.Drawing.Point(149, 3);
			this.cmdCancel.Name = "cmdCancel";
			this.cmdCancel.Size = new System.Drawing.Size(75, 23);
			this.cmdCancel.TabIndex = 1;
			this.cmdCancel.Text = "Cancel";
			this.themeExtender.SetThemeForeColor(this.cmdCancel, "text_normal");
			this.cmdCancel.UseVisualStyleBackColor = true;
			// 
			// errorProvider
			// 
			this.errorProvider.ContainerControl = this;
			// 
			// LocalizeNameAndDescriptionForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.cmdCancel;
			this.ClientSize = new System.Drawing.Size(685, 396);
			this.Controls.Add(this.tblMainPanel);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(460, 125);
			this.Name = "LocalizeNameAndDescriptionForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Localize Name and Description";
			this.tblMainPanel.ResumeLayout(false);
			this.tblMainPanel.PerformLayout();
			this.tblButtonPanel.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.themeExtender)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		private System.Windows.Forms.TableLayoutPanel tblMainPanel;
		private System.Windows.Forms.Label lblScrLang;
		private System.Windows.Forms.ComboBox cmbSourceLanguage;
		private System.Windows.Forms.Label lblTargetLanguage;
		private System.Windows.Forms.ComboBox cmbTargetLanguage;
		private System.Windows.Forms.Label lblSrcName;
		private System.Windows.Forms.TextBox txtSourceName;
		private System.Windows.Forms.Label lblTargetName;
		private System.Windows.Forms.TextBox txtTargetName;
		private System.Windows.Forms.Label lblSourceDesc;
		private System.Windows.Forms.TextBox txtSourceDesc;
		private System.Windows.Forms.TextBox txtTargetDesc;
		private System.Windows.Forms.Label lblTargetDesc;
		private System.Windows.Forms.TableLayoutPanel tblButtonPanel;
		private System.Windows.Forms.Button cmdOk;
		private System.Windows.Forms.Button cmdCancel;
		private Paratext.Base.Themes.ThemeExtender themeExtender;
		private System.Windows.Forms.ErrorProvider errorProvider;
	}
}
