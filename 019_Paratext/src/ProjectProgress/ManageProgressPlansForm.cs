/*
 * Lets a user pick a source plan and copy it into the project's live progress plan, either whole
 * or one task at a time. The source can be a standard plan, a custom plan, or a plan from another
 * project on this computer. Choosing an entry in the combo loads sourcePlanData into the left-hand
 * control, and the right-hand control edits the project's ProgressInfo directly. Copy Plan copies
 * every stage, but only while the current plan has no stages. Single tasks arrive through the
 * CopyTask event and are inserted after the selection on the right. Edits go straight into
 * progress under UpdateLock, so Cancel puts back the snapshot taken at construction, while OK only
 * closes the dialog.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using NetLoc;
using Paratext.Base;
using Paratext.Base.ParatextWindows;
using Paratext.Base.Themes;
using Paratext.Base.Themes.HtmlUI;
using Paratext.Data;
using Paratext.Data.ProjectProgress;
using Paratext.ProjectMenu;
using PtxUtils;
using PtxUtils.Extensions;
using PtxUtils.Progress;
using PtxUtils.UI.Winforms;

namespace Paratext.ProjectProgress
{
	[ParatextWMClass]
	public class ManageProgressPlansForm : Form
	{
		private readonly ScrText scrText;
		private readonly ProgressInfo progress;
		private readonly ProjectProgressData originalData;
		private readonly bool isAdministrator;
		private readonly string baseProjectName;
		/// <summary>
		/// Plans whose file name is in this list are never offered in the base plan combo.
		/// </summary>
		private readonly List<string> obsoletePlanNames = new List<string>
			{
				"Biblica Base Plan 1.02",
				"SIL Base Plan - Rev 1.3",
				"SIL Base Plan - Rev 1.32",
				"SIL Base Plan - Rev 1.33",
				"SIL Compact Plan - Rev 1",
				"SIL Plan",
				"SIL Plan-Rev1.1",
				"SIL Plan-Rev1.2",
				"SIL Plan-Rev1.3",
				"SIL Plan-Rev1",
				"SILP Base Plan - Rev 1.5",
				"SILP Base Plan - Rev 1.6",
				"UBS Trial Plan"
			};
		/// <summary>
		/// Standard plans named here are sorted together with the custom plans at the top of the
		/// combo, and the other standard plans follow them.
		/// </summary>
		private readonly List<string> factoryPlanNames = new List<string>
			{
				"BI Base Plan 1.0",
				"Biblica Base Plan 1.03",
				"PBT Base Plan Ver 2.28",
				"SIL AmArea Base Plan - Rev 1.3",
				"SIL Base Plan - Rev 1.34",
				"SIL Compact Base Plan - Rev 2",
				"SILP Base Plan - Rev 1.7",
				"TSC Plan - Rev 9",
				"UBS Standard Translation"
			};

		/// <summary>
		/// Plan data for the current combo selection, or null when the placeholder item is
		/// selected; both copy paths read from it.
		/// </summary>
		private ProjectProgressData sourcePlanData;
		/// <summary>
		/// Set as a side effect of GetSelectedBasePlan, together with selectedPlanId, and written
		/// into progress only when a whole plan is copied.
		/// </summary>
		private Enum<BasePlanType> selectedPlanType;
		private string selectedPlanId;

		private IContainer components;
		private TableLayoutPanel tableLayoutPanel1;
		private Label lblBasePlan;
		private Label lblCurrentPlan;
		private TextBox txtCurrentPlanName;
		private InstagrowComboBox cmbBasePlan;
		private ManageProgressPlanControl basePlanControl;
		private ManageProgressPlanControl currentPlanControl;
		private TableLayoutPanel tableLayoutPanel2;
		private Button btnOK;
		private Button btnCancel;
		private Button btnCopyPlan;
		private ThemeExtender themeExtender1;
		private Button btnSaveBasePlan;
		private ToolTip toolTips;
		private Label lblSelectBasePlan;
		private RibbonWarningMessage rbnTaskChanged;

		private ManageProgressPlansForm()
		{
			InitializeComponent();
			this.Ctrl();
		}

		public ManageProgressPlansForm(ScrText scrText, ProgressInfo progress) : this()
		{
			PtxUtils.UI.DialogRestorer.Register(this);

			// InitializeComponent sets Text to "Manage Plans: {0}", so this call must run after
			// this() to fill in the plan name.
			Text = string.Format(Text, progress.BasePlanName ?? progress.GetProjectPlanName("", false));

			this.scrText = scrText;
			this.progress = progress;
			// Snapshot of the plan as it was when the dialog opened; btnCancel_Click restores it.
			originalData = progress.CloneData();
			// With no project, the user is treated as an administrator.
			isAdministrator = scrText == null || scrText.Permissions.AmAdministrator;
			baseProjectName = scrText?.Settings.Name ?? Localizer.Str("ManageProgressPlansForm_1", "Main");

			// The save-as-base-plan button only appears for administrators who hold Shift while
			// the dialog opens.
			bool devMenu = isAdministrator && (PtxUtils.UI.Winforms.ControlExtensions.PortableModifierKeys & Keys.Shift) != 0;
			btnSaveBasePlan.Visible = devMenu && !progress.Data.IncludeExtendedData;
			lblSelectBasePlan.Visible = isAdministrator && progress.StageCount == 0;

			cmbBasePlan.SeparatorAfterShortList = true;

			// Besides filling the combo, LoadBasePlans preselects the base plan the project was
			// copied from, if any.
			LoadBasePlans();
			SetCurrentPlanName();

			currentPlanControl.Setup(isAdministrator, baseProjectName, progress, null, rbnTaskChanged);
			currentPlanControl.PlanUpdated += currentPlanControl_PlanUpdated;

			currentPlanControl.CurrentPlanList.DisplayUpdateMessage += ShowUpdateMessage;
			basePlanControl.CopyTask += basePlanControl_CopyTask;

			// OK stays disabled until the plan has at least one stage, and is always disabled for
			// non-administrators.
			btnOK.Enabled = isAdministrator && progress.StageCount > 0;
		}

		/// <summary>
		/// Both controls are set up on the same progress object, so a change on the right is
		/// redrawn on the left, keeping its selection (-1 when nothing is selected). Copy Plan
		/// becomes available again if the user has emptied the plan.
		/// </summary>
		private void currentPlanControl_PlanUpdated(string action)
		{
			var stageIndex = basePlanControl.CurrentItem?.StageIndex ?? -1;
			var taskIndex = basePlanControl.CurrentItem?.TaskIndex ?? -1;
			basePlanControl.RefreshDisplay(stageIndex, taskIndex);
			btnCopyPlan.Enabled = progress.StageCount == 0;
			SetCurrentPlanName();
		}

		private void basePlanControl_CopyTask(CopyTaskArgs args)
		{
			progress.CheckEditabilitySetting(args.TaskToCopy);

			int stageIndex = -1;
			int taskIndex = -1;
			// Every insertion and availability change below happens under one update lock.
			using (progress.UpdateLock())
			{
				// Get the index of the Stage and Task to copy this Task after
				currentPlanControl.SelectedStageAndTask(out stageIndex, out taskIndex);
				// A stage is selected on the right, so the task goes after the selected task. For
				// example, with taskIndex 1 in a stage of four tasks it is inserted at 2. With
				// taskIndex -1 in a non-empty stage it is inserted at 0. The increment then points
				// at the copied task.
				if (stageIndex >= 0)
				{
					Stage stage = progress.GetStage(stageIndex);

					// If the Task for the current Plan isn't the last Task in the Stage, insert the Task after the current Task
					// Otherwise simple add 
					if (stage.Tasks.Count > taskIndex + 1)
						stage.Tasks.Insert(taskIndex + 1, args.TaskToCopy);
					else
						stage.Tasks.Add(args.TaskToCopy);
					taskIndex++;
				}
				else if (progress.StageCount == 0) // Copy the Task and other dependent tasks in each Stage for the current Plan - copying the Plan round out the Task's dependencies
				{
					progress.AddTasksToPlan(sourcePlanData, new List<Task> { args.TaskToCopy }); // This method also updates the dependencies in each Stage
					Stage copiedTaskStage = progress.GetStageFromTaskId(args.TaskToCopy.Id);
					stageIndex = progress.GetStageIndex(copiedTaskStage);
					taskIndex = copiedTaskStage.Tasks.FindIndex(t => t.Id == args.TaskToCopy.Id);
				}

				progress.SetBasePlanModified();
				// A task that lands first in its stage has its availability reset. In stage 0 it
				// waits for the book to start. In later stages it is tied to the previous stage,
				// but only when there is no project or the project's data version supports
				// stage-by-chapter. Task types other than the two manual ones keep their
				// availability, yet still get DependsOnPreviousStage.
				if (stageIndex >= 0 && taskIndex == 0)
				{
					Task copiedTask = progress.GetStage(stageIndex).Tasks[taskIndex];
					if (stageIndex == 0)
					{
						copiedTask.Availability = AvailabilityType.WhenBookStarts;
					}
					else if (scrText == null || scrText.Settings.MinParatextDataVersion >= ParatextInfo.MinParatextVersionSupportingStageByChapter)
					{
						if (copiedTask.Type == TaskType.ManualByChapter)
							copiedTask.Availability = AvailabilityType.WhenStageIsCompleteByChapter;
						else if (copiedTask.Type == TaskType.ManualByBook)
							copiedTask.Availability = AvailabilityType.WhenStageIsComplete;
						copiedTask.DependsOnPreviousStage = true;
						copiedTask.PrerequisiteStageId = progress.GetStage(stageIndex - 1).Id;
					}
				}
			}

			// Check for Task Availability changes
			ProgressPlanEditorForm.FixTasksAndNotifyUserIfAvailabilityChanged(progress, rbnTaskChanged);

			// The display and buttons change only when a task was actually placed.
			if (stageIndex != -1)
			{
				currentPlanControl.RefreshDisplay(stageIndex, taskIndex);
				SetCurrentPlanName();
				btnOK.Enabled = true;
				btnCopyPlan.Enabled = false;
			}

			// These indices are handed back to the base plan control through args; they are -1
			// when nothing was copied.
			args.NewStageIndex = stageIndex;
			args.NewTaskIndex = taskIndex;
		}

		private void cmbBasePlan_SelectedIndexChanged(object sender, EventArgs e)
		{
			sourcePlanData = GetSelectedBasePlan();
			if (sourcePlanData != null)
			{
				basePlanControl.Setup(isAdministrator, baseProjectName, progress, sourcePlanData, rbnTaskChanged);
				btnCopyPlan.Enabled = progress.StageCount == 0;
			}
			else
			{
				basePlanControl.Setup(isAdministrator, baseProjectName, null, null, rbnTaskChanged);
				btnCopyPlan.Enabled = false;
			}
		}

		private void btnCopyPlan_Click(object sender, EventArgs e)
		{
			// A whole-plan copy is allowed only into an empty plan, and only when a source plan is
			// selected.
			if (progress.StageCount != 0 || sourcePlanData == null)
				return;

			var minRequiredVersion = sourcePlanData.GetMinimumRequiredVersion();
			// ProjectSupportsVersion is given this form as owner. A false result leaves the plan
			// untouched.
			if (scrText != null && !scrText.ProjectSupportsVersion(this, minRequiredVersion))
				return;

			using (progress.UpdateLock())
			{
				progress.CopyPlan(sourcePlanData, null);
				progress.BasePlanType = selectedPlanType;
				progress.BasePlanId = selectedPlanId;
				progress.Data.PlanVersion = sourcePlanData.PlanVersion;
				// Extended data is included only when there is no project.
				progress.Data.IncludeExtendedData = scrText == null;
				// A fresh copy counts as unmodified, so GetProjectPlans in another project will
				// not list it until it has been edited.
				progress.BasePlanModified = false;
				progress.BasePlanName = progress.GetProjectPlanName(scrText?.Name, false);
			}

			currentPlanControl.Setup(isAdministrator, baseProjectName, progress, null, rbnTaskChanged);
			// The left control is set up again so that it reflects the plan now held in progress.
			basePlanControl.Setup(isAdministrator, baseProjectName, progress, sourcePlanData, rbnTaskChanged);
			btnCopyPlan.Enabled = false;
			btnOK.Enabled = progress.StageCount > 0;
			SetCurrentPlanName();
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.OK;
		}

		private void btnCancel_Click(object sender, EventArgs e)
		{
			// The snapshot is put back only when the data differs from it, so an unchanged plan is
			// left as it is.
			if (!Memento.DeepCompare(progress.Data, originalData))
				progress.Data = originalData;
			DialogResult = DialogResult.Cancel;
		}

		private void btnSaveBasePlan_Click(object sender, EventArgs e)
		{
			// A null result means nothing was saved, and the dialog is left as it was.
			var savedPlan = ProjectProgressInfoX.SaveBasePlan(progress, this);
			if (savedPlan == null)
				return;

			SetCurrentPlanName();
			currentPlanControl.Setup(isAdministrator, baseProjectName, progress, null, rbnTaskChanged);
			// Reloads the combo so that the newly saved plan is listed.
			LoadBasePlans();
		}

		/// <summary>
		/// Show an update chage message, but due to the complexity of this plan manager form need to
		/// call this on idle as sometimes the message widget would otherwise show and disappear immediately
		/// </summary>
		private void ShowUpdateMessage(RibbonWarningMessage ribbonMessage, string msg)
		{
			ProgressUtils.InvokeLaterOnIdle(
				() =>
				{
					ribbonMessage.SetMessage(
						new LabelTextSpan(msg));
					ribbonMessage.Visible = true;
				});
		}

		private void SetCurrentPlanName()
		{
			// Falls back to the generated project plan name when there is no base plan name.
			txtCurrentPlanName.Text = progress.BasePlanName ?? progress.GetProjectPlanName("", false);
		}

		private ProjectProgressData GetSelectedBasePlan()
		{
			var basePlan = cmbBasePlan.SelectedItem;
			// "none" is the id of the placeholder item that GetBasePlans yields.
			if (basePlan == null || basePlan.Id == "none")
			{
				selectedPlanType = BasePlanType.None;
				selectedPlanId = null;
				return null;
			}

			// Item ids have the form "{type}_{id}". For example, "ProjectPlan_" followed by a
			// project Guid gives type ProjectPlan and the Guid as the id.
			var typeAndId = basePlan.Id.Split('_');
			selectedPlanType = new Enum<BasePlanType>(typeAndId[0]);
			selectedPlanId = typeAndId[1];
			return ReadOnlyProjectProgressInfo.GetBasePlanData(selectedPlanType, selectedPlanId);
		}

		private void LoadBasePlans()
		{
			cmbBasePlan.Setup(GetBasePlans(), GetProjectPlans(), Localizer.Str("ManageProgressPlansForm_2", "Show plans from projects on this computer"),
				Localizer.Str("ManageProgressPlansForm_3", "Hide plans from projects on this computer"), true, false);

			// Preselects the item whose id matches the project's recorded base plan type and id.
			if (progress.BasePlanType != BasePlanType.None)
				cmbBasePlan.SelectedItemId = $"{progress.BasePlanType}_{progress.BasePlanId}";
		}

		private IEnumerable<InstagrowItem> GetBasePlans()
		{
			const string noneId = "none";
			// A placeholder is offered only for an empty plan or for a plan with stages but no
			// base plan. A plan copied from a base plan gets no placeholder.
			if (progress.StageCount == 0)
			{
				yield return new InstagrowItem(Localizer.Str("ManageProgressPlansForm_4", "Select a base plan (recommended)..."), noneId, false);
			}
			else if (progress.BasePlanType == BasePlanType.None)
			{
				yield return new InstagrowItem(Localizer.Str("ManageProgressPlansForm_5", "No base plan"), noneId, false);
			}

			// Order: factory and custom plans sorted together by PlanName, then the remaining
			// standard plans, also sorted by PlanName. For example, the factory plan "TSC Plan -
			// Rev 9" and a custom plan sort together, and a standard plan that is not in either
			// list comes after both.
			var standardPlans = ProgressInfo.GetStandardPlans().Where(p => !obsoletePlanNames.Contains(p.PlanFileName)).ToList();
			var defaultPlans = standardPlans.Where(p => factoryPlanNames.Contains(p.PlanFileName)).ToList();
			var customPlansInProject = standardPlans.Except(defaultPlans).ToList(); // non-default plans in project
			defaultPlans.AddRange(ProgressInfo.GetCustomPlans());
			defaultPlans = defaultPlans.OrderBy(p => p.PlanName).ToList();
			customPlansInProject = customPlansInProject.OrderBy(p => p.PlanName).ToList();
			defaultPlans.AddRange(customPlansInProject);
			foreach (var plan in defaultPlans)
			{
				yield return new InstagrowItem(plan.PlanFileName, $"{BasePlanType.StandardPlan}_{plan.PlanId}", true);
			}
		}

		private IEnumerable<InstagrowItem> GetProjectPlans()
		{
			// Every other project on this computer is examined, and the current one is skipped.
			foreach (var text in ScrTextCollection.ScrTexts(IncludeProjects.All).Where(text => text != scrText))
			{
				var otherProgress = text.Progress;
				// Projects whose plan needs a newer data version than this program supports are
				// skipped.
				if (otherProgress.Data.GetMinimumRequiredVersion() > ParatextInfo.MaxSupportedParatextDataVersion)
					continue;

				// Only hand-made plans, or copies edited since copying, are offered; untouched
				// copies would duplicate a standard plan.
				if ((otherProgress.BasePlanType == BasePlanType.None && otherProgress.StageCount > 0) ||		// A user-created plan that is not a copy of a base plan
					otherProgress.BasePlanModified)                                                             // A copy of a base plan that has since been modified by the user
				{ 
					yield return new InstagrowItem(text.Progress.GetProjectPlanName(text.Name, true), $"{BasePlanType.ProjectPlan}_{text.Guid}", true);
				}
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		/// <summary>
		/// Designer layout: the base plan side fills columns 1–3, the current plan side columns
		/// 5–6, the warning ribbon the top row, and OK/Cancel the last row.
		/// </summary>
		private void InitializeComponent()
		{
			components = new Container();
			tableLayoutPanel1 = new TableLayoutPanel();
			lblBasePlan = new Label();
			lblCurrentPlan = new Label();
			txtCurrentPlanName = new TextBox();
			cmbBasePlan = new InstagrowComboBox();
			basePlanControl = new ManageProgressPlanControl();
			currentPlanControl = new ManageProgressPlanControl();
			tableLayoutPanel2 = new TableLayoutPanel();
			btnOK = new Button();
			btnCancel = new Button();
			btnSaveBasePlan = new Button();
			btnCopyPlan = new Button();
			lblSelectBasePlan = new Label();
			rbnTaskChanged = new RibbonWarningMessage();
			themeExtender1 = new ThemeExtender();
			toolTips = new ToolTip(components);
			tableLayoutPanel1.SuspendLayout();
			tableLayoutPanel2.SuspendLayout();
			((ISupportInitialize)themeExtender1).BeginInit();
			SuspendLayout();
			//
			// tableLayoutPanel1
			//
			tableLayoutPanel1.ColumnCount = 7;
			tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 3F));
			tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
			tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 45F));
			tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
			tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 15F));
			tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
			tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 55F));
			tableLayoutPanel1.Controls.Add(lblBasePlan, 1, 4);
			tableLayoutPanel1.Controls.Add(lblCurrentPlan, 5, 4);
			tableLayoutPanel1.Controls.Add(txtCurrentPlanName, 5, 6);
			tableLayoutPanel1.Controls.Add(cmbBasePlan, 1, 6);
			tableLayoutPanel1.Controls.Add(basePlanControl, 1, 7);
			tableLayoutPanel1.Controls.Add(currentPlanControl, 5, 7);
			tableLayoutPanel1.Controls.Add(tableLayoutPanel2, 6, 11);
			tableLayoutPanel1.Controls.Add(btnSaveBasePlan, 5, 10);
			tableLayoutPanel1.Controls.Add(btnCopyPlan, 3, 6);
			tableLayoutPanel1.Controls.Add(lblSelectBasePlan, 1, 2);
			tableLayoutPanel1.Controls.Add(rbnTaskChanged, 1, 0);
			tableLayoutPanel1.Dock = DockStyle.Fill;
			tableLayoutPanel1.Location = new Point(0, 0);
			tableLayoutPanel1.Name = "tableLayoutPanel1";
			tableLayoutPanel1.RowCount = 12;
			tableLayoutPanel1.RowStyles.Add(new RowStyle());
			tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 5F));
			tableLayoutPanel1.RowStyles.Add(new RowStyle());
			tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 3F));
			tableLayoutPanel1.RowStyles.Add(new RowStyle());
			tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 3F));
			tableLayoutPanel1.RowStyles.Add(new RowStyle());
			tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
			tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
			tableLayoutPanel1.RowStyles.Add(new RowStyle());
			tableLayoutPanel1.RowStyles.Add(new RowStyle());
			tableLayoutPanel1.RowStyles.Add(new RowStyle());
			tableLayoutPanel1.Size = new Size(900, 523);
			tableLayoutPanel1.TabIndex = 0;
			themeExtender1.SetThemeForeColor(tableLayoutPanel1, "text_normal");
			//
			// lblBasePlan
			//
			lblBasePlan.AutoSize = true;
			tableLayoutPanel1.SetColumnSpan(lblBasePlan, 2);
			lblBasePlan.Dock = DockStyle.Fill;
			lblBasePlan.Font = new Font("Microsoft Sans Serif", 10F, FontStyle.Bold, GraphicsUnit.Point, 0);
			lblBasePlan.Location = new Point(6, 53);
			lblBasePlan.Name = "lblBasePlan";
			lblBasePlan.Size = new Size(344, 17);
			lblBasePlan.TabIndex = 0;
			lblBasePlan.Text = "Show Base Plan:";
			lblBasePlan.TextAlign = ContentAlignment.MiddleLeft;
			themeExtender1.SetThemeForeColor(lblBasePlan, "text_normal");
			//
			// lblCurrentPlan
			//
			lblCurrentPlan.AutoSize = true;
			lblCurrentPlan.Dock = DockStyle.Fill;
			lblCurrentPlan.Font = new Font("Microsoft Sans Serif", 10F, FontStyle.Bold, GraphicsUnit.Point, 0);
			lblCurrentPlan.Location = new Point(445, 53);
			lblCurrentPlan.Name = "lblCurrentPlan";
			lblCurrentPlan.Size = new Size(104, 17);
			lblCurrentPlan.TabIndex = 1;
			lblCurrentPlan.Text = "Current Plan:";
			lblCurrentPlan.TextAlign = ContentAlignment.MiddleLeft;
			themeExtender1.SetThemeForeColor(lblCurrentPlan, "text_normal");
			//
			// txtCurrentPlanName
			//
			txtCurrentPlanName.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			tableLayoutPanel1.SetColumnSpan(txtCurrentPlanName, 2);
			txtCurrentPlanName.Enabled = false;
			txtCurrentPlanName.Location = new Point(445, 77);
			txtCurrentPlanName.Name = "txtCurrentPlanName";
			txtCurrentPlanName.Size = new Size(452, 20);
			txtCurrentPlanName.TabIndex = 4;
			themeExtender1.SetThemeForeColor(txtCurrentPlanName, "text_normal");
			//
			// cmbBasePlan
			//
			cmbBasePlan.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			tableLayoutPanel1.SetColumnSpan(cmbBasePlan, 2);
			cmbBasePlan.DropDownStyle = ComboBoxStyle.DropDownList;
			cmbBasePlan.FormattingEnabled = true;
			cmbBasePlan.Location = new Point(6, 77);
			cmbBasePlan.Name = "cmbBasePlan";
			cmbBasePlan.Size = new Size(344, 21);
			cmbBasePlan.TabIndex = 5;
			themeExtender1.SetThemeForeColor(cmbBasePlan, "text_normal");
			cmbBasePlan.SelectedIndexChanged += cmbBasePlan_SelectedIndexChanged;
			//
			// basePlanControl
			//
			basePlanControl.AutoSize = true;
			basePlanControl.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			tableLayoutPanel1.SetColumnSpan(basePlanControl, 3);
			basePlanControl.Dock = DockStyle.Fill;
			basePlanControl.Location = new Point(6, 105);
			basePlanControl.Name = "basePlanControl";
			tableLayoutPanel1.SetRowSpan(basePlanControl, 2);
			basePlanControl.Size = new Size(418, 350);
			basePlanControl.TabIndex = 6;
			//
			// currentPlanControl
			//
			currentPlanControl.AutoSize = true;
			currentPlanControl.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			tableLayoutPanel1.SetColumnSpan(currentPlanControl, 2);
			currentPlanControl.Dock = DockStyle.Fill;
			currentPlanControl.Location = new Point(445, 105);
			currentPlanControl.Name = "currentPlanControl";
			tableLayoutPanel1.SetRowSpan(currentPlanControl, 2);
			currentPlanControl.Size = new Size(452, 350);
			currentPlanControl.TabIndex = 7;
			//
			// tableLayoutPanel2
			//
			tableLayoutPanel2.AutoSize = true;
			tableLayoutPanel2.ColumnCount = 2;
			tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle());
			tableLayoutPanel2.Controls.Add(btnOK, 0, 0);
			tableLayoutPanel2.Controls.Add(btnCancel, 1, 0);
			tableLayoutPanel2.Dock = DockStyle.Fill;
			tableLayoutPanel2.Location = new Point(555, 490);
			tableLayoutPanel2.Name = "tableLayoutPanel2";
			tableLayoutPanel2.RowCount = 1;
			tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
			tableLayoutPanel2.Size = new Size(342, 30);
			tableLayoutPanel2.TabIndex = 8;
			themeExtender1.SetThemeForeColor(tableLayoutPanel2, "text_normal");
			//
			// btnOK
			//
			btnOK.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			btnOK.Location = new Point(183, 3);
			btnOK.Name = "btnOK";
			btnOK.Size = new Size(75, 23);
			btnOK.TabIndex = 0;
			btnOK.Text = "OK";
			themeExtender1.SetThemeForeColor(btnOK, "text_normal");
			btnOK.UseVisualStyleBackColor = true;
			btnOK.Click += btnOK_Click;
			//
			// btnCancel
			//
			btnCancel.Location = new Point(264, 3);
			btnCancel.Name = "btnCancel";
			btnCancel.Size = new Size(75, 23);
			btnCancel.TabIndex = 1;
			btnCancel.Text = "Cancel";
			themeExtender1.SetThemeForeColor(btnCancel, "text_normal");
			btnCancel.UseVisualStyleBackColor = true;
			btnCancel.Click += btnCancel_Click;
			//
			// btnSaveBasePlan
			//
			btnSaveBasePlan.Anchor = AnchorStyles.Left;
			btnSaveBasePlan.AutoSize = true;
			tableLayoutPanel1.SetColumnSpan(btnSaveBasePlan, 2);
			btnSaveBasePlan.Location = new Point(445, 461);
			btnSaveBasePlan.Name = "btnSaveBasePlan";
			btnSaveBasePlan.Size = new Size(114, 23);
			btnSaveBasePlan.TabIndex = 11;
			btnSaveBasePlan.Text = "Save as a base plan";
			themeExtender1.SetThemeForeColor(btnSaveBasePlan, "text_normal");
			btnSaveBasePlan.UseVisualStyleBackColor = true;
			btnSaveBasePlan.Click += btnSaveBasePlan_Click;
			//
			// btnCopyPlan
			//
			btnCopyPlan.Anchor = AnchorStyles.Right;
			btnCopyPlan.AutoSize = true;
			btnCopyPlan.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			btnCopyPlan.Location = new Point(356, 75);
			btnCopyPlan.Margin = new Padding(3, 2, 3, 4);
			btnCopyPlan.Name = "btnCopyPlan";
			btnCopyPlan.Padding = new Padding(0, 0, 3, 0);
			btnCopyPlan.Size = new Size(68, 23);
			btnCopyPlan.TabIndex = 9;
			btnCopyPlan.Text = "Copy Plan";
			btnCopyPlan.TextAlign = ContentAlignment.MiddleLeft;
			btnCopyPlan.TextImageRelation = TextImageRelation.TextBeforeImage;
			themeExtender1.SetThemeButtonAsLink(btnCopyPlan, false);
			themeExtender1.SetThemeForeColor(btnCopyPlan, "text_normal");
			themeExtender1.SetThemeImage(btnCopyPlan, "arrow_right");
			toolTips.SetToolTip(btnCopyPlan, "Copy all Stages and Tasks from this Base Plan into the empty Current Plan.");
			btnCopyPlan.UseVisualStyleBackColor = true;
			btnCopyPlan.Click += btnCopyPlan_Click;
			//
			// lblSelectBasePlan
			//
			lblSelectBasePlan.AutoSize = true;
			tableLayoutPanel1.SetColumnSpan(lblSelectBasePlan, 6);
			lblSelectBasePlan.Location = new Point(6, 37);
			lblSelectBasePlan.Name = "lblSelectBasePlan";
			lblSelectBasePlan.Size = new Size(448, 13);
			lblSelectBasePlan.TabIndex = 12;
			lblSelectBasePlan.Text = "Please choose your organization's base plan to copy as the starting point for your project plan.";
			lblSelectBasePlan.TextAlign = ContentAlignment.MiddleLeft;
			themeExtender1.SetThemeForeColor(lblSelectBasePlan, "text_normal");
			//
			// rbnTaskChanged
			//
			rbnTaskChanged.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			rbnTaskChanged.AutoDismissMilliseconds = 0u;
			rbnTaskChanged.AutoSize = true;
			rbnTaskChanged.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			tableLayoutPanel1.SetColumnSpan(rbnTaskChanged, 6);
			rbnTaskChanged.Location = new Point(6, 3);
			rbnTaskChanged.MessageType = RibbonMessageType.Warning;
			rbnTaskChanged.Name = "rbnTaskChanged";
			rbnTaskChanged.Size = new Size(891, 26);
			rbnTaskChanged.TabIndex = 13;
			rbnTaskChanged.Visible = false;
			//
			// ManageProgressPlansForm
			//
			AutoScaleDimensions = new SizeF(6F, 13F);
			AutoScaleMode = AutoScaleMode.Font;
			ClientSize = new Size(900, 523);
			Controls.Add(tableLayoutPanel1);
			MinimumSize = new Size(555, 440);
			Name = "ManageProgressPlansForm";
			Text = "Manage Plans: {0}";
			tableLayoutPanel1.ResumeLayout(false);
			tableLayoutPanel1.PerformLayout();
			tableLayoutPanel2.ResumeLayout(false);
			((ISupportInitialize)themeExtender1).EndInit();
			ResumeLayout(false);
		}
	}
}
