using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;

using static Paratext.Base.Archiving.Archiver;

using Newtonsoft.Json.Linq;

using Paratext.Data;
using Paratext.Data.Archiving;
using Paratext.Data.DBLServices;
using static Paratext.Data.DBLServices.DBLMetadata;

using SIL.Extensions;
using SIL.Scripture;

using SmartFormat;

namespace Paratext.Base.Archiving
{
    public static class DBLMetadataJsonModelServices
    {
        // At this time, registry can generate most of the dbl metadata needed for a bundle.
        // In regard to what registry can NOT generate:
        // For internal values, there's DBL archiving rules ....
        // TO DBL FTP team: Which string is used becomes an external API - (registry returns body "language"), label on government site

        // Any items created by a user and NOT by one of these Create methods
        // (e.g. from registry, internal or user/form supplied) will have to be updated by a person
        // (and by the next release of DBL validation software).

        // ==================== Create for jObject.Merge

        /// <summary>Create a DBL metadata model attribute 'id' string for use with JObject.Merge</summary>
        /// <param name="id"></param>
        /// <returns>JObject.Merge can use</returns>
        public static JObject CreateDBLRootAttributes(HexId id)
        {
            return JsonServices.CreateKeyValue("id", id.ToString());
        }

        /// <summary>Create a DBL metadata model project identification name for use with JObject.Merge</summary>
        /// <param name="name"></param>
        /// <returns>JObject.Merge can use</returns>
        internal static JObject CreateIdentificationName(string name)
        {
            return JsonServices.CreateKeyValue("identification_name", name);
        }

        /// <summary>Create a DBL metadata model project identification nameLocal for use with JObject.Merge</summary>
        /// <param name="nameLocal"></param>
        /// <returns>JObject.Merge can use</returns>
        internal static JObject CreateIdentificationNameLocal(string nameLocal)
        {
            return JsonServices.CreateKeyValue("identification_nameLocal", nameLocal);
        }

        /// <summary>Create a DBL metadata model project identification abbreviation for use with JObject.Merge</summary>
        /// <param name="abbreviation"></param>
        /// <returns>JObject.Merge can use</returns>
        public static JObject CreateIdentificationAbbreviation(string abbreviation)
        {
            return JsonServices.CreateKeyValue("identification_abbreviation", abbreviation);
        }

        /// <summary>Create a DBL metadata model project identification abbreviationLocal for use with JObject.Merge</summary>
        /// <param name="abbreviationLocal"></param>
        /// <returns>JObject.Merge can use</returns>
        public static JObject CreateIdentificationAbbreviationLocal(string abbreviationLocal)
        {
            return JsonServices.CreateKeyValue("identification_abbreviationLocal", abbreviationLocal);
        }

        /// <summary>Create a DBL metadata model project identification dateCompleted for use with JObject.Merge</summary>
        /// <param name="dateCompleted"></param>
        /// <returns>JObject.Merge can use</returns>
        public static JObject CreateIdentificationDateCompleted(string dateCompleted)
        {
            return JsonServices.CreateKeyValue("identification_dateCompleted", dateCompleted);
        }

        /// <summary>Create a DBL metadata model project identification description for use with JObject.Merge</summary>
        /// <param name="description"></param>
        /// <returns>JObject.Merge can use</returns>
        public static JObject CreateIdentificationDescription(string description)
        {
            return JsonServices.CreateKeyValue("identification_description", description);
        }

        /// <summary>Create a DBL metadata model identification scope for use with JObject.Merge</summary>
        /// <param name="scope"></param>
        /// <returns>JObject.Merge can use</returns>
        public static JObject CreateIdentificationScope(string scope)
        {
            return JsonServices.CreateKeyValue("identification_scope", scope);
        }

        /// <summary>Create a DBL metadata model project identification systemIds for use with JObject.Merge</summary>
        /// <param name="systemIds"></param>
        /// <returns>JObject.Merge can use</returns>
        public static JObject CreateIdentificationSystemIds(params JObject[] systemIds)
        {
            // The system id objects are merged into one object, and later ones replace earlier
            // keys that have the same name.
            JObject jobjSystemIds = JsonServices.CreateWithMergeReplacements(systemIds);
            return JsonServices.CreateKeyValue("identification_systemIds", jobjSystemIds);
        }

        /// <summary>Create a DBL metadata model type isConfidential for use with JObject.Merge</summary>
        /// <param name="isConfidential"></param>
        /// <returns>JObject.Merge can use</returns>
        public static JObject CreateTypeIsConfidential(string isConfidential)
        {
            return JsonServices.CreateKeyValue("type_isConfidential", isConfidential);
        }

        /// <summary>Create a DBL metadata model runtime settings object for use with JObject.Merge</summary>
        /// <param name="dateArchivedTimestamp"></param>
        /// <param name="dateUpdatedTimestamp"></param>
        /// <param name="revision"></param>
        /// <param name="bundleProducer"></param>
        /// <param name="archivistName"></param>
        /// <param name="formSuppliedSettings"></param>
        /// <returns>JObject.Merge</returns>
        public static JObject CreateRunTimeSettingsJsonModel(string dateArchivedTimestamp, string dateUpdatedTimestamp,
            int revision, string bundleProducer, string archivistName, JObject formSuppliedSettings)
        {
            JObject settings = new JObject();
            // Form-supplied settings go in first so the revision, archive dates, bundle producer
            // and archivist name merged after them replace any keys of the same name from the
            // form. A null form object is treated as empty.
            JsonServices.MergeReplace(settings, formSuppliedSettings ?? new JObject());  // put form settings first so they don't overwrite these
            // This merge comes before the application settings. The two objects share no keys, so
            // swapping these two lines would not change the result, but the form merge must stay
            // first.
            JsonServices.MergeReplace(settings, ExportMetadataToBeChangedByDbl(revision, dateArchivedTimestamp, dateUpdatedTimestamp));
            JsonServices.MergeReplace(settings, ExportApplicationSettings(bundleProducer, archivistName));
            return settings;
        }

        /// <summary>
        /// Makes a JObject that represents a DBL model json "progress" property, with an array of booksStages
        /// </summary>
        /// <param name="booksStages"></param>
        /// <returns></returns>
        public static JObject CreateProgress(JArray booksStages = null)
        {
            // A null argument gives an empty bookStages array, so the property is always present.
            booksStages ??= new JArray();

            return JsonServices.CreateKeyValue("progress_bookStages", booksStages);
        }

        /// <summary>Puts comments into the json model</summary>
        // Archivist comments (modeled here separately so they can be ignored).  DBL User Guide "Additional Information"
        public static JObject CreateArchivistComments(string comments)
        {
            return JsonServices.CreateKeyValue("archiveStatus_comments", comments);
        }

        /// <summary>Create a DBL metadata model relationship</summary>
        // Needs to support type and relationType: http://www.clarin.eu/node/3654
        public static JObject CreateRelationships(HexId id, int revision, string type, string relationType)
        {
            // This wraps one relationship in an array under "relationships". Calling it again and
            // merging replaces the array rather than adding to it.
            return new JObject(
                new JProperty("relationships", new JArray(
                    new JObject(
                        new JProperty("relation_id", id.ToString()),
                        new JProperty("relation_revision", revision),
                        new JProperty("relation_type", type),
                        new JProperty("relation_relationType", relationType)))));
        }

        /// <summary>
        /// Creates a type signature for this corpus.
        /// </summary>
        /// <param name="medium"></param>
        /// <returns></returns>
        public static JObject CreateTypeSignature(string medium, SmartFormatter smart)
        {
            JObject jobjMedium = new JObject(new JProperty("type_medium", medium));
            // The medium is wrapped in an object so the typeSignature template can read
            // type_medium. The template output must be valid JSON, or JObject.Parse throws.
            string typeSignature = MetadataTemplateServices.SmartFormatData(jobjMedium, "\\{{:template(typeSignature)}\\}",
                JsonServices.DeserializeData, null, smart);
            return JObject.Parse(typeSignature);
        }

        // This is an opportunity to move set some common types based on other values (e.g. size) or preserve existing
        /// <summary>Create a DBL metadata model type dramatized setting</summary>
        // Registry doesn't currently support any values
        public static JObject CreateTypeDramatization(string dramatization)
        {
            return JsonServices.CreateKeyValue("type_dramatization", dramatization);
        }

        /// <summary>Create a DBL metadata model audio format compression setting</summary>
        // Currently a form setting
        public static JObject CreateFormatCompression(string compression)
        {
            return JsonServices.CreateKeyValue("format_compression", compression);
        }

        /// <summary>Create a DBL metadata model audio format track configuration setting</summary>
        // Currently a form setting
        public static JObject CreateFormatTrackConfiguration(string trackConfiguration)
        {
            return JsonServices.CreateKeyValue("format_trackConfiguration", trackConfiguration);
        }

        /// <summary>Create a DBL metadata model audio format bit rate setting</summary>
        public static JObject CreateFormatBitRate(string bitRate)
        {
            return JsonServices.CreateKeyValue("format_bitRate", bitRate);
        }

        /// <summary>Create a DBL metadata model audio format bit depth setting</summary>
        public static JObject CreateFormatBitDepth(string bitDepth)
        {
            return JsonServices.CreateKeyValue("format_bitDepth", bitDepth);
        }

        /// <summary>Create a DBL metadata model audio format sampling rate setting</summary>
        public static JObject CreateFormatSamplingRate(string samplingRate)
        {
            return JsonServices.CreateKeyValue("format_samplingRate", samplingRate);
        }

        /// <summary>Create a DBL metadata model text format print on demand setting</summary>
        public static JObject CreateFormatPrintOnDemand(string pod)
        {
            return JsonServices.CreateKeyValue("format_pod", pod);
        }

        /// <summary>Create a DBL metadata model text format page width setting</summary>
        public static JObject CreateFormatPageWidth(string pageWidth)
        {
            return JsonServices.CreateKeyValue("format_width", pageWidth);
        }

        /// <summary>Create a DBL metadata model text format page height setting</summary>
        public static JObject CreateFormatPageHeight(string pageHeight)
        {
            return JsonServices.CreateKeyValue("format_height", pageHeight);
        }

        /// <summary>Create a DBL metadata model text format page orientation setting</summary>
        // Currently a form setting, based on a dropdown
        public static JObject CreateFormatPageOrientation(string pageOrientation)
        {
            return JsonServices.CreateKeyValue("format_orientation", pageOrientation);
        }

        /// <summary>Create a DBL metadata model text format printer settings scale setting</summary>
        public static JObject CreateFormatScalingFactor(string scalingFactor)
        {
            return JsonServices.CreateKeyValue("format_scale", scalingFactor);
        }

        /// <summary>Create a DBL metadata model text format printer settings color encoding setting</summary>
        // Currently a form setting, based on a dropdown
        public static JObject CreateFormatColorEncoding(string colorEncoding)
        {
            return JsonServices.CreateKeyValue("format_color", colorEncoding);
        }

        /// <summary>Create a DBL metadata model text format printer settings page count setting</summary>
        public static JObject CreateFormatPageCount(int pageCount)
        {
            return JsonServices.CreateKeyValue("format_pageCount", pageCount);
        }

        /// <summary>Create a DBL metadata model text format printer settings page top edge space setting</summary>
        public static JObject CreateFormatEdgeSpaceTop(string edgeSpaceTop)
        {
            return JsonServices.CreateKeyValue("format_edgeSpace_top", edgeSpaceTop);
        }

        /// <summary>Create a DBL metadata model text format printer settings page bottom edge space setting</summary>
        public static JObject CreateFormatEdgeSpaceBottom(string edgeSpaceBottom)
        {
            return JsonServices.CreateKeyValue("format_edgeSpace_bottom", edgeSpaceBottom);
        }

        /// <summary>Create a DBL metadata model text format printer settings page inside edge space setting</summary>
        public static JObject CreateFormatEdgeSpaceInside(string edgeSpaceInside)
        {
            return JsonServices.CreateKeyValue("format_edgeSpace_inside", edgeSpaceInside);
        }

        /// <summary>Create a DBL metadata model text format printer settings page outside edge space setting</summary>
        public static JObject CreateFormatEdgeSpaceOutside(string edgeSpaceOutside)
        {
            return JsonServices.CreateKeyValue("format_edgeSpace_outside", edgeSpaceOutside);
        }

        /// <summary>Create a DBL metadata model font type setting</summary>
        // This is externally provided.  It's used as an external API (so media can share names)
        private static JObject CreateFormatFontType(string fontType)
        {
            return JsonServices.CreateKeyValue("font_type", fontType);
        }

        /// <summary>Create a DBL metadata model font name setting</summary>
        // Currently a form setting
        private static JObject CreateFormatFontName(string fontName)
        {
            return JsonServices.CreateKeyValue("font", fontName);
        }

        /// <summary>Create a DBL metadata model font object for use with JObject.Merge</summary>
        public static JObject CreateFormatFont(string fontName, string fontType)
        {
            JObject font = CreateFormatFontName(fontName);
            // The font type is merged onto the name object, so the result has both "font" and
            // "font_type".
            JsonServices.MergeReplace(font, CreateFormatFontType(fontType));
            return font;
        }

        /// <summary>Create a DBL metadata model font array for use with JObject.Merge from the parameters</summary>
        /// <param name="fonts"></param>
        /// <returns>JObject.Merge can use</returns>
        public static JObject CreateFormatFonts(params JObject[] fonts)
        {
            JArray jaFonts = new JArray();
            // Fonts with no properties are dropped, so an empty font object adds nothing to the
            // array. The array itself is always present, even when it is empty.
            jaFonts.AddRange(fonts.Where(c => c.HasValues));
            return new JObject(new JProperty("format_fonts", jaFonts));
        }

        /// <summary>
        /// Export DBL model rights holder for use with JObject.Merge
        /// </summary>
        /// <param name="dblOrg">rights holder</param>
        /// <returns>JObject.Merge can use</returns>
        public static JObject ExportRightsHolder(IRightsholder dblOrg)
        {
            JObject jOrg = new JObject();

            // Don't throw NRE if values are null

            jOrg["uid"] = dblOrg.Uid;
            // Empty fields are left out instead of written, unlike uid, which is always set even
            // when it is null.
            JsonServices.AddIfNonEmptyValue(jOrg, "abbr", dblOrg.Abbr);
            JsonServices.AddIfNonEmptyValue(jOrg, "name", dblOrg.Name);
            JsonServices.AddIfNonEmptyValue(jOrg, "nameLocal", dblOrg.NameLocal);
            JsonServices.AddIfNonEmptyValue(jOrg, "url", dblOrg.Url);

            return jOrg;
        }

        /// <summary>
        /// Export DBL model rights holders for use with JObject.Merge
        /// </summary>
        /// <param name="rhs">rights holders</param>
        /// <returns>JObject.Merge can use</returns>
        public static JObject ExportRightsHolders(params IRightsholder[] rhs)
        {
            JObject rightsHoldersPropertyJObject = new JObject();
            rightsHoldersPropertyJObject.Add("agencies_rightsHolders",
                new JArray(rhs.Select(ExportRightsHolder)));
            return rightsHoldersPropertyJObject;
        }

        /// <summary>
        /// Export a DBL model contributor for use with JObject.Merge
        /// </summary>
        /// <param name="c"></param>
        /// <returns>JObject.Merge can use</returns>
        public static JObject ExportContributor(IContributor c)
        {
            JObject jCont = new JObject();

            // Don't throw NRE if values are null

            jCont["uid"] = c.Uid;
            jCont["name"] = c.Name;
            jCont["content"] = c.Content;
            JsonServices.AddValueIfTrue(jCont, "publication", c.Publication, c.Publication);
            JsonServices.AddValueIfTrue(jCont, "management", c.Management, c.Management);
            JsonServices.AddValueIfTrue(jCont, "finance", c.Finance, c.Finance);
            JsonServices.AddValueIfTrue(jCont, "qa", c.Qa, c.Qa);
            return jCont;
        }

        /// <summary>
        /// Export a list of DBL model contributors for use with JObject.Merge
        /// </summary>
        /// <param name="contributors"></param>
        /// <returns>JObject.Merge can use</returns>
        public static JObject ExportContributors(params IContributor[] contributors)
        {
            JObject contributorsPropertyJObject = new JObject();
            contributorsPropertyJObject.Add("agencies_contributors", new JArray(
                contributors.Select(ExportContributor)));
            return contributorsPropertyJObject;
        }

        /// <summary>
        /// Creates the defaults property, which is based on a json model completed so far.
        /// </summary>
        public static JObject ExportDefaults(JObject typeSignature, SmartFormatter smart)
        {
            // The defaults template is filled from the type signature. Its output has to parse as
            // a JSON object.
            string typeDefaults = MetadataTemplateServices.SmartFormatData(typeSignature, "\\{{:template(defaults)}\\}", JsonServices.DeserializeData, null, smart);
            return JObject.Parse(typeDefaults);
        }

        /// <summary>
        /// Puts the code into the json statement, which is deprecated, but required for RTD validation software 5.1.  
        /// </summary>
        /// <param name="isoCode"></param>
        public static JObject CreateLanguageIso(string isoCode)
        {
            return JsonServices.CreateKeyValue("language_iso", isoCode);
        }

        /// <summary>
        /// Puts the language name into the json model, which is needed for the language statement.
        /// </summary>
        /// <param name="langName"></param>
        /// <returns></returns>
        public static JObject CreateLanguageName(string langName)
        {
            return JsonServices.CreateKeyValue("language_name", langName);
        }

        /// <summary>
        /// Puts the ldml into the json model, which is needed for the language statement.
        /// </summary>
        /// <param name="langLdml"></param>
        /// <returns></returns>
        public static JObject CreateLanguageLdml(string langLdml)
        {
            return JsonServices.CreateKeyValue("language_ldml", langLdml);
        }

        /// <summary>
        /// Puts the language nameLocal into the json model, which is needed for the language statement.
        /// </summary>
        /// <param name="nameLocal"></param>
        /// <returns></returns>
        public static JObject CreateLanguageNameLocal(string nameLocal)
        {
            return JsonServices.CreateKeyValue("language_nameLocal", nameLocal);
        }

        /// <summary>
        /// Puts the language rod into the json model.
        /// </summary>
        /// <param name="langRod"></param>
        /// <returns></returns>
        public static JObject CreateLanguageRod(string langRod)
        {
            return JsonServices.CreateKeyValue("language_rod", langRod);
        }

        /// <summary>
        /// Puts the name into the json model.
        /// </summary>
        /// <param name="countryName"></param>
        /// <returns></returns>
        public static JObject CreateCountryName(string countryName)
        {
            return JsonServices.CreateKeyValue("name", countryName);
        }

        /// <summary>
        /// Puts the iso into the json model, which is needed for the country statement.
        /// </summary>
        /// <param name="countryIso"></param>
        /// <returns></returns>
        public static JObject CreateCountryIso(string countryIso)
        {
            return JsonServices.CreateKeyValue("iso", countryIso);
        }

        /// <summary>
        /// Creates json model of the specified country
        /// </summary>
        /// <returns>JObject with similar name from isocode</returns>
        public static JObject CreateCountry(string countryIso, string countryName = null)
        {
            JObject newCountry = CreateCountryIso(countryIso);
            // A missing or empty name is looked up from the ISO code, and that lookup includes
            // reserved and user-assigned code elements.
            if (string.IsNullOrEmpty(countryName))
            {
                countryName = MetadataTemplateServices.GetCountryNameIncludingReservedAndUserAssignedCodeElements(countryIso);
            }
            // The name is merged after the ISO code, so the result holds both "iso" and "name"
            // keys.
            JsonServices.MergeReplace(newCountry, CreateCountryName(countryName));
            return newCountry;
        }

        /// <summary>
        /// Takes an array of json models (JObject) with iso and returns a json model for the country array
        /// </summary>
        /// <param name="countries"></param>
        /// <returns></returns>
        public static JObject CreateCountries(params JObject[] countries)
        {
            JArray jaCountries = new JArray();
            // Country objects with no properties are dropped. With no countries left, the
            // "countries" property still appears, holding an empty array.
            jaCountries.AddRange(countries.Where(c => c.HasValues));
            return new JObject(new JProperty("countries", jaCountries));
        }

        // TO THE DBL FTP TEAM:
        // It really doesn't seem like we need granular control over the XHTML used in full statement and
        // promoVersionInfo.  From what I can tell users have no direct control over this.

        /// <summary>
        /// Creates a json model holding the given xhtml
        /// </summary>
        public static JObject CreateXhtml(string xhtml)
        {
            return JsonServices.CreateKeyValue("xhtml", xhtml);
        }

        /// <summary>
        /// Creates a json model for the value of Copyright --> Full statement
        /// </summary>
        // This does need to include XHTML (because a lot of our copyright statements include xhtml elements), 
        // but it's implicit according to the spec (so not actually needed for the metadata, but should review)
        public static JObject CreateCopyrightFullStatementContent(string xhtml)
        {
            JObject fullStatementJObject = new JObject();
            // The xhtml sits in a nested object under the "xhtml" key, not as a plain string.
            fullStatementJObject.Add("copyright_fullStatement", CreateXhtml(xhtml));
            return fullStatementJObject;
        }

        /// <summary>
        /// Creates a json model for the value of Promotion --> PromoVersionInfo
        /// </summary>
        public static JObject CreatePromotionPromoVersionInfo(string xhtml)
        {
            JObject promotionJObject = new JObject();
            // The layout matches the full statement: the xhtml is nested under an "xhtml" key.
            promotionJObject.Add("promotion_promoVersionInfo", CreateXhtml(xhtml));
            return promotionJObject;
        }

        /// <summary>Create a DBL metadata model revision and archive dates for use with JObject.Merge</summary>
        internal static JObject ExportMetadataToBeChangedByDbl(int revision, string dateArchivedTimestamp,
            string dateUpdatedTimestamp)
        {
            JObject jsonModel = new JObject(
                new JProperty("revision", revision));
            // Revision is always set. The archived and updated dates are added only when they are
            // non-empty, so a null dateArchived, as passed from ExportAndMergeSources, leaves that
            // key out.
            JsonServices.AddIfNonEmptyValue(jsonModel, "archiveStatus_dateArchived", dateArchivedTimestamp);
            JsonServices.AddIfNonEmptyValue(jsonModel, "archiveStatus_dateUpdated", dateUpdatedTimestamp);
            return jsonModel;
        }

        public static string GetBundleProducerValue()
        {
            // The producer string has the form product name, then "/", then product version, taken
            // from the running application.
            return Application.ProductName + "/" + Application.ProductVersion;
        }

        internal static JObject ExportApplicationSettings(string bundleProducer, string userNameOrDblEmail)
        {
            // Both keys are always written, even when the name or email is null.
            var jsonModel = new JObject(
                new JProperty("identification_bundleProducer", bundleProducer),
                new JProperty("archiveStatus_archivistName", userNameOrDblEmail));

            return jsonModel;
        }

        /// <summary>Create a json model for list of books with abbreviation, short, and long name</summary>
        // Create after book names have been determined so that the properties are not duplicated.  Note: format may be off.
        public static JObject ExportBooksToNames(IDictionary<string, BookNameInfo> includedBookNames)
        {
            JArray names = new JArray();
            foreach (KeyValuePair<string, BookNameInfo> bookNamePair in includedBookNames)
            {
                // Book ids pass through GetBookNameRef. A null abbreviation, short name or long
                // name becomes an empty string, so every entry has all four keys.
                var bookInfo = new JObject(
                    new JProperty("id", ScrTextToDBLMetadataJsonModelServices.GetBookNameRef(bookNamePair.Key)),
                    new JProperty("abbr", bookNamePair.Value.Abbreviation ?? ""),
                    new JProperty("short", bookNamePair.Value.ShortName ?? ""),
                    new JProperty("long", bookNamePair.Value.LongName ?? ""));
                names.Add(bookInfo);
            }
            return new JObject(new JProperty("names", names));
        }

        internal static JObject CreateManifestResourceAtom(string id, string checksum, long size, AtomStatus status)
        {
            var jo = new JObject(new JProperty("id", id),
                new JProperty("size", size),
                new JProperty("checksum", checksum));
            // The status is written in lower case and only when it is not None, so an atom with
            // status None has no "status" key at all.
            JsonServices.AddValueIfTrue(jo, "status", status.ToString().ToLowerInvariant(), status != AtomStatus.None);
            return jo;
        }

        /// <summary>
        /// Create a DBL metadata model manifest resource atom array
        /// </summary>
        /// <param name="manifestResource">manifest resource</param>
        /// <returns>DBL metadata model manifest resource atom array</returns>
        public static JObject ExportManifestResourceAtoms(IManifestResource manifestResource)
        {
            var atoms = new JArray();
            // Resources that carry atoms export each atom. Any other resource becomes a single
            // atom with id "1" that reuses the resource's own checksum and size, and it gets no
            // status.
            if (manifestResource is IManifestResourceWithAtoms atomManifestResource)
                atoms.AddRange(atomManifestResource.Atoms.Select(ExportManifestResourceAtom));
            else
            {
                // Still work for non-atom resources
                atoms.Add(CreateManifestResourceAtom("1", manifestResource.Checksum, manifestResource.Size,
                    AtomStatus.None));
            }

            return JsonServices.CreateKeyValue("atoms", atoms);
        }

        /// <summary>
        /// Create a DBL metadata model manifest resource atom
        /// </summary>
        /// <param name="atom">manifest resource atom</param>
        /// <returns>DBL metadata model manifest resource atom</returns>
        internal static JObject ExportManifestResourceAtom(IManifestResourceAtom atom)
        {
            return CreateManifestResourceAtom(atom.Id, atom.Checksum, atom.Size, atom.Status);
        }

        /// <summary>
        /// Create a DBL metadata model manifest resources array for use with JObject.Merge
        /// </summary>
        /// <param name="manifestResources">Manifest resources</param>
        /// <returns>JObject.Merge can use</returns>
        public static JObject ExportManifestResources(IList<IManifestResource> manifestResources)
        {
            var allResources = new JArray();

            foreach (var resource in manifestResources)
            {
                // Later keys win in this merge, so the atoms array is merged last beside the fixed
                // type "resource" and the resource's uri, size, checksum and mime type.
                JObject jobj = JsonServices.CreateWithMergeReplacements(
                    JsonServices.CreateKeyValue("type", "resource"),
                    JsonServices.CreateKeyValue("uri", resource.Uri),
                    JsonServices.CreateKeyValue("size", resource.Size),
                    JsonServices.CreateKeyValue("checksum", resource.Checksum),
                    JsonServices.CreateKeyValue("mimeType", resource.MimeType),
                    ExportManifestResourceAtoms(resource));

                allResources.Add(jobj);
            }

            return JsonServices.CreateKeyValue("manifest_resources", allResources);
        }

        /// <summary>
        /// Export DBL metadata model source property for use with JObject.Merge
        /// </summary>
        /// <param name="bundleCreator"></param>
        /// <param name="setDummyIfEmpty"></param>
        /// <returns>JObject.Merge can use</returns>
        public static JObject ExportSource(BundleCreator bundleCreator,
            bool setDummyIfEmpty = false /* Init create nya needs a placeholder */)
        {
            IList<string> outputFiles = bundleCreator.SourceFiles;

            var sourceBookCodesArray = new JArray();
            // Only canonical books are kept, sorted by book id with the default string order. The
            // array therefore does not depend on selection order.
            IEnumerable<string> sortedBookList = from book in bundleCreator.BooksToIncludeInSource.SelectedBookIds
                                                 where Canon.IsCanonical(book)
                                                 orderby book
                                                 select book;
            foreach (string bookId in sortedBookList)
            {
                sourceBookCodesArray.Add(bookId);
            }

            var sourceFilesArray = new JArray();
            foreach (string path in outputFiles)
            {
                string fileName = Path.GetFileName(path);
                string src = "source/" + fileName;
                // A role is chosen by exact file name. Only the file whose name equals
                // SourceZipName is marked as the zip; every other output file counts as a plain
                // source file.
                string role = fileName == bundleCreator.SourceZipName
                    ? "sourceZip"
                    : "sourceFile";

                var sourceFileStructureJobj = new JObject(
                    new JProperty("src", src),
                    new JProperty("role", role));

                sourceFilesArray.Add(sourceFileStructureJobj);
            }

            // The placeholder is added only when the caller asks for it and no source files exist.
            // It keeps source_structure from being empty.
            if (setDummyIfEmpty && sourceFilesArray.Count == 0)
            {
                JObject sourceFileStructureJobj = new JObject(
                    new JProperty("src", "source/dummy"),
                    new JProperty("role", "sourceFile"));
                sourceFilesArray.Add(sourceFileStructureJobj);
            }

            var jsonModel = new JObject(
                new JProperty("source_canonicalContent", sourceBookCodesArray),
                new JProperty("source_structure", sourceFilesArray));
            return jsonModel;
        }

        /// <summary>
        /// Export DBL metadata model publications for use with JObject.Merge
        /// </summary>
        /// <param name="publicationsFromBundleCreator">publications</param>
        /// <returns>JObject.Merge can use</returns>
        public static JObject ExportPublications(IList<IPublication> publicationsFromBundleCreator)
        {
            var publicationsJArray = new JArray();
            foreach (IPublication publication in publicationsFromBundleCreator)
            {
                // Null text fields become empty strings, so every publication always carries all
                // eight keys. Id and Default are written as they are.
                var publicationJobject = new JObject(
                    new JProperty("publication_id", publication.Id),
                    new JProperty("publication_default", publication.Default),
                    new JProperty("publication_name", publication.Name ?? ""),
                    new JProperty("publication_nameLocal", publication.NameLocal ?? ""),
                    new JProperty("publication_description", publication.Description ?? ""),
                    new JProperty("publication_descriptionLocal", publication.DescriptionLocal ?? ""),
                    new JProperty("publication_abbreviation", publication.Abbreviation ?? ""),
                    new JProperty("publication_abbreviationLocal", publication.AbbreviationLocal ?? ""));
                publicationsJArray.Add(publicationJobject);

                //  Required - these books are included in the publication
                JArray canonicalContents = new JArray();
                // Book codes are copied in the order the publication supplies them, with no
                // filtering or sorting, unlike the source canonical content.
                canonicalContents.AddRange(
                    publication.CanonicalContentBookCodes.Select(bc => (JToken)bc));

                publicationJobject.Add("publication_canonicalContent", canonicalContents);

                //  Required - the structure of the resource(s) used by the publication
                JArray structure = new JArray();

                foreach (IPublicationContent content in publication.StructureContent)
                {
                    JObject contentDefinition = new JObject(new JProperty("type", "content"));
                    JsonServices.AddIfNonEmptyValue(contentDefinition, "name", content.Name);
                    JsonServices.AddIfNonEmptyValue(contentDefinition, "src", content.Src);
                    JsonServices.AddIfNonEmptyValue(contentDefinition, "srcPart", content.SrcPart);
                    JsonServices.AddIfNonEmptyValue(contentDefinition, "role", content.Role);
                    structure.Add(contentDefinition);
                }

                publicationJobject.Add("publication_structure", structure);
            }
            return new JObject(new JProperty("publications", publicationsJArray));
        }

        /********************** Export and create json for a bundle ***************************/

        /// <summary>
        /// Combines sources and updates the template with smart to a merged and ready-to-merge JObject. Templates
        /// that aren't associated with a source are optional.
        /// </summary>
        public static JObject MergeSourcesAndApplyUpdates(SmartFormatter smart, 
            params MetadataTemplateServices.MetadataSourceAndReplacementTemplate[] metadataSourcesAndUpdates)
        {
            // Each source is added before its applied template, so that in the final merge the
            // template output replaces the raw source values. A later pair in the parameter list
            // replaces an earlier pair.
            var sourcesAndMergeTemplates = new List<JObject>();

            // The metadata sources and templates (which contain data from source as well as constants).  The order
            // provided determines the priority of sources.
            foreach (var sourceAndMergeTemplate in metadataSourcesAndUpdates)
            {
                JObject source = sourceAndMergeTemplate.MetadataSource;
                string template = sourceAndMergeTemplate.ReplacementTemplate;

                sourcesAndMergeTemplates.Add(source);

                // A null or empty template means the source is merged exactly as given, with no
                // registry replacement applied.
                if (!String.IsNullOrEmpty(template))
                {
                    JObject jobjTemplate = MetadataTemplateServices.ApplyRegistryReplacementTemplates(smart, 
                        new MetadataTemplateServices.MetadataSourceAndReplacementTemplate(source, template));
                    sourcesAndMergeTemplates.Add(jobjTemplate);
                }
            }

            // This builds one object in list order. For example, sources A then B with template TA
            // give the merge order A, TA, B, so B wins any key it shares with TA.
            return JsonServices.CreateWithMergeReplacements(sourcesAndMergeTemplates.ToArray());
        }

        /// <summary>
        /// Extracts all json metadata from the Harness and sources, adds typeSignature-based
        /// defaults and any additional constants, and returns the merged json model used for init create bundle and
        /// "merge the values with each file" for update bundle.
        /// </summary>
        public static JObject ExportAndMergeSources(SmartFormatter smart, XElement xeBase,
            JObject ptregProjectMetadata, JObject ptregProgressMetadata, int revision, string bundleProducer, 
            string typeMedium, string dateUpdated, string userNameOrEmail, JObject rightsHolders, 
            JObject formSuppliedSettings, string appliesToRunTimeSettings = "runTimeSettings")
        {
            // The existing metadata XML is turned into the JSON model first. The rest is then
            // built by CreateJsonModel with no archive date.
            JObject jsonModelFromDblMetadata = DBLMetadataXmlToJsonModelServices.Export(xeBase, smart, "{:template(dblMetadataModelJson)}");

            JObject jsonModel = CreateJsonModel(smart, typeMedium, jsonModelFromDblMetadata,
                ptregProjectMetadata, ptregProgressMetadata, revision, 
                bundleProducer, null, dateUpdated, userNameOrEmail, rightsHolders, formSuppliedSettings, appliesToRunTimeSettings);
            return jsonModel;
        }

        /// <summary>
        /// Create the merged json model used during init bundle creation. 
        /// Use when smarted settings template are already stored to disk.
        /// Both ExportAndMergeSources and updateBundleMetadata use this function.
        /// </summary>
        public static JObject CreateJsonModel(SmartFormatter smart, string typeMedium, 
            JObject jsonModelFromDblMetadata, JObject ptregProjectMetadata, 
            JObject ptregProgressMetadata, int revision, string bundleProducer,
            string dateArchived, string dateUpdated, string userNameOrEmail, 
            JObject rightsHolders, JObject formSuppliedSettings, 
            string appliesToRunTimeSettings = "runTimeSettings")
        {
            // The type signature has to be built before the defaults, because the defaults
            // template is filled from it.
            JObject typeSignature = CreateTypeSignature(typeMedium, smart);
            JObject defaults = ExportDefaults(typeSignature, smart);

            JObject commonSettings = MergeCommonSettings(smart, ptregProjectMetadata, ptregProgressMetadata,
                revision, bundleProducer, dateArchived, dateUpdated,
                userNameOrEmail, rightsHolders, formSuppliedSettings, appliesToRunTimeSettings);

            // Merge order sets priority, and later objects replace earlier keys. The type defaults
            // give way to the values from the existing DBL metadata. Those give way to the type
            // signature, and the type signature gives way to the run-time and registry settings.
            // The rights holders are merged last so they win over everything else.
            JObject merged = JsonServices.CreateWithMergeReplacements(defaults, jsonModelFromDblMetadata, typeSignature,
                commonSettings, rightsHolders);
            return merged;
        }

        /// <summary>
        /// Merges maintained sources to the json model (which itself starts from defaults as well as from the metadata) 
        /// </summary>
        private static JObject MergeCommonSettings(SmartFormatter smart, JObject ptregProjectMetadata, 
            JObject ptregProgressMetadata, int revision, string bundleProducer, string dateArchived, 
            string dateUpdated, string userNameOrEmail, JObject rightsHolders, 
            JObject formSuppliedSettings, string appliesToRunTimeSettings = null)
        {
            JObject jobjRunTimeSettings =
                CreateRunTimeSettingsJsonModel(dateArchived, dateUpdated, revision, bundleProducer,
                    userNameOrEmail, formSuppliedSettings);

            //  The branch/tag isn't am explicit parameter to ExportAndMergeSources - it's generated in
            //  InitCreateBundleModel and put directly into ptregData
            JObject ptregMetadata = MetadataTemplateServices.ApplyRegistryReplacementTemplates(smart,
                    new MetadataTemplateServices.MetadataSourceAndReplacementTemplate(
                        ptregProjectMetadata, "registry.paratext.org/api8/projects"),
                    new MetadataTemplateServices.MetadataSourceAndReplacementTemplate(
                        ptregProgressMetadata, "registry.paratext.org/api8/projects/{guid}/progress"),
                    new MetadataTemplateServices.MetadataSourceAndReplacementTemplate(
                        jobjRunTimeSettings, appliesToRunTimeSettings));

            // The run-time settings are merged first so that the values the registry templates
            // derive from them, and the rights holders after that, replace them. The rights
            // holders are merged here and again in CreateJsonModel, so they stay on top at both
            // levels.
            JObject jobjCommonSettings = JsonServices.CreateWithMergeReplacements(
                jobjRunTimeSettings, ptregMetadata, rightsHolders);
            return jobjCommonSettings;
        }
    }
}
