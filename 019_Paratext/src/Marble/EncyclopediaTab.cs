/*
 * Builds the encyclopedia tab of the Marble form. LoadResources collects the tokens in the current
 * scope that have both thematic and lexical links. It merges each token's lexical links into one,
 * skips repeated database keys, and groups the rest into display items by lemma and base form,
 * filling in glosses, encyclopedia entries and image ids. GetItemHtml renders each item as either
 * a collapsed teaser or a full article. MarbleDataAccess.Default.HaveVersion2Resources chooses how
 * article text is formatted: XML-style paragraphs go through FormatParagraph, and older text with
 * pipe markers (|s, |l, |a, |f) goes through the string scanners. Image ids gathered at load time
 * are used in order by a running image index during rendering, and LoadResources does nothing
 * while displayItems is non-null, so Clear must run before a reload.
 */
using System;
using System.Collections.Generic;
using SIL.Scripture;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Diagnostics;
using System.IO;
using System.Xml.Linq;
using Paratext.Base.ParatextWindows;
using Paratext.Base.ProjectComments;
using Paratext.Data;
using Paratext.Data.ProjectComments;
using Paratext.Data.ProjectFileAccess;
using Paratext.Data.Terms;
using Paratext.Data.Themes;
using PtxUtils;
using PtxUtils.UI;
using SIL.Extensions;
using NetLoc;
using quavitra;

namespace Paratext.Marble
{
    /// <summary>
    /// This tab shows encyclopedia articles for the selected word in the Bible text.
    /// </summary>
    public class EncyclopediaTab : MarbleTabBase
    {
        #region Public Classes
        /// <summary>
        /// This class holds the encyclopedia data for one lemma.
        /// </summary>
        public sealed class EncyclopediaDisplayItem
        {
            /// <summary>
            /// Stores the identifying values and seeds LexicalLinks with the first instance's link.
            /// LexicalLinks already exists here because its property initializer runs before this
            /// body. LoadResources appends the links of later matching instances.
            /// </summary>
            public EncyclopediaDisplayItem(string id, string lemma, string source, string translit, int baseFormIndex,
                int homographNumber, MarbleLexicalLink link)
            {
                tokenId = id;
                Lemma = lemma;
                SourceText = source;
                Translit = translit;
                BaseFormIndex = baseFormIndex;
                HomographNumber = homographNumber;
                LexicalLinks.Add(link);
                Entries = new List<Thematic_LexiconThemLex_Entry>();
                ImageIds = new List<string>();
            }
            
            /// <summary>
            /// Id of the token that created the item. GetDisplayedWordValues searches by it, and
            /// GetItemHtml puts it in the translation and source-language links.
            /// </summary>
            public string tokenId { get; }
            
            public string Lemma { get; }
            
            public string SourceText { get; }
            
            /// <summary>
            /// Transliterated word directly from the text (not lemma)
            /// </summary>
            public string Translit { get; }

            /// <summary>
            /// Zero-based index passed to Lexicon_Entry.GetBaseForm. Together with Lemma it is the
            /// key LoadResources uses to find an existing item.
            /// </summary>
            public int BaseFormIndex { get; }

            /// <summary>
            /// LoadResources sets this to BaseFormIndex + 1, so base form 0 gives homograph 1.
            /// </summary>
            public int HomographNumber { get; }

            /// <summary>
            /// Stays 0 until Entry is first read and the lookup succeeds. After that it holds the
            /// number of base forms in the lexicon entry.
            /// </summary>
            public int HomographCount { get; private set; }
            
            /// <summary>
            /// Holds one merged link per token instance in scope. The first link is the one Entry
            /// uses for its database lookup.
            /// </summary>
            public List<MarbleLexicalLink> LexicalLinks { get; } = new List<MarbleLexicalLink>();

            /// <summary>
            /// Filled by MarbleToken.AddToTranslations for each instance. GetItemHtml joins it with
            /// ", ".
            /// </summary>
            public List<string> Translations { get; } = new List<string>();

            /// <summary>
            /// Chooses the full article (true) or the teaser (false) in GetItemHtml.
            /// ExpandCollapseRow and ExpandAll set it.
            /// </summary>
            public bool Expanded { get; set; }

            /// <summary>
            /// Distinct by Key and Title, except for placeholder entries created for missing
            /// articles.
            /// </summary>
            public List<Thematic_LexiconThemLex_Entry> Entries { get; }

            /// <summary>
            /// The order matters: FormatParagraph and HandleImageSource take ids from this list by
            /// a running index, in the same order the entries were scanned.
            /// </summary>
            public List<string> ImageIds { get; set; }
            
            /// <summary>
            /// Text before the first colon of the item's first thematic key. It is used as the
            /// image folder and is overwritten on each AddEncyclopediaData call.
            /// </summary>
            public string Collection { get; set; }

            /// <summary>
            /// Semicolon-joined list built by SetGlossValues.
            /// </summary>
            public string Glosses { get; set; }
            
            /// <summary>
            /// The token's Value. DisplayedGloss falls back to it when Glosses is empty.
            /// </summary>
            public string ResourceText { get; set; }

            public string DisplayedGloss => string.IsNullOrEmpty(Glosses) ? ResourceText : Glosses;

            /// <summary>
            /// Lazily loaded cache for Entry. If the lookup returns null, the field stays null and
            /// the lookup is tried again on the next read.
            /// </summary>
            Lexicon_Entry entry;
            public Lexicon_Entry Entry
            {
                get
                {
                    if (entry == null)
                    {
                        // Only the first lexical link's key is used, so every instance merged into
                        // this item shares that one lexicon entry.
                        entry = MarbleDataAccess.Default.GetEntry(LexicalLinks[0].DbKey);
                        if (entry != null)
                            HomographCount = entry.BaseForms.Count;
                    }
                    return entry;
                }
            }
        } 
        #endregion

        #region Member variables
        /// <summary>
        /// Stays null until LoadResources builds it. Clear sets it back to null so the next
        /// LoadResources can rebuild.
        /// </summary>
        internal List<EncyclopediaDisplayItem> displayItems;
        /// <summary>
        /// Last value given to ExpandAll. LoadResources applies it again to newly built items.
        /// </summary>
        bool expanded;
        /// <summary>
        /// Set by LaunchImageViewer and cleared by RemoveViewer. While it is set, RedrawContent
        /// reloads the image instead of redrawing the list.
        /// </summary>
        MediaViewer mediaViewer;
        /// <summary>
        /// Set by LaunchArticleViewer and cleared by RemoveViewer. While it is set, RedrawContent
        /// redraws the article instead of the list.
        /// </summary>
        ArticleViewer articleViewer;
        /// <summary>
        /// Matches opening or closing i, u and b tags, such as "&lt;i&gt;" or "&lt;/b&gt;".
        /// </summary>
        private const string TooltipMarkerRegEx = "\\<\\/?(i|u|b)>";
        #endregion

        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="owningForm"></param>
        public EncyclopediaTab(MarbleForm owningForm) : base(owningForm)
        {
            // Lets this tab add its own entries to the list's context menu.
            listControl.HandleContextMenu += populateContextMenu;
        }

        /// <summary>
        /// Reports the last ExpandAll state. Rows toggled one at a time do not change it.
        /// </summary>
        protected override bool IsExpanded => expanded;

        /// <summary>
        /// Is 0 before loading, while LoadResources sets the list control's count to at least 1.
        /// </summary>
        public override int ItemCount => displayItems?.Count ?? 0;

        /// <summary>
        /// Localized display name of the tab. TabId and TabContextLabel below are fixed,
        /// unlocalized strings.
        /// </summary>
        protected override string ResourceName => Localizer.Str("EncyclopediaTab_1", "Encyclopedia");
        protected override string TabId => "Encyclopedia";
        protected override string TabContextLabel => "Ency";


        /// <summary>
        /// Reloads for the new filter. The reload only happens if displayItems has already been
        /// cleared.
        /// </summary>
        public override void FilterChanged(FilterChangedEventArgs e)
        {
            // unused parameter e
            LoadResources();
        }

        /// <summary>
        /// Same reload rule as FilterChanged.
        /// </summary>
        public override void ReferenceChanged()
        {
            LoadResources();
        }

        /// <summary>
        /// Drops the items and closes any open viewer. Because displayItems becomes null, the next
        /// LoadResources rebuilds the list.
        /// </summary>
        public override void Clear()
        {
            displayItems = null;
            listControl.ItemCount = 0;
            if (articleViewer != null)
                RemoveViewer(articleViewer.Viewer);
            if (mediaViewer != null)
                RemoveViewer(mediaViewer.Viewer);
        }

        /// <summary>
        /// After the base removes the editor, the matching viewer field is set to null. From then
        /// on RedrawContent no longer targets that viewer and can fall back to the list.
        /// </summary>
        public override void RemoveViewer(HtmlEditorAdaptor htmlEditor)
        {
            base.RemoveViewer(htmlEditor);

            if (articleViewer != null && htmlEditor == articleViewer.Viewer)
                articleViewer = null;
            else if (mediaViewer != null && htmlEditor == mediaViewer.Viewer)
                mediaViewer = null;
        }

        /// <summary>
        /// An open viewer takes over redrawing. The base list is redrawn only when neither viewer
        /// is open.
        /// </summary>
        public override void RedrawContent(bool dataChanged, bool redrawHeader)
        {
            articleViewer?.RedrawContent();
            mediaViewer?.ReloadImage();
            if (mediaViewer == null && articleViewer == null)
                base.RedrawContent(dataChanged, redrawHeader);
        }

        /// <summary>
        /// Builds one table cell. It holds an expand or collapse button that calls a page script
        /// with the row index, an optional translation link, the source-language line, and then
        /// either the teaser or the full article. Theme tokens are replaced at the end.
        /// </summary>
        protected override string GetItemHtml(int index)
        {
            string[] bracketRemovers = { "[", "]" };
            EncyclopediaDisplayItem item = displayItems[index];
            string expandButtonText;
            StringBuilder entryHtml;

            if (item.Expanded)
            {
                expandButtonText =
                    $"<span class='expandButton' onclick=\"collapse('{index}')\"><img src='(image:collapse)' title='{Localizer.Str("EncyclopediaTab_2", "Collapse Item")}'/></span>";
                // The leading "</div>" closes the dataDiv opened below, so the article sits in its
                // own div. The closing "</div>" appended at the end of the method then closes this
                // articles div.
                entryHtml = new StringBuilder("</div><div class='articles expanded'>" +
                    GetArticleText(item, ((ParatextWindow) MarbleForm).ScriptureText, Size));
            }
            else
            {
                expandButtonText =
                    $"<span class='expandButton' onclick=\"expand('{index}')\"><img src='(image:expand)' title='{Localizer.Str("EncyclopediaTab_3", "Expand Item")}'/></span>";
                entryHtml = new StringBuilder("<span class='definition collapsed'>" +
                    GetTeaserText(item) + " </span>");
            }

            // Feedback markup goes after the teaser or article text, keyed by the item's
            // transliteration.
            AppendUserFeedbackHtml(entryHtml, item.Expanded, item.Translit);

            // Old Testament books use "hebrew" and all others use "greek". The value is passed to
            // AppendSourceLanguage.
            string lang = Canon.IsBookOT(((ParatextWindow) MarbleForm).Reference.BookNum) ? "hebrew" : "greek";
            StringBuilder output = new StringBuilder();
            output.Append(string.Format("<td class='encyctd'><div class='dataDiv'>" + expandButtonText));

            if (MarbleForm.AreTranslationsShown)
            {
                string toDisplay = String.Join(", ", item.Translations);
                // For projects whose language id is "grc", square brackets are stripped from
                // translations; for example "[the] word" becomes "the word".
                if (((ScrText)MarbleForm.CurrentScrText).Language.Id.Equals("grc"))
                    toDisplay = toDisplay.ReplaceAll(bracketRemovers, "");
                // The link target has the form translitfilter:lemma|lemma|tokenId, with the lemma
                // given twice.
                string translationLink = "<a href='translitfilter:" + item.Lemma + "|" + item.Lemma + "|" + item.tokenId + "'>" + toDisplay + "</a>";
                output.Append("<span class='translations'>" + translationLink + "</span>");
            }

            // Square brackets are removed from the transliteration for books outside the Old
            // Testament. Old Testament transliterations keep them.
            var showPhoneticBar = item.Translit;
            if (!Canon.IsBookOT(((ParatextWindow) MarbleForm).Reference.BookNum))
                showPhoneticBar = showPhoneticBar.ReplaceAll(bracketRemovers, "");
            AppendSourceLanguage(item.tokenId, lang, showPhoneticBar, item.Lemma, output);

            output.Append($"{entryHtml}</div></td>");

            return Theme.Current.ReplaceTokens(output.ToString(), true);
        }

        /// <summary>
        /// Returns the image id list of each item that contains currImageId, one list per item, in
        /// display order. For every match it also tells the viewer the image's position within that
        /// item's list, so if the id appears in several items, the last match decides the index.
        /// </summary>
        public override List<List<string>> GetImageIdsInScope(int parentDisplayIndex, string currImageId,
            MediaViewer viewer)
        {
            List<List<string>> imagesInParagraphsInScope = new List<List<string>>();

            int count = -1;
            bool pictureInScope = false;
            foreach (EncyclopediaDisplayItem item in displayItems)
            {
                count++;
                int imageCount = -1;
                pictureInScope = false;
                List<string> tempImgIds = new List<string>();
                foreach (string imageId in item.ImageIds)
                {
                    imageCount++;
                    tempImgIds.Add(imageId);
                    if (imageId.Equals(currImageId))
                    {
                        pictureInScope = true;
                        viewer.SetImageIndex(imageCount);
                    }
                }
                if (pictureInScope)
                    imagesInParagraphsInScope.Add(tempImgIds);
            }
            return imagesInParagraphsInScope;
        }

        /// <summary>
        /// The argument is an escaped "id,index" string like the one FormatImage writes into
        /// launchViewer. Only the part before the first comma is passed to LoadImage.
        /// </summary>
        protected override void LaunchImageViewer(string imageId)
        {
            mediaViewer = new MediaViewer(this);
            var imageIdArgs = Uri.UnescapeDataString(imageId).Split(',');
            mediaViewer.LoadImage(imageIdArgs[0], 0, false);
        }

        /// <summary>
        /// As with images, only the part of the unescaped argument before the first comma is used
        /// as the article key.
        /// </summary>
        internal override void LaunchArticleViewer(string args)
        {
            // Load the entry from the database
            articleViewer = new ArticleViewer(((ParatextWindow) MarbleForm).ScriptureText, this);
            var articleArgs = Uri.UnescapeDataString(args).Split(',');
            articleViewer.LoadArticle(articleArgs[0]);
        }
        
        /// <summary>
        /// Toggles one row and redraws the list. The image warning is shown only when the row
        /// opens.
        /// </summary>
        protected override void ExpandCollapseRow(int rowid)
        {
            displayItems[rowid].Expanded = !displayItems[rowid].Expanded;
            if (displayItems[rowid].Expanded)
                MarbleForm.ShowImageWarningIfNeeded();
            listControl.RedrawItems();
        }

        /// <summary>
        /// Records the flag so LoadResources can reapply it, then applies it to every item. It does
        /// not redraw, and displayItems must already be non-null.
        /// </summary>
        protected override void ExpandAll(bool expand)
        {
            expanded = expand;
            foreach (EncyclopediaDisplayItem item in displayItems)
            {
                item.Expanded = expand;
            }
            if (expand)
                MarbleForm.ShowImageWarningIfNeeded();
        }

        /// <summary>
        /// Empty, so items keep the order in which LoadResources first met their tokens.
        /// </summary>
        protected override void SortItems()
        {

        }

        /// <summary>
        /// Uses the first item whose tokenId equals id. The source text comes from the current
        /// chapter's token rather than the item, and the method returns null when no item matches.
        /// </summary>
        protected override DisplayedWordValues GetDisplayedWordValues(string id)
        {
            foreach (EncyclopediaDisplayItem item in displayItems)
            {
                if (item.tokenId.Equals(id))
                {
                    return new DisplayedWordValues
                    {
                        SourceText = MarbleForm.currentChapter.FindById(item.tokenId).SourceText,
                        Lemma = item.Lemma
                    };
                }
            }
            return null; // this shouldn't happen
        }

        /// <summary>
        /// Rebuilds displayItems from the current chapter, scope and filters, then sets the list
        /// header, the row count and the filter background.
        /// </summary>
        private void LoadResources()
        {
            var marbleForm = MarbleForm;
            // Returns early while the form is loading, when there is no chapter, or when items are
            // already built.
            if (marbleForm.IsLoading || marbleForm.currentChapter == null || displayItems != null)
                return;

            // Counts lexical links in scope. The count is used only for SetFilterBackground at the
            // end.
            int tokensInScopeCount = marbleForm.currentChapter.GetLinksInScope(((ParatextWindow) marbleForm).Reference,
                    marbleForm.SelectedScope, MarbleLinkType.Lexical, marbleForm.FilteredLemma, marbleForm.FilteredSenses,
                    marbleForm.FilterClickedFrom)
                .Count();

            displayItems = new List<EncyclopediaDisplayItem>();
            HashSet<string> resourceKeys = new HashSet<string>();
            IEnumerable<MarbleToken> tokensInScope = marbleForm.currentChapter?.GetLinksInScope(((ParatextWindow) marbleForm).Reference,
                marbleForm.SelectedScope, MarbleLinkType.Thematic, marbleForm.FilteredLemma,
                marbleForm.FilteredSenses, marbleForm.FilterClickedFrom);
            // The list is built from thematic links, and each token must also carry lexical links
            // to be used.
            var tokensWithLinksInScope = tokensInScope.ToList();
            foreach (MarbleToken tokenWithLinks in tokensWithLinksInScope)
            {
                // Skips tokens that lack either link string, because an item needs a lexicon key
                // and at least one article key.
                if (string.IsNullOrEmpty(tokenWithLinks.ThematicLinks) ||
                    string.IsNullOrEmpty(tokenWithLinks.LexicalLinks))
                    continue;
                // Find or create appropriate display item. Note that we may have more than one instance of a token from (a) the same
                // chapter (in e.g. the filter scope LastFourChapters filter scope), or from (e.g. the filter scope History) (b)
                // totally different chapters (e.g. ScriptureSearch filter scope). We need to be able to highlight the current chapter's
                // instance of the token, but still be aware of all instances of the token in scope, so we have one display item per
                // resource key which holds a list of the lexical links for each instance.
                var mergedLexicalRef = new StringBuilder();
                int baseForm = 0;
                var resourceKey = new StringBuilder();
                // Merges all lexical links of the token into one. Lemmas are joined with spaces,
                // the base form comes from the last link, and the key comes from the first link
                // with a non-empty key. For example, links with lemmas "A" and "B" give the lemma
                // "A B".
                foreach (MarbleLexicalLink lexinkItem in MarbleLexicalLink.ParseLexicalLinks(tokenWithLinks.LexicalLinks))
                {
                    mergedLexicalRef.Append(lexinkItem.Lemma + " ");
                    baseForm = lexinkItem.BaseForm;
                    if (resourceKey.Length == 0)
                        resourceKey.Append(lexinkItem.DbKey);
                }
                var mergedLex = new MarbleLexicalLink(mergedLexicalRef.ToString().Trim(), baseForm, 0, resourceKey.ToString());

                // Dbkeys are repeated if resource is repeated in more than one verse in sameverse filter scope
                bool notDuplicateKey = resourceKeys.Add(mergedLex.DbKey);
                if (!notDuplicateKey)
                    continue;

                bool itemFound = false;
                // Does not stop at the first match, so every item with the same lemma and base
                // form receives this instance's link, glosses, entries and translations.
                foreach (EncyclopediaDisplayItem item in displayItems)
                {
                    if (item.Lemma == mergedLex.Lemma && item.BaseFormIndex == mergedLex.BaseForm)
                    {
                        // an encyclopedia item with a matching lemma for the current instance of tokenWithLinks already exists, so add extra source reference instance
                        itemFound = true;
                        item.LexicalLinks.Add(mergedLex);
                        // Phrase tokens skip the gloss lookup, so their items keep any glosses
                        // they already have.
                        if (tokenWithLinks.PartOfSpeech != "phrase")
                            SetGlossValues(item);
                        AddEncyclopediaData(item, tokenWithLinks.ThematicLinks);
                        tokenWithLinks.AddToTranslations(item.Translations);
                    }
                }
                if (!itemFound)
                {
                    // We didn't find an encyclopedia item already, so create one.
                    // If we have more than one base form for a given resource we need to be able to display those distinctions, so 
                    // we put the base form index in the display item.
                    var newItem = new EncyclopediaDisplayItem(tokenWithLinks.Id, mergedLex.Lemma, tokenWithLinks.SourceText,
                        marbleForm.TransliterateWord(tokenWithLinks.SourceText), mergedLex.BaseForm,
                        mergedLex.BaseForm + 1, mergedLex)
                    {
                        ResourceText = tokenWithLinks.Value
                    };
                    if (tokenWithLinks.PartOfSpeech != "phrase")
                        SetGlossValues(newItem);
                    AddEncyclopediaData(newItem, tokenWithLinks.ThematicLinks);
                    tokenWithLinks.AddToTranslations(newItem.Translations);
                    displayItems.Add(newItem);
                }
            }
            SortItems();
            // Reapplies the last expand-all state to the new items.
            ExpandAll(expanded);
            // A single item is always opened, whatever the expand-all state.
            if (displayItems.Count == 1)
                displayItems[0].Expanded = true;

            // InstallFilterSense is called before this, so these can get cleared's header
            // so needs to be restored
            listControl.HeaderHtml = HeaderHtml;

            // Even an empty list gets one row, which the base class uses to show its explanation.
            listControl.ItemCount = Math.Max(displayItems.Count, 1); // We always want to display the explanation
            marbleForm.SetFilterBackground(tokensInScopeCount);
        }

        /// <summary>
        /// Starts from the item's existing glosses, split on ';' and trimmed. For each lexical link
        /// it finds that link's meaning in the item's base form, takes the best sense for the
        /// project language, and adds its trimmed glosses that are not already present. For
        /// example, "house; home" plus sense glosses "home" and "dwelling" gives the list house,
        /// home, dwelling.
        /// </summary>
        private void SetGlossValues(EncyclopediaDisplayItem item)
        {
            var contextGlosses = new List<string>();
            if (!string.IsNullOrEmpty(item.Glosses))
            {
                var glossParts = item.Glosses.Split(';');
                contextGlosses = glossParts.Select(p => p.Trim()).ToList();
            }

            // If the lexicon entry or base form is missing, the method returns without changing
            // the existing glosses.
            var baseForm = item.Entry?.GetBaseForm(item.BaseFormIndex);
            if (baseForm == null)
                return;

            foreach (MarbleLexicalLink lexLink in item.LexicalLinks)
            {
                Lexicon_LexicalMeaning meaning = baseForm.GetLexMeaning(lexLink.LexMeaning);
                if (meaning != null)
                {
                    Sense bestSense = meaning.BestSense(((ParatextWindow) MarbleForm).ScriptureText.Settings
                        .LanguageID.Id);
                    if (bestSense != null)
                    {
                        List<string> glosses = bestSense.Glosses;
                        foreach (string gloss in glosses)
                        {
                            if (!contextGlosses.Contains(gloss.Trim()))
                                contextGlosses.Add(gloss.Trim());
                        }
                    }
                }
            }

            item.Glosses = JoinListItems(contextGlosses, ';');
        }

        /// <summary>
        /// Splits the thematic links on ';' and sets Collection from the first key. For example, a
        /// first key "abc:12" gives collection "abc". It then looks up each key in the project
        /// language and adds new entries along with their image ids.
        /// </summary>
        private void AddEncyclopediaData(EncyclopediaDisplayItem item, string thematicLinks)
        {
            string[] encycDbKeys = thematicLinks.Split(';');
            // An empty first key, or one without a colon, adds nothing and leaves Collection
            // unchanged.
            if (String.IsNullOrEmpty(encycDbKeys[0]))
                return;
            var indexOfColon = encycDbKeys[0].IndexOf(":", StringComparison.Ordinal);
            if (indexOfColon == -1)
                return; // this shouldn't happen, but just in case...
            item.Collection = encycDbKeys[0].Substring(0, indexOfColon);
            foreach (string dbKey in encycDbKeys)
            {
                IEnumerable<Thematic_LexiconThemLex_Entry> entries = MarbleDataAccess.Default.GetEncyclopediaEntry(dbKey, ((ScrText)MarbleForm.CurrentScrText).Language.Id);
                Thematic_LexiconThemLex_Entry entry = entries.FirstOrDefault();
                // A missing article becomes a placeholder entry whose title says so and whose
                // sections and index are empty, so it renders only that title. Placeholders are
                // added without the duplicate check.
                if (entry == null)
                {
                    var noEntry = new Thematic_LexiconThemLex_Entry();
                    noEntry.Key = dbKey;
                    noEntry.Title = "Encyclopedia article " + dbKey + " does not exist.";
                    noEntry.Sections = new Thematic_LexiconThemLex_EntrySection[0];
                    noEntry.Index = new Thematic_LexiconThemLex_EntryIndexItem[0];
                    item.Entries.Add(noEntry);
                    item.ImageIds.AddRange(GetImageIdsInEntry(noEntry, item.Collection));
                }
                else if (!item.Entries.Exists(ent => ent.Key == entry.Key && ent.Title == entry.Title))
                {
                    item.Entries.Add(entry);
                    item.ImageIds.AddRange(GetImageIdsInEntry(entry, item.Collection));
                }
            }
        }

        /// <summary>
        /// Collects the image ids of one entry in rendering order and skips the "reference"
        /// sections that GetArticleText also skips. Version 2 resources are read from image
        /// elements in paragraphs, while older resources are scanned for img src values in both
        /// headings and paragraphs.
        /// </summary>
        public static List<string> GetImageIdsInEntry(Thematic_LexiconThemLex_Entry entry, string collection)
        {
            var imageIds = new List<string>();

            foreach (Thematic_LexiconThemLex_EntrySection section in entry.Sections)
            {
                if (section.Content.StartsWith("reference", StringComparison.OrdinalIgnoreCase))
                    continue;

                if (MarbleDataAccess.Default.HaveVersion2Resources)
                {
                    foreach (string paragraph in section.Paragraphs)
                        ProcessParagraphImages(entry, paragraph, collection, imageIds);
                }
                else
                {
                    ProcessParagraphs(collection, section.Heading, imageIds);
                    foreach (string paragraph in section.Paragraphs)
                        ProcessParagraphs(collection, paragraph, imageIds);
                }
            }
            return imageIds;
        }

        /// <summary>
        /// The text check avoids parsing paragraphs that have no image. Wrapping in "&lt;para&gt;"
        /// lets a fragment with several top-level nodes parse. Only direct image children are read,
        /// all "image" elements before all "Image" ones.
        /// </summary>
        internal static void ProcessParagraphImages(Thematic_LexiconThemLex_Entry entry, string paragraph, string collection, List<string> ids)
        {
            if (!paragraph.Contains("<Image") && !paragraph.Contains("<image"))
                return;

            XElement parsed;
            try
            {
                parsed = XElement.Parse("<para>" + paragraph + "</para>");
            }
            catch (Exception e)
            {
                Trace.TraceWarning("Paragraph could not be parsed: " + paragraph + "\nError msg: " + e.Message);
                return;
            }
            foreach (XElement imageElem in parsed.Elements("image").Concat(parsed.Elements("Image")))
            {
                // The "Id" attribute is used if present, otherwise "id".
                var imageId = imageElem.Attribute("Id")?.Value ?? imageElem.Attribute("id")?.Value;
                if (!string.IsNullOrEmpty(imageId))
                {
                    // The directory and extension are stripped, so "pics/tree.jpg" becomes "tree".
                    // The id is added only if the entry's BibleImages list contains it.
                    imageId = Path.GetFileNameWithoutExtension(imageId);
                    MarbleImageData.BibleImage image = entry.BibleImages.FirstOrDefault(i => i.Id == imageId);
                    if (image != null)
                        ids.Add(image.Id);
                }
            }
        }

        /// <summary>
        /// Turns one version-2 paragraph into HTML. Link (l), scripture (s), abbreviation (a) and
        /// image elements are rewritten, text is copied, and other elements are kept as XML. The
        /// imageIndex is passed by reference and advances for each image drawn, so later paragraphs
        /// continue from the next id in item.ImageIds.
        /// </summary>
        internal static string FormatParagraph(string sourceText, ref int imageIndex, EncyclopediaDisplayItem item,
            Thematic_LexiconThemLex_Entry entry, ScrVers resourceVerification, string resourceLanguage, Size? controlSize = null)
        {
            // Plain text with no '<' cannot contain markup and is returned unchanged.
            if (!sourceText.Contains('<'))
                return sourceText;

            // Parse paragraph text to make substitutions within text
            XElement parsedParagraph;
            try
            {
                // The wrapper element lets a paragraph that mixes text and several elements parse
                // as one tree. If parsing fails, a warning is logged and the raw text is returned.
                parsedParagraph = XElement.Parse("<para>" + sourceText + "</para>");
            }
            catch (Exception e)
            {
                Trace.TraceWarning("Paragraph could not be parsed: " + sourceText + "\nError msg: " + e.Message);
                return sourceText;
            }

            var outputText = new StringBuilder();
            // Add a space after each element, except elements that are co-located. Basically, if the 
            // previous NonText was an Element node, we don't add a space. If the current element isn't text we add a space.
            bool lastHasText = true;
            // A space goes before an element only when the node before it was also an element.
            // Adjacent elements are therefore separated, while text next to an element keeps its
            // own spacing.
            foreach (XNode element in parsedParagraph.Nodes())
            {
                switch (element)
                {
                    case XText textNode:
                        outputText.Append(textNode.Value);
                        lastHasText = true;
                        break;
                    case XElement xElement:
                        if (!lastHasText)
                            outputText.Append(" ");
                        lastHasText = false;
                        switch (xElement.Name.LocalName)
                        {
                            case "l":
                                string targetRef = xElement.Attribute("target")?.Value;
                                string displayTxt = xElement.Value;
                                // A link with no target or no text is dropped from the output.
                                if (string.IsNullOrEmpty(targetRef) || string.IsNullOrEmpty(displayTxt))
                                    continue; // bad xml so we cannot pull out the link!!
                                // A leading section number followed by a space is removed, so
                                // "3.18 Title" becomes "Title".
                                displayTxt = Regex.Replace(displayTxt, @"^[0-9.]+ ", ""); // strip out possible leading reference number (i.e. "1. " or "3.18 ")
                                string crossRef = FormatArticleCrossRef(targetRef, resourceLanguage, displayTxt);
                                outputText.Append(crossRef);
                                break;
                            case "s":
                                outputText.Append(FormatBCVRefs(xElement.Value, resourceVerification));
                                continue;
                            case "a":
                                outputText.Append(CreateAbbreviationLink(xElement.Value));
                                continue;
                            // The element's own attributes are ignored. The next id from
                            // item.ImageIds is drawn at 30% of the control width, so a
                            // 600-pixel-wide control gives a width of 180. The index advances only
                            // when metadata for that id is found.
                            case "image":
                            case "Image":
                                if (imageIndex < item.ImageIds.Count)
                                {
                                    var imageId = item.ImageIds[imageIndex];
                                    MarbleImageData.BibleImage image =
                                        MarbleDataAccess.Default.GetImageMetadataForId(imageId);
                                    if (image == null)
                                        continue;
                                    outputText.Append(FormatImage(item.Collection, image.Path, image.FileName, imageId,
                                        imageIndex, controlSize.HasValue ? (Point?) new Point((int) (controlSize.Value.Width * 0.3), 0) : null));
                                    imageIndex++;
                                }
                                continue;
                            // Unrecognized elements are written back as their XML text.
                            default:
                                outputText.Append(xElement.ToString());
                                break;
                        }
                        break;
                }
            }

            return outputText.ToString();
        }

        /// <summary>
        /// Reads space-separated reference codes of at least 9 characters. A non-digit first
        /// character is dropped when the code is longer than 9, and a range may follow '-'. The
        /// first nine digits are read as a BBBCCCVVV number in the original versification and
        /// converted to the resource's versification.
        /// </summary>
        private static string FormatBCVRefs(string bcvStr, ScrVers resourceVersification)
        {
            string[] references = bcvStr.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            var sb = new StringBuilder();
            foreach (string reference in references.Where(s => s.Length >= 9))
            {
                string refStr = !char.IsDigit(reference[0]) && reference.Length > 9 ? reference.Substring(1) : reference;
                int idx = refStr.IndexOf('-');
                string refEndStr = null;
                if (idx > 0)
                {
                    refEndStr = refStr.Substring(idx + 1);
                    refEndStr = !char.IsDigit(refEndStr[0]) ? refEndStr.Substring(1) : refEndStr;
                    refStr = refStr.Substring(0, idx);
                }
                // Only codes of 9 or 14 characters are accepted, and only their first nine
                // characters are parsed.
                if (refStr.Length == 9 || refStr.Length == 14)
                {
                    int startRef;
                    if (int.TryParse(refStr.Substring(0, 9), out startRef))
                    {
                        var beginRef = new VerseRef(startRef, ScrVers.Original);
                        beginRef.ChangeVersification(resourceVersification);
                        string displayStr = CanonX.BookNumberToName(beginRef.BookNum) + " " + beginRef.Chapter + ":" + beginRef.Verse;
                        string title = displayStr;
                        // An end in the same chapter adds only the verse. For example,
                        // 040005003-040005010 gives a title ending "5:3-10", while an end in the
                        // next chapter gives "5:3-6:2".
                        if (refEndStr != null && (refEndStr.Length == 9 || refEndStr.Length == 14))
                        {
                            int endRef;
                            if (int.TryParse(refEndStr.Substring(0, 9), out endRef))
                            {
                                var endVerseRef = new VerseRef(endRef, ScrVers.Original);
                                endVerseRef.ChangeVersification(resourceVersification);
                                if (endVerseRef.ChapterNum == beginRef.ChapterNum)
                                    title += $"-{endVerseRef.VerseNum}";
                                else title += $"-{endVerseRef.ChapterNum}:{endVerseRef.VerseNum}";
                            }
                        }
                        // The link goes to the start verse only, even when the title shows a
                        // range.
                        string href = $"<a href='{"goto:" + beginRef.Text}' title='{"Go To " + displayStr}'>{title}</a>";
                        sb.Append(href + " ");
                    }
                }
            }
            // Returns an empty string when no code was valid, which removes the markup. Otherwise
            // the trailing space is trimmed.
            if (sb.Length == 0)
                return ""; // no valid references. Strip out the markup
            sb.Length -= 1; // remove last blank
            return sb.ToString();
        }

        /// <summary>
        /// When no title is given, the article is looked up to get its title, which is empty if not
        /// found. The key becomes a seealso: link.
        /// </summary>
        private static string FormatArticleCrossRef(string crossref, string resourceLanguage, string title = null)
        {
            if (title == null)
            {
                IEnumerable<Thematic_LexiconThemLex_Entry> entries = MarbleDataAccess.Default.GetEncyclopediaEntry(crossref, resourceLanguage);
                Thematic_LexiconThemLex_Entry entry = entries.FirstOrDefault();
                title = entry != null ? entry.Title : "";
            }
            var restOfTitle = Localizer.Str("EncyclopediaTab_4", "View encyclopedia entry for: ");
            return "<a href='seealso:" + crossref + "' title='" + restOfTitle + title + "'>" + title + "</a>";
        }

        /// <summary>
        /// Returns an empty string for images 1 pixel or smaller in either dimension. Otherwise it
        /// embeds the image as a base64 PNG data URI, adds a width when a size is given, and adds a
        /// click handler that passes "id,index" to launchViewer.
        /// </summary>
        private static string FormatImage(string collection, string imagePath, string imageFile, string imageId,
            int imageIndex, Point? size)
        {
            var image = MarbleDataAccess.Default.GetImage(collection, imagePath, imageFile, size, false);
            if (image.Width <= 1 || image.Height <= 1)
                return ""; // undisplayable image (probably an clunky PDF); don't show in tooltips and don't show anything at all in long format text
            var output = new StringBuilder();
            output.Append("<img class='imgmarble' src=\"data:image/png;base64,").Append(ImageUtils.ConvertImageToPngBase64String(image))
                .Append("\"");
            if (size.HasValue)
                output.Append($" width='{size.Value.X}'");

            output.Append($" onclick=\"launchViewer('{imageId},{imageIndex}')\" />");
            return output.ToString();
        }

        /// <summary>
        /// Scans a version-1 paragraph for each "&lt;img " tag and reads its src value as
        /// "folder/file". It adds the id found by GetImageId, or else the path "collection/src".
        /// Each pass continues after the closing quote, and a missing src or quote ends the scan.
        /// </summary>
        private static void ProcessParagraphs(string collection, string paragraph, List<string> ids)
        {
            string testStr = paragraph;
            while (true)
            {
                // Find an image (if any) in encyclopedia entry
                int startIndex = testStr.IndexOf("<img ");
                if (startIndex < 0) break;
                int imgStart = testStr.IndexOf("src=\"", startIndex);
                if (imgStart < 0) break;
                int imgEnd = testStr.IndexOf("\"", imgStart + 5);
                if (imgEnd < 0) break;
                string img = testStr.Substring(imgStart + 5, imgEnd - imgStart - 5);
                var imageParts = img.Split('/');
                var imageId = MarbleDataAccess.Default.GetImageId(collection, imageParts[0], imageParts[1]);
                if (imageId != null)
                {
                    ids.Add(imageId);
                }
                else
                {
                    var path = collection + "/" + img;
                    ids.Add(path);
                }
                testStr = testStr.Substring(imgEnd + 1);
            }
        }

        /// <summary>
        /// Builds the full article HTML for every entry of the item. Each entry gets an h1 title
        /// and each section a heading and paragraphs. One imageIndex runs across all entries, so
        /// images use ids in the order they were collected.
        /// </summary>
        public static string GetArticleText(EncyclopediaDisplayItem item, ScrText marbleScrText, Size? controlSize = null)
        {
            StringBuilder entryText = new StringBuilder();
            // Initializes the scripture link helper with the project before any references are
            // formatted.
            ScriptureLinksHelper.Initialize(new[] { marbleScrText });
            int imageIndex = 0;

            foreach (Thematic_LexiconThemLex_Entry entry in item.Entries)
            {
                entryText.Append("<h1>" + entry.Title + "</h1>");
                foreach (Thematic_LexiconThemLex_EntrySection section in entry.Sections)
                {
                    if (section.Content.StartsWith("reference", StringComparison.OrdinalIgnoreCase))
                        continue; // skip references; not useful (at least not at this stage of development)

                    var sectionHeading = MarbleDataAccess.Default.HaveVersion2Resources
                        ? FormatParagraph(section.Heading, ref imageIndex, item, entry,
                            marbleScrText.Settings.Versification,  marbleScrText.Language.Id)
                        : section.Heading;
                    // Sections whose content is "other" put their heading in a paragraph instead
                    // of an h2.
                    if (section.Content.Equals("other"))
                    {
                        // Don't display a heading if there was no h1 resource text item, but do display it if there was, in case it
                        // was a dated item, in which case we don't want to muddle up the stuff in front of it with the new stuff.
                        entryText.Append("<p>" + sectionHeading + "</p>");
                    }
                    else
                    {
                        entryText.Append("<h2>" + sectionHeading + "</h2>");
                    }

                    foreach (string borderParagraph in section.Paragraphs)
                    {
                        // Paragraphs containing the long dash run are rendered as a
                        // horizontal-line paragraph without further formatting.
                        if (borderParagraph.Contains("———"))
                        {
                            entryText.Append("<p class='hline'>" + borderParagraph + "</p>");
                        }
                        else if (MarbleDataAccess.Default.HaveVersion2Resources)
                        {
                            string paragraphToDisplay = FormatParagraph(borderParagraph, ref imageIndex,
                                item, entry, marbleScrText.Settings.Versification, marbleScrText.Language.Id, controlSize);
                            entryText.Append("<p>" + paragraphToDisplay + "</p>");
                        }
                        else
                        {
                            entryText.Append("<p>" + borderParagraph + "</p>");
                        }
                    }
                }
            }

            var text = entryText.ToString();
            // Version 2 text is already formatted per paragraph. Older text is processed in a
            // fixed order: scripture references, cross references, styles, abbreviations, then
            // image sources.
            if (MarbleDataAccess.Default.HaveVersion2Resources)
                return text;

            text = HandleStyles(HandleEncyclopediaCrossReferences(HandleScriptureReferences(text, marbleScrText.Settings.Versification), marbleScrText.Language.Id));
            text = HandleAbbreviations(text);
            text = HandleImageSource(text, item.Collection, item.ImageIds);

            return text;
        }

        /// <summary>
        /// Shows the first entry's title in bold, followed by the first paragraph of its first
        /// section that is not a "reference" section. The loops break after that one paragraph. The
        /// same marker handlers as for articles are then applied, but images are removed rather
        /// than drawn.
        /// </summary>
        private string GetTeaserText(EncyclopediaDisplayItem item)
        {
            StringBuilder entryText = new StringBuilder();
            Thematic_LexiconThemLex_Entry entry = item.Entries.FirstOrDefault();
            entryText.Append("<b>" + entry.Title + "</b>");
            foreach (Thematic_LexiconThemLex_EntrySection section in entry.Sections)
            {
                if (section.Content.StartsWith("reference", StringComparison.OrdinalIgnoreCase))
                    continue; // skip references; not useful (at least not at this stage of development)

                foreach (string paragraph in section.Paragraphs)
                {
                    if (MarbleDataAccess.Default.HaveVersion2Resources)
                    {
                        // Starting past the end of ImageIds makes FormatParagraph skip every image
                        // element in the teaser.
                        int imageIndex = item.ImageIds.Count + 1;
                        entryText.Append(" " + FormatParagraph(paragraph, ref imageIndex, item, entry,
                                             ((ScrText)MarbleForm.CurrentScrText).Settings.Versification,
                                             ((ScrText)MarbleForm.CurrentScrText).Language.Id));
                    }
                    else
                    {
                        entryText.Append("  " + paragraph);
                    }
                    break; // We really just need to show the first paragraph, blasting out photos and cross-references.
                }
                break;
            }

            string text = RemoveImageMarkup(HandleStyles(HandleEncyclopediaCrossReferences(HandleScriptureReferences(entryText.ToString(),
                ((ScrText)MarbleForm.CurrentScrText).Settings.Versification), ((ScrText)MarbleForm.CurrentScrText).Language.Id)));
            return HandleAbbreviations(text);
        }

        private static string HandleImageSource(string text, string collection, List<string> imageIds)
        {
            text = text.Replace("|f*", "");
            text = text.Replace("|f", "");
            text = text.Replace("&copy;", "©");
            var output = new StringBuilder();
            int i = 0;

            int imgStart;
            int imgTagEnd;
            while (true)
            {
                imgStart = text.IndexOf("<img ");
                imgTagEnd = 0;
                if (imgStart < 0)
                {
                    output.Append(text);
                    break;
                }

                // A size is used only if both "width=" and "height=" values are found after the
                // tag start, each ending at a space. For example, "width=200 height=150 " gives a
                // size of 200 by 150.
                int widthIndex = text.IndexOf("width=", imgStart);
                int widthIndexEnd = 0;
                if (widthIndex >= 0)
                    widthIndexEnd = text.IndexOf(" ", widthIndex);

                int heightIndex = text.IndexOf("height=", imgStart);
                int heigthIndexEnd = 0;
                if (heightIndex >= 0)
                    heigthIndexEnd = text.IndexOf(" ", heightIndex);

                Point? size = null;
                if (widthIndex > imgStart && widthIndexEnd > widthIndex && heightIndex > imgStart && heigthIndexEnd > heightIndex)
                {
                    size = new Point(int.Parse(text.Substring(widthIndex + 6, widthIndexEnd - (widthIndex + 6))),
                        int.Parse(text.Substring(heightIndex + 7, heigthIndexEnd - (heightIndex + 7))));
                }

                // When no src attribute is left in the text, the rest is appended unchanged and
                // the loop ends.
                if (text.IndexOf("src=\"") >= 0)
                {
                    output.Append(text.Substring(0, imgStart));
                    text = text.Substring(imgStart);
                    imgStart = 0;
                    // The tag end is found by balancing angle brackets, so markup nested in
                    // attributes does not end the tag early. When no end is found, the loop stops
                    // and the text from the tag onward is not appended.
                    imgTagEnd = FindImgTagEndIndex(text);
                    if (imgTagEnd < 0)
                        break;
                    // Formatting tags inside the tag are removed before the src value is read, and
                    // imgTagEnd is shifted to match.
                    text = RemoveFormattingInImageTag(text, ref imgTagEnd);
                    int imgSrcIndex = text.IndexOf("src=\"");
                    int imgSrcEndIndex = text.IndexOf("\"", imgSrcIndex + 5);
                    if (imgSrcEndIndex >= 0)
                    {
                        string imgName = text.Substring(imgSrcIndex + 5, imgSrcEndIndex - (imgSrcIndex + 5));
                        var imageParts = imgName.Split('/');
                        var path = Path.Combine(collection, imageParts[0]);
                        output.Append(FormatImage(collection, path, imageParts[1], imageIds[i], i, size));
                        text = text.Substring(imgTagEnd + 1);
                    }
                    else
                        text = text.Substring(imgTagEnd);
                }
                else
                {
                    output.Append(text);
                    break;
                }
                i++;
            }
            return output.ToString();
        }

        /// <summary>
        /// Counts '&lt;' and '&gt;' from the start and returns the index of the '&gt;' that
        /// balances the first '&lt;'. For example, in "&lt;img t='&lt;b&gt;x&lt;/b&gt;'&gt;" it
        /// returns the last character. It returns -1 when the brackets never balance.
        /// </summary>
        private static int FindImgTagEndIndex(string text)
        {
            int loc = 0;
            int inCount = 0;
            while (loc < text.Length)
            {
                char ch = text[loc];
                if (ch == '<') inCount++;
                if (ch == '>')
                {
                    inCount--;
                    if (inCount == 0)
                        return loc;
                }
                loc++;
            }
            return -1;
        }

        /// <summary>
        /// Compiled form of the i, u and b tag pattern, used on image tags.
        /// </summary>
        private static readonly Regex tooltipMarkerRegex =
            new Regex(@"\<\/?(i|u|b)>", RegexOptions.Compiled);

        /// <summary>
        /// Removes i, u and b tags from the text up to tagEnd and keeps the rest. It then reduces
        /// tagEnd by the number of characters removed; for example, removing "&lt;b&gt;" and
        /// "&lt;/b&gt;" takes 7 off tagEnd.
        /// </summary>
        private static string RemoveFormattingInImageTag(string text, ref int tagEnd)
        {
            string imgTag = text.Substring(0, tagEnd + 1);
            imgTag = tooltipMarkerRegex.Replace(imgTag, "");
            imgTag += text.Substring(tagEnd + 1);
            tagEnd -= text.Length - imgTag.Length;
            return imgTag;
        }

        /// <summary>
        /// Replaces each span from "|s" to the next "|s*" with links built by FormatBCVRefs. For
        /// example, "see |s040005003|s* here" becomes "see " plus a link plus " here". When no
        /// closing marker follows, the remaining text is appended and scanning stops.
        /// </summary>
        private static string HandleScriptureReferences(string text, ScrVers resourceVersification)
        {
            int refStart = 0;
            int refEnd = 0;
            var output = new StringBuilder();
            while (true)
            {
                refStart = text.IndexOf("|s");
                if (refStart < 0)
                {
                    output.Append(text);
                    break;
                }
                
                output.Append(text.Substring(0, refStart));
                refEnd = text.IndexOf("|s*");
                if (refEnd < 0)
                {
                    output.Append(text);
                    break; // bad formatting
                }
                string content = text.Substring(refStart + 2, refEnd - (refStart + 2));

                output.Append(FormatBCVRefs(content, resourceVersification));
                text = text.Substring(refEnd + 3);
            }
            return output.ToString();
        }

        /// <summary>
        /// Replaces each span from "|a" to the next "|a*" with the link from
        /// CreateAbbreviationLink. As with references, a missing closing marker ends the scan.
        /// </summary>
        private static string HandleAbbreviations(string text)
        {
            int abbrevStart = 0;
            int abbrevEnd = 0;
            var output = new StringBuilder();
            while (true)
            {
                abbrevStart = text.IndexOf("|a");
                if (abbrevStart < 0)
                {
                    output.Append(text);
                    break;
                }

                output.Append(text.Substring(0, abbrevStart));
                abbrevEnd = text.IndexOf("|a*");
                if (abbrevEnd < 0)
                {
                    output.Append(text);
                    break; // bad formatting
                }
                string content = text.Substring(abbrevStart + 2, abbrevEnd - (abbrevStart + 2));

                output.Append(CreateAbbreviationLink(content));
                text = text.Substring(abbrevEnd + 3);
            }
            return output.ToString();
        }

        /// <summary>
        /// Replaces each span from "|l" to "|l*" with an article link. The target is the text
        /// between the first '&lt;' and '&gt;' inside the span, for example "key" in
        /// "|lTitle&lt;key&gt;|l*". The title shown is looked up from the article rather than taken
        /// from the span text.
        /// </summary>
        private static string HandleEncyclopediaCrossReferences(string text, string resourceLanguage)
        {
            int linkStart = 0;
            int linkEnd = 0;
            var output = new StringBuilder();
            while (true)
            {
                linkStart = text.IndexOf("|l");
                if (linkStart < 0)
                {
                    output.Append(text);
                    return output.ToString();
                }

                output.Append(text.Substring(0, linkStart));
                linkEnd = text.IndexOf("|l*");
                // There is a case in the data where an extra <t> mark exists without a following </t> mark... although
                // this seems intentional in the original resource. Given that, we can no longer count on needing to find the closing
                // "|l*" if we can find the closing ">" of the cross reference either within them or immediately following the |l*.
                int targetStart = linkEnd > 0 ? text.IndexOf("<", linkStart, linkEnd - linkStart) : -1;
                int targetEnd = targetStart > 0 ? text.IndexOf(">", targetStart + 1, linkEnd - targetStart) : -1;
                // When the angle-bracketed target cannot be found, the loop is left. A warning
                // then logs up to 100 characters from the link start, and the unprocessed text is
                // appended.
                if (targetEnd <= 0)
                    break; // bad formatting

                string target = text.Substring(targetStart + 1, targetEnd - targetStart - 1);
                output.Append(FormatArticleCrossRef(target, resourceLanguage));
                text = text.Substring(linkEnd + 3);
            }

            Trace.TraceWarning("MARBLE DATA ERROR - Incomplete article cross reference: {0}",
                text.Substring(linkStart, Math.Min(100, text.Length - linkStart)));
            output.Append(text);

            return output.ToString();
        }

        /// <summary>
        /// Removes everything from each "|f" through its "|f*", so teasers show no images. A
        /// missing closing marker ends the scan with the remaining text appended.
        /// </summary>
        private string RemoveImageMarkup(string text)
        {
            int imgStart = 0;
            int imgEnd = 0;
            var output = new StringBuilder();
            while (true)
            {
                imgStart = text.IndexOf("|f");
                if (imgStart < 0)
                {
                    output.Append(text);
                    break;
                }

                output.Append(text.Substring(0, imgStart));
                imgEnd = text.IndexOf("|f*");
                if (imgEnd < 0)
                {
                    output.Append(text);
                    break; // bad formatting
                }

                text = text.Substring(imgEnd + 3);
            }
            return output.ToString();
        }
    }
}
