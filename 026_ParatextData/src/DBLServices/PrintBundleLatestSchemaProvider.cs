/*
 * Supplies the print bundle metadata schema, the stored "2.2.1" metadata-upload.rng.
 */
using System.IO;

namespace Paratext.Data.DBLServices
{
    public class PrintBundleLatestSchemaProvider : IRelaxNgSchemaProvider
    {
        public Stream SchemaRng => DBLSchemaProvider.GetMetadataRng("2.2.1");
    }
}
