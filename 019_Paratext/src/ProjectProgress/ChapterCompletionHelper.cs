/*
 * Decides which chapters of one book the current user may mark complete for a task, and reads or
 * writes their completion through that task. The constructor works out the enabled set once, from
 * the task's completed chapters and the two assignments. Later calls test membership in that set
 * and ignore disabled chapters. Adding the next chapter or removing the last one is left entirely
 * to the task's own methods.
 */
using Paratext.Base.ProjectProgress;
using Paratext.Data.ProjectProgress;

namespace Paratext.ProjectProgress
{
	public class ChapterCompletionHelper
	{
		private readonly Task task;
		private readonly ChapterAssignment assignment;
		private readonly ChapterAssignment availableAssignment;
		private readonly int bookNum;
		private readonly int numChapters;
		private readonly System.Collections.Generic.HashSet<int> completedChaptersSet = new System.Collections.Generic.HashSet<int>();
		private readonly System.Collections.Generic.HashSet<int> assignedToUser = new System.Collections.Generic.HashSet<int>();

		public ChapterCompletionHelper(int bookNum, int numChapters, Task task, ChapterAssignment assignment, ChapterAssignment availableAssignment)
		{
			this.task = task;
			this.assignment = assignment;
			this.availableAssignment = availableAssignment;
			this.bookNum = bookNum;
			this.numChapters = numChapters;

			for (int chapterNum = 1; chapterNum <= numChapters; chapterNum++)
			{
				if (task.IsComplete(bookNum, chapterNum))
				{
					completedChaptersSet.Add(chapterNum);
				}
			}

			// If an assignment exists, no available assignment does and nothing is complete yet,
			// none of the branches run. The set then stays empty, so every chapter is disabled.
			if (assignment == null || availableAssignment != null || completedChaptersSet.Count > 0)
			{
				if (assignment != null && availableAssignment != null)
				{
					foreach (var chapter in availableAssignment.Chapters)
					{
						assignedToUser.Add(chapter);
					}
				}
				else if (assignment != null)
				{
					// Only completed chapters are enabled here, limited to the assignment's list
					// unless that list is empty. For example, assignment {2,3} with completed
					// {1,3} enables just chapter 3.
					foreach (int chapter in completedChaptersSet)
					{
						if (assignment.Chapters.Count == 0 || assignment.Chapters.Contains(chapter))
						{
							assignedToUser.Add(chapter);
						}
					}
				}
				else
				{
					for (int i = 1; i <= numChapters; i++)
					{
						// Everything is assigned to the unknown user
						assignedToUser.Add(i);
					}
				}
			}
		}

		public bool IsDisabled(int chapterNum)
		{
			return !(assignedToUser.Contains(chapterNum));
		}

		public ChapterStatus GetChapterStatus(int chapterNum)
		{
			// Completion is read fresh from the task on every call, not taken from the set built
			// in the constructor, and the Disabled flag is OR-ed on top of it.
			task.GetStatus(bookNum, chapterNum, out _, out _, out bool complete);
			ChapterStatus status = complete ? ChapterStatus.Complete : ChapterStatus.NotComplete;
			if (!assignedToUser.Contains(chapterNum))
			{
				status |= ChapterStatus.Disabled;
			}
			return status;
		}

		public void SetChapterStatus(int chapterNum, ChapterStatus status)
		{
			if (assignedToUser.Contains(chapterNum))
			{
				// Any status other than exactly Complete clears the chapter, including one that
				// carries the Disabled flag.
				task.SetCompleteStatus(bookNum, chapterNum, status == ChapterStatus.Complete);
			}
		}

		public int AddNextChapter()
		{
			return task.SetNextChapterComplete(bookNum, numChapters, assignment, availableAssignment);
		}

		public int RemoveLastSelectedChapter()
		{
			return task.ClearLastCompletedChapter(bookNum, numChapters, assignment);
		}

		public void AddAllEligibleChapters()
		{
			for (int i = 1; i <= numChapters; i++)
			{
				if ((GetChapterStatus(i) & ChapterStatus.Disabled) == 0)
				{
					SetChapterStatus(i, ChapterStatus.Complete);
				}
			}
		}

		public void RemoveAllEligibleChapters()
		{
			for (int i = 1; i <= numChapters; i++)
			{
				if ((GetChapterStatus(i) & ChapterStatus.Disabled) == 0)
				{
					SetChapterStatus(i, ChapterStatus.NotComplete);
				}
			}
		}
	}
}
