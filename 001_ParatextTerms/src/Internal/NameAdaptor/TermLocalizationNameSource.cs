/*
 * Supplies names for name terms from the glosses of one language's term localizations, as (term
 * id, name) pairs sorted by name. It also supplies the lowercase letters and letter clusters used
 * in those names. Names keeps a gloss only if it is non-empty and
 * TermRendering.RemoveNotesFromRenderingEntry accepts it without an ArgumentException. Characters
 * reads Names again on every call, so every name term is walked each time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Paratext.Data;
using Paratext.Data.Terms;

namespace Paratext.Terms.Internal.NameAdaptor
{
	internal class TermLocalizationNameSource : NameSource
	{
		public TermLocalizationNameSource(string languageId,
			TermLocalizations termLocalizations)
		{
			this.languageId = languageId;
			this.termLocalizations = termLocalizations;
		}

		public IEnumerable<KeyValuePair<string, string>> Names
		{
			get
			{
				var namesList = new List<KeyValuePair<string, string>>();
				foreach (var term in BiblicalTerms.GetNameTerms())
				{
					var termLocalization = termLocalizations.GetTermLocalization(term.Id);
					if (termLocalization.Gloss != "")
					{
						try
						{
							string throwaway;
							// The call only checks the gloss; its output is discarded, and the
							// gloss is added as it stands, notes included.
							TermRendering.RemoveNotesFromRenderingEntry(termLocalization.Gloss,
								out throwaway);
							namesList.Add(new KeyValuePair<string, string>(term.Id, termLocalization.Gloss));
						}
						catch (ArgumentException)
						{
							// Do not use names that do not match the form required for TermRenderings.
						}
					}
				}

				return namesList.OrderBy(kvp => kvp.Value);
			}
		}

		public IEnumerable<string> Characters
		{
			get
			{
				// Takes every character of every name except those in invalidCharacters and
				// lowercases it with the invariant culture, keeping one string per letter; for
				// example, "Saul" and "Shem" give s, a, u, l, h, e, m.
				var lowerCaseCharacters = Names.SelectMany(kvp => kvp.Value).Where(c =>
						!NameCharacterMapControl.invalidCharacters.Contains(c))
					.Select(c => char.ToLowerInvariant(c).ToString()).Distinct().ToList();

				// A digraph is added whenever both of its letters occur anywhere in the names,
				// even if they never appear next to each other.
				if (lowerCaseCharacters.Contains("c") && lowerCaseCharacters.Contains("h"))
					lowerCaseCharacters.Add("ch");
				if (lowerCaseCharacters.Contains("s") && lowerCaseCharacters.Contains("h"))
					lowerCaseCharacters.Add("sh");
				if (lowerCaseCharacters.Contains("t") && lowerCaseCharacters.Contains("h"))
					lowerCaseCharacters.Add("th");

				// Digraphs that are treated as a single letter
				if (languageId.ToLowerInvariant() == "en")
				{
					lowerCaseCharacters.Add("ng");
					lowerCaseCharacters.Add("wh");
					lowerCaseCharacters.Add("qu");
				}
				if (languageId.ToLowerInvariant() == "es")
				{
					lowerCaseCharacters.Add("ll");
					lowerCaseCharacters.Add("rr");
				}
				if (languageId.ToLowerInvariant() == "pt")
				{
					lowerCaseCharacters.Add("nh");
					lowerCaseCharacters.Add("lh");
				}
				// Digraphs sort next to their first letter, so "c" comes before "ch" and "ch"
				// before "d".
				return lowerCaseCharacters.Distinct().OrderBy(c => c);
			}
		}

		/// <summary>
		/// The "localization:" prefix keeps these ids apart from the "project:" ids of
		/// project-based sources.
		/// </summary>
		public string SourceId => "localization:" + languageId;

		public string LocalizedName => termLocalizations.Language;

		public string ToLowerCase(string name)
		{
			return name.ToLowerInvariant();
		}

		/// <summary>
		/// No project backs this source, so there is no ScrText.
		/// </summary>
		public ScrText ScrText => null;

		readonly string languageId;
		readonly TermLocalizations termLocalizations;
	}
}
