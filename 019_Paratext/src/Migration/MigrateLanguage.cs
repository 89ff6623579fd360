/*
 * Moves a project's language settings into a writing system definition and an LDML file. Migrate
 * registers the project's language name through LanguageNameMappingHelper, which may prompt the
 * user or throw. It then picks the project LanguageID and loads or creates the writing system.
 * Next it copies in legacy language data and project punctuation, quotation and keyboard settings,
 * writes the LDML file and deletes the old .lds file. LanguageNameMappingHelper also calls the
 * static UpdateWsFromParatext7Language and SaveToGlobalRepostory when it creates writing systems
 * for other language names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Paratext.Base;
using Paratext.Base.Keyboarding;
using Paratext.Checks.Checks;
using Paratext.Data;
using Paratext.Data.Languages;
using Paratext.Data.ProjectFileAccess;
using Paratext.Data.ProjectSettingsAccess;
using SIL.WritingSystems;
using ProjectSettingsAccess = Paratext.Data.ProjectSettingsAccess;
using Localizer = NetLoc.Localizer;

namespace Paratext.Migration
{
	public class MigrateLanguage : PTMigrationStepBase
	{
		protected override string LocalizedDescription => Localizer.Str("MigrateLanguage_1", "Migrating Language settings");

		protected override void Migrate(ScrText scrText)
		{
			var languageName = scrText.Settings.GetSetting(ProjectSettingsAccess.Setting.languageName, "");
			// Must run before GetLanguage below, so the name is in the map when the project has no
			// identifier.
			LanguageNameMappingHelper.Default.AddLanguages(scrText, new[] { languageName },
				string.Format(Localizer.Str("MigrateLanguage_2", "The main language in project {0}"), scrText.Name));

			// Resource projects weigh the identifier in their settings against the DBL metadata;
			// other projects either look up their name or convert their existing identifier.
			if (scrText.IsResourceProject)
			{
				// if project file contains a language id then we should choose that
				scrText.Settings.LanguageID = DetermineBestLangIdToUseForResource(
					scrText.Settings.LanguageID?.Id,
					scrText.FileManager.DBLResourceSettings.LanguageIso639_3);
			}
			else if (!LanguageNameMappingHelper.ValidLanguageId(scrText))
			{
				scrText.Settings.LanguageID = LanguageNameMappingHelper.Default.GetLanguage(languageName);
			}
			else
			{
				scrText.Settings.LanguageID = LanguageId.ConvertParatext7Id(scrText.Settings.LanguageID);
			}
			// An existing global definition is reused; the steps below overwrite the parts they
			// cover.
			if (!WritingSystemRepository.TryGet(scrText.Settings.LanguageID.Id, out var writingSystemDefinition))
				writingSystemDefinition = new WritingSystemDefinition(scrText.Settings.LanguageID.Id);
			UpdateWsWithParatextState(scrText, writingSystemDefinition, languageName);

			ScrLanguage.WriteLdmlFile(scrText, writingSystemDefinition, true);

			// The legacy language file is named after the language name, for example "Foo.lds",
			// and is deleted only after the LDML file is written.
			var oldLangFileName = languageName + ".lds";
			if (scrText.FileManager.Exists(oldLangFileName))
				scrText.FileManager.Delete(oldLangFileName);
		}

		/// <summary>
		/// Examples: an empty LDML identifier returns the DBL result as is; equal codes return the
		/// LDML identifier; if the DBL code is specific and differs, it wins; otherwise the LDML
		/// identifier is kept.
		/// </summary>
		public static LanguageId DetermineBestLangIdToUseForResource(string languageIdLDML, string languageIdDBL)
		{
			// DBL LanguageIso639_3 is not an official ID if project is from an unknown language
			var dblLangId = LanguageId.FromEthnologueCode(languageIdDBL);

			// Projects prior to PT 7.5 do not have extended LDML files (with LanguageID included)
			if (string.IsNullOrEmpty(languageIdLDML))
			{
				// If there is no language ID, then creating a language ID from the
				// DBL info will create as good an ID as we can.
				return dblLangId;
			}

			var ldmlLangId = LanguageId.FromEthnologueCode(languageIdLDML);

			// Only use the DBL id if it is different
			if (ldmlLangId.Code == dblLangId?.Code)
				return ldmlLangId;

			// use the iso info from the dbl file if it is specific (a valid code that is not one for
			// an uncoded, multiple, undetermined, no or local-use language):
			// we trust it more than the copyright office.
			// Otherwise continue to use the language ID from the LDML file
			string dblCode = dblLangId?.Code.ToLowerInvariant();
			// For example, "qab" has three characters and sorts ordinally between "qaa" and "qtz",
			// so it is not specific and the LDML identifier is returned.
			bool dblIdIsSpecific = dblLangId != null && dblLangId.IsValid && !new[] { "mis", "mul", "und", "zxx" }.Contains(dblCode) &&
				!(dblCode.Length == 3 && string.CompareOrdinal(dblCode, "qaa") >= 0 && string.CompareOrdinal(dblCode, "qtz") <= 0);
			return dblIdIsSpecific ? dblLangId : ldmlLangId;
		}

		public static void UpdateWsFromParatext7Language(ScrText scrText, WritingSystemDefinition ws,
			string languageName)
		{
			// With no legacy language found, the writing system is left unchanged.
			var legacyLang = Paratext7ProjectLocator.Default.GetLegacyLanguage(scrText, languageName);
			if (legacyLang == null)
				return;
			ws.RightToLeftScript = legacyLang.RightToLeft;

			var fontDef = new FontDefinition(legacyLang.FontName);
			fontDef.Features = legacyLang.FontFeatureSettings;
			fontDef.Language = legacyLang.HtmlLang;
			ws.DefaultFont = fontDef;
			ws.DefaultFontSize = (float)legacyLang.FontSize;

			// The project font is changed only when languageName is the project's own language,
			// not for other names such as interlinear languages.
			if (scrText.Settings.LanguageName == languageName)
				scrText.SetFont(true, legacyLang.FontName,
					legacyLang.FontSize, legacyLang.FontFeatureSettings, legacyLang.HtmlLang);

			if (legacyLang.CharactersDefinedByIcuRules)
			{
				var icuCollDef = new IcuRulesCollationDefinition(ws.DefaultCollationType);
				icuCollDef.IcuRules = legacyLang.CharacterStr.Trim();
				ws.DefaultCollation = icuCollDef;
			}
			else
			{
				var simpleCollDef = new SimpleRulesCollationDefinition(ws.DefaultCollationType);
				// Legacy separators become '/' in the simple collation rules.
				simpleCollDef.SimpleRules = legacyLang.CharacterStr.Replace(legacyLang.Separator, '/').Trim();
				ws.DefaultCollation = simpleCollDef;
			}

			// Each named set is rebuilt from scratch, so earlier contents are discarded.
			UpdateCharacterSet(ws, "main", legacyLang.Characters.AllCharacters.Select(s => s.ToString()));
			UpdateCharacterSet(ws, "wordFormingPunctuation", legacyLang.MedialPunctuation.Where(c => !char.IsWhiteSpace(c)).Select(c => c.ToString()));
			UpdateCharacterSet(ws, "footnotes", legacyLang.FootnoteCallers.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
			UpdateCharacterSet(ws, "crossrefs", legacyLang.CrossReferenceCallers.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
			UpdateCharacterSet(ws, "verseSegments", legacyLang.VerseSegmentList);
			UpdateCharacterSet(ws, "diacritics", legacyLang.Diacritics.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
			UpdateCharacterSet(ws, "wordBreaks", legacyLang.WordBreakChars.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
		}

		public static void SaveToGlobalRepostory(WritingSystemDefinition writingSystemDefinition)
		{
			// Set only updates the repository; Save persists it.
			WritingSystemRepository.Set(writingSystemDefinition);
			WritingSystemRepository.Save();
		}

		private void UpdateWsWithParatextState(ScrText scrText, WritingSystemDefinition ws, string languageName)
		{
			// Legacy language data goes in first; the project settings applied next replace the
			// matched pairs, quotation marks and punctuation.
			UpdateWsFromParatext7Language(scrText, ws, languageName);
			UpdateWsFromParatext7Project(ws, scrText);
		}

		private static void UpdateWsFromParatext7Project(WritingSystemDefinition ws, ScrText scrText)
		{
			// matched pairs
			List<char> openingParenthesisList, closingParenthesisList;
			MatchedPairsCheck.ParsePunctPairs(scrText.Settings.GetSetting(ProjectSettingsAccess.Setting.punctuationPairs, ""), out openingParenthesisList, out closingParenthesisList, out var strayPunct);

			ws.MatchedPairs.Clear();

			// Opening and closing characters are paired by their index in the parsed lists.
			for (int i = 0; i < openingParenthesisList.Count; i++)
				ws.MatchedPairs.Add(new MatchedPair(openingParenthesisList[i].ToString(), closingParenthesisList[i].ToString(), false));

			try
			{
				// If these settings are invalid the constructor throws before the Clear below, so
				// the existing quotation marks and continue type stay as they were.
				var quotationInfo = new QuotationMarkInfo(scrText.Settings, true, true);
				ws.QuotationParagraphContinueType = QuotationParagraphContinueType.All;

				ws.QuotationMarks.Clear();

				// Levels 1 to 3 of the primary marks are added as Normal, and the alternate marks
				// as Narrative.
				AddQuotationMark(ws, quotationInfo.Quotes.Begin, quotationInfo.Quotes.End, quotationInfo.Continuer.Continuer, 1, false);
				AddQuotationMark(ws, quotationInfo.InnerQuotes.Begin, quotationInfo.InnerQuotes.End, quotationInfo.InnerContinuer.Continuer, 2, false);
				AddQuotationMark(ws, quotationInfo.InnerInnerQuotes.Begin, quotationInfo.InnerInnerQuotes.End, quotationInfo.InnerInnerContinuer.Continuer, 3, false);
				AddQuotationMark(ws, quotationInfo.Quotes.AltBegin, quotationInfo.Quotes.AltEnd, quotationInfo.Continuer.AltContinuer, 1, true);
				AddQuotationMark(ws, quotationInfo.InnerQuotes.AltBegin, quotationInfo.InnerQuotes.AltEnd, quotationInfo.InnerContinuer.AltContinuer, 2, true);
				AddQuotationMark(ws, quotationInfo.InnerInnerQuotes.AltBegin, quotationInfo.InnerInnerQuotes.AltEnd, quotationInfo.InnerInnerContinuer.AltContinuer, 3, true);
			}
			catch (InvalidQuoteSettingsException)
			{
				// Ignore: just let things stay as they were.
			}

			var punctuation = scrText.Settings.GetSetting(ProjectSettingsAccess.Setting.punctuation_pattern, "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			// Underscores are removed from each pattern entry, for example "_." becomes ".", and
			// duplicates are dropped.
			UpdateCharacterSet(ws, "punctuation", punctuation.Select(p => p.Replace("_", "")).Distinct());

			var keyboard = KeyboardHelper.GetKeyboard(scrText, false);
			// A keyboard is added only when one is found and its Id is not already known.
			if (keyboard != null && !ws.KnownKeyboards.Contains(keyboard.Id))
				ws.KnownKeyboards.Add(keyboard);
		}

		private static void AddQuotationMark(WritingSystemDefinition ws, string quoteBegin, string quoteEnd, string quoteContinuer,
			int level, bool isNarrativeQuote)
		{
			// A level whose begin, end and continuer are all empty adds no mark.
			if (string.IsNullOrEmpty(quoteBegin) && string.IsNullOrEmpty(quoteEnd) && string.IsNullOrEmpty(quoteContinuer))
				return;
			ws.QuotationMarks.Add(new QuotationMark(quoteBegin, quoteEnd, quoteContinuer, level,
				isNarrativeQuote ? QuotationMarkingSystemType.Narrative : QuotationMarkingSystemType.Normal));
		}

		private static void UpdateCharacterSet(WritingSystemDefinition ws, string characterSetName, IEnumerable<string> charValues)
		{
			ws.CharacterSets.Remove(characterSetName);
			var charSet = new CharacterSetDefinition(characterSetName);
			// Values failing the NoControlCharacters filter are dropped; a set is still added when
			// none remain.
			foreach (var character in charValues.Where(MigrateCrossRefsAndSegments.NoControlCharacters))
				charSet.Characters.Add(character);
			ws.CharacterSets.Add(charSet);
		}
	}
}
