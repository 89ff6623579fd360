/*
 * Renders the rows of the tasks-and-checks HTML list and turns clicks on links inside that HTML
 * into actions on the project progress data. RenderItem reads the shared `rows` list that
 * CreateRows builds. It picks CSS row classes from the view type and the row kind, then asks each
 * row for its HTML. BeforeNavigate splits the clicked target into a command and arguments and
 * branches on the command. Most branches that change data wrap the change in a StagesChangeWatcher
 * for one undo step and an UpdateLock that delays stage recalculation, then refresh through
 * UpdateView or CreateRows. Highlight links start a timer whose first tick clears the highlight.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Web;
using System.Windows.Forms;
using SIL.Scripture;
using NetLoc;
using quavitra;
using PtxUtils;
using PtxUtils.UI.Winforms;
using Paratext.Base;
using Paratext.Base.ProjectProgress;
using Paratext.Data;
using Paratext.Data.ProjectComments.Filters;
using Paratext.Data.ProjectProgress;
using Paratext.Data.Filters;
using Paratext.Data.Users;
using Paratext.Data.Repository;
using Paratext.Permissions;
using Paratext.SubsystemInterfaces;
using PtxUtils.UndoRedo;

namespace Paratext.ProjectProgress
{
	public partial class TasksControl : ProgressUserControl
	{
		/// <summary>
		/// Called for each visible list index. It fills e.Html and, for some rows,
		/// e.ExtraRowClasses; later class assignments in this method replace earlier ones rather
		/// than adding to them.
		/// </summary>
		private void lstTasksAndChecks_RenderItem(object sender, HtmlVirtualListItemRenderEventArgs e)
		{
			// With no rows but at least one selected book, index 0 becomes a single full-width
			// message saying the first selected book is not in the plan. The footer is emptied so
			// that only this message shows.
			if (e.Index == 0 && rows.Count == 0 && passages.BooksWithSelection.Any())
			{
				lstTasksAndChecks.FooterHtml = "";

				e.Html = ProgressViewsForm.BookNotInPlanMessage(
					passages.BooksWithSelection.First(), showChangePlanLink: false, showSelectChapters: true);

				e.ExtraRowClasses = "fullRow";
				return;
			}

			// Any index outside `rows` leaves the event args untouched, so the list gets no HTML
			// for it.
			if (e.Index < 0 || e.Index >= rows.Count)
				return;

			if (viewType == ProgressViewType.All)
			{
				// The All view requires every row to be an AllRowInfo.
				var allRowInfo = (AllRowInfo)rows[e.Index];
				// Hands the row the current expansion set before GetHtml runs at the end of this
				// method, so 'toggle' clicks show up on the next render.
				allRowInfo.ExpandedStages = ExpandedStageIndices;

				// A row that has a stage but neither a task nor a check is a stage header row.
				if (allRowInfo.stage != null && allRowInfo.Task == null && allRowInfo.Check == null)
				{
					e.ExtraRowClasses = "stageRow";
				}
			}

			if (viewType == ProgressViewType.My)
			{
				var myRowInfo = (MyRowInfo)rows[e.Index];

				// RowType holds one value, so at most one of the three class choices below applies
				// to a My-view row.
				if (myRowInfo.RowType == MyRowInfo.MyRowType.BlockedTasksRow ||
				    myRowInfo.RowType == MyRowInfo.MyRowType.BorderRow)
				{
					e.ExtraRowClasses = "shorterRow";
				}

				if (myRowInfo.RowType == MyRowInfo.MyRowType.ActiveTasksRow ||
				    myRowInfo.RowType == MyRowInfo.MyRowType.BookNotInPlan)
				{
					e.ExtraRowClasses = "fullRow";
				}

				if (myRowInfo.RowType == MyRowInfo.MyRowType.PreFooterRow)
				{
					e.ExtraRowClasses = "prefooter noHover";
				}
			}

			// HTML is built only after the class has been chosen. The project's read-only flag is
			// passed through to the row.
			e.Html = rows[e.Index].GetHtml(progress.IsReadOnly);

			// Runs last, so "postponedCheck" replaces any class chosen above, including
			// "stageRow".
			if (viewType == ProgressViewType.All && ((AllRowInfo)rows[e.Index]).IsOriginalStageOfPostponedCheck)
				e.ExtraRowClasses = "postponedCheck";
		}

		/// <summary>
		/// Handles link clicks in the list's HTML. Targets have the form "command:arg:...", where
		/// the first part picks the branch and the second is usually a row id resolved through
		/// GetRowInfo. An example is "addchapter:&lt;rowId&gt;".
		/// </summary>
		private void BeforeNavigate(object s, BeforeNavigateEventArgs e)
		{
			// The unescaped full target is also compared whole in the "open:properties" branch,
			// before any ToUnSafeId decoding.
			string target = Uri.UnescapeDataString(e.Target);
			Trace.TraceInformation($"TasksControl link clicked. Original target: {e.Target}, Unescaped target {target}");
			// Splitting happens after ToUnSafeId, so each colon in the decoded target starts a new
			// argument. The "indexchanged" branch re-encodes with ToSafeId to find its element
			// again.
			string[] text = target.ToUnSafeId().Split(':');
			if (text[0] == "toggle")
			{
				// Flips the stage's membership in ExpandedStageIndices. Rebuilding the rows makes
				// RenderItem pick up the new set.
				int stageIndex = progress.GetStageIndex(text[1]);
				if (ExpandedStageIndices.Contains(stageIndex))
				{
					ExpandedStageIndices.Remove(stageIndex);
				}
				else
				{
					ExpandedStageIndices.Add(stageIndex);
				}

				CreateRows();
			}
			else if (text[0] == "subtractchapter")
			{
				RowInfo rowInfo = GetRowInfo(text[1]);
				// Completion is captured before un-marking, so UpdateView receives whether the
				// stage was complete before the change.
				bool wasComplete = progress.IsCompleteAtStage(rowInfo.StageIndex, rowInfo.BookNum);
				ChapterAssignment chapterAssignment = GetAssignment(rowInfo.Task, rowInfo.UserName, rowInfo.BookPortion, rowInfo.NumChapters);

				// The watcher records everything inside it as one undo step with this label.
				// HandleCompletedChaptersForTask runs inside it, after the update lock is
				// released, so its effects belong to the same step.
				using (new StagesChangeWatcher(undoRedoStack, Localizer.Str("TasksControl_81", "Un-mark chapter"), progress))
				{
					// Upper chapter bound given to ClearLastCompletedChapter, based on the last
					// chapter any user can edit in this book.
					int maxChapter = scrText.GetLastChapterEditableByAnyUser(rowInfo.BookNum);
					using (progress.UpdateLock(true))
					{
						rowInfo.Task.ClearLastCompletedChapter(rowInfo.BookPortion, maxChapter, chapterAssignment);
					}
					this.HandleCompletedChaptersForTask(rowInfo.Task, rowInfo.BookPortion);
				}
				UpdateView(wasComplete);
			}
			else if (text[0] == "addchapter")
			{
				RowInfo rowInfo2 = GetRowInfo(text[1]);
				Stage stage = ((ProgressInfo)progress).GetStage(rowInfo2.StageIndex);
				ChapterAssignment chapterAssignment2 = GetAssignment(rowInfo2.Task, rowInfo2.UserName, rowInfo2.BookPortion, rowInfo2.NumChapters);

				// Need to find next chapter which can be done/is more left for the stage.
				TaskAndCheckProgress tacp = manager.GetOrCreate(rowInfo2.BookNum);
				// The free assignment for this stage is passed along with the user's own
				// assignment, so FindNextChapterToComplete can choose from both.
				ChapterAssignment assignmentForStage = tacp.GetAvailableAssignment(stage, rowInfo2.Task, rowInfo2.UserName);
				int nextChapter = rowInfo2.Task.FindNextChapterToComplete(rowInfo2.BookPortion, rowInfo2.NumChapters, chapterAssignment2, assignmentForStage);

				// Stop here if user has trial license
				if (scrText.Permissions.LicenseType == ProjectLicenseType.Trial && nextChapter > 1000)
				{ nextChapter = -1; }

				// -1 means there is no chapter to mark. Then nothing changes and the view is not
				// refreshed.
				if (nextChapter != -1)
				{
					using (new StagesChangeWatcher(undoRedoStack, Localizer.Str("TasksControl_82", "Mark chapter"), progress))
					{
						using (((ProgressInfo)progress).UpdateLock(delayStagesRecalculation: true))
						{
							// Marks the chosen chapter complete in the current user's name.
							rowInfo2.Task.SetCompleteStatus(rowInfo2.BookNum, nextChapter, true, scrText.User.Name, default);
						}
						this.HandleCompletedChaptersForTask(rowInfo2.Task, rowInfo2.BookPortion);
					}

					// Adding chapters passes the stage's completion state after the change to
					// UpdateView, while removals pass the state before it.
					recentlyUpdatedTasks.Add(rowInfo2.RowId);
					UpdateView(progress.IsCompleteAtStage(rowInfo2.StageIndex, rowInfo2.BookNum));
				}
			}
			else if (text[0] == "addall")
			{
				RowInfo rowInfo = GetRowInfo(text[1]);

				Stage stage = progress.GetStage(rowInfo.StageIndex);
				ChapterAssignment chapterAssignment = GetAssignment(rowInfo.Task, rowInfo.UserName, rowInfo.BookPortion, rowInfo.NumChapters);

				TaskAndCheckProgress tacp = manager.GetOrCreate(rowInfo.BookNum);
				// Unlike "addchapter", this uses the assignment limited to the row's book portion.
				// ChapterCompletionHelper then marks every eligible chapter in one go.
				var assignmentForStage = tacp.GetAvailableAssignmentForPortion(stage,
					rowInfo.Task, rowInfo.UserName, rowInfo.BookPortion);

				var completionHelper = new ChapterCompletionHelper(rowInfo.BookNum, rowInfo.NumChapters, rowInfo.Task,
					chapterAssignment, assignmentForStage);

				using (new StagesChangeWatcher(undoRedoStack, Localizer.Str("TasksControl_83", "Mark all chapters"), progress))
				{
					using (progress.UpdateLock(delayStagesRecalculation: true))
					{
						completionHelper.AddAllEligibleChapters();
					}
					this.HandleCompletedChaptersForTask(rowInfo.Task, rowInfo.BookPortion);
				}

				recentlyUpdatedTasks.Add(rowInfo.RowId);
				UpdateView(progress.IsCompleteAtStage(rowInfo.StageIndex, rowInfo.BookNum));
			}
			else if (text[0] == "removeall")
			{
				RowInfo rowInfo = GetRowInfo(text[1]);
				// As with "subtractchapter", the state before removal is what UpdateView receives.
				bool wasComplete = progress.IsCompleteAtStage(rowInfo.StageIndex, rowInfo.BookNum);

				Stage stage = progress.GetStage(rowInfo.StageIndex);
				ChapterAssignment chapterAssignment = GetAssignment(rowInfo.Task, rowInfo.UserName, rowInfo.BookPortion, rowInfo.NumChapters);

				TaskAndCheckProgress tacp = manager.GetOrCreate(rowInfo.BookNum);
				var assignmentForStage = tacp.GetAvailableAssignmentForPortion(stage,
					rowInfo.Task, rowInfo.UserName, rowInfo.BookPortion);

				var completionHelper = new ChapterCompletionHelper(rowInfo.BookNum, rowInfo.NumChapters, rowInfo.Task,
					chapterAssignment, assignmentForStage);
				using (new StagesChangeWatcher(undoRedoStack, Localizer.Str("TasksControl_84", "Un-mark all chapters"), progress))
				{
					using (progress.UpdateLock(delayStagesRecalculation: true))
					{
						completionHelper.RemoveAllEligibleChapters();
					}
					this.HandleCompletedChaptersForTask(rowInfo.Task, rowInfo.BookPortion);
				}

				UpdateView(wasComplete);
			}
			else if (text[0] == "selectchapter")
			{
				RowInfo rowInfo = GetRowInfo(text[1]);

				Stage stage = progress.GetStage(rowInfo.StageIndex);
				ChapterAssignment chapterAssignment = GetAssignment(rowInfo.Task, rowInfo.UserName, rowInfo.BookPortion, rowInfo.NumChapters);

				TaskAndCheckProgress tacp = manager.GetOrCreate(rowInfo.BookNum);
				ChapterAssignment assignmentForStage = tacp.GetAvailableAssignment(stage, rowInfo.Task, rowInfo.UserName);
				// The dialog edits completion inside the watcher. On Cancel, the early return
				// skips HandleCompletedChaptersForTask and the refresh, though the using blocks
				// still dispose the watcher and the form.
				using (new StagesChangeWatcher(undoRedoStack, Localizer.Str("TasksControl_85", "Select completed chapters"), progress))
				using (var completedChapterForm = new CompletedChapterSelectionForm(string.Format(completedChaptersDialogTitleStr,
					Canon.BookNumberToId(rowInfo.BookNum)), rowInfo.BookNum, rowInfo.NumChapters, progress, rowInfo.Task, chapterAssignment, assignmentForStage))
				{
					if (completedChapterForm.ShowDialog(this) != DialogResult.OK)
						return;

					this.HandleCompletedChaptersForTask(rowInfo.Task, rowInfo.BookPortion);
				}
				recentlyUpdatedTasks.Add(rowInfo.RowId);

				UpdateView(false);
			}
			else if (text[0] == "postpone")
			{
				RowInfo rowInfo = GetRowInfo(text[1]);

				// The dialog supplies the stage the check moves to and the reason. Writing to the
				// PostponedBooks indexer replaces any earlier postponement of this book.
				using (var form = new PostponeForm(progress, rowInfo.StageIndex, rowInfo.Check.GetDescription(scrText)))
				{
					if (form.ShowDialog(this) != DialogResult.OK)
						return;

					using (new StagesChangeWatcher(undoRedoStack, Localizer.Str("TasksControl_86", "Postpone check"), progress))
					{
						using (progress.UpdateLock(true))
						{
							rowInfo.Check.PostponedBooks[rowInfo.BookNum] = new PostponedBook(rowInfo.BookNum, form.StageId, form.PostponeReason);
						}
						// The book's cached progress is cleared and rebuilt before
						// UpdateStageMovedCheck, so the rebuilt object reflects the new
						// postponement.
						manager.ClearCache(rowInfo.BookNum);
						TaskAndCheckProgress managerCheck = manager.GetOrCreate(rowInfo.BookNum);
						managerCheck.UpdateStageMovedCheck(rowInfo.Check);
					}
					// Saving and refreshing happen after the watcher is disposed, once the undo
					// step is complete.
					SaveProgress();
					UpdateView(true);
				}
			}
			else if (text[0] == "undopostpone")
			{
				RowInfo rowInfo = GetRowInfo(text[1]);
				// Here tacp is fetched before the cache is cleared, and that same instance is then
				// used for UpdateStageMovedCheck.
				TaskAndCheckProgress tacp = manager.GetOrCreate(rowInfo.BookNum);
				using (new StagesChangeWatcher(undoRedoStack, Localizer.Str("TasksControl_87", "Undo postpone check"), progress))
				{
					tacp.UndoPostpone(rowInfo.Check);
					manager.ClearCache(rowInfo.BookNum);
					tacp.UpdateStageMovedCheck(rowInfo.Check);
				}
				SaveProgress();
				UpdateView(true);
			}
			else if (text[0] == "assignchapters")
			{
				RowInfo rowInfo = GetRowInfo(text[1]);
				// The third part is the assignee's name. StringUtils.UnescapeString runs first,
				// then any remaining underscores become spaces.
				string assignedUserName = StringUtils.UnescapeString(text[2], '_').Replace('_', ' ');
				// An empty name means the chapters have no person yet, so the user is told to
				// assign one first and nothing changes.
				if (string.IsNullOrEmpty(assignedUserName))
				{
					Alert.Show(this, Localizer.Str("TasksControl_88", "Assign the chapters to a person before changing the assigned chapters"), Localizer.Str("TasksControl_89", "Paratext"));
					return;
				}

				using (var assignedChapterSelectionForm = new AssignedChapterSelectionForm(assignedUserName,
						       string.Format(chapterAssignmentDlgTitleWithAssignedUser, rowInfo.BookId, UserFilter.GetLocalizedUsername(assignedUserName)), rowInfo.BookNum,
						       rowInfo.NumChapters, false, rowInfo.TaskBase))
				{
					if (assignedChapterSelectionForm.ShowDialog(this) == DialogResult.OK)
					{
						// Starts from the current optional-check flag and is raised whenever the
						// assignment change can leave chapters uncovered. The result is passed to
						// UpdateView.
						bool optionalCheckWasDisplayed = optionalCheckDisplayed;
						using (new StagesChangeWatcher(undoRedoStack, Localizer.Str("TasksControl_90", "Assign chapters"), progress))
						{
							using (progress.UpdateLock(delayStagesRecalculation: true))
							{
								// A non-empty selection gets or creates this user's assignment and
								// removes the chosen chapters from other assignments. The flag is
								// also raised if any chapters of the portion are still unaccounted
								// for. An empty selection removes the user's assignment entirely.
								if (assignedChapterSelectionForm.AssignedChapterList.Count > 0)
								{
									ChapterAssignment chapterAssignment = rowInfo.TaskBase.GetChapterAssignment(rowInfo.BookNum, assignedUserName, rowInfo.NumChapters, true);
									if (chapterAssignment == null)
									{
										chapterAssignment = new ChapterAssignment(assignedUserName, rowInfo.NumChapters);
										rowInfo.TaskBase.GetOrCreateBookAssignments(rowInfo.BookNum).ChapterAssignments.Add(chapterAssignment);
										optionalCheckWasDisplayed = true;
									}
									optionalCheckWasDisplayed |= RemoveDuplicateAssignmentsFromOtherAssignments(rowInfo.TaskBase, rowInfo.BookPortion, assignedUserName, assignedChapterSelectionForm.AssignedChapterList, chapterAssignment);
									optionalCheckWasDisplayed |= rowInfo.TaskBase.GetOrCreateBookAssignments(rowInfo.BookNum).GetUnaccountedChapters(rowInfo.BookPortion, rowInfo.NumChapters)
										.Any();
								}
								else
								{
									rowInfo.TaskBase.RemoveChapterAssignment(rowInfo.BookNum, assignedUserName);
									optionalCheckWasDisplayed = true;
								}
							}
						}
						UpdateView(optionalCheckWasDisplayed);
					}
				}
			}
			else if (text[0] == "assignstage")
			{
				// Target form "assignstage:stageId:bookNum:userName". Unlike "assignchapters", the
				// user name is used as it arrives, without underscore unescaping.
				string id = text[1];
				int bookNum = int.Parse(text[2]);
				string userName = text[3];
				Stage stage = progress.GetStage(id);

				// The confirmation returns how existing assignments are handled. Cancel stops
				// before any undo step is opened.
				AssignmentsAction assignmentsAction = AssignmentConfirmationForm.CheckAssignmentsForStage(
					this, userName, progress, stage, passages.CombinedPassages);
				if (assignmentsAction == AssignmentsAction.Cancel)
					return;

				using (new StagesChangeWatcher(undoRedoStack, Localizer.Str("TasksControl_91", "Assign stage to user"), progress))
				{
					foreach (BookPriority portion in passages.CombinedPassages)
					{
						// Assigns the stage for each combined passage. The callback removes any
						// incomplete assignment for that same portion.
						ProjectProgressAssignmentUtils.AssignStage(stage, portion, userName, progress, scrText, assignmentsAction,
							taskBase =>
							{
								this.RemoveIncompleteAssignment(taskBase, portion);
							});
					}
				}

				SaveChanges();
				CreateRows();
			}
			else if (text[0] == "adduser")
			{
				RowInfo rowInfo = GetRowInfo(text[1]);
				// A placeholder assignment with an empty user is created, holding the chapters
				// nobody yet covers. It is stored only as an incomplete assignment, with no undo
				// step or save; only the rows are rebuilt.
				ChapterAssignment placeholderAssignment = new ChapterAssignment("", "");
				placeholderAssignment.Chapters = rowInfo.TaskBase.GetBookAssignments(rowInfo.BookPortion).GetUnaccountedChapters(rowInfo.BookPortion, rowInfo.NumChapters).ToList();
				this.AddIncompleteAssignment(rowInfo.TaskBase, rowInfo.BookPortion, placeholderAssignment);
				CreateRows();
			}
			else if (text[0] == "indexchanged")
			{
				RowInfo rowInfo = GetRowInfo(text[1]);
				int selectedIndex = int.Parse(text[2]);
				// The element id is the row id re-encoded by ToSafeId plus ":" and the index. The
				// chosen user is read from that element in the live HTML document.
				string selectedUser = GetSelectedUser(lstTasksAndChecks.HtmlEditor.DocumentHTML.GetElementByID(text[1].ToSafeId() + ":" + text[2]));
				TaskAndCheckProgress managerCheck = manager.GetOrCreate(rowInfo.BookNum);
				using (new StagesChangeWatcher(undoRedoStack, Localizer.Str("TasksControl_92", "Assign to user"), progress))
				{
					this.UpdateAssignee(rowInfo.TaskBase, rowInfo.BookPortion, rowInfo.NumChapters, selectedUser, selectedIndex, managerCheck);
				}
				SaveProgress();
				CreateRows();
			}
			else if (text[0] == "completeprojecttask")
			{
				RowInfo rowInfo = GetRowInfo(text[1]);
				// Project tasks are marked without a book number, while "completebooktask" passes
				// the row's book.
				using (new StagesChangeWatcher(undoRedoStack, Localizer.Str("TasksControl_93", "Mark project task"), progress))
				{
					using (progress.UpdateLock(delayStagesRecalculation: true))
					{
						rowInfo.Task.SetCompleteStatus(true, null);
					}
					this.HandleCompletedChaptersForTask(rowInfo.Task, rowInfo.BookPortion);
				}
				recentlyUpdatedTasks.Add(rowInfo.RowId);
				UpdateView(progress.IsCompleteAtStage(rowInfo.StageIndex, rowInfo.BookNum));
			}
			else if (text[0] == "uncompleteprojecttask")
			{
				RowInfo rowInfo = GetRowInfo(text[1]);
				// State captured before un-marking, as in the other un-mark branches.
				bool wasComplete = progress.IsCompleteAtStage(rowInfo.StageIndex, rowInfo.BookNum);
				using (new StagesChangeWatcher(undoRedoStack, Localizer.Str("TasksControl_94", "Un-mark project task"), progress))
				{
					using (progress.UpdateLock(delayStagesRecalculation: true))
					{
						rowInfo.Task.SetCompleteStatus(false, null);
					}
					this.HandleCompletedChaptersForTask(rowInfo.Task, rowInfo.BookPortion);
				}
				UpdateView(wasComplete);
			}
			else if (text[0] == "completebooktask")
			{
				RowInfo rowInfo = GetRowInfo(text[1]);
				using (new StagesChangeWatcher(undoRedoStack, Localizer.Str("TasksControl_95", "Mark book task"), progress))
				{
					using (progress.UpdateLock(delayStagesRecalculation: true))
					{
						rowInfo.Task.SetCompleteStatus(rowInfo.BookNum, true, null);
					}
					this.HandleCompletedChaptersForTask(rowInfo.Task, rowInfo.BookPortion);
				}
				recentlyUpdatedTasks.Add(rowInfo.RowId);
				UpdateView(progress.IsCompleteAtStage(rowInfo.StageIndex, rowInfo.BookNum));
			}
			else if (text[0] == "uncompletebooktask")
			{
				RowInfo rowInfo = GetRowInfo(text[1]);
				bool wasComplete = progress.IsCompleteAtStage(rowInfo.StageIndex, rowInfo.BookNum);
				using (new StagesChangeWatcher(undoRedoStack, Localizer.Str("TasksControl_96", "Un-mark book task"), progress))
				{
					using (progress.UpdateLock(delayStagesRecalculation: true))
					{
						rowInfo.Task.SetCompleteStatus(rowInfo.BookNum, false, null);
					}
					this.HandleCompletedChaptersForTask(rowInfo.Task, rowInfo.BookPortion);
				}
				UpdateView(wasComplete);
			}
			else if (text[0] == "check")
			{
				RowInfo rowInfo = GetRowInfo(text[1]);
				// Opens the remaining work for this check. The book portion and the user to focus
				// on depend on how the check's users are assigned.
				TaskAndCheckProgress managerCheck = manager.GetOrCreate(rowInfo.BookNum);
				BookPriority bookPortion;
				string userToFocusOn = null;
				if (rowInfo.Check.Type.UsersAssignedInData())
				{
					// Next row we will look at in a user-assigned-type check is the userIssues at this index. If index is number of rows, then show whole book.
					int newUserIssueIndex = viewType == ProgressViewType.All ? rowInfo.IndexInGroup : 0;
					// An index of UserIssues.Count or more leaves userToFocusOn null.
					if (newUserIssueIndex < rowInfo.UserIssues.Count)
					{
						userToFocusOn = rowInfo.UserIssues[newUserIssueIndex].UserName;
					}
					bookPortion = rowInfo.BookPortion;
				}
				else if (rowInfo.Check.Type.UsersAssignedByPermission())
				{
					bookPortion = rowInfo.BookPortion;
				}
				else
				{
					// For chapter-assigned checks the portion narrows to the user's assigned
					// chapters. An incomplete assignment counts only if it belongs to this row's
					// user; otherwise the row's whole portion is shown.
					ChapterAssignment chapterAssignment = rowInfo.Check.GetChapterAssignment(rowInfo.BookPortion, rowInfo.UserName, rowInfo.NumChapters);
					if (chapterAssignment == null && TryGetIncompleteAssignment(rowInfo.Check, rowInfo.BookPortion, out var incompleteAssignment) && incompleteAssignment.ParatextUser == rowInfo.UserName)
					{
						chapterAssignment = incompleteAssignment;
					}
					bookPortion = chapterAssignment != null ? new BookPriority(rowInfo.BookNum, chapterAssignment.ChaptersStr) : rowInfo.BookPortion;
				}
				managerCheck.ShowTaskRemainingWork(rowInfo.Check.Id, bookPortion, userToFocusOn);
			}
			else if (text[0] == "highlighttask")
			{
				// Only one of a task or a stage is highlighted at a time. CreateTimer arranges the
				// tick that later clears it.
				highlightedStageId = null;
				highlightedTaskId = text[1];
				CreateRows();
				CreateTimer();
			}
			else if (text[0] == "highlightstage")
			{
				highlightedTaskId = null;
				highlightedStageId = text[1];
				CreateRows();
				CreateTimer();
			}
			else if (text[0] == "settings")
			{
				var rowInfo = GetRowInfo(text[1]);
				bool optional = false;
				// The optional flag is only carried by AllRowInfo rows. Other rows open settings
				// with optional set to false.
				if (rowInfo is AllRowInfo info)
				{
					optional = info.optionalCheck;
				}
				ShowCheckSettings(rowInfo.Check, optional);
			}
			else if (text[0] == "selectdate")
			{
				Stage stage = progress.GetStage(text[1]);

				// The popup opens just below the cursor. "Unschedule" has a null date, which
				// clears the stage's target date.
				var form = DatePickerWithCustomDates.ShowPopup(
					Cursor.Position.X, Cursor.Position.Y + 5,
					DateTime.MinValue, DateTime.Now,
					new CustomDate(Localizer.Str("TasksControl_97", "A Year From Today"), ProjectProgressUtils.OnlyToDay(DateTime.Now.AddYears(1))), new CustomDate(Localizer.Str("TasksControl_98", "6 Months From Today"), ProjectProgressUtils.OnlyToDay(DateTime.Now.AddMonths(6))), new CustomDate(Localizer.Str("TasksControl_99", "3 Months From Today"), ProjectProgressUtils.OnlyToDay(DateTime.Now.AddMonths(3))),
					new CustomDate(Localizer.Str("TasksControl_100", "Unschedule"), null));

				// Runs later, when a date is picked. singleBookNum is read at that moment, not at
				// the time of the click.
				form.DateSelected += d =>
				{
					using (new StagesChangeWatcher(undoRedoStack, Localizer.Str("TasksControl_101", "Change completion date"), progress))
					{
						using (progress.UpdateLock(delayStagesRecalculation: true))
						{
							stage.SetTargetDate(singleBookNum, d.HasValue ? new DateTimeOffset(d.Value) : (DateTimeOffset?)null);
						}
					}
					SaveProgress();
					RefreshView();
				};
			}
			else if (target == "open:properties")
			{
				MainForm.Current.ShowProjectProperties(scrText, DialogCorrespondence.TabOrder.checkVints);
			}
			else if (text[0] == "alltasks")
			{
				// int.Parse throws if the second part is not a number.
				int book = int.Parse(text[1]);
				ChangeView(ProgressViewType.All, book);
			}
			else if (text[0] == "toggleoptional")
			{
				ToggleOptionalChecks(text[1]);
			}
			else if (text[0] == "showhidemenu")
			{
				ToggleHideOptions();
			}
			else if (text[0] == "toggleblocked")
			{
				ToggleBlockedTasks();
			}
			else if (text[0] == "toggleportion")
			{
				ToggleBookPortion(int.Parse(text[1]));
			}
			else if (text[0] == "prevbook")
			{
				// Moves the selection to the book held in prevBook; "nextbook" does the same with
				// nextBook.
				ChangedSelectedBooks(prevBook);
			}
			else if (text[0] == "nextbook")
			{
				ChangedSelectedBooks(nextBook);
			}
			else if (text[0] == "viewprioritydescr")
			{
				// An unknown priority id shows nothing.
				TranslationPriority translationPriority = lastSelectedBooks.PriorityList.FirstOrDefault(tp => tp.Id == text[1]);
				if (translationPriority == null)
					return;
				String translationPriorityDescription = translationPriority.Descriptions.GetBestString();
				String priorityPopupTitle = string.Format(NetLoc.Localizer.Str("TasksControl_102", "{0} Priority: {1} Description"), scrText.Name, translationPriority.DisplayName);
				DisplayDescriptionForm(translationPriorityDescription, priorityPopupTitle);
			}
			else if (text[0] == "viewtaskdesc")
			{
				RowInfo rowInfo = GetRowInfo(text[1]);
				String taskDescription = rowInfo.Task.BestDescription;
				String taskPopupTitle = string.Format(NetLoc.Localizer.Str("TasksControl_103", "{0} Task: {1} Description"), scrText.Name, rowInfo.Task.BestName);
				DisplayDescriptionForm(taskDescription, taskPopupTitle);
			}
			else if (text[0] == "viewstagedesc")
			{
				var stageRowInfo = GetRowInfo(text[1]);
				String stageDescription = stageRowInfo.stage.BestDescription;
				String stagePopupTitle = string.Format(NetLoc.Localizer.Str("TasksControl_104", "{0} Stage: {1} Description"), scrText.Name, stageRowInfo.stage.BestName);
				DisplayDescriptionForm(stageDescription, stagePopupTitle);
			}
			else if (text[0] == "assignperm")
			{
				RowInfo rowInfo = GetRowInfo(text[1]);
				// Only check types whose users are assigned by permission open this dialog.
				if (!rowInfo.Check.Type.UsersAssignedByPermission())
					return;
				// The dialog edits a clone, so Cancel leaves the live permissions as they were. On
				// OK the clone's data is copied back and saved.
				PermissionManager perms = scrText.Permissions.Clone();
				using (var form = new OtherPermissionsForm(scrText, perms))
				{
					if (form.ShowDialog(this) != DialogResult.OK)
						return;
					scrText.Permissions.UpdateData(perms);
					scrText.Permissions.Save();
					RefreshView();
				}
			}
		}

		/// <summary>
		/// Clears both highlight ids and rebuilds the rows. The timer is disposed here, so a single
		/// tick ends the highlight.
		/// </summary>
		private void timer_Tick(object sender, EventArgs e)
		{
			highlightedTaskId = null;
			highlightedStageId = null;
			CreateRows();
			timer.Dispose();
		}

		/// <summary>
		/// Disposes the designer components container, if one exists, before the base class
		/// cleanup.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
