/*
 * Shows a small modal dialog that lets the user choose whether the bar chart includes books at 0%
 * and at 100%. The constructor seeds both checkboxes and the ShowEmpty/ShowComplete properties
 * from the caller's values. Each checkbox handler copies its state into its property as soon as it
 * is toggled. The properties therefore change even when the user then cancels, so the caller must
 * check DialogResult before using them.
 */
using System;
using System.Windows.Forms;
using NetLoc;
using Paratext.Base.Themes;

namespace Paratext.ProjectProgress
{
	public class BarChartSettingsForm : Form
	{
		private System.ComponentModel.IContainer components;
		private TableLayoutPanel tableLayoutPanel1;
		private Label lblTitleForCheckBoxes;
		private CheckBox chkBxShowEmpty;
		private CheckBox chkBxShowFull;
		private Button btnOK;
		private Button btnCancel;
		private ThemeExtender theme;
		
		/// <summary>
		/// Runs the designer setup before localization so the localizer can find every control; the
		/// public constructor chains here first.
		/// </summary>
		private BarChartSettingsForm()
		{
			InitializeComponent();
			ParatextLocalizer.Ctrl(this);
		}

		public BarChartSettingsForm(string scrTextName, bool showEmpty, bool showFull) : this()
		{
			// The title set in InitializeComponent (possibly replaced by localization) must keep
			// its {0} placeholder, which receives the project name.
			Text = string.Format(Text, scrTextName);
			// Setting Checked raises CheckedChanged only when the value changes (the designer
			// default is true), so the property is also assigned directly to cover the unchanged
			// case.
			chkBxShowEmpty.Checked = ShowEmpty = showEmpty;
			chkBxShowFull.Checked = ShowComplete = showFull;
		}

		public bool ShowEmpty { get; private set; }
		public bool ShowComplete { get; private set; }


		private void btnOK_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.OK;
			Close();
		}

		private void chkBxShowEmpty_CheckedChanged(object sender, EventArgs e)
		{
			ShowEmpty = chkBxShowEmpty.Checked;
		}

		private void chkBxShowFull_CheckedChanged(object sender, EventArgs e)
		{
			ShowComplete = chkBxShowFull.Checked;
		}

		
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		
		private void InitializeComponent()
		{
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.lblTitleForCheckBoxes = new System.Windows.Forms.Label();
			this.chkBxShowEmpty = new System.Windows.Forms.CheckBox();
			this.chkBxShowFull = new System.Windows.Forms.CheckBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.theme = new Paratext.Base.Themes.ThemeExtender();
			this.tableLayoutPanel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.theme)).BeginInit();
			this.SuspendLayout();
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.ColumnCount = 3;
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel1.Controls.Add(this.lblTitleForCheckBoxes, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.chkBxShowEmpty, 1, 0);
			this.tableLayoutPanel1.Controls.Add(this.chkBxShowFull, 1, 1);
			this.tableLayoutPanel1.Controls.Add(this.btnOK, 1, 3);
			this.tableLayoutPanel1.Controls.Add(this.btnCancel, 2, 3);
			this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 4;
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.Size = new System.Drawing.Size(329, 84);
			this.tableLayoutPanel1.TabIndex = 0;
			this.theme.SetThemeForeColor(this.tableLayoutPanel1, "text_normal");
			// 
			// lblTitleForCheckBoxes
			// 
			this.lblTitleForCheckBoxes.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.lblTitleForCheckBoxes.AutoSize = true;
			this.lblTitleForCheckBoxes.Location = new System.Drawing.Point(3, 5);
			this.lblTitleForCheckBoxes.Name = "lblTitleForCheckBoxes";
			this.lblTitleForCheckBoxes.Size = new System.Drawing.Size(103, 13);
			this.lblTitleForCheckBoxes.TabIndex = 0;
			this.lblTitleForCheckBoxes.Text = "Book Progress Bars:";
			this.theme.SetThemeForeColor(this.lblTitleForCheckBoxes, "text_normal");
			// 
			// chkBxShowEmpty
			// 
			this.chkBxShowEmpty.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.chkBxShowEmpty.AutoSize = true;
			this.chkBxShowEmpty.Checked = true;
			this.chkBxShowEmpty.CheckState = System.Windows.Forms.CheckState.Checked;
			this.tableLayoutPanel1.SetColumnSpan(this.chkBxShowEmpty, 2);
			this.chkBxShowEmpty.Location = new System.Drawing.Point(112, 3);
			this.chkBxShowEmpty.Name = "chkBxShowEmpty";
			this.chkBxShowEmpty.Size = new System.Drawing.Size(214, 17);
			this.chkBxShowEmpty.TabIndex = 1;
			this.chkBxShowEmpty.Text = "Show books with no progress (0%)";
			this.theme.SetThemeForeColor(this.chkBxShowEmpty, "text_normal");
			this.chkBxShowEmpty.UseVisualStyleBackColor = true;
			this.chkBxShowEmpty.CheckedChanged += new System.EventHandler(this.chkBxShowEmpty_CheckedChanged);
			// 
			// chkBxShowFull
			// 
			this.chkBxShowFull.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.chkBxShowFull.AutoSize = true;
			this.chkBxShowFull.Checked = true;
			this.chkBxShowFull.CheckState = System.Windows.Forms.CheckState.Checked;
			this.tableLayoutPanel1.SetColumnSpan(this.chkBxShowFull, 2);
			this.chkBxShowFull.Location = new System.Drawing.Point(112, 26);
			this.chkBxShowFull.Name = "chkBxShowFull";
			this.chkBxShowFull.Size = new System.Drawing.Size(214, 17);
			this.chkBxShowFull.TabIndex = 2;
			this.chkBxShowFull.Text = "Show completed books (100%)";
			this.theme.SetThemeForeColor(this.chkBxShowFull, "text_normal");
			this.chkBxShowFull.UseVisualStyleBackColor = true;
			this.chkBxShowFull.CheckedChanged += new System.EventHandler(this.chkBxShowFull_CheckedChanged);
			// 
			// btnOK
			// 
			this.btnOK.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.btnOK.Location = new System.Drawing.Point(170, 58);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(75, 23);
			this.btnOK.TabIndex = 3;
			this.btnOK.Text = "OK";
			this.theme.SetThemeForeColor(this.btnOK, "text_normal");
			this.btnOK.UseVisualStyleBackColor = true;
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(251, 58);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 4;
			this.btnCancel.Text = "Cancel";
			this.theme.SetThemeForeColor(this.btnCancel, "text_normal");
			this.btnCancel.UseVisualStyleBackColor = true;
			// 
			// BarChartSettingsForm
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(329, 84);
			this.ControlBox = false;
			this.Controls.Add(this.tableLayoutPanel1);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "BarChartSettingsForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Bar Chart Settings - {0}";
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.theme)).EndInit();
			this.ResumeLayout(false);

		}
	}
}
