// Stand-in for the outside scripture-reference library: a scripture reference (book, chapter, verse or verses, in a
// versification), read from and printed as text such as "GEN 1:1", "MAT 5:3-7" or "ROM 2:1a", or a BBBCCCVVV number.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SIL.Scripture
{
	/// <summary>
	/// A reference to a verse, a verse segment ("1a"), or a range or sequence of verses ("3-7", "1,3") of one
	/// chapter. The verse text is kept only when it is more than a plain number.
	/// </summary>
	public struct VerseRef : IComparable<VerseRef>, IComparable, IEquatable<VerseRef>
	{
		public enum ValidStatusType
		{
			Valid,
			OutOfRange,
			VerseOutOfOrder,
			VerseRepeated
		}

		public const char verseRangeSeparator = '-';
		public const char verseSequenceIndicator = ',';
		public static readonly string[] verseRangeSeparators = { "-" };
		public static readonly string[] verseSequenceIndicators = { "," };

		/// <summary>The versification of references made without one</summary>
		public static ScrVers defaultVersification = ScrVers.English;

		private short bookNum;
		private short chapterNum;
		private short verseNum;
		private string verse;
		private ScrVers versification;

		#region Constructors
		public VerseRef(ScrVers versification) : this()
		{
			this.versification = versification;
		}

		public VerseRef(VerseRef from) : this()
		{
			CopyFrom(from);
		}

		/// <summary>A reference read from text such as "GEN 1:1" (throws VerseRefException if it can't be read)</summary>
		public VerseRef(string verseStr, ScrVers versification = null) : this()
		{
			this.versification = versification ?? defaultVersification;
			Parse(verseStr);
		}

		public VerseRef(int bbbcccvvv, ScrVers versification = null) : this()
		{
			this.versification = versification ?? defaultVersification;
			BBBCCCVVV = bbbcccvvv;
		}

		public VerseRef(int bookNum, int chapterNum, int verseNum, ScrVers versification = null) : this()
		{
			this.versification = versification ?? defaultVersification;
			BookNum = bookNum;
			ChapterNum = chapterNum;
			VerseNum = verseNum;
		}

		public VerseRef(string book, string chapter, string verse, ScrVers versification = null) : this()
		{
			this.versification = versification ?? defaultVersification;
			Book = book;
			Chapter = chapter;
			Verse = verse;
		}
		#endregion

		#region Properties
		public int BookNum
		{
			get => bookNum;
			set
			{
				if (value < 0 || value > Canon.LastBook)
					throw new VerseRefException("BookNum must be between 0 and " + Canon.LastBook + ".");
				bookNum = (short)value;
			}
		}

		public int ChapterNum
		{
			get => chapterNum;
			set => chapterNum = (short)value;
		}

		/// <summary>The (first) verse number. Setting it drops any range or segment.</summary>
		public int VerseNum
		{
			get => verseNum;
			set
			{
				verseNum = (short)value;
				verse = null;
			}
		}

		/// <summary>The 3-letter book id ("" for no book)</summary>
		public string Book
		{
			get => bookNum == 0 ? "" : Canon.BookNumberToId(bookNum);
			set
			{
				if (string.IsNullOrEmpty(value))
				{
					bookNum = 0;
					return;
				}
				int book = Canon.BookIdToNumber(value.Trim());
				if (book == 0)
					throw new VerseRefException("Invalid book: " + value);
				bookNum = (short)book;
			}
		}

		public string Chapter
		{
			get => chapterNum.ToString();
			set => chapterNum = short.TryParse(value?.Trim(), out short chapter) && chapter >= 0 ? chapter : (short)-1;
		}

		/// <summary>The verse text: a number, a segment ("1a"), a range ("3-7") or a sequence ("1,3")</summary>
		public string Verse
		{
			get => verse ?? verseNum.ToString();
			set
			{
				verse = null;
				string text = value?.Trim() ?? "";
				int digits = 0;
				while (digits < text.Length && char.IsDigit(text[digits]))
					digits++;
				if (digits == 0 || !short.TryParse(text.Substring(0, digits), out verseNum))
				{
					verseNum = -1;
					verse = text;
					return;
				}
				if (digits < text.Length)
					verse = text;
			}
		}

		[System.Xml.Serialization.XmlIgnore] // saved layouts hold the reference, not its versification
		public ScrVers Versification
		{
			get => versification;
			set => versification = value;
		}

		/// <summary>Book, chapter and (first) verse as one number: 1001001 for GEN 1:1</summary>
		public int BBBCCCVVV
		{
			get => GetBBBCCCVVV(bookNum, chapterNum, verseNum);
			set
			{
				if (value < 0)
					throw new VerseRefException("BBBCCCVVV must not be negative.");
				BookNum = value / 1000000;
				chapterNum = (short)(value / 1000 % 1000);
				verseNum = (short)(value % 1000);
				verse = null;
			}
		}

		/// <summary>BBBCCCVVV as 9 digits with the segment after it, e.g. "001001001a"</summary>
		public string BBBCCCVVVS => BBBCCCVVV.ToString("000000000") + Segment();

		/// <summary>Book and chapter as one number: 1001 for GEN 1</summary>
		public int BBBCCC => BBBCCCVVV / 1000;

		/// <summary>A hash of book, chapter, (first) verse number and versification; segments of one verse share it</summary>
		public long LongHashCode => ((long)(versification?.GetHashCode() ?? 0) << 32) | (uint)BBBCCCVVV;

		/// <summary>The reference as text, e.g. "MAT 5:3-7"</summary>
		public string Text => ToString();

		/// <summary>True if the versification leaves out this verse</summary>
		public bool IsExcluded => VersificationOrDefault.IsExcluded(BBBCCCVVV);

		/// <summary>True if the versification splits this verse into segments</summary>
		public bool HasSegmentsDefined => VersificationOrDefault.VerseSegments(BBBCCCVVV) != null;

		/// <summary>True for a reference that was never set</summary>
		public bool IsDefault => bookNum == 0 && chapterNum == 0 && verseNum == 0 && verse == null;

		/// <summary>True if the reference holds a range or sequence of verses</summary>
		public bool HasMultiple => verse != null && verse.IndexOfAny(new[] { verseRangeSeparator, verseSequenceIndicator }) >= 0;

		public int LastChapter => VersificationOrDefault.GetLastChapter(bookNum);

		public int LastVerse => VersificationOrDefault.GetLastVerse(bookNum, chapterNum);

		public bool Valid => ValidStatus == ValidStatusType.Valid;

		public ValidStatusType ValidStatus
		{
			get
			{
				ScrVers vers = VersificationOrDefault;
				if (bookNum <= 0 || bookNum > Canon.LastBook || chapterNum < 0 || verseNum < 0)
					return ValidStatusType.OutOfRange;
				bool limited = vers.VersInfo.HasBook(bookNum);
				if (limited && chapterNum > vers.GetLastChapter(bookNum))
					return ValidStatusType.OutOfRange;
				if (chapterNum == 0)
					return verseNum == 0 && verse == null ? ValidStatusType.Valid : ValidStatusType.OutOfRange;
				int lastVerse = limited ? vers.GetLastVerse(bookNum, chapterNum) : short.MaxValue;
				int previous = -1;
				string previousSegment = "";
				foreach (string part in Verse.Split(verseSequenceIndicator))
				{
					string[] ends = part.Split(verseRangeSeparator);
					if (ends.Length > 2)
						return ValidStatusType.OutOfRange;
					foreach (string end in ends)
					{
						int verseNumber = LeadingNumber(end, out string segment);
						if (verseNumber < 0 || verseNumber > lastVerse || (segment.Length > 0 && !segment.All(char.IsLetter)))
							return ValidStatusType.OutOfRange;
						// Segments of one verse may follow each other ("1a,1b"), in order.
						if (verseNumber == previous && segment == previousSegment)
							return ValidStatusType.VerseRepeated;
						if (verseNumber < previous || (verseNumber == previous && string.CompareOrdinal(segment, previousSegment) < 0))
							return ValidStatusType.VerseOutOfOrder;
						previous = verseNumber;
						previousSegment = segment;
					}
				}
				return ValidStatusType.Valid;
			}
		}

		private ScrVers VersificationOrDefault => versification ?? defaultVersification;
		#endregion

		#region Parsing and printing
		/// <summary>
		/// Sets this reference from text such as "GEN 1:1", "MAT 5:3-7", "ROM 2:1a" or "GEN 5 1" (the book id in any case).
		/// Throws VerseRefException if the text is not a reference.
		/// </summary>
		public void Parse(string verseStr)
		{
			if (!TryParseInto(verseStr, ref this))
				throw new VerseRefException("Invalid reference: " + verseStr);
		}

		public static bool TryParse(string str, out VerseRef vref)
		{
			vref = new VerseRef(defaultVersification);
			if (TryParseInto(str, ref vref))
				return true;
			vref = new VerseRef();
			return false;
		}

		public static bool IsParseable(string str)
		{
			return TryParse(str, out _);
		}

		private static bool TryParseInto(string str, ref VerseRef vref)
		{
			if (string.IsNullOrWhiteSpace(str))
				return false;
			str = str.Trim();
			int space = str.IndexOf(' ');
			int colon = str.IndexOf(':');
			if (colon < 0 && space > 0)
				colon = str.IndexOf(' ', space + 1);	// "GEN 5 1" (a cross reference file's GEN.5.1, as its reader hands it on)
			if (space <= 0 || colon < space)
				return false;
			int bookNum = Canon.BookIdToNumber(str.Substring(0, space), true);
			if (bookNum == 0 || !short.TryParse(str.Substring(space + 1, colon - space - 1).Trim(), out short chapter) || chapter < 0)
				return false;
			string verseText = str.Substring(colon + 1).Trim();
			if (verseText.Length == 0 || !char.IsDigit(verseText[0]) ||
				!verseText.All(c => char.IsLetterOrDigit(c) || c == verseRangeSeparator || c == verseSequenceIndicator))
				return false;
			vref.bookNum = (short)bookNum;
			vref.chapterNum = chapter;
			vref.Verse = verseText;
			return vref.verseNum >= 0;
		}

		/// <summary>The reference as text, e.g. "MAT 5:3-7"</summary>
		public override string ToString()
		{
			return Book + " " + Chapter + ":" + Verse;
		}

		/// <summary>The segment of the verse, e.g. "a" for "1a" ("" for none)</summary>
		public string Segment()
		{
			if (verse == null || HasMultiple)
				return "";
			int digits = 0;
			while (digits < verse.Length && char.IsDigit(verse[digits]))
				digits++;
			return verse.Substring(digits);
		}

		/// <summary>The segment of the verse if it is one of validSegments, else ""</summary>
		public string Segment(string[] validSegments)
		{
			string segment = Segment();
			return validSegments != null && validSegments.Contains(segment) ? segment : "";
		}

		/// <summary>Index of the verse's segment in segmentList (-1 if it has none or another one)</summary>
		public int SegmentNumber(string[] segmentList)
		{
			string segment = Segment();
			return segment.Length == 0 || segmentList == null ? -1 : Array.IndexOf(segmentList, segment);
		}

		/// <summary>The segments this verse is split into: those the versification defines, else defaultSegments</summary>
		public string[] GetSegments(string[] defaultSegments = null)
		{
			return VersificationOrDefault.VerseSegments(BBBCCCVVV) ?? defaultSegments ?? new string[0];
		}

		/// <summary>The reference as text for display (book ids are not translated here)</summary>
		public string ToLocalizedString()
		{
			return ToString();
		}

		public static int GetBBBCCCVVV(int bookNum, int chapterNum, int verseNum)
		{
			return Math.Max(bookNum, 0) * 1000000 + Math.Max(chapterNum, 0) * 1000 + Math.Max(verseNum, 0);
		}

		private static int LeadingNumber(string text, out string rest)
		{
			int digits = 0;
			while (digits < text.Length && char.IsDigit(text[digits]))
				digits++;
			rest = text.Substring(digits);
			return digits > 0 && int.TryParse(text.Substring(0, digits), out int number) ? number : -1;
		}
		#endregion

		#region Ranges and sequences
		/// <summary>
		/// Each verse the reference stands for, in order. With specifiedSplit false a plain number is given for
		/// each verse; with true a range like "1a-3" keeps its segments at its ends.
		/// </summary>
		public IEnumerable<VerseRef> AllVerses(bool specifiedSplit = false)
		{
			return AllVerses(specifiedSplit, verseRangeSeparators, verseSequenceIndicators);
		}

		public IEnumerable<VerseRef> AllVerses(bool specifiedSplit, string[] rangeSeparators, string[] sequenceSeparators)
		{
			if (verse == null || chapterNum <= 0)
			{
				yield return this;
				yield break;
			}
			foreach (string part in verse.Split(sequenceSeparators, StringSplitOptions.RemoveEmptyEntries))
			{
				string[] ends = part.Split(rangeSeparators, StringSplitOptions.RemoveEmptyEntries);
				int first = LeadingNumber(ends[0], out string firstSegment);
				int last = LeadingNumber(ends[ends.Length - 1], out string lastSegment);
				for (int verseNumber = first; verseNumber <= last; verseNumber++)
				{
					VerseRef one = new VerseRef(bookNum, chapterNum, verseNumber, versification);
					if (verseNumber == first && firstSegment.Length > 0 && (specifiedSplit || ends.Length == 1))
						one.verse = verseNumber + firstSegment;
					else if (verseNumber == last && lastSegment.Length > 0 && specifiedSplit)
						one.verse = verseNumber + lastSegment;
					yield return one;
				}
			}
		}

		/// <summary>True if the two references share a verse (segments are not told apart)</summary>
		public static bool AreOverlappingVersesRanges(VerseRef verseRef1, VerseRef verseRef2)
		{
			if (verseRef1.bookNum != verseRef2.bookNum || verseRef1.chapterNum != verseRef2.chapterNum)
				return false;
			if (!verseRef1.HasMultiple && !verseRef2.HasMultiple)
				return verseRef1.verseNum == verseRef2.verseNum;
			HashSet<int> verses = new HashSet<int>(verseRef1.AllVerses().Select(v => (int)v.verseNum));
			return verseRef2.AllVerses().Any(v => verses.Contains(v.verseNum));
		}

		/// <summary>True if the two verse texts (e.g. "3", "2-4", "1a,5") of one chapter share a verse number</summary>
		public static bool AreOverlappingVersesRanges(string verse1, string verse2)
		{
			HashSet<int> verses = new HashSet<int>(VerseNumbers(verse1));
			return VerseNumbers(verse2).Any(verses.Contains);
		}

		private static IEnumerable<int> VerseNumbers(string verseText)
		{
			foreach (string part in (verseText ?? "").Split(verseSequenceIndicators, StringSplitOptions.RemoveEmptyEntries))
			{
				string[] ends = part.Split(verseRangeSeparators, StringSplitOptions.RemoveEmptyEntries);
				if (ends.Length == 0)
					continue;
				int first = LeadingNumber(ends[0], out _);
				int last = LeadingNumber(ends[ends.Length - 1], out _);
				for (int verseNumber = first; verseNumber <= last; verseNumber++)
					yield return verseNumber;
			}
		}

		/// <summary>True if this reference shares a verse with any of the given ones</summary>
		public bool OverlapsAny(params VerseRef[] verseRefs)
		{
			VerseRef self = this;
			return verseRefs.Any(other => AreOverlappingVersesRanges(self, other));
		}
		#endregion

		#region Moving and changing
		public VerseRef Clone()
		{
			return new VerseRef(this);
		}

		/// <summary>A copy of this reference in the given chapter</summary>
		public VerseRef UpdateChapter(int newChapter)
		{
			VerseRef copy = this;
			copy.chapterNum = (short)newChapter;
			return copy;
		}

		public void CopyFrom(VerseRef from)
		{
			bookNum = from.bookNum;
			chapterNum = from.chapterNum;
			verseNum = from.verseNum;
			verse = from.verse;
			versification = from.versification;
		}

		/// <summary>
		/// Maps the reference to another versification. A reference without one simply takes the new one.
		/// Returns false if the verses of a range no longer fall within one chapter.
		/// </summary>
		public bool ChangeVersification(ScrVers newVersification)
		{
			if (HasMultiple)
				return ChangeVersificationWithRanges(newVersification);
			if (versification != null && newVersification != null && versification != newVersification)
			{
				string segment = Segment();
				BBBCCCVVV = newVersification.ChangeVersification(BBBCCCVVV, versification);
				if (segment.Length > 0)
					verse = verseNum + segment;
			}
			versification = newVersification;
			return true;
		}

		public bool ChangeVersificationWithRanges(ScrVers newVersification)
		{
			if (!HasMultiple)
				return ChangeVersification(newVersification);
			if (versification == null || newVersification == null || versification == newVersification)
			{
				versification = newVersification;
				return true;
			}
			ScrVers from = versification;
			List<VerseRef> mapped = AllVerses().Select(v =>
			{
				v.versification = from;
				v.ChangeVersification(newVersification);
				return v;
			}).ToList();
			VerseRef first = mapped[0];
			if (mapped.Any(v => v.bookNum != first.bookNum || v.chapterNum != first.chapterNum))
			{
				this = first;
				return false;
			}
			// Consecutive verses are joined into ranges again, e.g. 3,4,5,7 gives "3-5,7".
			var text = new StringBuilder();
			List<int> nums = mapped.Select(v => v.verseNum).Distinct().OrderBy(n => n).Select(n => (int)n).ToList();
			for (int i = 0; i < nums.Count; i++)
			{
				int start = nums[i];
				while (i + 1 < nums.Count && nums[i + 1] == nums[i] + 1)
					i++;
				if (text.Length > 0)
					text.Append(verseSequenceIndicator);
				text.Append(start);
				if (nums[i] != start)
					text.Append(verseRangeSeparator).Append(nums[i]);
			}
			bookNum = first.bookNum;
			chapterNum = first.chapterNum;
			Verse = text.ToString();
			versification = newVersification;
			return true;
		}

		/// <summary>
		/// Moves to the next verse, going on to the next chapter and to the next book in present (any book if null).
		/// With skipExcluded, verses the versification excludes are passed over. False (and no move) at the end.
		/// </summary>
		public bool NextVerse(BookSet present = null, bool skipExcluded = false)
		{
			VerseRef moved = this;
			do
			{
				if (moved.chapterNum >= 1 && moved.verseNum < moved.LastVerse)
					moved.VerseNum = moved.verseNum + 1;
				else if (!moved.NextChapter(present))
					return false;
			}
			while (skipExcluded && moved.IsExcluded);
			this = moved;
			return true;
		}

		/// <summary>Moves to the previous verse, going back to the previous chapter and book in present. False at the start.</summary>
		public bool PreviousVerse(BookSet present = null, bool skipExcluded = false)
		{
			VerseRef moved = this;
			do
			{
				if (moved.verseNum > 1)
					moved.VerseNum = moved.verseNum - 1;
				else if (moved.chapterNum > 1)
				{
					moved.chapterNum--;
					moved.VerseNum = moved.LastVerse;
				}
				else if (moved.PreviousBook(present))
				{
					moved.chapterNum = (short)moved.LastChapter;
					moved.VerseNum = moved.LastVerse;
				}
				else
					return false;
			}
			while (skipExcluded && moved.IsExcluded);
			this = moved;
			return true;
		}

		/// <summary>Moves to verse 1 of the next chapter, going on to the next book in present</summary>
		public bool NextChapter(BookSet present = null)
		{
			if (chapterNum < LastChapter)
			{
				chapterNum++;
				VerseNum = 1;
				return true;
			}
			return NextBook(present);
		}

		/// <summary>Moves to verse 1 of the previous chapter, going back to the last chapter of the previous book in present</summary>
		public bool PreviousChapter(BookSet present = null)
		{
			if (chapterNum > 1)
			{
				chapterNum--;
				VerseNum = 1;
				return true;
			}
			if (!PreviousBook(present))
				return false;
			chapterNum = (short)LastChapter;
			return true;
		}

		/// <summary>Moves to 1:1 of the next book in present (any book if null)</summary>
		public bool NextBook(BookSet present = null)
		{
			for (int book = bookNum + 1; book <= Canon.LastBook; book++)
			{
				if (present == null || present.IsSelected(book))
					return MoveToBook(book);
			}
			return false;
		}

		/// <summary>Moves to 1:1 of the previous book in present (any book if null)</summary>
		public bool PreviousBook(BookSet present = null)
		{
			for (int book = bookNum - 1; book >= 1; book--)
			{
				if (present == null || present.IsSelected(book))
					return MoveToBook(book);
			}
			return false;
		}

		private bool MoveToBook(int book)
		{
			bookNum = (short)book;
			chapterNum = 1;
			VerseNum = 1;
			return true;
		}

		/// <summary>Drops any range or segment, leaving the (first) verse number</summary>
		public void Simplify()
		{
			verse = null;
		}

		/// <summary>
		/// Sets the verse from text that may hold digits of any script ("٣-٥"). False (and no change) if it is not a
		/// verse, segment, range or sequence.
		/// </summary>
		public bool TrySetVerseUnicode(string verseStr)
		{
			if (string.IsNullOrWhiteSpace(verseStr))
				return false;
			var text = new StringBuilder();
			foreach (char c in verseStr.Trim())
				text.Append(char.IsDigit(c) ? (char)('0' + (int)char.GetNumericValue(c)) : c);
			string ascii = text.ToString();
			if (!char.IsDigit(ascii[0]) || !ascii.All(c => char.IsLetterOrDigit(c) || c == verseRangeSeparator || c == verseSequenceIndicator))
				return false;
			Verse = ascii;
			return verseNum >= 0;
		}
		#endregion

		#region Comparing
		/// <summary>Orders by book, chapter, then each verse and segment</summary>
		public int CompareTo(VerseRef other)
		{
			return CompareTo(other, null, true, true);
		}

		/// <summary>Orders by book, chapter and verses; compareAllVerses also tells apart ranges ("3-4" after "3")</summary>
		public int CompareTo(VerseRef other, bool compareAllVerses)
		{
			return CompareTo(other, null, compareAllVerses, true);
		}

		/// <summary>
		/// Orders by book, chapter and verse number (the other reference taken into this versification first).
		/// compareAllVerses compares every verse of a range or sequence, not just the first; compareSegments
		/// compares the segments too, in the order of segmentOrder (or alphabetically if null).
		/// </summary>
		public int CompareTo(VerseRef other, string[] segmentOrder, bool compareAllVerses, bool compareSegments)
		{
			if (versification != null && other.versification != null && versification != other.versification)
			{
				other = other.Clone();
				other.ChangeVersification(versification);
			}
			int result = GetBBBCCCVVV(bookNum, chapterNum, 0).CompareTo(GetBBBCCCVVV(other.bookNum, other.chapterNum, 0));
			if (result != 0)
				return result;
			List<VerseRef> mine = compareAllVerses ? AllVerses(true).ToList() : new List<VerseRef> { this };
			List<VerseRef> theirs = compareAllVerses ? other.AllVerses(true).ToList() : new List<VerseRef> { other };
			for (int i = 0; i < Math.Min(mine.Count, theirs.Count); i++)
			{
				result = mine[i].verseNum.CompareTo(theirs[i].verseNum);
				if (result == 0 && compareSegments)
					result = CompareSegments(mine[i].Segment(), theirs[i].Segment(), segmentOrder);
				if (result != 0)
					return result;
			}
			return mine.Count.CompareTo(theirs.Count);
		}

		private static int CompareSegments(string seg1, string seg2, string[] segmentOrder)
		{
			if (segmentOrder != null && seg1.Length > 0 && seg2.Length > 0)
			{
				int index1 = Array.IndexOf(segmentOrder, seg1);
				int index2 = Array.IndexOf(segmentOrder, seg2);
				if (index1 >= 0 && index2 >= 0)
					return index1.CompareTo(index2);
			}
			return string.CompareOrdinal(seg1, seg2);
		}

		public int CompareTo(object obj)
		{
			if (!(obj is VerseRef other))
				throw new ArgumentException("Not a VerseRef", nameof(obj));
			return CompareTo(other);
		}

		public bool Equals(VerseRef other)
		{
			return bookNum == other.bookNum && chapterNum == other.chapterNum && verseNum == other.verseNum &&
				verse == other.verse && versification == other.versification;
		}

		public override bool Equals(object obj)
		{
			return obj is VerseRef other && Equals(other);
		}

		public override int GetHashCode()
		{
			return BBBCCCVVV ^ (verse?.GetHashCode() ?? 0);
		}

		public static bool operator ==(VerseRef a, VerseRef b) => a.Equals(b);
		public static bool operator !=(VerseRef a, VerseRef b) => !a.Equals(b);
		public static bool operator <(VerseRef a, VerseRef b) => a.CompareTo(b) < 0;
		public static bool operator <=(VerseRef a, VerseRef b) => a.CompareTo(b) <= 0;
		public static bool operator >(VerseRef a, VerseRef b) => a.CompareTo(b) > 0;
		public static bool operator >=(VerseRef a, VerseRef b) => a.CompareTo(b) >= 0;
		#endregion
	}
}
