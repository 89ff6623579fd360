/*
 * Imports a Scripture Burrito into a Paratext project, from either a loose folder (picked by its
 * metadata.json) or an archive. ProcessBurrito reads and validates the metadata, then looks for an
 * installed project that the burrito's identifiers match, or creates one through the project
 * properties dialog. While it holds a write lock on the whole project, it sets the settings,
 * stores the burrito identifiers and digests each ingredient into books, custom versification or
 * copied files. GetSBIds reads back the identifier setting written during import, and
 * GetMatchingProjectId uses it so a later import of the same burrito finds the same project.
 * InitializeMimeTypes must run before any ingredient is read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using HeyRed.Mime;
using Newtonsoft.Json;
using NetLoc;
using Paratext.Base;
using Paratext.Data;
using Paratext.Data.Languages;
using Paratext.Data.ProjectSettingsAccess;
using Paratext.ProjectMenu;
using Paratext.ScriptureBurrito.Metadata;
using Paratext.ToolsMenu;
using PtxUtils;
using PtxUtils.Progress;
using PtxUtils.UI;
using SIL.Scripture;

namespace Paratext.ScriptureBurrito
{
	public static class BurritoUtensils
	{
		/// <summary>
		/// Choosing a file with exactly this name (case-insensitive) selects a loose burrito; any
		/// other chosen file is opened as a zip.
		/// </summary>
		public const string metadataFileName = "metadata.json";
		public const string usfmMimeType = "text/x-usfm";
		public const string applicationXmlMimeType = "application/xml";
		/// <summary>
		/// Subfolder under the project's shared folder that receives non-book ingredients and the
		/// ingredient role map file.
		/// </summary>
		public const string burritoSharedDirectory = "Scripture Burrito";

		/// <summary>
		/// Returns the filled project, or null when the user cancels a dialog or validation fails;
		/// throws if the project write lock cannot be obtained or the project type is unknown.
		/// </summary>
		public static ScrText ProcessBurrito()
		{
			string burritoPath = PromptUserForBurritoLocation();
			if (burritoPath == null)
				return null;

			Burrito burrito;
			if (string.Equals(Path.GetFileName(burritoPath), metadataFileName, StringComparison.OrdinalIgnoreCase))
				burrito = new LooseBurrito(burritoPath);
			else
				burrito = new ZipBurrito(burritoPath);

			SBMetadata metadata = null;
			// Metadata is read under a progress dialog; a null result is reported to the user by
			// ValidateMetadata.
			ProgressUtils.Execute("Digesting Burrito", delegate { metadata = burrito.GetMetadata(); });

			if (!ValidateMetadata(metadata))
				return null;

			// When no installed project matches, the dialog below creates one, prefilled from the
			// first language, the flavor's project type and the localized names.
			var consumerProject = GetMatchingProjectId(metadata);
			var scrText = ScrTextCollection.FindById(consumerProject);
			if (scrText == null)
			{
				using (var form = new ProjectPropertiesForm(null))
				{
					var firstLanguage = metadata.Languages.First();
					form.ForceLanguageSelection(firstLanguage.Tag.BCP47Format, GetBestStr(firstLanguage.Name, Localizer.Default.LanguageId));
					form.ProjectTypeValue = GetProjectType(metadata.Type.FlavorType.Flavor.ProjectType);
					form.CanChangeProjectType = false;
					var longName = GetBestStr(metadata.Identification.Name, Localizer.Default.LanguageId);
					var shortName = GetBestStr(metadata.Identification.Abbreviation, Localizer.Default.LanguageId);
					// A non-null result means the burrito's abbreviation is not usable as a short
					// name, so one is derived from the long name.
					if (ParatextUtils.ValidateShortName(shortName) != null)
					{
						shortName = ProjectNameForm.FormTextNameAbbrev(longName);
					}
					form.SetProjectName(longName, shortName);
					if (form.ShowDialog() != DialogResult.OK)
						return null;
					scrText = form.Project;
				}
			}
			// The mime mappings must be registered before any ingredient is read or written below.
			InitializeMimeTypes(scrText);

			// The lock covers all the setting and book writes and is released in the finally block
			// even when a digest step throws.
			var writeLock = WriteLockManager.Default.ObtainLock(WriteScope.EntireProject(scrText), "");
			if (writeLock == null)
				throw new LockNotObtainedException(scrText.Name);

			// Obtained before the try block so that roles recorded by DigestRoughage can still be
			// saved after the project lock is released.
			var ingredientRoleManager = IngredientRoleManager.Get(scrText);

			try
			{
				string parentPTProj = "";
				HexId parentGuid = null;
				// Only the first relationship is used; if that project is not installed, the
				// parent name stays empty but the parsed GUID is still stored.
				if (metadata.Relationships != null)
				{
					var relationship = metadata.Relationships.First();
					parentGuid = HexId.FromStrSafe(relationship.Id);
					var parentScrText = ScrTextCollection.FindById(parentGuid);
					parentPTProj = parentScrText != null ? parentScrText.Name : "";
				}

				scrText.Settings.TranslationInfo = new TranslationInformation(
					GetProjectType(metadata.Type.FlavorType.Flavor.ProjectType), parentPTProj, parentGuid);

				// ValidateMetadata has already limited the major version to 2 or 3, so any value
				// other than 3 here means USFM 2.
				scrText.Settings.UsfmVersion = metadata.Type.FlavorType.Flavor.UsfmVersion.Major == 3
					? UsfmVersionOption.USFM3
					: UsfmVersionOption.USFM2;

				// Builds the string that GetSBIds parses: one entry per identification scope,
				// entries separated by U+FFFC and fields by U+FFFD in the order scope, key,
				// revision, timestamp. Only the first key of each scope is kept; for example scope
				// s with key k, revision 2 and timestamp t gives s, k, 2, t joined by U+FFFD.
				var ids = new StringBuilder();
				// ptx entries are left out; GetMatchingProjectId handles ptx by comparing against
				// the project's own GUID instead.
				foreach (var kvp in metadata.Identification.GetIds().Where(kvp => kvp.Key != "ptx"))
				{
					string projectScopeId = kvp.Key;
					var thematicDict = kvp.Value;
					string thematicDictKey = thematicDict.Keys.First();
					var thematicScheme = thematicDict.Values.First();

					if (ids.Length > 0)
						ids.Append('\uFFFC');

					ids.Append(projectScopeId).Append('\uFFFD').Append(thematicDictKey).Append(
						'\uFFFD').Append(thematicScheme.Revision).Append('\uFFFD')
						.Append(thematicScheme.Timestamp);
				}

				scrText.Settings.SetSetting("SbIds", ids.ToString());

				// Non-confidential burritos become public; confidential ones become private,
				// unless the project is already host-only, in which case that setting is kept.
				if (!metadata.Confidential)
					scrText.Settings.Visibility = ProjectVisibility.Public;
				else if (scrText.Settings.Visibility != ProjectVisibility.HostOnly)
					scrText.Settings.Visibility = ProjectVisibility.Private;

				// Stays true unless an .ldml ingredient with the XML mime type is found. If
				// several match, each one overwrites the project's LDML file and the last one
				// wins.
				bool languageLdmlMissingOrEmpty = true;
				foreach (var ingredientInfo in metadata.Ingredients)
				{
					string ingredientPath = ingredientInfo.Key;
					var ingredient = ingredientInfo.Value;
					if (ingredient.MimeType == applicationXmlMimeType &&
						Path.GetExtension(ingredientPath) == ".ldml")
					{
						string ldmlText = burrito.GetIngredientContents(ingredientPath);
						File.WriteAllText(scrText.LdmlPath, ldmlText);
						scrText.Language.Reload(scrText);
						languageLdmlMissingOrEmpty = false;
					}
				}

				// The language ID is set in both branches; only when no LDML was supplied is a
				// language looked up from the BCP 47 tag and saved.
				var language = metadata.Languages.First();
				scrText.Settings.LanguageName = GetBestStr(language.Name, Localizer.Default.LanguageId);
				if (languageLdmlMissingOrEmpty)
				{
					ScrLanguage lang = ScrTextCollection.GetLanguage(language.Tag.BCP47Format, true, true, scrText);
					scrText.Settings.LanguageID = language.Tag.Id;
					lang.Save(scrText);
				}
				else
				{
					scrText.Settings.LanguageID = language.Tag.Id;
				}

				// This second pass runs after the language setup. USFM goes into books,
				// versification roles go into custom.vrs, and everything else, including any .ldml
				// already applied above, is copied to the shared folder.
				foreach (var ingredientInfo in metadata.Ingredients)
				{
					string ingredientPath = ingredientInfo.Key;
					var ingredient = ingredientInfo.Value;
					if (ingredient.MimeType == usfmMimeType)
						DigestBook(ingredient, burrito, ingredientPath, scrText, writeLock);
					else if (ingredient.Role == IngredientRole.Versification ||
							 ingredient.Role == IngredientRole.VersificationOld)
						DigestVersification(burrito, ingredientPath, scrText);
					else
						DigestRoughage(burrito, ingredientInfo, scrText, ingredientRoleManager);
				}

				// Set after the ingredients so that the burrito's script direction overrides
				// whatever a loaded LDML set.
				scrText.Language.RightToLeft = language.ScriptDirection == ScriptDirectionType.RTL;
				scrText.Language.Save(scrText);
				scrText.Save();
			}
			finally
			{
				writeLock.Release();
			}

			// save the ingredient types map
			using (ingredientRoleManager.UpdateLock(true))
			{
			}
			ingredientRoleManager.Save();

			return scrText;
		}

		/// <summary>
		/// Turns the SbIds setting back into a map from scope to ProjectId, built from the last
		/// three fields of each entry. A missing or empty setting gives an empty map, and a
		/// duplicate scope key makes ToDictionary throw.
		/// </summary>
		public static Dictionary<string, ProjectId> GetSBIds(ScrText scrText)
		{
			string sbIds = scrText.Settings.GetSetting("SbIds", "");

			if (!string.IsNullOrEmpty(sbIds))
				return sbIds.Split('\uFFFC').Select(s => s.Split('\uFFFD'))
				.ToDictionary(k => k[0], k => new ProjectId(k[1], k[2], k[3]));

			return new Dictionary<string, ProjectId>();
		}

		/// <summary>
		/// Maps the XML mime type to ldml and the USFM mime type to the extension of book 1's file
		/// path without its dot, so ".SFM" becomes "SFM". MimeTypesMap is shared by the whole
		/// process, so the USFM entry follows the last project passed in.
		/// </summary>
		public static void InitializeMimeTypes(ScrText scrText)
		{
			MimeTypesMap.AddOrUpdate(applicationXmlMimeType, "ldml");
			MimeTypesMap.AddOrUpdate(usfmMimeType, Path.GetExtension(scrText.BookFilePath(1)).Substring(1));
		}

		/// <summary>
		/// Returns the chosen path, or null if the user cancels; the dialog starts in the Paratext
		/// settings folder.
		/// </summary>
		static string PromptUserForBurritoLocation()
		{
			using (var openFileDialog = new OpenFileDialog())
			{
				openFileDialog.CheckFileExists = true;
				openFileDialog.InitialDirectory = ScrTextCollection.SettingsDirectory;
				openFileDialog.Multiselect = false;
				openFileDialog.Filter = "Scripture Burrito|metadata.json;*.zip";
				openFileDialog.Title = "Consume (import) Scripture Burrito - Browse Scripture Burrito restaurants";
				if (openFileDialog.ShowDialog() != DialogResult.OK)
					return null;
				return openFileDialog.FileName;
			}
		}

		/// <summary>
		/// Runs its checks in this order: metadata present, scripture flavor, release 1.0, USFM
		/// major version 2 or 3. The first failure shows an alert and returns false.
		/// </summary>
		static bool ValidateMetadata(SBMetadata metadata)
		{
			if (metadata == null)
			{
				Alert.Show("Failed to consume Scripture Burrito. See log for details.");
				return false;
			}

			if (metadata.Type.FlavorType.Name != FlavorType.Scripture)
			{
				Alert.Show("Cannot open burrito because burrito is of type: " + metadata.Type.FlavorType.Name);
				return false;
			}

			if (metadata.Meta.Version != BurritoVersion.Release10)
			{
				Alert.Show(
					$"Cannot open burritos of versions before 1.0. Selected burrito version is {metadata.Meta.Version}.");
				return false;
			}

			var usfmVersion = metadata.Type.FlavorType.Flavor.UsfmVersion;
			if (usfmVersion.Major != 2 && usfmVersion.Major != 3)
			{
				Alert.Show(
					$"Cannot open burritos with an unexpected USFM version. Selected burrito has USFM version of {usfmVersion}.");
				return false;
			}

			return true;
		}

		/// <summary>
		/// Picks the text for the preferred language, then English, then the first value available;
		/// First() throws if the collection is empty.
		/// </summary>
		static string GetBestStr(LocalizedText localized, string preferredLanguage)
		{
			var preferredCode = new LanguageCode(preferredLanguage);
			if (localized.TryGetValue(preferredCode, out var text))
				return text;

			if (localized.TryGetValue(LanguageCode.English, out text))
				return text;

			return localized.Values.First();
		}

		/// <summary>
		/// Maps each burrito base type onto the matching Paratext project type; any other value
		/// throws ArgumentException, which propagates out of ProcessBurrito.
		/// </summary>
		static PtxUtils.Enum<ProjectType> GetProjectType(EnumWrapper<ProjectBaseType> projBaseType)
		{
			if (projBaseType == ProjectBaseType.Standard)
				return ProjectType.Standard;
			else if (projBaseType == ProjectBaseType.Auxiliary)
				return ProjectType.Auxiliary;
			else if (projBaseType == ProjectBaseType.BackTranslation)
				return ProjectType.BackTranslation;
			else if (projBaseType == ProjectBaseType.Daughter)
				return ProjectType.Daughter;
			else if (projBaseType == ProjectBaseType.StudyBible)
				return ProjectType.StudyBible;
			else if (projBaseType == ProjectBaseType.StudyBibleAdditions)
				return ProjectType.StudyBibleAdditions;
			else if (projBaseType == ProjectBaseType.TransliterationManual)
				return ProjectType.TransliterationManual;
			else if (projBaseType == ProjectBaseType.TransliterationEncoder)
				return ProjectType.TransliterationWithEncoder;
			else
				throw new ArgumentException("Invalid project base type: " + projBaseType);
		}

		/// <summary>
		/// Uses only the first primary identifier and its first key. A project matches if its GUID
		/// equals that key under the ptx scope. For projects with stored SbIds, it also matches if
		/// a stored scope and key equal the primary's, or the first key of any upstream product; an
		/// upstream ptx key is also compared with the project GUID. Returns null if nothing
		/// matches.
		/// </summary>
		static HexId GetMatchingProjectId(SBMetadata metadata)
		{
			var primaryProduct = metadata.Identification.Primary.First();
			var primaryLatestRev = primaryProduct.Value.First();
			var primaryGuid = primaryLatestRev.Key;
			foreach (var scrText in ScrTextCollection.ScrTexts(IncludeProjects.Everything))
			{
				var guid = scrText.Guid.ToString();
				if (guid == primaryGuid && primaryProduct.Key == "ptx")
					return scrText.Guid;

				foreach (var kvp in GetSBIds(scrText))
				{
					var latestRev = kvp.Value.First();
					var key = latestRev.Key;
					if ((kvp.Key == primaryProduct.Key) && (key == primaryGuid))
						return scrText.Guid;

					if (primaryProduct.Key == "ptx")
					{
						if (guid == primaryGuid)
							return scrText.Guid;
					}

					foreach (var upstreamProduct in metadata.Identification.Upstream)
					{
						// Upstream values are nested one level deeper than primary ones, hence the
						// two First() calls.
						latestRev = upstreamProduct.Value.First().First();
						var upstreamProductKey = latestRev.Key;
						if ((kvp.Key == upstreamProduct.Key) && (key == upstreamProductKey))
							return scrText.Guid;

						if ((upstreamProduct.Key == "ptx") && (guid == upstreamProductKey))
							return scrText.Guid;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Rewrites the versification ingredient as the project's custom.vrs in four sections
		/// separated by blank lines: maximum verses per book in canonical order, mapped verses,
		/// excluded verses and partial verses.
		/// </summary>
		static void DigestVersification(Burrito burrito, string ingredientPath, ScrText consumerScrText)
		{
			SBVersification sbVersification;
			using (TextReader tr = new StreamReader(burrito.GetIngredientInputStream(ingredientPath)))
				sbVersification = SBVersification.DeserializeFile(tr);

			using (TextWriter tw = consumerScrText.FileManager.OpenFileForWrite("custom.vrs"))
			{
				foreach (var kvp in sbVersification.MaxVerses.OrderBy(kvp => Canon.BookIdToNumber(kvp.Key)))
				{
					tw.Write(kvp.Key);
					// Chapter numbers are the 1-based array positions, so a book with maximum
					// verses [31, 25] is written as its ID followed by " 1:31 2:25".
					for (var i = 1; i <= kvp.Value.Length; i++)
						tw.Write(" " + i + ":" + kvp.Value[i - 1]);

					tw.WriteLine();
				}

				tw.WriteLine();

				foreach (var kvp in sbVersification.MappedVerses.OrderBy(kvp => kvp.Key))
					tw.WriteLine(kvp.Key + " = " + kvp.Value);

				tw.WriteLine();

				// Excluded verses get a leading minus sign; partial verses below get a leading
				// asterisk followed by their comma-joined values.
				foreach (var v in sbVersification.ExcludedVerses.OrderBy(v => v))
					tw.WriteLine("-" + v);

				tw.WriteLine();

				foreach (var kvp in sbVersification.PartialVerses.OrderBy(kvp => kvp.Key))
					tw.WriteLine("*" + kvp.Key + "," + string.Join(",", kvp.Value));
			}
		}

		/// <summary>
		/// Stores the whole USFM text under the first book ID in the ingredient's scope, using the
		/// write lock held by ProcessBurrito; null contents skip the ingredient.
		/// </summary>
		static void DigestBook(Ingredient ingredient, Burrito burrito, string ingredientPath,
			ScrText consumerScrText, WriteLock writeLock)
		{
			var scope = ingredient.Scope;
			string bookText = burrito.GetIngredientContents(ingredientPath);
			if (bookText == null)
				return;
			int bookNum = Canon.BookIdToNumber(scope.Keys.First());
			consumerScrText.PutText(bookNum, 0, true, bookText, writeLock);
		}

		/// <summary>
		/// Copies the ingredient byte for byte into the shared burrito folder under its bare file
		/// name, so same-named files from different folders overwrite each other. A non-null role
		/// is recorded in the role map under that same name.
		/// </summary>
		static void DigestRoughage(Burrito burrito,
			KeyValuePair<string, Ingredient> ingredientInfo, ScrText scrText, IngredientRoleManager roleManager)
		{
			var ingredientFilter = ingredientInfo.Key;
			var ingredient = ingredientInfo.Value;
			var fileName = Path.GetFileName(ingredientFilter);
			using (var reader = new BinaryReader(burrito.GetIngredientInputStream(ingredientFilter)))
			{
				var sharedDir = Path.Combine("shared", burritoSharedDirectory);
				scrText.FileManager.CreateDirIfNotExist(sharedDir);
				using (var writer = scrText.FileManager.OpenFileForByteWrite(Path.Combine(sharedDir, fileName)))
				{
					// Copies in 4096-byte chunks until Read returns 0.
					var buffer = new byte[4096];
					int lenRead;
					while ((lenRead = reader.Read(buffer, 0, buffer.Length)) > 0)
						writer.Write(buffer, 0, lenRead);
				}
			}

			// add ingredient role to roles manager
			if (ingredient.Role != null)
				roleManager.MapIngredientRole(fileName, ingredient.Role);
		}

	}

}
