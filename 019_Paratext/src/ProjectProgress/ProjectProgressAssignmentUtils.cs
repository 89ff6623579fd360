using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Paratext.Data;
using Paratext.Data.Filters;
using Paratext.Data.ProjectComments;
using Paratext.Data.ProjectComments.Filters;
using Paratext.Data.ProjectProgress;
using Paratext.Data.Users;
using static Paratext.ProjectProgress.TasksChartControl;

namespace Paratext.ProjectProgress
{
    /// <summary>
    /// Provides utilities to help determine who can be assigned to work.
    /// </summary>
    internal static class ProjectProgressAssignmentUtils
    {
        /// <summary>
        /// Gets the assign stages dropdown.
        /// </summary>
        /// <param name="stageId">The stage identifier.</param>
        /// <param name="bookNum">The book number.</param>
        /// <param name="scrText">The ScrText.</param>
        /// <param name="linkSeparator">Don't move this param up higher.</param>
        public static string GetAssignStagesDropdown(string stageId, int bookNum, ScrText scrText, char linkSeparator)
        {
            // Read-only progress gets no dropdown at all: an empty string, not an empty menu.
            if (scrText.Progress.IsReadOnly)
                return "";
            StringBuilder dropdownbuilder =  new StringBuilder();
            var tooltip = NetLoc.Localizer.Str("ProjectProgressAssignmentUtils_1", "Assign all incomplete tasks/checks in this stage");
            var dropdown_description = NetLoc.Localizer.Str("ProjectProgressAssignmentUtils_2", "Assign stage");
            string stageButtonId = "assignStage:" + stageId;
            string projectColumnId = "book_" + SIL.Scripture.Canon.BookNumberToId(bookNum);
            // Users who can't edit progress also get an empty string.
            if (!scrText.Permissions.CanEdit(PermissionType.Progress, null))
                return "";
            dropdownbuilder.AppendFormat(" <div class='dropdown'>" +
                                         "<button class='button' id='" + stageButtonId + "' onclick=\"displayUserDropdown('" + stageButtonId + "', '" + projectColumnId + "');\" title='" + tooltip + "'>" + dropdown_description + " " +
                                         "<div class='dropdownIcon'><img class='dropdownIcon' src='" + Data.Themes.Theme.Current.GetImageInfo("expand").GetRepStr() + "'/></div>" +
                                         "</button>" +
                                         "<div class='dropdownElements'>");
            foreach (string username in CommentThread.GetAssignToUsers(scrText))
            {
                string usernamelocalized = UserFilter.GetLocalizedUsername(username);
                // Each link joins its fields with linkSeparator. For '|', stage "S2", book 40 and
                // user "user1" the href is "assignStage|S2|40|user1", so none of the fields may
                // contain the separator.
                dropdownbuilder.AppendFormat(@"<a href='assignStage{0}{1}{0}{2}{0}{3}'>{4}</a>", linkSeparator, stageId, bookNum, username, usernamelocalized);
            }
            dropdownbuilder.Append("</div></div>");
            return dropdownbuilder.ToString();
        }

        /// <summary>
        /// Assigns all the task components of a stage to a user. (Checks are included in a task).
        /// </summary>
        /// <param name="stage">the stage to switch assignments in.</param>
        /// <param name="bookNum">The book number.</param>
        /// <param name="userName">Username of the user that to give assignments.</param>
        /// <param name="progress">The loaded progress.</param>
        /// <param name="scrText">The ScrText.</param>
        /// <param name="action">The user's intent (AssignUnassignedOnly or setTasksAssignmentTo)</param>
        /// <param name="removeIncompleteAssignment">The function to remove the incomplete assignment. Can be null.</param>
        public static void AssignStage(Stage stage, int bookNum, string userName, ProgressInfo progress,
            ScrText scrText, AssignmentsAction action, Action<TaskBase> removeIncompleteAssignment = null)
        {
            AssignStage(stage, new BookPriority(bookNum), userName, progress, scrText, action,
                removeIncompleteAssignment);
        }
        
        /// <summary>
        /// Assigns all the task components of a stage to a user. (Checks are included in a task).
        /// </summary>
        /// <param name="stage">the stage to switch assignments in.</param>
        /// <param name="portion">The portion.</param>
        /// <param name="userName">Username of the user that to give assignments.</param>
        /// <param name="progress">The loaded progress.</param>
        /// <param name="scrText">The ScrText.</param>
        /// <param name="action">The user's intent (AssignUnassignedOnly or setTasksAssignmentTo)</param>
        /// <param name="removeIncompleteAssignment">The function to remove the incomplete assignment. Can be null.</param>
        public static void AssignStage(Stage stage, BookPriority portion, string userName, ProgressInfo progress,
            ScrText scrText, AssignmentsAction action, Action<TaskBase> removeIncompleteAssignment = null)
        {
            // The checks that fall in this stage are appended to the stage's own tasks, so both
            // get the same assignment pass.
            var stageItemLocations = TaskAndCheckProgressManager.Get(scrText).GetOrCreate(portion.BookNum).FindStageLocationForChecks(false);
            var allItemsInStage = stage.Tasks.Concat<TaskBase>(stageItemLocations[stage.Id]);
            foreach (var task in allItemsInStage)
            {
                // False means an assignable task still had incomplete chapters in the portion.
                // Checks and fully complete tasks return true and are never passed to
                // removeIncompleteAssignment.
                var incomplete = !UpdateAssignmentForTask(userName, task, scrText, progress, portion, action);
                if (incomplete && removeIncompleteAssignment != null)
                    removeIncompleteAssignment(task);
            }
        }

        /// <summary>
        /// Assigns all the task components of a stage to a user. (Checks are included in a task).
        /// </summary>
        /// <param name="id">Id of the task or stage to be assigned.</param>
        /// <param name="userName">Username of the user that to give assignments.</param>
        /// <param name="progress">The loaded progress.</param>
        /// <param name="selectedPassages">Passages being assigned</param>
        /// <param name="scrText">The ScrText.</param>
        /// <param name="action">The user's intent (AssignUnassignedOnly or setTasksAssignmentTo)</param>
        public static void AssignTask(string id, string userName, ProgressInfo progress,
            ScrText scrText, SelectedPassages selectedPassages, AssignmentsAction action)
        {
            var taskBase = progress.GetTask(id);
            // Each combined passage is updated separately.
            foreach (var bp in selectedPassages.CombinedPassages)
            {
                UpdateAssignmentForTask(userName, taskBase, scrText, progress,  bp, action);
                //Manual tasks always select an entire project
                if (taskBase.Type == TaskType.ManualByProject)
                    break;
            }
        }

        /// <summary>
        /// Gets the Assignments associated with this task.
        /// </summary>
        /// <param name="task">The task.</param>
        /// <param name="bookNum">The book number.</param>
        /// <param name="scrText">The ScrText.</param>
        public static IEnumerable<Tuple<string, ChapterAssignment>> GetAssignments(TaskBase task, int bookNum, ScrText scrText)
        {
            return GetAssignments(task, new BookPriority(bookNum), scrText);
        }
        
        /// <summary>
        /// Gets the Assignments associated with this task.
        /// </summary>
        /// <param name="task">The task.</param>
        /// <param name="portion">The portion.</param>
        /// <param name="scrText">The ScrText.</param>
        public static IEnumerable<Tuple<string, ChapterAssignment>> GetAssignments(TaskBase task, BookPriority portion, ScrText scrText)
        {
            // Start with every chapter of the portion as unassigned, then subtract each stored
            // assignment below.
            var unassignedChapters = task.GetChapterAssignment(portion, null, scrText.Settings.Versification.GetLastChapter(portion.BookNum));
            var bookAssignment = task.GetBookAssignments(portion);
            bool hasAssignments = false;
            if (bookAssignment != null)
            {
                foreach (var chapterAssignment in bookAssignment.ChapterAssignments)
                {
                    hasAssignments = true;
                    unassignedChapters = unassignedChapters?.GetMissingChapters(chapterAssignment);
                    yield return new Tuple<string, ChapterAssignment>(chapterAssignment.ParatextUser, chapterAssignment);
                }
            }
            // A by-book task with a stored assignment covers the whole book, so no unassigned
            // remainder is reported. By-chapter tasks, or tasks with no assignments, report
            // whatever chapters are left.
            if (!hasAssignments || task.Type.AssignedByChapters())
            {
                if (unassignedChapters != null && unassignedChapters.Chapters.Count > 0)
                {
                    // An empty user name marks the unassigned chunk; UpdateAssignmentForTask
                    // relies on it.
                    unassignedChapters.ParatextUser = "";
                    yield return new Tuple<string, ChapterAssignment>("", unassignedChapters);
                }
            }
        }

        /// <summary>
        /// Determines the completion status of a task and book
        /// </summary>
        /// <param name="task">The task.</param>
        /// <param name="bookNum">The book number.</param>
        /// <param name="scrText">The ScrText.</param>
        public static CompletionStatus GetTaskStatus(Task task, int bookNum, ScrText scrText)
        {
            var lastChapter = scrText.Settings.Versification.GetLastChapter(bookNum);
            var completed = task.GetCompletedChapters(bookNum, lastChapter).Count();
            // Compares against the book's full chapter count. For a 50-chapter book, 50 completed
            // gives All, 1 to 49 Partial, 0 None.
            if (completed == lastChapter)
                return CompletionStatus.All;
            return completed > 0 ? CompletionStatus.Partial : CompletionStatus.None;
        }
        
        /// <summary>
        /// Determines the completion status of a task and book
        /// </summary>
        /// <param name="task">The task.</param>
        /// <param name="portion">The portion.</param>
        /// <param name="scrText">The ScrText.</param>
        public static CompletionStatus GetTaskStatus(Task task, BookPriority portion, ScrText scrText)
        {
            var lastChapter = scrText.Settings.Versification.GetLastChapter(portion.BookNum);
            var completed = task.GetCompletedChapters(portion, lastChapter).Count();
            // Only the portion's chapters count here, so a portion of chapters 3-5 with all three
            // complete is All.
            if (completed == portion.GetChapterList(lastChapter).Count)
                return CompletionStatus.All;
            return completed > 0 ? CompletionStatus.Partial : CompletionStatus.None;
        }

        /// <summary>
        /// Determines the completion status of a task and a selection of passages.
        /// </summary>
        /// <param name="task">The task.</param>
        /// <param name="selectedPassages">Information including book and chapters selected</param>
        /// <param name="scrText">The ScrText.</param>
        public static bool TaskCompleteForSelection(Task task, SelectedPassages selectedPassages, ScrText scrText)
        {
            var results = true;
            // An empty selection returns true.
            foreach (var selectedPassage in selectedPassages.AllPassages)
            {
                var bookNum = selectedPassage.BookNum;
                var lastChapter = scrText.Settings.Versification.GetLastChapter(bookNum);
                // Manual tasks keep one status per book or project, not per chapter.
                if (task.Type == TaskType.ManualByProject || task.Type == TaskType.ManualByBook)
                {
                    string comment;
                    DateTimeOffset date;
                    bool isCompleted;
                    task.GetStatus(bookNum, lastChapter, out comment, out date, out isCompleted);
                    results &= isCompleted;
                }
                else
                {
                    var completedChapters = task.GetCompletedChapters(bookNum, lastChapter).ToList();
                    var portionChapters = selectedPassage.GetChapterList(lastChapter);
                    // Every selected chapter must be complete; one gap makes the whole selection
                    // incomplete.
                    results &= portionChapters.TrueForAll(c => completedChapters.Contains(c));
                }
            }
            return results;
        }

        /// <summary>
        /// Gets the unaccounted chapters or books depending on the portion type.
        /// </summary>
        /// <param name="bookAssignments">The book assignments.</param>
        /// <param name="lastChapter">The last chapter.</param>
        /// <param name="includeAll">if set to <c>true</c> [include all].</param>
        public static IEnumerable<int> GetUnaccountedChapters(BookAssignments bookAssignments, int lastChapter,
            bool includeAll = false)
        {
            // With no chapter assignments nothing is yielded unless includeAll is set. Then, even
            // when bookAssignments is null, every chapter 1..lastChapter is yielded.
            if (!includeAll && (bookAssignments == null || bookAssignments.ChapterAssignments.Count == 0)) //if "chapters" is an empty list, then this is a by book assignment.
                yield break;
        
            // For lastChapter 5 with assignments covering 1, 2 and 4, this yields 3 and 5.
            for (int chapterNum = 1; chapterNum <= lastChapter; chapterNum++)
            {
                if (bookAssignments == null || !bookAssignments.ChapterAssignments.Exists(c => c.Chapters.Contains(chapterNum)))
                    yield return chapterNum;
            }
        }
        
        /// <summary>
        /// Gets the unaccounted chapters or books depending on the portion type.
        /// </summary>
        /// <param name="bookAssignments">The book assignments.</param>
        /// <param name="portion">The portion.</param>
        /// <param name="lastChapter">The last chapter.</param>
        public static IEnumerable<int> GetUnaccountedChapters(BookAssignments bookAssignments, BookPriority portion, int lastChapter)
        {
            // Unlike the overload above, an empty or null assignment set yields every chapter of
            // the portion.
            foreach (var chapterNum in portion.GetChapterList(lastChapter))
            {
                if (bookAssignments == null || !bookAssignments.ChapterAssignments.Exists(c => c.Chapters.Contains(chapterNum)))
                    yield return chapterNum;
            }
        }

        /// <summary>
        /// Returns null when nobody has the permission and no link is wanted. Only administrators
        /// get a clickable link; others see the same text without one.
        /// </summary>
        internal static string GetUsersWithPermission(ScrText scrText, Check check, bool useLinkWhenUnassigned, string href)
        {
            string permittedNames = GetUserNameWithPermissionAndTooltip(scrText, check, out bool multipleUsers, out string tooltip);
            if (permittedNames == null)
            {
                if (!useLinkWhenUnassigned)
                    return null;
                var tooltipText = check.Type == TaskType.SpellingNoteCheck ? NetLoc.Localizer.Str("ProjectProgressAssignmentUtils_3", "Assign Spellings permissions") : NetLoc.Localizer.Str("ProjectProgressAssignmentUtils_4", "Assign Renderings permissions");
                return scrText.Permissions.AmAdministrator
                        ? $"<a class='assignPerm' href='{href}' title='{tooltipText}'>{tooltipText}</a>"
                        : $"<span class='assignPerm' title='{tooltipText}'>{tooltipText}</span>"; //Non-admins should see this text, but they can't click it.
            }
            // "(Multiple)" is wrapped so its tooltip lists the names.
            return multipleUsers
                ? $"<span title='{tooltip}'>{permittedNames}</span>"
                : permittedNames;
        }

        /// <summary>
        /// Returns null for no users, the single name for one user, or a localized "(Multiple)"
        /// with the names in tooltip.
        /// </summary>
        internal static string GetUserNameWithPermissionAndTooltip(ScrText scrText, Check check, out bool multipleUsers, out string tooltip)
        {
            tooltip = null;
            multipleUsers = false;
            var usersWithPermission = check.GetUsersWithPermission(scrText).ToList();
            if (usersWithPermission.Count == 0)
                return null;
            if (usersWithPermission.Count == 1)
                return usersWithPermission[0];

            tooltip = (check.Type == TaskType.SpellingNoteCheck) ? NetLoc.Localizer.Str("ProjectProgressAssignmentUtils_5", "Users with spelling permissions:") : NetLoc.Localizer.Str("ProjectProgressAssignmentUtils_6", "Users with renderings permissions:");
            // For users "a" and "b" this gives "Users with spelling permissions:\n  a\n  b".
            tooltip = $"{tooltip}\n  {string.Join("\n  ", usersWithPermission)}";
            multipleUsers = true;
            return NetLoc.Localizer.Str("ProjectProgressAssignmentUtils_7", "(Multiple)");
        }

        /// <summary>
        /// Assigns a task to a user
        /// </summary>
        /// <param name="userName">Name of the user</param>
        /// <param name="taskBase">The task.</param>
        /// <param name="scrText">The ScrText.</param>
        /// <param name="progress">The ProgressInfo.</param>
        /// <param name="portion">The book and chapters to update.</param>
        /// <param name="action">The user's intent (AssignUnassignedOnly or setTasksAssignmentTo)</param>
        private static bool UpdateAssignmentForTask(string userName, TaskBase taskBase, ScrText scrText,
            ProgressInfo progress, BookPriority portion, AssignmentsAction action)
        {
            //only Tasks, not checks
            if (!taskBase.Type.CanBeAssigned())
                return true;

            // A TaskBase that is not a Task has no completion data, so all its chapters are
            // treated as incomplete.
            var task = taskBase as Task;
            var completionStatus = task != null
                ? GetTaskStatus(task, portion, scrText)
                : CompletionStatus.None;
            if (completionStatus == CompletionStatus.All)
                return true;
            using (progress.UpdateLock()) //Use a lock to stop the progressInfo from raising updated events in the middle of updating.
            {
                var completedChapters = new List<int>();
                // The list is copied first because the loop removes and rewrites assignments in
                // the collection GetAssignments is reading.
                foreach (Tuple<string, ChapterAssignment> assignment in GetAssignments(taskBase, portion, scrText).ToList())
                {
                    // With UnassignedOnly, only the unassigned chunk and the user's own chapters
                    // are reworked.
                    if (action == AssignmentsAction.UnassignedOnly && assignment.Item1 != userName && assignment.Item1 != "") continue; //Skip assignments to other users

                    //Take the incomplete chapters out of the assignment so they can be reassigned.
                    var remainingChapters = assignment.Item2.Chapters.ToList();
                    foreach (var chapter in assignment.Item2.Chapters)
                    {
                        if (task != null && task.IsComplete(portion.BookNum, chapter))
                            continue;

                        remainingChapters.Remove(chapter);
                        completedChapters.Add(chapter);
                    }

                    // Example: userName owns 1-3 with 2 complete, and another user owns 4-5 with
                    // none complete. The first yields remaining [2], which is added back, giving
                    // [1,3,2]. The second is removed entirely, so userName ends with [1,3,2,4,5].
                    if (remainingChapters.Count == 0) //We can drop the whole assignment now
                        taskBase.RemoveChapterAssignment(portion, assignment.Item1);
                    else if (assignment.Item1 == userName) //if this chapter was assigned to the current user, we should assign the remaining chapters here.
                        completedChapters.AddRange(remainingChapters);
                    else if (assignment.Item1 != "") //Allow tasks with the Stage to just unassign
                        taskBase.UpdateChaptersInPortion(portion, assignment.Item1, remainingChapters);
                }

                // An empty userName only unassigns: incomplete chapters were already stripped
                // above.
                if (userName == "" || completedChapters.Count == 0) //don't do anything here.
                    return false;

                // A whole-book selection replaces the user's assignment; a partial selection
                // merges into it.
                if (portion.AllChaptersSelected)
                    taskBase.GetOrCreateBookAssignments(portion.BookNum).SetChapterAssignment(userName, completedChapters);
                else
                    taskBase.GetOrCreateBookAssignments(portion.BookNum).UpdateOrCreateAssignment(userName, completedChapters);
            }
            return false;
        }
    }
}
