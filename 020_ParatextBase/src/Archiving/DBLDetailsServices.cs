/*
 * Builds the DBL metadata XML for an archive entry of the bundle creator's entry type.
 * GetResultsMetadata may fetch the linked text entry's metadata from DBL and picks a source
 * document through GetSourceMetadata. It then turns that source into a JSON model, merges in data
 * built from the BundleCreator and any caller data, and converts the model back to XML. All DBL
 * fetches go through GetDBLMetadata, which reports failures as InvalidOperationException with
 * localized messages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using NetLoc;
using Newtonsoft.Json.Linq;
using Paratext.Data;
using Paratext.Data.Archiving;
using Paratext.Data.DBLServices;
using Paratext.Data.Users;
using PtxUtils.Progress;
using SIL.Scripture;
using SmartFormat;

namespace Paratext.Base.Archiving
{
    public class DBLDetailsServices
    {
        /// <summary>
        /// Holds the result of the latest GetResultsMetadata call and is set on both of its return
        /// paths.
        /// </summary>
        private XmlDocument metadata;

        /// <summary>
        /// Returns workspaceMetadata unchanged when its version already matches the template
        /// version for the entry type. Otherwise it builds fresh metadata, stores it in the field
        /// and returns it.
        /// </summary>
        public XmlDocument GetResultsMetadata(HexId dblTextId, HexId dblExistingNonTextEntryId, XmlDocument workspaceMetadata, DBLUser user,
            BundleCreator bundleCreator, BookSet booksInSource, JObject dataToMerge = null)
        {
            XmlDocument textMetadata = null;
            DBLMetadata currentMetadata = null;
            // When dblTextId is null, no text metadata is fetched, and no source relationship is
            // added later.
            if (dblTextId != null)
            {
                textMetadata = GetDBLMetadata(user, dblTextId, "latest", Archiver.EntriesApiSelection.OwnedEntries);
            }

            if (textMetadata != null)
            {
                currentMetadata = DBLMetadata.Create(textMetadata);
                // The linked entry must be a text entry; if DBLMetadata.Create returns null, this
                // check is skipped.
                if (currentMetadata != null && currentMetadata.TypeMedium != "text")
                {
                    throw new InvalidOperationException(Localizer.Str("DBLDetailsServices_1", "Not a text entry"));
                }
            }

            string importedDBLMetadataVersion = DBLMetadataJsonModelToXmlServices.DBLMetadataTemplateVersion(bundleCreator.EntryType);
            // The early return skips all merging, so dataToMerge, bookNamesDataObject and the
            // other objects built below have no effect in this case.
            if (workspaceMetadata != null
                && DBLMetadata.Create(workspaceMetadata).Version == importedDBLMetadataVersion)
            {
                // No changes will be made to XML so just send it back.
                metadata = workspaceMetadata;
                return workspaceMetadata;
            }

            var sourceMetadata = GetSourceMetadata(dblExistingNonTextEntryId, workspaceMetadata, user, bundleCreator.EntryType, textMetadata);

            // Only a new entry, one with no existing id, gets root attributes with a freshly
            // generated DBL id.
            var rootAttributes = (dblExistingNonTextEntryId == null)
                ? DBLMetadataJsonModelServices.CreateDBLRootAttributes(CreateRandomDBLGuid())
                : null;

            JObject archivistCommentsDataObject = DBLMetadataJsonModelServices.CreateArchivistComments("");
            // Records the fetched text entry, by its id and revision, as the "source"
            // relationship; it stays null when no text metadata was found.
            JObject relationshipsDataObject = (currentMetadata != null)
                ? DBLMetadataJsonModelServices.CreateRelationships(
                    currentMetadata.Id, currentMetadata.Revision, type: "text", relationType: "source")
                : null;
            var smartFormatter = MetadataTemplateServices.CreateSmartFormatter();

            JObject jsonNonDefaultDataObject = JsonServices.CreateWithMergeReplacements(
                rootAttributes, archivistCommentsDataObject, relationshipsDataObject);

            string archiveBundleProducerValue = DBLMetadataJsonModelServices.GetBundleProducerValue();

            // Book names are exported from an empty dictionary, so no book-name entries come from
            // here.
            JObject bookNamesDataObject = DBLMetadataJsonModelServices.ExportBooksToNames(
                new Dictionary<string, BookNameInfo>());
            JObject manifestResourcesDataObject = DBLMetadataJsonModelServices.ExportManifestResources(bundleCreator.ManifestResources);
            JObject sourceDataObject = DBLMetadataJsonModelServices.ExportSource(bundleCreator);
            JObject publicationsDataObject = DBLMetadataJsonModelServices.ExportPublications(bundleCreator.Publications);
            JObject progressDataObject = DBLMetadataJsonModelServices.CreateProgress(null);

            // Combines the section objects into one data object; relationshipsDataObject,
            // rootAttributes and dataToMerge may be null here.
            var updatedBookData = JsonServices.CreateWithMergeReplacements(
                bookNamesDataObject,
                manifestResourcesDataObject,
                sourceDataObject,
                publicationsDataObject,
                progressDataObject,
                jsonNonDefaultDataObject,
                dataToMerge
            );

            var sourceXElement = sourceMetadata.XmlDocumentToXElement();
            // With no source element, jsonDBLMetaDataFromSource is null and CreateJsonModel
            // receives null.
            JObject jsonDBLMetaDataFromSource = sourceXElement != null 
                ? DBLMetadataXmlToJsonModelServices.Export(sourceXElement, smartFormatter,
                    "{:template(dblMetadataModelJson)}") 
                : null;

            // The "o" format gives an ISO 8601 round-trip UTC timestamp.
            var dateArchived = DateTimeOffset.UtcNow.ToString("o");
            // New entries use the current time as the bundle date. Existing ones keep
            // archiveStatus_dateArchived from the source JSON, or null if that key is absent.
            var archiveBundleDateToUse = dblExistingNonTextEntryId == null ? dateArchived : JsonServices.GetString(
                jsonDBLMetaDataFromSource, "archiveStatus_dateArchived", null);

            var username = user?.Username;
            // A missing or blank DBL username falls back to the registered default user's name.
            if (string.IsNullOrWhiteSpace(username))
                username = RegistrationInfo.DefaultUser.Name;
            
            var newDBLMetadataJson = DBLMetadataJsonModelServices.CreateJsonModel(smartFormatter,
                bundleCreator.EntryType, jsonDBLMetaDataFromSource,
                null, null, 0, archiveBundleProducerValue,
                archiveBundleDateToUse, dateArchived, username, null, 
                updatedBookData, null);
            
            // Generate and store the updated XML metadata
            metadata = Export(DBLMetadataJsonModelToXmlServices.Export(newDBLMetadataJson, smartFormatter));
            return metadata;
        }

        /// <summary>
        /// Priority order: workspaceMetadata, then the existing entry fetched from DBL, then
        /// textMetadata. It returns null only when all three are absent.
        /// </summary>
        private static XmlDocument GetSourceMetadata(HexId dblExistingNonTextEntryId, XmlDocument workspaceMetadata, DBLUser user,
            string metadataType, XmlDocument textMetadata, string revision = "latest")
        {
            // Select appropriate metadata source
            if (workspaceMetadata != null)
            {
                return workspaceMetadata;
            }

            XmlDocument attachmentMetadata = null;
            if (dblExistingNonTextEntryId != null)
            {
                attachmentMetadata = GetDBLMetadata(user, dblExistingNonTextEntryId, revision,
                    Archiver.EntriesApiSelection.ArchivableEntries);
                DBLMetadata currentMetadata = DBLMetadata.Create(attachmentMetadata);
                // The fetched entry's medium must equal the requested entry type, or the call
                // throws before anything is returned.
                if (currentMetadata.TypeMedium != metadataType)
                {
                    throw new InvalidOperationException(
                        string.Format(Localizer.Str("DBLDetailsServices_2", "Not an {0} entry"), metadataType));
                }
            }

            return attachmentMetadata ?? textMetadata;
        }

        /// <summary>
        /// Generates a new HexId and converts it to DBL id form.
        /// </summary>
        public static HexId CreateRandomDBLGuid()
        {
            var newId = HexId.CreateNew();
            return newId.MakeDBLId();
        }

        /// <summary>
        /// Fetches one revision of an entry's metadata and parses it as XML. Every failure,
        /// including a null response, surfaces as InvalidOperationException.
        /// </summary>
        private static XmlDocument GetDBLMetadata(DBLUser user, HexId dblId, string revision,
            Archiver.EntriesApiSelection entriesApiSelection =
                Archiver.EntriesApiSelection.ArchivableEntries)
        {
            string metadataContent = null;
            try
            {
                // Runs the request under a non-cancelable progress display; the lambda hands the
                // result out through the captured metadataContent.
                ProgressUtils.Execute(Localizer.Str("DBLDetailsServices_3", "Requesting Metadata from DBL"),
                    CancelModes.NonCancelable,
                    () =>
                    {
                        var archiver = new Archiver(user);
                        metadataContent = archiver.GetMetadata(dblId, revision, true, entriesApiSelection);
                    }, false);
            }
            catch (CannotConnectException)
            {
                throw new InvalidOperationException(Localizer.Str("DBLDetailsServices_4", "Unable to connect to DBL."));
            }
            catch (HttpException exc)
            {
                // A 404 means the entry does not exist. Any other HTTP status is reported as a
                // server error with the exception's message.
                if (exc.Code == HttpStatusCode.NotFound)
                {
                    throw new InvalidOperationException(Localizer.Str("DBLDetailsServices_5", "DBL Project not found"));
                }

                throw new InvalidOperationException(
                    Localizer.Str("DBLDetailsServices_6", "DBL Server error") + $": {exc.Message}");
            }
            catch (Exception exc)
            {
                // This catch comes after the specific ones, so it wraps only errors they do not
                // handle.
                throw new InvalidOperationException(
                    Localizer.Str("DBLDetailsServices_7", "DBL Error") + $": {exc.Message}");
            }

            if (metadataContent == null)
            {
                throw new InvalidOperationException(string.Format(
                    Localizer.Str("DBLDetailsServices_8", "Unexpected Error receiving DBL {0} Metadata"), dblId));
            }

            var dblMetadata = new XmlDocument();
            // LoadXml throws XmlException if the returned content is not well-formed XML; that
            // error is not wrapped.
            dblMetadata.LoadXml(metadataContent);
            return dblMetadata;
        }

        /// <summary>
        /// Converts the XElement produced by the JSON-to-XML export into the XmlDocument form that
        /// callers receive.
        /// </summary>
        internal static XmlDocument Export(XElement metadata)
        {
            return metadata.XElementToXmlDocument();
        }
    }
}
