namespace Paratext.Terms.Internal.RenderingDifferences
{
    /// <summary>
    /// Columns to render.
    /// </summary>
    internal enum ColumnTypes
    {
        /// <summary>
        /// The declaration order is also the grid column index, because the grid casts between the
        /// two; reordering these members also reorders which column the sort and lookups refer to.
        /// </summary>
        Date,
        User,
        Term,
        Gloss,
        Rendering,
        Description
    }
}
