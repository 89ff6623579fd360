using System.Collections.Generic;
using System.Linq;

namespace Paratext.Data.ProjectProgress
{
	/// <summary>Chapters of a book assigned to a user ("" for nobody, "Team" for the team). No chapters means the whole
	/// book.</summary>
	public class ChapterAssignment
	{
		public ChapterAssignment(string paratextUser, string chapters)
		{
			ParatextUser = paratextUser ?? "";
			Chapters = ParseChapters(chapters).ToList();
		}

		/// <summary>Chapters 1 to lastChapter.</summary>
		public ChapterAssignment(string paratextUser, int lastChapter)
			: this(paratextUser, Enumerable.Range(1, System.Math.Max(0, lastChapter)))
		{
		}

		public ChapterAssignment(string paratextUser, IEnumerable<int> chapters)
		{
			ParatextUser = paratextUser ?? "";
			Chapters = chapters.Distinct().OrderBy(c => c).ToList();
		}

		public string ParatextUser { get; set; }
		public List<int> Chapters { get; set; }

		/// <summary>Chapters of this assignment the other one lacks (for the same user).</summary>
		public ChapterAssignment GetMissingChapters(ChapterAssignment other)
		{
			return new ChapterAssignment(ParatextUser, other == null ? Chapters : Chapters.Except(other.Chapters));
		}

		/// <summary>The chapters as text: "1-3,5".</summary>
		public string ChaptersStr => FormatChapters(Chapters);

		/// <summary>Chapters written as "1-3,5" (empty for none).</summary>
		public static IEnumerable<int> ParseChapters(string chapters)
		{
			foreach (string part in (chapters ?? "").Split(new[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries))
			{
				string[] range = part.Trim().Split('-');
				int first, last;
				if (!int.TryParse(range[0], out first))
					continue;
				if (range.Length < 2 || !int.TryParse(range[1], out last))
					last = first;
				for (int c = first; c <= last; c++)
					yield return c;
			}
		}

		public static string FormatChapters(IEnumerable<int> chapters)
		{
			var parts = new List<string>();
			int[] sorted = chapters.Distinct().OrderBy(c => c).ToArray();
			for (int i = 0; i < sorted.Length; i++)
			{
				int start = sorted[i];
				while (i + 1 < sorted.Length && sorted[i + 1] == sorted[i] + 1)
					i++;
				parts.Add(start == sorted[i] ? start.ToString() : start + "-" + sorted[i]);
			}
			return string.Join(",", parts);
		}

		public override string ToString()
		{
			return ParatextUser + ": " + ChaptersStr;
		}
	}

	/// <summary>Who a task is assigned to in a book.</summary>
	public class BookAssignments
	{
		public BookAssignments(int bookNum = 0)
		{
			BookNum = bookNum;
		}

		public int BookNum { get; }
		public List<ChapterAssignment> ChapterAssignments { get; } = new List<ChapterAssignment>();

		/// <summary>Gives the user these chapters (taking them from anyone else).</summary>
		public void SetChapterAssignment(string paratextUser, IEnumerable<int> chapters)
		{
			var set = new HashSet<int>(chapters);
			foreach (ChapterAssignment other in ChapterAssignments)
				other.Chapters.RemoveAll(set.Contains);
			ChapterAssignments.RemoveAll(a => a.Chapters.Count == 0 || a.ParatextUser == paratextUser);
			ChapterAssignments.Add(new ChapterAssignment(paratextUser, set));
		}

		/// <summary>Adds the chapters to the user's assignment (made when the user has none).</summary>
		public void UpdateOrCreateAssignment(string paratextUser, IEnumerable<int> chapters)
		{
			ChapterAssignment assignment = ChapterAssignments.FirstOrDefault(a => a.ParatextUser == paratextUser);
			if (assignment == null)
				ChapterAssignments.Add(new ChapterAssignment(paratextUser, chapters));
			else
			{
				ChapterAssignments.Remove(assignment);
				ChapterAssignments.Add(new ChapterAssignment(paratextUser, assignment.Chapters.Concat(chapters)));
			}
		}

		/// <summary>Chapters of the portion nobody is assigned.</summary>
		public List<int> GetUnaccountedChapters(BookPriority portion, int numChapters)
		{
			var assigned = new HashSet<int>(ChapterAssignments.SelectMany(a => a.Chapters.Count == 0
				? Enumerable.Range(1, numChapters) : a.Chapters));
			return portion.GetChapterList(numChapters).Where(c => !assigned.Contains(c)).ToList();
		}
	}

	/// <summary>A book (or some chapters of it) in the order of translation.</summary>
	public class BookPriority
	{
		public BookPriority(int bookNum, string selectedChapters = null)
		{
			BookNum = bookNum;
			SelectedChapters = selectedChapters ?? "";
		}

		public int BookNum { get; }
		/// <summary>Chapters as "1-3,5"; empty for the whole book.</summary>
		public string SelectedChapters { get; }
		public bool IsWholeBook => SelectedChapters.Length == 0;
		public bool AllChaptersSelected => IsWholeBook;
		public string BookId => SIL.Scripture.Canon.BookNumberToId(BookNum);
		/// <summary>Identifies the portion: book number and chapters.</summary>
		public int IdNumber => BookNum * 1000 + GetChapterList().FirstOrDefault();

		/// <summary>The chapters chosen (none when the whole book is).</summary>
		public List<int> GetChapterList()
		{
			return ChapterAssignment.ParseChapters(SelectedChapters).ToList();
		}

		public bool IsChapterSelected(int chapterNum)
		{
			return IsWholeBook || GetChapterList().Contains(chapterNum);
		}

		/// <summary>True when the chapters chosen are one range (first to last without a gap).</summary>
		public bool IsChapterRange(out int firstChapter, out int lastChapter)
		{
			List<int> chapters = GetChapterList();
			firstChapter = chapters.FirstOrDefault();
			lastChapter = chapters.LastOrDefault();
			return chapters.Count > 0 && lastChapter - firstChapter + 1 == chapters.Count;
		}

		/// <summary>The chapters of the portion (all of the book's when it is the whole book).</summary>
		public List<int> GetChapterList(int numChapters)
		{
			return IsWholeBook ? Enumerable.Range(1, numChapters).ToList()
				: ChapterAssignment.ParseChapters(SelectedChapters).Where(c => c <= numChapters).ToList();
		}

		/// <summary>
		/// The portion in another versification: each chapter goes to the chapter its first verse is in there. Chapters
		/// already in alreadyAssigned (book number * 1000 + chapter: taken by portions converted before) are left out,
		/// and those of this portion are added to it.
		/// </summary>
		public BookPriority Convert(SIL.Scripture.ScrVers from, SIL.Scripture.ScrVers to, HashSet<int> alreadyAssigned)
		{
			var chapters = new List<int>();
			foreach (int chapter in GetChapterList(from.GetLastChapter(BookNum)))
			{
				var vref = new SIL.Scripture.VerseRef(BookNum, chapter, 1, from);
				vref.ChangeVersification(to);
				if (vref.BookNum == BookNum && alreadyAssigned.Add(BookNum * 1000 + vref.ChapterNum))
					chapters.Add(vref.ChapterNum);
			}
			bool whole = chapters.Count == to.GetLastChapter(BookNum);
			return new BookPriority(BookNum, whole ? "" : ChapterAssignment.FormatChapters(chapters));
		}

		public override string ToString()
		{
			return SIL.Scripture.Canon.BookNumberToId(BookNum) + (IsWholeBook ? "" : " " + SelectedChapters);
		}
	}
}
