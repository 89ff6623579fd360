using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Paratext.Marble
{
	/// <summary>
	/// A lexical link of the form [key]:[lemma]:[indices], where the indices hold the
	/// base form (first three digits) and the lexical meaning (next three digits).
	/// </summary>
	public sealed class MarbleLexicalLink
	{
		/// <summary>
		/// Leaves Lemma null, which marks an invalid link; ParseLexicalLinks drops such links.
		/// </summary>
		public MarbleLexicalLink()
		{ }

		public MarbleLexicalLink(string lemma, int baseForm, int lexMeaning, string dbKey)
		{
			Lemma = lemma;
			BaseForm = baseForm;
			LexMeaning = lexMeaning;
			DbKey = dbKey;
		}

		public string Lemma { get; }
		public int BaseForm { get; }
		public int LexMeaning { get; }
		public string DbKey { get; }

		/// <summary>
		/// Parses the lexical links string of a token, a semicolon separated list of links.
		/// Links which are not valid are skipped.
		/// </summary>
		/// <param name="links">The string of links separated by semicolons</param>
		/// <returns>The parsed versions of the string</returns>
		public static IEnumerable<MarbleLexicalLink> ParseLexicalLinks(string links)
		{
			if (string.IsNullOrEmpty(links))
				return Enumerable.Empty<MarbleLexicalLink>();
			// The result is lazy, so every enumeration splits and parses the string again. Empty
			// segments, such as after a trailing ';', have one part and are dropped.
			return links.Split(';')
				.Select(l => ParseOneLexicalLink(l))
				.Where(l => l.Lemma != null);
		}

		/// <summary>
		/// Process one lexical link
		/// at this point, this link has been parsed from the full list of all links
		/// </summary>
		/// <param name="link">One definition source</param>
		/// <returns>A MarbleLexicalLink, without a lemma if the link is not valid</returns>
		private static MarbleLexicalLink ParseOneLexicalLink(string link)
		{
			string[] parts = link.Split(':');

			// Example: "K:L:001002" gives Lemma "L", BaseForm 1, LexMeaning 2, and the whole link
			// as DbKey.
			if (parts.Length != 3)
				return new MarbleLexicalLink();

			int baseForm = 0;
			int lexMeaning = 0;

			ParseLexicalIndices(parts[2], out baseForm, out lexMeaning);
			return new MarbleLexicalLink(parts[1], baseForm, lexMeaning, link);
		}

		/// <summary>
		/// Parses the string of lexical definition indexes into something resolvable in a def key.
		/// Indexes which are not present are 0.
		/// </summary>
		/// <param name="numbers">the string of indexes</param>
		/// <param name="baseForm">An index used for lookup in the dictionaries</param>
		/// <param name="lexMeaning">another index used for lookup in the dictionaries</param>
		private static void ParseLexicalIndices(string numbers, out int baseForm, out int lexMeaning)
		{
			baseForm = 0;
			lexMeaning = 0;

			// Under three characters both indices stay 0. Digits past the sixth are ignored. Each
			// three-character slice must parse as an int, or int.Parse throws.
			if (numbers.Length >= 3)
				baseForm = int.Parse(numbers.Substring(0, 3));

			if (numbers.Length >= 6)
				lexMeaning = int.Parse(numbers.Substring(3, 3));
		}

		/// <summary>
		/// Check to see if any of the lemmas in the given link matches the lemma we are searching
		/// </summary>
		/// <param name="lexicalLinks">list of lemmas (sources) in the token</param>
		/// <param name="filteredLemmas">list of the lemmas currently being filtered (from clicking on a link)</param>
		public static bool IsAnyLemmaInLinks(string lexicalLinks, string filteredLemmas)
		{
			if (string.IsNullOrEmpty(filteredLemmas))
				return false;

			// Lemmas are space-separated and compared exactly, with case and accents significant.
			var lemmas = filteredLemmas.Split(' ');

			var parsedLinks = ParseLexicalLinks(lexicalLinks);
			foreach (var parsedLink in parsedLinks)
			{
				foreach (var lemma in lemmas)
				{
					if (lemma.Equals(parsedLink.Lemma))
						return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Checks if this lexical link matches the currently filtered lemma search
		/// </summary>
		public bool MatchesFilter(MarbleForm marbleForm)
		{
			// An empty filter matches every link.
			var lemma = marbleForm.FilteredLemma;
			if (string.IsNullOrEmpty(lemma))
			{ return true; }

			if (Lemma.Equals(lemma))
			{ return true; }

			if (marbleForm.FilterClickedFrom == MarbleForm.FilterOrigin.DictionaryTab)
			{
				// if the click which set the filter was from the dictionary tab,
				// only the exact filter matches should be true
				return false;
			}

			// A substring test: the lemma "ab" matches the filter "abc".
			if (lemma.Contains(Lemma))
			{ return true; }

			// The filtered lemma may be a list.  Check to see if this lemma is in the list
			var filtered = lemma.Split(' ');
			foreach (var s in filtered)
			{
				if (Lemma.Equals(s))
				{ return true; }
			}

			return false;
		}

		/// <summary>
		/// Given a list of links in the form created by the lexical links builder program,
		/// this method will only return the matched lemmas
		/// </summary>
		/// <param name="lexicalLinks">the un-parsed string of lexical links in a token</param>
		/// <returns>space-separated list of lemmas</returns>
		public static string GetLemmaString(string lexicalLinks)
		{
			var links = new StringBuilder();
			var parsedLinks = ParseLexicalLinks(lexicalLinks);

			foreach (var parsedLink in parsedLinks)
			{
				// Example: "a:x:001;b:y:002003" gives "x y".
				links.Append(parsedLink.Lemma + " ");
			}
			return links.ToString().Trim();
		}

	}
}
