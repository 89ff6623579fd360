namespace Linguistics
{
    /// <summary>
    /// Provides the interface that all scorer classes must implement.
    /// </summary>
    public interface Scorer
    {
        /// <summary>
        /// Returns the score for the juncture.
        /// </summary>
        /// <returns>The score</returns>
        double Score(Juncture juncture);

        /// <summary>
        /// Returns the score for the source item, target item, verse count, 
        /// source count, target count, and match count.
        /// </summary>
        /// <returns>The score</returns>
        double Score(Item srcItem, Item trgtItem, int verseCount, int srcCount,
            int trgtCount, int matchCount);

        /// <summary>
        /// Determines whether the juncture is viable.
        /// </summary>
        /// <returns><code>true</code> if it is viable, otherwise <code>false</code></returns>
        bool IsViable(Juncture juncture);

        /// <summary>
        /// Determines whether the numbers, as indicated, result in a viable juncture.
        /// </summary>
        /// <param name="srcCount">The source count.</param>
        /// <param name="trgtCount">The target count.</param>
        bool IsViable (int srcCount, int trgtCount);

    }
}
