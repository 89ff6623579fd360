namespace Paratext.Checking
{
	partial class CapitalizationSetupForm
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
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.btnClose = new System.Windows.Forms.Button();
			this.lblDescription = new System.Windows.Forms.Label();
			this.linkMarkerInventory = new System.Windows.Forms.LinkLabel();
			this.linkPunctuationInventory = new System.Windows.Forms.LinkLabel();
			this.linkMixedInventory = new System.Windows.Forms.LinkLabel();
			this.lblMarkerInventoryStatus = new System.Windows.Forms.Label();
			this.lblPunctuationInventoryStatus = new System.Windows.Forms.Label();
			this.lblMixedInventoryStatus = new System.Windows.Forms.Label();
			this.btnUpdateInventory = new System.Windows.Forms.Button();
			this.themeExtender1 = new Paratext.Base.Themes.ThemeExtender();
			this.tableLayoutPanel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.themeExtender1)).BeginInit();
			this.SuspendLayout();
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.ColumnCount = 3;
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel1.Controls.Add(this.btnClose, 2, 5);
			this.tableLayoutPanel1.Controls.Add(this.lblDescription, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.linkMarkerInventory, 1, 1);
			this.tableLayoutPanel1.Controls.Add(this.linkPunctuationInventory, 1, 2);
			this.tableLayoutPanel1.Controls.Add(this.linkMixedInventory, 1, 3);
			this.tableLayoutPanel1.Controls.Add(this.lblMarkerInventoryStatus, 0, 1);
			this.tableLayoutPanel1.Controls.Add(this.lblPunctuationInventoryStatus, 0, 2);
			this.tableLayoutPanel1.Controls.Add(this.lblMixedInventoryStatus, 0, 3);
			this.tableLayoutPanel1.Controls.Add(this.btnUpdateInventory, 0, 5);
			this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
			this.tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(4);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.Padding = new System.Windows.Forms.Padding(13, 12, 13, 6);
			this.tableLayoutPanel1.RowCount = 6;
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.Size = new System.Drawing.Size(523, 176);
			this.tableLayoutPanel1.TabIndex = 0;
			this.themeExtender1.SetThemeForeColor(this.tableLayoutPanel1, "text_normal");
			// 
			// btnClose
			// 
			this.btnClose.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnClose.Location = new System.Drawing.Point(406, 138);
			this.btnClose.Margin = new System.Windows.Forms.Padding(4);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new System.Drawing.Size(100, 28);
			this.btnClose.TabIndex = 0;
			this.btnClose.Text = "Close";
			this.themeExtender1.SetThemeForeColor(this.btnClose, "text_normal");
			this.btnClose.UseVisualStyleBackColor = true;
			this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
			// 
			// lblDescription
			// 
			this.lblDescription.AutoSize = true;
			this.tableLayoutPanel1.SetColumnSpan(this.lblDescription, 3);
			this.lblDescription.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lblDescription.Location = new System.Drawing.Point(17, 12);
			this.lblDescription.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.lblDescription.Name = "lblDescription";
			this.lblDescription.Size = new System.Drawing.Size(489, 28);
			this.lblDescription.TabIndex = 1;
			this.lblDescription.Text = "The following checking inventories need to be completed to run the Capitalization check on {0}:";
			this.themeExtender1.SetThemeForeColor(this.lblDescription, "text_normal");
			// 
			// linkMarkerInventory
			// 
			this.linkMarkerInventory.AutoSize = true;
			this.linkMarkerInventory.Dock = System.Windows.Forms.DockStyle.Fill;
			this.linkMarkerInventory.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.linkMarkerInventory.Location = new System.Drawing.Point(57, 44);
			this.linkMarkerInventory.Margin = new System.Windows.Forms.Padding(4);
			this.linkMarkerInventory.Name = "linkMarkerInventory";
			this.linkMarkerInventory.Size = new System.Drawing.Size(341, 16);
			this.linkMarkerInventory.TabIndex = 2;
			this.linkMarkerInventory.TabStop = true;
			this.linkMarkerInventory.Text = "Markers followed by lowercase";
			this.linkMarkerInventory.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.themeExtender1.SetThemeForeColor(this.linkMarkerInventory, "text_normal");
			this.linkMarkerInventory.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkMarkerInventory_LinkClicked);
			// 
			// linkPunctuationInventory
			// 
			this.linkPunctuationInventory.AutoSize = true;
			this.linkPunctuationInventory.Dock = System.Windows.Forms.DockStyle.Fill;
			this.linkPunctuationInventory.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.linkPunctuationInventory.Location = new System.Drawing.Point(57, 68);
			this.linkPunctuationInventory.Margin = new System.Windows.Forms.Padding(4);
			this.linkPunctuationInventory.Name = "linkPunctuationInventory";
			this.linkPunctuationInventory.Size = new System.Drawing.Size(341, 17);
			this.linkPunctuationInventory.TabIndex = 3;
			this.linkPunctuationInventory.TabStop = true;
			this.linkPunctuationInventory.Text = "Punctuation followed by lowercase";
			this.linkPunctuationInventory.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.themeExtender1.SetThemeForeColor(this.linkPunctuationInventory, "text_normal");
			this.linkPunctuationInventory.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkPunctuationInventory_LinkClicked);
			// 
			// linkMixedInventory
			// 
			this.linkMixedInventory.AutoSize = true;
			this.linkMixedInventory.Dock = System.Windows.Forms.DockStyle.Fill;
			this.linkMixedInventory.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.linkMixedInventory.Location = new System.Drawing.Point(57, 93);
			this.linkMixedInventory.Margin = new System.Windows.Forms.Padding(4);
			this.linkMixedInventory.Name = "linkMixedInventory";
			this.linkMixedInventory.Size = new System.Drawing.Size(341, 17);
			this.linkMixedInventory.TabIndex = 4;
			this.linkMixedInventory.TabStop = true;
			this.linkMixedInventory.Text = "Mixed capitalization";
			this.linkMixedInventory.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.themeExtender1.SetThemeForeColor(this.linkMixedInventory, "text_normal");
			this.linkMixedInventory.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkMixedInventory_LinkClicked);
			// 
			// lblMarkerInventoryStatus
			// 
			this.lblMarkerInventoryStatus.Location = new System.Drawing.Point(17, 40);
			this.lblMarkerInventoryStatus.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.lblMarkerInventoryStatus.Name = "lblMarkerInventoryStatus";
			this.lblMarkerInventoryStatus.Size = new System.Drawing.Size(32, 23);
			this.lblMarkerInventoryStatus.TabIndex = 5;
			this.lblMarkerInventoryStatus.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.themeExtender1.SetThemeForeColor(this.lblMarkerInventoryStatus, "text_normal");
			this.themeExtender1.SetThemeImage(this.lblMarkerInventoryStatus, "warning");
			// 
			// lblPunctuationInventoryStatus
			// 
			this.lblPunctuationInventoryStatus.Location = new System.Drawing.Point(17, 64);
			this.lblPunctuationInventoryStatus.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.lblPunctuationInventoryStatus.Name = "lblPunctuationInventoryStatus";
			this.lblPunctuationInventoryStatus.Size = new System.Drawing.Size(32, 23);
			this.lblPunctuationInventoryStatus.TabIndex = 6;
			this.lblPunctuationInventoryStatus.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.themeExtender1.SetThemeForeColor(this.lblPunctuationInventoryStatus, "text_normal");
			this.themeExtender1.SetThemeImage(this.lblPunctuationInventoryStatus, "warning");
			// 
			// lblMixedInventoryStatus
			// 
			this.lblMixedInventoryStatus.Location = new System.Drawing.Point(17, 89);
			this.lblMixedInventoryStatus.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.lblMixedInventoryStatus.Name = "lblMixedInventoryStatus";
			this.lblMixedInventoryStatus.Size = new System.Drawing.Size(32, 23);
			this.lblMixedInventoryStatus.TabIndex = 7;
			this.themeExtender1.SetThemeForeColor(this.lblMixedInventoryStatus, "text_normal");
			this.themeExtender1.SetThemeImage(this.lblMixedInventoryStatus, "warning");
			// 
			// btnUpdateInventory
			// 
			this.btnUpdateInventory.AutoSize = true;
			this.btnUpdateInventory.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.tableLayoutPanel1.SetColumnSpan(this.btnUpdateInventory, 2);
			this.btnUpdateInventory.Location = new System.Drawing.Point(16, 137);
			this.btnUpdateInventory.Margin = new System.Windows.Forms.Padding(4);
			this.btnUpdateInventory.Name = "btnUpdateInventory";
			this.btnUpdateInventory.Size = new System.Drawing.Size(157, 28);
			this.btnUpdateInventory.TabIndex = 8;
			this.btnUpdateInventory.Text = "Refresh";
			this.themeExtender1.SetThemeForeColor(this.btnUpdateInventory, "text_normal");
			this.btnUpdateInventory.UseVisualStyleBackColor = true;
			this.btnUpdateInventory.Visible = false;
			this.btnUpdateInventory.Click += new System.EventHandler(this.btnUpdateInventory_Click);
			// 
			// CapitalizationSetupForm
			// 
			this.AcceptButton = this.btnClose;
			this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(523, 200);
			this.Controls.Add(this.tableLayoutPanel1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.KeyPreview = true;
			this.Margin = new System.Windows.Forms.Padding(4);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CapitalizationSetupForm";
			this.ShowIcon = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Checking inventories required for Capitalization check: {0}";
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.themeExtender1)).EndInit();
			this.ResumeLayout(false);

		}

		#endregion

		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		private System.Windows.Forms.Button btnClose;
		private Paratext.Base.Themes.ThemeExtender themeExtender1;
		private System.Windows.Forms.Label lblDescription;
		private System.Windows.Forms.LinkLabel linkMarkerInventory;
		private System.Windows.Forms.LinkLabel linkPunctuationInventory;
		private System.Windows.Forms.LinkLabel linkMixedInventory;
		private System.Windows.Forms.Label lblMarkerInventoryStatus;
		private System.Windows.Forms.Label lblPunctuationInventoryStatus;
		private System.Windows.Forms.Label lblMixedInventoryStatus;
		private System.Windows.Forms.Button btnUpdateInventory;
	}
}
