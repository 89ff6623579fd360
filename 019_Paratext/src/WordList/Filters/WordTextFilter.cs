/*
 * Filters word-list entries by the word's text, parsing the search expression once in the
 * constructor into a search type and a search text. A prefix before the first colon selects
 * regular-expression, starts-with or ends-with matching. Without a prefix, surrounding markers
 * select a morphology search for a prefix, infix, stem or suffix, and plain text becomes a
 * substring search. Accept then either compares the word's text directly or, for morphology
 * searches, gets the word's analysis from the project's lexical analyser and matches the forms and
 * types of its lexemes.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Linq;
using NetLoc;
using Paratext.Data;
using Paratext.Data.Filters;
using Paratext.Data.Linguistics;
using Paratext.Data.Words;
using Paratext.LexicalContracts;
using PtxUtils;
using UnicodeHelper;

namespace Paratext.WordList.Filters
{
	public sealed class WordTextFilter : TextFilter
	{
		private enum SearchType
		{
			Contains,
			StartsWith,
			EndsWith,
			Regex,
			MorphologyPrefix,
			MorphologyInfix,
			MorphologyStem,
			MorphologySuffix
		}

		private readonly Regex regex;
		private readonly ParatextLexicalAnalyser lexicalAnalyser;
		private readonly ScrText scrText;
		private readonly CharacterCategorizer cc;
		private readonly SearchType searchType = SearchType.Contains;
		private readonly string searchExpression;
		private readonly string searchText;
		private readonly bool ignoreDiacritics;



		public WordTextFilter(string searchExpression, bool ignoreDiacritics, ScrText scrText)
		{
			this.searchExpression = searchExpression;
			this.ignoreDiacritics = ignoreDiacritics;
			this.scrText = scrText;
			cc = scrText.CharacterCategorizer;

			// The expression is split only at the first colon, so in "regex:a:b" the pattern is
			// "a:b".
			int index = searchExpression.IndexOf(':');
			string prefix = (index >= 0) ? searchExpression.Substring(0, index) : string.Empty;
			searchText = (index >= 0) ? searchExpression.Substring(index + 1) : searchExpression;

			// Diacritics are removed before the prefix and markers are examined, so all later
			// parsing sees the stripped text.
			if (ignoreDiacritics)
				searchText = GetStringWithoutDiacritics(cc, searchText);

			if (prefix.Equals("regex", StringComparison.OrdinalIgnoreCase))
			{
				try
				{
					// An invalid pattern leaves regex null while the type is still Regex, so
					// Accept then rejects every word.
					regex = new Regex(searchText, RegexOptions.Compiled);
				}
				catch (ArgumentException)
				{
				}
				searchType = SearchType.Regex;
			}
			else if (prefix.Equals("start", StringComparison.OrdinalIgnoreCase))
			{
				searchType = SearchType.StartsWith;
			}
			else if (prefix.Equals("end", StringComparison.OrdinalIgnoreCase))
			{
				searchType = SearchType.EndsWith;
			}
			else if (!string.IsNullOrEmpty(prefix))
			{
				// An unknown prefix puts the colon back and makes the whole text a plain Contains
				// search, so "abc:de" searches for "abc:de".
				searchText = prefix + ":" + searchText;
			}
			else if (searchText.Length > 2 &&
				((StringUtils.StartsWith(searchText, '<') && StringUtils.EndsWith(searchText, '>')) ||
				(StringUtils.StartsWith(searchText, '+') && StringUtils.EndsWith(searchText, '+'))))
			{
				// Infix markers are checked before the single '+' cases, so "+ab+" becomes an
				// infix search for "ab" and not a suffix search for "ab+"; "<>" is too short and
				// stays plain text.
				searchType = SearchType.MorphologyInfix;
				searchText = searchText.Substring(1, searchText.Length - 2);
			}
			else if (searchText.Length > 1 &&
				StringUtils.StartsWith(searchText, '+'))
			{
				searchType = SearchType.MorphologySuffix;
				// For example, "+ing" searches suffixes with the form "ing".
				searchText = searchText.Substring(1);
			}
			else if (searchText.Length > 1 &&
				StringUtils.EndsWith(searchText, '+'))
			{
				searchType = SearchType.MorphologyPrefix;
				// For example, "un+" searches prefixes with the form "un".
				searchText = searchText.Substring(0, searchText.Length - 1);
			}
			else if (searchText.Length > 2 &&
				StringUtils.StartsWith(searchText, '/') &&
				StringUtils.EndsWith(searchText, '/'))
			{
				searchType = SearchType.MorphologyStem;
				searchText = searchText.Substring(1, searchText.Length - 2);
			}

			// Set this in case the user has two word forming characters
			// followed by any number of other stuff. We can't leave the
			// non-word characters since that would affect Morphological searches.
			if (searchType != SearchType.Regex && searchText.Length > 0)
			{
				// For example, "start:abc!" becomes the search text "abc" when '!' is neither
				// word-forming nor word-medial punctuation.
				string trimmed = StringUtils.TrimWhiteSpaceAndPunctuation(
					searchText, c => !cc.IsWordFormingCharacter(c, true) && !cc.IsWordMedialPunctuation(c));
				// The stored expression is rewritten with the trimmed text, so Description, Equals
				// and Clone, which re-parses it, all see the trimmed form.
				this.searchExpression = searchExpression.Replace(searchText, trimmed);
				searchText = trimmed;
			}
			else
				this.searchExpression = searchExpression;

			// This runs last because it depends on the search type chosen above.
			lexicalAnalyser = GetAnalyserIfNeeded();
		}

		public override string SearchExpression => searchExpression;

		public bool IsMorphologicalSearch => searchType == SearchType.MorphologyPrefix ||
			searchType == SearchType.MorphologyInfix || searchType == SearchType.MorphologyStem ||
			searchType == SearchType.MorphologySuffix;

		public override FilterComponent<WordOccurrences> Clone()
		{
			return new WordTextFilter(searchExpression, ignoreDiacritics, scrText);
		}

		public override int Priority => 20;


		public override bool Accept(WordOccurrences item)
		{
			string word;
			if (searchType == SearchType.MorphologyInfix ||
				searchType == SearchType.MorphologyPrefix ||
				searchType == SearchType.MorphologyStem ||
				searchType == SearchType.MorphologySuffix
				)
			{
				// The analyser gets the unstripped word; for morphology searches, diacritics are
				// handled per lexeme in AcceptLexeme.
				word = item.Word;
			}
			else
			{
				word = ignoreDiacritics ? GetStringWithoutDiacritics(cc, item.Word) : item.Word;
			}

			switch (searchType)
			{
				case SearchType.Regex:
					return regex != null && regex.IsMatch(word);
				case SearchType.StartsWith:
					// The search text is lowercased but item.Word is not, so under this ordinal
					// comparison an uppercase letter in the word never matches.
					return word.StartsWith(cc.ToLower(searchText), StringComparison.Ordinal);
				case SearchType.Contains:
					return word.IndexOf(cc.ToLower(searchText), StringComparison.Ordinal) >= 0;
				case SearchType.EndsWith:
					return word.EndsWith(cc.ToLower(searchText), StringComparison.Ordinal);
				case SearchType.MorphologyPrefix:
				case SearchType.MorphologyInfix:
				case SearchType.MorphologyStem:
				case SearchType.MorphologySuffix:
					if (lexicalAnalyser == null)
						return false;

					// An approved analysis comes first; the analyser's first guess is used only
					// when no approved analysis exists.
					WordAnalysis analysis = lexicalAnalyser
						.GetWordAnalyses(word).FirstOrDefault()
						?? lexicalAnalyser.GuessWordAnalyses(word).FirstOrDefault();
					if (analysis != null)
					{
						// The word passes when any lexeme of that single analysis has both the
						// search form and the matching type.
						return analysis.Any(AcceptLexeme);
					}

					return false;
			}

			return false;
		}

		public override string Description =>
			string.Format(Localizer.Str("OccurrencesFilters_5", "Find Word: {0}"), searchExpression);

		protected override bool Equals(FilterComponent<WordOccurrences> other)
		{
			WordTextFilter wordTextFilter = other as WordTextFilter;
			return (wordTextFilter != null) && (wordTextFilter.searchExpression == searchExpression) &&
				(wordTextFilter.ignoreDiacritics == ignoreDiacritics);
		}

		private bool AcceptLexeme(Lexeme lexeme)
		{
			string lexicalForm = ignoreDiacritics ? GetStringWithoutDiacritics(cc, lexeme.LexicalForm) : lexeme.LexicalForm;

			// The form must equal the search text exactly, compared ordinally and with case,
			// before the type is checked.
			if (lexicalForm != searchText)
				return false;

			switch (searchType)
			{
				case SearchType.MorphologyPrefix:
					return lexeme.Type == LexemeType.Prefix;
				case SearchType.MorphologySuffix:
					return lexeme.Type == LexemeType.Suffix;
				case SearchType.MorphologyInfix:
					return lexeme.Type == LexemeType.Infix;
				case SearchType.MorphologyStem:
					// A stem search also accepts a lexeme that is a whole word.
					return lexeme.Type == LexemeType.Stem || lexeme.Type == LexemeType.Word;
			}

			return false;
		}

		private ParatextLexicalAnalyser GetAnalyserIfNeeded()
		{
			return (searchType == SearchType.MorphologyPrefix || searchType == SearchType.MorphologyInfix ||
					searchType == SearchType.MorphologyStem || searchType == SearchType.MorphologySuffix)
				? ParatextLexicalAnalyser.Get(scrText, false)
				: null;
		}

		internal static string GetStringWithoutDiacritics(CharacterCategorizer cc, string str)
		{
			// Form D splits a letter such as "é" into "e" plus a combining mark, so the mark is
			// dropped when the categorizer calls it a diacritic; the remaining text is then
			// recomposed to form C.
			string decomposed = str.Normalize(NormalizationForm.FormD);
			var sb = new StringBuilder();
			foreach (var c in decomposed.Codepoints())
			{
				if (!cc.IsDiacritic(c))
					sb.Append(c);
			}
			return sb.ToString().Normalize();
		}
	}
}
