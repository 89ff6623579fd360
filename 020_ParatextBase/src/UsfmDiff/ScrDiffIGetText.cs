/*
 * Normalizing text source for diffs: each lookup clones the reference and, unless it is the
 * default reference, clears the clone's versification, so the caller's reference is left
 * unchanged.
 */
using Paratext.Data;
using SIL.Scripture;

namespace Paratext.Base.UsfmDiff
{
	/// <summary>
	/// IGetText implementation for scripture diff.
	/// </summary>
	internal class ScrDiffIGetText : NormalizingGetText
	{
		public ScrDiffIGetText(IGetText igetText, ScrText scrText, bool preserveWhitespace) : base(igetText, scrText, preserveWhitespace)
		{
		}

		public override string GetText(VerseRef vref, bool singleChapter, bool doMapIn)
		{
			var verseRef = vref.Clone();
			if (!verseRef.IsDefault)
				verseRef.Versification = null;
			return base.GetText(verseRef, singleChapter, doMapIn);
		}
	}
}
