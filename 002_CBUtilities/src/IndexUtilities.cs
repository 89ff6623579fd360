using System.Collections.Generic;
using System.Linq;
using Paratext.Data;
using SIL.Scripture;

namespace CBUtilities
{
	public static class IndexUtilities
	{
		/// <summary>
		/// Brings a verse reference of an older index or list file into the current form BBBCCCVVV
		/// (book number, chapter, verse, 3 digits each): an 8 digit reference (2 digit book) gets a
		/// leading zero and a reference starting with a book id ("GEN001001") gets its number.
		/// </summary>
		public static string UpgradeVerseRef(string verseRef)
		{
			if (string.IsNullOrEmpty(verseRef))
				return verseRef;
			if (verseRef.Length == 8 && verseRef.All(char.IsDigit))
				return "0" + verseRef;
			if (verseRef.Length == 9 && char.IsLetter(verseRef[0]))
			{
				int book = Canon.BookIdToNumber(verseRef.Substring(0, 3));
				if (book > 0)
					return book.ToString("000") + verseRef.Substring(3);
			}
			return verseRef;
		}

		/// <summary>
		/// The punctuation characters the project counts as part of a word (word medial punctuation).
		/// </summary>
		public static List<string> GetWordFormingCharacters(HexId textId, string textName)
		{
			ScrText scrText = ScrTextCollection.FindById(textId, textName);
			if (scrText == null)
				return new List<string>();
			return scrText.CharacterCategorizer.WordMedialPunctuation.ToList();
		}
	}
}
