/*
 * Keeps word-list entries that still lack an approved analysis. MorphologyApprovalFilter asks the
 * project's lexical analyser for analyses of the word, and HyphenationApprovalFilter asks a
 * hyphenation engine for an approved hyphenation. The hyphenation filter needs Initialize to store
 * the project and then LoadHyphenator to build the engine; until then it only screens out words
 * with no case forms.
 */
using System.Linq;
using Paratext.Data;
using Paratext.Data.Filters;
using Paratext.Data.Linguistics;
using Paratext.Data.Words;
using NetLoc;
using Paratext.LexicalContracts;

namespace Paratext.WordList.Filters
{
	public sealed class MorphologyApprovalFilter : OccurrencesFilter
	{
		private LexicalAnalyser lexicalAnalyser;

		public override void Initialize(ScrText scrText)
		{
			lexicalAnalyser = ParatextLexicalAnalyser.GetWhileHandlingErrors(scrText);
		}

		public override FilterComponent<WordOccurrences> Clone()
		{
			return new MorphologyApprovalFilter();
		}

		public override int Priority => 30;

		public override bool Accept(WordOccurrences item)
		{
			// With no analyser, every word passes.
			if (lexicalAnalyser != null)
			{
				var analyses = lexicalAnalyser.GetWordAnalyses(item.Word).ToList();
				// A word is accepted only when the analyser returns no analyses at all for it.
				return analyses.FirstOrDefault() == null;
			}
			return true;
		}

		public override string Description =>
			Localizer.Str("OccurrencesFilters_9", "No approved morphology");

		protected override bool Equals(FilterComponent<WordOccurrences> other)
		{
			return other as MorphologyApprovalFilter != null;
		}
	}

	public sealed class HyphenationApprovalFilter : OccurrencesFilter
	{
		private ScrText scrText;
		private Paratext.Linguistics.HyphenationEngine hyphenator;

		public override void Initialize(ScrText scrText)
		{
			this.scrText = scrText;
		}

		public override FilterComponent<WordOccurrences> Clone()
		{
			return new HyphenationApprovalFilter();
		}

		public override int Priority => 30;

		public override bool Accept(WordOccurrences item)
		{
			// Words with no case forms are always rejected, even before the hyphenator is loaded.
			if (!item.CaseForms.Any())
				return false;

			if (hyphenator != null)
			{
				string sWord = hyphenator.ApprovedHyphenation(item.Word);
				// Any approved hyphenation counts as already handled, so the word is rejected.
				if (sWord != null)
					return false;
			}

			return true;
		}

		public override string Description =>
			Localizer.Str("OccurrencesFilters_10", "No approved hyphenation");

		protected override bool Equals(FilterComponent<WordOccurrences> other)
		{
			return other as HyphenationApprovalFilter != null;
		}

		/// <summary>
		/// This method uses the project stored by Initialize, so it has to be called after
		/// Initialize.
		/// </summary>
		public void LoadHyphenator(System.Collections.Generic.List<string> words)
		{
			hyphenator = new Paratext.Linguistics.HyphenationEngine(scrText, words);
		}
	}
}
