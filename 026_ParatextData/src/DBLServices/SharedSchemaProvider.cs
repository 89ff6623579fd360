/*
 * Gives the latest metadata-upload.rng schema and the keys CSV stored under the "text" entry type.
 */
using System.IO;

namespace Paratext.Data.DBLServices
{
    public class SharedSchemaProvider : IRelaxNgSchemaProvider, IMetadataKeysCsvProvider
    {
        public Stream SchemaRng => DBLSchemaProvider.GetLatestMetadataRng();
        public Stream MetadataKeysCsv => DBLSchemaProvider.GetMetadataKeysCsv("text");
    }
}
