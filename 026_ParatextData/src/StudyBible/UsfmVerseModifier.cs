using System.Collections.Generic;

namespace Paratext.Data.StudyBible
{
	/// <summary>
	/// Finds in the tokens of a verse the base text a study Bible addition hides or replaces: a paragraph or a note,
	/// the duplicateIndex'th of those with the addition's marker (any marker when it names none), as UsfmModifier
	/// finds them in the text.
	/// </summary>
	public static class UsfmVerseModifier
	{
		/// <summary>The paragraph: its marker token and the tokens up to the next paragraph or chapter.</summary>
		/// <param name="markTokenAsTemporary">not used in finding the range</param>
		/// <returns>false when the verse has no such paragraph</returns>
		public static bool ReplaceParagraphTokenRange(List<UsfmToken> usfmTokens, string usfmMarker, uint duplicateIndex,
			bool markTokenAsTemporary, out int first, out int count)
		{
			StudyBibleUtils.GetMarkers(ref usfmMarker);
			first = Find(usfmTokens, UsfmTokenType.Paragraph, usfmMarker, duplicateIndex);
			int end = first + 1;
			while (end < usfmTokens.Count && usfmTokens[end].Type != UsfmTokenType.Paragraph && usfmTokens[end].Type != UsfmTokenType.Chapter)
				end++;
			count = first < 0 ? 0 : end - first;
			return first >= 0;
		}

		/// <summary>The note: its marker token through its end marker.</summary>
		/// <param name="markTokenAsTemporary">not used in finding the range</param>
		/// <returns>false when the verse has no such note</returns>
		public static bool ReplaceNoteTokenRange(List<UsfmToken> usfmTokens, string usfmMarker, uint duplicateIndex,
			bool markTokenAsTemporary, out int first, out int count)
		{
			first = Find(usfmTokens, UsfmTokenType.Note, usfmMarker, duplicateIndex);
			count = 0;
			if (first < 0)
				return false;
			int end = first + 1;
			while (end < usfmTokens.Count && !(usfmTokens[end].Type == UsfmTokenType.End && usfmTokens[end].Marker == usfmTokens[first].EndMarker))
				end++;
			count = System.Math.Min(end + 1, usfmTokens.Count) - first;
			return true;
		}

		private static int Find(List<UsfmToken> tokens, UsfmTokenType type, string marker, uint duplicateIndex)
		{
			uint found = 0;
			for (int i = 0; i < tokens.Count; i++)
			{
				if (tokens[i].Type == type && (string.IsNullOrEmpty(marker) || tokens[i].Marker == marker) && found++ == duplicateIndex)
					return i;
			}
			return -1;
		}
	}
}
