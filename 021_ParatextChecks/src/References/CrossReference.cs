/*
 * Holds one cross reference as parts, each an origin verse with target ranges. It renders them as
 * USFM \xo/\xt markup built from the project's separator and punctuation settings, or as a plain
 * debug string. ToUsfm formats each part through GetTargets and the book-aware RefAsString, and
 * GetMissingBookNames reads the same book-name source to report books that have no name.
 */
using Paratext.Data;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SIL.Scripture;
using ProjectSettingsAccess = Paratext.Data.ProjectSettingsAccess;

namespace Paratext.Checks.References
{
	public sealed class CrossReference
	{
		public readonly List<XRefPart> Parts;

		public CrossReference(List<XRefPart> parts)
		{
			Parts = parts;
		}

		/// <summary>
		/// Only the first emitted segment carries the origin and xoPunctuation. The segments array
		/// is indexed by position among the non-empty target strings, and it is read only when more
		/// than one of those remains.
		/// </summary>
		public string ToUsfm(VerseRef originRef, ScrText scrText, string xoPunctuation, string[] segments,
			ProjectReferences versesInProject)
		{
			var sb = new StringBuilder();
			// A part whose targets are all absent from versesInProject yields an empty string and
			// is dropped, so it emits no \xo.
			var reflist = Parts.Select(part => GetTargets(part, scrText, versesInProject))
				.Where(targetStr => !string.IsNullOrEmpty(targetStr))
				.ToList();

			// Except under ExactVerseInRange, the origin shown is the first part's origin rather
			// than the caller's originRef.
			if (scrText.Settings.OriginRangeSetting != ProjectSettingsAccess.OriginRangeOption.ExactVerseInRange &&
				Parts.Count > 0)
			{
				originRef = Parts[0].Origin;
			}

			for (int partIndex = 0; partIndex < reflist.Count; partIndex++)
			{
				// Later segments are joined by the trimmed final punctuation plus a space when
				// segments need final punctuation, and otherwise by the book sequence separator.
				if (partIndex > 0)
					sb.Append(
						scrText.Settings.SegmentsMustHaveFinalPunctuation
							? scrText.Settings.ReferenceFinalPunctuation.TrimEnd() + " "
							: scrText.Settings.BookSequenceSeparator);
				sb.Append(@"\xo");
				if (partIndex == 0)
				{
					sb.Append(' ').Append(RefAsString(originRef, scrText, false));
					sb.Append(xoPunctuation);
				}
				if (reflist.Count > 1)
					sb.Append(' ').Append(segments[partIndex]);
				sb.Append(@" \xt ");
				sb.Append(reflist[partIndex]);
			}

			// Empty output gets no final punctuation.
			if (sb.Length > 0)
				sb.Append(scrText.Settings.ReferenceFinalPunctuation);
			return sb.ToString();
		}

		public IEnumerable<string> GetMissingBookNames(ScrText scrText)
		{
			foreach (XRefPart part in Parts)
			{
				foreach (VerseRange vr in part.Targets)
				{
					if (IsBookNameUndefined(scrText, vr.Start))
						yield return vr.Start.Book;
					if (vr.SpansBooks && IsBookNameUndefined(scrText, vr.End))
						yield return vr.End.Book;
				}
			}
		}

		internal void FilterByScope(bool includeOT, bool includeNT, bool includeDC)
		{
			foreach (XRefPart part in Parts)
				part.FilterByScope(includeOT, includeNT, includeDC);
		}

		public bool NonEmpty()
		{
			return Parts.Any(xref => xref.Targets.Any());
		}

		public override string ToString()
		{
			var ret = new StringBuilder();
			for (int partIndex = 0; partIndex < Parts.Count; partIndex++)
			{
				if (partIndex == 0)
				{
					VerseRef origin = Parts[partIndex].Origin;
					ret.Append(RefAsString(origin));
				}
				ret.Append(" {");
				for (int targIndex = 0; targIndex < Parts[partIndex].Targets.Count; targIndex++)
				{
					if (targIndex > 0)
						ret.Append(' ');
					VerseRange range = Parts[partIndex].Targets[targIndex];
					ret.Append(RefAsString(range.Start));
					// A single-verse range prints once, for example GEN.1:1 {EXO.2:3--EXO.2:5
					// LEV.1:1}.
					if (!range.Start.Equals(range.End))
						ret.Append("--").Append(RefAsString(range.End));
				}
				ret.Append('}');
			}
			return ret.ToString();
		}

		/// <summary>
		/// The book name appears only when the book changes or a range spans books. For example,
		/// Gen 1:2 followed by Gen 3:4 renders as the book name with 1:2, then the chapter sequence
		/// separator, then 3:4 without a book.
		/// </summary>
		private static string GetTargets(XRefPart part, ScrText scrText, ProjectReferences versesInProject)
		{
			bool continuation = false;
			StringBuilder sb = new StringBuilder();
			int lastStartBook = 0;
			int lastEndBook = 0;
			for (int targIndex = 0; targIndex < part.Targets.Count; targIndex++)
			{
				VerseRange vr = part.Targets[targIndex];
				if (versesInProject != null && !versesInProject.VerseExistsInRange(vr))
					continue;
				if (continuation)
				{
					// If this target starts in the same book the previous target ended in, the
					// chapter sequence separator is used, and otherwise the book sequence
					// separator.
					sb.Append((lastEndBook == vr.Start.BookNum) ?
						scrText.Settings.ChapterSequenceSeparator : scrText.Settings.BookSequenceSeparator);
				}
				bool startUsesBook = vr.SpansBooks || (vr.Start.BookNum != lastStartBook);
				if (vr.SpansBooks || vr.SpansChapters)
				{
					// first append the starting range as we do it always
					sb.Append(RefAsString(vr.Start, scrText, startUsesBook));
					// now append the range separator
					sb.Append(scrText.Settings.ChapterRangeSeparator);
					bool endUsesBook = vr.SpansBooks;
					// append the ending range
					sb.Append(RefAsString(vr.End, scrText, endUsesBook));
				}
				else
				{
					// if this is not a range, append the start
					sb.Append(RefAsString(vr.Start, scrText, startUsesBook));
				}
				lastStartBook = vr.Start.BookNum;
				lastEndBook = vr.End.BookNum;
				continuation = true;
			}
			return sb.ToString();
		}

		private static string RefAsString(VerseRef verseRef)
		{
			var sb = new StringBuilder();
			sb.Append(verseRef.Book).Append('.').Append(verseRef.ChapterNum).Append(':').Append(verseRef.Verse);
			return sb.ToString();
		}

		/// <summary>
		/// Chapter 0 returns the book name alone, and verse 0 stops after the chapter number.
		/// Hyphens and commas in the verse text become the first configured range and sequence
		/// separators.
		/// </summary>
		private static string RefAsString(VerseRef verseRef, ScrText scrText, bool includeBook)
		{
			var sb = new StringBuilder();
			if (includeBook)
			{
				sb.Append(scrText.BookNames.GetName(verseRef.BookNum, scrText.Settings.XtSource));
				if (verseRef.ChapterNum == 0)
					return sb.ToString();
				sb.Append(' ');
			}
			sb.Append(verseRef.ChapterNum);
			if (verseRef.VerseNum == 0)
				return sb.ToString();

			sb.Append(scrText.Settings.ChapterVerseSeparator);
			// make sure verse representation has proper range and sequence caracters
			sb.Append(verseRef.Verse
				.Replace("-", scrText.Settings.VerseRangeSeparatorList.First())
				.Replace(",", scrText.Settings.VerseSequenceSeparatorList.First()));

			return sb.ToString();
		}

		private static bool IsBookNameUndefined(ScrText scrText, VerseRef vref)
		{
			return string.IsNullOrEmpty(scrText.BookNames.GetName(vref.BookNum, scrText.Settings.XtSource));
		}
	}
}
