/*
 * Supplies a WeifenLuo DockPanelSuite theme that swaps the library's drawn docking parts for
 * Paratext-specific controls. The constructor sets splitter and padding measures and a skin, then
 * registers one factory per part with the Extender. The dock panel then calls these factories to
 * build windows, panes, tab strips, captions, drag outlines, drop indicators, the auto-hide strip
 * and splitters. During a drag, the dock indicator factory stores the drag handler in a static
 * field that the pane indicator factory later reads, so the dock indicator has to be created
 * first. The auto-hide strip keeps its expanded state in shared settings and lays out its tabs
 * from the scrollbar position.
 */
using PtxUtils.UI;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using NetLoc;
using Paratext.Base.ParatextWindows;
using Paratext.SubsystemInterfaces;
using Paratext.Data.Themes;
using ParatextInternalShared.UI.Winforms;
using PtxUtils;
using PtxUtils.Extensions;
using PtxUtils.Progress;
using PtxUtils.UI.Winforms;
using WeifenLuo.WinFormsUI.Docking;
using IDockWindowFactory = WeifenLuo.WinFormsUI.Docking.DockPanelExtender.IDockWindowFactory;

namespace Paratext.Base.Themes.DockingTheme
{
    /// <summary>
    /// Theme object handed to a DockPanel. Its behaviour comes from the factories installed in the
    /// constructor, and the nested factory classes are private, so they are reached only through
    /// Extender.
    /// </summary>
    public class ParatextDockingTheme : ThemeBase
    {
        #region  constructor
        public ParatextDockingTheme()
        {
            // SplitterSize is read back by ParatextSplitter.SplitterSize. DockPadding feeds the
            // auto-hide strip's gaps, tab spacing, width and height, so changing it also moves
            // that strip's layout.
            Measures.SplitterSize = 4;
            Measures.DockPadding = 3;
            // ParatextAutoHideStrip.OnPaint casts Theme.Skin to ParatextSkin, so this has to stay
            // a ParatextSkin or painting throws InvalidCastException.
            Skin = new ParatextSkin();

            // Extender sets how each type of pane is drawn
            Extender.FloatWindowFactory = new ParatextFloatWindowFactory();
            Extender.DockPaneCaptionFactory = new ParatextPaneCaptionFactory();
            Extender.DockPaneFactory = new ParatextDockPaneFactory();
            Extender.DockPaneSplitterControlFactory = new ParatextDockPaneSplitterControlFactory();
            Extender.DockWindowFactory = new ParatextDockWindowFactory();
            Extender.DockPaneStripFactory = new ParatextDockPaneStripFactory();
            Extender.DockOutlineFactory = new ParatextDockOutlineFactory();
            Extender.PaneIndicatorFactory = new ParatextPaneIndicatorFactory();
            Extender.PanelIndicatorFactory = new ParatextPanelIndicatorFactory();
            Extender.DockIndicatorFactory = new ParatextDockIndicatorFactory();
            Extender.AutoHideWindowFactory = new ParatextAutoHideWindowFactory();
            Extender.AutoHideStripFactory = new ParatextAutoHideStripFactory();
            Extender.WindowSplitterControlFactory = new ParatextWindowSplitterControlFactory();
            // With this off, moving the mouse over an auto-hide tab does not pop its content out.
            ShowAutoHideContentOnHover = false;
        }

        #endregion

        #region Dock Window

        private class ParatextDockWindowFactory : IDockWindowFactory
        {
            public DockWindow CreateDockWindow(DockPanel dockPanel, DockState dockState)
            {
                return new ParatextDockWindow (dockPanel, dockState);
            }
            /// <summary>
            /// Borderless dock window. Its only change to layout is the document-state inflation
            /// below.
            /// </summary>
            private class ParatextDockWindow : DockWindow
            {
                public ParatextDockWindow(DockPanel dockPanel, DockState dockState) : base(dockPanel, dockState)
                {
                    BorderStyle = BorderStyle.None;
                    Name = "paratextDockWindow";
                }

                public override Rectangle DisplayingRectangle
                {
                    get
                    {
                        // Inflate(1, 1) grows the rectangle by one pixel on each side. A base of
                        // (0,0,100,80) becomes (-1,-1,102,82), so document content overlaps the
                        // window edge by one pixel. Other dock states keep the base rectangle.
                        var r = base.DisplayingRectangle;

                        // When document, needed to make contents display properly
                        if (DockState == DockState.Document)
                            r.Inflate(1, 1);
                        return r;
                    }
                }
            }
        }

        #endregion Dock Window

        #region Split Pane

        private class ParatextDockPaneSplitterControlFactory : DockPanelExtender.IDockPaneSplitterControlFactory
        {
            public DockPane.SplitterControlBase CreateSplitterControl(DockPane pane)
            {
                return new ParatextDockPaneSplitterControl(pane);
            }
            private class ParatextDockPaneSplitterControl : DockPane.SplitterControlBase
            {
                public ParatextDockPaneSplitterControl(DockPane pane) : base(pane)
                {
                    // The colour is read once, when the splitter is built, so it reflects the
                    // theme that is current when the pane is created.
                    BackColor = Theme.Current.GetColor("line_darker_gray"); 
                }
            }
        }

        #endregion Split Pane

        #region Dock Pane

        /// <summary>
        /// The four overloads map one-to-one onto ParatextDockPane constructors: a pane in a dock
        /// state, a pane inside an existing float window, a pane split off an existing pane by
        /// alignment and proportion, and a pane in a new float window at given bounds.
        /// ParatextPaneIndicator.HitTest casts panes to ParatextDockPane, which relies on panes
        /// coming from this factory.
        /// </summary>
        private class ParatextDockPaneFactory : DockPanelExtender.IDockPaneFactory
        {
            public DockPane CreateDockPane(IDockContent content, DockState visibleState, bool show)
            {
                return new ParatextDockPane(content, visibleState, show);
            }
            public DockPane CreateDockPane(IDockContent content, FloatWindow floatWindow, bool show)
            {
                return new ParatextDockPane(content, floatWindow, show);
            }
            public DockPane CreateDockPane(
                IDockContent content,
                DockPane previousPane,
                DockAlignment alignment,
                double proportion,
                bool show)
            {
                return new ParatextDockPane(content, previousPane, alignment, proportion, show);
            }
            public DockPane CreateDockPane(IDockContent content, Rectangle floatWindowBounds, bool show)
            {
                return new ParatextDockPane(content, floatWindowBounds, show);
            }
        }

        #endregion Dock Pane

        #region Float Window

        /// <summary>
        /// Two overloads: one places the float window at the given bounds, the other leaves
        /// placement to ParatextFloatWindow.
        /// </summary>
        private class ParatextFloatWindowFactory : DockPanelExtender.IFloatWindowFactory
        {
            public FloatWindow CreateFloatWindow(DockPanel dockPanel, DockPane pane, Rectangle bounds)
            {
                return new ParatextFloatWindow(dockPanel, pane, bounds);
            }
            public FloatWindow CreateFloatWindow(DockPanel dockPanel, DockPane pane)
            {
                return new ParatextFloatWindow(dockPanel, pane);
            }
        }

        #endregion Float Window

        #region Dock Strip

        private class ParatextDockPaneStripFactory : DockPanelExtender.IDockPaneStripFactory
        {
            public DockPaneStripBase CreateDockPaneStrip(DockPane pane)
            {
                return new ParatextDockPaneStrip(pane);
            }
            /// <summary>
            /// Tab strip for a dock pane. Layout, height, hit testing and tab bounds are handed to
            /// a PaneCaptionHelper. The strip implements ITabsProvider so the helper can ask it for
            /// the tab count, the active index, tab contents and the client area.
            /// </summary>
            private class ParatextDockPaneStrip : DockPaneStripBase, PaneCaptionHelper.ITabsProvider, IMenuProvider
            {
                #region private fields -------------------------------------------------------------

                /// <summary>
                /// Created in the constructor and set to null in Dispose. Every member except
                /// Dispose assumes it is still alive.
                /// </summary>
                private PaneCaptionHelper captionHelper;

                #endregion private fields ----------------------------------------------------------

                #region construction and destruction -----------------------------------------------

                public ParatextDockPaneStrip(DockPane pane) : base(pane)
                {
                    // UserPaint with AllPaintingInWmPaint and OptimizedDoubleBuffer makes the
                    // control paint itself in one buffered pass. ResizeRedraw repaints the whole
                    // strip whenever its size changes.
                    SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw |
                        ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
                    // The helper is given this strip as its tab provider and the pane it belongs
                    // to.
                    captionHelper = new PaneCaptionHelper(this, pane);
                }

                #endregion construction and destruction --------------------------------------------

                #region implementation -------------------------------------------------------------

                public int TabCount
                {
                    get { return Tabs.Count; }
                }

                public int ActiveTabIndex
                {
                    get
                    {
                        // Returns -1 when the pane has no active content. IndexOf also yields -1
                        // when the active content is not among this strip's tabs.
                        return DockPane.ActiveContent == null ? -1 :
                            Tabs.IndexOf(DockPane.ActiveContent);
                    }
                }

                public IDockContent GetTabContent(int index)
                {
                    // Out-of-range indexes give null. A HitTest result of -1 for empty strip space
                    // therefore ends OnMouseClick at the ParatextWindow check.
                    return (index >= 0 && index < Tabs.Count) ? Tabs[index].Content : null;
                }
                /// ------------------------------------------------------------------------
                /// <summary>
                /// Show the pane's options menu.
                /// </summary>
                /// <param name="acceleratorKey">If specified, this parameter should be
                /// non-null and contain the accelerator key (for the purpose of "opening"
                /// the menu bar with Alt+letter). If a menu item uses this accelerator
                /// key then it should call this same method.</param>
                /// ------------------------------------------------------------------------
                public void ToggleShowMenu(string acceleratorKey = null)
                {
                    // Menu state lives in the helper; the strip only forwards the accelerator key.
                    captionHelper.ToggleShowMenu(acceleratorKey);
                }

                /// ------------------------------------------------------------------------
                /// <summary>
                /// Right-click shows a menu to change the dock state of the clicked window
                /// </summary>
                /// <param name="e"></param>
                /// ------------------------------------------------------------------------
                protected override void OnMouseClick(MouseEventArgs e)
                {
                    base.OnMouseClick(e);
                    // Only right-clicks build the dock-state menu; other buttons get base handling
                    // alone.
                    if (e.Button != MouseButtons.Right)
                        return;
                    // MousePosition is in screen coordinates, so it is converted to client
                    // coordinates before the helper's hit test.
                    int index = HitTest(PointToClient(MousePosition));
                    // Content that is not a ParatextWindow gets no menu, since ChangeDockState is
                    // called on ParatextWindow.
                    var ptWindow = GetTabContent(index) as ParatextWindow;
                    if (ptWindow == null)
                        return;

                    var menu = new ContextMenuStrip();

                    // The choices depend on the pane's state. A float pane alone in its float
                    // window gets "Dock window" and "Move to autohide". A float pane sharing its
                    // window gets all three. A docked pane gets "Open as a floating window" and
                    // "Move to autohide". A right auto-hide pane gets "Dock window" and "Open as a
                    // floating window". "Dock window" moves the window to the document area.
                    if (DockPane.DockState == DockState.DockRightAutoHide ||
                        DockPane.DockState == DockState.Float)
                    {
                        menu.Items.Add(new ToolStripMenuItem(Localizer.Str("ParatextDockingTheme_1",
                            "Dock window"), null,
                            (s, ev) => ptWindow.ChangeDockState(DockState.Document), "dockWindow"));
                    }
                    // When FloatWindow is null, the lifted comparison null > 1 is false, so only
                    // the first condition decides.
                    if (DockPane.DockState != DockState.Float ||
                        DockPane.FloatWindow?.VisibleNestedPanes.Count > 1)
                    {
                        menu.Items.Add(new ToolStripMenuItem(
                            Localizer.Str("ParatextDockingTheme_2", "Open as a floating window"),
                            null, (s, ev) => ptWindow.ChangeDockState(DockState.Float), "floatWindow"));
                    }
                    if (DockPane.DockState != DockState.DockRightAutoHide)
                    {
                        menu.Items.Add(new ToolStripMenuItem(
                            Localizer.Str("ParatextDockingTheme_3", "Move to autohide"), null,
                            (s, ev) => ptWindow.ChangeDockState(DockState.DockRightAutoHide), "autohideWindow"));
                    }

                    // Registers the menu with usage tracking before it is shown.
                    UsageTracker.Default.TrackContextMenu(ptWindow, menu);
                    // Disposal is put off until the application is idle rather than done inside
                    // Closed, while the menu is still raising its own events. The lambda keeps the
                    // menu reachable until then.
                    menu.Closed += (s, ev) => ProgressUtils.InvokeLaterOnIdle(() => { menu.Dispose(); });
                    menu.Show(MousePosition);
                }

                /// <summary>
                /// The null-conditional call and the null assignment make a second Dispose(true) a
                /// no-op for the helper.
                /// </summary>
                protected override void Dispose(bool disposing)
                {
                    if (disposing)
                    {
                        captionHelper?.Dispose();
                        captionHelper = null;
                    }

                    base.Dispose(disposing);
                }

                /// <summary>
                /// The helper recomputes its layout first, then the whole strip is repainted with
                /// the new layout.
                /// </summary>
                protected override void OnRefreshChanges()
                {
                    captionHelper.OnRefreshChanges();
                    Invalidate();
                }

                protected override int MeasureHeight()
                {
                    return captionHelper.MeasureHeight();
                }

                /// <summary>
                /// Content not in this strip is ignored. The helper's layout is refreshed only when
                /// EnsureTabVisible reports that it changed something.
                /// </summary>
                protected override void EnsureTabVisible(IDockContent content)
                {
                    int index = Tabs.IndexOf(content);
                    if (index >= 0 && captionHelper.EnsureTabVisible(index))
                        captionHelper.OnRefreshChanges();
                }

                protected override int HitTest(Point point)
                {
                    return captionHelper.HitTest(point);
                }

                /// <summary>
                /// Returns the tab's rectangle in screen coordinates, or an empty path when the
                /// helper has no bounds for that index. The caller owns the path; the dock outline
                /// disposes it with using.
                /// </summary>
                public override GraphicsPath GetOutline(int index)
                {
                    var path = new GraphicsPath();
                    var bounds = captionHelper.GetTabBounds(index);
                    if (!bounds.IsEmpty)
                        path.AddRectangle(RectangleToScreen(bounds));
                    return path;
                }

                /// <summary>
                /// Explicit interface implementation that satisfies ITabsProvider with the
                /// control's own client area.
                /// </summary>
                Rectangle PaneCaptionHelper.ITabsProvider.ClientRectangle
                {
                    get { return ClientRectangle; }
                }

                /// <summary>
                /// Tabs not in the strip get Rectangle.Empty rather than a helper lookup at index
                /// -1.
                /// </summary>
                protected override Rectangle GetTabBounds(Tab tab)
                {
                    int index = Tabs.IndexOf(tab);
                    return index < 0 ? Rectangle.Empty : captionHelper.GetTabBounds(index);
                }

                protected override void WndProc(ref Message m)
                {
                    // Left-button double-clicks are dropped before base handling, so the base
                    // strip never sees them.
                    const int WM_LBUTTONDBLCLK = 0x0203;

                    // Double-clicks are ignored
                    if (m.Msg == WM_LBUTTONDBLCLK)
                        return;

                    // Lambdas and local functions cannot capture a ref parameter, so the message
                    // is copied into a local, processed, and copied back so that its Result
                    // reaches the caller.
                    Message msg = m;
                    // Any exception from base message processing is swallowed and labelled with
                    // this description instead of escaping the window procedure.
                    ErrorUtils.IgnoreErrors("Suppressing display errors from user.", () => bug(ref msg));
                    m = msg;

                    void bug(ref Message message)
                    {
                        base.WndProc(ref message); // this line generates bugsnag errors and cannot be reproduced :-(
                    }
                }

                #endregion implementation ------------------------------------------------------------
            }
        }

        #endregion Dock Strip

        #region Pane Caption

        private class ParatextPaneCaptionFactory : DockPanelExtender.IDockPaneCaptionFactory
        {
            public DockPaneCaptionBase CreateDockPaneCaption(DockPane pane)
            {
                return new ParatextPaneCaption(pane);
            }
            /// <summary>
            /// Caption for a pane that shows one window at a time. It presents the pane to the same
            /// PaneCaptionHelper as a single tab at index 0 that holds the pane's active content,
            /// whatever index is asked for.
            /// </summary>
            private sealed class ParatextPaneCaption : DockPaneCaptionBase, PaneCaptionHelper.ITabsProvider
            {
                #region private fields -------------------------------------------------------------

                /// <summary>
                /// Readonly and never cleared, unlike the tab strip's helper, so Dispose releases
                /// it without nulling it.
                /// </summary>
                private readonly PaneCaptionHelper captionHelper;

                #endregion private fields ----------------------------------------------------------

                #region construction and destruction -----------------------------------------------

                public ParatextPaneCaption(DockPane pane) : base(pane)
                {
                    captionHelper = new PaneCaptionHelper(this, pane);
                }

                #endregion construction and destruction --------------------------------------------

                #region implementation -------------------------------------------------------------

                public int TabCount
                {
                    get { return 1; }
                }

                public int ActiveTabIndex
                {
                    get { return 0; }
                }

                public IDockContent GetTabContent(int index)
                {
                    return DockPane.ActiveContent;
                }

                protected override void Dispose(bool disposing)
                {
                    if (disposing)
                        captionHelper.Dispose();
                    base.Dispose(disposing);
                }

                /// <summary>
                /// Returns true in every state, which lets the base caption begin a drag from
                /// auto-hide too.
                /// </summary>
                protected override bool CanDragAutoHide
                {
                    get
                    {
                        return true;
                    }
                }

                protected override int MeasureHeight()
                {
                    return captionHelper.MeasureHeight();
                }

                protected override void OnRefreshChanges()
                {
                    captionHelper.OnRefreshChanges();
                    Invalidate();
                }

                /// <summary>
                /// Same double-click filter as the tab strip, but without the error suppression
                /// around base processing.
                /// </summary>
                protected override void WndProc(ref Message m)
                {
                    const int WM_LBUTTONDBLCLK = 0x0203;

                    // Double-clicks are ignored
                    if (m.Msg == WM_LBUTTONDBLCLK)
                        return;

                    base.WndProc(ref m);
                }

                Rectangle PaneCaptionHelper.ITabsProvider.ClientRectangle
                {
                    get { return ClientRectangle; }
                }

                #endregion implementation ------------------------------------------------------------
            }
        }

        #endregion Pane Caption

        #region Dock Outline

        private class ParatextDockOutlineFactory : DockPanelExtender.IDockOutlineFactory
        {
            public DockOutlineBase CreateDockOutline()
            {
                return new ParatextDockOutline();
            }
            /// <summary>
            /// Drag outline: a half-transparent form placed over the spot where the dragged content
            /// would land. Its bounds and clip region are set on each show.
            /// </summary>
            private class ParatextDockOutline : DockOutlineBase
            {
                private readonly DragForm dragForm;
                public ParatextDockOutline()
                {
                    // The form starts with an empty region, so it is shown below but nothing
                    // appears until a real target is set.
                    dragForm = new SnappingDragForm();
                    SetDragForm(Rectangle.Empty);

                    dragForm.BackColor = Theme.Current.GetColor("line_blue");
                    dragForm.Opacity = 0.5;

                    // Shown without activation. Visibility then depends on its bounds and region
                    // rather than on Show and Hide.
                    dragForm.Show(false);
                }

                protected override void OnShow()
                {
                    CalculateRegion();
                    // The colour is read again on each show, so a theme change after the outline
                    // was built still applies.
                    dragForm.BackColor = Theme.Current.GetColor("line_blue");
                }

                protected override void OnClose()
                {
                    // The form is hidden first, then closed. SnappingDragForm disposes itself when
                    // WM_CLOSE arrives.
                    dragForm.Visible = false;
                    dragForm.Close();
                }

                /// <summary>
                /// Target precedence: non-empty float bounds, then a DockPanel edge, then a
                /// DockPane, otherwise an empty outline. Nothing is recomputed when the base class
                /// reports that the drag target is unchanged.
                /// </summary>
                private void CalculateRegion()
                {
                    if (SameAsOldValue)
                        return;

                    if (FloatWindowBounds.IsEmpty == false)
                        SetOutline(FloatWindowBounds);
                    else if (DockTo is DockPanel)
                        SetOutline(DockTo as DockPanel, Dock, ContentIndex != 0);
                    else if (DockTo is DockPane)
                        SetOutline(DockTo as DockPane, Dock, ContentIndex);
                    else
                        SetOutline();
                }

                private void SetOutline()
                {
                    SetDragForm(Rectangle.Empty);
                }

                private void SetOutline(Rectangle floatWindowBounds)
                {
                    SetDragForm(floatWindowBounds);
                }

                /// <summary>
                /// Builds a band along one side of the panel, in screen coordinates. Example: a
                /// DockArea of (0,0,800,600) whose origin is at screen (100,50), docked Right with
                /// a DockRight size of 200, gives (700,50,200,600). Fill ignores fullPanelEdge and
                /// uses the document window bounds. Any other style keeps the converted full
                /// rectangle.
                /// </summary>
                private void SetOutline(DockPanel dockPanel, DockStyle dock, bool fullPanelEdge)
                {
                    var rect = fullPanelEdge ? dockPanel.DockArea : dockPanel.DocumentWindowBounds;
                    rect.Location = dockPanel.PointToScreen(rect.Location);

                    if (dock == DockStyle.Top)
                    {
                        int height = dockPanel.GetDockWindowSize(DockState.DockTop);
                        rect = new Rectangle(rect.X, rect.Y, rect.Width, height);
                    }
                    else if (dock == DockStyle.Bottom)
                    {
                        int height = dockPanel.GetDockWindowSize(DockState.DockBottom);
                        rect = new Rectangle(rect.X, rect.Bottom - height, rect.Width, height);
                    }
                    else if (dock == DockStyle.Left)
                    {
                        int width = dockPanel.GetDockWindowSize(DockState.DockLeft);
                        rect = new Rectangle(rect.X, rect.Y, width, rect.Height);
                    }
                    else if (dock == DockStyle.Right)
                    {
                        int width = dockPanel.GetDockWindowSize(DockState.DockRight);
                        rect = new Rectangle(rect.Right - width, rect.Y, width, rect.Height);
                    }
                    else if (dock == DockStyle.Fill)
                    {
                        rect = dockPanel.DocumentWindowBounds;
                        rect.Location = dockPanel.PointToScreen(rect.Location);
                    }

                    SetDragForm(rect);
                }

                /// <summary>
                /// Outlines the half of the pane on the given side. Example: DisplayingRectangle
                /// (0,0,301,200) docked Right gives X 150 and width 151, so an odd pixel goes to
                /// the outlined half; docked Bottom it gives Y 100 and height 100. The rectangle is
                /// converted to screen coordinates afterwards.
                /// </summary>
                private void SetOutline(DockPane pane, DockStyle dock, int contentIndex)
                {
                    if (dock != DockStyle.Fill)
                    {
                        Rectangle rect = pane.DisplayingRectangle;

                        if (dock == DockStyle.Right)
                            rect.X += rect.Width / 2;
                        if (dock == DockStyle.Bottom)
                            rect.Y += rect.Height / 2;
                        if (dock == DockStyle.Left || dock == DockStyle.Right)
                            rect.Width -= rect.Width / 2;
                        if (dock == DockStyle.Top || dock == DockStyle.Bottom)
                            rect.Height -= rect.Height / 2;

                        rect.Location = pane.PointToScreen(rect.Location);
                        SetDragForm(rect);
                    }
                    else if (contentIndex == -1)
                    {
                        Rectangle rect = pane.DisplayingRectangle;
                        rect.Location = pane.PointToScreen(rect.Location);
                        SetDragForm(rect);
                    }
                    else
                    {
                        // Fill on a specific tab: the outline takes the shape of that tab's path
                        // from the strip.
                        using (var path = pane.TabStripControl.GetOutline(contentIndex))
                        {
                            RectangleF r = path.GetBounds();
                            var rect = new Rectangle((int)r.X, (int)r.Y, (int)r.Width, (int)r.Height);
                            // This matrix maps the rectangle onto a parallelogram whose corners
                            // are (0,0), (width,0) and (0,height), which amounts to a translation
                            // of the path into the form's own coordinates. Example: bounds at
                            // (500,40) shift the path by (-500,-40), so the region lines up with a
                            // form placed at (500,40).
                            using (var matrix = new Matrix(rect,
                                                           new[] { new Point(0, 0), new Point(rect.Width, 0),
                                                                   new Point(0, rect.Height)}))
                            {
                                path.Transform(matrix);
                            }
                            // The region is handed to the form, which keeps using it after the
                            // path is disposed.
                            var region = new Region(path);
                            SetDragForm(rect, region);
                        }
                    }
                }

                /// <summary>
                /// An empty rectangle sets an empty region, so nothing shows. A non-empty one
                /// removes any region so the whole bounds show. Any earlier region is disposed
                /// before it is replaced.
                /// </summary>
                private void SetDragForm(Rectangle rect)
                {
                    dragForm.Bounds = rect;
                    if (rect.IsEmpty)
                    {
                        if (dragForm.Region != null)
                            dragForm.Region.Dispose();
                        dragForm.Region = new Region(Rectangle.Empty);
                    }
                    else if (dragForm.Region != null)
                    {
                        dragForm.Region.Dispose();
                        dragForm.Region = null;
                    }
                }

                /// <summary>
                /// Clips the form to a shape, such as a tab outline, rather than to its full
                /// bounds.
                /// </summary>
                private void SetDragForm(Rectangle rect, Region region)
                {
                    dragForm.Bounds = rect;
                    dragForm.Region = region;
                }

                /// <summary>
                /// Drag form that lets SnappingFormHelper see its window messages and disposes
                /// itself on close.
                /// </summary>
                private sealed class SnappingDragForm : DragForm
                {
                    private readonly SnappingFormHelper snappingHelper;

                    public SnappingDragForm()
                    {
                        snappingHelper = new SnappingFormHelper(this, true);
                    }

                    protected override void WndProc(ref Message m)
                    {
                        // The snapping helper sees each message before any other handling here.
                        snappingHelper.HandleWndProc(ref m);

                        switch (m.Msg)
                        {
                            // This is what releases the form after OnClose calls Close.
                            case SpyWindow.WM_CLOSE:
                                Dispose();
                                break;
                        }

                        base.WndProc(ref m);
                    }
                }
            }
        }

        #endregion Dock Outline


        #region Dock Indicator

        private class ParatextDockIndicatorFactory : DockPanelExtender.IDockIndicatorFactory
        {
            #region private fields -------------------------------------------------------------

            /// <summary>
            /// Static and recomputed by CreateDockIndicator at the start of each drag. The
            /// indicator reads it when deciding whether the left, top and bottom panel indicators
            /// show.
            /// </summary>
            private static bool AllowOutermostDocking;

            /// <summary>The drag handler of the drag under way: 3.1.1 creates the pane indicator without it</summary>
            internal static DockPanel.DockDragHandler CurrentDragHandler;

            #endregion private fields ----------------------------------------------------------

            public DockPanel.DockDragHandler.DockIndicator CreateDockIndicator(
                DockPanel.DockDragHandler dockDragHandler)
            {
                // True only when the document area shows more than one pane. With one document
                // pane, the left, top and bottom panel indicators stay hidden; with two, they
                // show. The right indicator does not depend on this value.
                AllowOutermostDocking = dockDragHandler.DockPanel.DockWindows[DockState.Document]
                    .VisibleNestedPanes.Count > 1;
                // Must be set before the pane indicator factory runs, because that factory has no
                // other way to get the drag handler.
                CurrentDragHandler = dockDragHandler;

                return new ParatextDockIndicator(dockDragHandler);
            }

            private class ParatextDockIndicator : DockPanel.DockDragHandler.DockIndicator
            {
                public ParatextDockIndicator(DockPanel.DockDragHandler dragHandler) : base(dragHandler)
                {
                    // The modified DockPanelSuite set TopMargin = 20 here; 3.1.1's indicator has no top margin.
                }

                // 3.1.1 keeps ShouldPanelIndicatorVisible and ShouldPaneDiamondVisible private: these are not overrides there.
                protected bool ShouldPanelIndicatorVisible(DockState dockState)
                {
                    // Hidden when the indicator is hidden or the drag source rejects the state. A
                    // null handler or source makes the != true test hide it as well.
                    if (!Visible || DragHandler?.DragSource?.IsDockStateValid(dockState) != true)
                    {
                        return false;
                    }

                    if (dockState == DockState.Document)
                    {
                        // The document drop target is offered only when the document area has no
                        // visible panes.
                        return DragHandler.DockPanel.DockWindows[DockState.Document].VisibleNestedPanes.Count == 0;
                    }
                    if (dockState == DockState.DockLeft ||
                        dockState == DockState.DockBottom || dockState == DockState.DockTop)
                    {
                        return AllowOutermostDocking;
                    }

                    return true;
                }

                /// <summary>
                /// The pane diamond needs a target pane and nested docking turned on, and then the
                /// drag source has to accept that pane.
                /// </summary>
                protected bool ShouldPaneDiamondVisible()
                {
                    if (DockPane == null ||
                        !DockPanel.AllowEndUserNestedDocking)
                    {
                        return false;
                    }

                    return DragHandler.DragSource.CanDockTo(DockPane);
                }
            }
        }

        #endregion Dock Indicator

        #region Pane Indicator

        private class ParatextPaneIndicatorFactory : DockPanelExtender.IPaneIndicatorFactory
        {
            public DockPanel.IPaneIndicator CreatePaneIndicator(ThemeBase theme)
            {
                // The theme argument is unused. The handler comes from the static field set by the
                // dock indicator factory for the drag under way.
                return new ParatextPaneIndicator(ParatextDockIndicatorFactory.CurrentDragHandler);
            }
            /// <summary>
            /// Transparent control laid over the target pane. HitTest maps the mouse to a drop side
            /// using a central rectangle and four triangles that meet at the centre of the pane's
            /// content area.
            /// </summary>
            private sealed class ParatextPaneIndicator : Control, DockPanel.IPaneIndicator, DockPanel.IHitTest
            {
                #region private fields -------------------------------------------------------------

                #endregion private fields ----------------------------------------------------------

                #region construction and destruction -----------------------------------------------

                private DockPane dockPane = null;
                private readonly DockPanel.DockDragHandler dragHandler;

                public ParatextPaneIndicator(DockPanel.DockDragHandler dragHandler)
                {
                    // SupportsTransparentBackColor is what allows Color.Transparent as BackColor
                    // on this Control.
                    SetStyle(ControlStyles.SupportsTransparentBackColor, true);
                    this.dragHandler = dragHandler;
                    BackColor = Color.Transparent;
                    ParentChanged += ParatextPaneIndicator_ParentChanged;
                }

                /// <summary>
                /// Once the indicator has a form, that form's background colour is made its
                /// TransparencyKey, so pixels in that colour show what lies beneath.
                /// </summary>
                private void ParatextPaneIndicator_ParentChanged(object sender, EventArgs e)
                {
                    var form = FindForm();
                    if (form != null)
                        form.TransparencyKey = form.BackColor;
                }

                #endregion construction and destruction --------------------------------------------

                #region implementation -------------------------------------------------------------

                /// <summary>
                /// Must be set before HitTest runs, which reads the pane's size and content
                /// rectangle. The control and its displaying path are sized to the whole pane.
                /// </summary>
                public DockPane DockPane
                {
                    set
                    {
                        dockPane = value;
                        Size = dockPane.Size;

                        var path = new GraphicsPath();
                        path.AddRectangle(new Rectangle(Point.Empty, Size));
                        DisplayingGraphicsPath = path;
                    }
                }

                public DockStyle Status { get; set; }
                public GraphicsPath DisplayingGraphicsPath { get; private set; }

                public DockStyle HitTest(Point pt)
                {
                    if (!Visible || !IsHandleCreated)
                        return DockStyle.None;

                    // Dragging the only displayed content of this same pane always gives Fill, so
                    // it cannot be split against itself.
                    var dockContent = dragHandler.DragSource.DragControl as DockContent;
                    if (dockContent?.Pane == dockPane)
                        if (dockPane.DisplayingContents.Count == 1)
                            return DockStyle.Fill;

                    Point point = PointToClient(pt);

                    // paneBottom is the content area's height, and shift is the space above it.
                    // Example: a pane 400 high with content 360 high gives a shift of 40.
                    int paneBottom = ((ParatextDockPane)dockPane).PaneContentRectangle.Height;
                    int shift = dockPane.Height - paneBottom;

                    // Central Fill zone: the middle half horizontally and the middle half of the
                    // content area vertically. Width 400, content 360 and shift 40 give X 100 to
                    // 300 and Y 130 to 310.
                    if (point.X >= Width / 4 && point.X <= Width - Width / 4)
                        if (point.Y >= paneBottom / 4 + shift && point.Y <= paneBottom - paneBottom / 4 + shift)
                            return DockStyle.Fill;

                    // All four triangles meet at the centre of the content area: (200,220) in the
                    // example above. Top spans (0,40) to (400,40), bottom spans (0,400) to
                    // (400,400), and left and right run down the side edges. Tests run in order,
                    // so the first match wins. Points above shift, in the caption, fall in no
                    // triangle and give None.
                    Point topTriangle = new Point(Width / 2, (((ParatextDockPane)dockPane).PaneContentRectangle.Height / 2) + shift);
                    var triangle = new Triangle(new Point(0, shift), topTriangle,
                                                new Point(Width, shift));
                    if (triangle.PointInside(point))
                        return DockStyle.Top;

                    var bottomTriangle = new Triangle(new Point(0, Height), topTriangle,
                        new Point(Width, Height));
                    if (bottomTriangle.PointInside(point))
                        return DockStyle.Bottom;

                    var leftTriangle = new Triangle(new Point(0, shift), topTriangle,
                                                      new Point(0, Height));
                    if (leftTriangle.PointInside(point))
                        return DockStyle.Left;

                    var rightTriangle = new Triangle(new Point(Width, shift), topTriangle,
                                                       new Point(Width, Height));
                    if (rightTriangle.PointInside(point))
                        return DockStyle.Right;

                    return DockStyle.None;

                }

                #endregion implementation ------------------------------------------------------------

                #region IPaneIndicator Members

                /// <summary>
                /// The explicit IPaneIndicator members below forward to the matching Control
                /// properties.
                /// </summary>
                Point DockPanel.IPaneIndicator.Location
                {
                    get
                    {
                        return Location;
                    }
                    set
                    {
                        Location = value;
                    }
                }
                bool DockPanel.IPaneIndicator.Visible
                {
                    get
                    {
                        return Visible;
                    }
                    set
                    {
                        Visible = value;
                    }
                }
                int DockPanel.IPaneIndicator.Left
                {
                    get { return Left; }
                }
                int DockPanel.IPaneIndicator.Top
                {
                    get { return Top; }
                }
                int DockPanel.IPaneIndicator.Right
                {
                    get { return Right; }
                }
                int DockPanel.IPaneIndicator.Bottom
                {
                    get { return Bottom; }
                }
                Rectangle DockPanel.IPaneIndicator.ClientRectangle
                {
                    get { return ClientRectangle; }
                }
                int DockPanel.IPaneIndicator.Width
                {
                    get
                    {
                        return Width;
                    }
                }
                int DockPanel.IPaneIndicator.Height
                {
                    get
                    {
                        return Height;
                    }
                }

                #endregion
            }
        }

        #endregion Pane Indicator

        #region Panel Indicator

        private class ParatextPanelIndicatorFactory : DockPanelExtender.IPanelIndicatorFactory
        {
            public DockPanel.IPanelIndicator CreatePanelIndicator(DockStyle style, ThemeBase theme)
            {
                return new ParatextPanelIndicator(style);
            }
            /// <summary>
            /// Drop zone along one edge of the dock panel, 30 pixels deep, or the whole panel for
            /// Fill. It reports its own dock style whenever the point is inside it.
            /// </summary>
            private sealed class ParatextPanelIndicator : Control, DockPanel.IPanelIndicator, DockPanel.IHitTest
            {
                #region private fields -------------------------------------------------------------
                const int dropZoneSize = 30;
                private readonly DockStyle dockStyle;

                #endregion private fields ----------------------------------------------------------

                #region construction and destruction -----------------------------------------------

                public ParatextPanelIndicator(DockStyle style)
                {
                    SetStyle(ControlStyles.SupportsTransparentBackColor, true);
                    BackColor = Color.Transparent;
                    dockStyle = style;
                }

                #endregion construction and destruction --------------------------------------------

                #region properties -----------------------------------------------------------------

                /// ------------------------------------------------------------------------
                /// <summary>
                /// Sets the DockPanel this indicator belongs to
                /// </summary>
                /// ------------------------------------------------------------------------
                public DockPanel DockPanel
                {
                    // Only the size is set here; the library positions the indicator through
                    // IPanelIndicator.Location. Example: a 1000 by 700 panel gives Left and Right
                    // 30 by 700, and Top and Bottom 1000 by 30. A style not listed leaves the size
                    // unchanged.
                    set
                    {
                        switch (dockStyle)
                        {
                            case DockStyle.Top:
                                Size = new Size(value.Width, dropZoneSize);
                                break;
                            case DockStyle.Bottom:
                                Size = new Size(value.Width, dropZoneSize);
                                break;
                            case DockStyle.Left:
                                Size = new Size(dropZoneSize, value.Height);
                                break;
                            case DockStyle.Right:
                                Size = new Size(dropZoneSize, value.Height);
                                break;
                            case DockStyle.Fill:
                                Size = value.Size;
                                break;
                        }

                    }
                }

                #endregion

                #region implementation -------------------------------------------------------------

                public DockStyle HitTest(Point pt)
                {
                    if (!IsHandleCreated || !Visible)
                        return DockStyle.None;

                    var ptClient = PointToClient(pt);
                    // The point arrives in screen coordinates and is tested against the client
                    // area after conversion.
                    return !ClientRectangle.Contains(ptClient) ? DockStyle.None : dockStyle;
                }

                #endregion implementation ------------------------------------------------------------

                #region IPanelIndicator Members

                public DockStyle Status { get; set; }

                /// ------------------------------------------------------------------------
                /// <summary>
                /// Gets or sets the location of the indicator
                /// </summary>
                /// ------------------------------------------------------------------------
                Point DockPanel.IPanelIndicator.Location
                {
                    get
                    {
                        return Location;
                    }
                    set
                    {
                        Location = value;
                    }
                }

                bool DockPanel.IPanelIndicator.Visible
                {
                    get
                    {
                        return Visible;
                    }
                    set
                    {
                        Visible = value;
                    }
                }

                int DockPanel.IPanelIndicator.Width
                {
                    get { return Width; }
                }

                int DockPanel.IPanelIndicator.Height
                {
                    get { return Height; }
                }

                #endregion
            }
        }

        #endregion Panel Indicator


        #region Auto Hide Strip

        private class ParatextAutoHideStripFactory : DockPanelExtender.IAutoHideStripFactory
        {
            public AutoHideStripBase CreateAutoHideStrip(DockPanel panel)
            {
                return new ParatextAutoHideStrip(panel);
            }

            /// <summary>
            /// Auto-hide strip for the right side only: it draws the DockRightAutoHide tabs stacked
            /// vertically below an expand/collapse button, with a scrollbar when they overflow. Its
            /// width comes from MeasureHeight and alternates between a collapsed icon-only size and
            /// an expanded size that also shows titles.
            /// </summary>
            private sealed class ParatextAutoHideStrip : AutoHideStripBase
            {
                private readonly VScrollBar scrollBar;
                private readonly ToolTip tooltip;
                /// <summary>
                /// expanded is saved to shared settings on each toggle. animationOffset shifts the
                /// button and tabs horizontally during the slide animation. collapsedSize is
                /// recomputed in OnRefreshChanges.
                /// </summary>
                private bool expanded;
                private bool mouseOverExpandButton;
                private bool mouseDown;
                private const int expandButtonTabHeight = 14;
                private const int tabHeight = 20;
                private const int padding = 2;
                private const int expandedSize = 90;
                private int animationOffset;
                private int collapsedSize;

                public ParatextAutoHideStrip(DockPanel panel) : base(panel)
                {
                    SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw |
                        ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);

                    // Tooltips appear quickly and stay up for long titles; they are set per tab in
                    // OnMouseMove.
                    tooltip = new ToolTip { AutomaticDelay = 100, ShowAlways = true, AutoPopDelay = 30000 };

                    // The strip reopens in the state saved by the last expand or collapse click.
                    expanded = Paratext.Base.SharedSettings.Settings.Default.AutoHideBarExpanded;
                    collapsedSize = tabHeight;

                    scrollBar = new VScrollBar();
                    // The scrollbar starts below the expand button area: 16 plus DockPadding plus
                    // padding, which is 21 with the constructor's padding of 3. Anchoring keeps it
                    // on the right edge and stretches it with the strip.
                    int topOffset = 16 + DockPanel.Theme.Measures.DockPadding + padding;
                    scrollBar.Height = Height - topOffset;
                    scrollBar.Minimum = 0;
                    scrollBar.SmallChange = 1;
                    scrollBar.Location = new Point(Right - scrollBar.Width, topOffset);
                    scrollBar.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right;
                    scrollBar.Scroll += ScrollBar_Scroll;
                    Controls.Add(scrollBar);
                }

                /// <summary>
                /// Area used for tabs and the button. Example: expanded with no scrollbar and
                /// DockPadding 3, MeasureHeight is 93; a strip 93 wide gives X 3 and width 90. The
                /// height is the client height minus the padding at top and bottom.
                /// </summary>
                private Rectangle AutoHideRightBounds
                {
                    get
                    {
                        int gap = DockPanel.Theme.Measures.DockPadding;
                        int totalTabHeight = MeasureHeight();

                        return new Rectangle(Width - totalTabHeight + gap,
                           ClientRectangle.Y + gap,
                           totalTabHeight - gap, AutoHideHeight);
                    }
                }

                private int AutoHideHeight
                {
                    get
                    {
                        return ClientRectangle.Height - (DockPanel.Theme.Measures.DockPadding * 2);
                    }
                }

                /// <summary>
                /// A 14-pixel-high button at the top of the tab area, moved right by
                /// animationOffset while the animation runs.
                /// </summary>
                private Rectangle ExpandButtonBounds
                {
                    get
                    {
                        Rectangle rect = AutoHideRightBounds;
                        return new Rectangle(rect.X + animationOffset, rect.Y, rect.Width, expandButtonTabHeight);
                    }
                }

                /// <summary>
                /// Counts how many 23-pixel tab slots fit below the button. Example: an
                /// AutoHideHeight of 500 gives (500 - 14) / 23 = 21, so a 22nd tab brings in the
                /// scrollbar.
                /// </summary>
                private bool ShouldScrollBarBeVisible
                {
                    get
                    {
                        int tabDrawHeight = tabHeight + DockPanel.Theme.Measures.DockPadding;
                        int visibleCount = (AutoHideHeight - expandButtonTabHeight) / tabDrawHeight;
                        return AllTabs.Count() > visibleCount;
                    }
                }

                /// <summary>
                /// Re-queried on each access. The cast holds because CreateTab builds ParatextTab
                /// objects.
                /// </summary>
                private IEnumerable<ParatextTab> AllTabs
                {
                    get
                    {
                        return GetPanes(DockState.DockRightAutoHide).SelectMany(p => p.AutoHideTabs).Cast<ParatextTab>();
                    }
                }

                protected override void Dispose(bool disposing)
                {
                    SuspendLayout();
                    ResumeLayout(false);
                    base.Dispose(disposing);
                }

                /// <summary>
                /// Zero when there are no tabs, so the strip takes no space. Example with
                /// DockPadding 3: expanded gives 93, and collapsed gives 23 or 31 depending on
                /// collapsedSize. The scrollbar width is added when it is showing.
                /// </summary>
                protected override int MeasureHeight()
                {
                    if (!AllTabs.Any())
                        return 0;
                    int height = (expanded ? expandedSize : collapsedSize) + DockPanel.Theme.Measures.DockPadding;
                    if (ShouldScrollBarBeVisible)
                        height += scrollBar.Width;
                    return height;
                }

                /// <summary>
                /// Uses the bounds from the last CalculateTabBounds, so results follow the current
                /// scroll position.
                /// </summary>
                protected override IDockContent HitTest(Point point)
                {
                    foreach (ParatextTab tab in AllTabs)
                    {
                        if (tab.Bounds.Contains(point))
                            return tab.Content;
                    }

                    return null;
                }

                protected override Rectangle GetTabBounds(Tab tab)
                {
                    return ((ParatextTab)tab).Bounds;
                }

                protected override Tab CreateTab(IDockContent content)
                {
                    return new ParatextTab(content);
                }

                protected override void OnRefreshChanges()
                {
                    // collapsedSize is 20 when ShouldHideScrollingGroupBadge returns true,
                    // otherwise 28. It is set first because the width and bounds below depend on
                    // it. The scrollbar's visibility is set before CalculateTabBounds, which reads
                    // it.
                    collapsedSize = ScrollGroupBadgeHelper.ShouldHideScrollingGroupBadge() ? tabHeight : expandButtonTabHeight + 14;
                    scrollBar.Visible = ShouldScrollBarBeVisible;
                    CalculateTabBounds();
                    Invalidate();
                }

                /// <summary>
                /// Pressing or releasing the left button repaints only when the mouse is over the
                /// expand button, since only its image depends on the pressed state.
                /// </summary>
                protected override void OnMouseDown(MouseEventArgs e)
                {
                    base.OnMouseDown(e);
                    if (e.Button == MouseButtons.Left)
                    {
                        mouseDown = true;
                        if (mouseOverExpandButton)
                            Invalidate();
                    }
                }

                protected override void OnMouseUp(MouseEventArgs e)
                {
                    base.OnMouseUp(e);
                    if (e.Button == MouseButtons.Left)
                    {
                        mouseDown = false;
                        if (mouseOverExpandButton)
                            Invalidate();
                    }
                }

                /// <summary>
                /// Over a tab, the tooltip is its ToolTipText, falling back to TabText, and it is
                /// set only when it changes. The early return leaves the expand-button hover state
                /// untouched while the mouse is over a tab.
                /// </summary>
                protected override void OnMouseMove(MouseEventArgs e)
                {
                    base.OnMouseMove(e);
                    foreach (ParatextTab tab in AllTabs)
                    {
                        if (GetTabBounds(tab).Contains(e.Location))
                        {
                            string newText = !string.IsNullOrEmpty(tab.Content.DockHandler.ToolTipText) ?
                                tab.Content.DockHandler.ToolTipText : tab.Content.DockHandler.TabText;
                            if (tooltip.GetToolTip(this) != newText)
                                tooltip.SetToolTip(this, newText);
                            return;
                        }
                    }
                    // No tab with the mouse over it
                    tooltip.SetToolTip(this, null);

                    // Hover state changes cause a repaint only on entering or leaving the button.
                    bool overExpandButton = ExpandButtonBounds.Contains(e.Location);
                    if (overExpandButton != mouseOverExpandButton)
                    {
                        mouseOverExpandButton = overExpandButton;
                        Invalidate();
                    }
                }

                protected override void OnMouseLeave(EventArgs e)
                {
                    base.OnMouseLeave(e);
                    if (mouseOverExpandButton)
                    {
                        mouseOverExpandButton = false;
                        Invalidate();
                    }
                }

                protected override void OnMouseWheel(MouseEventArgs e)
                {
                    base.OnMouseWheel(e);
                    if (scrollBar.Visible)
                    {
                        // Wheel down stops at Maximum - LargeChange + 1, the highest value a user
                        // can scroll to. Example: 30 tabs give Maximum 29, and with LargeChange 21
                        // the value stops at 9. Wheel up stops at 0.
                        if (e.Delta < 0 && scrollBar.Value < (scrollBar.Maximum - scrollBar.LargeChange + 1))
                            scrollBar.Value++;
                        else if (e.Delta > 0 && scrollBar.Value > 0)
                            scrollBar.Value--;
                        CalculateTabBounds();
                        Invalidate();
                    }
                }

                /// <summary>
                /// Collapsing animates the offset from 0 to expandedSize - collapsedSize (70 when
                /// collapsed is 20), then saves the state, clears the offset and relays out at the
                /// narrow width. Expanding saves first, relays out at the wide width with the
                /// content pushed right by the full offset, then animates it back to 0. In both
                /// cases the strip keeps its wide width while the content slides.
                /// </summary>
                protected override void OnMouseClick(MouseEventArgs e)
                {
                    base.OnMouseClick(e);
                    if (ExpandButtonBounds.Contains(e.Location))
                    {
                        if (expanded)
                        {
                            Action<int> callback = v =>
                                {
                                    animationOffset = v;
                                    Invalidate();
                                    Update();
                                };

                            AnimationHelper.RunAnimation(300, 0, expandedSize - collapsedSize, callback,
                                AnimationDone);

                            void AnimationDone()
                            {
                                Paratext.Base.SharedSettings.Settings.Default.AutoHideBarExpanded = expanded = false;
                                Paratext.Base.SharedSettings.Settings.Default.SafeSave();

                                animationOffset = 0;
                                // The parent is laid out again so the dock panel gives the strip
                                // its new MeasureHeight width.
                                Parent?.PerformLayout();
                                PerformLayout();
                            }
                        }
                        else
                        {
                            Paratext.Base.SharedSettings.Settings.Default.AutoHideBarExpanded = expanded = true;
                            Paratext.Base.SharedSettings.Settings.Default.SafeSave();

                            animationOffset = expandedSize - collapsedSize;
                            Parent?.PerformLayout();
                            PerformLayout();
                            AnimationHelper.RunAnimation(300, expandedSize - collapsedSize, 0, v =>
                            {
                                animationOffset = v;
                                Invalidate();
                                Update();
                            }, null);
                        }
                    }
                }

                /// <summary>
                /// Paints the background gradient, then the expand button, then each tab whose
                /// bounds fall between the first slot below the button and the bottom of the area.
                /// </summary>
                protected override void OnPaint(PaintEventArgs e)
                {
                    ParatextSkin skin = (ParatextSkin)DockPanel.Theme.Skin;

                    Graphics g = e.Graphics;
                    g.PixelOffsetMode = PixelOffsetMode.Half;

                    DrawingRoutines.SafelyDrawLinearGradient(ClientRectangle, skin.AutoHideStripSkin.DockStripGradient.StartColor,
                        skin.AutoHideStripSkin.DockStripGradient.EndColor, skin.AutoHideStripSkin.DockStripGradient.LinearGradientMode, g);

                    DrawExpandButton(g, skin);

                    Rectangle rect = AutoHideRightBounds;

                    int curTabTop = rect.Y + expandButtonTabHeight + DockPanel.Theme.Measures.DockPadding;
                    foreach (ParatextTab tab in AllTabs)
                    {
                        ParatextWindow ptWindow = tab.Content as ParatextWindow;

                        Rectangle tabRect = tab.Bounds;

                        // Tabs scrolled above the first slot or past the bottom are not drawn.
                        if (tabRect.Top >= curTabTop && tabRect.Bottom <= rect.Bottom)
                        {
                            // Tabs are narrowed to make room for a visible scrollbar and moved by
                            // the animation offset.
                            if (scrollBar.Visible)
                                tabRect.Width -= scrollBar.Width;
                            tabRect.X += animationOffset;

                            Color gradientStart;
                            Color gradientEnd;
                            Color color;
                            // A tab is drawn active when its window's pane is the active pane.
                            // Content that is not a ParatextWindow is drawn inactive.
                            if (ptWindow?.Pane.IsActivePane == true)
                            {
                                gradientEnd = skin.AutoHideActiveTabGradient.EndColor;
                                gradientStart = skin.AutoHideActiveTabGradient.StartColor;
                                color = skin.AutoHideActiveTabGradient.TextColor;
                            }
                            else
                            {
                                gradientEnd = skin.AutoHideInactiveTabGradient.EndColor;
                                gradientStart = skin.AutoHideInactiveTabGradient.StartColor;
                                color = skin.AutoHideInactiveTabGradient.TextColor;
                            }

                            DrawingRoutines.SafelyDrawLinearGradient(tabRect, gradientStart, gradientEnd,
                                                                     skin.AutoHideActiveTabGradient.LinearGradientMode,
                                                                     g);
                            // The same start colour at alpha 0 and at alpha 255, used below for
                            // the fade at the right end of the text.
                            Color clearGradientStart = Color.FromArgb(0, gradientStart);
                            Color fullGradientStart = Color.FromArgb(255, gradientStart);

                            int iconAdjust = 0;
                            // Only windows with a sized icon get the 16 by 16 icon, the
                            // send/receive badge and the scrolling-group badge. iconAdjust then
                            // moves the text right by the badge's gap.
                            if (ptWindow?.SizedIcon != null)
                            {
                                Rectangle iconRect = new Rectangle(tabRect.X + padding,
                                                                   tabRect.Y + padding,
                                                                   16, 16);
                                g.DrawIcon(ptWindow.SizedIcon, iconRect);

                                SendReceiveBadgeHelper.DrawBadge(g, iconRect, iconRect.Width,
                                    new WeakReference<ParatextWindow>(ptWindow), false, false, false);

                                // Display scrolling group badge
                                Rectangle rBadgeBounds = new Rectangle(tabRect.X + padding,
                                    tabRect.Y + padding,
                                    tabRect.Width, tabRect.Height);
                                Enum<ScrollGroup> combo =
                                    ScrollGroupBadgeHelper.GetCombinedScrollingGroup(ptWindow.ScrollingGroup);
                                ScrollGroupBadgeHelper.DrawImage(g, combo, rBadgeBounds, rBadgeBounds.X, true);

                                iconAdjust = ScrollGroupBadgeHelper.GetBadgeGap(combo);
                            }

                            // Titles are drawn only while expanded. Example: a tab at X 0 with no
                            // badge gap gives text starting at X 22, after padding, the 16-pixel
                            // icon and 4 pixels of spacing.
                            if (expanded && tab.Content.DockHandler.TabText != null)
                            {
                                Rectangle textRect = new Rectangle(tabRect.X + padding + iconAdjust + 16 + 4,
                                                                   tabRect.Y + padding,
                                                                   tabRect.Width - 16 - 4,
                                                                   tabRect.Height - padding * 2);
                                TextRenderer.DrawText(g, tab.Content.DockHandler.TabText, Font,
                                                      textRect, color, TextFormatFlags.SingleLine |
                                                      TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);
                                // The last 15 pixels of the text area are covered by a gradient
                                // from clear to the tab colour, so text that runs long fades out
                                // at the tab's right end.
                                Rectangle colorRect = new Rectangle(textRect.Right - 15,
                                                                    textRect.Y, 15,
                                                                    textRect.Height);
                                DrawingRoutines.SafelyDrawLinearGradient(colorRect, clearGradientStart,
                                    fullGradientStart, LinearGradientMode.Horizontal, g);
                            }
                        }
                    }
                }

                private void ScrollBar_Scroll(object sender, ScrollEventArgs e)
                {
                    // During Scroll the bar's Value may not yet hold the new position, so the new
                    // value is passed in explicitly.
                    CalculateTabBounds(e.NewValue);
                    Invalidate();
                }

                /// <summary>
                /// Nothing is drawn while the button has no width. While pressed, the button shows
                /// its plain image; while hovered, it shows the mouseover image. The image is
                /// right-aligned within AutoHideRightBounds and centred vertically in the button.
                /// </summary>
                private void DrawExpandButton(Graphics g, ParatextSkin skin)
                {
                    Rectangle rect = ExpandButtonBounds;
                    if (rect.Width <= 0)
                        return;
                    DrawingRoutines.SafelyDrawLinearGradient(rect, skin.CaptionGradient.StartColor,
                        skin.CaptionGradient.EndColor, skin.CaptionGradient.LinearGradientMode, g);
                    string imageName;
                    if (mouseOverExpandButton && mouseDown)
                        imageName = expanded ? "collapse_horiz" : "expand_horiz";
                    else if (mouseOverExpandButton)
                        imageName = expanded ? "collapse_horiz_mouseover" : "expand_horiz_mouseover";
                    else
                        imageName = expanded ? "collapse_horiz" : "expand_horiz";
                    
                    Image image = Theme.Current.GetImage(imageName, false);

                    var drawRectAuto = AutoHideRightBounds;
                    Rectangle drawRect = new Rectangle(drawRectAuto.Right - image.Width - padding - 5,
                        rect.Y+(rect.Height-image.Height)/2,
                        image.Width, image.Height);
                    g.DrawImage(image, drawRect);

               }

                /// <summary>
                /// Lays out tabs in 23-pixel steps (with DockPadding 3) below the button. Example:
                /// rect.Y 3 puts the first tab at 20, then 43, 66 and so on. With a scroll value of
                /// 2, the first tab moves to -26 and the third lands at 20. Passing -1 uses the
                /// scrollbar's current value. Nothing is laid out while the area is empty.
                /// </summary>
                private void CalculateTabBounds(int scrollBarValue = -1)
                {
                    Rectangle rect = AutoHideRightBounds;
                    if (rect.Height <= 0 || rect.Width <= 0)
                        return;

                    int gap = DockPanel.Theme.Measures.DockPadding;
                    int tabDrawHeight = tabHeight + gap;
                    int curTabTop = rect.Y + expandButtonTabHeight + gap;

                    var tabs = AllTabs.ToList();
                    if (scrollBar.Visible)
                    {
                        int visibleCount = (AutoHideHeight - expandButtonTabHeight) / tabDrawHeight;
                        // LargeChange is the number of tabs that fit, and Maximum is the last tab
                        // index. Together they cap scrolling so the last tab can reach the bottom
                        // slot.
                        if (scrollBar.LargeChange != visibleCount)
                            scrollBar.LargeChange = visibleCount;
                        if (scrollBar.Maximum != tabs.Count - 1)
                            scrollBar.Maximum = tabs.Count - 1;
                        if (scrollBarValue == -1)
                            scrollBarValue = scrollBar.Value;
                        curTabTop -= scrollBarValue * tabDrawHeight;
                    }

                    foreach (ParatextTab tab in tabs)
                    {
                        tab.Bounds = new Rectangle(rect.X, curTabTop, rect.Width, tabHeight);
                        curTabTop += tabDrawHeight;
                    }
                }

                private sealed class ParatextTab : Tab
                {
                    /// <summary>
                    /// Written by CalculateTabBounds and read by HitTest, GetTabBounds, OnMouseMove
                    /// and OnPaint.
                    /// </summary>
                    public Rectangle Bounds;

                    internal ParatextTab(IDockContent content) : base(content)
                    {
                    }
                }
            }
        }

        #endregion Auto Hide Strip

        #region Auto Hide Window

        private class ParatextAutoHideWindowFactory : DockPanelExtender.IAutoHideWindowFactory
        {
            public DockPanel.AutoHideWindowControl CreateAutoHideWindow(DockPanel panel)
            {
                return new ParatextAutoHideWindow(panel);
            }
        }

        #endregion Auto Hide Window

        #region Split Between Panes

        /// <summary>
        /// Manages creation of splitters between panes
        /// </summary>
        private class ParatextWindowSplitterControlFactory : DockPanelExtender.IWindowSplitterControlFactory
        {
            public SplitterBase CreateSplitterControl(ISplitterHost host)
            {
                return new ParatextSplitter(host);
            }
            /// <summary>
            /// Splitter between panes. Its thickness comes from the theme's SplitterSize, which the
            /// constructor sets to 4.
            /// </summary>
            private class ParatextSplitter : SplitterBase
            {
                #region private fields -------------------------------------------------------------

                private ISplitterHost host;

                #endregion private fields ----------------------------------------------------------

                #region construction and destruction -----------------------------------------------

                public ParatextSplitter(ISplitterHost host)
                {
                    this.host = host;
                }

                #endregion construction and destruction --------------------------------------------

                #region implementation -------------------------------------------------------------

                protected override int SplitterSize
                {
                    get { return host.DockPanel.Theme.Measures.SplitterSize; }
                }

                protected override void StartDrag()
                {
                    // The host is cast to Control to convert the splitter's bounds to screen
                    // coordinates, which DockPanel.BeginDrag takes as its starting rectangle.
                    host.DockPanel.BeginDrag(host, ((Control)host).RectangleToScreen(Bounds));
                }
                #endregion implementation ------------------------------------------------------------
            } 

        }

        #endregion Split Between Panes
    }
}
