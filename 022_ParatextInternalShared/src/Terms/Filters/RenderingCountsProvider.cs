/*
 * Computes rendering counts for a term on first request and caches them by the term's
 * Unicode-normalized id until Remove drops that entry or Clear empties the cache. The project's
 * term renderings are loaded once in the constructor. Each count comes from that term rendering's
 * matcher rechecking the term's verse references against the project.
 */
using System;
using System.Collections.Generic;
using Paratext.Data;
using Paratext.Data.Terms;
using Paratext.Data.Linguistics;

namespace Paratext.Data.Terms.Filters
{
/// <summary>
/// Calculates and caches the rendering counts for each term
/// </summary>
public sealed class RenderingCountsProvider : IRenderingCountsProvider
{
    private readonly Dictionary<string, RenderingCounts> termStatistics = new();
    private readonly ScrText                             scrText;
    private readonly LexicalAnalyser                     lexicalAnalyser;
    private readonly TermRenderings                      renderings;
    private readonly TermFilterSelectionAdapter          filterAdapter;

    public RenderingCountsProvider(
        ScrText scrText,
        LexicalAnalyser lexicalAnalyser,
        TermFilterSelectionAdapter filterAdapter
    )
    {
        this.scrText = scrText;
        this.lexicalAnalyser = lexicalAnalyser;
        this.filterAdapter = filterAdapter;
        renderings = TermRenderings.GetTermRenderings(scrText);
    }

    public void Clear() => termStatistics.Clear();

    /// <summary>
    /// Normalizing here gives the same key that GetCountsFor stored, so ids that differ only in
    /// composed or decomposed characters remove the same entry.
    /// </summary>
    public void Remove(string renderingId) => termStatistics.Remove(renderingId.Normalize());

    public RenderingCounts GetCountsFor(
        Term term
    )
    {
        string id = term.Id.Normalize();
        if (!termStatistics.TryGetValue(id, out RenderingCounts stat))
        {
            termStatistics[id] = stat = CalculateTermStatistics(term);
        }

        return stat;
    }

    private RenderingCounts CalculateTermStatistics(
        Term term
    )
    {
        TermRenderingMatcher matcher = renderings.GetRendering(term.Id.Normalize()).GetMatcher();
        return matcher.RecheckItem(scrText, lexicalAnalyser, term.VerseRefs(), filterAdapter);
    }
}
}
