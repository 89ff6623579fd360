using PtxUtils;
using Paratext.Data;

namespace Paratext.ParallelPassages
{
    /// <summary>
    /// Defines verbiage used for display text related to parallel passages
    /// </summary>
    public enum ParallelPassageScope
    {
        /// <summary>
        /// ByVerse is 0, so an unset scope reads as ByVerse.
        /// </summary>
        ByVerse,
        ByChapter,
        ByBook
    }
}
