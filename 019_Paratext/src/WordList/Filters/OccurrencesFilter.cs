using Paratext.Data;
using Paratext.Data.Filters;
using Paratext.Data.Words;

namespace Paratext.WordList.Filters
{
    /// <summary>
    /// A base class for filters which operate on word occurrences.
    /// </summary>
    public abstract class OccurrencesFilter : FilterComponent<WordOccurrences>
    {
        /// <summary>
        /// Some filter properties might not be set in the filter constructor so
        /// the ScrText is accessible in this separate method.
        /// </summary>
        public virtual void Initialize(ScrText scrText)
        {
        }
    }
}
