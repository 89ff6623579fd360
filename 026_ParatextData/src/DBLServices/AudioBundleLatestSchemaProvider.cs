/*
 * Supplies the audio bundle metadata schema by asking DBLSchemaProvider for the stored "2.2.1"
 * metadata-upload.rng.
 */
using System.IO;

namespace Paratext.Data.DBLServices
{
    public class AudioBundleLatestSchemaProvider : IRelaxNgSchemaProvider
    {
        public Stream SchemaRng => DBLSchemaProvider.GetMetadataRng("2.2.1");
    }
}
