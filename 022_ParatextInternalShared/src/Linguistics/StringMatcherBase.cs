/*
 * Matches a subclass's search strings against a phrase and can rewrite the matched spans. Each
 * non-empty search string gets a morphological matcher, kept in one static cache that all
 * instances and threads share under a lock. Matching wraps the phrase once and asks each matcher
 * in turn. Replacement collects the matches, drops overlapping ones and applies the replacements
 * from the end of the phrase backwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Paratext.Data;
using PtxUtils;

namespace Paratext.Data.Linguistics
{
	public abstract class StringMatcherBase
	{
		/// <summary>
		/// Keyed only by search string; the project and analyser are checked through IsDirty, not
		/// the key.
		/// </summary>
		private static readonly Dictionary<string, MorphologicalMatcher> searchStringMatcherCache = new Dictionary<string, MorphologicalMatcher>();

		protected abstract List<string> SearchStringsInternal { get; }
		public IEnumerable<string> SearchStrings => SearchStringsInternal;

		public virtual void ClearCaches()
		{
			lock(searchStringMatcherCache)
			{
				searchStringMatcherCache.Clear();
			}
		}

		/// <summary>
		/// Search strings of length zero are ignored; the first matcher that reports a match ends
		/// the search.
		/// </summary>
		public bool IsMatch(string phraseStr, LexicalAnalyser analyser, ScrText scrText, bool doMorphologicalMatching)
		{
			if(string.IsNullOrEmpty(phraseStr))
				return false;
			MorphologicalMatcher.Phrase phrase = new MorphologicalMatcher.Phrase(phraseStr, analyser);
			return SearchStrings.Where(s=>s.Length>0).Any(s=> GetMatcher(s, scrText, analyser, doMorphologicalMatching).IsMatch(phrase));
		}

		/// <summary>
		/// Lazy: no matcher is built or looked up until the caller enumerates.
		/// </summary>
		public IEnumerable<StringRange> GetAllMatches(string phraseStr, LexicalAnalyser analyser, ScrText scrText, bool doMorphologicalMatching)
		{
			if(string.IsNullOrEmpty(phraseStr))
				yield break;

			MorphologicalMatcher.Phrase phrase = new MorphologicalMatcher.Phrase(phraseStr, analyser);

			foreach (StringRange range in
				SearchStrings.Where(s => s.Length > 0).SelectMany(
					s => GetMatcher(s, scrText, analyser, doMorphologicalMatching).GetMatches(phrase)))
			{
				yield return range;
			};
		}
		
		/// <summary>
		/// Records the matched text and its start in the original phrase; the end is the offset
		/// plus the text's length.
		/// </summary>
		private class PendingReplacement
		{
			public readonly string OriginalText;
			public readonly int Offset;
			public PendingReplacement(string text, int offset)
			{
				this.OriginalText = text;
				this.Offset = offset;
			}
		}
		

		/// <summary>
		/// Returns an empty string for a null or empty phrase. The evaluator receives the partly
		/// rewritten string, the matched text and its offset, and returns the replacement.
		/// </summary>
		public string ReplaceAllMatches(string phraseStr, LexicalAnalyser analyser, ScrText scrText, bool doMorphologicalMatching, Func<string,string,int,string> evaluator, bool sortForwards = false)
		{
			if(string.IsNullOrEmpty(phraseStr))
				return "";

			// The following replacement code doesn't require the ranges to be sorted since it works backwards finding overlaps.
			List<PendingReplacement> pending = new List<PendingReplacement>();
			foreach (StringRange range in GetAllMatches(phraseStr, analyser, scrText, doMorphologicalMatching))
			{
				// A match starting inside an already kept match, or exactly at its end, is
				// dropped; whichever comes first wins.
				if(!pending.Any(m=>(range.Index >= m.Offset && range.Index <= m.Offset + m.OriginalText.Length)))
					pending.Add(new PendingReplacement(phraseStr.Substring(range.Index, range.Length), range.Index));
			}

			if(sortForwards)
				pending.Sort((m1, m2) => (m2.Offset + m2.OriginalText.Length) - (m1.Offset + m1.OriginalText.Length));
			else
				pending.Sort((m1, m2) => (m1.Offset + m1.OriginalText.Length) - (m2.Offset + m2.OriginalText.Length));
			
			string replaced = phraseStr;
			
			int maxOffset = phraseStr.Length + 1;
			// Walking from the last entry, each replacement is applied only if it ends before the
			// start of the one handled just before. Example: a 10-character phrase with matches at
			// 0 (length 2) and 5 (length 2) is sorted by end (2, 7); offset 5 is replaced first (7
			// < 11), then offset 0 (2 < 5), so earlier offsets stay valid.
			for(int i = pending.Count - 1; i >= 0; i--)
			{
				if(pending[i].Offset + pending[i].OriginalText.Length < maxOffset)
					replaced = replaced.Substring(0, pending[i].Offset) + evaluator(replaced, pending[i].OriginalText, pending[i].Offset) + replaced.Substring(pending[i].Offset + pending[i].OriginalText.Length);
				maxOffset = pending[i].Offset;
			}
			return replaced;
		}

		/// <summary>
		/// A matcher is rebuilt when absent or when it reports itself dirty for this analyser and
		/// matching mode, replacing the cached entry.
		/// </summary>
		protected MorphologicalMatcher GetMatcher(string searchString, ScrText scrText, LexicalAnalyser analyser, bool doMorphologicalMatching)
		{
			MorphologicalMatcher ret;
			lock(searchStringMatcherCache)
			{
				searchStringMatcherCache.TryGetValue(searchString, out ret);
				if(ret == null || ret.IsDirty(analyser, doMorphologicalMatching))
				{
					searchStringMatcherCache[searchString] = ret = new MorphologicalMatcher(searchString, scrText, analyser, doMorphologicalMatching);
				}
			}

			return ret;
		}
	}
}
