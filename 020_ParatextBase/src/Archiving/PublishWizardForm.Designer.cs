namespace Paratext.Base.Archiving
{
	partial class PublishWizardForm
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PublishWizardForm));
			this.uiStep2Label = new System.Windows.Forms.Label();
			this.uiPanel = new System.Windows.Forms.Panel();
			this.uiPublish = new System.Windows.Forms.Button();
			this.uiNext = new System.Windows.Forms.Button();
			this.uiBack = new System.Windows.Forms.Button();
			this.uiCancel = new System.Windows.Forms.Button();
			this.uiStep3Label = new System.Windows.Forms.Label();
			this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.uiStep5Label = new System.Windows.Forms.Label();
			this.flowLayoutPanel2 = new System.Windows.Forms.FlowLayoutPanel();
			this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
			this.uiFolderBrowserDialog = new PtxUtils.UI.FolderBrowserDialogAdapter();
			this.theme = new Paratext.Base.Themes.ThemeExtender();
			this.tableLayoutPanel1.SuspendLayout();
			this.flowLayoutPanel2.SuspendLayout();
			this.tableLayoutPanel2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.theme)).BeginInit();
			this.SuspendLayout();
			// 
			// uiStep2Label
			// 
			this.uiStep2Label.AutoSize = true;
			this.uiStep2Label.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.uiStep2Label.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.uiStep2Label.Location = new System.Drawing.Point(0, 0);
			this.uiStep2Label.Margin = new System.Windows.Forms.Padding(0);
			this.uiStep2Label.Name = "uiStep2Label";
			this.uiStep2Label.Size = new System.Drawing.Size(53, 15);
			this.uiStep2Label.TabIndex = 2;
			this.uiStep2Label.Text = "1. Details";
			this.theme.SetThemeForeColor(this.uiStep2Label, "text_normal");
			// 
			// uiPanel
			// 
			this.uiPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.uiPanel.Location = new System.Drawing.Point(2, 23);
			this.uiPanel.Margin = new System.Windows.Forms.Padding(2);
			this.uiPanel.Name = "uiPanel";
			this.uiPanel.Size = new System.Drawing.Size(610, 405);
			this.uiPanel.TabIndex = 3;
			this.theme.SetThemeForeColor(this.uiPanel, "text_normal");
			// 
			// uiPublish
			// 
			this.uiPublish.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.uiPublish.AutoSize = true;
			this.uiPublish.Enabled = false;
			this.uiPublish.Location = new System.Drawing.Point(534, 2);
			this.uiPublish.Margin = new System.Windows.Forms.Padding(2);
			this.uiPublish.Name = "uiPublish";
			this.uiPublish.Size = new System.Drawing.Size(74, 23);
			this.uiPublish.TabIndex = 4;
			this.uiPublish.Text = "Create";
			this.theme.SetThemeForeColor(this.uiPublish, "text_normal");
			this.uiPublish.UseVisualStyleBackColor = true;
			this.uiPublish.Click += new System.EventHandler(this.uiPublish_Click);
			// 
			// uiNext
			// 
			this.uiNext.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.uiNext.AutoSize = true;
			this.uiNext.Location = new System.Drawing.Point(456, 2);
			this.uiNext.Margin = new System.Windows.Forms.Padding(2);
			this.uiNext.Name = "uiNext";
			this.uiNext.Size = new System.Drawing.Size(74, 23);
			this.uiNext.TabIndex = 5;
			this.uiNext.Text = "Next >>";
			this.theme.SetThemeForeColor(this.uiNext, "text_normal");
			this.uiNext.UseVisualStyleBackColor = true;
			this.uiNext.Click += new System.EventHandler(this.uiNext_Click);
			// 
			// uiBack
			// 
			this.uiBack.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.uiBack.AutoSize = true;
			this.uiBack.Location = new System.Drawing.Point(384, 2);
			this.uiBack.Margin = new System.Windows.Forms.Padding(2);
			this.uiBack.Name = "uiBack";
			this.uiBack.Size = new System.Drawing.Size(68, 23);
			this.uiBack.TabIndex = 6;
			this.uiBack.Text = "<< Back";
			this.theme.SetThemeForeColor(this.uiBack, "text_normal");
			this.uiBack.UseVisualStyleBackColor = true;
			this.uiBack.Click += new System.EventHandler(this.uiBack_Click);
			// 
			// uiCancel
			// 
			this.uiCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.uiCancel.AutoSize = true;
			this.uiCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.uiCancel.Location = new System.Drawing.Point(2, 2);
			this.uiCancel.Margin = new System.Windows.Forms.Padding(2);
			this.uiCancel.Name = "uiCancel";
			this.uiCancel.Size = new System.Drawing.Size(77, 23);
			this.uiCancel.TabIndex = 7;
			this.uiCancel.Text = "Cancel";
			this.theme.SetThemeForeColor(this.uiCancel, "text_normal");
			this.uiCancel.UseVisualStyleBackColor = true;
			this.uiCancel.Click += new System.EventHandler(this.uiClose_Click);
			// 
			// uiStep3Label
			// 
			this.uiStep3Label.AutoSize = true;
			this.uiStep3Label.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.uiStep3Label.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.uiStep3Label.Location = new System.Drawing.Point(53, 0);
			this.uiStep3Label.Margin = new System.Windows.Forms.Padding(0);
			this.uiStep3Label.Name = "uiStep3Label";
			this.uiStep3Label.Size = new System.Drawing.Size(66, 15);
			this.uiStep3Label.TabIndex = 8;
			this.uiStep3Label.Text = "2. Metadata";
			this.theme.SetThemeForeColor(this.uiStep3Label, "text_normal");
			// 
			// flowLayoutPanel1
			// 
			this.flowLayoutPanel1.AutoSize = true;
			this.flowLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.flowLayoutPanel1.Location = new System.Drawing.Point(0, 0);
			this.flowLayoutPanel1.Margin = new System.Windows.Forms.Padding(0);
			this.flowLayoutPanel1.Name = "flowLayoutPanel1";
			this.flowLayoutPanel1.Size = new System.Drawing.Size(0, 0);
			this.flowLayoutPanel1.TabIndex = 9;
			this.theme.SetThemeForeColor(this.flowLayoutPanel1, "text_normal");
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.tableLayoutPanel1.ColumnCount = 4;
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel1.Controls.Add(this.uiPublish, 3, 0);
			this.tableLayoutPanel1.Controls.Add(this.uiNext, 2, 0);
			this.tableLayoutPanel1.Controls.Add(this.uiBack, 1, 0);
			this.tableLayoutPanel1.Controls.Add(this.uiCancel, 0, 0);
			this.tableLayoutPanel1.Location = new System.Drawing.Point(2, 432);
			this.tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(2);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 1;
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.Size = new System.Drawing.Size(610, 27);
			this.tableLayoutPanel1.TabIndex = 10;
			this.theme.SetThemeForeColor(this.tableLayoutPanel1, "text_normal");
			// 
			// uiStep5Label
			// 
			this.uiStep5Label.AutoSize = true;
			this.uiStep5Label.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.uiStep5Label.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.uiStep5Label.Location = new System.Drawing.Point(119, 0);
			this.uiStep5Label.Margin = new System.Windows.Forms.Padding(0);
			this.uiStep5Label.Name = "uiStep5Label";
			this.uiStep5Label.Size = new System.Drawing.Size(52, 15);
			this.uiStep5Label.TabIndex = 12;
			this.uiStep5Label.Text = "3. Create";
			this.theme.SetThemeForeColor(this.uiStep5Label, "text_normal");
			// 
			// flowLayoutPanel2
			// 
			this.flowLayoutPanel2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.flowLayoutPanel2.AutoSize = true;
			this.flowLayoutPanel2.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.flowLayoutPanel2.Controls.Add(this.uiStep2Label);
			this.flowLayoutPanel2.Controls.Add(this.uiStep3Label);
			this.flowLayoutPanel2.Controls.Add(this.uiStep5Label);
			this.flowLayoutPanel2.Location = new System.Drawing.Point(3, 3);
			this.flowLayoutPanel2.Name = "flowLayoutPanel2";
			this.flowLayoutPanel2.Size = new System.Drawing.Size(608, 15);
			this.flowLayoutPanel2.TabIndex = 13;
			this.theme.SetThemeForeColor(this.flowLayoutPanel2, "text_normal");
			// 
			// tableLayoutPanel2
			// 
			this.tableLayoutPanel2.ColumnCount = 1;
			this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel2.Controls.Add(this.flowLayoutPanel2, 0, 0);
			this.tableLayoutPanel2.Controls.Add(this.tableLayoutPanel1, 0, 2);
			this.tableLayoutPanel2.Controls.Add(this.uiPanel, 0, 1);
			this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel2.Location = new System.Drawing.Point(0, 0);
			this.tableLayoutPanel2.Name = "tableLayoutPanel2";
			this.tableLayoutPanel2.RowCount = 3;
			this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel2.Size = new System.Drawing.Size(614, 461);
			this.tableLayoutPanel2.TabIndex = 14;
			this.theme.SetThemeForeColor(this.tableLayoutPanel2, "text_normal");
			// 
			// uiFolderBrowserDialog
			// 
			this.uiFolderBrowserDialog.Description = "";
			this.uiFolderBrowserDialog.Location = new System.Drawing.Point(0, 0);
			this.uiFolderBrowserDialog.Name = "uiFolderBrowserDialog";
			this.uiFolderBrowserDialog.RootFolder = System.Environment.SpecialFolder.Desktop;
			this.uiFolderBrowserDialog.SelectedPath = "";
			this.uiFolderBrowserDialog.ShowNewFolderButton = true;
			this.uiFolderBrowserDialog.Size = new System.Drawing.Size(0, 0);
			this.uiFolderBrowserDialog.TabIndex = 0;
			// 
			// PublishWizardForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.uiCancel;
			this.ClientSize = new System.Drawing.Size(614, 461);
			this.Controls.Add(this.tableLayoutPanel2);
			this.Controls.Add(this.flowLayoutPanel1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Margin = new System.Windows.Forms.Padding(2);
			this.Name = "PublishWizardForm";
			this.Text = "Create Bundle (don't localize)";
			this.Load += new System.EventHandler(this.ExportWizardForm_Load);
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.flowLayoutPanel2.ResumeLayout(false);
			this.flowLayoutPanel2.PerformLayout();
			this.tableLayoutPanel2.ResumeLayout(false);
			this.tableLayoutPanel2.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.theme)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.Label uiStep2Label;
		private System.Windows.Forms.Panel uiPanel;
		private System.Windows.Forms.Button uiPublish;
		private System.Windows.Forms.Button uiNext;
		private System.Windows.Forms.Button uiBack;
		private System.Windows.Forms.Button uiCancel;
		private System.Windows.Forms.Label uiStep3Label;
		private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		private System.Windows.Forms.Label uiStep5Label;
		private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel2;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
		private PtxUtils.UI.FolderBrowserDialogAdapter uiFolderBrowserDialog;
		private Paratext.Base.Themes.ThemeExtender theme;
	}
}
