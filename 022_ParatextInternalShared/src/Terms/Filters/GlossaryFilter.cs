/*
 * Keeps only terms whose rendering in the current project has a non-empty glossary text, and
 * accepts every occurrence of a kept term. Initialize loads the project's term renderings, so it
 * has to run before Accept, and a clone starts without them and needs its own Initialize.
 */
using NetLoc;
using Paratext.Data;
using Paratext.Data.Filters;
using Paratext.Data.Terms;
using SIL.Scripture;

// ReSharper disable once CheckNamespace
namespace Paratext.Data.Terms.Filters
{
/// <summary>Filters items not in the Glossary</summary>
public class GlossaryFilter : BiblicalTermsFilter
{
    private TermRenderings renderings;

    public override FilterComponent<Term> Clone() => new GlossaryFilter();

    public override void Initialize(
        ScrText newScrText,
        BiblicalTermTextProvider newTextProvider,
        IRenderingCountsProvider countProvider,
        BiblicalTerms btList
    ) => renderings = TermRenderings.GetTermRenderings(newScrText);

    /// <summary>
    /// The filter holds no settings of its own, so any two instances count as equal.
    /// </summary>
    protected override bool Equals(
        FilterComponent<Term> other
    ) => other is GlossaryFilter;

    public override bool Accept(
        Term term
    ) => !string.IsNullOrEmpty(renderings.GetRendering(term.Id).Glossary);

    public override int Priority => 90;

    public override string Description => Localizer.Str("Glossary entries");

    public override OccurrenceAcceptanceState AcceptOccurrenceReference(
        VerseRef occurrenceRef
    ) => OccurrenceAcceptanceState.Accepted;

    public override bool AcceptOccurrenceState(
        bool found,
        bool denied
    ) => true;
}
}
