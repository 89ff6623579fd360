/*
 * Stages chapter-level MP3 files from a folder for an audio bundle and describes them in metadata.
 * StageManifestResourceFiles scans the folder recursively for names like PSA_119.mp3 whose book is
 * selected. It turns those files into manifest resources with URIs under audio/{book} and builds a
 * single default publication from them. ManifestResources and Publications stay null until that
 * call runs. Prevalidate checks a metadata document against the selected books and its own
 * manifest. StageMetadataFile writes metadata into a temporary folder that is created on first
 * use.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using NetLoc;
using Newtonsoft.Json;
using Paratext.Base.Archiving;
using PtxUtils;
using SIL.Scripture;
using Paratext.Data;
using Paratext.Data.DBLServices;

namespace Paratext.Archiving.Audio
{
	/// <summary>
	/// Implementation of BundleCreator for audio.
	/// </summary>
	class AudioBundleCreator : BundleCreator
	{
		/// <summary>
		/// Folder scanned recursively for audio; Prevalidate reports it if it does not exist.
		/// </summary>
		private readonly string audioDir;
		/// <summary>
		/// Full paths chosen by StageManifestResourceFiles, which appends to this list and also
		/// exposes it as StagedManifestResourceFiles.
		/// </summary>
		private readonly IList<string> filePaths = new List<string>();
		/// <summary>
		/// Set lazily by TempPath and replaced if the folder it names has been deleted.
		/// </summary>
		private string tempPath;
		private readonly BookSet bookSet;
		private readonly ScrText scrText;
		private IList<IManifestResource> manifestResources;
		private IList<IPublication> publications;

		/// <summary>
		/// Initializes the creator with an audio directory.
		/// </summary>
		/// <param name="directory">Directory from which audio to upload is taken</param>
		public AudioBundleCreator(string directory, BookSet bookSet, ScrText scrText)
		{
			audioDir = directory;
			this.scrText = scrText;
			this.bookSet = bookSet;
		}

		/// <summary>
		/// Builds publication "p1". Its canonical book codes are the selected canonical ids sorted
		/// as strings. Its structure content follows the order of the selected book ids, then file
		/// name within each book.
		/// </summary>
		private static IPublication CreatePublication(BookSet selectedBooks, IList<IManifestResource> manifest)
		{
			var defaultPub = new Publication {Id = "p1", Default = true};
			var bookCodes = new List<String>();
			bookCodes.AddRange(selectedBooks.SelectedBookIds.Where(Canon.IsCanonical).OrderBy(b => b));
			defaultPub.CanonicalContentBookCodes = bookCodes;

			var bookChapterFileNameContents = new Dictionary<String, SortedList<String, IPublicationContent>>();

			// Add all audio content
			foreach (var res in manifest)
			{
				var uri = res.Uri;
				var fileName = Path.GetFileName(uri) ?? "";
				string bookCode;
				int chapter;
				// Manifest resources whose file name does not fit the BOOK_CCC.mp3 pattern add no
				// content.
				if (!TryGetBookChapterFileNameMatch(fileName, out bookCode, out chapter))
					continue;

				// The chapter is parsed as an int, so PSA_009.mp3 gets role "PSA 9".
				var content = new PublicationContent { Src = uri, Role = $"{bookCode} {chapter}" };
				var chapterContent = bookChapterFileNameContents.Get(bookCode, new SortedList<String, IPublicationContent>(), true);

				// File names sort correctly as chapters because they are zero-padded, e.g. PSA_002
				// before PSA_010; SortedList.Add throws if one book gets the same file name twice,
				// e.g. from two subfolders.
				chapterContent.Add(fileName, content);

			}

			// Order canonical content by selected books
			var orderedCanonicalContent = new List<IPublicationContent>();
			// Books with no matching audio contribute nothing.
			foreach (var canonicalBook in selectedBooks.SelectedBookIds)
			{
				SortedList<String, IPublicationContent> bookContent;
				if (bookChapterFileNameContents.TryGetValue(canonicalBook, out bookContent))
					orderedCanonicalContent.AddRange(bookContent.Values);
			}

			defaultPub.StructureContent = orderedCanonicalContent;
			return defaultPub;
		}

		/// <param name="fileName">Example: PSA_119.mp3</param>
		/// <param name="bookCode">Example: PSA</param>
		/// <param name="chapter">Example: 119</param>
		/// <returns>True if the file is in the expected audio format</returns>
		internal static bool TryGetBookChapterFileNameMatch(string fileName, out string bookCode, out int chapter)
		{
			bookCode = null;
			chapter = -1;
			// Needs three characters from A-Z or 1-9, an underscore, exactly three digits and
			// lowercase ".mp3". "PSA_119.mp3" matches, while "psa_119.mp3", "PSA_1.mp3" and
			// "PSA_119.MP3" do not.
			var match = Regex.Match(fileName, @"^([A-Z1-9]{3})_(\d\d\d)\.mp3$");

			if (!match.Success)
				return false;

			bookCode = match.Groups[1].ToString();
			// Exactly three digits always parse, so "001" becomes 1 without failing.
			chapter = int.Parse(match.Groups[2].ToString());
			return true;
		}

		#region BundleCreator implementation

		/// <summary>
		/// Sorted by book number, unlike the alphabetical string sorts used by the checks in
		/// Prevalidate.
		/// </summary>
		public string[] BooksPresent => bookSet.SelectedBookNumbers.OrderBy(bn => bn).Select(bn => Canon.BookNumberToId(bn)).ToArray();
		public string EntryType => "audio";
		/// <summary>
		/// Lazy iterator: checks run only as the caller enumerates, and every failed check yields a
		/// message instead of stopping.
		/// </summary>
		public IEnumerable<string> Prevalidate(XmlDocument metadata)
		{
			// A missing folder is reported, but the metadata checks still run.
			if (!Directory.Exists(audioDir))
			{
				yield return Localizer.Str("Missing audio folder");
			}

			var md = DBLMetadata.Create(metadata);

			IPublication publication = md.Publications.FirstOrDefault();
			if (publication == null)
			{
				yield return "Missing publication in metadata";
			}
			else
			{
				// Set comparison, so order and duplicates are ignored here.
				var canonicalContentBookCodes = new HashSet<String>(publication.CanonicalContentBookCodes);
				if (!canonicalContentBookCodes.SetEquals(BooksPresent))
				{
					yield return "Metadata publication canonical content book codes do not match specified books";
				}

				var publicationBooks = BundleCreatorServices.GetPublicationBooks(publication);
				var includedBookIdsInManifest = BooksPresent.OrderBy(b => b).ToList();
				// Each book named by the publication's content must be among the selected books.
				if (!publicationBooks.All(includedBookIdsInManifest.Contains))
				{
					yield return "Metadata publication content books not all present in manifest";
				}

				// Unlike the set check, this also needs the same count and order as the sorted
				// selected ids.
				if (!publicationBooks.SequenceEqual(BooksPresent.OrderBy(b => b)))
				{
					yield return "Metadata publication content roles do not match specified books";
				}

				foreach (var content in publication.StructureContent)
				{
					// A content Src must equal a manifest Uri exactly.
					if (md.ManifestResources.All(r => r.Uri != content.Src))
					{
						yield return "Metadata publication content uri (" + content.Src + ") not found in manifest";
					}
				}
			}
		}

		/// <summary>
		/// Returns null for null metadata; otherwise saves metadata.xml in the temporary folder,
		/// creating the folder if needed.
		/// </summary>
		public string StageMetadataFile(XmlDocument metadata)
		{
			if (metadata == null)
				return null;

			return BundleCreatorServices.SaveXmlDocToFormattedFile(metadata, MetadataFile);
		}

		public string MetadataFile => Path.Combine(TempPath, "metadata.xml");
		public IList<IManifestResource> ManifestResources => manifestResources;
		public IList<IPublication> Publications => publications;

		/// <summary>
		/// Passed as the URI callback to ExportFilesToManifestResources. A non-matching name leaves
		/// bookCode null, which interpolates as empty, giving "audio/".
		/// </summary>
		public string GetManifestResourceUri(string fileName, string altPath)
		{
			string bookCode;
			int chapter;
			TryGetBookChapterFileNameMatch(Path.GetFileName(fileName), out bookCode, out chapter);
			return BundleCreatorServices.GetManifestResourceUri(this, fileName, $"audio/{bookCode}");
		}
		public string SourceZipName { get; }

		public IList<string> StageManifestResourceFiles()
		{
			// Only pattern-matching files are considered, and then only those whose book is
			// selected.
			foreach(var file in GetAllAudioFilesWithBookChapterCodesInDirectory(audioDir))
			{
				string bookCode;
				int chapter;
				TryGetBookChapterFileNameMatch(Path.GetFileName(file), out bookCode, out chapter);
				if(bookSet.SelectedBookIds.Contains(bookCode))
					filePaths.Add(file);
			}

			// Resources must exist before CreatePublication reads their URIs.
			manifestResources = BundleCreatorServices.ExportFilesToManifestResources(filePaths, GetManifestResourceUri);
			publications = new List<IPublication> {CreatePublication(bookSet, manifestResources)};

			return filePaths;
		}

		private static IEnumerable<String> GetAllAudioFilesInDirectory(string directory)
		{
			foreach (var f in Directory.GetFiles(directory, "*.mp3", SearchOption.AllDirectories))
			{
				yield return f;
			}
		}

		/// <summary>
		/// Yields audio files in the specified directory and subdirectories with file names that end
		/// with a book code followed by a chapter. The returned file names are the full path.
		/// </summary>
		internal static IEnumerable<String> GetAllAudioFilesWithBookChapterCodesInDirectory(string directory)
		{
			// The "*.mp3" search alone would accept any name, so the regex filters to exact
			// book-chapter names.
			foreach (var f in GetAllAudioFilesInDirectory(directory))
			{
				String bookCode;
				int chapter;
				if (!TryGetBookChapterFileNameMatch(Path.GetFileName(f), out bookCode, out chapter))
					continue;
				yield return f;
			}
		}

		public IList<string> StagedManifestResourceFiles => filePaths;
		/// <summary>
		/// These four members return new empty collections on each access.
		/// </summary>
		public IList<IManifestResource> UnchangedManifestResources => new List<IManifestResource>();
		public HashSet<string> RolesInLastUploadedPublications => new HashSet<string>();
		public IList<string> SourceFiles => new string[0];

		private string TempPath
		{
			get
			{
				// Reuses the folder while it still exists on disk.
				if (tempPath != null && Directory.Exists(tempPath))
					return tempPath;

				// A random name gives each creator its own folder under the system temp path.
				tempPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
				Directory.CreateDirectory(tempPath);

				return tempPath;
			}
		}

		public BookSet BooksToIncludeInPublications => bookSet;
		/// <summary>
		/// Audio bundles include no source books.
		/// </summary>
		public BookSet BooksToIncludeInSource => new BookSet();

		#endregion
	}
}
