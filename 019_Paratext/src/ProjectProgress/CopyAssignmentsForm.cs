/*
 * Copies the chapter assignments of every task and check from one source book to the books the
 * user picks, within the project's progress plan. The constructor fills the source combo, and a
 * source choice raises warnings and enables Choose. Chosen books and any partial chapter ranges
 * live in destinationPassages and the private selectedChapters task. Assign asks how to treat
 * books that already have assignments, then copies each task and check for each destination book
 * under an update lock and saves the progress.
 */
using Paratext.Base;
using Paratext.Base.CommonForms;
using Paratext.Base.ProjectProgress;
using Paratext.Base.Themes;
using Paratext.Base.Themes.HtmlUI;
using Paratext.Data;
using Paratext.Data.Filters;
using Paratext.Data.ProjectProgress;
using PtxUtils.UI;
using SIL.Scripture;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Paratext.ProjectProgress
{
	public partial class CopyAssignmentsForm : Form
	{
		/// <summary>
		/// User name under which selectedChapters stores the chosen chapters of a destination book;
		/// the code only reads the first entry of each book, ChapterAssignments[0].
		/// </summary>
		private const string fakeUserName = "Selected Chapters";

		/// <summary>
		/// Not part of the project's progress; only holds per-book chapter lists. A destination
		/// book with no entry here means the whole book.
		/// </summary>
		private readonly Task selectedChapters = new Task(TaskType.ManualByChapter, "", "", "en");
		private ScrText scrText;
		/// <summary>
		/// Stays 0 until the combo gets a selection, and the Choose and Assign buttons stay
		/// disabled until then.
		/// </summary>
		private int sourceBookNum;
		/// <summary>
		/// Null until the book chooser first returns OK; LoadSelectedBooks shows an empty label
		/// while it is null.
		/// </summary>
		private SelectedPassages destinationPassages;

		public CopyAssignmentsForm()
		{
			InitializeComponent();
			NetLoc.ParatextLocalizer.Ctrl(this);
		}

		/// <summary>
		/// The buttons start disabled. If LoadBookCombo selects the current book,
		/// SelectedIndexChanged fires at once and enables Choose.
		/// </summary>
		public CopyAssignmentsForm(ScrText scrText, int curBookNum) : this()
		{
			this.scrText = scrText;
			rbnMultipleAssignments.Visible = false;
			btnAssignTasks.Enabled = false;
			btnChooseBooks.Enabled = false;
			LoadBookCombo(curBookNum);
		}

		private void cmbSourceBook_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Once the source changes we know which books have assignments
			sourceBookNum = Canon.BookIdToNumber(cmbSourceBook.SelectedItem.ToString(), true);
			// Show or hide the warning about multiple assignments
			if (SourceHasMultipleAssignments())
			{
				var msg = NetLoc.Localizer.Str("CopyAssignmentsForm_1", "Some tasks/checks in {0} are assigned to multiple team members. Paratext will use the source book as the model for proportionally splitting chapter assignments in target books.");
				rbnMultipleAssignments.SetMessage(new ILabelSpan[] { new LabelTextSpan(String.Format(msg, cmbSourceBook.SelectedItem), null, null) });
				rbnMultipleAssignments.Visible = true;
			}
			else
			{
				rbnMultipleAssignments.Visible = false;
			}
			if (SourceHasMissingAssignments())
			{
				var msg = NetLoc.Localizer.Str("CopyAssignmentsForm_2", "{0} contains one or more tasks/checks which have unassigned chapters. Books to which you are copying assignments will also have some tasks/checks with unassigned chapters.");
				rbnUnassignedChapters.SetMessage(new ILabelSpan[] { new LabelTextSpan(String.Format(msg, cmbSourceBook.SelectedItem), null, null) });
				rbnUnassignedChapters.Visible = true;
			}
			else
			{
				rbnUnassignedChapters.Visible = false;
			}
			btnChooseBooks.Enabled = true;
			LoadSelectedBooks();
		}

		private void btnChooseBooks_Click(object sender, EventArgs e)
		{
			// Offers every planned book except the source. Passing destinationPassages preselects
			// the user's previous choice.
			var booksToChoose = new SIL.Scripture.BookSet(scrText.Progress.PlannedBooks);
			booksToChoose.Remove(sourceBookNum);
			var textHeading = NetLoc.Localizer.Str("CopyAssignmentsForm_3", "Choose");
			var helpText = NetLoc.Localizer.Str("CopyAssignmentsForm_4", "Select which books are to receive the same assignments as {0} currently has.");
			helpText = String.Format(helpText, cmbSourceBook.SelectedItem);
			using (var dlg = new BookChooserForm(textHeading, booksToChoose, destinationPassages, scrText, false, true))
			{
				dlg.BookHelpText = helpText;
				if (dlg.ShowDialog(this) != DialogResult.OK)
				{
					return;
				}
				destinationPassages = dlg.SelectedPassages;
				foreach (var bp in dlg.SelectedPassages.CombinedPassages)
				{
					BookAssignments bookAssignment = selectedChapters.GetOrCreateBookAssignments(bp.BookNum);
					int lastChapter = scrText.Settings.Versification.GetLastChapter(bp.BookNum);
					var chapterList = bp.GetChapterList(lastChapter);
					// For a whole-book selection, any stored range is removed so the whole book is
					// copied. A partial range is stored only when the book has no entry yet, so
					// chapters refined through the label link survive a re-choose. Example: a
					// 50-chapter book with 1-10 chosen gives a count of 10, not 50, so 1-10 is
					// stored.
					if (chapterList.Count == lastChapter)
					{
						selectedChapters.RemoveChapterAssignment(bp.BookNum, fakeUserName);
					}
					else if (bookAssignment.ChapterAssignments.Count == 0)
					{
						bookAssignment.ChapterAssignments.Add(new ChapterAssignment(fakeUserName, chapterList));
					}
				}
				LoadSelectedBooks();
				// Assign needs at least one selected book other than the source, because the
				// source is skipped when copying.
				btnAssignTasks.Enabled = (destinationPassages.Count > 0 && destinationPassages.BooksWithSelection.Any(b => b != sourceBookNum));
			}
		}

		private void lblSelectedBooks_LinkClicked(string target)
		{
			// Link targets are built in LoadSelectedBooks as "book:" plus the book ID, and
			// Substring(5) strips that prefix.
			var bookId = target.Substring(5);
			int bookNum = Canon.BookIdToNumber(bookId, true);
			int lastChapter = scrText.Settings.Versification.GetLastChapter(bookNum);
			// We need to set up something to track the selected chapters... use the fake name
			BookAssignments bookAssignment = selectedChapters.GetOrCreateBookAssignments(bookNum);
			// Seeds the entry with the full range so the chapter dialog opens with all chapters. A
			// 3-chapter book gets "1-3"; a 1-chapter book gets "1".
			if (bookAssignment.ChapterAssignments.Count == 0)
			{
				bookAssignment.ChapterAssignments.Add(new ChapterAssignment(fakeUserName, lastChapter > 1 ? $"1-{lastChapter}" : "1"));
			}
			using (var dlg = new AssignedChapterSelectionForm(fakeUserName, bookId + ": " + NetLoc.Localizer.Str("CopyAssignmentsForm_5", "Chapters to Assign"), bookNum, lastChapter, false, selectedChapters, AssignedChapterSelectionForm.SelectionMode.CopyAssignments))
			{
				if (dlg.ShowDialog(this) == DialogResult.Cancel)
				{
					return;
				}
				// Only a partial selection is kept. An empty or full selection removes the entry,
				// so the book is again treated as a whole book.
				if (dlg.AssignedChapterList.Count > 0 && dlg.AssignedChapterList.Count < lastChapter)
				{
					bookAssignment.ChapterAssignments[0].Chapters = dlg.AssignedChapterList;
				}
				else
				{
					selectedChapters.RemoveChapterAssignment(bookNum, fakeUserName);
				}
				LoadSelectedBooks();
			}
		}

		private void btnAssignTasks_Click(object sender, EventArgs e)
		{
			// Cancel leaves the progress data untouched.
			AssignmentsAction action = GetCopyAssignmentAction();
			if (action == AssignmentsAction.Cancel)
				return;

			var progress = scrText.Progress;
			// One lock covers all destination books, and the save runs only after the lock is
			// released.
			using (var updateLock = progress.UpdateLock(true))
			{
				foreach (var bookNum in destinationPassages.BooksWithSelection.Where(b => b != sourceBookNum))
				{
					CopyAssignmentsForBook(progress, bookNum, action);
				}
			}
			progress.Save(null);
			DialogResult = DialogResult.OK;
		}

		private void LoadBookCombo(int curBookNum)
		{
			var progress = scrText.Progress;
			// Clear items
			cmbSourceBook.Items.Clear();
			// Stays -1 if the current book has no assignments; the combo is then left empty and
			// the user must pick a source.
			int selectedBookIndex = -1;

			// Load books with assignments
			foreach (var bookNum in progress.PlannedBooks.SelectedBookNumbers)
			{
				if (BookHasAssignment(progress, bookNum))
				{
					if (curBookNum == bookNum)
					{
						selectedBookIndex = cmbSourceBook.Items.Count;
					}
					cmbSourceBook.Items.Add(Canon.BookNumberToId(bookNum));
				}
			}

			// Select current book if it was found in the list of books
			if (selectedBookIndex >= 0)
			{
				cmbSourceBook.SelectedIndex = selectedBookIndex;
			}
		}

		/// <summary>
		/// True when any stage has a check, or a task that is not ManualByProject, with at least
		/// one chapter assignment for the book. The loop stops at the first stage that matches.
		/// </summary>
		private static bool BookHasAssignment(ProjectProgressInfo progress, int bookNum)
		{
			bool hasAssignment = false;
			foreach (var stage in progress.Stages)
			{
				hasAssignment = stage.Tasks.Any(t => t.Type != TaskType.ManualByProject && t.GetBookAssignments(bookNum)?.ChapterAssignments.Count > 0) ||
					stage.Checks.Any(c => c.GetBookAssignments(bookNum)?.ChapterAssignments.Count > 0);
				if (hasAssignment)
					break;
			}
			return hasAssignment;
		}

		private void LoadSelectedBooks()
		{
			if (destinationPassages == null)
			{
				lblSelectedBooks.SetSpans();
				return;
			}
			// Capacity for two spans per book: the link and the spacer after it.
			var spans = new List<ILabelSpan>(destinationPassages.BooksWithSelection.Count() * 2);
			foreach (var book in destinationPassages.BooksIdsWithSelection)
			{
				int bookNum = Canon.BookIdToNumber(book, true);
				BookAssignments bookAssignment = selectedChapters.GetBookAssignments(bookNum);
				string chapters = bookAssignment != null && bookAssignment.ChapterAssignments.Count > 0 ? " " + bookAssignment.ChapterAssignments[0].ChaptersStr : "";
				// The source book's link uses the disabled link style, because its assignments are
				// never changed.
				spans.Add(new LabelLinkSpan("book:" + book, new ILabelSpan[] { new LabelTextSpan(book + chapters, null, new TextStyle(false, true, bookNum == sourceBookNum ? "link_text_disabled" : "text_link")) }));
				spans.Add(new LabelTextSpan("   ", null, null));
			}
			lblSelectedBooks.SetSpans(spans);

			// the source book cannot change assignments, so warn the user that none will be changed
			if (destinationPassages.BooksWithSelection.All(b => b != sourceBookNum))
			{
				errorProvider.SetError(lblSelectedBooks, null);
			}
			else
			{
				errorProvider.SetError(lblSelectedBooks, NetLoc.Localizer.Str("CopyAssignmentsForm_6", "Gray references are part of the book from which you are copying assignments. Assignments for gray references will not change."));
			}
		}

		/// <summary>
		/// True if any task or check has more than one chapter assignment for the source book.
		/// </summary>
		private bool SourceHasMultipleAssignments()
		{
			return scrText.Progress.Stages
				.SelectMany(s => s.TasksAndChecks)
				.Any(tb => tb.GetBookAssignments(sourceBookNum)?.ChapterAssignments.Count > 1);
		}

		/// <summary>
		/// Looks for a pair from GetAssignments whose first item is empty and whose chapter list is
		/// non-empty but shorter than the source book's last chapter number.
		/// </summary>
		private bool SourceHasMissingAssignments()
		{
			return scrText.Progress.Stages.SelectMany(s => s.TasksAndChecks)
				.SelectMany(tb => ProjectProgressAssignmentUtils.GetAssignments(tb, sourceBookNum, scrText))
				.Any(ua => ua.Item1 == "" && ua.Item2.Chapters.Count > 0 && ua.Item2.Chapters.Count < scrText.Settings.Versification.GetLastChapter(sourceBookNum));
		}

		/// <summary>
		/// If no selected book has assignments yet, the result is Overwrite and no dialog is shown.
		/// Otherwise the user picks an action, and any result other than OK returns Cancel.
		/// </summary>
		private AssignmentsAction GetCopyAssignmentAction()
		{
			var booksWithAssignments = destinationPassages.BooksWithSelection.Where(bookNum => BookHasAssignment(scrText.Progress, bookNum)).ToList();
			if (booksWithAssignments.Count == 0)
				return AssignmentsAction.Overwrite;

			using (var dlg = new ChooseCopyAssignmentsActionForm(booksWithAssignments))
			{
				if (dlg.ShowDialog(this) == DialogResult.OK)
				{
					return dlg.SelectedAction;
				}
			}
			return AssignmentsAction.Cancel;
		}

		private void CopyAssignmentsForBook(ProjectProgressInfo progress, int bookNum, AssignmentsAction copyAction)
		{
			BookAssignments bookAssignment = selectedChapters.GetBookAssignments(bookNum);
			// A null destChapters means the whole destination book. A non-null list limits the
			// copy to those chapters.
			List<int> destChapters = bookAssignment != null && bookAssignment.ChapterAssignments.Count > 0 ?
					bookAssignment.ChapterAssignments[0].Chapters :
					null;
			// An empty chapter list skips the book entirely.
			if (destChapters != null && destChapters.Count == 0)
				return;

			foreach (var stage in progress.Stages)
			{
				foreach (var task in stage.Tasks)
				{
					CopyAssignments(task, bookNum, copyAction, destChapters);
				}
				foreach (var check in stage.Checks)
				{
					CopyAssignments(check, bookNum, copyAction, destChapters);
				}
			}
		}


		private void CopyAssignments(TaskBase task, int bookNum, AssignmentsAction copyAction, List<int> destChapters)
		{
			// Project-level tasks have no per-book assignments, so they are skipped. So is any
			// task or check with no source assignments.
			if (task.Type == TaskType.ManualByProject)
				return;
			var sourceAssignment = task.GetBookAssignments(sourceBookNum);
			if (sourceAssignment == null || sourceAssignment.ChapterAssignments.Count == 0)
				return;
			var destAssignment = task.GetBookAssignments(bookNum);
			// Passed to TaskBase.CopyAssignments. It is true when the destination has no
			// assignments or the user chose Overwrite, and false when existing destination
			// assignments must be kept under the chosen action.
			bool isEmpty = destAssignment == null || destAssignment.ChapterAssignments.Count == 0 ||
				copyAction == AssignmentsAction.Overwrite;
			task.CopyAssignments(sourceBookNum, bookNum, scrText.Settings.Versification, isEmpty, destChapters);
		}
	}
}
