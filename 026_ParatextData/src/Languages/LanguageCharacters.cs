using System.Collections.Generic;
using System.Linq;
using SIL.WritingSystems;
using UnicodeHelper;

namespace Paratext.Data.Languages
{
	/// <summary>
	/// The letters of a language (its writing system's main character set) sorted by case, and its multigraphs: letters
	/// written with more than one character (e.g. "ng"), which count as one letter.
	/// </summary>
	public class LanguageCharacters
	{
		private readonly List<string> upper = new List<string>();
		private readonly List<string> lower = new List<string>();
		private readonly List<string> noCase = new List<string>();
		private readonly List<string> multigraphs;

		public LanguageCharacters(WritingSystemDefinition writingSystem)
		{
			IEnumerable<string> letters = writingSystem.CharacterSets.Contains("main")
				? writingSystem.CharacterSets["main"].Characters
				: Enumerable.Empty<string>();
			foreach (string letter in letters)
			{
				string upperForm = letter.ToUpperInvariant();
				string lowerForm = letter.ToLowerInvariant();
				if (upperForm == lowerForm)
					Add(noCase, letter);
				else
				{
					Add(lower, lowerForm);
					Add(upper, upperForm);
					// A title-case form of a multigraph (e.g. "Ng") is an upper-case letter too.
					if (letter.Length > 1)
						Add(upper, char.ToUpperInvariant(letter[0]) + letter.Substring(1).ToLowerInvariant());
				}
			}
			// Longest first, so that "ngg" is found before "ng".
			multigraphs = upper.Concat(lower).Concat(noCase).Where(l => new UString(l).Length > 1)
				.OrderByDescending(l => l.Length).ToList();
		}

		private static void Add(List<string> list, string letter)
		{
			if (!list.Contains(letter))
				list.Add(letter);
		}

		/// <summary>The upper-case letters, separated by spaces.</summary>
		public string UpperCaseLetters
		{
			get { return string.Join(" ", upper); }
		}

		/// <summary>The lower-case letters, separated by spaces.</summary>
		public string LowerCaseLetters
		{
			get { return string.Join(" ", lower); }
		}

		/// <summary>The letters without case, separated by spaces.</summary>
		public string NoCaseLetters
		{
			get { return string.Join(" ", noCase); }
		}

		/// <summary>The multigraph that starts at the index of the text (the longest one), or null.</summary>
		public UString GetMultigraph(UString text, int index)
		{
			string rest = text.ToString(index, text.Length - index);
			string found = multigraphs.FirstOrDefault(m => rest.StartsWith(m, System.StringComparison.Ordinal));
			return found == null ? null : new UString(found);
		}

		public UString GetMultigraph(string text, int index)
		{
			return GetMultigraph(new UString(text), index);
		}

		public bool IsUpperMultigraph(UString multigraph)
		{
			return upper.Contains(multigraph.ToString());
		}

		public bool IsLowerMultigraph(UString multigraph)
		{
			return lower.Contains(multigraph.ToString());
		}

		/// <summary>True when the multigraph has an upper- and a lower-case form.</summary>
		public bool IsCasedMultigraph(UString multigraph)
		{
			return !noCase.Contains(multigraph.ToString());
		}
	}
}
