using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NetLoc;
using Paratext.Data;
using PtxUtils;
using PtxUtils.Progress;

namespace Paratext.Base.Archiving
{
    public class GBCMetadataLoader
    {
        private RESTClient restClient;
        private List<GBCBible> bibles;
        private string dblemail;
        private string dblkey;
        private List<string> fieldsToLoad = new List<string>() { "", "" };
        private IList<GBCBible> biblesToAddToLoader = new List<GBCBible>();

        public GBCMetadataLoader(string dblemail, string dblkey, IList<GBCBible> biblesToAddToLoader = null)
        {
            this.dblemail = dblemail;
            this.dblkey = dblkey;
            if (biblesToAddToLoader != null)
                this.biblesToAddToLoader = biblesToAddToLoader;

            // All requests from this loader go to the registry server named by
            // InternetAccess.GBCServer.
            this.restClient = new RESTClient(InternetAccess.GBCServer, Paratext.Data.RegistryServerAccess.ApplicationProduct.DefaultVersion);
        }

        public static Uri GetUriToGBCEntryEditForm(HexId gbcId)
        {
            Uri gbcRoot = new Uri(InternetAccess.GBCServer);
            string subPage = $"gbc/static/app.html#/bibles/edit/{gbcId}";
            // Only the host of the server URI is kept and plain http is used, so any port or path
            // in GBCServer is dropped.
            return new Uri(new Uri("http://" + gbcRoot.Host), subPage);
        }

        /// <summary>
        /// Replaces the loaded list each time it is called; an empty iso code or a null dblId
        /// leaves that filter off the query.
        /// </summary>
        public void GetBibles(IEnumerable<string> fieldsToLoadData, string iso6393Code, HexId dblId = null)
        {
            List<string> parameters = new List<string>()
            {
                "dbl_email", dblemail,
                "dbl_key", dblkey,
                "fields", string.Join(",", fieldsToLoadData)
            };
            if (!string.IsNullOrEmpty(iso6393Code))
                parameters.AddRange(new[] { "language_iso", iso6393Code });

            if (dblId != null)
                parameters.AddRange(new[] { "identification_systemId[dbl]", dblId.ToString() });

            // Marks dbl_key as the field to treat specially when the request is traced, since it
            // carries the user's key.
            var result = restClient.Get(new RESTClient.CgiCallOptions() { UnsafeTraceField = "dbl_key" },"bibles", parameters.ToArray());
            JArray resultInJson = JArray.Parse(result);
            // Keeps a record unless it is only in bmt; a record that is also in dbl or tms stays
            // in the list.
            bibles = resultInJson.Select(j => new GBCBible((JObject)j)).Where(j => j.GetBool("in_bmt") == false || j.GetBool("in_dbl") == true || j.GetBool("in_tms") == true).ToList<GBCBible>();

            if (biblesToAddToLoader.Any())
            {
                // Extra records are added only when no fetched record has the same id; when
                // nothing was fetched, all of them are added.
                var newBiblesToLoad = bibles.Any()
                    ? biblesToAddToLoader.Except(bibles, new CompareGBCBibles())
                    : biblesToAddToLoader;
                bibles.AddRange(newBiblesToLoad);
            }
                    
        }

        public IEnumerable<GBCBible> Bibles
        {
            get { return bibles; }
        }

        /// <summary>
        /// Throws if GetBibles has not been called yet, because bibles is still null; returns null
        /// when nothing matches.
        /// </summary>
        public GBCBible FindBibleWithMatchingSystemId(GBCBible other)
        {
            return bibles.FirstOrDefault(gbcBible => gbcBible.HasMatchingSystemId(other));
        }

        public GBCBible GetBible(HexId id)
        {
            if (id == null)
                throw new ArgumentException("GBC Id should not be empty", nameof(id));

            // The email and key are put into the query string without URL encoding.
            var result = restClient.Get(new RESTClient.CgiCallOptions() { UnsafeTraceField = "dbl_key" }, $"bibles/{id}?dbl_email={dblemail}&dbl_key={dblkey}");
            var obj = JObject.Parse(result);

            // Older GBC terms 'contributor', 'publisher', and 'creator' are dropped
            string[] oldGbcKeys = new[] { "agencies_contributor", "agencies_publisher", "agencies_creator" };
            // These obsolete agency keys are stripped so they do not travel with later uploads.
            foreach (var key in oldGbcKeys)
            {
                if (obj.Property(key) != null)
                    obj.Property(key).Remove();
            }

            return new GBCBible(obj);
        }

        /// <summary>
        /// Returns the server's response on PUT; on POST it returns the new record serialized with
        /// its id and editable flag set.
        /// </summary>
        public string UploadBible(GBCBible gbcBible, bool skipLoadingAllBibles = false)
        {
            if (!skipLoadingAllBibles)
            {
                // Loads only the id and access fields, which is enough for system id matching.
                if (bibles == null)
                    GetBibles(GBCBible.PrimaryIdAndAccessFields, "");

                //emulate an id if id is not present and system id's match
                if (gbcBible.Id == null)
                {
                    GBCBible match = FindBibleWithMatchingSystemId(gbcBible);
                    // The caller's record takes the matched registry record's id, so the upload
                    // becomes a PUT of the caller's data.
                    if (match != null)
                        gbcBible = gbcBible.ReCreate(match.Id.ToString());
                }
            }

            //send a put with the Id if available
            if (gbcBible.Id != null)
                return PutBible(gbcBible);

            //create from scratch
            string id = PostBible(gbcBible);
            // The POST response is treated as the new id string.
            gbcBible = gbcBible.ReCreate(id);
            //this do not get computed, but are needed when generating a summary string
            gbcBible.Data["editable"] = true;
            return gbcBible.GetSerialized();
        }

        public string PutBible(GBCBible gbcBible)
        {
            var gbcId = gbcBible.Id;
            var result = restClient.PutFormData(new RESTClient.CgiCallOptions() { UnsafeTraceField = "dbl_key" },
                $"bibles/{gbcId}?dbl_email={dblemail}&dbl_key={dblkey}", gbcBible.ToString(), "json");
            return result;
        }
        public string PostBible(GBCBible gbcBible)
        {
            var result = restClient.PostJsonFormData(new RESTClient.CgiCallOptions(){UnsafeTraceField = "dbl_key"},
                $"bibles/?dbl_email={dblemail}&dbl_key={dblkey}",
                gbcBible.ToString());
            return result;
        }

        /// <summary>
        /// Fetch the GBCBible for the specified Id, but wrap the call in a Progress cancelable call.
        /// </summary>
        /// <param name="user"></param>
        /// <param name="idGbc"></param>
        /// <returns></returns>
        public static GBCBible FetchGBCBible(DBLUser user, HexId idGbc)
        {
            GBCBible gbcBible = null;
            var loader = new GBCMetadataLoader(user.Username, user.DBLKey);
            // Runs on the progress UI without a cancel button; any exception from GetBible is not
            // caught here.
            ProgressUtils.Execute(Localizer.Str("GBCMetadataLoader_1", "Fetching GBC Bible Metadata"), CancelModes.HideCancel, () =>
            {
                gbcBible = loader.GetBible(idGbc);
            }, false);
            return gbcBible;
        }

        public static void LoadBiblesWithCancelableProgress(string message, GBCMetadataLoader loader, string iso6393Code, HexId dblId = null, bool requestSummaryFields = true)
        {
            try
            {
                var fieldsToLoad = GBCBible.PrimaryIdAndAccessFields;
                if (requestSummaryFields)
                    fieldsToLoad = GBCBible.PrimaryIdAndAccessFields.Union(GBCBible.DefaultSummaryFields);

                PtxUtils.Progress.ProgressUtils.Execute(message
                        , PtxUtils.Progress.CancelModes.HideCancel
                        , () =>
                {
                    loader.GetBibles(fieldsToLoad, iso6393Code, dblId);
                }
                , false);
            }
            catch (PtxUtils.Progress.ProgressCancelledException)
            {
                // Allow progress cancelled exception to propagate.
                throw;
            }
            catch (Exception e)
            {
                string errorMessage = Localizer.Str("GBCMetadataLoader_2", "Could not query for GBC Bibles");

                if (dblId != null)
                {
                    string additional = string.Format(Localizer.Str("GBCMetadataLoader_3", " for {0} DBL Matches"),
                        dblId);
                    errorMessage += additional;
                }
                errorMessage += $":\n{e.Message}";
                PtxUtils.Alert.Show(errorMessage, Localizer.Str("GBCMetadataLoader_4", "If this error continues please complete Help > Give feedback to report a problem"));
                // The user is alerted and the error is then rethrown, so callers still see the
                // failure.
                throw;
            }
        }

        public static void UpdateGbcEntry(ref GBCBible gbcBible,
                                          XElement metadata,
                                          DBLUser user,
                                          JObject projectProgressInfo,
                                          out string errorMessage,
                                          Action<XElement, GBCBible, JObject> copyAllXmlMetadataToBible)
        {
            errorMessage = "";

            // Returns with an empty errorMessage when there is nothing to update or the server
            // overrides may not be compatible.
            if (gbcBible == null
                || InternetAccess.HasPotentiallyIncompatibleOverrideBetweenDBLAndGbcServers)
                return;

            try
            {
                if (!gbcBible.IsNew)
                {
                    // Now, ensure that values, if present in the GBC Entry
                    // but missing in the DBL Entry, are centralized
                    // to be written to GBC we must fetch the same record from GBC
                    var gbcEntry = FetchGBCBible(user, gbcBible.Id);
                    // The fetched record's data replaces the caller's, so the local metadata is
                    // merged on top of the current server state.
                    gbcEntry.CopyTo(gbcBible);
                }

                copyAllXmlMetadataToBible(metadata, gbcBible, projectProgressInfo);
            
                // gbcBible itself is not uploaded; a copy rebuilt from the XML metadata is.
                string serializedGBCEntry = CopyToGBCBibleAndPushToGBC(metadata, gbcBible, user);

                //the server response will have same id as gbcEntry if an id existed, or a new id for a new GBC record creation
                GBCBible pulledDownGBCEntry = new GBCBible(serializedGBCEntry);
                //copy back to gbcBible as there may be metadata removed when pushed to GBC, but not removed from DBL yet. 
                //Such metadata may have been pushed to GBC as an override. Don't copy back the defaultGBC entry.
                pulledDownGBCEntry.CopyTo(gbcBible);

            }
            catch (Exception e)
            {
                string additionalContext = "";
                // The exception may come from any step, including the fetch, so the message
                // depends only on the record's state.
                if (gbcBible.IsNew)
                    additionalContext = Localizer.Str("GBCMetadataLoader_5", "New GBC Entry could not be posted");
                else if (!gbcBible.GetBool("in_dbl"))
                {
                    additionalContext = Localizer.Str("GBCMetadataLoader_6", "GBC Entry {0} is missing a system id for DBL Entry {1}.\n");
                    additionalContext = string.Format(additionalContext, gbcBible.Id,
                        metadata?.Attribute("id")?.Value);
                }

                // Put a more specialized message in place if the error means we need to report more information to the user
                if (!string.IsNullOrEmpty(additionalContext))
                    errorMessage = string.Join("\n",
                        Localizer.Str("GBCMetadataLoader_7", "GBC Entry update failed:"),
                        additionalContext,
                        e.Message,
                        Localizer.Str("GBCMetadataLoader_8", "Please complete Help > Give feedback to report a problem if you continue to encounter this error."));
                else
                    errorMessage = e.Message;
            }
        }

        /// <summary>
        /// skipLoadingAllBibles is set, so a record without an id is POSTed as new and no system id
        /// match is tried.
        /// </summary>
        public static string CopyToGBCBibleAndPushToGBC(XElement xeMetadata, GBCBible gbcBible, DBLUser user)
        {
            // Copy to a new record that DOES NOT HAVE AN ID
            // We want a blank copy that gets computed only off of what the user
            // has reported/changed previously. This ensures that data we pieced together for
            // the new entry is not copied over to GBC which would undo work doen in GBC (e.g. removing an AgencyContact)
            // or override other system info "overreach" (e.g. typeOfVersion)
            var gbcEntryCopy = gbcBible.ReCreate();

            TextMetadataXmlFromScrTextToGbcJsonServices.Copy(xeMetadata,
                gbcEntryCopy,
                overrideBiblePropertiesFromTextMetadata: false);

            // We're done.  Push to GBC.
            var gbcMetadataLoader = new GBCMetadataLoader(user.Username, user.DBLKey);
            var response = gbcMetadataLoader.UploadBible(gbcEntryCopy, skipLoadingAllBibles: true);

            return response;
        }
        
        class CompareGBCBibles : IEqualityComparer<GBCBible>
        {
            public bool Equals(GBCBible x, GBCBible y)
            {
                // Records are equal only when their ids are equal; new records with null ids
                // compare equal to each other.
                return x.Id == y.Id;
            }

            public int GetHashCode(GBCBible codeh)
            {
                // Throws when Id is null, because GetHashCode is called on a null reference.
                return codeh.Id.GetHashCode();
            }
        }
    }
}
