using System;
using System.Collections.Generic;
using System.Linq;
using NetLoc;
using SIL.Scripture;

namespace Paratext.Data
{
	/// <summary>
	/// The names of the books as shown to the user (in the interface language, English when it has none).
	/// </summary>
	public static class CanonX
	{
		private static readonly Dictionary<string, string> englishNames = new Dictionary<string, string>
		{
			["GEN"] = "Genesis", ["EXO"] = "Exodus", ["LEV"] = "Leviticus", ["NUM"] = "Numbers", ["DEU"] = "Deuteronomy",
			["JOS"] = "Joshua", ["JDG"] = "Judges", ["RUT"] = "Ruth", ["1SA"] = "1 Samuel", ["2SA"] = "2 Samuel",
			["1KI"] = "1 Kings", ["2KI"] = "2 Kings", ["1CH"] = "1 Chronicles", ["2CH"] = "2 Chronicles", ["EZR"] = "Ezra",
			["NEH"] = "Nehemiah", ["EST"] = "Esther (Hebrew)", ["JOB"] = "Job", ["PSA"] = "Psalms", ["PRO"] = "Proverbs",
			["ECC"] = "Ecclesiastes", ["SNG"] = "Song of Songs", ["ISA"] = "Isaiah", ["JER"] = "Jeremiah", ["LAM"] = "Lamentations",
			["EZK"] = "Ezekiel", ["DAN"] = "Daniel (Hebrew)", ["HOS"] = "Hosea", ["JOL"] = "Joel", ["AMO"] = "Amos",
			["OBA"] = "Obadiah", ["JON"] = "Jonah", ["MIC"] = "Micah", ["NAM"] = "Nahum", ["HAB"] = "Habakkuk",
			["ZEP"] = "Zephaniah", ["HAG"] = "Haggai", ["ZEC"] = "Zechariah", ["MAL"] = "Malachi",
			["MAT"] = "Matthew", ["MRK"] = "Mark", ["LUK"] = "Luke", ["JHN"] = "John", ["ACT"] = "Acts", ["ROM"] = "Romans",
			["1CO"] = "1 Corinthians", ["2CO"] = "2 Corinthians", ["GAL"] = "Galatians", ["EPH"] = "Ephesians",
			["PHP"] = "Philippians", ["COL"] = "Colossians", ["1TH"] = "1 Thessalonians", ["2TH"] = "2 Thessalonians",
			["1TI"] = "1 Timothy", ["2TI"] = "2 Timothy", ["TIT"] = "Titus", ["PHM"] = "Philemon", ["HEB"] = "Hebrews",
			["JAS"] = "James", ["1PE"] = "1 Peter", ["2PE"] = "2 Peter", ["1JN"] = "1 John", ["2JN"] = "2 John",
			["3JN"] = "3 John", ["JUD"] = "Jude", ["REV"] = "Revelation",
			["TOB"] = "Tobit", ["JDT"] = "Judith", ["ESG"] = "Esther Greek", ["WIS"] = "Wisdom of Solomon",
			["SIR"] = "Sirach (Ecclesiasticus)", ["BAR"] = "Baruch", ["LJE"] = "Letter of Jeremiah",
			["S3Y"] = "Song of 3 Young Men", ["SUS"] = "Susanna", ["BEL"] = "Bel and the Dragon", ["1MA"] = "1 Maccabees",
			["2MA"] = "2 Maccabees", ["3MA"] = "3 Maccabees", ["4MA"] = "4 Maccabees", ["1ES"] = "1 Esdras (Greek)",
			["2ES"] = "2 Esdras (Latin)", ["MAN"] = "Prayer of Manasseh", ["PS2"] = "Psalm 151", ["ODA"] = "Odes",
			["PSS"] = "Psalms of Solomon", ["JSA"] = "Joshua A", ["JDB"] = "Judges B", ["TBS"] = "Tobit S",
			["SST"] = "Susanna Th", ["DNT"] = "Daniel Th", ["BLT"] = "Bel Th",
			["XXA"] = "Extra A", ["XXB"] = "Extra B", ["XXC"] = "Extra C", ["XXD"] = "Extra D", ["XXE"] = "Extra E",
			["XXF"] = "Extra F", ["XXG"] = "Extra G", ["FRT"] = "Front Matter", ["BAK"] = "Back Matter",
			["OTH"] = "Other Matter", ["3ES"] = "3 Ezra", ["EZA"] = "Apocalypse of Ezra", ["5EZ"] = "5 Ezra",
			["6EZ"] = "6 Ezra", ["INT"] = "Introduction", ["CNC"] = "Concordance", ["GLO"] = "Glossary",
			["TDX"] = "Topical Index", ["NDX"] = "Names Index", ["DAG"] = "Daniel Greek", ["PS3"] = "Psalms 152-155",
			["2BA"] = "2 Baruch (Apocalypse)", ["LBA"] = "Letter of Baruch", ["JUB"] = "Jubilees", ["ENO"] = "Enoch",
			["1MQ"] = "1 Meqabyan", ["2MQ"] = "2 Meqabyan", ["3MQ"] = "3 Meqabyan", ["REP"] = "Reproof",
			["4BA"] = "4 Baruch", ["LAO"] = "Laodiceans"
		};

		/// <summary>The name of the book (the id when the number is of no known book).</summary>
		public static string BookNumberToName(int bookNum)
		{
			string id = Canon.BookNumberToId(bookNum);
			string english;
			return englishNames.TryGetValue(id, out english) ? Localizer.Str("Book_" + id, english) : id;
		}

		public static string BookIdToName(string bookId)
		{
			return BookNumberToName(Canon.BookIdToNumber(bookId));
		}

		/// <summary>The number of the book of the name (or id); 0 when there is none.</summary>
		public static int BookNameToNumber(string name)
		{
			int bookNum = Canon.AllBookNumbers.FirstOrDefault(b => string.Equals(BookNumberToName(b), name, StringComparison.CurrentCultureIgnoreCase));
			return bookNum != 0 ? bookNum : Canon.BookIdToNumber(name ?? "", true);
		}

		/// <summary>The id of the book as shown to the user (the id when the interface language has no other).</summary>
		public static string BookNumberToLocalizedId(int bookNum)
		{
			string id = Canon.BookNumberToId(bookNum);
			return Localizer.Str("BookId_" + id, id);
		}

		/// <summary>True for the books of extra material (front and back matter, glossary, ...), which may be divided by
		/// \periph.</summary>
		public static bool BookSupportsPeriphMarkers(int bookNum)
		{
			return Canon.IsExtraMaterial(bookNum);
		}
	}
}
