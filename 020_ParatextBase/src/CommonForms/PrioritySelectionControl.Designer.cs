namespace Paratext.Base.CommonForms
{
	partial class PrioritySelectionControl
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

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
			this.dgvPriorities = new PtxUtils.UI.SafeDataGridView();
			this.colCheckboxes = new System.Windows.Forms.DataGridViewCheckBoxColumn();
			this.colPriorityName = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.colScope = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.cbxCheckAll = new System.Windows.Forms.CheckBox();
			this.lbl_empty = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.dgvPriorities)).BeginInit();
			this.SuspendLayout();
			// 
			// dgvPriorities
			// 
			this.dgvPriorities.AllowUserToAddRows = false;
			this.dgvPriorities.AllowUserToDeleteRows = false;
			this.dgvPriorities.AllowUserToResizeColumns = false;
			this.dgvPriorities.AllowUserToResizeRows = false;
			this.dgvPriorities.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
			this.dgvPriorities.BackgroundColor = System.Drawing.SystemColors.Window;
			this.dgvPriorities.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.dgvPriorities.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
			this.dgvPriorities.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
			dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.ControlDark;
			dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
			dataGridViewCellStyle1.Padding = new System.Windows.Forms.Padding(3);
			dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
			dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
			dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
			this.dgvPriorities.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
			this.dgvPriorities.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dgvPriorities.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colCheckboxes,
            this.colPriorityName,
            this.colScope});
			this.dgvPriorities.Dock = System.Windows.Forms.DockStyle.Fill;
			this.dgvPriorities.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
			this.dgvPriorities.EnableHeadersVisualStyles = false;
			this.dgvPriorities.Location = new System.Drawing.Point(0, 0);
			this.dgvPriorities.Margin = new System.Windows.Forms.Padding(2);
			this.dgvPriorities.MultiSelect = false;
			this.dgvPriorities.Name = "dgvPriorities";
			this.dgvPriorities.RowHeadersVisible = false;
			this.dgvPriorities.RowTemplate.Height = 24;
			this.dgvPriorities.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.dgvPriorities.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
			this.dgvPriorities.Size = new System.Drawing.Size(484, 318);
			this.dgvPriorities.TabIndex = 0;
			this.dgvPriorities.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvPriorities_CellClick);
			this.dgvPriorities.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvPriorities_CellValueChanged);
			this.dgvPriorities.CurrentCellDirtyStateChanged += new System.EventHandler(this.dgvPriorities_CurrentCellDirtyStateChanged);
			this.dgvPriorities.SelectionChanged += new System.EventHandler(this.dgvPriorities_SelectionChanged);
			// 
			// colCheckboxes
			// 
			this.colCheckboxes.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
			this.colCheckboxes.Frozen = true;
			this.colCheckboxes.HeaderText = "";
			this.colCheckboxes.Name = "colCheckboxes";
			this.colCheckboxes.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			this.colCheckboxes.Width = 30;
			// 
			// colPriorityName
			// 
			this.colPriorityName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
			dataGridViewCellStyle2.Padding = new System.Windows.Forms.Padding(5, 0, 0, 0);
			this.colPriorityName.DefaultCellStyle = dataGridViewCellStyle2;
			this.colPriorityName.HeaderText = "Priority";
			this.colPriorityName.Name = "colPriorityName";
			this.colPriorityName.ReadOnly = true;
			this.colPriorityName.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			this.colPriorityName.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			this.colPriorityName.Width = 57;
			// 
			// colScope
			// 
			this.colScope.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			dataGridViewCellStyle3.Padding = new System.Windows.Forms.Padding(5, 0, 0, 0);
			this.colScope.DefaultCellStyle = dataGridViewCellStyle3;
			this.colScope.HeaderText = "Scope";
			this.colScope.Name = "colScope";
			this.colScope.ReadOnly = true;
			this.colScope.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			this.colScope.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// cbxCheckAll
			// 
			this.cbxCheckAll.AutoSize = true;
			this.cbxCheckAll.BackColor = System.Drawing.SystemColors.ControlDark;
			this.cbxCheckAll.Location = new System.Drawing.Point(8, 5);
			this.cbxCheckAll.Margin = new System.Windows.Forms.Padding(2);
			this.cbxCheckAll.Name = "cbxCheckAll";
			this.cbxCheckAll.Size = new System.Drawing.Size(15, 14);
			this.cbxCheckAll.TabIndex = 1;
			this.cbxCheckAll.UseVisualStyleBackColor = false;
			this.cbxCheckAll.CheckedChanged += new System.EventHandler(this.cbxCheckAll_CheckedChanged);
			// 
			// lbl_empty
			// 
			this.lbl_empty.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.lbl_empty.BackColor = System.Drawing.Color.Transparent;
			this.lbl_empty.Location = new System.Drawing.Point(3, 25);
			this.lbl_empty.Name = "lbl_empty";
			this.lbl_empty.Size = new System.Drawing.Size(478, 44);
			this.lbl_empty.TabIndex = 2;
			this.lbl_empty.Text = "No priorities defined for the project {0}";
			this.lbl_empty.Visible = false;
			// 
			// PrioritySelectionControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.lbl_empty);
			this.Controls.Add(this.cbxCheckAll);
			this.Controls.Add(this.dgvPriorities);
			this.Margin = new System.Windows.Forms.Padding(2);
			this.Name = "PrioritySelectionControl";
			this.Size = new System.Drawing.Size(484, 318);
			((System.ComponentModel.ISupportInitialize)(this.dgvPriorities)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private PtxUtils.UI.SafeDataGridView dgvPriorities;
		private System.Windows.Forms.CheckBox cbxCheckAll;
		private System.Windows.Forms.DataGridViewCheckBoxColumn colCheckboxes;
		private System.Windows.Forms.DataGridViewTextBoxColumn colPriorityName;
		private System.Windows.Forms.DataGridViewTextBoxColumn colScope;
		private System.Windows.Forms.Label lbl_empty;
	}
}
