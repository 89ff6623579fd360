/*
 * Supplies names from the transliterations of name terms whose transliteration differs from the
 * lemma, keyed by term id and sorted. Each transliteration is normalized first: its trailing
 * "-digits" suffix is removed, a U+05BC mark is replaced by the character before it, and in Greek
 * terms two letters are replaced. Characters comes from those names plus four fixed letter
 * clusters.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using NetLoc;
using Paratext.Data;
using Paratext.Data.Terms;

namespace Paratext.Terms.Internal.NameAdaptor
{
	internal class TransliterationNameSource : NameSource
	{
		public static readonly string Id = "Transliteration";

		public IEnumerable<KeyValuePair<string, string>> Names
		{
			get
			{
				var namesList = new List<KeyValuePair<string, string>>();
				foreach (var term in TransliteratedNameTerms)
				{
					string translit = term.Transliteration;
					// Strip off disambiguation index
					translit = Regex.Replace(translit, @"-[0-9]+$", "");
					// Replace transliteration marks that sometimes appear (after consonants) here and there
					// with the preceding consonant
					StringBuilder sb = new StringBuilder(translit);
					for (int i = 0; i < sb.Length; i++)
					{
						if (sb[i] == '\u05BC' && i > 0)
							sb[i] = sb[i - 1];
					}
					// The language name is compared without regard to case.
					if (term.Language.ToLowerInvariant() == "Greek".ToLowerInvariant())
					{
						sb.Replace('w', 'ō');	// Omega
						sb.Replace('è', 'ē');	// Eta
					}
					namesList.Add(new KeyValuePair<string, string>(term.Id, sb.ToString()));
				}
				return namesList.OrderBy(kvp => kvp.Value);
			}
		}

		private static IEnumerable<Term> TransliteratedNameTerms
		{
			get
			{
				// Terms whose transliteration equals the lemma are left out.
				return BiblicalTerms.GetNameTerms().Where(term =>
					term.Transliteration != term.Lemma);
			}
		}

		public IEnumerable<string> Characters
		{
			get
			{
				// Unlike the localization source, no characters are filtered out before
				// lowercasing.
				var lowerCaseCharacters = Names.SelectMany(kvp => kvp.Value)
					.Select(c => char.ToLowerInvariant(c).ToString()).Distinct().ToList();

				// These clusters are added whether or not they occur in any name.
				lowerCaseCharacters.Add("th");
				lowerCaseCharacters.Add("ph");
				lowerCaseCharacters.Add("ch");
				lowerCaseCharacters.Add("ps");
				return lowerCaseCharacters.OrderBy(c => c);
			}
		}

		public string SourceId { get { return Id; } }

		/// <summary>
		/// The display name is localized through Localizer.
		/// </summary>
		public string LocalizedName =>
			Localizer.Str("TransliterationNameSource_1", "Transliterated Hebrew/Greek");

		public string ToLowerCase(string name)
		{
			return name.ToLowerInvariant();
		}

		public ScrText ScrText => null;
	}
}
