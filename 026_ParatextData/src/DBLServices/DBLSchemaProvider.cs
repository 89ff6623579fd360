/*
 * Extracts schemas, metadata templates and metadata keys CSVs from one dblEntryResources.xml
 * document. That document comes from the assembly's embedded resource, or from a file in the
 * settings directory when overriding is enabled and the file exists. Each call loads and parses
 * the whole document again, and each call returns a new stream that the caller owns. Schemas are
 * stored as base64 of gzip data and are unpacked into memory. Templates and CSVs are stored as
 * text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Linq;
using System.Xml.XPath;
using Paratext.Data;

namespace Paratext.Data.DBLServices
{
    public static class DBLSchemaProvider
    {
        /// <summary>
        /// Takes the first schema named metadata-upload.rng in document order, whatever its
        /// version.
        /// </summary>
        internal static Stream GetLatestMetadataRng()
        {
            return GetSchemaStream("metadata-upload.rng");
        }

        internal static Stream GetMetadataRng(string version)
        {
            // support retrieving these independent of the Schema file
            return GetSchemaStream( "metadata-upload.rng", version);
        }

        /// <summary>
        /// Picks schema elements by exact name. With a version, First throws
        /// InvalidOperationException if no element has that version. Without one, the first match
        /// in document order is used. The cdata text is base64-decoded, gunzipped into a
        /// MemoryStream and rewound to position 0 so callers can read from the start.
        /// </summary>
        internal static Stream GetSchemaStream(string name, string version = null)
        {
            var schemaXmlDoc = XDocument.Load(GetDblEntryResources());

            var schemas = schemaXmlDoc.XPathSelectElements("DBLEntryResources/schema")
                .Where(e => e.Element("name")?.Value == name).ToArray();

            // select the one with matching version, or take the top one
            XElement selection = version != null
                ? schemas.First(e => e.Element("version")?.Value == version)
                : schemas.First();

            var cdata = selection.Element("cdata");
            var base64 = cdata?.Value??"";
            var data = Convert.FromBase64String(base64);
            var compressed = new MemoryStream(data);
            // Let's have an actual Stream of the schema
            var rng = new MemoryStream();
            using (var zipStream = new GZipStream(compressed, CompressionMode.Decompress))
            {
                zipStream.CopyTo(rng);
            }
            // reset the stream!
            rng.Seek(0, SeekOrigin.Begin);
            return rng;
        }

        /// <summary>
        /// The override path is only used when IsDblEntryResourcesOverriden agrees. Otherwise the
        /// embedded resource is read.
        /// </summary>
        internal static Stream GetDblEntryResources()
        {
            if (IsDblEntryResourcesOverriden())
            {
                string overridePath = GetDBLEntryResourceOverrideFilePath();
                return File.OpenText(overridePath).BaseStream;
            }

            // The resource is embedded under this name (its LogicalName in the project file);
            // GetManifestResourceStream returns null when it does not match.
            return Assembly.GetExecutingAssembly().GetManifestResourceStream(
                "Paratext.Base.DBLServices.DBLSchemaProvider." + dblEntryResourcesXml);
        }

        /// <summary>
        /// This is the fixed file name dblEntryResourcesXml inside
        /// ScrTextCollection.SettingsDirectory.
        /// </summary>
        public static string GetDBLEntryResourceOverrideFilePath()
        {
            return Path.Combine(ScrTextCollection.SettingsDirectory, dblEntryResourcesXml);
        }

        /// <summary>
        /// All three conditions must hold. The null check comes before the file check, so
        /// Path.Combine never gets a null directory.
        /// </summary>
        public static bool IsDblEntryResourcesOverriden()
        {
            return AllowDblEntryResourcesOverride
                && ScrTextCollection.SettingsDirectory != null
                && File.Exists(GetDBLEntryResourceOverrideFilePath());
        }

        internal static Stream GetMetadataTemplates()
        {
            var xdoc = XDocument.Load(GetDblEntryResources());
            var metadataTemplatesElm = xdoc.XPathSelectElement(
                    "DBLEntryResources/metadataTemplates[@processor='SmartFormat']");
            // ToString writes the whole element, tags and attributes included, not just its
            // content. A missing element gives an empty stream.
            var templatesText = metadataTemplatesElm?.ToString() ?? "";
            // Encoding.ASCII replaces any character outside ASCII with '?'.
            var data = Encoding.ASCII.GetBytes(templatesText);
            return new MemoryStream(data);
        }

        /// <summary>
        /// Selects metadataKeys elements whose entryType attribute equals type, then takes the
        /// first cdata child marked text/csv. If none matches, the stream is empty.
        /// </summary>
        internal static Stream GetMetadataKeysCsv(string type)
        {
            var xdoc = XDocument.Load(GetDblEntryResources());
            var metadataKeys = xdoc.XPathSelectElements("DBLEntryResources/metadataKeys") 
                .Where(e => e.Attribute("entryType")?.Value == type);
            var metadataKeysElm = metadataKeys.Select(e => e.Element("cdata"))
                .FirstOrDefault(cd => cd.Attribute("contentType")?.Value == "text/csv");
            var csvText = metadataKeysElm?.Value ?? "";
            var data = Encoding.ASCII.GetBytes(csvText);
            return new MemoryStream(data);
        }

        /// <summary>
        /// This is a global switch shared by all callers. It is false by default, so the embedded
        /// resource is used unless something sets it.
        /// </summary>
        public static bool AllowDblEntryResourcesOverride = false;

        static string dblEntryResourcesXml = "dblEntryResources.xml";


    }
}
