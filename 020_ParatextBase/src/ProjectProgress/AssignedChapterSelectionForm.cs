/*
 * Lets a user pick which chapters of one book a task assigns to them. The constructor loads three
 * chapter sets from the task's assignments for that book: chapters assigned to this user, chapters
 * assigned to others, and completed chapters. The base form asks GetChapterStatus and IsDisabled
 * for each chapter and reports clicks through SetChapterStatus and the button handlers, which
 * change only the user's set. On OK the ticked chapters go into AssignedChapterList, unless
 * nothing changed, in which case the dialog returns Cancel instead.
 */
using Paratext;
using Paratext.Data.ProjectProgress;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Forms;
using NetLoc;
using static Paratext.Base.ProjectProgress.ChapterSelectionForm;

namespace Paratext.Base.ProjectProgress
{
	/// <summary>
	/// Chapter selection form for manual tasks.
	/// </summary>
	[SuppressMessage("Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters",
		MessageId = "System.Windows.Forms.Control.Text", Justification = "Will be set at runtime")]
	public sealed class AssignedChapterSelectionForm : ChapterSelectionForm
	{
		private readonly Data.ProjectProgress.TaskBase task;

		private readonly int bookNum;
		private readonly string userName;
		private readonly BookAssignments bookAssignments;
		/// <summary>
		/// Set by every edit path. If it is still false at OK, the dialog returns Cancel and
		/// AssignedChapterList stays null.
		/// </summary>
		private bool assignmentChanged;
		private bool isLimitedProject;
		private SelectionMode selectionMode;

		/// <summary>
		/// Only this set is edited by the user. Chapters in the other-users set are shown as
		/// flagged, and completed chapters are locked.
		/// </summary>
		private readonly HashSet<int> assignedToUserChapterSet = new HashSet<int>();
		private readonly HashSet<int> assignedToOthersChapterSet = new HashSet<int>();
		private readonly HashSet<int> completedChapterSet = new HashSet<int>();

		/// <summary>
		/// Initializes a new instance.
		/// </summary>
		public AssignedChapterSelectionForm(string userName, string titleText, int bookNum, int numChapters,
			bool isLimitedProject, Data.ProjectProgress.TaskBase task, SelectionMode selectionMode = SelectionMode.Normal) :
			base(titleText, numChapters)
		{
			this.task = task;
			this.bookNum = bookNum;
			this.userName = userName;
			this.isLimitedProject = isLimitedProject;
			this.selectionMode = selectionMode;

			// This must run before InitializeTickedChapters, which reads bookAssignments.
			bookAssignments = task.GetOrCreateBookAssignments(bookNum);
			InitializeTickedChapters();
		}

		/// <summary />
		public List<int> AssignedChapterList { get; private set; }

		/// <summary />
		protected override string Button1Text => Localizer.Str("AssignedChapterSelectionForm_1", "All");

		/// <summary />
		protected override string Button2Text => Localizer.Str("AssignedChapterSelectionForm_2", "None");

		/// <summary />
		protected override string Button3Text
		{
			get
			{
				switch (this.selectionMode)
				{
					case SelectionMode.CopyAssignments: return null;
					case SelectionMode.DefinePriority: return Localizer.Str("AssignedChapterSelectionForm_3", "All unprioritized");
					default: return Localizer.Str("AssignedChapterSelectionForm_4", "All Unassigned");
				}
			}
		}

		/// <summary />
		protected override string Button1Class => "all";

		/// <summary />
		protected override string Button2Class => "none";

		/// <summary />
		protected override string HelpText
		{
			get
			{
				switch (this.selectionMode)
				{
					case SelectionMode.CopyAssignments: return Localizer.Str("AssignedChapterSelectionForm_5", "Assignments will be copied from the source book to chapters selected here. To select a range of chapters, click a box, then shift-click another.");
					case SelectionMode.DefinePriority: return Localizer.Str("AssignedChapterSelectionForm_6", "To select a range of chapters, click a box, then shift-click another. Orange chapters are already included in another priority. Selecting them here will move them to this priority.");
					default: return Localizer.Str("AssignedChapterSelectionForm_7", "To select a range of chapters, click a box, then Shift-click another. Orange chapters are assigned to someone else. Selecting them here will reassign them.");
				}
			}
		}

		/// <summary />
		protected override bool IsDisabled(int chapterNum)
		{
			// In a limited project, chapters above 1000 are always locked. All and All Unassigned
			// skip them too, because they test the Disabled bit from GetChapterStatus.
			if (isLimitedProject && chapterNum > 1000)
				return true;

			return this.completedChapterSet.Contains(chapterNum);
		}

		/// <summary />
		protected override ChapterStatus GetChapterStatus(int chapterNum)
		{
			if (isLimitedProject && chapterNum > 1000)
				return ChapterStatus.Disabled;

			// The flags combine. For example, a chapter the user holds that is also assigned to
			// someone else and is complete yields Selected | Flagged | Disabled.
			var status = assignedToUserChapterSet.Contains(chapterNum) ?
				ChapterStatus.Selected : ChapterStatus.Unselected;

			if (assignedToOthersChapterSet.Contains(chapterNum))
				status |= ChapterStatus.Flagged;

			if (this.completedChapterSet.Contains(chapterNum))
				status |= ChapterStatus.Disabled;

			return status;
		}

		/// <summary />
		protected override void SetChapterStatus(int chapterNum, ChapterStatus status)
		{
			// Completed chapters keep their state whatever the base form requests.
			if (this.completedChapterSet.Contains(chapterNum))
				return;

			// Only a status exactly equal to Selected adds the chapter. Any other value removes
			// it.
			if (status == ChapterStatus.Selected)
				this.assignedToUserChapterSet.Add(chapterNum);
			else
				this.assignedToUserChapterSet.Remove(chapterNum);

			// The change flag is set even when the set did not actually change.
			assignmentChanged = true;
		}

		/// <summary />
		protected override int HandleButton1()
		{
			for (int chapterNum = 1; chapterNum <= numChapters; chapterNum++)
			{
				// Any chapter that is not disabled is added, including chapters flagged as someone
				// else's, so All reassigns them. Returning updateAllChapters has the base form
				// refresh every chapter.
				if ((GetChapterStatus(chapterNum) &
					ChapterStatus.Disabled) == 0)
				{
					assignedToUserChapterSet.Add(chapterNum);
					assignmentChanged = true;
				}
			}

			return updateAllChapters;
		}

		/// <summary />
		protected override int HandleButton2()
		{
			// Clearing an already empty selection does not count as a change.
			assignmentChanged |= assignedToUserChapterSet.Count > 0;
			assignedToUserChapterSet.Clear();
			return updateAllChapters;
		}

		/// <summary />
		protected override int HandleButton3()
		{
			for (int chapterNum = 1; chapterNum <= numChapters; chapterNum++)
			{
				// Same as All, but chapters assigned to others are skipped. Chapters already
				// ticked stay ticked.
				if ((GetChapterStatus(chapterNum) &
					ChapterStatus.Disabled) == 0 &&
					!assignedToOthersChapterSet.Contains(chapterNum))
				{
					assignedToUserChapterSet.Add(chapterNum);
					assignmentChanged = true;
				}
			}
			return updateAllChapters;
		}
		/// <summary />
		protected override void HandleOkClicked()
		{
			if (!assignmentChanged)
			{
				DialogResult = DialogResult.Cancel;
				Close();
				return;
			}

			AssignedChapterList = new List<int>();
			// Walking from 1 to numChapters gives an ascending list whatever the set's order. Set
			// members outside that range are dropped.
			for (int chapterNum = 1; chapterNum <= numChapters; chapterNum++)
			{
				if (assignedToUserChapterSet.Contains(chapterNum))
					AssignedChapterList.Add(chapterNum);
			}

			DialogResult = DialogResult.OK;
			Close();
		}

		/// <summary />
		protected override void HandleCancelClicked()
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}

		private void InitializeTickedChapters()
		{
			// Only a manual task is cast so its completion can be queried. For other types,
			// taskAssignment is null, the comparison with true gives false, and no chapter is
			// marked complete.
			Data.ProjectProgress.Task taskAssignment
				= task.Type.IsManual() ? (Data.ProjectProgress.Task)task : null;

			for (int chapterNum = 1; chapterNum <= numChapters; chapterNum++)
			{
				var isChapterDoneForTask
					= taskAssignment?.IsComplete(bookNum, chapterNum) == true;
				if (isChapterDoneForTask)
					completedChapterSet.Add(chapterNum);

				// BinarySearch assumes each assignment's Chapters list is sorted. Once a chapter
				// is found under another user, the break stops the scan, so later entries for this
				// user are not examined for that chapter.
				foreach (var assignment in bookAssignments.ChapterAssignments)
				{
					if (assignment.ParatextUser == userName)
					{
						if (assignment.Chapters.BinarySearch(chapterNum) >= 0)
							assignedToUserChapterSet.Add(chapterNum);
					}
					else
					{
						if (assignment.Chapters.BinarySearch(chapterNum) >= 0)
						{
							assignedToOthersChapterSet.Add(chapterNum);
							break;
						}
					}
				}
			}
		}
		
		/// <summary>
		/// If the selectionMode is DefinePriority, we want "All Unassigned" to read as "All unprioritized"
		/// This is because we are not removing chapters from other priorities when defining this priority.
		/// Thus, "All Unassigned" select all chapters that are unassigned to this priority
		/// </summary>
		public enum SelectionMode
		{
			Normal,
			CopyAssignments,
			DefinePriority
		}

		/// ------------------------------------------------------------------------------------
		protected override void Dispose(bool disposing)
		{
			// components is only assigned in InitializeComponent, so it may be null here.
			if (disposing && components != null)
				components.Dispose();

			base.Dispose(disposing);
		}

		private IContainer components;

		/// ------------------------------------------------------------------------------------
		private void InitializeComponent()
		{
			this.components = new Container();
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Text = "#Replace at runtime (do not localize)";
		}
	}
}
