namespace Paratext.ScriptureBurrito.Metadata
{
    /// <summary>
    /// Versions of the USFM structural markup for Scripture that are supported by this library. Although USFM has a markup version for each
    /// marker that was introduced in a specific version, this enumeration identifies general categories in which to group project types.
    /// For the purposes of this library, version 3.0 is largely a superset of version 2.6, and has a few more markers plus the fact that
    /// footnotes, cross references and some other markers are no longer completely 'implicitly' closed.
    /// Version 3.0 – May 2017
    /// - Version 3.0 is backwards compatible with version 2.4x.
    /// - Language constraints: The required markers \id, \c, and \v markers have changed to recommended markers. Additionally, most
    ///   markers may now be implicitly closed by the start of the next book or section, if the closing of the markers has been omitted.
    /// - New markers: There are many new content markers, paragraph formatting and style markers, character style markers, table content
    ///   markers, and peripheral material markers.
    /// </summary>
    public sealed class UsfmVersionType : PtxUtils.EnumType
    {
        /// <summary>Identifies the original version of USFM first described in 1999.</summary>
        public static EnumWrapper<UsfmVersionType> Version2 = new EnumWrapper<UsfmVersionType>("2.6");

        /// <summary>Identifies the USFM version that was recommended as of May 2017.</summary>
        public static EnumWrapper<UsfmVersionType> Version3 = new EnumWrapper<UsfmVersionType>("3.0");
    }
}
