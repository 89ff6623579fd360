/*
 * Runs a modal dialog that moves an older-format project to the newer format, with an optional
 * registration step first. The constructor picks the step-one wording from whether the project is
 * blacklisted, needs its own license, is shared and may migrate offline, and then fills the info
 * labels. OnShown initializes the registration selector with the project. Registration events,
 * loading-state changes and clicks on the checklist spans in the migration label all update
 * private flags and call UpdateState, which alone decides whether Migrate Now is enabled. Clicking
 * Migrate Now runs MigrateProject.Migrate under a progress display and sets DialogResult to OK or
 * Abort.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using NetLoc;
using Paratext.Base;
using Paratext.Base.RegistryServerAccess;
using Paratext.Base.Themes;
using Paratext.Data;
using Paratext.Data.ProjectSettingsAccess;
using Paratext.Data.RegistryServerAccess;
using Paratext.Data.Repository;
using Paratext.Data.Users;
using Paratext.Base.Themes.HtmlUI;
using PtxUtils.Progress;

namespace Paratext.Migration
{
    /// <summary>
    /// Form for migrating projects; shows updated project metadata and registration
    /// selector if appropriate.
    /// </summary>
    public class MigrateProjectForm : Form
    {
        /// <summary>
        /// These five constants are the group ids given to each LabelCheckBoxSpan in
        /// SetupMigrateAreaPanel and matched again in label_LinkClicked. Changing a value in one
        /// place only means that box no longer updates its flag.
        /// </summary>
        private const string selectedMemberCheckBox = "selectedMember";
        private const string authoritativeCopyCheckBox = "authoritativeCopy";
        private const string stoppedEditingCheckBox = "stoppedEditing";
        private const string allSendReceivesDoneCheckBox = "allSendReceivedDone";
        private const string allChangesReceivedCheckBox = "allChangesReceived";
        private readonly Paratext7ProjectInfo projInfo;
        private readonly bool allowOfflineMigration;
        private readonly InternetSharedRepositorySource repoSource;
        /// <summary>
        /// The format arguments are, in order: the project's current full name, its current
        /// language id, the registry full name and the registry language id.
        /// </summary>
        private readonly string registryChangedMessageFormatStr = Localizer.Str("MigrateProjectForm_1",
            "To match the Registry entry, the Project Properties will be changed from \"{0} ({1})\" to \"{2} ({3})\".");
        private readonly MigrateProject migrateProject;
        /// <summary>
        /// This is false only while the selector reports a state other than FinishedLoading and
        /// offline migration is not allowed. It starts true, so a non-shared project can be
        /// migrated before any loading event arrives.
        /// </summary>
        private bool allowMigrateButtonClick = true;
        /// <summary>
        /// These mirror the five checklist boxes shown for shared projects. Each starts false and
        /// is set only in label_LinkClicked. All five must be true before Migrate Now is enabled on
        /// a shared project.
        /// </summary>
        private bool amSelectedTeamMember;
        private bool paratext8AuthoritativeCopy;
        private bool allHaveStoppedEditingPT7Copy;
        private bool allHaveDonePT7FinalSendReceive;
        private bool thisComputerHasReceivedPT7Changes;
        /// <summary>
        /// Set only in the constructor from projInfo.Blacklisted. SetupMigrateAreaPanel and
        /// UpdateState read it to show the refusal text and keep Migrate disabled.
        /// </summary>
        private bool blacklistedProject;

        private IContainer components;
        private ThemeExtender theme;
        private TableLayoutPanel tableLayoutPanel1;
        private Panel pnlRegisterProject;
        private TableLayoutPanel tableLayoutPanel2;
        private Label lblStepOne;
        private Panel panel2;
        private TableLayoutPanel tblPnlMigrateToNewArea;
        private Label label4;
        private Button btnCancel;
        private Button btnMigrate;
        private HtmlFormattedLabel lblDialogInfoMessage;
        private HtmlFormattedLabel lblRegistryChangeMessage;
        private HtmlFormattedLabel lblMigrationInfoMessage;
        private HtmlFormattedLabel lblRegistryWebsiteInfo;
        private RegistrationSelectionControl regSelControl;

        /// <summary>
        /// Builds and localizes the controls. The public constructor chains here, so every control
        /// exists before it sets their text and visibility.
        /// </summary>
        private MigrateProjectForm()
        {
            InitializeComponent();
            ParatextLocalizer.Ctrl(this);
        }


        public MigrateProjectForm(Paratext7ProjectInfo projInfo, InternetSharedRepositorySource repoSource,
            bool allowOfflineMigration, MigrateProject migrateProject = null) : this()
        {
            // Precondition: a shared project migrating online needs a repository source. Offline
            // or non-shared migration accepts null. The check runs before any field is assigned.
            if (projInfo.IsSharedProject && !allowOfflineMigration && repoSource == null)
                throw new ArgumentNullException("repoSource", "RepoSource can not be null when migrating a shared project");
            this.projInfo = projInfo;
            this.repoSource = repoSource;
            // When the caller passes no MigrateProject, a new default instance is used.
            this.migrateProject = migrateProject ?? new MigrateProject();
            this.allowOfflineMigration = allowOfflineMigration;

            Text = projInfo.IsSharedProject
                ? Localizer.Str("MigrateProjectForm_2", "Migrate shared project")
                : Localizer.Str("MigrateProjectForm_3", "Migrate non-shared project");

            string registrationLabelText;
            string dialogMsg = Localizer.Str("MigrateProjectForm_4",
                "To continue using this project in Paratext 9, it must be migrated to the new Paratext 8.0 (and later) format.");
            string registryWebsiteInfo = "";

            // A blacklisted project hides the registration selector. UpdateState keeps Migrate
            // disabled for it.
            if (projInfo.Blacklisted)
            {
                blacklistedProject = true;
                registrationLabelText = Localizer.Str("MigrateProjectForm_5", "Register project (not allowed)");
                dialogMsg = Localizer.Str("MigrateProjectForm_6",
                    "This project cannot be migrated to Paratext 8.0 (and later) format.");
                regSelControl.Visible = false;
            }
            else if (projInfo.TranslationInfo.Type.NeedOwnProjectLicense())
            {
                if (projInfo.IsSharedProject)
                {
                    if (allowOfflineMigration)
                    {
                        registrationLabelText = Localizer.Str("MigrateProjectForm_7", "Offline: postpone registration");
                        dialogMsg = Localizer.Str("MigrateProjectForm_8",
                            "To continue using this project in Paratext 9, it must be migrated to the new Paratext 8.0 (and later) format.");
                        registryWebsiteInfo = Localizer.Str("MigrateProjectForm_9",
                            "Register this project later to unlock full Paratext functionality.");
                        regSelControl.OfflineRegistrationAllowed = true;
                    }
                    else
                    {
                        registrationLabelText = Localizer.Str("MigrateProjectForm_10", "Register project (required)");
                        dialogMsg = Localizer.Str("MigrateProjectForm_11",
                            "To continue using this project in Paratext 9, it must be registered as a Paratext 8.0 (and later) project and migrated to the new format.");
                        registryWebsiteInfo = Localizer.Str("MigrateProjectForm_12",
                            "Register this project in order to migrate it to the new format. You should register using the same computer you plan to migrate the project with.");
                    }
                }
                else
                {
                    registrationLabelText = Localizer.Str("MigrateProjectForm_13", "Register project (recommended)");
                    registryWebsiteInfo = Localizer.Str("MigrateProjectForm_14",
                        "Registering will unlock full Paratext functionality. The Paratext Registry website is a record of all projects and users.");
                }
            }
            else
            {
                // Types that need no license of their own fall here. Note types cannot be
                // registered, and other types take their registration from the base project, which
                // matches the tests in RegistrationComplete.
                registrationLabelText = projInfo.TranslationInfo.Type.IsNoteType()
                    ? Localizer.Str("MigrateProjectForm_15", "Register project (not allowed)")
                    : Localizer.Str("MigrateProjectForm_16", "Register project (from base project)");
            }
            lblStepOne.Text = "1. " + registrationLabelText;

            // The project description is shown in bold, followed by the older-format sentence and
            // the message chosen above.
            lblDialogInfoMessage.SetSpans(new ILabelSpan[]
            {
                new LabelTextSpan(GetProjectDescription(projInfo), overriddenStyle: new TextStyle(bold: true)),
                new LabelTextSpan(' ' + Localizer.Str("MigrateProjectForm_17", "is in an older file format. ") + dialogMsg)
            });
            lblDialogInfoMessage.BackColorName = "infoBox_background";

            // The text stays empty for blacklisted projects and for types without their own
            // license, so in those cases the website-info label and its help link are hidden.
            if (registryWebsiteInfo != "")
            {
                lblRegistryWebsiteInfo.SetSpans(new ILabelSpan[]
                {
                    new LabelTextSpan(registryWebsiteInfo + ' '),
                    new LabelLinkSpan("more:websiteInfo", new[]
                    {
                        new LabelTextSpan(Localizer.Str("MigrateProjectForm_18", "Why Register?"), overriddenStyle: new TextStyle("text_link"))
                    })
                });
            }
            else
            {
                lblRegistryWebsiteInfo.Visible = false;
            }
            // Fills the change message with the project's current values and hides it.
            // regSelControl_ProjectRegistered replaces the text and shows it only when the
            // registry entry differs.
            lblRegistryChangeMessage.SetSpans(new ILabelSpan[]
                {new LabelTextSpan(string.Format(registryChangedMessageFormatStr, projInfo.FullName,
                    GetBestDisplayLanguageId(projInfo), "Dummy name", "dummy language"))});
            lblRegistryChangeMessage.Visible = false;
            // Migrate Now starts disabled. The UpdateState call below then re-evaluates it against
            // the flags and the loading state.
            btnMigrate.Enabled = false;
            SetupMigrateAreaPanel();
            UpdateState();
        }

        /// <summary>
        /// Handles link clicks from both HTML labels. The two fixed targets open help pages. Any
        /// other target that LabelCheckBoxSpan.ParseLinkTarget accepts is a checkbox toggle
        /// carrying a group id and its new state. A group id that matches no constant changes no
        /// flag but still calls UpdateState. A target that does not parse is ignored.
        /// </summary>
        private void label_LinkClicked(string target)
        {
            if (target == "more:websiteInfo")
            {
                HelpSystem.HelpSystemAccess.ShowHelpBrowserWindow(this, @"c91107941e9d");
                return;
            }
            if (target == "more:migrationInfo")
            {
                HelpSystem.HelpSystemAccess.ShowHelpBrowserWindow(this, @"525dba6fcb23");
                return;
            }
            if (LabelCheckBoxSpan.ParseLinkTarget(target, out string groupId, out bool on))
            {
                if (groupId == selectedMemberCheckBox)
                    amSelectedTeamMember = on;
                else if (groupId == authoritativeCopyCheckBox)
                    paratext8AuthoritativeCopy = on;
                else if (groupId == stoppedEditingCheckBox)
                    allHaveStoppedEditingPT7Copy = on;
                else if (groupId == allSendReceivesDoneCheckBox)
                    allHaveDonePT7FinalSendReceive = on;
                else if (groupId == allChangesReceivedCheckBox)
                    thisComputerHasReceivedPT7Changes = on;
                UpdateState();
            }
        }
        private void btnMigrate_Click(object sender, EventArgs e)
        {
            regSelControl.IgnoreNextParentActivation();
            bool migrationSucceeded = false;
            // Migrate runs inside ProgressUtils.Execute, and the lambda writes its result to the
            // local variable. It receives the selector's current registration, which can be null,
            // for example when the registration comes from the base project or is postponed
            // offline.
            ProgressUtils.Execute(Localizer.Str("MigrateProjectForm_19", "Migrating project"), () =>
                migrationSucceeded = migrateProject.Migrate(projInfo, regSelControl.ProjectRegistration,
                    repoSource, allowOfflineMigration)
            );
            // Abort marks a failed migration, which the caller can tell apart from Cancel, the
            // result of Migrate Later or the selector's cancel.
            DialogResult = migrationSucceeded ? DialogResult.OK : DialogResult.Abort;
        }

        /// <summary>
        /// Compares the selected registration with the project's full name and language id. For
        /// example, a project "Old" in "en" registered as "New" in "en" shows the change message
        /// with both pairs. A null registration hides the message. Step two is rebuilt afterwards
        /// because RegistrationComplete may have changed, and UpdateState then re-evaluates the
        /// button.
        /// </summary>
        private void regSelControl_ProjectRegistered(object sender, EventArgs e)
        {
            bool showRegistryChangeMsg = false;
            if (regSelControl.ProjectRegistration != null)
            {
                var reg = regSelControl.ProjectRegistration;
                if (projInfo.FullName != reg.FullName ||
                    GetBestDisplayLanguageId(projInfo) != reg.LanguageId.DisplayId)
                {
                    lblRegistryChangeMessage.SetSpans(new ILabelSpan[]
                    {
                        new LabelTextSpan(string.Format(registryChangedMessageFormatStr, projInfo.FullName,
                        GetBestDisplayLanguageId(projInfo), reg.FullName, reg.LanguageId.DisplayId))
                    });
                    showRegistryChangeMsg = true;
                }
            }
            lblRegistryChangeMessage.Visible = showRegistryChangeMsg;
            SetupMigrateAreaPanel();
            UpdateState();
        }

        private void regSelControl_HandleCancel(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// With offline migration allowed, loading never blocks the button. Otherwise only
        /// FinishedLoading allows a click, and any other state blocks it until loading finishes
        /// again.
        /// </summary>
        private void regSelControl_LoadingStateChanged(RegistrationLoadingState changedToLoading)
        {
            allowMigrateButtonClick = allowOfflineMigration ||
                changedToLoading == RegistrationLoadingState.FinishedLoading;
            UpdateState();
        }

        /// <summary>
        /// The selector is initialized with the project when the form is first shown. For types
        /// without their own license, offline permission is set here, after Initialize, and step
        /// two is rebuilt. Shared own-license projects got their offline permission in the
        /// constructor.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            this.regSelControl.Initialize(projInfo);
            if (!projInfo.TranslationInfo.Type.NeedOwnProjectLicense())
            {
                this.regSelControl.OfflineRegistrationAllowed = this.allowOfflineMigration;
                SetupMigrateAreaPanel();
            }
        }

        /// <summary>
        /// True in three cases: a note type; a type that shares its parent's license and whose base
        /// project is registered; or a selector registration with a valid license.
        /// SetupMigrateAreaPanel and UpdateState pair it with offline confirmation for shared
        /// projects.
        /// </summary>
        private bool RegistrationComplete
        {
            get
            {
                return projInfo.TranslationInfo.Type.IsNoteType() ||
                    (projInfo.TranslationInfo.Type.SharesProjectLicenseWithParent() &&
                    BaseProjectRegistered()) ||
                    (regSelControl.ProjectRegistration != null &&
                    regSelControl.ProjectRegistration.ValidLicense);
            }
        }

        /// <summary>
        /// A null base project counts as unregistered. Otherwise only the two base license types
        /// count as registered.
        /// </summary>
        private bool BaseProjectRegistered()
        {
            var baseScrText = projInfo.TranslationInfo.BaseScrText;
            return baseScrText != null &&
                (baseScrText.Permissions.LicenseType == ProjectLicenseType.BaseLicense ||
                 baseScrText.Permissions.LicenseType == ProjectLicenseType.PrivowBaseLicense);
        }

        /// <summary>
        /// Falls back to LanguageName when Language is null. The constructor message and the
        /// comparison in regSelControl_ProjectRegistered both use this value, so they agree.
        /// </summary>
        private static string GetBestDisplayLanguageId(Paratext7ProjectInfo projInfo)
        {
            return projInfo.Language == null
                ? projInfo.LanguageName
                : projInfo.Language.DisplayId;
        }

        /// <summary>
        /// Rebuilds the step-two label, and the first matching case wins: blacklisted; non-shared;
        /// shared and either registered or confirmed offline, which shows the checklist; offline
        /// allowed but not yet confirmed; own license still needed; base project still
        /// unregistered. The checklist spans are created unchecked on every rebuild.
        /// </summary>
        private void SetupMigrateAreaPanel()
        {
            LabelLinkSpan migrationInfoLinkSpan =
                new LabelLinkSpan("more:migrationInfo", new[]
                {
                    new LabelTextSpan("Why migrate?", overriddenStyle: new TextStyle("text_link"))
                });
            if (blacklistedProject)
            {
                lblMigrationInfoMessage.SetSpans(new ILabelSpan[]
                {
                    new LabelTextSpan(Localizer.Str("MigrateProjectForm_20",
                        "This project cannot be migrated because it was created by the Project Convert tool of an old version of Paratext 7.6. It will need to be reconverted using the current version of Paratext 7.6."))
                });
            }
            else if (!projInfo.IsSharedProject)
            {
                lblMigrationInfoMessage.SetSpans(new ILabelSpan[]
                {
                    new LabelTextSpan(Localizer.Str("MigrateProjectForm_21", "After migrating, any new edits made in the Paratext 7 project cannot be brought into the Paratext 8.0 (and later) project.") + ' '),
                    migrationInfoLinkSpan
                });
            }
            else if (RegistrationComplete || regSelControl.OfflineRegistrationConfirmed)
            {
                lblMigrationInfoMessage.SetSpans(new ILabelSpan[]
                {
                    new LabelTextSpan(Localizer.Str("MigrateProjectForm_22", "Do not migrate until ALL of the following statements are true.") + ' '),
                    migrationInfoLinkSpan,
                    new LabelNewLineSpan(),
                    new LabelCheckBoxSpan(selectedMemberCheckBox, false, new[]
                        {
                            new LabelTextSpan(Localizer.Str("MigrateProjectForm_23", "I am the team member who has been selected to do this process for the whole team."))
                        }
                    ),
                    new LabelCheckBoxSpan(authoritativeCopyCheckBox, false, new[]
                        {
                            new LabelTextSpan(Localizer.Str("MigrateProjectForm_24", "Our team understands that the Paratext 8.0 (and later) project will be the authoritative copy of the project."))
                        }
                    ),
                    new LabelCheckBoxSpan(stoppedEditingCheckBox, false, new[]
                        {
                            new LabelTextSpan(Localizer.Str("MigrateProjectForm_25", "All team members have stopped editing the Paratext 7 copy of the project."))
                        }
                    ),
                    new LabelCheckBoxSpan(allSendReceivesDoneCheckBox, false, new[]
                        {
                            new LabelTextSpan(Localizer.Str("MigrateProjectForm_26", "All team members have done a final Send/Receive of their changes in Paratext 7."))
                        }
                    ),
                    new LabelCheckBoxSpan(allChangesReceivedCheckBox, false, new[]
                        {
                            new LabelTextSpan(Localizer.Str("MigrateProjectForm_27", "This computer has received those changes in Paratext 7."))
                        }
                    ),
                    new LabelNewLineSpan(),
                    new LabelNewLineSpan(),
                    new LabelTextSpan(Localizer.Str("MigrateProjectForm_28", "If you are not ready to migrate, select Migrate Later."))
                });
            }
            else if (allowOfflineMigration)
            {
                lblMigrationInfoMessage.SetSpans(new ILabelSpan[]
                {
                    new LabelTextSpan(Localizer.Str("MigrateProjectForm_29", "Before migrating, you need to confirm that you want to migrate offline."))
                });
            }
            else if (projInfo.TranslationInfo.Type.NeedOwnProjectLicense())
            {
                lblMigrationInfoMessage.SetSpans(new ILabelSpan[]
                {
                    new LabelTextSpan(Localizer.Str("MigrateProjectForm_30", "You need to register this project before migrating."))
                });
            }
            else
            {
                lblMigrationInfoMessage.SetSpans(new ILabelSpan[]
                {
                    new LabelTextSpan(Localizer.Str("MigrateProjectForm_31", "You need to register the base project before migrating."))
                });
            }
        }

        /// <summary>
        /// For example, full name "My Project" with short name "MP" gives "My Project (MP)".
        /// </summary>
        private static string GetProjectDescription(Paratext7ProjectInfo projInfo)
        {
            return projInfo.FullName + " (" + projInfo.ShortName + ")";
        }

        private void UpdateState()
        {
            if (!projInfo.IsSharedProject)
            {
                // Non-shared projects skip the checklist. Unless blacklisted, Migrate is enabled
                // once loading is done, or whenever the registry server is unavailable, so the
                // user is never stuck waiting on it.
                btnMigrate.Enabled = !blacklistedProject && (allowMigrateButtonClick || !RegistryServer.IsAvailable);
            }
            else
            {
                // All of these conditions must hold. For example, with registration complete but
                // only four of the five boxes ticked, or while the selector is still loading
                // online, the button stays disabled.
                btnMigrate.Enabled = (!blacklistedProject &&
                    (RegistrationComplete || regSelControl.OfflineRegistrationConfirmed) &&
                    amSelectedTeamMember &&
                    paratext8AuthoritativeCopy &&
                    allowMigrateButtonClick && allHaveStoppedEditingPT7Copy && allHaveDonePT7FinalSendReceive &&
                    thisComputerHasReceivedPT7Changes);
            }
        }

        /// <summary>
        /// Disposes the component container only when called from Dispose, not from a finalizer,
        /// and then lets Form release the controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates, lays out and themes the controls and wires their events. Both HTML labels send
        /// link clicks to label_LinkClicked, and the selector's cancel, registered and loading
        /// events go to their handlers. btnCancel carries DialogResult.Cancel and is the
        /// CancelButton, so Migrate Later and Esc close the dialog with no handler of their own.
        /// btnMigrate is the AcceptButton, so Enter triggers it only while UpdateState has it
        /// enabled.
        /// </summary>
        private void InitializeComponent()
        {
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.pnlRegisterProject = new Panel();
            this.tableLayoutPanel2 = new TableLayoutPanel();
            this.lblStepOne = new Label();
            this.panel2 = new Panel();
            this.tblPnlMigrateToNewArea = new TableLayoutPanel();
            this.label4 = new Label();
            this.btnCancel = new Button();
            this.btnMigrate = new Button();
            this.lblRegistryChangeMessage = new HtmlFormattedLabel();
            this.lblRegistryWebsiteInfo = new HtmlFormattedLabel();
            this.regSelControl = new RegistrationSelectionControl();
            this.lblMigrationInfoMessage = new HtmlFormattedLabel();
            this.lblDialogInfoMessage = new HtmlFormattedLabel();
            this.theme = new ThemeExtender();
            this.tableLayoutPanel1.SuspendLayout();
            this.pnlRegisterProject.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.panel2.SuspendLayout();
            this.tblPnlMigrateToNewArea.SuspendLayout();
            ((ISupportInitialize)(this.theme)).BeginInit();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.AutoSize = true;
            this.tableLayoutPanel1.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.pnlRegisterProject, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.panel2, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.btnCancel, 1, 3);
            this.tableLayoutPanel1.Controls.Add(this.btnMigrate, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.lblDialogInfoMessage, 0, 0);
            this.tableLayoutPanel1.Dock = DockStyle.Fill;
            this.tableLayoutPanel1.Location = new Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 4;
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel1.Size = new Size(559, 363);
            this.tableLayoutPanel1.TabIndex = 1;
            this.theme.SetThemeBackColor(this.tableLayoutPanel1, "background_window");
            this.theme.SetThemeForeColor(this.tableLayoutPanel1, "text_normal");
            // 
            // pnlRegisterProject
            // 
            this.pnlRegisterProject.AllowDrop = true;
            this.pnlRegisterProject.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.pnlRegisterProject.AutoSize = true;
            this.pnlRegisterProject.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel1.SetColumnSpan(this.pnlRegisterProject, 2);
            this.pnlRegisterProject.Controls.Add(this.tableLayoutPanel2);
            this.pnlRegisterProject.Location = new Point(3, 33);
            this.pnlRegisterProject.Margin = new Padding(3, 7, 3, 5);
            this.pnlRegisterProject.Name = "pnlRegisterProject";
            this.pnlRegisterProject.Size = new Size(553, 128);
            this.pnlRegisterProject.TabIndex = 1;
            this.theme.SetThemeBackColor(this.pnlRegisterProject, "background_light_gray");
            this.theme.SetThemeForeColor(this.pnlRegisterProject, "text_normal");
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.AutoSize = true;
            this.tableLayoutPanel2.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel2.BackColor = Color.Transparent;
            this.tableLayoutPanel2.ColumnCount = 2;
            this.tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 26F));
            this.tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel2.Controls.Add(this.lblStepOne, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.lblRegistryChangeMessage, 1, 3);
            this.tableLayoutPanel2.Controls.Add(this.lblRegistryWebsiteInfo, 1, 1);
            this.tableLayoutPanel2.Controls.Add(this.regSelControl, 1, 2);
            this.tableLayoutPanel2.Dock = DockStyle.Fill;
            this.tableLayoutPanel2.Location = new Point(0, 0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 5;
            this.tableLayoutPanel2.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel2.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel2.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel2.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel2.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel2.Size = new Size(553, 128);
            this.tableLayoutPanel2.TabIndex = 0;
            this.theme.SetThemeForeColor(this.tableLayoutPanel2, "text_normal");
            // 
            // lblStepOne
            // 
            this.lblStepOne.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            this.lblStepOne.AutoSize = true;
            this.tableLayoutPanel2.SetColumnSpan(this.lblStepOne, 2);
            this.lblStepOne.Font = new Font("Microsoft Sans Serif", 14.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.lblStepOne.Location = new Point(3, 3);
            this.lblStepOne.Margin = new Padding(3);
            this.lblStepOne.Name = "lblStepOne";
            this.lblStepOne.Size = new Size(547, 24);
            this.lblStepOne.TabIndex = 0;
            this.lblStepOne.Text = "#Replace me (don't localize)";
            this.theme.SetThemeForeColor(this.lblStepOne, "text_normal");
            // 
            // panel2
            // 
            this.panel2.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.panel2.AutoSize = true;
            this.panel2.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel1.SetColumnSpan(this.panel2, 2);
            this.panel2.Controls.Add(this.tblPnlMigrateToNewArea);
            this.panel2.Location = new Point(3, 173);
            this.panel2.Margin = new Padding(3, 7, 3, 3);
            this.panel2.Name = "panel2";
            this.panel2.Size = new Size(553, 158);
            this.panel2.TabIndex = 2;
            this.theme.SetThemeBackColor(this.panel2, "background_light_gray");
            this.theme.SetThemeForeColor(this.panel2, "text_normal");
            // 
            // tblPnlMigrateToNewArea
            // 
            this.tblPnlMigrateToNewArea.AutoSize = true;
            this.tblPnlMigrateToNewArea.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.tblPnlMigrateToNewArea.BackColor = Color.Transparent;
            this.tblPnlMigrateToNewArea.ColumnCount = 3;
            this.tblPnlMigrateToNewArea.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 26F));
            this.tblPnlMigrateToNewArea.ColumnStyles.Add(new ColumnStyle());
            this.tblPnlMigrateToNewArea.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tblPnlMigrateToNewArea.Controls.Add(this.label4, 0, 0);
            this.tblPnlMigrateToNewArea.Controls.Add(this.lblMigrationInfoMessage, 1, 1);
            this.tblPnlMigrateToNewArea.Dock = DockStyle.Fill;
            this.tblPnlMigrateToNewArea.Location = new Point(0, 0);
            this.tblPnlMigrateToNewArea.Name = "tblPnlMigrateToNewArea";
            this.tblPnlMigrateToNewArea.RowCount = 2;
            this.tblPnlMigrateToNewArea.RowStyles.Add(new RowStyle());
            this.tblPnlMigrateToNewArea.RowStyles.Add(new RowStyle());
            this.tblPnlMigrateToNewArea.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            this.tblPnlMigrateToNewArea.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            this.tblPnlMigrateToNewArea.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            this.tblPnlMigrateToNewArea.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            this.tblPnlMigrateToNewArea.Size = new Size(553, 158);
            this.tblPnlMigrateToNewArea.TabIndex = 0;
            this.theme.SetThemeForeColor(this.tblPnlMigrateToNewArea, "text_normal");
            // 
            // label4
            // 
            this.label4.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            this.label4.AutoSize = true;
            this.tblPnlMigrateToNewArea.SetColumnSpan(this.label4, 3);
            this.label4.Font = new Font("Microsoft Sans Serif", 14.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.label4.Location = new Point(3, 3);
            this.label4.Margin = new Padding(3);
            this.label4.Name = "label4";
            this.label4.Size = new Size(547, 24);
            this.label4.TabIndex = 0;
            this.label4.Text = "2. Migrate project data to new Paratext 8.0 (and later) project";
            this.theme.SetThemeForeColor(this.label4, "text_normal");
            // 
            // btnCancel
            // 
            this.btnCancel.AutoSize = true;
            this.btnCancel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(477, 337);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(79, 23);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "Migrate Later";
            this.theme.SetThemeForeColor(this.btnCancel, "text_normal");
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnMigrate
            // 
            this.btnMigrate.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnMigrate.AutoSize = true;
            this.btnMigrate.AutoSizeMode = AutoSizeMode.GrowOnly;
            this.btnMigrate.Location = new Point(396, 337);
            this.btnMigrate.Name = "btnMigrate";
            this.btnMigrate.Size = new Size(75, 23);
            this.btnMigrate.TabIndex = 4;
            this.btnMigrate.Text = "Migrate Now";
            this.theme.SetThemeForeColor(this.btnMigrate, "text_normal");
            this.btnMigrate.UseVisualStyleBackColor = true;
            this.btnMigrate.Click += new EventHandler(this.btnMigrate_Click);
            // 
            // lblRegistryChangeMessage
            // 
            this.lblRegistryChangeMessage.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            this.lblRegistryChangeMessage.AutoSize = true;
            this.lblRegistryChangeMessage.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.lblRegistryChangeMessage.BackColorName = "background_orange";
            this.lblRegistryChangeMessage.LabelPadding = new Padding(3);
            this.lblRegistryChangeMessage.Location = new Point(29, 105);
            this.lblRegistryChangeMessage.Name = "lblRegistryChangeMessage";
            this.lblRegistryChangeMessage.Size = new Size(521, 20);
            this.lblRegistryChangeMessage.TabIndex = 9;
            this.theme.SetThemeForeColor(this.lblRegistryChangeMessage, "text_normal");
            // 
            // lblRegistryWebsiteInfo
            // 
            this.lblRegistryWebsiteInfo.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.lblRegistryWebsiteInfo.AutoSize = true;
            this.lblRegistryWebsiteInfo.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.lblRegistryWebsiteInfo.BackColorName = "background_light_gray";
            this.lblRegistryWebsiteInfo.LabelPadding = new Padding(3);
            this.lblRegistryWebsiteInfo.Location = new Point(29, 33);
            this.lblRegistryWebsiteInfo.Name = "lblRegistryWebsiteInfo";
            this.lblRegistryWebsiteInfo.Size = new Size(521, 20);
            this.lblRegistryWebsiteInfo.TabIndex = 11;
            this.theme.SetThemeForeColor(this.lblRegistryWebsiteInfo, "text_normal");
            this.lblRegistryWebsiteInfo.LinkClicked += new Action<string>(this.label_LinkClicked);
            // 
            // regSelControl
            // 
            this.regSelControl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.regSelControl.AutoSize = true;
            this.regSelControl.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.regSelControl.BackColor = Color.FromArgb(237, 237, 237);
            this.regSelControl.BackColorName = "background_light_gray";
            this.regSelControl.HideManageRegistrationLink = true;
            this.regSelControl.Location = new Point(29, 59);
            this.regSelControl.MinimumSize = new Size(0, 40);
            this.regSelControl.Name = "regSelControl";
            this.regSelControl.Size = new Size(521, 40);
            this.regSelControl.TabIndex = 12;
            this.regSelControl.HandleCancel += new EventHandler(this.regSelControl_HandleCancel);
            this.regSelControl.ProjectRegistered += new EventHandler(this.regSelControl_ProjectRegistered);
            this.regSelControl.LoadingStateChanged += new RegistrationSelectionControl.LoadingStateChangedDelegate(this.regSelControl_LoadingStateChanged);
            // 
            // lblMigrationInfoMessage
            // 
            this.lblMigrationInfoMessage.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.lblMigrationInfoMessage.AutoSize = true;
            this.lblMigrationInfoMessage.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.lblMigrationInfoMessage.BackColorName = "background_light_gray";
            this.tblPnlMigrateToNewArea.SetColumnSpan(this.lblMigrationInfoMessage, 2);
            this.lblMigrationInfoMessage.LabelPadding = new Padding(3);
            this.lblMigrationInfoMessage.Location = new Point(29, 35);
            this.lblMigrationInfoMessage.Margin = new Padding(3, 5, 3, 3);
            this.lblMigrationInfoMessage.Name = "lblMigrationInfoMessage";
            this.lblMigrationInfoMessage.Size = new Size(521, 120);
            this.lblMigrationInfoMessage.TabIndex = 13;
            this.theme.SetThemeForeColor(this.lblMigrationInfoMessage, "text_normal");
            this.lblMigrationInfoMessage.LinkClicked += new Action<string>(this.label_LinkClicked);
            // 
            // lblDialogInfoMessage
            // 
            this.lblDialogInfoMessage.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            this.lblDialogInfoMessage.AutoSize = true;
            this.lblDialogInfoMessage.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel1.SetColumnSpan(this.lblDialogInfoMessage, 2);
            this.lblDialogInfoMessage.LabelPadding = new Padding(30, 3, 3, 3);
            this.lblDialogInfoMessage.Location = new Point(3, 3);
            this.lblDialogInfoMessage.Name = "lblDialogInfoMessage";
            this.lblDialogInfoMessage.Size = new Size(553, 20);
            this.lblDialogInfoMessage.TabIndex = 5;
            this.theme.SetThemeForeColor(this.lblDialogInfoMessage, "text_normal");
            // 
            // MigrateProjectForm
            // 
            this.AcceptButton = this.btnMigrate;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(559, 363);
            this.Controls.Add(this.tableLayoutPanel1);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new Size(575, 39);
            this.Name = "MigrateProjectForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "#Replace me (don't localize)";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.pnlRegisterProject.ResumeLayout(false);
            this.pnlRegisterProject.PerformLayout();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.tblPnlMigrateToNewArea.ResumeLayout(false);
            this.tblPnlMigrateToNewArea.PerformLayout();
            ((ISupportInitialize)(this.theme)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
