using Paratext.Data.Filters;
using Paratext.Data.Words;

namespace Paratext.WordList.Filters
{
    /// <summary>
    /// Provides a filter base which filters on search text.
    /// </summary>
    public abstract class TextFilter : OccurrencesFilter
    {
        /// <summary>
        /// Decides which TextFilter subclass UpdateTextFilter builds: a word text filter or a
        /// discussion text filter.
        /// </summary>
        public enum TextSearchType
        {
            WordSearch,
            DiscussionSearch
        }

        /// <summary>
        /// The string to search for.
        /// </summary>
        public abstract string SearchExpression { get; }
    }
}
