/*
 * Hosts an HTML virtual list that shows original-language word data for the current verse, chapter
 * or filter. It builds the list's header, CSS and page scripts, and fills rows through the
 * abstract GetItemHtml and ItemCount that derived tabs supply. Clicks inside the page become
 * navigations to made-up URLs or to custom schemes. BeforeNavigate cancels each navigation and
 * turns its target into an action: expanding or collapsing rows, filtering on a word, going to a
 * reference, editing term renderings, recording helpfulness feedback or opening article viewers.
 * Shared state lives on the owning MarbleForm, which every handler reads and updates before
 * redrawing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.Versioning;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Adaptor;
using NetLoc;
using quavitra;
using Paratext.Base;
using Paratext.Base.Themes;
using Paratext.Data;
using Paratext.Data.Feedback;
using Paratext.Data.Terms;
using Paratext.Data.Themes;
using Paratext.EditMenu;
using Paratext.Properties;
using Paratext.SubsystemInterfaces;
using Paratext.Terms;
using PtxUtils;
using PtxUtils.UI;
using SIL.Scripture;
using SIL.WritingSystems;
using Paratext.Data.Terminology;

namespace Paratext.Marble
{
    /// <summary>
    /// Base for the tabs of the owning form; derived tabs provide the row HTML, sorting, expansion
    /// and filter handling, while this class does header, CSS, navigation and feedback markup.
    /// </summary>
    public abstract class MarbleTabBase : UserControl, MediaViewerParent
    {
        /// <summary>
        /// Each script function below sets location.href to a URL whose path names an action and
        /// whose query carries the argument; BeforeNavigate cancels that navigation and dispatches
        /// on the path, so the page never actually loads anything.
        /// </summary>
        private const string ToggleSortFunction = "function togglesort(colName) { location.href = 'http://somehost.com/sortby.php?' + colName; return false; }\n\n";
        private const string ExpandAllFunction = "function expandall() { location.href = 'http://somehost.com/expandall.php?'; return false; }\n\n";
        private const string ExpandFunction = "function expand(rowId) { location.href = 'http://somehost.com/expand.php?' + rowId; return false; }\n\n";
        private const string CollapseFunction = "function collapse(rowId) { location.href = 'http://somehost.com/collapse.php?' + rowId; return false; }\n\n";
        private const string LaunchViewerFunction = "function launchViewer(imageId) { location.href = 'http://somehost.com/launchViewer.php?' + imageId;return false; }\n\n";
        /// <summary>
        /// Unlike the other functions this one never navigates: it toggles the 'collapsed' class on
        /// the element with the given id, entirely inside the page.
        /// </summary>
        private const string ToggleDipslayFunction = "function toggledisplay(blockNbr) { var block = document.getElementById(blockNbr);" +
                                                     "if (block.classList.contains('collapsed')) {block.classList.remove('collapsed');} else {block.classList.add('collapsed');} }";
        /// <summary>
        /// Handled in BeforeNavigate before the empty-list check, so the close link works even when
        /// no rows are shown.
        /// </summary>
        private const string CloseFunction = "function closeWindow() { location.href = 'http://somehost.com/close.php?'; return false; }\n\n";

        /// <summary>
        /// Matches a bar followed by i, u or b and captures the letter, so "|b" captures "b"; the
        /// end-marker form adds a trailing asterisk.
        /// </summary>
        public const string MarkerRegEx = @"\|(i|u|b)";

        /// <summary>
        /// Compared with the optional fourth bar-separated part of a filter link in
        /// HandleFilteringOnTerm; when it matches, the active term is marked as not a unique
        /// occurrence.
        /// </summary>
        public const string multipleTokens = "multiple";
        /// <summary>
        /// The list control that renders the header and one HTML row per item; it is created in the
        /// constructor and never replaced.
        /// </summary>
        protected readonly HtmlVirtualListControl listControl;
        /// <summary>
        /// Attached to the list's editor in the constructor and re-attached after each
        /// RedrawContent; its ZoomChanged scrolls the selected row back into view.
        /// </summary>
        private readonly HtmlZoomHelper zoomEditHelper;
        private string lemmaColumnName;              // Column header for source language word
        private string glossColumnName;
        /// <summary>
        /// A single space, so the found-status column header shows no visible text and relies on
        /// its tooltip.
        /// </summary>
        private string foundColumnName;              // Column header for indicator for Found renderings

        /// <summary>
        /// Supplies the localization passed to the renderings edit window in EditRenderings.
        /// </summary>
        private TermLocalizations termLocalizations;
        /// <summary>
        /// Searched by the "addterm" link handler to find the term for the ID in the link.
        /// </summary>
        protected BiblicalTerms majorBiblicalTerms;
        /// <summary>
        /// Pixel widths written into GRID_COLUMN_DEF in GetCSS; expandColWidth also serves as the
        /// minimum line height in GetTextPadding.
        /// </summary>
        private const int expandColWidth = 22;          // Width of the expand column
        private const int foundColWidth = 22;            // Width of the status column
        private const int missingChapterColWidth = 165;        // Width of the columns with text in them
        private const int translationsColWidth = missingChapterColWidth;
        private const int lemmaColWidth = missingChapterColWidth;
        private const int countColWidth = 22;        // Width of the count column
        /// <summary>
        /// Stores the yes/no helpfulness answers keyed by GetAssessmentKey; read when building
        /// feedback markup and written by "assessment" links.
        /// </summary>
        private readonly UserAssessmentManager assessmentManager;
        /// <summary>
        /// Horizontal DPI captured in the constructor; GetTextPadding uses it to convert point
        /// sizes to pixels.
        /// </summary>
        private readonly float dpi;
        private ThemeExtender theme;
        /// <summary>
        /// Holds the most recently built context menu from populateContextMenu; each right-click
        /// replaces it.
        /// </summary>
        private ContextMenuStrip menu;

        /// <summary>
        /// Compiled once and shared by all tabs; HandleStyles must run the end-marker pattern
        /// before this one.
        /// </summary>
        static readonly Regex startStyleRegex = new Regex(MarkerRegEx, RegexOptions.Compiled);
        static readonly Regex endStyleRegex = new Regex(MarkerRegEx + @"\*", RegexOptions.Compiled);

        /// <summary>
        /// For titling collapsible sections
        /// </summary>
        protected abstract bool IsExpanded { get; }

        /// <summary>
        /// Read by RenderItem to choose between the empty-list message and a real row.
        /// </summary>
        public abstract int ItemCount { get; }
        public MarbleForm MarbleForm { get; }
        protected abstract string ResourceName { get; }

        /// <summary>
        /// Gets an ID for the tab that will be a class name on the HTML body element so the stylesheet can
        /// apply specific overrides to the appearance of elements on that tab.
        /// </summary>
        protected abstract string TabId { get; }
        protected abstract string TabContextLabel { get; }

        public HtmlVirtualListControl ListControl
        {
            get { return listControl; }
        }

        /// <summary>
        /// Builds the table heading HTML: an optional prefix, the expand/collapse-all toggle, the
        /// optional found and translation column headers, the lemma header and an optional ending.
        /// Returns an empty string when there is no owning form.
        /// </summary>
        protected string HeaderHtml
        {
            get
            {
                var form = MarbleForm;
                if (form == null)
                    return "";

                var headerBldr = new StringBuilder();
                // Also set into the list in the constructor, in RedrawContent and after
                // expand-all, so the toggle's title and image follow IsExpanded.
                headerBldr.AppendFormat("<th id='tableHeading'><div class='tableDiv'>");
                headerBldr.Append(HeadingHtmlPrefix);
                headerBldr.AppendFormat("<span id='expandHdrSpan' class='expandHdr' onclick=\"expandall()\" title='{0}'>" +
                                        "<img id='expAllImg' src='(image:{1})'/>" +
                                        "</span>", IsExpanded ? Localizer.Str("Collapse All") : Localizer.Str("Expand All"),
                    //note special "(image:...)" text is translated to internal image after html creation
                    IsExpanded ? "collapse_all" : "expand_all");

                string string1;
                // The found-status column appears only on the dictionary tab outside overlay mode;
                // its tooltip names the tracked project or says there is none.
                if (MarbleForm.IsFoundStatusShown && !InOverlayMode && this is DictionaryTab)
                {
                    string1 = form.TrackedProject == null ? Localizer.Str("MarbleTabBase_NoProject", "No project") : form.TrackedProject.Name;
                    headerBldr.Append(CreateSortableSpan("foundHdrSpan", "sortableHdr",
                        foundColumnName,
                        string.Format(
                            Localizer.Str(
                                "Found renderings:\nIndicates if valid renderings were found as expected for each Biblical Term in project: {0}"),
                            string1)));
                }

                // The translation column header uses the resource text's name, which may be null
                // when no scripture text is set.
                if (MarbleForm.AreTranslationsShown && !InOverlayMode)
                {
                    var resourceTextName = form.ScriptureText?.Name;
                    headerBldr.Append(CreateSortableSpan("glossHdrSpan", "sortableHdr", resourceTextName,
                        Localizer.Str("Translations from resource") + " (" + resourceTextName + ")"));
                }
                // Adds " hebrew" or " greek" to the lemma header class; for example a reference in
                // an Old Testament book gives "sortableHdr hebrew".
                string hebrewOrGreek = " greek";
                if (!form.Reference.IsDefault)
                {
                    // Use default (Greek) if no reference set yet.
                    if (Canon.IsBookOT(form.Reference.Book))
                        hebrewOrGreek = " hebrew";
                }
                headerBldr.Append(CreateSortableSpan("lemmaHdrSpan", "sortableHdr" + hebrewOrGreek, lemmaColumnName,
                    Localizer.Str("Source language word")));

                headerBldr.Append(HeaderHtmlEnding);
                headerBldr.AppendFormat("</div></th>");
                // Theme tokens in the assembled markup are replaced last so that themed values
                // apply to every part of the header.
                return Theme.Current.ReplaceTokens(headerBldr.ToString());
            }
        }

        protected abstract void LaunchImageViewer(string imageId);
        internal abstract void LaunchArticleViewer(string imageId);

        #region Overridable properties
        /// <summary>
        /// Derived tabs may insert markup before the expand-all toggle; the default adds nothing.
        /// </summary>
        protected virtual string HeadingHtmlPrefix
        {
            get { return ""; }
        }

        /// <summary>
        /// Derived tabs may append markup after the lemma header; the default adds nothing.
        /// </summary>
        protected virtual string HeaderHtmlEnding
        {
            get { return ""; }
        }

        /// <summary>
        /// When true, the found and translation columns are left out of both the header and the CSS
        /// grid, and the close link closes the overlay.
        /// </summary>
        protected virtual bool InOverlayMode
        {
            get { return false; }
        }

        /// <summary>
        /// Raised only for focusin and focusout events from the list's HTML editor.
        /// </summary>
        public event HtmlEventHandler FocusChanged;

        /// <summary>
        /// Gets the key that is used to determine if the assessment has been given for the current search results containing the specified word.
        /// </summary>
        private string CurrFilterAssessmentKey
        {
            get
            {
                // Key format is "lemma-senses-tabId-languageTag"; a null scripture text or
                // language leaves the last part empty, and GetAssessmentKey appends "-word".
                return this.MarbleForm.FilteredLemma + "-" +
                       this.MarbleForm.FilteredSenses + "-" + TabId + "-" +
                       (MarbleForm.ScriptureText?.Language?.LanguageTag);
            }
        }
        #endregion Overridable Methods

        #region Abstract Methods
        /// <summary>
        /// Called for both expand and collapse links with the row id parsed from the link.
        /// </summary>
        protected abstract void ExpandCollapseRow(int rowid);
        protected abstract void ExpandAll(bool expand);

        protected abstract void SortItems();
        public abstract void FilterChanged(FilterChangedEventArgs e);
        public abstract void ReferenceChanged();
        public abstract void Clear();

        /// <summary>
        /// Called by RenderItem only for indices from 0 to ItemCount - 1.
        /// </summary>
        protected abstract string GetItemHtml(int index);
        #endregion Abstract Methods

        #region Constructor
        /// <summary>
        /// Sets the owning form before anything else, because HeaderHtml and GetCSS both read it
        /// while the list control is being configured.
        /// </summary>
        protected MarbleTabBase(MarbleForm owningForm)
        {
            // Mirrors the UI localization's reading direction on this control.
            RightToLeft = Localizer.RightToLeft ? RightToLeft.Yes : RightToLeft.No;
            MarbleForm = owningForm;
            lemmaColumnName = Localizer.Str("Source language");
            glossColumnName = Localizer.Str("Gloss");
            // Column titles are localized once here and reused by each header rebuild.
            foundColumnName = " ";

            termLocalizations = TermLocalizations.Localizations;
            Dock = DockStyle.Fill;
            Margin = Padding.Empty;
            Padding = Padding.Empty;

            // The list is configured before the handlers and page resources are attached, and is
            // added to Controls only at the end of the constructor.
            listControl = new HtmlVirtualListControl
            {
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
                BackColor = Color.White,
                Dock = DockStyle.Fill,
                Location = new Point(0, 0),
                Name = GetType().Name,
                Size = new Size(284, 261),
                TabIndex = 0,
                ForceArrowCursor = false,
                HeaderHtml = "",
                Margin = new Padding(2),
                SelectionMode = SelectionMode.One,
                MinItemHeight = 20,
                AllowMouseInteraction = true,
                ScrollWhenSelecting = false
            };
            ((IHtmlEditorAdaptorEvents)listControl.HtmlEditor).BeforeNavigate += BeforeNavigate;
            ((IHtmlEditorAdaptorEvents)listControl.HtmlEditor).HtmlEvent += BeforeHtmlEvent;
            // RenderItem supplies each row's HTML on demand from the list.
            listControl.RenderItem += RenderItem;
            // All page functions are joined into one script, so each row and header link can call
            // them by name.
            listControl.JavaScript = ToggleSortFunction + ExpandAllFunction + ExpandFunction +
                                     CollapseFunction + LaunchViewerFunction + ToggleDipslayFunction + CloseFunction;
            listControl.Css = GetCSS();
            // The header is built after MarbleForm has been assigned, since HeaderHtml returns an
            // empty string without a form.
            listControl.HeaderHtml = HeaderHtml;
            // The zoom helper wraps the list's editor; after a zoom change the selected row is
            // scrolled back into view.
            zoomEditHelper = HtmlZoomHelper.Setup(listControl.HtmlEditor, listControl);
            zoomEditHelper.ZoomChanged += (sender, args) => listControl.ScrollSelectedIntoView();
            Controls.Add(listControl);

            // A temporary Graphics object is used only to read the DPI and is disposed at once.
            var g = CreateGraphics();
            dpi = g.DpiX;
            g.Dispose();

            // Subscribes to a static event, so the handler is removed in Dispose to stop redraws
            // of a disposed tab.
            assessmentManager = UserAssessmentManager.Get();
            BiblicalTermsAccess.DisplaySettingsChanged += BiblicalTerms_DisplaySettingsChanged;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Always rebuilds the CSS, since font sizes, shown columns and theme may have changed; the
        /// header is rebuilt only when asked or when data changed; then every row is redrawn.
        /// </summary>
        public virtual void RedrawContent(bool dataChanged, bool redrawHeader)
        {
            listControl.Css = GetCSS();
            // Uses the non-short-circuit operator on two bools, which gives the same result as ||
            // here.
            if (redrawHeader | dataChanged) //handles the sort change while header just redrawn if show term id
            {
                listControl.HeaderHtml = HeaderHtml;
            }
            listControl.RedrawItems();
            // Re-attaches the zoom helper to the list's editor after the rows are redrawn.
            listControl.HtmlEditor.SetEditDesigner(zoomEditHelper);
        }

        /// <summary>
        /// Adds a media viewer's HTML editor as a child control of this tab.
        /// </summary>
        public void AddViewer(HtmlEditorAdaptor htmlEditor)
        {
            Controls.Add(htmlEditor);
        }

        /// <summary>
        /// Removes the viewer from Controls and disposes it, so callers must not use the editor
        /// afterwards.
        /// </summary>
        public virtual void RemoveViewer(HtmlEditorAdaptor htmlEditor)
        {
            Controls.Remove(htmlEditor);
            htmlEditor.Dispose();
        }

        /// <summary>
        /// Height and width of the tab, exposed for media viewers that size themselves within it.
        /// </summary>
        public int GetHeight()
        {
            return Height;
        }

        public int GetWidth()
        {
            return Width;
        }

        /// <summary>
        /// Derived tabs return grouped image IDs a media viewer can step through from the current
        /// image.
        /// </summary>
        public abstract List<List<string>> GetImageIdsInScope(int parentDisplayIndex, string currImageId,
            MediaViewer viewer);

        /// <summary>
        /// Default does nothing; the close link calls this only when InOverlayMode is true.
        /// </summary>
        internal virtual void CloseOverlay()
        {
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // Unsubscribes from the static display-settings event.
            BiblicalTermsAccess.DisplaySettingsChanged -= BiblicalTerms_DisplaySettingsChanged;
        }

        /// <summary>
        /// Joins with the separator and a space, so ',' with "a" and "b" gives "a, b"; null gives
        /// an empty string.
        /// </summary>
        protected static string JoinListItems(IEnumerable<string> items, char separator)
        {
            if (items == null)
                return "";
            return string.Join(separator + " ", items);
        }

        /// <summary>
        /// The abbreviation's definition becomes the link's hover title and the abbreviation itself
        /// is the link text.
        /// </summary>
        protected static string CreateAbbreviationLink(string abbrev)
        {
            var linkBldr = new StringBuilder();
            linkBldr.Append("<a class='abbr' title='");
            linkBldr.Append(MarbleDataAccess.Default.GetDefinitionForAbbrev(abbrev));
            linkBldr.Append("'>" + abbrev + "</a>");
            return linkBldr.ToString();
        }

        /// <summary>
        /// Turns the style markers in the text into the matching HTML tags.
        /// </summary>
        protected static string HandleStyles(string text)
        {
            // End markers must go first: "|bword|b*" becomes "|bword</b>" and then "<b>word</b>",
            // whereas replacing start markers first would turn "|b*" into "<b>*".
            text = endStyleRegex.Replace(text, "</$1>");
            return startStyleRegex.Replace(text, "<$1>");
        }

        private string GetAssessmentKey(string word)
        {
            // Ties a helpfulness answer to the current filter, tab, language and the specific
            // word.
            return CurrFilterAssessmentKey + "-" + word;
        }

        /// <summary>
        /// Adds the "Was this helpful?" links for an expanded item while filtering by a word.
        /// </summary>
        protected void AppendUserFeedbackHtml(StringBuilder defBldr, bool itemExpanded, string word)
        {
            // Feedback links appear only on expanded items while a lemma filter is active.
            if (!itemExpanded || string.IsNullOrEmpty(MarbleForm.FilteredLemma))
                return;

            // A missing assessment leaves both radio spans unclicked; true marks "Yes" and false
            // marks "No".
            bool? assessment = assessmentManager.GetAssessment(GetAssessmentKey(word));
            string helpfulClass = assessment.HasValue && assessment.Value ? "clickedradio" : "unclickedradio";
            string unhelpfulClass = assessment.HasValue && !assessment.Value ? "clickedradio" : "unclickedradio";
            defBldr.Append("<div class='feedback'>" + Localizer.Str("Was this helpful?") +
                           "  <a href='assessment:helpful:" + word + "'><span class='" + helpfulClass + "'>&nbsp;</span> " +
                           Localizer.Str("Yes") + "</a>  <a href='assessment:unhelpful:" + word + "'><span class='" +
                           unhelpfulClass + "'>&nbsp;</span> " + Localizer.Str("No") + "</a>");
            // The optional feedback link is offered only after the user has answered yes or no.
            if (assessment.HasValue)
            {
                defBldr.Append("&nbsp;&nbsp;&nbsp; <a href='assessment:feedback:" + word + "'>" +
                               Localizer.Str("Give feedback…&nbsp;(optional)") + "</a>");
            }
            defBldr.Append("</div>");
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Redraws rows and CSS without forcing a header rebuild when biblical-term display
        /// settings change.
        /// </summary>
        private void BiblicalTerms_DisplaySettingsChanged()
        {
            RedrawContent(false, false);
        }

        /// <summary>
        /// Renders the item at the requested index, or a message when there are no items to show.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void RenderItem(object sender, HtmlVirtualListItemRenderEventArgs e)
        {
            // When there are no items, index 0 shows one explanatory message instead of a row,
            // spanning three columns.
            if (e.Index == 0 && ItemCount == 0)
            {
                string clickMessage = Localizer.Str("Click the X in the colored box above to stop filtering by word/phrase.");
                String messageText;
                // No word filter: the tab has no data for the selected scope.
                if (MarbleForm.FilteredLemma == null)
                {
                    messageText = String.Format(Localizer.Str("No {0} data for {1}."), ResourceName, MarbleForm.SelectedScopeName);
                    messageText += "<br>" + Localizer.Str("Go to another tab.");
                }
                else if (FilteredWordInRange())
                {
                    // The filtered word occurs in scope but this tab has nothing for it, so the
                    // message suggests clearing the filter or changing tabs.
                    messageText = String.Format(Localizer.Str("No {0} data for {1} ({2})."), ResourceName, MarbleForm.FilteredTranslit, MarbleForm.FilteredLemma);
                    messageText += "<br>" + clickMessage;
                    messageText += "<br>" + Localizer.Str("Or, go to another tab.");
                }
                else
                {
                    // Otherwise the word, or the selected sense when the filter came from a sense,
                    // does not occur in the scope, so the message suggests another verse or
                    // chapter.
                    var wordTerm = Localizer.Str("word");
                    var senseTerm = Localizer.Str("selected sense of");
                    messageText = String.Format(Localizer.Str("The {0} {1} ({2}) does not occur in {3}."),
                        MarbleForm.FilterClickedFrom == MarbleForm.FilterOrigin.FromSense ? senseTerm : wordTerm,
                        MarbleForm.FilteredTranslit, MarbleForm.FilteredLemma, MarbleForm.SelectedScopeName);
                    messageText += "<br>" + clickMessage;
                    messageText += "<br>" + Localizer.Str("Or, go to another verse/chapter.");
                }
                e.Html = "<td colspan='3' class='altmessage'>" + messageText + "</td>";
                return;
            }

            // Indices outside the item range get no HTML.
            if (e.Index < 0 || e.Index >= ItemCount)
                return;

            e.Html = GetItemHtml(e.Index);
        }

        private bool FilteredWordInRange()
        {
            // True when the current chapter has at least one lexical link in scope that matches
            // the lemma, senses and filter origin.
            return (MarbleForm.currentChapter.GetLinksInScope(MarbleForm.Reference,
                        MarbleForm.SelectedScope, MarbleLinkType.Lexical, MarbleForm.FilteredLemma, MarbleForm.FilteredSenses,
                        MarbleForm.FilterClickedFrom)).Any();
        }

        /// <summary>
        /// Dispatches every navigation from the page by its target; the first matching prefix wins,
        /// so order matters where one name starts with another, such as "expand.php" after
        /// "expandall.php".
        /// </summary>
        private void BeforeNavigate(object s, BeforeNavigateEventArgs e)
        {
            // Always cancelled so the embedded page never leaves the generated HTML.
            e.Cancel = true;

            string val;
            if (StringUtils.ParseUrl(e.Target, "close.php", out val))
            {
                if (InOverlayMode)
                    CloseOverlay();
                return;
            }

            // Nothing to act on when the list is empty.
            if (listControl.ItemCount == 0)
                return;

            string dat;
            // Sort links reach here, but no action is taken.
            if (StringUtils.ParseUrl(e.Target, "sortby.php", out dat))
            {
                // Clicking a column header does not change anything here.
            }
            else if (StringUtils.ParseUrl(e.Target, "expandall.php", out dat))
            {
                // expand all rows
                ExpandAll(!IsExpanded);

                // update the header
                listControl.HeaderHtml = HeaderHtml;

                // reload the listControl
                listControl.Reload();
            }
            else if (StringUtils.ParseUrl(e.Target, "expand.php", out dat))
            {
                // Scrolls the selected row into view before expanding it.
                listControl.ScrollSelectedIntoView();
                ExpandCollapseRow(int.Parse(dat));
            }
            else if (StringUtils.ParseUrl(e.Target, "collapse.php", out dat))
            {
                ExpandCollapseRow(int.Parse(dat));
            }
            else if (StringUtils.ParseUrl(e.Target, "launchViewer.php", out dat))
            {
                LaunchImageViewer(dat);
            }
            else if (StringUtils.ParseUrl(e.Target, "translitfilter", out val))
            {
                HandleFilteringOnTerm(val);
            }
            else if (StringUtils.ParseUrl(e.Target, "lemmafilter", out val))
            {
                HandleFilteringOnTerm(val);
            }
            else if (StringUtils.ParseUrl(e.Target, "goto", out val))
            {
                if (MarbleForm == null)
                    return;
                // Uses the current project's versification, or the default when there is no
                // project; "%20" is turned back into spaces before parsing.
                VerseRef reference = new VerseRef(MarbleForm.CurrentScrText?.Settings.Versification ?? VerseRef.defaultVersification);
                reference.Parse(val.Replace("%20", " "));
                MarbleForm.Reference = reference;
            }
            else if (StringUtils.ParseUrl(e.Target, "selectword", out val))
            {
                // The first nine characters are parsed as the integer form of a verse reference in
                // the original versification.
                var updatedCv = new VerseRef(int.Parse(val.Substring(0, 9)), ScrVers.Original);
                // If the token is found the word is selected; otherwise only the reference is
                // moved.
                var token = MarbleForm.CurrentScrText.FindToken(val);
                if (token != null)
                {
                    MarbleForm.SelectWord(updatedCv, token.Id);
                }
                else
                {
                    MarbleForm.Reference = updatedCv;
                }
            }
            else if (StringUtils.ParseUrl(e.Target, "seealso", out val))
            {
                if (MarbleForm == null)
                    return;
                LaunchArticleViewer(val);
            }
            else if (StringUtils.ParseUrl(e.Target, "show", out val))
            {
                if (MarbleForm == null)
                    return;
                // Shows irrelevant meanings and stores the choice in user settings so it persists;
                // "hide" below does the reverse.
                this.MarbleForm.hideIrrelevantMeanings = false;
                Paratext.Properties.Settings.Default.MarbleHideIrrelevantMeanings = false;
                listControl.RedrawItems();
            }
            else if (StringUtils.ParseUrl(e.Target, "hide", out val))
            {
                if (MarbleForm == null)
                    return;
                this.MarbleForm.hideIrrelevantMeanings = true;
                Paratext.Properties.Settings.Default.MarbleHideIrrelevantMeanings = true;
                listControl.RedrawItems();
            }
            else if (StringUtils.ParseUrl(e.Target, "editrenderings", out val))
            {
                // Renderings need a tracked project; the term must already be in the form's terms
                // list.
                if (MarbleForm?.TrackedProject == null)
                    return;

                string termId = Uri.UnescapeDataString(val);
                var term = MarbleForm.TermsList.GetIfPresent(termId);
                if (term != null)
                    EditRenderings(term);
            }
            else if (StringUtils.ParseUrl(e.Target, "addterm", out val))
            {
                // Adding a term also needs a tracked project; the ID is looked up among the major
                // biblical terms.
                if (MarbleForm?.TrackedProject == null)
                    return;

                string termId = Uri.UnescapeDataString(val);
                var term = majorBiblicalTerms.GetIfPresent(termId);
                if (term == null)
                {
                    Debug.Fail("How did we get an ID that represents no current term?");
                    return;
                }

                // Cancelling the renderings dialog stops here, so nothing is added.
                if (!EditRenderings(term))
                    return;

                if (MarbleForm.TermsList.GetIfPresent(term.Id) != null)
                    return; // No need to ask user about adding it again, if it already has been added!

                string alertTitle = string.Format(Localizer.Str("Add to project biblical terms ({0})?"), MarbleForm.TrackedProject.Name);
                string alertMsg = Localizer.Str("This term is not currently in your project's list of " +
                    "starred Biblical Terms. Do you want to add it?");
                // Only a positive answer adds the term, after which the terms list is saved at
                // once.
                if (Alert.Show(this, alertMsg, alertTitle, AlertButtons.YesNo, AlertLevel.Question,
                        AlertDefaultButton.Button1, false) != AlertResult.Positive)
                    return;

                MarbleForm.TermsList.Add(term);
                MarbleForm.TermsList.Save();
            }
            else if (StringUtils.ParseUrl(e.Target, "assessment", out val))
            {
                // The value is split on colons; the first part picks the action and the second is
                // the word used in the assessment key.
                var parameters = Uri.UnescapeDataString(val).Split(new[] { ":" }, StringSplitOptions.None).ToArray();
                var instanceString = GetAssessmentKey(parameters[1]); // Word/lemma
                // "feedback" opens the problem report with a context line of tab, filter and word;
                // a missing assessment is reported as bad resources.
                if (parameters[0] == "feedback")
                {
                    var assessment = assessmentManager.GetAssessment(instanceString);
                    if (!assessment.HasValue)
                        Trace.TraceInformation("Unexpected null value from AssessmentManager.GetAssessment()!");
                    var feedbackType = assessment.HasValue && assessment.Value ? FeedbackType.GoodResources : FeedbackType.BadResources;
                    ReportProblemForm.Display(MainForm.Current, feedbackType, TabContextLabel + " > " +
                                              MarbleForm.FilteredTranslit + " (" + MarbleForm.FilteredLemma + ", " +
                                              MarbleForm.FilteredSenses + ", " + parameters[1] + ")\r\n" +
                                              $"Filter scope: {MarbleForm.SelectedScope}");
                }
                else if (parameters[0] == "unhelpful")
                {
                    // Each answer is saved at once and the rows redrawn so the radio markers
                    // update, then the usage is tracked.
                    assessmentManager.SetAssessment(instanceString, false);
                    assessmentManager.Save();
                    listControl.RedrawItems();

                    UsageTracker.TrackUsage("ResourceAssessment", instanceString, "Unlike", null);
                }
                else if (parameters[0] == "helpful")
                {
                    assessmentManager.SetAssessment(instanceString, true);
                    assessmentManager.Save();
                    listControl.RedrawItems();

                    UsageTracker.TrackUsage("ResourceAssessment", instanceString, "Like", null);
                }

            }
            else if (StringUtils.ParseUrl(e.Target, "displaylemma", out val) || StringUtils.ParseUrl(e.Target, "displaycat", out val))
            {
                // Lemma and category links open the article viewer with the unescaped value; the
                // next two append ":dictionary" or ":entrycode" first.
                LaunchArticleViewer(Uri.UnescapeDataString(val));
            }
            else if (StringUtils.ParseUrl(e.Target, "displaydomain", out val))
            {
                LaunchArticleViewer(Uri.UnescapeDataString(val + ":dictionary"));
            }
            else if (StringUtils.ParseUrl(e.Target, "entrycode", out val))
            {
                LaunchArticleViewer(Uri.UnescapeDataString(val + ":entrycode"));
            }
            else if (StringUtils.ParseUrl(e.Target, "findusage", out val))
            {
                HandleFindingSenseOccurrences(val);
            }
        }

        private void BeforeHtmlEvent(object s, HtmlEventArgs e)
        {
            // Other HTML events are ignored.
            if (e.Event.EventType == "focusin" || e.Event.EventType == "focusout")
                FocusChanged?.Invoke(s, e);
        }

        /// <summary>
        /// Opens the renderings editor for the term and returns true only when the user accepts,
        /// after saving the renderings.
        /// </summary>
        private bool EditRenderings(Term term)
        {
            TermRendering rendering = MarbleForm.TermRenderings.GetRendering(term.Id);
            TermLocalization localization = termLocalizations.GetTermLocalization(term.Id);

            ScrText settingsScrText = MarbleForm.TrackedProject.SettingsScrText;
            // The last argument is true when the tracked project takes its settings from a
            // different project; the using block disposes the dialog in every case.
            using (IModalWindow editDlg = (IModalWindow)BiblicalTermsAccess.CreateRenderingsEditWindow(
                this.MarbleForm.TermRenderings, term, rendering.RenderingsEntries, rendering, MarbleForm.TermsList,
                settingsScrText, localization, false, MarbleForm.TrackedProject.Guid != settingsScrText.Guid))
            {
                if (editDlg.ShowModalWindow(this) == AlertResult.Positive)
                {
                    this.MarbleForm.TermRenderings.Save();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Creates and shows a pop-up context menu for copying the original-language word, its lemma
        /// and their transliterations to the clipboard.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void populateContextMenu(object sender, HtmlEventArgs e)
        {
            // set to true if the Old Testament
            var isHebrew = Canon.IsBookOT(MarbleForm.Reference.BookNum);
            // characters to remove to clean up
            var charsToClean = new[] { "[", "]" };
            // Having some values is sufficient for whichever language is assigned when the inevitable
            // change request comes in, but we should rely on values in the data, not values hard-
            // coded in the UI.
            string source = null;
            // Each value stays null when its source is not found in the clicked HTML.
            string transliteration = null;
            string lemma = null;
            string lemmaTransliteration = null;
            // Get the outerHtml (if any) of the element that was clicked, or of its parent.
            string outerHtml = GetOuterHtml(e.Event.SrcElement);
            // Nothing to offer when no usable HTML is found, including when GetOuterHtml returns
            // null.
            if (string.IsNullOrEmpty(outerHtml))
                return;

            // Check for the presence of a valid HTML anchor (the part of the text that is hyperlinked.
            // This will give us the surface form with its transliteration, and lemma with transliteration.
            var match = Regex.Match(outerHtml, "<a href=.lemmafilter(?:.*?:)(?:.*?)\\|(tnbr[^>)]*?).>.*?<\\/a>");
            // Looks for a lemma-filter link first, then a transliteration-filter link; group 1
            // captures the token id that starts with "tnbr".
            if (string.IsNullOrEmpty(match.Value))
                match = Regex.Match(outerHtml, "<a href=.translitfilter(?:.*?:)(?:.*?)\\|(tnbr[^>)]*?).>[^<]*?<\\/a>");
            var bookChapterVerse = match.Groups[1].Value;

            // Without a token id, falls back to text of original-script characters followed by a
            // parenthesised transliteration.
            if (string.IsNullOrEmpty(bookChapterVerse))
            {
                var translitSnippet = Regex.Match(outerHtml,
                    ">([\\u0370-\\u03FF\\u0590-\\u05FF\\u1F00-\\u1FFF ()]+?)<[^(]*?\\((.+?)\\)<");
                // The captured text must also match the form's Unicode pattern; otherwise no menu
                // is shown.
                if (!translitSnippet.Success || !Regex.IsMatch(translitSnippet.Groups[1].Value, MarbleForm.UnicodeCharRegex))
                    return;
                lemma = translitSnippet.Groups[1].Value;
                lemmaTransliteration = translitSnippet.Groups[2].Value;
            }
            else
            {
                // With a token id the derived tab supplies the word values; the base
                // implementation returns null, which ends here.
                var wordValues = GetDisplayedWordValues(bookChapterVerse);
                if (wordValues == null)
                    return;
                source = wordValues.SourceText;
                // Square brackets are removed from Greek surface forms before transliteration;
                // Hebrew text is kept as is.
                if (!isHebrew)
                    source = StringUtils.ReplaceAll(source, charsToClean, "");
                transliteration = MarbleForm.TransliterateWord(source);
                lemma = wordValues.Lemma;
                lemmaTransliteration = MarbleForm.TransliterateWord(lemma);
            }

            // The menu needs at least a lemma or a surface form.
            if (String.IsNullOrEmpty(lemma) && String.IsNullOrEmpty(source))
                return;
            string originalScript = isHebrew ? Localizer.Str("Hebrew ({0})") : Localizer.Str("Greek ({0})");
            string transliterationPlural = Localizer.Str("Transliteration ({0})");
            // Add a context (pop-up) menu.
            menu = new ContextMenuStrip();
            //only add surface form if it's different than the lemma
            if (source != lemma && !string.IsNullOrEmpty(source) && !string.IsNullOrEmpty(transliteration))
            {
                // When added, this is the first item, so index 0 reaches its submenu.
                menu.Items.Add(Localizer.Str("Copy surface form"));
                // Submenu with original font and transliteration
                ((ToolStripMenuItem)menu.Items[0]).DropDownItems.Add(String.Format(originalScript, source), null,
                    (o, args) => { ParatextUtils.CopyToClipboard(source, TextDataFormat.UnicodeText); });
                ((ToolStripMenuItem)menu.Items[0]).DropDownItems.Add(String.Format(transliterationPlural, transliteration), null,
                    (o, args) => { ParatextUtils.CopyToClipboard(transliteration, TextDataFormat.UnicodeText); });
            }

            if (!String.IsNullOrEmpty(lemma) && !String.IsNullOrEmpty(lemmaTransliteration))
            {
                menu.Items.Add(Localizer.Str("Copy lemma"));
                // The lemma item may be first or second, so its index is taken from the current
                // count.
                int ndx = menu.Items.Count - 1;
                // Submenu with lemma and transliteration
                ((ToolStripMenuItem)menu.Items[ndx]).DropDownItems.Add(String.Format(originalScript, lemma), null,
                    (o, args) => { ParatextUtils.CopyToClipboard(lemma, TextDataFormat.UnicodeText); });
                ((ToolStripMenuItem)menu.Items[ndx]).DropDownItems.Add(String.Format(transliterationPlural, lemmaTransliteration), null,
                    (o, args) => { ParatextUtils.CopyToClipboard(lemmaTransliteration, TextDataFormat.UnicodeText); });
            }

            // Show the menu
            menu.Show(Control.MousePosition);
        }

        /// <summary>
        /// Retrieves the outer html of the parent of the srcElement, or of its grandparent when the parent
        /// holds no filter link.
        /// </summary>
        /// <param name="sourceElement"></param>
        /// <returns>The HTML found, or null if it contains the closing body tag.</returns>
        protected virtual string GetOuterHtml(IHTMLElement sourceElement)
        {
            // Starts from the clicked element's parent; a missing parent gives null.
            var html = sourceElement?.parentElement?.outerHTML;
            if (String.IsNullOrEmpty(html))
                return html;
            // Moves up to the grandparent when the parent holds neither filter link.
            if (!html.Contains("lemmafilter") && !html.Contains("translitfilter"))
            {
                html = sourceElement.parentElement.parentElement?.outerHTML;
                if (String.IsNullOrEmpty(html))
                    return html;
            }

            // HTML containing the closing body tag means the search reached the whole document, so
            // null is returned.
            var closeBody = Regex.Match(html, "</body>");
            if (closeBody.Success)
                return null;

            return html;
        }

        /// <summary>
        /// Reads the CSS template from disk and fills its placeholders with grid columns, fonts,
        /// sizes and paddings for the current display options.
        /// </summary>
        internal string GetCSS()
        {
            var path = Path.Combine(ParatextInfo.BaseFolder, "Marble", "MarbleBottomPane.css");
            var css = File.ReadAllText(path);
            // controlsStartAt and spanColCount fill the narrow-screen placeholders; each shown
            // optional column shifts the start or widens the span.
            int controlsStartAt = 2;
            int spanColCount = 1;

            // tnFound is column width with size of found status column based on content
            string gridColumnDef = string.Format("{0}px ", expandColWidth);
            // The found column is wide when there is no current chapter and narrow otherwise.
            if (MarbleForm.IsFoundStatusShown && this is DictionaryTab && !InOverlayMode)
            {
                if (MarbleForm?.currentChapter == null)
                {
                    gridColumnDef += String.Format("{0}px ", missingChapterColWidth);
                }
                else
                {
                    gridColumnDef += string.Format("{0}px ", foundColWidth);
                }
                controlsStartAt++;
            }

            // Adjusts display depending on translations & status
            if (MarbleForm.AreTranslationsShown && !InOverlayMode)
            {
                // tnGloss is column width with size of original language words displayed
                gridColumnDef += string.Format("{0}px ", translationsColWidth);
                spanColCount++;
            }
            //Setting Column widths
            gridColumnDef += String.Format("{0}px ", lemmaColWidth); // tnLemma
            spanColCount++;
            // For example, with found and translations shown and a chapter loaded the definition
            // is "22px 22px 165px 165px auto 22px": 5 spaces, so 6 columns, start 3 and span 3;
            // with neither it is "22px 165px auto 22px", 4 columns, start 2 and span 2.
            gridColumnDef += String.Format("auto {0}px", countColWidth);

            //The number of columns is the number of spaces between gridTemplateColumns variables in CSS plus 1.
            int columnCount = gridColumnDef.Count(c => c == ' ') + 1;

            int maxTargetTextFontSize;
            // Without a scripture text, a base size of 12 is used for padding and its font
            // placeholders stay unchanged.
            if (MarbleForm.ScriptureText != null)
            {
                maxTargetTextFontSize = AdjustedSize(MarbleForm.ScriptureText.Language.FontSize, 1);
                css = css.Replace("RESOURCE_PROJECT_TEXT_FONT", "\"" + MarbleForm.ScriptureText.Language.FontName + "\"")
                    .Replace("GLOSS_TEXT_SIZE", string.Format("{0}pt", maxTargetTextFontSize));
            }
            else
                maxTargetTextFontSize = AdjustedSize(12, 1);

            // Rendering fonts are set only when a project is tracked.
            if (MarbleForm.TrackedProject != null)
            {
                int renderingFontSize = AdjustedSize(MarbleForm.TrackedProject.Language.FontSize, 1);
                css = css.Replace("TRACKED_PROJECT_TEXT_FONT", "\"" + MarbleForm.TrackedProject.Language.FontName + "\"").
                    Replace("RENDERING_TEXT_SIZE", string.Format("{0}pt", renderingFontSize));
            }

            // Original script uses 16pt and transliteration 10pt, clamped by AdjustedSize.
            int baseOriginalScriptPointSize = AdjustedSize(16, 1);
            int baseTransliterationted = AdjustedSize(10, 1);
            int translationPadding;
            int originalPadding;
            int extraLineHeight;
            GetTextPadding(baseOriginalScriptPointSize, baseTransliterationted, maxTargetTextFontSize,
                out translationPadding, out originalPadding, out extraLineHeight);

            // Placeholders containing shorter names are replaced before longer ones;
            // "NARROW_SCREEN_SPAN" is replaced before "NARROW_SCREEN_EXPANDED_SPAN", which it does
            // not occur inside.
            css = css.Replace("GRID_COLUMN_DEF", gridColumnDef)
                .Replace("NARROW_SCREEN_START", string.Format("{0}", controlsStartAt))
                .Replace("NARROW_SCREEN_SPAN", string.Format("{0}", spanColCount))
                .Replace("NARROW_SCREEN_EXPANDED_SPAN", string.Format("{0}", spanColCount + 1))
                .Replace("NUMBER_COLUMNS", string.Format("{0}", columnCount))
                .Replace("ORIGINAL_LANGUAGE_TEXT_SIZE", string.Format("{0}pt", baseOriginalScriptPointSize))
                .Replace("TRANSLITERATION_TEXT_SIZE", string.Format("{0}pt", baseTransliterationted))
                .Replace("TRANSLATIONS_PADDING", string.Format("{0}px", translationPadding))
                .Replace("ORIGINAL_PADDING", string.Format("{0}px", originalPadding))
                .Replace("EXPAND_MARGIN", string.Format("{0}px", (extraLineHeight + 5)))
                .Replace("STATUS_PADDING", string.Format("{0}px", (extraLineHeight + 7)));
            // Theme tokens are replaced last, as in HeaderHtml.
            return Theme.Current.ReplaceTokens(css);
        }

        /// <summary>
        /// Based upon user selections display, pick text padding - so text won't wrap, also determine extra padding when lines expanded
        /// </summary>
        /// <param name="originalSizePts"></param>
        /// <param name="transliterationSizePts"></param>
        /// <param name="translationSizePts"></param>
        /// <param name="translationPaddingPx"></param>
        /// <param name="originalPaddingPx"></param>
        /// <param name="extraLineHeightPx"></param>
        private void GetTextPadding(int originalSizePts, int transliterationSizePts, int translationSizePts,
            out int translationPaddingPx, out int originalPaddingPx, out int extraLineHeightPx)
        {
            // Translate point size to pixels, point => inches (1/72) => pixels (using dpi)
            int originalSizePx = (int)(originalSizePts * this.dpi / 72f);
            int transliterationSizePx = (int)(transliterationSizePts * this.dpi / 72f);
            int translationSizePx = (int)(translationSizePts * this.dpi / 72f);
            // Only the columns that are shown count toward the text height.
            int verticalFontSizePx = 0;
            int pixelOfText = 0;
            // Set our minimum value as pixels to ensure text won't wrap but will include white space above and below the text
            if (this.MarbleForm.IsOriginalScriptShown)
                pixelOfText = Math.Max(pixelOfText, originalSizePx);
            if (this.MarbleForm.IsTransliterationShown)
                pixelOfText = Math.Max(pixelOfText, transliterationSizePx);
            // At 96 DPI: 16pt gives 21px, 10pt gives 13px, 12pt gives 16px; with both shown,
            // height is max(21, 16, 22) = 22, translation padding 22 - (16 - 12) - 16 = 2,
            // original padding 22 - 21 = 1, extra line height 22 - 22 = 0.
            verticalFontSizePx = Math.Max(pixelOfText, translationSizePx);
            verticalFontSizePx = Math.Max(verticalFontSizePx, expandColWidth);

            // value used to padding for translation column:  only vertical space padding, add space if do not have same pixel height
            translationPaddingPx = verticalFontSizePx - translationSizePx > 0 ?
                verticalFontSizePx - Math.Max(0, (originalSizePts - translationSizePts)) - translationSizePx :
                0; // we take off translation size pts - could show without padding if don't need to align tops
                   // value used for padding for original column:  only vertical space padding, add space if do not have same pixel height
            originalPaddingPx = verticalFontSizePx - pixelOfText > 0 ? verticalFontSizePx - pixelOfText : 0;
            // value for display css for when several lines are expanded - add a pixel when original, if needed, for one translation
            // Combine and add if line height in pixels is taller than an original script with a transliteration(Needs extra padding between lines)
            extraLineHeightPx = verticalFontSizePx - expandColWidth > 0 ?
                verticalFontSizePx - expandColWidth : 0;
        }

        /// <summary>
        /// Add each column to the data
        /// </summary>
        /// <param name="tokenId">Unique ID for the token</param>
        /// <param name="language">Language of the word being shown, either "hebrew" or "greek"</param>
        /// <param name="transliteration">Transliterated word.</param>
        /// <param name="lemma">Lemma of the word in the source language</param>
        /// <param name="strBldr">StringBuilder that contains the display</param>
        protected void AppendSourceLanguage(string tokenId, string language, string transliteration, string lemma,
            StringBuilder strBldr)
        {
            //Add url hyperlink beginning to nonempty entries, needs ending anchor for closure
            MarbleToken currToken = MarbleForm.currentChapter.FindById(tokenId);
            // The clickable lemma-filter link wraps the word only when the token exists in the
            // current chapter; its value is lemma, lemma and token id separated by bars.
            if (currToken != null)
                strBldr.Append("<a href='lemmafilter:" + lemma + "|" + lemma + "|" + tokenId + "'>");
            strBldr.Append("<span class='original'>");

            // Original script and transliteration are each shown only when enabled.
            if (MarbleForm.IsOriginalScriptShown)
                strBldr.Append("<span class='lemma " + language + "'>" + lemma + "</span>");

            if (MarbleForm.IsTransliterationShown)
                strBldr.Append("<span class='translit'>" + GetOriginalTransliterationDisplay(transliteration) + "</span>");

            strBldr.Append("</span>");
            //Close anchor for clickability only when it contains a UID
            if (currToken != null)
                strBldr.Append("</a>");
        }

        /// <summary>
        /// Old Testament references get the Hebrew class with right-to-left direction; others get
        /// the Greek class.
        /// </summary>
        protected string GetOriginalScriptDisplay(string originalScriptText)
        {
            var originalBuilder = new StringBuilder();
            originalBuilder.Append("<span");
            originalBuilder.Append(Canon.IsBookOT(MarbleForm.Reference.BookNum)
                ? " class=\"definitionlemma hebrew\" dir='rtl'>"
                : " class=\"definitionlemma greek\">");
            originalBuilder.Append(originalScriptText);
            originalBuilder.Append("</span>");
            return originalBuilder.ToString();
        }

        protected string GetOriginalTransliterationDisplay(string transliteratedWord)
        {
            var replacement = new StringBuilder(transliteratedWord);
            // With original script also shown, "logos" becomes " (logos)"; otherwise the word is
            // returned unchanged.
            if (MarbleForm.IsOriginalScriptShown)
            {
                replacement.Insert(0, " (");
                replacement.Append(")");
            }
            return replacement.ToString();
        }

        /// <summary>
        /// Scales and clamps to 6 through 24 points: 12 stays 12, 30 becomes 24, 4 becomes 6.
        /// </summary>
        private int AdjustedSize(int baseFontSize, float zoomFactor)
        {
            return Math.Min(24, Math.Max(6, (int)(baseFontSize * zoomFactor)));
        }

        private void HandleFindingSenseOccurrences(string href)
        {
            if (MarbleForm == null)
                return;

            // The link value holds transliteration, sense start and length separated by bars;
            // non-numeric parts make int.Parse throw.
            var parameters = Uri.UnescapeDataString(href).Split('|');
            var translit = Uri.UnescapeDataString(parameters[0]);
            var startOfSense = int.Parse(parameters[1]);
            var length = int.Parse(parameters[2]);
            // The dictionary entry key is "dictionaryName:translit:length"; when no entry is found
            // nothing is searched.
            var dictionaryProject = MarbleDataAccess.Default.GetDictionaryProject(MarbleForm.Reference.BookNum);
            var defn = MarbleDataAccess.Default.GetEntry(
                string.Format("{0}:{1}:{2}", dictionaryProject.Name, translit, length));
            if (defn == null)
                return;

            // The predicate accepts every item, so no extra filtering is applied to the search.
            FindReplaceForm.PerformSourceWordSearch(MarbleForm, MarbleForm.CurrentScrText, null, defn,
                startOfSense, length, MarbleForm.UseTransliteratedForm, MarbleForm.Reference, marbleData => true);
        }

        private void HandleFilteringOnTerm(string href)
        {
            // Cannot jump to anything if the MarbleForm has been destroyed.
            if (MarbleForm == null)
                return;

            // Form data is cleared before the toggle check, so clicking the current word clears
            // data as well as the filter.
            MarbleForm.ClearData();

            // Parts are filter lemma, source compared with the current filter, token id, and an
            // optional "multiple" marker.
            var terms = Uri.UnescapeDataString(href).Split('|');
            var selectedId = Uri.UnescapeDataString(terms[2]);
            // Clicking the word that is already filtered turns the filter off.
            if (terms[1] == MarbleForm.FilteredSource)
            {
                MarbleForm.ClearFilter();
                return;
            }
            // The token id must exist in the current chapter; otherwise a warning is logged and
            // the filter stays cleared.
            var token = MarbleForm.currentChapter.FindById(selectedId);
            if (token == null)
            {
                Trace.TraceWarning("Could not find matching token: {0}", Uri.UnescapeDataString(href));
                return;
            }
            // A new word filter drops any sense filter and records which kind of tab started it.
            MarbleForm.ClearSenseFilter();

            MarbleForm.FilterClickedFrom = this is DictionaryTab ? MarbleForm.FilterOrigin.DictionaryTab :
                MarbleForm.FilterOrigin.OtherTab;

            MarbleForm.FilteredLemma = terms[0];
            MarbleForm.FilteredTokenId = selectedId;
            MarbleForm.FilteredSource = token.SourceText;
            // Fewer than four parts, or a fourth part other than "multiple", marks the occurrence
            // as unique.
            var isUniqueOcurrence = !(terms.Length > 3 && terms[3] == multipleTokens);
            MarbleForm.SetActiveTerm(token, isUniqueOcurrence);
            // Derived tabs update their items before the redraw and display reload.
            FilterChanged(new FilterChangedEventArgs(terms[0]));

            RedrawContent(false, false);
            MarbleForm.ReloadDisplay();
        }

        /// <summary>
        /// The escaped column name is both the visible text and the togglesort argument; the title
        /// attribute is written only when a tooltip is given.
        /// </summary>
        private static string CreateSortableSpan(string id, string headingClass, string columnName, string tooltip = "")
        {
            var headerBldr = new StringBuilder();
            columnName = StringUtils.EscapeHtml(columnName);
            //if there is a string passed then we put the attribute in
            if (!string.IsNullOrEmpty(tooltip))
            {
                headerBldr.AppendFormat("<span id='{0}' class='{1}' onclick=\"togglesort('{2}')\" title='{3}'>{4}", id, headingClass,
                    columnName, tooltip, columnName);
            }
            else
            {
                headerBldr.AppendFormat("<span id='{0}' class='{1}' onclick=\"togglesort('{2}')\">{3}", id, headingClass, columnName, columnName);
            }

            headerBldr.Append("</span>");
            return headerBldr.ToString();
        }

        /// <summary>
        /// Derived tabs return the word values for a token id; the base returns null, so
        /// populateContextMenu shows no menu for token links.
        /// </summary>
        protected virtual DisplayedWordValues GetDisplayedWordValues(string id)
        {
            return null;
        }
        #endregion Methods

        #region designer
        /// <summary>
        /// Creates the theme extender inside BeginInit/EndInit and sets the control name while
        /// layout is suspended.
        /// </summary>
        private void InitializeComponent()
        {
            this.theme = new ThemeExtender();
            ((System.ComponentModel.ISupportInitialize)(this.theme)).BeginInit();
            this.SuspendLayout();
            // 
            // MarbleTabBase
            // 
            this.Name = "MarbleTabBase";
            ((System.ComponentModel.ISupportInitialize)(this.theme)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
