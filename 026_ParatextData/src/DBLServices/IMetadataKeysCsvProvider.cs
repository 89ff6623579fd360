using System.IO;

namespace Paratext.Data.DBLServices
{
    /// <summary>
    /// The stream must start with the expected header line; GetDBLMetadataKeys disposes it after
    /// reading.
    /// </summary>
    public interface IMetadataKeysCsvProvider
    {
        /// <summary>
        /// A stream of the metadatakeys.csv
        /// </summary>
        Stream MetadataKeysCsv { get; }
    }
}
