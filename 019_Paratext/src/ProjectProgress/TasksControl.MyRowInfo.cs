#region Using directives
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using NetLoc;
using Paratext.Base;
using Paratext.Base.Themes;
using Paratext.Data;
using Paratext.Data.Checking;
using Paratext.Data.ProjectComments.Filters;
using Paratext.Data.ProjectFileAccess;
using Paratext.Data.ProjectProgress;
using Paratext.Data.Repository;
using Paratext.Data.Users;
using PtxUtils;
using PtxUtils.Text;
using SIL.Scripture;
#endregion

namespace Paratext.ProjectProgress
{
	public partial class TasksControl : ProgressUserControl
	{
		#region Protected classes

		protected partial class MyRowInfo : RowInfo
		{
			private readonly string selectedUserName;

			private readonly string assignedUserName;

			//What portions do we need for this userName?
			private ChapterAssignment portionAssignment;

			private ChapterAssignment availableAssignment;

			//Our issue count, if this is a check
			private UserIssueCount userIssues;

			public enum MyRowType
			{
				//"No tasks found" row
				NoTasks,

				//Task row
				TaskRow,

				CheckRow,

				//Book not in the project plan row
				BookNotInPlan,

				//Row with just buttons to show and to hide more tasks
				MoreRow,
				FewerRow,

				//Row heading the tasks being worked on
				ActiveTasksRow,

				//Row for showing blocked tasks, if any
				BlockedTasksRow,

				//Row displayed if no more blocked tasks
				NoMoreRow,

				//Horizontal borderline rows for at beginning and end of groups
				BorderRow,

				//Row blank above footer
				PreFooterRow,

				//Row at end of scrollable part of table
				FooterRow,

				//The names the task list makes the rows above under: the rows to show more or fewer tasks, the one ending
				//a portion's tasks, and the message for no tasks at all or none shown
				ShowMoreRow = MoreRow,
				ShowLessRow = FewerRow,
				EndOfPortionRow = NoMoreRow,
				NoTasksAssigned = NoTasks,
				NoVisibleTasks = NoTasks
			}

			public readonly MyRowType RowType;

			public enum MyRowStatus
			{
				None,

				Available,

				Completed,

				WaitingOthers,

				WaitingOthersPartial,

				WaitingSelf,

				WaitingSelfPartial,
			}

			public readonly MyRowStatus RowStatus;

			private string blockedReason;
			private string blockedTooltip;

			/// <summary>
			/// Use this row type for any util type rows like no task rows, pretask, post task or filler rows
			/// </summary>
			public MyRowInfo(ScrText scrText, BookPriority bookPortion, MyRowType rowType, string selectedName = "") : base(scrText, null, null, bookPortion, null, null, 0, false, false)
			{
				RowType = rowType;
				selectedUserName = selectedName;
				assignedUserName = scrText.User.Name;
			}

			/// <summary>
			/// Use this row type for task view forms
			/// </summary>
			/// <param name="scrText">Context the tasks are in</param>
			/// <param name="progress">Project progress that gets info about the progress of the task</param>
			/// <param name="stage">Stage the task is something within</param>
			/// <param name="bookPortion">BookPortion the which the task is a part of</param>
			/// <param name="indexInGroup">Position of the row within its group; 0 for the first row.</param>
			/// <param name="task">The task this row is for</param>
			/// <param name="selectedName">The user tasks are currently being displayed for</param>
			/// <param name="assignedName">The user tasks are assigned to</param>
			public MyRowInfo(ScrText scrText, ReadOnlyProjectProgressInfo progress, Stage stage, BookPriority bookPortion, int indexInGroup, Task task, string selectedName, string assignedName)
				: base(scrText, progress, stage, bookPortion, task, null, indexInGroup, false, false)
			{
				RowType = MyRowType.TaskRow;
				selectedUserName = selectedName;
				assignedUserName = assignedName;
				portionAssignment = TaskBase.GetChapterAssignment(BookPortion, assignedUserName, NumChapters);
				availableAssignment = manager.GetOrCreate(BookNum).GetAvailableAssignmentForPortion(stage, TaskBase, assignedUserName, BookPortion, true);

				RowStatus = GetTaskStatus();
			}

			/// <summary>
			/// Use this row type for check view forms
			/// </summary>
			/// <param name="scrText">The context the check is in</param>
			/// <param name="progress">Progress info that allows us to check the progress of the check</param>
			/// <param name="stage">Stage the check is part of</param>
			/// <param name="bookPortion">The book priority the check is displayed for covering all the data displayed for all chapters here</param>
			/// <param name="indexInGroup">Position of the row within its group.
			/// Used here only to determine if this is the first row in the group to display the group label.</param>
			/// <param name="check">The check we are displaying an issue count for</param>
			/// <param name="selectedUser">The user these tasks are displayed for</param>
			/// <param name="assignedName">The user that has been assigned this task</param>
			public MyRowInfo(ScrText scrText, ReadOnlyProjectProgressInfo progress, Stage stage, BookPriority bookPortion, int indexInGroup, Check check, string selectedUser, string assignedName) : base(scrText, progress, stage, bookPortion, null, check, indexInGroup, false, false)
			{
				RowType = MyRowType.CheckRow;
				selectedUserName = selectedUser;
				assignedUserName = assignedName;
				portionAssignment = TaskBase.GetChapterAssignment(BookPortion, assignedUserName, NumChapters);
				availableAssignment = manager.GetOrCreate(BookNum).GetAvailableAssignmentForPortion(
					stage, TaskBase, assignedUserName, BookPortion, true);
				if (Check.Type.UsersAssignedInData())
				{
					CheckResultBase results = manager.GetOrCreate(BookNum).GetCheckResult(Check);
					userIssues = results?.GetUserIssues(assignedUserName, BookPortion, true).SingleOrDefault();
				}

				int unused;
				GetCheckStatusInnerHtml(out unused, userIssues);
				// RowStatus is readonly and is fixed here once; later changes to the issue count
				// are not reflected in the status class until the row is rebuilt.
				RowStatus = unused == 0 ? MyRowStatus.Completed : MyRowStatus.Available;
			}

			protected override string CheckStatusHtml
			{
				get
				{
					int status;
					// The out value is the count of outstanding issues from
					// GetCheckStatusInnerHtml; the constructor maps zero to Completed and anything
					// else to Available, and GetHtml picks the status div class from that mapping.
					string innerHTML = GetCheckStatusInnerHtml(out status, userIssues);

					return $"<td colspan='2'>{innerHTML}</td>";
				}
			}

			protected override string TaskStatusHtml
			{
				get
				{
					//Blocked rows don't have buttons, update whole div
					if (RowStatus == MyRowStatus.WaitingOthers ||
						RowStatus == MyRowStatus.WaitingOthersPartial
						&& Task.Type == TaskType.ManualByBook)
					{
						// The tooltip, when present, goes on an info icon beside the reason.
						return blockedTooltip == null ? "<td>" + blockedReason + "</td>"
							: "<td>" + blockedReason + " <span class='infoIcon' title='" + blockedTooltip + "'>&#160;</span></td>";
					}

					//Rows with buttons should have the updates to status elements moved so that the buttons don't need to be reloaded
					if (Task.Type == TaskType.ManualByChapter)
					{
						switch (RowStatus)
						{
							case MyRowStatus.Available:
							case MyRowStatus.Completed:
							case MyRowStatus.WaitingOthersPartial:
							case MyRowStatus.WaitingSelfPartial:
								return GetTaskStatusWithButtons();

							case MyRowStatus.WaitingSelf:
								return "<td>" + blockedReason + "</td>";

							default:
								return "";
						}
					}

					// Book and project tasks have no buttons; Available and Completed count as
					// done, and every other status counts as blocked.
					bool done = (RowStatus == MyRowStatus.Available || RowStatus == MyRowStatus.Completed);
					if (Task.Type == TaskType.ManualByBook)
					{
						return GetBookTaskStatus(IndexInGroup, done, blockedReason);
					}

					return GetProjectTaskStatus(IndexInGroup, done);
				}
			}

			public override string UserName { get { return assignedUserName; } }

			public override string GetHtml(bool isReadOnly = false)
			{
				string cl = GetCellClass(IndexInGroup, false);

				if (RowType == MyRowType.NoTasks)
				{
					string message = string.Format(noAvailableTasksStr, selectedUserName, BookPortion != null ? CanonX.BookIdToName(BookId) : selectedScripturePortionStr);
					return "<td class='notasks'>" + message + "</td>";
				}

				if (RowType == MyRowType.BookNotInPlan)
				{
					return ProgressViewsForm.BookNotInPlanMessage(BookNum, false, false);
				}

				if (RowType == MyRowType.BlockedTasksRow)
				{
					return "<td></td><td class='blockedRow'><a class='blockedLink' title='" + blockedTasksTooltipStr + "' href='toggleBlocked:'>"
						+ "<div class='statusWaitingOthers'></div>"
						+ "</a></td>";
				}

				if (RowType == MyRowType.MoreRow || RowType == MyRowType.FewerRow)
				{
					string tip = "";
					if (RowType == MyRowType.MoreRow)
						tip = Localizer.Str("TasksControl_105", "Show more tasks for {0}");
					else
						tip = Localizer.Str("TasksControl_106", "Show fewer tasks for {0}");
					tip = string.Format(tip, BookPortion);
					return "<td></td>" // icon border
						+ "<td colspan='6'><div></div><a class='togglePortionLink' href='togglePortion:" + BookPortion.IdNumber + "'>"
						+ tip
						+ "</a></td>";
				}

				//There are no more rows of tasks being displayed for this book
				if (RowType == MyRowType.NoMoreRow)
				{
					string tip = string.Format(
						Localizer.Str("TasksControl_107", "No more tasks assigned for {0}"),
						BookPortion);

					return "<td></td>" // icon border
						+ "<td colspan='6' class='noMore'><div></div><div>" + tip + "</div></td>";
				}

				if (RowType == MyRowType.BorderRow)
				{
					return "<td></td><td class='borderRow'></td><td class='borderRow'></td><td class='borderRow'></td><td class='borderRow'></td><td class='borderRow'></td>";
				}

				if (RowType == MyRowType.FooterRow || RowType == MyRowType.PreFooterRow)
				{
					return "<td></td><td></td>";
				}

				if (TaskBase.IsUnrecognized)
					return $"<td colspan='2'>{unrecognizedTaskOrCheckStr}</td>";

				StringBuilder colBuilder = new StringBuilder();
				string chapterRange = "";
				// Tasks whose assignment cannot be changed show the book portion's own chapter
				// selection; assignable by-chapter tasks show the assigned range only when it is
				// not the whole book.
				if (!type.CanBeAssigned())
				{
					// Assignment rules for a manual-by-book task cannot be changed because we assume one
					// person will do it all. However, a book assignment can be for part of the book,
					// so we don't want it to look like it includes the whole book.
					if (!BookPortion.AllChaptersSelected)
						chapterRange = BookPortion.SelectedChapters;
					// Otherwise chapterRange stays ""
				}
				else if (type.AssignedByChapters() && portionAssignment != null &&
					portionAssignment.Chapters.Count != NumChapters)
				{
					chapterRange = portionAssignment.ChaptersStr;
				}

				if (RowType == MyRowType.TaskRow)
				{
					string desc = "";
					if (Task.BestDescription.Length > 0)
					{
						desc = "<a href='viewtaskdesc:" + RowId + "'>" + Task.BestName + "</a>";
					}
					else
					{
						desc = Task.BestName;
					}
					// Only the first row of a group shows the name, so grouped rows read as one
					// label.
					desc = IndexInGroup == 0 ? desc : "&#160;";

					colBuilder.AppendFormat("<td></td><td{0}>{5}" /* icon border td */
						+ "<div>{1}</div>" /* icon div */
						+ "</td><td></td>" /* whitespace filler */
						+ "<td{0}>" /* description td */
						+ "<ul><li></li>" /* for border lines */
						+ "<li groupindex='{2}' id='{3}' class='namelabel'>{4} </li>",
						cl, desc, IndexInGroup, ProjectProgressUtils.ToSafeId(Task.Id), UserFilter.GetLocalizedUsername(assignedUserName), GetTaskStatusElement()); //add the div for the variable elements

					if (Task.Type == TaskType.ManualByProject)
					{
						colBuilder.AppendFormat("<li id='ref'>{0}</li>", scrText.Name);
					}
					else
					{
						colBuilder.AppendFormat("<li id='ref' title='{0} {1}'>{0} {2}</li>", BookId, chapterRange, ElipsedChapters(chapterRange));
					}

					colBuilder.Append("</ul></td><td></td>");

					colBuilder.Append(TaskStatusHtml);
				}
				else //CheckRow
				{
					string assignUser = Check.Type.UsersAssignedByPermission()
						? ProjectProgressAssignmentUtils.GetUsersWithPermission(
							scrText, Check, false, "assignPerm:" + RowId)
						: UserFilter.GetLocalizedUsername(assignedUserName);
					colBuilder.AppendFormat("<td></td>" //icon border td
						+ "<td{0}>" //issue count td
						+ "<div class='{8}'>&#160;</div>" //div for variable status element
						+ "<div>{1}</div>" //div for issue count or filler of same size
						+ "</td><td></td>" //whitespace filler
						+ "<td{0}>" //description td
						+ "<ul><li></li>" //for border lines
						+ "<li groupindex='{2}' id='{3}' class='namelabel'>{4} </li>" //task name and id for js to use
						+ "<li id='ref' title='{5} {6}'>{5} {7}</li></ul></td>" //set title and formattedReference element title and li text
						+ "<td></td>", //whitespace filler
						cl, IndexInGroup == 0 ? GetCheckDescriptionHyperlinked() : "&#160;", IndexInGroup, ProjectProgressUtils.ToSafeId(Check.Id), assignUser, BookId, chapterRange, ElipsedChapters(chapterRange), RowStatus == MyRowStatus.Available ? "statusAvailable" : "statusCompleted");
					colBuilder.Append(CheckStatusHtml);
				}

				return colBuilder.ToString();
			}

			protected override List<UserIssueCount> GetUserIssues()
			{
				CheckResultBase results = manager.GetOrCreate(BookNum).GetCheckResult(Check);
				return results?.GetUserIssues(assignedUserName, BookPortion, true).ToList() ?? new List<UserIssueCount>();
			}

			public override string ToString()
			{
				if (stage == null)
					return "Heading row";
				if (Check == null)
					return "Task: " + Task.BestName;
				return "Check: " + Check.GetDescription(scrText);
			}

			public static bool IsLastRowBlockedEntry(List<RowInfo> rows)
			{
				if (rows.Count == 0)
				{
					return false;
				}

				// Precondition: every row in the list is a MyRowInfo, or the cast throws.
				MyRowInfo lastRow = (MyRowInfo)rows[rows.Count - 1];
				return lastRow.RowType == MyRowType.BlockedTasksRow;
			}

			/// <summary>
			/// For use with ManualByChapter only. We need to merge the elements together with css to maintain formatting.
			/// </summary>
			private string GetTaskStatusWithButtons()
			{
				int chaptersDone;
				string completedChapters = GetCompletedChaptersStr(availableAssignment, out chaptersDone);

				// Precondition: portionAssignment holds at least one chapter, otherwise this
				// divides by zero. For example, 3 of 12 chapters done gives 3 * 100 / 12 = 25
				// percent, drawn below as a 50px bar.
				int percent = chaptersDone * 100 / portionAssignment.Chapters.Count;

				GetToggleMultipleChaptersSettings(availableAssignment, null, chaptersDone,
					out var addAction, out var addCl, out var addTip);


				int newChapter = Task.FindNextChapterToComplete(BookPortion,
					chaptersInBook, availableAssignment, availableAssignment);
				// A chapter number of -1 means there is no next chapter to complete; a Viewer
				// licence also disables the add button for any chapter above 1000.
				bool newChapterDisabled = newChapter == -1 || (scrText.Permissions.LicenseType == ProjectLicenseType.Viewer && newChapter > 1000);

				string blockedStatus = "";
				if (RowStatus == MyRowStatus.WaitingOthersPartial ||
					RowStatus == MyRowStatus.WaitingSelfPartial)
				{
					// The chapters still being waited on are the assigned chapters that are not
					// yet available, e.g. assigned 1-10 with 1-4 available leaves 5-10.
					ChapterAssignment waitingAssignment = portionAssignment.GetMissingChapters(availableAssignment);
					blockedStatus = "<div id='waitMessage'>" +
						"<span class='waitingLabel' title='" + (blockedTooltip ?? blockedReason) + "'>; "
						+ chaptersWaitingStr + " " + waitingAssignment.ChaptersStr
						+ "</span></div>";
				}

				StringBuilder description = new StringBuilder();

				//Icon border
				description.AppendFormat("<td{0}>" +
					//Span to be able to set the default font size for this element
					"<span class='exStatus'><ul>" +
					//Checkbox
					"<li><a href='{4}:{1}' class='{5}' title='{8}'>&#160;</a></li>" +
					//Progress bar
					"<li id='progress'>" +
					//Changeable summary based on status, always completed chapters + status
					//Completed chapters
					"<span id=progressSummary{13}><div id=completedMessage>" +
					"<a href='selectChapter:{1}'{9}>{10}" +
					"</a></div>" +
					//maybe wait message
					"{11}</span>" +
					//Bar indicating percent complete
					"<div id='bar' style='width:{12}px'></div></li>" +
					//Remove chapter +
					"<li><a href='subtractChapter:{1}' class='subtractChapter{2}' title='{6}'>&#160;</a></li>" +
					//Add chapter +
					"<li><a href='addChapter:{1}' class='addChapter{3}' title='{7}'>&#160;</a></li></ul></span>" +
					"</td>",
					GetCellClass(IndexInGroup, false), //style classes for hover highlights
					RowId, //where the actions for this row will send user
					string.IsNullOrEmpty(completedChapters) ? "Disabled" : "",
					newChapterDisabled ? "Disabled" : "",
					addAction, addCl, removeChapterTooltipStr, addChapterTooltipStr, addTip,
					//completed and available titles
					" title='" + selectCompletedChaptersTooltipStr + "'",
					"<span class=completedStr>" + completedChaptersStr + "</span> " + (!string.IsNullOrEmpty(completedChapters) ? completedChapters : noChaptersStr),//completed chapter string
					blockedStatus,
					2 * percent, //percent as width of "bar"
					blockedStatus.Length > 0 ? " class='twoPartSummary'" : ""); //class for subparts
				return description.ToString();
			}

			private MyRowStatus GetTaskStatus()
			{
				blockedReason = null;
				MyRowStatus myRowStatus = MyRowStatus.None;
				bool blocked = false;
				int numBlockingStages = 0;
				Check prevCheck = null;
				Task prevTask = null;
				List<ChapterAssignment> prevAssignments = new List<ChapterAssignment>();
				string blockingTooltip = null;

				StringBuilder tooltip = new StringBuilder();
				// Rows without a task or without an assignment for this user get no status and no
				// blocked text.
				if (Task == null || portionAssignment == null)
					return MyRowStatus.None;

				// Order matters here: completion is tested before availability, so a fully done
				// portion shows Completed even when it is also fully available.
				GetCompletedChaptersStr(availableAssignment, out var chaptersDone);
				if (chaptersDone == portionAssignment.Chapters.Count)
					return MyRowStatus.Completed;
				if (availableAssignment?.Chapters.Count == portionAssignment.Chapters.Count)
					return MyRowStatus.Available;
				if (Task.Availability.DependsOnStage())
				{
					Stage previousStage = progress.GetStage(Task.PrerequisiteStageId);
					//If the previous stage is completed then don't block by anything
					if (progress.IsCompleteAtStage(previousStage.Id, BookPortion))
						return MyRowStatus.Available;
					TaskAndCheckProgress user = manager.GetOrCreate(BookNum);
					bool issuesExistForOneTask = false;
					bool issuesExistForOtherUsers = false;
					bool hasMyIssuesForCheck = false;
					foreach (var taskOrCheck in previousStage.TasksAndChecks)
					{
						if (taskOrCheck is Check check)
						{
							//Issues based check
							if (check.Type.UsersAssignedInData())
							{
								var result = user.GetCheckResult(check);
								if (result == null)
									continue;
								//See how many users have issues
								var allUserIssues = result.GetUserIssues(BookPortion).ToList();
								//See if it's for me or the team only
								var myIssues = result.GetUserIssues(BookPortion).Where(r => (r.NumberIssues > 0 && r.UserName == UserName) || r.SpecialName);
								//See if there are issues for me
								hasMyIssuesForCheck = myIssues.ToList().Count > 0;
								issuesExistForOneTask |= hasMyIssuesForCheck;

								//See if there are more users assigned with issues than the only issue I have (or the team) for blocking others
								issuesExistForOtherUsers |= allUserIssues.Count > myIssues.ToList().Count;
								continue;
							}

							//Spelling or Biblical term notes are assigned to a permission holder
							List<string> permissionHolders = check.GetUsersWithPermission(this.scrText).ToList();
							if (check.Type.UsersAssignedByPermission())
							{
								// For permission-assigned checks, holding the permission makes the
								// notes this user's own; otherwise they belong to whoever holds
								// it.
								hasMyIssuesForCheck = (check.Type == TaskType.SpellingNoteCheck && permissionHolders.Contains(UserName)
									|| check.Type == TaskType.RenderingNoteCheck && permissionHolders.Contains(UserName));

								issuesExistForOneTask |= hasMyIssuesForCheck;
								issuesExistForOtherUsers |= !hasMyIssuesForCheck;
								continue;
							}
						}

						// Issues assigned to "Team" are counted as this user's own as well.
						int myIssuesInBook = user.GetNumberOfIssuesForUser(taskOrCheck.Id, UserName)
							+ user.GetNumberOfIssuesForUser(taskOrCheck.Id, "Team");
						issuesExistForOneTask |= myIssuesInBook > 0;

						//If there are more than my issues then team members being blocked by me
						int allIssuesInBook = 0;
						// Every chapter of the book is summed, to match the whole-book count of
						// this user's own issues.
						for (int chapter = 1; chapter <= NumChapters; chapter++)
						{
							allIssuesInBook += user.GetNumberOfIssuesForTask(taskOrCheck.Id, chapter);
						}
						issuesExistForOtherUsers |= allIssuesInBook > myIssuesInBook;
					}
					ChapterAssignment assignmentDependedOn = portionAssignment.GetMissingChapters(availableAssignment);
					bool hasAssignmentDependedOnChapters = portionAssignment.Chapters.Any(c => !assignmentDependedOn.Chapters.Contains(c));
					blockedReason = blockedByStageStr + " " + previousStage.BestName;
					// With no own issues in the previous stage, the task waits wholly on others.
					// It also waits on others when others have issues, nothing is available yet,
					// and either this user has no issues in the last check examined or none of the
					// assigned chapters are available.
					if (!issuesExistForOneTask
					//If issues for this user may have converted and some for other users exist, show assigned status
					|| (issuesExistForOtherUsers && availableAssignment == null
						&& (!hasMyIssuesForCheck || !hasAssignmentDependedOnChapters)))
					{
						myRowStatus = MyRowStatus.WaitingOthers;
						blocked = true;
					}
					else if (issuesExistForOtherUsers)
					{
						myRowStatus = MyRowStatus.WaitingOthersPartial;
						blocked = true;
					}
					else if (availableAssignment != null)
					{
						// Only this user's own issues block the stage, so the status returns at
						// once with the stage blocked reason and no tooltip.
						return MyRowStatus.WaitingSelfPartial;
					}
					else
					{
						return MyRowStatus.WaitingSelf;
					}

					//If we are blocked by a task continue with stage logic
					string tooltipUserName;
					prevAssignments.Clear();
					prevTask = GetBlockingTaskForStage(out tooltipUserName, out prevAssignments, out numBlockingStages);

					// No blocking task found but incomplete tasks remain in the stage, so the
					// block is treated as this user's own.
					if (prevTask == null && progress.AnyIncompleteTasks(previousStage, BookNum, portionAssignment))
					{
						return MyRowStatus.WaitingSelf;
					}

					if (prevTask != null)
					{
						blockingTooltip = GetBlockingUsersTooltip(prevAssignments, prevTask, numBlockingStages == 1);
						blockedReason = blockedByStageStr + " " + tooltipUserName;
					}
					else
					{
						prevCheck = GetBlockingCheckForStage(out prevAssignments, out numBlockingStages);

						if (prevCheck == null)
							return MyRowStatus.Available;

						blockingTooltip = GetBlockingUsersTooltipForCheck(prevAssignments, prevCheck, numBlockingStages == 1);
					}
				}

				// Task-chain blocking is examined only when the stage logic above has not already
				// decided the task is blocked.
				if (!blocked)
				{
					//Get first task blocking this one
					List<ChapterAssignment> currentAssignments;
					List<int> blockingChaptersCompleted;
					Task blockingTask = GetBlockingTask(Task, out currentAssignments, out blockingChaptersCompleted);
					//No block, so available. Can't be none as portion has not been completed
					if (blockingTask == null)
						return MyRowStatus.Available;

					blockedReason = waitingForTaskStr + " " + blockingTask.BestName;
					// The blocking task has finished every chapter assigned here, so what remains
					// is this user's own work.
					if (blockingChaptersCompleted.Count == portionAssignment.Chapters.Count)
					{
						if (availableAssignment != null)
							return MyRowStatus.WaitingSelfPartial;

						return MyRowStatus.WaitingSelf;
					}
					//Find the furthest in the chain blocking this task
					numBlockingStages = 1;
					//Assign last to these, as that information will be needed by tooltip
					prevTask = blockingTask;
					prevAssignments = currentAssignments;
					Task prevPrevTask = GetBlockingTask(blockingTask, out currentAssignments, out blockingChaptersCompleted);
					while (prevPrevTask != null)
					{
						numBlockingStages++;
						prevTask = prevPrevTask;
						prevAssignments = currentAssignments;
						prevPrevTask
							= GetBlockingTask(prevPrevTask, out currentAssignments, out blockingChaptersCompleted);
					}
				}

				//Show title for tooltip if we are blocked by more than one check/task
				bool includeTitle = true;
				// Several blockers get a grouped summary line naming the first one, and the
				// per-user tooltip then drops its own heading to avoid repeating it.
				if (numBlockingStages > 1)
				{
					includeTitle = false;
					//Add title for blocked by X stages, as these are grouped together
					if (prevCheck != null)
					{
						tooltip.Append(string.Format("{0} {1} {2}\n", Localizer.Str("TasksControl_108", "Waiting for"), numBlockingStages, Localizer.Str("TasksControl_109", "checks")) + Localizer.Str("TasksControl_110", "First check:") + " " + prevCheck.GetDescription(scrText));
					}
					else
					{
						tooltip.Append(string.Format("{0} {1} {2}\n", Localizer.Str("TasksControl_111", "Waiting for"), numBlockingStages, Localizer.Str("TasksControl_112", "tasks")) + Localizer.Str("TasksControl_113", "First task:") + " " + prevTask.BestName);
					}
				}
				//No summary but has a tooltip
				if (string.IsNullOrEmpty(blockingTooltip))
				{
					// Reached when the stage logic set no tooltip. Precondition: prevTask and
					// prevAssignments were filled by the chain walk or by the stage lookup.
					blockingTooltip = GetBlockingUsersTooltip(prevAssignments, prevTask, includeTitle);
				}

				tooltip.Append(blockingTooltip);
				blockedTooltip = tooltip.ToString();

				//Did we get MyRowStatus.WaitingOthersPartial?
				if (blocked)
				{
					return myRowStatus;
				}

				// Some chapters are already available despite the block, so the row is only partly
				// waiting on others.
				if (availableAssignment != null)
				{
					return MyRowStatus.WaitingOthersPartial;
				}

				//Get reason
				string reason = numBlockingStages > 1 ? Localizer.Str("TasksControl_114", "Blocked by {0} tasks")
					: Localizer.Str("TasksControl_115", "Blocked by {0} task");
				if (prevCheck != null)
				{
					reason = numBlockingStages > 1 ? Localizer.Str("TasksControl_116", "Blocked by {0} checks")
						: Localizer.Str("TasksControl_117", "Blocked by {0} check");
				}
				blockedReason = string.Format(reason, numBlockingStages);

				return MyRowStatus.WaitingOthers;
			}

			private static string GetBlockingUser(string userName)
			{
				return string.IsNullOrEmpty(userName)
					? UserFilter.unassignedStr
					: Localizer.Str("TasksControl_118", "Assigned to") + " " + userName;
			}

			/// <summary>
			/// Builds the tooltip telling who the blocking task is assigned to
			/// </summary>
			private string GetBlockingUsersTooltip(List<ChapterAssignment> chapterAssignments, Task blockingTask, bool includeHeading)
			{
				// Precondition: the list holds at least one assignment; the first one decides
				// whether a single "assigned to" line is enough.
				ChapterAssignment completeTaskAssignment = chapterAssignments[0];
				StringBuilder tooltip = new StringBuilder();

				if (includeHeading)
				{
					tooltip.Append(waitingForTaskStr + " " + blockingTask.BestName);
				}

				// A book task, or another user's assignment that covers every chapter editable by
				// anyone, is shown as one owner line rather than per chapter range.
				if (blockingTask.Type == TaskType.ManualByBook ||
					completeTaskAssignment.ParatextUser != UserName
						&& chapterAssignments[0].Chapters.Count
						== scrText.GetLastChapterEditableByAnyUser(BookNum))
				{
					// A whole book or a book task: only show who it is assigned to
					tooltip.Append("&#013;&#010;   " + GetBlockingUser(completeTaskAssignment.ParatextUser));
				}
				else
				{
					foreach (ChapterAssignment assignment in chapterAssignments)
					{
						tooltip.Append("&#013;&#010;   " + assignment.ChaptersStr + " " + GetBlockingUser(assignment.ParatextUser));
					}
				}

				return tooltip.ToString();
			}

			private string GetBlockingUsersTooltipForCheck(List<ChapterAssignment> chapterAssignments, Check blockingCheck, bool includeHeading)
			{
				StringBuilder tooltip = new StringBuilder();

				//Handle checks assigned by permission, like spelling or biblical term
				if (blockingCheck.Type.UsersAssignedByPermission())
				{
					if (includeHeading)
					{
						string issueCheckType
							= blockingCheck.Type == TaskType.SpellingNoteCheck ? Localizer.Str("TasksControl_119", "spelling")
							: Localizer.Str("TasksControl_120", "biblical term");
						tooltip.Append(Localizer.Str("TasksControl_121", "Waiting for unresolved ") + issueCheckType
							+ Localizer.Str("TasksControl_122", " discussion notes"));//No %s as placement for issue type changes between languages
					}

					//Get which user has the permission, and add appropriate tooltip info
					bool unused;
					ProjectProgressAssignmentUtils.GetUserNameWithPermissionAndTooltip(scrText, blockingCheck, out unused, out var permissionUser);
					tooltip.Append("&#013;&#010;" + permissionUser);
				}
				//Handle checks where assignments are made by user - project notes and issue checks
				else if (blockingCheck.Type.UsersAssignedInData())
				{
					if (includeHeading)
					{
						tooltip.Append(Localizer.Str("TasksControl_123", "Waiting for unresolved " + blockingCheck.GetDescription(scrText)));
					}

					TaskAndCheckProgress user = manager.GetOrCreate(BookNum);
					// Only users with outstanding issues are listed; a single entry may be this
					// user's own or unassigned.
					var issueCounts = user.GetCheckResult(blockingCheck).GetUserIssues(BookPortion)
						.Where(r => r.NumberIssues > 0).ToList();
					if (issueCounts.Count == 1)
					{
						//Only one user, can be mine
						tooltip.Append("&#013;&#010;   " + GetBlockingUser(issueCounts.First().UserName));
					}
					else
					{
						//If there are multiple users they can't be mine
						tooltip.Append("&#013;&#010;Assigned to:");
						foreach (UserIssueCount userCounts in issueCounts.OrderBy(uic => uic.UserName))
						{
							var userName = string.IsNullOrEmpty(userCounts.UserName) ? "(Unassigned)" : userCounts.UserName;
							tooltip.Append("&#013;&#010;   " + userName);
						}
					}
				}
				else //Regular check without different user or issue results. Has same logic as for task
				{
					if (includeHeading)
					{
						tooltip.Append(waitingForCheckStr + " " + blockingCheck.GetDescription(scrText));
					}

					// As with tasks, one owner of every editable chapter other than this user gets
					// a single line; otherwise each chapter range is listed with its assignee.
					ChapterAssignment pickUntilComplete = chapterAssignments[0];
					if (chapterAssignments[0].Chapters.Count == scrText.GetLastChapterEditableByAnyUser(BookNum)
						&& pickUntilComplete.ParatextUser != UserName)
					{
						tooltip.Append("&#013;&#010;   " + GetBlockingUser(pickUntilComplete.ParatextUser));
					}
					else
					{
						foreach (ChapterAssignment assignment in chapterAssignments)
						{
							tooltip.Append("&#013;&#010;   " + assignment.ChaptersStr + " " + GetBlockingUser(assignment.ParatextUser));
						}
					}
				}

				return tooltip.ToString();
			}
		}

		#endregion
	}
}
