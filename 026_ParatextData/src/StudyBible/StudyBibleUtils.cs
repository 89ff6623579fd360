using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Paratext.Data.ProblemReporter;
using SIL.Scripture;

namespace Paratext.Data.StudyBible
{
	/// <summary>Helpers for study Bible additions: their markers, matching quoted text, reporting what can't be placed.</summary>
	public static partial class StudyBibleUtils
	{
		/// <summary>The extended notes of study Bibles: extended footnote (\ef) and extended cross reference (\ex).</summary>
		public static bool IsExtendedFootnoteMarker(string marker)
		{
			return marker == "ef" || marker == "ex";
		}

		/// <summary>
		/// The markers of an attachment's marker text ("p q1" for an attachment to several); marker becomes the first
		/// of them (null when there is none).
		/// </summary>
		public static string[] GetMarkers(ref string marker)
		{
			string[] markers = (marker ?? "").Split(new char[0], StringSplitOptions.RemoveEmptyEntries);
			marker = markers.FirstOrDefault();
			return markers;
		}

		/// <summary>True for a paragraph marker of the style sheet (not a character, note or verse marker).</summary>
		public static bool CheckParaType(ScrStylesheet stylesheet, string style)
		{
			return stylesheet.HasTag(style) && stylesheet.GetTag(style).StyleType == ScrStyleType.Paragraph;
		}

		/// <summary>
		/// Where textToFind stands in text when punctuation and spaces are not compared (-1 when it does not);
		/// matchLength is the length it has in text. With maxSkipped not 0, at most that many punctuation characters and
		/// spaces may be passed over in text.
		/// </summary>
		public static int FindTextContentIndexIgnoringPunctuationDifferences(CharacterCategorizer categorizer,
			string textToFind, uint maxSkipped, string text, out int matchLength)
		{
			matchLength = 0;
			string wanted = new string(textToFind.Where(c => !categorizer.IsPunctuationOrSpace(c)).ToArray());
			if (wanted.Length == 0)
				return -1;
			for (int start = 0; start < text.Length; start++)
			{
				if (text[start] != wanted[0])
					continue;
				int pos = start, found = 0;
				uint skipped = 0;
				while (pos < text.Length && found < wanted.Length)
				{
					if (text[pos] == wanted[found])
						found++;
					else if (categorizer.IsPunctuationOrSpace(text[pos]) && (maxSkipped == 0 || ++skipped <= maxSkipped))
					{
					}
					else
						break;
					pos++;
				}
				if (found == wanted.Length)
				{
					matchLength = pos - start;
					return start;
				}
			}
			return -1;
		}

		/// <summary>
		/// Reports an addition that could not be placed: the message with the verse (its text in the base project with
		/// includeVerseText) and the additions of the book, to the error reporter.
		/// </summary>
		public static void ReportStudyBibleException(ScrText baseScrText, bool includeVerseText, VerseRef verseRef,
			IEnumerable<UsfmModify> additions, UsfmModify addition, string message)
		{
			var details = new StringBuilder(message);
			details.AppendLine().Append("Verse: ").Append(verseRef);
			if (includeVerseText && baseScrText != null)
				details.AppendLine().Append(baseScrText.Parser.GetVerseUsfm(verseRef)?.Usfm);
			if (addition != null)
				details.AppendLine().Append("Addition: ").Append(addition.ToXml());
			foreach (UsfmModify other in additions ?? Enumerable.Empty<UsfmModify>())
				details.AppendLine().Append(other.ToXml());
			ErrorReporter.Default.ReportException(new InvalidOperationException(details.ToString()));
		}
	}
}
