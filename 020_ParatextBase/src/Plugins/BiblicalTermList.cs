/*
 * Wraps a project's biblical terms list and its terms for the plugin interfaces.
 * BiblicalTermListWrapper loads the terms once, in its constructor, from a BiblicalTermsInfo.
 * Enumerating it wraps each Term in a BiblicalTermWrapper. BiblicalTermWrapper exposes the term's
 * Id as its lemma, its references as verse references, and a gloss that prefers the localized
 * text. BiblicalTermRenderings simply holds the values it is given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Paratext.Data.Terms;
using Paratext.PluginInterfaces;
using PtxUtils;

namespace Paratext.Base.Plugins
{
	internal class BiblicalTermListWrapper : IEnumerable<IBiblicalTerm>, IBiblicalTermList
	{
		private readonly BiblicalTermsInfo btInfo;

		public BiblicalTermListWrapper(BiblicalTermsInfo btInfo)
		{
			this.btInfo = btInfo ?? throw new ArgumentNullException(nameof(btInfo));
			// Load errors are handed to ErrorUtils.IgnoreErrors instead of being thrown, so
			// construction still succeeds; when loading fails, TermsList can be null, and
			// IsAvailable reports this.
			TermsList = ErrorUtils.IgnoreErrors("Could be a missing project", () => BiblicalTerms.GetBiblicalTerms(btInfo), true);
		}

		public BiblicalTerms TermsList { get; }
		public bool IsAvailable => TermsList != null;
		public string LocalizedName => btInfo.Display;

		/// <summary>
		/// Equality depends only on the wrapped BiblicalTermsInfo, not on the loaded terms.
		/// </summary>
		public bool Equals(IBiblicalTermList other) => other is BiblicalTermListWrapper wrapper && btInfo.Equals(wrapper.btInfo);

		public IEnumerator<IBiblicalTerm> GetEnumerator()
		{
			// Each enumeration creates new term wrappers; a null TermsList gives an empty sequence
			// instead of throwing.
			return TermsList?.Terms.Select(t => new BiblicalTermWrapper(t)).GetEnumerator()
				 ?? Enumerable.Empty<IBiblicalTerm>().GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	internal sealed class BiblicalTermRenderings : IBiblicalTermRenderings
	{
		public BiblicalTermRenderings(
			string termLemma,
			bool isGuess,
			IReadOnlyList<string> renderings)
		{
			TermLemma = termLemma;
			IsGuess = isGuess;
			Renderings = renderings;
		}

		public string TermLemma { get; }

		public bool IsGuess { get; }

		public IReadOnlyList<string> Renderings { get; }
	}

	internal sealed class BiblicalTermWrapper : IBiblicalTerm
	{
		public BiblicalTermWrapper(Term term)
		{
			Term = term ?? throw new ArgumentNullException(nameof(term));
		}

		public Term Term { get; }
		public string Lemma => Term.Id;

		/// <summary>
		/// A new list of wrappers is built on every access.
		/// </summary>
		public IReadOnlyList<IVerseRef> Occurrences => Term.References.Select(r => new VerseRefWrapper(r.VerseRef)).ToList();

		public string Gloss(string locale = null)
		{
			TermLocalizations termLocalizations;
			try
			{
				// A null locale falls back to the localizer's default language id, which is also
				// passed as the second argument; an ArgumentException from the lookup is rethrown
				// as a ParatextPluginException.
				termLocalizations = TermLocalizations.GetTermLocalizations(locale ?? NetLoc.Localizer.Default.LanguageId,
					NetLoc.Localizer.Default.LanguageId);
			}
			catch (ArgumentException e)
			{
				throw new ParatextPluginException(e);
			}

			var termLocalization = termLocalizations.GetTermLocalization(Term.Id);
			// A null or empty localized gloss falls back to the term's LocalGloss.
			if (!string.IsNullOrEmpty(termLocalization.Gloss))
				return termLocalization.Gloss;
			return Term.LocalGloss;
		}

		public bool Equals(IBiblicalTerm other) => other?.Convert().Id == Term.Id;

		public override string ToString() => Term.Id;
	}
}
