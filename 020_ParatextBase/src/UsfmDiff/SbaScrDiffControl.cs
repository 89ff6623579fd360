/*
 * Shows two columns of modification items (UsfmModify) from a newer and an older source for one
 * chapter, marks word-level differences, and lets the user step through them. LoadAdditions stores
 * the settings, builds the CSS and calls GenerateDifferences. That method pairs newer and older
 * items by Guid and diffs each pair's USFM in ProcessDifference. GenerateXmlForDifferences then
 * writes a Differences document of Row elements, which the embedded XSLT turns into HTML inside
 * xmlDisplay, carrying showBorder and the previous/current type fields from row to row, so rows
 * must be built in order. NextDiff and PrevDiff walk navigationDifferences, find each difference
 * by an HTML comment "diffid:<id>", highlight its row, and move on to other chapters or books when
 * the current chapter runs out.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Xsl;
using Paratext.FormattedEditor;
using Paratext.Data;
using Paratext.Data.StudyBible;
using Paratext.Data.UsfmDiff;
using Paratext.InternalShared.ScriptureEditor;
using Paratext.Base.AutoReplace;
using NetLoc;
using quavitra;
using ParatextBase;
using PtxUtils;
using PtxUtils.Progress;
using SIL.Scripture;
using UsfmToken = Paratext.Data.UsfmToken;

namespace Paratext.Base.UsfmDiff
{
    /// <summary>
    /// Implements IDiffControl for viewing modifications rather than editing text: Selection and
    /// View return null, SetSelection throws NotSupportedException and PromptAndSave always returns
    /// true.
    /// </summary>
    class SbaScrDiffControl : UserControl, IDiffControl
    {
        /// <summary>
        /// Queried by GenerateUsfmModifyList. ProcessDifference puts the newer revision's items on
        /// the left only when isLeftNewerThanRight is true.
        /// </summary>
        private IGetAdditions usfmModifyNewer;
        private IGetAdditions usfmModifyOlder;
        /// <summary>
        /// Lists cached per book. GenerateUsfmModifyList refills them only when they are empty,
        /// when the book of cachedUsfmModifyReference differs from the one asked for, or when a
        /// refresh is forced.
        /// </summary>
        private List<UsfmModify> cachedUsfmModifyNewer;
        private List<UsfmModify> cachedUsfmModifyOlder;
        private VerseRef cachedUsfmModifyReference;

        /// <summary>
        /// When true, GenerateXmlForDifferences drops every row that has no diffid marker or whose
        /// two sides render identical USX.
        /// </summary>
        private bool hideUnchangedParagraph;

        private ScrText scrText;
        private VerseRef reference;
        /// <summary>
        /// Decides which revision goes in which column. ProcessDifference swaps each pair and its
        /// XML when this is false, and GetAdditionToDisplay and GenerateXmlForUsx use it to tell
        /// restored text from new replacements.
        /// </summary>
        private bool isLeftNewerThanRight;
        private DiffChangeStyle displayStyle;
        private bool showBorder;
        /// <summary>
        /// Kept in descending SortValue order. GenerateXmlForDifferences prepends each row, so the
        /// HTML ends up in ascending order.
        /// </summary>
        private List<SbaUsfmDiffDisplay> differences;
        /// <summary>
        /// The entries of differences that carry a DifferenceId, reversed into document order so
        /// index 0 is the topmost navigable difference. Rebuilt on every LoadAdditions.
        /// </summary>
        private List<SbaUsfmDiffDisplay> navigationDifferences;
        /// <summary>
        /// Index into navigationDifferences of the selected difference. -1 means nothing has been
        /// selected since the last load: NextDiffElement then starts at 0 and PrevDiffElement
        /// searches from the caret.
        /// </summary>
        private int curDiffIndex = -1;
        /// <summary>
        /// OuterXml of the type element last written on each side. A change from previous to
        /// current forces a Type element and a border; null means the previous row had nothing on
        /// that side.
        /// </summary>
        private string previousTypeLeft = "";
        private string previousTypeRight = "";
        private string currentTypeLeft = "";
        private string currentTypeRight = "";
        /// <summary>
        /// Difference id waiting to be selected. SelectDiffNode sets it, FindDiffNode clears it
        /// once the comment node is found, and XmlLoadComplete retries it when new HTML has loaded.
        /// </summary>
        private string diffIdToSelect = "";

        /// <summary>
        /// Highlight Invisible Characters in the text.
        /// </summary>
        /// <remarks>Possible values:<br/>
        /// checked/true = Show marks when the viewer is active and the source author or user options are set to reveal.<br/>
        /// indeterminate/null = Show marks when the option is so set by the source author.<br/>
        /// unchecked/false = Never show marks.
        /// </remarks>
        private ThreeWayState showInvisibleCharacters;
        /// <summary>
        /// The only annotation source. LoadAdditions appends its CSS at the current zoom, and the
        /// Annotator built from this list marks zero-width characters in the diff XML when
        /// showInvisibleCharacters is not Off.
        /// </summary>
        private readonly List<AnnotationSource> annotationSources =
            new List<AnnotationSource> { new ZeroWidthCharacterMarkupSource(enabled: true) };
        private Annotator annotator;
        private string css;
        private readonly EditHandlerManager editHandlerManager;
        /// <summary>
        /// Compiled once in the constructor from the embedded SbaDiffStandard.xslt resource, then
        /// handed to xmlDisplay on every LoadAdditions.
        /// </summary>
        private readonly XslCompiledTransform xform;
        private IContainer components;
        protected XmlDisplayControl xmlDisplay;

        public event EventHandler<CreateContextMenuEventArgs> CreateContextMenu;

        public event EventHandler EditBlocked
        {
            add
            {
            }
            remove
            {
            }
        }

        public bool AutoSaveChanges { set { } }
        [Browsable(false), ReadOnly(true)]
        public bool DoubleSpaced { get; set; }
        [Browsable(false), ReadOnly(true)]
        public bool HideRemovedText { set { } }

        [Browsable(false), ReadOnly(true)]
        public bool HideUnchangedPara
        {
            get { return hideUnchangedParagraph; }
            set
            {
                hideUnchangedParagraph = value;
                // Rebuilds the whole view from the stored settings. forceRefreshCache defaults to
                // true, so the modification lists are fetched again.
                LoadAdditions(scrText, Reference, usfmModifyNewer, usfmModifyOlder, isLeftNewerThanRight, displayStyle, showInvisibleCharacters, hideUnchangedParagraph);

                // LoadAdditions generates new XML so we can use the same diff class
            }
        }

        public SbaScrDiffControl()
        {
            // Must run first because it creates xmlDisplay, whose HtmlEditor every later step
            // uses.
            InitializeComponent();

            editHandlerManager = new EditHandlerManager(xmlDisplay.HtmlEditor);

            HtmlEditor.IsDesignMode = true;

            // Context menu requests go to contextMenuEditHandler_CreateContextMenu, which raises
            // CreateContextMenu before adding its own items.
            var contextMenuEditHandler = new ContextMenuEditHandler(xmlDisplay.HtmlEditor, true);
            contextMenuEditHandler.CreateContextMenu += contextMenuEditHandler_CreateContextMenu;
            editHandlerManager.Add(contextMenuEditHandler);

            var stdScrUpdatesDisplayStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(
                "Paratext.Base.UsfmDiff.SbaDiffStandard.xslt");

            xform = new XslCompiledTransform();
            // The resolver built on DiffViewSource handles any external references the stylesheet
            // makes while it loads.
            xform.Load(XmlReader.Create(stdScrUpdatesDisplayStream), XsltSettings.Default,
                new ScriptureViewXmlResolver(new DiffViewSource()));

            HtmlZoomHelper.Setup(xmlDisplay.HtmlEditor);
            // A selection asked for before the HTML finished loading is completed in
            // XmlLoadComplete.
            xmlDisplay.XmlLoadComplete += (s, e) => XmlLoadComplete();
        }

        public Adaptor.IHtmlEditorAdaptor HtmlEditor
        {
            get { return xmlDisplay.HtmlEditor; }
        }

        public bool IsReady
        {
            // differences stays null until the first LoadAdditions, so the control is not ready
            // before that even when the editor is.
            get { return differences != null && HtmlEditor.IsReady; }
        }

        public VerseRef Reference
        {
            get { return reference; }
            set
            {
                // BBBCCC covers book and chapter together. Moving from 3:4 to 3:9 only stores the
                // new verse, while 3:9 to 4:1, or to another book, rebuilds the view through
                // LoadAdditions.
                var sameBookAndChapter = reference.BBBCCC == value.BBBCCC;
                reference = value;
                if (!sameBookAndChapter)
                    LoadAdditions(scrText, value, usfmModifyNewer, usfmModifyOlder, isLeftNewerThanRight, displayStyle, showInvisibleCharacters, hideUnchangedParagraph);
            }
        }

        public ScriptureSelection Selection
        {
            get { return null; }
        }

        [Browsable(false), ReadOnly(true)]
        public bool ShowOnlyVerseText { get; set; }

        public double SplitterProportion
        {
            set { }
        }

        public ScriptureView View
        {
            get { return null; }
        }

        public double Zoom
        {
            get { return xmlDisplay.Zoom; }
            set { xmlDisplay.Zoom = value; }
        }

        public string GetSelectedText(PaneSide side)
        {
            // The side argument is not used; the text comes from the one HTML document that holds
            // both columns.
            return HtmlUtilities.GetSelection(HtmlEditor.HtmlDocument2).text;
        }

        public void GotoFirstDiff()
        {
            HtmlEditor.Perform(() =>
                                   {
                                       var range = HtmlUtilities.GetSelection(HtmlEditor.HtmlDocument2);

                                       // If we don't have a valid selection range, then abandon GotoFirstDiff
                                       if (range == null)
                                           return;

                                       // Move the IP to the start of the document
                                       range.move("character", -2147483647);
                                       range.collapse(true);
                                       range.select();
                                       // Resetting to -1 makes NextDiffElement start at index 0
                                       // rather than after the last selection; passing true keeps
                                       // any search inside the current book.
                                       curDiffIndex = -1;
                                       NextDiff(true);
                                   });
        }

        /// <summary>
        /// Tries the next difference in the shown chapter first. Only when that fails does it scan
        /// later chapters, regenerating differences for each with a forced cache refresh until one
        /// has content differences. Crossing into another book returns false when currentBookOnly
        /// is set; otherwise the search continues across books with a progress display. Returns
        /// false past the last present book or on cancel.
        /// </summary>
        public bool NextDiff(bool currentBookOnly)
        {
            HtmlEditor.Control?.Focus();
            try
            {
                if (NextDiffElement())
                    return true;

                if (Reference.IsDefault)
                    return false;

                Cursor.Current = Cursors.WaitCursor;

                var vref = Reference.Clone();
                do
                {
                    var prevRef = vref.Clone();
                    if (!MovePassage(ref vref, Direction.Forward))
                        return false;
                    if (vref.BookNum != Reference.BookNum)
                    {
                        if (currentBookOnly)
                            return false;

                        // vref goes back to the last chapter of the current book because
                        // SequentialDiffAnotherBookWithProgress makes its own first move.
                        vref = prevRef;
                        if (!SequentialDiffAnotherBookWithProgress(ref vref, Direction.Forward))
                            return false;
                        break;
                    }

                    if (vref.Chapter == Reference.Chapter)
                        break;

                    // Replaces differences with the list for vref, which is what
                    // DoDifferencesExist then tests.
                    GenerateDifferences(vref, true);
                } while (!DoDifferencesExist());

                // Display passage.
                MainWindow.DisplayReference(null, scrText, vref, false);

                // Move the IP to the start of the document
                curDiffIndex = 0;
                // curDiffIndex is already 0, so passing false keeps NextDiffElement from stepping
                // past the first difference.
                NextDiffElement(false);

                return true;
            }
            finally
            {
                // Runs on every exit path, including the early returns, so the wait cursor never
                // stays on.
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Mirror of NextDiff going backward, with no current-book limit: crossing a book boundary
        /// always continues through SequentialDiffAnotherBookWithProgress. Once a new chapter is
        /// shown, the index is set so PrevDiffElement selects the last difference.
        /// </summary>
        public bool PrevDiff()
        {
            HtmlEditor.Control?.Focus();
            try
            {
                if (PrevDiffElement())
                    return true;

                if (Reference.IsDefault)
                    return false;

                Cursor.Current = Cursors.WaitCursor;

                var vref = Reference.Clone();

                do
                {
                    var prevRef = vref.Clone();
                    if (!MovePassage(ref vref, Direction.Backward))
                        return false;
                    if (vref.BookNum != Reference.BookNum)
                    {
                        vref = prevRef;
                        if (!SequentialDiffAnotherBookWithProgress(ref vref, Direction.Backward))
                            return false;
                        break;
                    }

                    GenerateDifferences(vref, true);
                } while (!DoDifferencesExist());

                // Display passage.
                MainWindow.DisplayReference(null, scrText, vref, false);

                // One past the last index, so the pre-decrement in PrevDiffElement lands on the
                // bottom entry of navigationDifferences.
                curDiffIndex = navigationDifferences.Count();
                PrevDiffElement();
                return true;
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        // When highlighting a diff, move the chapter:verse in the header to the chapter:verse of the diff
        public void MoveReferenceToDifference(IHTMLElement rowElement)
        {
            if (rowElement == null)
                return;

            string reference = "";
            // Climbs from the given element toward the root until a reference text is found. For
            // an element whose class starts with "row", it reads the text of the first child whose
            // class starts with ref_right. Failing that, it steps back over preceding siblings
            // whose class starts with "row " and resumes the search with the first sibling that
            // does not.
            while (string.IsNullOrWhiteSpace(reference))
            {
                if (rowElement.className != null && rowElement.className.StartsWith("row", StringComparison.InvariantCultureIgnoreCase))
                {
                    IHTMLDOMNode element = (IHTMLDOMNode)rowElement;
                    int size = element.parentNode?.childNodes.length ?? 0;

                    foreach (IHTMLDOMNode node in element.childNodes)
                    {
                        if (node.nodeType != 1)
                            continue;

                        IHTMLElement childElement = (IHTMLElement)node;

                        if (childElement.className.StartsWith("ref_right", StringComparison.InvariantCultureIgnoreCase)
                            && !string.IsNullOrWhiteSpace(rowElement.InnerText))
                        {
                            reference = childElement.InnerText;
                            break;
                        }
                    }

                    if (!string.IsNullOrWhiteSpace(reference))
                        break;

                    // Current element is the last row of the current chapter, so find the last row of the previous chapter.
                    bool otherRowsFound = false;
                    // size is the parent's child node count, which caps how many siblings are
                    // visited.
                    for (int i = 0; i < size - 1; i++)
                    {
                        element = element.previousSibling;
                        if (element == null)
                            break;

                        if (element.nodeType != 1)
                            continue;

                        rowElement = (IHTMLElement)element;
                        if (!rowElement.className.StartsWith("row ", StringComparison.InvariantCultureIgnoreCase))
                        {
                            otherRowsFound = true;
                            break;
                        }
                    }

                    if (otherRowsFound)
                        continue;

                    break; // Have exhausted the children of the current parent at this point
                }

                // Look for other suitable rows inside of the current parent
                var curNode = (IHTMLDOMNode)rowElement;
                if (string.Equals(curNode.nodeName, "html", StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(curNode.nodeName, "body", StringComparison.OrdinalIgnoreCase))
                {
                    // We've reached the root element, go no further
                    break;
                }

                var parentNode = curNode.parentNode;
                if (parentNode == null)
                    break;

                rowElement = (IHTMLElement)parentNode;
            }

            if (!string.IsNullOrWhiteSpace(reference))
            {
                // The text is expected as chapter:verse, the form GenerateXmlForNewRef writes.
                // "3:16" gives chapter "3" and verse "16"; text without exactly one colon, or with
                // a non-numeric chapter, is ignored. Book and versification come from a clone of
                // Reference.
                var vrefParts = reference.Split(':');
                if (vrefParts.Length == 2 && vrefParts[0].IsNumeric())
                {
                    var vref = Reference.Clone();
                    vref.Chapter = vrefParts[0];
                    vref.Verse = vrefParts[1];
                    MainWindow.DisplayReference(null, scrText, vref, false);
                }
            }
        }

        public bool PromptAndSave()
        {
            return true;
        }

        public void Save()
        {
        }

        /// <summary>
        /// Rebuilds the whole view because the invisible-character marks are added in
        /// ConvertUsfmToDiffXmlOld while the diff XML is built.
        /// </summary>
        public void SetRevealCharacters(ThreeWayState value)
        {
            showInvisibleCharacters = value;
            LoadAdditions(scrText, Reference, usfmModifyNewer, usfmModifyOlder, isLeftNewerThanRight, displayStyle, showInvisibleCharacters, hideUnchangedParagraph);
        }

        public void SetSelection(ScriptureSelection newSelection, PaneSide lastFindPane)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Stores every setting in fields before generating, since the generation methods read the
        /// fields rather than parameters. A new Annotator is made each call for the book and
        /// versification of reference. HideUnchangedPara and SetRevealCharacters rely on
        /// forceRefreshCache defaulting to true.
        /// </summary>
        public void LoadAdditions(ScrText scrText, VerseRef reference, IGetAdditions modifyNewer, IGetAdditions modifyOlder,
            bool isLeftNewerThanRight, DiffChangeStyle displayStyle, ThreeWayState showInvisibleCharacters, bool hideUnchangedParagraph, bool forceRefreshCache = true)
        {
            this.scrText = scrText;
            this.reference = reference;
            usfmModifyNewer = modifyNewer;
            usfmModifyOlder = modifyOlder;
            this.isLeftNewerThanRight = isLeftNewerThanRight;
            this.displayStyle = displayStyle;
            this.showInvisibleCharacters = showInvisibleCharacters;
            this.hideUnchangedParagraph = hideUnchangedParagraph;

            annotator = new Annotator(annotationSources, scrText, reference.BookNum,
                reference.Versification);
            css = LoadCss();
            // The annotation CSS is built for the zoom at this moment and is only rebuilt on the
            // next LoadAdditions.
            css += annotationSources[0].GetCss(Zoom);

            xmlDisplay.Setup(css, xform);

            GenerateDifferences(reference, forceRefreshCache);
            if (differences.Count == 0)
                xmlDisplay.Xml = "";
            xmlDisplay.Xml = GenerateXmlForDifferences();

            // GetRange copies the list before filtering. Reversing restores document order because
            // differences is held in descending order.
            navigationDifferences =
                differences.GetRange(0, differences.Count).Where(diff => !string.IsNullOrWhiteSpace(diff.DifferenceId))
                    .ToList();
            navigationDifferences.Reverse();
            // -1 makes the next navigation start from the top, or from the caret for
            // PrevDiffElement.
            curDiffIndex = -1;
        }

        /// <summary>
        /// The outer CreateContextMenu event is raised before this handler adds any items of its
        /// own.
        /// </summary>
        private void contextMenuEditHandler_CreateContextMenu(object sender, CreateContextMenuEventArgs e)
        {
            this.CreateContextMenu?.Invoke(sender, e);

            // Shift-Right Click = Context menu with IE options
            if (e.HtmlEvent.ShiftKey)
            {
                HtmlForm.ShowOpenInBrowserMenu(xmlDisplay.HtmlEditor);
                return;
            }

            // Copy is added only on a plain right click, with Ctrl+C as its shortcut.
            var copy = new System.Windows.Forms.ToolStripMenuItem(Localizer.Str("SbaScrDiffControl_1", "Copy"), null, (a, b) => { this.HtmlEditor.Copy(); }, System.Windows.Forms.Keys.C | System.Windows.Forms.Keys.Control);
            e.ContextMenuStrip.Items.Add(copy);
        }

        private void XmlLoadComplete()
        {
            if (!string.IsNullOrWhiteSpace(diffIdToSelect))
                SelectDiffNode(diffIdToSelect);
        }

        /// <summary>
        /// Diffs the older USFM against the newer and drops every token whose Op equals opToRemove.
        /// Passing Deleted keeps the newer text with its additions; passing Added keeps the older
        /// text with its deletions. The kept tokens are appended to outDiffTokens, so one list
        /// given to two calls gathers the tokens of both views. Invisible characters are annotated
        /// only when any token remains and the setting is not Off.
        /// </summary>
        private XmlDocument ConvertUsfmToDiffXmlOld(string usfmNewer, string usfmOlder, DiffTokenOps opToRemove, List<DiffToken> outDiffTokens, string addOpName = "add", string removeOpName = "remove")
        {
            var diffs = DiffToken.DiffUsfm(scrText.ScrStylesheet(reference.BookNum), scrText, reference, usfmOlder, usfmNewer, false, true);
            var diffToXml = new DiffToXml(opToRemove != DiffTokenOps.Added, addOpName: addOpName, removeOpName: removeOpName);

            diffs.RemoveAll(diff => diff.Op == opToRemove);

            outDiffTokens.AddRange(diffs);

            XmlDocument xml = diffToXml.ConvertToXmlDocument(diffs);

            if (showInvisibleCharacters != ThreeWayState.Off && diffs.Count > 0)
            {
                annotator.AnnotateUsx(xml.CreateNavigator(), "");
            }

            return xml;
        }

        /// <summary>
        /// Builds the display for a hidden or replaced range of base text. The verse USFM saved
        /// with the attachment is tokenized without section heading text, and replaceAction locates
        /// the range by UsfmMarker and DuplicatesIndex. That range is turned back into USFM and
        /// diffed against an empty newer text, so it appears as removed text under an op name
        /// chosen from the hide, restored and newHide flags.
        /// </summary>
        private XmlElement ExtractBaseTextDiff(SbaUsfmDiffDisplay diffDisplay, UsfmModify addition, Replace replaceAction, bool restored, bool newHide = false)
        {
            var oldTokens = UsfmToken.Tokenize(
                scrText, addition.Attachment.BookNum, addition.Attachment.VerseUsfmAtCreation,
                include_section_heading_text: false);
            // Copied before replaceAction receives oldTokens, so the range is read from a list
            // replaceAction never gets.
            var newTokens = oldTokens.ToList();

            replaceAction(oldTokens, addition.Attachment.UsfmMarker, addition.Attachment.DuplicatesIndex, false, out var start, out var length);

            string usfmHide = UsfmToken.ToUsfm(newTokens.GetRange(start, length));

            bool isHide = IsHide(addition.Type);
            // A hide gets newAddHide/newRemoveHide or oldAddHide/oldRemoveHide depending on
            // newHide. restored takes precedence for the remove name and gives restoreRemove.
            string diffType = "add";
            if (isHide)
                diffType = newHide ? "newAddHide" : "oldAddHide";

            string removeDiffType = "remove";
            if (restored)
                removeDiffType = "restoreRemove";
            else if (isHide)
                removeDiffType = newHide ? "newRemoveHide" : "oldRemoveHide";

            var diffTokens = new List<DiffToken>();
            XmlDocument xml = ConvertUsfmToDiffXmlOld("", usfmHide, DiffTokenOps.Added, diffTokens, addOpName: diffType, removeOpName: removeDiffType);
            XmlElement element = xml.DocumentElement;
            // Only the first changed token's id becomes the row's DifferenceId, and only when
            // SuppressDifference does not exclude the row.
            if (diffTokens.Any(token => token.Op != DiffTokenOps.Unchanged) && !SuppressDifference(diffDisplay))
            {
                diffDisplay.DifferenceId = diffTokens.First(token => token.Op != DiffTokenOps.Unchanged).Id;
            }

            return element;
        }

        /// <summary>
        /// Rows where both sides hide the same kind of content (paragraph or note) are not made navigable.
        /// </summary>
        private bool SuppressDifference(SbaUsfmDiffDisplay diffDisplay)
        {
            // A row with a missing side stands for an addition or a removal and is always kept
            // navigable.
            if (diffDisplay == null)
                return false;

            if (diffDisplay.UsfmModifyLeft == null)
                return false;

            if (diffDisplay.UsfmModifyRight == null)
                return false;

            if (diffDisplay.UsfmModifyLeft.Type == ModificationType.HideParagraph
                && diffDisplay.UsfmModifyRight.Type == ModificationType.HideParagraph)
                return true;

            // Hide Note (Footnotes, Cross-references and Canonical Cross-references)
            if (diffDisplay.UsfmModifyLeft.Type == ModificationType.HideNote
                && diffDisplay.UsfmModifyRight.Type == ModificationType.HideNote)
                return true;

            return false;
        }

        /// <summary>
        /// Pairs the items of both revisions by Guid and diffs each pair. For example, newer items
        /// A and B with older items B and C give the pairs (A, none), (B, B) and (none, C). With
        /// duplicate Guids in the older list only the first is paired. Each older item without a
        /// newer match is handled once as removed.
        /// </summary>
        private void GenerateDifferences(VerseRef vRef, bool forceRefreshCache = false)
        {
            differences = new List<SbaUsfmDiffDisplay>();
            GenerateUsfmModifyList(vRef, forceRefreshCache);

            var newerList = cachedUsfmModifyNewer;
            var olderList = cachedUsfmModifyOlder;

            foreach (var newItem in newerList)
            {
                ProcessDifference(newItem, olderList.FirstOrDefault(ri => ri.Guid == newItem.Guid));
            }

            var uniqueOldItems = olderList.Where(ur => newerList.All(ul => ul.Guid != ur.Guid));

            foreach (var removed in uniqueOldItems)
            {
                ProcessDifference(null, removed);
            }

            // Order by appearance
            differences = differences.OrderBy(d => d.SortValue(scrText)).ToList();
            // Leaves the list in descending order; GenerateXmlForDifferences and
            // navigationDifferences both reverse it back.
            differences.Reverse();
        }

        private void GenerateUsfmModifyList(VerseRef vRef, bool forceRefreshCache = false)
        {
            // Within one book the cached lists are reused for another chapter unless
            // forceRefreshCache is set; chapter navigation always forces a refresh.
            if ((cachedUsfmModifyNewer == null || cachedUsfmModifyReference.BookNum != vRef.BookNum) || forceRefreshCache)
            {
                cachedUsfmModifyNewer = usfmModifyNewer.Get(vRef).ToList();
                cachedUsfmModifyOlder = usfmModifyOlder.Get(vRef).ToList();
                cachedUsfmModifyReference = vRef;
            }
        }

        /// <summary>
        /// Walks differences in stored, descending order and prepends each Row, so the document
        /// reads in ascending order. Example: rows A1, A2 of one verse and B1 of a later verse are
        /// stored as B1, A2, A1. B1 gets a Reference because its next entry is another verse, and
        /// A1 gets one because it is last, so each verse shows its reference on its topmost row.
        /// showBorder starts on B1 and A2, the first entries met for each verse, which puts a
        /// border under each verse group.
        /// </summary>
        private string GenerateXmlForDifferences()
        {
            var rowVerseRef = new VerseRef();
            var xmlDoc = new XmlDocument();
            XmlElement xmlParent = xmlDoc.CreateElement("Differences");
            xmlDoc.AppendChild(xmlParent);
            for (int i = 0; i < differences.Count; i++)
            {
                bool isLastSection = i == differences.Count - 1;
                SbaUsfmDiffDisplay diff = differences[i];
               

                XmlElement xmlRow = xmlDoc.CreateElement("Row");
                var currentRef = diff.GetVerseRef(scrText);
                // Id of the topmost row in this verse whose sides have different content. With
                // hideUnchangedParagraph, that row also gets the Reference, since rows above it
                // may be dropped.
                var diffId = DifferenceIdOfFirstDifference(currentRef);
                var nextRef = !isLastSection ? differences[i + 1].GetVerseRef(scrText) : differences[i].GetVerseRef(scrText); //Is last section so reuse current verse so there are no comparison issues.

                // rowVerseRef holds the verse of the previous entry, so a border starts whenever
                // the verse changes. GenerateXmlForSideContent can also turn it on later in the
                // row.
                showBorder = !(currentRef.Equals(rowVerseRef));
                var unChangedParagraphShouldRender = (hideUnchangedParagraph && diffId != null &&
                                                      differences[i].DifferenceId == diffId);

                if (showBorder)
                {
                    rowVerseRef = currentRef;
                }
                if (isLastSection || !currentRef.Equals(nextRef) || unChangedParagraphShouldRender)
                {
                    GenerateXmlForNewRef(diff.GetVerseRef(scrText), xmlDoc, xmlRow);
                }

                var leftElement = GenerateXmlForSideContent(diff, diff.UsfmModifyLeft, xmlDoc, true);
                var rightElement = GenerateXmlForSideContent(diff, diff.UsfmModifyRight, xmlDoc, false);

                // Explicitly show the next type after a side border
                if (showBorder && leftElement.LastChild.OuterXml != "<Border />")
                {
                    // The right side can turn showBorder on after the left element was finished
                    // without a Border. The left side is then rebuilt with forceType so its type
                    // shows, or, when its last child is already a Type, just gets a Border.
                    if (!leftElement.LastChild.Name.Equals("Type")) // So we only show the type once
                    {
                        leftElement = GenerateXmlForSideContent(diff, diff.UsfmModifyLeft, xmlDoc, true, true);
                    }
                    else
                    {
                        XmlElement border = xmlDoc.CreateElement("Border");
                        leftElement.AppendChild(border);
                    }
                }

                xmlRow.AppendChild(leftElement);
                xmlRow.AppendChild(rightElement);

                // A row counts as changed when its XML holds a diffid marker and either one side
                // is empty or the two USX bodies differ. Only such rows survive when
                // hideUnchangedParagraph is set.
                var containsDiffId = xmlRow.OuterXml.Contains("diffid") &&
                                     (diff.UsfmModifyLeft == null || diff.UsfmModifyRight == null ||
                                      diff.UsxLeft.InnerXml != diff.UsxRight.InnerXml);
                if (!hideUnchangedParagraph || containsDiffId)
                {
                    // Prepending turns the descending order of differences into reading order.
                    xmlParent.PrependChild(xmlRow);
                }
            }
            return xmlDoc.OuterXml;
        }

        /// <summary>
        /// Written as chapter:verse, the form MoveReferenceToDifference parses back.
        /// </summary>
        private void GenerateXmlForNewRef(VerseRef currentRef, XmlDocument xmlDoc, XmlElement xmlRow)
        {
            XmlElement xmlElement = xmlDoc.CreateElement("Reference");
            xmlElement.InnerText = currentRef.Chapter + ":" + currentRef.Verse;
            xmlRow.AppendChild(xmlElement);
        }

        /// <param name="forceType">
        ///     Used when we encounter a border and we discover that we have
        ///     hidden content, so we can display the equivalent metadata
        /// </param>
        private XmlElement GenerateXmlForSideContent(SbaUsfmDiffDisplay diff, UsfmModify addition, XmlDocument xmlDoc, bool isLeft, bool forceType = false)
        {
            // Writes one column of a row: an Id element with the addition's Guid, the USX content,
            // then possibly a Type element (or Empty when both sides have a non-hide modification)
            // and a Border. A Type is written when a border is pending, when forceType is set,
            // when the row shares a Guid with the first entry of differences (the bottom row), or
            // when this side's type differs from the row before. Writing it turns showBorder on
            // for the rest of the row. An empty side adds Empty and starts a border when the
            // previous row had content on that side.
            bool newReplacement = false;
            bool restored = false;
            // May put the other side's hide or replacement in this column, or clear it. The ref
            // flags report whether it counts as a new replacement or as restored text.
            addition = GetAdditionToDisplay(diff, isLeft, addition, ref newReplacement, ref restored);

            XmlElement xmlSide = xmlDoc.CreateElement(isLeft ? "DiffLeft" : "DiffRight");

            if (addition != null)
            {
                // Unique ID needed when binding the ReplaceContent dialog to a particular update
                XmlElement contentGuid = xmlDoc.CreateElement("Id");
                contentGuid.InnerText = addition.Guid.ToString();
                xmlSide.AppendChild(contentGuid);

                XmlNode content = xmlDoc.ImportNode(GenerateXmlForUsx(diff, addition, isLeft, restored), true);
                xmlSide.AppendChild(content);

                string typeName = GenerateXmlForType(addition, newReplacement, restored);

                XmlElement type = xmlDoc.CreateElement(typeName);
                type.InnerText = typeName;

                // if we're dealing with a comparison of the same UsfmModify, ensure we display the type info, even if it's the same
                // as the row above it. Without this, users don't know when they are viewing the same hidden addition on the left and right.
                // This is different way of handling the consolidation as opposed to GenerateXmlForSideContent being called on isLeft and !isLeft
                var same = diff.UsfmModifyLeft != null && differences.First().UsfmModifyLeft != null && diff.UsfmModifyLeft.Guid == differences.First().UsfmModifyLeft.Guid || (diff.UsfmModifyRight != null && differences.First().UsfmModifyRight != null && diff.UsfmModifyRight?.Guid == differences.First().UsfmModifyRight.Guid);

                if (isLeft)
                    currentTypeLeft = type.OuterXml;
                else
                    currentTypeRight = type.OuterXml;

                if (showBorder || forceType || same || (isLeft && previousTypeLeft != currentTypeLeft) || (!isLeft && previousTypeRight != currentTypeRight))
                {
                    // Rendering the type in both columns would be redundant
                    if (diff.UsfmModifyLeft == null || diff.UsfmModifyRight == null || IsHide(addition.Type))
                    {
                        XmlElement types = xmlDoc.CreateElement("Type");
                        types.InnerXml = type.OuterXml;
                        xmlSide.AppendChild(types);
                    }
                    else
                    {
                        xmlSide.AppendChild(xmlDoc.CreateElement("Empty"));
                    }
                    showBorder = true;
                }
                if (isLeft)
                    previousTypeLeft = currentTypeLeft;
                else
                    previousTypeRight = currentTypeRight;
            }
            else
            {
                // previousType starts as "" rather than null, so an empty side in the very first
                // row also starts a border. Setting it to null means the next row with content on
                // this side always differs and shows its Type.
                showBorder = showBorder || (isLeft && previousTypeLeft != null) || (!isLeft && previousTypeRight != null);
                if (isLeft)
                    previousTypeLeft = null;
                else
                    previousTypeRight = null;
                xmlSide.AppendChild(xmlDoc.CreateElement("Empty"));
            }

            // This block displays borders regardless of whether there is data in either column. Visually we divide
            // modifications in blocks of consecutive changes rather than grouping by identical change
            if (showBorder)
            {
                xmlSide.AppendChild(xmlDoc.CreateElement("Border"));
            }

            return xmlSide;
        }

        /// <summary>
        /// Uses the ModificationType name unless overridden. AddUsfm content beginning with \ef or
        /// \ex (any case) is named an extended footnote or cross reference and ignores the flags.
        /// Otherwise newReplacement gives Replaced, and failing that, restored gives
        /// RestoredBaseText.
        /// </summary>
        private string GenerateXmlForType(UsfmModify addition, bool newReplacement, bool restored)
        {
            string type = addition.Type.ToString();

            if (addition.Type == ModificationType.AddUsfm)
            {
                if (addition.UsfmContent.StartsWith(@"\ef", StringComparison.InvariantCultureIgnoreCase))
                {
                    type = "AddExtendedFootnote";
                }
                else if (addition.UsfmContent.StartsWith(@"\ex", StringComparison.InvariantCultureIgnoreCase))
                {
                    type = "AddExtendedCrossReference";
                }
            }
            else if (newReplacement)
            {
                type = "Replaced";
            }
            else if (restored)
            {
                type = "RestoredBaseText";
            }

            return type;
        }

        /// <summary>
        /// replace is true only for restored content shown in the newer column, and makes
        /// ExtractBaseTextDiff use the restoreRemove style. Hides always show the base text they
        /// cover. Replacements show the side's stored USX when it has child nodes and fall back to
        /// the base text otherwise. Any other type shows the side's USX as it is.
        /// </summary>
        private XmlElement GenerateXmlForUsx(SbaUsfmDiffDisplay diff, UsfmModify addition, bool isLeft, bool restored)
        {
            var replace = restored && ((isLeftNewerThanRight && isLeft) || (!isLeftNewerThanRight && !isLeft));
            
            if (addition.Type == ModificationType.HideParagraph)
            {
                // True when only one side has the hide; selects the new hide op names instead of
                // the old ones.
                bool newHide = (diff.UsfmModifyLeft == null || diff.UsfmModifyRight == null);
                return ExtractBaseTextDiff(diff, addition, UsfmVerseModifier.ReplaceParagraphTokenRange, replace, newHide);
            }
            if (addition.Type == ModificationType.ReplaceParagraph && isLeft)
            {
                return diff.UsxLeft.DocumentElement.HasChildNodes ? diff.UsxLeft.DocumentElement : ExtractBaseTextDiff(diff, addition, UsfmVerseModifier.ReplaceParagraphTokenRange, replace);
            }
            if (addition.Type == ModificationType.ReplaceParagraph && !isLeft)
            {
                return diff.UsxRight.DocumentElement.HasChildNodes ? diff.UsxRight.DocumentElement : ExtractBaseTextDiff(diff, addition, UsfmVerseModifier.ReplaceParagraphTokenRange, replace);
            }
            if (addition.Type == ModificationType.HideNote)
            {
                bool newHide = (diff.UsfmModifyLeft == null || diff.UsfmModifyRight == null);
                return ExtractBaseTextDiff(diff, addition, UsfmVerseModifier.ReplaceNoteTokenRange, replace, newHide);
            }
            if (addition.Type == ModificationType.ReplaceNote && isLeft)
            {
                return diff.UsxLeft.DocumentElement.HasChildNodes ? diff.UsxLeft.DocumentElement : ExtractBaseTextDiff(diff, addition, UsfmVerseModifier.ReplaceNoteTokenRange, replace);
            }
            if (addition.Type == ModificationType.ReplaceNote && !isLeft)
            {
                return diff.UsxRight.DocumentElement.HasChildNodes ? diff.UsxRight.DocumentElement : ExtractBaseTextDiff(diff, addition, UsfmVerseModifier.ReplaceNoteTokenRange, replace);
            }
            return (!isLeft) ? diff.UsxRight.DocumentElement : diff.UsxLeft.DocumentElement;
        }

        /// <summary>
        /// Leaves addition unchanged when either side holds a modification that is neither a hide
        /// nor a replacement. Otherwise a missing side borrows the other side's item: in the older
        /// column a borrowed replacement is marked as a new replacement, and in the newer column
        /// the borrowed item is marked restored. A hide present only in the newer column is blanked
        /// there. Example: left newer, left empty, right HideNote gives the left column the right's
        /// hide with restored true, which GenerateXmlForUsx styles as restoreRemove.
        /// </summary>
        private UsfmModify GetAdditionToDisplay(SbaUsfmDiffDisplay diff, bool isLeft, UsfmModify addition, ref bool newReplacement, ref bool restored)
        {
            if ((diff.UsfmModifyLeft != null && !IsHide(diff.UsfmModifyLeft.Type) &&
                 !IsReplace(diff.UsfmModifyLeft.Type)) ||
                (diff.UsfmModifyRight != null && !IsHide(diff.UsfmModifyRight.Type) &&
                 !IsReplace(diff.UsfmModifyRight.Type)))
            {
                return addition;
            }

            if (isLeft)
            {
                if (diff.UsfmModifyLeft == null)
                {
                    bool replaceRightAddition = IsReplace(diff.UsfmModifyRight.Type);
                    addition = diff.UsfmModifyRight;

                    if (!isLeftNewerThanRight)
                    {
                        newReplacement = replaceRightAddition;
                    }
                    else
                    {
                        restored = true;
                    }
                }
                else if (diff.UsfmModifyRight == null)
                {
                    if (isLeftNewerThanRight && IsHide(diff.UsfmModifyLeft.Type))
                    {
                        addition = null;
                    }
                    else if (!isLeftNewerThanRight && IsReplace(diff.UsfmModifyLeft.Type))
                    {
                        addition = diff.UsfmModifyLeft;
                    }
                }
            }
            else
            {
                if (diff.UsfmModifyRight == null)
                {
                    bool replaceLeftAddition = IsReplace(diff.UsfmModifyLeft.Type);

                    addition = diff.UsfmModifyLeft;

                    if (isLeftNewerThanRight)
                    {
                        newReplacement = replaceLeftAddition;
                    }
                    else
                    {
                        restored = true;
                    }
                }
                else if (diff.UsfmModifyLeft == null)
                {
                    if (!isLeftNewerThanRight && IsHide(diff.UsfmModifyRight.Type))
                    {
                        addition = null;
                    }
                    else if (isLeftNewerThanRight && IsReplace(diff.UsfmModifyRight.Type))
                    {
                        addition = diff.UsfmModifyRight;
                    }
                }
            }

            return addition;
        }

        /// <summary>
        /// <para>Add/Hide semantics are unique to scripture diffs in SBA. In Diff class language,
        /// Adds are equivalent to Removes when the revision is older. Hides (\esb content)
        /// and Replacements (paratext markup [[.replace]] annotation content should be shown
        /// with different styles. Hides and replacements should not have any overlaps. AddUsfm
        /// and Adds should have a different style but the same semantics.</para>
        /// <para>The modification type is expected to be set, and should not be of type
        /// canonRemoved - this should have been an Add in the older revision.</para>
        /// <para>Because add styles will already be set, we only worry about tagging removes
        /// here.</para>
        /// </summary>
        private string GetCssForHiddenAdditionsForDisplayStyle()
        {
            // New hides take the remove styling of the current display style; old hides are dimmed
            // and struck through, and restored removals are dimmed. The (color:text_dimmed) tokens
            // are filled in by the theme in LoadCss.
            return "\r\n" + DiffViewSource.GetCSSForDiffRemove(displayStyle,
                       new List<string> { ".diffnewAddHide", ".diffnewRemoveHide" }, true) +
                   "\r\n" + @".diffoldAddHide, .diffoldRemoveHide { color: (color:text_dimmed); text-decoration: line-through; }" +
                   "\r\n" + @".diffrestoreRemove { color: (color:text_dimmed); }";
        }

        /// <summary>
        /// Combines the embedded stylesheet with rules that depend on DoubleSpaced and
        /// displayStyle, so a change to either shows only after the next LoadAdditions. Theme
        /// tokens are replaced last, after all pieces are joined.
        /// </summary>
        private string LoadCss()
        {
            System.IO.Stream cssStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(
                "Paratext.Base.UsfmDiff.SbaScrDiffControl.css");
            string css = new StreamReader(cssStream).ReadToEnd();

            // Styles that change depending on whether the user has selected double spacing
            css += DoubleSpaced
                ? ".diff_content_left, .diff_content_right { line-height: 2; }"
                : "";

            // Styles that change depending on whether the user wants BT mods underlined or indicated otherwise
            css += GetCssForHiddenAdditionsForDisplayStyle();
            css += DiffViewSource.GetCssForDiff(displayStyle, ".diffadd", ".diffremove");

            return Paratext.Data.Themes.Theme.Current.ReplaceTokens(css, true);
        }

        /// <summary>
        /// Turns one pair into a display entry. A pair with no content on either side is skipped
        /// unless one of them is a hide, which can have empty content yet still covers base text.
        /// Both views share one token list, so the DifferenceId is the id of the first changed
        /// token across both.
        /// </summary>
        private void ProcessDifference(UsfmModify newer, UsfmModify older)
        {
            var newerContent = newer != null ? newer.UsfmContent : "";
            var olderContent = older != null ? older.UsfmContent : "";

            var newHide = (newer?.Type == ModificationType.HideParagraph || newer?.Type == ModificationType.HideNote);
            var oldHide = (older?.Type == ModificationType.HideParagraph || older?.Type == ModificationType.HideNote);

            if (string.IsNullOrEmpty(newerContent) && string.IsNullOrEmpty(olderContent) && !(newHide || oldHide))
                return;

            var diffTokens = new List<DiffToken>();
            // The left view drops Deleted tokens and so holds the newer text with additions; the
            // right view drops Added tokens and holds the older text with deletions.
            var leftContent = ConvertUsfmToDiffXmlOld(newerContent, olderContent, DiffTokenOps.Deleted, diffTokens);
            var rightContent = ConvertUsfmToDiffXmlOld(newerContent, olderContent, DiffTokenOps.Added, diffTokens);
            var diffId = "";
            if (diffTokens.Any(token => token.Op != DiffTokenOps.Unchanged))
                diffId = diffTokens.First(token => token.Op != DiffTokenOps.Unchanged).Id;

            // When the right side is newer, the modifications and their XML are both swapped, so
            // each column keeps its own revision.
            if (isLeftNewerThanRight)
            {
                differences.Add(new SbaUsfmDiffDisplay(newer, older, leftContent, rightContent, diffId));
            }
            else
            {
                differences.Add(new SbaUsfmDiffDisplay(older, newer, rightContent, leftContent, diffId));
            }
        }

        /// <summary>
        /// Compares raw UsfmContent. A missing side differs from any content, even empty content,
        /// and two items with equal content count as unchanged even when their types differ.
        /// </summary>
        private bool DoDifferencesExist()
        {
            return differences.Any(diff =>
                !Object.Equals(diff.UsfmModifyRight?.UsfmContent, diff.UsfmModifyLeft?.UsfmContent));
        }

        /// <summary>
        /// differences is in descending order, so LastOrDefault returns the topmost row of the
        /// verse whose two sides differ in content. Returns null when there is none.
        /// </summary>
        private string DifferenceIdOfFirstDifference(VerseRef vref)
        {
            var firstDiff = differences
                .Where(d => d.GetVerseRef(scrText).Equals(vref))
                .LastOrDefault(diff => !Object.Equals(diff.UsfmModifyRight?.UsfmContent,
                    diff.UsfmModifyLeft?.UsfmContent));
            return firstDiff?.DifferenceId;
        }

        private bool IsHide(ModificationType type)
        {
            return type == ModificationType.HideParagraph || type == ModificationType.HideNote;
        }

        private bool IsReplace(ModificationType type)
        {
            return type == ModificationType.ReplaceParagraph || type == ModificationType.ReplaceNote;
        }

        /// <summary>
        /// From -1 the index always moves to 0, whatever incrementCurrDiff says; otherwise it
        /// advances only when asked. Example with three entries: at index 1 it selects 2; at 2 it
        /// goes to 3, finds nothing, and returns false with the index back at 2.
        /// </summary>
        private bool NextDiffElement(bool incrementCurrDiff = true)
        {
            if (curDiffIndex == -1)
                curDiffIndex++;
            else
            {
                if (incrementCurrDiff)
                    curDiffIndex++;
            }

            while (curDiffIndex < navigationDifferences.Count)
            {
                if (!string.IsNullOrWhiteSpace(navigationDifferences[curDiffIndex].DifferenceId))
                {
                    SelectDiffNode(navigationDifferences[curDiffIndex].DifferenceId);
                    return true;
                }
                curDiffIndex++;
            }
            curDiffIndex--; //No more diffs found, decrement since we just incremented
            return false;
        }

        /// <summary>
        /// With nothing selected yet, the search starts at the caret through FindPrevNode.
        /// Otherwise the index is clamped to the list count and decremented to the previous entry;
        /// when none is left, it is set to 0 and false is returned.
        /// </summary>
        private bool PrevDiffElement()
        {
            if (curDiffIndex == -1)
            {
                var node = FindPrevNode();
                if (node != null)
                {
                    SelectDiffNode(node);
                    return true;
                }
                return false;
            }
            if (curDiffIndex > navigationDifferences.Count())
            {
                curDiffIndex = navigationDifferences.Count();
            }

            while (--curDiffIndex >= 0)
            {
                if (!string.IsNullOrWhiteSpace(navigationDifferences[curDiffIndex].DifferenceId))
                {
                    SelectDiffNode(navigationDifferences[curDiffIndex].DifferenceId);
                    return true;
                }
            }
            curDiffIndex = 0; //No more diffs found, increment since we just decremented
            return false;
        }

        /// <summary>
        /// Walks the DOM backward from the element before the selection and returns the first node
        /// whose value starts with "diffid:", or null.
        /// </summary>
        private IHTMLDOMNode FindPrevNode()
        {
            IHTMLTxtRange range = HtmlUtilities.GetSelection(HtmlEditor.HtmlDocument2);
            if (range == null)
                return null;

            var element = HtmlUtilities.GetPreviousElement(range, false);
            if (element == null)
                return null;

            foreach (var node in HtmlUtilities.ReverseDOM(element as IHTMLDOMNode, true))
            {
                if (node.nodeValue != null && node.nodeValue.ToString().StartsWith("diffid:"))
                {
                    return node;
                }
            }
            return null;
        }

        private void SelectDiffNode(IHTMLDOMNode node)
        {
            // Removes the seven-character "diffid:" prefix, so "diffid:abc" gives "abc". The index
            // becomes -1 when the id is not in navigationDifferences.
            var diffId = node.nodeValue.ToString().Substring(7).Trim();
            curDiffIndex = navigationDifferences.FindIndex(tok => tok.DifferenceId == diffId);
            SelectDiffNode(diffId);
        }

        private void SelectDiffNode(string diffId, bool moveReference = true)
        {
            // Stored before searching so that, if the HTML is still loading and the node is
            // missing, XmlLoadComplete retries; FindDiffNode clears it on success.
            diffIdToSelect = diffId;
            string match = "diffid:" + diffId;
            var element = SelectCommentNode(FindDiffNode(match));

            if (moveReference)
            {
                MoveReferenceToDifference(element);
            }
        }

        /// <summary>
        /// Climbs from the comment to the nearest div whose class is "row" or starts with "row ".
        /// It moves the currentDiff class from earlier marked rows to that div, selects its text
        /// and scrolls it into view. Returns null when there is no selection range or no such
        /// ancestor.
        /// </summary>
        private IHTMLElement SelectCommentNode(IHTMLDOMNode node)
        {
            if (node == null)
                return null;

            IHTMLTxtRange range = HtmlUtilities.GetSelection(HtmlEditor.HtmlDocument2);
            if (range == null)
                return null;

            while (node != null)
            {
                if (node.nodeName.Equals("div", StringComparison.InvariantCultureIgnoreCase))
                {
                    IHTMLElement element = (IHTMLElement)node;
                    if (element.className.Equals("row", StringComparison.InvariantCultureIgnoreCase) ||
                        element.className.StartsWith("row ", StringComparison.InvariantCultureIgnoreCase))
                    {
                        var collection = HtmlEditor.DocumentHTML.GetElementsByClassName("row currentDiff");
                        foreach (IHTMLElement match in collection)
                        {
                            match.RemoveClassName("currentDiff");
                        }
                        element.AppendClassName("currentDiff");
                        break;
                    }
                }
                node = node.parentNode;
            }

            if (node != null)
            {
                IHTMLElement element = (IHTMLElement)node;
                range.moveToElementText(element);
                HtmlEditor?.ScrollIntoViewWithContext(range, 1);
                return element;
            }
            return null;
        }

        /// <summary>
        /// Scans the body forward for a comment node (nodeType 8) whose value equals the text
        /// exactly.
        /// </summary>
        private IHTMLDOMNode FindDiffNode(string matchingComment)
        {
            foreach (IHTMLDOMNode node in HtmlUtilities.ForwardDOM(HtmlEditor.HtmlDocument2.GetBody() as IHTMLDOMNode, false))
            {
                if (node.nodeType == 8 && node.nodeValue != null && node.nodeValue.ToString() == matchingComment)
                {
                    diffIdToSelect = "";
                    return node;
                }
            }
            return null;
        }


        /// <summary>
        /// Moves to the next or previous chapter among the books present in the project, returning
        /// false past the first or last.
        /// </summary>
        private bool MovePassage(ref VerseRef vref, Direction direction)
        {
            return direction == Direction.Forward
                       ? vref.NextChapter(scrText.Settings.BooksPresentSet)
                       : vref.PreviousChapter(scrText.Settings.BooksPresentSet);
        }

        /// <summary>
        /// Replaces differences with the list for vref as a side effect.
        /// </summary>
        private bool PassagesSame(VerseRef vref)
        {
            GenerateDifferences(vref, true);
            return !DoDifferencesExist();
        }

        /// <summary>
        /// Works on a copy, so vref changes only when the search succeeds with a non-default
        /// reference. The search runs on the calling thread under a progress display that can be
        /// cancelled.
        /// </summary>
        private bool SequentialDiffAnotherBookWithProgress(ref VerseRef vref, Direction direction)
        {
            bool result = false;
            var newRef = vref;
            ProgressUtils.ExecuteOnSameThread("", CancelModes.CancellableOutside, () => result = SequentialDiffOtherBooks(ref newRef, direction));
            if (result && !newRef.IsDefault)
            {
                vref = newRef;
            }
            return result;
        }
        /// <summary>
        /// Steps chapter by chapter, refreshing the modification lists for each, until a chapter
        /// has differences. The progress text names the book being searched and changes at each
        /// book boundary. Returns false on cancel or when no further chapter exists.
        /// </summary>
        private bool SequentialDiffOtherBooks(ref VerseRef vref, Direction direction)
        {
            int originalBookNum = vref.BookNum;
            using (var session = global::PtxUtils.Progress.Progress.Mgr.StartIndefiniteTask(@"Searching " + VerseRefX.LocalizedBook(vref)))
            {
                do
                {
                    if (session.Cancelled)
                        return false;

                    session.Incr();

                    if (!MovePassage(ref vref, direction))
                        return false;

                    if (originalBookNum != vref.BookNum)
                    {
                        originalBookNum = vref.BookNum;
                        session.Text = @"Searching " + VerseRefX.LocalizedBook(vref);
                    }

                    session.Incr();
                } while (PassagesSame(vref));
                return true;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates components and an xmlDisplay docked to fill the control; the constructor relies
        /// on xmlDisplay existing after this call.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.xmlDisplay = new Paratext.FormattedEditor.XmlDisplayControl();
            // 
            // xmlDisplay
            // 
            this.xmlDisplay.Margin = new System.Windows.Forms.Padding(2);
            this.xmlDisplay.Name = "xmlDisplay";
            this.xmlDisplay.TabIndex = 1;
            this.xmlDisplay.Dock = System.Windows.Forms.DockStyle.Fill;
            this.xmlDisplay.Size = new System.Drawing.Size(450, 350);
            // 
            // SbaScrDiffControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.xmlDisplay);
            this.Name = "ScrDiffControl";
            this.Size = new System.Drawing.Size(450, 350);
        }
    }
}
