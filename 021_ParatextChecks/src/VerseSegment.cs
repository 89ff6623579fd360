using SIL.Scripture;

namespace Paratext.Checks
{
	/// <summary>
	/// Behaves like a <see cref="VerseRef"/>, except to can appear as a segmented ref like "1a" or "1b" or just "1".
	/// </summary>
	public sealed class VerseSegment
	{
		private readonly int m_verseNum;
		/// <summary>
		/// Zero means the verse segment is not among the callers, for example an unsegmented "1".
		/// </summary>
		private readonly int m_segmentNum; // Index in segmentCallers + 1
		private readonly string[] segmentCallers;

		public VerseSegment(VerseRef verseRef, string[] segmentCallers)
		{
			this.segmentCallers = verseRef.GetSegments(segmentCallers);	
			var segment = verseRef.Segment();
			m_verseNum = verseRef.VerseNum;
			// IndexOf returns -1 when the segment is missing, which gives 0 and an empty
			// SegmentValue.
			m_segmentNum = System.Array.IndexOf(this.segmentCallers, segment) + 1;
		}

		public int VerseNum
		{
			get { return m_verseNum; }
		}

		public int SegmentNum
		{
			get { return m_segmentNum; }
		}

		public string SegmentValue
		{
			get { return (m_segmentNum > 0) ? segmentCallers[m_segmentNum - 1] : ""; }
		}

		public override string ToString()
		{
			return m_verseNum.ToString() + this.SegmentValue;
		}
	}
}
