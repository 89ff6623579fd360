using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Paratext.Data.ProjectSettingsAccess;
using SIL.Scripture;

namespace Paratext.Data.ProjectSettingsAccess
{
	/// <summary>
	/// Which of a book's names: its abbreviation (\toc3), short name (\toc2) or long name (\toc1). Callers name some
	/// kinds in two ways; the names of one kind share its value.
	/// </summary>
	public enum BookNameSource
	{
		Abbreviation,
		ShortName,
		SHORT = ShortName,
		LongName,
		LONG = LongName,
		// The plug-in interface's names (taken as: standard = short name, long = long name, custom = abbreviation).
		Standard = ShortName,
		Long = LongName,
		Custom = Abbreviation,
		// The book names grid's names: the kinds, and (distinct, for its tool tips) the kinds as names of a book.
		abbreviation = Abbreviation,
		shortName = ShortName,
		longName = LongName,
		bookAbbreviation = 3,
		bookShortName = 4,
		bookLongName = 5,
		// The \toc line names of the toc markers sync: \toc1-3 are the kinds, \toc1a-3a are names of their own.
		toc1_tocBook = LongName,
		toc2_tocBook = ShortName,
		toc3_tocBook = Abbreviation,
		toc1a_tocBook = 6,
		toc2a_tocBook = 7,
		toc3a_tocBook = 8
	}
}

namespace Paratext.Data
{
	/// <summary>
	/// The names of one book
	/// </summary>
	public sealed class BookNameInfo
	{
		public BookNameInfo(int bookNum)
		{
			BookNum = bookNum;
		}

		public int BookNum { get; }
		public string BookCode => Canon.BookNumberToId(BookNum);
		public string Abbreviation { get; set; } = "";
		public string ShortName { get; set; } = "";
		public string LongName { get; set; } = "";

		/// <summary>The names of the \toc1a-3a lines</summary>
		public Dictionary<BookNameSource, string> OtherTocNames { get; } = new Dictionary<BookNameSource, string>();

		public bool AbbreviationSet => Abbreviation.Length > 0;
		public bool ShortNameSet => ShortName.Length > 0;
		public bool LongNameSet => LongName.Length > 0;

		public bool AnyNameSet => Abbreviation.Length > 0 || ShortName.Length > 0 || LongName.Length > 0 ||
			OtherTocNames.Values.Any(n => n.Length > 0);

		public string GetName(BookNameSource source)
		{
			switch (source)
			{
				case BookNameSource.Abbreviation:
				case BookNameSource.bookAbbreviation: return Abbreviation;
				case BookNameSource.ShortName:
				case BookNameSource.bookShortName: return ShortName;
				case BookNameSource.toc1a_tocBook:
				case BookNameSource.toc2a_tocBook:
				case BookNameSource.toc3a_tocBook: return OtherTocNames.TryGetValue(source, out string name) ? name : "";
				default: return LongName;
			}
		}

		/// <summary>Sets a name; returns whether it changed</summary>
		public bool SetName(BookNameSource source, string name)
		{
			name = (name ?? "").Trim();
			if (GetName(source) == name)
				return false;
			switch (source)
			{
				case BookNameSource.Abbreviation:
				case BookNameSource.bookAbbreviation: Abbreviation = name; break;
				case BookNameSource.ShortName:
				case BookNameSource.bookShortName: ShortName = name; break;
				case BookNameSource.toc1a_tocBook:
				case BookNameSource.toc2a_tocBook:
				case BookNameSource.toc3a_tocBook: OtherTocNames[source] = name; break;
				default: LongName = name; break;
			}
			return true;
		}
	}

	/// <summary>
	/// The names a project gives its books (the project file BookNames.xml), which references in the text use. They can be
	/// taken from the \toc1, \toc2 and \toc3 lines of the books.
	/// </summary>
	public class BookNames
	{
		private const string fileName = "BookNames.xml";
		private static readonly Dictionary<BookNameSource, string> tocMarkers = new Dictionary<BookNameSource, string>
		{
			{ BookNameSource.LongName, "toc1" }, { BookNameSource.ShortName, "toc2" }, { BookNameSource.Abbreviation, "toc3" },
			{ BookNameSource.toc1a_tocBook, "toc1a" }, { BookNameSource.toc2a_tocBook, "toc2a" }, { BookNameSource.toc3a_tocBook, "toc3a" }
		};

		private readonly ScrText scrText;
		private readonly SortedDictionary<int, BookNameInfo> books = new SortedDictionary<int, BookNameInfo>();

		public BookNames(ScrText scrText)
		{
			this.scrText = scrText;
			Load();
		}

		/// <summary>Whether a name has capitals other than at the start of its words (so names are matched ignoring case)</summary>
		public bool HasComplexCapitalization => books.Values.SelectMany(b => new[] { b.Abbreviation, b.ShortName, b.LongName })
			.Any(name => name.Where((c, i) => char.IsUpper(c) && i > 0 && char.IsLetter(name[i - 1])).Any());

		public string GetName(int bookNum, BookNameSource source)
		{
			return books.TryGetValue(bookNum, out BookNameInfo info) ? info.GetName(source) : "";
		}

		public string GetShortName(int bookNum) => GetName(bookNum, BookNameSource.ShortName);

		/// <summary>The names of all books with a name</summary>
		public IEnumerable<BookNameInfo> GetBookNames() => books.Values.Where(b => b.AnyNameSet);

		/// <summary>The names of one kind that are set</summary>
		public IEnumerable<string> GetBookNames(BookNameSource source) =>
			books.Values.Select(b => b.GetName(source)).Where(n => n.Length > 0);

		/// <summary>The names of one kind of the canonical books</summary>
		public IEnumerable<string> GetCanonicalBookNames(BookNameSource source) =>
			books.Values.Where(b => Canon.IsCanonical(b.BookNum)).Select(b => b.GetName(source)).Where(n => n.Length > 0);

		public IEnumerable<int> BookNumsWithNames(BookNameSource source) =>
			books.Values.Where(b => b.GetName(source).Length > 0).Select(b => b.BookNum);

		/// <summary>
		/// The book a name of the kind is of (0 when none); the short name unless another kind is asked for (the notes'
		/// scripture links ask for the short name, then the long one)
		/// </summary>
		public int GetBookNumFromName(string name, bool ignoreCase = false, BookNameSource source = BookNameSource.ShortName)
		{
			StringComparison comparison = ignoreCase ? StringComparison.CurrentCultureIgnoreCase : StringComparison.Ordinal;
			BookNameInfo info = books.Values.FirstOrDefault(b => string.Equals(b.GetName(source), name, comparison));
			return info?.BookNum ?? 0;
		}

		/// <summary>Sets a name; returns whether it changed</summary>
		public bool SetName(int bookNum, string name, BookNameSource source)
		{
			if (!books.TryGetValue(bookNum, out BookNameInfo info))
				books[bookNum] = info = new BookNameInfo(bookNum);
			return info.SetName(source, name);
		}

		public bool SetAbbreviation(int bookNum, string name) => SetName(bookNum, name, BookNameSource.Abbreviation);

		public bool SetShortName(int bookNum, string name) => SetName(bookNum, name, BookNameSource.ShortName);

		public bool SetLongName(int bookNum, string name) => SetName(bookNum, name, BookNameSource.LongName);

		/// <summary>
		/// The name the book's own \toc line gives when it differs from the project's name, else null
		/// </summary>
		public string GetConflictingTocBookName(int bookNum, BookNameSource source)
		{
			string tocName = Pairs(UsfmToken.Tokenize(scrText, bookNum, scrText.GetText(bookNum)))
				.Where(pair => pair[0].Type == UsfmTokenType.Paragraph && pair[0].Marker == tocMarkers[source] &&
					pair[1].Type == UsfmTokenType.Text)
				.Select(pair => pair[1].Text.Trim()).FirstOrDefault();
			return !string.IsNullOrEmpty(tocName) && tocName != GetName(bookNum, source) ? tocName : null;
		}

		/// <summary>
		/// Take the names from the \toc lines of the books present
		/// </summary>
		/// <param name="overwrite">a name in a book replaces one already set</param>
		/// <param name="save">save the names afterwards</param>
		public void UpdateRefSettingsFromBookText(bool overwrite = true, bool save = true)
		{
			foreach (int bookNum in scrText.Settings.BooksPresentSet.SelectedBookNumbers)
			{
				foreach (UsfmToken[] pair in Pairs(UsfmToken.Tokenize(scrText, bookNum, scrText.GetText(bookNum))))
				{
					BookNameSource source = tocMarkers.FirstOrDefault(kv => kv.Value == pair[0].Marker).Key;
					if (pair[0].Type != UsfmTokenType.Paragraph || !tocMarkers.ContainsValue(pair[0].Marker) ||
						pair[1].Type != UsfmTokenType.Text)
						continue;
					if (overwrite || GetName(bookNum, source).Length == 0)
						SetName(bookNum, pair[1].Text, source);
				}
			}
			if (save)
				Save();
		}

		private static IEnumerable<UsfmToken[]> Pairs(List<UsfmToken> tokens)
		{
			for (int i = 0; i + 1 < tokens.Count && tokens[i].Type != UsfmTokenType.Chapter; i++)
				yield return new[] { tokens[i], tokens[i + 1] };
		}

		/// <summary>
		/// Write the names to the project
		/// </summary>
		/// <param name="notify">tell listeners the project's file changed (a plain write otherwise)</param>
		public void Save(bool notify = true)
		{
			var doc = new XElement("BookNames", books.Values.Where(b => b.AnyNameSet).Select(b => new XElement("book",
				new XAttribute("code", Canon.BookNumberToId(b.BookNum)), new XAttribute("abbr", b.Abbreviation),
				new XAttribute("short", b.ShortName), new XAttribute("long", b.LongName),
				b.OtherTocNames.Where(kv => kv.Value.Length > 0).Select(kv => new XAttribute(tocMarkers[kv.Key], kv.Value)))));
			if (notify)
				scrText.FileManager.WriteAllText(fileName, doc.ToString());
			else
				System.IO.File.WriteAllText(System.IO.Path.Combine(scrText.Directory, fileName), doc.ToString());
		}

		private void Load()
		{
			if (scrText.FileManager == null || !scrText.FileManager.Exists(fileName))
				return;
			XElement root = XElement.Parse(scrText.FileManager.ReadAllText(fileName));
			foreach (XElement book in root.Elements("book"))
			{
				int bookNum = Canon.BookIdToNumber((string)book.Attribute("code") ?? "");
				if (bookNum <= 0)
					continue;
				books[bookNum] = new BookNameInfo(bookNum)
				{
					Abbreviation = (string)book.Attribute("abbr") ?? "",
					ShortName = (string)book.Attribute("short") ?? "",
					LongName = (string)book.Attribute("long") ?? ""
				};
				foreach (BookNameSource source in new[] { BookNameSource.toc1a_tocBook, BookNameSource.toc2a_tocBook, BookNameSource.toc3a_tocBook })
					books[bookNum].SetName(source, (string)book.Attribute(tocMarkers[source]));
			}
		}
	}
}
