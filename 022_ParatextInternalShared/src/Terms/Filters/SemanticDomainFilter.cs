/*
 * Keeps only terms in at least one of a fixed set of semantic domains, and accepts every
 * occurrence of a kept term. Domain names are trimmed when the filter is built, and Accept splits
 * a term's domain strings on commas and trims them, so both sides compare in the same form.
 * Initialize reads whether the terms list records domains or categories at all. Equals and Clone
 * treat the filter as its set of names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NetLoc;
using Paratext.Data;
using Paratext.Data.Filters;
using Paratext.Data.Terms;
using SIL.Scripture;

// ReSharper disable once CheckNamespace
namespace Paratext.Data.Terms.Filters;

/// <summary>Filters to show only a set of semantic domains.</summary>
public class SemanticDomainFilter : BiblicalTermsFilter
{
    private readonly HashSet<string> domains;
    private          bool            hasDomains;
        
    public SemanticDomainFilter(
        params string[] domains
    ) : this(domains as IEnumerable<string>)
    {
    }

    public SemanticDomainFilter(
        IEnumerable<string> domains
    )
    {
        // Trimming before the set is built merges names such as " Birds" and "Birds" into one
        // entry.
        this.domains = new HashSet<string>(domains.Select(d => d.Trim()));
        if (this.domains.Count == 0)
        {
            throw new ArgumentException("Empty domains list should not create a filter");
        }
    }

    public override void Initialize(
        ScrText newScrText,
        BiblicalTermTextProvider newTextProvider,
        IRenderingCountsProvider countProvider,
        BiblicalTerms btList
    ) => hasDomains = btList.ContainsDomainsOrCategories;

    public IEnumerable<string> Domains => domains;  

    public override FilterComponent<Term> Clone() => new SemanticDomainFilter(domains);

    protected override bool Equals(
        FilterComponent<Term> other
    ) => other is SemanticDomainFilter otherFilter
      && domains.Count == otherFilter.domains.Count
      && domains.All(cat => otherFilter.domains.Contains(cat));

    /// <summary>
    /// For example, a term with the domain string "Animals, Birds" yields "Animals" and "Birds", so
    /// a filter on {"Birds"} accepts it; the match is case-sensitive.
    /// </summary>
    public override bool Accept(Term term) => 
        // If no domains are recorded in the project, accept all terms.
        !hasDomains || 
        // Each term can have multiple domains; each domain is comma-separated.
        term.SemanticDomains
            .SelectMany(x => x.Split(',').Select(d => d.Trim()))
            .Any(domain => domains.Contains(domain));

    public override int Priority => 30;

    public override string Description
    {
        get
        {
            string selected = string.Join(", ",
                domains.Select(selDom => 
                    TermLocalizations.Localizations.GetDomainLocalization(selDom)));
            return string.Format(Localizer.Str("Semantic Domains: {0}"), selected);
        }
    }

    public override OccurrenceAcceptanceState AcceptOccurrenceReference(VerseRef occurrenceRef) => 
        OccurrenceAcceptanceState.Accepted;
        
    public override bool AcceptOccurrenceState(bool found, bool denied) => true;
}
