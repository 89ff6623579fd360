/*
 * Shows the outcome of a preview run of reference updating for one project and asks whether to
 * apply it. The constructor takes preview results computed by the caller, fills each label's
 * designer format string with a count, and hides the labels whose count is zero. Clicking Update
 * reruns the updater with file writing on, closes the dialog, and then shows a summary alert over
 * the owner window. The preview link copies the preview changes into a list window. A write-lock
 * listener closes the dialog with Cancel once the project is no longer present.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using HelpSystem;
using NetLoc;
using Paratext.Base;
using Paratext.Checks.References;
using Paratext.Data;
using Paratext.Data.Find;
using Paratext.Data.ProjectSettingsAccess;
using Paratext.SubsystemInterfaces;
using PtxUtils;
using PtxUtils.Progress;
using PtxUtils.UI;

namespace Paratext.Checking.Reference
{
	public class ReferenceUpdaterForm : ParatextForm
	{
		private readonly ScrText scrText;
		/// <summary>
		/// The previous settings and book names are not shown here; they are passed on to the real
		/// update run when the user confirms.
		/// </summary>
		private readonly ProjectSettings prevSettings;
		private readonly BookNames prevBookNames;
		/// <summary>
		/// Supplies the counts for the labels and the entries for the preview list; it is never
		/// written back.
		/// </summary>
		private readonly ReferenceUpdateResults previewResults;

		/// <summary>
		/// Builds and localizes the controls before the public constructor formats their text, so
		/// the "{0}" placeholders being filled are the localized ones.
		/// </summary>
		private ReferenceUpdaterForm()
		{
			InitializeComponent();
			ParatextLocalizer.Ctrl(this);
		}

		public ReferenceUpdaterForm(ScrText scrText, ProjectSettings prevSettings, BookNames prevBookNames,
			ReferenceUpdateResults previewResults) : this()
		{
			this.scrText = scrText;
			this.prevSettings = prevSettings;
			this.prevBookNames = prevBookNames;
			this.previewResults = previewResults;

			questionIcon.Image = SystemIcons.Question.ToBitmap();
			// Scaled to 24x24 to fit the 24x26 picture box laid out in the designer.
			questionIcon.Image = ImageUtils.MakeThumbnail(questionIcon.Image, 24, 24, Color.Transparent);

			// Every category is summed, e.g. 5 changed + 2 unchanged + 1 check failure + 1 update
			// failure gives "found 9".
			int totalFound = previewResults.ReferencesChanged + previewResults.ReferencesNotChanged +
				previewResults.ReferenceCheckFailed.Count + previewResults.UpdateFailed.Count;

			Text = string.Format(Text, scrText.Name);
			lblTotalFound.Text = string.Format(lblTotalFound.Text, totalFound);

			if (previewResults.ReferencesNotChanged > 0)
			{
				lblAlreadyMatch.Text = string.Format(lblAlreadyMatch.Text, previewResults.ReferencesNotChanged);
			}
			else
			{
				lblAlreadyMatch.Visible = false;
			}

			// Both failure lists count as "cannot update"; with 1 of each the label reads "2
			// cannot be automatically updated".
			if (previewResults.UpdateFailed.Count + previewResults.ReferenceCheckFailed.Count > 0)
			{
				lblCannotUpdate.Text =
					string.Format(lblCannotUpdate.Text, previewResults.UpdateFailed.Count + previewResults.ReferenceCheckFailed.Count);
			}
			else
			{
				lblCannotUpdate.Visible = false;
			}

			// These two labels stay visible even when ReferencesChanged is 0.
			lblUpdatable.Text = string.Format(lblUpdatable.Text, previewResults.ReferencesChanged);
			lblQuestion.Text = string.Format(lblQuestion.Text, previewResults.ReferencesChanged);

			// ChangeListener is called on write-lock changes so the dialog can close itself when
			// its project goes away.
			WriteLockManager.Default.AddFormChangeListener(this, ChangeListener);
		}

		/// <summary>
		/// Matches the project by reference; if a dialog for it is already open, that dialog is
		/// activated and true is returned so the caller can skip opening another.
		/// </summary>
		public static bool HasOpenForm(ScrText scrText)
		{
			ReferenceUpdaterForm form = Application.OpenForms.OfType<ReferenceUpdaterForm>().FirstOrDefault(f => f.scrText == scrText);
			if (form == null)
				return false;

			form.BringToFront();
			form.Focus();
			return true;
		}

		private void btnUpdateReferences_Click(object sender, EventArgs e)
		{
			// This runs the update again with updateFiles set, instead of reusing previewResults, so
			// the summary counts come from the real run and can differ from the preview.
			ReferenceUpdateResults updateResults =
				ReferenceUpdater.UpdateAllReferences(scrText, prevSettings, prevBookNames, updateFiles: true);

			string caption = Localizer.Str("ScriptureReferenceSettingsForm_RefUpdateCaption", "Updated references: {0}");
			string finalMsg = Localizer.Str("ScriptureReferenceSettingsForm_RefUpdateMessage",
				"Paratext was able to automatically update {0} references.");
			// The count in the message is taken from updateResults, not from the preview.
			finalMsg = string.Format(finalMsg, updateResults.ReferencesChanged);

			// Failures are counted the same way as in the constructor: both failure lists
			// together.
			int cannotUpdateCount = updateResults.UpdateFailed.Count + updateResults.ReferenceCheckFailed.Count;
			if (cannotUpdateCount > 0)
			{
				string additionalWarning = Localizer.Str("ScriptureReferenceSettingsForm_NotUpdatedMessage",
					"It was not possible to update {0} references.");
				finalMsg += "\n" + string.Format(additionalWarning, cannotUpdateCount);

				finalMsg += "\n\n" + Localizer.Str("ScriptureReferenceSettingsForm_RunCheckMessage",
					"Run the References check to find references that need to be manually updated.");
			}

			// Closing the dialog
			DialogResult = DialogResult.OK;
			// The alert is shown after Close and is parented to this.Owner rather than to the
			// closed dialog.
			Close();

			Alert.Show(this.Owner,
				finalMsg,
				string.Format(caption, scrText.Name),
				AlertButtons.OK, AlertLevel.Info);
		}

		private void btnDoNotUpdate_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}

		private void linkPreview_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			var listForm = MainForm.Current.Windows.FindOrCreateListWindow(true);
			var activeTextForm = MainForm.Current.Windows.FindWindow<TextForm>(scrText, false);

			// The preview entries are copied into a new list, so inserting the message row leaves
			// previewResults.PreviewReferenceChanges untouched.
			List<VerseListItem> previewResultsList = new List<VerseListItem>(previewResults.PreviewReferenceChanges);
			// Insert a message as the first list item.
			previewResultsList.Insert(0,
				new VerseListItem(Localizer.Str("ReferenceUpdatedForm_PreviewMessage",
					"The list below shows all references that can be automatically updated. " +
					"It also shows a preview of how they will be updated if you click Update references.")));

			string prevRefListHeader = Localizer.Str("ReferenceUpdatedForm_PreviewHeader",
				"Preview of Scripture Reference Settings updates");

			// The handler gets the localized header and the References list type, and the list is
			// loaded as permanent for this project.
			listForm.LoadFindResults(new DefaultVerseListHandler(prevRefListHeader, VerseListType.References, null), previewResultsList, ListWindowLoadType.Permanent,
				scrText, activeTextForm, false);
		}

		private void lnkMoreHelp_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			HelpSystemAccess.ShowHelpBrowserWindow(this, "6b5cc611bbe9");
		}

		/// <summary>
		/// Close this window if the related project is deleted
		/// </summary>
		private void ChangeListener(WriteLock writeLock, WriteScope writeScope)
		{
			// The check and close are queued on the UI thread, because Close and DialogResult act
			// on the form's controls.
			ProgressUtils.InvokeLaterOnUIThread(() =>
			{
				if (scrText == null)
					return;

				// Close this form if the current project is no longer present
				if (!ScrTextCollection.IsPresent(scrText))
				{
					DialogResult = DialogResult.Cancel;
					Close();
				}
			});
		}

		protected override void Dispose(bool disposing)
		{
			// Disposes the designer container only when called from Dispose() and the container
			// exists.
			if (disposing && components != null)
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}

		#region Designer Generated Code

		/// <summary>
		/// Required method for Designer support - do not modify the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.lblTotalFound = new System.Windows.Forms.Label();
			this.lblAlreadyMatch = new System.Windows.Forms.Label();
			this.lblCannotUpdate = new System.Windows.Forms.Label();
			this.lblUpdatable = new System.Windows.Forms.Label();
			this.lblQuestion = new System.Windows.Forms.Label();
			this.linkPreview = new System.Windows.Forms.LinkLabel();
			this.btnUpdateReferences = new System.Windows.Forms.Button();
			this.btnDoNotUpdate = new System.Windows.Forms.Button();
			this.questionIcon = new System.Windows.Forms.PictureBox();
			this.lnkMoreHelp = new System.Windows.Forms.LinkLabel();
			this.tableLayoutPanel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.questionIcon)).BeginInit();
			this.SuspendLayout();
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.AutoSize = true;
			this.tableLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.tableLayoutPanel1.ColumnCount = 4;
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 10F));
			this.tableLayoutPanel1.Controls.Add(this.lblTotalFound, 1, 1);
			this.tableLayoutPanel1.Controls.Add(this.lblAlreadyMatch, 1, 2);
			this.tableLayoutPanel1.Controls.Add(this.lblCannotUpdate, 1, 3);
			this.tableLayoutPanel1.Controls.Add(this.lblUpdatable, 1, 4);
			this.tableLayoutPanel1.Controls.Add(this.lblQuestion, 1, 6);
			this.tableLayoutPanel1.Controls.Add(this.linkPreview, 1, 5);
			this.tableLayoutPanel1.Controls.Add(this.btnUpdateReferences, 1, 7);
			this.tableLayoutPanel1.Controls.Add(this.btnDoNotUpdate, 2, 7);
			this.tableLayoutPanel1.Controls.Add(this.questionIcon, 0, 1);
			this.tableLayoutPanel1.Controls.Add(this.lnkMoreHelp, 2, 1);
			this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
			this.tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(2);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 9;
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 16F));
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 10F));
			this.tableLayoutPanel1.Size = new System.Drawing.Size(434, 211);
			this.tableLayoutPanel1.TabIndex = 0;
			// 
			// lblTotalFound
			// 
			this.lblTotalFound.AutoSize = true;
			this.lblTotalFound.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lblTotalFound.Location = new System.Drawing.Point(30, 16);
			this.lblTotalFound.Margin = new System.Windows.Forms.Padding(2, 0, 2, 12);
			this.lblTotalFound.Name = "lblTotalFound";
			this.lblTotalFound.Size = new System.Drawing.Size(250, 18);
			this.lblTotalFound.TabIndex = 0;
			this.lblTotalFound.Text = "Paratext found {0} reference(s):";
			this.lblTotalFound.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblAlreadyMatch
			// 
			this.lblAlreadyMatch.AutoSize = true;
			this.tableLayoutPanel1.SetColumnSpan(this.lblAlreadyMatch, 2);
			this.lblAlreadyMatch.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lblAlreadyMatch.Location = new System.Drawing.Point(30, 46);
			this.lblAlreadyMatch.Margin = new System.Windows.Forms.Padding(2, 0, 2, 4);
			this.lblAlreadyMatch.Name = "lblAlreadyMatch";
			this.lblAlreadyMatch.Padding = new System.Windows.Forms.Padding(0, 0, 22, 0);
			this.lblAlreadyMatch.Size = new System.Drawing.Size(392, 13);
			this.lblAlreadyMatch.TabIndex = 2;
			this.lblAlreadyMatch.Text = "{0} already match(es) the amended reference settings.";
			this.lblAlreadyMatch.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblCannotUpdate
			// 
			this.lblCannotUpdate.AutoSize = true;
			this.tableLayoutPanel1.SetColumnSpan(this.lblCannotUpdate, 2);
			this.lblCannotUpdate.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lblCannotUpdate.Location = new System.Drawing.Point(30, 63);
			this.lblCannotUpdate.Margin = new System.Windows.Forms.Padding(2, 0, 2, 4);
			this.lblCannotUpdate.Name = "lblCannotUpdate";
			this.lblCannotUpdate.Padding = new System.Windows.Forms.Padding(0, 0, 22, 0);
			this.lblCannotUpdate.Size = new System.Drawing.Size(392, 26);
			this.lblCannotUpdate.TabIndex = 1;
			this.lblCannotUpdate.Text = "{0} cannot be automatically updated to match the amended reference settings.";
			this.lblCannotUpdate.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblUpdatable
			// 
			this.lblUpdatable.AutoSize = true;
			this.tableLayoutPanel1.SetColumnSpan(this.lblUpdatable, 2);
			this.lblUpdatable.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lblUpdatable.Location = new System.Drawing.Point(30, 93);
			this.lblUpdatable.Margin = new System.Windows.Forms.Padding(2, 0, 2, 4);
			this.lblUpdatable.Name = "lblUpdatable";
			this.lblUpdatable.Padding = new System.Windows.Forms.Padding(0, 0, 22, 0);
			this.lblUpdatable.Size = new System.Drawing.Size(392, 13);
			this.lblUpdatable.TabIndex = 3;
			this.lblUpdatable.Text = "{0} can be automatically updated to match the amended reference settings.";
			this.lblUpdatable.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblQuestion
			// 
			this.lblQuestion.AutoSize = true;
			this.tableLayoutPanel1.SetColumnSpan(this.lblQuestion, 2);
			this.lblQuestion.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lblQuestion.Location = new System.Drawing.Point(30, 135);
			this.lblQuestion.Margin = new System.Windows.Forms.Padding(2, 12, 2, 12);
			this.lblQuestion.Name = "lblQuestion";
			this.lblQuestion.Padding = new System.Windows.Forms.Padding(0, 0, 22, 0);
			this.lblQuestion.Size = new System.Drawing.Size(392, 26);
			this.lblQuestion.TabIndex = 4;
			this.lblQuestion.Text = "Do you want Paratext to automatically update these {0} reference(s) to match the a" +
    "mended reference settings?";
			this.lblQuestion.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// linkPreview
			// 
			this.linkPreview.AutoSize = true;
			this.linkPreview.Location = new System.Drawing.Point(30, 110);
			this.linkPreview.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.linkPreview.Name = "linkPreview";
			this.linkPreview.Padding = new System.Windows.Forms.Padding(20, 0, 0, 0);
			this.linkPreview.Size = new System.Drawing.Size(106, 13);
			this.linkPreview.TabIndex = 5;
			this.linkPreview.TabStop = true;
			this.linkPreview.Text = "Preview updates";
			this.linkPreview.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.linkPreview.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkPreview_LinkClicked);
			// 
			// btnUpdateReferences
			// 
			this.btnUpdateReferences.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnUpdateReferences.AutoSize = true;
			this.btnUpdateReferences.Location = new System.Drawing.Point(175, 175);
			this.btnUpdateReferences.Margin = new System.Windows.Forms.Padding(2);
			this.btnUpdateReferences.Name = "btnUpdateReferences";
			this.btnUpdateReferences.Size = new System.Drawing.Size(105, 23);
			this.btnUpdateReferences.TabIndex = 6;
			this.btnUpdateReferences.Text = "Update references";
			this.btnUpdateReferences.UseVisualStyleBackColor = true;
			this.btnUpdateReferences.Click += new System.EventHandler(this.btnUpdateReferences_Click);
			// 
			// btnDoNotUpdate
			// 
			this.btnDoNotUpdate.AutoSize = true;
			this.btnDoNotUpdate.Location = new System.Drawing.Point(284, 175);
			this.btnDoNotUpdate.Margin = new System.Windows.Forms.Padding(2);
			this.btnDoNotUpdate.Name = "btnDoNotUpdate";
			this.btnDoNotUpdate.Size = new System.Drawing.Size(138, 23);
			this.btnDoNotUpdate.TabIndex = 7;
			this.btnDoNotUpdate.Text = "Do not update references";
			this.btnDoNotUpdate.UseVisualStyleBackColor = true;
			this.btnDoNotUpdate.Click += new System.EventHandler(this.btnDoNotUpdate_Click);
			// 
			// questionIcon
			// 
			this.questionIcon.Location = new System.Drawing.Point(2, 18);
			this.questionIcon.Margin = new System.Windows.Forms.Padding(2);
			this.questionIcon.Name = "questionIcon";
			this.questionIcon.Size = new System.Drawing.Size(24, 26);
			this.questionIcon.TabIndex = 9;
			this.questionIcon.TabStop = false;
			// 
			// lnkMoreHelp
			// 
			this.lnkMoreHelp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.lnkMoreHelp.AutoSize = true;
			this.lnkMoreHelp.Location = new System.Drawing.Point(358, 16);
			this.lnkMoreHelp.Name = "lnkMoreHelp";
			this.lnkMoreHelp.Size = new System.Drawing.Size(63, 13);
			this.lnkMoreHelp.TabIndex = 10;
			this.lnkMoreHelp.TabStop = true;
			this.lnkMoreHelp.Text = "More help...";
			this.lnkMoreHelp.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.lnkMoreHelp.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkMoreHelp_LinkClicked);
			// 
			// ReferenceUpdaterForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoSize = true;
			this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.ClientSize = new System.Drawing.Size(434, 211);
			this.Controls.Add(this.tableLayoutPanel1);
			this.Margin = new System.Windows.Forms.Padding(2);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(450, 39);
			this.Name = "ReferenceUpdaterForm";
			this.ShowIcon = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Update references in {0}?";
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.questionIcon)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		private System.ComponentModel.IContainer components;
		private TableLayoutPanel tableLayoutPanel1;
		private Label lblTotalFound;
		private Label lblAlreadyMatch;
		private Label lblCannotUpdate;
		private Label lblUpdatable;
		private Label lblQuestion;
		private LinkLabel linkPreview;
		private Button btnUpdateReferences;
		private Button btnDoNotUpdate;
		private PictureBox questionIcon;
		private LinkLabel lnkMoreHelp;

		#endregion
	}
}
