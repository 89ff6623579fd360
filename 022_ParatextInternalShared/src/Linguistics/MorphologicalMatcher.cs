/*
 * Finds where a search string occurs in a phrase and can replace those occurrences, using one of
 * two strategies chosen when the matcher is built. With an analyser, morphological searching on
 * and no wildcard attached to letters, the search string and each phrase are reduced to per-word
 * root lexemes and compared root by root; standalone * and ** words stand for one or many words in
 * between. In every other case the search string is compiled into a regular expression from the
 * project's character categorizer, widened by the project's prefix and suffix lists when
 * morphological searching is on. Phrase objects carry the data each strategy needs, and IsDirty
 * tells a caller when the matcher must be rebuilt.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Paratext.Data;
using Paratext.Data.Linguistics;
using Paratext.LexicalContracts;
using PtxUtils;

namespace Paratext.Data.Linguistics;

/// <summary>
/// Searches for the occurrences of a phrase, using lexical analysis if available.
/// </summary>
public sealed class MorphologicalMatcher
{
	/// <summary>
	/// Text to search in, prepared once so it can be matched against many matchers.
	/// </summary>
	public sealed class Phrase
	{
		/// <summary>
		/// Null unless an analyser was given; the root-based path of IsMatch and GetMatches
		/// dereferences it, so a phrase must be built with an analyser whenever the matcher has
		/// one.
		/// </summary>
		internal readonly List<RootInfo>? PhraseMorphology;

		internal readonly string SurfaceForm;

		public Phrase(string phrase, LexicalAnalyser? analyser)
		{
			SurfaceForm = phrase;

			if (analyser != null)
			{
				// Wildcards are not allowed here: a literal * in the phrase gets no wildcard root.
				PhraseMorphology = GetRoots(phrase, analyser, false);
			}
		}
	}

	/// <summary>
	/// The root lexemes of one word and the character range of that word in the analysed text.
	/// </summary>
	internal sealed class RootInfo
	{
		public RootInfo(IEnumerable<Lexeme> lexemes, StringRange rootRange)
		{
			Lexemes = lexemes.ToArray();
			RootRange = rootRange;
		}

		public readonly Lexeme[] Lexemes;
		public readonly StringRange RootRange;

		/// <summary>
		/// Wildcard roots exist only as a single WildcardLexeme, so checking the first lexeme's
		/// form is enough.
		/// </summary>
		public bool MatchOne => Lexemes.Length > 0 && Lexemes[0].LexicalForm == "*";
		public bool MatchMany => Lexemes.Length > 0 && Lexemes[0].LexicalForm == "**";

		/// <summary>
		/// Equality compares only the lexeme sequences, using each lexeme's own equality; RootRange
		/// plays no part.
		/// </summary>
		public override bool Equals(object? obj)
		{
			var ri = (RootInfo)obj!;
			return Lexemes.SequenceEqual(ri.Lexemes);
		}

		public override string ToString()
		{
			return String.Join(" ", Lexemes.Select(l => l.LexicalForm));
		}
	}

	/// <summary>
	/// Stands for a * or ** search word in the root sequence; only Id, Type and LexicalForm can be
	/// read, and every other member throws NotSupportedException.
	/// </summary>
	private sealed class WildcardLexeme : Lexeme
	{
		public WildcardLexeme(string form)
		{
			LexicalForm = form;
		}

		public string Id => LexicalForm;
		public LexemeType Type => LexemeType.Stem;
		public string LexicalForm { get; private set; }
		public string DisplayString => throw new NotSupportedException();
		public string CitationForm => throw new NotSupportedException();
		public int HomographNumber => throw new NotSupportedException();
		public IEnumerable<LexiconSense> Senses => throw new NotSupportedException();
		public LexiconSense AddSense()
		{
			throw new NotSupportedException();
		}

		public void RemoveSense(LexiconSense sense)
		{
			throw new NotSupportedException();
		}

		public IEnumerable<LexicalRelation> LexicalRelations => throw new NotSupportedException();
		public IEnumerable<string> AlternateForms => throw new NotSupportedException();
	}

	/// <summary>
	/// Set only on the root-based path; its nullness is what IsMatch, GetMatches and IsDirty test
	/// to choose a path.
	/// </summary>
	readonly LexicalAnalyser analyser;
	readonly ScrText scrText;
	/// <summary>
	/// Set only on the regex path, and filled from settings even when morphological searching is
	/// off, so IsDirty can compare them.
	/// </summary>
	readonly List<string> suffixes;
	readonly List<string> prefixes;
	readonly string searchString;

	/// <summary>
	/// The analyses of the search string at build time, kept so IsDirty can detect that the
	/// analyser's results changed.
	/// </summary>
	readonly List<Paratext.LexicalContracts.WordAnalysis> segments;
	readonly Regex regex;

	readonly List<RootInfo> searchStringMorphology;

	readonly bool doMorphologicalMatching;

	public MorphologicalMatcher(string searchString, ScrText scrText, LexicalAnalyser analyser, bool doMorphologicalSearching)
	{
		this.scrText = scrText;
		this.searchString = searchString;
		doMorphologicalMatching = doMorphologicalSearching;

		// A search word such as "walk*" sends the search to the regex path even when an analyser
		// is available, since roots cannot express partial-word wildcards.
		if (analyser != null && !HasAttachedWildcards(searchString) && doMorphologicalSearching)
		{
			this.analyser = analyser;

			this.segments = analyser.GetWordAnalyses(searchString).ToList();

			searchStringMorphology = GetRoots(searchString, analyser, true);
		}
		else
		{
			suffixes = scrText.Settings.WordSuffixesList;
			prefixes = scrText.Settings.WordPrefixesList;
			// With morphological searching off, empty affix lists are passed, so words match only
			// literally apart from case.
			regex = CreateRegex(searchString, scrText, doMorphologicalSearching ? prefixes : new List<string>(), doMorphologicalSearching ? suffixes : new List<string>());
		}
	}

	public bool IsDirty(LexicalAnalyser? newAnalyser, bool newDoMorphMatching)
	{
		// A different analyser instance or setting always means a rebuild; otherwise what is
		// checked depends on the path the constructor took.
		if (!ReferenceEquals(analyser, newAnalyser) || doMorphologicalMatching != newDoMorphMatching)
			return true;

		if (analyser != null)
		{
			return !analyser.GetWordAnalyses(this.searchString).SequenceEqual(segments);
		}
		return !suffixes.SequenceEqual(scrText.Settings.WordSuffixesList) || !prefixes.SequenceEqual(scrText.Settings.WordPrefixesList);
	}

	public bool IsMatch(Phrase phrase)
	{
		if (analyser != null && searchStringMorphology != null)
		{
			// A match exists when a search can start at root 0 and finds a valid start index.
			return FindSearchStringRoot(phrase.PhraseMorphology!, searchStringMorphology, 0).StartIndex != -1;
		}

		try
		{
			return regex.IsMatch(phrase.SurfaceForm);
		}
		catch (RegexMatchTimeoutException)
		{
			// A regex that runs past its one-second limit is logged and treated as no match rather
			// than thrown to the caller.
			Trace.TraceWarning("Regular expression timeout.\nSearch Text: {0}\nRegex expr: {1}", phrase.SurfaceForm, regex);
			return false;
		}
	}

	/// <summary>
	/// Replaces matches left to right, calling the evaluator with the text so far, the matched text
	/// from the original phrase and the match's position in the text so far. Example: in "a bb a"
	/// with matches at 0 and 5 and replacement "xyz", the first step gives "xyz bb a" and an offset
	/// of 2, so the second match is replaced at 7.
	/// </summary>
	public string ReplaceMatch(Phrase phrase, Func<string, string, int, string> evaluator)
	{
		string strippedForm = phrase.SurfaceForm;
		int lengthOffset = 0;
		// Sorting is needed because the root-based path of GetMatches yields matches last first.
		foreach (var match in GetMatches(phrase).OrderBy(r => r.Index))
		{
			string strippedMatch = match.Substring(phrase.SurfaceForm);
			string matchReplacement = evaluator(strippedForm, strippedMatch, match.Index + lengthOffset);
			strippedForm = strippedForm.Substring(0, match.Index + lengthOffset) + matchReplacement +
				strippedForm.Substring(match.End + lengthOffset);
			// Tracks how far later match positions have moved because of earlier replacements.
			lengthOffset += matchReplacement.Length - strippedMatch.Length;
		}
		return strippedForm;
	}

	public IEnumerable<StringRange> GetMatches(Phrase phrase)
	{
		var phraseSurface = phrase.SurfaceForm;
		if (this.analyser != null && this.searchStringMorphology != null)
		{
			List<RootInfo> phraseRoots = phrase.PhraseMorphology!;
			var foundMatchesInPhrase = new List<PhraseMatchRange>();
			// Each search resumes one root after the previous match, so found matches never
			// overlap.
			int index = 0;
			for (; ; )
			{
				PhraseMatchRange match = FindSearchStringRoot(phraseRoots, searchStringMorphology, index);
				// A start past the last root can produce an end before the start, which IsValid
				// rejects and so ends the loop.
				if (!match.IsValid)
					break;

				foundMatchesInPhrase.Add(match);
				index = match.EndIndex + 1;
			}

			if (foundMatchesInPhrase.Count == 0)
				yield break;

			// Root index ranges become character ranges running from the first root's start to the
			// last root's end; the list is walked backwards, so later matches come first.
			for (int i = foundMatchesInPhrase.Count - 1; i >= 0; i--)
			{
				PhraseMatchRange match = foundMatchesInPhrase[i];
				var matchStrStart = phraseRoots[match.StartIndex].RootRange.Index;
				var matchStrEnd = phraseRoots[match.EndIndex].RootRange.End;
				yield return new StringRange(matchStrStart, matchStrEnd - matchStrStart);
			}
			yield break;
		}
		// Matches are gathered into a list first because C# forbids yield return inside a try
		// block that has a catch clause; matches found before a timeout are still returned.
		var matches = new List<StringRange>();
		try
		{
			foreach (var match in regex.Matches(phraseSurface))
				matches.Add(new StringRange(((Match)match).Index, ((Match)match).Length));
		}
		catch (RegexMatchTimeoutException)
		{
			Trace.TraceWarning("Regular expression timeout.\nSearch Text: {0}\nRegex expr: {1}", phraseSurface, regex);
		}
		foreach (var match in matches)
			yield return match;

	}

	#region Private methods

	static Regex CreateRegex(string searchString, ScrText scrText, List<string> prefixes, List<string> suffixes)
	{
		CharacterCategorizer cc = scrText.CharacterCategorizer;
		var sb = new StringBuilder();
		// When the first character is a word by itself, such as in scripts without spaces, no word
		// splitting is done; each * becomes zero or more word patterns. This regex has no timeout.
		if (searchString.Length > 0 && CharacterCategorizer.IsSingleCharacterWord(searchString[0]))
		{
			sb.Append(Regex.Escape(searchString).Replace(@"\*", $"({cc.WordRegex})*"));
			return new Regex(sb.ToString(), RegexOptions.Compiled);
		}

		// The lookbehind here and the lookahead at the end make a match start and end on word
		// boundaries.
		sb.AppendFormat("(?<!{0})", SimpleWordFormingCharRegex(cc));
		string[] words = cc.SplitWords(searchString, true).ToArray();
		for (int i = 0; i < words.Length; i++)
		{
			words[i] = cc.ToLower(words[i]);
			if (words[i] == "*")
			{
				// A standalone * matches one optional word, plus a following break unless it is
				// the last search word.
				sb.AppendFormat("({0}({1}))?", SimpleWordRegex(cc), i < words.Length - 1 ? cc.WordBreakRegex : "");
			}
			else if (words[i] == "**")
			{
				// A ** matches any number of words, each followed by a break.
				sb.AppendFormat("(({0})({1}))*", SimpleWordRegex(cc), cc.WordBreakRegex);
			}
			else
			{
				string wordPattern;
				// Slash pairs are only recognized when '/' is not a word-forming character and
				// occurs exactly once, neither first nor last; "a/b" then matches "a b" or "b a".
				int index = cc.IsWordFormingCharacter('/') ? -1 : words[i].IndexOf('/');
				if (index > 0 && index < words[i].Length - 1 && index == words[i].LastIndexOf('/'))
				{
					// we have two words separated by a slash and we want to match both ways around
					string firstWord = WordPatternRegex(words[i].Substring(0, index), prefixes, suffixes, cc);
					string secondWord = WordPatternRegex(words[i].Substring(index + 1), prefixes, suffixes, cc);

					// match both orders
					wordPattern = $"(({firstWord}{cc.WordBreakRegex}{secondWord})|({secondWord}{cc.WordBreakRegex}{firstWord}))";
				}
				else
				{
					wordPattern = WordPatternRegex(words[i], prefixes, suffixes, cc);
				}

				// Each non-final word and its break form an atomic group, so the engine never
				// backtracks into a word already matched.
				if (i < words.Length - 1)
					sb.AppendFormat("(?>{0}{1})", wordPattern, cc.WordBreakRegex);
				else
					sb.Append(wordPattern);
			}
		}

		sb.AppendFormat("(?!{0})", SimpleWordFormingCharRegex(cc));

		return new Regex(sb.ToString(), RegexOptions.None, TimeSpan.FromSeconds(1));
	}

	/// <summary>
	/// Builds the pattern for one search word: a leading or trailing * adds optional word
	/// characters there, and a * inside the word, e.g. "wa*k", puts optional word characters
	/// between "wa" and "k". Words with a wildcard get no affix expansion; all others go to
	/// CreateWordRegex.
	/// </summary>
	static string WordPatternRegex(string pattern, IEnumerable<string> prefixList, IEnumerable<string> suffixList, CharacterCategorizer cc)
	{
		string preMatch = "";
		string stemRegex = "";
		string midMatch = "";
		string endMatch = "";
		string postMatch = "";
		if (pattern.StartsWith("*", StringComparison.Ordinal))
		{
			pattern = pattern.Substring(1);
			preMatch = "(" + SimpleWordRegex(cc) + ")?";
		}
		if (pattern.EndsWith("*", StringComparison.Ordinal))
		{
			pattern = pattern.Substring(0, pattern.Length - 1);
			postMatch = "(" + SimpleWordRegex(cc) + ")?";
		}
		int wildcardInd = pattern.IndexOf('*');
		if (wildcardInd > 0)
		{
			midMatch = "(" + SimpleWordRegex(cc) + ")?";
			stemRegex = cc.CreateCaseInsensitiveRegex(pattern.Substring(0, wildcardInd));
			endMatch = cc.CreateCaseInsensitiveRegex(pattern.Substring(wildcardInd + 1));
		}
		else if ((preMatch + postMatch) != "")
		{
			stemRegex = cc.CreateCaseInsensitiveRegex(pattern);
		}

		if (stemRegex != "")
		{
			return preMatch + stemRegex + midMatch + endMatch + postMatch;
		}
		return CreateWordRegex(pattern, prefixList, suffixList, cc);
	}

	/// <summary>
	/// Builds the pattern for a plain word as prefix pattern, stem and suffix pattern, where the
	/// stem is the word less the longest affix each list finds on it. An affix equal to the whole
	/// word does not count.
	/// </summary>
	static string CreateWordRegex(string word, IEnumerable<string> prefixList, IEnumerable<string> suffixList, CharacterCategorizer cc)
	{
		string prefix = CreateAffixRegEx(prefixList, word, true, cc, (w, p) => w.StartsWith(p, StringComparison.Ordinal) && !w.Equals(p, StringComparison.Ordinal), out string longestPrefix);
		string suffixRegEx = CreateAffixRegEx(suffixList.Where(suffix => !suffix.Contains('&')), word, false, cc, (w, s) => w.EndsWith(s, StringComparison.Ordinal) && !w.Equals(s, StringComparison.Ordinal), out string longestSuffix);
		// If those affixes would cover the whole word, e.g. "un" and "to" on "unto", affixes are
		// dropped and the word is matched as written.
		if (longestPrefix.Length + longestSuffix.Length >= word.Length)
		{
			suffixRegEx = prefix = longestSuffix = longestPrefix = "";
		}

		string stemRegex = word.Substring(longestPrefix.Length, word.Length - longestSuffix.Length - longestPrefix.Length);
		var sb = new StringBuilder();
		sb.Append('(');
		sb.Append(prefix);
		sb.Append(cc.CreateCaseInsensitiveRegex(stemRegex));
		sb.Append(suffixRegEx);
		sb.Append(')');

		// Suffixes containing '&' are compound: each '&' is replaced by the whole base pattern and
		// appended after the base, giving the alternatives "base" or "base suffix". The rest of
		// such a suffix is inserted without escaping, so it is read as regex syntax.
		var compoundSuffixes = suffixList.Where(suffix => suffix.Contains('&')).ToList();
		if (compoundSuffixes.Count > 0)
		{
			string prevRegEx = sb.ToString();
			sb.Clear();
			sb.Append('(');
			sb.Append(prevRegEx);
			foreach (string suffix in compoundSuffixes)
			{
				sb.Append("|(");
				sb.Append(prevRegEx);
				sb.Append(suffix.Replace("&", prevRegEx));
				sb.Append(')');
			}
			sb.Append(')');
		}

		return sb.ToString();
	}

	/// <summary>
	/// Each list entry is one affix or a slash-separated set of interchangeable affixes. Single
	/// affixes are always kept; a set is kept only when one of its members is on the word, and the
	/// longest such member across all sets is reported through longestAffixMatch.
	/// </summary>
	static string CreateAffixRegEx(IEnumerable<string> affixSetList, string word, bool isPrefixMatch, CharacterCategorizer cc, Func<string, string, bool> affixMatches, out string longestAffixMatch)
	{
		var sets = new List<string[]>();
		longestAffixMatch = "";
		foreach (string[] parts in affixSetList.Select(affixSetStr => affixSetStr.Split('/')))
		{
			switch (parts.Length)
			{
				case 1:
					if (parts[0].Length > 0)
						sets.Add(parts);
					break;
				default:
					foreach (string affix in parts.Where(affixPart => affixMatches(word, affixPart)))
					{
						if (!sets.Contains(parts))
							sets.Add(parts);
						if (affix.Length > longestAffixMatch.Length)
							longestAffixMatch = affix;
					}
					break;
			}
		}

		if (sets.Count == 0)
			return "";

		bool addOr = false;
		bool hasOptionalSets = sets.Any(set => set.Length > 1);
		var sb = new StringBuilder();
		sb.Append('(');
		foreach (string[] set in sets)
		{
			// Each option replaces the set's matching part of the longest affix. Example: prefix
			// sets "a/e" and "ab/cd" on "abxyz" give a longest affix "ab" and the alternatives
			// (ab|eb) and (ab|cd), so the stem is "xyz".
			if (set.Length > 1)
			{
				// get longest affix from this set that matches the word
				string longestAffixInSet = "";
				foreach (string affix in set.Where(affixPart => affixMatches(word, affixPart)))
				{
					if (affix.Length > longestAffixInSet.Length)
						longestAffixInSet = affix;
				}

				if (addOr)
					sb.Append('|');
				sb.Append('(');
				bool needsOr = false;
				foreach (string option in set)
				{
					if (needsOr)
						sb.Append('|');
					string optionStr = isPrefixMatch ? option + longestAffixMatch.Substring(longestAffixInSet.Length) : longestAffixMatch.Substring(0, longestAffixMatch.Length - longestAffixInSet.Length) + option;
					sb.Append(cc.CreateCaseInsensitiveRegex(optionStr));
					needsOr = true;
				}
				sb.Append(')');
				addOr = true;
			}
			else
			{
				if (addOr)
					sb.Append('|');
				// A single affix sits beside the stripped longest affix. When a set was kept, one
				// alternative must match because the stem lacks that affix; with no sets the whole
				// group is made optional.
				string optionalSet = hasOptionalSets ? "(" + cc.CreateCaseInsensitiveRegex(set[0]) + ")?" : cc.CreateCaseInsensitiveRegex(set[0]);
				string affixMatch = cc.CreateCaseInsensitiveRegex(longestAffixMatch);
				sb.Append(isPrefixMatch ? optionalSet + affixMatch : affixMatch + optionalSet);
				addOr = true;
			}
		}
		sb.Append(')');
		if (!hasOptionalSets)
			sb.Append('?');

		return sb.ToString();
	}

	private static string SimpleWordRegex(CharacterCategorizer cc)
	{
		return SimpleWordFormingCharRegex(cc) + "+";
	}

	private static string SimpleWordFormingCharRegex(CharacterCategorizer cc)
	{
		if (String.IsNullOrEmpty(cc.WordMedialRegex))
			return @"[\p{L}\p{Mn}\p{Mc}\p{Lm}]";
		return @"([\p{L}\p{Mn}\p{Mc}\p{Lm}]|" + cc.WordMedialRegex + ")";
	}

	/// <summary>
	/// Reduces text to one RootInfo per analysed word, keeping only root, stem and homograph group
	/// lexemes. Analyses of one word must arrive one after another, since each is compared only
	/// with the current best for that word.
	/// </summary>
	private static List<RootInfo> GetRoots(string text, LexicalAnalyser analyser, bool allowWildcards)
	{
		var morphology = new List<RootInfo>();
		// Guessed analyses are dropped. The analyser gives each word whole as a homograph group
		// lexeme, which stands as the root of a word with no confident analysis.
		List<LexemeCluster> lexemeClusters = analyser.AnalyseText(text, false).Where(lc => !lc.IsGuess).ToList();
		if (lexemeClusters.Count == 0)
			return morphology;

		LexemeCluster? rootCluster = null;
		foreach (LexemeCluster lexemeCluster in lexemeClusters)
		{
			if (rootCluster == null)
			{
				rootCluster = lexemeCluster;
			}
			else
			{
				bool isDiffWord = !rootCluster.TextRange.Equals(lexemeCluster.TextRange);
				if (isDiffWord)
				{
					morphology.Add(new RootInfo(rootCluster.Morphology.Where(lex => lex.Type == LexemeType.Root || lex.Type == LexemeType.Stem || lex.Type == LexemeType.HomographGroup), rootCluster.TextRange));
				}
				// Among analyses of the same word, the one with strictly more lexemes wins; on a
				// tie the first is kept.
				if (isDiffWord || lexemeCluster.Morphology.Count() > rootCluster.Morphology.Count())
				{
					rootCluster = lexemeCluster;
				}
			}
		}

		morphology.Add(new RootInfo(rootCluster!.Morphology.Where(lex => lex.Type == LexemeType.Root || lex.Type == LexemeType.Stem || lex.Type == LexemeType.HomographGroup), rootCluster.TextRange));
		if (allowWildcards)
		{
			string[] words = text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			/* Add wildcard roots to the morphology result as needed */
			for (int i = 0; i < words.Length; i++)
			{
				if (words[i][0] == '*')
				{
					// The insert position is the wildcard's index among space-separated words,
					// capped at the list length. Example: "love * neighbor" gives roots love and
					// neighbor, and the * lands between them.
					morphology.Insert(Math.Min(i, morphology.Count), new RootInfo(new[] { new WildcardLexeme(words[i]) }, default(StringRange)));
				}
			}
		}

		return morphology;
	}

	/// <summary>
	/// Looks for the first start at or after phraseRootStartIndex where the search roots match, and
	/// returns the inclusive root range, or -1 and -1 when there is none. Example: search love, *,
	/// neighbor against love, your, neighbor matches love at 0, finds neighbor at 2 within distance
	/// 1, and returns 0-2.
	/// </summary>
	static PhraseMatchRange FindSearchStringRoot(IList<RootInfo> phraseSeq, IList<RootInfo> searchStringSeq, int phraseRootStartIndex)
	{
		if (searchStringSeq.Count == 0)
			return new PhraseMatchRange(-1, -1);

		if (searchStringSeq[0].MatchMany || searchStringSeq.Last().MatchMany)
		{
			throw new InvalidOperationException("Matching multiple words at the start or end of the search string is not allowed");
		}

		// Wildcard roots may match nothing, so only concrete roots set how close to the end a
		// match may start.
		int minRequiredLength = searchStringSeq.Count(ri => !ri.MatchOne && !ri.MatchMany);
		for (int phraseIndex = phraseRootStartIndex; phraseIndex <= phraseSeq.Count - minRequiredLength; phraseIndex++)
		{
			bool matchFound = true;
			int p = phraseIndex;
			int s = 0;
			while (s < searchStringSeq.Count && matchFound)
			{
				if (p >= phraseSeq.Count)
				{
					// When the phrase runs out, the match holds only if every search root left is
					// an optional *.
					matchFound = searchStringSeq.Skip(s).All(ren => ren.MatchOne);
					break;
				}

				int maxMatchDistance = GetMaxMatchDistance(searchStringSeq, s, out int nextMatchIndex);

				if (maxMatchDistance > 0)
				{
					if (nextMatchIndex == -1)
					{
						// Only trailing * wildcards reach here, since a trailing ** has already
						// thrown; they take up to their count of remaining roots.
						p = Math.Min(phraseSeq.Count, p + maxMatchDistance);
						break;
					}

					int nextP = FindNextMatch(phraseSeq, p, searchStringSeq[nextMatchIndex], maxMatchDistance);
					if (nextP == -1)
					{
						matchFound = false;
					}
					p = nextP;
					// s moves to the concrete root, not past it, so the next pass compares it at p
					// through RootsMatch.
					s = nextMatchIndex;
				}
				else
				{
					if (!RootsMatch(phraseSeq[p], searchStringSeq[s]))
						matchFound = false;
					p++;
					s++;
				}
			}
			if (matchFound)
				return new PhraseMatchRange(phraseIndex, p - 1);
		}
		return new PhraseMatchRange(-1, -1);
	}

	/// <summary>
	/// Only the first occurrence of the root is considered; if it lies beyond the allowed distance,
	/// the match fails even when a nearer one is not possible.
	/// </summary>
	private static int FindNextMatch(IList<RootInfo> phraseSeq, int startIndex, RootInfo desiredRoot, int maxMatchDistance)
	{
		int nextMatchIndex = -1;
		for (int phraseIndex = startIndex; phraseIndex < phraseSeq.Count; phraseIndex++)
		{
			if (RootsMatch(phraseSeq[phraseIndex], desiredRoot))
			{
				nextMatchIndex = phraseIndex;
				break;
			}
		}

		if (nextMatchIndex == -1 || nextMatchIndex > startIndex + maxMatchDistance)
			return -1;

		return nextMatchIndex;
	}

	/// <summary>
	/// Adds up the wildcards starting at currentIndex, 1 for each * and 1000 for each **, and
	/// reports the index of the next concrete root, or -1 if none follows.
	/// </summary>
	private static int GetMaxMatchDistance(IList<RootInfo> searchStringSeq, int currentIndex, out int nextMatchIndex)
	{
		nextMatchIndex = -1;
		int maxMatchDistance = 0;

		for (int sSeq = currentIndex; sSeq < searchStringSeq.Count; sSeq++)
		{
			if (searchStringSeq[sSeq].MatchMany)
			{
				maxMatchDistance += 1000;
			}
			else if (searchStringSeq[sSeq].MatchOne)
			{
				maxMatchDistance += 1;
			}
			else
			{
				nextMatchIndex = sSeq;
				break;
			}
		}
		return maxMatchDistance;
	}

	private static bool RootsMatch(RootInfo ri1, RootInfo ri2)
	{
		if (ri1.Lexemes.Length != ri2.Lexemes.Length)
			return false;

		// Roots match when their lexeme forms agree pairwise, ignoring case by ordinal comparison.
		return !ri1.Lexemes.Where((lex, ind) => !(string.Equals(ri2.Lexemes[ind].LexicalForm, lex.LexicalForm, StringComparison.OrdinalIgnoreCase))).Any();
	}

	private static bool HasAttachedWildcards(string searchString)
	{
		// True for a token such as "walk*" or "*ing", but not for a standalone "*" or "**".
		return searchString.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Any(w => w != "*" && w != "**" && w.Contains("*"));
	}

	/// <summary>
	/// Inclusive start and end indexes into a root list, with -1 meaning not found.
	/// </summary>
	struct PhraseMatchRange
	{
		public PhraseMatchRange(int startIndex, int endIndex)
		{
			StartIndex = startIndex;
			EndIndex = endIndex;
		}

		public readonly int StartIndex;
		public readonly int EndIndex;
		public bool IsValid => StartIndex != -1 && EndIndex >= StartIndex;

		public override string ToString()
		{
			return $"{StartIndex}-{EndIndex}";
		}
	}

	#endregion

}
