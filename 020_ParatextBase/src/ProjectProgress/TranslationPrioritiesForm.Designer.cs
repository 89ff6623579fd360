namespace Paratext.Base.ProjectProgress
{
	partial class TranslationPrioritiesForm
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
			tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			btnAdd = new System.Windows.Forms.Button();
			btnRemove = new System.Windows.Forms.Button();
			btnUp = new System.Windows.Forms.Button();
			btnDown = new System.Windows.Forms.Button();
			tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
			btnCancel = new System.Windows.Forms.Button();
			btnOk = new System.Windows.Forms.Button();
			btnChoosePriority = new System.Windows.Forms.Button();
			lstUnprioritized = new HtmlVirtualListControl();
			lstPriorities = new HtmlVirtualListControl();
			lblUnprioritized = new System.Windows.Forms.Label();
			lblPriorities = new System.Windows.Forms.Label();
			themeExtender1 = new Themes.ThemeExtender();
			tableLayoutPanel1.SuspendLayout();
			tableLayoutPanel2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(themeExtender1)).BeginInit();
			SuspendLayout();
			// 
			// tableLayoutPanel1
			// 
			tableLayoutPanel1.ColumnCount = 6;
			tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 30F));
			tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 60F));
			tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 70F));
			tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			tableLayoutPanel1.Controls.Add(btnAdd, 2, 3);
			tableLayoutPanel1.Controls.Add(btnRemove, 2, 4);
			tableLayoutPanel1.Controls.Add(btnUp, 4, 3);
			tableLayoutPanel1.Controls.Add(btnDown, 4, 4);
			tableLayoutPanel1.Controls.Add(tableLayoutPanel2, 1, 6);
			tableLayoutPanel1.Controls.Add(lstUnprioritized, 1, 2);
			tableLayoutPanel1.Controls.Add(lstPriorities, 3, 2);
			tableLayoutPanel1.Controls.Add(lblUnprioritized, 1, 1);
			tableLayoutPanel1.Controls.Add(lblPriorities, 3, 1);
			tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
			tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
			tableLayoutPanel1.Name = "tableLayoutPanel1";
			tableLayoutPanel1.RowCount = 7;
			tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 12F));
			tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
			tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
			tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			tableLayoutPanel1.Size = new System.Drawing.Size(800, 450);
			tableLayoutPanel1.TabIndex = 0;
			themeExtender1.SetThemeForeColor(tableLayoutPanel1, "text_normal");
			// 
			// btnAdd
			// 
			btnAdd.Location = new System.Drawing.Point(221, 185);
			btnAdd.Name = "btnAdd";
			btnAdd.Size = new System.Drawing.Size(54, 32);
			btnAdd.TabIndex = 6;
			themeExtender1.SetThemeButtonAsLink(btnAdd, false);
			themeExtender1.SetThemeForeColor(btnAdd, "text_normal");
			themeExtender1.SetThemeImage(btnAdd, "addarrow");
			btnAdd.UseVisualStyleBackColor = true;
			btnAdd.Click += btnAdd_Click;
			// 
			// btnRemove
			// 
			btnRemove.Location = new System.Drawing.Point(221, 223);
			btnRemove.Name = "btnRemove";
			btnRemove.Size = new System.Drawing.Size(54, 32);
			btnRemove.TabIndex = 7;
			themeExtender1.SetThemeButtonAsLink(btnRemove, false);
			themeExtender1.SetThemeForeColor(btnRemove, "text_normal");
			themeExtender1.SetThemeImage(btnRemove, "removearrow");
			btnRemove.UseVisualStyleBackColor = true;
			btnRemove.Click += btnRemove_Click;
			// 
			// btnUp
			// 
			btnUp.Location = new System.Drawing.Point(744, 185);
			btnUp.Name = "btnUp";
			btnUp.Size = new System.Drawing.Size(32, 32);
			btnUp.TabIndex = 8;
			themeExtender1.SetThemeButtonAsLink(btnUp, false);
			themeExtender1.SetThemeForeColor(btnUp, "text_normal");
			themeExtender1.SetThemeImage(btnUp, "moveuparrow");
			btnUp.UseVisualStyleBackColor = true;
			btnUp.Click += btnUp_Click;
			// 
			// btnDown
			// 
			btnDown.Location = new System.Drawing.Point(744, 223);
			btnDown.Name = "btnDown";
			btnDown.Size = new System.Drawing.Size(32, 32);
			btnDown.TabIndex = 9;
			themeExtender1.SetThemeButtonAsLink(btnDown, false);
			themeExtender1.SetThemeForeColor(btnDown, "text_normal");
			themeExtender1.SetThemeImage(btnDown, "movedownarrow");
			btnDown.UseVisualStyleBackColor = true;
			btnDown.Click += btnDown_Click;
			// 
			// tableLayoutPanel2
			// 
			tableLayoutPanel2.AutoSize = true;
			tableLayoutPanel2.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			tableLayoutPanel2.ColumnCount = 3;
			tableLayoutPanel1.SetColumnSpan(tableLayoutPanel2, 4);
			tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			tableLayoutPanel2.Controls.Add(btnCancel, 2, 0);
			tableLayoutPanel2.Controls.Add(btnOk, 1, 0);
			tableLayoutPanel2.Controls.Add(btnChoosePriority, 0, 0);
			tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
			tableLayoutPanel2.Location = new System.Drawing.Point(23, 418);
			tableLayoutPanel2.Name = "tableLayoutPanel2";
			tableLayoutPanel2.RowCount = 1;
			tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			tableLayoutPanel2.Size = new System.Drawing.Size(753, 29);
			tableLayoutPanel2.TabIndex = 12;
			themeExtender1.SetThemeForeColor(tableLayoutPanel2, "text_normal");
			// 
			// btnCancel
			// 
			btnCancel.AutoSize = true;
			btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			btnCancel.Location = new System.Drawing.Point(630, 3);
			btnCancel.MinimumSize = new System.Drawing.Size(120, 0);
			btnCancel.Name = "btnCancel";
			btnCancel.Size = new System.Drawing.Size(120, 23);
			btnCancel.TabIndex = 11;
			btnCancel.Text = "Cancel";
			themeExtender1.SetThemeForeColor(btnCancel, "text_normal");
			btnCancel.UseVisualStyleBackColor = true;
			btnCancel.Click += btnCancel_Click;
			// 
			// btnOk
			// 
			btnOk.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			btnOk.AutoSize = true;
			btnOk.Location = new System.Drawing.Point(504, 3);
			btnOk.MinimumSize = new System.Drawing.Size(120, 0);
			btnOk.Name = "btnOk";
			btnOk.Size = new System.Drawing.Size(120, 23);
			btnOk.TabIndex = 10;
			btnOk.Text = "OK";
			themeExtender1.SetThemeForeColor(btnOk, "text_normal");
			btnOk.UseVisualStyleBackColor = true;
			btnOk.Click += btnOk_Click;
			// 
			// btnChoosePriority
			// 
			btnChoosePriority.AutoSize = true;
			btnChoosePriority.Location = new System.Drawing.Point(0, 3);
			btnChoosePriority.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
			btnChoosePriority.Name = "btnChoosePriority";
			btnChoosePriority.Size = new System.Drawing.Size(134, 23);
			btnChoosePriority.TabIndex = 12;
			btnChoosePriority.Text = "Select priority definition...";
			themeExtender1.SetThemeForeColor(btnChoosePriority, "text_normal");
			btnChoosePriority.UseVisualStyleBackColor = true;
			btnChoosePriority.Click += btnChoosePriority_Click;
			// 
			// lstUnprioritized
			// 
			lstUnprioritized.BackColor = System.Drawing.Color.White;
			lstUnprioritized.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			lstUnprioritized.Dock = System.Windows.Forms.DockStyle.Fill;
			lstUnprioritized.FollowHtml = null;
			lstUnprioritized.FooterHtml = "";
			lstUnprioritized.HeaderHtml = "";
			lstUnprioritized.Location = new System.Drawing.Point(22, 27);
			lstUnprioritized.Margin = new System.Windows.Forms.Padding(2);
			lstUnprioritized.Name = "lstUnprioritized";
			tableLayoutPanel1.SetRowSpan(lstUnprioritized, 4);
			lstUnprioritized.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
			lstUnprioritized.Size = new System.Drawing.Size(194, 386);
			lstUnprioritized.SmallChange = 0;
			lstUnprioritized.TabIndex = 13;
			lstUnprioritized.SelectedIndexChanged += lstUnprioritized_SelectedIndexChanged;
			lstUnprioritized.ItemChosen += lstUnprioritized_doubleClick;
			lstUnprioritized.RenderItem += lstUnprioritized_RenderItem;
			// 
			// lstPriorities
			// 
			lstPriorities.BackColor = System.Drawing.Color.White;
			lstPriorities.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			lstPriorities.Dock = System.Windows.Forms.DockStyle.Fill;
			lstPriorities.FollowHtml = null;
			lstPriorities.FooterHtml = "";
			lstPriorities.HeaderHtml = "";
			lstPriorities.Location = new System.Drawing.Point(280, 27);
			lstPriorities.Margin = new System.Windows.Forms.Padding(2);
			lstPriorities.Name = "lstPriorities";
			tableLayoutPanel1.SetRowSpan(lstPriorities, 4);
			lstPriorities.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
			lstPriorities.Size = new System.Drawing.Size(459, 386);
			lstPriorities.SmallChange = 0;
			lstPriorities.TabIndex = 15;
			lstPriorities.SelectedIndexChanged += lstPriorities_SelectedIndexChanged;
			lstPriorities.ItemChosen += lstPriorities_doubleClick;
			lstPriorities.RenderItem += lstPriorities_RenderItem;
			// 
			// lblUnprioritized
			// 
			lblUnprioritized.AutoSize = true;
			lblUnprioritized.Location = new System.Drawing.Point(23, 12);
			lblUnprioritized.Name = "lblUnprioritized";
			lblUnprioritized.Size = new System.Drawing.Size(65, 13);
			lblUnprioritized.TabIndex = 0;
			lblUnprioritized.Text = "Unprioritized";
			lblUnprioritized.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			themeExtender1.SetThemeForeColor(lblUnprioritized, "text_normal");
			// 
			// lblPriorities
			// 
			lblPriorities.AutoSize = true;
			lblPriorities.Location = new System.Drawing.Point(281, 12);
			lblPriorities.Name = "lblPriorities";
			lblPriorities.Size = new System.Drawing.Size(46, 13);
			lblPriorities.TabIndex = 1;
			lblPriorities.Text = "Priorities";
			lblPriorities.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			themeExtender1.SetThemeForeColor(lblPriorities, "text_normal");
			// 
			// TranslationPrioritiesForm
			// 
			AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			CancelButton = btnCancel;
			ClientSize = new System.Drawing.Size(800, 450);
			Controls.Add(tableLayoutPanel1);
			MinimumSize = new System.Drawing.Size(470, 240);
			Name = "TranslationPrioritiesForm";
			ShowInTaskbar = false;
			Text = "Define priorities: {0}";
			tableLayoutPanel1.ResumeLayout(false);
			tableLayoutPanel1.PerformLayout();
			tableLayoutPanel2.ResumeLayout(false);
			tableLayoutPanel2.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(themeExtender1)).EndInit();
			ResumeLayout(false);
		}

		#endregion

		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		private System.Windows.Forms.Label lblUnprioritized;
		private Themes.ThemeExtender themeExtender1;
		private System.Windows.Forms.Label lblPriorities;
		private System.Windows.Forms.Button btnAdd;
		private System.Windows.Forms.Button btnRemove;
		private System.Windows.Forms.Button btnUp;
		private System.Windows.Forms.Button btnDown;
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
		private HtmlVirtualListControl lstUnprioritized;
		private HtmlVirtualListControl lstPriorities;
		private System.Windows.Forms.Button btnChoosePriority;
	}
}
