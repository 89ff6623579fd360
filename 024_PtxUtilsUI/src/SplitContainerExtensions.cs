using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace PtxUtils.UI
{
	public static class SplitContainerExtensions
	{
		/// <summary>
		/// Serves as an alternative to setting SplitContainer.SplitterDistance.
		/// </summary>
		/// <remarks>
		/// Native .NET SplitContainer throws if you programmatically set splitter distance in a way
		/// that conflicts with .NET SplitContainer's internal logic regarding allowed values for
		/// splitter distance as determined by the passed-in value, Panel1MinSize, Panel2MinSize
		/// (min sizes for panel 1 & 2), and the ClientSize.
		/// .NET SplitContainer will throw InvalidOperationException.
		///
		/// All this method does is ensure all inputs are consistent and produces valid results with
		/// respect to .NET's SplitContainer's and .NET's Control.Size and then uses .NET's
		/// own SplitContainer.SplitterDistance setter.
		/// </remarks>
		/// <param name="splitContainer">A System.Windows.Forms.SplitContainer.</param>
		/// <param name="distance">The value to set SplitContainer.SplitterDistance to if compatible with Height and minimum panel sizes</param>
		public static void SafeSetSplitterDistance(this SplitContainer splitContainer, int distance)
		{
			try
			{
				// Get distance based on orientation.
				var containerSize = splitContainer.Orientation == Orientation.Horizontal ? splitContainer.ClientSize.Height : splitContainer.ClientSize.Width;

				// Clamps into [Panel1MinSize, size - Panel2MinSize]. For example, with size 300,
				// mins 25 and 50, a request of 280 becomes 250.
				if (distance > containerSize - splitContainer.Panel2MinSize)
				{
					distance = containerSize - splitContainer.Panel2MinSize;
				}
				if (distance < splitContainer.Panel1MinSize)
				{
					distance = splitContainer.Panel1MinSize;
				}
				// If the bounds cross, e.g. size 60 with mins 25 and 50, the clamped 25 still
				// exceeds 10 and nothing is set. A result of 0 is also skipped.
				if (distance > (containerSize - splitContainer.Panel2MinSize) || distance == 0)
				{
					return; // Can't correct for Panel2MinSize constraint probably due to resize...just abort.
				}

				splitContainer.SplitterDistance = distance;
			}
			catch (Exception ex) // Definitely can be InvalidOperationException, but could be any number of them.
			{
				// Errors are traced, never rethrown; the logged value is the clamped distance.
				Trace.TraceError($"Set splitter distance:  name: {splitContainer.Name} value: {distance}; "+
					$"Height: {splitContainer.Height}; ClientSize.Height: {splitContainer.ClientSize.Height}; "+
					$"Panel1MinSize: {splitContainer.Panel1MinSize}; Panel2MinSize: {splitContainer.Panel2MinSize}; Error msg: {ex.Message}");
			}
		}
	}
}
