using System.Xml;
using Paratext.Data;
using Paratext.Data.StudyBible;
using SIL.Scripture;

namespace Paratext.Base.UsfmDiff
{
	/// <summary>
	/// Class to hold all data needed to display a difference between USFM based SBAs
	/// </summary>
	internal class SbaUsfmDiffDisplay
	{
		/// <summary>
		/// Either modify may be null, but not both.
		/// </summary>
		public SbaUsfmDiffDisplay(UsfmModify usfmModifyLeft, UsfmModify usfmModifyRight, XmlDocument usxLeft, XmlDocument usxRight, string differenceId)
		{
			UsfmModifyLeft = usfmModifyLeft;
			UsfmModifyRight = usfmModifyRight;
			UsxLeft = usxLeft;
			UsxRight = usxRight;
			DifferenceId = differenceId;
		}

		public UsfmModify UsfmModifyLeft { get; }

		public UsfmModify UsfmModifyRight { get; }

		public XmlDocument UsxLeft { get; }

		public XmlDocument UsxRight { get; }

		public string DifferenceId { get; set; }

		/// <summary>
		/// provides a sort value for the modify based on its verse reference and start position.
		/// </summary>
		/// <returns>The verse reference (BBBCCCVVV * 10000000) plus the first Usfm modify's position,
		/// or plus the second Usfm modify's position if the first is null</returns>
		public ulong SortValue(ScrText scrText)
		{
			// The verse occupies the high digits and the start position is added below it, so
			// differences sort by verse, then by position within it. Example: verse 001002003 with
			// position 45 gives 1002003 * 10000000 + 45 = 10020030000045.
			ulong result = (ulong)this.GetVerseRef(scrText).BBBCCCVVV * 10000000;
			if (UsfmModifyLeft != null)
			{
				result += (uint)UsfmModifyLeft.Attachment.StartPosition;
			}
			else
			{
				result += (uint)UsfmModifyRight.Attachment.StartPosition;
			}

			return result;
		}

		public VerseRef GetVerseRef(ScrText scrText)
		{
			// Either side may be null when the difference exists on one side only; the left side
			// wins when both exist.
			return (UsfmModifyLeft ?? UsfmModifyRight).Attachment.GetVerseRef(scrText);
		}
	}
}
