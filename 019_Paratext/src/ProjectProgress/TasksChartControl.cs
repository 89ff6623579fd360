/*
 * Renders a project's planned stages, tasks and checks as an HTML table with one column group per
 * selected book, and turns clicks on links in that HTML into progress edits. LoadData prepares
 * per-book progress objects in parallel, Setup derives the selected passages and header from the
 * book selection, and BuildRows flattens the stages into rowInfos, which the virtual list renders
 * one row at a time through GetHtml. Each link's href carries a command and its arguments joined
 * by underscores. listControl_BeforeNavigate cancels the navigation, decodes the command and
 * applies task, assignment or postponement changes inside watchers so they reach the undo stack.
 * Afterwards only the affected cells are patched in the live document, or every row is rebuilt.
 * Printing reuses the same row HTML, split into sets of books that fit the page width.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Adaptor;
using quavitra;
using Paratext.Base;
using Paratext.Data;
using Paratext.Data.Filters;
using Paratext.Data.ProjectComments;
using Paratext.Data.ProjectComments.Filters;
using Paratext.Data.ProjectProgress;
using Paratext.Data.Themes;
using Paratext.Data.Users;
using Paratext.FormattedEditor;
using Paratext.Permissions;
using Paratext.Properties;
using SIL.Scripture;
using PtxUtils;
using PtxUtils.Extensions;
using PtxUtils.Progress;
using PtxUtils.UndoRedo;
using NetLoc;

namespace Paratext.ProjectProgress
{
	public class TasksChartControl : ProgressUserControl
	{
		/// <summary>
		/// CSS class names for the completion boxes. They are used when rendering rows and again
		/// when patching the class attribute of an existing element in place, so both uses must
		/// stay in step.
		/// </summary>
		private const string kUnfinishedChapter = "unfinishedChapter";
		private const string kFinishedChapter = "finishedChapter";
		private const string kFinishedBook = "finishedBook";
		private const string kUnfinishedBook = "unfinishedBook";
		private const string kPartialBook = "partialBook";

		private static readonly string loadMessageStr = Localizer.Str("TasksChartControl_1", "Loading results for {0}");
		private static readonly string stageStr = Localizer.Str("TasksChartControl_2", "Stage");
		private static readonly string completeChapterStr = Localizer.Str("TasksChartControl_3", "mark chapter complete: {0} {1}");
		private static readonly string clearChapterStr = Localizer.Str("TasksChartControl_4", "clear chapter progress: {0} {1}");
		private static readonly string completeBookStr = Localizer.Str("TasksChartControl_5", "mark book complete: {0}");
		private static readonly string clearBookStr = Localizer.Str("TasksChartControl_6", "clear book progress: {0}");
		private static readonly string removeTaskFromDisplayStr = Localizer.Str("TasksChartControl_8", "remove task from display");
		private static readonly string updateSettingsStr = Localizer.Str("TasksChartControl_9", "update settings");
		private static readonly string closeTaskTooltipStr = Localizer.Str("TasksChartControl_11", "Hide row for task");
		private static readonly string projectFooterStr = Localizer.Str("TasksChartControl_12", "Project: {0}");
		private static readonly string tasksChartStr = Localizer.Str("TasksChartControl_13", "Tasks Table");
		private static readonly string printDateStr = Localizer.Str("TasksChartControl_14", "Printed: {0}");
		/// <summary>
		/// Pixel widths for a book's column group. They are combined in BookTableWidth and also
		/// drive the print page splitting in CalculateBooksPerSet.
		/// </summary>
		private const int minBookTableWidth = 120;
		private const int standardBookTableColumnWidth = 55;
		private const int threeDigitChapterBookTableColumnWidth = 65;

		private readonly ScrText scrText;
		/// <summary>
		/// Created by the overridable CreateListControl, so other members check it for null before
		/// use.
		/// </summary>
		private HtmlVirtualListControl listControl;
		private readonly ReadOnlyProjectProgressInfo progress;
		private readonly TaskAndCheckProgressManager manager;
		/// <summary>
		/// Holds both progress edits (through StagesChangeWatcher) and display-setting edits
		/// (through TasksChartSettingsChangeWatcher). Setup clears it when the chart's columns
		/// change on the UI thread.
		/// </summary>
		private readonly UndoRedoStack undoRedoStack = new UndoRedoStack();
		/// <summary>
		/// When true, the next Setup rebuilds the selected passages and header even if the book
		/// selection is unchanged.
		/// </summary>
		private bool forceReloadOnSetup;
		private SelectedBooks lastSelectedBooks;
		/// <summary>
		/// Row index i here is list item i. One extra trailing item beyond the end renders as a
		/// filler row.
		/// </summary>
		private readonly List<RowInfo> rowInfos = new List<RowInfo>();
		/// <summary>
		/// Task id mapped to the largest number of user assignments that task has in any selected
		/// book. GetAssignedUsers uses it to pad shorter assignment lists so a row's book cells
		/// line up.
		/// </summary>
		private readonly Dictionary<string, int> nbrAssignmentsForTask = new Dictionary<string, int>();
		/// <summary>
		/// Persisted between sessions through the application settings in RestoreSettings and
		/// SaveChanges.
		/// </summary>
		protected TasksChartSettings settings;
		private IContainer components;

		private TasksChartControl()
		{
			InitializeComponent();

			ParatextLocalizer.Ctrl(this);
		}

		/// <summary>
		/// The private constructor runs first to set up the designer components and localization.
		/// The list control is then created before settings are restored, because the CSS and
		/// JavaScript it loads do not depend on settings.
		/// </summary>
		public TasksChartControl(ScrText scrText, ReadOnlyProjectProgressInfo progress) : this()
		{
			this.scrText = scrText;
			this.progress = progress;
			manager = TaskAndCheckProgressManager.Get(scrText);

			CreateListControl();

			RestoreSettings();

			// Forces the first Setup to build SelectedPassages and the header, so it does not
			// compare against an unset lastSelectedBooks.
			forceReloadOnSetup = true;

			// A subclass may override CreateListControl without creating a control, so zoom and
			// edit handlers are attached only when one exists.
			if (listControl != null)
			{
				HtmlZoomHelper.Setup(listControl.HtmlEditor);
				InitializeEditHandlers(listControl.HtmlEditor);
			}
		}

		public override Control ParentControl
		{
			get { return listControl; }
		}

		public override string LoadMessage
		{
			get { return string.Format(loadMessageStr, scrText.Name); }
		}

		public override bool SupportsPrinting
		{
			get { return true; }
		}

		public override bool SupportsSettings
		{
			get { return true; }
		}

		public override UndoRedoStack UndoRedoStack
		{
			get { return undoRedoStack; }
		}

		public override void LoadData()
		{
			// The progress range is the passage count plus one. Each book loaded in parallel adds
			// one increment.
			using (var p = PtxUtils.Progress.Progress.Mgr.StartTask(0, settings.SelectedPassages.Count + 1,
				Localizer.Str("TasksChartControl_15", "Loading...")))
			{
				// Creates or fetches the per-book progress object for every book with a selection,
				// so later rendering calls to manager.GetOrCreate find it already built.
				ProgressUtils.RunInParallel(settings.SelectedPassages.BooksWithSelection, bookNum =>
				{
					manager.GetOrCreate(bookNum);
					// Incr is called from several worker threads, so the shared progress object is
					// locked around it.
					lock (p)
						p.Incr();
				});
				// Runs after all books are loaded because it reads assignments for every selected
				// book.
				CalculateAssignmentsPerTask();
			}
		}

		public override void LayoutView()
		{
			BuildRows();
		}

		public override void Print(string printTitle)
		{
			// The print HTML is one table per page-width book set. The screen CSS, the print CSS
			// and the print paging CSS are layered, and the print theme's tokens are applied to
			// the first two.
			using (var form = new HtmlReportForm(false))
			{
				form.PerformAutoPrint = false;
				form.Text = tasksChartStr;
				// Matches the 800-pixel budget that CalculateBooksPerSet uses to split books
				// across pages.
				form.Width = 800;
				form.Setup(GetPrintHtml(printTitle), Theme.CurrentPrint.ReplaceTokens(GetOriginalCss() + GetPrintCss()), GetPrintPagingCss());
				form.ShowDialog();
			}
		}

		public override void UpdateSettings()
		{
			using (var settingsForm = new TasksChartSettingsForm(scrText, settings))
			{
				if (settingsForm.ShowDialog(this) == DialogResult.OK)
				{
					// The watcher records the settings before CopyFrom runs, so the change can be
					// undone through TasksChartSettingsChange.
					using (new TasksChartSettingsChangeWatcher(this, updateSettingsStr))
						settings.CopyFrom(settingsForm.Settings);

					// Rows depend on the excluded tasks and the display option, so the whole table
					// is rebuilt after settings change.
					BuildRows();
				}
			}
		}

		public override void Setup(SelectedBooks newSelectedBooks, IViewSettings viewSettings = null)
		{
			if (forceReloadOnSetup || !lastSelectedBooks.Equals(newSelectedBooks))
			{
				// Note that there's no need to clear the undo stack if we are on a background thread, because
				// this code is only reachable via LoadData, TranslationPrioritiesChanged, or HandleNothingToDisplay.

				// Preserving the undo stack when selected passages change because the varying chapter numbers might still
				// be important to the user. If that's proved not to be the case, we should be more predictable if we clear
				// the undo stack here.
				if (ProgressUtils.OnMainUiThread)
					undoRedoStack.Clear();	// Clear undo/redo history since the columns in the chart have changed.
				// With translation priorities, passages come from the priority ids resolved
				// against this project. Otherwise they are the whole viewed books.
				settings.SelectedPassages = newSelectedBooks.UsesTranslationPriority
					? new SelectedPassages(newSelectedBooks.PriorityList.Select(p => p.Id).ToList(), scrText)
					: new SelectedPassages(newSelectedBooks.GetViewedBooks());

				if (listControl != null)
				{
					// The header and the shared user dropdown depend only on the passages, so they
					// are regenerated here and not for each row.
					listControl.HeaderHtml = CreateHeader(settings.SelectedPassages.CombinedPassages);
					listControl.FollowHtml = CreateAssignTaskDropdown();
				}
				lastSelectedBooks = newSelectedBooks;
				forceReloadOnSetup = false;
			}
			
			// Runs on every Setup, even when nothing changed, so the padding counts follow
			// assignment changes made elsewhere.
			CalculateAssignmentsPerTask();
		}

		/// <summary>
		/// The priorities behind an unchanged SelectedBooks may differ, so the next Setup is forced
		/// to rebuild the passages.
		/// </summary>
		public override void TranslationPrioritiesChanged() => forceReloadOnSetup = true;
		public override bool HandleNothingToDisplay() => false;

		public override void SaveChanges()
		{
			Settings.Default.TasksChartSettings = settings;
			Settings.Default.SafeSave();
		}

		protected virtual void CreateListControl()
		{
			// Every link in the rendered HTML is routed to listControl_BeforeNavigate as a command
			// instead of being followed. Rows are produced on demand by listControl_RenderItem.
			listControl = new HtmlVirtualListControl(new FirefoxHtmlEditorOptions()
			{
				WhiteSpacePreWrap = false
			});
			Controls.Add(listControl);
			listControl.ForceArrowCursor = false;
			listControl.AllowMouseInteraction = true;
			listControl.SelectionMode = SelectionMode.None;
			listControl.Dock = DockStyle.Fill;
			listControl.AutoScroll = true;
			listControl.RenderItem += listControl_RenderItem;
			listControl.HtmlEditor.BeforeNavigate += listControl_BeforeNavigate;
			// Theme tokens in the combined CSS are replaced with values from the current theme
			// before the CSS reaches the list.
			listControl.Css = Theme.Current.ReplaceTokens(GetOriginalCss());
			listControl.JavaScript = GetJavaScript();
		}

		/// <summary>
		/// Virtual so a subclass can supply a different user name for the availability and
		/// permission checks.
		/// </summary>
		protected virtual string GetUserName()
		{
			return scrText.User.Name;
		}

		private void RestoreSettings()
		{
			// Falls back to default settings when none have been saved yet.
			settings = Settings.Default.TasksChartSettings ?? new TasksChartSettings();
		}

		internal enum CompletionStatus
		{
			All,
			Partial,
			None
		}

		/// <summary>
		/// Counts how many of the stage's tasks the user has hidden. For example, 1 of 3 hidden
		/// gives Partial, 3 of 3 gives None, and a stage with no tasks gives All. BuildRows hides a
		/// stage only when the result is None.
		/// </summary>
		internal static CompletionStatus GetStageStatus(Stage stage, TasksChartSettings settings)
		{
			int nbrExcluded = stage.Tasks.Count(t => settings.ExcludedTasks.Contains(t.Id));
			if (nbrExcluded == 0)
				return CompletionStatus.All;
			return nbrExcluded == stage.Tasks.Count ? CompletionStatus.None : CompletionStatus.Partial;
		}

		private string CreateHeader(IEnumerable<BookPriority> bookPortions, bool forPrinting = false)
		{
			// When any book is only partly selected, every book header shows its chapter range so
			// full and partial books can be told apart.
			var hasPartial = bookPortions.Any(bp => !bp.AllChaptersSelected);
			var sb = new StringBuilder();
			sb.Append(@"<td class=nameColumn>");
			// With priorities, the name column header shows a summary, and a tooltip lists each
			// priority's books and chapters.
			if (settings.SelectedPassages.HasTranslationPriorities)
				sb.AppendFormat("<span title='{0}'>{1}</span>", CreatePriorityTooltip(), settings.SelectedPassages.Summary());
			sb.Append("</td>");

			foreach (var bookPortion in bookPortions)
			{
				int nbrColumns;
				int nbrRows;
				string bookName = scrText.BookNames.GetShortName(bookPortion.BookNum);
				// The column count decides the header width, so it matches the width of the book
				// tables rendered beneath it in GetHtml.
				BookTableSize(bookPortion, out nbrColumns, out nbrRows);
				sb.AppendFormat(
					"<td class='bookName book_{1}' width={0}px><span>{1}{2}{4}</span>{3}</td> ",
					BookTableWidth(nbrColumns),
					Canon.BookNumberToId(bookPortion.BookNum),
					string.IsNullOrEmpty(bookName) ? "" : " - " + bookName,
					!progress.IsReadOnly ? GetAssignAllDropdown(bookPortion.BookNum) : "",
					GetChapterRange(bookPortion, hasPartial));
			}

			// A filler cell takes the remaining width so the book columns keep their fixed pixel
			// widths.
			sb.Append(@"<td class=filler width=100%></td>");

			return sb.ToString();
		}

		/// <summary>
		/// Returns an empty string when every book is fully selected. Otherwise a fully selected
		/// book shows "(1-N)", or "(1)" when N is 1, and a partial book shows its selected chapters
		/// followed by an asterisk, with a tooltip naming N. N comes from
		/// GetLastChapterEditableByAnyUser.
		/// </summary>
		private string GetChapterRange(BookPriority bookPortion, bool hasPartial)
		{
			var lastChapter = scrText.GetLastChapterEditableByAnyUser(bookPortion.BookNum);
			if (bookPortion.AllChaptersSelected)
			{
				if (!hasPartial)
					return "";
				return lastChapter == 1 ? "<br>(1)" : $"<br><span class='chapterRange'>(1-{lastChapter})</span>";
			}
			var title = Localizer.Str("TasksChartControl_16", "Priority does not include all {0} chapters in this book");
			title = string.Format(title, lastChapter);
			return $"<br><span class='chapterRange' title='{title}'>({bookPortion.SelectedChapters})*</span>";
		}

		/// <summary>
		/// Builds the cells of one row. The row kind is chosen from RowInfo: no stage means nothing
		/// is planned, a stage without a task or check is a stage heading, and otherwise the row is
		/// a task row or a check row. Unrecognized checks produce no cells.
		/// </summary>
		private string GetHtml(RowInfo row, IEnumerable<BookPriority> bookPortions, bool forPrinting = false)
		{
			var text = new StringBuilder();
			if (row.Stage == null)
			{
				// A single selected book gets a specific not-in-plan message. Several books get
				// one general message.
				if (settings.SelectedPassages.Count == 1)
					text.Append(ProgressViewsForm.BookNotInPlanMessage(settings.SelectedPassages.BooksWithSelection.First(), false, true));
				else
					text.AppendFormat("<td>{0}</td>", Localizer.Str("TasksChartControl_17", "None of the selected books are in the project plan."));
			}
			else
			{
				if (row.Task == null && row.Check == null)
				{
					// GetStageIndex is zero-based, so 1 is added to number stages from 1.
					var stageNbr = progress.GetStageIndex(row.Stage) + 1;
					text.AppendFormat("<td class=nameColumn><div class=stageName>{0} {1} - {2}</div></td>",
						stageStr, stageNbr, row.Stage.BestName);
					foreach (var bookPortion in bookPortions)
					{
						int nbrColumns;
						int nbrRows;
						BookTableSize(bookPortion, out nbrColumns, out nbrRows);
						// Stage headings offer a per-book "assign stage" dropdown except when
						// read-only or printing. The underscore separator matches how
						// listControl_BeforeNavigate splits hrefs.
						string assignStageDropDown = progress.IsReadOnly || forPrinting ?
							"" : ProjectProgressAssignmentUtils.GetAssignStagesDropdown(row.Stage.Id.ToSafeId(), bookPortion.BookNum, scrText, '_');
						text.AppendFormat(
							"<td class=book_{0} width={1}px>{2}</td>",
							Canon.BookNumberToId(bookPortion.BookNum),
							BookTableWidth(nbrColumns), assignStageDropDown);
					}
					text.Append(@"<td class=filler width=100%></td>");
				}
				else if (row.Task != null)
				{
					// The close link's href ends in -1 as a placeholder book number, because the
					// excludeTask command ignores the book and only needs the task id.
					var closeLinktext = forPrinting ? "" : $"<a class=closeLink href=excludeTask_{row.Task.Id.ToSafeId()}_-1 title='{closeTaskTooltipStr}'>&#160;</a>";
					text.AppendFormat("<td class='nameColumn {0}'><span>{1}</span>{2}{3}</td>",
						row.Task.Id.ToSafeId(), row.Task.BestName, closeLinktext,
						GetAssignTaskDropdown(Localizer.Str("TasksChartControl_18", "Assign task"), row.Task, forPrinting));
					foreach (var bookPortion in bookPortions)
					{
						// The id table_{task}_{book} lets UpdateFollowingTasks and UpdateAllBooks
						// find this cell and replace its contents after an edit.
						text.AppendFormat(
							"<td id=table_{0}_{1} class='bookTable book_{2}'>{3}</td>",
							row.Task.Id.ToSafeId(), bookPortion.BookNum,
							Canon.BookNumberToId(bookPortion.BookNum), GetBookTable(row, bookPortion, forPrinting));
					}
				}
				else if (row.Check != null && !row.Check.IsUnrecognized)
				{
					string checkName = row.Check.Type == TaskType.NotesAssignedToMeCheck ? Localizer.Str("TasksChartControl_19", "Project Notes (team assignments)") :
					row.Check.GetDescription(scrText);
					// A postponed check row shows which stage it came from, numbered from 1, found
					// through the stage that owns the check's id.
					string postponedText = row.IsPostponed ? $"<br>{Localizer.Str("TasksChartControl_20", "Postponed from Stage")} {progress.GetStageIndex(progress.GetStageFromTaskId(row.Check.Id)) + 1}" : "";
					text.AppendFormat("<td class='nameColumn {0}'><span>{1}{2}</span>{3}</td>",
						row.Check.Id.ToSafeId(), checkName, postponedText,
						GetAssignTaskDropdown(Localizer.Str("TasksChartControl_21", "Assign check"), row.Check, forPrinting));
					foreach (var bookPortion in bookPortions)
					{
						// Only postponed check rows get an id, so UpdateFollowingTasks can refresh
						// those cells. Regular check cells have no id and are left as they are.
						string id = row.IsPostponed ? $"id=table_{row.Check.Id.ToSafeId()}_{bookPortion.BookNum}" : "";
						text.AppendFormat("<td {0} class='bookTable book_{1}'>{2}</td>",
							id, Canon.BookNumberToId(bookPortion.BookNum),
							GetCheckTable(row.Stage, row.Check, bookPortion));
					}
				}
			}
			return text.ToString();
		}

		/// <summary>
		/// Builds a check's cell for one book: the assigned or responsible users, then either a
		/// "Postponed to" note, a link to the remaining issues, or a no-issues marker, and finally
		/// a postpone or undo-postpone link for users who may edit progress.
		/// </summary>
		internal string GetCheckTable(Stage rowStage, Check check, BookPriority bookPortion)
		{
			var text = new StringBuilder();

			TaskAndCheckProgress tcp = manager.GetOrCreate(bookPortion.BookNum);
			int nbrIssues = tcp.GetNumberOfIssuesForTask(check, portion: bookPortion);
			var statusMessage = tcp.GetStatusMessage(check, nbrIssues);
			var hasPerm = scrText.Permissions.CanEdit(PermissionType.Progress) && !progress.IsReadOnly;
			var isPostponed = check.PostponedBooks.ContainsKey(bookPortion.BookNum);
			// True when the whole row stage has no outstanding issues for this book. Postponing is
			// then not offered.
			bool noIssuesInStage = tcp.GetNumberOfIssuesInStage(rowStage.Id) == 0;
			var tooltip = isPostponed ? Localizer.Str("TasksChartControl_22", "Undo postpone") :
				Localizer.Str("TasksChartControl_23", "Postpone check");
			
			// compare by the Ids.
			var destinationStage = progress.GetStageFromTaskId(check.Id);

			// If this check has been postponed for this book, retrieve the new destination stage.
			Stage stage;
			// stage is the stage the check was postponed to for this book, or the row's own stage
			// when it was not postponed.
			stage = check.PostponedBooks.TryGetValue(bookPortion.BookNum, out PostponedBook postponedBook) ? progress.GetStage(postponedBook.StageId) : rowStage;

			var stageIndex = progress.GetStageIndex(rowStage);

			// Runs of whitespace in the reason are collapsed to single spaces and the result is
			// HTML-escaped before it goes into a title attribute.
			var postponedReason = isPostponed && check.PostponedBooks[bookPortion.BookNum].Reason != null ?
					StringUtils.EscapeHtml(Regex.Replace(check.PostponedBooks[bookPortion.BookNum].Reason, @"\s+", " ").Trim()) : "";
			var title = isPostponed && !string.IsNullOrEmpty(postponedReason) ? $"title='{Localizer.Str("TasksChartControl_24", "Reason for postponing:")}\n{postponedReason}'" : "";

			string assignedUsersHtml;
			
			// Only one destination stage can exist per book.
			if (isPostponed && rowStage.Id == destinationStage.Id)
				assignedUsersHtml = "";
			else if (check.Type.UsersAssignedInData())
				assignedUsersHtml = GetUsersWithIssues(check, bookPortion);
			else if (check.Type.UsersAssignedByPermission())
			{
				// The link's command is assignPerm with a book of -1. listControl_BeforeNavigate
				// opens the permissions dialog for it and ignores the book.
				assignedUsersHtml = ProjectProgressAssignmentUtils.GetUsersWithPermission(scrText, check, true,
					"assignPerm_" + check.Id.ToSafeId() + "_-1");
				assignedUsersHtml = "<div class=assignment>" + assignedUsersHtml + "</div>";
			}
			else
				assignedUsersHtml = GetAssignedUsers(check, bookPortion);

			text.Append(assignedUsersHtml);

			// In the check's own stage, a check postponed for this book shows where it went,
			// numbered from 1, instead of its issue count.
			if (isPostponed && rowStage.Id == destinationStage.Id)
			{
				text.AppendFormat("<div class=postponedCheckMsg {0}>{1} {2} - {3}</div>", title, Localizer.Str("TasksChartControl_25", "Postponed to\nStage").Replace("\n", "<br>"),
					progress.GetStageIndex(stage) + 1, stage.BestName);
			}
			else if (nbrIssues > 0)
			{
				text.AppendFormat("<a href='check_{0}_{1}'{3}>{2}</a>", check.Id.ToSafeId(),
					bookPortion.BookNum, statusMessage,
					nbrIssues == 0 ? " aria-disabled='true'" : "");
			}
			else
				text.AppendFormat("<span class=noIssues>&#160;</span><span>{0}</span>", statusMessage);

			if (hasPerm)
			{
				// Postponing needs outstanding issues in this check and stage, and a later stage
				// to move to, so the last stage never offers it. Undoing needs a postponed check
				// that the progress object allows to undo. The href carries the row stage's
				// zero-based index, which the postpone branch passes to PostponeForm.
				if (!isPostponed && nbrIssues > 0 && !noIssuesInStage
					&& stageIndex != progress.StageCount - 1
					|| isPostponed && tcp.CanUndoPostpone(check))
				{
					text.AppendFormat("<a title='{0}' href='{1}_{2}_{3}_{4}'>&#160;</a>",
					tooltip, isPostponed ? "undoPostpone" : "postpone", check.Id.ToSafeId(), bookPortion.BookNum, stageIndex);
				}
			}

			return text.ToString();
		}

		/// <summary>
		/// Chapter-level tasks get a grid with one box per chapter unless the display option is
		/// AsDefined. Every other case gets a single box for the whole book.
		/// </summary>
		internal string GetBookTable(RowInfo rowInfo, BookPriority bookPortion, bool forPrinting = false)
		{
			TaskAndCheckProgress tcp = manager.GetOrCreate(bookPortion.BookNum);
			if (rowInfo.Task.Type == TaskType.ManualByChapter && settings.DisplayOption != TaskDisplayOption.AsDefined)
			{
				return GetTableForEachChapter(rowInfo, bookPortion, tcp, forPrinting);
			}
			return GetTableForAllChapters(rowInfo, bookPortion, tcp, forPrinting);
		}

		private string GetTableForAllChapters(RowInfo row, BookPriority bookPortion, TaskAndCheckProgress tcp, bool forPrinting = false)
		{
			// Book-level and project-level tasks keep one completion flag per book. Chapter-level
			// tasks are summarised from their chapters as All, Partial or None.
			bool assignedByBook = !row.Task.Type.AssignedByChapters();
			int nbrChapters = scrText.Settings.Versification.GetLastChapter(bookPortion.BookNum);
			string className;
			if (assignedByBook)
				className = row.Task.IsComplete(bookPortion.BookNum, 0) ? kFinishedBook : kUnfinishedBook;
			else
			{
				TasksChartControl.CompletionStatus bookStatus = ProjectProgressAssignmentUtils.GetTaskStatus(row.Task, bookPortion.BookNum, scrText);
				if (bookStatus == TasksChartControl.CompletionStatus.All)
					className = $"'condensed {kFinishedBook}'";
				else
					className = $"'condensed {(bookStatus == TasksChartControl.CompletionStatus.None ? kUnfinishedBook : kPartialBook)}'";
			}
			string chapterNum;
			
			// A project task shows the project name where a chapter range would otherwise appear,
			// because one toggle covers the whole project.
			if (row.Task.Type == TaskType.ManualByProject)
				chapterNum = scrText.Name;
			else
				chapterNum = nbrChapters > 1 ? $"1-{nbrChapters}" : "1";
			var text = new StringBuilder();

			text.Append(GetAssignedUsers(row.Task, bookPortion));

			ChapterAssignment chapters = GetAvailableChapters(row.Stage, row.Task, bookPortion);
			// The toggle is clickable only when every chapter of the book is available to the
			// current user. For example, with 3 of 50 chapters assigned to someone else, the box
			// is shown disabled with a tooltip.
			if (chapters != null && chapters.Chapters.Count == nbrChapters)
			{
				var completeBookId = $"{row.Task.Id.ToSafeId()}_{bookPortion.BookNum}";
				// The command depends on the task kind: a book or project task flips its stored
				// flag, and a chapter task set to whole-book display sets all available chapters.
				var view = assignedByBook ? "toggleBook" : "toggleAllChapters";
				if (forPrinting)
					text.AppendFormat("<span class={0}>&#160;</span>", className);
				else
					text.AppendFormat("<a class={0} id={1} href='{2}_{1}'>&#160;</a>", className, completeBookId, view);
				text.AppendFormat("<span class=chapterNum>{0}</span>", chapterNum);
			}
			else
			{
				text.Append(string.Format("<span {1} class={0}Disabled></span><span class=chapterNum>{2}</span>", className,
					tcp.GetDisabledChapterTooltip(row.Stage, row.Task, GetUserName(), 1), chapterNum));
			}
			return text.ToString();
		}

		private string GetTableForEachChapter(RowInfo rowInfo, BookPriority bookPortion, TaskAndCheckProgress tcp,
			bool forPrinting = false)
		{
			var text = new StringBuilder();
			bool noPartial = true;
			int nbrColumns, nbrRows;
			// The column count and row count come from BookTableSize, which adds two slots for the
			// All and None links when there is more than one chapter.
			var nbrChapters = BookTableSize(bookPortion, out nbrColumns, out nbrRows);
			// The chapter list maps a grid position to a real chapter number, which is needed for
			// partial books whose chapters do not start at 1.
			var chapters = bookPortion.GetChapterList(scrText.GetLastChapterEditableByAnyUser(bookPortion.BookNum));

			text.AppendFormat("<table width={0}px id='{1}_{2}'><tr><td colspan={3}>",
				BookTableWidth(nbrColumns), rowInfo.Task.Id.ToSafeId(), bookPortion.BookNum, nbrColumns);
			text.Append(GetAssignedUsers(rowInfo.Task, bookPortion));
			text.Append(@"</td></tr>");
			for (var row = 0; row < nbrRows; row++)
			{
				text.Append(@"<tr>");

				for (var col = 0; col < nbrColumns; col++)
				{
					// Chapters fill the grid down each column, 10 per column. For example, column
					// 1, row 2 holds position 13.
					var chapterIdx = 10 * col + row + 1;
					// True when the slot just after the last chapter is the last cell of a column.
					// All and None then move one slot later, so they both sit at the top of the
					// next column instead of being split across two columns. For example, with 19
					// chapters, slot 20 stays empty and All and None take slots 21 and 22.
					bool lastRow = (nbrChapters + 1) % 10 == 0;
					if (chapterIdx <= nbrChapters)
					{
						bool disabled;
						text.Append(GetChapterHtml(rowInfo, bookPortion.BookNum, chapters[chapterIdx - 1], tcp, out disabled,
							forPrinting));
						// Stays true only if every chapter is disabled. The All and None links are
						// then rendered disabled.
						noPartial &= disabled;
					}
					else if (chapterIdx == nbrChapters + 1)
					{
						if (!lastRow)
							text.Append("{0}"); // This stands for the 'All' select.
					}
					else if (chapterIdx == nbrChapters + 2)
						text.Append(lastRow ? "{0}" : "{1}");
					else if (chapterIdx == nbrChapters + 3 && lastRow)
						text.Append("{1}"); // This stands for the 'None' select.
				}
				text.Append(@"</tr>");
			}
			text.Append(@"</table>");
			text.Replace("{0}",
				SelectLinkHtml(
					rowInfo.Task,
					bookPortion.BookNum,
					true,
					!noPartial,
					forPrinting));
			text.Replace("{1}",
				SelectLinkHtml(
					rowInfo.Task,
					bookPortion.BookNum,
					false,
					!noPartial,
					forPrinting));

			return text.ToString();
		}

		/// <summary>
		/// Lists each user assigned to the task in this book portion, with their chapters. It then
		/// pads with blank lines up to the task's maximum assignment count in any selected book.
		/// For example, if another book has 2 assignees and this one has none, 2 blank lines are
		/// added.
		/// </summary>
		internal string GetAssignedUsers(TaskBase task, BookPriority bookPortion)
		{
			bool assignedByBook = !task.Type.AssignedByChapters();
			StringBuilder taskDiv = new StringBuilder();
			int nbrAssignments = 0;
			int requiredAssignments;
			foreach (var userAssignment in
				ProjectProgressAssignmentUtils.GetAssignments(task, bookPortion, scrText))
			{
				// A project task shows the project name instead of a chapter list.
				string chaptersString  = task.Type == TaskType.ManualByProject ? scrText.Name :
					userAssignment.Item2.ChaptersStr;
				taskDiv.AppendFormat("<div id='{0}_{1}_{2}' class=assignment{2} title='{0} {1}'>{0} {1}</div>",
					UserFilter.GetLocalizedUsername(userAssignment.Item1), chaptersString, assignedByBook ? "Book" : "");
				nbrAssignments++;
			}

			if (nbrAssignmentsForTask.TryGetValue(task.Id, out requiredAssignments))
			{
				for (; nbrAssignments < requiredAssignments; nbrAssignments++)
				{
					// We need to have at least two rows of assignments to make the table elements the same height,
					// otherwise it looks odd when all chapters are selected.
					taskDiv.Append("<div><br></div>");
				}
			}
			return taskDiv.ToString();
		}

		private string GetUsersWithIssues(Check check, BookPriority bookPortion)
		{
			var checkResult = manager.GetOrCreate(bookPortion.BookNum).GetCheckResult(check);
			List<UserIssueCount> userIssues = checkResult != null ? checkResult.GetUserIssues(bookPortion).ToList() : null;
			// ensure non-null result to cause empty table to be shown
			if (userIssues == null)
				userIssues = new List<UserIssueCount>();
			// Sorted by the ordering defined on UserIssueCount, so the user list comes out in a
			// stable order.
			userIssues.Sort();
			var usersDiv = new StringBuilder();
			foreach (var userIssue in userIssues)
			{
				usersDiv.AppendFormat("<div id='{0}' class=assignment title='{0}'>{0}</div>",
					UserFilter.GetLocalizedUsername(userIssue.UserName));
			}
			return usersDiv.ToString();
		}

		/// <summary>
		/// Sets disabled to true when the chapter is outside the current user's available
		/// assignment. The caller combines these flags to decide whether All and None are active.
		/// </summary>
		protected string GetChapterHtml(RowInfo row, int bookNum, int chapterNum, TaskAndCheckProgress tcp, out bool disabled,
			bool forPrinting = false)
		{
			disabled = false;
			string className = row.Task.IsComplete(bookNum, chapterNum) ? kFinishedChapter : kUnfinishedChapter;
			// Availability is checked against the whole book rather than the selected portion, so
			// a chapter is judged only by assignment.
			ChapterAssignment chapters = GetAvailableChapters(row.Stage, row.Task, new BookPriority(bookNum));
			if (chapters != null && chapters.Chapters.Contains(chapterNum))
				return ToggleChapterHtml(row.Task, bookNum, chapterNum, className, forPrinting);

			disabled = true;
			return string.Format("<td><span {1} class={0}Disabled>&#160;</span><span class=chapterNum>{2}</span></td>",
				className, tcp.GetDisabledChapterTooltip(row.Stage, row.Task, GetUserName(), chapterNum), chapterNum);
		}

		/// <summary>
		/// An empty user name asks for chapters available to anyone. A user without progress edit
		/// rights gets only chapters assigned to them. May return null, which callers treat as no
		/// chapters available.
		/// </summary>
		private ChapterAssignment GetAvailableChapters(Stage stage, Task task, BookPriority bookPortion)
		{
			// Administrators can edit chapters assigned to other people.
			var userAssign = scrText.Permissions.CanEdit(PermissionType.Progress, GetUserName()) ? "" : GetUserName();
			TaskAndCheckProgress tcp = manager.GetOrCreate(bookPortion.BookNum);
			ChapterAssignment availableChapters = tcp.GetAvailableAssignmentForPortion(stage, task, userAssign,
				bookPortion, false);
			return availableChapters;
		}

		private static string ToggleChapterHtml(Task task, int bookNum, int chapterNum, string className,
			 bool forPrinting = false)
		{
			string link;
			if (forPrinting)
				link = string.Format("<span class={0}>&#160;</span>", className);
			else
			{
				// The id task_book_chapter is reused by SetChapterStatus to find this anchor and
				// change its class without rebuilding the row.
				var chapterId = $"{task.Id.ToSafeId()}_{bookNum}_{chapterNum}";
				var view = "toggleChapter";
				link = string.Format("<a class={0} id={1} href='{2}_{1}'>&#160;</a>", className, chapterId.ToSafeId(), view);
			}
			return string.Format("<td>{0}<span class=chapterNum>{1}</span></td>", link, chapterNum);
		}

		/// <summary>
		/// Renders an All or None link cell. Disabled links keep their cell on screen so the grid
		/// stays aligned. When printing, nothing is rendered in either case.
		/// </summary>
		internal string SelectLinkHtml(Task task, int bookNum, bool selectAll, bool enabled,
			bool forPrinting = false)
		{
			if (enabled)
			{
				if (!forPrinting)
				{
					return
						string.Format("<td><a class='selectLink' href='{0}_{1}_{2}'>{3}</a></td>",
							selectAll ? "selectAll" : "selectNone",
							task.Id.ToSafeId(), bookNum,
							selectAll ? Localizer.Str("TasksChartControl_26", "All") : Localizer.Str("TasksChartControl_27", "None"));
				}
				return "";
			}
			if (!forPrinting)
			{
				return
					string.Format("<td><span class='selectLink linkDisabled'>{0}</span></td>",
						selectAll ? Localizer.Str("TasksChartControl_28", "All") : Localizer.Str("TasksChartControl_29", "None"));
			}
			return "";
		}

		/// <summary>
		/// Works out the chapter grid size and returns the chapter count. For example, 50 chapters
		/// plus the All and None slots make 52 slots, which gives 6 columns of 10 rows. 5 chapters
		/// make 7 slots in one column of 7 rows. A single chapter gets no All or None slots and is
		/// 1 by 1.
		/// </summary>
		private int BookTableSize(BookPriority bookPortion, out int nbrColumns, out int nbrRows)
		{
			// Fully selected books use the versification's chapter count. Partial books count only
			// their selected chapters.
			int bookChapters = bookPortion.AllChaptersSelected ?
				scrText.Settings.Versification.GetLastChapter(bookPortion.BookNum) : bookPortion.GetChapterList().Count;

			int nbrButtonRows = bookChapters > 1 ? bookChapters + 2 : bookChapters; // We want 'all' and 'none'
			nbrColumns = ((nbrButtonRows - 1)/10) + 1;
			nbrRows = nbrColumns > 1 ? 10 : nbrButtonRows;
			return bookChapters;
		}

		private void BuildRows()
		{
			// When the ProgressUILayout Highlighter is changed from the 'Tasks Table' to some other Highlighter (or vice versa),
			// the webbrowser restarts. This can happen if the user does the initial ProgressUILayout Highlight while scrolled to the right,
			// so we must capture the webbrowser's scroll left position and restore it later after restoring the horizontal scroll.
			// Applicable only if BuildRows() is called after GetRows()
			int hScrollLeft = 0;
			// A scroll position exists to save only when rows were built before.
			if (rowInfos.Count > 0)
			{
				IHTMLElement2 content =
					listControl.HtmlEditor.DocumentHTML?.GetElementByID("content") as IHTMLElement2;
				if (content != null)
					hScrollLeft = content.GetScrollLeft();
			}
			
			rowInfos.Clear();
			// When no selected book is in the plan, a single row with no stage is added. GetHtml
			// renders it as the not-in-plan message.
			if (!settings.SelectedPassages.BooksWithSelection.Intersect(progress.PlannedBooks.SelectedBookNumbers).Any())
				rowInfos.Add(new RowInfo(null, null));     // No planned books or no books selected
			else
			{
				// Checks are placed into stages per book once, before the stage loop, so postponed
				// checks can be looked up by stage id for each book.
				var checksPerBook = new Dictionary<int, Dictionary<string, List<Check>>>();
				foreach (var bookNum in settings.SelectedPassages.BooksWithSelection)
				{
					var tcp = manager.GetOrCreate(bookNum);
					checksPerBook[bookNum] = tcp.FindStageLocationForChecks(false);
				}
				foreach (var stage in progress.Stages)
				{
					// A stage whose tasks are all hidden is skipped entirely, including its
					// checks.
					if (GetStageStatus(stage, settings) != CompletionStatus.None)
					{
						rowInfos.Add(new RowInfo(stage, null));
						foreach (var task in stage.Tasks)
						{
							if (settings.ExcludedTasks.Contains(task.Id))
								continue;
							rowInfos.Add(new RowInfo(stage, task));
						}
						// Checks appear in their sort order. Team note assignments are left out of
						// the rows.
						foreach (var check in stage.Checks.OrderBy(c => CheckX.GetSortOrderValue(c)))
						{
							if (check.Type != TaskType.NotesAssignedToMeCheck)
								rowInfos.Add(new RowInfo(stage, check));
						}
						var foundChecks = new HashSet<string>();
						// Adds a row for each check postponed into this stage for any selected
						// book. foundChecks keeps one row per check even when it is postponed for
						// several books.
						foreach (var bookNum in settings.SelectedPassages.BooksWithSelection)
						{
							foreach (var check in checksPerBook[bookNum][stage.Id].Where(c => !foundChecks.Contains(c.Id) && c.PostponedBooks.ContainsKey(bookNum)))
							{
								foundChecks.Add(check.Id);
								rowInfos.Add(new RowInfo(stage, check, true));
							}
						}
					}
				}
			}
			listControl.ClearCachedHtml();
			// One extra item for the filler row rendered by listControl_RenderItem when the index
			// equals the row count.
			listControl.ItemCount = rowInfos.Count > 0 ? rowInfos.Count + 1 : 0;
			// Restores the horizontal scroll that was captured before the rows were rebuilt.
			if (hScrollLeft > 0)
			{
				IHTMLElement2 content =
					listControl.HtmlEditor.DocumentHTML?.GetElementByID("content") as IHTMLElement2; 
				if (content != null)
					content.SetScrollLeft(hScrollLeft);
			}
		}

		private string GetPrintHtml(string printTitle)
		{
			var text = new StringBuilder();
			var bookSets = CalculateBooksPerSet();

			foreach (var portions in bookSets)
			{
				// Each book set becomes its own table, with a heading row spanning the name
				// column, the books and the filler.
				text.Append("<table cellspacing=0>");
				text.AppendFormat(
					"<thead><tr><td class='heading filler' colspan={0}><span class=headLeft>{1}</span><span class=headCenter>{2}</span><span class=headRight>{3}</span></td></tr><tr>{4}</tr></thead>",
					portions.Count + 2, string.Format(projectFooterStr, scrText.Name), printTitle, string.Format(printDateStr, DateTime.Now.ToString("yyyy-MM-dd")), CreateHeader(portions, true));
				text.Append("<tbody>");
				// Every row is printed against the current set's books only.
				foreach (var row in rowInfos)
					text.AppendFormat("<tr>{0}</tr>", GetHtml(row, portions, true));
				text.Append("</tbody></table>");
			}

			return text.ToString();
		}

		private string GetAssignAllDropdown(int bookNum)
		{
			StringBuilder dropdownRow = new StringBuilder();

			// The wording mentions "in this book" only when the selection is not a partial
			// priority selection.
			string title = settings.SelectedPassages.HasTranslationPriorities && settings.SelectedPassages.HasPartialBooks ? Localizer.Str("TasksChartControl_30", "Assign all incomplete tasks/checks") :
			Localizer.Str("TasksChartControl_31", "Assign all incomplete tasks/checks in this book");
			string buttonTitle = Localizer.Str("TasksChartControl_32", "Assign all");
			string divIdText = "book_" + Canon.BookNumberToId(bookNum);
			if (!scrText.Permissions.CanEdit(PermissionType.Progress))
				return "";
			// The button opens a per-book dropdown through the page JavaScript. Each entry links
			// to assignAll_user_book, which listControl_BeforeNavigate reads with the user in the
			// task-id position.
			dropdownRow.AppendFormat(" <br><div class='dropdown'><button class='button' id='assignAll' onclick=\"displayUserDropdown('assignAll', '" + divIdText + "');\" title='" +
					title + "'>" + buttonTitle + " <div class='dropdownIcon'><img class='dropdownIcon' src='" + Theme.Current.GetImageInfo("expand").GetRepStr(true) + "'/></div>" +
					"</button>" +
					"<div class='dropdownElements'>");
			IEnumerable<String> usersList = CommentThread.GetAssignToUsers(scrText, true);
			foreach (var user in usersList)
			{
				string displayName = UserFilter.GetLocalizedUsername(user);
				dropdownRow.AppendFormat(
					string.Format("<a href='assignAll_{0}_{1}'>{2}</a>", user, bookNum, displayName));
			}
			dropdownRow.Append("</div></div>");
			return dropdownRow.ToString();
		}

		private string GetAssignTaskDropdown(string buttonTitle, TaskBase taskBase, bool forPrinting)
		{
			// No button is shown when read-only, when printing, or for task types that cannot be
			// assigned.
			if (progress.IsReadOnly | forPrinting || !taskBase.Type.CanBeAssigned())
				return "";
			
			// i2117 - tooltip wording updated to clarify that only chapters in the selected passages will get assigned.
			string title;
			if (taskBase.Type == TaskType.ManualByProject)
				title = Localizer.Str("TasksChartControl_33", "Assign incomplete project task");
			else if (taskBase.Type == TaskType.ManualByBook)
				title = Localizer.Str("TasksChartControl_34", "Assign incomplete book task");
			else if (taskBase.Type == TaskType.ManualByChapter)
				title = settings.SelectedPassages.HasTranslationPriorities && settings.SelectedPassages.HasPartialBooks ? Localizer.Str("TasksChartControl_35", "Assign incomplete chapters in this priority") :
				Localizer.Str("TasksChartControl_36", "Assign incomplete chapter task");
			else
				title = settings.SelectedPassages.HasTranslationPriorities && settings.SelectedPassages.HasPartialBooks ? Localizer.Str("TasksChartControl_37", "Assign check for chapters in this priority") :
				Localizer.Str("TasksChartControl_38", "Assign check for books/chapters");

			if (!scrText.Permissions.CanEdit(PermissionType.Progress))
				return "";

			// Using onclick and not onmouseover because of issue with not properly showing dropdown options (2114).
			string dropdownRow = " <br><div class='dropdown'><button class='button' id='assignTask' onclick=\"displayTaskUserDropdown(this, 'nameColumn " + taskBase.Id.ToSafeId() + "', '" + taskBase.Id.ToSafeId() + "');\" title='" + title + "'>" + buttonTitle +
				// dropdown icon
				"<div class='dropdownIcon'><img class='dropdownIcon' src='" + Theme.Current.GetImageInfo("expand").GetRepStr(true) + "'/></div>" +
				"</button></div>";

			return dropdownRow;
		}

		/// <summary>
		/// Built once per Setup as the list's following HTML. Each entry holds the user id in an
		/// attribute and a placeholder href instead of a command.
		/// </summary>
		private string CreateAssignTaskDropdown()
		{
			StringBuilder dropdownRow = new StringBuilder();
			dropdownRow.Append("<div id='taskDropdown' class='dropdownElements'>");
			var usersList = CommentThread.GetAssignToUsers(scrText, true);
			foreach (string user in usersList)
			{
				string displayName = UserFilter.GetLocalizedUsername(user);
				dropdownRow.AppendFormat(
					"<a href='#ReplaceMe' user='" + user + "'>" + displayName + "</a>");
				}
			dropdownRow.Append("</div>");
			return dropdownRow.ToString();
		}

		/// <summary>
		/// Builds the priority tooltip text. A priority's name is shown when there are several
		/// priorities or it is a single-book group. Its books follow, indented and joined by "; ",
		/// with spaces removed from chapter ranges, for example "  GEN; EXO 1-5,7". A priority
		/// named after its only, fully selected book shows just that name.
		/// </summary>
		private string CreatePriorityTooltip()
		{
			var passages = settings.SelectedPassages.PriorityList.ToList();
			var sb = new StringBuilder();
			foreach (var portion in passages)
			{
				string priorityLine = portion.Names.GetBestString(); //localized name of the priority
				bool singleBookGroup =  portion.BookPriorities.Count == 1 && priorityLine == portion.BookPriorities[0].BookId && string.IsNullOrEmpty(portion.BookPriorities[0]?.SelectedChapters);

				string padding = "";
				if (!string.IsNullOrEmpty(priorityLine) &&
					(passages.Count > 1 || singleBookGroup || portion.IsSingleBookGroup))
				{
					sb.AppendLine(priorityLine);
					padding = "  ";
				}
				if (!singleBookGroup)
				sb.AppendLine(padding + string.Join("; ", portion.BookPriorities.Select(b =>
					b.BookId + (string.IsNullOrEmpty(b.SelectedChapters) ? "" : " " + b.SelectedChapters.Replace(@" ", "")))));
			}
			return sb.ToString();
		}

		/// <summary>
		/// Splits the selected books into page-width sets. Each set starts with 200 pixels for the
		/// name column and takes books while the total stays within 800. For example, two books 330
		/// wide give 530 and then 860, so the second book starts a new set. A set's first book is
		/// always added, even if it is wider than the budget.
		/// </summary>
		private List<List<BookPriority>> CalculateBooksPerSet()
		{
			var bookSets = new List<List<BookPriority>>();
			var bookSetWidth = 200; //Includes the width of the task name column
			var currentSet = new List<BookPriority>();
			foreach (var bookPortion in settings.SelectedPassages.CombinedPassages)
			{
				int nbrRows;
				int nbrColumns;
				BookTableSize(bookPortion, out nbrColumns, out nbrRows);
				var tableWidth = BookTableWidth(nbrColumns);
				if (currentSet.Count > 0 && bookSetWidth + tableWidth > 800)
				{
					bookSets.Add(currentSet);
					currentSet = new List<BookPriority>();
					bookSetWidth = 200; //Includes the width of the task name column
				}
				currentSet.Add(bookPortion);
				bookSetWidth += tableWidth;
			}
			// The last set is always added, so an empty selection still yields one empty set.
			bookSets.Add(currentSet);
			return bookSets;
		}

		private void CalculateAssignmentsPerTask()
		{
			// Recomputed from scratch so tasks removed from the plan do not keep stale counts.
			nbrAssignmentsForTask.Clear();
			// For each task find the max nbr of users assigned.
			foreach (var stage in progress.Stages)
			{
				foreach (var task in stage.Tasks)
				{
					int maxNbrAssignments = 0;
					foreach (var bookNum in settings.SelectedPassages.BooksWithSelection)
					{
						int nbrAssignments = ProjectProgressAssignmentUtils.GetAssignments(task, bookNum, scrText).Count();
						if (nbrAssignments > maxNbrAssignments)
							maxNbrAssignments = nbrAssignments;
					}
					nbrAssignmentsForTask[task.Id] = maxNbrAssignments;
				}
			}
		}

		private string GetOriginalCss()
		{
			// The chart CSS and the common CSS are read from embedded resources next to this type
			// and joined. Callers apply the theme tokens.
			var tasksChartCSS = Assembly.GetExecutingAssembly().GetManifestResourceStream(GetType(), @"TasksChart.css");
			var tasksCommonCSS =
				Assembly.GetExecutingAssembly().GetManifestResourceStream(GetType(), @"TasksCommon.css");

			return
				new StreamReader(tasksChartCSS).ReadToEnd() +
				new StreamReader(tasksCommonCSS).ReadToEnd();
		}

		private string GetJavaScript()
		{
			var tasksChartJavaScript = Assembly.GetExecutingAssembly().GetManifestResourceStream(GetType(), @"TasksChart.js");
			return new StreamReader(tasksChartJavaScript).ReadToEnd();
		}

		private string GetPrintCss()
		{
			var tasksChartPrintCSS = Assembly.GetExecutingAssembly().GetManifestResourceStream(GetType(), @"TasksChartPrint.css");

			// Setup print CSS
			return new StreamReader(tasksChartPrintCSS).ReadToEnd();
		}

		private string GetPrintPagingCss()
		{
			var tasksChartPrintPagingCSS = Assembly.GetExecutingAssembly().
				GetManifestResourceStream(GetType(), @"TasksChartPrintPaging.css");

			// Setup print paging CSS
			return Theme.Current.ReplaceTokens(new StreamReader(tasksChartPrintPagingCSS).ReadToEnd());
		}

		/// <summary>
		/// Flips one chapter's completion inside a StagesChangeWatcher so it becomes one undo step.
		/// The per-book results are then refreshed for the task's stage.
		/// </summary>
		private void ToggleChapterStatus(string taskId, int bookNum, int chapterNum)
		{
			var task = (Task)progress.GetTask(taskId);
			var newStatus = !task.IsComplete(bookNum, chapterNum);
			var actionType = newStatus ? completeChapterStr : clearChapterStr;
			actionType = string.Format(actionType, Canon.BookNumberToId(bookNum), chapterNum);
			using (new StagesChangeWatcher(undoRedoStack, actionType, progress))
				SetChapterStatus(task, bookNum, chapterNum, newStatus);
			manager.GetOrCreate(bookNum).UpdateResults(task, progress.GetStageFromTaskId(taskId).Id);
		}

		private void ToggleBookStatus(string taskId, int bookNum)
		{
			var task = (Task)progress.GetTask(taskId);
			var newStatus = !task.IsComplete(bookNum, 0);
			var actionType = newStatus ? completeBookStr : clearBookStr;
			actionType = string.Format(actionType, Canon.BookNumberToId(bookNum));
			// The update lock wraps the change. The watcher inside it captures the change for
			// undo.
			using (progress.UpdateLock(true))
			using (new StagesChangeWatcher(undoRedoStack, actionType, progress))
			{
				// A book task keeps its flag per book. Any other task reaching here keeps one flag
				// for the whole project.
				if (task.Type == TaskType.ManualByBook)
					task.SetCompleteStatus(bookNum, newStatus);
				else
					task.SetCompleteStatus(newStatus);
			}
			manager.GetOrCreate(bookNum).UpdateResults(task, progress.GetStageFromTaskId(taskId).Id);
			// A project-wide flag changes every selected book's box, so each one is repainted.
			if (task.Type == TaskType.ManualByBook)
				UpdateDisplayedBookStatus(task, bookNum, newStatus);
			else
			{
				// If it's a project book task then update it for all the selected books
				foreach (var book in settings.SelectedPassages.BooksWithSelection)
					UpdateDisplayedBookStatus(task, book, newStatus);
			}
		}

		/// <summary>
		/// Swaps the class on the book toggle anchor, whose id is task_book, so the colour changes
		/// without rebuilding rows. Missing elements, such as books scrolled out of the virtual
		/// list, are skipped.
		/// </summary>
		private void UpdateDisplayedBookStatus(Task task, int bookNum, bool newStatus)
		{
			var completeStr = newStatus ? kFinishedBook : kUnfinishedBook;
			var bookId = $"{task.Id.ToSafeId()}_{bookNum}";
			var book = listControl.HtmlEditor.DocumentHTML.GetElementByID(bookId.ToSafeId());
			if (book != null)
			{
				book.SetAttribute("class", completeStr, 0);
			}
		}

		private void SetChapterStatus(Task task, int bookNum, int chapterNum, bool newStatus)
		{
			// The completion change is made under the progress update lock and recorded with the
			// current user's name.
			using (progress.UpdateLock(true))
				task.SetCompleteStatus(bookNum, chapterNum, newStatus, scrText.User.Name);
			
			// update the HTML so that the chapter color changes
			var completeStr = newStatus ? kFinishedChapter : kUnfinishedChapter;
			var chapterId = $"{task.Id.ToSafeId()}_{bookNum}_{chapterNum}";
			var chapter = listControl.HtmlEditor.DocumentHTML.GetElementByID(chapterId.ToSafeId());
			if (chapter != null)
			{
				chapter.SetAttribute("class", completeStr, 0);
			}
		}

		/// <summary>
		/// Sets completion on only the chapters available to the current user, and only where the
		/// status differs, all in one undo step. Nothing happens when no chapters are available.
		/// </summary>
		private void SetStatusOnChapters(string taskId, BookPriority bookPortion, bool completed)
		{
			var task = (Task)progress.GetTask(taskId);
			var availableChapters = GetAvailableChapters(progress.GetStageFromTaskId(taskId), task, bookPortion);
			if (availableChapters == null)
				return;

			string actionType = completed ? completeBookStr : clearBookStr;
			actionType = string.Format(actionType, bookPortion.BookId);
			using (progress.UpdateLock(true))
			using (new StagesChangeWatcher(undoRedoStack, actionType, progress))
			{
				foreach (var chapter in availableChapters.Chapters)
					if (task.IsComplete(bookPortion.BookNum, chapter) != completed)
						SetChapterStatus(task, bookPortion.BookNum, chapter, completed);
			}
		}

		private void listControl_RenderItem(object sender, HtmlVirtualListItemRenderEventArgs e)
		{
			// Indexes outside the rows plus the one filler row render nothing.
			if (e.Index < 0 || e.Index > rowInfos.Count)
				return;
			if (e.Index == rowInfos.Count)
			{
				e.Html = "<td class=filler><br></td>";
				return;
			}

			e.Html = GetHtml(rowInfos[e.Index], settings.SelectedPassages.CombinedPassages);
			// Stage heading rows and the not-in-plan row have neither a task nor a check, so both
			// render as subheadings.
			e.IsSubheading = rowInfos[e.Index].Task == null && rowInfos[e.Index].Check == null;
		}

		private void listControl_BeforeNavigate(object s, BeforeNavigateEventArgs e)
		{
			// Every navigation is cancelled. The target is only read as a command.
			e.Cancel = true;

			// The target is decoded and split on underscores, giving the command, then an id, then
			// a book number, then an optional fourth argument such as a chapter, a user or a stage
			// index. Commands are matched with EndsWith, so any prefix added to the href is
			// ignored.
			var args = Uri.UnescapeDataString(e.Target).ToUnSafeId().Split('_');
			if (e.Target == "open:properties")
			{
				MainForm.Current.ShowProjectProperties(scrText, DialogCorrespondence.TabOrder.checkVints);
				return;
			}
			if (args.Length < 3)
			{
				Trace.TraceWarning("Unexpected link: " + e.Target);
				return;
			}

			var taskId = args[1];
			var bookNum = int.Parse(args[2]);
			var bookPortion = settings.SelectedPassages.CombinedPassages.FirstOrDefault(bp => bp.BookNum == bookNum) ??
							  new BookPriority(bookNum);
			// Links that carry -1 as the book, excludeTask and assignPerm, get no progress object.
			// Their branches do not use it.
			var tcp = bookNum >= 0 ? manager.GetOrCreate(bookNum) : null;
			if (args[0].EndsWith("toggleChapter"))
			{
				int chapterNum = int.Parse(args[3]);
				ToggleChapterStatus(taskId, bookNum, chapterNum);
				// Results are refreshed and completed chapters recorded before the later rows are
				// redrawn, so the redrawn cells read current data.
				tcp.UpdateResults((Task)progress.GetTask(taskId), progress.GetStageFromTaskId(taskId).Id);
				tcp.RecordCompletedChapters();
				UpdateFollowingTasks(taskId, bookNum);
			}
			else if (args[0].EndsWith("toggleAllChapters"))
			{
				var task = (Task)progress.GetTask(taskId);
				// If the book is not fully complete, this click completes every available chapter.
				// If it is, the click clears them.
				bool bookComplete = ProjectProgressAssignmentUtils.GetTaskStatus(task, bookNum, scrText) != CompletionStatus.All;
				SetStatusOnChapters(task.Id, bookPortion, bookComplete);
				tcp.UpdateResults(task, progress.GetStageFromTaskId(taskId).Id);
				tcp.RecordCompletedChapters();
				UpdateDisplayedBookStatus(task, bookNum, bookComplete);
				UpdateFollowingTasks(task.Id, bookNum);
			}
			else if (args[0].EndsWith("toggleBook"))
			{
				ToggleBookStatus(taskId, bookNum);
				tcp.UpdateResults((Task)progress.GetTask(taskId), progress.GetStageFromTaskId(taskId).Id);
				tcp.RecordCompletedChapters();
				UpdateFollowingTasks(taskId, bookNum);
				// A project task's flag covers every book, so the other books' cells are redrawn
				// too.
				UpdateAllBooks(taskId, bookNum);
			}
			else if (args[0].EndsWith("selectAll") || args[0].EndsWith("selectNone"))
			{
				SetStatusOnChapters(taskId, bookPortion, args[0].EndsWith("selectAll"));
				tcp.UpdateResults((Task)progress.GetTask(taskId), progress.GetStageFromTaskId(taskId).Id);
				tcp.RecordCompletedChapters();
				UpdateFollowingTasks(taskId, bookNum);
			}
			else if (args[0].EndsWith("excludeTask"))
			{
				// Hiding a task is a settings change on the undo stack. Hidden tasks are skipped
				// by BuildRows.
				using (new TasksChartSettingsChangeWatcher(this, removeTaskFromDisplayStr))
					settings.ExcludedTasks.Add(taskId);
				BuildRows();
			}
			else if (args[0].EndsWith("assignTask"))
			{
				var userId = args[3];
				// The confirmation form may ask how to treat existing assignments. Cancel leaves
				// everything unchanged.
				var action = AssignmentConfirmationForm.CheckAssignmentsForTask(this, taskId, userId, progress, scrText, settings.SelectedPassages.CombinedPassages);
				if (action == AssignmentsAction.Cancel)
					return;
				using (new StagesChangeWatcher(undoRedoStack, Localizer.Str("TasksChartControl_39", "Assign task to user"), progress))
				{
					ProjectProgressAssignmentUtils.AssignTask(taskId, userId, progress, scrText, settings.SelectedPassages, action);
				}
				SaveProgress();
				BuildRows();
			}
			else if (args[0].EndsWith("assignStage"))
			{
				var userId = args[3];
				// For assignStage links the id position holds the stage id.
				Stage stage = progress.GetStage(taskId);
				var action = AssignmentConfirmationForm.CheckAssignmentsForStage(this, userId, progress, stage, bookPortion);
				if (action == AssignmentsAction.Cancel)
					return;
				using (new StagesChangeWatcher(undoRedoStack, Localizer.Str("TasksChartControl_40", "Assign stage to user"), progress))
				{
					ProjectProgressAssignmentUtils.AssignStage(stage, bookPortion, userId, progress, scrText,
						action);
				}
				SaveProgress();
				BuildRows();
			}
			else if (args[0].EndsWith("assignAll"))
			{
				// For assignAll links the id position holds the user name, and every stage is
				// assigned for this book portion in one undo step.
				string newUser = taskId;
				var action = AssignmentConfirmationForm.CheckAssignmentsForAllStages(this, newUser, progress, bookPortion);
				if (action == AssignmentsAction.Cancel)
					return;
				using (new StagesChangeWatcher(undoRedoStack, Localizer.Str("TasksChartControl_41", "Assign all to user"), progress))
				{
					foreach (var stage in progress.Stages)
					{
						ProjectProgressAssignmentUtils.AssignStage(stage, bookPortion, newUser, progress, scrText,
							action);
					}
				}
				SaveProgress();
				BuildRows();
			}
			else if (args[0].EndsWith("undoPostpone"))
			{
				var check = (Check)progress.GetTask(taskId);
				var tcp2 = manager.GetOrCreate(bookNum);
				using (new StagesChangeWatcher(undoRedoStack, Localizer.Str("TasksChartControl_42", "Undo postpone check"), progress))
				{
					// The postponement is removed and the check's stage placement updated inside
					// the watcher, so undo restores both.
					tcp2.UndoPostpone(check);
					tcp2.UpdateStageMovedCheck(check);
				}
				tcp.UpdateStageMovedCheck(check);
				tcp.RecordCompletedChapters();
				SaveProgress();
				BuildRows();
			}
			else if (args[0].EndsWith("postpone"))
			{
				var check = (Check)progress.GetTask(taskId);
				// The row stage's zero-based index from the link, passed to PostponeForm.
				int stageNum = int.Parse(args[3]);
				using (var form = new PostponeForm(progress, stageNum, check.GetDescription(scrText)))
				{
					if (form.ShowDialog(this) != DialogResult.OK)
						return;
					using (new StagesChangeWatcher(undoRedoStack, Localizer.Str("TasksChartControl_43", "Postpone check"), progress))
					{
						using (progress.UpdateLock(true))
						{
							// The postponement for this book records the target stage and reason
							// from the dialog. It replaces any earlier entry for the book.
							check.PostponedBooks[bookNum] = new PostponedBook(bookNum,
								form.StageId, form.PostponeReason);
						}
						TaskAndCheckProgress tcp2 = manager.GetOrCreate(bookNum);
						tcp2.UpdateStageMovedCheck(check);
					}
					tcp.UpdateStageMovedCheck(check);
					tcp.RecordCompletedChapters();
					SaveProgress();
					BuildRows();
				}
			}
			else if (e.Target == "open:properties")
			{
				MainForm.Current.ShowProjectProperties(scrText, DialogCorrespondence.TabOrder.checkVints);
			}
			else if (args[0].EndsWith("check"))
			{
				// Opens the remaining work for this check in the book portion.
				TaskAndCheckProgress tcp2 = manager.GetOrCreate(bookNum);
				tcp2.ShowTaskRemainingWork(taskId, bookPortion);
			}
			else if (args[0].EndsWith("assignPerm"))
			{
				// taskId is the 2-char perm code ('NV', 'OR', 'US') and bookNum is -1, for a check that users are
				// assigned to by permission.
				PermissionManager perms = scrText.Permissions.Clone(); // edit clone of permissions
				using (OtherPermissionsForm permsForm = new OtherPermissionsForm(scrText, perms))
				{
					if (permsForm.ShowDialog(this) != DialogResult.OK)
						return;
					// The dialog edits a clone, and the live permissions are updated and saved
					// only after OK.
					scrText.Permissions.UpdateData(perms); // update with edited object
					scrText.Permissions.Save();
					BuildRows();
				}
			}
		}

		/// <summary>
		/// Redraws the book cell of every row after the changed one, for task rows and for
		/// postponed check rows, since they have ids. If the id is not found, FindIndex gives -1
		/// and every row is redrawn.
		/// </summary>
		private void UpdateFollowingTasks(string taskId, int bookNum)
		{
			var changedRow = rowInfos.FindIndex(r => (r.Task != null && r.Task.Id == taskId) || (r.Check != null && r.Check.Id == taskId));
			var bookPortion = settings.SelectedPassages.CombinedPassages.FirstOrDefault(bp => bp.BookNum == bookNum);
			// Nothing is redrawn when the book is not among the selected passages. A warning is
			// logged instead.
			if (bookPortion == null)
			{
				Trace.TraceWarning("No book portion found for " + Canon.BookNumberToId(bookNum) + " in selected passages: " + settings.SelectedPassages.Summary());
				return;
			}
			for (var row = changedRow + 1; row < rowInfos.Count; row++)
			{
				var task = rowInfos[row].Task;
				if (task != null)
				{
					var idText = $"table_{task.Id.ToSafeId()}_{bookNum}";
					var table = listControl.HtmlEditor.DocumentHTML.GetElementByID(idText.ToSafeId());
					if (table != null)
						table.innerHTML = GetBookTable(rowInfos[row], bookPortion);
				}
				// reload actual check tables (because assignments might have changed)
				var check = rowInfos[row].Check;
				if (check != null)
				{
					var idText = $"table_{check.Id.ToSafeId()}_{bookNum}";
					var checkTable = listControl.HtmlEditor.DocumentHTML.GetElementByID(idText.ToSafeId());
					if (checkTable != null)
						checkTable.innerHTML = GetCheckTable(rowInfos[row].Stage, check, bookPortion);
				}
			}
		}

		/// <summary>
		/// Only project tasks spread one book's change to other books. Every other task returns at
		/// once.
		/// </summary>
		private void UpdateAllBooks(string taskId, int changedBookNum)
		{
			var projectRow = rowInfos.Find(r => r.Task != null && r.Task.Id == taskId);
			if (projectRow == null || projectRow.Task.Type != TaskType.ManualByProject)
				return;
			foreach (var bookPortion in settings.SelectedPassages.CombinedPassages)
			{
				if (bookPortion.BookNum == changedBookNum)
					continue;
				var idText = $"table_{projectRow.Task.Id.ToSafeId()}_{bookPortion.BookNum}";
				var table = listControl.HtmlEditor.DocumentHTML.GetElementByID(idText.ToSafeId());
				if (table != null)
					table.innerHTML = GetBookTable(projectRow, bookPortion);
			}
		}

		/// <summary>
		/// One table row. Stage alone is a heading, a stage with a Task or a Check is an item row,
		/// and no stage at all is the not-in-plan row. Task and Check come from the same field, so
		/// at most one of them is non-null.
		/// </summary>
		public class RowInfo
		{
			private readonly TaskBase taskBase;

			public RowInfo(Stage stage, TaskBase task, bool isPostponed = false)
			{
				Stage = stage;
				this.taskBase = task;
				IsPostponed = isPostponed;
			}

			public Stage Stage { get; }

			public Task Task => taskBase as Task;

			public Check Check => taskBase as Check;

			/// <summary>
			/// Marks a check row added under the stage it was postponed into, rather than the stage
			/// that owns it.
			/// </summary>
			public bool IsPostponed;
		}
		/// <summary>
		/// Captures the live settings object around a change and turns the before and after states
		/// into a TasksChartSettingsChange on the owning control's undo stack.
		/// </summary>
		private class TasksChartSettingsChangeWatcher : ItemChangeWatcher<TasksChartSettings>
			{
			private readonly TasksChartControl owningControl;
			private readonly string description;

			public TasksChartSettingsChangeWatcher(TasksChartControl owningControl, string description)
				: base(owningControl.undoRedoStack, description, new[] { owningControl.settings })
				{
				this.owningControl = owningControl;
				this.description = description;
				}

			protected override UndoRedoChange CreateChange(TasksChartSettings originalState, TasksChartSettings newState)
			{
				return new TasksChartSettingsChange(owningControl, description, originalState, newState);
			}
			}

		/// <summary>
		/// Undo and Redo copy a saved settings state into the live settings, reapply its passages
		/// as the selected books, and regenerate the header.
		/// </summary>
		private sealed class TasksChartSettingsChange : UndoRedoChange
		{
			private readonly TasksChartControl owningControl;
			private readonly string description;
			private readonly TasksChartSettings originalState;
			private readonly TasksChartSettings newState;

			public TasksChartSettingsChange(TasksChartControl owningControl, string description, TasksChartSettings originalState, TasksChartSettings newState)
				{
				this.owningControl = owningControl;
				this.description = description;
				this.originalState = originalState;
				this.newState = newState;
				}

			public void Undo()
				{
				this.UpdateForm(originalState);
				}

			public void Redo()
				{
				this.UpdateForm(newState);
				}

			public string Description	=> description;

			private void UpdateForm(TasksChartSettings updatedSettings)
				{
				owningControl.settings.CopyFrom(updatedSettings);
				// Saved passages are reapplied as a subset selection. Without passages, an empty
				// book selection is used.
				var passageType = updatedSettings.SelectedPassages != null ? PassageType.subset : PassageType.books;
				var bookSet = updatedSettings.SelectedPassages ?? BookSet.Empty;
				owningControl.ChangedSelectedBooks(new SelectedBooks(bookSet, passageType));
				owningControl.listControl.HeaderHtml = owningControl.CreateHeader(owningControl.settings.SelectedPassages.CombinedPassages);
				}
			}

		/// <summary>
		/// Up to 9 columns are 55 pixels each, with a minimum of 120, so 1 or 2 columns both give
		/// 120 and 6 give 330. Beyond 9, extra columns are 65 pixels for three-digit chapters,
		/// starting from 495, which is 9 times 55. For example, 16 columns give 495 + 7 × 65 = 950.
		/// </summary>
		private static int BookTableWidth(int nbrColumns)
		{
			if (nbrColumns > 9)
				return 495 + (nbrColumns - 9) * threeDigitChapterBookTableColumnWidth;
			return Math.Max(minBookTableWidth, nbrColumns * standardBookTableColumnWidth);
		}

		/// <summary>
		/// Disposes the designer components before the base control.
		/// </summary>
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
			components = new Container();
			AutoScaleMode = AutoScaleMode.Font;
		}
	}
}
