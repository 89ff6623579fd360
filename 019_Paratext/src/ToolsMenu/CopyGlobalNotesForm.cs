/*
 * Copies open comment threads into a Global Consultant Notes project in one of two modes chosen at
 * construction. When publishing accepted notes, the source is a chosen non-resource Global
 * Consultant Notes project; only its threads marked "accepted" are copied, each cut to one comment
 * attributed to the thread's first author. Otherwise threads from every Consultant Notes project
 * other than the destination are copied whole, each comment keeping its own author. On OK the
 * destination is committed first, then threads are copied, the collected users are saved and one
 * change notification is raised.
 */
#region

using System;
using System.Linq;
using System.Windows.Forms;
using NetLoc;
using Paratext.Data;
using Paratext.Data.ProjectComments;
using Paratext.Data.Repository;

#endregion

namespace Paratext.ToolsMenu
{
	public class CopyGlobalNotesForm : Form
	{
		/// <summary>
		/// Fixed at construction; selects the source list, the destination filter, the commit
		/// message and which threads and comments are copied.
		/// </summary>
		private readonly bool publishAccepted;
		private System.ComponentModel.IContainer components;
		private TableLayoutPanel tableLayoutPanel1;
		private Label lblFromScrText;
		private Label lblToScrText;
		private Paratext.Base.ScrTextComboBox cbxFromScrText;
		private Paratext.Base.ScrTextComboBox cbxToScrText;
		private Button cmdOk;
		private Button cmdCancel;
		private Paratext.Base.Themes.ThemeExtender theme;

		private CopyGlobalNotesForm()
		{
			InitializeComponent();
			ParatextLocalizer.Ctrl(this);
		}

		/// <summary>
		/// Chains to the private constructor, so the controls exist before their visibility and
		/// contents are set here.
		/// </summary>
		public CopyGlobalNotesForm(string titleText, bool publishAccepted) : this()
		{
			this.publishAccepted = publishAccepted;
			Text = titleText;

			lblFromScrText.Visible = publishAccepted;
			cbxFromScrText.Visible = publishAccepted;

			if (publishAccepted)
			{
				cbxFromScrText.Load(scr => scr.Settings.TranslationInfo.Type == ProjectType.GlobalConsultantNotes && !scr.IsResourceProject);
				if (cbxFromScrText.Items.Count > 0)
					cbxFromScrText.SelectedIndex = 0;
			}
			LoadDestinationCombo();

			// With no destination project, OK and the destination list are disabled and the dialog
			// can only be cancelled.
			if (cbxToScrText.Items.Count > 0)
				cbxToScrText.SelectedIndex = 0;
			else 
			{
				cmdOk.Enabled = false;
				cbxToScrText.Enabled = false;
			}
		}
		/// <summary>
		/// The destination list excludes the selected source, so it is reloaded on every source
		/// change and OK follows whether any destination remains.
		/// </summary>
		private void cbxFromScrText_SelectedIndexChanged(object sender, EventArgs e)
		{
			LoadDestinationCombo();
			if (cbxToScrText.Items.Count > 0)
				cbxToScrText.SelectedIndex = 0;
			cmdOk.Enabled = cbxToScrText.Items.Count > 0;
		}

		private void cmdOk_Click(object sender, EventArgs e)
		{
			// Commits the destination's current state before any comment is added, running the
			// commit under a progress display.
			var versionedText = VersioningManager.Get(cbxToScrText.ScrText);
			string comment = publishAccepted ? Localizer.Str("CopyGlobalNotesForm_1", "Before publishing to Global Consultant Notes") : 
				Localizer.Str("CopyGlobalNotesForm_2", "Before importing into Global Consultant Notes for review");
			PtxUtils.Progress.ProgressUtils.Execute(() =>
			{
				versionedText.Commit(comment, true, approveChanges: false);
			});

			var toNotes = InternalShared.ProjectComments.ParatextCommentManager.Get(cbxToScrText.ScrText);
			// Collects each needed user once, however many comments they wrote; they are saved
			// after all threads are copied.
			var usersForNewComments = new System.Collections.Generic.HashSet<string>();
			foreach (var thread in GetSourceThreads())
			{
				CopyThread(toNotes, thread, usersForNewComments);
			}

			foreach (var user in usersForNewComments)
			{
				toNotes.SaveUser(user, acceptUserName: true);
			}
			toNotes.OnAnnotationsChanged();
		}
		
		private System.Collections.Generic.IEnumerable<CommentThread> GetSourceThreads()
		{
			return publishAccepted
				? CommentManager.Get(cbxFromScrText.ScrText).FindThreads(false, false)
				: ScrTextCollection.ScrTexts(IncludeProjects.ParatextProjects)
					.Where(scr => IsConsultantNoteProject(scr, cbxToScrText.ScrText))
					.SelectMany(scrText => CommentManager.Get(scrText).FindThreads(includeClosed: false, deepClone: false));
		}

		private void CopyThread(
			InternalShared.ProjectComments.ParatextCommentManager toNotes,
			CommentThread thread,
			System.Collections.Generic.HashSet<string> users)
		{
			// Skips threads with no shared status and threads whose Id already exists in the
			// destination, so running the copy again adds no duplicates.
			if (string.IsNullOrEmpty(thread.SharedStatus) || toNotes.FindThread(thread.Id) != null)
				return;

			if (!publishAccepted)
			{
				// Ownership of each copied comment stays with the author of that comment.
				foreach (var comment in thread.Comments)
				{
					users.Add(comment.User);
					CopyComment(toNotes, comment, comment.User);
				}
				return;
			}

			// if publishing back, only include the last un-deleted comment of threads that are accepted.
			if (thread.SharedStatus != "accepted")
				return;
			
			// Owner of thread gets copied too.
			var userForComment = thread.Comments[0].User;
			users.Add(userForComment);

			// Scans from the end, so with three comments whose last has empty text, the second is
			// the one copied and the loop stops.
			for (int i = thread.Comments.Count - 1; i >= 0; i--)
			{
				if (!String.IsNullOrEmpty(thread.Comments[i].Contents.InnerText))
				{
					CopyComment(toNotes, thread.Comments[i], userForComment);
					break;
				}
			}
		}

		private void CopyComment(
			InternalShared.ProjectComments.ParatextCommentManager toNotes,
			Comment comment,
			string userForComment)
		{
			var newComment = (Comment) comment.Clone(); // Don't want some cloned formatting such as status
			newComment.TagsAdded = null;
			newComment.TagsRemoved = null;
			newComment.Status = NoteStatus.Todo;
			newComment.Type = NoteType.Normal;
			newComment.Verse = "";
			newComment.User = userForComment;
			toNotes.AddComment(newComment);
		}

		private void LoadDestinationCombo()
		{
			// Resource projects are allowed as destinations only when publishing accepted notes.
			cbxToScrText.Load(scr => scr.Settings.TranslationInfo.Type == ProjectType.GlobalConsultantNotes && scr != cbxFromScrText.ScrText 
						&& (publishAccepted || !scr.IsResourceProject));
		}

		/// <summary>
		/// Matches plain Consultant Notes projects, not Global ones, and leaves out the destination
		/// so it cannot copy into itself.
		/// </summary>
		private static bool IsConsultantNoteProject(ScrText toCheck, ScrText toExclude)
		{
			return toCheck.Settings.TranslationInfo.Type == ProjectType.ConsultantNotes && toCheck != toExclude;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.lblFromScrText = new System.Windows.Forms.Label();
			this.lblToScrText = new System.Windows.Forms.Label();
			this.cbxFromScrText = new Paratext.Base.ScrTextComboBox();
			this.cbxToScrText = new Paratext.Base.ScrTextComboBox();
			this.cmdOk = new System.Windows.Forms.Button();
			this.cmdCancel = new System.Windows.Forms.Button();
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
			this.tableLayoutPanel1.Controls.Add(this.lblFromScrText, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.lblToScrText, 0, 1);
			this.tableLayoutPanel1.Controls.Add(this.cbxFromScrText, 1, 0);
			this.tableLayoutPanel1.Controls.Add(this.cbxToScrText, 1, 1);
			this.tableLayoutPanel1.Controls.Add(this.cmdOk, 1, 3);
			this.tableLayoutPanel1.Controls.Add(this.cmdCancel, 2, 3);
			this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 4;
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.Size = new System.Drawing.Size(430, 105);
			this.tableLayoutPanel1.TabIndex = 0;
			this.theme.SetThemeForeColor(this.tableLayoutPanel1, "text_normal");
			// 
			// lblFromScrText
			// 
			this.lblFromScrText.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.lblFromScrText.AutoSize = true;
			this.lblFromScrText.Location = new System.Drawing.Point(3, 7);
			this.lblFromScrText.Name = "lblFromScrText";
			this.lblFromScrText.Size = new System.Drawing.Size(33, 13);
			this.lblFromScrText.TabIndex = 0;
			this.lblFromScrText.Text = "From:";
			this.theme.SetThemeForeColor(this.lblFromScrText, "text_normal");
			// 
			// lblToScrText
			// 
			this.lblToScrText.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.lblToScrText.AutoSize = true;
			this.lblToScrText.Location = new System.Drawing.Point(3, 34);
			this.lblToScrText.Name = "lblToScrText";
			this.lblToScrText.Size = new System.Drawing.Size(33, 13);
			this.lblToScrText.TabIndex = 1;
			this.lblToScrText.Text = "To:";
			this.theme.SetThemeForeColor(this.lblToScrText, "text_normal");
			// 
			// cbxFromScrText
			// 
			this.cbxFromScrText.AllowNone = false;
			this.cbxFromScrText.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.tableLayoutPanel1.SetColumnSpan(this.cbxFromScrText, 2);
			this.cbxFromScrText.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbxFromScrText.FormattingEnabled = true;
			this.cbxFromScrText.Location = new System.Drawing.Point(42, 3);
			this.cbxFromScrText.Name = "cbxFromScrText";
			this.cbxFromScrText.Size = new System.Drawing.Size(385, 21);
			this.cbxFromScrText.TabIndex = 2;
			this.theme.SetThemeForeColor(this.cbxFromScrText, "text_normal");
			this.cbxFromScrText.SelectedIndexChanged += new System.EventHandler(this.cbxFromScrText_SelectedIndexChanged);
			// 
			// cbxToScrText
			// 
			this.cbxToScrText.AllowNone = false;
			this.cbxToScrText.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.tableLayoutPanel1.SetColumnSpan(this.cbxToScrText, 2);
			this.cbxToScrText.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbxToScrText.FormattingEnabled = true;
			this.cbxToScrText.Location = new System.Drawing.Point(42, 30);
			this.cbxToScrText.Name = "cbxToScrText";
			this.cbxToScrText.Size = new System.Drawing.Size(385, 21);
			this.cbxToScrText.TabIndex = 3;
			this.theme.SetThemeForeColor(this.cbxToScrText, "text_normal");
			// 
			// cmdOk
			// 
			this.cmdOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.cmdOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.cmdOk.Location = new System.Drawing.Point(271, 79);
			this.cmdOk.Name = "cmdOk";
			this.cmdOk.Size = new System.Drawing.Size(75, 23);
			this.cmdOk.TabIndex = 4;
			this.cmdOk.Text = "OK";
			this.theme.SetThemeForeColor(this.cmdOk, "text_normal");
			this.cmdOk.UseVisualStyleBackColor = true;
			this.cmdOk.Click += new System.EventHandler(this.cmdOk_Click);
			// 
			// cmdCancel
			// 
			this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cmdCancel.Location = new System.Drawing.Point(352, 79);
			this.cmdCancel.Name = "cmdCancel";
			this.cmdCancel.Size = new System.Drawing.Size(75, 23);
			this.cmdCancel.TabIndex = 5;
			this.cmdCancel.Text = "Cancel";
			this.theme.SetThemeForeColor(this.cmdCancel, "text_normal");
			this.cmdCancel.UseVisualStyleBackColor = true;
			// 
			// CopyGlobalNotesForm
			// 
			this.AcceptButton = this.cmdOk;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.cmdCancel;
			this.ClientSize = new System.Drawing.Size(430, 105);
			this.Controls.Add(this.tableLayoutPanel1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CopyGlobalNotesForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.theme)).EndInit();
			this.ResumeLayout(false);
		}
	}
}
