/*
 * Pairs a term rendering with a rendering change, so one grid row carries both.
 */
using Paratext.Data.Terms;

namespace Paratext.Terms.Internal.RenderingDifferences
{
    /// <summary>
    /// Rendering change paired with an associated rendering.
    /// </summary>
    internal sealed class GridRenderingChange
    {
        /// <summary>
        /// Readonly fields fix the pairing at construction, yet the grid still edits
        /// Change.Description in place.
        /// </summary>
        public readonly TermRendering Rendering;
        public readonly TermRenderingChange Change;

        public GridRenderingChange(TermRendering rendering, TermRenderingChange change)
        {
            Rendering = rendering;
            Change = change;
        }
    }
}
