using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Paratext.Data;
using PtxUtils;
using SIL.Scripture;

namespace Paratext.Marble
{
	/// <summary>The enhanced resources' text (chapter tokens), encyclopedia articles and media</summary>
	public partial class MarbleDataAccess
	{
		/// <summary>The tokens of the reference's chapter in the enhanced Bible (none when the Bible or chapter is missing)</summary>
		public MarbleBookTokens GetChapterTokens(string bibleName, VerseRef reference)
		{
			var tokens = new List<MarbleToken>();
			if (GetBible(bibleName) is MarbleScrText bible)
			{
				int chapterCount = 0;
				bool inChapter = false;
				foreach (MarbleToken token in bible.GetBookTokens(reference.BookNum).Tokens)
				{
					if (token.Type == MarbleTokenType.Chapter)
					{
						string chapter = string.IsNullOrEmpty(token.Value) ? (++chapterCount).ToString() : token.Value;
						if (inChapter)
							break;
						inChapter = chapter == reference.Chapter;
					}
					if (inChapter)
						tokens.Add(token);
				}
			}
			return new MarbleBookTokens(tokens);
		}

		/// <summary>The encyclopedia articles of this key, those of research data in the language first</summary>
		public IEnumerable<Thematic_LexiconThemLex_Entry> GetEncyclopediaEntry(string dbKey, string languageId)
		{
			if (encyclopedias == null)
				encyclopedias = ResearchFiles("Thematic_Lexicon").Select(f => Tuple.Create(f.Item1.Settings.LanguageID?.Id,
					Memento.GetXml<Thematic_Lexicon>(f.Item2))).ToList();
			return encyclopedias.OrderBy(e => e.Item1 == languageId ? 0 : 1)
				.SelectMany(e => e.Item2.Entries.Where(entry => entry.Key == dbKey)).ToList();
		}
		private List<Tuple<string, Thematic_Lexicon>> encyclopedias;

		#region Images
		/// <summary>Folder the full images (media of the enhanced resources) are installed in</summary>
		private static string FullImagesFolder => Path.Combine(ScrTextCollection.ResourcesDirectory, "_MarbleImages");

		private static Dictionary<string, string> fullImagePaths;

		/// <summary>True when full images are installed</summary>
		public static bool HaveFullImages => Directory.Exists(FullImagesFolder) && Directory.EnumerateFiles(FullImagesFolder, "*", SearchOption.AllDirectories).Any();

		/// <summary>Makes the index (id to file) of the installed full images; false when there are none</summary>
		public static bool UpdateImageIndex()
		{
			if (!HaveFullImages)
				return false;
			fullImagePaths = Directory.EnumerateFiles(FullImagesFolder, "*", SearchOption.AllDirectories)
				.GroupBy(f => Path.GetFileNameWithoutExtension(f), StringComparer.OrdinalIgnoreCase)
				.ToDictionary(g => g.Key, g => g.First(), StringComparer.OrdinalIgnoreCase);
			return true;
		}

		/// <summary>The metadata of the images of the research data (files holding BibleImage elements)</summary>
		private MarbleImageData.BibleImages ImageIndex
		{
			get
			{
				if (imageIndex == null)
				{
					imageIndex = MarbleImageData.BibleImages.Load(ResearchFiles("BibleImages").Select(f => f.Item2));
					RequiredDataNeedsUpdating = HaveFullImages && fullImagePaths == null;
				}
				return imageIndex;
			}
		}
		private MarbleImageData.BibleImages imageIndex;

		public MarbleImageData.BibleImage GetImageMetadataForId(string imageId) =>
			ImageIndex.GetFromId(imageId) ?? ImageIndex.GetWithOldId(imageId);

		/// <summary>The images of a link (an image id, or a link the images name among their thematic links)</summary>
		public IEnumerable<MarbleImageData.BibleImage> GetImageMetadata(string link) =>
			ImageIndex.Images.Where(i => i.Id == link || (i.ThematicLinks?.Contains(link) ?? false)).ToList();

		/// <summary>The images (and videos, in the resource's best video language) of the references, by reference range</summary>
		public IEnumerable<RefRangeImageList> GetImageMetadata(MarbleScrText enhancedResource, VerseRef startRef, VerseRef endRef) =>
			ImageIndex.GetForReferenceRange(enhancedResource, startRef, endRef);

		/// <summary>The id of the image of a collection kept in the folder under this file name, null when none is known</summary>
		public string GetImageId(string collection, string folder, string fileName) =>
			ImageIndex.Images.FirstOrDefault(i => i.Collection == collection &&
				string.Equals(Path.GetFileNameWithoutExtension(i.OriginalFileName ?? i.FileName), Path.GetFileNameWithoutExtension(fileName),
					StringComparison.OrdinalIgnoreCase))?.Id;

		/// <summary>The installed file of the image, "onlineMedia" for media only online, null when it is not installed</summary>
		public string GetPathToFullImage(string imageId)
		{
			if (GetImageMetadataForId(imageId)?.IsOnLine ?? false)
				return "onlineMedia";
			if (fullImagePaths == null)
				UpdateImageIndex();
			return fullImagePaths != null && fullImagePaths.TryGetValue(Path.GetFileName(imageId), out string path) ? path : null;
		}

		/// <summary>The installed file of an image named by its collection, folder and file name, null when it is not installed</summary>
		public string GetPathToFullImage(string collection, string folder, string fileName)
		{
			string path = Path.Combine(FullImagesFolder, folder, fileName);
			return File.Exists(path) ? path : GetPathToFullImage(Path.GetFileNameWithoutExtension(fileName));
		}

		/// <summary>The image (scaled to the size), a blank 1x1 image when it is not installed</summary>
		public Image GetImage(string collection, string folder, string fileName, Point? size, bool thumbnail) =>
			LoadImage(GetPathToFullImage(collection, folder, fileName), size ?? (thumbnail ? new Point(thumbnailSize, thumbnailSize) : (Point?)null));

		/// <summary>The image of the id (a thumbnail or full size), a blank 1x1 image when it is not installed</summary>
		public Image GetImage(string imageId, bool thumbnail) =>
			LoadImage(GetPathToFullImage(imageId), thumbnail ? new Point(thumbnailSize, thumbnailSize) : (Point?)null);

		private const int thumbnailSize = 100;

		private static Image LoadImage(string path, Point? size)
		{
			if (path == null || !File.Exists(path))
				return new Bitmap(1, 1);
			try
			{
				using (var image = Image.FromFile(path))
				{
					if (size == null)
						return new Bitmap(image);
					double scale = Math.Min((double)size.Value.X / image.Width, (double)size.Value.Y / image.Height);
					return new Bitmap(image, Math.Max(1, (int)(image.Width * scale)), Math.Max(1, (int)(image.Height * scale)));
				}
			}
			catch (Exception e) when (e is OutOfMemoryException || e is ArgumentException)
			{
				return new Bitmap(1, 1); // not an image this program can show (e.g. a PDF)
			}
		}

		/// <summary>Video languages of the UBS and Briritor collections</summary>
		public HashSet<string> UbsVideoLanguages => VideoLanguages("UBS");
		public HashSet<string> BriritorVideoLanguages => VideoLanguages("Briritor");

		private HashSet<string> VideoLanguages(string collection) => new HashSet<string>(ImageIndex.Images
			.Where(i => i.VideoLanguage != null && string.Equals(i.Collection, collection, StringComparison.OrdinalIgnoreCase)).Select(i => i.VideoLanguage));

		/// <summary>
		/// The video language for the resource: its own language when videos are in it, else English; failing both, the
		/// first available language when fallBackToAnyLanguage is set (else null).
		/// </summary>
		public static string GetBestVideoLanguage(ScrText enhancedResource, IEnumerable<string> videoLanguages, bool fallBackToAnyLanguage)
		{
			var languages = videoLanguages.ToList();
			string own = enhancedResource?.Settings.LanguageID?.Id;
			if (own != null && languages.Contains(own))
				return own;
			if (languages.Contains("en"))
				return "en";
			return fallBackToAnyLanguage ? languages.FirstOrDefault() : null;
		}
		#endregion
	}
}
