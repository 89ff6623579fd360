/*
 * Builds an HTML settings page for the Tasks Table and edits a cloned copy of the given settings
 * while the user clicks in it. The page holds display-option radio buttons, a table of stages and
 * their tasks with toggle links, and OK and Cancel buttons. Clicks come back through the
 * overridden HTML handlers, which change DisplayOption or ExcludedTasks on the clone. They then
 * restyle the affected stage and task elements by swapping their CSS class and recheck whether OK
 * may be enabled. The caller reads the result from Settings after the dialog closes.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using NetLoc;
using Paratext.Data;
using Paratext.Data.Themes;
using Paratext.Data.ProjectProgress;
using PtxUtils;

namespace Paratext.ProjectProgress
{
	/// ----------------------------------------------------------------------------------------
	/// <summary>
	/// Form to allow settable ways to show Tasks Table
	/// </summary>
	/// ----------------------------------------------------------------------------------------
	public class TasksChartSettingsForm : quavitra.HtmlForm
	{
		private static readonly string formTitleStr =
			Localizer.Str("TasksChartSettingsForm_1", "Tasks Table Settings - {0}");
		private static readonly string radioButtonsHdr =
			Localizer.Str("TasksChartSettingsForm_2", "Checkboxes to show per task:");
		private static readonly string byBookStr =
			Localizer.Str("TasksChartSettingsForm_3", "One checkbox per book");
		private static readonly string asDefinedStr =
			Localizer.Str("TasksChartSettingsForm_4", "As defined in Project Plan (recommended)");
		private static readonly string tasksTableHdr =
			Localizer.Str("TasksChartSettingsForm_5", "Show Tasks:");
		private static readonly string stageStr =
			Localizer.Str("TasksChartSettingsForm_6", "Stage");
		private static readonly string allTasksStr =
			Localizer.Str("TasksChartSettingsForm_7", "All Tasks");
		private static readonly string noTasksStr =
			Localizer.Str("TasksChartSettingsForm_8", "None");
		private static readonly string okStr =
			Localizer.Str("TasksChartSettingsForm_9", "OK");
		private static readonly string cancelStr =
			Localizer.Str("TasksChartSettingsForm_10", "Cancel");

		private readonly TasksChartSettings settings;
		private readonly ProjectProgressInfo progress;

		/// <summary>
		/// Create the form
		/// </summary>
		///
		public TasksChartSettingsForm(ScrText scrText, TasksChartSettings currentSettings) : base(CreateHtml(scrText, currentSettings))
		{
			// Working on a clone means clicks never touch currentSettings, since Clone copies
			// ExcludedTasks into a new list. The HTML was already built from currentSettings in
			// the base call, which still matches the clone's values at this point.
			settings = (TasksChartSettings)currentSettings.Clone();
			progress = scrText.Progress;
			InitializeComponent();
			// This must come after InitializeComponent, which sets placeholder text.
			Text = string.Format(formTitleStr, scrText.Name);
			MinimumSize = new Size(400, 500);
		}

		/// <summary>
		/// Holds every edit whether OK or Cancel was pressed; DialogResult tells which.
		/// </summary>
		public TasksChartSettings Settings { get { return settings; } }

		#region HTML Helpers
		/// <summary>
		/// The ids match the input ids written by RadioButtons; other ids are ignored.
		/// </summary>
		protected override void OnHtmlRadioButtonClick(string id)
		{
			switch (id)
			{
				case "byBook":
					settings.DisplayOption = TaskDisplayOption.ByBook;
					break;
				case "asDefined":
					settings.DisplayOption = TaskDisplayOption.AsDefined;
					break;
			}
		}

		protected override void OnHtmlButtonClick(string id)
		{
			switch (id)
			{
				// "All Tasks" includes every task, so newExcluded is false; "None" excludes every
				// task.
				case "selectAllTasks":
					SetAllTasks(false);
					break;
				case "selectNoTasks":
					SetAllTasks(true);
					break;
				case "okButton":
					DialogResult = DialogResult.OK;
					Close();
					break;
				case "cancelButton":
					DialogResult = DialogResult.Cancel;
					Close();
					break;
			}
		}

		protected override void OnHtmlLinkClicked(string href)
		{
			// Links are written as "toggleStage_{id}" or "toggleTask_{id}". The id is the text
			// between the first and second underscore. EndsWith lets the keyword match even with
			// text ahead of it in the href.
			var parts = href.Split('_');
			var type = parts[0];

			if (type.EndsWith("toggleStage"))
			{
				var id = parts[1];
				var stage = progress.GetStage(id);
				// A fully included stage has all its tasks excluded by the click; a partial or
				// empty stage has all its tasks included. For example, with 2 of 3 tasks checked,
				// the click checks all 3.
				bool newExcluded = TasksChartControl.GetStageStatus(stage, settings) == TasksChartControl.CompletionStatus.All;
				foreach (var task in stage.Tasks)
					SetTaskState(task.Id, newExcluded);
				SetStageState(stage);
			}
			else if (type.EndsWith("toggleTask"))
			{
				var id = parts[1];
				SetTaskState(id, !settings.ExcludedTasks.Contains(id));
				// A single task change can move its stage between all, partial and none, so the
				// stage class is recomputed.
				SetStageState(progress.GetStageFromTaskId(id));
			}
		}

		/// <summary>
		/// Only tasks whose state differs are touched, and a stage's class is rewritten only if one
		/// of its tasks changed.
		/// </summary>
		private void SetAllTasks(bool newExcluded)
		{
			foreach (var stage in progress.Stages)
			{
				bool modifiedStage = false;
				foreach (var task in stage.Tasks)
				{
					bool taskIsExcluded = settings.ExcludedTasks.Contains(task.Id);
					if (newExcluded != taskIsExcluded)
					{
						SetTaskState(task.Id, newExcluded);
						modifiedStage = true;
					}
				}
				if(modifiedStage)
					SetStageState(stage);
			}

			UpdateOkButton();
		}

		private void SetStageState(Stage stage)
		{
			// The stage's anchor element carries the stage id as its HTML id, as written in
			// SettingsTable.
			var e = ElementFromId(stage.Id);
			e.SetAttribute("class", GetStageClass(stage, settings), 0);
			UpdateOkButton();
		}

		private void SetTaskState(string taskId, bool newExcluded)
		{
			// Adding only when absent keeps ExcludedTasks free of duplicates, so a single Remove
			// fully includes the task again. The OK button is rechecked even when nothing changed.
			bool taskIsExcluded = settings.ExcludedTasks.Contains(taskId);
			if (taskIsExcluded != newExcluded)
			{
				if (newExcluded)
				{
					settings.ExcludedTasks.Add(taskId);
				}
				else
				{
					settings.ExcludedTasks.Remove(taskId);
				}
				var e = ElementFromId(taskId);
				e.SetAttribute("class", GetTaskClass(taskId, settings), 0);
			}
			UpdateOkButton();
		}

		private static string CreateHtml(ScrText scrText, TasksChartSettings settings)
		{
			var html = new System.Text.StringBuilder();
			html.Append("<html><style>");
			html.Append(GetCss());
			html.Append("</style><body>");
			html.Append(RadioButtons(settings));
			html.Append(SettingsTable(scrText, settings));
			html.Append(FormButtons());
			html.Append("</body></html>");
			return html.ToString();
		}

		private static string SettingsTable(ScrText scrText, TasksChartSettings settings)
		{
			var st = new System.Text.StringBuilder();
			st.Append("<fieldset>");
			st.AppendFormat("<legend>{0}</legend>", tasksTableHdr);
			st.Append("<div class=taskList><table>");

			var progress = scrText.Progress;
			for (int i = 0; i < progress.StageCount; i++)
			{
				var stage = progress.GetStage(i);
				// Each stage row's anchor uses the stage id as both element id and link target.
				// Stages are numbered from 1, so index 0 shows as "Stage 1". Task rows start with
				// an empty cell so they sit indented under their stage.
				st.AppendFormat("<tr><td><a class={0} id={1} href=toggleStage_{1}>&#160</a></td>" +
								"<td class=stageName colspan=2>{2} {3}: {4}</td></tr>",
					GetStageClass(stage, settings), stage.Id,
					stageStr, i + 1, stage.BestName);
				foreach (var task in stage.Tasks)
				{
					st.AppendFormat("<tr><td></td><td><a class={0} id={1} href=toggleTask_{1}>&#160</a>" +
									"<td class=taskName>{2}</td></tr>",
						GetTaskClass(task.Id, settings), task.Id, task.BestName);
				}
			}
			st.Append("</table></div>"); // end table and table <div>
			st.Append("<div>");
			st.AppendFormat("<button id=selectAllTasks type=button>{0}</button>", allTasksStr);
			st.AppendFormat("<button id=selectNoTasks type=button>{0}</button>", noTasksStr);
			st.Append("</div></fieldset>");  // surrounding div for buttons & surrounding fieldset
			return st.ToString();
		}

		private static string GetTaskClass(string taskId, TasksChartSettings settings)
		{
			// Checked means the task is not in ExcludedTasks.
			return !settings.ExcludedTasks.Contains(taskId) ? "taskChecked" : "taskUnchecked";
		}

		private static string GetStageClass(Stage stage, TasksChartSettings settings)
		{
			// Any status other than All or Partial is shown as none checked.
			switch (TasksChartControl.GetStageStatus(stage, settings))
			{
				case TasksChartControl.CompletionStatus.All:	return "stageAllChecked";
				case TasksChartControl.CompletionStatus.Partial:	return "stageSomeChecked";
			}
			return "stageNoneChecked";
		}

		private void UpdateOkButton()
		{
			// OK is enabled as soon as one task in any stage is not excluded. With every task
			// excluded, or with no stages, it stays disabled.
			bool okEnabled = false;
			foreach (var stage in progress.Stages)
			{
				okEnabled = stage.Tasks.Any(t => !settings.ExcludedTasks.Contains(t.Id));
				if (okEnabled)
					break;
			}

			if (okEnabled)
			{
				EnableHtmlControl("okButton");
			}
			else
			{
				DisableHtmlControl("okButton");
			}
		}

		private static string RadioButtons(TasksChartSettings settings)
		{
			// If DisplayOption is neither value, no radio button starts checked.
			var byBookChecked = settings.DisplayOption == TaskDisplayOption.ByBook ? " checked" : "";
			var byAsDefinedChecked = settings.DisplayOption == TaskDisplayOption.AsDefined ? " checked" : "";
			return string.Format("<form action=\'\'><fieldset><legend>{0}</legend>" +
								 "<input id=byBook type=radio name=displayOption value=byBook{1}> {2}<br>" +
								 "<input id=asDefined type=radio name=displayOption value=asDefined{3}> {4}<br>" +
								 "</fieldset></form>", radioButtonsHdr,
								byBookChecked, byBookStr, byAsDefinedChecked, asDefinedStr);
		}

		private static string FormButtons()
		{
			var st = new System.Text.StringBuilder();
			st.Append("<div class=formButtons>");
			st.AppendFormat("<button id=okButton type=button>{0}</button>", okStr);
			st.AppendFormat("<button id=cancelButton type=button>{0}</button>", cancelStr);
			st.Append("</div>");
			return st.ToString();
		}

		private static string GetCss()
		{
			// The stylesheet is an embedded resource found by the form type's namespace. Its theme
			// tokens are replaced so colors follow the current theme.
			var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(
				typeof(TasksChartSettingsForm), "TasksChartSettings.css");
			var css = new StreamReader(stream).ReadToEnd();
			return Theme.Current.ReplaceTokens(css, true);
		}
		#endregion HTML Helpers

		#region Windows Form Designer generated code

		/// <summary>
		///  Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		///  Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Only managed components are released here, and only on an explicit Dispose.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		///  Required method for Designer support - do not modify
		///  the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Text = "#Replace at runtime (do not localize)";
		}

		#endregion
	}
}
