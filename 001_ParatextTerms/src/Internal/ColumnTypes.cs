using System.Xml.Serialization;

namespace Paratext.Terms.Internal
{
    /// <summary>
    /// The different values that make up the biblical terms scripture document.
    /// </summary>
    [XmlType("BTColumnTypes")]
    internal enum ColumnTypes
    {
        /// <summary>
        /// The XmlType name keeps this distinct in serialized form from the RenderingDifferences
        /// enum of the same name.
        /// </summary>
        Note,
        MyTerms,
        Lemma,
        Category,
        Domain,
        Gloss,
        Counts,
        Status,
        Renderings,
        /// <summary>
        /// Given -1 so that it sits outside the run of ordinary column values, which starts at 0.
        /// </summary>
        AdditionalGlosses = -1,
    }
}
