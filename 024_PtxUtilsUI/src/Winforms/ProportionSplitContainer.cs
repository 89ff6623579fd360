using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace PtxUtils.UI.Winforms
{
	public class ProportionSplitContainer : SplitContainer
	{
		private double currentProportion;
		private double? savedProportion = null;

		public ProportionSplitContainer()
		{
			VisibleChanged += TryUpdateToSavedProportion;
			Layout += TryUpdateToSavedProportion;
			SplitterMoved += ProportionSplitContainer_SplitterMoved;
			CalculateCurrentProportion();
		}

		/// <summary>
		/// Get or sets the proportional position of splitter between 0.0 and 1.0 top to bottom or left to right based on OrientationProperty.
		/// This is because programmatically trying to set SplitterDistance will fail if the control is not yet visible (e.g., rendered) and SplitterProportion
		/// serves as a compatibility layer between users of ProportionSplitContainer and .NET SplitContainer.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public double SplitterProportion
		{
			get { return currentProportion; }

			set
			{
				// Until the control is visible and wider and taller than 1 pixel, the value is
				// stored and the getter still returns the old proportion.
				if (!IsReallyVisible)
				{
					savedProportion = value;
					return;
				}

				SetSplitterPosition(value);
				// Records the requested value even if SafeSetSplitterDistance clamped or skipped
				// it.
				currentProportion = value;
			}
		}

		bool IsReallyVisible => this.Visible && this.Width > 1 && this.Height > 1;

		private void TryUpdateToSavedProportion(object sender, EventArgs e)
		{
			if (!savedProportion.HasValue || !IsReallyVisible)
				return;
			SplitterProportion = savedProportion.Value;
			// Cleared so later Layout events do not reapply it.
			savedProportion = null;
		}

		private void ProportionSplitContainer_SplitterMoved(object sender, SplitterEventArgs e)
		{
			CalculateCurrentProportion();
		}

		private void SetSplitterPosition(double proportion)
		{
			var containerSize = Orientation == Orientation.Horizontal ? this.ClientSize.Height : this.ClientSize.Width;

			var distance = containerSize - (int)(proportion * containerSize);
			this.SafeSetSplitterDistance(distance);
		}

		/// <summary>
		/// The proportion is the share of the size beyond the splitter: size 400 with
		/// SplitterDistance 100 gives 0.75, and SetSplitterPosition maps 0.75 back to 100.
		/// </summary>
		private void CalculateCurrentProportion()
		{
			var containerSize = Orientation == Orientation.Horizontal ? this.ClientSize.Height : this.ClientSize.Width;

			var sizeSplitterOut = containerSize - SplitterDistance;
			// Double division: a zero size yields NaN or infinity rather than an exception.
			currentProportion = (double)sizeSplitterOut / containerSize;
		}
	}
}
