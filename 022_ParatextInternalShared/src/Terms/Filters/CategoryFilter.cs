/*
 * Keeps only biblical terms that carry at least one of a fixed set of category ids, and accepts
 * every occurrence of a kept term. The set is fixed when the filter is built. Initialize reads
 * from the terms list whether it records any domains or categories at all, and when it does not,
 * every term passes. Clone and Equals treat the filter as its set of ids, so the order of ids and
 * any duplicates in the input make no difference.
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
namespace Paratext.Data.Terms.Filters
{
/// <summary>Filters to show only a set of categories (UN, Key Terms, etc)</summary>
public class CategoryFilter : BiblicalTermsFilter
{
    private readonly HashSet<string> categories;
    private          bool            hasCategories;
        
    public CategoryFilter(
        params string[] categories
    ) : this(categories as IEnumerable<string>)
    {
    }

    public CategoryFilter(
        IEnumerable<string> categories
    )
    {
        this.categories = new HashSet<string>(categories);
        // Duplicates merge into one entry first, so an input such as ("UN", "UN") gives a count of
        // one and passes; only an input with no ids at all throws.
        if (this.categories.Count == 0)
        {
            throw new ArgumentException("Empty category list should not create a filter");
        }
    }

    public override void Initialize(
        ScrText newScrText,
        BiblicalTermTextProvider newTextProvider,
        IRenderingCountsProvider countProvider,
        BiblicalTerms btList
    ) => hasCategories = btList.ContainsDomainsOrCategories;

    public IEnumerable<string> Categories => categories;  

    public override FilterComponent<Term> Clone() => new CategoryFilter(categories);

    protected override bool Equals(
        FilterComponent<Term> other
    ) => other is CategoryFilter otherFilter
      && categories.Count == otherFilter.categories.Count
      && categories.All(cat => otherFilter.categories.Contains(cat));

    /// <summary>
    /// Until Initialize has run, hasCategories is false and every term is accepted.
    /// </summary>
    public override bool Accept(Term term) => 
        !hasCategories || term.CategoryIds.Any(id => categories.Contains(id));

    public override int Priority => 20;

    public override string Description
    {
        get
        {
            string selected = string.Join(", ",
                categories.Select(selCat => 
                    TermLocalizations.Localizations.GetCategoryLocalization(selCat)));
            return string.Format(Localizer.Str("Categories: {0}"), selected);
        }
    }

    public override OccurrenceAcceptanceState AcceptOccurrenceReference(VerseRef occurrenceRef) => 
        OccurrenceAcceptanceState.Accepted;
        
    public override bool AcceptOccurrenceState(bool found, bool denied) => true;
}
}
