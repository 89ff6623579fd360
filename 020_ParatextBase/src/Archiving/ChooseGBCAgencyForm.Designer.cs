namespace Paratext.Base.Archiving
{
	partial class ChooseGBCAgencyForm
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChooseGBCAgencyForm));
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
			this.uiSelect = new System.Windows.Forms.Button();
			this.uiCancel = new System.Windows.Forms.Button();
			this.gbSelect = new System.Windows.Forms.GroupBox();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.uiSearch = new Paratext.Base.ScriptureEditor.SearchScrTextBox();
			this.uiAgencies = new HtmlVirtualListControl();
			this.tableLayoutPanel1.SuspendLayout();
			this.flowLayoutPanel1.SuspendLayout();
			this.gbSelect.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.SuspendLayout();
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.ColumnCount = 1;
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel1.Controls.Add(this.flowLayoutPanel1, 0, 2);
			this.tableLayoutPanel1.Controls.Add(this.gbSelect, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.uiAgencies, 0, 1);
			this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 3;
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.Size = new System.Drawing.Size(455, 405);
			this.tableLayoutPanel1.TabIndex = 0;
			// 
			// flowLayoutPanel1
			// 
			this.flowLayoutPanel1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.flowLayoutPanel1.AutoSize = true;
			this.flowLayoutPanel1.Controls.Add(this.uiSelect);
			this.flowLayoutPanel1.Controls.Add(this.uiCancel);
			this.flowLayoutPanel1.Location = new System.Drawing.Point(290, 373);
			this.flowLayoutPanel1.Name = "flowLayoutPanel1";
			this.flowLayoutPanel1.Size = new System.Drawing.Size(162, 29);
			this.flowLayoutPanel1.TabIndex = 0;
			// 
			// uiSelect
			// 
			this.uiSelect.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.uiSelect.Enabled = false;
			this.uiSelect.Location = new System.Drawing.Point(3, 3);
			this.uiSelect.Name = "uiSelect";
			this.uiSelect.Size = new System.Drawing.Size(75, 23);
			this.uiSelect.TabIndex = 2;
			this.uiSelect.Text = "Select";
			this.uiSelect.UseVisualStyleBackColor = true;
			// 
			// uiCancel
			// 
			this.uiCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.uiCancel.Location = new System.Drawing.Point(84, 3);
			this.uiCancel.Name = "uiCancel";
			this.uiCancel.Size = new System.Drawing.Size(75, 23);
			this.uiCancel.TabIndex = 3;
			this.uiCancel.Text = "Cancel";
			this.uiCancel.UseVisualStyleBackColor = true;
			this.uiCancel.Click += new System.EventHandler(this.uiCancel_Click);
			// 
			// gbSelect
			// 
			this.gbSelect.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.gbSelect.Controls.Add(this.pictureBox1);
			this.gbSelect.Controls.Add(this.uiSearch);
			this.gbSelect.Location = new System.Drawing.Point(149, 3);
			this.gbSelect.Name = "gbSelect";
			this.gbSelect.Size = new System.Drawing.Size(303, 52);
			this.gbSelect.TabIndex = 2;
			this.gbSelect.TabStop = false;
			this.gbSelect.Text = "Search";
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = global::Paratext.Base.Properties.Resources.search;
			this.pictureBox1.Location = new System.Drawing.Point(6, 19);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(16, 16);
			this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pictureBox1.TabIndex = 2;
			this.pictureBox1.TabStop = false;
			// 
			// uiSearch
			// 
			this.uiSearch.AcceptsReturn = false;
			this.uiSearch.BackColor = System.Drawing.Color.White;
			this.uiSearch.FontFeatures = null;
			this.uiSearch.Location = new System.Drawing.Point(28, 19);
			this.uiSearch.MaxLength = 2147483647;
			this.uiSearch.Multiline = false;
			this.uiSearch.Name = "uiSearch";
			this.uiSearch.ReadOnly = false;
			this.uiSearch.ScrollBars = System.Windows.Forms.ScrollBars.None;
			this.uiSearch.SearchText = "";
			this.uiSearch.SelectionLength = 0;
			this.uiSearch.SelectionStart = 0;
			this.uiSearch.Size = new System.Drawing.Size(259, 23);
			this.uiSearch.TabIndex = 0;
			this.uiSearch.Text = "Search";
			this.uiSearch.Title = null;
			this.uiSearch.TextChanged += new System.EventHandler(this.uiSearch_TextChanged);
			// 
			// uiAgencies
			// 
			this.uiAgencies.BackColor = System.Drawing.SystemColors.Control;
			this.uiAgencies.Css = "";
			this.uiAgencies.Dock = System.Windows.Forms.DockStyle.Fill;
			this.uiAgencies.HeaderHtml = "";
			this.uiAgencies.ItemCount = 0;
			this.uiAgencies.Location = new System.Drawing.Point(2, 60);
			this.uiAgencies.Margin = new System.Windows.Forms.Padding(2);
			this.uiAgencies.MinItemHeight = 12;
			this.uiAgencies.Name = "uiAgencies";
			this.uiAgencies.SelectionMode = System.Windows.Forms.SelectionMode.One;
			this.uiAgencies.Size = new System.Drawing.Size(451, 308);
			this.uiAgencies.TabIndex = 1;
			this.uiAgencies.SelectedIndexChanged += new System.EventHandler<SelectedIndexChangedEventArgs>(this.uiAgencies_SelectedIndexChanged);
			this.uiAgencies.RenderItem += new System.EventHandler<HtmlVirtualListItemRenderEventArgs>(this.uiAgencies_RenderItem);
			// 
			// ChooseGBCAgencyForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(455, 405);
			this.Controls.Add(this.tableLayoutPanel1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "ChooseGBCAgencyForm";
			this.Text = "Choose GBC Agency";
			this.Shown += new System.EventHandler(this.ChooseGBCAgencyForm_Shown);
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.flowLayoutPanel1.ResumeLayout(false);
			this.gbSelect.ResumeLayout(false);
			this.gbSelect.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.ResumeLayout(false);
		}

		#endregion

		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
		private System.Windows.Forms.Button uiCancel;
		private System.Windows.Forms.Button uiSelect;
		private Paratext.Base.ScriptureEditor.SearchScrTextBox uiSearch;
		private System.Windows.Forms.GroupBox gbSelect;
		private System.Windows.Forms.PictureBox pictureBox1;
		private HtmlVirtualListControl uiAgencies;
	}
}
