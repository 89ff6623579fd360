using System.Drawing;
using System.Windows.Forms;

namespace PtxUtils.UI
{
	public class ToolStripSpringLabel : ToolStripLabel
	{
		/// <summary>
		/// Assumes Owner is set whenever the label is not on the overflow. The width is what the
		/// owner's display width leaves after the overflow button and every other non-overflowed
		/// item, split evenly among spring labels. For example, 500 minus 200 used and two 6-pixel
		/// margins gives 288, so 144 each. It is never below DefaultSize.Width.
		/// </summary>
		public override Size GetPreferredSize(Size constrainingSize)
		{
			// Use default size if the control is on the overflow menu or is in a vertical toolstrip
			if (IsOnOverflow || Owner.Orientation == Orientation.Vertical)
				return DefaultSize;

			// Declare a variable to store the total available width as 
			// it is calculated, starting with the display width of the 
			// owner ToolStrip.
			var availableSpace = Owner.DisplayRectangle.Width;

			// Subtract the width of the overflow button if it is displayed. 
			if (Owner.OverflowButton.Visible)
				availableSpace -= Owner.OverflowButton.Width +
					Owner.OverflowButton.Margin.Horizontal;

			// create variable to number of ToolStripSpringLabels there are
			var noOfSpringLabels = 0;

			// Loop through all items to calculate total space used 
			foreach (ToolStripItem item in Owner.Items)
			{
				if (!item.IsOnOverflow)
				{
					if (item is ToolStripSpringLabel)
					{
						// Keep track of the number of ToolStripSpringLabel
						noOfSpringLabels++;
						// Add the margin of the ToolStripSpringLabels
						availableSpace -= item.Margin.Horizontal;
					}
					else
					{
						// subtract the width of ordinary items.
						availableSpace -= item.Width + item.Margin.Horizontal;
					}
				}
			}
			// Divide the remaining space between of all ToolStripSpringLabels
			if (noOfSpringLabels > 1)
				availableSpace /= noOfSpringLabels;

			// Ensure that the size is at least the default size.
			if (availableSpace < DefaultSize.Width)
				availableSpace = DefaultSize.Width;

			var preferredSize = base.GetPreferredSize(constrainingSize);

			// With FillAvailableSpace off, the text's preferred width is kept unless it exceeds
			// the available space.
			if (FillAvailableSpace || availableSpace < preferredSize.Width)
				preferredSize.Width = availableSpace;

			return preferredSize;
		}

		/// <summary>
		/// Get or sets if this ToolStripSpringLabel fills all available space on the toolstrip.
		/// </summary>
		public bool FillAvailableSpace { get; set; } = true;
	}
}
