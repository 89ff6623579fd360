/*
 * Lets the user decide how to save a progress plan whose name already exists: as a new version of
 * the same plan, by replacing it, or as a new plan. The constructor seeds the controls from the
 * ProgressInfo. Every radio or text change calls UpdateState, which sets the error messages and
 * enables OK only when neither text box has an error. Clicking OK fills PlanName, PlanId and
 * PlanVersion and sets DialogResult to OK; callers read those properties afterwards.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Paratext.Base.Themes;
using Paratext.Data.ProjectProgress;
using NetLoc;
using PtxUtils;

namespace Paratext.ProjectProgress
{
    public partial class SaveAsForm : Form
    {
        /// <summary>
        /// Removes a " (n.n)" style version suffix of two to four numeric parts from the base plan
        /// name, so "Plan (1.2)" becomes "Plan".
        /// </summary>
        private static readonly Regex removeVersionRegex = new Regex(@"( \(\d{1,5}(?:.\d{1,5}){1,3}\))", RegexOptions.Compiled);
        private readonly ProgressInfo progress;

        /// <summary>
        /// Builds and localizes the controls; the public constructor chains here before setting any
        /// values.
        /// </summary>
        private SaveAsForm()
        {
            InitializeComponent();
            NetLoc.ParatextLocalizer.Ctrl(this);
        }
        public SaveAsForm(ProgressInfo progress) : this()
        {
            this.progress = progress;
            // When the base plan has a task that moved stage, only "new plan" can be chosen, and
            // it is pre-checked.
            this.rdoNewVersion.Enabled = !progress.Data.BasePlanTaskMovedStage;
            this.rdoReplace.Enabled = !progress.Data.BasePlanTaskMovedStage;
            this.rdoNewPlan.Checked = progress.Data.BasePlanTaskMovedStage;
            // Suggests the next minor version using only Major and Minor, so 2.3 suggests 2.4.
            this.txtbxVersionNum.Text = $"{progress.Data.PlanVersion.Major}.{progress.Data.PlanVersion.Minor+1}";
            // Sets the initial error and button state before the form is shown.
            UpdateState();
        }
        public string PlanName { get; private set; }
        public string PlanId { get; private set; }
        public Version PlanVersion { get; private set; }

        private void rdoButton_CheckedChanged(object sender, EventArgs e)
        {
            UpdateState();
        }

        private void txtbxPlanName_TextChanged(object sender, EventArgs e)
        {
            UpdateState();
        }

        private void txtbxVersionNum_TextChanged(object sender, EventArgs e)
        {
            UpdateState();
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            // A new plan uses the typed name with its spaces normalized; the other choices reuse
            // the base name without its version suffix.
            PlanName = this.rdoNewPlan.Checked ? PtxUtils.StringUtils.NormalizeSpaces(txtbxPlanName.Text) : removeVersionRegex.Replace(progress.Data.BasePlanName, "");
            if (this.rdoNewVersion.Checked)
            {
                // Parsing cannot fail here, because OK stays disabled until UpdateState has
                // validated this text.
                PlanVersion = new Version(this.txtbxVersionNum.Text);
                PlanId = progress.Data.BasePlanId;
            }
            else if (this.rdoNewPlan.Checked)
            {
                // A new plan gets a fresh GUID and starts at version 1.0.
                PlanId = Guid.NewGuid().ToString();
                PlanVersion = new Version(1, 0);
            }
            else
            {
                // Replace keeps the current plan's id and version.
                PlanId = progress.Data.PlanId;
                PlanVersion = progress.Data.PlanVersion;
            }
            DialogResult = DialogResult.OK;
        }

        private void UpdateState()
        {
            if (this.rdoNewPlan.Checked)
            {
                this.txtbxPlanName.Enabled = true;
                var err = ProjectProgressInfoX.ValidatePlanName(this.txtbxPlanName.Text);
                if (err != null)
                    txtbxPlanName.Text = StringUtils.NormalizeSpaces(txtbxPlanName.Text);
                errorProvider.SetError(txtbxPlanName, err);
            }
            else
            {
                this.txtbxPlanName.Enabled = false;
                errorProvider.SetError(txtbxPlanName, null);
            }

            if (this.rdoNewVersion.Checked)
            {
                if (string.IsNullOrEmpty(this.txtbxVersionNum.Text))
                {
                    errorProvider.SetError(this.txtbxVersionNum, NetLoc.Localizer.Str("SaveAsForm_1", "Version cannot be empty"));
                }
                else if (!Version.TryParse(this.txtbxVersionNum.Text, out var ver))
                {
                    errorProvider.SetError(this.txtbxVersionNum, NetLoc.Localizer.Str("SaveAsForm_2", "Not a valid version"));
                }
                else if (ver <= this.progress.Data.PlanVersion)
                {
                    errorProvider.SetError(this.txtbxVersionNum, string.Format(NetLoc.Localizer.Str("SaveAsForm_3", "Version must be greater than {0}"), this.progress.Data.PlanVersion));
                }
                else
                {
                    errorProvider.SetError(this.txtbxVersionNum, null);
                }
            }
            else
            {
                errorProvider.SetError(this.txtbxVersionNum, null);
            }

            this.btnOk.Enabled = string.IsNullOrEmpty(this.errorProvider.GetError(txtbxPlanName)) &&
                                 string.IsNullOrEmpty(this.errorProvider.GetError(txtbxVersionNum));
            this.txtbxVersionNum.Enabled = this.rdoNewVersion.Checked;
        }
    }
}
