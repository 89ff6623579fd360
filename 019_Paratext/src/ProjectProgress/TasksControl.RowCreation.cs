/*
 * Builds the row lists shown by the task progress control, either the selected user's own tasks or
 * every task grouped by stage, by filling the shared rows list from scratch on each call.
 * CreateMyTasksRows walks the planned book portions. For each portion it keeps only the selected
 * user's assignments, turns them into rows and caps each portion's visible rows, then adds a
 * message row if nothing was shown and closes with footer rows. CreateAllTasksRows adds one
 * summary row per stage and, for expanded stages, rows for tasks, checks and optional checks, with
 * row counts taken from the book assignments, check results and a keyed map of pending incomplete
 * assignments. The hasBlockedTasks, hasCompletedTasks and displayingRecentlyCompletedTasks flags
 * are reset and then set while rows are built, and the header's hide link depends on them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Paratext.Data.ProjectProgress;
using Paratext.Data;
using Paratext.Base;
using Paratext.Data.Checking;
using Paratext.Data.Filters;
using Paratext.Data.ProjectFileAccess;
using PtxUtils;
using PtxUtils.UI;

namespace Paratext.ProjectProgress
{
    /// <summary>
    /// Control for viewing and tracking task progress.
    /// </summary>
    public partial class TasksControl : ProgressUserControl
    {
        /// <summary>
        /// Rebuilds rows for the selected user's tasks across the visible book portions, followed
        /// by header, footer and fallback message rows.
        /// </summary>
        protected void CreateMyTasksRows()
        {
            rows.Clear();

            // Per-portion row caps are halved when several portions share the list: with more than
            // one portion a collapsed portion shows 3 rows and an expanded one 7; with a single
            // portion the caps are 7 and 14.
            bool multipleBooksPresent = (passages.AllPassages.Count() > 1);
            expandedMyTasksLimit = (multipleBooksPresent ? 7 : 14);
            unexpandedMyTasksLimit = (multipleBooksPresent ? 3 : 7);

            // These flags must be cleared here because CreateMyTaskRowsForPortion only ever sets
            // them to true, and the header link and empty-list message below read them.
            this.hasBlockedTasks = false;
            this.hasCompletedTasks = false;
            this.displayingRecentlyCompletedTasks = false;
            bool bookInPlan = false;

            // When a single book is chosen (singleBookNum > 0) only that book's portions are
            // walked; otherwise all passages are.
            var portions = singleBookNum > 0 ? this.GetSingleBookPassages() : this.passages;

            // For task-and-user-based tasks, track which ones we've showed already so we don't show duplicates across different
            // portions (i.e., book assignments) for the same book.
            var displayedBookAndProjectTasks = new HashSet<string>();

            // Portions whose book is not selected in the plan are skipped entirely, and bookInPlan
            // records whether at least one portion passed that filter.
            foreach (BookPriority bookPortion in portions.AllPassages.Where(p => progress.PlannedBooks.IsSelected(p.BookNum)))
            {
                this.CreateMyTaskRowsForPortion(bookPortion, displayedBookAndProjectTasks);
                bookInPlan = true;
            }

            // The hide menu link is added to the status header only when there are blocked or
            // completed tasks that it could hide.
            string hideCompletedLink = (hasBlockedTasks || hasCompletedTasks) ? "<a class='hideMenu' href='showHideMenu:'>&#160;</a>" : "";
            lstTasksAndChecks.HeaderHtml = "<th></th><th>" + taskColumnStr + "</th><th></th><th>" + assignmentColumnStr +
                "</th><th></th><th>" + statusColumnStr + hideCompletedLink + "</th>";
            // With no rows, one message row is chosen: BookNotInPlan if no portion was in the
            // plan, NoVisibleTasks if some were and blocked tasks were seen, otherwise
            // NoTasksAssigned.
            if (rows.Count == 0)
            {
                MyRowInfo.MyRowType noTasksMessageType =
                    bookInPlan ? (hasBlockedTasks ? MyRowInfo.MyRowType.NoVisibleTasks : MyRowInfo.MyRowType.NoTasksAssigned)
                        : MyRowInfo.MyRowType.BookNotInPlan;
                MyRowInfo noTasksAssignedRowInfo = new MyRowInfo(this.scrText, singleBookPortion, noTasksMessageType, SelectedUser);
                rows.Add(noTasksAssignedRowInfo);
            }
            // The pre-footer and footer rows are appended last in every case, after any message
            // row.
            rows.Add(new MyRowInfo(this.scrText, singleBookPortion, MyRowInfo.MyRowType.PreFooterRow, ""));
            rows.Add(new MyRowInfo(this.scrText, singleBookPortion, MyRowInfo.MyRowType.FooterRow, ""));

            lstTasksAndChecks.FooterHtml = "<div id='footer'>" + GetFooterText() + "</div>";
        }

        /// <summary>
        /// Adds the selected user's rows for one portion. It stops as soon as AddRowIfRoom reports
        /// that the portion's cap is exhausted, so later tasks in the list are not visited.
        /// </summary>
        protected void CreateMyTaskRowsForPortion(BookPriority bookPortion, HashSet<string> displayedBookAndProjectTasks)
        {
            TaskAndCheckProgress portionProgress = manager.GetOrCreate(bookPortion.BookNum);
            // Active stages are refreshed before the assigned tasks are read, so that the task
            // list and the stage lookups below reflect the current state.
            portionProgress.UpdateActiveStages();
            var tasks = portionProgress.GetAssignedTasksForPortion(SelectedUser, bookPortion).ToList();
            if (tasks.Count == 0)
                return;

            // Expansion is remembered per portion by its IdNumber, which selects the larger row
            // cap in AddRowIfRoom.
            bool isExpanded = expandedBookPriorities.Contains(bookPortion.IdNumber);
            int displayedCount = 0;
            bool limitAlreadyReached = false;
            bool foundBlockedTask = false;
            foreach (TaskBase taskBase in tasks)
            {
                if (taskBase is Task task)
                {
                    var assignments = GetMyTasksAssignments(task, bookPortion);
                    if (assignments == null || assignments.Count == 0)
                        continue;

                    // Tasks not assigned by chapter are keyed so they appear only once across all
                    // portions. The key is the task id alone for project-level tasks, and the task
                    // id plus the book id for ManualByBook, so two portions of the same book share
                    // one row.
                    if (!task.Type.AssignedByChapters())
                    {
                        var uniqueId = task.Id.ToSafeId() + (task.Type == TaskType.ManualByBook ? bookPortion.BookId : "");
                        if (displayedBookAndProjectTasks.Contains(uniqueId))
                            continue;

                        displayedBookAndProjectTasks.Add(uniqueId);
                    }

                    // The stage lookup happens once per task because every assignment row of the
                    // task belongs to the same stage.
                    Stage stageContainingTask = progress.GetStageFromTaskId(taskBase.Id);
                    int count = 0;
                    foreach (var assignment in assignments)
                    {
                        MyRowInfo myRow = new MyRowInfo(scrText, progress, stageContainingTask, bookPortion, 0, task, SelectedUser, assignment.ParatextUser);
                        // A completed row marks hasCompletedTasks even if it is then hidden. When
                        // completed tasks are hidden, rows whose id is in recentlyUpdatedTasks
                        // still show, so a task just completed stays visible.
                        if (myRow.RowStatus == MyRowInfo.MyRowStatus.Completed)
                        {
                            hasCompletedTasks = true;
                            if (this.hideCompletedTasks)
                            {
                                if (!recentlyUpdatedTasks.Contains(myRow.RowId))
                                    continue;
                                displayingRecentlyCompletedTasks = true;
                            }
                        }
                        // When blocked tasks are hidden, each run of consecutive blocked rows is
                        // replaced by a single BlockedTasksRow. IsLastRowBlockedEntry prevents a
                        // second placeholder from being added right after the first.
                        if (myRow.RowStatus == MyRowInfo.MyRowStatus.WaitingOthers)
                        {
                            hasBlockedTasks = true;
                            if (this.hideBlockedTasks)
                            {
                                if (!MyRowInfo.IsLastRowBlockedEntry(rows))
                                {
                                    var blockedTasksRow = new MyRowInfo(scrText, singleBookPortion, MyRowInfo.MyRowType.BlockedTasksRow, "");
                                    if (!AddRowIfRoom(blockedTasksRow, isExpanded, bookPortion, ref displayedCount, ref limitAlreadyReached))
                                        return;
                                }
                                // foundBlockedTask lets the closing row below be added even when
                                // the only output for this portion is the blocked placeholder,
                                // which does not raise displayedCount.
                                foundBlockedTask = true;
                                continue;
                            }
                        }

                        // IndexInGroup counts only rows that passed the completed and blocked
                        // filters, so the first visible assignment of a task gets 0.
                        myRow.IndexInGroup = count++;
                        if (!AddRowIfRoom(myRow, isExpanded, bookPortion, ref displayedCount, ref limitAlreadyReached))
                            return;
                    }
                }
                else   // Check, not Task
                {
                    var check = taskBase as Check;
                    // A check postponed for this book is shown under the stage recorded in its
                    // postponement; otherwise it is shown under the stage that holds its id.
                    var stage = check.PostponedBooks.TryGetValue(bookPortion.BookNum, out PostponedBook postponedInfo) ?
                        progress.GetStage(postponedInfo.StageId) : progress.GetStageFromTaskId(check.Id);
                    var assignments = GetMyTasksAssignments(check, bookPortion);
                    if (assignments != null)
                    {
                        int count = 0;
                        foreach (var assignment in assignments)
                        {
                            // Unlike tasks, checks pass their running index straight to the
                            // constructor. A hidden completed check is skipped without the
                            // recently-updated exception used for tasks.
                            MyRowInfo myRow = new MyRowInfo(scrText, progress, stage, bookPortion, count++, check, SelectedUser, assignment.ParatextUser);
                            if (myRow.RowStatus == MyRowInfo.MyRowStatus.Completed)
                            {
                                hasCompletedTasks = true;
                                if (this.hideCompletedTasks)
                                    continue;
                            }

                            if (!AddRowIfRoom(myRow, isExpanded, bookPortion, ref displayedCount, ref limitAlreadyReached))
                                return;
                        }
                    }
                }
            }

            // A closing row is added only when something was shown and no show more or show less
            // row was already added by AddRowIfRoom. It is ShowLessRow for an expanded portion and
            // EndOfPortionRow otherwise.
            if ((displayedCount > 0 || foundBlockedTask) && !limitAlreadyReached)
            {
                rows.Add(new MyRowInfo(scrText, bookPortion,
                    expandedBookPriorities.Contains(bookPortion.IdNumber) ? MyRowInfo.MyRowType.ShowLessRow : MyRowInfo.MyRowType.EndOfPortionRow, ""));
            }
        }

        /// <summary>
        /// Adds to rows the given row, unless the limit has already been reached.
        /// When the limit is first reached, it adds a "show less" row if expanded, or a "show more" row if not.
        /// </summary>
        /// <returns>True if caller can keep adding rows.</returns>
        private bool AddRowIfRoom(MyRowInfo myRow, bool isExpanded, BookPriority bookPortion,
            ref int displayedCount, ref bool limitAlreadyReached)
        {
            // Trace with a collapsed cap of 3 and an expanded cap of 7. Rows 1 to 3 are added. The
            // 4th adds a ShowMoreRow instead, sets displayedCount to 4 and returns true. Counting
            // continues without adding rows until displayedCount reaches 7, at which point false
            // is returned.
            int limit = isExpanded ? expandedMyTasksLimit : unexpandedMyTasksLimit;
            if (displayedCount >= limit)
            {
                // Only the first row over the cap adds the show more or show less row; later
                // over-cap rows are just counted.
                if (!limitAlreadyReached)
                {
                    rows.Add(new MyRowInfo(scrText, bookPortion,
                        isExpanded ? MyRowInfo.MyRowType.ShowLessRow : MyRowInfo.MyRowType.ShowMoreRow, ""));
                }
                limitAlreadyReached = true;
                // A BlockedTasksRow placeholder never counts toward the cap, either before or
                // after the cap is reached.
                if (myRow.RowType != MyRowInfo.MyRowType.BlockedTasksRow)
                    displayedCount++;
                return displayedCount < expandedMyTasksLimit;
            }

            // A BorderRow separates each portion's first row from earlier rows. It is not added
            // when rows is still empty, so the very first portion has no border above it.
            if (displayedCount == 0 && rows.Count > 0)
            {
                // This will hold the "first" message that appears for a specific Book assignment.
                rows.Add(new MyRowInfo(scrText, bookPortion, MyRowInfo.MyRowType.BorderRow, ""));
            }

            rows.Add(myRow);

            if (myRow.RowType != MyRowInfo.MyRowType.BlockedTasksRow)
                displayedCount++;
            return true;
        }

        /// <summary>
        /// Creates list of all tasks for all portions from scratch
        /// </summary>
        protected void CreateAllTasksRows()
        {
            // optionalCheckDisplayed is reset here and set only when an expanded stage actually
            // lists optional checks.
            rows.Clear();
            optionalCheckDisplayed = false;

            var stagesByCheckId = CreateStageToCheckMap();
            // The default portion is the single selected book portion, or else the first passage.
            // It receives project-level rows and marks the first-portion rows.
            var defaultPortion = this.singleBookPortion ?? this.passages.AllPassages.First();

            // This set is cleared for each task, so a ManualByBook task gets rows for only the
            // first portion of each book, even when a book is split into several portions.
            var displayedManualBookTaskIds = new HashSet<int>();
            for (int i = 0; i < progress.StageCount; i++)
            {
                var stage = progress.GetStage(i);
                // One summary row is added per stage whether or not the stage is expanded. The
                // stage matching highlightedStageId is highlighted.
                var allStagesRowInfo = new AllRowInfo(scrText, progress, stage, i, defaultPortion, stage.Id == highlightedStageId, singleBookNum > 0);
                allStagesRowInfo.ExpandedStages = this.ExpandedStageIndices;
                rows.Add(allStagesRowInfo);

                if (ExpandedStageIndices.Contains(i))
                {
                    // An expanded stage gets a header row after its summary row, before its task
                    // rows.
                    rows.Add(new AllRowInfo(scrText, stage, defaultPortion, stage.Id == highlightedStageId, false, 0));

                    foreach (var task in stage.Tasks)
                    {
                        if (singleBookNum > 0)
                        {
                            CreateAllTaskRowsForBook(stage, i, task);
                        }
                        else
                        {
                            displayedManualBookTaskIds.Clear();
                            foreach (var bookPortion in this.passages.AllPassages)
                            {
                                // ManualByProject tasks are listed once, under the default
                                // portion, instead of once per portion.
                                if (task.Type == TaskType.ManualByProject && bookPortion != defaultPortion)
                                    continue; // Only print project level tasks in tab summary, as opposed to in the detailed expanded stage view for new testament or the specific book.

                                if (task.Type == TaskType.ManualByBook && displayedManualBookTaskIds.Contains(bookPortion.BookNum))
                                    continue;
                                if (task.Type == TaskType.ManualByBook)
                                    displayedManualBookTaskIds.Add(bookPortion.BookNum);

                                CreateAllTaskRowsForPortion(stage, i, task, bookPortion, bookPortion == defaultPortion, -1);
                            }
                        }
                    }
                    // For read-only progress, expanded stages list only tasks; their checks and
                    // optional checks are skipped.
                    if (this.progress.IsReadOnly)
                        continue;

                    var checksAtStage = stagesByCheckId[stage.Id];
                    // Notes-assigned-to-me checks are never listed here; the other checks appear
                    // in their sort order.
                    foreach (var checkInfo in checksAtStage.Where(item => item.Item1.Type != TaskType.NotesAssignedToMeCheck).OrderBy(item => item.Item1.GetSortOrderValue()))
                    {
                        if (singleBookNum > 0)
                        {
                            CreateAllTaskRowsForBook(stage, i, checkInfo.Item1);
                        }
                        else
                        {
                            // This set is created anew for each check, so isFirstPortion is true
                            // only for the first portion whose book has that check.
                            var displayedChecksIds = new HashSet<string>();
                            var booksWithCheck = checkInfo.Item2;
                            foreach (var bookPortion in this.passages.AllPassages)
                            {
                                if (booksWithCheck.Contains(bookPortion.BookNum))
                                {
                                    CreateAllTaskRowsForPortion(stage, i, checkInfo.Item1, bookPortion,
                                        !displayedChecksIds.Contains(checkInfo.Item1.Id));
                                    displayedChecksIds.Add(checkInfo.Item1.Id);
                                }
                            }
                        }
                    }

                    // Optional checks are framed by an opening row that carries the expanded state
                    // and a closing row. Their per-portion rows appear between them only when that
                    // stage id is in optionalChecksExpanded.
                    var optionalChecks = progress.GetActiveOptionalChecksForStage(i);
                    if (optionalChecks.Count > 0)
                    {
                        bool expanded = optionalChecksExpanded.Contains(stage.Id);
                        rows.Add(new AllRowInfo(scrText, stage, defaultPortion, false, true, 0) {OptionalChecksExpanded = expanded});
                        if (expanded)
                        {
                            foreach (var optionalCheckInfo in optionalChecks)
                            {
                                optionalCheckDisplayed = true;
                                int count = 0;
                                foreach (var portion in passages.AllPassages)
                                {
                                    // An optional check without a required check gets one row per
                                    // portion. Otherwise the required check's rows are built, with
                                    // the required stage index marking them as belonging to the
                                    // optional check.
                                    if (optionalCheckInfo.RequiredCheck == null)
                                    {
                                        rows.Add(new AllRowInfo(this, scrText, progress, stage, i, portion, optionalCheckInfo.OptionalCheck, count++,
                                            stage.Id == highlightedStageId, portion == defaultPortion, true));
                                    }
                                    else
                                    {
                                        CreateAllTaskRowsForPortion(stage, i, optionalCheckInfo.RequiredCheck, portion, 
                                                                    portion == defaultPortion, optionalCheckInfo.RequiredStageIndex);
                                    }
                                }
                            }
                        }

                        rows.Add(new AllRowInfo(scrText, stage, this.singleBookPortion, false, true, 1));
                    }
                }
            }
        }

        /// <summary>
        /// Returns a Map of stageIndex -> VisibleCheck at that stage, where multiple entries are combined based on Id and the bookNumbers
        /// are also aggregated
        /// </summary>
        private Dictionary<string, List<Tuple<Check, List<int>>>> CreateStageToCheckMap()
        {
            // Despite the summary, the keys are stage ids. Each value lists the checks found at
            // that stage, each paired with the books that have it. For example, a check found at
            // the same stage for books 40 and 41 becomes one entry with the book list [40, 41].
            var stagesByCheckId = new Dictionary<string, List<Tuple<Check, List<int>>>>();
            foreach (var bookNum in passages.BooksWithSelection)
            {
                // Only books with a selection are scanned, so checks relevant only to unselected
                // books do not appear in the map.
                var stageToCheckMap = manager.GetOrCreate(bookNum).FindStageLocationForChecks(true);
                foreach (var stageInfo in stageToCheckMap)
                {
                    if ((!stagesByCheckId.TryGetValue(stageInfo.Key, out var checkList)))
                    {
                        checkList = new List<Tuple<Check, List<int>>>();
                        stagesByCheckId[stageInfo.Key] = checkList;
                    }

                    foreach (var check in stageInfo.Value)
                    {
                        // Find if we already have that check id.
                        var existingCheckInfo =
                            checkList.Find(item => item.Item1.Id == check.Id);
                        if (existingCheckInfo != null)
                        {
                            // Existing check, so just record that it is also relevant to this book.
                            existingCheckInfo.Item2.Add(bookNum);
                        }
                        else
                        {
                            List<int> checkRelevantBookNums = new List<int> {bookNum};
                            Tuple<Check, List<int>> checkInfo = new Tuple<Check, List<int>>(check, checkRelevantBookNums);
                            checkList.Add(checkInfo);
                        }
                    }
                }
            }

            return stagesByCheckId;
        }

        /// <summary>
        /// Single-book view: builds every row of one task or check for singleBookPortion. Each row
        /// gets its index within the task, and the row count comes from GetAllTasksRowCountForTask.
        /// </summary>
        private void CreateAllTaskRowsForBook(Stage stage, int stageIndex, TaskBase taskBase)
        {
            int count = GetAllTasksRowCountForTask(taskBase);
            for (int i = 0; i < count; i++)
            {
                AllRowInfo rowInfo = null;
                if (taskBase is Task task)
                {
                    rowInfo = new AllRowInfo(this, scrText, progress, stage, stageIndex, singleBookPortion, task, i,
                                                task.Id == highlightedTaskId, stage.Id == highlightedStageId, true);
                }
                else
                {
                    rowInfo = new AllRowInfo(this, scrText, progress, stage, stageIndex, singleBookPortion, (Check)taskBase, i,
                                                stage.Id == highlightedStageId, true, false);
                }
                rowInfo.ExpandedStages = this.ExpandedStageIndices;
                rows.Add(rowInfo);
            }
        }

        /// <summary>
        /// Builds every row of one task or check for one portion. For checks, a non-negative
        /// requiredStageIndex marks the rows as standing in for an optional check and is stored on
        /// each row.
        /// </summary>
        private void CreateAllTaskRowsForPortion(Stage stage, int stageIndex, TaskBase taskBase, BookPriority portion, bool isFirstPortion, int requiredStageIndex = -1)
        {
            int count = GetAllTasksRowCountForTaskAndPortion(taskBase, portion);
            for (int i = 0; i < count; i++)
            {
                AllRowInfo rowInfo;
                if (taskBase is Task task)
                {
                    rowInfo = new AllRowInfo(this, scrText, progress, stage, stageIndex, portion, task,
                                                i, task.Id == highlightedTaskId, stage.Id == highlightedStageId, isFirstPortion);
                }
                else
                {
                    rowInfo = new AllRowInfo(this, scrText, progress, stage, stageIndex, portion, (Check)taskBase, i,
                                stage.Id == highlightedStageId, isFirstPortion, requiredStageIndex >= 0);
                    rowInfo.RequiredStageIndex = requiredStageIndex;
                }
                rowInfo.ExpandedStages = this.ExpandedStageIndices;
                rows.Add(rowInfo);
            }
        }

        // Returns null if this task is not for me, means assignment count might differ from taskBase.BookAssignments
        private List<ChapterAssignment> GetMyTasksAssignments(TaskBase taskBase, BookPriority bookPortion)
        {
            if (taskBase.IsUnrecognized)
                return null; // not my concern

            if (taskBase.Type.UsersAssignedByPermission())
            {
                Check check = (Check)taskBase;
                if (!check.UserHasPermission(scrText, this.SelectedUser))
                    return null;
                return new List<ChapterAssignment> { new ChapterAssignment(SelectedUser, bookPortion.SelectedChapters) };
            }

            if (taskBase.Type.UsersAssignedInData())
            {
                Check check = (Check)taskBase;
                CheckResultBase checkResults = this.manager.GetOrCreate(bookPortion.BookNum).GetCheckResult(check);
                if (checkResults == null)
                    return null;
                var userIssueCounts = new List<UserIssueCount>(checkResults.GetUserIssues(this.SelectedUser, bookPortion, false));
                // An administrator viewing their own tasks also receives the unassigned issues,
                // requested with an empty user name.
                if (SelectedUser == this.scrText.User.Name && this.scrText.Permissions.AmAdministrator)
                    userIssueCounts.AddRange(checkResults.GetUserIssues("", bookPortion, true)); // add unassigned issues

                userIssueCounts.Sort();
                if (userIssueCounts.Count == 0)
                    return null;

        return userIssueCounts.Select(u => new ChapterAssignment(u.UserName, bookPortion.SelectedChapters)).ToList();
            }

            // A ManualByProject task uses its first book assignment whatever the book. Other tasks
            // use the assignment for this portion's book.
            var bookAssignments = taskBase.Type == TaskType.ManualByProject ? taskBase.BookAssignments.FirstOrDefault()
                : taskBase.BookAssignments.FirstOrDefault(b => b.BookNum == bookPortion.BookNum);
            if (bookAssignments != null && bookAssignments.ChapterAssignments.Count > 0)
                return bookAssignments.ChapterAssignments.Where(a => IsMyTaskAssignment(a, bookPortion)).ToList();

            return null;
        }

        private bool IsMyTaskAssignment(ChapterAssignment assignment, BookPriority bookPortion)
        {
            // An assignment counts as the user's when it names the selected user or the team. Its
            // chapters must also overlap the portion's selected chapters, unless all chapters are
            // selected.
            return ((assignment.ParatextUser == SelectedUser || assignment.ParatextUser == ProjectUserAccess.TeamName) &&
                (bookPortion.AllChaptersSelected || assignment.Chapters.Any(bookPortion.IsChapterSelected)));
        }

        /// <summary>
        /// Single-book row count; it reads singleBookNum, singleBookNumChapters and
        /// singleBookPortion, so it is only meaningful in that view.
        /// </summary>
        private int GetAllTasksRowCountForTask(TaskBase taskBase)
        {
            if (
                taskBase.IsUnrecognized || // not your problem dude
                !taskBase.Type.AssignedByChapters() || // only one row
                taskBase.Type.UsersAssignedByPermission()) // only one row
                return 1;

            if (taskBase.Type.UsersAssignedInData())
            {
                var check = (Check)taskBase;
                var checkProgress = manager.GetOrCreate(singleBookNum);
                CheckResultBase checkResult = checkProgress.GetCheckResult(check);
                // There is one row per user issue group for the whole book, with at least one row
                // even when there are no results.
                return Math.Max(1, checkResult == null ? 0 : checkResult.GetUserIssues((BookPriority)null).Count());
            }

            BookAssignments bookAssignments = taskBase.BookAssignments.FirstOrDefault(b => b.BookNum == singleBookNum);
            // Example: two chapter assignments covering chapters 1 to 10 of a 12-chapter book give
            // 2 rows, plus 1 for the unaccounted chapters 11 and 12, plus 1 more if a pending
            // incomplete assignment exists, for 4 in all.
            int rowCount = bookAssignments != null && bookAssignments.ChapterAssignments.Count > 0
                ? bookAssignments.ChapterAssignments.Count : 1;
            if (ProjectProgressAssignmentUtils.GetUnaccountedChapters(bookAssignments, singleBookNumChapters, false).Any())
                rowCount++;
            if (TryGetIncompleteAssignment(taskBase, singleBookPortion, out _))
                rowCount++;
            return rowCount;
        }

        private bool TryGetIncompleteAssignment(TaskBase taskBase, BookPriority portion, out ChapterAssignment incompleteAssignment)
        {
            return incompleteAssignmentsByPortion.TryGetValue(GetIncompleteAssignmentKey(taskBase, portion), out incompleteAssignment);
        }

        private void RemoveIncompleteAssignment(TaskBase taskBase, BookPriority portion)
        {
            incompleteAssignmentsByPortion.Remove(GetIncompleteAssignmentKey(taskBase, portion));
        }

        private void AddIncompleteAssignment(TaskBase taskBase, BookPriority portion, ChapterAssignment assignment)
        {
            // Pending assignments are keyed per portion and task, so adding another for the same
            // pair replaces the earlier one.
            incompleteAssignmentsByPortion[GetIncompleteAssignmentKey(taskBase, portion)] = assignment;
        }

        private string GetIncompleteAssignmentKey(TaskBase taskBase, BookPriority portion)
        {
            // Example key: portion IdNumber 3 with task id "abc" gives "3_abc".
            return string.Format("{0}_{1}", portion.IdNumber, taskBase.Id);
        }

        private int GetAllTasksRowCountForTaskAndPortion(TaskBase taskBase, BookPriority portion)
        {
            if (
                taskBase.IsUnrecognized || // not your problem dude
                !taskBase.Type.AssignedByChapters() || // only one row
                taskBase.Type.UsersAssignedByPermission()) // only one row
                return 1;

            if (taskBase.Type.UsersAssignedInData())
            {
                var check = (Check)taskBase;
                var checkProgress = manager.GetOrCreate(portion.BookNum);
                CheckResultBase checkResult = checkProgress.GetCheckResult(check);
                return Math.Max(1, checkResult == null ? 0 : checkResult.GetUserIssues(portion).Count());
            }

            // Unlike the single-book count, this starts from the chapter assignment count without
            // a minimum of 1. Unaccounted chapters are measured up to the last chapter any user
            // may edit in the book.
            var bookAssignments = taskBase.GetBookAssignments(portion);
            if (bookAssignments == null)
                return 1;

            var rowCount = bookAssignments.ChapterAssignments.Count;
            if (ProjectProgressAssignmentUtils.GetUnaccountedChapters(bookAssignments, portion, scrText.GetLastChapterEditableByAnyUser(portion.BookNum)).Any())
                rowCount++;
            if (TryGetIncompleteAssignment(taskBase, portion, out _))
                rowCount++;
            return rowCount;
        }

        private RowInfo GetRowInfo(string rowId)
        {
            // The id is normalized with ToSafeId before comparison. An id with no matching row is
            // traced and then raises ArgumentException.
            rowId = rowId.ToSafeId();
            var rowInfo = rows.FirstOrDefault(ri => ri.RowId == rowId);
            if (rowInfo == null)
            {
                Trace.TraceError("Row not found, requested id = {0}", rowId);
                throw new ArgumentException("Requested progress row was not found");
            }

            return rowInfo;
        }

        private ChapterAssignment GetAssignment(TaskBase task, string assignedName, BookPriority bookPortion, int numChapters)
        {
            // Underscores in the row name are unescaped and the rest become spaces before the task
            // lookup. The pending assignment is compared with the unescaped name.
            string unescapedName = assignedName.UnescapeString('_').Replace('_', ' ');
            // A pending incomplete assignment takes precedence when its user matches the unescaped
            // name.
            if (TryGetIncompleteAssignment(task, bookPortion, out var incompleteAssignment) && incompleteAssignment.ParatextUser == unescapedName)
                return incompleteAssignment;
            ChapterAssignment chapterAssignment = task.GetChapterAssignment(bookPortion, unescapedName, numChapters);
            // An assignment with an empty user stands for the unassigned chapters. Its chapter
            // list is replaced with the currently unaccounted chapters of the portion's book
            // assignments. A null result passes through unchanged.
            if (chapterAssignment?.ParatextUser == "")
                chapterAssignment.Chapters =
                    ProjectProgressAssignmentUtils.GetUnaccountedChapters(task.GetBookAssignments(bookPortion), numChapters, true).ToList();
            return chapterAssignment;
        }

        private void HandleCompletedChaptersForTask(Task task, BookPriority bookPortion)
        {
            // Completion handling is delegated to the overload with this control's progress and
            // manager, and the progress is saved right after.
            HandleCompletedChaptersForTask(progress, manager, bookPortion.BookNum, task);
            this.SaveProgress();
        }
    }
}
