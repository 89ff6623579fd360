/*
 * Extension helpers for ordering selection ends and reading the first range. An end at a node with
 * children and offset k > 0 maps to child k-1, the node just before it, so ends can be compared
 * with IsAfter; offset 0 keeps the container. IsAnchorAfterFocus compares offsets directly when
 * both ends share one node. GetSafeRange gives null for a null or empty selection instead of
 * reading a range.
 */
using Gecko;
using Gecko.DOM;

namespace Adaptor.GeckoExtensions
{
	#region Gecko extension methods for GeckoSelection

	public static class GeckoSelectionExtensions
	{
		static GeckoNode ConvertElementOffsetPositionToComparisonNode(GeckoNode node, int offset)
		{
			if (node.HasChildNodes && offset > 0)
				node = node.ChildNodes[(uint) (offset - 1)];
			return node;
		}

		public static GeckoNode GetComparableAnchorNode(this GeckoSelection selection)
		{
			return ConvertElementOffsetPositionToComparisonNode(selection.AnchorNode, selection.AnchorOffset);
		}

		public static GeckoNode GetComparableFocusNode(this GeckoSelection selection)
		{
			return ConvertElementOffsetPositionToComparisonNode(selection.FocusNode, selection.FocusOffset);
		}

		public static bool IsAnchorAfterFocus(this GeckoSelection selection)
		{
			if (selection.AnchorNode != null && selection.AnchorNode.Equals(selection.FocusNode))
				return selection.AnchorOffset > selection.FocusOffset;

			var anchorNode = GetComparableAnchorNode(selection);
			var focusNode = GetComparableFocusNode(selection);

			return anchorNode.IsAfter(focusNode);
		}

		public static GeckoRange GetSafeRange(this GeckoSelection selection)
		{
			if (selection == null)
				return null;
			if (selection.RangeCount == 0)
				return null;
			return selection.GetRangeAt(0);
		}
	}

	#endregion
}
