// Stand-in for the outside scripture-reference library: versification data (chapters, last verses, verse mappings)
// read from .vrs text, and the table of loaded versifications.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace SIL.Scripture
{
	/// <summary>
	/// One versification: the last verse of each chapter of each book, the verses mapped to the Original
	/// versification, the excluded verses and the verses split into segments.
	/// .vrs text holds one line per book ("GEN 1:31 2:25 ..."), mapping lines ("MAL 4:1-6 = MAL 3:19-24", this
	/// versification on the left, Original on the right), excluded verses ("-GEN 1:5") and segments ("*GEN 1:1,a,b").
	/// '#' starts a comment.
	/// </summary>
	public sealed class Versification
	{
		internal readonly Dictionary<int, int[]> lastVerses = new Dictionary<int, int[]>();
		internal readonly Dictionary<int, int> toOriginal = new Dictionary<int, int>();
		internal readonly Dictionary<int, int> fromOriginal = new Dictionary<int, int>();
		internal readonly HashSet<int> excluded = new HashSet<int>();
		internal readonly Dictionary<int, string[]> segments = new Dictionary<int, string[]>();

		internal Versification(string name, ScrVersType type, string fullPath, Versification baseVersification)
		{
			Name = name;
			Type = type;
			FullPath = fullPath;
			BaseVersification = baseVersification;
			if (baseVersification != null)
			{
				foreach (var kvp in baseVersification.lastVerses)
					lastVerses[kvp.Key] = (int[])kvp.Value.Clone();
				foreach (var kvp in baseVersification.toOriginal)
					toOriginal[kvp.Key] = kvp.Value;
				foreach (var kvp in baseVersification.fromOriginal)
					fromOriginal[kvp.Key] = kvp.Value;
				excluded.UnionWith(baseVersification.excluded);
				foreach (var kvp in baseVersification.segments)
					segments[kvp.Key] = kvp.Value;
			}
		}

		public string Name { get; }

		public ScrVersType Type { get; }

		/// <summary>Path of the .vrs file a customized versification was read from (null for a standard one)</summary>
		public string FullPath { get; }

		/// <summary>The standard versification a customized one was based on (null for a standard one)</summary>
		public Versification BaseVersification { get; }

		public bool IsCustomized => BaseVersification != null;

		public int GetLastBook()
		{
			return lastVerses.Count == 0 ? 0 : lastVerses.Keys.Max();
		}

		public int GetLastChapter(int bookNum)
		{
			return lastVerses.TryGetValue(bookNum, out int[] verses) ? verses.Length : 1;
		}

		public int GetLastVerse(int bookNum, int chapterNum)
		{
			if (!lastVerses.TryGetValue(bookNum, out int[] verses))
				return 1;
			return chapterNum >= 1 && chapterNum <= verses.Length ? verses[chapterNum - 1] : 0;
		}

		/// <summary>True if the versification holds chapter and verse data for the book</summary>
		public bool HasBook(int bookNum) => lastVerses.ContainsKey(bookNum);

		#region Reading and writing .vrs text
		internal void Read(TextReader reader)
		{
			string line;
			int lineNum = 0;
			while ((line = reader.ReadLine()) != null)
			{
				lineNum++;
				int comment = line.IndexOf('#');
				if (comment >= 0)
					line = line.Substring(0, comment);
				line = line.Trim();
				if (line.Length == 0)
					continue;
				try
				{
					if (line.Contains("="))
						ReadMapping(line);
					else if (line[0] == '-')
						excluded.Add(ParseVerse(line.Substring(1)));
					else if (line[0] == '*')
						ReadSegments(line.Substring(1));
					else
						ReadBook(line);
				}
				catch (Exception e) when (e is FormatException || e is OverflowException || e is IndexOutOfRangeException)
				{
					throw new InvalidDataException($"Invalid versification line {lineNum} in {Name}: {line}", e);
				}
			}
		}

		private void ReadBook(string line)
		{
			string[] parts = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			int bookNum = Canon.BookIdToNumber(parts[0]);
			if (bookNum == 0)
				throw new FormatException("Unknown book " + parts[0]);
			var verses = new List<int>();
			foreach (string part in parts.Skip(1))
			{
				string[] cv = part.Split(':');
				int chapter = int.Parse(cv[0]);
				while (verses.Count < chapter)
					verses.Add(0);
				verses[chapter - 1] = int.Parse(cv[1]);
			}
			lastVerses[bookNum] = verses.ToArray();
		}

		private void ReadMapping(string line)
		{
			string[] sides = line.Split('=');
			List<int> left = ParseRange(sides[0]);
			List<int> right = ParseRange(sides[1]);
			// Verses pair up in order; the extra verses of the longer side go with the last verse of the shorter one.
			for (int i = 0; i < Math.Max(left.Count, right.Count); i++)
			{
				int from = left[Math.Min(i, left.Count - 1)];
				int to = right[Math.Min(i, right.Count - 1)];
				if (i < left.Count)
					toOriginal[from] = to;
				if (i < right.Count)
					fromOriginal[to] = from;
			}
		}

		private void ReadSegments(string text)
		{
			string[] parts = text.Split(',');
			segments[ParseVerse(parts[0])] = parts.Skip(1).Select(s => s.Trim()).ToArray();
		}

		/// <summary>Reads "GEN 1:5" as a BBBCCCVVV number</summary>
		private static int ParseVerse(string text)
		{
			List<int> verses = ParseRange(text);
			return verses[0];
		}

		/// <summary>Reads "GEN 1:5" or "GEN 1:5-9" as the BBBCCCVVV numbers of its verses</summary>
		private static List<int> ParseRange(string text)
		{
			string[] parts = text.Trim().Split(new[] { ' ', ':', '-' }, StringSplitOptions.RemoveEmptyEntries);
			int bookNum = Canon.BookIdToNumber(parts[0]);
			if (bookNum == 0)
				throw new FormatException("Unknown book " + parts[0]);
			int chapter = int.Parse(parts[1]);
			int first = int.Parse(parts[2]);
			int last = parts.Length > 3 ? int.Parse(parts[3]) : first;
			return Enumerable.Range(first, last - first + 1).Select(v => VerseRef.GetBBBCCCVVV(bookNum, chapter, v)).ToList();
		}

		internal void Write(TextWriter writer)
		{
			writer.WriteLine("# Versification \"" + Name + "\"");
			foreach (var kvp in lastVerses.OrderBy(b => b.Key))
			{
				writer.Write(Canon.BookNumberToId(kvp.Key));
				for (int c = 1; c <= kvp.Value.Length; c++)
					writer.Write(" " + c + ":" + kvp.Value[c - 1]);
				writer.WriteLine();
			}
			foreach (var kvp in toOriginal.OrderBy(m => m.Key))
				writer.WriteLine(new VerseRef(kvp.Key) + " = " + new VerseRef(kvp.Value));
			foreach (int verse in excluded.OrderBy(v => v))
				writer.WriteLine("-" + new VerseRef(verse));
			foreach (var kvp in segments.OrderBy(s => s.Key))
				writer.WriteLine("*" + new VerseRef(kvp.Key) + "," + string.Join(",", kvp.Value));
		}
		#endregion

		#region Table class
		/// <summary>
		/// The versifications loaded so far: the standard ones (read from the .vrs files in this assembly) and the
		/// customized ones. A program may set its own Implementation to load versifications its own way.
		/// </summary>
		public class Table
		{
			private static Table implementation = new Table();
			private readonly Dictionary<string, Versification> versifications =
				new Dictionary<string, Versification>(StringComparer.OrdinalIgnoreCase);

			public static Table Implementation
			{
				get => implementation;
				set => implementation = value ?? new Table();
			}

			/// <summary>
			/// Gets a versification by name: a standard one or one loaded before. Returns null if unknown.
			/// </summary>
			public virtual Versification Get(string name)
			{
				lock (versifications)
				{
					if (versifications.TryGetValue(name, out Versification vers))
						return vers;
					if (!Enum.TryParse(name, true, out ScrVersType type) || type == ScrVersType.Unknown ||
						!Enum.IsDefined(typeof(ScrVersType), type))
						return null;
					vers = new Versification(type.ToString(), type, null, null);
					using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(type + ".vrs"))
					using (var reader = new StreamReader(stream))
						vers.Read(reader);
					versifications[vers.Name] = vers;
					return vers;
				}
			}

			/// <summary>True if a versification of this name is loaded</summary>
			public bool Exists(string name)
			{
				lock (versifications)
					return versifications.ContainsKey(name);
			}

			/// <summary>
			/// Reads a customized versification from .vrs text: the lines there are added to (or replace those of)
			/// the base versification. The result is kept under the given name.
			/// </summary>
			public virtual ScrVers Load(TextReader reader, string fullPath, ScrVers baseVersification, string name)
			{
				if (baseVersification == null)
					throw new ArgumentNullException(nameof(baseVersification));
				Versification baseVers = baseVersification.VersInfo;
				while (baseVers.BaseVersification != null)
					baseVers = baseVers.BaseVersification;
				var vers = new Versification(name, ScrVersType.Unknown, fullPath, baseVers);
				vers.Read(reader);
				lock (versifications)
					versifications[name] = vers;
				return new ScrVers(vers);
			}

			/// <summary>Reads a customized versification from a .vrs file</summary>
			public ScrVers Load(string fullPath, ScrVers baseVersification, string name)
			{
				using (var reader = new StreamReader(fullPath))
					return Load(reader, fullPath, baseVersification, name);
			}
		}
		#endregion
	}
}
