using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Paratext.Data.Repository
{
	/// <summary>A file a revision changed, and whether a later revision undid that change.</summary>
	public class FileChange
	{
		public FileChange(ProjectFileClassifier file, bool wasUndone)
		{
			File = file;
			WasUndone = wasUndone;
		}

		public ProjectFileClassifier File { get; }
		public bool WasUndone { get; }
	}

	/// <summary>What a revision changed in a book: whether the file was added, removed or modified, and which chapters
	/// and how many verses changed. Read from the history (Load) only when asked for.</summary>
	public class BookChanges
	{
		private static readonly Regex chapterOrVerse = new Regex(@"\\(c|v)\s+(\S+)");

		public BookChanges(int bookNum, string filePath)
		{
			Number = bookNum;
			FilePath = filePath;
		}

		/// <summary>Number of the book</summary>
		public int Number { get; }
		public string FilePath { get; }
		public bool Loaded { get; private set; }
		public Hg.FileStatus Status { get; private set; } = Hg.FileStatus.Unknown;
		public int TotalVersesChanged { get; private set; }
		/// <summary>The changed chapters, e.g. "1, 3-5"</summary>
		public string ChapterChangedString { get; private set; } = "";
		/// <summary>The changed verses as BBBCCCVVV numbers</summary>
		public List<int> ChangedVerses { get; } = new List<int>();

		/// <summary>Compares the book before the revision with the book after it (null: no file).</summary>
		public void Load(byte[] oldData, byte[] newData)
		{
			Status = oldData == null ? Hg.FileStatus.Added : newData == null ? Hg.FileStatus.Removed : Hg.FileStatus.Modified;
			Dictionary<string, string> oldVerses = SplitVerses(oldData);
			Dictionary<string, string> newVerses = SplitVerses(newData);
			var chapters = new SortedSet<int>();
			foreach (string key in oldVerses.Keys.Union(newVerses.Keys))
			{
				string oldText, newText;
				oldVerses.TryGetValue(key, out oldText);
				newVerses.TryGetValue(key, out newText);
				if (oldText == newText)
					continue;
				string[] parts = key.Split(':');
				int chapter = int.Parse(parts[0]);
				chapters.Add(chapter);
				TotalVersesChanged++;
				ChangedVerses.Add(Number * 1000000 + chapter * 1000 + LeadingNumber(parts[1]));
			}
			ChapterChangedString = Ranges(chapters.ToList());
			Loaded = true;
		}

		/// <summary>The text of each verse by "chapter:verse" (text before the first verse of a chapter under verse 0).
		/// </summary>
		private static Dictionary<string, string> SplitVerses(byte[] data)
		{
			var verses = new Dictionary<string, string>();
			if (data == null)
				return verses;
			string text = new UTF8Encoding(false).GetString(data);
			string chapter = "0", verse = "0";
			int start = 0;
			foreach (Match match in chapterOrVerse.Matches(text))
			{
				verses[chapter + ":" + verse] = (verses.TryGetValue(chapter + ":" + verse, out string before) ? before : "") +
					text.Substring(start, match.Index - start);
				if (match.Groups[1].Value == "c")
				{
					chapter = LeadingNumber(match.Groups[2].Value).ToString();
					verse = "0";
				}
				else
					verse = match.Groups[2].Value;
				start = match.Index;
			}
			verses[chapter + ":" + verse] = (verses.TryGetValue(chapter + ":" + verse, out string rest) ? rest : "") + text.Substring(start);
			return verses;
		}

		private static int LeadingNumber(string s)
		{
			Match match = Regex.Match(s, @"^\d+");
			return match.Success ? int.Parse(match.Value) : 0;
		}

		private static string Ranges(List<int> numbers)
		{
			var ranges = new List<string>();
			for (int i = 0; i < numbers.Count; i++)
			{
				int first = numbers[i];
				while (i + 1 < numbers.Count && numbers[i + 1] == numbers[i] + 1)
					i++;
				ranges.Add(first == numbers[i] ? first.ToString() : first + "-" + numbers[i]);
			}
			return string.Join(", ", ranges);
		}
	}
}
