/*
 * Keeps a persisted map from lower-cased language names to language identifier strings, stored as
 * XML in the settings directory and loaded once into the shared Default instance. AddLanguages
 * fills the map for a project. It records the project's own name and identifier, then resolves
 * each other name by reusing an existing code, guessing, or asking the user through a dialog. Each
 * new identifier gets a global writing system, and the map is saved afterwards, even on failure.
 * GetId, GetLanguage and GetOriginalName only read the map.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NetLoc;
using Paratext.Base.Languages;
using Paratext.Data;
using Paratext.Data.Languages;
using Paratext.Data.ProjectFileAccess;
using Paratext.Data.ProjectSettingsAccess;
using PtxUtils;
using PtxUtils.Progress;
using SIL.WritingSystems;
using ProjectSettingsAccess = Paratext.Data.ProjectSettingsAccess;
using IKeyboardDefinition = SIL.Keyboarding.IKeyboardDefinition;

namespace Paratext.Migration
{
	public class LanguageNameMappingHelper
	{
		private const string fileName = "languageNameToCode.xml";
		/// <summary>
		/// Marks map values that are raw names rather than identifiers; such values are stored only
		/// when a name cannot be resolved and no purpose is given, and GetId strips the prefix
		/// again.
		/// </summary>
		private const string unconvertedLanguagePrefix = "$$_";
		private readonly string fullPath;
		/// <summary>
		/// Keys are lower-cased names; values are identifier strings or prefixed raw names.
		/// </summary>
		private readonly SerializableDictionary<string, string> nameToIdMapping;
		private readonly MigrateLanguage migrateLanguage = new MigrateLanguage();

		public static LanguageNameMappingHelper Default = new LanguageNameMappingHelper(true);

		/// <summary>
		/// When loading is skipped or the read yields null, the map starts empty; protected so
		/// subclasses can avoid the file and override Save.
		/// </summary>
		protected LanguageNameMappingHelper(bool loadExistingMappings)
		{
			fullPath = Path.Combine(ScrTextCollection.SettingsDirectory, fileName);
			if (loadExistingMappings)
				nameToIdMapping = PersistedParatextFile.ReadXmlFile<SerializableDictionary<string, string>>(fullPath);
			if (nameToIdMapping == null)
				nameToIdMapping = new SerializableDictionary<string, string>();
		}

		public void AddLanguages(ScrText scrText, IEnumerable<string> languageNames, string purpose)
		{
			var languageName = scrText.Settings.GetSetting(ProjectSettingsAccess.Setting.languageName, "");
			// The project's own name is mapped first, overwriting any earlier entry, so that name
			// is never guessed or prompted for below.
			if (ValidLanguageId(scrText) && !string.IsNullOrEmpty(languageName))
				nameToIdMapping[languageName.ToLowerInvariant()] = scrText.Settings.LanguageID.ToString();
			try
			{
				foreach (var name in languageNames)
				{
					var lowercase = name.ToLowerInvariant();
					// With a purpose, a name that an earlier purpose-less call left prefixed is
					// dropped so the check below resolves it again and may prompt the user.
					if (purpose != null && nameToIdMapping.TryGetValue(lowercase, out var existing) &&
						existing.StartsWith(unconvertedLanguagePrefix, StringComparison.Ordinal))
					{
						nameToIdMapping.Remove(lowercase); // If the project specifies a language name to use, this overrides
						// the purpose we have been given.
					}
					// Empty names are skipped and already-mapped names are kept unchanged.
					if (name != "" && !nameToIdMapping.ContainsKey(lowercase))
						nameToIdMapping[lowercase] = FindOrCreateLanguageId(scrText, name, purpose);
				}
			}
			finally
			{
				// Runs even when FindOrCreateLanguageId throws, so entries resolved before the
				// failure are kept.
				Save();
			}
		}

		public static bool ValidLanguageId(ScrText scrText)
		{
			return scrText.Settings.LanguageID != null;
		}

		public string GetId(string languageName)
		{
			if (nameToIdMapping.TryGetValue(languageName.ToLowerInvariant(), out var mapped))
				return ConvertLanguageId(mapped);
			// Unmapped names come back unchanged; MigrateInterlinearData treats an equal result as
			// "no change needed".
			return languageName;
		}

		public string GetOriginalName(string languageId)
		{
			var langId = LanguageId.FromEthnologueCode(languageId);
			if (!langId.IsValid)
				return null;
			// Several names can share one identifier, so the alphabetically first key wins; with
			// no match the default pair's Key is null.
			return nameToIdMapping.Where(map => map.Value == langId.ToString()).OrderBy(map => map.Key).FirstOrDefault().Key;
		}

		public LanguageId GetLanguage(string languageName)
		{
			if (nameToIdMapping.TryGetValue(languageName.ToLowerInvariant(), out var mapped))
				return new LanguageId(mapped);
			// Unmapped names fall back to being read as an Ethnologue code.
			return LanguageId.FromEthnologueCode(languageName);
		}

		private static string ConvertLanguageId(string languageId)
		{
			// For example "$$_Foo" yields "Foo"; other values are parsed and their Id returned.
			return languageId.StartsWith(unconvertedLanguagePrefix, StringComparison.Ordinal) ?
					languageId.Substring(unconvertedLanguagePrefix.Length) : new LanguageId(languageId).Id;
		}

		protected virtual void Save()
		{
			nameToIdMapping.SetXml(fullPath);
		}

		private string FindOrCreateLanguageId(ScrText scrText, string languageName, string purpose)
		{
			// A name already present as a map value is treated as an identifier and returned as
			// is.
			if (nameToIdMapping.ContainsValue(languageName))
				return languageName; // It's a code
			var bestGuesses = GuessLanguageId(scrText, languageName);
			if (bestGuesses == null)
			{
				// Without a purpose no prompt is shown, and the prefixed name is stored instead.
				if (purpose == null)
					return unconvertedLanguagePrefix + languageName;
				var prompt = Localizer.Str("LanguageNameMappingHelper_1", "A valid language identifier has not been specified for language {0} ({1}).\n\nParatext 9 requires a language identifier for every language that Paratext references.\n\nClick Yes to specify a language identifier and continue to migrate {2}.");
				var msg = string.Format(prompt, languageName, purpose, scrText.Name);
				if (Alert.Show(msg, Localizer.Str("LanguageNameMappingHelper_2", "Paratext"), AlertButtons.YesNo,
					AlertLevel.Warning, AlertDefaultButton.Button1, false) == AlertResult.Positive)
				{
					ProgressUtils.InvokeOnUIThread(delegate
					{
						using (var form = new LanguageIDSelectionForm(null, languageName, languageName, null))
						{
							if (form.ShowDialog() == DialogResult.OK)
								bestGuesses = form.SelectedCode;
						}
					});
				}
				// Reached when the user answers No or cancels the dialog; migration then stops
				// with PTMigrationException.
				if (bestGuesses == null)
				{
					throw new PTMigrationException(string.Format(Localizer.Str("LanguageNameMappingHelper_3",
						"Language identifier has not been specified for {0}"), languageName), null);
				}
			}
			EnsureWritingSystemCreated(scrText, bestGuesses.Id, languageName);
			return bestGuesses.ToString();
		}

		protected virtual LanguageId GuessLanguageId(ScrText scrText, string languageName)
		{
			// A common-name lookup comes first; only resource projects fall back to the DBL ISO
			// 639-3 code, otherwise null is returned.
			var langId = LanguageIdHelper.FromCommonLanguageName(languageName);

			// Possibly the project is a resource and we should use the DBL-specified language.
			if (langId == null && scrText.IsResourceProject)
			{
				var lang = scrText.FileManager.DBLResourceSettings.LanguageIso639_3;
				langId = new LanguageId(lang, "");
			}
			return langId;
		}

		private void EnsureWritingSystemCreated(ScrText scrText, string languageId, string languageName)
		{
			// Existing writing systems are left untouched; new ones are filled from legacy
			// language data and saved to the global repository.
			if (!WritingSystemRepository.TryGet(languageId, out var writingSystemDefinition))
			{
				writingSystemDefinition = new WritingSystemDefinition(languageId);
				MigrateLanguage.UpdateWsFromParatext7Language(scrText, writingSystemDefinition, languageName);
				MigrateLanguage.SaveToGlobalRepostory(writingSystemDefinition);
			}
		}
	}
}
