/*
 * Works out what keeps a book portion's row in the project-progress grid waiting, and renders that
 * row's status cells as HTML fragments. MyRowInfo finds the blocker in one of three ways: the task
 * just before a given task, the first unfinished task in an earlier stage, or the first check with
 * open issues in the previous stage. Each lookup returns the blocker together with the chapter
 * assignments still waiting on it, adding an assignment with an empty user name for incomplete
 * chapters nobody holds. AllRowInfo builds the "All Tasks" cells; its check cells carry postpone
 * and undo links whose href ends in RowId, and its task cells dispatch on the task type.
 */
#undef Trace
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using NetLoc;
using Paratext.Data;
using Paratext.Data.ProjectProgress;
using Paratext.Data.Users;
using PtxUtils;
using SIL.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;

namespace Paratext.ProjectProgress
{
	public partial class TasksControl : ProgressUserControl
	{
		protected partial class MyRowInfo : RowInfo
		{
			/// <summary>
			/// Returns the task before this one when some of this row's portion chapters are
			/// unfinished in it, and null otherwise. commonChapters gets the portion chapters that
			/// the selected user or Team holds in that previous task. blockingAssignments gets the
			/// previous task's assignments that overlap the unfinished chapters.
			/// </summary>
			private Task GetBlockingTask(Task task, out List<ChapterAssignment> blockingAssignments, out List<int> commonChapters)
			{
				blockingAssignments = null;
				// commonChapters starts empty so that an early null return still hands back a
				// list; blockingAssignments stays null in those cases.
				commonChapters = new List<int>();
				//Find the blocking task
				int taskIndex = stage.GetTaskIndex(task.Id);
				Stage taskStage = stage;
				// The row's own stage returns -1 for a task it does not hold, so the lookup moves
				// to the stage that progress maps the task id to.
				if (taskIndex < 0)
				{
					taskStage = progress.GetStageFromTaskId(task.Id);
					taskIndex = taskStage.GetTaskIndex(task.Id);
				}
				// Tasks that can start at once, or that wait on a whole stage, have no single
				// previous task blocking them.
				if (taskIndex < 0 || task.Availability.CanStartImmediately() || task.Availability.DependsOnStage())
					return null;
				Task prevTask = progress.GetPreviousTask(taskStage, taskIndex);
				// The selected user's assignment and the Team assignment are combined, so chapters
				// assigned to Team count as the user's own.
				ChapterAssignment myAssignment = prevTask.GetChapterAssignment(BookPortion, selectedUserName, NumChapters);
				ChapterAssignment teamAssignment = prevTask.GetChapterAssignment(BookPortion, "Team", NumChapters);
				if (teamAssignment != null)
				{
					if (myAssignment == null)
						myAssignment = teamAssignment;
					else
					{
						// merge into one assignment
						var mergedChapters = new List<int>(myAssignment.Chapters);
						mergedChapters.AddRange(teamAssignment.Chapters);
						// Duplicates may arise when the lists are joined, but the Intersect below
						// yields each chapter once.
						myAssignment.Chapters = mergedChapters;
					}
				}

				// Example: portion chapters 1-5, with the user holding 2 and 3 and Team holding 5
				// and 7, gives commonChapters 2, 3 and 5.
				commonChapters = myAssignment != null ? portionAssignment.Chapters.Intersect(myAssignment.Chapters).ToList() :
								 new List<int>();

				//Find out the assignments of the blocking task
				var blockingBookAssignments = prevTask.GetBookAssignments(BookNum);

				// Completion is asked for up to the last chapter that any user may edit in the
				// book.
				var completedChapters = prevTask.GetCompletedChapters(BookPortion,
						progress.ScrText.GetLastChapterEditableByAnyUser(BookPortion.BookNum), null).ToList();
				// Example: portion chapters 1-5 with 1 and 2 completed leaves 3, 4 and 5
				// incomplete.
				var incompleteChapters = portionAssignment.Chapters.FindAll(c => !completedChapters.Contains(c));

				// With every portion chapter finished in the previous task, nothing blocks this
				// task.
				if (incompleteChapters.Count == 0)
					return null;

				//Find portions of the blocking assignment of which some chapters are not completed yet
				blockingAssignments = blockingBookAssignments.ChapterAssignments.Where(ca => ca.Chapters.Intersect(incompleteChapters).Any()).ToList();

				//Remove chapters that have no conflict
				foreach (var c in blockingAssignments.SelectMany(ba => ba.Chapters))
					incompleteChapters.Remove(c);

				// Whatever remains after removing assigned chapters has no assignee. Example:
				// incomplete 3, 4 and 5, with an assignment holding 3 and 4, adds an assignment
				// with an empty user name for chapter 5.
				if (incompleteChapters.Count > 0)
					blockingAssignments.Add(new ChapterAssignment("", incompleteChapters));

				return prevTask;
			}

			/// <summary>Returns the first task that's not finished yet (if it's needed for the next stage), and all the assignments
			/// that need to wait for the task to be completed. The number of blocking assignments is returned in the out parameter
			/// "nbrBlocking".</summary>
			private Task GetBlockingTaskForStage(out string blockingStage,
				out List<ChapterAssignment> firstBlockingAssignments, out int nbrBlocking)
			{
				firstBlockingAssignments = null;
				nbrBlocking = 0;
				blockingStage = "";
				Task firstBlockingTask = null;
				// Walks from the stage before StageIndex down to stage 0. When StageIndex is 0 the
				// loop never runs, so the method returns null and blockingStage stays empty.
				for (int stageNum = StageIndex - 1; stageNum > -1; stageNum--)
				{
					Stage prevStage = progress.GetStage(stageNum);
					// blockingStage ends up holding the name of the stage where the search
					// stopped, or stage 0's name if no stage stopped it.
					blockingStage = prevStage.BestName;
					// firstBlockingTask is reset for each stage, but nbrBlocking keeps counting
					// across stages that are passed over.
					firstBlockingTask = null;
					foreach (var prevTask in prevStage.Tasks)
					{
						var blockingBookAssignments = prevTask.GetBookAssignments(BookNum);

						var completedChapters = prevTask.GetCompletedChapters(BookPortion,
							progress.ScrText.GetLastChapterEditableByAnyUser(BookPortion.BookNum), null).ToList();
						var incompleteChapters = portionAssignment.Chapters.FindAll(c => !completedChapters.Contains(c));

						if (incompleteChapters.Count == 0)
							continue;

						//Find portions of the blocking assignment of which some chapters are not completed yet
						var assignmentsWithUnfinishedChaptersInBook = blockingBookAssignments.ChapterAssignments.Where(
							ca => ca.Chapters.Intersect(incompleteChapters).Any()).ToList();

						// Unlike the list above, this one leaves out assignments held by this
						// row's user or by Team; it is only used to decide whether the task counts
						// as blocking.
						var blockingAssignments = blockingBookAssignments.ChapterAssignments.Where(
								ca => ca.Chapters.Intersect(incompleteChapters).Any() && ca.ParatextUser != UserName &&
									  ca.ParatextUser != "Team").ToList();

						// Check if book assigned to team
						if (blockingAssignments.Count == 0 && blockingBookAssignments.ChapterAssignments.Count > 0)
							continue;

						// Once the first blocker is found, later unfinished tasks only add to the
						// count.
						if (firstBlockingTask != null)
						{
							nbrBlocking++;
							continue;
						}
						firstBlockingTask = prevTask;
						firstBlockingAssignments = assignmentsWithUnfinishedChaptersInBook;

						//Remove chapters that have no conflict
						foreach (var c in firstBlockingAssignments.SelectMany(ba => ba.Chapters))
							incompleteChapters.Remove(c);

						if (incompleteChapters.Count > 0)
							firstBlockingAssignments.Add(new ChapterAssignment("", incompleteChapters));

						nbrBlocking++; // include the 1st one
					}

					// A blocker is treated as postponed when it has a prerequisite stage and its
					// availability waits on the previous task, by book or by chapter.
					bool postponed = firstBlockingTask != null && !string.IsNullOrEmpty(firstBlockingTask.PrerequisiteStageId) &&
						(firstBlockingTask.Availability == AvailabilityType.AfterPreviousTaskForBook ||
						firstBlockingTask.Availability == AvailabilityType.AfterPreviousTaskForChapter);
					// Check whether missing finished tasks are actually finished but postponed
					if (firstBlockingTask != null && (!(prevStage.Tasks[0].Id == firstBlockingTask.Id && postponed) ||
						progress.IsCompleteAtStage(firstBlockingTask.PrerequisiteStageId, BookNum)))
						break;
				}
				return firstBlockingTask;
			}

			/// <summary>Returns the first check that's not finished yet (in the previous stage), and all the assignments
			/// that need to wait for the check to be done. The number of blocking assignments is returned in the out parameter
			/// "nbrBlocking". Note that there are checks that have no assignments, which wait for other checks or tasks.</summary>
			private Check GetBlockingCheckForStage(out List<ChapterAssignment> firstBlockingAssignments, out int nbrBlocking)
			{
				firstBlockingAssignments = null;
				nbrBlocking = 0;
				// Reads the stage before StageIndex, so this needs StageIndex of at least 1.
				var prevStage = progress.GetStage(StageIndex - 1);
				var myCheckProgress = manager.GetOrCreate(BookNum);
				Check blockingCheck = null;
				// A project note check anywhere in the previous stage makes the
				// notes-assigned-to-me check redundant.
				bool userAssignmentsPossible = prevStage.Checks.All(ch => ch.Type != TaskType.NoteCheck);
				foreach (var chk in prevStage.Checks)
				{
					PostponedBook pb;
					// A book postponed to a different stage is not held up by this check here.
					bool stageSkipsCheck = chk.PostponedBooks.TryGetValue(BookNum, out pb) && pb.StageId != prevStage.Id;
					if (stageSkipsCheck)
						continue;
					// Ignore the notes-assigned-to-me check when the stage has a project notes check.
					if (!userAssignmentsPossible && chk.Type == TaskType.NotesAssignedToMeCheck)
						continue;
					var blockingBookAssignments = chk.GetBookAssignments(BookNum);

					// Issues are counted for the whole book, because the BookPriority carries no
					// portion.
					var numberOfIssues = myCheckProgress.GetNumberOfIssuesForTask(chk, null,
						new BookPriority(BookNum, null));
					if (numberOfIssues == 0)
						continue;

					if (blockingCheck != null)
					{
						nbrBlocking++;
						continue;
					}
					blockingCheck = chk;
					// Only checks whose users come neither from permissions nor from the check
					// data use the plan's chapter assignments.
					if (!chk.Type.UsersAssignedByPermission() && !chk.Type.UsersAssignedInData())
					{
						firstBlockingAssignments = blockingBookAssignments.ChapterAssignments;
						//Remove chapters that have already been done
						var incompleteChapters = new List<int>();
						// Example: if the last editable chapter is 5 and the assignments cover
						// 1-3, chapters 4 and 5 go into an assignment with an empty user name. A
						// count of 0 leaves the range empty.
						incompleteChapters.AddRange(Enumerable.Range(1, progress.ScrText.GetLastChapterEditableByAnyUser(BookNum)));
						foreach (var ca in firstBlockingAssignments)
							incompleteChapters.RemoveAll(c => ca.Chapters.Contains(c));
						if (incompleteChapters.Count > 0)
							firstBlockingAssignments.Add(new ChapterAssignment("", incompleteChapters));
					}
					nbrBlocking++; // include the 1st one
				}
				return blockingCheck;
			}
			/// <summary>
			/// The two partial waiting statuses stack an "available" marker over a waiting marker.
			/// WaitingOthers alone renders a "toggleBlocked:" link with the blockable-tasks
			/// tooltip, and any other status renders nothing.
			/// </summary>
			private string GetTaskStatusElement()
			{
				if (RowStatus == MyRowStatus.WaitingOthersPartial
					|| RowStatus == MyRowStatus.WaitingSelfPartial)
				{
					string waitingDetail =  RowStatus == MyRowStatus.WaitingOthersPartial ?
						"statusWaitingOthers" : "statusWaitingSelf";
					return "<div class='stackedStatus'><div class='statusAvailable'></div><div class='" + waitingDetail + "'></div></div>";
				}

				switch (RowStatus)
				{
					case MyRowStatus.Completed:
						return "<div class='statusCompleted'></div>";
					case MyRowStatus.Available:
						return "<div class='statusAvailable'></div>";
					case MyRowStatus.WaitingSelf:
						return "<div class='statusWaitingSelf'></div>";
					case MyRowStatus.WaitingOthers:
						return "<a class='statusWaitingOthers' href='toggleBlocked:' title='" + blockableTasksTooltipStr + "'></a>";
					default:
						return "";
				}
			}
		}

		/// <summary>For a plan with checks, additional information is required to visualize the "optional test" rows
		/// (Only used by the improved "All Tasks" tab.)</summary>
		protected partial class AllRowInfo : RowInfo
		{
			public bool OptionalChecksExpanded;
			private readonly TasksControl owningCtrl;
			private readonly int stageIndex;
			private readonly bool includeStageStatus;
			public readonly bool optionalCheck;
			private string stageClass;
			/// <summary>
			/// Set by TaskStatusHtml just before it picks the status renderer for the task type.
			/// </summary>
			private bool canChangeStatus;

			/// <summary>Determines the stage in which this check or task should be performed.</summary>
			public int RequiredStageIndex;
			/// <summary>
			/// Set as a side effect of reading CheckStatusHtml, so it only holds a value after that
			/// getter has run.
			/// </summary>
			public bool IsOriginalStageOfPostponedCheck;

			/// <summary>
			/// Cached from the check's type by the check-row constructor; rows built by the other
			/// constructors leave both flags false.
			/// </summary>
			private bool checkHasUserData;
			private bool checkUsesPermissions;
			private bool firstPortion;

			/// <summary>
			/// Builds a row that has no progress info, task or check; stageIndex keeps its default
			/// of 0.
			/// </summary>
			public AllRowInfo(ScrText scrText, Stage stage, BookPriority bookPortion, bool highlightStage, bool optionalCheck = false, int headerIndex = 0)
				: base(scrText, null, stage, bookPortion, null, null, headerIndex, false, highlightStage)
			{
				this.optionalCheck = optionalCheck;
			}

			public List<int> ExpandedStages { get; set; }

			public AllRowInfo(ScrText scrText, ReadOnlyProjectProgressInfo progress, Stage stage, int stageIndex, BookPriority bookPortion, bool highlightStage,
				bool includeStageStatus)
				: base(scrText, progress, stage, bookPortion, null, null, 0, false, highlightStage)
			{
				this.stageIndex = stageIndex;
				this.includeStageStatus = includeStageStatus;
			}

			public AllRowInfo(TasksControl owner, ScrText scrText, ReadOnlyProjectProgressInfo progress, Stage stage, int stageIndex,
				BookPriority bookPortion, Task task, int indexInGroup, bool highlightTask, bool highlightStage, bool firstPortion)
				: base(scrText, progress, stage, bookPortion, task, null, indexInGroup, highlightTask, highlightStage)
			{
				this.stageIndex = stageIndex;
				this.firstPortion = firstPortion;
				owningCtrl = owner;
				ExpandedStages = null;
			}

			public AllRowInfo(TasksControl owner, ScrText scrText, ReadOnlyProjectProgressInfo progress, Stage stage, int stageIndex,
				BookPriority bookPortion, Check check, int indexInGroup, bool highlightStage, bool firstPortion, bool optionalCheck = false)
				: base(scrText, progress, stage, bookPortion, null, check, indexInGroup, false, highlightStage)
			{
				this.stageIndex = stageIndex;
				this.firstPortion = firstPortion;
				owningCtrl = owner;
				ExpandedStages = null;
				this.optionalCheck = optionalCheck;
				checkHasUserData = Check.Type.UsersAssignedInData();
				checkUsesPermissions = Check.Type.UsersAssignedByPermission();
			}

			/// <summary>
			/// A stage is in progress when a task is in progress, or when fewer tasks are
			/// incomplete than there are tasks not done per project. Example: three tasks, one of
			/// them ManualByProject, with one incomplete gives 1 &lt; 2, so the stage is in
			/// progress. With no progress info the stage reads as not started.
			/// </summary>
			private string StageStatusStr
			{
				get
				{
					if (progress != null && progress.IsCompleteAtStage(stageIndex, BookNum))
						return completedStageStr;
					if (progress != null && (progress.GetInProgressTasks(stage, BookNum).Any() || 
						(progress.GetIncompleteTasks(stage, BookNum).Count() <
						stage.Tasks.Count(t => t.Type != TaskType.ManualByProject))))
					{
						return inProgressStageStr;
					}
					return notStartedStageStr;
				}
			}

			private string UserClassName
			{
				// Only users who may edit progress get a combo box for picking the assignee.
				get { return scrText.Permissions.CanEdit(PermissionType.Progress, (string)null) ? "namecombo" : "namelabel"; }
			}

			private bool IsIncompleteAssignmentRow
			{
				get
				{
					// The row placed just past the last real assignment stands for incomplete
					// chapters, but only when the owning control holds such an assignment.
					return IndexInGroup == BookAssignments.ChapterAssignments.Count
						&& owningCtrl.TryGetIncompleteAssignment(TaskBase, BookPortion, out _);
				}
			}

			private string UserColumnTooltip
			{
				get
				{
					if (Check != null && Check.Type == TaskType.NoteCheck && scrText.Permissions.CanEdit(PermissionType.Progress, null))
						return Localizer.Str("TasksControl_NotesCheckTooltip", "To change the assignment for a project note, open the project note.");
					return "";
				}
			}

			public override string RowId
			{
				get
				{
					// To uniquely identify a row when there are multiple rows for the same stage and task/check, we
					// need to include the index in the group where the chapter assignment is or would-be.
					return base.RowId + IndexInGroup.ToString();
				}
			}

			public override string UserName
			{
				get
				{
					// Rows within the assignment list take their user from it; the row after the
					// list takes the owning control's incomplete assignment, and any other row
					// gets an empty name.
					if (IndexInGroup < BookAssignments.ChapterAssignments.Count)
						return BookAssignments.ChapterAssignments[IndexInGroup].ParatextUser;
					if (owningCtrl.TryGetIncompleteAssignment(TaskBase, BookPortion, out var incompleteAssignment))
						return incompleteAssignment.ParatextUser;
					return "";
				}
			}

			protected override string CheckStatusHtml
			{
				get
				{
					// Optional checks and read-only progress never offer postpone or undo actions.
					bool canEditPlan = scrText.Permissions.CanEdit(PermissionType.Progress, null) && !progress.IsReadOnly
						&& !optionalCheck;

					bool isPostponed = Check.PostponedBooks.TryGetValue(BookNum, out var postponedBook)
						&& !optionalCheck;
					// A check postponed to another stage shows, on the stage it started in, which
					// stage it moved to.
					IsOriginalStageOfPostponedCheck = isPostponed && postponedBook.StageId != stage.Id;

					// Escape html characters in reason for postponing
					var postponeDetail = isPostponed && postponedBook.Reason != null
						? Regex.Replace(postponedBook.Reason, @"\s+", " ").Trim().EscapeHtml(true)
						: "";
					var postponeLink = isPostponed ? "undoPostpone" : "postpone";
					// Builds a title attribute fragment. Example: the reason "Needs\n review"
					// becomes " title='Reason for postponing:\nNeeds review'", with the text
					// localized.
					string postponeReason = !string.IsNullOrEmpty(postponeDetail)
						? string.Format(Localizer.Str("TasksControl_124", "{0}Reason for postponing:\n{1}"), " title='", postponeDetail + "'")
						: "";
					int nbrChecks;
					string chkStatus = GetCheckStatusInnerHtml(out nbrChecks,
						(checkHasUserData && IndexInGroup < UserIssues.Count) ? UserIssues[IndexInGroup] : null);
					if (IsOriginalStageOfPostponedCheck)
					{
						// Stage numbers are shown 1-based.
						int stageNumber = progress.GetStageIndex(postponedBook.StageId) + 1;
						chkStatus = "<span " + postponeReason + ">" + String.Format(postonedStageStr, stageNumber) + "</span>";
					}

					// Postpone choices appear only when a later stage exists, or on the last stage
					// when the check is already postponed there, so it can still be undone.
					if (stageIndex < progress.StageCount - 1 || (stageIndex == progress.StageCount - 1 && isPostponed))
					// plan has more stages, option for postponing
					{
						if (nbrChecks > 0)
						{
							if (!displayErrorStatus)
								return string.Format("<td{0}>{1}</td><td{0}></td>", stageClass, chkStatus);
							if (canEditPlan)
							{
								if (!isPostponed || manager.GetOrCreate(BookNum).CanUndoPostpone(Check))
								{
									// postponeLink serves as both the link scheme and the icon
									// class. RowId includes IndexInGroup, so the link handler can
									// tell rows of the same check apart.
									var link = $"href='{postponeLink}:{RowId}'";

									return string.Format("<td{0}><ul><li>{1}</li>"
										+ "<span class='postponeWrapper'>"
										+ "<li><a {2}><span class='{5}'>&#160;</span></a></li>"
										+ "<li><a{3} {2}>{4}</a></li></span>"
										+ "</ul></td>",
										stageClass, chkStatus, link, postponeReason,
										isPostponed ? unpostponeStr : postponeStr, postponeLink);
								}

								// Reached when the check is postponed but undo is not allowed; it
								// may still be postponed again when a later stage exists.
								if (stageIndex < progress.StageCount - 1)
								{
									var link = "href='postpone:" + RowId + "'";
									return string.Format("<td{0}><ul><li>{1}</li>"
										+ "<span class='postponeWrapper'>"
										+ "<li><a {2}><span class='postpone'>&#160;</span></a></li>"
										+ "<li><a {2}>{3}</a></li></span>"
										+ "</ul></td>",
										stageClass, chkStatus, link, postponeStr);
								}

							}
						}
					}

					// Undo is still offered when there are no issues, or on the last stage.
					if (canEditPlan && isPostponed && manager.GetOrCreate(BookNum).CanUndoPostpone(Check))
					{
						var link = "href='undoPostpone:" + RowId + "'";
						return string.Format("<td{0}><ul><li>{1}</li>"
							+ "<span class='postponeWrapper'>"
							+ "<li><a {2}><span class='undoPostpone'>&#160;</span></a></li>"
							+ "<li><a{3} {2}>{4}</a></span></li>"
							+ "</ul></td>",
							stageClass, chkStatus, link, postponeReason, unpostponeStr);
					}

					// With no actions, the status spans both columns.
					return string.Format("<td colspan='2'{0}>{1}</td>", optionalCheck ? " class='optionalCheckLastCell'" : stageClass, chkStatus);
				}
			}

			protected override string TaskStatusHtml
			{
				get
				{
					// Rows past the last assignment take the chapters no one accounts for;
					// otherwise the row uses its own assignment, but only when that assignment
					// names a user.
					var undefinedAssignment = IndexInGroup > BookAssignments.ChapterAssignments.Count - 1
						? GetUnaccountedForChaptersAssignment()
						: BookAssignments.ChapterAssignments.Count > 0 &&
						!string.IsNullOrEmpty(BookAssignments.ChapterAssignments[IndexInGroup].ParatextUser)
							? BookAssignments.ChapterAssignments[IndexInGroup]
							: null;

					// An unaccounted-for assignment with no user and no chapters means there is
					// nothing to show for this row.
					if (undefinedAssignment != null && string.IsNullOrEmpty(undefinedAssignment.ParatextUser) && (undefinedAssignment.Chapters.Count < 1))
						undefinedAssignment = null;

					var user = undefinedAssignment != null ? undefinedAssignment.ParatextUser : "";
					var myUserAssignment = manager
						.GetOrCreate(BookNum)
						.GetAvailableAssignmentForPortion(stage, TaskBase, user, BookPortion, forDisplay: true);

					string waitMessage;
					GetWaitMessage(progress, Task, BookPortion, user, myUserAssignment, out waitMessage);
					// If no user could be found that has to do the task,
					// show wait message, but only provided no chapters have been completed (TE-8395)
					if ((string.IsNullOrEmpty(user) || undefinedAssignment != null) &&
						myUserAssignment == null &&
						!Task.GetCompletedChapters(BookNum, chaptersInBook, null).Any())
					{
						// The wait message fills both columns when no one is found to do the task
						// and no chapter of the book is complete yet.
						return string.Format("<td{0} colspan='2'>{1}</td>",
							GetCellClass(IndexInGroup, true, null, progress.IsReadOnly), waitMessage);
					}

					// Progress editors can always change status; other users can only on rows
					// assigned to themselves or to Team.
					canChangeStatus = scrText.Permissions.CanEdit(PermissionType.Progress, null) ||
						(undefinedAssignment != null &&
						 (undefinedAssignment.ParatextUser == scrText.User.Name ||
						  undefinedAssignment.ParatextUser == "Team"));

					// The task type picks the renderer: by chapter, by book, or otherwise per
					// project.
					if (Task.Type == TaskType.ManualByChapter)
						return GetChapterTaskStatus(undefinedAssignment, myUserAssignment, waitMessage);

					if (Task.Type == TaskType.ManualByBook)
						return GetBookTaskStatus(IndexInGroup, canChangeStatus, waitMessage);

					return GetProjectTaskStatus(IndexInGroup, canChangeStatus);
				}
			}
		}
	}
}
