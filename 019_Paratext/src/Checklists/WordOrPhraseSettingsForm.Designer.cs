using Paratext.Base.Themes;

namespace Paratext.Checklists
{
	partial class WordOrPhraseSettingsForm
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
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
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnOk = new System.Windows.Forms.Button();
			this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.lblHelpText = new System.Windows.Forms.Label();
			this.chkMatchByMorphology = new System.Windows.Forms.CheckBox();
			this.panel1 = new System.Windows.Forms.Panel();
			this.layoutPanelSearchSettings = new System.Windows.Forms.TableLayoutPanel();
			this.theme = new Paratext.Base.Themes.ThemeExtender();
			((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
			this.tableLayoutPanel1.SuspendLayout();
			this.panel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.theme)).BeginInit();
			this.SuspendLayout();
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(306, 80);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 1;
			this.btnCancel.Text = "Cancel";
			this.theme.SetThemeForeColor(this.btnCancel, "text_normal");
			this.btnCancel.UseVisualStyleBackColor = true;
			// 
			// btnOk
			// 
			this.btnOk.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.btnOk.Location = new System.Drawing.Point(225, 80);
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new System.Drawing.Size(75, 23);
			this.btnOk.TabIndex = 2;
			this.btnOk.Text = "OK";
			this.theme.SetThemeForeColor(this.btnOk, "text_normal");
			this.btnOk.UseVisualStyleBackColor = true;
			this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
			// 
			// errorProvider
			// 
			this.errorProvider.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
			this.errorProvider.ContainerControl = this;
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.AutoSize = true;
			this.tableLayoutPanel1.ColumnCount = 2;
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel1.Controls.Add(this.btnCancel, 1, 3);
			this.tableLayoutPanel1.Controls.Add(this.btnOk, 0, 3);
			this.tableLayoutPanel1.Controls.Add(this.lblHelpText, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.chkMatchByMorphology, 0, 1);
			this.tableLayoutPanel1.Controls.Add(this.panel1, 0, 2);
			this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 4;
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.Size = new System.Drawing.Size(384, 106);
			this.tableLayoutPanel1.TabIndex = 3;
			this.theme.SetThemeForeColor(this.tableLayoutPanel1, "text_normal");
			// 
			// lblHelpText
			// 
			this.lblHelpText.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.lblHelpText.AutoSize = true;
			this.tableLayoutPanel1.SetColumnSpan(this.lblHelpText, 2);
			this.lblHelpText.Location = new System.Drawing.Point(3, 5);
			this.lblHelpText.Margin = new System.Windows.Forms.Padding(3, 5, 3, 3);
			this.lblHelpText.Name = "lblHelpText";
			this.lblHelpText.Size = new System.Drawing.Size(378, 13);
			this.lblHelpText.TabIndex = 4;
			this.lblHelpText.Text = "#Replace me! (don't localize)";
			this.theme.SetThemeForeColor(this.lblHelpText, "text_normal");
			// 
			// chkMatchByMorphology
			// 
			this.chkMatchByMorphology.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
			this.chkMatchByMorphology.AutoSize = true;
			this.tableLayoutPanel1.SetColumnSpan(this.chkMatchByMorphology, 2);
			this.chkMatchByMorphology.Location = new System.Drawing.Point(5, 24);
			this.chkMatchByMorphology.Margin = new System.Windows.Forms.Padding(5, 3, 3, 3);
			this.chkMatchByMorphology.Name = "chkMatchByMorphology";
			this.chkMatchByMorphology.Size = new System.Drawing.Size(281, 17);
			this.chkMatchByMorphology.TabIndex = 5;
			this.chkMatchByMorphology.Text = "Match using morphology defined in Biblical Terms tool.";
			this.theme.SetThemeForeColor(this.chkMatchByMorphology, "text_normal");
			this.chkMatchByMorphology.UseVisualStyleBackColor = true;
			// 
			// panel1
			// 
			this.panel1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.panel1.AutoScroll = true;
			this.panel1.AutoSize = true;
			this.tableLayoutPanel1.SetColumnSpan(this.panel1, 2);
			this.panel1.Controls.Add(this.layoutPanelSearchSettings);
			this.panel1.Location = new System.Drawing.Point(3, 47);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(378, 27);
			this.panel1.TabIndex = 6;
			this.theme.SetThemeForeColor(this.panel1, "text_normal");
			// 
			// layoutPanelSearchSettings
			// 
			this.layoutPanelSearchSettings.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.layoutPanelSearchSettings.AutoSize = true;
			this.layoutPanelSearchSettings.ColumnCount = 2;
			this.layoutPanelSearchSettings.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.layoutPanelSearchSettings.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.layoutPanelSearchSettings.Location = new System.Drawing.Point(6, 3);
			this.layoutPanelSearchSettings.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
			this.layoutPanelSearchSettings.Name = "layoutPanelSearchSettings";
			this.layoutPanelSearchSettings.RowCount = 1;
			this.layoutPanelSearchSettings.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.layoutPanelSearchSettings.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			this.layoutPanelSearchSettings.Size = new System.Drawing.Size(369, 20);
			this.layoutPanelSearchSettings.TabIndex = 3;
			this.theme.SetThemeForeColor(this.layoutPanelSearchSettings, "text_normal");
			// 
			// WordOrPhraseSettingsForm
			// 
			this.AcceptButton = this.btnOk;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoScroll = true;
			this.AutoSize = true;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(384, 106);
			this.Controls.Add(this.tableLayoutPanel1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MaximumSize = new System.Drawing.Size(3200, 600);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(16, 100);
			this.Name = "WordOrPhraseSettingsForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Word or Phrase Checklist Settings";
			this.Shown += new System.EventHandler(this.WordOrPhraseSettingsForm_Shown);
			((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.theme)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.ErrorProvider errorProvider;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		private System.Windows.Forms.TableLayoutPanel layoutPanelSearchSettings;
		private System.Windows.Forms.Label lblHelpText;
		private System.Windows.Forms.CheckBox chkMatchByMorphology;
		private System.Windows.Forms.Panel panel1;
		private ThemeExtender theme;
	}
}
