// Stand-in for the outside scripture-reference library: the canon's book ids and numbers (USFM book numbering).
using System;
using System.Collections.Generic;
using System.Linq;

namespace SIL.Scripture
{
	/// <summary>
	/// The books of the canon, numbered 1 (GEN) to LastBook in USFM order: the Old Testament (1-39),
	/// the New Testament (40-66), then the deuterocanonical books and the non-scripture (extra material) books.
	/// </summary>
	public static class Canon
	{
		private static readonly string[] bookIds =
		{
			"GEN", "EXO", "LEV", "NUM", "DEU", "JOS", "JDG", "RUT", "1SA", "2SA",
			"1KI", "2KI", "1CH", "2CH", "EZR", "NEH", "EST", "JOB", "PSA", "PRO",
			"ECC", "SNG", "ISA", "JER", "LAM", "EZK", "DAN", "HOS", "JOL", "AMO",
			"OBA", "JON", "MIC", "NAM", "HAB", "ZEP", "HAG", "ZEC", "MAL",
			"MAT", "MRK", "LUK", "JHN", "ACT", "ROM", "1CO", "2CO", "GAL", "EPH",
			"PHP", "COL", "1TH", "2TH", "1TI", "2TI", "TIT", "PHM", "HEB", "JAS",
			"1PE", "2PE", "1JN", "2JN", "3JN", "JUD", "REV",
			"TOB", "JDT", "ESG", "WIS", "SIR", "BAR", "LJE", "S3Y", "SUS", "BEL",
			"1MA", "2MA", "3MA", "4MA", "1ES", "2ES", "MAN", "PS2", "ODA", "PSS",
			"JSA", "JDB", "TBS", "SST", "DNT", "BLT", "XXA", "XXB", "XXC", "XXD",
			"XXE", "XXF", "XXG", "FRT", "BAK", "OTH", "3ES", "EZA", "5EZ", "6EZ",
			"INT", "CNC", "GLO", "TDX", "NDX", "DAG", "PS3", "2BA", "LBA", "JUB",
			"ENO", "1MQ", "2MQ", "3MQ", "REP", "4BA", "LAO"
		};

		private static readonly HashSet<string> extraMaterial = new HashSet<string>
		{
			"XXA", "XXB", "XXC", "XXD", "XXE", "XXF", "XXG", "FRT", "BAK", "OTH", "INT", "CNC", "GLO", "TDX", "NDX"
		};

		private static readonly Dictionary<string, int> bookNumbers =
			bookIds.Select((id, i) => new { id, number = i + 1 }).ToDictionary(b => b.id, b => b.number);

		/// <summary>Number of the last book known</summary>
		public static int LastBook => bookIds.Length;

		/// <summary>Number of the first and last New Testament book</summary>
		public const int FirstNTBook = 40;
		public const int LastNTBook = 66;

		public static IEnumerable<string> AllBookIds => bookIds;

		public static IEnumerable<int> AllBookNumbers => Enumerable.Range(1, bookIds.Length);

		/// <summary>Every book of the canon</summary>
		public static BookSet AllBooks => new BookSet(1, LastBook);

		/// <summary>The books holding scripture text (all but the extra material)</summary>
		public static BookSet ScriptureBooks => new BookSet(AllBookNumbers.Where(IsCanonical));

		/// <summary>
		/// Gets the number (1-based) of the book with the given 3-letter id, or 0 if the id is unknown.
		/// </summary>
		public static int BookIdToNumber(string id, bool ignoreCase = false)
		{
			if (id == null)
				return 0;
			return bookNumbers.TryGetValue(ignoreCase ? id.ToUpperInvariant() : id, out int number) ? number : 0;
		}

		/// <summary>
		/// Gets the 3-letter id of the book with the given number, or errorValue if there is no such book.
		/// </summary>
		public static string BookNumberToId(int number) => BookNumberToId(number, "***");

		public static string BookNumberToId(int number, string errorValue = "***")
		{
			return number >= 1 && number <= bookIds.Length ? bookIds[number - 1] : errorValue;
		}

		public static bool IsBookIdValid(string id)
		{
			return BookIdToNumber(id) != 0;
		}

		public static bool IsBookOT(int bookNum) => bookNum >= 1 && bookNum < FirstNTBook;
		public static bool IsBookOT(string id) => IsBookOT(BookIdToNumber(id));

		public static bool IsBookNT(int bookNum) => bookNum >= FirstNTBook && bookNum <= LastNTBook;
		public static bool IsBookNT(string id) => IsBookNT(BookIdToNumber(id));

		public static bool IsBookOTNT(int bookNum) => bookNum >= 1 && bookNum <= LastNTBook;

		/// <summary>True for the deuterocanonical books (scripture that is neither OT nor NT)</summary>
		public static bool IsBookDC(int bookNum) => bookNum > LastNTBook && IsCanonical(bookNum);

		/// <summary>True for the books that hold no scripture text (front/back matter, glossary, ...)</summary>
		public static bool IsExtraMaterial(int bookNum) => extraMaterial.Contains(BookNumberToId(bookNum));

		/// <summary>True for a known book holding scripture text</summary>
		public static bool IsCanonical(int bookNum) => bookNum >= 1 && bookNum <= bookIds.Length && !IsExtraMaterial(bookNum);
		public static bool IsCanonical(string id) => IsCanonical(BookIdToNumber(id));
	}
}
