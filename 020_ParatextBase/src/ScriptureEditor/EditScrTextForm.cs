/*
 * A dialog that edits one scripture text at a verse reference in an unformatted
 * ScriptureEditorControl. The constructors only store their arguments, and the Shown handler does
 * all the loading. It first checks that a write lock can be obtained and cancels the dialog if
 * not. It then loads the text, sets the reference and then the selection. OK saves only when there
 * are changes, and closing the form disposes the editor.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using NetLoc;
using Paratext.Base.Themes;
using Paratext.Data;
using SIL.Scripture;
using Paratext.InternalShared.ScriptureEditor;
using PtxUtils.UI;

namespace Paratext.Base.ScriptureEditor
{
    public class EditScrTextForm : ParatextForm
    {
        private readonly ScrText scrText;
        private readonly VerseRef verseRef;
        private readonly ScriptureSelection selection;
        /// <summary>
        /// When true, the editor saves changes itself, Cancel is hidden and OK is relabelled Close.
        /// </summary>
        private readonly bool autoSave;
        /// <summary>
        /// Passed to LoadText; when false, the lock request uses chapter 0 instead of the
        /// reference's chapter.
        /// </summary>
        private readonly bool byChapter;

        private IContainer components;
        private ScriptureEditorControl scriptureEditor;
        private TableLayoutPanel tableLayoutPanel2;
        public Button cmdCancel;
        public Button cmdOK;
        private ThemeExtender theme;

        /// <summary>
        /// Builds and localizes the controls; both public constructors chain to this one.
        /// </summary>
        private EditScrTextForm()
        {
            InitializeComponent();
            ParatextLocalizer.Ctrl((Control)this);
        }

        public EditScrTextForm(ScrText scrText, VerseRef verseRef, bool byChapter, bool autoSave) : this()
        {
            DialogRestorer.Register(this);
            this.scrText = scrText;
            this.verseRef = verseRef;
            this.byChapter = byChapter;
            this.autoSave = autoSave;
            this.selection = null;
        }

        public EditScrTextForm(ScrText scrText, ScriptureSelection selection, bool byChapter, bool autoSave) : this()
        {
            DialogRestorer.Register(this);
            this.scrText = scrText;
            this.selection = selection;
            this.byChapter = byChapter;
            this.autoSave = autoSave;
            // Taking the reference from the selection means the lock check and the load both use
            // the selection's verse.
            verseRef = selection.VerseRef;
        }

        private void EditScrTextForm_Shown(object sender, EventArgs e)
        {
            // OK is disabled for projects that are not editable or are study Bible additions, so
            // such a dialog can only be cancelled.
            cmdOK.Enabled = scrText.Settings.Editable && !scrText.Settings.IsStudyBibleAdditions;

            // Only accept the edit dialog if we can successfully obtain
            // a lock, otherwise cancel it to avoid unsaved changes that won't ever
            // be written (since the user couldn't save)
            WriteLock lockObj = scrText.ObtainLock(verseRef.BookNum,
                                                   byChapter ? verseRef.ChapterNum : 0,
                                                   null, false);
            if (lockObj == null)
            {
                DialogResult = DialogResult.Cancel;
                Close();
                return;
            }
            // The lock only probes whether saving will be possible; it is not held while the
            // dialog stays open.
            lockObj.Release();

            Text = string.Format(Localizer.Str("EditScrTextForm_1", "Edit: {0} {1}"), scrText.Name,
                VerseRefX.ToLocalizedString(verseRef));

            scriptureEditor.LoadText(scrText, scrText, scrText,
                ScriptureViewSource.Instance.GetViewByName("Unformatted"), verseRef,
                byChapter);
            if(autoSave)
            {
                scriptureEditor.AutoSaveChanges = true;
                cmdCancel.Visible = false;
                cmdOK.Text = Localizer.Str("EditScrTextForm_2", "Close");
            }

            // Work-around: setting the selection seems to be unreliable while the HtmlEditor
            // js is in the process of loading. Setting the reference (which re-sets the Selection)
            // seems to be marginally more reliable.
            scriptureEditor.Reference = verseRef;
            if (selection != null)
            {
                scriptureEditor.Selection = selection;
            }
            scriptureEditor.Focus();
        }

        private void cmdOK_Click(object sender, EventArgs e)
        {
			// In autoSave mode this is the Close button, and it still saves any unsaved changes.
			if (scriptureEditor.Modified)
				scriptureEditor.Save();
            DialogResult = DialogResult.OK;
        }

        private void EditScrTextForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // prevent Ctrl-V from leaking into the next USX control that uses
            // the clipboard.
            scriptureEditor.Dispose();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Cancel has DialogResult.Cancel and is the form's CancelButton, so Escape cancels; OK
        /// sets its result in cmdOK_Click.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(EditScrTextForm));
            this.tableLayoutPanel2 = new TableLayoutPanel();
            this.cmdCancel = new Button();
            this.cmdOK = new Button();
            this.scriptureEditor = new ScriptureEditorControl();
            this.theme = new ThemeExtender();
            this.tableLayoutPanel2.SuspendLayout();
            ((ISupportInitialize)(this.theme)).BeginInit();
            this.SuspendLayout();
            //
            // tableLayoutPanel2
            //
            this.tableLayoutPanel2.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.tableLayoutPanel2.ColumnCount = 3;
            this.tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel2.Controls.Add(this.cmdCancel, 2, 0);
            this.tableLayoutPanel2.Controls.Add(this.cmdOK, 1, 0);
            this.tableLayoutPanel2.Location = new Point(10, 328);
            this.tableLayoutPanel2.Margin = new Padding(2);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 1;
            this.tableLayoutPanel2.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Absolute, 28F));
            this.tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Absolute, 28F));
            this.tableLayoutPanel2.Size = new Size(411, 27);
            this.tableLayoutPanel2.TabIndex = 1;
            this.theme.SetThemeForeColor(this.tableLayoutPanel2, "text_normal");
            //
            // cmdCancel
            //
            this.cmdCancel.AutoSize = true;
            this.cmdCancel.BackColor = SystemColors.Control;
            this.cmdCancel.Cursor = Cursors.Default;
            this.cmdCancel.DialogResult = DialogResult.Cancel;
            this.cmdCancel.Font = new Font("Arial", 8F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.cmdCancel.ForeColor = SystemColors.ControlText;
            this.cmdCancel.Location = new Point(320, 2);
            this.cmdCancel.Margin = new Padding(2, 2, 0, 2);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.RightToLeft = RightToLeft.No;
            this.cmdCancel.Size = new Size(91, 24);
            this.cmdCancel.TabIndex = 28;
            this.cmdCancel.Text = "&Cancel";
            this.theme.SetThemeForeColor(this.cmdCancel, "text_normal");
            this.cmdCancel.UseVisualStyleBackColor = false;
            //
            // cmdOK
            //
            this.cmdOK.AutoSize = true;
            this.cmdOK.BackColor = SystemColors.Control;
            this.cmdOK.Cursor = Cursors.Default;
            this.cmdOK.Font = new Font("Arial", 8F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.cmdOK.ForeColor = SystemColors.ControlText;
            this.cmdOK.Location = new Point(225, 2);
            this.cmdOK.Margin = new Padding(2);
            this.cmdOK.Name = "cmdOK";
            this.cmdOK.RightToLeft = RightToLeft.No;
            this.cmdOK.Size = new Size(91, 24);
            this.cmdOK.TabIndex = 27;
            this.cmdOK.Text = "&OK";
            this.theme.SetThemeForeColor(this.cmdOK, "text_normal");
            this.cmdOK.UseVisualStyleBackColor = false;
            this.cmdOK.Click += new EventHandler(this.cmdOK_Click);
            //
            // scriptureEditor
            //
            this.scriptureEditor.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.scriptureEditor.Location = new Point(10, 9);
            this.scriptureEditor.Name = "scriptureEditor";
            this.scriptureEditor.ShowNotes = ShowNotes.All;
            this.scriptureEditor.Size = new Size(410, 314);
            this.scriptureEditor.TabIndex = 0;
            this.theme.SetThemeForeColor(this.scriptureEditor, "text_normal");
            //
            // EditScrTextForm
            //
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.cmdCancel;
            this.ClientSize = new Size(431, 357);
            this.Controls.Add(this.tableLayoutPanel2);
            this.Controls.Add(this.scriptureEditor);
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new Padding(2);
            this.Name = "EditScrTextForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "#Replace at runtime (do not localize)";
            this.FormClosed += new FormClosedEventHandler(this.EditScrTextForm_FormClosed);
            this.Shown += new EventHandler(this.EditScrTextForm_Shown);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            ((ISupportInitialize)(this.theme)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
