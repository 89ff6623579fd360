/*
 * Builds the Marble dictionary tab. For each token with lexical links in the current reference
 * scope, it makes one row of lexicon entries, merges duplicate tokens into one row and works out
 * whether the tracked project renders the term. Each row is turned into HTML on demand for the
 * list control. LoadResources fills displayItems only after Clear has emptied it, and
 * RedrawContent recomputes found status before the base class asks GetItemHtml for each row. Row
 * HTML comes from GetAllDefinitionsForBaseForm and FormatSense, which pass lexicon text through
 * ProcessMarkup to turn markup codes into links and note callers. Links to entries or semantic
 * domains open a nested DictionaryTab overlay or a SemanticDomainViewer, and a nested tab hands
 * closing back to its parent.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using NetLoc;
using Paratext.Base;
using Paratext.Base.Themes;
using Paratext.Data;
using Paratext.Data.Languages;
using Paratext.Data.Repository;
using Paratext.Data.Terms;
using Paratext.Data.Themes;
using Paratext.Data.Users;
using Paratext.EditMenu;
using Paratext.Properties;
using Paratext.SourceLanguageTools;
using quavitra;
using PtxUtils;
using PtxUtils.UI;
using SIL.Scripture;

namespace Paratext.Marble
{
    /// <summary>
    /// MarbleTab representing the dictionary display.
    /// </summary>
    public class DictionaryTab : MarbleTabBase
    {
        /// <summary>
        /// Markup codes in lexicon text, rewritten by ProcessMarkup: {A:x} abbreviations,
        /// {L:text&lt;key&gt;} lemma references, {D:x} domain references, bracketed sense letters
        /// such as [a], {N: n} note callers and {S: ...} lists of space-separated reference ids.
        /// The lazy .*? keeps two codes on one line from being swallowed into one match.
        /// </summary>
        private static readonly Regex abbrevRegex = new Regex(@"\{A:(.*?)\}", RegexOptions.Compiled);
        private static readonly Regex lemmaRefRegex = new Regex(@"\{L:(.*?)<(.*?)>\}", RegexOptions.Compiled);
        private static readonly Regex domainRefRegex = new Regex(@"\{D:(.*?)\}", RegexOptions.Compiled);
        private static readonly Regex meaningReferences = new Regex(@"\[[a-z]\]", RegexOptions.Compiled);
        private static readonly Regex notesRegex = new Regex(@"\{N:\s*(\d+)\}", RegexOptions.Compiled);
        private static readonly Regex scriptureRefRegex = new Regex(@"\{S:\s*([\d\s]+)\}", RegexOptions.Compiled);

        /// <summary>
        /// Icons for the found-status column; the statuses given Resources.blank have no distinct
        /// picture, while the checkmark, checkmark-with-X and question-mark images are taken from
        /// the theme that is current when these statics are initialized.
        /// </summary>
        private static readonly Image notInProject = Resources.blank;
        private static readonly Image noTrackedProject = Resources.blank;
        private static readonly Image noVerseText = Resources.blank;
        private static readonly Image missingRendering = Resources.blank;
        private static readonly Image foundRendering = Theme.Current.GetImage("Checkmark", false);
        private static readonly Image foundDeniedRendering = Theme.Current.GetImage("CheckmarkWithX", false);
        private static readonly Image guessedRendering = Theme.Current.GetImage("QuestionMark", false);

        private static readonly Image partiallyFoundRenderings = Resources.blank;

        /// <summary>
        /// Rows of the tab; null means nothing is loaded, and LoadResources only rebuilds the list
        /// while it is null, so Clear must run before a reload takes effect.
        /// </summary>
        internal List<DictionaryDisplayItem> displayItems;
        private readonly string noDataYet = Localizer.Str("DictionaryTab_1", "[NO DATA YET]");
        private readonly string glossesStr = Localizer.Str("DictionaryTab_2", "Glosses");
        private readonly string semanticDomainsStr = Localizer.Str("DictionaryTab_3", "Domain");
        private readonly string commentAndNotesStr = Localizer.Str("DictionaryTab_4", "Comment and Notes");
        private readonly string commentStr = Localizer.Str("DictionaryTab_5", "Comment");
        private readonly string notesStr = Localizer.Str("DictionaryTab_6", "Notes");
        private readonly string definitionTooltipStr = Localizer.Str("DictionaryTab_7", "Definition of source language word");
        private readonly string definitionStr = Localizer.Str("DictionaryTab_8", "Definition");
        /// <summary>
        /// Tab-wide expand state set by ExpandAll and reapplied to each newly built row by
        /// LoadResources.
        /// </summary>
        private bool expanded = false;
        /// <summary>
        /// Overlays shown on top of this top-level tab; CloseOverlay removes the dictionary overlay
        /// if there is one, otherwise the domain viewer's editor.
        /// </summary>
        private DictionaryTab dictionaryOverlay;
        private SemanticDomainViewer domainViewerOverlay;
        private SemanticDomain currentDomain;
        /// <summary>
        /// Set only for overlay tabs; its presence turns on overlay mode and the domain location
        /// header, and makes CloseOverlay delegate to the parent.
        /// </summary>
        private DictionaryTab parentTab;
        /// <summary>
        /// Counter giving each comment-and-notes block a distinct element id for the toggledisplay
        /// script; it is only ever incremented, so ids stay distinct across redraws.
        /// </summary>
        private int nextCommentBlockNbr;
        /// <summary>
        /// Both set by SelectDictionary from the current book: the dictionary project supplies
        /// usage counts, entry codes and semantic domains, and isHebrew picks the transliteration
        /// for overlay rows.
        /// </summary>
        private MarbleScrText dictionaryProject;
        private bool isHebrew;
        private const string renderingSeparator = "&nbsp; &nbsp;";

        /// <summary>
        /// Initializes a new instance of the <see cref="DictionaryTab"/> class.
        /// </summary>
        /// <param name="owningForm"></param>
        /// <param name="parentTab"></param>
        public DictionaryTab(MarbleForm owningForm, DictionaryTab parentTab = null) : base(owningForm)
        {
            this.parentTab = parentTab;
            // Major biblical terms list kept for the fallback in GetAllDefinitionsForBaseForm when
            // the project's terms list has no term for a row.
            majorBiblicalTerms = BiblicalTerms.GetBiblicalTerms(new BiblicalTermsInfo(BiblicalTermsListType.Major));
            listControl.HandleContextMenu += populateContextMenu;
        }

        protected override bool IsExpanded => expanded;

        /// <summary>
        /// Zero while nothing is loaded.
        /// </summary>
        public override int ItemCount => displayItems?.Count ?? 0;

        protected override string ResourceName => Localizer.Str("DictionaryTab_9", "Dictionary");

        protected override string HeaderHtmlEnding => "<span id='definitionSpan' class='definitionHdr' title='" + definitionTooltipStr + "'>" + definitionStr + "</span>";

        protected override string HeadingHtmlPrefix
        {
            get
            {
                // Only overlays show the domain location header; currentDomain is null when the
                // overlay was opened for an entry rather than a domain, and it is passed on as it
                // is.
                if (parentTab == null)
                    return "";
                var sb = new StringBuilder();
                SemanticDomainViewer.AddLocationHeader(sb, currentDomain, MarbleForm.CurrentScrText.Settings.LanguageID.Id, true);
                return sb.ToString();
            }
        }

        protected override bool InOverlayMode => parentTab != null;
        protected override string TabId => "Dictionary";
        protected override string TabContextLabel => "Dict";

        public override void FilterChanged(FilterChangedEventArgs e)
        {
            // Both events go through LoadResources, which does nothing unless displayItems has
            // been cleared first.
            LoadResources();
        }

        public override void ReferenceChanged()
        {
            LoadResources();
        }

        public override void Clear()
        {
            displayItems = null;
            listControl.ItemCount = 0;
            // Clearing the rows also closes any open overlay, so no overlay is left over the
            // emptied list.
            if (dictionaryOverlay != null || domainViewerOverlay != null)
                CloseOverlay();
        }

        internal override void CloseOverlay()
        {
            // In an overlay, closing is handed to the parent, which removes this tab or the domain
            // viewer from its own controls.
            if (parentTab != null)
            {
                parentTab.CloseOverlay();
                return;
            }
            if (dictionaryOverlay != null)
            {
                Controls.Remove(dictionaryOverlay);
                dictionaryOverlay = null;
            }
            else if (domainViewerOverlay != null)
            {
                Controls.Remove(domainViewerOverlay.HtmlEditor);
                domainViewerOverlay = null;
            }
        }

        public override void RedrawContent(bool dataChanged, bool redrawHeader)
        {
            // When data changed, every row's found status is rebuilt from its occurrences before
            // the base class redraws.
            if (dataChanged && displayItems != null)
            {
                foreach (var item in displayItems)
                    SetFoundStatus(item);
            }
            base.RedrawContent(dataChanged, redrawHeader);
        }

        /// <summary>
        /// Dictionary entries show no images, so none are in scope.
        /// </summary>
        public override List<List<string>> GetImageIdsInScope(int parentDisplayIndex, string currImageId,
            MediaViewer viewer)
        {
            return new List<List<string>>();
        }

        /// <summary>
        /// Dictionary rows have no image links; there is no viewer to launch.
        /// </summary>
        protected override void LaunchImageViewer(string imageId)
        {
        }

        internal override void LaunchArticleViewer(string entryRef)
        {
            // entryRef forms are tried in order: 'project:id' looks up an entry in a research
            // project; 'code:entrycode' looks up an entry by code in the current dictionary;
            // anything else, including 'id:dictionary', treats parts[0] as a semantic domain id.
            // For example 'X:entrycode' loads the entry with code X. A lookup that finds nothing
            // returns without opening anything.
            var parts = entryRef.Split(':');
            Lexicon_Entry entry = null;
            string entryCode = null;
            SemanticDomain domain = null;
            var overlayRequired = false;
            if (parts.Length >= 2 && parts[1] != "dictionary" && parts[1] != "entrycode")
            {
                var researchProject = MarbleDataAccess.Default.GetResearchProject(parts[0]);
                entry = researchProject?.GetEntry(parts[1]);
                if (entry == null)
                    return;
            }
            else if (parts.Length >= 2 && parts[1] == "entrycode")
            {
                entryCode = parts[0];
                entry = dictionaryProject.GetEntryByCode(entryCode);
                if (entry == null)
                    return;
            }
            else
            {
                // A second part on a domain reference asks for the domain's entries in a
                // dictionary overlay rather than the domain viewer.
                overlayRequired = parts.Length > 1;
                domain = dictionaryProject.GetSemanticDomains()?.GetDomain(parts[0]);
                if (domain == null)
                    return;
            }

            // An overlay refills itself for entries and domain-entry lists, so following links
            // keeps one overlay layer. A bare domain goes back to the top-level tab, which closes
            // the overlay and opens the domain viewer instead.
            if (parentTab != null)
            {
                if (entry != null || overlayRequired)
                {
                    // will display new dictionary overlay on top of existing overlay
                    LoadDictionaryOverlay(domain, entry, entryCode);
                }
                else
                {
                    parentTab.CloseOverlay();   // will display semantic domain viewer overlay
                    parentTab.LaunchArticleViewer(entryRef);
                }
            }
            else if (entry != null || overlayRequired)
            {
                // At top level a child DictionaryTab with this tab as parent is added, brought to
                // front and then filled.
                dictionaryOverlay = new DictionaryTab(MarbleForm, this);
                Controls.Add(dictionaryOverlay);
                dictionaryOverlay.BringToFront();
                dictionaryOverlay.LoadDictionaryOverlay(domain, entry, entryCode);
            }
            else if (domain != null)
            {
                // The viewer gets this tab and the dictionary's domain list; CloseOverlay later
                // removes the viewer's HtmlEditor from this tab's controls.
                domainViewerOverlay = new SemanticDomainViewer(this, dictionaryProject.GetSemanticDomains());
                domainViewerOverlay.ShowDomain(domain);
            }
        }

        protected override void ExpandCollapseRow(int rowid)
        {
            // Toggling a single row leaves the tab-wide expanded flag untouched; only a redraw of
            // the list follows.
            displayItems[rowid].Expanded = !displayItems[rowid].Expanded;
            listControl.RedrawItems();
        }

        protected override void ExpandAll(bool expand)
        {
            // Stores the flag so that LoadResources reapplies it to rows built later.
            expanded = expand;
            foreach (var item in displayItems)
                item.Expanded = expand;
        }

        protected override string GetItemHtml(int index)
        {
            // Square brackets are stripped from Greek source text and from translations in
            // Greek-language projects, where they wrap an English gloss.
            string[] delimiters = { "[", "]" };
            // Out-of-range rows produce no HTML. This includes the single placeholder row that
            // LoadResources reports when there are no items.
            if (index < 0 || index >= displayItems.Count)
                return null;

            var item = displayItems[index];
            var itemExpanded = displayItems[index].Expanded;
            // Decides whether non-matching senses of an expanded row are left out, with a Show
            // link, or shown with the class 'other' and a Hide link.
            var hide = MarbleForm.hideIrrelevantMeanings;
            // Filled by GetAllDefinitionsForBaseForm for the current sub-item; in a collapsed row
            // every relevant sense after the first shows only as a +N badge.
            int relevantCount = 0;

            var generatedHtml = new StringBuilder();
            var rowClassName = itemExpanded ? "expandedRow" : "collapsedRow";
            generatedHtml.Append("<td class='" + rowClassName + "'>");
            bool first = true;
            // A row has one sub-item per distinct lemma and base form among its lexical links. The
            // first sub-item carries the expand button, found status and translations, and later
            // ones get empty placeholder spans so their columns line up.
            foreach (var subItem in item.SubItems)
            {
                StringBuilder definition;
                var entry = subItem.Entry;
                // Reading Entry loads it for link-based sub-items and sets HomographCount, which
                // the lemma subscripts below depend on. A missing entry or a base form index past
                // the entry's base forms shows a data error instead.
                if (entry?.BaseForms != null && entry.BaseForms.Count > subItem.BaseFormIndex)
                {
                    definition = GetAllDefinitionsForBaseForm(item, subItem, entry, itemExpanded, hide, out relevantCount);
                    // The all-books occurrence link for the whole base form is added only when it
                    // has more than one meaning; with one meaning the per-sense link from
                    // FormatSense already covers it.
                    if (itemExpanded)
                    {
                        if (entry.BaseForms[subItem.BaseFormIndex].LEXMeanings.Count > 1)
                            definition.Append(GetUsageOccurrenceHtml(entry, subItem, -1, "<span class='usagecount'>" + Localizer.Str("DictionaryTab_10", "Occurrences in all books ")));
                    }
                }
                else
                {
                    definition = new StringBuilder("<b>DATA ERROR:</b> no valid entry in database for ").Append(subItem.LexicalLink.DbKey).Append(".");
                }

                // Feedback markup is appended before the definition is wrapped, so it ends up
                // inside the definition span.
                AppendUserFeedbackHtml(definition, itemExpanded, subItem.Translit);
                string expandButton;
                if (itemExpanded)
                {
                    expandButton = $"<span class='expandButtonExpanded' onclick=\"collapse('{index}')\" title='{Localizer.Str("DictionaryTab_11", "Collapse Item")}'>&nbsp;</span>";
                    definition.Insert(0, "<span class='definition expanded'>").Replace("\\ufffc", "<br>").Append("</span>");
                }
                else
                {
                    var relevantCountHtml = "";
                    // Example: three relevant senses give relevantCount 3, shown as +2 beside the
                    // single definition displayed.
                    if (relevantCount > 1)
                        relevantCountHtml = $"<span class='outerRC'><span class='relevantCount'>+{relevantCount - 1}</span></span>";
                    expandButton = $"<span class='expandButtonCollapsed' onclick=\"expand('{index}')\" title='{Localizer.Str("DictionaryTab_12", "Expand Item")}'>&nbsp;</span>";
                    definition.Insert(0, "<span class='definition collapsed'>").Replace("\\ufffc", " ").Append("</span>").Append(relevantCountHtml);
                }
                // Old Testament books take the Hebrew style and all others Greek; the same test
                // decides whether brackets are stripped from the source text below.
                var langClass = Canon.IsBookOT(MarbleForm.Reference.BookNum) ? "hebrew" : "greek";
                var dataDivClass = "dataDiv";
                // Only the last row, and only while collapsed, gets the lastItem class.
                if (!itemExpanded && index == displayItems.Count - 1)
                    dataDivClass += " lastItem";
                if (!first)
                    expandButton = "<span class='expandButton'>&nbsp;</span>";
                generatedHtml.Append("<div class='" + dataDivClass + "'>" + expandButton);

                if (!InOverlayMode && MarbleForm.IsFoundStatusShown)
                {
                    if (!first)
                        generatedHtml.Append("<span class='foundOuter'><span class='foundStatus'>&nbsp;</span></span>");
                    else
                    {
                        // A null image means a status with no icon mapping, such as NotDefined; it
                        // is shown with the missingRendering image and an 'unknown status'
                        // tooltip.
                        var foundStatusImg = item.GetFoundStatusImage();
                        if (foundStatusImg == null)
                        {
                            generatedHtml.Append("<span class='foundOuter'><span class='foundStatus'><img src=\"data:image/png;base64," + ImageUtils.ConvertImageToPngBase64String(missingRendering) + "\" title=\"" + Localizer.Str("DictionaryTab_13", "unknown status") + "\" alt=\"" + Localizer.Str("DictionaryTab_14", "unknown status") + "\"/></span></span>");
                        }
                        else
                        {
                            // Missing, guessed and no-rendering statuses add the missingRendering
                            // class, and a partly rendered term adds partiallyFound. The icon
                            // links to the same translit filter as the translations column.
                            var cssClass = (item.FoundStatus == TermRenderingStatusCode.RenderingMissingInVerse || item.FoundStatus == TermRenderingStatusCode.GuessedRendingFound || item.FoundStatus == TermRenderingStatusCode.NoRenderingsEntered) ? " missingRendering" : "";
                            var renderingFindClass = item.FoundStatus == TermRenderingStatusCode.SomeRenderingsFound ? " partiallyFound" : "";
                            generatedHtml.Append("<span class='foundOuter'><a class='foundStatus" + cssClass + renderingFindClass + "' href='" + GetTransFilter(item, subItem) + "'><img src=\"data:image/png;base64," + ImageUtils.ConvertImageToPngBase64String(foundStatusImg) + "\" title=\"" + GetFoundStatusTooltip(item) + "\" alt=\"" + GetFoundStatusTooltip(item) + "\"></a></span>");
                        }
                    }
                }

                if (!InOverlayMode && MarbleForm.AreTranslationsShown)
                {
                    var translation = string.Join(", ", item.Translations);
                    if (!first)   // only show translations for first sub-item
                    {
                        translation = "&nbsp;";
                    }
                    else
                    {
                        // remove the source language word from the displayed translation in Greek projects (it is a BHT/BHS composite translation gloss)
                        if (MarbleForm.CurrentScrText.Language.Id.Equals("grc"))
                        {
                            translation = StringUtils.ReplaceAll(translation, delimiters, "");
                        }

                        translation = "<a href='" + GetTransFilter(item, subItem) + "'>" + translation + "</a>";
                    }
                    
                    generatedHtml.Append("<span class='translations'>" + translation + "</span>");
                }

                generatedHtml.Append("<span class='original'>");
                // The token's own source text wins; rows built from a selected sense have no token
                // and show the sub-item's lemma.
                var source = item.Token?.SourceText ?? subItem.Lemma;

                // remove the source language English gloss from the source text in Greek projects
                if (langClass.Equals("greek"))
                {
                    source = StringUtils.ReplaceAll(source, delimiters, "");
                }

                if (MarbleForm.IsOriginalScriptShown)
                {
                    generatedHtml.Append("<span class='lemma " + langClass + "'>" + source + "</span>");
                    // Homographs are told apart by a 1-based subscript; for example, base form
                    // index 1 of an entry with two base forms shows 2.
                    if (subItem.HomographCount > 1)
                        generatedHtml.Append(" <sub class='lemmsub'>" + (subItem.BaseFormIndex + 1) + "</sub>");
                }
                else
                {
                    generatedHtml.Append("<span class='lemma " + langClass + "'>&nbsp;</span>");
                }

                if (MarbleForm.IsTransliterationShown)
                {
                    // The transliteration column transliterates the displayed source text, after
                    // any bracket stripping for Greek.
                    generatedHtml.Append("<span class='translit'>" + GetOriginalTransliterationDisplay(MarbleForm.TransliterateWord(source)) + "</span>");
                    if (subItem.HomographCount > 1)
                        generatedHtml.Append(" <sub class='transub'>" + (subItem.BaseFormIndex + 1) + "</sub>");
                }
                generatedHtml.Append("</span>");
                generatedHtml.Append($"{definition}</div>");
                first = false;
            }

            generatedHtml.Append("</td>");
            // Theme tokens are replaced last, once all pieces of the row, lexicon text included,
            // are joined.
            return Theme.Current.ReplaceTokens(generatedHtml.ToString(), true);
        }

        /// <summary>
        /// Rows stay in the order they were added: token order for the scope, or lexicon order in
        /// overlays.
        /// </summary>
        protected override void SortItems()
        {
        }

        protected override string GetOuterHtml(IHTMLElement sourceElement)
        {
            // Returns the HTML to copy for a clicked element. Links other than translit and lemma
            // filter links return null. Otherwise the walk up to the enclosing TD keeps the
            // outermost element with class 'sense' that it passes.
            if (sourceElement == null)
                return null;
            if (sourceElement.tagName == "A")
            {
                var outerHtml = sourceElement.outerHTML;
                if (!outerHtml.Contains("translitfilter") && !outerHtml.Contains("lemmafilter"))
                    return null;
            }
            IHTMLElement tdElement = sourceElement;
            IHTMLElement senseElement = null;
            for (; tdElement != null && tdElement.tagName != "TD"; tdElement = tdElement.parentElement)
            {
                if (tdElement.className == "sense")
                    senseElement = tdElement;
            }

            if (tdElement == null)
                return null;

            // Copy the full HTML for a collapsed match or an expanded match with only one sense,
            // otherwise copy just the line that generated the match (in HTML terms, all of the runs before
            // the next row)
            if (tdElement.className == "collapsedRow" || senseElement == null)
                return tdElement.outerHTML;
            // In an expanded row with several senses, a sense is copied on its own only when it
            // holds a collocation; any other sense copies the whole cell.
            if (!senseElement.innerHTML.Contains("collocation"))
                return tdElement.outerHTML;
            return senseElement.outerHTML;  // If they've clicked on a collocation, just grab it.
        }

        /// ------------------------------------------------------------------------------------
        /// <summary>
        /// Gets the filter link used to find the occurrences of an item's source word.
        /// </summary>
        /// <returns>the filter link</returns>
        /// ------------------------------------------------------------------------------------
        private string GetTransFilter(DictionaryDisplayItem item, DictionaryDisplaySubItem subItem)
        {
            var multiple = item.MultipleTokens ? "|multiple" : "";    // see comment in IMarbleTab.Find
            // Format is translitfilter:lemma|source|tokenId, with |multiple appended for merged
            // rows; the lemma falls back to the source text when there is no sub-item.
            return "translitfilter:" + (subItem?.Lemma ?? item.SourceText) + "|" + item.SourceText + "|" + item.TokenId + multiple;
        }

        /// ------------------------------------------------------------------------------------
        /// <summary>
        /// Loads a dictionary entry into its own tab.
        /// </summary>
        /// <param name="entry"></param>
        /// ------------------------------------------------------------------------------------
        private void LoadDictionaryOverlay(SemanticDomain domain, Lexicon_Entry entry, string entryCode)
        {
            // Fills an overlay from either a domain or an entry. The domain is kept for
            // HeadingHtmlPrefix, and SelectDictionary runs first so isHebrew and the dictionary
            // match the current book.
            currentDomain = domain;
            displayItems = new List<DictionaryDisplayItem>();
            DictionaryDisplayItem item = null;
            SelectDictionary();
            if (domain != null)
            {
                var domainEntries = MarbleDataAccess.Default.FindDomainEntries(MarbleForm.Reference.BookNum, domain);
                foreach (var sense in domainEntries)
                {
                    // Consecutive domain senses with the same lemma and homograph are merged into
                    // one row by adding the sense index. The same lemma appearing again after a
                    // different one starts a new row, so merging depends on the order
                    // FindDomainEntries returns.
                    if (item != null && item.SubItems[0].Lemma == sense.Lemma && item.SubItems[0].BaseFormIndex == sense.HomographIndex)
                    {
                        item.SubItems[0].Senses.Add(sense.SenseIndex);
                    }
                    else
                    {
                        item = new DictionaryDisplayItem(sense, isHebrew);
                        displayItems.Add(item);
                    }
                }
            }
            else if (entry.BaseForms != null)
            {
                // With an entry code, only the meaning object returned for that code gets a row,
                // compared by reference. Without a code, each base form gets one row started by
                // its first meaning, and later meanings are added as senses. Example: base forms
                // with 3 and 1 meanings give two rows, the first with senses 0, 1 and 2.
                var meaning = entryCode != null ? entry.GetMeaningForCode(entryCode) : null;
                for (var bf = 0; bf < entry.BaseForms.Count; bf++)
                {
                    for (var lm=0; lm < entry.BaseForms[bf].LEXMeanings.Count; lm++)
                    {
                        if (meaning != null)
                        {
                            if (ReferenceEquals(meaning, entry.BaseForms[bf].LEXMeanings[lm]))
                                displayItems.Add(new DictionaryDisplayItem(new SelectedSense(entry, bf, lm), isHebrew));
                        }
                        else if (lm == 0)
                        {
                            item = new DictionaryDisplayItem(new SelectedSense(entry, bf, lm), isHebrew);
                            displayItems.Add(item);
                        }
                        else
                        {
                            item.SubItems[0].Senses.Add(lm);
                        }
                    }
                }
            }

            listControl.HeaderHtml = HeaderHtml;

            // A lone row opens expanded.
            if (displayItems.Count == 1)
                displayItems[0].Expanded = true;

            listControl.Css = GetCSS();
            listControl.HeaderHtml = HeaderHtml;
            listControl.ItemCount = displayItems.Count;
        }

        /// ------------------------------------------------------------------------------------
        /// <summary>
        /// Formats a sense's corresponding definition as HTML.
        /// </summary>
        /// <param name="entry"></param>
        /// <param name="subItem"></param>
        /// <param name="meaningIndex"></param>
        /// <param name="itemExpanded"></param>
        /// <param name="glossSubstitute">Gloss to show if the current sense has no glosses.</param>
        /// ------------------------------------------------------------------------------------
        private string FormatSense(Lexicon_Entry entry, DictionaryDisplaySubItem subItem, int meaningIndex, bool itemExpanded,
            string glossSubstitute)
        {
            // Builds one sense's HTML. BestSense picks the sense for the project language, and
            // when there is none the method returns null. In an expanded row the collocation,
            // usage count, glosses, domains and comments or notes surround the short definition;
            // collapsed rows get just the definition.
            var baseForm = entry.BaseForms[subItem.BaseFormIndex];
            var meaning = baseForm.LEXMeanings[meaningIndex];
            var languageId = MarbleForm.CurrentScrText.Settings.LanguageID.Id;
            var sense = meaning.BestSense(languageId);
            if (sense == null)
                return null;

            var generatedHtml = new StringBuilder();
            // Notes are gathered once and passed to every ProcessMarkup call, so {N:n} callers in
            // definition, glosses, comments and notes share one numbering.
            var referencedNotes = GetBestReferencedNotes(entry, meaning, sense);

            if (itemExpanded)
            {
                var collocation = GetCollocation(baseForm, meaningIndex);
                if (collocation != null)
                {
                    generatedHtml.Append("<span class='collocation'>");
                    if (MarbleForm.IsOriginalScriptShown)
                        generatedHtml.Append(GetOriginalScriptDisplay(collocation)).Append(" ");
                    if (MarbleForm.IsTransliterationShown)
                        generatedHtml.Append(GetOriginalTransliterationDisplay(MarbleForm.TransliterateWord(collocation)));
                    generatedHtml.Append("</span>; ");
                }
            }

            // The short definition falls back to the first gloss and then to an empty string,
            // which ProcessMarkup turns into empty output.
            var shortDefinition = !string.IsNullOrEmpty(sense.DefinitionShort) ? sense.DefinitionShort : sense.Glosses.FirstOrDefault() ?? "";
            generatedHtml.Append(ProcessMarkup(shortDefinition, baseForm.LEXMeanings.Count, true, referencedNotes));

            if (itemExpanded)
            {
                generatedHtml.Append(GetUsageOccurrenceHtml(entry, subItem, meaningIndex));
                generatedHtml.Append("</span>");
            }
            // When the best sense has no glosses, an expanded row shows glossSubstitute, which the
            // caller fills with the token's phrase text or value.
            var glosses = FormatGlosses(sense, baseForm.LEXMeanings.Count, referencedNotes);
            if (glosses != null && itemExpanded)
            {
                generatedHtml.Append("<span class='glossing'><span class='glosslabel'>" + glossesStr + ":&nbsp;</span><span class='glosses'>" + glosses + "</span></span>");
            }
            else if (itemExpanded)
            {
                generatedHtml.Append("<span class='glossing'><span class='glosslabel'>" + glossesStr + ":&nbsp;</span><span class='glosses'>" + glossSubstitute + "</span></span>");
            }
            var domains = dictionaryProject.GetSemanticDomains();
            // For the dictionary project named SDBG, subdomains are used when the meaning has any.
            // Otherwise, and for other projects, the meaning's main domains are listed, each found
            // domain as a displaydomain link.
            var subdomains = dictionaryProject.Name == "SDBG" && meaning.LEXSubDomains.Count > 0 ?
                                 meaning.LEXSubDomains : meaning.LEXDomains;
            if (itemExpanded && domains != null && subdomains.Count > 0)
            {
                foreach (var domainId in subdomains)
                {
                    var domain = domains.GetDomain(domainId);
                    if (domain != null)
                    {
                        generatedHtml.Append("<span class='domain'><span class='domainlabel'>" + semanticDomainsStr + ":&nbsp;</span>");
                        generatedHtml.Append("<span class='domainname'><a href='displaydomain:" + domain.DomainId + "'>" +
                            GetDomainName(meaning, domain, languageId) + "</a></span> ");
                        generatedHtml.Append("</span>");
                    }
                }
            }
            if (itemExpanded)
            {
                var hasComments = !string.IsNullOrEmpty(sense.Comments);
                var hasNotes = referencedNotes.Count > 0;
                if (hasComments || hasNotes)
                {
                    // Comment and note material sits in a block that starts collapsed and has its
                    // own id, which the expand button passes to toggledisplay. The label reads
                    // Comment and Notes, Notes or Comment according to what is present.
                    var blockNbr = nextCommentBlockNbr++;
                    generatedHtml.AppendFormat("<span id='block{0}' class='extraMatBlock collapsed'>", blockNbr);
                    generatedHtml.Append("<span class='commentNotes'>");
                    if (hasComments && hasNotes)
                        generatedHtml.AppendFormat("<span class='extraMatLabel'>{0}:&nbsp;</span>", commentAndNotesStr);
                    else if (hasNotes)
                        generatedHtml.AppendFormat("<span class='extraMatLabel'>{0}:&nbsp;</span>", notesStr);
                    else
                        generatedHtml.AppendFormat("<span class='extraMatLabel'>{0}:&nbsp;</span>", commentStr);
                    if (hasComments)
                    {
                        generatedHtml.AppendFormat("<span class='comments'>{0}</span>", ProcessComments(sense.Comments, baseForm.LEXMeanings.Count, referencedNotes));
                        if (hasNotes)
                            generatedHtml.Append("<span class='noteStart'>" + notesStr + ":</span>");
                    }
                    // Numbered notes print their display number; lemma notes, which have no
                    // number, follow in verse order with a goto link to their verse.
                    foreach (var nt in referencedNotes.Where(n => !n.IsLemmaNote))
                    {
                        generatedHtml.Append($"<span class='noteBody'><span class='noteCaller'>{nt.DisplayCallerId}</span><span class='noteContent'>{ProcessMarkup(nt.Note.Content, baseForm.LEXMeanings.Count, true, referencedNotes)}</span></span>");
                    }
                    foreach (var nt in referencedNotes.Where(n => n.IsLemmaNote).OrderBy(n => n.FoundVerse))
                    {
                        generatedHtml.Append($"<span class='noteBody'><a class='verseref' href='goto:{nt.FoundVerse}'>{nt.FoundVerse}</a> <span class='noteContent'>{ProcessMarkup(nt.Note.Content, baseForm.LEXMeanings.Count, true, referencedNotes)}</span></span>");
                    }
                    generatedHtml.Append("</span>");
                    generatedHtml.AppendFormat(@"<span class=extraMatExpandButton onclick='toggledisplay(""block{0}"")'>&nbsp;</span>", blockNbr);
                    generatedHtml.Append("</span>");
                }
            }
            return generatedHtml.ToString();
        }

        private string GetDomainName(Lexicon_LexicalMeaning meaning, SemanticDomain domain, string languageId)
        {
            // Appends the meaning's entry code in parentheses after the localized domain name,
            // trimmed by RemoveNonDigitsAtEnd.
            var domainName = domain.GetDisplayName(languageId);
            if (string.IsNullOrEmpty(meaning.LEXEntryCode))
                return domainName;
            return domainName + " (" + MarbleScrText.RemoveNonDigitsAtEnd(meaning.LEXEntryCode) + ")";
        }

        private string GetUsageOccurrenceHtml(Lexicon_Entry entry, DictionaryDisplaySubItem subItem,
            int meaningIndex, string leadingText = "")
        {
            var generatedHtml = new StringBuilder();

            // A meaningIndex of -1 counts the whole base form rather than one sense. With no
            // occurrences in the books available to the verse control, no link is produced.
            int count = FindReplaceForm.GetSourceWordOccurrenceCount(dictionaryProject, entry, subItem.BaseFormIndex, meaningIndex, MarbleForm.Reference.BookNum, MarbleForm.ScriptureText.BooksPresentForVerseControl);
            if (count <= 0)
                return "";

            string translittedLemma = MarbleForm.TransliterateWord(subItem.Lemma);
            string search;
            // The tooltip numbers senses from 1, so meaningIndex 0 reads as sense 1.
            if (meaningIndex >= 0)
            {
                var searchText = Localizer.Str("DictionaryTab_15", "Find sense {0} of {1} ({2}) in all books ({3} occurrences)");
                search = string.Format(searchText, meaningIndex + 1, translittedLemma, subItem.Lemma, count);
            }
            else
            {
                var searchText = Localizer.Str("DictionaryTab_16", "Find {0} ({1}) in all books ({2} occurrences)");
                search = string.Format(searchText, translittedLemma, subItem.Lemma, count);
            }

            // A colon within the last three characters of leadingText picks the findUsage class;
            // otherwise findUsageSmall is used.
            string findUsageClass = StringUtils.Contains(StringUtils.Right(leadingText, 3), ':') ? "findUsage" : "findUsageSmall";
            string countLink = $"({count})";
            // The findusage link carries the lemma, the base form index and the meaning index,
            // separated by bars.
            generatedHtml.Append($"{leadingText}<a class={findUsageClass} href='findusage:{subItem.Lemma}|{subItem.BaseFormIndex}|{meaningIndex}'");
            generatedHtml.Append($"title='{search}'> {countLink}</a>");
            return generatedHtml.ToString();
        }

        private void SetFoundStatus(DictionaryDisplayItem item)
        {
            // Resets the status and evaluates each verse the row occurs in, folding the per-verse
            // codes together with CombineTermStatusCodes. Only the first sub-item's lexical link
            // and the first target link are checked. Rows built from a selected sense have no
            // occurrences, so they keep NotDefined.
            item.FoundStatus = TermRenderingStatusCode.NotDefined;
            item.IsGuess = false;
            item.FoundRenderings.Clear();
            item.MissingInVerses.Clear();
            foreach (var verse in item.OccursInReferences)
            {
                var link = item.SubItems[0].LexicalLink;
                var termStatus = new TermRenderingStatus(MarbleForm.TrackedProject, MarbleForm.TermsList,
                    MarbleForm.TermRenderings, MarbleForm.Analyzer, link, verse, item.TargetLinks[0], true);

                // Term ends up as the last verse's term; UpdateDisplayedItem compares it by
                // reference to detect duplicates.
                item.Term = termStatus.Term;
                item.IsGuess |= termStatus.IsGuess;
                item.CombineTermStatusCodes(termStatus.Code, verse, termStatus.FoundRendering);
            }
        }

        /// <summary>
        /// Gets the found status tooltip text.
        /// </summary>
        /// <param name="item">The DictionaryDisplayItem.</param>
        /// <returns>string</returns>
        private string GetFoundStatusTooltip(DictionaryDisplayItem item)
        {
            switch (item.FoundStatus)
            {
                case TermRenderingStatusCode.NoTrackedProject:
                    return Localizer.Str("DictionaryTab_17", "Tracked project is not set");
                case TermRenderingStatusCode.NotTermInProject:
                    return Localizer.Str("DictionaryTab_18", "Term is not in project");
                case TermRenderingStatusCode.NoVerseText:
                    return Localizer.Str("DictionaryTab_19", "Verse has no text");
                case TermRenderingStatusCode.RenderingMissingInVerse:
                    return Localizer.Str("DictionaryTab_20", "Rendering Missing");
                case TermRenderingStatusCode.GuessedRendingFound:
                    return Localizer.Str("DictionaryTab_21", "Guessed rendering found");
                case TermRenderingStatusCode.RenderingFound:
                    return Localizer.Str("DictionaryTab_22", "Rendering found");
                case TermRenderingStatusCode.RenderingDeniedInVerse:
                    return Localizer.Str("DictionaryTab_23", "Rendering missing but user denied that a rendering was needed");
                case TermRenderingStatusCode.SomeRenderingsFound:
                    // Puts the verse numbers of the missing verses, such as '3, 7', into the
                    // message.
                    var missingVerses = string.Join(", ", item.MissingInVerses.Select(v => v.Verse));
                    var renderingsMissingMsg = GetRenderingsMissingMsg();
                    return string.Format(renderingsMissingMsg, missingVerses); // there are more than one rendering and one or more are found and one or more are still missing
                case TermRenderingStatusCode.NoRenderingsEntered:
                    return Localizer.Str("DictionaryTab_24", "No renderings entered");
                default: // TermRenderingStatusCode.NotDefined
                    return Localizer.Str("DictionaryTab_25", "Unknown status");
            }
        }

        /// <summary>
        /// Shared with GetAllDefinitionsForBaseForm, which fills the placeholder with verse links
        /// instead of plain numbers.
        /// </summary>
        internal static string GetRenderingsMissingMsg()
        {
            return Localizer.Str("DictionaryTab_26", "Rendering missing in verse(s): {0}");
        }

        /// ------------------------------------------------------------------------------------
        /// <summary>
        /// Loads the matching translations into a collection.
        /// </summary>
        /// ------------------------------------------------------------------------------------
        private void LoadResources()
        {
            var marbleForm = MarbleForm;
            // Does nothing while the form is loading, when no chapter is loaded, or when rows
            // already exist.
            if (marbleForm.IsLoading || displayItems != null || marbleForm.currentChapter == null)
                return;

            // The dictionary is chosen before any rows are built, so usage counts and domains use
            // the current book's dictionary.
            SelectDictionary();
            displayItems = new List<DictionaryDisplayItem>();

            foreach (var token in marbleForm.currentChapter.GetLinksInScope(MarbleForm.Reference, MarbleForm.SelectedScope,
                MarbleLinkType.Lexical, marbleForm.FilteredLemma, marbleForm.FilteredSenses, marbleForm.FilterClickedFrom))
            {
                // Tokens without lexical links, or whose links all fail the form's filter, are
                // skipped.
                if (string.IsNullOrEmpty(token.LexicalLinks) || !MarbleLexicalLink.ParseLexicalLinks(token.LexicalLinks).Any(l =>
                    l.MatchesFilter(marbleForm)))
                {
                    continue;
                }

                var item = new DictionaryDisplayItem(token);

                // Found status is set before the duplicate check because that check compares the
                // Term it assigns.
                SetFoundStatus(item);
                token.AddToTranslations(item.Translations);
                // A duplicate of an existing row is merged into that row instead of being added.
                if (!UpdateDisplayedItem(item))
                    displayItems.Add(item);
            }
            // Reapplies the tab-wide expand flag to the new rows.
            ExpandAll(expanded);
            // When there is exactly one row, or the form is filtered to a token, every row is
            // expanded and the reference moves to the first row's first occurrence.
            if (displayItems.Count > 0 && (displayItems.Count == 1 || MarbleForm.FilteredToken != null))
            {
                foreach (var item in displayItems)
                    item.Expanded = true;

                MarbleForm.Reference = displayItems[0].OccursInReferences[0];
                // If setting the reference left displayItems null, the rest of the load is
                // skipped.
                if (displayItems == null)
                    return;
            }
            SortItems();

            listControl.HeaderHtml = HeaderHtml;
            // At least one row is reported so the list has a row even when empty; GetItemHtml
            // returns null for that row.
            listControl.ItemCount = Math.Max(displayItems?.Count ?? 0, 1);

            // The filter background reflects the real count, zero included.
            marbleForm.SetFilterBackground(displayItems?.Count ?? 0);
        }

        /// ------------------------------------------------------------------------------------
        /// <summary>
        /// Processes and record details about this item. Note that an item is the lexicon
        /// entry for a given language source word since the last lemma. This method returns
        /// true if the item was a duplicate and should not be added to the collection.
        /// </summary>
        /// ------------------------------------------------------------------------------------
        private bool UpdateDisplayedItem(DictionaryDisplayItem newItem)
        {
            // A match needs the same Term object, the same source text and the same lexical links
            // string. The first match absorbs the new item and later rows are not checked.
            foreach (var item in displayItems)
            {
                // If we find a duplicate, then point this annotation's ref to the firstInstance
                // and say this is a duplicate.
                if (ReferenceEquals(item.Term, newItem.Term) && item.SourceText == newItem.SourceText &&
                    item.LexicalLinks == newItem.LexicalLinks)
                {
                    item.CombineWith(newItem);
                    return true;
                }
            }

            return false;
        }

        private StringBuilder GetAllDefinitionsForBaseForm(DictionaryDisplayItem item, DictionaryDisplaySubItem subItem, Lexicon_Entry entry, bool itemExpanded, bool hide, out int relevantCount)
        {
            // Builds a sub-item's definition by walking every meaning of its base form; a meaning
            // is relevant when its index is in subItem.Senses. Collapsed rows show only the first
            // relevant meaning. Expanded rows mark relevant meanings 'relevant' and others
            // 'other', or, when hide is set, skip the others and count them for a Show link.
            var definition = new StringBuilder();
            var hideCount = 0;
            var otherCount = 0;
            relevantCount = 0;
            if (subItem.BaseFormIndex >= entry.BaseForms.Count)
                return new StringBuilder("<b>DATA ERROR:</b> base form index out of range: ").Append(item.LexicalLinks[0]);
            var first = true;
            var baseForm = entry.BaseForms[subItem.BaseFormIndex];
            for (var meaningIndex = 0; meaningIndex < baseForm.LEXMeanings.Count; meaningIndex++)
            {
                var relevant = subItem.Senses.Contains(meaningIndex);
                if (relevant)
                    relevantCount++;
                var definitionRun = new StringBuilder();
                if (itemExpanded || relevant)
                {
                    // relevantCount already includes this meaning, so in a collapsed row the
                    // second and later relevant meanings fail this test and appear only in the
                    // caller's +N badge.
                    if (relevantCount <= 1 || itemExpanded)
                    {
                        if (relevant)
                            definitionRun.Append("<span class='relevant'>");
                        else if (!hide)
                        {
                            otherCount++;
                            definitionRun.Append("<span class='other'>");
                        }
                        else
                        {
                            hideCount++;
                            continue;
                        }

                        // The lemma headword goes before the first meaning shown and no other,
                        // linked as a lemmafilter when the row has a token.
                        if (first)
                        {
                            first = false;
                            if (itemExpanded)
                                definitionRun.Append("<span class='headword'>");
                            if (item.Token != null)
                                definitionRun.Append("<a href='lemmafilter:" + subItem.Lemma + "|" + subItem.Lemma + "|" + item.TokenId + "'>");
                            if (MarbleForm.IsOriginalScriptShown)
                            {
                                var source = subItem.Lemma;
                                definitionRun.Append(GetOriginalScriptDisplay(source)).Append(" ");
                            }
                            if (MarbleForm.IsTransliterationShown)
                                definitionRun.Append(GetOriginalTransliterationDisplay(MarbleForm.TransliterateWord(subItem.Lemma))).Append(" ");
                            if (item.Token != null)
                                definitionRun.Append("</a>");
                            if (itemExpanded)
                                definitionRun.Append("</span>");
                        }

                        definitionRun.Append("<span class='sense'>");
                        // Sense numbers appear only when the base form has more than one meaning,
                        // counted from 1.
                        if (baseForm.LEXMeanings.Count > 1)
                            definitionRun.Append($"<span class='sensenum'>{(meaningIndex + 1)}</span>{"&nbsp;&nbsp;"}");

                        // A null from FormatSense, meaning no sense for the language, leaves the
                        // sense span with only its number.
                        var meaningHtml = FormatSense(entry, subItem, meaningIndex, itemExpanded, item.ResourceText);
                        if (meaningHtml != null)
                            definitionRun.Append(meaningHtml);
                        if (meaningIndex < baseForm.LEXMeanings.Count)
                            definitionRun.Append("</span>");
                        definition.Append(definitionRun);
                    }
                }
            }

            // The renderings table is added only to expanded, non-overlay rows, and only when the
            // form has a tracked project, a terms list and renderings.
            if (itemExpanded && !InOverlayMode && MarbleForm.TrackedProject != null && MarbleForm.TermsList != null &&
                MarbleForm.TermRenderings != null)
            {
                var canEdit = MarbleForm.TrackedProject.Permissions.CanEdit(PermissionType.Renderings);
                var label = Localizer.Str("DictionaryTab_27", "Renderings");
                // The term is looked up from the row's target links, this sub-item's lemma and the
                // row's first occurrence.
                var term = MarbleForm.TermsList.GetTerm(item.TargetLinks, subItem.Lemma, item.OccursInReferences[0], out _, true);
                if (term != null)
                {
                    var addAHeaderMsg = Localizer.Str("DictionaryTab_28", "Edit rendering");
                    var termRendering = MarbleForm.TermRenderings.GetRendering(term.Id);
                    string cssClass = "none", renderings = null, addMsg = "", msgMissingInVerses = null;
                    // With no renderings yet, the text offers 'Edit rendering'. A found or guessed
                    // status lists the renderings. A missing or partial status lists them too and,
                    // unless it came from a guess, adds an edit prompt. For a partial status, or a
                    // scope wider than one verse, it also links the verses where the rendering is
                    // missing.
                    if (!termRendering.HasRenderingsDefined)
                    {
                        renderings = addAHeaderMsg;
                        cssClass = "addrendering";
                    }
                    else if (item.FoundStatus == TermRenderingStatusCode.GuessedRendingFound || item.FoundStatus == TermRenderingStatusCode.RenderingFound)
                    {
                        renderings = string.Join(renderingSeparator, termRendering.RenderingsEntries);
                        cssClass = item.FoundStatus == TermRenderingStatusCode.GuessedRendingFound ? "foundguess" : "foundrendering";
                    }
                    else if (item.FoundStatus == TermRenderingStatusCode.RenderingMissingInVerse || item.FoundStatus == TermRenderingStatusCode.SomeRenderingsFound)
                    {
                        renderings = string.Join(renderingSeparator, termRendering.RenderingsEntries);
                        cssClass = item.IsGuess ? "missingguess" : "missingrendering";
                        if (!item.IsGuess)
                        {
                            addMsg = addAHeaderMsg;
                            addMsg = "&nbsp;<span class='editRenderingsMsg'>" + addMsg + "</span>";
                            if (item.FoundStatus == TermRenderingStatusCode.SomeRenderingsFound || MarbleForm.SelectedScope != MarbleForm.Scope.CurrentVerse)
                            {
                                msgMissingInVerses = "&nbsp;" + GetRenderingsMissingMsg();
                                msgMissingInVerses = string.Format(msgMissingInVerses, item.GetMissingVersesAsLinks());
                            }
                        }
                    }
                    if (renderings != null)
                    {
                        var tooltip = (item.GetFoundStatusImage() == missingRendering ? Localizer.Str("DictionaryTab_29", "Edit rendering") : GetFoundStatusTooltip(item));
                        var toolTable = new StringBuilder("<div class='hr'><hr/></div>");
                        // Users with permission to edit renderings get an anchor to
                        // editrenderings:termId; others get a span with the same look and no link.
                        toolTable.AppendFormat("<table class='renderspan' title='{0}'>" +
                                                          "<tr><td><span class='renderlabel'>{1} ({2}):&nbsp;</span></td>" +
                                                          "<td><span class='renderingstatus{8}'><{7} class='{3}' href='editrenderings:{4}'>" +
                                                          "<span class='renderingmsg'>{5}</span>{6}<span class='editpencil'>&nbsp;</span></{7}></span></td></tr>",
                            tooltip, label, MarbleForm.TrackedProject.Name, cssClass, term.Id, renderings, addMsg, canEdit ? "a" : "span", canEdit ? " editenabled" : "");
                        if (msgMissingInVerses != null)
                            toolTable.Append("<tr><td></td><td>" + msgMissingInVerses + "</td></tr>");
                        toolTable.Append("</table>");
                        definition.Append(toolTable);
                    }
                }
                else if (canEdit && MarbleForm.TermsList.IsProjectBiblicalTerms)
                {
                    // No user project term for the current reference, check majorBiblicalTerms to see if one exists there
                    term = majorBiblicalTerms.GetTermByReference(item.TargetLinks);
                    // A major-list term is offered only when it already has a rendering entry in
                    // the project, through an addterm link that shows its renderings.
                    if (term != null && MarbleForm.TermRenderings.HasEntry(term.Id))
                    {
                        var termRendering = MarbleForm.TermRenderings.GetRendering(term.Id);
                        var toolTable = new StringBuilder("<div class='hr'><hr/></div>");
                        var tooltip = Localizer.Str("DictionaryTab_30", "Term not in project list, click to add.");
                        toolTable.AppendFormat("<span class='renderspan' title='{0}'>" +
                                                "<span class='renderlabel'>{1} ({2}):&nbsp;</span>" +
                                                "<span class='renderingstatus editenabled'><a class='missingterm' href='addterm:{3}'>" +
                                                "<span class='renderingmsg'>{4}</span><span class='editpencil'>&nbsp;</span></a></span></span>",
                            tooltip, label, MarbleForm.TrackedProject.Name, term.Id, string.Join(renderingSeparator, termRendering.RenderingsEntries));
                        definition.Append(toolTable);
                    }
                }
            }

            // Hidden meanings get a Show link and visible non-relevant ones a Hide link, with
            // singular or plural text by count.
            if (hideCount > 0)
            {
                var showText = hideCount == 1 ? Localizer.Str("DictionaryTab_31", "Show {0} more sense") : Localizer.Str("DictionaryTab_32", "Show {0} more senses");
                definition.Append("<span class='showMeanings'><a href='show:0'>" + string.Format(showText, hideCount) + "</a></span>");
            }

            if (otherCount > 0)
            {
                var hideText = otherCount == 1 ? Localizer.Str("DictionaryTab_33", "Hide {0} less-relevant sense") : Localizer.Str("DictionaryTab_34", "Hide {0} less-relevant senses");
                definition.Append("<span class='hideMeanings'><a href='hide:0'>" + string.Format(hideText, otherCount) + "</a></span>");
            }
            return definition;
        }

        private static string GetCollocation(Lexicon_BaseForm baseForm, int meaningIndex)
        {
            // Returns the meaning's distinct collocations, comma-separated, or null when it has
            // none.
            if (baseForm.LEXMeanings.Count == 0 || !baseForm.LEXMeanings[meaningIndex].LEXCollocations.Any())
                return null;
            return string.Join(", ", baseForm.LEXMeanings[meaningIndex].LEXCollocations.Distinct());
        }

        private string FormatGlosses(Sense bestSense, int senseCount, List<ReferencedNote> notes)
        {
            // Returns null for no glosses so that FormatSense can show its substitute. A single
            // gloss of NEW shows the no-data text; otherwise each gloss is processed without
            // ending punctuation and joined with ';'.
            if ((bestSense.Glosses?.Count ?? 0) == 0)
                return null;

            var joinedGlosses = bestSense.Glosses.Count == 1 && bestSense.Glosses[0] == "NEW" ?
                noDataYet : JoinListItems(bestSense.Glosses.Select(g => ProcessMarkup(g, senseCount, false, notes)), ';');
            return joinedGlosses;
        }

        private List<ReferencedNote> GetBestReferencedNotes(Lexicon_Entry entry, Lexicon_LexicalMeaning meaning,
            Sense localizedSense)
        {
            // Collects the notes a sense should show. Callers come from {N:n} codes in the short
            // definition, comments and glosses; from codes in the meaning's in-scope scripture
            // references; and from notes whose own references match the meaning and fall in scope.
            // Notes found only by scope become lemma notes tied to a verse; the rest get display
            // numbers. Example: markup callers 3 and 7 plus scope note 5 give 3 as 1, 5 as a lemma
            // note, and 7 as 2.
            var toReturn = new List<ReferencedNote>();
            if (entry.Notes == null || entry.Notes.Count == 0)
                return toReturn;

            var notesToUse = new HashSet<int>(FindNoteReferences(localizedSense.DefinitionShort));
            notesToUse.UnionWith(FindNoteReferences(localizedSense.Comments));
            if (localizedSense.Glosses != null)
            {
                foreach (var gloss in localizedSense.Glosses)
                    notesToUse.UnionWith(FindNoteReferences(gloss));
            }

            GetCurrentScope(out VerseRef startVerse, out VerseRef endVerse);

            // Find notes referenced by the scripture references for this meaning.
            foreach (var r in meaning.LEXReferences.Where(r => r.EndsWith("}", StringComparison.Ordinal)))
            {
                // The first nine characters are read as a BBBCCCVVV verse id; references that do
                // not parse are skipped.
                if (int.TryParse(r.Substring(0, 9), out var biblicalRef))
                {
                    var vr = new VerseRef(biblicalRef, MarbleForm.ScriptureText.Settings.Versification);
                    if (vr >= startVerse && vr <= endVerse)
                        notesToUse.UnionWith(FindNoteReferences(r));
                }
            }

            var lemmaReferences = new List<Tuple<int, VerseRef>>();
            foreach (var note in entry.Notes.Where(n => n.References?.Count > 0))
            {
                // A note already cited in markup stays a numbered note, and only notes reached
                // first through scope become lemma notes. The Any check keeps one verse per caller
                // when several language versions share a caller.
                if (ReferenceInScope(meaning, note, startVerse, endVerse, out VerseRef foundVerse) &&
                    !notesToUse.Contains(note.Caller))
                {
                    notesToUse.Add(note.Caller);
                    if (!lemmaReferences.Any(ln => ln.Item1 == note.Caller))
                        lemmaReferences.Add(new Tuple<int, VerseRef>(note.Caller, foundVerse));
                }
            }

            int autoCounter = 1;
            foreach (var caller in notesToUse.OrderBy(r => r))
            {
                // Of the notes sharing a caller, the one best matching the scripture text's
                // language is used; a caller with no note is traced and dropped without taking a
                // number.
                var note = Localizer.GetBestLocalization(entry.Notes.Where(n => n.Caller == caller),
                    MarbleForm.ScriptureText.Language.LanguageId.Id, n => n.LanguageCode);
                if (note == null)
                {
                    Trace.TraceWarning("Entry for {0} contains reference to note caller {1}, but no note with caller found.",
                        entry.Lemma, caller);
                    continue;
                }
                var noteToAdd = new ReferencedNote(note);
                var lemmaReference = lemmaReferences.FirstOrDefault(ln => ln.Item1 == caller);

                if (lemmaReference == null)
                {
                    noteToAdd.DisplayCallerId = autoCounter++;
                }
                else
                {
                    noteToAdd.IsLemmaNote = true;
                    noteToAdd.FoundVerse = lemmaReference.Item2;
                }
                toReturn.Add(noteToAdd);
            }

            return toReturn;
        }

        private bool ReferenceInScope(Lexicon_LexicalMeaning meaning, Lexicon_Note note, VerseRef startVerse,
            VerseRef endVerse, out VerseRef foundVerse)
        {
            // A note reference counts only if its first 14 characters equal those of one of the
            // meaning's references. Its verse id is read in original versification, converted to
            // the current project's, and tested against the scope. The first hit is returned in
            // foundVerse.
            foundVerse = new VerseRef();
            foreach (var noteReference in note.References.Where(r =>
                r.Length >= 14 &&
                // Verify that the note reference is associated with this meaning (rather than another sense).
                meaning.LEXReferences.Any(mr => r.Substring(0, 14) ==
                                                mr.Substring(0, 14))))
            {
                var vr = new VerseRef(int.Parse(noteReference.Substring(0, 9)), ScrVers.Original);
                vr.ChangeVersification(MarbleForm.CurrentScrText.Settings.Versification);
                if (vr.BBBCCCVVV >= startVerse.BBBCCCVVV && vr.BBBCCCVVV <= endVerse.BBBCCCVVV)
                {
                    foundVerse = vr;
                    return true;
                }
            }
            return false;
        }

        private void GetCurrentScope(out VerseRef startVerse, out VerseRef endVerse)
        {
            // The current-verse scope gives a one-verse range, and the current-chapter scope runs
            // from verse 1 to the chapter's last verse. Any other scope uses the section
            // boundaries around the reference in the current chapter.
            if (MarbleForm.SelectedScope == MarbleForm.Scope.CurrentVerse)
                startVerse = endVerse = MarbleForm.Reference;
            else if (MarbleForm.SelectedScope == MarbleForm.Scope.CurrentChapter)
            {
                startVerse = MarbleForm.Reference;
                startVerse.VerseNum = 1;
                endVerse = MarbleForm.Reference;
                endVerse.VerseNum = endVerse.LastVerse;
            }
            else
            {
                MarbleForm.currentChapter.GetSectionBoundaries(MarbleForm.Reference, out var sectionStartVerse, out var sectionEndVerse);
                startVerse = MarbleForm.Reference;
                startVerse.Verse = sectionStartVerse;
                endVerse = MarbleForm.Reference;
                endVerse.Verse = sectionEndVerse;
            }

        }

        private static IEnumerable<int> FindNoteReferences(string content)
        {
            // Lazily yields the number in each {N: n} code, so 'see {N: 4}' yields 4; null or
            // empty text yields nothing.
            if (string.IsNullOrEmpty(content))
                yield break;
            foreach (var match in notesRegex.Matches(content).Cast<Match>())
                yield return int.Parse(match.Groups[1].Value);
        }

        /// ------------------------------------------------------------------------------------
        /// <summary>
        /// Process comments and return the processed html
        /// </summary>
        /// <param name="comments"></param>
        /// ------------------------------------------------------------------------------------
        private string ProcessComments(string comments, int meaningCount, List<ReferencedNote> notes)
        {
            // Markup runs first, which turns '|' into <br>; the result is then split at each <br>,
            // in any case, into commentPara spans. Example: 'A<br>B' becomes two spans holding A
            // and B. Text with no <br> comes back unchanged.
            comments = ProcessMarkup(comments, meaningCount, true, notes);
            var break2 = new StringBuilder(comments.Length + 100);
            // From the first one down to the last one

            int look = 0, idx;
            while ((idx = comments.IndexOf("<br>", look, StringComparison.OrdinalIgnoreCase)) >= 0)
            {
                break2.Append("<span class='commentPara'>");
                break2.Append(comments.Substring(look, idx - look));
                break2.Append("</span>");
                look = idx + 4; //  "<br>".Length
            }

            // The text after the last break becomes the final paragraph; this runs only when at
            // least one break was found.
            if (look > 0)   // previous paragraph(s) were identified
            {
                break2.Append("<span class='commentPara'>");
                break2.Append(comments.Substring(look));
                break2.Append("</span>");
            }

            return (break2.Length > 0 ? break2.ToString() : comments);
        }

        private string FormatAdjacentReferences(Match match)
        {
            // Gives a combined label only for exactly two ids of 9 or 14 characters that are
            // consecutive verses in the same book and chapter. For verses 3 and 4, the label is
            // the first reference's text followed by '-4'. One id, non-adjacent ids, or three or
            // more ids give an empty string.
            string book = string.Empty;
            string chapter = string.Empty;
            string verse = string.Empty;
            string verses = string.Empty;
            int count = 0;
            var verseRefs = new List<string>();
            foreach (var s in match.Groups[1].Value.Split(' ').Where(s =>
                s.Length == 9 || s.Length == 14))
            {
                var verseRef = new VerseRef(int.Parse(s.Substring(0, 9)), ScrVers.Original);
                if (count == 0)
                {
                    book = verseRef.Book;
                    chapter = verseRef.Chapter;
                    verse = verseRef.Verse;
                }
                else
                {
                    // A third id clears any combined label and stops the loop.
                    if (count > 1)
                    {
                        verses = string.Empty;
                        break;
                    }
                    if (verseRef.Book == book && verseRef.Chapter == chapter)
                    {
                        if (verseRef.Verse == (int.Parse(verse) + 1).ToString())
                        {
                            var first = verseRefs[count - 1];
                            verses = first + "-" + verseRef.Verse;
                        }
                    }
                }
                verseRefs.Add(verseRef.Text);
                count++;
            }
            return verses;
        }

        private string ProcessMarkup(string content, int meaningCount, bool addEndingPunctuation, List<ReferencedNote> notes)
        {
            // Turns lexicon markup into HTML in a fixed order: styles, marker symbols, bars to
            // <br>, abbreviations, lemma and domain links, note callers, scripture references,
            // ending punctuation and lastly sense letters. Empty input gives an empty string, and
            // the exact text NEW gives the no-data text, both without punctuation.
            if (string.IsNullOrEmpty(content))
                return "";
            if (content == "NEW")
                return noDataYet;
            // Strip basic formatting markup codes
            content = HandleStyles(content);
            // Marker symbols are dropped together with their trailing space.
            content = content.Replace("= ", "");
            content = content.Replace("► ", "");
            content = content.Replace("◄ ", "");
            content = content.Replace("≈ ", "");
            content = content.Replace("|", "<br>");
            foreach (Match match in abbrevRegex.Matches(content).Cast<Match>())
                content = content.Replace(match.Value, CreateAbbreviationLink(match.Groups[1].Value));
            // {L:text<key>} becomes a displaylemma link to key that shows text.
            foreach (Match match in lemmaRefRegex.Matches(content).Cast<Match>())
                content = content.Replace(match.Value, string.Format("<a class='lemmaref' href='displaylemma:{0}'>{1}</a>",
                    match.Groups[2], match.Groups[1]));
            // {D:x} becomes an entrycode link that shows x.
            foreach (Match match in domainRefRegex.Matches(content).Cast<Match>())
                content = content.Replace(match.Value, string.Format("<a class='domainref' href='entrycode:{0}'>{1}</a>",
                    match.Groups[1], match.Groups[1]));
            foreach (Match match in notesRegex.Matches(content).Cast<Match>())
            {
                var noteId = int.Parse(match.Groups[1].Value);

                var referencedNote = notes?.FirstOrDefault(n => n.Note.Caller == noteId);
                // Notes may have been filtered out due to meaning-levelness or scope.
                content = content.Replace(match.Value, referencedNote != null ? $"<span class='noteCaller'>{referencedNote.DisplayCallerId}</span>" : "");
            }
            var sb = new StringBuilder();
            // Each {S: ...} code becomes links, one per id. A 9-character id, or a 14-character
            // one ending in 00000, is a verse linked with goto after conversion to the project
            // versification. Other 14-character ids name a source word, linked with selectword and
            // the token's phrase in parentheses when one is found. When FormatAdjacentReferences
            // gives a combined label, one link with that label replaces all the verse links.
            foreach (Match match in scriptureRefRegex.Matches(content).Cast<Match>())
            {
                sb.Clear();
                var combinedRefs = FormatAdjacentReferences(match);
                bool multipleResultAdded = false;
                foreach (var scr in match.Groups[1].Value.Split(' ').Where(s =>
                    s.Length == 9 || s.Length == 14))
                {
                    if (sb.Length > 0)
                        sb.Append(" ");
                    var verseRef = new VerseRef(int.Parse(scr.Substring(0, 9)), ScrVers.Original);
                    verseRef.ChangeVersification(MarbleForm.CurrentScrText.Settings.Versification);
                    // Any string of 14 characters is a 9-character biblical id with 5 extra characters.
                    if (scr.Length != 14 || scr.EndsWith("00000"))
                    {
                        if (combinedRefs != string.Empty)
                        {
                            if (!multipleResultAdded)
                            {
                                sb.Append(string.Format("<a class='verseref' href='goto:{0}'>{1}</a>", verseRef, combinedRefs));
                                multipleResultAdded = true;
                            }
                        }
                        else
                        {
                            sb.Append(string.Format("<a class='verseref' href='goto:{0}'>{1}</a>", verseRef, verseRef));
                        }
                    }
                    else
                    {
                        var sourceWord = MarbleScrText.FindSourceWord(scr);
                        if (sourceWord != null)
                        {
                            string word = MarbleForm.IsTransliterationShown ? MarbleForm.TransliterateWord(sourceWord.Word) : sourceWord.Word;
                            MarbleToken t = MarbleForm.CurrentScrText.FindToken(scr);
                            var context = t != null ? " (" + (t.PhraseText ?? t.Value) + ")" : "";    // for when two words are ambiguous without context
                            sb.Append(String.Format("<a class='sourceword' href='selectword:{0}'>{1} {2}{3}</a>", scr, verseRef, word, context));
                        }
                    }
                }
                content = content.Replace(match.Value, sb.ToString());
            }
            // A period is added unless the text ends in '.', '?' or '!'; glosses pass false here
            // so they stay bare.
            if (addEndingPunctuation && !StringUtils.EndsWith(content, '.') && !StringUtils.EndsWith(content, '?') && !StringUtils.EndsWith(content, '!'))
            {
                content += ".";
            }
            if (meaningCount > 1)
            {
                // Sense letters become numbers when there are several meanings: with 3 meanings
                // '[b]' becomes '(2)', while '[d]' stays as written because 4 exceeds 3.
                content = meaningReferences.Replace(content, match =>
                {
                    int senseNumber = match.Value[1] - 'a' + 1;
                    if (senseNumber > meaningCount)
                        return match.Value;
                    return $"({senseNumber})";
                });
            }

            return content;
        }

        protected override DisplayedWordValues GetDisplayedWordValues(string id)
        {
            // Finds the row whose token id matches and reports its source text and its sub-items'
            // lemmas joined with spaces; returns null when no row matches.
            foreach (var disItem in displayItems)
            {
                if (Equals(id, disItem.TokenId))
                {
                    return new DisplayedWordValues
                    {
                        SourceText = disItem.SourceText,
                        Lemma = string.Join(" ", disItem.SubItems.Select(s => s.Lemma))
                    };
                }
            }
            return null;
        }

        private void SelectDictionary()
        {
            // Old Testament books select the Hebrew setting; the dictionary project is looked up
            // by book number.
            isHebrew = Canon.IsBookOT(MarbleForm.Reference.BookNum);
            dictionaryProject = MarbleDataAccess.Default.GetDictionaryProject(MarbleForm.Reference.BookNum);
        }

        #region DictionaryDisplayItem class
        /// <summary>
        /// Represents a row in the dictionary search results.
        /// </summary>
        public sealed class DictionaryDisplayItem
        {
            /// <summary>
            /// A row built from a token records the leading verse id of its first target link, in
            /// original versification, as its first occurrence; CombineWith adds more as duplicates
            /// merge. A token with no target links starts with no occurrences.
            /// </summary>
            public DictionaryDisplayItem(MarbleToken token)
            {
                Token = token;
                TargetLinks = BiblicalTerms.ParseReferenceList(token.TargetLinks);

                if (TargetLinks.Length != 0)
                    OccursInReferences.Add(new VerseRef(int.Parse(TargetLinks[0].Substring(0, 9)), ScrVers.Original));
            }

            /// <summary>
            /// A row built from a selected sense has no token, so LexicalLinks, TokenId and
            /// SourceText are null, and its single sub-item is created here.
            /// </summary>
            public DictionaryDisplayItem(SelectedSense sense, bool isHebrew)
            {
                subItems = new List<DictionaryDisplaySubItem> { new DictionaryDisplaySubItem(sense, isHebrew) };
            }

            public MarbleToken Token { get; }

            public string LexicalLinks => Token?.LexicalLinks;

            public string TokenId => Token?.Id;

            /// <summary>
            /// Set once another token's row has been merged into this one.
            /// </summary>
            public bool MultipleTokens { get; private set; } = false;
            public bool Expanded { get; set; } = false;

            public List<VerseRef> OccursInReferences { get; } = new List<VerseRef>();

            public string[] TargetLinks { get; private set; }

            public List<string> Translations { get; } = new List<string>();

            /// <summary>
            /// The original, resource (read-only) text from the token, or the localized (editable) text
            /// for the phrase they have selected (multiple tokens), or the value if there is no
            /// selected phrase (duplicate tokens).
            /// </summary>
            public string ResourceText => Token?.PhraseText ?? Token?.Value;

            public string SourceText => Token?.SourceText;

            /// <summary>
            /// Combined status over all occurrences, kept up by CombineTermStatusCodes.
            /// </summary>
            public TermRenderingStatusCode FoundStatus { get; set; }

            public bool IsGuess = false;

            public Term Term;

            public List<string> FoundRenderings = new List<string>();

            public List<VerseRef> MissingInVerses = new List<VerseRef>();

            private List<DictionaryDisplaySubItem> subItems;

            public List<DictionaryDisplaySubItem> SubItems
            {
                get
                {
                    // Lazy creation for performance.
                    if (subItems == null)
                    {
                        subItems = new List<DictionaryDisplaySubItem>();
                        foreach (var link in MarbleLexicalLink.ParseLexicalLinks(LexicalLinks))
                        {
                            // Links sharing lemma and base form share one sub-item, which collects
                            // distinct meaning indexes; links for meanings 1 and 3 of the same
                            // base form give one sub-item with senses [1, 3].
                            var subItem = subItems.FirstOrDefault(s => s.Lemma == link.Lemma
                                && s.BaseFormIndex == link.BaseForm);
                            if (subItem != null)
                            {
                                if (!subItem.Senses.Contains(link.LexMeaning))
                                    subItem.Senses.Add(link.LexMeaning);
                            }
                            else
                            {
                                subItems.Add(new DictionaryDisplaySubItem(link));
                            }
                        }
                    }
                    return subItems;
                }
            }

            public void CombineWith(DictionaryDisplayItem duplicateItem)
            {
                // A duplicate contributes its occurrence only when it has exactly one, and only if
                // that occurrence is not already listed.
                if (duplicateItem.OccursInReferences.Count == 1 && !OccursInReferences.Contains(duplicateItem.OccursInReferences[0]))
                    OccursInReferences.Add(duplicateItem.OccursInReferences[0]);
                MultipleTokens = true;  // so we use PhraseText instead of Value in FilterMarbleTokens (see comment there)
                IsGuess |= duplicateItem.IsGuess;
                foreach (var translation in duplicateItem.Translations)
                {
                    if (!Translations.Contains(translation))
                        Translations.Add(translation);
                }
                // The duplicate's status is folded in using its first occurrence and its first
                // found rendering.
                CombineTermStatusCodes(duplicateItem.FoundStatus, duplicateItem.OccursInReferences.FirstOrDefault(), duplicateItem.FoundRenderings.FirstOrDefault());
            }

            public void CombineTermStatusCodes(TermRenderingStatusCode newStatus, VerseRef occursInRef, string foundRendering)
            {
                // Project-level statuses (term not in project, no dictionary entry, no renderings
                // entered, no tracked project) overwrite whatever status was there.
                if (newStatus == TermRenderingStatusCode.NotTermInProject ||
                    newStatus == TermRenderingStatusCode.NoDictionaryEntry ||
                    newStatus == TermRenderingStatusCode.NoRenderingsEntered ||
                    newStatus == TermRenderingStatusCode.NoTrackedProject)
                {
                    FoundStatus = newStatus;
                    return;
                }

                // A missing rendering in a verse not yet listed records that verse, and becomes
                // SomeRenderingsFound if something was already found. Example: verse 1 found, then
                // verse 2 missing, gives SomeRenderingsFound with verse 2 listed. A missing status
                // with a default reference, or for a verse already listed, changes nothing.
                if (!occursInRef.IsDefault && newStatus == TermRenderingStatusCode.RenderingMissingInVerse)
                {
                    if (!MissingInVerses.Contains(occursInRef))
                    {
                        MissingInVerses.Add(occursInRef);
                        FoundStatus = (FoundStatus == TermRenderingStatusCode.RenderingFound || FoundStatus == TermRenderingStatusCode.SomeRenderingsFound) 
                            ? TermRenderingStatusCode.SomeRenderingsFound : TermRenderingStatusCode.RenderingMissingInVerse;
                        return;
                    }
                }
                else if (newStatus == TermRenderingStatusCode.GuessedRendingFound || newStatus == TermRenderingStatusCode.RenderingFound)
                {
                    // Found renderings are collected without duplicates. A found status replaces
                    // only NotDefined, RenderingDeniedInVerse or NoVerseText, so a row already
                    // marked missing keeps that status.
                    if (!string.IsNullOrEmpty(foundRendering) && !FoundRenderings.Contains(foundRendering))
                        FoundRenderings.Add(foundRendering);
                    if (FoundStatus == TermRenderingStatusCode.NotDefined || FoundStatus == TermRenderingStatusCode.RenderingDeniedInVerse ||
                        FoundStatus == TermRenderingStatusCode.NoVerseText)
                    {
                        FoundStatus = newStatus;
                        return;
                    }
                }
                else if (newStatus == TermRenderingStatusCode.RenderingDeniedInVerse || newStatus == TermRenderingStatusCode.NoVerseText
                        || newStatus == TermRenderingStatusCode.NotInVerse)
                {
                    // Denied, no-text and not-in-verse statuses only fill in an undefined status.
                    if (FoundStatus == TermRenderingStatusCode.NotDefined)
                        FoundStatus = newStatus;
                }
            }

            public Image GetFoundStatusImage()
            {
                // Maps the status to its icon; NotDefined, NotInVerse and NoDictionaryEntry give
                // null, which GetItemHtml shows as unknown status.
                if (FoundStatus == TermRenderingStatusCode.NoTrackedProject)
                    return noTrackedProject;
                if (FoundStatus == TermRenderingStatusCode.NotTermInProject)
                    return notInProject;
                if (FoundStatus == TermRenderingStatusCode.NoVerseText)
                    return noVerseText;
                if (FoundStatus == TermRenderingStatusCode.RenderingMissingInVerse)
                    return missingRendering;
                if (FoundStatus == TermRenderingStatusCode.NoRenderingsEntered)
                    return missingRendering;
                if (FoundStatus == TermRenderingStatusCode.GuessedRendingFound)
                    return guessedRendering;
                if (FoundStatus == TermRenderingStatusCode.RenderingFound)
                    return foundRendering;
                if (FoundStatus == TermRenderingStatusCode.RenderingDeniedInVerse)
                    return foundDeniedRendering;
                if (FoundStatus == TermRenderingStatusCode.SomeRenderingsFound)
                    return partiallyFoundRenderings;
                return null;
            }

            public string GetMissingVersesAsLinks()
            {
                // Example: missing verses 3 and 7 of a chapter give two goto links that read '3,
                // 7'.
                var sb = new StringBuilder();
                foreach (var verse in MissingInVerses)
                {
                    if (sb.Length > 0)
                        sb.Append(", ");
                    sb.Append(string.Format("<a href='goto:{0}'>{1}</a>", verse, verse.Verse));
                }
                return sb.ToString();
            }
        }

        public sealed class DictionaryDisplaySubItem
        {
            /// <summary>
            /// Set at construction for selected senses, or loaded on first read of Entry for
            /// lexical links.
            /// </summary>
            private Lexicon_Entry entry;
            private readonly MarbleLexicalLink lexicalLink;
            private readonly SelectedSense sense;

            public DictionaryDisplaySubItem(MarbleLexicalLink link)
            {
                lexicalLink = link;
                Senses.Add(link.LexMeaning);
                // DbKeys starting with SDBH get Hebrew transliteration, and all others Greek.
                Translit = link.DbKey.StartsWith("SDBH") ? modTransliteration.HebrewTrans(link.Lemma, true) : modTransliteration.GreekTrans(link.Lemma);
            }

            public DictionaryDisplaySubItem(SelectedSense sense, bool isHebrew)
            {
                entry = sense.Entry;
                this.sense = sense;
                Senses.Add(sense.SenseIndex);
                Translit = isHebrew ? modTransliteration.HebrewTrans(sense.Lemma, true) : modTransliteration.GreekTrans(sense.Lemma);
                HomographCount = sense.Entry.BaseForms.Count;
            }
            
            /// <summary>
            /// Number of base forms of the entry; for link-based sub-items it stays 0 until Entry
            /// has been read once.
            /// </summary>
            public int HomographCount { get; private set; }

            public Lexicon_Entry Entry
            {
                get
                {
                    if (entry == null)
                    {
                        // The lookup happens only while entry is null, so a key with no entry is
                        // looked up again on each read.
                        entry = MarbleDataAccess.Default.GetEntry(lexicalLink.DbKey);
                        // ReSharper disable once PossibleNullReferenceException
                        if (entry != null)
                            HomographCount = entry.BaseForms.Count;
                    }
                    return entry;
                }
            }

            public List<int> Senses { get; } = new List<int>();

            /// <summary>
            /// Link-based sub-items take lemma and base form from the link, and sense-based ones
            /// from the selected sense.
            /// </summary>
            public string Lemma => lexicalLink?.Lemma ?? sense.Lemma;

            public int BaseFormIndex => lexicalLink?.BaseForm ?? sense.HomographIndex;

            public MarbleLexicalLink LexicalLink => lexicalLink;

            public string Translit { get; }
        }
        #endregion

        /// <summary>
        /// A note chosen for display: numbered notes use DisplayCallerId, while lemma notes use
        /// FoundVerse instead.
        /// </summary>
        internal sealed class ReferencedNote
        {
            public Lexicon_Note Note { get; }
            public bool IsLemmaNote;
            public int DisplayCallerId;
            public VerseRef FoundVerse;

            public ReferencedNote(Lexicon_Note note)
            {
                Note = note;
            }
        }
    }
}
