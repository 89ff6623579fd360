/*
 * Builds the HTML fragments for the task progress view and applies assignee changes made in that
 * view. GetWaitMessage explains why a task cannot start yet, using WrapLongChapterList for its
 * tooltips, and GetFooterText builds the previous, current and next navigation footer. In both,
 * link hrefs carry a command and an id separated by a colon. UpdateAssignee and
 * RemoveDuplicateAssignmentsFromOtherAssignments edit a task's per-book chapter assignments inside
 * progress.UpdateLock(true), reading the chosen user from the HTML select via GetSelectedUser. The
 * other methods open check settings, cache the single-book passages, refresh or reload the rows,
 * and show one reusable description window.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using NetLoc;
using quavitra;
using Paratext.Base;
using Paratext.Base.CommonForms;
using Paratext.Checking;
using Paratext.Checking.Reference;
using Paratext.Checks.Checks;
using Paratext.Data;
using Paratext.Data.Checking;
using Paratext.Data.Filters;
using Paratext.Data.ProjectComments;
using Paratext.Data.ProjectProgress;
using Paratext.FormattedEditor;
using Paratext.FormattedEditor.Properties;
using Paratext.Interlinear;
using Paratext.ProjectMenu;
using Paratext.SubsystemInterfaces;
using PtxUtils;
using SIL.Extensions;
using SIL.Scripture;
using SIL.Windows.Forms.Scripture;

namespace Paratext.ProjectProgress
{
    public partial class TasksControl : ProgressUserControl
    {
        #region HTML Generation
        /// <summary>
        /// Produces the HTML explaining what the task is waiting for, chosen by the task's
        /// Availability, or leaves waitMessageHtml null when nothing needs explaining.
        /// availableAssignment is the part of the user's work that can already be done. Several
        /// branches stay silent whenever it is non-null.
        /// </summary>
        private static void GetWaitMessage(
            ReadOnlyProjectProgressInfo progress, Task task, BookPriority portion,
            string userName, ChapterAssignment availableAssignment, out string waitMessageHtml)
        {
            // Set before any test so that every early return yields no message.
            waitMessageHtml = null;
            // Tasks that can start immediately never wait, so they never get a message.
            if (task.Availability.CanStartImmediately())
                return;

            // Without an assignment for this user in this portion, up to the last chapter editable
            // by any user, there is nothing to wait for.
            var assignment = task.GetChapterAssignment(portion,
                userName, progress.ScrText.GetLastChapterEditableByAnyUser(portion.BookNum));
            if (assignment == null)
                return;

            // A whole-stage wait is shown only while nothing at all is available. Once any
            // chapters are available, the stage is complete and no message is needed.
            if (task.Availability == AvailabilityType.WhenStageIsComplete)
            {
                if (availableAssignment != null)
                    return;
                // The stage is not complete yet. Put up a message about that so folks don't think this is stuck.
                var prerequisiteStage = progress.GetStage(task.PrerequisiteStageId);
                // The visible text is the waiting label plus a link named after the prerequisite
                // stage. The link's href is "highlightStage:" followed by the stage id, and its
                // tooltip is waitingForStageTooltipStr filled with the same name.
                waitMessageHtml = string.Format("{0} <a href='{1}:{2}' title='{3}'>{4}</a>",
                    waitingForStageStr,
                    "highlightStage", task.PrerequisiteStageId,
                    string.Format(waitingForStageTooltipStr, prerequisiteStage.BestName), prerequisiteStage.BestName);

            }
            else if (task.Availability == AvailabilityType.WhenStageIsCompleteByChapter)
            {
                var prerequisiteStage = progress.GetStage(task.PrerequisiteStageId);
                // With nothing available and no chapter of this task completed, the message
                // matches the whole-stage case. Otherwise, only the chapters still held back are
                // listed.
                if (availableAssignment == null &&
                    !task.GetCompletedChapters(portion,
                          progress.ScrText.GetLastChapterEditableByAnyUser(portion.BookNum)).Any())
                {
                    var stageName = prerequisiteStage.BestName;
                    var fullTooltipStageName = string.Format(waitingForStageTooltipStr, stageName);
                    waitMessageHtml = string.Format("{0} <a href='{1}:{2}' title='{3}'>{4}</a>",
                        waitingForStageStr,
                        "highlightStage", ProjectProgressUtils.ToSafeId(prerequisiteStage.Id),
                        fullTooltipStageName, stageName);
                }
                else
                {
                    // missingChapters is derived from the user's full assignment and the available
                    // one. Its Chapters list drives the message, and ChaptersStr is the text
                    // shown.
                    var missingChapters = assignment.GetMissingChapters(availableAssignment);
                    // If we are missing anything, put up a message about that so folks don't think this is stuck.
                    if (missingChapters.Chapters.Count > 0)
                    {
                        // Picks the singular or plural tooltip pattern. For example, one missing
                        // chapter uses oneChapterWaitingForStageStr, and three use
                        // chaptersWaitingForStageStr.
                        var pattern = (missingChapters.Chapters.Count == 1)
                            ? oneChapterWaitingForStageStr
                            : chaptersWaitingForStageStr;

                        var fullTooltipStageName = String.Format(pattern,
                            WrapLongChapterList(missingChapters.ChaptersStr), prerequisiteStage.BestName);
                        // The snippet starts with ", " so it reads as a continuation of text
                        // placed before it. The tooltip uses the wrapped chapter list, while the
                        // link text keeps ChaptersStr on one line.
                        waitMessageHtml = string.Format(
                            ", <a href='{0}:{1}' title='{4}'>{2} {3}</a>",
                            "highlightStage",
                            ProjectProgressUtils.ToSafeId(prerequisiteStage.Id),
                            chaptersWaitingStr,
                            missingChapters.ChaptersStr,
                            fullTooltipStageName
                        );
                    }
                }
            }
            else if (task.Availability == AvailabilityType.AfterPreviousTaskForBook)
            {
                // As with the whole-stage case, the book-level wait on the previous task shows
                // only while nothing is available.
                if (availableAssignment != null)
                    return;
                // The prerequisite is the task before this one in its stage, found from this
                // task's index in that stage.
                var stage = progress.GetStageFromTaskId(task.Id);
                var taskIdx = stage.GetTaskIndex(task.Id);
                var prerequisiteTask = progress.GetPreviousTask(stage, taskIdx);
                var fullTooltip = string.Format(waitingForBookTaskTooltipStr, prerequisiteTask.BestName);
                // taskName opens a titled span without closing it. The closing "</span>" is
                // supplied by placeholder {6} only in the read-only case, where taskName is used.
                var taskName = String.Format("<span title='{1}'>{0}",
                                             waitingForBookTaskStr,
                                             prerequisiteTask.BestName);
                // In a read-only project, the label is wrapped in that span and the link gets
                // class='disabled'. Otherwise the plain label and an ordinary link are emitted.
                waitMessageHtml = string.Format("{0} <a {5}href='{1}:{2}' title='{3}'>{4}</a>{6}",
                    progress.IsReadOnly ? taskName : waitingForBookTaskStr,
                    "highlightTask",
                    ProjectProgressUtils.ToSafeId(prerequisiteTask.Id),
                    fullTooltip,
                    prerequisiteTask.BestName,
                    progress.IsReadOnly ? "class='disabled' " : "",
                    progress.IsReadOnly ? "</span>" : ""
                );
            }
            else if (task.Availability == AvailabilityType.AfterPreviousTaskForChapter)
            {
                var stage = progress.GetStageFromTaskId(task.Id);
                var taskIdx = stage.GetTaskIndex(task.Id);
                var prerequisiteTask = progress.GetPreviousTask(stage, taskIdx);
                var taskName = String.Format("<span title='{1}'>{0}",
                                             waitingForBookTaskStr,
                                             prerequisiteTask.BestName);

                // Same rule as the by-chapter stage case: the full message appears only when
                // nothing is available and no chapter of this task has been completed.
                if (availableAssignment == null &&
                    !task.GetCompletedChapters(portion,
                          progress.ScrText.GetLastChapterEditableByAnyUser(portion.BookNum)).Any())
                {
                    var fullTooltip = string.Format(waitingForBookTaskTooltipStr, prerequisiteTask.BestName);
                    waitMessageHtml = string.Format("{0} <a {5}href='{1}:{2}' title='{3}'>{4}</a>{6}",
                        progress.IsReadOnly ? taskName : waitingForBookTaskStr,
                        "highlightTask",
                        ProjectProgressUtils.ToSafeId(prerequisiteTask.Id),
                        fullTooltip,
                        prerequisiteTask.BestName,
                        progress.IsReadOnly ? "class='disabled' " : "",
                        progress.IsReadOnly ? "</span>" : "");
                }
                else
                {
                    var missingChapters = assignment.GetMissingChapters(availableAssignment);
                    // Chapters this task has already completed are dropped from the missing list,
                    // so they are not reported as waiting. For example, missing 3, 4 and 5 with 4
                    // completed leaves 3 and 5.
                    var badChapters = task.GetCompletedChapters(portion,
                        progress.ScrText.GetLastChapterEditableByAnyUser(portion.BookNum)).ToList();
                    missingChapters.Chapters = missingChapters.Chapters.FindAll(c => !badChapters.Contains(c));
                    if (missingChapters.Chapters.Count > 0)
                    {
                        var pattern = (missingChapters.Chapters.Count == 1)
                            ? oneChapterWaitingForTaskStr
                            : chaptersWaitingForTaskStr;

                        var fullTooltipStageName = String.Format(pattern,
                            WrapLongChapterList(missingChapters.ChaptersStr), prerequisiteTask.BestName);
                        // Here the "; " separator sits inside the link, before the label span. The
                        // disabled class is added only for read-only projects.
                        waitMessageHtml = string.Format(
                            "<a {5}href='{0}:{1}' title='{4}'>; <span class='waitingLabel'>{2}</span> {3}</a>",
                            "highlightTask",
                            ProjectProgressUtils.ToSafeId(prerequisiteTask.Id), chaptersWaitingStr,
                            missingChapters.ChaptersStr, fullTooltipStageName,
                            progress.IsReadOnly ? "class='disabled' " : "");
                    }
                }
            }
        }

        /// <summary>
        /// Breaks a long chapter list into lines for a tooltip, splitting only at spaces. Each word
        /// is appended with its trailing space, and a break of "\n" plus five spaces is inserted
        /// when the word would push the line past 65 characters. For example, at a line size of 60,
        /// a next word "10-12," (6 characters) gives 66, so a break is added and the size restarts
        /// at 5, then becomes 12. Text after the last space is appended without a width check.
        /// </summary>
        private static string WrapLongChapterList(string chaptersStr)
        {
            // Lists of 65 characters or fewer are returned unchanged.
            if (chaptersStr.Length <= 65)
                return chaptersStr;
            int index = 0;
            var currentLineSize = 0;
            var bldr = new StringBuilder();
            while (index < chaptersStr.Length)
            {
                var nextSpace = chaptersStr.IndexOf(' ', index);
                if (nextSpace < 0)
                {
                    bldr.Append(chaptersStr.Substring(index));
                    break;
                }

                // The test uses the word length without its trailing space, while currentLineSize
                // counts the spaces already appended.
                if (currentLineSize + nextSpace - index > 65)
                {
                    bldr.Append("\n     ");
                    // The five-space indent counts toward the new line's length.
                    currentLineSize = 5;
                }

                bldr.Append(chaptersStr.Substring(index, nextSpace - index + 1));
                currentLineSize += nextSpace - index + 1;
                index = nextSpace + 1;
            }

            return bldr.ToString();
        }
        #endregion
        #region Progress View Update Handling
        /// <summary>
        /// Any previous timer is disposed first, so only one timer ever drives timer_Tick, firing
        /// every 5000 ms once enabled.
        /// </summary>
        private void CreateTimer()
        {
            if (timer != null)
                timer.Dispose();
            timer = new Timer();
            timer.Interval = 5000;
            timer.Tick += timer_Tick;
            timer.Enabled = true;
        }
        #endregion

        #region Html
        /// <summary>
        /// Returns the value attribute of the selected option. The result is "" when the selected
        /// option cannot be found (the lookup throws), and null when the option has no value
        /// attribute.
        /// </summary>
        private static string GetSelectedUser(IHTMLElement selectElement)
        {
            if (selectElement == null)
                throw new ArgumentNullException("selectElement");
            IHTMLElement selectedOption;
            try
            {
                selectedOption = HtmlUtilities.GetSelectedOptionElement(selectElement);
            }
            catch (Exception)
            {
                return "";
            }
            if (selectedOption.GetAttribute("value", 0) == null)
                return null;
            return selectedOption.GetAttribute("value", 0).ToString();
        }
        #endregion

        /// <summary>
        /// Makes newlyAssignedChapters belong only to userName. They are removed from other users'
        /// assignments in the same book, and users left with no chapters are dropped, before
        /// assignment receives the chapters. Returns true when a chapter taken from another user
        /// lies outside the displayed portion, so the caller can tell that the change reached
        /// chapters not on screen.
        /// </summary>
        private bool RemoveDuplicateAssignmentsFromOtherAssignments(TaskBase task, BookPriority portion,
                                                string userName, List<int> newlyAssignedChapters, ChapterAssignment assignment)
        {
            bool selectionChangedUnexpectedly = false;
            // clean up the assignments looking for duplicates
            var bookAssignments = task.GetBookAssignments(portion.BookNum);
            // With a single assignment in the book, the cleanup loop is skipped, and only the
            // final assignment of chapters happens.
            if (bookAssignments.ChapterAssignments.Count > 1)
            {
                // Iterates over a copy because assignments may be removed from the collection
                // inside the loop.
                foreach (var assgn in bookAssignments.ChapterAssignments.ToList())
                {
                    if (assgn.ParatextUser == userName)
                        continue;
                    var existingChapters = new List<int>(assgn.Chapters);
                    // For example, with new chapters 1 to 3 and another user holding 2, 3 and 7,
                    // that user keeps only 7. Holding only 2 and 3, they would be removed
                    // entirely.
                    foreach (var chapter in newlyAssignedChapters.Where(chapter => assgn.Chapters.Contains(chapter)))
                    {
                        existingChapters.Remove(chapter);
                        // Only a partial portion can be exceeded: GetChapterList(-1) is the
                        // portion's own chapter list, and a taken chapter not in it sets the flag.
                        selectionChangedUnexpectedly |= (!portion.AllChaptersSelected && !portion.GetChapterList(-1).Contains(chapter));
                    }

                    if (existingChapters.Count == 0)
                    {
                        bookAssignments.ChapterAssignments.Remove(assgn);
                        ChapterAssignment incompleteAssignment;
                        // When the whole book is shown and a user loses every chapter, an
                        // incomplete assignment with an empty chapter string is added for that
                        // user, unless the task already has one for this portion.
                        if (portion.AllChaptersSelected && !TryGetIncompleteAssignment(task, portion, out incompleteAssignment))
                            AddIncompleteAssignment(task, portion, new ChapterAssignment(assgn.ParatextUser, ""));
                    }
                    else if (existingChapters.Count < assgn.Chapters.Count)
                    {
                        assgn.Chapters = existingChapters;
                    }
                }
            }
            // The caller's assignment object is updated in place and keeps exactly the new
            // chapters.
            assignment.Chapters = newlyAssignedChapters;
            return selectionChangedUnexpectedly;
        }

        /// <param name="taskBase">The task (or write permission) whose assignee is being updated</param>
        /// <param name="portion">The BookPriority (book, category or whole Bible?) that is being displayed</param>
        /// <param name="numChapters">The number of chapters for this book</param>
        /// <param name="user">The new assignee (or null to remove assignment)</param>
        /// <param name="taskAndCheckProgress">Needed to update write permissions for radio buttons</param>
        protected void UpdateAssignee(TaskBase taskBase, BookPriority portion, int numChapters, string user,
                                      int displayIndex, TaskAndCheckProgress taskAndCheckProgress)
        {
            // Handles three cases, with every mutation done inside progress.UpdateLock(true) and
            // followed by a permissions refresh. The book may have no assignments yet. The user
            // may be null, which removes the shown row's chapters. Or a user may be set on an
            // existing row or on the row for unassigned chapters.
            var bookAssignments = taskBase.GetBookAssignments(portion.BookNum);

            // With no assignments yet, a non-null user receives every chapter of the displayed
            // portion, limited by numChapters. A null user changes nothing.
            if (bookAssignments == null || !bookAssignments.ChapterAssignments.Any())
            {
                if (user != null)
                {
                    using (progress.UpdateLock(true))
                    {
                        bookAssignments = taskBase.GetOrCreateBookAssignments(portion.BookNum);
                        bookAssignments.ChapterAssignments.Add(new ChapterAssignment(user, portion.GetChapterList(numChapters)));
                        taskAndCheckProgress.UpdatePermissionsForUsers();
                    }
                }
            }
            else
            {
                // bookAssignments covers the whole book, while displayedAssignments holds only the
                // rows shown for this portion, and displayIndex indexes those rows. index maps the
                // displayed row to the book list by matching ParatextUser. It is -1 when
                // displayIndex is past the displayed rows.
                var displayedAssignments = taskBase.GetBookAssignments(portion);
                var index = (displayedAssignments != null && displayedAssignments.ChapterAssignments.Count > displayIndex
                                ? bookAssignments.ChapterAssignments.FindIndex(
                                    ca =>
                                    ca.ParatextUser ==
                                    displayedAssignments.ChapterAssignments[displayIndex].ParatextUser)
                                : -1);
                if (user == null)
                {
                    // Removal takes away only the chapters shown in that row. For example, a user
                    // holding chapters 1 to 10, shown with 1 to 5, keeps 6 to 10; if nothing
                    // remains, the whole assignment is removed.
                    if (displayedAssignments != null && index >= 0 && index < bookAssignments.ChapterAssignments.Count)
                    {
                        using (progress.UpdateLock(true))
                        {
                            var remainingAssignments =
                                bookAssignments.ChapterAssignments[index].Chapters.Except(
                                    displayedAssignments.ChapterAssignments[displayIndex].Chapters).ToList();
                            if (remainingAssignments.Count == 0)
                            {
                                bookAssignments.ChapterAssignments.RemoveAt(index);
                            }
                            else
                            {
                                bookAssignments.ChapterAssignments[index].Chapters = remainingAssignments;
                            }
                            taskAndCheckProgress.UpdatePermissionsForUsers();
                        }
                    }
                    else
                    {
                        // The row has no matching book assignment, so it is taken to be the
                        // incomplete assignment, whose user is cleared to "" rather than removed.
                        ChapterAssignment incompleteAssignment;
                        if (TryGetIncompleteAssignment(taskBase, portion, out incompleteAssignment))
                        {
                            // unassign the incomplete assignment
                            incompleteAssignment.ParatextUser = "";
                        }
                    }
                }
                else
                {
                    using (progress.UpdateLock(true))
                    {
                        // A displayIndex past the displayed rows means the row for chapters no one
                        // holds yet.
                        if (displayedAssignments == null || displayIndex >= displayedAssignments.ChapterAssignments.Count)
                        {
                            var unaccountedChapters = ProjectProgressAssignmentUtils.GetUnaccountedChapters(bookAssignments, portion, numChapters).ToList();
                            // When every chapter is already accounted for, only the incomplete
                            // assignment can take the new user. Its absence is only traced, and
                            // nothing else changes.
                            if (unaccountedChapters.Count == 0)
                            {
                                ChapterAssignment incompleteAssignment;
                                // only one assignee is possible if we don't have an incomplete assignment
                                if (TryGetIncompleteAssignment(taskBase, portion, out incompleteAssignment))
                                {
                                    incompleteAssignment.ParatextUser = user;
                                }
                                else
                                {
                                    Trace.TraceError("Expected task entry missing from incompleteAssignments for id = {0}", taskBase.Id);
                                }
                            }
                            else
                            {
                                // Unaccounted chapters join the user's existing assignment, placed
                                // ahead of their current chapters. For example, a user with 4 and
                                // 5 plus unaccounted 1 and 2 ends up with 1, 2, 4, 5. A user
                                // without an assignment gets a new one.
                                var existingAssignment = bookAssignments.ChapterAssignments.Find(c => c.ParatextUser == user);
                                if (existingAssignment == null)
                                {
                                    bookAssignments.ChapterAssignments.Add(new ChapterAssignment(user, unaccountedChapters));
                                }
                                else
                                {
                                    unaccountedChapters.AddRange(existingAssignment.Chapters);
                                    existingAssignment.Chapters = unaccountedChapters;
                                }
                            }
                        }
                        else
                        {
                            // When the whole book is shown, the row covers the user's full
                            // assignment, so only the owner changes.
                            if (portion.AllChaptersSelected)
                            {
                                // Simple reassign
                                bookAssignments.ChapterAssignments[index].ParatextUser = user;
                            }
                            else
                            {
                                // If the new user already has an assignment, they absorb all
                                // chapters of the old row, including any outside the portion, and
                                // that row is removed, so no user has two assignments.
                                var existingAssignment = bookAssignments.ChapterAssignments.Find(c => c.ParatextUser == user);
                                if (existingAssignment != null)
                                {
                                    // Existing assignment get's everything, the display assignment is removed
                                    var chapters = new List<int>(existingAssignment.Chapters);
                                    chapters.AddRange(bookAssignments.ChapterAssignments[index].Chapters);
                                    existingAssignment.Chapters = chapters;
                                    bookAssignments.ChapterAssignments.RemoveAt(index);
                                }
                                else if (bookAssignments.ChapterAssignments[index].Chapters.All(c => portion.GetChapterList(-1).Contains(c)))
                                {
                                    bookAssignments.ChapterAssignments[index].ParatextUser = user;
                                }
                                else
                                {
                                    // Split chapters
                                    var existingChapters = bookAssignments.ChapterAssignments[index].Chapters.Except(portion.GetChapterList(-1)).ToList();
                                    // Otherwise the row is split. For example, an old user with 1
                                    // to 10 and a portion of 1 to 5 keeps 6 to 10, while the new
                                    // user gets 1 to 5.
                                    var newChapters = bookAssignments.ChapterAssignments[index].Chapters.Intersect(portion.GetChapterList(-1)).ToList();
                                    bookAssignments.ChapterAssignments[index].Chapters = existingChapters;
                                    bookAssignments.ChapterAssignments.Add(new ChapterAssignment(user, newChapters));
                                }
                            }
                        }
                        // Runs inside the lock after whichever branch above changed the
                        // assignments.
                        taskAndCheckProgress.UpdatePermissionsForUsers();
                    }
                }
            }
        }

        /// <summary>
        /// Opens whatever configures the given check, chosen by its Type, and for basic checks by
        /// BasicCheckType. Types not matched here do nothing. For back translation, derived note
        /// and derived status checks, an alert about the missing project is shown instead.
        /// </summary>
        private void ShowCheckSettings(Check check, bool optional = false)
        {
            if (check.Type == TaskType.BasicCheck)
            {
                var basicCheckType = check.BasicCheckType;
                if (basicCheckType == CheckType.Capitalization)
                    CapitalizationSetupForm.OpenFormForProject(scrText, FindForm(), passages);
                else if (basicCheckType == CheckType.Quotation || basicCheckType == CheckType.QuotationTypes)
                    QuotationRulesForm.OpenQuotationRulesForProject(scrText, true, this);
                else if (basicCheckType == CheckType.Reference)
                    ScriptureReferenceSettingsForm.DisplayForm(scrText, MainForm.Current);
                else if (basicCheckType == CheckType.Punctuation)
                    MainForm.Current.Windows.FindOrCreateInventoryForm(scrText, new PunctuationCheck());
                else if (basicCheckType == CheckType.RepeatedWord)
                    MainForm.Current.Windows.FindOrCreateInventoryForm(scrText, new RepeatedWordsCheck());
                else if (basicCheckType == CheckType.MatchedPairs)
                    MainForm.Current.Windows.FindOrCreateInventoryForm(scrText, new MatchedPairsCheck());
                else if (basicCheckType == CheckType.Character)
                    MainForm.Current.Windows.FindOrCreateInventoryForm(scrText, new CharactersCheck());
            }
            else if (check.Type == TaskType.InterlinearGlosses)
            {
                // The interlinear setup starts from the check's current Details and this control's
                // single book.
                using (var frm = new InterlinearSetupForm(scrText, singleBookNum, check.Details))
                {
                    if (frm.ShowDialog(this) == DialogResult.OK)
                    {
                        using (progress.UpdateLock(true))
                        {
                            // The chosen language id becomes the check's Details under the update
                            // lock, before SaveProgress persists it.
                            check.Details = frm.Setup.LanguageId;
                        }
                        SaveProgress();
                        // Only a non-optional check also changes the project's interlinear model
                        // text and saves the project settings.
                        if (!optional)
                        {
                            scrText.Settings.InterlinearModelText = frm.Setup.MdlScrTextName;
                            scrText.Save();
                        }
                        RefreshView();
                    }
                }
            }
            else if (check.Type == TaskType.BackTranslationChapterVerse ||
                     check.Type == TaskType.BackTranslationStatus ||
                     check.Type == TaskType.DerivedProjectNoteCheck)
            {
                // Details holds '|'-separated fields, and the first is the back translation
                // project's name shown in the alert.
                var backTransName = check.Details.Split('|')[0];

                Alert.Show(ParentForm,
                    String.Format(Localizer.Str("TasksControl_77", "The Back Translation project ({0}) required for this check can not be found.\n\nYou need to have a copy of this project on your machine to get accurate results for the check."), backTransName),
                    Localizer.Str("TasksControl_78", "Paratext"));
            }
            else if (check.Type == TaskType.DerivedStatus)
            {
                Alert.Show(ParentForm,
                    String.Format(Localizer.Str("TasksControl_79", "The Base project ({0}) required for this check can not be found.\n\nYou need to have a copy of this project on your machine to get accurate results for the check."), scrText.Settings.TranslationInfo.BaseProjectName),
                    Localizer.Str("TasksControl_80", "Paratext"));
            }
            else if (check.Type == Paratext.Data.ProjectProgress.TaskType.BiblicalTermRenderings ||
                     check.Type == Paratext.Data.ProjectProgress.TaskType.RenderingNoteCheck)
            {
                // The project properties open on the Associations tab, and the view is refreshed
                // only when the dialog returns OK.
                using (var frm = new ProjectPropertiesForm(scrText, ProjectPropertiesForm.InitialTab.Associations))
                {
                    if (frm.ShowDialog(this) == DialogResult.OK)
                        RefreshView();
                }
            }
        }

        /// <summary>
        /// Builds three divs: a previous link, the current passage label with a summary, and a next
        /// link. It returns "" when no books have been selected.
        /// </summary>
        private string GetFooterText()
        {
            if (lastSelectedBooks == null)
            {
                return "";
            }

            string previous;
            // A neighbour becomes a link whose href is "prevBook:", worded for a priority or a
            // book. Without one, plain text says either that this is the first item or that there
            // is no earlier item with an assignment.
            if (prevBook != null)
            {
                var prevPrefix = prevBook.UsesTranslationPriority
                    ? previousPriorityStr
                    : previousBookStr;
                previous = $"<a class='prevLink' href='prevBook:'>{prevPrefix} {prevBook}</a>";
            }
            else
            {
                if (lastSelectedBooks.UsesTranslationPriority)
                    previous = $"<span class='prevLink'>{(selectedPriorityIsFirstDefined ? noPreviousPriorityStr : noPreviousPriorityAssignmentStr)}</span>";
                else
                    previous = $"<span class='prevLink'>{(selectedBookIsFirst ? noPreviousBookStr : noPreviousBookAssignmentStr)}</span>";
            }

            string next;
            if (nextBook != null)
            {
                var nextPrefix = nextBook.UsesTranslationPriority
                    ? nextPriorityStr
                    : nextBookStr;
                next = $"<a class='nextLink' href='nextBook:'>{nextPrefix} {nextBook}</a>";
            }
            else
            {
                if (lastSelectedBooks.UsesTranslationPriority)
                    next = $"<span class='nextLink'>{(selectedPriorityIsLastDefined ? noNextPriorityStr : noNextPriorityAssignmentStr)}</span>";
                else
                    next = $"<span class='nextLink'>{(selectedBookIsLast ? noNextBookStr : noNextBookAssignmentStr)}</span>";
            }

            string currentPassageLabel;
            string prioritySummary;
            // Label text followed by a link whose href is "viewprioritydescr:" plus the priority's
            // safe id, showing the priority's display name.
            const string priorityDescFormat = "<span>{0} </span><a class='currentLink' href='viewprioritydescr:{1}'>{2}</a>";
            // A custom filter shows a fixed label and lets lastSelectedBooks describe itself.
            if (lastSelectedBooks.PassageType == PassageType.Custom)
            {
                currentPassageLabel = customFilterStr;
                prioritySummary = lastSelectedBooks.ToString();
            }
            else if (lastSelectedBooks.PassageType == PassageType.DefaultSelector)
            {
                prioritySummary = passages.Summary(null);
                // A single priority with a description gets the description link and an empty
                // summary. Without a description, it gets the plain label and the passages
                // summary.
                if (lastSelectedBooks.UsesTranslationPriority && lastSelectedBooks.PriorityList.Count == 1)
                {
                    TranslationPriority tp = lastSelectedBooks.PriorityList[0];
                    currentPassageLabel = !String.IsNullOrEmpty(tp.Descriptions.GetBestString())
                                         ? String.Format(priorityDescFormat,
                                                 priorityStr,
                                                 lastSelectedBooks.PriorityList[0].Id.ToSafeId(),
                                                 lastSelectedBooks.PriorityList[0].DisplayName)
                                         : priorityStr;

                    prioritySummary = String.IsNullOrEmpty(tp.Descriptions.GetBestString())
                                          ? passages.Summary(null)
                                          : "";
                }
                else if (!lastSelectedBooks.UsesTranslationPriority
                      && lastSelectedBooks.SelectedBookNumbers.Count() == 1)
                {
                    // A single book selected without priorities is labelled as a book. Any other
                    // default selection is labelled as unsaved.
                    currentPassageLabel = bookStr;
                }
                else
                    currentPassageLabel = unsavedFilterStr;
            }
            else
            {
                prioritySummary = passages.Summary(null);
                // Same description rule as the default single-priority case, but with the
                // current-priority wording.
                if (lastSelectedBooks.PassageType == PassageType.SinglePriority)
                {
                    var curtrans = lastSelectedBooks.PriorityList[0];
                    currentPassageLabel = !String.IsNullOrEmpty(curtrans.Descriptions.GetBestString())
                                         ? String.Format(priorityDescFormat,
                                                 currentPriorityStr,
                                                 curtrans.Id.ToSafeId(),
                                                 lastSelectedBooks.PriorityList[0].DisplayName)
                                         : currentPriorityStr;
                    prioritySummary = String.IsNullOrEmpty(curtrans.Descriptions.GetBestString())
                                          ? passages.Summary(null)
                                          : "";
                }
                else if (lastSelectedBooks?.PassageType == PassageType.SingleBook)
                {
                    currentPassageLabel = currentBookStr;
                }
                else
                    currentPassageLabel = passages.HasTranslationPriorities ? priorityStr : bookStr;
            }

            return
                $"<div>{previous}</div><div><span class='currentPassage'>{currentPassageLabel} {prioritySummary}</span></div><div>{next}</div>";
        }

        /// <summary>
        /// Returns the cached singleBookPassages whenever it is set. Otherwise, it gathers every
        /// partial book priority for singleBookNum across all defined priorities. When their
        /// chapters do not cover the book, a BookPriority for the leftover chapters is added. For
        /// example, a 20-chapter book covered by 1-10 and 11-15 gets a new entry for 16-20. Without
        /// partial priorities, the full passages are used.
        /// </summary>
        private SelectedPassages GetSingleBookPassages()
        {
            if (singleBookPassages != null)
                return singleBookPassages;
            var unfinishedBooks = (from tp in TranslationPriorities.Get(scrText).DefinedPriorities
                                   from bp in tp.BookPriorities
                                   where bp.BookNum == singleBookNum && !bp.AllChaptersSelected
                                   select bp).ToList();
            if (unfinishedBooks.Count > 0)
            {
                var foundChapters = new List<int>(unfinishedBooks.SelectMany(bp => bp.GetChapterList(-1)));
                // The test compares counts, so it relies on the listed chapters together matching
                // the book's chapter count.
                if (foundChapters.Count != singleBookNumChapters)
                {
                    var remaining = new List<int>(Enumerable.Range(1, singleBookNumChapters));
                    remaining.RemoveAll(c => foundChapters.Contains(c));
                    unfinishedBooks.Add(new BookPriority(singleBookNum, remaining.CreateRangeString(c => c.ToString())));
                }
                singleBookPassages = new SelectedPassages(unfinishedBooks.ToArray());
            }
            else
            {
                singleBookPassages = passages;
            }
            return singleBookPassages;
        }

        /// <summary>
        /// Updates the view and optionally reloads the data.
        /// </summary>
        /// <param name="forceReload">Set to <c>true</c> to force a reload.</param>
        private void UpdateView(bool forceReload)
        {
            // Only a forced reload reloads data before rebuilding rows. The Inventory view always
            // rebuilds its rows. Other views only reset the list's item count to the existing
            // rows.
            if (forceReload)
            {
                LoadData();
                CreateRows();
            }
            else if (viewType == ProgressViewType.Inventory)
            {
                CreateRows();
            }
            else
            {
                lstTasksAndChecks.ItemCount = rows.Count;
            }
        }
        /// <summary>
        /// Keeps at most one description window. The FormClosing handler clears the field, so the
        /// next call creates a new window. While it is open, later calls replace its caption and
        /// contents, restore it from minimized and bring it to the front.
        /// </summary>
        private void DisplayDescriptionForm(string desc, string caption)
        {
            if (markdownInfoForm == null)
            {
                markdownInfoForm = new MarkdownInfoForm(desc, caption);
                markdownInfoForm.FormClosing += delegate { markdownInfoForm = null; };
                markdownInfoForm.Show(this);
            }
            else
            {
                markdownInfoForm.Text = caption;
                markdownInfoForm.UpdateContents(desc);
                markdownInfoForm.WindowState = FormWindowState.Normal;
                markdownInfoForm.BringToFront();
            }
        }
    }
}
