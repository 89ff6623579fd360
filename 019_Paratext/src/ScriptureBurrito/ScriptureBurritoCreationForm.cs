using HeyRed.Mime;
using NetLoc;
using Newtonsoft.Json.Linq;
using Paratext.Base.Themes.HtmlUI;
using Paratext.Data;
using Paratext.Data.RegistryServerAccess;
using Paratext.Data.Users;
using Paratext.ScriptureBurrito.Metadata;
using Paratext.SubsystemInterfaces;
using PtxUtils;
using PtxUtils.Progress;
using PtxUtils.UI.Winforms;
using SIL.Scripture;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using HelpSystem;

namespace Paratext.ScriptureBurrito
{
    /// <summary>
    /// Form UI for interacting with Scripture Burrito Create functionality
    /// </summary>
    public partial class ScriptureBurritoCreationForm : Form, IModalWindow
    {
        /// <summary>
        /// Project being exported; every relative path here is resolved against its Directory or
        /// its FileManager.
        /// </summary>
        private readonly ScrText scrText;
        /// <summary>
        /// Relative to the project directory; holds the metadata file and an "ingredients"
        /// subfolder, and is the folder opened in the shell after a successful export.
        /// </summary>
        private readonly string burritoRelFolderPath = Path.Combine("local", "burrito");

        /// <summary>
        /// .ctor
        /// </summary>
        public ScriptureBurritoCreationForm(ScrText scrText)
        {
            this.scrText = scrText;

            InitializeComponent();

            // The designer title contains a {0} placeholder, so this must run after
            // InitializeComponent has set Text.
            Text = string.Format(Text, scrText.Name);
            string infoText = Localizer.Str("ScriptureBurritoCreationForm_1", "A Scripture Burrito is a data format that allows interchanging Scripture with other applications. ");
            string moreInfo = Localizer.Str("ScriptureBurritoCreationForm_2", "More info...");
            // The link span's target is "show:Info", but lblInfo_LinkClicked ignores the target.
            lblInfo.SetSpans(
                new LabelTextSpan(infoText, null, null),
                new LabelLinkSpan("show:Info",
                    new LabelTextSpan(moreInfo, null, new TextStyle("text_link"))),
                new LabelTextSpan(".", null, null));
            // Without a valid registered license the checkbox is disabled and keeps its designer
            // default of unchecked, so CreateBurrito skips the Registry lookup.
            chkBxLoadMetadataFromRegistry.Enabled = scrText.Permissions.LicenseType.IsValidRegisteredProject();
        }

        #region IModalWindow implementation

        /// <summary>
        /// Call this method to show this form modally.
        /// </summary>
        /// <remarks>
        /// The window is owned by the <paramref name="owningControl" />.
        /// The <see cref="AlertResult" /> return value indicates whether the
        /// user pressed one of the "action" buttons to close the dialog, and
        /// if so, which button was pressed. Note that this window's
        /// DialogResult will be set when the user presses one of the "action"
        /// buttons.
        /// </remarks>
        public AlertResult ShowModalWindow(IComponent owningControl = null)
        {
            // A non-Control owner becomes null, so the dialog then opens without an owner; the
            // resulting DialogResult is mapped to an AlertResult.
            return (ShowDialog(owningControl as Control)).ToAlertResult();
        }

        #endregion


        /// <summary>
        /// The button's DialogResult is OK, so the modal form closes once this handler returns,
        /// whether or not the export succeeded.
        /// </summary>
        private void btnCreateSB_Click(object sender, EventArgs e)
        {
            // Both the metadata serialization and every ingredient copy write into this folder, so
            // it has to exist first.
            scrText.FileManager.CreateDirIfNotExist(burritoRelFolderPath);
            // Assigned inside the progress lambda; null or empty after Execute means the inspector
            // reported no problem.
            string error = null;
            //Have to do this first so it gets included in the burrito
            var metadataPath = Path.Combine(burritoRelFolderPath, BurritoUtensils.metadataFileName);
            // The metadata is written to disk and then reopened from that file, so the inspector
            // checks exactly what was serialized rather than the object in memory.
            ProgressUtils.Execute("Preparing burrito ingredients...", () =>
            {
                //Create the burrito and write it out
                var metadata = CreateBurrito();
                metadata.Serialize(scrText, metadataPath);


                //Inspect the Inspector, check making sure everything is balanced nutritionally
                using (var metadataStream =
                    new FileStream(Path.Combine(scrText.Directory, metadataPath), FileMode.Open))
                {
                    error = FoodInspector.InspectBurrito(metadataStream);
                }
            });

            // An empty string from the inspector counts as success, the same as null.
            if (string.IsNullOrEmpty(error))
            {
                Alert.Show("Scripture Burrito successfully wrapped and exported!", "");
                Process.Start(Path.Combine(scrText.Directory, burritoRelFolderPath));
            }
            else
                Alert.Show("Error occurred while preparing burrito:\n" + error,
                    "Paratext", AlertButtons.OK, AlertLevel.Error);
        }

        /// <summary>
        /// Any link in the label opens the same help topic.
        /// </summary>
        private void lblInfo_LinkClicked(string target)
        {
            HelpSystemAccess.ShowHelpBrowserWindow(this, "cb4bef6b096b");
        }

        #region Create Burrito

        /// <summary>
        /// Ingredient files are copied into the burrito folder as a side effect here, but the
        /// metadata file itself is written by the caller.
        /// </summary>
        private SBMetadata CreateBurrito()
        {
            //Initialize all commonly used Mime types
            BurritoUtensils.InitializeMimeTypes(scrText);
            var metadata = new SBMetadata(scrText);

            //Paratext metadata
            //This is a required IdAuthority for SB
            metadata.IdAuthorities.Add("ptx",
                new IdAuthority("http://www.paratext.org", "Paratext application"));

            //SB Ids that are embedded in this SR project
            var upstreamSBIds = BurritoUtensils.GetSBIds(scrText);
            // Upstream stays at its SBMetadata default when the project holds no embedded ids;
            // otherwise each id becomes a one-element array under its key.
            if (upstreamSBIds.Count > 0)
                metadata.Identification.Upstream = upstreamSBIds.ToDictionary(kvp => kvp.Key, kvp => new[] { kvp.Value });

            //Grab metadata from Registry
            if (chkBxLoadMetadataFromRegistry.Checked)
                GetMetadataFromRegistry(metadata);

            //Localized Names
            var bookNameLocale = (ScriptureBurrito.Metadata.LanguageCode)scrText.Settings.LanguageID;
            // Books with no name set or an empty short name are skipped; the abbreviation and long
            // name are passed as null unless set.
            foreach (var bookInfo in scrText.BookNames.GetBookNames().Where(bi => bi.AnyNameSet && 
                                                                               !String.IsNullOrEmpty(bi.ShortName)))
            {
                var burritoBookName = new Name(bookNameLocale, bookInfo.ShortName,
                    bookInfo.AbbreviationSet ? bookInfo.Abbreviation : null,
                    bookInfo.LongNameSet ? bookInfo.LongName : null);
                metadata.LocalizedNames.Add(bookInfo.BookCode, burritoBookName);
            }
            
            //Ingredients
            //Localization (a project without a language file goes without: its importer finds the language by its tag)
            if (File.Exists(scrText.LdmlPath))
                AddIngredient(scrText.LdmlPath, metadata, role: IngredientRole.Localedata);
            //Versification
            var versification = new SBVersification(scrText);
            // Versification is written to the project root only long enough to be copied in as
            // ingredients/versification.json, then deleted; the copy made by AddIngredient is what
            // stays in the burrito.
            versification.Serialize(scrText, "versification.json");
            AddIngredient(Path.Combine(scrText.Directory, "versification.json"), metadata,
                role: IngredientRole.Versification);
            scrText.FileManager.Delete("versification.json");


            //Project files (USFM)
            foreach (var usfmBook in scrText.BooksPresentSet.SelectedBookNumbers.Where(Canon.IsCanonical))
            {
                // Only canonical books are added; the returned ingredient gets its scope from the
                // standard book id, so book number 1 gives "GEN".
                var usfmIngredient = AddIngredient(scrText.BookFilePath(usfmBook), metadata);
                usfmIngredient.SetBookScope(Canon.BookNumberToId(usfmBook));
            }

            var roleManager = IngredientRoleManager.Get(scrText);
            //Shared files possibly defined in Ingredient Types document
            foreach (var sBFilePath in scrText.FileManager.ProjectFiles("*", Path.Combine("shared", BurritoUtensils.burritoSharedDirectory)))
            {
                // Each file is keyed by its bare name both for the skip check and for the role
                // lookup.
                var fileName = Path.GetFileName(sBFilePath);
                // The role definition file is skipped with a case-insensitive match, so it never
                // becomes an ingredient itself.
                if (String.Equals(fileName, IngredientRoleManager.fileName,
                    StringComparison.OrdinalIgnoreCase)) continue;
                var filePath = Path.Combine(scrText.Directory, sBFilePath);
                var fileRole = roleManager.GetIngredientRole(fileName);
                // Using the file's own folder as the base puts it directly under ingredients/ with
                // only its file name, instead of repeating the shared path.
                AddIngredient(filePath, metadata, Path.GetDirectoryName(filePath), fileRole);
            }

            return metadata;
        }

        /// <summary>
        /// Copies the file into the burrito, records its MD5, size and MIME type, and registers it
        /// in metadata.Ingredients under a forward-slash path; the ingredient is returned so
        /// callers can set more fields such as book scope.
        /// </summary>
        private Ingredient AddIngredient(string ingredientFullPath, SBMetadata metadata,
            string baseDirectory = null, 
            Enum<IngredientRole> role = default(Enum<IngredientRole>))
        {
            // With the default base, paths are relative to the project directory.
            if (baseDirectory == null)
                baseDirectory = scrText.Directory;

            // For project folder P and file P\book.SFM this gives ingredients\book.SFM, and the
            // copy goes to P\local\burrito\ingredients\book.SFM.
            var relPathForBurrito = Path.Combine("ingredients",
                FileUtils.RelativeFileName(baseDirectory, ingredientFullPath));
            var fullPathInBurrito = Path.Combine(scrText.Directory, burritoRelFolderPath, relPathForBurrito);

            //Copy ingredient into burrito
            FileUtils.CopyFile(ingredientFullPath, fullPathInBurrito, true);

            var ingredient = new Ingredient();
            // The checksum is taken from the source file while the size below is read from the
            // copy.
            ingredient.Checksum[ChecksumType.MD5] = FileUtils.CalculateFileMD5(ingredientFullPath).ToLowerInvariant();
            ingredient.Size = FileUtils.GetFileSize(fullPathInBurrito);
            ingredient.MimeType = MimeTypesMap.GetMimeType(ingredientFullPath);
            // Role is only set when a role other than Enum<IngredientRole>.Null is passed.
            if (role != Enum<IngredientRole>.Null)
                ingredient.Role = (EnumWrapper < IngredientRole>)role;

            // Indexer assignment, so a second file mapping to the same path replaces the earlier
            // entry instead of throwing.
            metadata.Ingredients[relPathForBurrito.Replace('\\', '/')] = ingredient;
                //The spec requires URLs be used as paths, so we have to use forward slashes for ingredient paths
            return ingredient;
        }

        /// <summary>
        /// Converts a two-letter country code to a target area. Caller should Where() out null.
        /// </summary>
        private static TargetArea GetTargetForCountryCode(string code)
        {
            // Codes not found in Country.List give null, which the caller filters out.
            var country = Country.List.FirstOrDefault(c => c.TwoLetterCode == code);
            if (country == null)
                return null;
            var description = new LocalizedText(ScriptureBurrito.Metadata.LanguageCode.English, country.Name);
            return new TargetArea(new EnumWrapper<ScriptureBurrito.Metadata.CountryCode>(code), description);
        }

        #region Grab Metadata From Registry
        /// <summary>
        /// Fills metadata only for fields the Registry supplies; a null project info leaves the
        /// metadata unchanged.
        /// </summary>
        private void GetMetadataFromRegistry(SBMetadata metadata)
        {
            var registryMetadata = RegistryServer.Default.GetProjectInfo(scrText);
            if (registryMetadata == null)
                return;

            // Replaces TargetAreas with the recognized countries only; unknown codes are dropped.
            if (registryMetadata.Data["countries"] is JArray countryArray)
                metadata.TargetAreas = countryArray.Select(a => GetTargetForCountryCode(a.ToString())).Where(ta => ta != null).ToArray();

            if (registryMetadata.Copyright != null)
                metadata.Copyright = new Paratext.ScriptureBurrito.Metadata.Copyright(registryMetadata.Copyright);

            var agencies = GetAgencies(registryMetadata);
            // Agencies keeps its prior value when the Registry yields no usable agency.
            if (agencies.Length > 0)
                metadata.Agencies = agencies;

            // Scripture metadata
            var scriptureFlavor = metadata.Type.FlavorType.Flavor;

            var translationTypeStr = registryMetadata.Data["type_translationType"]?.ToString();
            if (translationTypeStr != null)
            {
                // Matching is exact and case-sensitive; any other value throws, which stops
                // CreateBurrito partway through.
                switch (translationTypeStr)
                {
                    case "New":
                        scriptureFlavor.TranslationType = TranslationType.New;
                        break;
                    case "First":
                        scriptureFlavor.TranslationType = TranslationType.First;
                        break;
                    case "Revision":
                        scriptureFlavor.TranslationType = TranslationType.Revision;
                        break;
                    case "Study / Help Material":
                        scriptureFlavor.TranslationType = TranslationType.StudyOrHelp;
                        break;
                    default:
                        throw new InvalidOperationException("Unexpected translation type from Registry: " + translationTypeStr);
                }
            }

            var typeAudienceStr = registryMetadata.Data["type_audience"]?.ToString();
            if (typeAudienceStr != null)
            {
                switch (typeAudienceStr)
                {
                    case "Children":
                        scriptureFlavor.Audience = AudienceType.Children;
                        break;
                    case "Basic":
                        scriptureFlavor.Audience = AudienceType.Basic;
                        break;
                    case "Common":
                        scriptureFlavor.Audience = AudienceType.Common;
                        break;
                    case "Common - Literary":
                        scriptureFlavor.Audience = AudienceType.CommonLiterary;
                        break;
                    case "Literary":
                        scriptureFlavor.Audience = AudienceType.Literary;
                        break;
                    // Both Registry spellings map to the same audience.
                    case "Liturgical":
                    case "Literary - Liturgical":
                        scriptureFlavor.Audience = AudienceType.Liturgical;
                        break;
                    default:
                        throw new InvalidOperationException("Unexpected translation audience from Registry: " + typeAudienceStr);
                }
            }
        }

        /// <summary>
        /// Contributors are added first with roles from their boolean flags, then rights holders
        /// and the rights administrator are merged into them by id, so one organization ends up as
        /// a single agency carrying all its roles.
        /// </summary>
        private static Agency[] GetAgencies(ProjectMetadata registryMetadata)
        {
            var agencies = new List<Agency>();

            // contributors
            if (registryMetadata.Data["agencies_contributors"] is JArray contributorsArray && contributorsArray.Count > 0)
            {
                // Array entries that are not JSON objects are ignored.
                foreach (var contributor in contributorsArray.OfType<JObject>())
                {
                    var roles = new List<EnumWrapper<AgencyRole>>();
                    // A missing flag yields null, which counts as false.
                    if (contributor["content"]?.Value<bool>() ?? false)
                        roles.Add(AgencyRole.Content);
                    if (contributor["finance"]?.Value<bool>() ?? false)
                        roles.Add(AgencyRole.Finance);
                    if (contributor["qa"]?.Value<bool>() ?? false)
                        roles.Add(AgencyRole.Qa);
                    if (contributor["management"]?.Value<bool>() ?? false)
                        roles.Add(AgencyRole.Management);
                    if (contributor["publication"]?.Value<bool>() ?? false)
                        roles.Add(AgencyRole.Publication);

                    // A contributor with no flags set is still added, with an empty role list,
                    // provided it has an id and a name.
                    var agency = CreateAgencyFromObject(contributor, roles.ToArray());
                    if (agency != null)
                        agencies.Add(agency);
                }
            }

            // right holders
            if (registryMetadata.Data["agencies_rightsHolders"] is JArray rightsHoldersArray && rightsHoldersArray.Count > 0)
            {
                foreach (var rightsHolder in rightsHoldersArray.OfType<JObject>())
                    AddOrUpdateAgency(agencies, rightsHolder, AgencyRole.RightsHolder);
            }

            // right administrator
            if (registryMetadata.Data["agencies_rightsAdmin"] is JObject rightsAdminObj)
                AddOrUpdateAgency(agencies, rightsAdminObj, AgencyRole.RightsAdmin);

            return agencies.ToArray();
        }
        private static void AddOrUpdateAgency(List<Agency> existingAgencies, JObject newAgency, EnumWrapper<AgencyRole> newAgencyRole)
        {
            // Uses the same "ptx::" prefix that CreateAgencyFromObject puts on the Id, so Registry
            // id "123" is matched against "ptx::123".
            var idToLookFor = "ptx::" +  newAgency["id"]?.ToString();
            var matchingAgency =  existingAgencies.Find(a => a.Id == idToLookFor);

            // A matching agency only gains the new role, which avoids adding a duplicate agency.
            if (matchingAgency != null)
                matchingAgency.AddRole(newAgencyRole);
            else
            {
                var agency = CreateAgencyFromObject(newAgency, newAgencyRole);
                if (agency != null)
                    existingAgencies.Add(agency);
            }
        }

        private static Agency CreateAgencyFromObject(JObject agencyJson, params EnumWrapper<AgencyRole>[] roles)
        {
            // The id and the name are both required; when either is missing, null is returned and
            // the callers skip the entry.
            var orgId = agencyJson["id"]?.ToString();
            var orgName = agencyJson["name"]?.ToString();
            if (orgId == null || orgName == null)
                return null;
            var agency = new Agency($"ptx::{orgId}",
                                    new LocalizedText(ScriptureBurrito.Metadata.LanguageCode.English, orgName),
                                    roles);
            // The abbreviation and the URL are optional and are only set when present.
            var abbr = agencyJson["abbr"]?.ToString();
            if (abbr != null)
                agency.Abbr = new LocalizedText(ScriptureBurrito.Metadata.LanguageCode.English, abbr);
            var url = agencyJson["url"]?.ToString();
            if (url != null)
                agency.Url = url;

            return agency;
        }

        #endregion Grab Metadata From Registry

        #endregion Create Burrito
    }
}
