using System;

namespace Paratext.Data.DBLServices
{
    public static class MetadataKeysCsvProviderFactory
    {
        /// <summary>
        /// Only these two selections supply a keys CSV; both read the "text" entry type, and others
        /// throw ArgumentException.
        /// </summary>
        public static IMetadataKeysCsvProvider Create(DBLSchemaSelections select)
        {
            switch (select)
            {
                case DBLSchemaSelections.TextBundleMetadata:
                    return new TextBundleLatestSchemaProvider();
                case DBLSchemaSelections.Shared:
                    return new SharedSchemaProvider();
                default:
                    throw new ArgumentException("not implemented", nameof(select));
            }
        }
    }
}
