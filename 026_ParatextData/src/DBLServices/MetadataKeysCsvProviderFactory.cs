using System;

namespace Paratext.Data.DBLServices
{
    public static class MetadataKeysCsvProviderFactory
    {
        /// <summary>
        /// Only these selections supply a keys CSV (Paratext reads the shared one); all read the "text" entry type, and others
        /// throw ArgumentException.
        /// </summary>
        public static IMetadataKeysCsvProvider Create(DBLSchemaSelections select)
        {
            switch (select)
            {
                case DBLSchemaSelections.TextBundleMetadata:
                    return new TextBundleLatestSchemaProvider();
                case DBLSchemaSelections.Shared:
                case DBLSchemaSelections.Paratext:
                    return new SharedSchemaProvider();
                default:
                    throw new ArgumentException("not implemented", nameof(select));
            }
        }
    }
}
