using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using NetLoc;
using Paratext.Base;
using Paratext.Base.ParatextWindows;
using Paratext.Data;
using Paratext.Data.Filters;
using Paratext.Data.Repository;
using Paratext.Repository;
using Paratext.Repository.Filters;
using PtxUtils.Progress;
using SIL.Scripture;

namespace Paratext.ToolsMenu
{
	/// <summary>
	/// Manages one of the pair of ScrTextCombos and RevisionCombos in DifferencesToolForm.
	/// </summary>
	public sealed class DifferencesToolVersionHelper
	{
		/// <summary>
		/// Fires when the revision is changed by the user.  The sscondAction argument is true if
		/// the call resulted from changing the ScrText, in which case the displayed texts will be
		/// refreshed but the differences between them will not be recalculated yet.
		/// </summary>
		public event Action<DifferencesToolVersionHelper, bool> RevisionChanged;

		/// <summary>
		/// The left or right ScrTextCombo.
		/// </summary>
		private readonly ScrTextComboBox scrTextCombo;
		/// <summary>
		/// The left or right RevisionCombo.
		/// </summary>
		private readonly RevisionCombo revisionCombo;

		/// <summary>
		/// The helper for the other ScrTextCombo/RevisionCombo.
		/// </summary>
		private DifferencesToolVersionHelper otherHelper;
		/// <summary>
		/// All available revisions for the selected ScrText.
		/// </summary>
		private HgRevisionCollection allRevisions;
		/// <summary>
		/// The selected project.
		/// </summary>
		private ScrText scrText;
		/// <summary>
		/// The revisions after appying the explicit history filter, if any, otherwise all revisions.
		/// </summary>
		private HgRevisionCollection filteredRevisions;
		/// <summary>
		/// When this is false, the ScrTextCombo and RevisionCombo are enabled but initially forced to the current version and nothing will 
		/// be shown until the user re-selects a ScrText or picks a revision..
		/// </summary>
		private bool showingRevision;
		private bool notifyRevisionChanges = true;

		public DifferencesToolVersionHelper(ScrTextComboBox scrTextCombo, RevisionCombo revisionCombo)
		{
			this.scrTextCombo = scrTextCombo;
			this.revisionCombo = revisionCombo;
			scrTextCombo.SelectedIndexChanged += scrTextList_SelectedIndexChanged;
			revisionCombo.SelectedRevisionChanged += revisionCombo_SelectedRevisionChanged;
		}

		/// <summary>
		/// The caption for the pane managed by this helper.
		/// </summary>
		public string PaneCaption { get; private set; }

		/// <summary>
		/// The ScrText selected in <see cref="scrTextCombo"/>.
		/// </summary>
		public ScrText ScrText
		{
			get { return scrText; }
		}

		/// <summary>
		/// All revisions available for <see cref="ScrText"/>.
		/// </summary>
		public HgRevisionCollection AllRevisions
		{
			get { return allRevisions; }
		}

		/// <summary>
		/// The text getter this object is managing.
		/// </summary>
		public IGetText TextGetter { get; private set; }

		/// <summary>
		/// The text putter this object is managing.
		/// </summary>
		public IPutText TextPutter { get; private set; }

		/// <summary>
		/// The selected revision, or null if this ScrTextComboBox has been changed since the last
		/// revision was chosen.
		/// </summary>
		public HgRevision Revision { get; private set; }

		/// <summary>
		/// Gets the stage to show.
		/// </summary>
		/// <value>The stage to show.</value>
		public int StageToShow { get; private set; }

		/// <summary>
		/// True when this helper shares its revision collection with the other helper.
		/// </summary>
		public bool SharingRevisionList
		{
			get { return allRevisions == otherHelper.allRevisions; }
		}

		/// <summary>
		/// Starts managing a pane.
		/// </summary>
		public void Initialize(DifferencesToolVersionHelper otherHelper, ScrText scrText,
			string initialPaneCaption, IGetText textGetter, IPutText textPutter, HgRevision initialRevision,
			int initialStageToShow, bool showingRevision)
		{
			// Held off until the deferred UI setup below finishes. Loading the combos raises
			// selection events, and those must not reach RevisionChanged while the pane is still
			// being built.
			notifyRevisionChanges = false;
			this.scrText = scrText;
			this.otherHelper = otherHelper;
			PaneCaption = initialPaneCaption;
			TextGetter = textGetter;
			TextPutter = textPutter;
			this.showingRevision = showingRevision;
			UpdateAllRevisions();
			// Runs later on the UI thread, so the combos are not yet populated when Initialize
			// returns. allRevisions is read when this runs, not when it is queued.
			ProgressUtils.InvokeLaterOnUIThread(() =>
			{
				if (scrText.Settings.IsStudyBibleAdditions)
					scrTextCombo.LoadSbaScripture();
				else
					scrTextCombo.LoadNonSbaScripture();
				scrTextCombo.ScrText = scrText;
				// When showingRevision is false, the combo is set up empty. Nothing is shown until
				// the user picks a revision or re-selects a project.
				if (showingRevision && revisionCombo.Enabled)
					revisionCombo.Setup(scrText, allRevisions, initialRevision, initialStageToShow);
				else
					revisionCombo.Setup();
				notifyRevisionChanges = true;
			});
		}

		public void FilterRevisions(VerseRef startRef, VerseRef endRef)
		{
			var filterAdapter = new RevisionsFilterSelectionAdapter(ScrText);
			filterAdapter.UpdateVerseRangeFilter(startRef, endRef);
			filteredRevisions = allRevisions.FilterRevisions(filterAdapter);
			// filteredRevisions is assigned immediately, but the combos only pick it up on the UI
			// thread later. Each combo keeps its current revision and stage.
			ProgressUtils.InvokeLaterOnUIThread(() =>
			{
				if (showingRevision && revisionCombo.Enabled)
				{
					revisionCombo.Setup(ScrText, filteredRevisions,
						revisionCombo.HgRevision, revisionCombo.StageToShow);
					// With a shared list, the other combo is set up from this side's filtered list
					// and this side's ScrText. This is equivalent only because sharing implies
					// both sides show the same project.
					if (SharingRevisionList)
					{
						otherHelper.revisionCombo.Setup(ScrText, filteredRevisions,
							otherHelper.revisionCombo.HgRevision, otherHelper.revisionCombo.StageToShow);
					}
				}
			});
		}

		/// <summary>
		/// Called after AllRevisions might have changed because of a commit.
		/// Returns false if the pane should be closed.
		/// </summary>
		public bool UpdateRevisions()
		{
			// A false result means the pane should be closed. This happens both when there is no
			// project and when no revision has been shown yet.
			if (ScrText == null)
				return false;
			if (!showingRevision)
				return false;
			// Both sides are refreshed because each side's TextGetter depends on the other side's
			// Revision.
			UpdateRevisionInternal();
			otherHelper.UpdateRevisionInternal();
			PaneCaption = ScrText.Name + (revisionCombo.Enabled ? " " + revisionCombo.RevisionName : "");
			// Only a ScrText that is editable can be written to, and only when the other pane does
			// not show the same getter. If both panes shared one getter, neither pane gets a
			// putter.
			if (TextGetter is ScrText && ((ScrText)TextGetter).Settings.Editable && TextGetter != otherHelper.TextGetter)
				TextPutter = TextGetter as ScrText;
			else
				TextPutter = null;
			return true;
		}

		public void UpdateRevisionComboBaseRevisionButton()
		{
			// The base-revision button appears when there is no other side, or when the other side
			// shows the current version or has a concrete revision.
			revisionCombo.ShowBaseRevisionButton = otherHelper == null || otherHelper.revisionCombo.IsCurrentVersion ||
				otherHelper.revisionCombo.HgRevision != null;
		}

		/// <summary>
		/// Swaps the project, revision, and pane caption between this instance and the other instance.
		/// </summary>
		public void SwapWith(DifferencesToolVersionHelper other)
		{
			// no need to ever enable these helpers again, since this notification causes the containing form to
			// close.
			notifyRevisionChanges = false;
			// Both sides are silenced before swapping. Otherwise setting each ScrText combo would
			// fire RevisionChanged midway, with the two sides holding mismatched state.
			other.notifyRevisionChanges = false;

			ScrText tmpText = ScrText;
			ScrText tmpOtherText = other.ScrText;
			HgRevisionCollection tmpList = allRevisions;
			HgRevisionCollection tmpOtherList = other.allRevisions;
			HgRevisionCollection tmpFilteredList = filteredRevisions;
			HgRevisionCollection tmpOtherFilteredList = other.filteredRevisions;
			// The revision and stage are read from the combos rather than from Revision and
			// StageToShow, because those properties lag until UpdateRevisionInternal runs.
			HgRevision tmpRevision = revisionCombo.HgRevision;
			HgRevision tmpOtherRevision = other.revisionCombo.HgRevision;
			int tmpStageToShow = revisionCombo.StageToShow;
			int tmpOtherStageToShow = other.revisionCombo.StageToShow;
			bool tmpShowingRevision = showingRevision;
			bool tmpOtherShowingRevision = other.showingRevision;
			scrTextCombo.ScrText = tmpOtherText;
			other.scrTextCombo.ScrText = tmpText;
			allRevisions = tmpOtherList;
			other.allRevisions = tmpList;
			filteredRevisions = tmpOtherFilteredList;
			other.filteredRevisions = tmpFilteredList;
			showingRevision = tmpOtherShowingRevision;
			other.showingRevision = tmpShowingRevision;
			// The combos are set up explicitly after the swap. The selection-change handler was
			// silenced and did not run for the new projects.
			revisionCombo.Setup(tmpOtherText, tmpOtherList, tmpOtherRevision, tmpOtherStageToShow);
			other.revisionCombo.Setup(tmpText, tmpList, tmpRevision, tmpStageToShow);

			// re-enable these helpers; we told the other we are done first since our
			// notification will cause the containing form to close.
			notifyRevisionChanges = true;
			other.notifyRevisionChanges = true;
			// A single notification, with secondAction false, is raised after both sides are
			// consistent.
			if (RevisionChanged != null)
				RevisionChanged(this, false);
		}

		public void UpdateAllRevisions()
		{
			if (scrText == null)
				return;

			// Fetch a list of all actual revisions (including those with no changes) in order
			// to know which revisions have comments.
			var allHgRevisions = HgRevisionCollection.Get(scrText, false);
			bool foundRev = false;
			// Exclude revisions that were actually empty, unless they
			// 1) were the most recent empty revision for this project, or
			// 2) have a comment.
			HgRevisionCollection newAllRevisionsWithCommentsOrChanges = allHgRevisions.FilterRevisions(
				rev =>
				{
					// Keeps the first revision the filter sees unconditionally, then only later
					// ones that have a comment or change at least one book. foundRev is captured
					// by the lambda and set after the first call, so this relies on the filter
					// visiting revisions in order, once each, on a single thread.
					bool found = !foundRev || !String.IsNullOrEmpty(rev.Summary.Comment) ||
						allHgRevisions.VersionedText.GetChangedBooks(rev).Any();
					foundRev = true;
					return found;
				});
			// A fresh collection is taken when there is none yet, when the old one has no
			// versioned text and the project is not a resource, or when it belongs to a different
			// project. Otherwise the existing object is refilled below, so references to it held
			// elsewhere, including the other helper's, keep seeing the current list.
			if (allRevisions == null || allRevisions.VersionedText == null && !ScrText.IsResourceProject ||
				allRevisions.VersionedText != null && allRevisions.VersionedText.ScrText != ScrText)
			{
				allRevisions = newAllRevisionsWithCommentsOrChanges;
			}
			else
			{
				// Replace the old revision objects with the new ones in-place.
				var allMutableRevisions = allRevisions.MutableCollection;
				allMutableRevisions.Clear();
				allMutableRevisions.AddRange(newAllRevisionsWithCommentsOrChanges);
			}
			// Re-points the other helper when both sides hold the same collection. This keeps
			// SharingRevisionList true after the list has been replaced here.
			if (SharingRevisionList)
				otherHelper.allRevisions = allRevisions;
		}

		private void scrTextList_SelectedIndexChanged(object sender, EventArgs e)
		{
			scrText = scrTextCombo.ScrText;
			// When both sides select the same project and the other side has already loaded its
			// revisions, that collection object is reused. This is what makes SharingRevisionList
			// true, so that FilterRevisions updates both combos.
			if (otherHelper?.allRevisions != null && otherHelper.ScrText == ScrText)
				allRevisions = otherHelper.allRevisions;
			else
				UpdateAllRevisions();
			if (ScrText.IsResourceProject)
				revisionCombo.Enabled = false;
			else
			{
				revisionCombo.Enabled = true;
				// Changing project resets the combo to no revision selected and stage -1.
				revisionCombo.Setup(ScrText, allRevisions, null, -1);
			}

			if (notifyRevisionChanges && RevisionChanged != null)
				RevisionChanged(this, true);
		}

		private void revisionCombo_SelectedRevisionChanged(object sender, EventArgs e)
		{
			// Any user pick of a revision switches this pane into showing revisions, even if it
			// started out forced to the current version.
			showingRevision = true;
			if (notifyRevisionChanges && RevisionChanged != null)
				RevisionChanged(this, false);
		}

		private void UpdateRevisionInternal()
		{
			if (ScrText == null || !showingRevision)
				return;
			if (revisionCombo.Enabled)
			{
				Revision = revisionCombo.HgRevision;
				StageToShow = revisionCombo.StageToShow;
			}
			else
			{
				// A disabled combo means a resource project, which always shows the current text
				// with stage -1.
				Revision = null;
				StageToShow = -1;
			}
			// With the revision combo enabled, the text is built against the other pane's
			// Revision, so the other helper's Revision must already be current. UpdateRevisions
			// refreshes this helper first and the other second, so only the second call sees a
			// value updated in this pass.
			TextGetter = revisionCombo.Enabled ? revisionCombo.CreateGetText(otherHelper.Revision) : (IGetText)ScrText;
		}
	}
}
