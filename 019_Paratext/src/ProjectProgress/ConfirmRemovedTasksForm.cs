/*
 * Shows the tasks in the current progress plan that the new version of the base plan no longer
 * has, and asks whether to keep them. The constructor compares the two plans with
 * FindDeletedTasks, which builds a DeletionStatus of DeletedStage and DeletedTask entries; radio
 * labels and counts come from it. Each radio change re-renders an HTML tree in which the items
 * that would be removed are struck through. Update plan turns the chosen option into KeepTaskIds
 * and closes the dialog with OK.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows.Forms;
using Paratext.Data;
using Paratext.Data.ProjectProgress;
using Paratext.Data.Themes;
using quavitra;
using Paratext.Base.Themes;
using Adaptor;
using NetLoc;

namespace Paratext.ProjectProgress
{
    public class ConfirmRemovedTasksForm : Form
    {
        private ProgressInfo progress;
        private ProjectProgressData basePlanData;
        private DeletionStatus deletions;
        /// <summary>
        /// Set after the themed base page has been loaded once, so later re-renders only replace
        /// the body contents.
        /// </summary>
        private bool htmlLoaded;

        private IContainer components;
        private TableLayoutPanel tableLayoutPanel1;
        private Label lblMissingTasksMsg;
        private GroupBox groupBox1;
        private TableLayoutPanel tableLayoutPanel2;
        private RadioButton rdoRemoveAllTasks;
        private RadioButton rdoKeepAllTasks;
        private RadioButton rdoKeepTasksWithProgress;
        private Button btnCancel;
        private HtmlEditorAdaptor htmlDeletedTaskList;
        private Button btnApplyChanges;
        private ThemeExtender theme;

        /// <summary>
        /// Builds and localizes the controls; the public constructor chains here before filling in
        /// plan data.
        /// </summary>
        protected ConfirmRemovedTasksForm()
        {
            InitializeComponent();
            ParatextLocalizer.Ctrl(this);
        }

        public ConfirmRemovedTasksForm(ProgressInfo progress,
            ProjectProgressData basePlanData) : this()
        {
            this.progress = progress;
            this.basePlanData = basePlanData;
            Text = string.Format(Localizer.Str("ConfirmRemovedTasksForm_1", "Tasks missing in the new version of the {0}"), this.progress.BasePlanName);
            lblMissingTasksMsg.Text = string.Format(Localizer.Str("ConfirmRemovedTasksForm_2", "There are tasks in your current plan which are not in " +
                "the new version of the {0}. Do you want to keep these tasks?"), progress.BasePlanName);
            // Must run before the radio labels below, which show its counts.
            deletions = FindDeletedTasks();

            rdoKeepTasksWithProgress.Text = string.Format(Localizer.Str("ConfirmRemovedTasksForm_3", "Keep only tasks with recorded progress ({0})"), deletions.NbrTasksWithProgress);
            // Disabled when no deleted task has progress, since this option would then equal
            // removing all.
            rdoKeepTasksWithProgress.Enabled = deletions.NbrTasksWithProgress > 0;
            // Selects deleted stages with no task that has progress: under this option all their
            // tasks go, leaving them empty.
            AddStagesRemovedMessage(rdoKeepTasksWithProgress, s => s.StageDeleted && !s.HasDeletedTaskWithProgress);
            rdoKeepAllTasks.Text = string.Format(Localizer.Str("ConfirmRemovedTasksForm_4", "Keep all tasks that are not in the new version ({0})"), deletions.NbrDeletedTasks);
            rdoRemoveAllTasks.Text = string.Format(Localizer.Str("ConfirmRemovedTasksForm_5", "Remove all tasks that are not in the new version ({0})"), deletions.NbrDeletedTasks);
            AddStagesRemovedMessage(rdoRemoveAllTasks, s => s.StageDeleted);

            // Setting Checked raises CheckedChanged, which renders the HTML list for the first
            // time, so this has to come after deletions is set.
            if (rdoKeepTasksWithProgress.Enabled)
                rdoKeepTasksWithProgress.Checked = true;
            else
                rdoKeepAllTasks.Checked = true;
        }

        /// <summary>
        /// Stays null until Update plan is clicked; an empty list means keep none of the deleted
        /// tasks.
        /// </summary>
        public List<string> KeepTaskIds { get; private set; }

        /// <summary>
        /// Shared by all three radios; switching fires it for both the unchecked and the checked
        /// button, and each call rebuilds the whole list.
        /// </summary>
        private void RadioButtonCheckedChanged(object sender, EventArgs e)
        {
            var bldr = new StringBuilder();
            bldr.Append("<ul>");
            foreach (var stage in deletions.Stages)
            {
                // A stage is struck through under Remove all, or under Keep-with-progress when
                // none of its deleted tasks has progress. Example: a deleted stage with three
                // tasks, one with progress, stays plain under Keep-with-progress while its other
                // two tasks are struck.
                var deletedClass = stage.StageDeleted && (rdoRemoveAllTasks.Checked
                    || rdoKeepTasksWithProgress.Checked &&
                    !stage.HasDeletedTaskWithProgress) ? " deleted" : "";
                // Stage labels and names are HTML-encoded; clicking the caret calls toggleBlock
                // from the page script to show or hide the nested task list.
                bldr.AppendFormat("<li class='stage'><span class='caret caret-down{0}' onclick='toggleBlock(this)'>{1}: {2}</span><ul class='nested active'>",
                    deletedClass, WebUtility.HtmlEncode(GetStageNbr(stage.StageNbr)), WebUtility.HtmlEncode(stage.Stage.BestName));
                foreach (var task in stage.Tasks)
                {
                    deletedClass = rdoRemoveAllTasks.Checked || 
                        (rdoKeepTasksWithProgress.Checked && !task.HasProgress) ? 
                        " class='deleted'": "";
                    bldr.AppendFormat("<li{0}>{1}</li>", deletedClass, WebUtility.HtmlEncode(task.Task.BestName));
                }
                bldr.Append("</ul></li>");
            }
            bldr.Append("</ul>");
            // The full page is loaded only on the first call or when its body can't be reached;
            // otherwise the existing page is reused.
            if (!htmlLoaded || htmlDeletedTaskList.HtmlDocument2?.GetBody() == null)
            {
                const string htmlBase = @"<html>
    <head>
      <title></title>
      <style type=""text/css"">
        body {
          font-size: 0.75rem; /* 12px */
          font-family: 'Arial';
          padding-top: 5px;
        }
        ul {
          list-style-type: none;
	      padding-left: 1px;
        }
		li.stage {
		  padding-top: 6px;
		}
        li.stage span {
		  padding-left: 2px;
          font-weight: bold;
          background-color: (color:background_gray);
        }
		ul.nested li {
		  padding-top: 2px;
		}
        .caret {
          cursor: pointer;
          -moz-user-select: none; /* Firefox 2+ */
          user-select: none;
          font-weight: bold;
        }
        .caret::before {
          font-size: 0.65rem;
          content: ""\25B6"";
          color: black;
          display: inline-block;
          margin-right: 6px;
        }
        .caret-down::before {
          transform: rotate(90deg);  
        }
        .indent {
          padding-left: 25px;
        }
        .triangle {
            background-repeat: no-repeat;
            background-position: center;
	        padding-right: 6px;
            padding-left: 6px;
            background-image: url(""(image:triangle_right)"");
        }
        .nested {
          display: none;
          padding-left: 18px;
        }
        .active {
          display: block;
        }
        .deleted {
            text-decoration: line-through;
        }
      </style>

      <script>
        function toggleBlock(block) {
            block.parentElement.querySelector('.nested').classList.toggle('active');
            block.classList.toggle('caret-down');
        }
      </script>
    </head>
    <body>
    </body>
  </html>
";
                // Swaps the theme tokens in the template, such as the background colour and
                // triangle image, for values from the current theme.
                var html = Theme.Current.ReplaceTokens(htmlBase, true);

                htmlDeletedTaskList.LoadDocument(html);
                htmlLoaded = true;
            }

            // Replaces only the body's inner HTML, keeping the styles and script in the head.
            htmlDeletedTaskList.Perform(() =>
            {
                htmlDeletedTaskList.HtmlDocument2.GetBody().innerHTML = bldr.ToString();
            });
        }

        private void htmlDeletedTaskList_HtmlEvent(object s,
            quavitra.HtmlEventArgs e)
        {
            // The control's own context menu is disabled in InitializeComponent; Shift plus
            // right-click offers opening the page in a browser.
            if ((e.Event.EventType == "contextmenu") && e.Event.ShiftKey) {
                HtmlForm.ShowOpenInBrowserMenu((IHtmlEditorAdaptor)htmlDeletedTaskList);
            }
        }

        private void btnApplyChanges_Click(object sender, EventArgs e)
        {
            // Only deleted tasks with progress are kept; the rest will be removed.
            if (rdoKeepTasksWithProgress.Checked) // Keep tasks with progress
                KeepTaskIds = deletions.Stages.SelectMany(s => s.Tasks).
                    Where(t => t.HasProgress).Select(t => t.Task.Id).ToList();
            else if (rdoKeepAllTasks.Checked)
                KeepTaskIds = deletions.Stages.SelectMany(s => s.Tasks)
                    .Select(t => t.Task.Id).ToList();
            else
                KeepTaskIds = new List<string>(); // Empty list means remove all tasks
            // Setting DialogResult closes the modal form and returns OK to the caller.
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Appends a comma-separated list of stage labels, such as "Stage 2, Stage 5", when any
        /// stage matches the selector.
        /// </summary>
        private void AddStagesRemovedMessage(RadioButton rdoButton, Func<DeletedStage,bool> stageSelector)
        {
            if (deletions.Stages.Any(stageSelector))
            {
                rdoButton.Text += " " + Localizer.Str("ConfirmRemovedTasksForm_6", "Also remove empty stages(s): ") + 
                    string.Join(", ", deletions.Stages.Where(stageSelector).Select(s => GetStageNbr(s.StageNbr)));
            }
        }

        /// <summary>
        /// Stages are matched by Id between the plan and the base plan, and tasks by Id only within
        /// the matching base stage, so a task moved to another stage counts as deleted. A stage
        /// missing from the base plan contributes all its tasks.
        /// </summary>
        private DeletionStatus FindDeletedTasks()
        {
            DeletionStatus deletionStatus = new DeletionStatus();
            var stageNbr = 0;
            foreach (var planStage in progress.Stages)
            {
                // Counts every plan stage, including unchanged ones, so the third stage in the
                // plan is labelled Stage 3 even if it is the only one listed.
                stageNbr++;
                var baseStage = basePlanData.Stages.Find(s => s.Id == planStage.Id);
                if (baseStage == null)
                    deletionStatus.Stages.Add(new DeletedStage(planStage, stageNbr, true));
                else
                {
                    DeletedStage deletedStage = null;
                    foreach (var planTask in planStage.Tasks)
                    {
                        var foundTask = baseStage.Tasks.Find(baseTask => baseTask.Id == planTask.Id);
                        if (foundTask == null)
                        {
                            // Created lazily, so a stage is listed only if at least one of its
                            // tasks is missing.
                            if (deletedStage == null)
                            {
                                deletedStage = new DeletedStage(planStage, stageNbr, false);
                                deletionStatus.Stages.Add(deletedStage);
                            }
                            var deletedTask = new DeletedTask(planTask);
                            deletedStage.Tasks.Add(deletedTask);
                            deletedStage.HasDeletedTaskWithProgress |= deletedTask.HasProgress;
                        }
                    }
                }
            }
            // Totals are computed once, after every stage has been added.
            deletionStatus.SetCounts();
            return deletionStatus;
        }

        private string GetStageNbr(int stageNbr)
        {
            return string.Format(Localizer.Str("ConfirmRemovedTasksForm_7", "Stage {0}"), stageNbr);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout: message row, option group, HTML list filling the remaining height, then the
        /// button row; the placeholder texts are replaced in the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            tableLayoutPanel1 = new TableLayoutPanel();
            btnCancel = new Button();
            lblMissingTasksMsg = new Label();
            groupBox1 = new GroupBox();
            tableLayoutPanel2 = new TableLayoutPanel();
            rdoRemoveAllTasks = new RadioButton();
            rdoKeepAllTasks = new RadioButton();
            rdoKeepTasksWithProgress = new RadioButton();
            htmlDeletedTaskList = new HtmlEditorAdaptor();
            btnApplyChanges = new Button();
            theme = new ThemeExtender();
            tableLayoutPanel1.SuspendLayout();
            groupBox1.SuspendLayout();
            tableLayoutPanel2.SuspendLayout();
            ((ISupportInitialize)theme).BeginInit();
            SuspendLayout();
            //
            // tableLayoutPanel1
            //
            tableLayoutPanel1.AutoSize = true;
            tableLayoutPanel1.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            tableLayoutPanel1.ColumnCount = 2;
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel1.Controls.Add(btnCancel, 1, 3);
            tableLayoutPanel1.Controls.Add(lblMissingTasksMsg, 0, 0);
            tableLayoutPanel1.Controls.Add(groupBox1, 0, 1);
            tableLayoutPanel1.Controls.Add(htmlDeletedTaskList, 0, 2);
            tableLayoutPanel1.Controls.Add(btnApplyChanges, 0, 3);
            tableLayoutPanel1.Dock = DockStyle.Fill;
            tableLayoutPanel1.Location = new Point(0, 0);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            tableLayoutPanel1.RowCount = 4;
            tableLayoutPanel1.RowStyles.Add(new RowStyle());
            tableLayoutPanel1.RowStyles.Add(new RowStyle());
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanel1.RowStyles.Add(new RowStyle());
            tableLayoutPanel1.Size = new Size(800, 450);
            tableLayoutPanel1.TabIndex = 0;
            theme.SetThemeForeColor(tableLayoutPanel1, "text_normal");
            //
            // btnCancel
            //
            btnCancel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Location = new Point(722, 424);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(75, 23);
            btnCancel.TabIndex = 4;
            btnCancel.Text = "Cancel";
            theme.SetThemeForeColor(btnCancel, "text_normal");
            btnCancel.UseVisualStyleBackColor = true;
            //
            // lblMissingTasksMsg
            //
            lblMissingTasksMsg.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            lblMissingTasksMsg.AutoSize = true;
            tableLayoutPanel1.SetColumnSpan(lblMissingTasksMsg, 2);
            lblMissingTasksMsg.Location = new Point(3, 0);
            lblMissingTasksMsg.Name = "lblMissingTasksMsg";
            lblMissingTasksMsg.Padding = new Padding(0, 5, 0, 0);
            lblMissingTasksMsg.Size = new Size(794, 18);
            lblMissingTasksMsg.TabIndex = 0;
            lblMissingTasksMsg.Text = "#dontLocalize";
            lblMissingTasksMsg.TextAlign = ContentAlignment.MiddleLeft;
            theme.SetThemeForeColor(lblMissingTasksMsg, "text_normal");
            //
            // groupBox1
            //
            groupBox1.AutoSize = true;
            groupBox1.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            tableLayoutPanel1.SetColumnSpan(groupBox1, 2);
            groupBox1.Controls.Add(tableLayoutPanel2);
            groupBox1.Dock = DockStyle.Fill;
            groupBox1.Location = new Point(3, 21);
            groupBox1.Name = "groupBox1";
            groupBox1.Padding = new Padding(3, 0, 3, 3);
            groupBox1.Size = new Size(794, 85);
            groupBox1.TabIndex = 1;
            groupBox1.TabStop = false;
            //
            // tableLayoutPanel2
            //
            tableLayoutPanel2.AutoSize = true;
            tableLayoutPanel2.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            tableLayoutPanel2.ColumnCount = 1;
            tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanel2.Controls.Add(rdoRemoveAllTasks, 0, 2);
            tableLayoutPanel2.Controls.Add(rdoKeepAllTasks, 0, 1);
            tableLayoutPanel2.Controls.Add(rdoKeepTasksWithProgress, 0, 0);
            tableLayoutPanel2.Dock = DockStyle.Fill;
            tableLayoutPanel2.Location = new Point(3, 13);
            tableLayoutPanel2.Margin = new Padding(3, 0, 3, 3);
            tableLayoutPanel2.Name = "tableLayoutPanel2";
            tableLayoutPanel2.RowCount = 3;
            tableLayoutPanel2.RowStyles.Add(new RowStyle());
            tableLayoutPanel2.RowStyles.Add(new RowStyle());
            tableLayoutPanel2.RowStyles.Add(new RowStyle());
            tableLayoutPanel2.Size = new Size(788, 69);
            tableLayoutPanel2.TabIndex = 0;
            theme.SetThemeForeColor(tableLayoutPanel2, "text_normal");
            //
            // rdoRemoveAllTasks
            //
            rdoRemoveAllTasks.AutoSize = true;
            rdoRemoveAllTasks.Location = new Point(3, 49);
            rdoRemoveAllTasks.Name = "rdoRemoveAllTasks";
            rdoRemoveAllTasks.Size = new Size(92, 17);
            rdoRemoveAllTasks.TabIndex = 2;
            rdoRemoveAllTasks.TabStop = true;
            rdoRemoveAllTasks.Text = "#dontLocalize";
            theme.SetThemeForeColor(rdoRemoveAllTasks, "text_normal");
            rdoRemoveAllTasks.UseVisualStyleBackColor = true;
            rdoRemoveAllTasks.CheckedChanged += new EventHandler(RadioButtonCheckedChanged);
            //
            // rdoKeepAllTasks
            //
            rdoKeepAllTasks.AutoSize = true;
            rdoKeepAllTasks.Location = new Point(3, 26);
            rdoKeepAllTasks.Name = "rdoKeepAllTasks";
            rdoKeepAllTasks.Size = new Size(92, 17);
            rdoKeepAllTasks.TabIndex = 1;
            rdoKeepAllTasks.TabStop = true;
            rdoKeepAllTasks.Text = "#dontLocalize";
            theme.SetThemeForeColor(rdoKeepAllTasks, "text_normal");
            rdoKeepAllTasks.UseVisualStyleBackColor = true;
            rdoKeepAllTasks.CheckedChanged += new EventHandler(RadioButtonCheckedChanged);
            //
            // rdoKeepTasksWithProgress
            //
            rdoKeepTasksWithProgress.AutoSize = true;
            rdoKeepTasksWithProgress.Location = new Point(3, 3);
            rdoKeepTasksWithProgress.Name = "rdoKeepTasksWithProgress";
            rdoKeepTasksWithProgress.Size = new Size(92, 17);
            rdoKeepTasksWithProgress.TabIndex = 0;
            rdoKeepTasksWithProgress.TabStop = true;
            rdoKeepTasksWithProgress.Text = "#dontLocalize";
            theme.SetThemeForeColor(rdoKeepTasksWithProgress, "text_normal");
            rdoKeepTasksWithProgress.UseVisualStyleBackColor = true;
            rdoKeepTasksWithProgress.CheckedChanged += new EventHandler(RadioButtonCheckedChanged);
            //
            // htmlDeletedTaskList
            //
            htmlDeletedTaskList.AcceptsReturn = false;
            htmlDeletedTaskList.AcceptsTab = false;
            htmlDeletedTaskList.AlwaysCancelDefaultNavigation = false;
            htmlDeletedTaskList.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            htmlDeletedTaskList.AutoSize = true;
            htmlDeletedTaskList.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            htmlDeletedTaskList.BackColor = Color.White;
            htmlDeletedTaskList.ChangeCookie = 0u;
            tableLayoutPanel1.SetColumnSpan(htmlDeletedTaskList, 2);
            htmlDeletedTaskList.CurrentElement = null;
            htmlDeletedTaskList.DefaultPreamble = default(EncodingType);
            htmlDeletedTaskList.DocumentEncoding = default(EncodingType);
            htmlDeletedTaskList.IsActivationEnabled = true;
            htmlDeletedTaskList.IsActiveContentEnabled = true;
            htmlDeletedTaskList.IsAutoCompleteEnabled = false;
            htmlDeletedTaskList.IsContextMenuEnabled = false;
            htmlDeletedTaskList.IsDesignMode = false;
            htmlDeletedTaskList.IsDivOnEnter = false;
            htmlDeletedTaskList.IsScrollBarShown = true;
            htmlDeletedTaskList.Location = new Point(3, 112);
            htmlDeletedTaskList.MultiLineTextWraps = false;
            htmlDeletedTaskList.Name = "htmlDeletedTaskList";
            htmlDeletedTaskList.NeedsActivation = false;
            htmlDeletedTaskList.OpenLinksInNewWindow = false;
            htmlDeletedTaskList.OptionKeyPath = null;
            htmlDeletedTaskList.SelectionAlignment = HorizontalAlignment.Left;
            htmlDeletedTaskList.SelectionBackColor = Color.Empty;
            htmlDeletedTaskList.SelectionBullets = false;
            htmlDeletedTaskList.SelectionFont = null;
            htmlDeletedTaskList.SelectionForeColor = Color.Empty;
            htmlDeletedTaskList.SelectionNumbering = false;
            htmlDeletedTaskList.Size = new Size(794, 306);
            htmlDeletedTaskList.TabIndex = 2;
            htmlDeletedTaskList.WhiteSpacePreWrap = true;
            htmlDeletedTaskList.Zoom = 1D;
            htmlDeletedTaskList.HtmlEvent += new HtmlEventHandler(htmlDeletedTaskList_HtmlEvent);
            //
            // btnApplyChanges
            //
            btnApplyChanges.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right;
            btnApplyChanges.Location = new Point(641, 424);
            btnApplyChanges.Name = "btnApplyChanges";
            btnApplyChanges.Size = new Size(75, 23);
            btnApplyChanges.TabIndex = 3;
            btnApplyChanges.Text = "Update plan";
            theme.SetThemeForeColor(btnApplyChanges, "text_normal");
            btnApplyChanges.UseVisualStyleBackColor = true;
            btnApplyChanges.Click += new EventHandler(btnApplyChanges_Click);
            //
            // ConfirmRemovedTasksForm
            //
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = btnCancel;
            ClientSize = new Size(800, 450);
            Controls.Add(tableLayoutPanel1);
            MinimumSize = new Size(400, 300);
            Name = "ConfirmRemovedTasksForm";
            Text = "#dontLocalize";
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            groupBox1.ResumeLayout(false);
            groupBox1.PerformLayout();
            tableLayoutPanel2.ResumeLayout(false);
            tableLayoutPanel2.PerformLayout();
            ((ISupportInitialize)theme).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }

    internal class DeletionStatus
    {
        internal readonly List<DeletedStage> Stages = new List<DeletedStage>();

        internal int NbrDeletedTasks;
        internal int NbrTasksWithProgress;

        internal void SetCounts()
        {
            // Example: one stage with three deleted tasks (one with progress) and another with two
            // (none) gives 5 deleted and 1 with progress.
            NbrDeletedTasks = Stages.Sum(s => s.Tasks.Count);
            NbrTasksWithProgress = Stages.Sum(s => s.Tasks.Count(t => t.HasProgress));
        }
    }

    internal class DeletedStage
    {
        internal bool StageDeleted;
        internal bool HasDeletedTaskWithProgress;
        internal int StageNbr;
        internal Stage Stage;
        internal readonly List<DeletedTask> Tasks = new List<DeletedTask>();

        internal DeletedStage(Stage stage, int stageNbr, bool deleted)
        {
            Stage = stage;
            StageNbr = stageNbr;
            StageDeleted = deleted;
            // For a surviving stage the task list starts empty and FindDeletedTasks adds only the
            // missing tasks; a deleted stage takes all its tasks here.
            if (!deleted)
                return;
            Tasks.AddRange(stage.Tasks.Select(task => new DeletedTask(task)));
            HasDeletedTaskWithProgress = Tasks.Any(t => t.HasProgress);
        }
    }

    internal class DeletedTask
    {
        internal bool HasProgress;
        internal Task Task;

        internal DeletedTask(Task task)
        {
            Task = task;
            // A task counts as having progress if it has any status entry or any assignment.
            HasProgress = task.TaskStatus.Count > 0 || task.HasAssignments;
        }
    }
}
