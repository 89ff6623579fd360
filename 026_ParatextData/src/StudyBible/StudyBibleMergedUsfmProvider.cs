using System.Text.RegularExpressions;
using SIL.Scripture;

namespace Paratext.Data.StudyBible
{
	/// <summary>The USFM of a study Bible additions project with its additions merged into its base project's text.</summary>
	public class StudyBibleMergedUsfmProvider
	{
		private static readonly Regex figure = new Regex(@"\\fig\s.*?\\fig\*", RegexOptions.Singleline);
		private readonly MergedStudyBible merged;

		private StudyBibleMergedUsfmProvider(MergedStudyBible merged)
		{
			this.merged = merged;
		}

		/// <param name="studyBibleAdditions">the study Bible additions project</param>
		/// <param name="includeDisconnected">additions whose place in the base text is gone are put at the end of their
		/// verse (else left out)</param>
		public static StudyBibleMergedUsfmProvider Get(ScrText studyBibleAdditions, bool includeDisconnected)
		{
			return new StudyBibleMergedUsfmProvider(new MergedStudyBible(studyBibleAdditions) { ApplyDisconnectedItems = includeDisconnected });
		}

		/// <summary>The merged USFM of the chapter of the reference; attributes stay as the base text writes them.</summary>
		/// <param name="includeFigures">keep the figures (\fig ...\fig*)</param>
		public string GetText(VerseRef vref, bool includeFigures, bool quoteAttributes)
		{
			string usfm = merged.GetText(vref, true, true);
			return includeFigures ? usfm : figure.Replace(usfm, "");
		}
	}
}
