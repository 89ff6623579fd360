/*
 * Gives text bundle resources: the "2.2.1" metadata schema, the SmartFormat metadata templates and
 * the "text" keys CSV.
 */
using System.IO;

namespace Paratext.Data.DBLServices
{
    public class TextBundleLatestSchemaProvider : IRelaxNgSchemaProvider, IMetadataKeysCsvProvider
    {
        public Stream SchemaRng => DBLSchemaProvider.GetMetadataRng("2.2.1");
        /// <summary>
        /// This is outside both interfaces, so it can only be reached through this concrete type.
        /// </summary>
        public Stream MetadataTemplates => DBLSchemaProvider.GetMetadataTemplates();
        public Stream MetadataKeysCsv => DBLSchemaProvider.GetMetadataKeysCsv("text");
    }
}
