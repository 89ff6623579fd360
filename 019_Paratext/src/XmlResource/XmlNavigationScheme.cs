namespace Paratext.XmlResource
{
    /// <summary>
    /// This enum provides for pluggable navigation. 
    /// </summary>
    public enum XmlNavigationScheme
    {
        /// <summary>
        /// Unknown is 0, so an unset scheme reads as Unknown.
        /// </summary>
        Unknown,        // should not be used unless something seriously wrong happened
        BCV,            // Book, Chapter, Verse
        Dictionary      // Dictionary headwords
    }
}
