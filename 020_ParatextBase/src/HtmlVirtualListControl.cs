/*
 * Displays a long list by drawing only a band of rows as HTML in an embedded editor and moving
 * that table up or down under a fixed window, with a separate WinForms scrollbar standing in for
 * the editor's own. The Load handler calls Reload, which loads an empty themed document; once the
 * editor reports "complete", the control registers itself as the edit designer and starts drawing.
 * RedrawItems asks RenderItem for each row between preludeStart and postludeStop, writes the body,
 * then calls ScrollTopTo to place the table. All scroll, key, wheel and scrollbar paths share
 * pageStart, pageStop and the two partial-pixel fields, and UpdateScrollBar recomputes the
 * scrollbar from them. Selection lives in selectedIndex and selectedIndices and is shown by
 * swapping the row classes "selected" and "unselected".
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using quavitra;
using PtxUtils;
using PtxUtils.UI;
using Paratext.Base.ScriptureEditor;
using Adaptor;
using PtxUtils.Progress;
using Paratext.Data;
using Paratext.Data.Themes;

namespace Paratext.Base
{
    /// <summary>
    /// A virtualized Html list control
    /// Based on HtmlListControl
    /// Developed 26-May-2018, from HtmlListControl
    /// </summary>
    public partial class HtmlVirtualListControl : UserControl, IHTMLEditDesigner, IZoomable
    {
        /// <summary>
        /// Raised with the old and new index from SetSelectedIndex, and from the SelectedIndex
        /// setter while the document is not yet ready.
        /// </summary>
        public event EventHandler<SelectedIndexChangedEventArgs> SelectedIndexChanged;
        public event EventHandler ItemChosen;
        public event EventHandler NextControl;
        /// <summary>
        /// Raised at the start of each RedrawItems that passes its guards, carrying the band drawn
        /// last time, before preludeStart and postludeStop are recomputed.
        /// </summary>
        public event EventHandler<RedrawingItemsEventArgs> RedrawingItems;
        /// <summary>
        /// Raised once for every row in the drawn band on each redraw. If a handler leaves Html
        /// null, the row gets a single empty cell and the subheading, tooltip and extra classes are
        /// ignored.
        /// </summary>
        public event EventHandler<HtmlVirtualListItemRenderEventArgs> RenderItem;
        /// <summary>
        /// Receives the typed character and the current selectedIndex and returns the index to
        /// select. A negative result, or the current index, leaves the selection unchanged. It is
        /// only consulted when AllowKeyPressNavigateMode is on.
        /// </summary>
        public event Func<char, int, int> GetIndexOfItem;
        /// <summary>
        /// When set, this handler is used instead of ContextMenu for a context menu opened without
        /// Shift. It also makes a mousedown on an element of class "imagebutton" or "cancelselect"
        /// skip row selection.
        /// </summary>
        public event HtmlEventHandler HandleContextMenu;
        /// <summary>
        /// Raised at the end of each ScrollTopTo and ScrollBottomTo. Because these methods call
        /// each other, one scroll can raise it several times.
        /// </summary>
        public event EventHandler PostScrollEvent;
        /// <summary>
        /// When the editor is ready, the setter also writes the new markup into the live header row
        /// without a redraw. The header table is only emitted when headerHtml is non-empty at
        /// redraw time, so until then the value is just stored.
        /// </summary>
        public string HeaderHtml
        {
            get
            {
                return headerHtml;
            }
            set
            {
                headerHtml = value;
                if (uiHtmlEditor.IsReady)
                {
                    // The header row exists only if the last RedrawItems had a non-empty header,
                    // so a null here is expected.
                    IHTMLElement headerRow = uiHtmlEditor.DocumentHTML.GetElementByID("headerrow");
                    if (headerRow != null)
                        headerRow.innerHTML = headerHtml;
                }
            }
        }
        /// <summary>
        /// Appended after the content div on the next RedrawItems; setting it does not trigger a
        /// redraw.
        /// </summary>
        public string FooterHtml
        {
            get
            {
                return footerHtml;
            }
            set
            {
                footerHtml = value;
            }
        }

        /// <summary>
        /// Emitted inside the content div directly after the item table on each redraw.
        /// </summary>
        public string FollowHtml { get; set;}

        /// <summary>
        /// Read only by Reload, which puts dir='rtl' and class 'rtl' on the html element; changing
        /// it has no effect until the next Reload.
        /// </summary>
        public bool RightToLeft { get; set; }
        /// <summary>
        /// When this returns true, RedrawItems does nothing at all.
        /// </summary>
        public Func<bool> ShouldOwningFormClose;

        private SelectionMode selectionMode = SelectionMode.One;
        /// <summary>
        /// -1 means no selection. In multi-select modes this is the current row that keys move
        /// from; the SelectedIndices setter sets it to the smallest selected index.
        /// </summary>
        private int selectedIndex = -1;
        /// <summary>
        /// Rows whose index is in this list are drawn with class "selected". Outside MultiExtended
        /// mode it holds at most selectedIndex.
        /// </summary>
        private readonly List<int> selectedIndices = new List<int>();
        /// <summary>
        /// Anchor for Shift ranges. -1 means the next Shift selection anchors at selectedIndex, or
        /// at 0 when nothing is selected.
        /// </summary>
        private int lastUnshiftedSelectedIndex = -1;
        /// <summary>
        /// First row present in the DOM. PixelsAboveItem and ItemAbovePixels measure all offsets
        /// from the top of this row.
        /// </summary>
        protected int preludeStart;
        /// <summary>
        /// Visible pixels of row pageStart at the top edge; 0 means that row's top is flush with
        /// the top of the view. Example with 20px rows: ScrollTopTo(3, 5) shows the bottom 5px of
        /// row 3.
        /// </summary>
        protected int partialTopPixels;
        /// <summary>
        /// First row at least partly visible.
        /// </summary>
        protected int pageStart;
        /// <summary>
        /// Last row at least partly visible; -1 when the list is empty.
        /// </summary>
        protected int pageStop = -1;
        /// <summary>
        /// How far the bottom edge falls into row pageStop, as returned by ItemAbovePixels; 0 means
        /// pageStop ends exactly at the bottom. It can exceed the row's height when the page runs
        /// past the last drawn row, which DontScrollTooFar checks for.
        /// </summary>
        protected int partialBottomPixels;
        /// <summary>
        /// Last row present in the DOM, or -1 when none.
        /// </summary>
        protected int postludeStop = -1;
        /// <summary>
        /// Height, in document pixels, that is available for rows below the header. RedrawItems
        /// recomputes it.
        /// </summary>
        protected int usefulHeight;
        /// <summary>
        /// Most rows a page can hold if each row is at least minItemHeight tall. The drawn band is
        /// sized from it: up to one page before pageStart and two pages after.
        /// </summary>
        protected int maxPageItems = 1;
        /// <summary>
        /// Last row visible when scrolled to the very top; it is used for the scrollbar minimum.
        /// int.MaxValue makes UpdateScrollBar estimate it again until it can measure it with
        /// preludeStart at 0.
        /// </summary>
        private int firstPageStop;
        /// <summary>
        /// Fraction of row firstPageStop shown at the top scroll position. 0.001 marks an estimate.
        /// </summary>
        private float firstPageStopVisiblePercentage = 1;
        /// <summary>
        /// Also the scrollbar's unit: each item counts as minItemHeight scrollbar units, whatever
        /// its real height.
        /// </summary>
        private int minItemHeight = 12;
        private int itemCount;
        protected bool documentReady;
        /// <summary>
        /// -2 is used as the "nothing pending" value because -1 is a valid request to clear the
        /// selection.
        /// </summary>
        private const int dontSelectWhenDocumentReady = -2;
        private int selectWhenDocumentReady = dontSelectWhenDocumentReady;
        /// <summary>
        /// Set by the Load handler. Reload does nothing before that.
        /// </summary>
        private bool loaded;
        /// <summary>
        /// Last markup written to the body. RedrawItems skips the innerHTML assignment when its new
        /// markup matches, so nulling this forces the next redraw to rewrite the body.
        /// </summary>
        private string cachedHtml;

        // HTML Styles
        string headerHtml = "";
        string footerHtml = "";
        string css = "";
        string javaScript = "";

        /// <summary>
        /// Generic funcitons to our html list control.  This should be included as part of the JavaScript to the list control.
        /// </summary>
        public const string SortableColumnFunction =
          @"function togglesort(colName) { location.href = 'http://somehost.com/sortby.php?' + colName; return false; }" +
          "\n\n";
        /// <summary>
        /// Colour tokens of the form (color:name) are replaced by Theme.Current in Reload. The item
        /// table is absolutely positioned so ScrollTopTo can move it by setting top, and .content
        /// hides overflow so only the window shows. The header table's z-index keeps it above rows
        /// passing beneath it.
        /// </summary>
        private readonly string baseCss = @"
body {
	margin: 0px; 
	padding: 0px;
    cursor: default;
}

.content {
    position: relative;
	overflow: hidden;
    width: 100%;
	height: 100%;
}

#table, .headertable {
	position:absolute;
    top:0px;
    left:0px;
}

.headertable {
    z-index: 1;
}

.headerrow {
	background-color: (color:background_gray);
}

table {
	border-collapse: collapse;
    width: 100%;
}

tr.unselected {
	color: (color:text_normal);
	background-color: (color:background_window);
}

tr:hover:not(.noHover){
	color: (color: text_normal);
	background-color: (color:background_light_gray);
}

tr.selected, tr.selected:hover {
	color: (color: text_normal);
	background-color: (color:listItem_selected_background);
}

tr.subheading {
	background-color: (color:background_light_gray);
}


td { 
	border: none; 
}

div#content{
    background-color: (color:background_window);
}
";
        private VScrollBar vScrollBar1;
        private quavitra.HtmlEditorAdaptorWithoutWsPreWrap uiHtmlEditor;
        /// <summary>
        /// True while a redraw started from a scroll is running. It stops ScrollTopTo and
        /// RedrawThenScrollBottomTo from starting another redraw, since RedrawItems itself ends by
        /// calling ScrollTopTo.
        /// </summary>
        private bool redrawInProgress;

        /// <summary>
        /// Uses editor options with white-space pre-wrap turned off.
        /// </summary>
        public HtmlVirtualListControl() : this(new FirefoxHtmlEditorOptions()
        {
            WhiteSpacePreWrap = false
        })
        {
        }

        public HtmlVirtualListControl(FirefoxHtmlEditorOptions firefoxOptions)
        {
            InitializeComponent();

            // The editor goes into column 0 of the layout panel, and the designer puts vScrollBar1
            // in column 1.
            uiHtmlEditor = new HtmlEditorAdaptorWithoutWsPreWrap(firefoxOptions);
            uiHtmlEditor.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            // The editor's own scrollbar is hidden because the window scroll is held at the origin
            // and vScrollBar1 stands in for it.
            uiHtmlEditor.IsScrollBarShown = false;
            uiHtmlEditor.Margin = new Padding(0);
            uiHtmlEditor.DoubleClick += new EventHandler(uiHtmlEditor_DoubleClick);
            // AltXHandler.Handle is applied to the editor.
            AltXHandler.Handle(uiHtmlEditor);
            tableLayoutPanel1.Controls.Add(uiHtmlEditor, 0, 0);

            // These defaults match the DefaultValue attributes on the properties.
            ForceArrowCursor = true;
            AllowMouseInteraction = false;
            AllowKeyboardListControl = true;
            ScrollWhenSelecting = true;

            // In the Windows Forms designer the editor is hidden and a white background shown
            // instead.
            if (LicenseManager.UsageMode == LicenseUsageMode.Designtime)
            {
                uiHtmlEditor.Visible = false;
                BackColor = System.Drawing.Color.White;
            }

            // Used for keypress navigation in HtmlVirtualListControl_HtmlEvent; Dispose removes
            // this subscription.
            HtmlEditor.HtmlEvent += HtmlVirtualListControl_HtmlEvent;
        }

        /// <summary>
        /// Setting the zoom changes row heights, so the rows are redrawn and remeasured.
        /// </summary>
        [Browsable(false), ReadOnly(true), DefaultValue(1.0d)]
        public double Zoom
        {
            get
            {
                return uiHtmlEditor.Zoom;
            }
            set
            {
                uiHtmlEditor.Zoom = value;
                RedrawItems();
            }
        }

        [DefaultValue(SelectionMode.One)]
        public SelectionMode SelectionMode
        {
            get { return selectionMode; }
            set { selectionMode = value; }
        }

        /// <summary>
        /// The setter clamps the scroll position and selection when the count changes. Example:
        /// going from 100 items to 10 with pageStart 50 gives pageStart 9 and partialTopPixels 0.
        /// Even an unchanged value resets firstPageStop and redraws, so assigning the same count
        /// refreshes the rows.
        /// </summary>
        [Browsable(false), ReadOnly(true)]
        public int ItemCount
        {
            get { return itemCount; }
            set
            {
                if (itemCount != value)
                {
                    itemCount = value;
                    if (pageStart >= itemCount)
                    {
                        pageStart = Math.Max(0, itemCount - 1);
                        partialTopPixels = 0;
                    }
                    if (selectedIndex >= itemCount)
                        selectedIndex = itemCount - 1;
                    ResetMultiSelection();
                }
                // Forces UpdateScrollBar to estimate the top-of-list page again, because the rows
                // may have changed height.
                firstPageStop = int.MaxValue;
                RedrawItems();
                // Fixes a view left past the new end of the list.
                DontScrollTooFar();
            }
        }

        [DefaultValue(12)]
        public int MinItemHeight
        {
            get { return minItemHeight; }
            // The new height changes how many rows fit on a page, so the page size is recomputed
            // before redrawing.
            set
            {
                if (minItemHeight != value)
                {
                    minItemHeight = value;
                    CalculateMaximumPageItems();
                    RedrawItems();
                }
            }
        }

        /// <summary>
        /// Collapses the selection to selectedIndex alone and clears the Shift anchor.
        /// </summary>
        private void ResetMultiSelection()
        {
            lastUnshiftedSelectedIndex = -1;
            selectedIndices.Clear();
            if (selectedIndex != -1)
                selectedIndices.Add(SelectedIndex);
        }

        /// <summary>
        /// Example: Height 319 and minItemHeight 12 give 26 + 1 = 27. The extra row covers a
        /// partially shown row at the edge.
        /// </summary>
        private void CalculateMaximumPageItems()
        {
            maxPageItems = (Height / minItemHeight) + 1;
        }

        /// <summary>
        /// Appended after the themed baseCss in Reload. Changing it reloads the whole document,
        /// which resets scrolling and selection.
        /// </summary>
        [Browsable(false), ReadOnly(true)]
        public string Css
        {
            get
            {
                return css;
            }
            set
            {
                if (css != value)
                {
                    css = value;
                    Reload();
                }
            }
        }

        /// <summary>
        /// Emitted in a script tag on every redraw, and run through ExecuteJavascript whenever the
        /// body is rewritten. Changing it also triggers a Reload.
        /// </summary>
        [Browsable(false), ReadOnly(true)]
        public string JavaScript
        {
            get
            {
                return javaScript;
            }
            set
            {
                if (javaScript != value)
                {
                    javaScript = value;
                    Reload();
                }
            }
        }

        /// <summary>
        /// When true, PreHandleEvent sets the editor cursor to the arrow after every event it sees.
        /// </summary>
        [DefaultValue(true)]
        public bool ForceArrowCursor { get; set; }
        /// <summary>
        /// Chooses the value PostHandleEvent returns after a mousedown selects a row: 1 when true,
        /// 0 when false.
        /// </summary>
        [DefaultValue(false)]
        public bool AllowMouseInteraction { get; set; }
        /// <summary>
        /// When true, a mousedown with button 2 does not change the selection.
        /// </summary>
        [DefaultValue(false)]
        public bool IgnoreRightClickForSelection { get; set; }
        /// <summary>
        /// When true, a mousedown on an element that has an href attribute does not change the
        /// selection.
        /// </summary>
        [DefaultValue(false)]
        public bool ProcessLinkClickFirst { get; set; }
        /// <summary>
        /// Enables arrow, page, Enter and Tab handling in PreHandleEvent. When it is off,
        /// PostHandleEvent instead resets the window scroll after those keys.
        /// </summary>
        [DefaultValue(true)]
        public bool AllowKeyboardListControl { get; set; }
        /// <summary>
        /// Enables jumping to a row by typed character through GetIndexOfItem.
        /// </summary>
        [DefaultValue(false)]
        public bool AllowKeyPressNavigateMode { get; set; }
        /// <summary>
        /// When true, every selection change scrolls the selected row fully into view.
        /// </summary>
        [DefaultValue(true)]
        public bool ScrollWhenSelecting { get; set; }
        /// <summary>
        /// Scrollbar small step in scrollbar units; 0 means one minItemHeight.
        /// </summary>
        public int SmallChange { get; set; }


        public IHtmlEditorAdaptor HtmlEditor
        {
            get
            {
                return uiHtmlEditor;
            }
        }

        /// <summary>
        /// This is the first drawn row, which can be well above the first visible one; use
        /// IsItemVisible for visibility.
        /// </summary>
        public int FirstIndex
        {
            get
            {
                return preludeStart;
            }
        }

        /// <summary>
        /// Last drawn row, which may be below the last visible one.
        /// </summary>
        public int LastIndex
        {
            get
            {
                return postludeStop;
            }
        }

        /// <summary>
        /// Ignored when SelectionMode is None. Before the document is ready the value is stored,
        /// reported at once and applied by the ready-state handler. After that it selects without
        /// modifiers and then scrolls with a margin of one row.
        /// </summary>
        [ReadOnly(true), Browsable(false)]
        public int SelectedIndex
        {
            get { return selectedIndex; }
            set
            {
                if (selectionMode == SelectionMode.None)
                    return;

                int oldSelectedIndex = selectedIndex;
                if (!documentReady)
                {
                    selectedIndex = value;
                    ResetMultiSelection();
                    selectWhenDocumentReady = value;
                    if (SelectedIndexChanged != null)
                        SelectedIndexChanged(this, new SelectedIndexChangedEventArgs(oldSelectedIndex, selectedIndex));
                }
                else
                {
                    // SetSelectedIndex may already scroll with no margin; the second scroll below
                    // makes sure a neighbouring row is also visible.
                    SetSelectedIndex(value, false, false);
                    if (ScrollWhenSelecting)
                        ScrollSelectedIntoView(1);
                }
            }
        }

        /// <summary>
        /// The setter swaps classes only on rows already in the DOM; other rows pick up their class
        /// from this list when drawn. It raises no SelectedIndexChanged, and selectedIndex becomes
        /// the smallest index, or -1 when empty.
        /// </summary>
        [ReadOnly(true), Browsable(false)]
        public List<int> SelectedIndices
        {
            // Returns the list itself, so changes made through it only show when the body is next
            // rewritten.
            get { return selectedIndices; }
            set
            {

                foreach (int i in selectedIndices)
                {
                    IHTMLElement row = GetRow(i);
                    if (row != null)
                        row.className = ReplaceClassNameInClassCss(row.className, "selected", "unselected");
                }
                selectedIndices.Clear();
                selectedIndices.AddRange(value);
                foreach (int i in selectedIndices)
                {
                    IHTMLElement row = GetRow(i);
                    if (row != null)
                        row.className = ReplaceClassNameInClassCss(row.className, "unselected", "selected");
                }
                // The DOM was edited directly, so the cached markup no longer matches it.
                cachedHtml = null;
                selectedIndex = selectedIndices.Any() ? selectedIndices.Min() : -1;
            }
        }

        /// <summary>
        /// Maps the view onto a scale of minItemHeight units per item, because the real heights of
        /// undrawn rows are unknown. Value marks the bottom edge: the bottom of pageStop plus the
        /// visible fraction. Example with unit 12: pageStop 30 flush gives 30*12 + 12 = 372.
        /// Minimum is the same measure for the top page.
        /// </summary>
        private void UpdateScrollBar()
        {
            // The table is moved by CSS top, not by window scrolling, so any browser scroll is
            // undone later on the UI thread.
            ProgressUtils.InvokeLaterOnUIThread(delegate
            {
                if (this.uiHtmlEditor.HtmlDocument2 != null && this.uiHtmlEditor.HtmlDocument2.GetParentWindow() != null)
                {
                    this.uiHtmlEditor.HtmlDocument2.GetParentWindow().scrollTo(0, 0);
                }
            });
            
            int bottomItem;
            int bottomRemainder;
            // The first page can only be measured while row 0 is drawn. Otherwise the value is
            // estimated, using 0.001 to mark the estimate.
            if (preludeStart == 0)
            {
                ItemAbovePixels(usefulHeight, out firstPageStop, out bottomRemainder);
                int firstPageStopHeight = GetItemHeight(firstPageStop);
                // A remainder of 0 means the row is fully visible, giving 1. Example: 6px of a
                // 12px row gives 0.5.
                firstPageStopVisiblePercentage = (float)(bottomRemainder == 0 ? firstPageStopHeight : bottomRemainder) / firstPageStopHeight;
            }
            else if (pageStop > maxPageItems && maxPageItems < firstPageStop)
            {
                firstPageStop = maxPageItems - 1;
                firstPageStopVisiblePercentage = 0.001f;
            }
            else if (pageStop < firstPageStop)
            {
                firstPageStop = Math.Min(itemCount - 1, pageStop - 1);
                firstPageStopVisiblePercentage = 0.001f;
            }

            ItemAbovePixels(usefulHeight, out bottomItem, out bottomRemainder);
            // Hides the scrollbar when everything fits on one page with the last row ending
            // exactly at the bottom.
            if (pageStart == 0 && bottomItem >= itemCount - 1 && bottomRemainder == 0)
            {
                vScrollBar1.Visible = false;
                return;
            }
            int pageStopHeight = GetItemHeight(Math.Min(itemCount - 1, pageStop));
            // Clamped to 1 because partialBottomPixels can exceed the row height when the page
            // runs past the last drawn row.
            float partialBottom = partialBottomPixels == 0 ? 1 : Math.Min(1, (float)partialBottomPixels / pageStopHeight);
            vScrollBar1.Visible = true;
            vScrollBar1.Minimum = (int)Math.Round((firstPageStop + firstPageStopVisiblePercentage) * minItemHeight);
            // Adding LargeChange - 1 makes the highest value a user can reach equal itemCount *
            // minItemHeight, which is what the last row flush at the bottom produces below. The
            // scroll handler checks for that value.
            vScrollBar1.Maximum = (itemCount * minItemHeight) + vScrollBar1.LargeChange - 1;
            vScrollBar1.SmallChange = SmallChange != 0 ? SmallChange : minItemHeight;
            int newValue = (pageStop * minItemHeight) + (int)Math.Round(partialBottom * minItemHeight);
            vScrollBar1.Value = Math.Min(vScrollBar1.Maximum, Math.Max(vScrollBar1.Minimum, newValue));
        }

        /// <summary>
        /// Returns 1 for rows not in the DOM, so callers can divide by the result.
        /// </summary>
        private int GetItemHeight(int index)
        {
            IHTMLElement row = GetRow(index);
            if (row == null)
                return 1;
            return row.offsetHeight;
        }

        public void ScrollItemToBottom(int index)
        {
            ScrollBottomTo(index, 0);
            DontScrollTooFar();
        }

        public void ScrollItemToTop(int index)
        {
            ScrollTopTo(index, 0);
            DontScrollTooFar();
        }

        /// <summary>
        /// Counts partly visible rows as visible.
        /// </summary>
        public bool IsItemVisible(int index)
        {
            return index >= pageStart && index <= pageStop;
        }

        /// <summary>
        /// Moves the drawn table in place when the target row is drawn and enough rows surround it:
        /// drawing starts at row 0 or at least a page lies above, and drawing reaches the end or
        /// two pages lie below. Otherwise it redraws around the new top, and the redraw calls back
        /// here. topPartialPixels is how much of topVisibleIndex stays visible.
        /// </summary>
        protected void ScrollTopTo(int topVisibleIndex, int topPartialPixels)
        {
            // An empty list resets every position field to its empty state.
            if (itemCount <= 0)
            {
                preludeStart = 0;
                pageStart = 0;
                partialTopPixels = 0;
                partialBottomPixels = 0;
                pageStop = -1;
                postludeStop = -1;
                return;
            }
            if (topVisibleIndex >= itemCount)
            {
                topVisibleIndex = itemCount - 1;
                topPartialPixels = 0;
            }
            if (topVisibleIndex < 0)
            {
                topVisibleIndex = 0;
                topPartialPixels = 0;
            }
            int i;
            if (topPartialPixels == 0)
                i = topVisibleIndex;
            else
                i = topVisibleIndex + 1;
            // Pixel offset of the new top edge below preludeStart. Example with 20px rows,
            // preludeStart 0 and (3, 5): row 4 starts at 80, so the top edge is at 75.
            int topVisibleTarget = PixelsAboveItem(i) - topPartialPixels;
            bool scrolledWithinDrawnItems = false;
            if (preludeStart == 0 || topVisibleTarget >= usefulHeight)
                if (postludeStop == itemCount - 1 || topVisibleTarget + 2 * usefulHeight <= PixelsAboveItem(postludeStop + 1))
                    if (topVisibleIndex >= preludeStart && topVisibleIndex <= postludeStop)
                    {
                        IHTMLElement table = uiHtmlEditor.DocumentHTML.GetElementByID("table");
                        IHTMLElement headerRow = uiHtmlEditor.DocumentHTML.GetElementByID("headerrow");
                        int headerOffset = headerRow != null ? headerRow.offsetHeight : 0;
                        // The negative top slides the table up behind the clipped window; the
                        // header height keeps the first row below the header table.
                        if (table != null)
                            table.style.SetPosTop(-topVisibleTarget + headerOffset);
                        pageStart = Math.Max(topVisibleIndex, 0);
                        partialTopPixels = topPartialPixels;
                        // Finds the row at the new bottom edge and how far into it the edge falls.
                        ItemAbovePixels(topVisibleTarget + usefulHeight, out pageStop, out partialBottomPixels);
                        UpdateScrollBar();
                        scrolledWithinDrawnItems = true;
                    }
            // During a redraw no new redraw is started, and the redraw's own trailing ScrollTopTo
            // sets the position.
            if (!scrolledWithinDrawnItems && !redrawInProgress)
            {
                pageStart = topVisibleIndex;
                partialTopPixels = topPartialPixels;
                try
                {
                    redrawInProgress = true;
                    RedrawItems();
                }
                finally
                {
                    redrawInProgress = false;
                }
            }
            PostScrollEvent?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Starts the band one page above the wanted bottom row so that enough rows exist above it
        /// for ScrollBottomTo to work in place. Example: bottom 100 with maxPageItems 27 gives
        /// pageStart 73, and the redraw draws rows 46 to 127.
        /// </summary>
        private void RedrawThenScrollBottomTo(int bottomCompleteIndex, int bottomPartialPixels)
        {
            if (redrawInProgress)
                return;
            pageStart = Math.Max(0, bottomCompleteIndex - maxPageItems);
            partialTopPixels = 0;
            try
            {
                redrawInProgress = true;
                RedrawItems();
                ScrollBottomTo(bottomCompleteIndex, bottomPartialPixels);
            }
            finally
            {
                redrawInProgress = false;
            }
        }

        public void ResetScrollingPartialOffsets()
        {
            partialTopPixels = 0;
            partialBottomPixels = 0;
        }

        /// <summary>
        /// Scrolls so that row bottomIndex ends at the bottom edge. A non-zero bottomPartialPixels
        /// shows only that many pixels of the row.
        /// </summary>
        protected void ScrollBottomTo(int bottomIndex, int bottomPartialPixels)
        {
            ScrollBottomTo(bottomIndex, bottomPartialPixels, false);
        }

        /// <summary>
        /// Converts the wanted bottom edge into a top edge one usefulHeight higher, turns that into
        /// a row and partial pixels, and delegates to ScrollTopTo. It redraws first when the target
        /// row isn't drawn or not enough rows are drawn above it. scrollingDownPage is passed
        /// through to CalculateTopItemFromPixels.
        /// </summary>
        private void ScrollBottomTo(int bottomIndex, int bottomPartialPixels, bool scrollingDownPage, bool adjustTopItem = true)
        {
            if (bottomIndex >= itemCount)
            {
                bottomIndex = itemCount - 1;
                bottomPartialPixels = 0;
            }
            if (bottomIndex < 0)
            {
                // Reached for an empty list, where itemCount - 1 is -1; nothing happens if the
                // view is already at the top.
                if (pageStart == 0)
                    return;
                bottomIndex = 0;
                bottomPartialPixels = 0;
            }
            if (bottomIndex >= preludeStart && bottomIndex <= postludeStop)
            {
                int i;
                if (bottomPartialPixels == 0)
                    i = bottomIndex + 1;
                else
                    i = bottomIndex;
                int bottomTarget = PixelsAboveItem(i) + bottomPartialPixels;
                int topTarget = bottomTarget - usefulHeight;
                // An in-place scroll needs a full page of drawn rows above the new top, unless
                // drawing already starts at row 0.
                if (topTarget > usefulHeight || preludeStart == 0)
                {
                    int topItem, topExtra;
                    CalculateTopItemFromPixels(topTarget, scrollingDownPage, out topItem, out topExtra);
                    if (adjustTopItem)
                    {
                        if (bottomIndex == itemCount - 1) // don't scroll so far that the last item's top is not shown (looks odd) unless it's too high to be useful
                        {
                            if (topItem < bottomIndex - 1)
                            {
                                // When the last row is targeted and the top row is only partly
                                // shown, the top is moved down a row so the final page starts on a
                                // whole row.
                                if (topExtra > 0 && topExtra < GetItemHeight(topItem + 1))
                                    topItem++;
                            }
                        }
                    }
                    ScrollTopTo(topItem, topExtra);
                    
                }
                else if (documentReady)
                    RedrawThenScrollBottomTo(bottomIndex, bottomPartialPixels);
            }
            else
                RedrawThenScrollBottomTo(bottomIndex, bottomPartialPixels);

            PostScrollEvent?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Scrolls only when the selected row is outside the fully visible rows, widened by margin
        /// rows on each side. Example: pageStart 10 flush and pageStop 20 with partialBottomPixels
        /// 5 give a fully visible range of 10 to 19. Selecting 19 with margin 1 then calls
        /// ScrollBottomTo(20, 0).
        /// </summary>
        public void ScrollSelectedIntoView(int margin = 0)
        {
            if (selectedIndex == -1)
                return;

            int fullyVisibleStart = Math.Min(itemCount - 1, partialTopPixels == 0 ? pageStart : pageStart + 1);
            int fullyVisibleEnd = Math.Max(0, partialBottomPixels == 0 ? pageStop : pageStop - 1);

            if (fullyVisibleStart + margin > selectedIndex)
            {
                ScrollTopTo(selectedIndex - margin, 0);
                // If the page is too short to keep the margin below as well, this falls back to
                // putting the selected row at the top; with margin 1 it sits flush.
                if (pageStop - margin < selectedIndex && margin > 0)
                    ScrollTopTo(selectedIndex, margin - 1);
            }
            else if (fullyVisibleEnd - margin < selectedIndex)
            {
                ScrollBottomTo(selectedIndex + margin, 0);
                // The same fallback for the bottom: with margin 1 the selected row ends flush at
                // the bottom.
                if (pageStart + margin > selectedIndex && margin > 0)
                    ScrollBottomTo(selectedIndex, margin - 1);
            }
        }

        public void ClearCachedHtml()
        {
            cachedHtml = null;
        }

        /// <summary>
        /// Does nothing until the document is loaded and ready. It rebuilds the row band around
        /// pageStart, writes the body only when the markup changed, recomputes usefulHeight and
        /// reapplies the scroll position. Example: pageStart 50 with maxPageItems 27 draws rows 23
        /// to 104; when the top row is partial, drawing starts at row 22.
        /// </summary>
        public void RedrawItems()
        {
            if (ShouldOwningFormClose != null && ShouldOwningFormClose())
                return;
            if ((IsDisposed) || this.uiHtmlEditor?.HtmlDocument2?.GetBody() == null ||
                !uiHtmlEditor.IsDocumentLoaded || !documentReady)
            {
                return;
            }
            if (RedrawingItems != null)
                RedrawingItems(this, new RedrawingItemsEventArgs(preludeStart, postludeStop));

            preludeStart = Math.Max(pageStart - maxPageItems, 0);
            postludeStop = Math.Min(itemCount - 1, pageStart + (2 * maxPageItems));
            // One more row is drawn above when the top row is only partly visible.
            if (preludeStart > 0 && partialTopPixels > 0)
                preludeStart--;

            var html = new StringBuilder();
            html.AppendLine("<div class='content' id='content'>");
            if (!string.IsNullOrEmpty(headerHtml))
            {
                html.AppendLine("<table cellspacing='0' class='headertable'>");
                html.AppendFormat("<tr class='headerrow' id='headerrow'>{0}</tr>", headerHtml);
                html.AppendLine("</table>");
            }
            html.AppendLine("<table cellspacing='0' id='table'>");
            for (int item = preludeStart; item <= postludeStop; item++)
            {
                string cells = "<td></td>";
                bool isSubheading = false;
                string rowTip = null;
                string extraRowClasses = "";
                if (RenderItem != null)
                {
                    var args = new HtmlVirtualListItemRenderEventArgs(item);
                    RenderItem(this, args);
                    if (args.Html != null)
                    {
                        cells = args.Html;
                        isSubheading = args.IsSubheading;
                        rowTip = args.RowTooltip;
                        extraRowClasses = args.ExtraRowClasses ?? "";
                    }
                }
                // Row ids take the form "row" plus the index; GetRow, GetSelectedItemText and
                // PostHandleEvent look rows up by this id.
                html.AppendFormat("<tr id='row{0}' class='{1}{2}{3}'{4}>",
                                    item, selectedIndices.Contains(item) ? "selected" : "unselected",
                                    isSubheading ? " subheading" : "", extraRowClasses != "" ? " " + extraRowClasses : "",
                                    rowTip != null ? " title='" + rowTip + "'" : "");
                html.Append(cells);
                html.AppendLine("</tr>");
            }
            html.AppendLine("</table>");
            if (!string.IsNullOrEmpty(FollowHtml))
            {
                html.AppendLine(FollowHtml);
            }
            html.AppendLine("</div>");
            if (!string.IsNullOrEmpty(footerHtml))
                html.AppendLine(footerHtml);
            if (!string.IsNullOrEmpty(JavaScript))
            {
                html.AppendLine("<script type='text/javascript'>");
                html.Append(JavaScript);
                html.AppendLine("</script>");
            }
            // Checked again because the RenderItem handlers have run since the first check.
            if (this.IsDisposed || (this.uiHtmlEditor?.HtmlDocument2?.GetBody() == null)) return;

            if (html.ToString() != cachedHtml)
            {
                cachedHtml = html.ToString();
                uiHtmlEditor.HtmlDocument2.GetBody().innerHTML = cachedHtml;
                // Script set through innerHTML does not run on its own, so the page script is
                // executed explicitly after each rewrite.
                if (!string.IsNullOrEmpty(JavaScript))
                    uiHtmlEditor.ExecuteJavascript(JavaScript);
            }
            IHTMLElement headerRow = uiHtmlEditor.DocumentHTML.GetElementByID("headerrow");
            int headerRowOffset = headerRow != null ? headerRow.offsetHeight : 0;
            // Calculate the useful height of the virtual list.  This should be how much of the list we can show
            // at any time.
            IHTMLElement body = uiHtmlEditor.HtmlDocument2?.GetBody();
            // Converts the control height into document pixels using the ratio of body width to
            // editor width. Example: a body 400 wide in an editor 800 wide, with Height 300, gives
            // 150 before the header height is subtracted.
            float fullScrollWidth = body != null ? (float)body.offsetWidth / uiHtmlEditor.Width : 1.0f;
            usefulHeight = (int)Math.Round(Height * fullScrollWidth) - headerRowOffset;
            // Reapplies the stored top position to the newly drawn rows, which also sets pageStop
            // and updates the scrollbar.
            ScrollTopTo(pageStart, partialTopPixels);
        }

        /// <summary>
        /// Swaps one class for another by plain substring replacement over the whole class string;
        /// a null or empty string yields newClass alone.
        /// </summary>
        private static string ReplaceClassNameInClassCss(string classCss, string oldClass, string newClass)
        {
            if (!string.IsNullOrEmpty(classCss))
                return classCss.Replace(oldClass, newClass);
            else
                return newClass;
        }

        /// <summary>
        /// Ignores indexes outside -1 to itemCount - 1; -1 clears the selection. Without
        /// MultiExtended, or without Shift or Ctrl, it makes a single selection. Shift+Ctrl adds
        /// the anchor-to-index range, Shift replaces the selection with that range, and Ctrl
        /// toggles one row. Example: anchor 5, Shift-click 8 selects 5, 6, 7 and 8.
        /// </summary>
        protected void SetSelectedIndex(int index, bool isShift, bool isCtrl)
        {
            if (index < -1 || index >= itemCount)
                return;

            bool redraw = false;
            int oldSelectedIndex = selectedIndex;
            if (selectionMode != SelectionMode.MultiExtended || ((!isShift && !isCtrl) || index == -1))
            {
                // Leaving a multi-row selection means a full redraw instead of swapping classes on
                // two rows.
                if (selectedIndices.Count > 1)
                    redraw = true;
                if (selectedIndex >= 0 && !redraw && selectedIndex != index)
                {
                    IHTMLElement prevRow = GetRow(selectedIndex);
                    if (prevRow != null)
                        prevRow.className = ReplaceClassNameInClassCss(prevRow.className, "selected", "unselected");
                }
                selectedIndex = index;
                ResetMultiSelection();
                if (index >= 0 && !redraw)
                {
                    IHTMLElement row = GetRow(index);
                    if (row != null)
                        row.className = ReplaceClassNameInClassCss(row.className, "unselected", "selected");
                }
                // Clearing the selection without a redraw reports the change and returns early,
                // skipping any scroll.
                if (selectedIndex == -1 && !redraw)
                {
                    if (SelectedIndexChanged != null)
                        SelectedIndexChanged(this, new SelectedIndexChangedEventArgs(oldSelectedIndex, selectedIndex));
                    return;
                }
            }
            else if (isShift & isCtrl)
            {
                // Extends the current selection with every row between the anchor and index,
                // redrawing only if something was added.
                if (lastUnshiftedSelectedIndex == -1)
                    lastUnshiftedSelectedIndex = Math.Max(selectedIndex, 0);
                for (int i = Math.Min(lastUnshiftedSelectedIndex, index); i <= Math.Max(lastUnshiftedSelectedIndex, index); i++)
                {
                    if (!selectedIndices.Contains(i))
                    {
                        selectedIndices.Add(i);
                        redraw = true;
                    }
                }
                selectedIndex = index;
            }
            else if (isShift)
            {
                if (lastUnshiftedSelectedIndex == -1)
                    lastUnshiftedSelectedIndex = Math.Max(selectedIndex, 0);
                List<int> indices = new List<int>();
                bool needRedraw = false;
                // Rebuilds the range from anchor to index, and redraws only if a row was added or
                // the count differs.
                for (int i = Math.Min(lastUnshiftedSelectedIndex, index); i <= Math.Max(lastUnshiftedSelectedIndex, index); i++)
                {
                    indices.Add(i);
                    if (!selectedIndices.Contains(i))
                    {
                        needRedraw = true;
                    }
                }
                if (needRedraw || indices.Count != selectedIndices.Count)
                {
                    selectedIndices.Clear();
                    selectedIndices.AddRange(indices);
                    redraw = true;
                }
                selectedIndex = index;
            }
            else
            {
                // A Ctrl click resets the anchor, so the next Shift range starts from this row.
                lastUnshiftedSelectedIndex = -1;
                if (selectedIndices.Contains(index))
                {
                    selectedIndices.Remove(index);
                    IHTMLElement row = GetRow(index);
                    if (row != null)
                        row.className = ReplaceClassNameInClassCss(row.className, "selected", "unselected");
                }
                else
                {
                    selectedIndices.Add(index);
                    IHTMLElement row = GetRow(index);
                    if (row != null)
                        row.className = ReplaceClassNameInClassCss(row.className, "unselected", "selected");
                }
                selectedIndex = index;
            }

            if (redraw)
                RedrawItems();
            if (ScrollWhenSelecting)
                ScrollSelectedIntoView(0);
            if (SelectedIndexChanged != null)
                SelectedIndexChanged(this, new SelectedIndexChangedEventArgs(oldSelectedIndex, selectedIndex));
        }

        /// <summary>
        /// Returns "" when nothing is selected or the selected row is not in the DOM.
        /// </summary>
        public string GetSelectedItemText()
        {
            IHTMLElement row = uiHtmlEditor.DocumentHTML != null ? uiHtmlEditor.DocumentHTML.GetElementByID("row" + this.selectedIndex.ToString()) : null;
            if (row == null)
                return "";
            return row.InnerText;
        }

        /// <summary>
        /// Returns the row corresponding to a particular index.
        /// Please note that when an index exists, this does not mean the row is rendered to the DOM.
        /// (i.e., when virtualization is working)
        /// </summary>
        private IHTMLElement GetRow(int index)
        {
            // Null until the editor has a document.
            if (uiHtmlEditor.DocumentHTML == null)
                return null;
            return uiHtmlEditor.DocumentHTML.GetElementByID("row" + index.ToString());
        }

        /// <summary>
        /// Runs once per Reload: it unsubscribes itself, so later ready-state changes do not repeat
        /// the setup. Registering as the edit designer routes editor events to PreHandleEvent and
        /// PostHandleEvent. A selection requested before readiness is applied last, after the first
        /// redraw.
        /// </summary>
        private void uiHtmlEditor_ReadyStateChanged(object sender, ReadyStateChangedEventArgs e)
        {
            if (e.ReadyState == "complete")
            {
                uiHtmlEditor.ReadyStateChanged -= uiHtmlEditor_ReadyStateChanged;
                uiHtmlEditor.SetEditDesigner(this);

                documentReady = true;
                RedrawItems();
                DontScrollTooFar();
                if (selectWhenDocumentReady > dontSelectWhenDocumentReady)
                    SelectedIndex = selectWhenDocumentReady;
                selectWhenDocumentReady = dontSelectWhenDocumentReady;
            }
        }

        protected void ExecuteDownKey(bool isShift)
        {
            ChangeSelectedIndex(1, isShift);
        }

        protected void ExecuteUpKey(bool isShift)
        {
            ChangeSelectedIndex(-1, isShift);
        }

        /// <summary>
        /// First scrolls an off-page selection into view, then moves to the last fully visible row.
        /// If the selection is already there, CalculatePageDown scrolls a page and picks the row.
        /// </summary>
        protected void ExecutePageDownKey(bool isShift)
        {
            if (selectedIndex < Math.Min(pageStart, pageStop) || selectedIndex > Math.Max(pageStop, pageStart))
                ScrollSelectedIntoView(0);
            if (selectedIndex < itemCount - 1)
            {
                int newIndex = Math.Max(0, partialBottomPixels == 0 ? pageStop : pageStop - 1);
                if (newIndex == SelectedIndex)
                    newIndex = CalculatePageDown(false);
                if (newIndex != selectedIndex)
                    SetSelectedIndex(newIndex, isShift, false);
            }
        }

        protected void ExecutePageUpKey(bool isShift)
        {
            if (selectedIndex < Math.Min(pageStart, pageStop) || selectedIndex > Math.Max(pageStop, pageStart))
                ScrollSelectedIntoView(0);
            if (selectedIndex > 0)
            {
                // The first fully visible row, except that a partial top row counts when it is the
                // last item.
                int newIndex = partialTopPixels == 0 || pageStart == itemCount - 1 ? pageStart : pageStart + 1;
                if (newIndex == selectedIndex)
                    newIndex = CalculatePageUp(false);
                if (newIndex != selectedIndex)
                    SetSelectedIndex(newIndex, isShift, false);
            }
        }

        /// <summary>
        /// Scrolls down by 90% of a page through ExecuteMouseScroll, which moves the view, then
        /// picks a row near the new bottom edge. The checks at the end nudge the result by one row.
        /// With wholeItems, used by scrollbar paging, the result always moves past the old
        /// pageStop.
        /// </summary>
        private int CalculatePageDown(bool wholeItems)
        {
            int amount = (int)(usefulHeight * 0.9);
            int oldPageStop = pageStop;
            ExecuteMouseScroll(amount);
            if (pageStop == itemCount - 1 && partialBottomPixels == 0)
                return itemCount - 1;
            int i;
            if (partialBottomPixels == 0)
                i = pageStop;
            else
                i = Math.Max(pageStop - 1, 0);
            int pixelsAbove;
            // With a single visible row, its own top edge is used instead of the edge below it.
            if (pageStart != pageStop)
                pixelsAbove = PixelsAboveItem(i + 1);
            else
                pixelsAbove = PixelsAboveItem(i);
            int pixels = pixelsAbove + partialBottomPixels;
            int item, extra;
            CalculateTopItemFromPixels(pixels, true, out item, out extra);
            if (wholeItems && item == oldPageStop)
                item++;
            else if (item - 1 > oldPageStop && extra > GetRow(item)?.offsetHeight / 2)
                item--;
            else if (pageStop - item > 1)
                item++;
            return item;
        }

        /// <summary>
        /// Called for scrollbar LargeIncrement; aligns the computed row to the bottom edge.
        /// </summary>
        protected void ExecutePageDownScroll()
        {
            ScrollBottomTo(CalculatePageDown(true), 0, true);
        }

        /// <summary>
        /// The upward counterpart of CalculatePageDown: scrolls up by 90% of a page and picks the
        /// row at the new top edge, returning 0 once the top is reached.
        /// </summary>
        private int CalculatePageUp(bool wholeItems)
        {
            int amount = (int)(usefulHeight * 0.9);
            int oldPageStart = pageStart;
            ExecuteMouseScroll(-amount);
            if (pageStart == 0 && partialTopPixels == 0)
                return 0;
            int i;
            if (partialTopPixels == 0)
                i = pageStart;
            else
                i = pageStart + 1;
            int pixels = PixelsAboveItem(i) - partialTopPixels;
            int item, extra;
            CalculateTopItemFromPixels(pixels, out item, out extra);
            if (wholeItems && item == oldPageStart)
                item--;
            else if (item + 1 < oldPageStart && partialBottomPixels < (GetRow(pageStop)?.offsetHeight ?? 0) / 2)
                item++;
            else if (item - pageStart > 1)
                item--;
            return item;
        }

        /// <summary>
        /// Called for scrollbar LargeDecrement; puts the computed row flush at the top.
        /// </summary>
        protected void ExecutePageUpScroll()
        {
            ScrollTopTo(CalculatePageUp(true), 0);
        }

        /// <summary>
        /// Applies up to three corrections: a page ending past the last row, blank space below the
        /// last row taller than that row, and a whole list shorter than the page, which is returned
        /// to the top.
        /// </summary>
        private void DontScrollTooFar()
        {
            if (itemCount == 0 || uiHtmlEditor == null || !uiHtmlEditor.IsDocumentLoaded || !documentReady)
                return;

            if (pageStop >= itemCount)
                ScrollBottomTo(itemCount - 1, 0);
            else if (pageStop == itemCount - 1)
            {
                IHTMLElement row = GetRow(pageStop);
                if (row != null && partialBottomPixels > row.offsetHeight)
                    ScrollBottomTo(pageStop, 0);
            }
            if (pageStop == itemCount - 1)
            {
                int pixelsAfterBottom = PixelsAboveItem(pageStop + 1);
                if (pixelsAfterBottom < usefulHeight)
                    ScrollTopTo(0, 0);
            }
        }

        /// <summary>
        /// Clamps delta to one page, converts the current top edge to a pixel offset below
        /// preludeStart, and adds delta. Example with 20px rows, preludeStart 0, pageStart 3 and
        /// partialTopPixels 5: 80 - 5 = 75, and delta 30 gives 105. That becomes ScrollTopTo(5,
        /// 15).
        /// </summary>
        protected void ExecuteMouseScroll(int delta)
        {
            if (delta > usefulHeight)
                delta = usefulHeight;
            else if (delta < -1 * usefulHeight)
                delta = -1 * usefulHeight;
            int i;
            if (partialTopPixels == 0)
                i = pageStart;
            else
                i = pageStart + 1;
            int newTotalPixelsAboveFullyVisibleStart = PixelsAboveItem(i) - partialTopPixels + delta;
            int item;
            int extra;
            CalculateTopItemFromPixels(newTotalPixelsAboveFullyVisibleStart, out item, out extra);
            ScrollTopTo(item, extra);
            DontScrollTooFar();
        }

        /// <summary>
        /// Handles keys and the wheel before the editor sees them. Arrow, page, Enter and Tab keys
        /// without Alt or Ctrl return 0 after being handled. Every other path returns 1, including
        /// the wheel after scrolling.
        /// </summary>
        public virtual int PreHandleEvent(int inEvtDispId, IHTMLEventObj e)
        {
            if (e.EventType == "keydown" && selectionMode != SelectionMode.None && AllowKeyboardListControl)
            {
                if (!e.AltKey && !e.CtrlKey)
                {
                    if (e.keyCode == 40) // down key
                    {
                        ExecuteDownKey(e.ShiftKey);
                        return 0;
                    }
                    if (e.keyCode == 38) // up key
                    {
                        ExecuteUpKey(e.ShiftKey);
                        return 0;
                    }
                    if (e.keyCode == 34) // page down key
                    {
                        ExecutePageDownKey(e.ShiftKey);
                        return 0;
                    }
                    if (e.keyCode == 33) // page up key
                    {
                        ExecutePageUpKey(e.ShiftKey);
                        return 0;
                    }
                    if (e.keyCode == 13) // enter key
                    {
                        if (ItemChosen != null)
                            ItemChosen(this, EventArgs.Empty);
                        return 0;
                    }
                    if (e.keyCode == 9) // tab key
                    {
                        if (NextControl != null)
                            NextControl(this, EventArgs.Empty);
                        return 0;
                    }
                }
            }

            if (e.EventType == "contextmenu")
            {
                // Shift opens the editor's browser menu. Otherwise the HandleContextMenu event
                // comes first, then the control's ContextMenu at the mouse, which also collapses a
                // multi-selection.
                if (e.ShiftKey)
                {
                    HtmlForm.ShowOpenInBrowserMenu(HtmlEditor);
                }
                else if (HandleContextMenu != null)
                {
                    HandleContextMenu(this, new HtmlEventArgs(e));
                }
                else if (ContextMenu != null)
                {
                    ContextMenu.Show(this, PointToClient(Control.MousePosition));
                    ResetMultiSelection();
                }
                return 0;
            }

            // Scroll
            if (e.EventType == "mousewheel")
            {
                // wheelDelta is negated, so a positive wheelDelta moves toward the top of the
                // list.
                ExecuteMouseScroll(-((IHTMLEventObj4)e).wheelDelta);
            }

            if (ForceArrowCursor)
                uiHtmlEditor.Cursor = Cursors.Arrow;
            return 1; // cancel (prevent) default actions
        }

        /// <summary>
        /// Jumps to a row by typed character. It only acts on keypress events without Alt or Ctrl,
        /// and only when selection, keyboard control and keypress navigation are all enabled.
        /// </summary>
        private void HtmlVirtualListControl_HtmlEvent(object o, HtmlEventArgs htmlEventArgs)
        {
            if (GetIndexOfItem == null)
                return;
            var e = htmlEventArgs.Event;
            if (e.EventType != "keypress" || selectionMode == SelectionMode.None ||
                !AllowKeyboardListControl || !AllowKeyPressNavigateMode || e.AltKey || e.CtrlKey)
            {
                return;
            }
            // The first character of Qualifier is preferred over keyCode; without Shift it is
            // lowercased.
            char c = string.IsNullOrEmpty(e.Qualifier) ? (char)e.keyCode : e.Qualifier[0];
            if (!e.ShiftKey)
                c = char.ToLowerInvariant(c);

            int newIndex = GetIndexOfItem(c, selectedIndex);
            if (newIndex >= 0 && newIndex != selectedIndex)
                SetSelectedIndex(newIndex, false, false);
        }

        /// <summary>
        /// Sums the heights of the drawn rows from preludeStart up to item - 1. Rows not in the DOM
        /// add nothing, and an item at or before preludeStart gives 0.
        /// </summary>
        protected int PixelsAboveItem(int item)
        {
            int pixelsAbove = 0;
            for (int i = preludeStart; i < item; i++)
            {
                IHTMLElement row = GetRow(i);
                if (row != null)
                    pixelsAbove += row.offsetHeight;
            }
            return pixelsAbove;
        }

        /// <summary>
        /// Walks drawn rows from preludeStart until the pixel offset lies inside one. Example with
        /// 20px rows: 50 gives row 2 with remainder 10, and 40 gives row 1 with remainder 0, so 0
        /// means the offset is exactly at that row's bottom. Past the last drawn row it returns
        /// that row and the leftover pixels.
        /// </summary>
        private void ItemAbovePixels(int pixels, out int item, out int remainder)
        {
            item = preludeStart;
            while (pixels > 0 && item < itemCount)
            {
                IHTMLElement row = GetRow(item);
                if (row == null)
                {
                    item = item - 1;
                    break;
                }
                if (pixels < row.offsetHeight)
                    break;
                pixels -= row.offsetHeight;
                if (pixels > 0)
                    item++;
            }
            // Running past the last item clamps to the last row with no remainder.
            if (item > itemCount - 1)
            {
                item = itemCount - 1;
                pixels = 0;
            }
            remainder = pixels;
        }

        private void CalculateTopItemFromPixels(int topTarget, out int topItem, out int topExtra)
        {
            CalculateTopItemFromPixels(topTarget, false, out topItem, out topExtra);
        }

        /// <summary>
        /// Turns a top-edge pixel offset into the row and visible-pixel form that ScrollTopTo
        /// takes. A remainder r into a row of height h leaves h - r pixels visible. Example with
        /// 20px rows: 50 gives (2, 10), and 40 gives (2, 0) by moving past row 1, whose bottom lies
        /// on the edge.
        /// </summary>
        private void CalculateTopItemFromPixels(int topTarget, bool scrollingDownPage, out int topItem, out int topExtra)
        {
            // A target at or above the top, with drawing starting at row 0, means scroll to the
            // very top.
            if (topTarget <= 0 && preludeStart <= 0)
            {
                topItem = 0;
                topExtra = 0;
                return;
            }
            ItemAbovePixels(topTarget, out topItem, out topExtra);
            if (topItem >= itemCount)
                return;
            // If you scroll down in steps that are of equal or less size than the height of the last partially-shown item,
            // it will appear to be "stuck" where it is.  Solution is to increment the topItem by one if the user is, in fact,
            // scrolling downbards.  This wouldn't be needed if, instead of "reaching" the bottom by adding increments of
            // ScrollSmallIncrement, we subtract (i.e., using PageUp), but we are forced into the former, because of limitations
            // of the HTML control that relate to setting CSS positions to negative values.
            if (topExtra == 0)
            {
                if (!scrollingDownPage)
                    topItem++;
            }
            else
            {
                if (itemCount > 0)
                {
                    IHTMLElement row = GetRow(topItem);
                    if (row != null)
                        topExtra = row.offsetHeight - topExtra;
                }
            }
        }

        /// <summary>
        /// With no selection, Up does nothing and Down selects row 0, since -1 + 1 = 0. The result
        /// is clamped to the list, so an empty list ends at -1, which clears the selection.
        /// </summary>
        protected void ChangeSelectedIndex(int delta, bool isShift)
        {
            if (selectionMode == SelectionMode.None)
            {
                return;
            }

            if (selectedIndex < 0 && delta < 0)
            {
                return;
            }

            int newIndex = selectedIndex + delta;
            if (newIndex < 0)
                newIndex = 0;

            if (newIndex >= itemCount)
                newIndex = itemCount - 1;

            SetSelectedIndex(newIndex, isShift, false);
        }

        /// <summary>
        /// On mousedown, walks up from the clicked element to the nearest TR whose id starts with
        /// "row". It parses the index that follows and selects it with the event's Shift and Ctrl
        /// state.
        /// </summary>
        public virtual int PostHandleEvent(int inEvtDispId, IHTMLEventObj e)
        {
            if (e.EventType == "mousedown" && selectionMode != SelectionMode.None)
            {
                if (IgnoreRightClickForSelection && e.Button == 2)
                    return 1;
                IHTMLElement currentElement = e.SrcElement;
                if (HandleContextMenu != null && currentElement != null && currentElement.className != null)
                    if (currentElement.className == "imagebutton" || currentElement.className.Contains("cancelselect"))
                        return 1;
                if (ProcessLinkClickFirst && currentElement != null && currentElement.GetAttribute("href", 0) != DBNull.Value)
                    return 1;
                while (currentElement != null && (currentElement.tagName != "TR" || (currentElement.id == null || !currentElement.id.StartsWith("row", StringComparison.Ordinal))))
                    currentElement = currentElement.parentElement;
                if (currentElement != null && (currentElement.id != null && currentElement.id.StartsWith("row", StringComparison.Ordinal)))
                {
                    // Substring(3) drops the "row" prefix written in RedrawItems.
                    SetSelectedIndex(Int32.Parse(currentElement.id.Substring(3)), e.ShiftKey, e.CtrlKey);
                    return AllowMouseInteraction ? 1 : 0;
                }
            }
            else if (!AllowKeyboardListControl && e.EventType == "keypress" && selectionMode != SelectionMode.None)
            {
                if (e.keyCode == 40 || e.keyCode == 38 || e.keyCode == 34 || e.keyCode == 33) // up + down + page up + page down key
                {
                    // Without keyboard control the browser handles these keys itself, so any
                    // scroll they cause is undone later, because the table position is the only
                    // scroll state.
                    ProgressUtils.InvokeLaterOnUIThread(delegate
                    {
                        uiHtmlEditor.HtmlDocument2.GetParentWindow().scrollTo(0, 0);
                    });
                }
            }
            return 1; // cancel (prevent) default actions
        }

        /// <summary>
        /// These remaining edit-designer hooks return 1 and do nothing else.
        /// </summary>
        public virtual int TranslateAccelerator(int inEvtDispId, IHTMLEventObj e) { return 1; }
        public virtual int PostEditorEventNotify(int inEvtDispId, IHTMLEventObj e) { return 1; }


        /// <summary>
        /// Create a heading item with the column name supplied and the display name supplied.
        /// </summary>
        /// <param name="headingClass"></param>
        /// <param name="columnName"></param>
        /// <param name="displayName"></param>
        /// <param name="sorted">True if this column is sorted</param>
        /// <param name="reversed">True if this column is sorted in reversed order</param>
        /// <param name="wrapInDiv">True to wrap this content in a div block</param>
        /// <param name="tooltip"></param>
        /// <param name="noEscape">True to NOT escape the HTML (to allow for more advanced column heading styles)</param>
        /// <param name="alignStyle"></param>
        /// <returns></returns>
        public static string CreateSortableHeading(string headingClass, string columnName,
                            string displayName, bool sorted, bool reversed, bool wrapInDiv = false,
                            string tooltip = "", bool noEscape = false, string alignStyle="")
        {
            // Builds one th that calls togglesort with columnName on click. displayName is escaped
            // unless noEscape is set. alignStyle is placed directly after "<span", so it must
            // start with a space. A sorted column gets an image token, sort_asc when reversed and
            // sort_desc otherwise.
            StringBuilder html = new StringBuilder();
            if (!noEscape)
            {
                displayName = StringUtils.EscapeHtml(displayName, false);
            }
            if (wrapInDiv)
            {
                displayName = "<span" + alignStyle + ">" + displayName + "</span>";
            }
            if (!String.IsNullOrEmpty(tooltip))
                html.AppendFormat("<th class='{0} sortable' onclick=\"togglesort('{1}')\" title='{2}'>{3}",
                                    headingClass, columnName, tooltip, displayName);
            else
                html.AppendFormat("<th class='{0} sortable' onclick=\"togglesort('{1}')\">{2}",
                                    headingClass, columnName, displayName);
            if (sorted)
            {
                html.AppendFormat("&#160;<img src='(image:{0})'/>",
                                    reversed ? "sort_asc" : "sort_desc");
            }
            html.Append("</th>");
            return html.ToString();
        }

        /// <summary>
        /// Does nothing before Load. It replaces the whole document and resets the scroll position
        /// and selection but not ItemCount. Drawing waits until the ready-state handler sees
        /// "complete". Removing the handler before adding it keeps it subscribed only once.
        /// </summary>
        public void Reload()
        {
            if (!loaded)
                return;

            documentReady = false;
            uiHtmlEditor.ReadyStateChanged -= uiHtmlEditor_ReadyStateChanged;
            uiHtmlEditor.ReadyStateChanged += uiHtmlEditor_ReadyStateChanged;

            // Theme tokens in baseCss are resolved first, and the custom Css follows, so its rules
            // come later in the style sheet.
            var allCss = (Theme.Current?.ReplaceTokens(baseCss, true) ?? baseCss) + "\r\n" + css;
            string docHtml = string.Format(@"<html {0}>
<head>	
	<style type=""text/css"">
		<!-- {1} -->
	</style>
</head>
<body contentEditable=""false"">
</body>
</html>", RightToLeft ? "dir='rtl' class='rtl'" : "", allCss);
            uiHtmlEditor.LoadDocument(docHtml);
            cachedHtml = null;
            pageStart = 0;
            selectedIndex = -1;
            ResetMultiSelection();
            partialTopPixels = 0;
            partialBottomPixels = 0;
        }

        /// <summary>
        /// Page size depends on the control's height, so it is computed before the first document
        /// loads.
        /// </summary>
        private void HtmlListControl_Load(object sender, EventArgs e)
        {
            loaded = true;
            CalculateMaximumPageItems();
            Reload();
        }

        /// <summary>
        /// Any double click in the editor raises ItemChosen, wherever it lands.
        /// </summary>
        private void uiHtmlEditor_DoubleClick(object sender, EventArgs e)
        {
            if (ItemChosen != null)
                ItemChosen(this, EventArgs.Empty);
        }

        /// <summary>
        /// The work is queued to the UI thread and runs later, so it checks for disposal first.
        /// </summary>
        private void HtmlVirtualListControl_Resize(object sender, EventArgs e)
        {
            ProgressUtils.InvokeLaterOnUIThread(delegate
            {
                if (this.IsDisposed)
                    return;
                CalculateMaximumPageItems();
                // A pageStop of 0 makes UpdateScrollBar measure the first page again.
                if (pageStop == 0)
                    firstPageStop = int.MaxValue;
                RedrawItems();
                DontScrollTooFar();
            });
        }

        /// <summary>
        /// Page clicks use the paging helpers, and EndScroll is ignored. Thumb drags and small
        /// steps are turned back into a bottom row plus fraction, following the scale from
        /// UpdateScrollBar. Example with unit 12: value 378 shows half of row 31 at the bottom.
        /// </summary>
        private void vScrollBar1_Scroll(object sender, ScrollEventArgs e)
        {
            switch (e.Type)
            {
                case ScrollEventType.LargeDecrement:
                    ExecutePageUpScroll();
                    break;
                case ScrollEventType.LargeIncrement:
                    ExecutePageDownScroll();
                    break;
                case ScrollEventType.EndScroll:
                    break;
                default:
                    // The minimum and the highest reachable value map exactly to the top and the
                    // end of the list.
                    if (e.NewValue == vScrollBar1.Minimum)
                    {
                        ScrollTopTo(0, 0);
                    }
                    else if (e.NewValue == vScrollBar1.Maximum - (vScrollBar1.LargeChange - 1))
                    {
                        ScrollBottomTo(itemCount - 1, 0);
                    }
                    else
                    {
                        int item = Math.Min(itemCount, e.NewValue / minItemHeight);
                        float partialBottom = (e.NewValue % minItemHeight) / (float)minItemHeight;
                        // A zero fraction means the edge lies at the bottom of the previous row,
                        // which is then shown whole.
                        if (partialBottom == 0)
                        {
                            item = item - 1;
                            partialBottom = 1;
                        }
                        else if (e.Type == ScrollEventType.SmallDecrement &&
                                    item == itemCount - 1 && partialBottom < 0.25)
                        {
                            item = item - 1;
                            partialBottom = 0;
                        }
                        // Scrolling to an undrawn row first redraws around it, so that
                        // GetItemHeight can measure the real row.
                        if (item < preludeStart || item > postludeStop)
                            ScrollBottomTo(item, 0);
                        int itemHeight = GetItemHeight(item);
                        // The top-row adjustment for the final page is only applied for
                        // SmallIncrement steps.
                        ScrollBottomTo(item, (int)Math.Round(partialBottom * itemHeight), false,
                                        e.Type == ScrollEventType.SmallIncrement);
                    }
                    break;
            }
            // Overrides the user's raw thumb position with the value UpdateScrollBar computed from
            // the actual view.
            e.NewValue = vScrollBar1.Value;
        }
    }
}
