/*
 * Holds one reference range, given as start and end values, together with the Bible image records
 * that belong to it. The list is created holding the first record. The field is readonly, but the
 * list it holds can still grow.
 */
using System.Collections.Generic;

namespace Paratext.Marble
{
	/// ----------------------------------------------------------------------------------------
	/// <summary>
	/// Groups the image list by a reference range
	/// </summary>
	/// ----------------------------------------------------------------------------------------
	public sealed class RefRangeImageList
	{
		/// ------------------------------------------------------------------------------------
		public readonly int StartRef;

		/// ------------------------------------------------------------------------------------
		public readonly int EndRef;

		/// ------------------------------------------------------------------------------------
		public readonly List<MarbleImageData.BibleImage> MetaDataList;

		/// ------------------------------------------------------------------------------------
		public RefRangeImageList(int startRef, int endRef,
			MarbleImageData.BibleImage firstItem)
		{
			StartRef = startRef;
			EndRef = endRef;
			// A capacity of 1 fits the single first item, and later additions enlarge the list.
			// Readonly fixes which list is held, not what it contains.
			MetaDataList = new List<MarbleImageData.BibleImage>(1) {firstItem};
		}
	}
}
