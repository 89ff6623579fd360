using System;

namespace Paratext.Data.DBLServices
{
    public static class DBLSchemaServices
    {
        /// <summary>
        /// The file name of the coming bundle file is determined by the medium of the 
        /// bundle, which can be image, audio or text. So even when the metadata has different
        /// schema (type), as long as ther medium is the same the metadata xml are the same.
        /// </summary>
        /// <param name="selection">DBLSchemaSelections.AudioBundleMetadata,
        /// DBLSchemaSelections.TextBundleMetadata,
        /// DBLSchemaSelections.Shared</param>
        /// <returns>file name medium</returns>

        public static string GetTypeMedium(DBLSchemaSelections selection)
        {
            // Usx and any other selection throw NotImplementedException; Shared maps to "text", so
            // callers asking for Shared get the same medium as text bundles.
            switch (selection)
            {
                case DBLSchemaSelections.AudioBundleMetadata:
                    return "audio";
                case DBLSchemaSelections.TextBundleMetadata:
                    return "text";

                case DBLSchemaSelections.PrintBundleMetadata:
                    return "print";

                case DBLSchemaSelections.Shared:
                    return "text"; // return text since all metadata of different types are the same
                               // shared chunks are the same for all files in the archive
                default:
                    throw new NotImplementedException(selection.ToString());
            }
        }

    }
}
