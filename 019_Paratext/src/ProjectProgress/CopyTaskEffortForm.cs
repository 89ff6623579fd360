/*
 * Lets the user pick a base plan and one of its tasks, shows that task's four verses-per-day
 * rates, and on OK or Enter copies them into four public properties for the caller to read. The
 * public constructor reads the project's own plan and fills the plan list. Setting the plan
 * selection raises the handler that rebuilds the task list, and selecting a task raises the
 * handler that refreshes the rate labels and the OK button. When the source is the project's own
 * plan, the task the dialog was opened for is left out of the list.
 */
using System;
using System.Windows.Forms;
using NetLoc;
using Paratext.Data.ProjectProgress;
using PtxUtils;
using PtxUtils.UI;

namespace Paratext.ProjectProgress
{
    public partial class CopyTaskEffortForm : Form
    {
        private readonly Data.ScrText scrText;
        private readonly Task currentTask;
        private ProjectProgressData currentSourcePlan;
        private ProjectProgressData currentPlan;

        /// <summary>
        /// Builds and localizes the controls; the public constructor chains here so the combo boxes
        /// exist before any list is loaded.
        /// </summary>
        private CopyTaskEffortForm()
        {
            InitializeComponent();
            ParatextLocalizer.Ctrl(this);
        }

        /// <summary>
        /// currentPlan must be set before LoadSourcePlans, because selecting a plan there rebuilds
        /// the task list, which compares each source plan against currentPlan. The cast throws if
        /// the project's Progress is not a ProgressInfo.
        /// </summary>
        public CopyTaskEffortForm(Data.ScrText scrText, Task currentTask) :
            this()
        {
            this.scrText = scrText;
            this.currentTask = currentTask;
            currentPlan = ((Data.ProjectProgress.ProgressInfo)this.scrText.Progress).Data;
            LoadSourcePlans();
        }

        /// <summary>
        /// These stay at zero unless SetSelectedEffort runs, so callers should read them only after
        /// an OK result.
        /// </summary>
        public double EasiestVpd { get; private set; }
        public double EasyVpd { get; private set; }
        public double ModerateVpd { get; private set; }
        public double DifficultVpd { get; private set; }

        private void cmbSourcePlan_SelectedIndexChanged(object sender, EventArgs e)
        {
            LoadSourceTaskCombo();
        }

        private void cmbSourceTask_SelectedIndexChanged(object sender, EventArgs e)
        {
            var selected = (ListItemInfo)((DisplayValue)cmbSourceTask.SelectedItem).Value;
            lblEasiestVpd.Text = selected.Task.EasiestBooksVPD.ToString();
            lblEasyVpd.Text = selected.Task.EasyBooksVPD.ToString();
            lblModerateVpd.Text = selected.Task.ModerateBooksVPD.ToString();
            lblDifficultVpd.Text = selected.Task.DifficultBooksVPD.ToString();
            // OK is enabled only when all four rates are positive. For example, rates of 40, 30,
            // 20 and 10 enable it, while a difficult-books rate of 0 disables it.
            btnOk.Enabled = selected.Task.EasiestBooksVPD > 0 && selected.Task.EasyBooksVPD > 0 &&
                            selected.Task.ModerateBooksVPD > 0 && selected.Task.DifficultBooksVPD > 0;
        }

        private void CopyTaskEffortForm_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Enter:
                    // Enter with no task selected is ignored, so no rates are read from a null
                    // selection.
                    if (cmbSourceTask.SelectedItem == null)
                        break;
                    DialogResult = DialogResult.OK;
                    SetSelectedEffort();
                    break;
                case Keys.Escape:
                    DialogResult = DialogResult.Cancel;
                    break;
            }
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            // The result is set and the rates are copied before Close, so a caller that reads the
            // properties after the dialog returns sees the chosen task's values.
            DialogResult = DialogResult.OK;
            SetSelectedEffort();
            Close();
        }

        private void SetSelectedEffort()
        {
            var selected = (ListItemInfo)((DisplayValue)cmbSourceTask.SelectedItem).Value;
            EasiestVpd = selected.Task.EasiestBooksVPD;
            EasyVpd = selected.Task.EasyBooksVPD;
            ModerateVpd = selected.Task.ModerateBooksVPD;
            DifficultVpd = selected.Task.DifficultBooksVPD;
        }

        private void LoadSourcePlans()
        {
            var planList = ProgressPlanEditorForm.GetBasePlans(null);
            cmbSourcePlan.Items.Clear();
            planList.AddToComboBox(cmbSourcePlan, true);
            // Looks up this project's own plan by its GUID and falls back to index 0 if it is not
            // found. Changing SelectedIndex raises SelectedIndexChanged, which fills the task
            // list.
            var selectedPlanIndex = planList.LookupValueIndex(new ComboBoxValue(((Enum<BasePlanType>)BasePlanType.ProjectPlan).ToString(),
                scrText.Guid.ToString()));
            cmbSourcePlan.SelectedIndex = selectedPlanIndex >= 0 ? selectedPlanIndex : 0;
        }

        private void LoadSourceTaskCombo()
        {
            cmbSourceTask.Items.Clear();
            // Index 0 is the *None* entry (sorted first), which has no plan; selecting it leaves
            // the task list empty and OK disabled.
            if (cmbSourcePlan.SelectedIndex > 0)
            {
                var value = (ComboBoxValue)((DisplayValue)cmbSourcePlan.SelectedItem).Value;
                var basePlanType = new Enum<BasePlanType>(value.Selector);
                currentSourcePlan = ReadOnlyProjectProgressInfo.GetBasePlanData(basePlanType, value.Details);
                var taskList = new DisplayValueList();
                for (var i = 0; i < currentSourcePlan.StageCount; i++)
                {
                    var stage = currentSourcePlan.Stages[i];
                    for (var j = 0; j < stage.Tasks.Count; j++)
                    {
                        var task = stage.Tasks[j];
                        // A task is skipped only when the source is the current plan and the task
                        // is the one being edited, so a task cannot copy its own effort.
                        if (!currentPlan.Equals(currentSourcePlan) || !task.Equals(currentTask))
                        {
                            taskList.Add(new DisplayValue(String.Format("{0} - {1}", stage.BestName, task.BestName),
                                new ListItemInfo(stage, -1, i, j)));
                        }
                    }
                }

                taskList.AddToComboBox(cmbSourceTask, true);
            }

            // Selecting index 0 raises the task handler, which fills the rate labels. With no
            // items, the labels show a message instead.
            cmbSourceTask.SelectedIndex = cmbSourceTask.Items.Count > 0 ? 0 : -1;
            if (cmbSourceTask.SelectedIndex == -1)
            {
                lblEasiestVpd.Text = lblEasyVpd.Text = 
                    lblModerateVpd.Text = lblDifficultVpd.Text = Localizer.Str("CopyTaskEffortForm_1", "No other tasks to copy from");
            }
            
            btnOk.Enabled = cmbSourceTask.Items.Count > 0;
        }
    }
}
