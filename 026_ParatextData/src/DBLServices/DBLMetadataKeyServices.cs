/*
 * Turns a metadata keys CSV into DBLMetadataKey records and finds single key/value pairs in a
 * metadata document. GetDBLMetadataKeys reads the CSV lazily through ReadCvsLine. It checks the
 * header row, pads short rows with defaults and parses each row into typed properties.
 * GetKeyValuePair runs those keys through DBLServices.GetDBLMetadataKeyValuePairs against an
 * XmlDocument and keeps the first match. The key constants are the Key column values callers pass
 * as metadataKey.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using Paratext.Data;

namespace Paratext.Data.DBLServices
{
    public static class DBLMetadataKeyServices
    {
        public const string keyVersion = "typeVersion";
        public const string keyId = "id";
        public const string keyRevision = "revision";

        // for reference, bundles do not have the following
        public const string keyIdentificationName = "nameCommon";
        public const string keyIdentificationNameLocal = "nameCommonLocal";
        public const string keyIdentificationAbbreviation = "nameAbbreviation";
        public const string keyIdentificationAbbreviationLocal = "nameAbbreviationLocal";
        public const string keyIdentificationDescription = "description";
        public const string keyIdentificationDateCompleted = "dateCompleted";
        public const string keyIdentificationScope = "scope";
        public const string keyIdentificationSystemIdPtreg = "idPtreg";
        public const string keyTypeIsConfidential = "confidential";

        
        public const string keyLanguageName = "languageName";
        public const string keyLanguageNameLocal = "languageNameLocal";
        public const string keyLanguageLdml = "languageLDMLId";
        public const string keyLanguageIso = "languageCode";
        public const string keyLanguageRod = "languageDialectCode";
        
        public const string keyCountryIso = "countryCode";
        public const string keyCountryName = "countryName";
        public const string keyPromotionPromoVersionInfo = "pubPromoVersionInfo";
        public const string keyArchiveStatusDateUpdated = "dateUpdated";
        public const string keyArchiveStatusComments = "comments";

        /// <summary>
        /// Reads the shared keys CSV, which is the "text" entry type, sorts it by Sort and pairs
        /// each key with its value from doc. It returns the first pair whose Key equals
        /// metadataKey, or null when none does. A fresh provider is made on every call, so the CSV
        /// is read again each time.
        /// </summary>
        public static DBLServices.DBLMetadataKeyValuePair GetKeyValuePair(XmlDocument doc, string metadataKey)
        {
            var schemaProvider = MetadataKeysCsvProviderFactory.Create(DBLSchemaSelections.Shared);
            return DBLServices.GetDBLMetadataKeyValuePairs(schemaProvider, doc,
                (xml, mdkValuePair) => mdkValuePair.Mdk.Key == metadataKey).FirstOrDefault();


        }

        /// <summary>
        /// The header only has to start with this text, so extra trailing columns are accepted. The
        /// match is case-sensitive. Its nine names also set how many fields a data row should have.
        /// </summary>
        internal const string expectedHeader =
            "entrytype,typeversion,key,name,xpath,sort,important,xhtml,required";
 
        /// <summary>
        /// Returns the raw line, or null at end of stream with fields left null. Callers use the
        /// return value to tell end of input from an empty line.
        /// </summary>
        public static string ReadCvsLine(StreamReader stream, out string[] fields)
        {
            fields = null;
            string line = stream.ReadLine();
            if (line == null)
            {
                return null;
            }
            // Splits only on commas that have an even number of quote characters after them, which
            // means commas outside quoted sections. For example, a,"b,c",d gives a, "b,c" and d,
            // and the quotes stay in place. ExplicitCapture keeps the group from being captured,
            // because Regex.Split would otherwise add captured text to the result.
            fields = Regex.Split(line, ",(?=([^\"]*\"[^\"]*\")*[^\"]*$)",
                RegexOptions.ExplicitCapture);
            
            // Get rid of blank spaces at beginning and end of fields
            fields = fields.Select(x => x.Trim()).ToArray();
            
            return line;
        }
        /// <summary>
        /// One row of the keys CSV. XPath is relative to the metadata root element, and Sort sets
        /// the order in which keys are returned.
        /// </summary>
        public class DBLMetadataKey
        {
            public string EntryType { get; set; }
            public string TypeVersion { get; set; }
            public string Key { get; set; }
            public string Name { get; set; }
            public string XPath { get; set; }
            public int Sort { get; set; }
            public bool IsImportant { get; set; }
            public bool IsXhtml { get; set; }
            public bool IsRequired { get; set; }

            /// <summary>
            /// Writes the fields back in CSV column order. The flags become "!", "xhtml" and "*",
            /// or empty text, instead of T/F values.
            /// </summary>
            public override string ToString()
            {
                var imp = this.IsImportant ? "!" : "";
                var xhtml = this.IsXhtml ? "xhtml" : "";
                var req = IsRequired ? "*" : "";
                return string.Format(
                    "{0},{1},{2},{3},{4},{5},{6},{7},{8}", 
                    EntryType, TypeVersion, Key, Name, XPath, Sort, imp, xhtml, req);
            }
        }

        /// <summary>
        /// Parses the csv with metadata properties explained,
        /// skipping the metadata or schema version number.
        /// </summary>
        public static IEnumerable<DBLMetadataKey> GetDBLMetadataKeys(IMetadataKeysCsvProvider csvProvider) 
        {
            // The method is an iterator, so the stream is not opened until enumeration starts. A
            // header error is therefore thrown on the first MoveNext, not at the call, and the
            // stream is disposed when enumeration ends.
            using (StreamReader stream = new StreamReader(csvProvider.MetadataKeysCsv))
            {
                string[] fields;
                // An empty stream, such as the empty stream GetMetadataKeysCsv returns when no CSV
                // is found, fails here.
                var line = ReadCvsLine(stream, out fields);
                if (line == null)
                {
                    throw new NullReferenceException("Expected non-empty metadatakeys.csv");
                }
                var expectedColumns = expectedHeader.Split(',');
                if (!line.StartsWith(expectedHeader,StringComparison.InvariantCulture))
                {
                    throw new Exception(
                        "Expected headers(entrytype,typeversion,key,name,xpath,sort,important,xhtml,required)," +
                        Environment.NewLine +
                        "but got headers  (" + line + ")");
                }

                while ((line = ReadCvsLine(stream, out fields)) != null)
                {
                    if (string.IsNullOrEmpty(line))
                    {
                        continue;
                    }
                    // Because each csv now has its own file, and some csv's may be missing required fields
                    // in a certain entry, like required and important, just make sure each row has
                    // default values if not provided.
                    if (fields.Length < expectedColumns.Length)
                    {
                        // These nine defaults line up with the nine header columns: five text
                        // columns, sort "0" and three "False" flags. Skip(fields.Length) keeps
                        // only the defaults for missing columns. For example, a 6-field row gains
                        // three "False" values. Rows with nine or more fields are left as they
                        // are.
                        var defaults = Enumerable
                            .Repeat(string.Empty, 5)
                            .Concat(new[] { "0", bool.FalseString, bool.FalseString, bool.FalseString });
                        fields = fields.Concat(defaults.Skip(fields.Length)).ToArray();
                    }
                    // int.Parse throws on a non-numeric sort field. The flags go through
                    // ConvertToBoolString before bool.Parse.
                    yield return new DBLMetadataKey()
                    {
                        EntryType = fields[0],
                        TypeVersion = fields[1],
                        Key = fields[2],
                        Name = fields[3],
                        XPath = fields[4],
                        Sort = int.Parse(fields[5]),
                        IsImportant = bool.Parse(ConvertToBoolString(fields[6])),
                        IsXhtml = bool.Parse(ConvertToBoolString(fields[7])),
                        IsRequired = bool.Parse(ConvertToBoolString(fields[8]))
                    };
                }
            }
        }

        /// <summary>
        /// Maps "T"/"t" and "F"/"f" to the .NET boolean strings. Other text is passed on unchanged,
        /// so bool.Parse accepts "true" or "false" in any case and throws FormatException for
        /// anything else.
        /// </summary>
        private static string ConvertToBoolString(string s)
        {
            switch (s.ToUpperInvariant())
            {
                case "T":
                    return bool.TrueString;

                case "F":
                    return bool.FalseString;

                default:    // Just try to parse the actual bool value
                    return s;
            }
        }
    }
}
