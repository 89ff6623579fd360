using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NetLoc;
using Paratext.Data;
using Paratext.Data.Interlinear;
using Paratext.Data.Linguistics;
using Paratext.LexicalContracts;
using PtxUtils;


namespace Paratext.Migration
{
	public class MigrateInterlinearData : PTMigrationStepBase
	{
		protected override void Migrate(ScrText scrText)
		{
			var map = GetLanguageMap(scrText,
				scrText.FileManager.ProjectDirectories("Interlinear_*").Select(s => s.Substring(12)).ToList());
			foreach (var m in map)
				MigrateLanguage(scrText, m.Key, m.Value);
		}

		protected override string LocalizedDescription => Localizer.Str("MigrateInterlinearData_1", "Migrating Interlinear Data");

		protected virtual Dictionary<string, string> GetLanguageMap(ScrText scrText, List<string> languageNames)
		{
			LanguageNameMappingHelper.Default.AddLanguages(scrText, languageNames,
				string.Format(Localizer.Str("MigrateInterlinearData_2", "An interlinear language in project {0}"), scrText.Name));
			var result = new Dictionary<string, string>();
			foreach (var lang in languageNames)
			{
				var newLang = LanguageNameMappingHelper.Default.GetId(lang);
				// Only names whose identifier differs are migrated, so directories already named
				// by identifier are left alone.
				if (newLang != lang)
					result[lang] = newLang;
			}
			return result;
		}


		private static void MigrateLanguage(ScrText scrText, string oldName, string newCode)
		{
			var wordAnalyses = WordAnalysesManager.Get(scrText);
			var lexicon = XmlLexicon.Get(scrText);
			// The lexicon is fixed first because its sense replacement map is needed to rewrite
			// gloss ids in the interlinear files.
			var senseReplacementMap = FixLexicon(lexicon, oldName, newCode);
			FixLanguageNameInFilesAndInterlinear(scrText, lexicon, senseReplacementMap, oldName, newCode);
			wordAnalyses.Save();
			lexicon.Save();
		}

		/// <summary>
		/// For all "bad" language glosses, replace the language with the new language. If at
		/// all possible, search for a sense that exists in both the wrong and correct form
		/// and delete the bad one, since having two senses that are the same causes many
		/// problems.
		/// </summary>
		/// <returns>Dictionary mapping bad senseId to good senseId, so old bad interlinear
		/// glosses can be updated to use the appropriate good sense id.</returns>
		private static Dictionary<string, string> FixLexicon(LexiconV2 lexicon, string oldName, string newName)
		{
			var replacements = new Dictionary<string, string>();
			foreach (var lexeme in lexicon.Lexemes)
				for (var i = lexeme.Senses.Count() - 1; i >= 0; i--)
				{
					var sense = lexeme.Senses.ElementAt(i);
					var gloss = sense.Glosses.FirstOrDefault(g =>
						g.Language.Equals(oldName, StringComparison.OrdinalIgnoreCase) ||
						g.Language == newName);
					if (gloss == null || string.IsNullOrEmpty(gloss.Text))
					{
						// This should never happen, but sometimes can in old corrupted
						// projects, probably due to an old bug in the lexicon entry editor.
						// Remove the malformed sense.
						if (sense.Glosses.FirstOrDefault(g => !string.IsNullOrEmpty(g.Language) && !string.IsNullOrEmpty(g.Text)) == null)
						{
							var altSense = lexeme.Senses.FirstOrDefault(s => s != sense && s.Glosses.Any(
								g => g.Language == newName || g.Language.Equals(oldName, StringComparison.OrdinalIgnoreCase)));
							// Add throws on a duplicate key; the map value may be null when no
							// other sense with a matching gloss exists.
							replacements.Add(lexeme.Id + sense.Id, altSense?.Id);
							lexeme.RemoveSense(sense);
						}
						continue;
					}
					if (!gloss.Language.Equals(oldName, StringComparison.OrdinalIgnoreCase))
					{
						continue;
					}
					// If the same text already exists under the new language in another sense,
					// this sense is merged into it to avoid two identical senses.
					var otherSenseWithThisGlossInTheCorrectForm = lexeme.Senses.FirstOrDefault(s =>
						s != sense && s.Glosses.Any(g => g.Text == gloss.Text && g.Language == newName));
					if (otherSenseWithThisGlossInTheCorrectForm != null)
					{
						var key = lexeme.Id + sense.Id;
						if (!replacements.ContainsKey(key))
							replacements.Add(key, otherSenseWithThisGlossInTheCorrectForm.Id);
						lexeme.RemoveSense(sense);
					}
					else
					{
						sense.RemoveGloss(oldName);
						sense.AddGloss(newName, gloss.Text);
					}
				}
			return replacements;
		}

		/// <summary>
		/// Merge data for "bad" and "good" interlinear files; need to do this because there
		/// may be verses that were already displayed in the correct language (maybe because
		/// the Bible was entirely in the correct language due to a fix in Glyssen or GlossLexer).
		/// Also, use the (possibly) updated Lexicon from the previous step to find the correct
		/// senseId in the case that we deleted a duplicate sense.
		/// </summary>
		/// <remarks>
		/// This depends on having already run MigrateLanguage on the lexicon
		/// </remarks>
		private static void FixLanguageNameInFilesAndInterlinear(ScrText scrText, LexiconV2 lexicon,
			Dictionary<string, string> senseReplacementMap, string badLanguageName, string goodLanguageName)
		{
			var badDirectory = "Interlinear_" + badLanguageName;
			var goodDirectory = "Interlinear_" + goodLanguageName;

			var filesInBadDir = scrText.FileManager.ProjectFiles("*", badDirectory).ToList();
			foreach (var badLangFileName in filesInBadDir)
			{
				// Skips files in the directory that are not interlinear XML for the old name.
				if (!badLangFileName.StartsWith("Interlinear_" + badLanguageName) ||
					!badLangFileName.EndsWith(".xml"))
					continue;

				var bookNum = Path.GetFileNameWithoutExtension(badLangFileName);
				// The book number is the last three characters of the file name, e.g.
				// "Interlinear_foo_040" gives "040".
				bookNum = bookNum.Substring(bookNum.Length - 3);
				var goodLangFileName = StringUtils.FormatInvariant("Interlinear_{0}_{1}.xml", goodLanguageName, bookNum);
				goodLangFileName = Path.Combine(goodDirectory, goodLangFileName);
				var badInterlinFile = InterlinearDataFile.Get(scrText, badLanguageName, bookNum);
				// Gloss ids and language are rewritten in the old file before it is merged or
				// moved, so the destination only receives fixed data.
				badInterlinFile.DoActionDuringWriteLockThenSave(delegate
				{
					badInterlinFile.FixGlossIds(senseReplacementMap);
					badInterlinFile.RenameGlossLanguage(badLanguageName, goodLanguageName);
				});
				// Compared ignoring case, so a name that changes only in case is rewritten in
				// place and not moved or deleted.
				var renamed = !badLangFileName.Equals(goodLangFileName, StringComparison.OrdinalIgnoreCase);
				if (renamed)
				{
					if (scrText.FileManager.Exists(goodLangFileName))
					{
						var goodInterlinFile = InterlinearDataFile.Get(scrText, goodLanguageName, bookNum);
						// if the file previously existed, apply the bad data to it and then delete the existing file
						goodInterlinFile.DoActionDuringWriteLockThenSave(delegate
						{
							// The existing target file may also hold ids of removed senses, so it
							// is fixed too before merging.
							goodInterlinFile.FixGlossIds(senseReplacementMap);
							goodInterlinFile.MergeWith(badInterlinFile, lexicon);
						});
						scrText.FileManager.Delete(badLangFileName);
					}
					else
					{
						scrText.FileManager.MoveFile(badLangFileName, goodLangFileName);
					}
				}
			}

			// remove the "old bad" directory in any case (we know we've looked at all the files in it)
			// (Note: "badDirectory" doesn't equal "goodDirectory" in the path casing for the oldest
			// bad directories.)
			if (!badDirectory.Equals(goodDirectory, StringComparison.OrdinalIgnoreCase))
				scrText.FileManager.DeleteDirectory(badDirectory);
		}
	}
}
