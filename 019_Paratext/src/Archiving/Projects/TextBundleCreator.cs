using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using Chorus.Utilities;
using NetLoc;
using Paratext.Base.Archiving;
using Paratext.Checking;
using Paratext.Checks;
using Paratext.Checks.Archiving;
using Paratext.Checks.Checks;
using Paratext.Data;
using Paratext.Data.Checking;
using Paratext.Data.DBLServices;
using Paratext.Data.ProjectFileAccess;
using Paratext.Data.ProjectSettingsAccess;
using Paratext.Data.RegistryServerAccess;
using PtxUtils;
using PtxUtils.Progress;
using SIL.Extensions;
using SIL.Scripture;
using Paratext.Data.Find;

namespace Paratext.Archiving.Projects
{
	// Note: `CanonsData` only designates books to make available for download. (It does not limit the books considered for upload.)
	//
	// To generate the zip files we'll do the following:
	// Create a temporary directory for staging
	// I. Write/Copy out files needed in metadata.zip to staging directory
	//		1. metadata.xml
	//		2. styles.xml
	//		3. versification.vrs (versification.vrs file)
	//		4. LDML file if it exists
	//		5. optionally project installed fonts
	internal class TextBundleCreator : BundleCreator
	{
		internal const string sourceZipFile = "source.zip";
		internal const string paratextResourceZipFile = "paratext-resource.zip";
		protected readonly ScrText scrText;
		private readonly bool includeFonts;
		private readonly string archiveComment;
		private readonly CanonsData canonsData;
		protected readonly BookSet booksToIncludeInPublications;
		protected readonly BookSet revisedBooksToIncludeInPublications;
		protected readonly IList<IManifestResource> unchangedManifestResources;
		protected readonly BookSet booksToIncludeInSourceZip;
		protected readonly HashSet<string> rolesInLastUploadedPublications;
		private string stageFolderPath;
		private readonly HashSet<string> filePathsOnDisk = new HashSet<string>();
		private string sourceFile;
		private bool performDblChecks;
		private bool performAppChecks;
		private bool performRecordingChecks;

		public TextBundleCreator(ScrText scrText, bool includeFonts, CanonsData canonsData, int minimumStageComplete, bool includePeripherals,
			bool performDblChecks, bool performAppChecks, bool performRecordingChecks,
			Func<CustomCanon, string, PublicationContent> createPublicationContent = null,
			string archiveComment = "",
			DBLMetadata lastUploadedMetadata = null,
			bool enableIncrementalUpload = false)
		{
			this.scrText = scrText;
			this.archiveComment = archiveComment;
			this.includeFonts = includeFonts;
			this.canonsData = canonsData;
			revisedBooksToIncludeInPublications = BundleCreatorServices.GetBooksToInclude(scrText, canonsData, minimumStageComplete, includePeripherals);
			booksToIncludeInPublications = new BookSet();
			booksToIncludeInPublications.Add(revisedBooksToIncludeInPublications); // make a copy
			booksToIncludeInSourceZip = BundleCreatorServices.GetBooksToInclude(scrText, canonsData, minimumStageComplete, includePeripherals: true);
			if (lastUploadedMetadata != null)
			{
				var lastUploadedMetadataDoc = XDocument.Parse(lastUploadedMetadata.ToString());
				// key = uri; value = role
				var srcRoleInUploadedPublications = lastUploadedMetadataDoc
					.XPathSelectElements("//publication//content")
					.Where(e => e.GetAttributeValue("src") != null && e.GetAttributeValue("role") is not null)
					.ToDictionary(e => e.GetAttributeValue("src"), e => e.GetAttributeValue("role"));
				// At least PT9 and later DBL publications will only have one extant resource per role.
				// A publication which has multiple resources for a role would have identical text for
				// it repeated multiple times and thus would be a redundant use of the source material.
				// It doesn't seem worthwhile to do the work it would take to deal with that theoretical
				// case. (See GBL-6017.)
				var rolesToUrisInLastUploadedPublications = srcRoleInUploadedPublications.DistinctBy(x => x.Value).ToDictionary(x => x.Value, x => x.Key);
				rolesInLastUploadedPublications = rolesToUrisInLastUploadedPublications.Keys.ToHashSet();
				var lastUploadedManifestResources = lastUploadedMetadata.ManifestResources.Where(e => srcRoleInUploadedPublications.ContainsKey(e.Uri));
				if (enableIncrementalUpload)
				{
					booksToIncludeInPublications.Add(rolesInLastUploadedPublications.ToArray());
				}
				var revisedBooksSet = revisedBooksToIncludeInPublications.SelectedBookIds.ToHashSet();
				var lastUploadedBooks = TextBundleCreatorServices.SafeConvertBookIdsToBookSet(rolesInLastUploadedPublications);
				var booksRemovedSinceLastUpload = TextBundleCreatorServices.DetermineBooksNotInCanons(canonsData, lastUploadedBooks);
				unchangedManifestResources = enableIncrementalUpload
					? lastUploadedManifestResources
						.Where(r => !revisedBooksSet.Contains(srcRoleInUploadedPublications[r.Uri]) &&
									!booksRemovedSinceLastUpload.Contains(srcRoleInUploadedPublications[r.Uri]))
						.ToList()
					: new List<IManifestResource>();
			}
			else
			{
				rolesInLastUploadedPublications = [];
				unchangedManifestResources = [];
			}

			this.performDblChecks = performDblChecks;
			this.performAppChecks = performAppChecks;
			this.performRecordingChecks = performRecordingChecks;

			var canonIdToName = ScrTextToTextDBLMetadataJsonModelServices.GetIncludedCanonicalBookNames(scrText, booksToIncludeInPublications);
			if (createPublicationContent == null)
			{
				createPublicationContent = TextBundleCreatorServices.CreateReleasePublicationContentSrcRole;
			}
			publications = TextBundleCreatorServices.ExportCanonsToPublications(canonsData, booksToIncludeInPublications, canonIdToName, createPublicationContent);
		}

		#region BundleCreator overrides

		public virtual string EntryType => "text";

		public virtual IEnumerable<string> Prevalidate(XmlDocument metadata)
		{
			SetupStageFolder();
			StageMetadataFile(metadata);
			foreach (string badThing in CheckForLdmlFile(DBLMetadata.Create(metadata)))
				yield return badThing;

			foreach (string badThing in RunBasicChecks(out _))
				yield return badThing;

			var validator = new UsxValidator();
			List<BundleUsxGenerator.BookAndVariant> booksAndOptions = BundleUsxGenerator.GetBookAndVariants(canonsData, revisedBooksToIncludeInPublications);
			using (IProgressSession progress = Progress.Mgr.StartTask(0, booksAndOptions.Count))
			{
				foreach (string file in GetOrGenerateUsxFiles(StageFolderPath, scrText, booksAndOptions, filePathsOnDisk))
				{
					progress.Text = Path.GetFileName(file);
					string usxContents = File.ReadAllText(file);
					validator.Validate(usxContents);
					foreach (string trunckatedError in validator.Errors.Take(10))
						yield return trunckatedError;

					progress.Incr();
				}
			}
		}

		protected void SetupStageFolder()
		{
			// Note: when a process crashes it can leave the `stageFolderPath` folder behind
			// this is not a big deal, since we delete it upon the next generation run and
			// `stageFolderPath` is in our AppData folder and never seen by non-advanced users
			if (Directory.Exists(stageFolderPath))
			{
				// some archiving clients require releases to be small, deleting it trims this down
				Directory.Delete(stageFolderPath, recursive: true);
				while (Directory.Exists(stageFolderPath)) // deleting can take some time
					System.Threading.Thread.Sleep(10);
				filePathsOnDisk.Clear();
			}
		}

		/// <summary> The reasons that a project may be unfit for generation as a PT text Project. </summary>
		private List<string> CheckForLdmlFile(DBLMetadata md)
		{
			string ldmlSetupSuggestion = Localizer.Str("TextBundleCreator_1",
				"Please synchronize Language Identifier in Project > Project settings > Project properties... and click OK");
			if (scrText.Permissions.AmConsultant)
				ldmlSetupSuggestion += Environment.NewLine + "(after doing SHIFT+Project > \"Temporarily Grant Administrator Permission\")";

			var reasons = new List<string>();
			if (string.IsNullOrEmpty(scrText.Settings.LanguageID.Id))
			{
				reasons.Add(Localizer.Str("TextBundleCreator_2", "Missing Project Language Identifier."));
				reasons.Add(ldmlSetupSuggestion);
			}
			else // have a language selected, but maybe not in match with registry.
			{
				string regLanguageIso = md.LanguageIso;
				if (regLanguageIso != scrText.Settings.LanguageID.Iso6393Code)
				{
					reasons.Add(Localizer.Str("TextBundleCreator_3", "Registry's Language settings are inconsistent with LDML file settings: ") + scrText.LdmlPath);
					reasons.Add(string.Format(Localizer.Str("TextBundleCreator_4",
							"Project Language Identifier '{0}' has Iso639-3 code '{1}' that does not match Registry's language iso code '{2}'"),
						scrText.Settings.LanguageID.Id,
						scrText.Settings.LanguageID.Iso6393Code, regLanguageIso));
					reasons.Add(ldmlSetupSuggestion);
					reasons.Add(string.Format(Localizer.Str("TextBundleCreator_5",
							"or click the 'Manage Registration' link in Project properties to visit the Registry's Basic tab and update the project's Language to '{0} [{1}]'"),
						scrText.Settings.LanguageID.Iso639Name,
						scrText.Settings.LanguageID.Iso6393Code.ToUpperInvariant()));
					return reasons;
				}
				if (File.Exists(scrText.LdmlPath))
				{
					return new List<string>();
				}
				reasons.Add("Project is missing " + scrText.LdmlPath);
			}
			return reasons;
		}

		/// <summary>
		/// Run for all canons included in BookSet.
		/// </summary>
		private List<string> RunBasicChecks(out BookSet booksWithUsfmErrors)
		{
			var errors = new List<string>();
			var denials = ErrorMessageDenials.Get(scrText);
			var failingChecks = new List<string>();
			RunChecks(scrText, canonsData, denials, revisedBooksToIncludeInPublications, failingChecks, out booksWithUsfmErrors);

			if (failingChecks.Count > 0)
			{
				errors.Add(Localizer.Str("TextBundleCreator_6", "Errors found in Basic Checks!"));
				errors.Add(Localizer.Str("TextBundleCreator_7", "Please run the following checks in All Books (under Tools > Run basic checks...)"));
				foreach (string failure in failingChecks)
				{
					errors.Add(" • " + failure);
				}
			}

			return errors;
		}

		public string StageMetadataFile(XmlDocument metadata)
		{
			// Allow not overriding it; used by client text updates
			if (metadata == null)
				return null;

			return BundleCreatorServices.SaveXmlDocToFormattedFile(metadata, MetadataFile);
		}

		public string MetadataFile => Path.Combine(StageFolderPath, "metadata.xml");

		private string StageFolderPath
		{
			get
			{
				if (stageFolderPath != null && Directory.Exists(stageFolderPath)) // we already created and returned a folder
					return stageFolderPath;

				stageFolderPath = Path.Combine(scrText.Directory, "text-bundle-stage");
				Directory.CreateDirectory(stageFolderPath);
				return stageFolderPath;
			}
		}

		/// <summary> Write all extra files needed for text source and release. </summary>
		/// <returns> A list of full paths to all the files generated.</returns>
		public virtual IList<string> StageManifestResourceFiles()
		{
			List<BundleUsxGenerator.BookAndVariant> booksAndOptions = BundleUsxGenerator.GetBookAndVariants(canonsData, revisedBooksToIncludeInPublications);
			List<string> resources = new List<string>();
			string scrTextLdmlLanguageSpecificFileName = scrText.Settings.LdmlFileName;
			// For Paratext 9 versions of the ldml file, the GetPublicationContentSrc code needs to be looking for the iso639_3 filename, not the code or ParatextID
			if (scrText.Settings.LanguageID.Iso6393Code != scrText.Settings.LanguageID.Code)
			{
				scrTextLdmlLanguageSpecificFileName = scrText.Settings.LanguageID.Iso6393Code + "_" + scrTextLdmlLanguageSpecificFileName;
			}
			List<Func<string>> getOrGenerateExtraReleaseFiles = new List<Func<string>>
			{
				() => GetOrGenerateFile(Path.Combine(StageFolderPath, "styles.xml"), filePathsOnDisk, destPath =>
					BundleCreatorServices.SaveXmlDocToFormattedFile(XmlStylesheetCreator.CreateStylesheet(scrText), destPath)),
				() => GetOrGenerateFile(Path.Combine(StageFolderPath, "versification.vrs"), filePathsOnDisk, destPath =>
					scrText.Settings.Versification.Save(destPath)),
				() => GetOrGenerateFile(Path.Combine(StageFolderPath, Path.Combine(StageFolderPath, scrTextLdmlLanguageSpecificFileName)), filePathsOnDisk, destPath =>
					FileCopy(scrText.LdmlPath, destPath)),
			};

			if (includeFonts)
			{
				string[] fonts = TextBundleCreatorServices.GetProjectInstalledFonts(scrText, true);
				foreach (string fontFile in fonts)
				{
					getOrGenerateExtraReleaseFiles.Add(() => GetOrGenerateFile(Path.Combine(StageFolderPath, Path.GetFileName(fontFile)), filePathsOnDisk, destPath =>
						FileCopy(fontFile, destPath)));
				}
			}

			// 1 for each book and 1 for source, 1 for metadata
			int taskSize = booksAndOptions.Count + getOrGenerateExtraReleaseFiles.Count + 1;
			using (IProgressSession progress = Progress.Mgr.StartTask(0, taskSize))
			{
				// Write/Copy out files needed in each zip resources zip to staging directory
				foreach (string file in GetOrGenerateReleaseResourceFiles(StageFolderPath, scrText, booksAndOptions, filePathsOnDisk, getOrGenerateExtraReleaseFiles))
				{
					progress.Incr();
					progress.Text = Path.GetFileName(file);
					resources.Add(file);
				}

				// Write/Copy out sources needed in source zip to staging directory
				resources.Add(GetOrGenerateSourceResourceFiles(progress));
			}

			filePathsOnDisk.AddRange(resources);
			return resources;
		}

		public IList<string> StagedManifestResourceFiles => filePathsOnDisk.ToList();

		public IList<IManifestResource> UnchangedManifestResources => unchangedManifestResources;

		public HashSet<string> RolesInLastUploadedPublications => rolesInLastUploadedPublications;

		public virtual string SourceZipName => sourceZipFile;

		protected string GetOrGenerateSourceResourceFiles(IProgressSession progress)
		{
			sourceFile = Path.Combine(StageFolderPath, SourceZipName);
			progress.Incr();
			progress.Text = Path.GetFileName(sourceFile);
			var res = GetOrGenerateSourceResourceFiles(scrText, booksToIncludeInSourceZip, sourceFile,
				archiveComment, includeFonts);
			filePathsOnDisk.Add(res);
			return res;
		}

		public BookSet BooksToIncludeInPublications => booksToIncludeInPublications;

		public BookSet BooksToIncludeInSource => booksToIncludeInSourceZip;

		public IList<IManifestResource> ManifestResources { get; }

		public IList<IPublication> Publications => publications;

		protected readonly IList<IPublication> publications;

		#endregion // BundleCreator overrides

		#region internal properties

		// Builds a release content `src` entry. e.g., "release/USX_1/46-1CO.usx"
		// Editable for testing.
		internal static string GetPublicationContentSrcInternal(CustomCanon canon, string book)
		{
			string bookName = BundleUsxGenerator.GetBookName(canon, book);
			const string contentFolderName = "release";
			return $"{contentFolderName}/USX_{canon.Id}/{bookName}.usx";
		}

		#endregion

		#region internal methods

		internal void RunChecks(ScrText scrText, CanonsData canonsData, ErrorMessageDenials denials, BookSet booksToInclude,
			List<string> failingChecks)
		{
			RunChecks(scrText, canonsData, denials, booksToInclude, failingChecks, out _);
		}

		internal void RunChecks(ScrText scrText, CanonsData canonsData, ErrorMessageDenials denials, BookSet booksToInclude,
			List<string> failingChecks, out BookSet booksWithErrors)
		{
			var recorder = new CheckingStatusRecorder(scrText);
			booksWithErrors = new BookSet();
			var canonBooks = booksToInclude.SelectedBookNumbers.ToList();
			var dataSource = new ContextualChecksDataSource(scrText, this);

			var markerCheck = new MarkerCheck
			{
				MajorTitleLevel = MarkerCheck.MajorTitleCheckingLevel.Forbidden
			};
			var claimedBooksWithErrors = new BookSet();
			RunCheck(dataSource, markerCheck, denials, recorder, canonBooks, canonsData, claimedBooksWithErrors, failingChecks);

			var versesBooksWithErrors = new BookSet();
			var chapterVerseCheck = new ChapterVerseCheck();
			RunCheck(dataSource, chapterVerseCheck, denials, recorder, canonBooks, canonsData, versesBooksWithErrors, failingChecks);

			var xrefBooksWithErrors = new BookSet();
			if (performDblChecks || performAppChecks)
			{
				var crossReferencesCheck = new CrossReferencesCheck();
				RunCheck(dataSource, crossReferencesCheck, denials, recorder, canonBooks, canonsData, xrefBooksWithErrors, failingChecks);
			}

			var quotationBooksWithErrors = new BookSet();
			if (performRecordingChecks)
			{
				var quotationCheck = new QuotationCheck();
				RunCheck(dataSource, quotationCheck, denials, recorder, canonBooks, canonsData, quotationBooksWithErrors, failingChecks);
			}

			booksWithErrors.Add(claimedBooksWithErrors);
			booksWithErrors.Add(versesBooksWithErrors);
			booksWithErrors.Add(xrefBooksWithErrors);
			booksWithErrors.Add(quotationBooksWithErrors);
		}

		private void RunCheck(ChecksDataSource checksDataSource, ScriptureCheckBase check,
			ErrorMessageDenials denials, CheckingStatusRecorder recorder, IList<int> canonBooks,
			CanonsData canonsData, BookSet booksWithCheckErrors, List<string> failingChecks)
		{
			var hasAddedFailingCheck = false;

			check.Initialize(checksDataSource);
			string checkName = check.GetLocalizedCheckName(checksDataSource);

			try
			{
				// Without a try-catch, upload seemed to crash silently on some projects, with just the crash report
				// as a trace. I didn't pick this particular spot to catch that crash; but this catch is a good size
				// for specific processing, if we decide to do that.
				using (IProgressSession progressSession = Progress.Mgr.StartTask(0, canonBooks.Count()))
				{
					foreach (int bookNum in canonBooks)
					{
						progressSession.Incr();
						var checkOk = true;

						// make sure text-to-check is loaded before we try to display the book name
						checksDataSource.GetText(bookNum, 0, check.NeededFormat);

						// Check each verse, and for each error:
						// - See if the error message is denied, and record it as OK if so
						// - Print out the error messages and remember the check didn't pass if not
						var deniedCount = 0;
						progressSession.Text = Localizer.Str("TextBundleCreator_8", checkName + " for book " + Canon.BookNumberToId(bookNum));

						var handleError = new HandleError((vref, text, selectionStart, message, messageId, checkType) =>
						{
							if (!denials.IsDenied(messageId, vref, message, text))
							{
								checkOk = false;
							}
							else
							{
								deniedCount++;
							}
						});
						check.Run(bookNum, checksDataSource, handleError);
						if (checkOk == false)
						{
							if (!hasAddedFailingCheck)
							{
								failingChecks.Add(checkName);
								hasAddedFailingCheck = true;
							}

							booksWithCheckErrors.Add(bookNum);

							// unless this is an ad hoc canon, the first book with errors is enough to fail this check
							if (canonsData.DefaultCanon is not AdHocCanonServices.AdHocCanon)
								break;
						}
						else
						{
							recorder.RecordSuccessfulCheck(bookNum, check.Type, deniedCount);
						}
					}
				}
			}
			catch (RequiredCheckSettingsMissingException)
			{
				failingChecks.Add(checkName);
			}
		}

		private class HandleError : IRecordCheckError
		{
			public delegate void RecordErrorDelegate(VerseRef vref, string text, int selectionStart,
				string message, Enum<MessageId> messageId, Enum<CheckType> check);
			private readonly RecordErrorDelegate handleError;

			public HandleError(RecordErrorDelegate handleError)
			{
				this.handleError = handleError;
			}

			public void RecordError(ITextToken token, int offset, int length, Enum<CheckType> checkType, string message, Enum<MessageId> messageId,
				VerseListItemType type = VerseListItemType.Verse)
			{
				var vToken = token as ParatextTextToken;
				if (vToken == null)
					throw new ArgumentException(nameof(token));
				RecordError(vToken.VerseRef, vToken.Text.Substring(offset, length), vToken.VerseOffset, message, checkType, messageId, type);
			}

			public void RecordError(VerseRef vref, string text, int selectionStart, string message, Enum<CheckType> checkType, Enum<MessageId> messageId,
				VerseListItemType type = VerseListItemType.Verse)
			{
				if (type == VerseListItemType.Verse)
					handleError(vref, text, selectionStart, message, messageId, checkType);
			}
		}

		#endregion

		#region Access to cache files on disk

		private static string GetOrGenerateFile(string destPath, HashSet<string> filePathsOnDisk, Action<string> factory)
		{
			if (string.IsNullOrEmpty(destPath))
				throw new ArgumentNullException(nameof(destPath));
			if (filePathsOnDisk.Contains(destPath))
				return destPath;

			// Otherwise it doesn't exist, so we need to attempt to write it out.
			// At this point, I am removing the "Check Cache" option because what can vary vs. a file already existing in the cache
			// are way too many things to base the query for the cache on alone.
			factory(destPath);
			filePathsOnDisk.Add(destPath);

			return destPath;
		}

		private static IEnumerable<string> GetOrGenerateReleaseResourceFiles(string prepFolder, ScrText scrText, IList<BundleUsxGenerator.BookAndVariant> booksAndOptions, HashSet<string> filePathsOnDisk, IList<Func<string>> getOrGenerateExtraReleaseFiles)
		{
			foreach (string file in GetOrGenerateUsxFiles(prepFolder, scrText, booksAndOptions, filePathsOnDisk))
				yield return file;

			foreach (var fileGetter in getOrGenerateExtraReleaseFiles)
				yield return fileGetter();
		}

		private static IEnumerable<string> GetOrGenerateUsxFiles(string prepFolder, ScrText scrText, IList<BundleUsxGenerator.BookAndVariant> booksToInclude, HashSet<string> filePathsOnDisk)
		{
			var usxGenerator = new BundleUsxGenerator();

			string usxFolder = Path.Combine(prepFolder, BundleUsxGenerator.GetUsxRelativeFolder());
			if (!Directory.Exists(usxFolder))
				Directory.CreateDirectory(usxFolder);

			foreach (var bookAndVariant in booksToInclude)
			{
				yield return GetOrGenerateBookFile(BundleUsxGenerator.GetBookName(bookAndVariant));

				string GetOrGenerateBookFile(string bookName)
				{
					string fileName = BundleUsxGenerator.GetBookName(bookAndVariant) + ".usx";
					string bookPath = Path.Combine(usxFolder, fileName);

					return GetOrGenerateFile(bookPath, filePathsOnDisk, destPath =>
					{
						using (IProgressSession progressSession = Progress.Mgr.StartTask(0, 1, String.Format("{0} <-- {1}",
							Path.GetFileName(destPath), Localizer.Str("TextBundleCreator_9", "Generating"))))
						{
							string path = destPath;
							var settings = new XmlWriterSettings
							{
								Indent = true,
								NewLineChars = "\r\n" // simplest way to ensure lines endings are standard for each platform
							};

							using (var writer = XmlWriter.Create(path, settings))
							{
								usxGenerator.ConvertToXmlWriter(scrText, bookAndVariant, scrText, writer);
							}

							progressSession.Incr();
						}
					});
				}
			}
		}

		private static string FileCopy(string sourceFile, string destination)
		{
			File.Copy(sourceFile, destination, overwrite: true);
			return destination;
		}
		public IList<string> SourceFiles
		{
			get
			{
				if (sourceFile == null)
				{
					return Array.Empty<string>();
				}

				return new[] { sourceFile };
			}
		}

		internal static string GetOrGenerateSourceResourceFiles(ScrText scrText, BookSet booksToInclude, string destFile, string archiveComment, bool includeInstalledFonts)
		{
			return SourceZipGeneratorServices.GenerateSourceZip(scrText, booksToInclude, destFile, archiveComment, includeInstalledFonts);
		}
		#endregion
	}

	internal class DBLParatextResourceBundleCreator : TextBundleCreator
	{
		public DBLParatextResourceBundleCreator(ScrText scrText, CanonsData canonsData, bool includeFonts) : base(
			scrText, includeFonts, TextBundleCreatorServices.CreateCombinedCanons(canonsData, BundleCreatorServices.GetBooksToInclude(scrText, canonsData, -1, true)),
			-1, true, true, false, false, createPublicationContent: (canon, book) =>
				TextBundleCreatorServices.CreateSourcePublicationContentSrcRoleSrcPart(canon, book, scrText.Settings),
			archiveComment: "DBL PT-Resource Only Bundle")
		{}

		public override string EntryType => "paratextZipResource";

		public override string SourceZipName => paratextResourceZipFile;

		public override IEnumerable<string> Prevalidate(XmlDocument metadata)
		{
			SetupStageFolder();
			StageMetadataFile(metadata);
			// Skipping some validation activities to speed it up.
			return Array.Empty<string>();
		}

		public override IList<string> StageManifestResourceFiles()
		{
			var tasks = 1;
			using (IProgressSession resourceProgress = Progress.Mgr.StartTask(0, tasks))
			{
				var resources = new List<string>();
				resources.Add(GetOrGenerateSourceResourceFiles(resourceProgress));
				return resources;
			}
		}
		internal static string GetSourcePartInternal(ProjectSettings settings, string book)
		{
			var path = settings.BookFileName(Canon.BookIdToNumber(book));
			return $"zip://{path}";
		}
	}

	internal class DblNextTextBundleCreator : TextBundleCreator
	{
		public DblNextTextBundleCreator(ScrText scrText, bool includeFonts, CanonsData canonsData,
			int minimumStageComplete, bool includePeripherals, bool performDblChecks,
			bool performAppChecks, bool performRecordingChecks,
			Func<CustomCanon, string, PublicationContent> createPublicationContent = null,
			string archiveComment = "", DBLMetadata lastUploadedMetadata = null,
			bool enableIncrementalUpload = false) : base(scrText, includeFonts, canonsData,
			minimumStageComplete, includePeripherals, performDblChecks, performAppChecks,
			performRecordingChecks, createPublicationContent, archiveComment, lastUploadedMetadata,
			enableIncrementalUpload)
		{}
		public override string SourceZipName => paratextResourceZipFile;
	}
}
