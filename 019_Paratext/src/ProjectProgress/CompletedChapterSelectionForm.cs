/*
 * Hosts the chapter-completion grid for one book and passes every query and change to a
 * ChapterCompletionHelper built from the same book, task and assignments. For projects under an
 * evaluation license, chapters above 1000 are disabled before the helper is asked. Each change is
 * made inside the progress info's update lock in bulk mode. Cancel discards pending changes
 * through the progress info, while OK simply closes.
 */
using NetLoc;
using Paratext.Base.ProjectProgress;
using Paratext.Data.ProjectProgress;
using Paratext.Data.Users;

namespace Paratext.ProjectProgress
{
	/// ----------------------------------------------------------------------------------------
	/// <summary>
	/// Web-browser based form that lets the user select which portions of book are complete
	/// for a given project-book progress.
	/// </summary>
	/// ----------------------------------------------------------------------------------------
	public sealed class CompletedChapterSelectionForm : ChapterSelectionForm
	{
		private readonly ReadOnlyProjectProgressInfo progress;
		private readonly ChapterCompletionHelper chapterHelper;
		private System.ComponentModel.IContainer components;

		public CompletedChapterSelectionForm(string titleText, int bookNum, int numChapters,
			ReadOnlyProjectProgressInfo progress, Task task, ChapterAssignment assignment,
			ChapterAssignment availableAssignment)
			: base(titleText, numChapters)
		{
			this.progress = progress;
			chapterHelper = new ChapterCompletionHelper(bookNum, numChapters, task ,assignment, availableAssignment);
		}

		#region Overrides of ChapterSelectionForm

		/// <summary>
		/// The four buttons map in order to add-all, remove-all, add-one and remove-one, as the
		/// HandleButton overrides below show.
		/// </summary>
		protected override string Button1Text => Localizer.Str("CompletedChapterSelectionForm_1", "All");
		protected override string Button2Text => Localizer.Str("CompletedChapterSelectionForm_2", "None");
		protected override string Button3Text => Localizer.Str("CompletedChapterSelectionForm_3", "Add One");
		protected override string Button4Text => Localizer.Str("CompletedChapterSelectionForm_4", "Remove One");
		protected override string Button1Class => "all";
		protected override string Button2Class => "none";
		protected override string Button3Class => "plus";
		protected override string Button4Class => "minus";
		protected override string HelpText => Localizer.Str("CompletedChapterSelectionForm_5", "To select a range of chapters, click a box, then Shift-click another.");

		protected override bool IsDisabled(int chapterNum)
		{
			// The evaluation-license limit is tested first, so these chapters stay disabled even
			// where the helper would enable them.
			if (progress.ScrText.Permissions.LicenseType == ProjectLicenseType.Eval &&
				chapterNum > 1000)
			{
				return true;
			}

			return chapterHelper.IsDisabled(chapterNum);
		}

		protected override ChapterStatus GetChapterStatus(int chapterNum)
		{
			if (progress.ScrText.Permissions.LicenseType == ProjectLicenseType.Eval &&
				chapterNum > 1000)
			{
				// Returns only the Disabled value and does not ask the task about these chapters.
				return ChapterStatus.Disabled;
			}
			return chapterHelper.GetChapterStatus(chapterNum);
		}

		protected override void SetChapterStatus(int chapterNum, ChapterStatus status)
		{
			using (progress.UpdateLock(bulkMode: true))
				chapterHelper.SetChapterStatus(chapterNum, status);
		}

		protected override int HandleButton1()
		{
			using (progress.UpdateLock(bulkMode: true))
				chapterHelper.AddAllEligibleChapters();
			// Both bulk buttons return the fixed value 999. The single-step buttons instead return
			// whatever the task's next-chapter or last-chapter method returns.
			return 999;
		}

		protected override int HandleButton2()
		{
			using (progress.UpdateLock(bulkMode: true))
				chapterHelper.RemoveAllEligibleChapters();
			return 999;
		}

		protected override int HandleButton3()
		{
			// The return sits inside the using block, so the lock is disposed only after the
			// helper's result has been computed.
			using (progress.UpdateLock(bulkMode: true))
				return chapterHelper.AddNextChapter();
		}

		protected override int HandleButton4()
		{
			using (progress.UpdateLock(bulkMode: true))
				return chapterHelper.RemoveLastSelectedChapter();
		}

		protected override void HandleOkClicked()
		{
			DialogResult = System.Windows.Forms.DialogResult.OK;
			Close();
		}

		protected override void HandleCancelClicked()
		{
			// Changes were already written through the task as the user clicked, so they are
			// rolled back here before the dialog result is set.
			progress.CancelChanges();
			DialogResult = System.Windows.Forms.DialogResult.Cancel;
			Close();
		}

		#endregion

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Text = "#Replace at runtime (do not localize)";
		}

		#endregion
	}
}
