/*
 * Creates Paratext projects (ScrText) and writes their settings, either for a new project or for
 * changes made to an existing one. CreateDefaultBaseProject builds an in-memory template.
 * InitializeScrTextWithDefaultValues copies the template's values into a project, and
 * CalculateTranslationInfo builds the project type and base link. UpdateScrText applies everything
 * the caller supplies and saves. For new study Bible projects it then copies the base books, and
 * for existing projects moving from USFM 2 to USFM 3 it converts books. NextUnusedProjectName and
 * CalcFileNamePostPart supply default names.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using NetLoc;
using Paratext.Base;
using Paratext.Base.DerivedTranslation;
using Paratext.Base.ProjectComments;
using Paratext.Data;
using Paratext.Data.Encodings;
using Paratext.Data.Languages;
using Paratext.Data.Linguistics;
using Paratext.Data.ProjectComments;
using Paratext.Data.ProjectSettingsAccess;
using Paratext.Data.Repository;
using Paratext.Data.StudyBible;
using Paratext.Data.Terms;
using Paratext.Data.Users;
using SIL.WritingSystems;
using Paratext.Interlinear;
using PtxUtils;
using PtxUtils.Progress;
using SIL.Scripture;

namespace Paratext.ToolsMenu
{
	static public class ProjectPropertiesUtils
	{
		/// <summary>
		/// File extension added to the short name by CalcFileNamePostPart, so "ABC" becomes
		/// "ABC.SFM".
		/// </summary>
		private const string defaultExtension = "SFM";

		/// <summary>Creates a default base project</summary>
		public static ScrText CreateDefaultBaseProject()
		{
			// The template is only built in memory and is never saved here; its fields are the
			// values that InitializeScrTextWithDefaultValues later copies.
			ScrText scrTextBase = new ScrText(RegistrationInfo.DefaultUser);
			scrTextBase.Settings.FullName = "";
			scrTextBase.Settings.FileNamePrePart = "";
			scrTextBase.Settings.FileNameForm = "41MAT";
			scrTextBase.Settings.Versification = ScrVers.English;
			scrTextBase.Settings.DefaultStylesheetFileName = "usfm.sty";
			// 65001 is the Windows code page number for UTF-8.
			scrTextBase.Settings.SetSetting(Setting.Format, "65001");
			scrTextBase.Settings.NormalizationForm = ProjectNormalization.NFC;
			scrTextBase.Settings.UsfmVersion = UsfmVersionOption.Usfm3;
			return scrTextBase;
		}

		/// <summary>Copy over same values as base project will contain</summary>
		/// <param name="shortName">The short name for the translation.</param>
		/// <param name="longName">The long name for the translation.</param>
		public static void InitializeScrTextWithDefaultValues(ScrText scrText, ScrText scrTextBase,
			string shortName, string longName)
		{
			scrText.Settings.Versification = scrTextBase.Settings.Versification;
			scrText.Settings.LanguageID = scrTextBase.Settings.LanguageID;
			scrText.Settings.LanguageName = scrTextBase.Settings.LanguageName;
			scrText.Settings.MinParatextDataVersion = ParatextInfo.MinSupportedParatextDataVersion;
			scrText.Name = shortName;
			scrText.Settings.FullName = longName;
			// The Format setting is copied as a string, so the new project uses the same encoding
			// as the template.
			scrText.Settings.SetSetting(Setting.Format,
				scrTextBase.Settings.GetSetting(Setting.Format, "", true));
			scrText.Settings.Editable = true;
			scrText.Settings.Copyright = scrTextBase.Settings.Copyright;
			scrText.Settings.NormalizationForm = ProjectNormalization.NFC;
		}

		/// <summary>
		/// Copies each book the base project has into a new study Bible project, then marks every
		/// copied book as finished in the derived-translation status. It needs
		/// TranslationInfo.BaseScrText to be set, and UpdateScrText calls it only after the project
		/// has been saved and while Editable is forced to true.
		/// </summary>
		private static void MakeCopyOfBase(ScrText scrText)
		{
			// Book numbers run from the first selected book up to and including the last
			// selected book, and only books present in the base project are kept.
			ScrText scrTextBase = scrText.Settings.TranslationInfo.BaseScrText;

			var books = new List<int>();
			for (var bookNum = scrTextBase.Settings.Versification.ScriptureBooks.FirstSelectedBookNum;
				bookNum <= scrTextBase.Settings.Versification.ScriptureBooks.LastSelectedBookNum; bookNum++)
			{
				if (scrTextBase.BookPresent(bookNum))
					books.Add(bookNum);
			}

			// Neither loop can be cancelled, so a partly copied project cannot be left behind by
			// the user.
			ProgressUtils.Execute(Localizer.Str("Copying books from base translation"), CancelModes.NotCancelable, () =>
				{
					using (var session = Progress.Mgr.StartTask(0, books.Count))
					{
						foreach (var bookNum in books)
						{
							// The whole text returned by GetText for the base book is written in
							// one call, with no write lock passed.
							scrText.PutText(bookNum, 0, false, scrTextBase.GetText(bookNum), null);
							session.Incr(1);
						}
					}
				}
			);

			// Status is marked only after every book has been copied, so each finished mark refers
			// to text that is already in the project.
			var dtm = new DerivedTranslationManager(scrText, null);
			ProgressUtils.Execute(Localizer.Str("Initializing status of project"), CancelModes.NotCancelable, () =>
				{
					using (var session = Progress.Mgr.StartTask(0, books.Count))
					{
						foreach (var bookNum in books)
						{
							// Each book is marked from chapter 1, verse 0, using the new project's
							// versification.
							dtm.MarkBookAsFinished(new VerseRef(bookNum, 1, 0, scrText.Settings.Versification));
							session.Incr(1);
						}
					}
				}
			);
		}

		/// <summary>
		/// Reloads the stylesheet so that any errors come from the file name set just before the
		/// call, then shows at most two warnings: one for the main style file and one for the
		/// project's custom style file.
		/// </summary>
		private static void DisplaySylesheetErrorsIfNeeded(ScrText scrText)
		{
			scrText.ReloadStylesheet();
			
			var mainStylesheetErrors = scrText.DefaultStylesheet.MainStylesheetErrors;
			// A null list means that stylesheet has no errors, and no alert is shown.
			if (mainStylesheetErrors != null)
			{
				var mainStyleSheetErrorsString = string.Join(Environment.NewLine, mainStylesheetErrors);
				Alert.Show(
					string.Format(Localizer.Str("There was an error in the style file: {0}\n{1}"),
					scrText.Settings.DefaultStylesheetFileName, mainStyleSheetErrorsString),
					Localizer.Str("Paratext"), AlertButtons.OK, AlertLevel.Warning, AlertDefaultButton.Button1);
			}

			var altStylesheetErrors = scrText.DefaultStylesheet.AltStylesheetErrors;
			if (altStylesheetErrors != null)
			{
				var altStyleSheetErrorsString = string.Join(Environment.NewLine, altStylesheetErrors);
				Alert.Show(
					string.Format(Localizer.Str("There was an error in the custom style file for project {0}:\n{1}"),
					scrText.Name, altStyleSheetErrorsString),
					Localizer.Str("Paratext"), AlertButtons.OK, AlertLevel.Warning, AlertDefaultButton.Button1);
			}
		}

		/// <summary>
		/// Null lists are treated as empty. Additions and updates run before removals, so an id
		/// found in both lists ends up removed. The tags are saved once, at the end.
		/// </summary>
		private static void UpdateCommentTags(ScrText scrText, IEnumerable<CommentTag> noteTagList, IEnumerable<int> noteTagsDeleted)
		{
			var commentTags = CommentTags.Get(scrText);
			foreach (var tag in noteTagList ?? Enumerable.Empty<CommentTag>())
				commentTags.AddOrUpdate(tag);
			foreach (var tagId in noteTagsDeleted ?? Enumerable.Empty<int>())
				commentTags.Remove(tagId);
			commentTags.Save();
		}

		/// <summary>
		/// compose translation information to store
		/// </summary>
		public static TranslationInformation CalculateTranslationInfo(Enum<ProjectType> projectTypeValue, ScrText scrTextBasedOn = null)
		{
			// When there is a base project it is given a GUID first, so the translation
			// information holds both its name and its GUID; without a base, the base name is
			// empty.
			if (scrTextBasedOn != null)
			{
				// Get GUID from base project
				VersioningManager.EnsureHasGuid(scrTextBasedOn);
				return new TranslationInformation(projectTypeValue, scrTextBasedOn.Name, scrTextBasedOn.Guid);
			}
			return new TranslationInformation(projectTypeValue, "");
		}

		/// <summary>
		/// updates project, using all the parameters given.
		/// </summary>
		public static void UpdateScrText(
			ScrText scrText,
			bool newProject,
			string shortName,
			string longName,
			string copyright,
			LanguageId languageId,
			string languageName,
			StringEncoder encoder,
			ScrVers versification,
			TranslationInformation translationInfo,
			string fileNameForm,
			Enum<FlexIntegrationMode> lexicalProjectUsage,
			string fileNamePrePart = "",
			string fileNamePostPart = "",
			bool editable = true,
			string associatedProjectName = null,
			BiblicalTermsInfo btInfo = null,
			bool matchBasedOnStem = false,
			bool allowReadAccess = false,
			bool allowSharingWithSLDR = false,
			IEnumerable<CommentTag> noteTagList = null,
			IEnumerable<int> noteTagsDeleted = null,
			string encodingConverter = "",
			ProjectNormalization normalization = ProjectNormalization.Undefined,
			ProjectVisibility visibility = ProjectVisibility.Public,
			UsfmVersionOption usfmVersion = UsfmVersionOption.Usfm2,
			bool allowHidingBaseFootnotes = false,
			List<StudyBibleCategory> categories = null,
			bool? allowInvisibleChars = null,
			bool? placeCallerToLeftOfSelection = null
			)
		{
			// Transfer any lexical project info
			bool lexicalValuesChanged = false;
			// While the Interlinearizer window is open, lexical-project changes are detected but
			// not applied.
			bool projectOpenInInterlinearizer =
				ParatextBase.MainWindow.BaseWindows.FindWindow<InterlinearForm>() != null;

			if (scrText.Settings.AssociatedLexicalProject.ToString() != associatedProjectName)
			{
				// The flag is set even when the change is skipped, so the cached lexicon is still
				// dropped and the user is warned.
				lexicalValuesChanged = true;
				if (!projectOpenInInterlinearizer)
					scrText.Settings.AssociatedLexicalProject =
						new AssociatedLexicalProject(associatedProjectName);
			}

			if (scrText.Settings.FlexIntegration != lexicalProjectUsage)
			{
				lexicalValuesChanged = true;
				if (!projectOpenInInterlinearizer)
					scrText.Settings.FlexIntegration = lexicalProjectUsage;
			}

			if (lexicalValuesChanged)
			{
				IntegratedLexicalProvider.DropLexicon(scrText);
				if (projectOpenInInterlinearizer)
				{
					string msg = Localizer.Str("A change was made to the Associated Lexical Project " +
											   "information while the Interlinearizer tool was open.\n" +
											   "This could lead to inaccuracies in word parses and glosses, " +
											   "so this change was ignored.\n\n" +
											   "Please close the Interlinearizer tool and try again.");
					Alert.Show(msg, Localizer.Str("Paratext"), AlertButtons.OK, AlertLevel.Warning, AlertDefaultButton.Button1);
				}
			}

			// Resource projects take only the lexical settings above; they return before the
			// argument checks, so null translationInfo or languageId is allowed for them.
			if (scrText.IsResourceProject)
			{
				// Cannot be changed
				return;
			}

			if (translationInfo == null)
				throw new ArgumentNullException("translationInfo");

			if (languageId == null)
				throw new ArgumentNullException("languageId");

			// The short name is fixed once a project exists; only a new project may take a
			// different name.
			if (!newProject && scrText.Name != shortName)
				throw new ArgumentException("project short name cannot be changed");

			// An empty post part defaults from the short name, for example "XYZ" becomes
			// "XYZ.SFM".
			if (string.IsNullOrEmpty(fileNamePostPart))
				fileNamePostPart = CalcFileNamePostPart(shortName);

			if (newProject)
			{
				// If the folder cannot be created, the method returns without saving anything and
				// without telling the caller.
				if (!FileUtils.CreateFolder(Path.Combine(scrText.SettingsDirectory, shortName)))
					return;
			}
			else
			{
				scrText.SetBooksPresent(null);
			}

			if (newProject)
			{
				// set info that cannot be changed after project is saved
				scrText.Name = shortName;
				scrText.Settings.FileNameForm = fileNameForm;
				scrText.Settings.FileNamePrePart = fileNamePrePart;
				scrText.Settings.FileNamePostPart = fileNamePostPart;
				scrText.Settings.NormalizationForm = normalization;
			}

			// The encoder is installed first, and its short name is then stored as the project's
			// Format setting.
			encoder.InstallInProject(scrText);
			scrText.Settings.SetSetting(Setting.Format,
				encoder.ShortName);
			scrText.Settings.FullName = longName;
			scrText.Settings.Copyright = copyright;
			if (newProject)
			{
				// Don't update for existing projects, just leave as-is so that Paratext doesn't resave it.
				scrText.Settings.DefaultStylesheetFileName =
					translationInfo.Type.StandardStyleSheetName();
			}
			// The LDML file is written only when the language changes, no LDML file exists yet,
			// and the repository knows the language id. An existing file is never overwritten
			// here.
			if (languageId != scrText.Settings.LanguageID)
			{
				scrText.Settings.LanguageID = languageId;
				// save language info to project as file to support project sharing and similar use cases
				// where the localizable language information is not locally available
				WritingSystemDefinition writingSystem;
				if (!scrText.FileManager.Exists(scrText.Settings.LdmlFileName)
					&& WritingSystemRepository.TryGet(languageId.Id, out writingSystem))
				{
					var scrLang = new ScrLanguage(writingSystem, normalization);
					scrLang.Save(scrText);
				}
			}

			scrText.Settings.LanguageName = languageName;
			scrText.Settings.BiblicalTermsListInfo = btInfo;
			scrText.Settings.MatchBasedOnStems = matchBasedOnStem;
			scrText.Settings.AllowReadAccess = allowReadAccess;
			scrText.Settings.AllowSharingWithSLDR = allowSharingWithSLDR;

			scrText.Settings.Editable = editable;
			scrText.Settings.Visibility = visibility;
			// Null leaves the current setting unchanged; the same holds for
			// placeCallerToLeftOfSelection further down.
			if (allowInvisibleChars.HasValue)
				scrText.Settings.AllowInvisibleChars = allowInvisibleChars.Value;
			scrText.Settings.TranslationInfo = translationInfo;
			// The converter name is kept only for TransliterationWithEncoder projects and is
			// cleared for every other type.
			scrText.Settings.EncodingConverter =
				scrText.Settings.TranslationInfo.Type == ProjectType.TransliterationWithEncoder ?
					encodingConverter : "";
			// Derived project types keep their current versification and ignore the argument.
			if (!scrText.Settings.TranslationInfo.Type.IsDerivedType())
				scrText.Settings.Versification = versification;
			// Runs after the stylesheet file name has been set for new projects, so their errors
			// come from the standard stylesheet.
			DisplaySylesheetErrorsIfNeeded(scrText);

			// The base project's license.json is copied only when the type shares its license,
			// derived registration is not allowed, and the base exists. If the base has no license
			// file, nothing is written.
			if (scrText.Settings.TranslationInfo.Type.SharesProjectLicenseWithParent()
				&& !scrText.Settings.AllowDerivedProjectRegistration
				&& scrText.Settings.TranslationInfo.BaseTranslationExists
			)
			{
				ScrText baseTranslation = scrText.Settings.TranslationInfo.BaseScrText;
				if (baseTranslation.FileManager.Exists("license.json"))
				{
					scrText.FileManager.WriteAllText("license.json",
						baseTranslation.FileManager.ReadAllText("license.json"));
				}
			}

			// A new project must be saved and added to the collection before MakeCopyOfBase writes
			// books into it.
			if (newProject)
			{
				VersioningManager.EnsureHasGuid(scrText);
				scrText.Save();
				ScrTextCollection.Add(scrText);
			}

			if (newProject && scrText.Settings.IsStudyBible)
			{
				// Editable is forced on so that the copy can write books even when the caller
				// asked for a read-only project; the requested value is restored straight after.
				scrText.Settings.Editable = true;
				MakeCopyOfBase(scrText);
				scrText.Settings.Editable = editable;
			}

			// Computed before UsfmVersion is overwritten: it is true only for an existing project
			// moving from USFM 2 to USFM 3.
			var usfmVersionChanged = !newProject && scrText.Settings.UsfmVersion == UsfmVersionOption.Usfm2
				&& usfmVersion == UsfmVersionOption.Usfm3;
			scrText.Settings.UsfmVersion = usfmVersion;
			if (usfmVersion == UsfmVersionOption.Usfm3)
			{
				// The minimum data version is raised for existing projects but never lowered; new
				// projects always get the USFM 3 minimum.
				if (newProject || scrText.Settings.MinParatextDataVersion < ParatextInfo.MinParatextVersionSupportingUsfm3)
					scrText.Settings.MinParatextDataVersion = ParatextInfo.MinParatextVersionSupportingUsfm3;
			}

			if (newProject && translationInfo.Type == ProjectType.StudyBibleAdditions)
				scrText.Settings.MinParatextDataVersion = ParatextInfo.MinParatextVersionSupportingAdjacentAdditionsOrdering;

			scrText.Settings.AllowHidingOfBaseFootnotes = allowHidingBaseFootnotes;

			// Caller placement and categories are stored only when editing an existing
			// StudyBibleAdditions project; a null categories list leaves the saved categories as
			// they are.
			if (!newProject && translationInfo.Type == ProjectType.StudyBibleAdditions)
			{
				if (placeCallerToLeftOfSelection.HasValue)
					scrText.Settings.PlaceCallerToLeftOfSelection = placeCallerToLeftOfSelection.Value;
				if (categories != null)
					StudyBibleCategory.SaveCategories(scrText, categories);
			}

			// A second save stores the settings changed after the first save of a new project, and
			// all settings of an existing one.
			scrText.Save();

			// Comment tags are updated after the settings save, for both new and existing
			// projects.
			UpdateCommentTags(scrText, noteTagList, noteTagsDeleted);

			if (newProject)
			{
				// Every note-type project gets the bundled consultant-notes AutoCorrect file,
				// overwriting any AutoCorrect.txt already present.
				if (scrText.Settings.TranslationInfo.Type.IsNoteType())
				{
					// We're going to automatically put a copy of the ConsultantNotes
					// autocorrect file in the project folder for new consultant note
					// projects.
					string resourceAutoCorrectFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
																	"Resources",
																	"ConsultantNotesAutoCorrect.txt");
					FileUtils.CopyFile(resourceAutoCorrectFile,
						Path.Combine(scrText.Directory, "AutoCorrect.txt"), true);
				}

				// Only ConsultantNotes projects are remembered as the last consultant note
				// project; a new memento is created if none was stored.
				if (scrText.Settings.TranslationInfo.Type == ProjectType.ConsultantNotes)
				{
					CommentEditorFormMemento memento = Paratext.Base.SharedSettings.Settings.Default.CommentEditorFormMemento ?? new CommentEditorFormMemento();
					memento.LastConsultantNoteProject = scrText.Name;
					Paratext.Base.SharedSettings.Settings.Default.CommentEditorFormMemento = memento;
					Paratext.Base.SharedSettings.Settings.Default.Save();
				}
			}
			else
			{
				if (usfmVersionChanged)
				{
					// Conversion is run only for an existing project whose USFM version was just
					// raised to 3.
					ProgressUtils.Execute(Localizer.Str("Converting books to USFM 3 format"), CancelModes.NotCancelable, () => {
						ConvertProjectToUsfm3(scrText);
						});
				}

				// A lock on the whole project is taken and released at once so that its release
				// notification goes out. If no lock is obtained, nothing is notified.
				var lockInfo = WriteLockManager.Default.ObtainLock(WriteScope.EntireProject(scrText), "");
				lockInfo?.ReleaseAndNotify();
			}
		}

		/// <summary>
		/// Calculate the next unused project name
		/// </summary>
		/// <param name="shortName">The short name to start with. Ok to pass a longer string e.g. "MPA2".</param>
		/// <param name="longName">The long name to start with. Ok to pass a longer string e.g. "My Paratext Project One 2".</param>
		/// <param name="forceNumbered">"true" to make numbered projects, e.g. QC2, plus2, MP3.</param>
		/// <returns>The next updated short and long names.</returns>
		public static void NextUnusedProjectName(ref string shortName, ref string longName, bool forceNumbered)
		{
			// Empty inputs default to "MP" and "My Paratext Project ".
			string prefix = (shortName.Length == 0) ? "MP" : shortName;
			string longname = (longName.Length == 0) ? "My Paratext Project " : longName;

			// Trim any numbers from the end of our prefix, ie cx6 -> cx
			while (
				(prefix.Length >= 1) &&
				(Char.IsDigit(prefix[prefix.Length - 1]))
				)
			{
				// For example, "MPA2" becomes "MPA", and "cx6" becomes "cx". A name made only of
				// digits becomes an empty prefix.
				prefix = prefix.Substring(0, prefix.Length - 1);
			}

			// Try to use the base prefix without numbers appended.
			if (
				(!forceNumbered) &&
				(!ScrTextCollection.IsPresent(prefix, true)) &&
				(ScrTextCollection.IsUnsupportedProject(prefix) == UnsupportedReason.NewProject)
				)
			{
				// The long name is used as given, without a number added.
				shortName = prefix;
				longName = longname;
			}
			else
			{
				// Otherwise, find an unused name by appending numbers
				for (int suffix = 1; suffix < 9999; suffix++)
				{
					string numberedPrefix = prefix + suffix.ToString();
					if (
						(!ScrTextCollection.IsPresent(numberedPrefix, true)) &&
						(ScrTextCollection.IsUnsupportedProject(numberedPrefix) == UnsupportedReason.NewProject)
						)
					{
						shortName = numberedPrefix;
						longName = longname + suffix.ToString();
						break;
					}
				}
			}
		}

	 	/// <summary>Calculate a FileNamePostPart from a project short name.</summary>
		/// <param name="shortName">The short name.</param>
		/// <returns>The calculated FileNamePostPart.</returns>
		public static string CalcFileNamePostPart(string shortName)
		{
			return shortName + "." + defaultExtension;
		}

		/// <summary>
		/// Commits a version before and after the conversion, so the change can be told apart from
		/// earlier edits. It fails with LockNotObtainedException if the project lock cannot be
		/// taken.
		/// </summary>
		private static void ConvertProjectToUsfm3(ScrText scrText)
		{
			var vText = VersioningManager.Get(scrText);
			vText.Commit(Localizer.Str("Before converting books to USFM 3.0"));
			var writeLock = scrText.ObtainLock();
			if (writeLock == null)
				throw new LockNotObtainedException(scrText.Name);
			scrText.SuspendNotifications();
			try
			{
				// Runs for each selected book that is present. The finally block resumes
				// notifications and releases the lock even if a book fails, but then the "after"
				// commit is skipped.
				Progress.Mgr.ForEach(scrText.Settings.BooksPresentSet.SelectedBookNumbers, bookNum => ConvertBookToUsfm3(scrText, bookNum, writeLock));
			}
			finally
			{
				scrText.ResumeNotifications();
				writeLock.ReleaseAndNotify();
			}
			vText.Commit(Localizer.Str("After converting books to USFM 3.0"));
		}

		private static void ConvertBookToUsfm3(ScrText scrText, int bookNum, WriteLock writeLock)
		{
			string usfm = scrText.GetText(bookNum);
			// Only books containing a "\fig " marker are normalized and written back; all other
			// books are left as they are.
			if (usfm.Contains("\\fig "))
			{
				usfm = UsfmToken.NormalizeUsfm(scrText.ScrStylesheet(bookNum), usfm, false, scrText.RightToLeft, scrText);
				// The normalized text replaces the whole book using the lock already held and the
				// book's edit permission.
				scrText.Permissions.RunWithEditPermision(bookNum, () => scrText.PutText(bookNum, 0, true, usfm, writeLock));
			}
		}
	}
}
