/*
 * Maps DBLSchemaSelections values to IRelaxNgSchemaProvider instances. The enum is also used by
 * MetadataKeysCsvProviderFactory and DBLSchemaServices, and each of those handles a different
 * subset of its values.
 */
using System;

namespace Paratext.Data.DBLServices
{
    public enum DBLSchemaSelections
    {
        AudioBundleMetadata,
        TextBundleMetadata,
        Usx,
        PrintBundleMetadata,
        Shared,
        // The metadata keys Paratext's metadata editors show
        Paratext
    }

    public static class DBLSchemaProviderFactory
    {
        /// <summary>
        /// Returns a new provider on each call. Any selection without a case, such as Paratext,
        /// throws ArgumentException.
        /// </summary>
        public static IRelaxNgSchemaProvider Create(DBLSchemaSelections select)
        {
            switch (select)
            {
                case DBLSchemaSelections.AudioBundleMetadata:
                    return new AudioBundleLatestSchemaProvider();
                case DBLSchemaSelections.TextBundleMetadata:
                    return new TextBundleLatestSchemaProvider();
                case DBLSchemaSelections.Shared:
                    return new SharedSchemaProvider();
                case DBLSchemaSelections.PrintBundleMetadata:
                    return new PrintBundleLatestSchemaProvider();
                case DBLSchemaSelections.Usx:
                    return new UsxLatestSchemaProvider();
                default:
                    throw new ArgumentException("not implemented", nameof(select));
            }
        }
    }
}
