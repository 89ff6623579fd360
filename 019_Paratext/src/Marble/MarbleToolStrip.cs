using System;
using System.Drawing;
using System.Windows.Forms;
using PtxUtils.Progress;
using NetLoc;
using Paratext.Marble;

namespace Paratext.Marble
{
	/// <summary>
	/// Tool strip that dynamically re-flows itself when you re-size by hiding items.
	/// </summary>
	class MarbleToolStrip : ToolStrip
	{
		#region Public Properties

		/// <summary>
		/// Set this to show a different text on btnResearchTerms depending on text word count
		/// </summary>
		internal string ResearchButtonText
		{
			get { return researchButtonText; }
			set
			{
				// Changing the text schedules a resize on idle, which restores every shrunk item,
				// followed by a fresh layout that shrinks again as needed.
				researchButtonText = value;
				// Restart the incremental layout of the tool bar
				ProgressUtils.InvokeLaterOnIdle(() =>
					{
						// The idle callback can run after the strip has been disposed.
						if (IsDisposed)
							return;
						OnResize(EventArgs.Empty);
						PerformLayout();
					});
			}
		}
		#endregion Public Properties

		#region Protected methods
		/// <summary>
		/// Determine if layout actions are over, if not restart layout with actions restored to their default presentation.
		/// </summary>
		protected override void OnResize(EventArgs e)
		{
			// If nothing is hidden, there is nothing to do. Just leave.
			if (currentLayoutState == LayoutActionsDone.None)
			{
				base.OnResize(e);
				return;
			}
			// Put back everything that was hidden during the last layout action set.
			if (currentLayoutState >= LayoutActionsDone.BiblicalTermsLabelHidden)
				SetVisibilityByName("lblBiblicalTerms", true);
			// The >= tests undo every step taken up to the current state. They depend on the enum
			// members staying in the order the steps are applied.
			if (currentLayoutState >= LayoutActionsDone.TrackedProjectWidthReduced)
				SetItemWidth("cbxTrackProject", 120, true);
			if (currentLayoutState >= LayoutActionsDone.ResarchTermsButtonReduced)
				SetButtonText("btnResearchTerms", ResearchButtonText, true);
			if (currentLayoutState >= LayoutActionsDone.TermButtonsReduced)
			{
				SetButtonText("btnMissing", MissingButtonText, true);
				SetButtonText("btnFound", FoundButtonText, true);
			}
			if (currentLayoutState >= LayoutActionsDone.GuideButtonHidden)
			{
				SetVisibilityByName("infoIconBtn", true);
				SetVisibilityByName("toolStripSeparator2", true);
			}

			// Reset so the next layout pass starts again from the first shrinking step.
			currentLayoutState = LayoutActionsDone.None;
			base.OnResize(e);
		}

		/// <summary>
		/// Handle minor layout change (hiding) and initiate incremental layout actions if needed.
		/// </summary>
		protected override void OnLayoutCompleted(EventArgs e)
		{
			base.OnLayoutCompleted(e);

			// Once every step is taken, stop here so continued overflow does not keep scheduling
			// layout passes.
			if (currentLayoutState == LayoutActionsDone.AllActionsTaken)
				return; // Nothing more to do

			var itemOverflowing = false;
			// A single item on the overflow menu is enough to take the next step.
			for (int i = 0; i < Items.Count; i++)
			{
				itemOverflowing |= Items[i].IsOnOverflow;
			}

			if (!itemOverflowing)
				return; // No overflow detected; no more layout actions necessary.

			// Layout actions are applied incrementally until there is no overflow.
			switch (currentLayoutState)
			{
				// With nothing hidden,
				// this label is a lower priority than the project chooser.
				// If we hide this now, the project chooser will have enough space on the re-layout.
				case LayoutActionsDone.None:
					SetVisibilityByName("lblBiblicalTerms", false);
					currentLayoutState = LayoutActionsDone.BiblicalTermsLabelHidden;
					break;
				// If still overflowing, shrink the combobox.
				case LayoutActionsDone.BiblicalTermsLabelHidden:
					SetItemWidth("cbxTrackProject", 60, false);
					currentLayoutState = LayoutActionsDone.TrackedProjectWidthReduced;
					break;
				// If still overflowing, shrink Research Terms button to its first letter
				case LayoutActionsDone.TrackedProjectWidthReduced:
					SetButtonText("btnResearchTerms", ResearchButtonText, false);
					currentLayoutState = LayoutActionsDone.ResarchTermsButtonReduced;
					break;
				// If still overflowing, shrink "Find" and "Missing" buttons which can expand to long text
				case LayoutActionsDone.ResarchTermsButtonReduced:
					SetButtonText("btnMissing", MissingButtonText, false);
					SetButtonText("btnFound", FoundButtonText, false);
					currentLayoutState = LayoutActionsDone.TermButtonsReduced;
					break;
				// If still overflowing, hide non-essential buttons
				case LayoutActionsDone.TermButtonsReduced:
					SetVisibilityByName("infoIconBtn", false);
					SetVisibilityByName("toolStripSeparator2", false);
					currentLayoutState = LayoutActionsDone.AllActionsTaken;
					break;
			}

			// After each layout action we need another layout pass
			// to see if further layout actions are needed.
			// Use InvokeLaterOnIdle to do this to avoid the recursive stack limit.
			ProgressUtils.InvokeLaterOnIdle(PerformLayout);
		}
		#endregion Protected methods

		#region Private support methods
		/// <summary>
		/// Passing autoSize true restores natural sizing. Passing false pins the item to the given
		/// width, for example 60 for the project chooser.
		/// </summary>
		private void SetItemWidth(string itemName, int width, bool autoSize)
		{
			var item = GetItemByName(itemName);
			item.AutoSize = autoSize;
			item.Width = width;
		}

		private void SetButtonText(string buttonName, string buttonText, bool fullText)
		{
			// An empty text is skipped, since Substring(0, 1) would throw on it.
			if (String.IsNullOrEmpty(buttonText))
				return;
			var item = (ToolStripButton)GetItemByName(buttonName);
			// The short form is the first character plus an ellipsis, for example "Missing"
			// becomes "M…".
			item.Text = fullText ? buttonText : buttonText.Substring(0, 1) + "…";
			var size = TextRenderer.MeasureText(item.Text, item.Font);
			// Width is the measured text width plus 6 pixels.
			item.Width = size.Width + 6; // padding
		}

		private void SetVisibilityByName(string itemName, bool visible)
		{
			var item = GetItemByName(itemName);
			item.Visible = visible;
		}

		private ToolStripItem GetItemByName(string itemName)
		{
			for (int i = 0; i < Items.Count; i++)
			{
				if (Items[i].Name == itemName)
					return Items[i];
			}

			// Item names must match the Name of the tool strip items exactly, or layout throws
			// here.
			throw new ArgumentException("Did not find tool strip item: " + itemName);
		}
		#endregion Private support methods

		#region Enum
		/// <summary>
		/// Different levels of incremental layout actions the tool strip has performed. Before the
		/// first layout action, nothing is hidden at LayoutActionsDone.None.
		/// </summary>
		private enum LayoutActionsDone
		{
			/// <summary>Default layout; nothing hidden</summary>
			None,
			/// <summary>
			/// The order is significant: OnResize compares states with &gt;= to decide what to
			/// restore.
			/// </summary>
			BiblicalTermsLabelHidden,
			TrackedProjectWidthReduced,
			ResarchTermsButtonReduced,
			TermButtonsReduced,
			GuideButtonHidden,
			AllActionsTaken
		}
		#endregion Enum

		#region Data members
		/// <summary>
		/// Starts at None, meaning nothing is shrunk or hidden.
		/// </summary>
		private LayoutActionsDone currentLayoutState;
		private string researchButtonText;
		internal string FoundButtonText;
		internal string MissingButtonText;

		#endregion Data members
	}
}
