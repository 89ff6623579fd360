/*
 * Builds HTML table-cell fragments for a task or check row in the tasks view, plus small
 * view-settings and memento types. The cell builders share GetCellClass for their class attribute
 * and read row state such as the book, progress info, manager and highlight flags. Links carry an
 * href of the form action:RowId, naming both the action and the row. Check status passes through a
 * fixed order of early exits before any issues are counted.
 */
using NetLoc;
using Paratext.Data;
using Paratext.Data.Checking;
using Paratext.Data.ProjectProgress;
using PtxUtils;
using System.Collections.Generic;
using System.Linq;
namespace Paratext.ProjectProgress
{
	// ReSharper disable ArrangeAccessorOwnerBody
	public partial class TasksControl
	{
		// ReSharper restore ArrangeAccessorOwnerBody
		#region RowInfo
		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Helper data structure for individual rows.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		protected abstract partial class RowInfo
		{
			// ---- Helper member variables -------------------------------------------------
			private static int nextRowId = 1;
			/// <summary>
			/// A non-empty waitHtml replaces the cell outright. Otherwise a read-only project gets
			/// an inert link, a changeable status gets a toggle link, and anything else gets a
			/// plain span, each cell spanning two columns.
			/// </summary>
			protected string GetBookTaskStatus(int indexInGroup, bool canChangeStatus, string waitHtml)
			{
				var classHolder = GetCellClass(indexInGroup, true);

				if (!string.IsNullOrEmpty(waitHtml))
				{
					return $"<td colspan='2'{classHolder}>{waitHtml}</td>";
				}

				Task.GetStatus(BookNum, out _, out _, out bool complete);
				if (progress.IsReadOnly)
				{
					return $"<td colspan='2'{classHolder}><a href='ignoreBookTask:{RowId}' class={(complete ? "finishedDisabled" : "unfinishedDisabled")} title='{(complete ? uncompleteBookTaskTooltipStr : completeBookTaskTooltipStr)}'>&#160;</a><span class='text'>{BookId} {(complete ? completedBookStr : incompleteBookStr)}</span></td>";
				}

				if (canChangeStatus)
				{
					// The href names the opposite action: a complete task links to
					// uncompleteBookTask and an incomplete one to completeBookTask.
					return $"<td colspan='2'{classHolder}><a href='{(complete ? "uncompleteBookTask" : "completeBookTask")}:{RowId}' title='{(complete ? uncompleteBookTaskTooltipStr : completeBookTaskTooltipStr)}'>&#160;</a>{BookId} {(complete ? completedBookStr : incompleteBookStr)}</td>";
				}

				return $"<td colspan='2'{classHolder}><span class='{(complete ? "finishedDisabled" : "unfinishedDisabled")}'>&#160;</span>{BookId} {(complete ? completedBookStr : incompleteBookStr)}</td>";
			}

			protected string GetCheckDescriptionHyperlinked()
			{
				// Only administrators viewing an interlinear-glosses check get the description
				// wrapped in a settings link.
				return Check.Type == TaskType.InterlinearGlosses && scrText.Permissions.AmAdministrator ? Check.GetInterlinearGlossesCheckDescription(Check.Details, "<a href='settings:" + RowId + "'>{0}</a>") : Check.GetDescription(scrText);
			}

			protected string GetCheckStatusInnerHtml(out int numIssues, UserIssueCount userIssues = null)
			{
				// numIssues stays -1 for every early return below, so -1 marks that no count was
				// made.
				numIssues = -1;

				if (scrText.Settings.IsStudyBibleAdditions)
				{
					if ((Check.BasicCheckType == CheckType.ChapterVerse) ||
						(Check.BasicCheckType == CheckType.QuotationTypes))
					{
						string notRelevantForStudyText = Localizer.Str("TasksControl_127", "Not relevant for study content");
						return $"<span>{notRelevantForStudyText}</span>";
					}
				}

				string sDisabled = Localizer.Str("TasksControl_123", "Checks disabled");
				if (manager.BulkProgressMode)
				{
					return $"<span>{sDisabled}</span>";
				}
				if (!displayErrorStatus)
				{
					return $"<span class=noVerseText>{noVerseTextStr}</span>";
				}

				TaskAndCheckProgress taskAndCheckProgress = manager.GetOrCreate(BookNum);
				// A check that needs setup shows its setup message: as a settings link with an
				// ellipsis for administrators, and as plain text otherwise.
				if (taskAndCheckProgress.CheckNeedsSetup(Check.Id))
				{
					if (!scrText.Permissions.AmAdministrator)
					{
						return $"<span>{taskAndCheckProgress.CheckSetupMessage(Check.Id)}</span>";
					}
					return
						$"<a href='settings:{RowId}'>{taskAndCheckProgress.CheckSetupMessage(Check.Id)}{"..."}</a>";
				}

				// Roll in the issues of the ProjectProgress summary
				string message;
				// A supplied UserIssueCount replaces the GetResults count, but its message still
				// comes from the book's progress.
				if (userIssues == null)
				{
					GetResults(Check, out numIssues, out message);
				}
				else
				{
					numIssues = userIssues.NumberIssues;
					message = manager.GetOrCreate(BookNum).GetStatusMessage(Check, numIssues);
				}

				if (numIssues > 0)
				{
					return
						$"<a href='check:{RowId}'{(numIssues == 0 ? " aria-disabled='true'" : "")}>{message}</a>";
				}
				return $"<span class=noIssues>&#160;</span><span>{message}</span>";
			}

			protected string GetCompletedChaptersStr(ChapterAssignment assignment, out int chapterCount)
			{
				if (!Task.Type.AssignedByChapters())
				{
					// For tasks not assigned by chapters, completion is read at chapter 0. The
					// count is then the assignment's chapter count, or 0 with no assignment.
					chapterCount = Task.IsComplete(BookNum, 0) ? assignment?.Chapters.Count ?? 0 : 0;
					return "";
				}

				var chapters = Task.GetCompletedChapters(BookNum, chaptersInBook, assignment).ToList();
				if (!BookPortion.AllChaptersSelected)
				{
					// A partial portion narrows the result. For example, completed {1,2,5} against
					// portion {2,3,4,5} leaves {2,5} and a count of 2.
					chapters = chapters.Intersect(BookPortion.GetChapterList(-1)).ToList();
				}

				chapterCount = chapters.Count;

				return ListUtils.CreateRangeString(chapters, i => i.ToString());
			}

			protected void GetResults(TaskBase task, out int issueCount, out string message)
			{
				TaskAndCheckProgress taskProgress = manager.GetOrCreate(BookNum);
				issueCount = taskProgress.GetNumberOfIssuesForTask(task, UserName, BookPortion);
				message = taskProgress.GetStatusMessage(task, issueCount);
			}

			protected string GetCellClass(int indexInRowGroup, bool isHighlightForTask, string classToAdd = null, bool indent = false)
			{
				var classes = new List<string>();

				if (indexInRowGroup == 0)
				{
					classes.Add("firstInGroup");
				}
				// & binds tighter than ||, so a stage highlight applies regardless of
				// isHighlightForTask, while a task highlight needs both flags.
				if (highlightTask & isHighlightForTask ||
					highlightStage)
				{
					classes.Add("highlight");
				}
				if (Check != null)
				{
					classes.Add("check");
				}
				if (!string.IsNullOrEmpty(classToAdd))
				{
					classes.Add(classToAdd);
				}
				if (indent)
				{
					classes.Add("indentText");
				}

				// The leading space lets the result follow a tag name directly. For example, index
				// 0 on a non-check row without highlights yields class='firstInGroup'.
				return classes.Count > 0 ? $" class='{string.Join(" ", classes)}'" : "";
			}

			protected void GetToggleMultipleChaptersSettings(ChapterAssignment availableAssignment,
				ChapterAssignment fullAssignment, int completedChapterCount, out string linkName, out string className,
				out string tooltip)
			{
				int totalChapters =
					availableAssignment?.Chapters.Count ?? (fullAssignment?.Chapters.Count ?? chaptersInBook);
				// Without an available assignment, any completion switches the toggle to removal.
				// For example, a full assignment of 5 with 2 complete gives partlyFinished and
				// removeAll, whereas an available assignment of 5 gives addAll.
				bool doRemoveForPartial = availableAssignment == null && completedChapterCount > 0;
				GetMultipleChaptersClassAndToolTip(completedChapterCount, totalChapters, doRemoveForPartial, out className,
					out tooltip);
				// A zero total or a read-only project keeps the class but adds a suffix and uses
				// the ignore link.
				if (totalChapters == 0)
				{
					linkName = "ignore";
					className += "Disabled";
				}
				else if (progress.IsReadOnly)
				{
					linkName = "ignore";
					className += "ReadOnly";
				}
				else
				{
					linkName = totalChapters == completedChapterCount || doRemoveForPartial ? "removeAll" : "addAll";
				}
			}

			private void GetMultipleChaptersClassAndToolTip(int completedChapters, int totalChapters, bool doRemoveForPartial,
							out string className, out string tooltip)
			{
				// A completed count above the total falls into the finished branch.
				if (completedChapters == 0)
				{
					className = "unfinished";
					tooltip = addAllChaptersTooltipStr;
				}
				else if (completedChapters < totalChapters)
				{
					className = "partlyFinished";
					tooltip = doRemoveForPartial ? removeAllChaptersTooltipStr : addRemainingChaptersTooltipStr;
				}
				else
				{
					className = "finished";
					tooltip = removeAllChaptersTooltipStr;
				}
			}

			protected string ElipsedChapters(string chapters)
			{
				return StringUtils.ElipseCommaSeparatedValues(chapters, 19);
			}
		}
		#endregion
	}

	#region TasksViewSettings
	/// <summary>
	/// Both values can be set only through the constructor, and the book number defaults to 0.
	/// </summary>
	public class TasksViewSettings : IViewSettings
	{
		public int ExpandedStageIndex { get; private set; }
		public int BookNum { get; private set; }

		public TasksViewSettings(int expandedStageIndex, int bookNum = 0)
		{
			ExpandedStageIndex = expandedStageIndex;
			BookNum = bookNum;
		}
	}
	#endregion

	#region TasksSettingsMemento
	/// <summary>
	/// Class to store which projects hide their completed tasks
	/// </summary>
	public class TasksSettingsMemento
	{
		// Task memento
		public SerializableDictionary<HexId, bool> HideCompletedProjectTasks = new SerializableDictionary<HexId,bool>();
	}
	#endregion
}
