using System.Linq;
using Paratext.Data;
using Paratext.Data.Filters;
using Paratext.Data.Terms;
using SIL.Scripture;

// ReSharper disable once CheckNamespace
namespace Paratext.Data.Terms.Filters
{
/// <summary>Filters locations to only those in the project books</summary>
public class TermProjectBookFilter : BiblicalTermsFilter
{
    private BookSet projectBooks;

    public override FilterComponent<Term> Clone() => new TermProjectBookFilter();

    /// <summary>
    /// Null settings books leave projectBooks null, which rejects every term and marks every
    /// occurrence outside.
    /// </summary>
    public override void Initialize(
        ScrText newScrText,
        BiblicalTermTextProvider newTextProvider,
        IRenderingCountsProvider countProvider,
        BiblicalTerms btList
    ) => projectBooks = newScrText.Settings.BooksPresentSet;

    protected override bool Equals(
        FilterComponent<Term> other
    ) => other is TermProjectBookFilter;

    /// <summary>
    /// Accepts a term when at least one of its references falls in a book the project contains; a
    /// null term is rejected.
    /// </summary>
    public override bool Accept(
        Term term
    ) => term != null && term.VerseRefs().Any(r => projectBooks?.IsSelected(r.BookNum) ?? false);

    /// <summary>
    /// Lowest priority of these filters, and its empty description keeps it out of any shown filter
    /// summary.
    /// </summary>
    public override int Priority => 0;

    public override string Description => "";

    /// <summary>
    /// Occurrences in books the project lacks are flagged rather than dropped, letting callers show
    /// them separately.
    /// </summary>
    public override OccurrenceAcceptanceState AcceptOccurrenceReference(
        VerseRef occurrenceRef
    ) => projectBooks == null || !projectBooks.IsSelected(occurrenceRef.BookNum) ? 
        OccurrenceAcceptanceState.OutsideCreatedBooks : OccurrenceAcceptanceState.Accepted;

    /// Rendering search only lists renderings even if they aren't found.
    /// Thus we need all occurrences that are found.
    public override bool AcceptOccurrenceState(bool found, bool denied) => true;
}
}
