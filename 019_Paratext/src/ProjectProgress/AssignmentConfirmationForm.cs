/*
 * Decides whether assigning tasks would replace chapter assignments held by other users, and
 * returns the action the caller should take: overwrite, fill only unassigned chapters, or cancel.
 * Each public Check method first asks HaveDefaultAnswer, which can answer from the action saved
 * earlier the same day. Next it counts tasks carrying other users' assignments through
 * GetNumberTasksWithOtherAssignments or TaskHasOtherAssignments. A count of zero means Overwrite
 * with no prompt. Otherwise PromptUserForAction shows this modal form, whose buttons set
 * SelectedAction and, when the checkbox is ticked, store it with today's date in application
 * settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using NetLoc;
using Paratext.Data;
using Paratext.Data.ProjectProgress;
using Paratext.Properties;
using PtxUtils.Extensions;
using static Paratext.Data.ProjectProgress.TaskTypeExtensions;
using Settings = Paratext.Properties.Settings;

namespace Paratext.ProjectProgress
{
	public class AssignmentConfirmationForm : Form
	{
		/// <summary>
		/// Format arguments are the task count and the stage name, or "all stages" for the
		/// all-stages check.
		/// </summary>
		private static string OverwriteForStagesStr => Localizer.Str("AssignmentConfirmationForm_1",
			"You are about to overwrite existing assignments for {0} task(s) in {1}.");

		private System.ComponentModel.IContainer components;
		private TableLayoutPanel tableLayoutPanel1;
		private Label lblMessage;
		private CheckBox chkSaveAnswer;
		private Button btnOverwrite;
		private Button btnUnassignedOnly;
		private Button btnCancel;

		private AssignmentConfirmationForm()
		{
			InitializeComponent();
			this.Ctrl();
		}

		public AssignmentsAction SelectedAction { get; private set; }

		/// ------------------------------------------------------------------------------------
		public static AssignmentsAction CheckAssignmentsForStage(Control owner, string userName,
			ProgressInfo progress, Stage stage, BookPriority bookPortion)
		{
			// Single-book overload; it wraps the book in a one-element array so the counting path
			// matches the multi-book overload.
			AssignmentsAction action;
			if (HaveDefaultAnswer(userName, out action))
				return action;

			int numberFoundWithAssignments =
				GetNumberTasksWithOtherAssignments(userName, progress, stage, new[] { bookPortion });

			// if there are no tasks with other assignment return, return overwrite without prompting
			if (numberFoundWithAssignments == 0)
				return AssignmentsAction.Overwrite;

			var title = string.Format(Localizer.Str("AssignmentConfirmationForm_2",
				"Overwrite assignments for stage: {0}"), stage.BestName);

			return PromptUserForAction(owner, title,
				string.Format(OverwriteForStagesStr, numberFoundWithAssignments, stage.BestName));
		}

		/// ------------------------------------------------------------------------------------
		public static AssignmentsAction CheckAssignmentsForStage(Control owner, string userName,
			ProgressInfo progress, Stage stage, IEnumerable<BookPriority> bookPortions)
		{
			AssignmentsAction action;
			if (HaveDefaultAnswer(userName, out action))
				return action;

			int numberFoundWithAssignments =
				GetNumberTasksWithOtherAssignments(userName, progress, stage, bookPortions);

			// if there are no tasks with other assignment return, return overwrite without prompting
			if (numberFoundWithAssignments == 0)
				return AssignmentsAction.Overwrite;

			var title = string.Format(Localizer.Str("AssignmentConfirmationForm_3",
				"Overwrite assignments for stage: {0}"), stage.BestName);

			return PromptUserForAction(owner, title,
				string.Format(OverwriteForStagesStr, numberFoundWithAssignments, stage.BestName));
		}

		/// ------------------------------------------------------------------------------------
		public static AssignmentsAction CheckAssignmentsForAllStages(Control owner, string userName,
			ProgressInfo progress, BookPriority bookPortion)
		{
			AssignmentsAction action;
			if (HaveDefaultAnswer(userName, out action))
				return action;

			// Sums across stages, so a task is counted once per stage it appears in; with 1 match
			// in one stage and 3 in another the message says 4 task(s) in all stages.
			int numberFoundWithAssignments = 0;
			foreach (var stage in progress.Stages)
			{
				numberFoundWithAssignments += GetNumberTasksWithOtherAssignments(userName, progress, stage,
					new[] { bookPortion });
			}

			// if there are no tasks with other assignment return, return overwrite without prompting
			if (numberFoundWithAssignments == 0)
				return AssignmentsAction.Overwrite;

			var title = string.Format(Localizer.Str("AssignmentConfirmationForm_4",
				"Overwrite assignments for all stages: {0}"), bookPortion.BookId);

			var warning = string.Format(OverwriteForStagesStr, numberFoundWithAssignments,
				Localizer.Str("AssignmentConfirmationForm_5", "all stages"));

			return PromptUserForAction(owner, title, warning);
		}

		/// ------------------------------------------------------------------------------------
		public static AssignmentsAction CheckAssignmentsForTask(Control owner, string taskId,
			string userName, ProgressInfo progress, ScrText scrText, IEnumerable<BookPriority> bookPortions)
		{
			// Checks one task rather than a stage, so the message gives no count.
			AssignmentsAction action;
			if (HaveDefaultAnswer(userName, out action))
				return action;

			var task = progress.GetTask(taskId);

			// Overwrite is returned silently when no chapter of the task in the given books
			// belongs to another user.
			if (!TaskHasOtherAssignments(userName, task, progress, bookPortions))
				return AssignmentsAction.Overwrite;

			// A Task shows its BestName; any other TaskBase is cast to Check and shows the
			// description it builds for the ScrText.
			var title = string.Format(Localizer.Str("AssignmentConfirmationForm_6", "Overwrite assignments: {0}"),
				task is Task t ? t.BestName : ((Check)task).GetDescription(scrText));

			var warning = Localizer.Str("AssignmentConfirmationForm_7",
				"You are about to overwrite existing assignments.");

			return PromptUserForAction(owner, title, warning);
		}

		/// ------------------------------------------------------------------------------------
		private static bool HaveDefaultAnswer(string userName, out AssignmentsAction action)
		{
			// Overwrite is the value handed back whenever this returns true without a saved
			// answer, as for an empty user name.
			action = AssignmentsAction.Overwrite;

			if (userName == string.Empty)
				return true;

			// A saved answer counts only on the calendar day it was stored; from the next day, or
			// when nothing was ever saved (MinValue), the user is asked again.
			if (Settings.Default.LastAssignmentOverwriteDate == DateTime.MinValue ||
				Settings.Default.LastAssignmentOverwriteDate.Date != DateTime.Now.Date)
			{
				return false;
			}

			// The stored int is cast back to the enum, so it must match the values SaveAnswer
			// writes.
			action = (AssignmentsAction)Settings.Default.LastAssignmentAction;
			return true;
		}

		/// ------------------------------------------------------------------------------------
		private static AssignmentsAction PromptUserForAction(Control owner, string title, string warningMsg)
		{
			using (var dlg = new AssignmentConfirmationForm())
			{
				dlg.Text = title;
				dlg.lblMessage.Text = warningMsg;

				// The checkbox text is drawn one point smaller than the message, in the same font
				// family.
				dlg.chkSaveAnswer.Font = new System.Drawing.Font(dlg.lblMessage.Font.FontFamily,
					dlg.lblMessage.Font.Size - 1);

				// Only the two action buttons set DialogResult.OK; closing the form or using Do
				// not assign gives Cancel.
				if (dlg.ShowDialog(owner.FindForm()) != DialogResult.OK)
					return AssignmentsAction.Cancel;

				return dlg.SelectedAction;
			}
		}

		/// ------------------------------------------------------------------------------------
		internal static int GetNumberTasksWithOtherAssignments(string userName, ProgressInfo progress,
			Stage stage, IEnumerable<BookPriority> bookPortions)
		{
			int numberFound = 0;

			// Only task types whose CanBeAssigned is true are counted; the others are skipped.
			foreach (var task in stage.TasksAndChecks.Where(t => t.Type.CanBeAssigned()))
			{
				if (TaskHasOtherAssignments(userName, task, progress, bookPortions))
					numberFound++;
			}

			return numberFound;
		}

		/// ------------------------------------------------------------------------------------
		internal static bool TaskHasOtherAssignments(string userName, TaskBase taskBase,
			ProgressInfo progress, IEnumerable<BookPriority> bookPortions)
		{
			// Stops at the first book that has a match, so the result is true/false, not a count.
			foreach (var bookportion in bookPortions)
			{
				// Check to see if the task has an assignment that is not the userName
				var bookassignment = taskBase.GetBookAssignments(bookportion);
				// A book with no assignment record for this task adds nothing.
				if (bookassignment == null)
					continue;

				// An empty ParatextUser is an unassigned chapter and the current user's own
				// chapters do not count. For user "A", chapters held by "A" and "" give false,
				// while one held by "B" gives true.
				if (bookassignment.ChapterAssignments.Any(ca => ca.ParatextUser != userName &&
					ca.ParatextUser != string.Empty))
				{
					return true;
				}
			}

			return false;
		}

		/// ------------------------------------------------------------------------------------
		private void SaveAnswer()
		{
			// Stores the action together with the current time, and HaveDefaultAnswer compares
			// only the date part of that time.
			Settings.Default.LastAssignmentAction = (int)SelectedAction;
			Settings.Default.LastAssignmentOverwriteDate = DateTime.Now;
			Settings.Default.SafeSave();
		}

		#region Event handler methods
		/// ------------------------------------------------------------------------------------
		private void btnOverwrite_Click(object sender, EventArgs e)
		{
			SelectedAction = AssignmentsAction.Overwrite;
			// The answer is saved before DialogResult is set, because setting DialogResult closes
			// the modal form.
			if (chkSaveAnswer.Checked)
				SaveAnswer();
			DialogResult = DialogResult.OK;
		}

		/// ------------------------------------------------------------------------------------
		private void btnUnassignedOnly_Click(object sender, EventArgs e)
		{
			SelectedAction = AssignmentsAction.UnassignedOnly;
			if (chkSaveAnswer.Checked)
				SaveAnswer();
			DialogResult = DialogResult.OK;
		}

		/// ------------------------------------------------------------------------------------
		private void chkSaveAnswer_CheckedChanged(object sender, EventArgs e)
		{
			// While the answer is being remembered, Do not assign is disabled, so only an
			// overwrite choice or an unassigned-only choice can be stored for the day.
			btnCancel.Enabled = !chkSaveAnswer.Checked;
		}
		#endregion

		#region Windows Form Designer generated code
		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}

		/// ------------------------------------------------------------------------------------
		private void InitializeComponent()
		{
			this.tableLayoutPanel1 = new TableLayoutPanel();
			this.lblMessage = new Label();
			this.chkSaveAnswer = new CheckBox();
			this.btnOverwrite = new Button();
			this.btnUnassignedOnly = new Button();
			this.btnCancel = new Button();
			this.tableLayoutPanel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.AutoSize = true;
			this.tableLayoutPanel1.ColumnCount = 3;
			this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
			this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
			this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
			this.tableLayoutPanel1.Controls.Add(this.lblMessage, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.chkSaveAnswer, 0, 1);
			this.tableLayoutPanel1.Controls.Add(this.btnOverwrite, 0, 2);
			this.tableLayoutPanel1.Controls.Add(this.btnUnassignedOnly, 1, 2);
			this.tableLayoutPanel1.Controls.Add(this.btnCancel, 2, 2);
			this.tableLayoutPanel1.Dock = DockStyle.Fill;
			this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 3;
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
			this.tableLayoutPanel1.Size = new System.Drawing.Size(611, 113);
			this.tableLayoutPanel1.TabIndex = 0;
			// 
			// lblMessage
			// 
			this.lblMessage.AutoSize = true;
			this.tableLayoutPanel1.SetColumnSpan(this.lblMessage, 3);
			this.lblMessage.Location = new System.Drawing.Point(3, 0);
			this.lblMessage.Name = "lblMessage";
			this.lblMessage.Padding = new Padding(0, 8, 0, 0);
			this.lblMessage.Size = new System.Drawing.Size(0, 21);
			this.lblMessage.TabIndex = 0;
			this.lblMessage.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// chkSaveAnswer
			// 
			this.chkSaveAnswer.AutoSize = true;
			this.tableLayoutPanel1.SetColumnSpan(this.chkSaveAnswer, 3);
			this.chkSaveAnswer.Location = new System.Drawing.Point(3, 24);
			this.chkSaveAnswer.Name = "chkSaveAnswer";
			this.chkSaveAnswer.Padding = new Padding(3, 0, 0, 0);
			this.chkSaveAnswer.Size = new System.Drawing.Size(166, 17);
			this.chkSaveAnswer.TabIndex = 1;
			this.chkSaveAnswer.Text = "Don't remind me again today.";
			this.chkSaveAnswer.UseVisualStyleBackColor = true;
			this.chkSaveAnswer.CheckedChanged += new System.EventHandler(this.chkSaveAnswer_CheckedChanged);
			// 
			// btnOverwrite
			// 
			this.btnOverwrite.AutoSize = true;
			this.btnOverwrite.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.btnOverwrite.Location = new System.Drawing.Point(3, 47);
			this.btnOverwrite.MinimumSize = new System.Drawing.Size(120, 0);
			this.btnOverwrite.Name = "btnOverwrite";
			this.btnOverwrite.Size = new System.Drawing.Size(136, 23);
			this.btnOverwrite.TabIndex = 2;
			this.btnOverwrite.Text = "Overwrite all assignments";
			this.btnOverwrite.UseVisualStyleBackColor = true;
			this.btnOverwrite.Click += new System.EventHandler(this.btnOverwrite_Click);
			// 
			// btnUnassignedOnly
			// 
			this.btnUnassignedOnly.AutoSize = true;
			this.btnUnassignedOnly.Location = new System.Drawing.Point(145, 47);
			this.btnUnassignedOnly.MinimumSize = new System.Drawing.Size(120, 0);
			this.btnUnassignedOnly.Name = "btnUnassignedOnly";
			this.btnUnassignedOnly.Size = new System.Drawing.Size(172, 23);
			this.btnUnassignedOnly.TabIndex = 3;
			this.btnUnassignedOnly.Text = "Only assign unassigned chapters";
			this.btnUnassignedOnly.UseVisualStyleBackColor = true;
			this.btnUnassignedOnly.Click += new System.EventHandler(this.btnUnassignedOnly_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.AutoSize = true;
			this.btnCancel.DialogResult = DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(323, 47);
			this.btnCancel.MinimumSize = new System.Drawing.Size(120, 0);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(120, 23);
			this.btnCancel.TabIndex = 4;
			this.btnCancel.Text = "Do not assign";
			this.btnCancel.UseVisualStyleBackColor = true;
			// 
			// AssignmentConfirmationForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.AutoSize = true;
			this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(611, 113);
			this.Controls.Add(this.tableLayoutPanel1);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AssignmentConfirmationForm";
			this.SizeGripStyle = SizeGripStyle.Hide;
			this.StartPosition = FormStartPosition.CenterParent;
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
