namespace Paratext.ParallelPassages
{
    /// <summary>
    /// used to control how parallel passages are displayed
    /// </summary>
    public enum ParallelPassageFilter
    {
        /// <summary>
        /// All is 0, so an unset filter shows every passage.
        /// </summary>
        All,
        NTtoNT,
        NTtoOT,
        OTtoOT,
        Gospels // starting to run out of groups to break out here...
    }
}
