/*
 * Shows a modal dialog that collects a comment and commits that comment to the history of one or
 * more related projects. ShowForm picks the set of projects from the multiple-project mode or the
 * project type, then builds the form and hooks its FormClosing event. The commit runs inside that
 * handler when the dialog closes with OK. If the commit fails, the handler cancels the close so
 * the dialog stays open with the comment intact. CommentText reads the live text box while it
 * exists and otherwise falls back to the cached commentText field.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using NetLoc;
using quavitra;
using Paratext.Base;
using Paratext.Base.Help;
using Paratext.Base.ParatextWindows;
using Paratext.Base.ScriptureEditor;
using Paratext.Base.Themes;
using Paratext.Data;
using Paratext.Data.Repository;
using PtxUtils;
using PtxUtils.UI;

namespace Paratext.Repository
{
	[ParatextWMClass]
	public class CommitChangesForm : Form
	{
		#region Member variables
		/// <summary>
		/// Caches the comment so CommentText still returns it after the form and its text box have
		/// been disposed.
		/// </summary>
		private string commentText;
		/// <summary>
		/// At zero, any text length, including empty, satisfies CanCommit.
		/// </summary>
		private const int minimumComment = 0;
		private IContainer components;
		private Button uiOK;
		private Button uiCancel;
		private HelpBoxControlProxy uiHelpBox;
		private GroupBox groupBox1;
		private HtmlScrTextBox uiComment;
		private ThemeExtender theme;
		#endregion Member variables

		#region Properties

		public string CommentText
		{
			get
			{
				// The value is refreshed only while neither the form nor the text box is disposed;
				// after disposal the last cached value is returned.
				if (!this.IsDisposed && uiComment != null && !uiComment.IsDisposed)
					commentText = uiComment.Text;
				return commentText;
			}
			// The setter writes only to the text box; the cached field catches up on the next get
			// or on the OK click.
			set {uiComment.Text = value;}
		}
		#endregion Properties

		#region Show form

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Shows the Commit Form.
		/// </summary>
		/// <param name="scrText"></param>
		/// ------------------------------------------------------------------------------------
		public static void ShowForm(ScrText scrText)
		{
			List<ScrText> scrTexts;
			if (MultipleProjectHandler.IsMultipleProjectOperation)
			{
				// A null list from the handler ends the method without showing the dialog.
				scrTexts = MultipleProjectHandler.Projects(scrText);
				if (scrTexts == null)
					return;
			}
			else if (scrText.Settings.TranslationInfo.Type == ProjectType.BackTranslation)
			{
				// A back translation is committed together with its base project.
				scrTexts = ScrTextCollection.ScrTexts(IncludeProjects.Scripture).Where(scr => scr == scrText || scrText.Settings.TranslationInfo.BaseScrText == scr).ToList();
			}
			else if (scrText.Settings.TranslationInfo.Type.IsScripture())
			{
				// A Scripture project is committed together with every project that is a back
				// translation of it; for example, project A with back translation B yields the
				// list A, B.
				scrTexts = ScrTextCollection.ScrTexts(IncludeProjects.Scripture).Where(scr => scr == scrText || scr.Settings.TranslationInfo.IsBackTranslationFor(scrText)).ToList();
			}
			else
			{
				scrTexts = new List<ScrText> { scrText };
			}
			using(CommitChangesForm form = new CommitChangesForm(scrText))
			{
				// The title lists every project that will be committed, joined with commas.
				form.Text = string.Format(Localizer.Str("CommitChangesForm_1", "Mark Point in Project History: {0}"), string.Join(", ", scrTexts.Select(scr => scr.Name)));
				// Committing here rather than after ShowDialog lets a failure set e.Cancel and
				// keep the dialog open for a retry.
				form.FormClosing += (sender, e) =>
				{
					if (form.DialogResult == DialogResult.OK)
					{
						try
						{
							// The comment is read once, on the UI thread, before the progress task
							// starts.
							string comment = form.CommentText;
							PtxUtils.Progress.ProgressUtils.Execute(() =>
							{
								using (PtxUtils.Progress.IIndefiniteProgressSession session = PtxUtils.Progress.Progress.Mgr.StartIndefiniteTask())
								{
									foreach (ScrText text in scrTexts)
									{
										session.Text = string.Format(Localizer.Str("CommitChangesForm_2", "Marking point in project {0}"), text.Name);
										// Projects are committed in list order with the same
										// comment; an exception leaves later projects in the list
										// unvisited.
										VersioningManager.Get(text).Commit(comment, true);
									}
								}
							});
						}
						catch (HgLockTimeOutException lockEx)
						{
							// A repository lock timeout gets its own handling, and the close is
							// then cancelled so the user can try again.
							VersionedText.HandleRepositoryLockedException(lockEx);
							e.Cancel = true;
						}
						catch (Exception ex)
						{
							System.Diagnostics.Trace.TraceError("Error while marking point in history: {0}", ex.ToString());
							string msg = Localizer.Str("CommitChangesForm_3", "Paratext could not commit your changes.");
							// The exception message is appended below the localized text so the
							// alert shows the underlying cause.
							msg += "\n\n\n" + ex.Message;
							Alert.Show(msg, Localizer.Str("CommitChangesForm_4", "Unable to Commit"));
							e.Cancel = true;
						}
					}
				};
				// ShowDialog blocks until the close succeeds, and the using block then disposes
				// the form.
				form.ShowDialog();		
			}
		}
		#endregion

		#region Construtor methods

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Private constructor used by the static method.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		private CommitChangesForm()
		{
			InitializeComponent();
			// Localization runs after InitializeComponent so that the controls it adjusts already
			// exist.
			ParatextLocalizer.Ctrl(this); ;
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Constructor for normal uncommitted changes
		/// </summary>
		/// ------------------------------------------------------------------------------------
		public CommitChangesForm(ScrText scrText) : this()
		{
			// Gives the comment box its project context before the dialog position is registered.
			uiComment.ScrText = scrText;
			DialogRestorer.Register(this);
		}

		#endregion

		#region Private properties
		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Gets a value indicating if the text entered in the comments box is sufficient
		/// according to the minimum comment length.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		private bool CanCommit
		{
            get { return uiComment.Text.Length >= minimumComment; }
        }

		#endregion

		#region Methods

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Handles the TextChanged event of the uiComment control.
		/// </summary>
		/// <param name="sender">Source of event.</param>
		/// <param name="e">Event args.</param>
		/// ------------------------------------------------------------------------------------
		private void uiComment_TextChanged(object sender, EventArgs e)
		{
			// Re-evaluates the OK button after every edit to the comment.
			uiOK.Enabled = CanCommit;
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Handles the Click event of the uiOK control.
		/// </summary>
		/// <param name="sender">Source of event.</param>
		/// <param name="e">Event args.</param>
		/// ------------------------------------------------------------------------------------
		private void uiOK_Click(object sender, EventArgs e)
		{
			// Caches the text before the form closes, so FormClosing still has a value to read.
			commentText = uiComment.Text;
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Handles the Shown event of the CommitForm control.
		/// </summary>
		/// <param name="sender">Source of event.</param>
		/// <param name="e">Event args.</param>
		/// ------------------------------------------------------------------------------------
		private void CommitForm_Shown(object sender, EventArgs e)
		{
			uiComment.Text = CommentText;
			// The designer creates the OK button disabled, so it is enabled here to match the
			// initial text.
			uiOK.Enabled = CanCommit;
			uiComment.Focus();
		}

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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CommitChangesForm));
			this.uiOK = new System.Windows.Forms.Button();
			this.uiCancel = new System.Windows.Forms.Button();
			this.uiHelpBox = new Paratext.Base.Help.HelpBoxControlProxy();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.uiComment = new Paratext.Base.ScriptureEditor.HtmlScrTextBox();
			this.theme = new Paratext.Base.Themes.ThemeExtender();
			this.groupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.uiComment)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.theme)).BeginInit();
			this.SuspendLayout();
			// 
			// uiOK
			// 
			this.uiOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.uiOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.uiOK.Enabled = false;
			this.uiOK.Location = new System.Drawing.Point(183, 298);
			this.uiOK.Margin = new System.Windows.Forms.Padding(2);
			this.uiOK.Name = "uiOK";
			this.uiOK.Size = new System.Drawing.Size(91, 23);
			this.uiOK.TabIndex = 0;
			this.uiOK.Text = "OK";
			this.theme.SetThemeForeColor(this.uiOK, "text_normal");
			this.uiOK.UseVisualStyleBackColor = true;
			this.uiOK.Click += new System.EventHandler(this.uiOK_Click);
			// 
			// uiCancel
			// 
			this.uiCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.uiCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.uiCancel.Location = new System.Drawing.Point(278, 298);
			this.uiCancel.Margin = new System.Windows.Forms.Padding(2);
			this.uiCancel.Name = "uiCancel";
			this.uiCancel.Size = new System.Drawing.Size(91, 23);
			this.uiCancel.TabIndex = 1;
			this.uiCancel.Text = "Cancel";
			this.theme.SetThemeForeColor(this.uiCancel, "text_normal");
			this.uiCancel.UseVisualStyleBackColor = true;
			// 
			// uiHelpBox
			// 
			this.uiHelpBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.uiHelpBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.uiHelpBox.Text = resources.GetString("uiHelpBox.HelpText");
			this.uiHelpBox.Hidden = false;
			this.uiHelpBox.Location = new System.Drawing.Point(4, 170);
			this.uiHelpBox.Margin = new System.Windows.Forms.Padding(2);
			this.uiHelpBox.Name = "uiHelpBox";
			this.uiHelpBox.Size = new System.Drawing.Size(351, 110);
			this.uiHelpBox.TabIndex = 24;
			// 
			// groupBox1
			// 
			this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox1.Controls.Add(this.uiComment);
			this.groupBox1.Controls.Add(this.uiHelpBox);
			this.groupBox1.Location = new System.Drawing.Point(10, 10);
			this.groupBox1.Margin = new System.Windows.Forms.Padding(2);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Padding = new System.Windows.Forms.Padding(2);
			this.groupBox1.Size = new System.Drawing.Size(360, 283);
			this.groupBox1.TabIndex = 27;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Comment";
			// 
			// uiComment
			// 
			this.uiComment.AcceptsReturn = false;
			this.uiComment.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.uiComment.FontFeatures = null;
			this.uiComment.IsTextWrapped = true;
			this.uiComment.Location = new System.Drawing.Point(4, 15);
			this.uiComment.MaxLength = 2147483647;
			this.uiComment.Multiline = true;
			this.uiComment.Name = "uiComment";
			this.uiComment.ReadOnly = false;
			this.uiComment.ScrollBars = System.Windows.Forms.ScrollBars.None;
			this.uiComment.SelectionLength = 0;
			this.uiComment.SelectionStart = 0;
			this.uiComment.Size = new System.Drawing.Size(352, 152);
			this.uiComment.TabIndex = 25;
			this.theme.SetThemeForeColor(this.uiComment, "text_normal");
			this.uiComment.Title = null;
			this.uiComment.TextChanged += new System.EventHandler(this.uiComment_TextChanged);
			// 
			// CommitChangesForm
			// 
			this.AcceptButton = this.uiOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.uiCancel;
			this.ClientSize = new System.Drawing.Size(378, 330);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.uiCancel);
			this.Controls.Add(this.uiOK);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Margin = new System.Windows.Forms.Padding(2);
			this.MinimizeBox = false;
			this.Name = "CommitChangesForm";
			this.ShowInTaskbar = false;
			this.Text = "#Replace me (don\'t localize)";
			this.Shown += new System.EventHandler(this.CommitForm_Shown);
			this.groupBox1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.uiComment)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.theme)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion
		#endregion
	}
}
