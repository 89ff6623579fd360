/*
 * Lets the user pick a local project and one of eight deletion actions, shows a before/after grid
 * of where the project exists (this computer, Send/Receive server, Registry), and carries out the
 * chosen action. The constructor fills the project combo and starts a background fetch of the
 * user's project licenses and server repositories. When that fetch finishes, SetupForProject runs
 * again on the UI thread so the grid and action lists reflect server data. ProjectStatus snapshots
 * one project's registration and server presence from those two lists, where null means not known,
 * and the selected project's status decides which ActionInfo entries are offered. OK asks for
 * confirmation and then runs PerformDeleteAction on the project and, for registry deletions, on
 * every dependent project that shares its license.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using NetLoc;
using Paratext.Data;
using Paratext.Data.ProjectComments;
using Paratext.Data.Repository;
using Paratext.Data.RegistryServerAccess;
using Paratext.Data.Themes;
using Paratext.Data.Users;
using Paratext.Marble;
using Paratext.Base;
using Paratext.Base.Help;
using Paratext.Base.ParatextWindows;
using Paratext.Base.Themes;
using Paratext.Base.Themes.HtmlUI;
using Paratext.InternalShared.ProjectComments;
using Paratext.ProjectMenu;
using Paratext.PTLive;
using Paratext.SourceLanguageTools;
using Paratext.SubsystemInterfaces;
using PtxUtils;
using PtxUtils.Progress;
using PtxUtils.UI.Winforms;
using Paratext.Repository;

namespace Paratext.ProjectMenu
{
	/// <summary>
	/// Represents a dialog box that helps the user decide what type of deletion is appropriate for a given project.
	/// </summary>
	[ParatextWMClass]
	public class DeleteProjectForm : Form, IModalWindow
	{
		#region Internal Classes

		/// <summary>
		/// Immutable snapshot of one project's locations, built from the two cached server lists;
		/// either list may be null when the server data is not available, and the fallbacks below
		/// handle that case.
		/// </summary>
		private sealed class ProjectStatus
		{
			#region Member Variables

			/// <summary>
			/// True only when the project type needs or has its own license and a matching license
			/// is found.
			/// </summary>
			public readonly bool IsRegistered;
			public readonly bool IsOnSRServer;
			public readonly bool IsNotRegisterable;
			public readonly ScrText ScrText;
			public readonly SharedRepository Repository;

			#endregion Member Variables


			#region Constructors

			/// <summary>
			/// Example: a type that needs its own license, with projectLicenses null and a
			/// non-empty local license JSON, gives IsRegistered true; with Repository null and a
			/// shared project, IsOnSRServer is then also assumed true.
			/// </summary>
			public ProjectStatus(ScrText scrText, List<SharedRepository> projectsOnSRServer, List<ProjectLicense> projectLicenses)
			{
				ScrText = scrText;

				// True for types that always need their own license, and for types that support
				// optional registration when this project already holds its own license.
				bool needOrOptionalRegistration = (scrText.Settings.TranslationInfo.Type.NeedOwnProjectLicense() ||
					(scrText.Settings.TranslationInfo.Type.OptionalRegistrationSupported() && scrText.HasOwnLicense));
				// With a license list, registration means some license is valid for this project;
				// when the list is null, it falls back to a non-empty local license JSON, read
				// from the ProjectPermissionManager when Permissions is one, otherwise from a new
				// ProjectLicense built for the project.
				IsRegistered = (needOrOptionalRegistration && (projectLicenses?.Exists(l => l.IsValidForProject(scrText)) ?? 
					!String.IsNullOrEmpty(((scrText.Permissions as ProjectPermissionManager)?.License.JsonText) ??
					new ProjectLicense(scrText).JsonText)));

				// Matches the server repository by send/receive id against the project guid; stays
				// null when the list is null or has no match.
				Repository = projectsOnSRServer?.Find(sr => sr.SendReceiveId == scrText.Guid);
				// Assume a project is on the server if we could not connect to the server for the info
				IsOnSRServer = (projectsOnSRServer == null && scrText.IsProjectShared && IsRegistered) || Repository != null;

				// Drives the dash shown in the Registry row, meaning registration does not apply
				// to this project.
				IsNotRegisterable = !needOrOptionalRegistration;
			}

			#endregion Constructors

			#region Private static methods

			/// <summary>
			/// Same license test as IsRegistered, but only for types that need their own license;
			/// optional registration is not considered here.
			/// </summary>
			private static bool ConsiderProjectRegistered(ScrText scrText, List<ProjectLicense> projectLicenses)
			{
				return scrText.Settings.TranslationInfo.Type.NeedOwnProjectLicense() &&
					(projectLicenses?.Exists(l => l.IsValidForProject(scrText)) ??
					!String.IsNullOrEmpty(((scrText.Permissions as ProjectPermissionManager)?.License.JsonText) ??
					new ProjectLicense(scrText).JsonText));
			}

			#endregion
		}

		/// <summary>
		/// One deletion choice: which of the three locations it removes the project from, whether
		/// the remove-me checkbox may be enabled, its id (the key in actionInformationMap), its
		/// display text and the explanation shown in lblAction.
		/// </summary>
		private sealed class ActionInfo
		{
			#region Member Variables

			public readonly string Id;
			public readonly string InformationText;
			public readonly bool DeleteOnThisMachine;
			public readonly bool DeleteOnRegistry;
			public readonly bool DeleteOnSRServer;
			/// <summary>
			/// When false, UpdateUIForSelectedAction disables and clears chkRemoveMe.
			/// </summary>
			public readonly bool AllowRemoveMeOption;

			private readonly string text;

			#endregion Member Variables

			#region Constructor

			public ActionInfo(bool deleteOnThisMachine, bool deleteOnRegistry, bool deleteOnSRServer, 
				bool allowRemoveMeOption, string id, string text, string information)
			{
				this.text = text;
				this.Id = id;
				this.DeleteOnThisMachine = deleteOnThisMachine;
				this.DeleteOnRegistry = deleteOnRegistry;
				this.DeleteOnSRServer = deleteOnSRServer;
				this.AllowRemoveMeOption = allowRemoveMeOption;
				this.InformationText = information;
			}

			#endregion Constructor

			#region Properties

			/// <summary>
			/// Builds a new combo item on each call; its Id comes back through
			/// cmbAction.SelectedItem.Id to look up this ActionInfo again.
			/// </summary>
			public InstagrowItem Item
			{
				get { return new InstagrowItem(text, Id, true); }
			}

			#endregion

			#region Overrides of Object

			public override string ToString()
			{
				return text;
			}

			#endregion
		}

		#endregion Internal Classes

		#region Constants

		/// <summary>
		/// Ids are the dictionary keys and the values carried by combo items, so each must be
		/// unique; ToDictionary throws on a duplicate.
		/// </summary>
		private const string deleteProjForAllAndRegistrationId = "1";
		private const string deleteProjAndRegistrationId = "2";
		private const string deleteOnlyMyCopyId = "3";
		private const string deleteToRemigrateId = "4";
		private const string deleteCorruptedId = "5";
		private const string deleteForAllUsersId = "6";
		private const string keepMineDeleteOthersAndRegistrationId = "7";
		private const string deleteFromSRServerId = "8";

		#endregion Constants

		#region Member variables

		private readonly string tooltipCheckmarkStr = Localizer.Str("DeleteProjectForm_1", "Exists here");
		private readonly string tooltipXBeforeTooltipStr = Localizer.Str("DeleteProjectForm_2", "Doesn't exist here");
		private readonly string tooltipXAfterStr = Localizer.Str("DeleteProjectForm_3", "Won't exist here");
		private readonly string tooltipDashStr = Localizer.Str("DeleteProjectForm_4", "N/A; registration is never needed for this project type");
		/// <summary>
		/// Maps action id to ActionInfo; built once in the constructor and read by both action
		/// lists, the OK handler and the grid update.
		/// </summary>
		private readonly Dictionary<string, ActionInfo> actionInformationMap;
		/// <summary>
		/// Null until the background check assigns it, and never assigned when internet use is set
		/// to Never; null disables actions that delete on the Registry.
		/// </summary>
		private List<ProjectLicense> projectLicenses = null;

		/// <summary>
		/// Null under the same conditions as projectLicenses, or when GetRepositories itself
		/// returns null; null disables actions that delete on the Send/Receive server.
		/// </summary>
		private List<SharedRepository> projectsOnSRServer = null;
		private readonly Image imageCheckmark;
		private readonly Image imageX;
		private readonly Image imageDash;
		/// <summary>
		/// Holds the running background check so FormClosing can cancel it; the background work
		/// sets it back to null when it completes.
		/// </summary>
		private BackgroundExecution checkServerStatusExecution;
		private ScrText currentProject;
		private ProjectStatus currentProjectStatus;
		/// <summary>
		/// Volatile because the background thread writes it while the UI thread reads it; while
		/// true, SetupForProject keeps the connection-error ribbon hidden.
		/// </summary>
		private volatile bool loadingServerStatus;
		/// <summary> Required designer variable. </summary>
		private System.ComponentModel.IContainer components;
		private InstagrowComboBox cmbAction;
		private TableLayoutPanel tableLayoutPanel1;
		private Label label1;
		private Label label2;
		private DataGridView dgvBeforeAfterStatus;
		private Button btnCancel;
		private Button btnOK;
		private CheckBox chkRemoveMe;
		private Label lblAction;
		private ScrTextComboBox cmbCurrentProj;
		private ThemedHelpButtonProxy btnGuide;
		private ThemeExtender theme;
		private ToolTip toolTip;
		private Label label3;
		private DataGridViewTextBoxColumn colLocation;
		private DataGridViewImageColumn colBefore;
		private DataGridViewImageColumn colAfter;
		private RibbonWarningMessage rbnConnectError;
		private Panel pnlProgressContainer;

		#endregion Member variables

		#region Constructor(s)

		/// <summary>
		/// Runs the designer setup and localization before any field or control is used by the
		/// public constructor.
		/// </summary>
		private DeleteProjectForm()
		{
			InitializeComponent();
			ParatextLocalizer.Ctrl(this);
		}

		/// <summary>
		/// The action map, images and grid rows are created before the initial selection at the
		/// end, because setting the selection raises SelectedIndexChanged, which runs
		/// SetupForProject and reads all of them.
		/// </summary>
		public DeleteProjectForm(ScrText scrText, bool removeMeChecked = false)
			: this()
		{
			chkRemoveMe.Checked = removeMeChecked;
			chkRemoveMe.AutoEllipsis = true;			
			actionInformationMap = CreateActionInfoMap();

			// Images placed in the Before and After cells: present, absent, and not applicable.
			imageCheckmark = Theme.Current.GetImageInfo("checkmark_black").GetImage();
			imageX = Theme.Current.GetImageInfo("close_mouseover").GetImage();
			imageDash = Theme.Current.GetImageInfo("minus_disabled").GetImage();

			// Bold header style; the Before and After headers get centered copies so the shared
			// style object is not changed.
			DataGridViewCellStyle style = new DataGridViewCellStyle();
			style.BackColor = Theme.Current.GetColor("background_gray");
			style.ForeColor = Theme.Current.GetColor("text_normal");
			style.Font = new Font(dgvBeforeAfterStatus.Font, FontStyle.Bold);
			style.Padding = new Padding(3, 4, 3, 4);
			colLocation.HeaderCell.Style = style;
			colBefore.HeaderCell.Style = new DataGridViewCellStyle(style) { Alignment = DataGridViewContentAlignment.MiddleCenter };
			colAfter.HeaderCell.Style = new DataGridViewCellStyle(style) { Alignment = DataGridViewContentAlignment.MiddleCenter };

			DataGridViewCellStyle genericStyle = new DataGridViewCellStyle();
			genericStyle.BackColor = Theme.Current.GetColor("background_gray");
			genericStyle.ForeColor = Theme.Current.GetColor("text_normal");
			// Selection colors match the normal colors so a selected row looks the same as any
			// other row.
			genericStyle.SelectionBackColor = genericStyle.BackColor;
			genericStyle.SelectionForeColor = Theme.Current.GetColor("text_normal");
			genericStyle.Padding = new Padding(3, 4, 3, 4);
			genericStyle.Font = dgvBeforeAfterStatus.Font;
			dgvBeforeAfterStatus.DefaultCellStyle = genericStyle;

			dgvBeforeAfterStatus.BackgroundColor = Theme.Current.GetColor("background_gray");

			// Rows are fixed at index 0 this computer, 1 Send/Receive server, 2 Registry; the code
			// addresses cells by these indexes, with column 1 as Before and column 2 as After.
			dgvBeforeAfterStatus.Rows.Add(new object[] { Localizer.Str("DeleteProjectForm_5", "Project on this computer"), null, null });
			dgvBeforeAfterStatus.Rows.Add(new object[] { Localizer.Str("DeleteProjectForm_6", "Project on Send/Receive Server"), null, null });
			dgvBeforeAfterStatus.Rows.Add(new object[] { Localizer.Str("DeleteProjectForm_7", "Registration on Registry website"), null, null });

			// Setup Project Combo-Box
			cmbCurrentProj.AllowNone = true;
			// The none entry sits at index 0, which SetupForProject treats as no project selected.
			cmbCurrentProj.SetNoneText(Localizer.Str("DeleteProjectForm_8", "Select a project to delete"));

			cmbCurrentProj.LoadAll(IncludeProjects.AllCopyableTranslations);
			// Started before the initial selection, so the first SetupForProject usually sees null
			// lists and is repeated when the check finishes.
			CheckServerStatusAsync();

			// Clears the designer placeholder text until an action is chosen.
			lblAction.Text = "";

			// If a project is already selected, make it the selection.
			if (scrText == null || scrText.IsResourceProject)
				cmbCurrentProj.SelectedIndex = 0;
			else
				cmbCurrentProj.ScrText = scrText;
		}

		#endregion Constructor(s)

		#region Methods

		/// <summary>
		/// Closes the project's open windows first, then removes a dictionary through the
		/// source-language tools; any other project is dropped from the comment managers, the
		/// Send/Receive schedule and versioning before its files or Marble resource are removed.
		/// </summary>
		public static void DeleteProject(ScrText scrText)
		{
			MainForm.Current.CloseWindowsForProject(scrText);

			if (scrText.IsDictionary)
				modSLT.DeleteDictionary(scrText);
			else
			{
				CommentManager.RemoveCommentManager(scrText);
				ParatextCommentManager.RemoveCommentManager(scrText);
				SendReceiveScheduleManager.RemoveFromSchedule(scrText.Guid);
				VersioningManager.RemoveVersionedText(scrText);
				// Marble resources are removed through MarbleDataAccess instead of the project
				// collection.
				if (!scrText.Settings.IsMarbleResource)
					ScrTextCollection.DeleteProject(scrText);
				else
					MarbleDataAccess.Default.RemoveResource(scrText);
			}
		}

		#endregion Methods

		#region Event Handlers

		/// <summary>
		/// Sizes the grid to exactly its rows plus the header, plus 2 pixels; for example, three
		/// 22-pixel rows and a 25-pixel header give 93.
		/// </summary>
		private void DeleteProjectForm_Load(object sender, EventArgs e)
		{
			dgvBeforeAfterStatus.Height =
				dgvBeforeAfterStatus.Rows.OfType<DataGridViewRow>().Sum(r => r.Height) +
				dgvBeforeAfterStatus.ColumnHeadersHeight + 2;
		}

		/// <summary>
		/// Stops the background check if it is still running; the null check covers a check that
		/// already finished or never started.
		/// </summary>
		private void DeleteProjectForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			checkServerStatusExecution?.Cancel();
		}

		private void cmbxCurrentProj_SelectedIndexChanged(object sender, EventArgs e)
		{
			SetupForProject(cmbCurrentProj.ScrText);
		}

		private void cmbAction_ItemSelected(InstagrowItem selectedItem)
		{
			UpdateUIForSelectedAction();
		}

		/// <summary>
		/// Stops if Paratext Live is running on the project, warns about other local users, checks
		/// for dependent projects, confirms, then deletes; every early return leaves the dialog
		/// open.
		/// </summary>
		private void btnOK_Click(object sender, EventArgs e)
		{
			if (PTLiveControlCentre.Default.GetManager(currentProject) != null)
			{
				Alert.Show(string.Format(Localizer.Str("DeleteProjectForm_9", "You cannot delete {0} while Paratext Live is running."), currentProject.Name),
							Localizer.Str("DeleteProjectForm_10", "Paratext Live"), AlertButtons.OK, AlertLevel.Warning);
				return;
			}

			ActionInfo chosenAction = actionInformationMap[cmbAction.SelectedItem.Id];
			// Every user of this machine except the current default user.
			var otherUsers = UserSwitchingHelper.MachineUsers.Where(u => u != RegistrationInfo.DefaultUser.Name).ToList();
			// For a shared project, counts only users with a non-pending role in its permissions;
			// for an unshared project, every other local user counts.
			var pusRemoved = currentProject.IsProjectShared
				? otherUsers.Select(u => currentProject.Permissions.GetUser(u)).Where(pu => pu != null && pu.Role != UserRoles.Pending).Select(pu => pu.UserName).ToList()
				: otherUsers;
			if (pusRemoved.Count > 0 &&
				Alert.Show(string.Format(Localizer.Str("DeleteProjectForm_11", "{0} is accessible to the following users on this machine:\n  {1}\n\nIf you delete this project, they will no longer be able to access it.\n\nAre you sure you want to delete {0}?"),
						   currentProject.Name, string.Join(", ", pusRemoved)), Localizer.Str("DeleteProjectForm_12", "Paratext"), AlertButtons.YesNo, AlertLevel.Warning) ==
				AlertResult.Negative)
			{
				return;
			}

			// Stays null unless the chosen action deletes the registration, so only registry
			// deletions pull in dependent projects.
			List<ScrText> dependentProjects = null;

			// Check if this is a project deletion or a registration deletion
			if (chosenAction.DeleteOnRegistry)
				dependentProjects = ScrTextCollection.ScrTexts(IncludeProjects.AllCopyableTranslations).Where(
					scr => scr.Settings.TranslationInfo.IsDerivedFrom(currentProject) && scr.Settings.TranslationInfo.Type.SharesProjectLicenseWithParent()).ToList();

			// Dependents are derived projects that share the parent's license, so deleting the
			// parent's registration affects them too; the user must accept that they receive the
			// same action.
			if (dependentProjects != null && dependentProjects.Count > 0)
			{
				if (Alert.Show(string.Format(Localizer.Str("DeleteProjectForm_13", "Project {0} has one or more dependent projects. To delete {0}, Paratext must perform the deletions you selected for these projects:\n\n{1}"),
					currentProject.Name, string.Join("\n", dependentProjects.Select((scr) => scr.ToString()))), Localizer.Str("DeleteProjectForm_14", "Delete Project and Dependent Projects?"),
					AlertButtons.OKCancel, AlertLevel.Warning) != AlertResult.Positive)
				{
					return;
				}
			}
			else
			{
				// If there were no Dependent projects, give the normal confirmation question.
				if (Alert.Show(string.Format(Localizer.Str("DeleteProjectForm_15", "Are you sure you want to delete project \"{0}\"?"), currentProject), Localizer.Str("DeleteProjectForm_16", "Delete Project?"),
					AlertButtons.YesNo, AlertLevel.Warning) != AlertResult.Positive)
				{
					return;
				}
			}

			// The main project honours the remove-me checkbox, while dependents always pass false.
			PerformDeleteAction(currentProjectStatus, chosenAction, chkRemoveMe.Checked);

			if (dependentProjects != null)
			{
				foreach (ScrText dependent in dependentProjects)
				{
					// Each dependent's status is built from the same cached server lists as the
					// main project.
					ProjectStatus dependentStatus = new ProjectStatus(dependent, projectsOnSRServer, projectLicenses);
					PerformDeleteAction(dependentStatus, chosenAction, false);
				}
			}

			// Setting DialogResult closes the modal dialog with OK.
			DialogResult = DialogResult.OK;
		}

		#endregion Event Handlers

		#region Private Methods

		/// <summary>
		/// Constructor flag order is (this machine, Registry, Send/Receive server, allow
		/// remove-me); for example, keep-mine-delete-others is (false, true, true, false).
		/// markForDeletionStr is the text of the delete-only-my-copy action and is quoted in the
		/// other actions' explanations.
		/// </summary>
		private static Dictionary<string, ActionInfo> CreateActionInfoMap()
		{
			string markForDeletionStr = Localizer.Str("DeleteProjectForm_17", "Delete project from this computer only");

			List<ActionInfo> actions = new List<ActionInfo>
			{
				new ActionInfo(true, true, true, false, deleteProjForAllAndRegistrationId, Localizer.Str("DeleteProjectForm_18", "Delete project for all users; delete registration"),
					string.Format(Localizer.Str("DeleteProjectForm_19", "Warning: The project will no longer be registered or shared via internet Send/Receive. Ask other project members to choose \"{0}\"."), markForDeletionStr)),
				new ActionInfo(true, true, false, false, deleteProjAndRegistrationId, Localizer.Str("DeleteProjectForm_20", "Delete project and registration"),
					Localizer.Str("DeleteProjectForm_21", "Warning: The project will no longer be registered.")),
				new ActionInfo(true, false, false, true, deleteOnlyMyCopyId, markForDeletionStr,
					Localizer.Str("DeleteProjectForm_22", "If this is a shared project, it will still be shared with all project members via internet Send/Receive. " +
								"If registered, project registration will be unaffected.")),
				new ActionInfo(true, false, true, true, deleteToRemigrateId, Localizer.Str("DeleteProjectForm_23", "Delete for all users in order to re-migrate from Paratext 7"),
					string.Format(Localizer.Str("DeleteProjectForm_24", "Select this option if you need to re-migrate the project from Paratext 7 using the existing registration. " +
								"If copies exist on other computers, they will not be deleted. Ask project members to choose: \"{0}\". Then re-migrate the project."), markForDeletionStr)),
				new ActionInfo(true, false, true, true, deleteCorruptedId, Localizer.Str("DeleteProjectForm_25", "Delete outdated or corrupted project for all users"),
					string.Format(Localizer.Str("DeleteProjectForm_26", "Select this option if another project member has a better local copy of the project. If copies exist on other computers, " +
								"they will not be deleted. Ask other project members to choose: \"{0}\". Then Send/Receive the good copy."), markForDeletionStr)),
				new ActionInfo(true, false, true, false, deleteForAllUsersId, Localizer.Str("DeleteProjectForm_27", "Delete project for all users"),
					string.Format(Localizer.Str("DeleteProjectForm_28", "Warning: The project will no longer be shared via internet Send/Receive. Ask other project members to choose: \"{0}\"."), markForDeletionStr)),
				new ActionInfo(false, true, true, false, keepMineDeleteOthersAndRegistrationId, Localizer.Str("DeleteProjectForm_29", "Keep only my copy, delete for others; delete registration"),
					string.Format(Localizer.Str("DeleteProjectForm_30", "Keep project on this computer only. A shared project will no longer be shared via internet Send/Receive or registered. " +
								"If copies exist on other computers, they will not be deleted. Ask other project members to choose: \"{0}\"."), markForDeletionStr)),
				new ActionInfo(false, false, true, false, deleteFromSRServerId, Localizer.Str("DeleteProjectForm_31", "Delete outdated or corrupted project on Send/Receive server"),
					string.Format(Localizer.Str("DeleteProjectForm_32", "Warning: This is only useful if the copy on the Send/Receive server is outdated or corrupted and your local copy is good. " +
								"Ask other project members to choose: \"{0}\". Then Send/Receive a good copy."), markForDeletionStr)),
			};

			// Throws if two actions share an id.
			return actions.ToDictionary(ai => ai.Id);
		}

		/// <summary>
		/// Returns at once when internet use is Never; the lists stay null and loadingServerStatus
		/// stays false, so the ribbon shows the internet-disabled message for projects that depend
		/// on server data.
		/// </summary>
		private void CheckServerStatusAsync()
		{
			if (InternetAccess.Status == InternetUse.Never)
				return;

			// Set before the work starts so any SetupForProject that runs meanwhile does not
			// report a connection error.
			loadingServerStatus = true;

			// CancelModes.None gives the progress display no cancel option; only FormClosing
			// cancels the work.
			checkServerStatusExecution = ProgressUtils.ExecuteInBackground(pnlProgressContainer, Localizer.Str("DeleteProjectForm_33", "Checking projects on servers..."), CancelModes.None, () =>
			{
				using (Progress.Mgr.StartIndefiniteTask())
				{
					// Licenses are fetched first because GetRepositories takes them as input.
					projectLicenses = RegistryServer.Default.GetLicensesForUserProjects(true);
					projectsOnSRServer = new ParatextInternetSharedRepositorySource(RegistrationInfo.DefaultUser).GetRepositories(projectLicenses)?.ToList();
				}

				// Cleared before the refresh is queued so that refresh can report a connection
				// error if either list is still null.
				loadingServerStatus = false;

				// The work runs off the UI thread, so the refresh is queued on the UI thread and
				// reads whatever project is selected at that moment.
				ProgressUtils.InvokeLaterOnUIThread(() => SetupForProject(cmbCurrentProj.ScrText));
				checkServerStatusExecution = null;
			}, null, (ex) => { throw ex; }, new ProgressBarOptions(){ShowProgressControlBorder = false, AutoSizeControlToProgressBar = true});
		}

		/// <summary>
		/// Steps run in this order: hide the repository on the server, then remove-me or
		/// registration deletion, then local deletion. A false result from a server call does not
		/// stop local deletion; only CannotConnectException skips the remaining steps.
		/// </summary>
		private static void PerformDeleteAction(ProjectStatus status, ActionInfo chosenAction, bool removeMe)
		{
			ScrText scrText = status.ScrText;
			// Shared by every server step and shown as one connection alert at the end.
			bool deleteOnRegistryServerSuccess = true;
			try
			{
				// Wait cursor during blocking server calls; restored in finally.
				Cursor.Current = Cursors.WaitCursor;

				// Only delete on SR server if the project is indeed on the SR server
				if (chosenAction.DeleteOnSRServer && status.IsOnSRServer)
				{
					// OK is enabled for server-deleting actions only when projectsOnSRServer is
					// known, so IsOnSRServer here comes from a matched Repository.
					var sendReceiveSource = new ParatextInternetSharedRepositorySource(RegistrationInfo.DefaultUser);
					sendReceiveSource.HideRepository(status.Repository);

					// The wait happens only when a registry deletion follows the hide.
					if (chosenAction.DeleteOnRegistry)
					{
						// Stall the registry call for 5 seconds; The SR server seems to require some time to hide the repository
						System.Threading.Thread.Sleep(5000);
					}
				}

				// Remove-me is enabled only for actions with AllowRemoveMeOption, and none of
				// those delete on the Registry, so this branch replaces registration deletion.
				if (removeMe)
				{
					// Remove me from the project on Registry
					if (status.IsRegistered)
						deleteOnRegistryServerSuccess = RegistryServer.Default.RemoveMeFromProject(scrText);

					// Leaves the server repository only when it was not already hidden and the
					// Registry step succeeded or was skipped.
					if (deleteOnRegistryServerSuccess && !chosenAction.DeleteOnSRServer && status.IsOnSRServer)
					{
						// Remove me from the project on SR Server
						var sendReceiveSource = new ParatextInternetSharedRepositorySource(RegistrationInfo.DefaultUser);
						deleteOnRegistryServerSuccess = sendReceiveSource.RemoveCurrentUser(status.Repository);
					}

					// Records the project name in RemovedProjects once the remove-me steps have
					// run.
					RemovedProjects.Add(scrText.Name);
				}
				else if (chosenAction.DeleteOnRegistry && status.IsRegistered)
				{
					// Deletes the registration only for types that can hold their own license.
					if (scrText.Settings.TranslationInfo.Type.OptionalRegistrationSupported() ||
					    scrText.Settings.TranslationInfo.Type.NeedOwnProjectLicense())
					{
						// The local license is cleared even when the server call returns false.
						deleteOnRegistryServerSuccess = RegistryServer.Default.DeleteProjectRegistration(scrText);
						((ProjectPermissionManager)scrText.Permissions).UpdateLicense(null, cull: true);
					}
				}

				// Local deletion comes last, after the server steps have been attempted.
				if (chosenAction.DeleteOnThisMachine)
					DeleteProject(scrText);
			}
			catch (CannotConnectException)
			{
				// Any step after the failed call is skipped, including local deletion.
				deleteOnRegistryServerSuccess = false;
			}
			finally
			{
				Cursor.Current = Cursors.Default;
			}

			// A single alert covers every failed server step.
			if (!deleteOnRegistryServerSuccess)
			{
				Alert.Show(Localizer.Str("DeleteProjectForm_34", "Unable to connect to Internet Server"), Localizer.Str("DeleteProjectForm_35", "Paratext"), AlertButtons.OK, AlertLevel.Error);
			}
		}

		/// <summary>
		/// Runs on selection change and from the background-check callback; the IsDisposed guard
		/// covers a callback that arrives after the form has closed.
		/// </summary>
		private void SetupForProject(ScrText scrText)
		{
			if (IsDisposed)
				return;

			// Index 0 is the none entry: OK and the action combo are disabled and every
			// Before/After cell shows a dash.
			if (cmbCurrentProj.SelectedIndex < 1)
			{
				btnOK.Enabled = false;
				cmbAction.Items.Clear();
				cmbAction.Enabled = false;

				// Rows 0 to 2 and columns 1 to 2, which are the Before and After cells.
				for (var row = 0; row < 3; row++)
				{
					for (var col = 1; col < 3; col++)
					{
						dgvBeforeAfterStatus.Rows[row].Cells[col].Value = imageDash;
						dgvBeforeAfterStatus.Rows[row].Cells[col].ToolTipText = "";
					}
				}

				lblAction.Text = "";
			}
			else
			{
				btnOK.Enabled = true;
				cmbAction.Enabled = true;

				// True when the project is the same one already shown, as when the
				// background-check refresh runs for an unchanged selection; the value is passed to
				// cmbAction.Setup.
				bool doesSelectionChange = currentProject == scrText;
				currentProject = scrText;
				currentProjectStatus = new ProjectStatus(scrText, projectsOnSRServer, projectLicenses);
				// The selected project is a local one, so its Before cell for this computer is
				// always a checkmark.
				dgvBeforeAfterStatus.Rows[0].Cells[1].Value = imageCheckmark;
				dgvBeforeAfterStatus.Rows[0].Cells[1].ToolTipText = tooltipCheckmarkStr;
				dgvBeforeAfterStatus.Rows[1].Cells[1].Value = (currentProjectStatus.IsOnSRServer ? imageCheckmark : imageX);
				dgvBeforeAfterStatus.Rows[1].Cells[1].ToolTipText = (currentProjectStatus.IsOnSRServer ? tooltipCheckmarkStr : tooltipXBeforeTooltipStr);

				if (currentProjectStatus.IsNotRegisterable)
				{
					dgvBeforeAfterStatus.Rows[2].Cells[1].Value = imageDash;
					dgvBeforeAfterStatus.Rows[2].Cells[1].ToolTipText = tooltipDashStr;
				}
				else
				{
					dgvBeforeAfterStatus.Rows[2].Cells[1].Value = currentProjectStatus.IsRegistered ? imageCheckmark : imageX;
					dgvBeforeAfterStatus.Rows[2].Cells[1].ToolTipText = currentProjectStatus.IsRegistered ? tooltipCheckmarkStr : tooltipXBeforeTooltipStr;
				}

				// Both lists are lazy iterators that read currentProject and currentProjectStatus.
				cmbAction.Setup(GetShortList(), GetLongList(), Localizer.Str("DeleteProjectForm_36", "Show more actions..."), Localizer.Str("DeleteProjectForm_37", "Show fewer actions..."), doesSelectionChange, false);

				// Reported only after loading ends, and only when a status shown as present
				// depended on a list that is still null.
				bool connectionError = !loadingServerStatus && ((currentProjectStatus.IsOnSRServer && projectsOnSRServer == null) ||
					(currentProjectStatus.IsRegistered && projectLicenses == null));
				rbnConnectError.Visible = connectionError;
				if (connectionError)
				{
					rbnConnectError.SetMessage(new LabelTextSpan(InternetAccess.Status == InternetUse.Never
						? Localizer.Str("DeleteProjectForm_38", "This action requires access to the internet, which is currently disabled in 'Paratext > Paratext settings'.")
						: Localizer.Str("DeleteProjectForm_39", "Unable to access the Paratext servers: Some actions are not available; some locations cannot be confirmed.")));
				}
			}
		}

		/// <summary>
		/// Delete-only-my-copy is withheld only when the project is unsupported for reason
		/// Projects, registered and not shared; administrators of registered projects also get the
		/// matching delete-with-registration action.
		/// </summary>
		private IEnumerable<InstagrowItem> GetShortList()
		{
			if (ScrTextCollection.IsUnsupportedProject(currentProject.Name) != UnsupportedReason.Projects ||
				//If the project is registered then actions before could have led to it being downgraded. Allow it to be deleted.
				//For example, the last administrator can delete the project. This deletes the registration and downgrades the project
				//on the local machine. It leaves the project on SR server with no administrator. In that case, the project can only be deleted
				//via the "Delete project and registration" option which is available for administrator user only. So checking for
				//IsRegistered when checking if project is unsupported
				!currentProjectStatus.IsRegistered ||
				//Allow deleting the project on Send/Receive server even if it's an unsupported project (in the unsupported list, like a Sync or Went project).
				//This is useful in cases where a user has backed-up the Sync version of the project and wants to completely delete
				//the Sync version of the project from Send/Receive server.
				currentProjectStatus.ScrText.IsProjectShared)
			{
				yield return actionInformationMap[deleteOnlyMyCopyId].Item;
			}

			// Picks the all-users variant when the project is on the server, otherwise the
			// local-and-registration variant.
			if (currentProjectStatus.IsRegistered && currentProject.Permissions.AmAdministrator)
			{
				yield return currentProjectStatus.IsOnSRServer ? actionInformationMap[deleteProjForAllAndRegistrationId].Item :
					actionInformationMap[deleteProjAndRegistrationId].Item;
			}
		}

		/// <summary>
		/// Offered only to administrators of shared projects. For example, a registered project on
		/// the server yields re-migrate, corrupted, keep-mine and delete-from-server; a
		/// non-registerable project on the server yields delete-for-all-users and
		/// delete-from-server.
		/// </summary>
		private IEnumerable<InstagrowItem> GetLongList()
		{
			if (!currentProject.Permissions.AmAdministrator || !currentProjectStatus.ScrText.IsProjectShared)
				yield break;

			if (currentProjectStatus.IsOnSRServer)
			{
				if (currentProjectStatus.IsNotRegisterable)
				{
					yield return actionInformationMap[deleteForAllUsersId].Item;
				}
				else if (currentProjectStatus.IsRegistered)
				{
					yield return actionInformationMap[deleteToRemigrateId].Item;
					yield return actionInformationMap[deleteCorruptedId].Item;
				}
			}

			if (currentProjectStatus.IsRegistered && !currentProjectStatus.IsNotRegisterable)
				yield return actionInformationMap[keepMineDeleteOthersAndRegistrationId].Item;

			if (currentProjectStatus.IsRegistered || currentProjectStatus.IsNotRegisterable)
			{
				if (currentProjectStatus.IsOnSRServer)
					yield return actionInformationMap[deleteFromSRServerId].Item;
			}
		}

		/// <summary>
		/// Runs when an action is picked: shows its explanation, sets the remove-me checkbox and
		/// fills the After column.
		/// </summary>
		private void UpdateUIForSelectedAction()
		{
			ActionInfo action = actionInformationMap[cmbAction.SelectedItem.Id];
			lblAction.Text = action.InformationText;
			// Enabled only for actions that allow it, on shared projects, when the user is not the
			// last administrator and licenses are known.
			chkRemoveMe.Enabled = (action.AllowRemoveMeOption && currentProject.IsProjectShared &&
				!currentProject.IsLastAdministratorForProject() && projectLicenses != null);
			if (!action.AllowRemoveMeOption)
				chkRemoveMe.Checked = false;

			// After-state for this computer depends only on whether the action deletes locally.
			dgvBeforeAfterStatus.Rows[0].Cells[2].Value = action.DeleteOnThisMachine ? imageX : imageCheckmark;
			dgvBeforeAfterStatus.Rows[0].Cells[2].ToolTipText = action.DeleteOnThisMachine ? tooltipXAfterStr : tooltipCheckmarkStr;

			// Absent afterwards if the action deletes it there or it was never there.
			bool noLongerOnSRServer = action.DeleteOnSRServer || !currentProjectStatus.IsOnSRServer;
			dgvBeforeAfterStatus.Rows[1].Cells[2].Value = noLongerOnSRServer ? imageX : imageCheckmark;
			dgvBeforeAfterStatus.Rows[1].Cells[2].ToolTipText = noLongerOnSRServer ? tooltipXAfterStr : tooltipCheckmarkStr;

			if (currentProjectStatus.IsNotRegisterable)
			{
				dgvBeforeAfterStatus.Rows[2].Cells[2].Value = imageDash;
				dgvBeforeAfterStatus.Rows[2].Cells[2].ToolTipText = tooltipDashStr;
			}
			else
			{
				bool noLongerReg = action.DeleteOnRegistry || !currentProjectStatus.IsRegistered;
				dgvBeforeAfterStatus.Rows[2].Cells[2].Value = noLongerReg ? imageX : imageCheckmark;
				dgvBeforeAfterStatus.Rows[2].Cells[2].ToolTipText = noLongerReg ? tooltipXAfterStr : tooltipCheckmarkStr;
			}

			// OK requires known server data for each location the action deletes on; for example,
			// delete-project-and-registration with null projectLicenses leaves OK disabled.
			btnOK.Enabled = ((projectLicenses != null || !action.DeleteOnRegistry) && (projectsOnSRServer != null || !action.DeleteOnSRServer));
		}

		/// <summary>
		/// An owner that is not a Control is passed as null, so the dialog opens with no explicit
		/// owner.
		/// </summary>
		public AlertResult ShowModalWindow(IComponent owningControl = null)
		{
			return ShowDialog(owningControl as Control).ToAlertResult();
		}

		#endregion Private Methods

		#region Windows Form Designer generated code

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Disposes the designer-created components, which include the tooltip.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.chkRemoveMe = new System.Windows.Forms.CheckBox();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.dgvBeforeAfterStatus = new System.Windows.Forms.DataGridView();
			this.colLocation = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.colBefore = new System.Windows.Forms.DataGridViewImageColumn();
			this.colAfter = new System.Windows.Forms.DataGridViewImageColumn();
			this.btnCancel = new System.Windows.Forms.Button();
			this.lblAction = new System.Windows.Forms.Label();
			this.cmbCurrentProj = new Paratext.Base.ScrTextComboBox();
			this.label3 = new System.Windows.Forms.Label();
			this.btnGuide = new Paratext.Base.Help.ThemedHelpButtonProxy();
			this.rbnConnectError = new Paratext.Base.RibbonWarningMessage();
			this.pnlProgressContainer = new System.Windows.Forms.Panel();
			this.btnOK = new System.Windows.Forms.Button();
			this.theme = new Paratext.Base.Themes.ThemeExtender();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.cmbAction = new Paratext.ProjectMenu.InstagrowComboBox();
			this.tableLayoutPanel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dgvBeforeAfterStatus)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.theme)).BeginInit();
			this.SuspendLayout();
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.AutoSize = true;
			this.tableLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.tableLayoutPanel1.ColumnCount = 6;
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel1.Controls.Add(this.chkRemoveMe, 0, 6);
			this.tableLayoutPanel1.Controls.Add(this.cmbAction, 1, 3);
			this.tableLayoutPanel1.Controls.Add(this.label1, 0, 2);
			this.tableLayoutPanel1.Controls.Add(this.label2, 0, 3);
			this.tableLayoutPanel1.Controls.Add(this.dgvBeforeAfterStatus, 0, 5);
			this.tableLayoutPanel1.Controls.Add(this.btnCancel, 4, 7);
			this.tableLayoutPanel1.Controls.Add(this.lblAction, 0, 4);
			this.tableLayoutPanel1.Controls.Add(this.cmbCurrentProj, 1, 2);
			this.tableLayoutPanel1.Controls.Add(this.label3, 0, 1);
			this.tableLayoutPanel1.Controls.Add(this.btnGuide, 5, 1);
			this.tableLayoutPanel1.Controls.Add(this.rbnConnectError, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.pnlProgressContainer, 2, 6);
			this.tableLayoutPanel1.Controls.Add(this.btnOK, 3, 7);
			this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 8;
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.Size = new System.Drawing.Size(454, 361);
			this.tableLayoutPanel1.TabIndex = 0;
			this.theme.SetThemeForeColor(this.tableLayoutPanel1, "text_normal");
			// 
			// chkRemoveMe
			// 
			this.chkRemoveMe.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.chkRemoveMe.AutoSize = true;
			this.tableLayoutPanel1.SetColumnSpan(this.chkRemoveMe, 2);
			this.chkRemoveMe.Location = new System.Drawing.Point(12, 297);
			this.chkRemoveMe.Margin = new System.Windows.Forms.Padding(12, 7, 4, 4);
			this.chkRemoveMe.Name = "chkRemoveMe";
			this.chkRemoveMe.Size = new System.Drawing.Size(170, 17);
			this.chkRemoveMe.TabIndex = 8;
			this.chkRemoveMe.Text = "Also remove me from this project";
			this.theme.SetThemeForeColor(this.chkRemoveMe, "text_normal");
			this.toolTip.SetToolTip(this.chkRemoveMe, "You will no longer be able to Send/Receive this project.");
			this.chkRemoveMe.UseVisualStyleBackColor = true;
			// 
			// label1
			// 
			this.label1.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(20, 63);
			this.label1.Margin = new System.Windows.Forms.Padding(20, 0, 0, 0);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(43, 13);
			this.label1.TabIndex = 2;
			this.label1.Text = "Project:";
			this.label1.TextAlign = System.Drawing.ContentAlignment.TopRight;
			this.theme.SetThemeForeColor(this.label1, "text_normal");
			// 
			// label2
			// 
			this.label2.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(23, 92);
			this.label2.Margin = new System.Windows.Forms.Padding(20, 0, 0, 0);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(40, 13);
			this.label2.TabIndex = 4;
			this.label2.Text = "Action:";
			this.label2.TextAlign = System.Drawing.ContentAlignment.TopRight;
			this.theme.SetThemeForeColor(this.label2, "text_normal");
			// 
			// dgvBeforeAfterStatus
			// 
			this.dgvBeforeAfterStatus.AllowUserToAddRows = false;
			this.dgvBeforeAfterStatus.AllowUserToDeleteRows = false;
			this.dgvBeforeAfterStatus.AllowUserToResizeColumns = false;
			this.dgvBeforeAfterStatus.AllowUserToResizeRows = false;
			this.dgvBeforeAfterStatus.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.dgvBeforeAfterStatus.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
			this.dgvBeforeAfterStatus.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
			this.dgvBeforeAfterStatus.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dgvBeforeAfterStatus.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colLocation,
            this.colBefore,
            this.colAfter});
			this.tableLayoutPanel1.SetColumnSpan(this.dgvBeforeAfterStatus, 6);
			this.dgvBeforeAfterStatus.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
			this.dgvBeforeAfterStatus.EnableHeadersVisualStyles = false;
			this.dgvBeforeAfterStatus.Location = new System.Drawing.Point(12, 180);
			this.dgvBeforeAfterStatus.Margin = new System.Windows.Forms.Padding(12, 4, 12, 4);
			this.dgvBeforeAfterStatus.MultiSelect = false;
			this.dgvBeforeAfterStatus.Name = "dgvBeforeAfterStatus";
			this.dgvBeforeAfterStatus.ReadOnly = true;
			this.dgvBeforeAfterStatus.RowHeadersVisible = false;
			this.dgvBeforeAfterStatus.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.dgvBeforeAfterStatus.Size = new System.Drawing.Size(430, 105);
			this.dgvBeforeAfterStatus.TabIndex = 7;
			// 
			// colLocation
			// 
			this.colLocation.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.colLocation.HeaderText = "Location";
			this.colLocation.Name = "colLocation";
			this.colLocation.ReadOnly = true;
			this.colLocation.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			this.colLocation.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// colBefore
			// 
			this.colBefore.HeaderText = "Before";
			this.colBefore.Name = "colBefore";
			this.colBefore.ReadOnly = true;
			this.colBefore.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			this.colBefore.Width = 80;
			// 
			// colAfter
			// 
			this.colAfter.HeaderText = "After";
			this.colAfter.Name = "colAfter";
			this.colAfter.ReadOnly = true;
			this.colAfter.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			this.colAfter.Width = 80;
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.tableLayoutPanel1.SetColumnSpan(this.btnCancel, 2);
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(353, 326);
			this.btnCancel.Margin = new System.Windows.Forms.Padding(4, 4, 12, 9);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(89, 23);
			this.btnCancel.TabIndex = 10;
			this.btnCancel.Text = "Cancel";
			this.theme.SetThemeForeColor(this.btnCancel, "text_normal");
			this.btnCancel.UseVisualStyleBackColor = true;
			// 
			// lblAction
			// 
			this.lblAction.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.tableLayoutPanel1.SetColumnSpan(this.lblAction, 6);
			this.lblAction.Location = new System.Drawing.Point(12, 117);
			this.lblAction.Margin = new System.Windows.Forms.Padding(12, 4, 12, 4);
			this.lblAction.Name = "lblAction";
			this.lblAction.Size = new System.Drawing.Size(430, 55);
			this.lblAction.TabIndex = 6;
			this.lblAction.Text = "#Replace me (Don\'t localize)";
			this.theme.SetThemeForeColor(this.lblAction, "text_normal");
			// 
			// cmbCurrentProj
			// 
			this.cmbCurrentProj.AllowNone = false;
			this.cmbCurrentProj.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.tableLayoutPanel1.SetColumnSpan(this.cmbCurrentProj, 5);
			this.cmbCurrentProj.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbCurrentProj.FormattingEnabled = true;
			this.cmbCurrentProj.Location = new System.Drawing.Point(75, 59);
			this.cmbCurrentProj.Margin = new System.Windows.Forms.Padding(12, 4, 12, 4);
			this.cmbCurrentProj.Name = "cmbCurrentProj";
			this.cmbCurrentProj.Size = new System.Drawing.Size(367, 21);
			this.cmbCurrentProj.TabIndex = 3;
			this.theme.SetThemeForeColor(this.cmbCurrentProj, "text_normal");
			this.cmbCurrentProj.SelectedIndexChanged += new System.EventHandler(this.cmbxCurrentProj_SelectedIndexChanged);
			// 
			// label3
			// 
			this.label3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.label3.AutoSize = true;
			this.tableLayoutPanel1.SetColumnSpan(this.label3, 5);
			this.label3.Location = new System.Drawing.Point(12, 36);
			this.label3.Margin = new System.Windows.Forms.Padding(12, 9, 4, 4);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(406, 13);
			this.label3.TabIndex = 0;
			this.label3.Text = "Confirm which project you wish to delete, and from which location(s).";
			this.theme.SetThemeForeColor(this.label3, "text_normal");
			// 
			// btnGuide
			// 
			this.btnGuide.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.btnGuide.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.btnGuide.Location = new System.Drawing.Point(426, 35);
			this.btnGuide.Margin = new System.Windows.Forms.Padding(4, 9, 12, 4);
			this.btnGuide.Name = "btnGuide";
			this.btnGuide.Size = new System.Drawing.Size(16, 16);
			this.btnGuide.TabIndex = 1;
			// 
			// rbnConnectError
			// 
			this.rbnConnectError.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.rbnConnectError.AutoDismissMilliseconds = ((uint)(0u));
			this.rbnConnectError.AutoSize = true;
			this.rbnConnectError.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.rbnConnectError.MessageType = Paratext.Base.RibbonMessageType.Warning;
			this.tableLayoutPanel1.SetColumnSpan(this.rbnConnectError, 6);
			this.rbnConnectError.Location = new System.Drawing.Point(0, 0);
			this.rbnConnectError.Margin = new System.Windows.Forms.Padding(0);
			this.rbnConnectError.Name = "rbnConnectError";
			this.rbnConnectError.ShowDismissButton = false;
			this.rbnConnectError.Size = new System.Drawing.Size(454, 26);
			this.rbnConnectError.TabIndex = 11;
			this.rbnConnectError.Visible = false;
			// 
			// pnlProgressContainer
			// 
			this.pnlProgressContainer.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.pnlProgressContainer.AutoSize = true;
			this.pnlProgressContainer.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.tableLayoutPanel1.SetColumnSpan(this.pnlProgressContainer, 4);
			this.pnlProgressContainer.Location = new System.Drawing.Point(295, 289);
			this.pnlProgressContainer.Margin = new System.Windows.Forms.Padding(0, 0, 9, 0);
			this.pnlProgressContainer.MinimumSize = new System.Drawing.Size(150, 30);
			this.pnlProgressContainer.Name = "pnlProgressContainer";
			this.pnlProgressContainer.Size = new System.Drawing.Size(150, 30);
			this.pnlProgressContainer.TabIndex = 12;
			this.theme.SetThemeForeColor(this.pnlProgressContainer, "text_normal");
			// 
			// btnOK
			// 
			this.btnOK.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.btnOK.Location = new System.Drawing.Point(256, 326);
			this.btnOK.Margin = new System.Windows.Forms.Padding(4, 4, 4, 9);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(89, 23);
			this.btnOK.TabIndex = 9;
			this.btnOK.Text = "OK";
			this.theme.SetThemeForeColor(this.btnOK, "text_normal");
			this.btnOK.UseVisualStyleBackColor = true;
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// toolTip
			// 
			this.toolTip.AutomaticDelay = 100;
			this.toolTip.AutoPopDelay = 5000;
			this.toolTip.InitialDelay = 100;
			this.toolTip.ReshowDelay = 20;
			// 
			// cmbAction
			// 
			this.cmbAction.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.tableLayoutPanel1.SetColumnSpan(this.cmbAction, 5);
			this.cmbAction.DropDownHeight = 1;
			this.cmbAction.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbAction.IntegralHeight = false;
			this.cmbAction.ItemHeight = 13;
			this.cmbAction.Location = new System.Drawing.Point(75, 88);
			this.cmbAction.Margin = new System.Windows.Forms.Padding(12, 4, 12, 4);
			this.cmbAction.Name = "cmbAction";
			this.cmbAction.Size = new System.Drawing.Size(367, 21);
			this.cmbAction.TabIndex = 5;
			this.theme.SetThemeForeColor(this.cmbAction, "text_normal");
			this.toolTip.SetToolTip(this.cmbAction, "Select an option and read its description below before clicking OK.");
			this.cmbAction.ItemSelected += new Paratext.ProjectMenu.InstagrowComboBox.ItemSelectedHandler(this.cmbAction_ItemSelected);
			// 
			// DeleteProjectForm
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoSize = true;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(454, 361);
			this.Controls.Add(this.tableLayoutPanel1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MaximumSize = new System.Drawing.Size(470, 2000);
			this.MinimizeBox = false;
			this.Name = "DeleteProjectForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Delete Project";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.DeleteProjectForm_FormClosing);
			this.Load += new System.EventHandler(this.DeleteProjectForm_Load);
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.dgvBeforeAfterStatus)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.theme)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

	}
}
