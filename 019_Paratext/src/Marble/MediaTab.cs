using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Paratext.Data;
using Paratext.Data.Themes;
using NetLoc;
using quavitra;
using Paratext.Base.ParatextWindows;
using PtxUtils;
using PtxUtils.UI;
using SIL.Scripture;


namespace Paratext.Marble
{
	#region Delegate event classes
	public class FilterChangedEventArgs : EventArgs
	{
		// ReSharper disable once FieldCanBeMadeReadOnly.Global
		// ReSharper disable once MemberCanBePrivate.Global
		public readonly string FilterText;

		public FilterChangedEventArgs(string filterText)
		{
			FilterText = filterText;
		}
	}

	public class DisplayedWordValues
	{
		public string Lemma;
		public string SourceText;
	}
	#endregion
	public class MediaTab : MarbleTabBase
	{
		internal List<MediaDisplayItem> displayItems;

		private MediaViewer viewer;
		private bool reloadOnShow;
		private bool expanded = true;

		public sealed class MediaDisplayItem
		{
			public string tokenId;
			public string lemma;
			public string sourceText;
			public string translit;
			public int baseFormIndex;
			public int homographNumber;
			public int homographCount;
			public bool expanded;
			public string Glosses { get; set; }  // The glosses accumulated (possibly for several related senses sharing this table row)
			public string ResourceText { get; set; }
			public List<MarbleLexicalLink> lexicalLinks;
			private Lexicon_Entry entry;
			public List<MarbleImageData.BibleImage> imgMetadataList;
			public List<Image> thumbnails;
			public List<string> Translations { get; } = new List<string>();

			public ReferenceRange ReferenceRange;  // Relevant only when not tied to a specific sense

			public string DisplayedGloss {
				get {
					if (!string.IsNullOrEmpty(Glosses))
						return Glosses;
					return ResourceText;
				}
			}

			public Lexicon_Entry Entry
			{
				get
				{
					// The entry is looked up lazily from the first lexical link and cached; a null
					// result is not cached, so each access retries. lexicalLinks must be
					// non-empty, so this is only usable on word rows.
					if (entry == null)
					{
						entry = MarbleDataAccess.Default.GetEntry(lexicalLinks[0].DbKey);
						// homographCount is filled only as a side effect of the first successful
						// lookup.
						if (entry != null)
							homographCount = entry.BaseForms.Count;
					}

					return entry;
				}
			}
		}
		public enum MediaTabType
		{
			Images,
			Maps
		}

		public MediaTab(MarbleForm owningForm, MediaTabType tabType) : base(owningForm)
		{
			TabType = tabType;
			listControl.HandleContextMenu += populateContextMenu;
		}

		public MediaTabType TabType { get; }

		/// <summary>
		/// Defines reference range for images based on filter. We can't just count on the reference
		/// since the user could select to only see images for a chapter or for a section
		/// </summary>
		private VerseRange VerseRangeForCurrentFilter
		{
			get
			{
				// Verse 0 through the last verse of the chapter covers any chapter introduction as
				// well as every verse.
				if (MarbleForm.SelectedScope == MarbleForm.Scope.CurrentChapter)
				{
					VerseRef firstVerse = MarbleForm.Reference;
					firstVerse.VerseNum = 0;
					VerseRef lastVerse = MarbleForm.Reference;
					lastVerse.VerseNum = lastVerse.LastVerse;   // Brackets an entire chapter
					return new VerseRange(firstVerse, lastVerse);
				}

				if (MarbleForm.SelectedScope == MarbleForm.Scope.CurrentSection)
				{
					MarbleForm.currentChapter.GetSectionBoundaries(MarbleForm.Reference, out string start, out string end);
					VerseRef firstVerse = MarbleForm.Reference;
					firstVerse.Verse = start;
					VerseRef lastVerse = MarbleForm.Reference;
					lastVerse.Verse = end;

					return new VerseRange(firstVerse, lastVerse);
				}

				// Any other scope uses only the current reference.
				return new VerseRange(MarbleForm.Reference);
			}
		}
		protected override bool IsExpanded => expanded;

		public override int ItemCount => displayItems?.Count ?? 0;

		protected override string ResourceName => TabType == MediaTabType.Images ? Localizer.Str("MediaTab_1", "Media") : Localizer.Str("MediaTab_2", "Map");

		protected override string TabId => TabType == MediaTabType.Images ? "Media" : "Map";

		protected override string TabContextLabel => "Image(s)";

		public override void FilterChanged(FilterChangedEventArgs e)
		{
			LoadResources();
		}

		public override void ReferenceChanged()
		{
			LoadResources();
		}

		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);
			if (!Visible || !reloadOnShow || Disposing)
				return;
			reloadOnShow = false;
			displayItems = null;
			LoadResources();
		}

		/// <summary>
		/// Closing the viewer here also nulls the field through RemoveViewer.
		/// </summary>
		public override void Clear()
		{
			displayItems = null;
			listControl.ItemCount = 0;
			if (viewer != null)
				RemoveViewer(viewer.Viewer);
		}

		public override void RemoveViewer(HtmlEditorAdaptor htmlEditor)
		{
			base.RemoveViewer(htmlEditor);
			viewer = null;
		}

		protected override string GetItemHtml(int index)
		{
			var removeArray = new[] { "[", "]" };
			MediaDisplayItem item = displayItems[index];
			bool itemExpanded = item.expanded;
			string expandButton;

			// Determine the HTML for the media image(s)
			StringBuilder sb;
			if (itemExpanded)
			{
				sb = new StringBuilder("<div class='images expanded'>");
				// thumbnails and imgMetadataList are walked in step and must have equal length.
				for (int i = 0; i < item.thumbnails.Count; i++)
				{
					var imageOverlay = GetImageOverlay(item.imgMetadataList[i], index);

					// Overlay needs to go inside the image span but outside the image rect span so it can be position:absolute
					// relative to the image span but position:relative can scroll it outside the image rect span
					sb.Append("<span class='imageblock'>");
					sb.Append("<span class='imagerect'>");
					sb.Append(FormatMediaData(item, i, index));
					sb.Append(imageOverlay + "</span>")
						.Append("<span class='imageseparator'>&nbsp;</span>")  // For spacing between images
						.Append("</span>");
				}

				expandButton = $"<span class='expandButton' onclick=\"collapse('{index}')\">" +
					$"<img src='(image:collapse)' title='{Localizer.Str("MediaTab_3","Collapse Item")}'/></span>";
			}
			else
			{
				expandButton = $"<span class='expandButton' onclick=\"expand('{index}')\">" +
					$"<img src='(image:expand)' title='{Localizer.Str("MediaTab_4","Expand Item")}'/></span>";

				var imageOrMap = (TabType == MediaTabType.Images
					? (item.imgMetadataList.Count == 1 ? Localizer.Str("MediaTab_5","media file") : Localizer.Str("MediaTab_6","media files"))
					: (item.imgMetadataList.Count == 1 ? Localizer.Str("MediaTab_7","map file") : Localizer.Str("MediaTab_8","map files")));

				sb = new StringBuilder("<span class='definition collapsed'>")
					.Append(item.imgMetadataList.Count).Append(" ").Append(imageOrMap).Append(" </span>");
			}

			AppendUserFeedbackHtml(sb, itemExpanded, item.translit);

			bool isOT = Canon.IsBookOT(MarbleForm.Reference.BookNum);

			string grammar = isOT ? "hebrew" : "greek";

			// Put the expand button and media image html above the words, resource language and user feedback
			StringBuilder bldr = new StringBuilder();

			// We don't apply LangID in media tab
			string rowClass = "dataDiv";

			if (item.lemma == null)
				rowClass += " refRangeImages";

			bldr.Append("<td><div class='" + rowClass + "'>")  // This div ensures that all these elements are in the right column
				.Append(expandButton);

			// Reference-range rows have no word, so the range label takes the word column and also
			// the translations column when that is shown.
			if (item.lemma == null)
			{
				int colSpan = 1;
				if (MarbleForm.AreTranslationsShown)
					++colSpan;
				bldr.Append($"<span class='refRange' style='grid-column-end: span {colSpan};'>" + item.ReferenceRange.SimplifiedLocalizedString(true) + "</span>");
			}
			else
			{
				if (MarbleForm.AreTranslationsShown)
				{
					var translationHtml = string.Join(", ", item.Translations);

					// Remove options for spelling because we don't want the peripheral scripture displayed for them. They also don't change
					// the translation but instead are used when formatting the user's selection text. But we need to make sure they are
					// globally removed from LXX since they don't relate to translation at all. We are using the CurrentScrText so that we don't
					// try to remove this string other languages, but most importantly in paratexts where it could have a viable, unintended
					// meaning. In that scenario, it's up to the author of that paratext to make sure they don't use those strings unless
					// they are doing spelling options.
					if (MarbleForm.CurrentScrText.Language.Id.Equals("grc"))
						translationHtml = translationHtml.ReplaceAll(removeArray, string.Empty);

					var link = "<a href='translitfilter:" + item.lemma + "|" + item.lemma + "|" + item.tokenId + "'>"
						+ translationHtml + "</a>";

					bldr.Append("<span class='translations'>" + link + "</span>");
				}

				var displayedWord = item.translit;

				// Square brackets are stripped from non-Old-Testament transliterations only; for a
				// book in the Old Testament the word is shown as is.
				if (!isOT)
					displayedWord = displayedWord.ReplaceAll(removeArray, string.Empty);

				AppendSourceLanguage(item.tokenId, grammar, displayedWord, item.lemma, bldr);
			}

			bldr.Append($"{sb}</div></td>");

			return Theme.Current.ReplaceTokens(bldr.ToString(), true);
		}

		/// <summary>
		/// Retrieve the image ids for all the images in the viewer's scope
		/// </summary>
		/// <param name="parentDisplayIndex">The index of the parent displayed item image that was clicked </param>
		/// <param name="currImageId">The id of the image that was clicked</param>
		/// <param name="viewer">The image viewer</param>
		/// <returns></returns>
		public override List<List<string>> GetImageIdsInScope(int parentDisplayIndex, string currImageId, MediaViewer viewer)
		{
			var imageIdsInScope = new List<List<string>>();
			int parentIndex = -1;
			foreach (var item in displayItems)
			{
				parentIndex++;
				int itemIndex = -1;
				var imageIdsForParent = new List<string>();
				foreach (var imgMetaData in item.imgMetadataList)
				{
					itemIndex++;
					var id = imgMetaData.Id;
					imageIdsForParent.Add(id);
					// Tells the viewer the position of the clicked image within its parent row;
					// ids in other rows are collected but never set the position.
					if (parentIndex == parentDisplayIndex && id.Equals(currImageId))
						viewer.SetImageIndex(itemIndex);
				}
				imageIdsInScope.Add(imageIdsForParent);
			}
			return imageIdsInScope;
		}

		protected override void LaunchImageViewer(string imageId)
		{
			MarbleForm.ShowImageWarningIfNeeded();
			viewer = new MediaViewer(this);
			// The id handed in is the escaped "imageId,parentIndex" string built by GetOnClick;
			// image ids may themselves contain commas, so every part but the last is rejoined with
			// commas and only the final part is parsed as the parent row index.
			var values = Uri.UnescapeDataString(imageId).Split(',');
			int index;
			var id = new StringBuilder();
			// The last item in the values list needs to be the parent index
			for (int i = 0; i < values.Length - 1; i++)
			{
				id.Append(values[i]);
				if (values.Length - 2 > i)
					id.Append(",");
			}
			// A missing or non-numeric trailing index only logs a warning, leaving the new viewer
			// created but never loaded.
			if (int.TryParse(values[values.Length - 1], out index))
				viewer.LoadImage(id.ToString(), index, false);
			else
				Trace.TraceWarning("Invalid number for image: {0}", imageId);
		}

		internal override void LaunchArticleViewer(string imageId)
		{
		}

		protected override void ExpandCollapseRow(int rowid)
		{
			displayItems[rowid].expanded = !displayItems[rowid].expanded;
			listControl.RedrawItems();
		}

		protected override void ExpandAll(bool expand)
		{
			expanded = expand;
			foreach (MediaDisplayItem item in displayItems)
				item.expanded = expand;
		}

		protected override void SortItems()
		{
		}

		public override void RedrawContent(bool dataChanged, bool redrawHeader)
		{
			// While a viewer is open only the viewer image is reloaded; the list itself is redrawn
			// only when no viewer exists.
			viewer?.ReloadImage();
			if (viewer == null)
				base.RedrawContent(dataChanged, redrawHeader);
		}

		protected override DisplayedWordValues GetDisplayedWordValues(string id)
		{
			foreach (var item in displayItems)
			{
				if (item.tokenId.Equals(id))
				{
					return new DisplayedWordValues
					{
						SourceText = MarbleForm.currentChapter.FindById(item.tokenId).SourceText,
						Lemma = item.lemma
					};
				}
			}
			return null;
		}

		/// <summary>
		/// Sort by lemma, highest to lowest homograph number
		/// </summary>
		private static int SortLemma(MediaDisplayItem x, MediaDisplayItem y)
		{
			// Equal lemmas, including two nulls, order by descending homograph number; rows with a
			// null lemma sort after all word rows.
			if (x.lemma == y.lemma)
				return y.homographNumber - x.homographNumber;

			if (x.lemma == null)
				return 1;

			if (y.lemma == null)
				return -1;

			if (String.Compare(y.lemma, x.lemma, StringComparison.InvariantCultureIgnoreCase) < 0)
				return 1;
			else
				return -1;
		}

		private static int SortTranslit(MediaDisplayItem x, MediaDisplayItem y)
		{
			if (x.translit == y.translit)
				return y.homographNumber - x.homographNumber;

			// Checks lemma, not translit, for null, so reference-range rows still sort last.
			if (x.lemma == null)
				return 1;

			if (y.lemma == null)
				return -1;

			if (String.Compare(y.translit, x.translit, StringComparison.InvariantCultureIgnoreCase) < 0)
				return 1;
			else
				return -1;
		}

		private static int SortTranslations(MediaDisplayItem x, MediaDisplayItem y)
		{
			// Rows with no translations come first; if both are empty they compare equal.
			if (x.Translations.Count == 0 || y.Translations.Count == 0)
				return x.Translations.Count - y.Translations.Count;

			// Never returns 0 for equal non-empty strings.
			if (String.Compare(y.Translations[0], x.Translations[0], StringComparison.InvariantCultureIgnoreCase) < 0)
				return 1;
			else
				return -1;
		}

		/// <summary>
		/// Load audio or graphic resources, depending on tab type
		/// </summary>
		private void LoadResources()
		{
			var marbleForm = MarbleForm;
			// A non-null displayItems means the list is already built, so callers that want fresh
			// data must null it first, as OnVisibleChanged does; FilterChanged and
			// ReferenceChanged rely on it being null at that point.
			if (marbleForm.IsLoading || marbleForm.currentChapter == null
				|| displayItems != null)
			{
				return;
			}

			// Counts lexical links, not image or map links, so the filter background reflects how
			// many words match the filter regardless of which media tab is showing.
			int filteredCount = marbleForm.currentChapter.GetLinksInScope(MarbleForm.Reference,
				marbleForm.SelectedScope, MarbleLinkType.Lexical, marbleForm.FilteredLemma,
				marbleForm.FilteredSenses, marbleForm.FilterClickedFrom).Count();

			displayItems = new List<MediaDisplayItem>();

			var keys = new HashSet<string>();
			var linksInScope = TabType == MediaTabType.Images
				? marbleForm.currentChapter.GetLinksInScope(MarbleForm.Reference,
					marbleForm.SelectedScope, MarbleLinkType.Image, marbleForm.FilteredLemma,
					marbleForm.FilteredSenses, marbleForm.FilterClickedFrom)
				: marbleForm.currentChapter.GetLinksInScope(MarbleForm.Reference,
					marbleForm.SelectedScope, MarbleLinkType.Map, marbleForm.FilteredLemma,
					marbleForm.FilteredSenses, marbleForm.FilterClickedFrom);

			var linkList = linksInScope.ToList();
			foreach (var link in linkList)
			{
				if (!String.IsNullOrEmpty(link.ImageLinks) && !String.IsNullOrEmpty(link.LexicalLinks))
				{
					var lemma = new StringBuilder();
					int baseFormIndex = 0;
					var dbKeys = new StringBuilder();

					var allLexLinks = MarbleLexicalLink.ParseLexicalLinks(link.LexicalLinks);
					foreach (var lexLink in allLexLinks)
					{
						lemma.Append(lexLink.Lemma + " ");
						baseFormIndex = lexLink.BaseForm;
						if (dbKeys.Length == 0)
							dbKeys.Append(lexLink.DbKey);
					}

					// This lemma could be a phrase, so trim trailing whitespace
					var completeLink = new MarbleLexicalLink(lemma.ToString().Trim(), baseFormIndex, 0, dbKeys.ToString());

					// Add the lexical item if it hasn't already been added
					bool added = keys.Add(completeLink.DbKey);
					if (added) // We have a new key
					{
						// See if this lemma applies to a previous displayItem
						bool foundMatch = false;
						foreach (var item in displayItems)
						{
							// if so, set foundMatch to true and add this lexical link to the displayItem
							if (item.lemma == completeLink.Lemma && item.baseFormIndex == completeLink.BaseForm)
							{
								foundMatch = true;
								item.lexicalLinks.Add(completeLink);

								if (link.PartOfSpeech != "phrase")
								{
									SetGlossValues(item);
								}

								AddImageMetadata(item, link.ImageLinks);
								link.AddToTranslations(item.Translations);
							}
						}

						// If no previous item matches, create a new displayItem with this lexical link
						if (!foundMatch)
						{
							var newItem = new MediaDisplayItem
							{
								tokenId = link.Id,
								lemma = completeLink.Lemma,
								sourceText = link.SourceText,
								translit = marbleForm.TransliterateWord(link.SourceText),
								baseFormIndex = completeLink.BaseForm,
								homographNumber = completeLink.BaseForm + 1,
								lexicalLinks = new List<MarbleLexicalLink> { completeLink },
								ResourceText = link.Value
							};

							if (link.PartOfSpeech != "phrase")
							{
								SetGlossValues(newItem);
							}
							newItem.imgMetadataList = new List<MarbleImageData.BibleImage>();
							newItem.thumbnails = new List<Image>();
							AddImageMetadata(newItem, link.ImageLinks);
							link.AddToTranslations(newItem.Translations);
							displayItems.Add(newItem);
						}
					}
				}
			}

			// If a word, phrase or feature are clicked, an image that doesn't contain that word (but is associated with the same feature)
			// shouldn't be shown
			// But if we're filtering by text, we want to show all images for the chapter
			if (string.IsNullOrEmpty(marbleForm.FilterText))
			{
				VerseRange refRange = VerseRangeForCurrentFilter;
				// get a collection of images in scope
				var imagesInScope = MarbleDataAccess.Default.GetImageMetadata(MarbleForm.CurrentScrText, refRange.Start, refRange.End).OrderBy((il) => il.StartRef)
					.ThenBy((il) => il.EndRef);
				foreach (var refRange1 in imagesInScope)
				{
					// A reference range is skipped whole if any one of its images belongs to the
					// other tab.
					if (!refRange1.MetaDataList.Exists(InvalidImageForTab)) // only add images that are valid for this tab
					{
						var startRef = new VerseRef(refRange1.StartRef, ScrVers.Original);
						// Verse 0 stands for a chapter heading; it is shown as verse 1 so the
						// range reads as starting at a real verse.
						if (startRef.VerseNum == 0)
							startRef.VerseNum = 1;
						var endRef = new VerseRef(refRange1.EndRef, ScrVers.Original);
						if (endRef.VerseNum == 0)
							endRef.VerseNum = 1;
						var newItem = new MediaDisplayItem
						{
							imgMetadataList = refRange1.MetaDataList, // List<BibleImage>
							thumbnails = new List<Image>(),
							ReferenceRange = new ReferenceRange(startRef, endRef)
						};
						displayItems.Add(newItem);
					}
				}
			}
			SortItems();
			// Get thumbnails for the images
			var itemsToRemove = new List<MediaDisplayItem>();
			foreach (MediaDisplayItem item in displayItems)
			{
				// Titles are sorted before thumbnails are fetched so thumbnails[i] always matches
				// imgMetadataList[i]; GetItemHtml and FormatMediaData index both lists with the
				// same i.
				item.imgMetadataList.Sort((x, y) => String.Compare(MediaViewer.GetImageTitle(x, this, false),
					MediaViewer.GetImageTitle(y, this, false), StringComparison.CurrentCultureIgnoreCase));
				foreach (var imageMetadata in item.imgMetadataList)
				{
					Image thumbnail = MarbleDataAccess.Default.GetImage(imageMetadata.Id, true);
					item.thumbnails.Add(thumbnail);
				}
				// A row whose metadata list ended up empty gets no thumbnails and is dropped, so
				// every displayed row has at least one image.
				if (item.thumbnails?.Count == 0)
					itemsToRemove.Add(item);
			}

			// Remove items that don't have valid images
			foreach (var item in itemsToRemove)
			{
				displayItems.Remove(item);
			}

			// While hidden the data is kept but nothing is pushed to the list control; the flag
			// makes OnVisibleChanged clear and rebuild when the tab is shown.
			if (!Visible)
			{
				reloadOnShow = true;
				return;
			}

			ExpandAll(expanded);

			// A lone row is always shown expanded, overriding the tab-wide collapsed state.
			if (displayItems.Count == 1)
				displayItems[0].expanded = true;

			listControl.HeaderHtml = HeaderHtml;
			// At least one row is requested even when there are no items, presumably so the list
			// shows an empty-state row; GetItemHtml must therefore not be reached with index 0 on
			// an empty list by the base class.
			listControl.ItemCount = Math.Max(displayItems.Count, 1);

			marbleForm.SetFilterBackground(filteredCount);
		}

		/// <summary>
		/// Parses the lexicalLinks then looks them up in the db to find the associated gloss
		/// It's a set because if there are no glosses, we want to use senseDescr from the lexical link for that sense
		/// </summary>
		/// <param name="item">The item with the lemma whose glosses will be retrieved</param>
		private void SetGlossValues(MediaDisplayItem item)
		{
			var glosses = new List<string>();
			if (!String.IsNullOrEmpty(item.Glosses))  // Might be existing values from media images
			{
				glosses = item.Glosses.Split(';').Select(p => p.Trim()).ToList();
			}
			// Set glosses from the lexicon
			Lexicon_BaseForm bf = item.Entry?.GetBaseForm(item.baseFormIndex);
			// Without a matching base form the existing glosses stay unchanged.
			if (bf == null)
				return;
			foreach (var link in item.lexicalLinks)
			{
				Lexicon_LexicalMeaning lex = bf.GetLexMeaning(link.LexMeaning);
				if (lex != null)
				{
					var sense = lex.BestSense(MarbleForm.ScriptureText.Settings.LanguageID.Id);
					if (sense == null)
						continue;
					var senses = sense.Glosses;  // Collect all the glosses from each sense
					// Add a gloss for each sense, therefore the Glosses might contain multiple items separated by ;
					foreach (var s in senses)
					{
						if (!glosses.Contains(s.Trim()))  // If this gloss is already in the list, don't add it twice
							glosses.Add(s.Trim());
					}
				}
			}
			item.Glosses = JoinListItems(glosses, ';');
		}

		private void AddImageMetadata(MediaDisplayItem item, string imageLinks)
		{
			// Image link strings are ";"-separated; repeated links are looked up once, and images
			// already on the row, matched by id, are not added again.
			var links = new List<string>(imageLinks.Split(';').Distinct());
			foreach (var link in links)
			{
				foreach (var imageMetadata in MarbleDataAccess.Default.GetImageMetadata(link))
				{
					if (!InvalidImageForTab(imageMetadata) && // Only add valid images and ones that aren't already added
						!item.imgMetadataList.Exists(img => img.Id == imageMetadata.Id))
					{
						item.imgMetadataList.Add(imageMetadata);
					}
				}
			}
		}

		/// <summary>
		/// Satellite Bible Atlas images go only to the Maps tab and all other collections only to
		/// the Images tab, so each image appears on exactly one of the two tabs.
		/// </summary>
		private bool InvalidImageForTab(MarbleImageData.BibleImage imageMetadata)
		{
			if (TabType == MediaTabType.Images &&
				imageMetadata.Collection.Equals("Satellite Bible Atlas", StringComparison.InvariantCultureIgnoreCase))
				return true;

			return TabType == MediaTabType.Maps &&
				!imageMetadata.Collection.Equals("Satellite Bible Atlas", StringComparison.InvariantCultureIgnoreCase);
		}

		/// <summary>
		/// Uses the img tag for images in the BRIRITOR Media collection or the Scripture Resources collection, an On Demand playlist item
		/// or a video URL
		/// </summary>
		private string FormatMediaData(MediaDisplayItem item, int itemIndex, int parentIndex)
		{
			string imageHovertip = MediaViewer.GetImageTooltip(item.imgMetadataList[itemIndex], this);
			var onClick = GetOnClick(item.imgMetadataList[itemIndex], parentIndex);

			// Only local images get thumbnails
			if (!item.imgMetadataList[itemIndex].IsOnLine)
			{
				return "<img class='mediaimage' " + onClick + "src=\"data:image/png;base64," +
					ImageUtils.ConvertImageToPngBase64String(item.thumbnails[itemIndex]) + "\" title=\"" + imageHovertip + "\" " + "alt=\"" + imageHovertip + "\"/>";
			}

			if (item.imgMetadataList[itemIndex].MediaType == "M3U8")
				return "<img class='mediaimage' " + onClick + " src='(image:ondemand-video)' title='" + imageHovertip + "' " +
						"alt='" + imageHovertip + "'>";
			var videoUrl = item.imgMetadataList[itemIndex].GetUrl(MarbleDataAccess.GetBestVideoLanguage(MarbleForm.CurrentScrText,
								MarbleDataAccess.Default.BriritorVideoLanguages, false));
			return "<video class='mediaimage' " + onClick + " height='60' title='" + imageHovertip + "' " +
					">" + "<source src='" + videoUrl + "' /></video>";
		}

		private string GetImageOverlay(MarbleImageData.BibleImage image, int index)
		{
			var imageOverlay = "<p id='imageText'>" + MediaViewer.GetImageTitle(image, this, false) + "</p>";
			if (image.Format == "MP4")
			{
				var onClick = GetOnClick(image, index);
				imageOverlay += "<p id='videoOverlayContainer'><img src='(image:next_right)' " + onClick + "/></p>";
			}
			return imageOverlay;
		}

		private string GetOnClick(MarbleImageData.BibleImage image, int index)
		{
			// The row index is appended after a comma so LaunchImageViewer can split it off the
			// end; it must stay the last comma-separated part.
			return $"onclick=\"launchViewer('{image.Id},{index}')\" ";
		}
	}
}
