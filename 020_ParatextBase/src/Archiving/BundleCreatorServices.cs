using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Paratext.Data;
using Paratext.Data.DBLServices;
using PtxUtils;
using SIL.Scripture;

namespace Paratext.Base.Archiving
{
	public static class BundleCreatorServices
	{
		/// <summary>
		/// Creates the manifest resources for the specified files. Each resource contains the
		/// file's checksum, size, MIME type and the checksums of its atoms.
		/// </summary>
		public static IList<IManifestResource> ExportFilesToManifestResources(IList<string> filePaths,
			Func<string, string, string> getManifestResourceUri, Func<string, int, string> calculateMd5 = null,
			Func<string, long> calculateFileSize = null)
		{
			var manifestResources = new List<IManifestResource>();

			// Atom checksums are keyed per file and chunk index; CreateManifestResource reads them
			// back in index order.
			var fileAndAtomChecksums = Archiver.GatherFileChecksums(filePaths, calculateMd5);
			var fileChecksums = fileAndAtomChecksums.FilePathsToChecksums;
			var atomChecksums = fileAndAtomChecksums.AtomPathsToChecksums;

			if (calculateFileSize == null)
			{
				// Default reads the size from disk, so every path must exist when no size function
				// is given.
				calculateFileSize = (path) => new FileInfo(path).Length;
			}

			// Make sure we add resources in a predictable order, so that we can compare the
			// metadata from different bundles' metadata directly.
			var output = filePaths.OrderBy(f => getManifestResourceUri(f, null)).ToArray();
			// The index i is the resource's position in sorted order and becomes the "r" number in
			// atom ids, so sorting must come first.
			for (int i = 0; i < output.Length; i++)
			{
				var filepath = output[i];
				var resource = CreateManifestResource(filepath, null, getManifestResourceUri,
					fileChecksums, atomChecksums, calculateFileSize, i);
				manifestResources.Add(resource);
			}
			return manifestResources;
		}

		public static ManifestResource CreateManifestResource(string filepath, string altPath,
			Func<string, string, string> getManifestResourceUri,
			IReadOnlyDictionary<string, string> filePathsToChecksums,
			IReadOnlyDictionary<Archiver.AtomPath, string> atomPathsToChecksums,
			Func<string, long> calculateFileSize, int resourceIndex)
		{
			var resourceUri = getManifestResourceUri(filepath, altPath);
			// Get atom checksums
			List<string> atomChecksums = new List<string>();
			// Chunk indexes must be contiguous from zero; the first missing index ends the list,
			// so a gap drops every later chunk.
			for (int i = 0; ; i++)
			{
				var atomPath = Archiver.AtomPath.Create(filepath, i);
				var check = atomPathsToChecksums.Get(atomPath, null);
				if(check == null)
					break;

				atomChecksums.Add(check);
			}
			var atomsList = new List<Archiver.IManifestResourceAtom>();
			if (atomChecksums.Count > 0)
			{
				// A file with no atom checksums gets an empty atom list.
				var fileSize = calculateFileSize(filepath);
				var firstChecksum = atomChecksums.First();
				var lastChecksum = atomChecksums.Last();
				int chunkNum = 1;
				var altUri = altPath != null ? "-" + altPath : "";
				foreach (var atomChecksum in atomChecksums)
				{
					var chunkSize = 5 * 1024 * 1024L; // 5 MB in bytes
					// Comparing by checksum value means a middle chunk identical to the last one
					// is also sized as the last chunk.
					if (atomChecksum == lastChecksum)
					{
						// The last chunk will be less than 5 MB, unless it is the only chunk
						if (lastChecksum == firstChecksum)
						{
							chunkSize = fileSize;
						}
						else
						{
							// For a 12 MB file: chunks of 5 MB, 5 MB, then 12 MB % 5 MB = 2 MB. An
							// exact multiple of 5 MB keeps a full 5 MB last chunk.
							var remainder = fileSize % (5 * 1024 * 1024);
							if (remainder != 0)
								chunkSize = remainder;
						}
					}
					// Ids are 1-based, e.g. the third resource's second chunk is "r3a2", or
					// "r3a2-alt" when altPath is "alt".
					var atomId = string.Format("r{0}a{1}{2}", resourceIndex + 1, chunkNum, altUri);
					var atom = Archiver.ManifestResourceAtom.Create(atomId, chunkSize, atomChecksum, Archiver.AtomStatus.None);
					atomsList.Add(atom);
					chunkNum++;
				}
			}

			var resource = Archiver.ManifestResourceWithAtoms.Create(resourceUri,
				calculateFileSize(filepath), filePathsToChecksums[filepath], GetMIMEType(resourceUri),
				atomsList, resourceUri);
			return resource;
		}

		public static string GetReleaseOrSourceDirectory(BundleCreator bundleCreator, string filePath)
		{
			// Anything not listed exactly, by path string, as a source file is treated as release.
			var sourceOrRelease = "release";

			// Check to see if the file is in the source list.
			if (bundleCreator.SourceFiles.Any(p => p == filePath))
				sourceOrRelease = "source";

			return sourceOrRelease;
		}

		public static string GetManifestResourceUri(BundleCreator bundleCreator, string fileName, string altPath)
		{
			var sourceOrRelease = GetReleaseOrSourceDirectory(bundleCreator, fileName);
			var serverDirectory = !string.IsNullOrEmpty(altPath) ? sourceOrRelease + "/" + altPath : sourceOrRelease;
			var resourceUri = BuildResourceUri(serverDirectory, fileName);

			return resourceUri;
		}

		public static string BuildResourceUri(string serverDirectory, string filepath)
		{
			var filename = Path.GetFileName(filepath);

			// With no directory the bare file name is the URI, so files with the same name in
			// different folders collide.
			if (string.IsNullOrEmpty(serverDirectory))
				return filename;

			return serverDirectory + "/" + filename;
		}

		/// <summary>
		/// Saves the specified XML document, as a formatted text file, and returns
		/// the path to that file.
		/// </summary>
		public static string SaveXmlDocToFormattedFile(XmlDocument xmlDoc, string destinationFile)
		{
			string outputFile = destinationFile;

			XmlWriterSettings settings = new XmlWriterSettings();
			settings.Indent = true;
			settings.NewLineChars = "\r\n";

			using (XmlWriter w = XmlWriter.Create(outputFile, settings))
			{
				xmlDoc.Save(w);
			}

			return destinationFile;
		}

		/// <summary>
		/// Determines the books of the project to include.
		/// </summary>
		/// <param name="scrText">Project to create upload items for.</param>
		/// <param name="canonsData">Canon and book descriptions for project.</param>
		/// <param name="minimumSelectedStage">Minimum completed stage of books to include;
		/// a negative value includes all canonical books present in the project.</param>
		/// <param name="includePeripherals">Include peripheral texts?</param>
		/// <returns>The books to include, limited to the books of the canons</returns>
		public static BookSet GetBooksToInclude(ScrText scrText, CanonsData canonsData,
			int minimumSelectedStage, bool includePeripherals)
		{
			BookSet SelectedBooks = GetBooksAtCompletedStageOrPresent(scrText,
				minimumSelectedStage, includePeripherals);
			List<int> booksToInclude = DetermineWhichBooksToInclude(canonsData,
				SelectedBooks, includePeripherals);
			return new BookSet(booksToInclude);
		}

		public static bool IncludingBooksCompletedAtStage(int minimumStageComplete)
		{
			// The name reads inverted: true means a negative stage, which selects all present
			// canonical books instead of a stage.
			return minimumStageComplete < 0;
		}

		public static BookSet GetBooksAtCompletedStageOrPresent(ScrText scrText,
			int minimumStageComplete, bool includePeripherals)
		{
			BookSet booksSelected;

			if (IncludingBooksCompletedAtStage(minimumStageComplete))
			{
				booksSelected = new BookSet(scrText.Settings.BooksPresentSet.SelectedBookNumbers
					.Where(n => Canon.IsCanonical(n)));
			}
			else
			{
				booksSelected = scrText.Progress.GetBooksCompletedAtStage(minimumStageComplete);
			}
			// Peripheral books are added regardless of stage, as long as they are present in the
			// project.
			if (includePeripherals)
			{
				foreach (int bookNum in scrText.Settings.BooksPresentSet.SelectedBookNumbers
					.Where(n => Canon.IsExtraMaterial(n)))
				{
					booksSelected.Add(bookNum);
				}
			}
			return booksSelected;
		}

		public static List<int> DetermineWhichBooksToInclude(CustomCanon canon, BookSet bookSet,
			bool includePeripherals = false)
		{
			// Only books named by the canon survive, and peripherals drop out unless requested
			// even if the set holds them.
			return bookSet.SelectedBookNumbers
				.Intersect(canon.Books.Select(b => Canon.BookIdToNumber(b)))
				.OrderBy(bookNum => bookNum)
				.Where(bookNum => includePeripherals || Canon.IsCanonical(bookNum))
				.ToList();
		}

		public static List<int> DetermineWhichBooksToInclude(CanonsData canonsData, BookSet bookSet,
			bool includePeripherals = false)
		{
			var booksToInclude = new List<int>();
			foreach (var canon in canonsData.Canons)
			{
				booksToInclude.AddRange(DetermineWhichBooksToInclude(canon, bookSet, includePeripherals));
			}
			// Canons can overlap, so duplicates are removed and the result re-sorted by book
			// number.
			return booksToInclude.Distinct().OrderBy(bookNum => bookNum).ToList();
		}

		// looks up the extension to get a MIME type. If the extension is unknown, falls back to RESTClient.
		public static string GetMIMEType(string filepath)
		{
			// Matching is case-insensitive, e.g. ".PDF" maps like ".pdf".
			string ext = Path.GetExtension(filepath)?.ToLowerInvariant();
			switch (ext)
			{
				case ".pdf":
					return "application/pdf";
				case ".ttf":
					return "application/x-font-ttf";
				case ".txt":
					return "text/plain";
				case ".jpg":
					return "image/jpeg";
				case ".xml":
				case ".usx":
				case ".xsl":
				case ".ldml":
				case ".xslt":
					return "application/xml";
				case ".zip":
					return "application/zip";
				default:
					return RESTClient.GetMIMEType(filepath);
			}
		}

		public static List<string> GetPublicationBooks(IPublication publication)
		{
			// The first space-separated word of the role is taken as the book id, and roles whose
			// first word is not a valid id are skipped.
			return new List<string>((from pc in publication.StructureContent
									let book = pc.Role.Split(' ')[0]
									where Canon.IsBookIdValid(book)
									select book).Distinct());
		}
	}
}
