/*
 * Modal dialog that lists the books that already have assignments and asks whether copying
 * assignments into them should overwrite those assignments or fill only unassigned tasks and
 * checks. The caller reads SelectedAction after the dialog closes with OK.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using NetLoc;
using SIL.Scripture;
using Paratext.Data.ProjectProgress;
using Paratext.Base.Themes;
using PtxUtils.Extensions;

namespace Paratext.ProjectProgress
{
	public class ChooseCopyAssignmentsActionForm : Form
	{
		private System.ComponentModel.IContainer components;
		private TableLayoutPanel tableLayoutPanel1;
		private Label lblDescription;
		private Label lblBooksWithAssignments;
		private Button btnAssignTasks;
		private Button btnCancel;
		private RadioButton rdoOnlyUnassignedTasks;
		private RadioButton rdoOverwriteAssignments;
		private Label lblQuestion;
		private ThemeExtender theme;

		public ChooseCopyAssignmentsActionForm()
		{
			InitializeComponent();
			this.Ctrl();
		}

		public ChooseCopyAssignmentsActionForm(List<int> booksWithAssignments) : this()
		{
			// Assign stays disabled until either radio button changes, so the user must pick an
			// option first.
			btnAssignTasks.Enabled = false;

			var booksText = new System.Text.StringBuilder(booksWithAssignments.Count * 5);
			// Book ids are laid out six per line, with two spaces between ids. For 8 books that
			// gives six ids, a line break, then two ids, and no break after the last id.
			for (int i = 0; i < booksWithAssignments.Count; i++)
			{
				if (i % 6 != 0)
					booksText.Append("  ");
				booksText.Append(Canon.BookNumberToId(booksWithAssignments[i]));
				if (i % 6 == 5 && i < booksWithAssignments.Count - 1)
					booksText.Append("\r\n");
			}

			lblBooksWithAssignments.Text = booksText.ToString();
		}

		/// <summary>
		/// Any state other than the unassigned-only radio being checked reads as Overwrite.
		/// </summary>
		public AssignmentsAction SelectedAction =>
			rdoOnlyUnassignedTasks.Checked ? AssignmentsAction.UnassignedOnly : AssignmentsAction.Overwrite;

		#region Local methods
		private void RadioButtonClicked(object sender, System.EventArgs e)
		{
			btnAssignTasks.Enabled = true;
		}
		#endregion

		#region IDisposable Members
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}
		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.lblDescription = new System.Windows.Forms.Label();
			this.lblBooksWithAssignments = new System.Windows.Forms.Label();
			this.btnAssignTasks = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.rdoOnlyUnassignedTasks = new System.Windows.Forms.RadioButton();
			this.rdoOverwriteAssignments = new System.Windows.Forms.RadioButton();
			this.lblQuestion = new System.Windows.Forms.Label();
			this.theme = new Paratext.Base.Themes.ThemeExtender();
			this.tableLayoutPanel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.theme)).BeginInit();
			this.SuspendLayout();
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.AutoSize = true;
			this.tableLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.tableLayoutPanel1.ColumnCount = 3;
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel1.Controls.Add(this.lblDescription, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.lblBooksWithAssignments, 0, 1);
			this.tableLayoutPanel1.Controls.Add(this.btnAssignTasks, 1, 5);
			this.tableLayoutPanel1.Controls.Add(this.btnCancel, 2, 5);
			this.tableLayoutPanel1.Controls.Add(this.rdoOnlyUnassignedTasks, 0, 3);
			this.tableLayoutPanel1.Controls.Add(this.rdoOverwriteAssignments, 0, 4);
			this.tableLayoutPanel1.Controls.Add(this.lblQuestion, 0, 2);
			this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 6;
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.Size = new System.Drawing.Size(464, 221);
			this.tableLayoutPanel1.TabIndex = 0;
			this.theme.SetThemeForeColor(this.tableLayoutPanel1, "text_normal");
			// 
			// lblDescription
			// 
			this.lblDescription.AutoSize = true;
			this.tableLayoutPanel1.SetColumnSpan(this.lblDescription, 3);
			this.lblDescription.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lblDescription.Location = new System.Drawing.Point(3, 0);
			this.lblDescription.Name = "lblDescription";
			this.lblDescription.Padding = new System.Windows.Forms.Padding(0, 8, 0, 0);
			this.lblDescription.Size = new System.Drawing.Size(458, 21);
			this.lblDescription.TabIndex = 0;
			this.lblDescription.Text = "Tasks/checks are already assigned or partly assigned in the following books:";
			this.theme.SetThemeForeColor(this.lblDescription, "text_normal");
			// 
			// lblBooksWithAssignments
			// 
			this.lblBooksWithAssignments.AutoSize = true;
			this.tableLayoutPanel1.SetColumnSpan(this.lblBooksWithAssignments, 3);
			this.lblBooksWithAssignments.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lblBooksWithAssignments.Font = new System.Drawing.Font("Microsoft Sans Serif",
				8.25F, System.Drawing.FontStyle.Bold,
				System.Drawing.GraphicsUnit.Point,
				((byte)(0)));
			this.lblBooksWithAssignments.Location = new System.Drawing.Point(3, 21);
			this.lblBooksWithAssignments.Name = "lblBooksWithAssignments";
			this.lblBooksWithAssignments.Padding = new System.Windows.Forms.Padding(20, 8, 0, 0);
			this.lblBooksWithAssignments.Size = new System.Drawing.Size(458, 79);
			this.lblBooksWithAssignments.TabIndex = 1;
			this.theme.SetThemeForeColor(this.lblBooksWithAssignments, "text_normal");
			// 
			// btnAssignTasks
			// 
			this.btnAssignTasks.AutoSize = true;
			this.btnAssignTasks.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.btnAssignTasks.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnAssignTasks.Dock = System.Windows.Forms.DockStyle.Fill;
			this.btnAssignTasks.Location = new System.Drawing.Point(215, 195);
			this.btnAssignTasks.Margin = new System.Windows.Forms.Padding(3, 20, 3, 3);
			this.btnAssignTasks.MinimumSize = new System.Drawing.Size(120, 0);
			this.btnAssignTasks.Name = "btnAssignTasks";
			this.btnAssignTasks.Size = new System.Drawing.Size(120, 23);
			this.btnAssignTasks.TabIndex = 2;
			this.btnAssignTasks.Text = "Assign";
			this.theme.SetThemeForeColor(this.btnAssignTasks, "text_normal");
			this.btnAssignTasks.UseVisualStyleBackColor = true;
			// 
			// btnCancel
			// 
			this.btnCancel.AutoSize = true;
			this.btnCancel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(341, 195);
			this.btnCancel.Margin = new System.Windows.Forms.Padding(3, 20, 3, 3);
			this.btnCancel.MinimumSize = new System.Drawing.Size(120, 0);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(120, 23);
			this.btnCancel.TabIndex = 3;
			this.btnCancel.Text = "Cancel";
			this.theme.SetThemeForeColor(this.btnCancel, "text_normal");
			this.btnCancel.UseVisualStyleBackColor = true;
			// 
			// rdoOnlyUnassignedTasks
			// 
			this.rdoOnlyUnassignedTasks.AutoSize = true;
			this.tableLayoutPanel1.SetColumnSpan(this.rdoOnlyUnassignedTasks, 3);
			this.rdoOnlyUnassignedTasks.Location = new System.Drawing.Point(3, 132);
			this.rdoOnlyUnassignedTasks.Name = "rdoOnlyUnassignedTasks";
			this.rdoOnlyUnassignedTasks.Padding = new System.Windows.Forms.Padding(20, 0, 0, 0);
			this.rdoOnlyUnassignedTasks.Size = new System.Drawing.Size(411, 17);
			this.rdoOnlyUnassignedTasks.TabIndex = 4;
			this.rdoOnlyUnassignedTasks.TabStop = true;
			this.rdoOnlyUnassignedTasks.Text = "No, only copy assignments to unassigned tasks/checks in destination book(s)";
			this.theme.SetThemeForeColor(this.rdoOnlyUnassignedTasks, "text_normal");
			this.rdoOnlyUnassignedTasks.UseVisualStyleBackColor = true;
			this.rdoOnlyUnassignedTasks.CheckedChanged += new System.EventHandler(this.RadioButtonClicked);
			// 
			// rdoOverwriteAssignments
			// 
			this.rdoOverwriteAssignments.AutoSize = true;
			this.tableLayoutPanel1.SetColumnSpan(this.rdoOverwriteAssignments, 3);
			this.rdoOverwriteAssignments.Location = new System.Drawing.Point(3, 155);
			this.rdoOverwriteAssignments.Name = "rdoOverwriteAssignments";
			this.rdoOverwriteAssignments.Padding = new System.Windows.Forms.Padding(20, 0, 0, 0);
			this.rdoOverwriteAssignments.Size = new System.Drawing.Size(354, 17);
			this.rdoOverwriteAssignments.TabIndex = 5;
			this.rdoOverwriteAssignments.TabStop = true;
			this.rdoOverwriteAssignments.Text = "Yes, overwrite all assignments with assignments from source book";
			this.theme.SetThemeForeColor(this.rdoOverwriteAssignments, "text_normal");
			this.rdoOverwriteAssignments.UseVisualStyleBackColor = true;
			this.rdoOverwriteAssignments.CheckedChanged += new System.EventHandler(this.RadioButtonClicked);
			// 
			// lblQuestion
			// 
			this.lblQuestion.AutoSize = true;
			this.tableLayoutPanel1.SetColumnSpan(this.lblQuestion, 3);
			this.lblQuestion.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lblQuestion.Location = new System.Drawing.Point(3, 100);
			this.lblQuestion.Name = "lblQuestion";
			this.lblQuestion.Padding = new System.Windows.Forms.Padding(0, 8, 0, 8);
			this.lblQuestion.Size = new System.Drawing.Size(458, 29);
			this.lblQuestion.TabIndex = 6;
			this.lblQuestion.Text = "Should Paratext overwrite task/check assignments?";
			this.lblQuestion.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.theme.SetThemeForeColor(this.lblQuestion, "text_normal");
			// 
			// ChooseCopyAssignmentsActionForm
			// 
			this.AcceptButton = this.btnAssignTasks;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(464, 221);
			this.Controls.Add(this.tableLayoutPanel1);
			this.MaximizeBox = false;
			this.MaximumSize = new System.Drawing.Size(600, 400);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(360, 200);
			this.Name = "ChooseCopyAssignmentsActionForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Overwrite assignments?";
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.theme)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
