/*
 * Runs a dialog that collects a project, a set of its books, a destination zip path, a user name
 * and a comment, then creates the backup. The constructor restores the last folder and name from
 * saved settings. Choosing a project fills the book list and the default destination, and each
 * edit calls EnableDisableControls, which enables OK only when ValidateData passes and there is a
 * destination. A one-second timer keeps the read-only description in step with the name. OK runs
 * ExecuteBackup under a progress display, and closing the form saves the folder and name again.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using NetLoc;
using Paratext.Base;
using Paratext.Base.CommonForms;
using Paratext.Base.Help;
using Paratext.Base.ParatextWindows;
using Paratext.Base.Themes;
using Paratext.Data;
using Paratext.Properties;
using Paratext.SubsystemInterfaces;
using PtxUtils;
using PtxUtils.UI;
using PtxUtils.Progress;
using PtxUtils.UI.Winforms;
using SIL.Scripture;
using Trace = System.Diagnostics.Trace;

namespace Paratext.BackupRestore
{
    /// <summary>
    /// This form provides UI for choosing the project, books and destination file of a backup.
    /// Also included are editboxes for entering the backup description and comment
    /// </summary>
    [ParatextWMClass]
    public class BackupForm : Form, IModalWindow
    {
        #region private variables

        /// <summary>
        /// Project being backed up; it is assigned only in cmbProject_SelectedIndexChanged, and
        /// while it is null the Browse, Choose and OK buttons stay disabled.
        /// </summary>
        private Paratext.Data.ScrText scrText;
        private IContainer components;
        public ToolTip ToolTip1;
        private System.Windows.Forms.Timer timer1;
        private ErrorProvider errorProvider1;
        private TableLayoutPanel tableLayoutPanel1;
        public TextBox txtUserName;
        public Label lblName;
        public GroupBox Frame2;
        private HelpBoxControlProxy helpBoxControl1;
        private FlowLayoutPanel flowLayoutPanel1;
        public Button cmdCancel;
        public Button cmdOK;
        public Button cmdChoose;
        public TextBox txtBooks;
        public Label lblBooks;
        public ComboBox cmbProject;
        public Label lblProject;
        public Label lblTo;
        public TextBox txtTo;
        public Button cmdBrowse;
        public CheckBox chkIncludeFullSizeFigures;
        public CheckBox chkIncludeSettings;
        private TableLayoutPanel tableLayoutPanel2;
        public TextBox txtGeneralDescription;
        public TextBox txtUserComment;
        private ThemeExtender theme;
        /// <summary>
        /// Books to include; reset to all books present whenever the project changes, then narrowed
        /// by the book chooser.
        /// </summary>
        private BookSet selectedBooks = new BookSet();
        /// <summary>
        /// Folder remembered between sessions; it is used to build the default destination and as
        /// the starting folder of the save dialog.
        /// </summary>
        private string backupFolder = "";
        #endregion private variables

        /// <summary>
        /// private constructor to prevent default construction.
        /// </summary>
        BackupForm()
        {
            InitializeComponent();
            ParatextLocalizer.Ctrl(this);
        }

        /// <summary>
        /// Construct a backup form with controls for setting a description and comment for a backup
        /// of the given project.
        /// </summary>
        /// <param name="scrText">The ScrText to get the book list from that we're backing up</param>
        public BackupForm(Paratext.Data.ScrText scrText) : this()
        {
            DialogRestorer.Register(this);
            // A saved memento supplies the last folder and user name; with no memento both keep
            // their defaults.
            if (Settings.Default.BackupFormMemento != null)
            {
                backupFolder = Settings.Default.BackupFormMemento.BackupFolder;
                txtUserName.Text = Settings.Default.BackupFormMemento.UserName;
            }

            // A remembered folder that no longer exists is dropped, so the default path never
            // points at a removed drive or folder.
            if (backupFolder == "" || !Directory.Exists(backupFolder))
            {
                DisplayValueList usbs = null;
                try
                {
                    // If listing USB devices throws, the error is only logged and usbs stays null,
                    // which falls through to an empty folder.
                    usbs = new DisplayValueList(PathUtils.GetUsbDevices().Select(usb => new DisplayValue(usb.Key, usb.Value)));
                }
                catch (Exception e)
                {
                    Trace.TraceWarning(e.ToString());
                }

                // Only a single attached USB drive is used as a default; with none or several the
                // choice would be ambiguous, so the folder stays empty.
                if (usbs != null && usbs.Count == 1)
                    backupFolder = ((DriveInfo) usbs[0].Value).RootDirectory.FullName;
                else
                    backupFolder = "";
            }

            if (scrText != null)
                selectedBooks = scrText.Settings.BooksPresentSet;

            ParatextUtils.FillProjectCombo(cmbProject, scrText, true, IncludeProjects.Editable, null);
            EnableDisableControls();
            // Overrides the designer's checked state so full-size figures are left out unless the
            // user asks for them.
            chkIncludeFullSizeFigures.Checked = false;
        }

        /// <inheritdoc />
        public AlertResult ShowModalWindow(IComponent owningControl = null)
        {
            // An owner that is not a Control becomes null, so the dialog is shown without an
            // owner.
            return ShowDialog(owningControl as Control).ToAlertResult();
        }

        #region method cmdChoose_Click
        /// <summary>
        /// Chooses the books to backup.
        /// </summary>
        private void cmdChoose_Click(object sender, EventArgs e)
        {
            string title = Localizer.Str("BackupForm_1",  "Books to Backup");
            var helpText = Localizer.Str("BackupForm_2", "Choose the books which will be backed up.");
            // Offers every book present in the project, with the current selection pre-checked.
            using (var bookChooserForm = new BookChooserForm(title, scrText.Settings.BooksPresentSet, selectedBooks, null, false, true))
            {
                bookChooserForm.BookHelpText = helpText;
                if (bookChooserForm.ShowDialog() == DialogResult.OK)
                {
                    selectedBooks = bookChooserForm.SelectedPassages;
                    txtBooks.Text = BookSetX.Summary(selectedBooks);
                }
            }
            EnableDisableControls();
        }
        #endregion

        #region method EnableDisableControls
        /// <summary>
        /// Enables the disable controls.
        /// </summary>
        void EnableDisableControls()
        {
            cmdBrowse.Enabled = scrText != null;
            cmdChoose.Enabled = scrText != null;
            if (scrText == null)
            {
                cmdOK.Enabled = false;
                cmdOK.Visible = true;
                return;
            }

            chkIncludeFullSizeFigures.Enabled = Directory.Exists(Path.Combine(scrText.Directory, "Figures"));
            // A note-type project may be backed up with no books chosen; any other project needs
            // at least one book.
            cmdOK.Enabled = ValidateData() && (selectedBooks.Count > 0 || scrText.Settings.TranslationInfo.Type.IsNoteType()) && txtTo.Text != "";
        }
        #endregion

        #region method cmbProject_SelectedIndexChanged
        /// <summary>
        /// Handles a change in the project to operate on
        /// </summary>
        private void cmbProject_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A combo item that is not a ScrText leaves scrText null and returns before the book
            // list or destination are refreshed.
            scrText = cmbProject.SelectedItem as Paratext.Data.ScrText;
            if (scrText == null)
                return;
            // If the project's pending changes cannot be saved, the dialog result is set to
            // Cancel, which closes the modal form once the handler returns.
            if (!scrText.PersistChanges(false))
                DialogResult = DialogResult.Cancel;
            selectedBooks = scrText.Settings.BooksPresentSet;
            txtBooks.Text = BookSetX.Summary(selectedBooks);
            // The destination is rebuilt for each project change, replacing any path typed
            // earlier.
            txtTo.Text = Path.Combine(backupFolder, DefaultBackupFileName());
            EnableDisableControls();
        }

        /// <summary>
        /// Creates a valid default file name from the project's name and today's date.
        /// </summary>
        private string DefaultBackupFileName()
        {
            var sb = new StringBuilder(scrText.FullName.Length);
            // Characters that are not allowed in file names are dropped, so a project named "A/B
            // Text" gives "AB Text".
            foreach (char c in scrText.FullName.Where(c => !Path.GetInvalidFileNameChars().Contains(c)))
                sb.Append(c);
            // The sortable "s" format starts with yyyy-MM-dd, so the first ten characters are the
            // date alone, giving "AB Text yyyy-MM-dd" plus the backup extension.
            return sb + " " + DateTime.Now.ToString("s").Substring(0, 10) + Backup.fileExtension;
        }
        #endregion

        #region method txtTo_TextChanged
        /// <summary>
        /// Updates the controls when the destination changes.
        /// </summary>
        private void txtTo_TextChanged(object sender, EventArgs e)
        {
            EnableDisableControls();
        }
        #endregion

        #region method txtUserName_TextChanged
        /// <summary>
        /// Updates the controls when the user name changes.
        /// </summary>
        private void txtUserName_TextChanged(object sender, EventArgs e)
        {
            EnableDisableControls();
        }
        #endregion

        #region method BackupForm_FormClosing
        private void BackupForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Runs on every close, including Cancel, so the last folder and name are kept whether
            // or not a backup was made.
            Settings.Default.BackupFormMemento = new BackupFormMemento
            {
                BackupFolder = backupFolder,
                UserName = txtUserName.Text
            };
        }
        #endregion

        #region method timer1_Tick

        private void timer1_Tick(object sender, EventArgs e)
        {
            // Rewritten on each timer tick, once a second, so the description follows edits to the
            // name without its own handler.
            txtGeneralDescription.Text = Backup.DateStr + ", " + txtUserName.Text;
        }
        #endregion

        #region method cmdBrowse_Click
        /// <summary>
        /// Brings up the dialog box for setting the backup file pathname.
        /// </summary>
        private void cmdBrowse_Click(object sender, EventArgs e)
        {
            using (var saveFileDialog = new SaveFileDialogAdapter())
            {
                // Drops the first character so the default extension is given without its leading
                // dot.
                saveFileDialog.DefaultExt = Backup.fileExtension.Substring(1);
                saveFileDialog.Filter = Localizer.Str("BackupForm_3", "Paratext Backup Files") + "|*.zip";
                saveFileDialog.InitialDirectory = backupFolder;
                saveFileDialog.FileName = Path.GetFileName(txtTo.Text);
                if (saveFileDialog.ShowDialog() == DialogResult.OK)
                {
                    // Remembers the chosen folder so the next browse and the next default path
                    // start there.
                    backupFolder = Path.GetDirectoryName(saveFileDialog.FileName);
                    txtTo.Text = saveFileDialog.FileName;
                    txtTo.Focus();
                }
            }

            EnableDisableControls();
        }
        #endregion

        #region method cmdCancel_Click
        private void cmdCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }
        #endregion

        #region method cmdOK_Click
        private void cmdOK_Click(object sender, EventArgs e)
        {
            // The check is repeated here because OK can be triggered with Enter as the accept
            // button, not only by clicking.
            if (!ValidateData())
            {
                DialogResult = DialogResult.None;
                return;
            }
            // Disabled before the backup starts so a second press cannot start another backup.
            cmdOK.Enabled = false;

            // if the path name has changed update the previous path name
            if (FileUtils.GetFolderName(txtTo.Text).ToLowerInvariant() != backupFolder.ToLowerInvariant())
                backupFolder = FileUtils.GetFolderName(txtTo.Text);

            ProgressUtils.Execute(Localizer.Str("BackupForm_4", "Creating backup..."), ExecuteBackup);

            DialogResult = DialogResult.OK;
        }
        #endregion

        #region method ExecuteBackup
        /// <summary>
        /// Executes the backup.
        /// </summary>
        private void ExecuteBackup()
        {
            try
            {
                // The saved description joins the generated date-and-name text and the user's
                // comment with " - ".
                string description = txtGeneralDescription.Text + " - " + txtUserComment.Text;
                // The figures checkbox picks between all figures and local figures only; the final
                // argument is passed as true.
                Backup.BackupScrText(scrText, txtTo.Text, backupFolder, selectedBooks, chkIncludeFullSizeFigures.Checked ? Backup.IncludeFiguresFlags.Figures : Backup.IncludeFiguresFlags.LocalFigures, description, true);
            }
            catch (Exception ex)
            {
                // Errors are logged and shown in an alert instead of being thrown, so the OK
                // handler still goes on to close the form.
                Trace.TraceError("Backup Failure.  Reason: {0}", ex.Message);
                Alert.Show(ex.Message, Localizer.Str("BackupForm_5", "Paratext"));
            }
        }
        #endregion

        #region method ValidateData
        /// <summary>
        /// Validates the form's data.
        /// </summary>
        /// <returns>True if the form passes validation.</returns>
        private bool ValidateData()
        {
            // Checks run in order and stop at the first failure, so only that control gets a new
            // error icon; each check that passes clears its own icon first.
            if (scrText == null) return false;

            // Protected resource texts are refused outright, whatever books or destination were
            // chosen.
            if (scrText.IsProtectedText)
            {
                errorProvider1.SetError(cmbProject, Localizer.Str("BackupForm_6", "Resource projects contain copyrighted content.") + "\n" + Localizer.Str("BackupForm_7", "This text cannot be backed up."));
                return false;
            }
            errorProvider1.SetError(cmbProject, null);

            if (txtUserName.Text == "")
            {
                errorProvider1.SetError(txtUserName, Localizer.Str("BackupForm_8", "Please enter your name"));
                return false;
            }
            errorProvider1.SetError(txtUserName, null);

            // Only the form of the path is checked here; whether the folder exists or can be
            // written is left to the backup itself.
            if (!FileUtils.FileSpecIsValid(txtTo.Text))
            {
                errorProvider1.SetError(txtTo, Localizer.Str("BackupForm_9", "Invalid file or folder name"));
                return false;
            }
            errorProvider1.SetError(txtTo, null);
            return true;
        }
        #endregion

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Builds the layout and wires the handlers: edits to the destination and name re-run
        /// EnableDisableControls, a project change reloads books and destination, the timer starts
        /// enabled at 1000 ms, Cancel closes with DialogResult.Cancel, and OK is the accept button
        /// so Enter runs cmdOK_Click.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(BackupForm));
            ToolTip1 = new ToolTip(components);
            timer1 = new System.Windows.Forms.Timer(components);
            errorProvider1 = new ErrorProvider(components);
            txtTo = new TextBox();
            cmbProject = new ComboBox();
            txtUserName = new TextBox();
            tableLayoutPanel1 = new TableLayoutPanel();
            chkIncludeFullSizeFigures = new CheckBox();
            chkIncludeSettings = new CheckBox();
            cmdBrowse = new Button();
            cmdChoose = new Button();
            txtBooks = new TextBox();
            lblBooks = new Label();
            lblProject = new Label();
            lblTo = new Label();
            lblName = new Label();
            Frame2 = new GroupBox();
            tableLayoutPanel2 = new TableLayoutPanel();
            txtGeneralDescription = new TextBox();
            txtUserComment = new TextBox();
            helpBoxControl1 = new HelpBoxControlProxy();
            flowLayoutPanel1 = new FlowLayoutPanel();
            cmdCancel = new Button();
            cmdOK = new Button();
            theme = new ThemeExtender();
            ((ISupportInitialize)errorProvider1).BeginInit();
            tableLayoutPanel1.SuspendLayout();
            Frame2.SuspendLayout();
            tableLayoutPanel2.SuspendLayout();
            flowLayoutPanel1.SuspendLayout();
            ((ISupportInitialize)theme).BeginInit();
            SuspendLayout();
            // 
            // timer1
            // 
            timer1.Enabled = true;
            timer1.Interval = 1000;
            timer1.Tick += timer1_Tick;
            // 
            // errorProvider1
            // 
            errorProvider1.BlinkStyle = ErrorBlinkStyle.AlwaysBlink;
            errorProvider1.ContainerControl = this;
            // 
            // txtTo
            // 
            txtTo.AcceptsReturn = true;
            txtTo.BackColor = SystemColors.Window;
            txtTo.Cursor = Cursors.IBeam;
            txtTo.Dock = DockStyle.Fill;
            txtTo.Font = new Font("Arial", 8F, FontStyle.Regular, GraphicsUnit.Point, 0);
            txtTo.ForeColor = SystemColors.WindowText;
            errorProvider1.SetIconAlignment(txtTo, ErrorIconAlignment.MiddleLeft);
            txtTo.Location = new Point(93, 70);
            txtTo.Margin = new Padding(2);
            txtTo.MaxLength = 0;
            txtTo.Name = "txtTo";
            txtTo.RightToLeft = RightToLeft.No;
            txtTo.Size = new Size(338, 20);
            txtTo.TabIndex = 47;
            theme.SetThemeForeColor(txtTo, "text_normal");
            txtTo.TextChanged += txtTo_TextChanged;
            // 
            // cmbProject
            // 
            cmbProject.BackColor = SystemColors.Window;
            cmbProject.Cursor = Cursors.Default;
            cmbProject.Dock = DockStyle.Fill;
            cmbProject.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbProject.Font = new Font("Arial", 8F, FontStyle.Regular, GraphicsUnit.Point, 0);
            cmbProject.ForeColor = SystemColors.WindowText;
            errorProvider1.SetIconAlignment(cmbProject, ErrorIconAlignment.MiddleLeft);
            cmbProject.Location = new Point(93, 9);
            cmbProject.Margin = new Padding(2);
            cmbProject.Name = "cmbProject";
            cmbProject.RightToLeft = RightToLeft.No;
            cmbProject.Size = new Size(338, 22);
            cmbProject.TabIndex = 42;
            theme.SetThemeForeColor(cmbProject, "text_normal");
            cmbProject.SelectedIndexChanged += cmbProject_SelectedIndexChanged;
            // 
            // txtUserName
            // 
            txtUserName.AcceptsReturn = true;
            txtUserName.BackColor = SystemColors.Window;
            txtUserName.Cursor = Cursors.IBeam;
            txtUserName.Dock = DockStyle.Fill;
            txtUserName.Font = new Font("Arial", 8F, FontStyle.Regular, GraphicsUnit.Point, 0);
            txtUserName.ForeColor = SystemColors.WindowText;
            errorProvider1.SetIconAlignment(txtUserName, ErrorIconAlignment.MiddleLeft);
            txtUserName.Location = new Point(93, 149);
            txtUserName.Margin = new Padding(2);
            txtUserName.MaxLength = 0;
            txtUserName.Name = "txtUserName";
            txtUserName.RightToLeft = RightToLeft.No;
            txtUserName.Size = new Size(338, 20);
            txtUserName.TabIndex = 38;
            theme.SetThemeForeColor(txtUserName, "text_normal");
            txtUserName.TextChanged += txtUserName_TextChanged;
            // 
            // tableLayoutPanel1
            // 
            tableLayoutPanel1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            tableLayoutPanel1.AutoSize = true;
            tableLayoutPanel1.ColumnCount = 4;
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 14F));
            tableLayoutPanel1.Controls.Add(chkIncludeFullSizeFigures, 0, 8);
            tableLayoutPanel1.Controls.Add(chkIncludeSettings, 0, 7);
            tableLayoutPanel1.Controls.Add(txtTo, 1, 5);
            tableLayoutPanel1.Controls.Add(cmdBrowse, 2, 5);
            tableLayoutPanel1.Controls.Add(cmdChoose, 2, 3);
            tableLayoutPanel1.Controls.Add(txtBooks, 1, 3);
            tableLayoutPanel1.Controls.Add(lblBooks, 0, 3);
            tableLayoutPanel1.Controls.Add(cmbProject, 1, 1);
            tableLayoutPanel1.Controls.Add(lblProject, 0, 1);
            tableLayoutPanel1.Controls.Add(lblTo, 0, 5);
            tableLayoutPanel1.Controls.Add(txtUserName, 1, 10);
            tableLayoutPanel1.Controls.Add(lblName, 0, 10);
            tableLayoutPanel1.Controls.Add(Frame2, 0, 12);
            tableLayoutPanel1.Controls.Add(helpBoxControl1, 0, 14);
            tableLayoutPanel1.Controls.Add(flowLayoutPanel1, 0, 15);
            tableLayoutPanel1.Location = new Point(0, 0);
            tableLayoutPanel1.Margin = new Padding(0);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            tableLayoutPanel1.RowCount = 16;
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 7F));
            tableLayoutPanel1.RowStyles.Add(new RowStyle());
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 4F));
            tableLayoutPanel1.RowStyles.Add(new RowStyle());
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 4F));
            tableLayoutPanel1.RowStyles.Add(new RowStyle());
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 4F));
            tableLayoutPanel1.RowStyles.Add(new RowStyle());
            tableLayoutPanel1.RowStyles.Add(new RowStyle());
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 4F));
            tableLayoutPanel1.RowStyles.Add(new RowStyle());
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 4F));
            tableLayoutPanel1.RowStyles.Add(new RowStyle());
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            tableLayoutPanel1.RowStyles.Add(new RowStyle());
            tableLayoutPanel1.RowStyles.Add(new RowStyle());
            tableLayoutPanel1.Size = new Size(542, 341);
            tableLayoutPanel1.TabIndex = 37;
            theme.SetThemeForeColor(tableLayoutPanel1, "text_normal");
            // 
            // chkIncludeFullSizeFigures
            // 
            chkIncludeFullSizeFigures.AutoSize = true;
            chkIncludeFullSizeFigures.BackColor = SystemColors.Control;
            chkIncludeFullSizeFigures.Checked = true;
            chkIncludeFullSizeFigures.CheckState = CheckState.Checked;
            tableLayoutPanel1.SetColumnSpan(chkIncludeFullSizeFigures, 2);
            chkIncludeFullSizeFigures.Cursor = Cursors.Default;
            chkIncludeFullSizeFigures.Font = new Font("Arial", 8F, FontStyle.Regular, GraphicsUnit.Point, 0);
            chkIncludeFullSizeFigures.ForeColor = SystemColors.ControlText;
            chkIncludeFullSizeFigures.Location = new Point(35, 123);
            chkIncludeFullSizeFigures.Margin = new Padding(35, 2, 2, 2);
            chkIncludeFullSizeFigures.Name = "chkIncludeFullSizeFigures";
            chkIncludeFullSizeFigures.RightToLeft = RightToLeft.No;
            chkIncludeFullSizeFigures.Size = new Size(137, 18);
            chkIncludeFullSizeFigures.TabIndex = 49;
            chkIncludeFullSizeFigures.Text = "Include full size figures";
            theme.SetThemeForeColor(chkIncludeFullSizeFigures, "text_normal");
            chkIncludeFullSizeFigures.UseVisualStyleBackColor = false;
            // 
            // chkIncludeSettings
            // 
            chkIncludeSettings.AutoSize = true;
            chkIncludeSettings.BackColor = SystemColors.Control;
            chkIncludeSettings.Checked = true;
            chkIncludeSettings.CheckState = CheckState.Checked;
            tableLayoutPanel1.SetColumnSpan(chkIncludeSettings, 2);
            chkIncludeSettings.Cursor = Cursors.Default;
            chkIncludeSettings.Font = new Font("Arial", 8F, FontStyle.Regular, GraphicsUnit.Point, 0);
            chkIncludeSettings.ForeColor = SystemColors.ControlText;
            chkIncludeSettings.Location = new Point(35, 101);
            chkIncludeSettings.Margin = new Padding(35, 2, 2, 2);
            chkIncludeSettings.Name = "chkIncludeSettings";
            chkIncludeSettings.RightToLeft = RightToLeft.No;
            chkIncludeSettings.Size = new Size(137, 18);
            chkIncludeSettings.TabIndex = 48;
            chkIncludeSettings.Text = "Include project settings";
            theme.SetThemeForeColor(chkIncludeSettings, "text_normal");
            chkIncludeSettings.UseVisualStyleBackColor = false;
            // 
            // cmdBrowse
            // 
            cmdBrowse.BackColor = SystemColors.Control;
            cmdBrowse.CausesValidation = false;
            cmdBrowse.Cursor = Cursors.Default;
            cmdBrowse.Font = new Font("Arial", 8F, FontStyle.Regular, GraphicsUnit.Point, 0);
            cmdBrowse.ForeColor = SystemColors.ControlText;
            cmdBrowse.Location = new Point(435, 70);
            cmdBrowse.Margin = new Padding(2);
            cmdBrowse.Name = "cmdBrowse";
            cmdBrowse.RightToLeft = RightToLeft.No;
            cmdBrowse.Size = new Size(91, 23);
            cmdBrowse.TabIndex = 46;
            cmdBrowse.Text = "Browse ...";
            theme.SetThemeForeColor(cmdBrowse, "text_normal");
            cmdBrowse.UseVisualStyleBackColor = false;
            cmdBrowse.Click += cmdBrowse_Click;
            // 
            // cmdChoose
            // 
            cmdChoose.BackColor = SystemColors.Control;
            cmdChoose.Cursor = Cursors.Default;
            cmdChoose.Font = new Font("Arial", 8F, FontStyle.Regular, GraphicsUnit.Point, 0);
            cmdChoose.ForeColor = SystemColors.ControlText;
            cmdChoose.Location = new Point(435, 39);
            cmdChoose.Margin = new Padding(2);
            cmdChoose.Name = "cmdChoose";
            cmdChoose.RightToLeft = RightToLeft.No;
            cmdChoose.Size = new Size(91, 23);
            cmdChoose.TabIndex = 45;
            cmdChoose.Text = "Choose ...";
            theme.SetThemeForeColor(cmdChoose, "text_normal");
            cmdChoose.UseVisualStyleBackColor = false;
            cmdChoose.Click += cmdChoose_Click;
            // 
            // txtBooks
            // 
            txtBooks.AcceptsReturn = true;
            txtBooks.BackColor = SystemColors.Control;
            txtBooks.Cursor = Cursors.IBeam;
            txtBooks.Dock = DockStyle.Fill;
            txtBooks.Font = new Font("Arial", 8F, FontStyle.Regular, GraphicsUnit.Point, 0);
            txtBooks.ForeColor = SystemColors.WindowText;
            txtBooks.Location = new Point(93, 39);
            txtBooks.Margin = new Padding(2);
            txtBooks.MaxLength = 0;
            txtBooks.Name = "txtBooks";
            txtBooks.ReadOnly = true;
            txtBooks.RightToLeft = RightToLeft.No;
            txtBooks.Size = new Size(338, 20);
            txtBooks.TabIndex = 44;
            txtBooks.TabStop = false;
            txtBooks.Text = "NONE";
            theme.SetThemeForeColor(txtBooks, "text_normal");
            // 
            // lblBooks
            // 
            lblBooks.BackColor = SystemColors.Control;
            lblBooks.Cursor = Cursors.Default;
            lblBooks.Font = new Font("Arial", 8F, FontStyle.Regular, GraphicsUnit.Point, 0);
            lblBooks.ForeColor = SystemColors.ControlText;
            lblBooks.Location = new Point(10, 37);
            lblBooks.Margin = new Padding(10, 0, 2, 0);
            lblBooks.Name = "lblBooks";
            lblBooks.RightToLeft = RightToLeft.No;
            lblBooks.Size = new Size(79, 17);
            lblBooks.TabIndex = 43;
            lblBooks.Text = "Books:";
            theme.SetThemeForeColor(lblBooks, "text_normal");
            // 
            // lblProject
            // 
            lblProject.BackColor = SystemColors.Control;
            lblProject.Cursor = Cursors.Default;
            lblProject.Font = new Font("Arial", 8F, FontStyle.Regular, GraphicsUnit.Point, 0);
            lblProject.ForeColor = SystemColors.ControlText;
            lblProject.Location = new Point(10, 7);
            lblProject.Margin = new Padding(10, 0, 2, 0);
            lblProject.Name = "lblProject";
            lblProject.RightToLeft = RightToLeft.No;
            lblProject.Size = new Size(79, 17);
            lblProject.TabIndex = 41;
            lblProject.Text = "Project:";
            theme.SetThemeForeColor(lblProject, "text_normal");
            // 
            // lblTo
            // 
            lblTo.BackColor = SystemColors.Control;
            lblTo.Cursor = Cursors.Default;
            lblTo.Font = new Font("Arial", 8F, FontStyle.Regular, GraphicsUnit.Point, 0);
            lblTo.ForeColor = SystemColors.ControlText;
            lblTo.Location = new Point(10, 68);
            lblTo.Margin = new Padding(10, 0, 2, 0);
            lblTo.Name = "lblTo";
            lblTo.RightToLeft = RightToLeft.No;
            lblTo.Size = new Size(79, 17);
            lblTo.TabIndex = 40;
            lblTo.Text = "To:";
            theme.SetThemeForeColor(lblTo, "text_normal");
            // 
            // lblName
            // 
            lblName.BackColor = SystemColors.Control;
            lblName.Cursor = Cursors.Default;
            lblName.Font = new Font("Arial", 8F, FontStyle.Regular, GraphicsUnit.Point, 0);
            lblName.ForeColor = SystemColors.ControlText;
            lblName.Location = new Point(10, 147);
            lblName.Margin = new Padding(10, 0, 2, 0);
            lblName.Name = "lblName";
            lblName.RightToLeft = RightToLeft.No;
            lblName.Size = new Size(70, 17);
            lblName.TabIndex = 37;
            lblName.Text = "Your name:";
            theme.SetThemeForeColor(lblName, "text_normal");
            // 
            // Frame2
            // 
            Frame2.BackColor = SystemColors.Control;
            tableLayoutPanel1.SetColumnSpan(Frame2, 3);
            Frame2.Controls.Add(tableLayoutPanel2);
            Frame2.Dock = DockStyle.Fill;
            Frame2.Font = new Font("Arial", 8F, FontStyle.Regular, GraphicsUnit.Point, 0);
            Frame2.ForeColor = SystemColors.ControlText;
            Frame2.Location = new Point(25, 178);
            Frame2.Margin = new Padding(25, 3, 25, 3);
            Frame2.Name = "Frame2";
            Frame2.Padding = new Padding(2);
            Frame2.RightToLeft = RightToLeft.No;
            Frame2.Size = new Size(478, 52);
            Frame2.TabIndex = 36;
            Frame2.TabStop = false;
            Frame2.Text = "Backup Description";
            // 
            // tableLayoutPanel2
            // 
            tableLayoutPanel2.ColumnCount = 2;
            tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            tableLayoutPanel2.Controls.Add(txtGeneralDescription, 0, 0);
            tableLayoutPanel2.Controls.Add(txtUserComment, 1, 0);
            tableLayoutPanel2.Dock = DockStyle.Fill;
            tableLayoutPanel2.Location = new Point(2, 15);
            tableLayoutPanel2.Margin = new Padding(0);
            tableLayoutPanel2.Name = "tableLayoutPanel2";
            tableLayoutPanel2.Padding = new Padding(8, 6, 8, 8);
            tableLayoutPanel2.RowCount = 1;
            tableLayoutPanel2.RowStyles.Add(new RowStyle());
            tableLayoutPanel2.Size = new Size(474, 35);
            tableLayoutPanel2.TabIndex = 35;
            theme.SetThemeForeColor(tableLayoutPanel2, "text_normal");
            // 
            // txtGeneralDescription
            // 
            txtGeneralDescription.AcceptsReturn = true;
            txtGeneralDescription.BackColor = SystemColors.Control;
            txtGeneralDescription.Cursor = Cursors.IBeam;
            txtGeneralDescription.Dock = DockStyle.Fill;
            txtGeneralDescription.Font = new Font("Arial", 8F, FontStyle.Regular, GraphicsUnit.Point, 0);
            txtGeneralDescription.ForeColor = SystemColors.WindowText;
            txtGeneralDescription.Location = new Point(10, 8);
            txtGeneralDescription.Margin = new Padding(2);
            txtGeneralDescription.MaxLength = 0;
            txtGeneralDescription.Name = "txtGeneralDescription";
            txtGeneralDescription.ReadOnly = true;
            txtGeneralDescription.RightToLeft = RightToLeft.No;
            txtGeneralDescription.Size = new Size(225, 20);
            txtGeneralDescription.TabIndex = 35;
            txtGeneralDescription.TabStop = false;
            theme.SetThemeForeColor(txtGeneralDescription, "text_normal");
            // 
            // txtUserComment
            // 
            txtUserComment.AcceptsReturn = true;
            txtUserComment.BackColor = SystemColors.Window;
            txtUserComment.Cursor = Cursors.IBeam;
            txtUserComment.Dock = DockStyle.Fill;
            txtUserComment.Font = new Font("Arial", 8F, FontStyle.Regular, GraphicsUnit.Point, 0);
            txtUserComment.ForeColor = SystemColors.WindowText;
            txtUserComment.Location = new Point(239, 8);
            txtUserComment.Margin = new Padding(2);
            txtUserComment.MaxLength = 0;
            txtUserComment.Name = "txtUserComment";
            txtUserComment.RightToLeft = RightToLeft.No;
            txtUserComment.Size = new Size(225, 20);
            txtUserComment.TabIndex = 15;
            theme.SetThemeForeColor(txtUserComment, "text_normal");
            // 
            // helpBoxControl1
            // 
            helpBoxControl1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            helpBoxControl1.BorderStyle = BorderStyle.FixedSingle;
            tableLayoutPanel1.SetColumnSpan(helpBoxControl1, 4);
            helpBoxControl1.Text = "This will backup books from an existing project to a Zip file. This backup can be restored at a later date. It can also be used to copy a project to another computer.";
            helpBoxControl1.Hidden = false;
            helpBoxControl1.Location = new Point(2, 255);
            helpBoxControl1.Margin = new Padding(2);
            helpBoxControl1.Name = "helpBoxControl1";
            helpBoxControl1.Size = new Size(538, 55);
            helpBoxControl1.TabIndex = 35;
            // 
            // flowLayoutPanel1
            // 
            flowLayoutPanel1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            flowLayoutPanel1.AutoSize = true;
            tableLayoutPanel1.SetColumnSpan(flowLayoutPanel1, 4);
            flowLayoutPanel1.Controls.Add(cmdCancel);
            flowLayoutPanel1.Controls.Add(cmdOK);
            flowLayoutPanel1.FlowDirection = FlowDirection.RightToLeft;
            flowLayoutPanel1.Location = new Point(0, 312);
            flowLayoutPanel1.Margin = new Padding(0);
            flowLayoutPanel1.Name = "flowLayoutPanel1";
            flowLayoutPanel1.Size = new Size(542, 28);
            flowLayoutPanel1.TabIndex = 29;
            theme.SetThemeForeColor(flowLayoutPanel1, "text_normal");
            // 
            // cmdCancel
            // 
            cmdCancel.AutoSize = true;
            cmdCancel.BackColor = SystemColors.Control;
            cmdCancel.Cursor = Cursors.Default;
            cmdCancel.DialogResult = DialogResult.Cancel;
            cmdCancel.Font = new Font("Arial", 8F, FontStyle.Regular, GraphicsUnit.Point, 0);
            cmdCancel.ForeColor = SystemColors.ControlText;
            cmdCancel.Location = new Point(449, 2);
            cmdCancel.Margin = new Padding(2);
            cmdCancel.Name = "cmdCancel";
            cmdCancel.RightToLeft = RightToLeft.No;
            cmdCancel.Size = new Size(91, 24);
            cmdCancel.TabIndex = 29;
            cmdCancel.Text = "&Cancel";
            theme.SetThemeForeColor(cmdCancel, "text_normal");
            cmdCancel.UseVisualStyleBackColor = false;
            cmdCancel.Click += cmdCancel_Click;
            // 
            // cmdOK
            // 
            cmdOK.AutoSize = true;
            cmdOK.BackColor = SystemColors.Control;
            cmdOK.Cursor = Cursors.Default;
            cmdOK.Font = new Font("Arial", 8F, FontStyle.Regular, GraphicsUnit.Point, 0);
            cmdOK.ForeColor = SystemColors.ControlText;
            cmdOK.Location = new Point(354, 2);
            cmdOK.Margin = new Padding(2);
            cmdOK.Name = "cmdOK";
            cmdOK.RightToLeft = RightToLeft.No;
            cmdOK.Size = new Size(91, 24);
            cmdOK.TabIndex = 30;
            cmdOK.Text = "&OK";
            theme.SetThemeForeColor(cmdOK, "text_normal");
            cmdOK.UseVisualStyleBackColor = false;
            cmdOK.Click += cmdOK_Click;
            // 
            // BackupForm
            // 
            AcceptButton = cmdOK;
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            AutoScroll = true;
            CancelButton = cmdCancel;
            ClientSize = new Size(542, 341);
            Controls.Add(tableLayoutPanel1);
            Icon = (Icon)resources.GetObject("$this.Icon");
            Margin = new Padding(2);
            MaximizeBox = false;
            MinimizeBox = false;
            MinimumSize = new Size(427, 240);
            Name = "BackupForm";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            Text = "Backup";
            FormClosing += BackupForm_FormClosing;
            ((ISupportInitialize)errorProvider1).EndInit();
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            Frame2.ResumeLayout(false);
            tableLayoutPanel2.ResumeLayout(false);
            tableLayoutPanel2.PerformLayout();
            flowLayoutPanel1.ResumeLayout(false);
            flowLayoutPanel1.PerformLayout();
            ((ISupportInitialize)theme).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
        #endregion
    }
}
