using PtxUtils;
using Paratext.Data;
using System.Linq;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Xml.XPath;
using System;

namespace Paratext.Migration
{
	/// ----------------------------------------------------------------------------------------
	public class MigrateComments : PTMigrationStepBase
	{
		/// ------------------------------------------------------------------------------------
		protected override string LocalizedDescription
		{
			get { return NetLoc.Localizer.Str("MigrateComments_1", "Migrating project comments"); }
		}

		/// ------------------------------------------------------------------------------------
		protected override void Migrate(ScrText scrText)
		{
			// Save font information (but only for languages used in notes that aren't already
			// known in the Note_LanguageData.xml file).
			var languagesInNotes = GetLanguageNamesUsedInComments(scrText).ToList();
			// Names must be registered with the mapping helper before Convert runs, because
			// Convert and SaveFontInformationForLanguages both ask the same helper for IDs and
			// original names.
			LanguageNameMappingHelper.Default.AddLanguages(scrText, languagesInNotes, null);

			foreach (var commentDoc in GetCommentDocuments(scrText, true))
			{
				var newXml = Convert(commentDoc.CommentDoc);
				SaveMigratedCommentFile(scrText, new CommentFileInfo(commentDoc.FileName, newXml));
			}

			// Runs after every file is converted, and uses the list gathered before conversion,
			// since conversion rewrites the names into IDs.
			SaveFontInformationForLanguages(scrText, languagesInNotes);
		}

		/// ------------------------------------------------------------------------------------
		internal static void SaveFontInformationForLanguages(ScrText scrText, List<string> languagesInNotes)
		{
			// No need to worry about the scrText.DefaultNoteLanguage as it will already be in Note_LanguageData.xml.
			var noteLanguages = Data.ProjectComments.NoteLanguages.Get(scrText);
			foreach (var noteLanguageName in languagesInNotes)
			{
				string originalNoteLanguageName = LanguageNameMappingHelper.Default.GetOriginalName(noteLanguageName) ?? noteLanguageName;
				string noteLanguageId = LanguageNameMappingHelper.Default.GetId(noteLanguageName);
				// The project's own language needs no entry in the note language data.
				if (scrText.Language.LanguageId.Id == noteLanguageId)
					continue;

				// Ideally, we'd want to check to see if noteLanguageName corresponds to the
				// language of the scrText being migrated. But when we combine two different
				// projects into one during the migration to SI-21666, we may not have access
				// to the original language name. In that case, we may not get an exact match
				// on language name. But we do have the language ID, so given that
				// GetLanguagIsFirstOccurrence ensures that the same language name is only
				// listed along with the languageID once, that should be enough.
				if (noteLanguageId != originalNoteLanguageName && !noteLanguages.IsKnownLanguage(noteLanguageId))
				{
					// Look in other projects we know about.
					ScrText languageOnlyProject = ScrTextCollection.ScrTexts(IncludeProjects.ParatextProjectsAndResources).Where(s => s.Settings.LanguageID.Id == noteLanguageId).OrderBy(s => s.Name).FirstOrDefault();
					// Another project with the same language ID supplies its font settings; the
					// project chosen is the first by name, so the result does not depend on
					// collection order.
					if (languageOnlyProject != null)
					{
						noteLanguages.AddLanguage(noteLanguageId, languageOnlyProject.DisplayLanguageName, languageOnlyProject.Language.FontName, languageOnlyProject.Language.FontSize,
							languageOnlyProject.Language.FontFeatures, languageOnlyProject.Language.HtmlLang, languageOnlyProject.RightToLeft);
						continue;
					}
				}

				// Even though the note language name has been converted to a web language ID,
				// we still need to look it up as a legacy name in Paratext7ProjectLocator.
				var legacyLanguage = Paratext7ProjectLocator.Default.GetLegacyLanguage(null, originalNoteLanguageName);
				// A name unknown both to other projects and as a legacy language gets no font
				// entry.
				if (legacyLanguage == null)
					continue;

				string displayName = String.IsNullOrEmpty(legacyLanguage.Name) ? originalNoteLanguageName : legacyLanguage.Name;
				// When no distinct ID exists, the original legacy name stays the note language
				// key, since converted notes reference that name.
				string newNoteLanguageId = noteLanguageId != originalNoteLanguageName ? noteLanguageId : originalNoteLanguageName;
				if (!noteLanguages.IsKnownLanguage(newNoteLanguageId))
				{
					noteLanguages.AddLanguage(
						newNoteLanguageId, displayName, legacyLanguage.FontName, legacyLanguage.FontSize,
						legacyLanguage.FontFeatureSettings, legacyLanguage.HtmlLang, legacyLanguage.RightToLeft);
				}
			}

			// Saved once after the loop, even when nothing was added.
			noteLanguages.Save();
		}

		// Note: some duplication of notes language info will continue to occur in projects that
		// have not yet been migrated - such as books transferred from an old project by DBL.
		// But this should be a rare enough scenario to not be worth the effort to avoid this,
		// as not upgrading won't cause duplication of notes language info created from other locations.
		// However, projects upgraded to the new format will have duplication avoided correctly.
		internal static bool GetLanguageIsFirstOccurrence(HashSet<string> languageNames, string languageName)
		{
			// Null and empty names are never reported, and each name is reported once per set, so
			// callers share one set across all files to avoid duplicate language entries.
			if (!string.IsNullOrEmpty(languageName) && !languageNames.Contains(languageName))
			{
				languageNames.Add(languageName);
				return true;
			}

			return false;
		}

		/// ------------------------------------------------------------------------------------
		private static XDocument Convert(XDocument legacyComments)
		{
			// A file with no root element yields null, which SaveMigratedCommentFile then skips,
			// leaving the old file in place.
			if (legacyComments.Root == null)
				return null;

			var newCommentList = new XElement("CommentList");
			var newComments = new XDocument(newCommentList);

			foreach (var comment in legacyComments.Descendants("Comment"))
			{
				// Names are replaced with IDs in place, so the legacy document is changed as well
				// as the copy that is built from it.
				foreach (var languageElem in comment.Descendants("language"))
				{
					var languageName = languageElem.Attribute("name").Value;
					// Setting without checking for null here is safe, because we previously
					// checked the file for having a valid format.
					languageElem.Attribute("name").Value = LanguageNameMappingHelper.Default.GetId(languageName);
				}
				foreach (var languageElem in comment.Descendants("Language")) // Legacy format of the language element in comments
				{
					var languageName = languageElem.Value;
					// Setting without checking for null here is safe, because we previously
					// checked the file for having a valid format.
					languageElem.Value = LanguageNameMappingHelper.Default.GetId(languageName);
				}

				// Each detail is read from anywhere below the comment but removed only from its
				// direct children; a comment lacking a direct Thread, User, Date or VerseRef child
				// makes First throw.
				var xThreadElement = comment.Descendants().First(n => n.Name.LocalName == "Thread");
				MigrationHelper.AddAttribute(comment, "Thread", xThreadElement.Value);
				comment.Elements().First(n => n.Name.LocalName == "Thread").Remove();

				var xUserElement = comment.Descendants().First(n => n.Name.LocalName == "User");
				MigrationHelper.AddAttribute(comment, "User", xUserElement.Value);
				comment.Elements().First(n => n.Name.LocalName == "User").Remove();

				var xDateElement = comment.Descendants().First(n => n.Name.LocalName == "Date");
				MigrationHelper.AddAttribute(comment, "Date", xDateElement.Value);
				comment.Elements().First(n => n.Name.LocalName == "Date").Remove();

				var xVerseRefElement = comment.Descendants().First(n => n.Name.LocalName == "VerseRef");
				MigrationHelper.AddAttribute(comment, "VerseRef", xVerseRefElement.Value);
				comment.Elements().First(n => n.Name.LocalName == "VerseRef").Remove();

				// The Language element may or may not exist.
				var xLanguageElement = comment.Descendants().FirstOrDefault(n => n.Name.LocalName == "Language");
				if (xLanguageElement != null)
				{
					// Preserve the legacy behavior, where we do keep a Language attribute,
					// even if it's empty.
					MigrationHelper.AddAttribute(comment, "Language", xLanguageElement.Value);
					xLanguageElement.Remove();
				}
				else
				{
					// Every migrated comment carries a Language attribute, empty when the legacy
					// comment had none.
					MigrationHelper.AddAttribute(comment, "Language", "");
				}

				// Runs after Thread has become an attribute, since the error message for an
				// unknown field reads that attribute.
				ConvertFields(comment);

				// Adding an element that already has a parent copies it, so the legacy document
				// keeps its own comment.
				newCommentList.Add(comment);
			}

			return newComments;
		}

		internal sealed class CommentFileInfo
		{
			public readonly string FileName;
			public readonly XDocument CommentDoc;

			public CommentFileInfo(string fileName, XDocument commentDoc)
			{
				FileName = fileName;
				CommentDoc = commentDoc;
			}
		}

		/// ------------------------------------------------------------------------------------
		internal static IEnumerable<CommentFileInfo> GetCommentDocuments(ScrText scrText, bool legacyFiles)
		{
			return scrText.FileManager.ProjectFiles(
					(legacyFiles ? "Comments_" : "Notes_") + "*.xml")
				.Select(commentFile => new CommentFileInfo(commentFile, LoadDocument(scrText, commentFile)));
		}

		/// ------------------------------------------------------------------------------------
		/// ------------------------------------------------------------------------------------
		private static void SaveMigratedCommentFile(ScrText scrText, CommentFileInfo commentFileInfo)
		{
			if (commentFileInfo.CommentDoc != null)
			{
				string newFilename;
				var firstCommentElement = commentFileInfo.CommentDoc.XPathSelectElement("CommentList/Comment");
				if (firstCommentElement != null)
				{
					// The file is named after the first comment's author, so two legacy files
					// whose first comments share an author save under the same name.
					newFilename = "Notes_" + firstCommentElement.Attribute("User").Value + ".xml";
				}
				else
				{
					// Files with no comments keep their original name with the prefix swapped.
					newFilename = commentFileInfo.FileName.Replace("Comments_", "Notes_");
				}

				MigrationHelper.Save(commentFileInfo.CommentDoc, scrText, newFilename);
				// The legacy file is deleted only after the new one has been saved.
				scrText.FileManager.Delete(commentFileInfo.FileName);
			}
		}

		/// ------------------------------------------------------------------------------------
		/// ------------------------------------------------------------------------------------
		static void ConvertFields(XElement commentElement)
		{
			// The fields are copied into a list first because they are removed or moved while
			// looping.
			var fields = commentElement.Descendants("Field").ToList();

			foreach (var fieldElement in fields)
			{
				var name = fieldElement.Attribute("Name")?.Value;

				if (name == null)
				{
					// A field with no Name is dropped rather than treated as an error.
					fieldElement.Remove();
					continue;
				}

				switch (name)
				{
					case "assigned":
						MigrationHelper.MoveFieldToElement(commentElement, fieldElement, "AssignedUser");
						break;
					case "replyto":
						MigrationHelper.MoveFieldToElement(commentElement, fieldElement, "ReplyTo");
						break;
					case "shared":
						// The extra argument is the value passed for fields that act as flags.
						MigrationHelper.MoveFieldToElement(commentElement, fieldElement, "Shared", "true");
						break;
					case "acceptedChangeXml":
						MigrationHelper.MoveFieldToElement(commentElement, fieldElement, "AcceptedChangeXml");
						break;
					case "conflictResolutionAction":
						MigrationHelper.MoveFieldToElement(commentElement, fieldElement, "ConflictResolutionAction");
						break;
					case "reattached":
						MigrationHelper.MoveFieldToElement(commentElement, fieldElement, "Reattached");
						break;
					case "biblicalTermId":
						MigrationHelper.MoveFieldToElement(commentElement, fieldElement, "BiblicalTermId");
						break;
					case "extraHeadingInfo":
						MigrationHelper.MoveFieldToElement(commentElement, fieldElement, "ExtraHeadingInfo");
						break;
					case "hideInTextWindow":
						MigrationHelper.MoveFieldToElement(commentElement, fieldElement, "HideInTextWindow", "true");
						break;
					default:
						// Any field name not listed here stops the migration.
						throw new ArgumentException("Unexpected field attribute " + fieldElement.Attribute("Name").Value +
							" in comment thread " + commentElement.Attribute("Thread").Value);
				}
			}
		}

		/// ------------------------------------------------------------------------------------
		internal static IEnumerable<string> GetLanguageNamesUsedInComments(ScrText scrText, bool legacyFiles = true)
		{
			var languageNames = new HashSet<string>();

			// Each file is loaded here, and loaded again by the second call in Migrate, because
			// this method is lazy.
			var commentsDocs = GetCommentDocuments(scrText, legacyFiles).Select(info => info.CommentDoc);
			foreach (var xComments in commentsDocs)
			{
				foreach (var xLanguage in xComments.Descendants("language"))
				{
					var languageName = xLanguage.Attribute("name")?.Value;
					if (GetLanguageIsFirstOccurrence(languageNames, languageName))
						yield return languageName.ToUnsafeText();
				}
				// Legacy files hold the language in an element, newer Notes files in a Comment
				// attribute.
				if (legacyFiles)
				{
					foreach (var xLanguage in xComments.Descendants("Language"))
					{
						var languageName = xLanguage.Value;
						if (GetLanguageIsFirstOccurrence(languageNames, languageName))
							yield return languageName;
					}
				}
				else
				{
					foreach (var xLanguage in xComments.Descendants("Comment"))
					{
						var languageName = xLanguage.Attribute("Language")?.Value;
						if (GetLanguageIsFirstOccurrence(languageNames, languageName))
							yield return languageName.ToUnsafeText();
					}
				}
			}
		}
	}
}
