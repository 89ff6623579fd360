/*
 * Adapts Paratext operations to the archiving interfaces and provides a dialog for one conflict:
 * the project's configured DBL id differs from the DBL text id in remote metadata. The migration
 * and deletion classes only forward their calls. The dialog constructor reads the remote DBL id,
 * asks the DBL adapter whether the project's own DBL id already has an entry, and uses that answer
 * to pick the default option, fill the text placeholders and set link URLs. When OK is clicked,
 * the chosen option either rewrites and saves the project's DBL id, or updates or deletes the DBL
 * system id in the registry.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Threading;
using System.Windows.Forms;

using SIL.Scripture;

using Paratext.Base.Archiving;
using Paratext.Base.Themes;
using Paratext.Data;
using Paratext.Data.Archiving;
using Paratext.Data.Languages;
using Paratext.Data.ProjectSettingsAccess;
using Paratext.Data.RegistryServerAccess;
using Paratext.Data.Repository;
using Paratext.Migration;
using Paratext.ProjectMenu;

using PtxUtils;

using Newtonsoft.Json.Linq;

using DblUploader;

using NetLoc;
using PtxUtils.Progress;


namespace Paratext.Archiving
{
    public class ParatextMigrationOperations : IMigrationOperations
    {
        public UnsupportedReason MigrateProjectIfNeeded(ScrText scrText)
        {
            return PTMigration.MigrateProjectIfNeeded(scrText);
        }

        public LanguageId DetermineBestLangIdToUseForResource(string languageIdLDML, string languageIdDBL)
        {
            return MigrateLanguage.DetermineBestLangIdToUseForResource(languageIdLDML, languageIdDBL);
        }
    }

    public class ParatextProjectDeleter : IProjectDeleter
    {
        public void DeleteProject(ScrText scrText)
        {
            // Runs the deletion on the UI thread through ProgressUtils, so callers on any thread
            // can use this method.
            ProgressUtils.InvokeOnUIThread(new ThreadStart(() => DeleteProjectForm.DeleteProject(scrText)));
        }
    }

    public class ResolveDBLEntryMismatchDialog : Form
    {
        /// <summary>
        /// None is what DBLEntryChoice returns when neither radio button is checked, and in that
        /// case OK changes nothing.
        /// </summary>
        private enum DBLEntryOption
        {
            None,
            AdoptDBLEntryFromRemoteMetadata,
            KeepScrTextDBLEntry
        }

        private readonly ScrText scrText;
        readonly ProjectSettings settings;
        readonly ProjectMetadata pm;
        /// <summary>
        /// Set once in the constructor and read again in btnYES_Click to choose between updating
        /// and deleting the registry's DBL system id. It stays false if the constructor returns
        /// early.
        /// </summary>
        private readonly bool isScrTextDBLIdAlreadyInDBL;
        readonly DblAdapter dblAdapter;

        private IContainer components;
        private LinkLabel linkViewRemoteMetadata;
        private TextBox tbProblemDescription;
        private LinkLabel linkViewLinkedDBLEntry;
        private Button btnYES;
        private GroupBox gbDBLEntryOptions;
        private Button btnCancel;
        private RadioButton rbAdoptDBLEntryFromRemoteMetadata;
        private RadioButton rbKeepScrTextDBLId;
        private LinkLabel linkScrTextDBLEntry;
        private LinkLabel linkViewLinkedPtregEntry;
        private ToolTip toolTip1;
        private ThemeExtender theme;

        public ResolveDBLEntryMismatchDialog(ScrText scrText, ProjectMetadata pm, string urlToRemoteMetadata, string metadataName, DblAdapter adapter)
        {
            InitializeComponent();
            ParatextLocalizer.Ctrl(this);
            this.scrText = scrText;
            settings = scrText.Settings;
            this.pm = pm;
            this.dblAdapter = adapter;
            var remoteMetadataDblId = HexId.FromStr(pm.GetIdentification("dbl", "text"));
            // With no DBL text id in the remote metadata there is nothing to resolve, so the
            // dialog closes itself. The labels then keep their raw placeholders and no links are
            // set.
            if (remoteMetadataDblId == null)
            {
                InitializeCloseDialogOnLoad();
                return;
            }
            HexId targetDblPtreg;
            isScrTextDBLIdAlreadyInDBL = IsScrTextDBLIdAlreadyInDBL(scrText, out targetDblPtreg);
            
            var optionKeepScrTextDBLIdText = isScrTextDBLIdAlreadyInDBL ? 
                Localizer.Str("ResolveDBLEntryMismatchDialog_1", "Add a revision to the currently configured DBL text entry.") :
                string.Format(Localizer.Str("ResolveDBLEntryMismatchDialog_2", "Create a new DBL text entry for {0}."), settings.Name);
            var viewDblLinkText = isScrTextDBLIdAlreadyInDBL ? 
                Localizer.Str("ResolveDBLEntryMismatchDialog_3", "view in DBL") : 
                Localizer.Str("ResolveDBLEntryMismatchDialog_4", "(not yet in DBL)");
            // An entry that is already in DBL is kept by default, otherwise adopting the remote
            // entry is the default, so exactly one radio button starts out checked.
            var defaultDBLEntryOption = isScrTextDBLIdAlreadyInDBL ? DBLEntryOption.KeepScrTextDBLEntry : DBLEntryOption.AdoptDBLEntryFromRemoteMetadata;

            // Each control's text is formatted only once, because after formatting its
            // placeholders are gone; for example "Resolve DBL Entry for {0}" with project name ABC
            // becomes "Resolve DBL Entry for ABC".
            SetStringFormatControlText(this, settings.Name);
            SetStringFormatControlText(gbDBLEntryOptions, settings.Name);
            SetStringFormatControlText(rbKeepScrTextDBLId, optionKeepScrTextDBLIdText);
            SetStringFormatControlText(linkScrTextDBLEntry, viewDblLinkText);
            SetStringFormatControlText(linkViewRemoteMetadata, metadataName);
            SetStringFormatControlText(tbProblemDescription, metadataName, settings.Name);
            SetStringFormatControlText(rbAdoptDBLEntryFromRemoteMetadata, settings.Name, metadataName);
            if (defaultDBLEntryOption == DBLEntryOption.AdoptDBLEntryFromRemoteMetadata)
            {
                rbAdoptDBLEntryFromRemoteMetadata.Checked = true;
            }
            if (defaultDBLEntryOption == DBLEntryOption.KeepScrTextDBLEntry)
            {
                rbKeepScrTextDBLId.Checked = true;
            }

            LinkServices.SetLinkTagAndToolTip(linkViewRemoteMetadata, urlToRemoteMetadata, toolTip1, null);
            LinkServices.SetLinkTagAndToolTip(linkViewLinkedDBLEntry, DblConnectionInfo.GetProjectUrl(remoteMetadataDblId), toolTip1, null);
            LinkServices.SetLinkTagAndToolTip(linkScrTextDBLEntry, DblConnectionInfo.GetProjectUrl(settings.DBLId), toolTip1, null);
            // Without a registry id the registry link gets an empty URL instead of a built one.
            string urlToTargetPtregEntry = targetDblPtreg == null ?  "" : RegistryServer.BuildRegistryProjectUrl(targetDblPtreg);
            LinkServices.SetLinkTagAndToolTip(linkViewLinkedPtregEntry, urlToTargetPtregEntry, toolTip1, null);
        }

        private void InitializeCloseDialogOnLoad()
        {
            // Close cannot take effect while the constructor is still running, so it is deferred
            // until Load. ShowDialog then returns without the user making a choice.
            Load += (s, e) => Close();
            DialogResult = DialogResult.None;
        }

        static void SetStringFormatControlText(Control control, params object[] args)
        {
            // The designer text is used as the format string, so the argument count must match its
            // placeholders; a stray brace in localized text would make string.Format throw.
            control.Text = string.Format(control.Text, args);
        }

        private DBLEntryOption DBLEntryChoice
        {
            get
            {
                if (rbAdoptDBLEntryFromRemoteMetadata.Checked)
                {
                    return DBLEntryOption.AdoptDBLEntryFromRemoteMetadata;
                }
                if (rbKeepScrTextDBLId.Checked)
                {
                    return DBLEntryOption.KeepScrTextDBLEntry;
                }
                return DBLEntryOption.None;
            }
        }

        /// <summary>
        /// Returns true only when the DBL adapter returns metadata for the project's DBL id and
        /// that metadata holds systemIDs.paratextRegistryID. An existing entry without that field
        /// still counts as "not yet in DBL", and dblPtreg is then null.
        /// </summary>
        bool IsScrTextDBLIdAlreadyInDBL(ScrText scrText, out HexId dblPtreg)
        {
            dblPtreg = null;
            var currentDBLEntries = dblAdapter.GetMetadata(scrText.Settings.DBLId);
           
            bool existsInDBL = (currentDBLEntries != null);
            if (existsInDBL)
            {
                // dblPtreg is only non-null if current DBL entry has systemIDs.paratextRegistryID
                JObject systemIds = JsonServices.GetObject(currentDBLEntries, "systemIDs");
                // A missing systemIDs object passes null, and a missing field passes the empty
                // default; either input is given to FromStrSafe to produce dblPtreg.
                dblPtreg = HexId.FromStrSafe(systemIds == null ? null : JsonServices.GetString(systemIds, "paratextRegistryID", ""));
            }
            return (existsInDBL && dblPtreg != null);
        }

        private void linkViewRemoteMetadata_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            LinkServices.OpenLinkInBrowser(sender as LinkLabel);
        }

        private void linkViewLinkedDBLEntry_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            LinkServices.OpenLinkInBrowser(sender as LinkLabel);
        }

        private void linkScrTextDBLEntry_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            LinkServices.OpenLinkInBrowser(sender as LinkLabel);
        }

        private void linkViewLinkedPtregEntry_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            LinkServices.OpenLinkInBrowser(sender as LinkLabel);
        }

        /// <summary>
        /// btnYES has DialogResult OK, so the form closes after this handler. Cancel skips it and
        /// writes nothing.
        /// </summary>
        private void btnYES_Click(object sender, EventArgs e)
        {
            if (DBLEntryChoice == DBLEntryOption.AdoptDBLEntryFromRemoteMetadata)
            {
                // The project's DBL id is replaced by the remote metadata's DBL text id and saved
                // at once.
                settings.DBLId = HexId.FromStr(pm.GetIdentification(SystemTypeOptions.DBL, "text"));
                settings.Save(true);
            }
            else if (DBLEntryChoice == DBLEntryOption.KeepScrTextDBLEntry)
            {
                if (isScrTextDBLIdAlreadyInDBL)
                {
                    // The entry exists, so the registry is pointed at the project's current DBL
                    // id.
                    RegistryServer.Default.UpdateSystemId(settings, SystemTypeOptions.DBL, settings.DBLId);
                }
                else
                {
                    // The project's DBL id has no confirmed DBL entry, so the DBL system id is
                    // removed from the registry for this project's Guid.
                    RegistryServer.Default.DeleteSystemId(settings.Guid, SystemTypeOptions.DBL);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.linkViewRemoteMetadata = new System.Windows.Forms.LinkLabel();
            this.tbProblemDescription = new System.Windows.Forms.TextBox();
            this.linkViewLinkedDBLEntry = new System.Windows.Forms.LinkLabel();
            this.btnYES = new System.Windows.Forms.Button();
            this.gbDBLEntryOptions = new System.Windows.Forms.GroupBox();
            this.linkViewLinkedPtregEntry = new System.Windows.Forms.LinkLabel();
            this.linkScrTextDBLEntry = new System.Windows.Forms.LinkLabel();
            this.rbKeepScrTextDBLId = new System.Windows.Forms.RadioButton();
            this.rbAdoptDBLEntryFromRemoteMetadata = new System.Windows.Forms.RadioButton();
            this.btnCancel = new System.Windows.Forms.Button();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.theme = new Paratext.Base.Themes.ThemeExtender();
            this.gbDBLEntryOptions.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.theme)).BeginInit();
            this.SuspendLayout();
            // 
            // linkViewRemoteMetadata
            // 
            this.linkViewRemoteMetadata.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.linkViewRemoteMetadata.AutoSize = true;
            this.linkViewRemoteMetadata.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.linkViewRemoteMetadata.Location = new System.Drawing.Point(360, 41);
            this.linkViewRemoteMetadata.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.linkViewRemoteMetadata.Name = "linkViewRemoteMetadata";
            this.linkViewRemoteMetadata.Size = new System.Drawing.Size(46, 13);
            this.linkViewRemoteMetadata.TabIndex = 3;
            this.linkViewRemoteMetadata.TabStop = true;
            this.linkViewRemoteMetadata.Text = "view {0}";
            this.theme.SetThemeForeColor(this.linkViewRemoteMetadata, "text_normal");
            this.linkViewRemoteMetadata.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkViewRemoteMetadata_LinkClicked);
            // 
            // tbProblemDescription
            // 
            this.tbProblemDescription.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.tbProblemDescription.BackColor = System.Drawing.SystemColors.Control;
            this.tbProblemDescription.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tbProblemDescription.Cursor = System.Windows.Forms.Cursors.IBeam;
            this.tbProblemDescription.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tbProblemDescription.Location = new System.Drawing.Point(12, 13);
            this.tbProblemDescription.Multiline = true;
            this.tbProblemDescription.Name = "tbProblemDescription";
            this.tbProblemDescription.ReadOnly = true;
            this.tbProblemDescription.Size = new System.Drawing.Size(472, 36);
            this.tbProblemDescription.TabIndex = 2;
            this.tbProblemDescription.TabStop = false;
            this.tbProblemDescription.Text = "The {0} you are linked to with {1} is already associated with a different text in DBL.";
            this.theme.SetThemeForeColor(this.tbProblemDescription, "text_normal");
            // 
            // linkViewLinkedDBLEntry
            // 
            this.linkViewLinkedDBLEntry.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.linkViewLinkedDBLEntry.AutoSize = true;
            this.linkViewLinkedDBLEntry.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.linkViewLinkedDBLEntry.Location = new System.Drawing.Point(360, 60);
            this.linkViewLinkedDBLEntry.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.linkViewLinkedDBLEntry.Name = "linkViewLinkedDBLEntry";
            this.linkViewLinkedDBLEntry.Size = new System.Drawing.Size(111, 13);
            this.linkViewLinkedDBLEntry.TabIndex = 4;
            this.linkViewLinkedDBLEntry.TabStop = true;
            this.linkViewLinkedDBLEntry.Text = "view linked DBL Entry";
            this.theme.SetThemeForeColor(this.linkViewLinkedDBLEntry, "text_normal");
            this.linkViewLinkedDBLEntry.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkViewLinkedDBLEntry_LinkClicked);
            // 
            // btnYES
            // 
            this.btnYES.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnYES.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.btnYES.BackColor = System.Drawing.SystemColors.Control;
            this.btnYES.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnYES.Location = new System.Drawing.Point(238, 241);
            this.btnYES.Name = "btnYES";
            this.btnYES.Size = new System.Drawing.Size(118, 23);
            this.btnYES.TabIndex = 8;
            this.btnYES.Text = "OK";
            this.theme.SetThemeForeColor(this.btnYES, "text_normal");
            this.btnYES.UseVisualStyleBackColor = false;
            this.btnYES.Click += new System.EventHandler(this.btnYES_Click);
            // 
            // gbDBLEntryOptions
            // 
            this.gbDBLEntryOptions.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.gbDBLEntryOptions.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.gbDBLEntryOptions.Controls.Add(this.linkViewLinkedPtregEntry);
            this.gbDBLEntryOptions.Controls.Add(this.linkScrTextDBLEntry);
            this.gbDBLEntryOptions.Controls.Add(this.rbKeepScrTextDBLId);
            this.gbDBLEntryOptions.Controls.Add(this.rbAdoptDBLEntryFromRemoteMetadata);
            this.gbDBLEntryOptions.Controls.Add(this.linkViewRemoteMetadata);
            this.gbDBLEntryOptions.Controls.Add(this.linkViewLinkedDBLEntry);
            this.gbDBLEntryOptions.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.gbDBLEntryOptions.Location = new System.Drawing.Point(2, 64);
            this.gbDBLEntryOptions.MinimumSize = new System.Drawing.Size(501, 170);
            this.gbDBLEntryOptions.Name = "gbDBLEntryOptions";
            this.gbDBLEntryOptions.Size = new System.Drawing.Size(501, 170);
            this.gbDBLEntryOptions.TabIndex = 1;
            this.gbDBLEntryOptions.TabStop = false;
            this.gbDBLEntryOptions.Text = "Select DBL Entry for {0} to update";
            // 
            // linkViewLinkedPtregEntry
            // 
            this.linkViewLinkedPtregEntry.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.linkViewLinkedPtregEntry.AutoSize = true;
            this.linkViewLinkedPtregEntry.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.linkViewLinkedPtregEntry.Location = new System.Drawing.Point(360, 132);
            this.linkViewLinkedPtregEntry.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.linkViewLinkedPtregEntry.Name = "linkViewLinkedPtregEntry";
            this.linkViewLinkedPtregEntry.Size = new System.Drawing.Size(81, 13);
            this.linkViewLinkedPtregEntry.TabIndex = 6;
            this.linkViewLinkedPtregEntry.TabStop = true;
            this.linkViewLinkedPtregEntry.Text = "view in Registry";
            this.theme.SetThemeForeColor(this.linkViewLinkedPtregEntry, "text_normal");
            this.linkViewLinkedPtregEntry.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkViewLinkedPtregEntry_LinkClicked);
            // 
            // linkScrTextDBLEntry
            // 
            this.linkScrTextDBLEntry.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.linkScrTextDBLEntry.AutoSize = true;
            this.linkScrTextDBLEntry.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.linkScrTextDBLEntry.Location = new System.Drawing.Point(360, 109);
            this.linkScrTextDBLEntry.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.linkScrTextDBLEntry.Name = "linkScrTextDBLEntry";
            this.linkScrTextDBLEntry.Size = new System.Drawing.Size(21, 13);
            this.linkScrTextDBLEntry.TabIndex = 5;
            this.linkScrTextDBLEntry.TabStop = true;
            this.linkScrTextDBLEntry.Text = "{0}";
            this.theme.SetThemeForeColor(this.linkScrTextDBLEntry, "text_normal");
            this.linkScrTextDBLEntry.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkScrTextDBLEntry_LinkClicked);
            // 
            // rbKeepScrTextDBLId
            // 
            this.rbKeepScrTextDBLId.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.rbKeepScrTextDBLId.CheckAlign = System.Drawing.ContentAlignment.TopLeft;
            this.rbKeepScrTextDBLId.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            this.rbKeepScrTextDBLId.Location = new System.Drawing.Point(24, 109);
            this.rbKeepScrTextDBLId.Name = "rbKeepScrTextDBLId";
            this.rbKeepScrTextDBLId.Size = new System.Drawing.Size(330, 50);
            this.rbKeepScrTextDBLId.TabIndex = 2;
            this.rbKeepScrTextDBLId.TabStop = true;
            this.rbKeepScrTextDBLId.Text = "Continue as is. {0} ";
            this.rbKeepScrTextDBLId.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            this.theme.SetThemeForeColor(this.rbKeepScrTextDBLId, "text_normal");
            this.rbKeepScrTextDBLId.UseVisualStyleBackColor = true;
            // 
            // rbAdoptDBLEntryFromRemoteMetadata
            // 
            this.rbAdoptDBLEntryFromRemoteMetadata.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.rbAdoptDBLEntryFromRemoteMetadata.CheckAlign = System.Drawing.ContentAlignment.TopLeft;
            this.rbAdoptDBLEntryFromRemoteMetadata.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            this.rbAdoptDBLEntryFromRemoteMetadata.Location = new System.Drawing.Point(24, 41);
            this.rbAdoptDBLEntryFromRemoteMetadata.Name = "rbAdoptDBLEntryFromRemoteMetadata";
            this.rbAdoptDBLEntryFromRemoteMetadata.Size = new System.Drawing.Size(330, 62);
            this.rbAdoptDBLEntryFromRemoteMetadata.TabIndex = 1;
            this.rbAdoptDBLEntryFromRemoteMetadata.TabStop = true;
            this.rbAdoptDBLEntryFromRemoteMetadata.Text = "Change the target DBL entry for {0}. Create a revision to the DBL entry which the {1} references.";
            this.rbAdoptDBLEntryFromRemoteMetadata.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            this.theme.SetThemeForeColor(this.rbAdoptDBLEntryFromRemoteMetadata, "text_normal");
            this.rbAdoptDBLEntryFromRemoteMetadata.UseVisualStyleBackColor = true;
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.AutoSize = true;
            this.btnCancel.BackColor = System.Drawing.SystemColors.Control;
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(366, 241);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(125, 23);
            this.btnCancel.TabIndex = 0;
            this.btnCancel.Text = "Cancel";
            this.theme.SetThemeForeColor(this.btnCancel, "text_normal");
            this.btnCancel.UseVisualStyleBackColor = false;
            // 
            // ResolveDBLEntryMismatchDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(496, 276);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.gbDBLEntryOptions);
            this.Controls.Add(this.btnYES);
            this.Controls.Add(this.tbProblemDescription);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(512, 314);
            this.Name = "ResolveDBLEntryMismatchDialog";
            this.Text = "Resolve DBL Entry for {0}";
            this.gbDBLEntryOptions.ResumeLayout(false);
            this.gbDBLEntryOptions.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.theme)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
