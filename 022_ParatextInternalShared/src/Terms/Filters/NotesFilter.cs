/*
 * Keeps only terms whose rendering has non-empty notes text, read through the inherited renderings
 * field, and accepts every occurrence of a kept term.
 */
using NetLoc;
using Paratext.Data.Filters;
using Paratext.Data.Terms;
using SIL.Scripture;

// ReSharper disable once CheckNamespace
namespace Paratext.Data.Terms.Filters
{
/// <summary>Filters to show items with notes</summary>
public class NotesFilter : RenderingsFilter
{
    public override FilterComponent<Term> Clone() => new NotesFilter();

    /// <summary>
    /// No settings are compared because the filter has none, so any two instances are equal and
    /// Clone has nothing to copy.
    /// </summary>
    protected override bool Equals(
        FilterComponent<Term> other
    ) => other is NotesFilter;

    public override bool Accept(
        Term term
    ) => !string.IsNullOrEmpty(renderings.GetRendering(term.Id).Notes);

    public override int Priority => 80;

    public override string Description => Localizer.Str("Rendering description");

    public override OccurrenceAcceptanceState AcceptOccurrenceReference(
        VerseRef occurrenceRef
    ) => OccurrenceAcceptanceState.Accepted;

    public override bool AcceptOccurrenceState(
        bool found,
        bool denied
    ) => true;
}
}
