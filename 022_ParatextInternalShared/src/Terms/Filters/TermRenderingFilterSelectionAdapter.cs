using System;
using System.Collections.Generic;
using Paratext.Data;
using Paratext.Data.Filters;
using Paratext.Data.Terms;

// ReSharper disable once CheckNamespace
namespace Paratext.Data.Terms.Filters
{
/// <summary>
/// Handles setting RenderingsListFilters from UI initiated from the control(s).
/// </summary>
public class TermRenderingFilterSelectionAdapter(
    ScrText scrText,
    Func<
        LocationFilter<Term>,
        IEnumerable<CustomFilterManager<CustomCompoundFilter>>,
        CustomCompoundFilter,
        IDefineFilterForm
    > createFilterForm
) : TermFilterSelectionAdapter(scrText, createFilterForm, null)
{
    /// <summary>
    /// Rendering views start on the current-reference outlier location filter instead of the base
    /// default.
    /// </summary>
    protected override FactoryLocationFilterType DefaultLocationFilter =>
        FactoryLocationFilterType.CurrentRefOutlier;
}
}
