/*
 * Wraps an inner HTML editor made by HtmlEditorFactory in a UserControl that passes its properties
 * and methods through to that editor and re-raises the editor's events as its own. Events travel
 * through delegate fields that are built once, so the same delegates can be attached to an editor
 * and later detached from it. When the window handle is destroyed, the document text is saved.
 * When the handle is created again, a new inner editor is built from the old one, re-wired and
 * loaded with that text. Work passed to Perform waits in a queue until the editor reports ready
 * and is run on a later ready-state change.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Adaptor;
using Gecko;
using PtxUtils;
using PtxUtils.Progress;
using PtxUtils.UI;
using MouseEventArgs = System.Windows.Forms.MouseEventArgs;

namespace quavitra
{
    public class HtmlEditorAdaptor : UserControl, IHtmlEditorAdaptor, IHtmlEditorAdaptorEvents, IZoomable, IManuallyInvokedEventForwarder
    {
        /// <summary>
        /// The inner editor that does the real work. OnHandleCreated swaps it for a new one after a
        /// handle recreation, so a reference taken from it earlier can go stale.
        /// </summary>
        private IHtmlEditorAdaptor _adaptor;
        /// <summary>
        /// Kept so the replacement editor in OnHandleCreated gets the same options as the first
        /// one. It is null when the parameterless constructor was used.
        /// </summary>
        private readonly HtmlEditorAdaptorOptions _options;
        /// <summary>
        /// Actions from Perform that arrived while the editor was not ready. PerformIfReady runs
        /// them in the order they were added and then empties the list.
        /// </summary>
        private readonly List<Action> _pendingActions = new List<Action>();
        /// <summary>
        /// False until the first OnHandleCreated finishes. It tells the first handle creation apart
        /// from a recreation, and only a recreation rebuilds the editor.
        /// </summary>
        private bool _created;
        /// <summary>
        /// Document text captured in OnHandleDestroyed and loaded into the replacement editor in
        /// OnHandleCreated.
        /// </summary>
        private string _content;
        /// <summary>
        /// These forwarder delegates stay null until HookUpEventsForwarders first runs. After that
        /// they are reused, so the same instance can be added to and removed from each inner
        /// editor.
        /// </summary>
        private HtmlNavigateEventHandler NavigateHandler;
        private ReadyStateChangedHandler ReadyStateChangedHandler;
        private UpdateUIHandler UpdateUIHandler;
        private HtmlEventHandler HtmlEventHandler;
        private BeforeNavigateEventHandler BeforeNavigateHandler;
        private BeforeShortcutEventHandler BeforeShortcutHandler;
        private BeforePasteHandler BeforePasteHandler;
        private EventHandler ContentChangedHandler;
        private EventHandler DOMSubtreeModifiedHandler;
        private DragLeavedHandler DragLeavedHandler;
        private DragDropStartedHandler DragDropStartedHandler;
        private DragEnteredHandler DragEnteredHandler;
        private DragDroppedHandler DragDroppedHandler;
        private MouseEventHandler MouseMoveEventHandler;
        /// <summary>
        /// Passes null options on to the factory.
        /// </summary>
        public HtmlEditorAdaptor() : this(null) {}

        protected override void OnHandleDestroyed(EventArgs e)
        {
            // Captures the text while the current inner editor still holds it, so the recreated
            // editor can be loaded with it.
            _content = _adaptor.GetDocument();
            base.OnHandleDestroyed(e);
        }
        protected override void OnHandleCreated(EventArgs e)
        {
            // On the first handle creation the editor built in the constructor is kept. Each later
            // creation replaces it.
            if (_created)
            {
                // Detaches from the old editor first. Otherwise any event that editor still raised
                // would come out of this control as well.
                RemoveEventsForwarders();
                Controls.Remove(_adaptor.Control);
                // The old editor is handed to the factory as oldEditor, and the field then points
                // at the new one.
                _adaptor = HtmlEditorFactory.Create(this, options: _options, oldEditor: _adaptor);
                _adaptor.Control.Dock = DockStyle.Fill;

                HookUpEventsForwarders();
                Controls.Add(_adaptor.Control);
                // Restores the text saved in OnHandleDestroyed.
                _adaptor.LoadDocument(_content);
            }
            base.OnHandleCreated(e);
            // Set after the base call, so only creations after this one take the rebuild branch
            // above.
            _created = true;
        }

        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
            // Copies the parent's RightToLeft. When the control is removed from its parent (Parent
            // null), it keeps its current value.
            if (Parent != null)
                RightToLeft = Parent.RightToLeft;
        }

        protected override void OnParentRightToLeftChanged(EventArgs e)
        {
            if (Parent != null)
                RightToLeft = Parent.RightToLeft;

            base.OnParentRightToLeftChanged(e);
        }

        public HtmlEditorAdaptor(HtmlEditorAdaptorOptions options)
        {
            _options = options;
            _adaptor = HtmlEditorFactory.Create(this, options: options);
            // Any one of the three checks is enough to count as design mode.
            bool isInDesignMode = DesignMode || GetService(typeof(IDesignerHost)) != null ||
                                  LicenseManager.UsageMode == LicenseUsageMode.Designtime;
            // In design mode no forwarders are hooked and the inner control is not added, so the
            // control shows only its own background.
            if (isInDesignMode)
            {
                BackColor = Color.White; //NOTE: Xpcom not initialized in design mode
            }
            else
            {
                HookUpEventsForwarders();
                _adaptor.Control.Dock = DockStyle.Fill;
                Controls.Add(_adaptor.Control);
            }
        }

        private void HookUpEventsForwarders()
        {
            // The delegates are built only on the first call. Later calls after a recreation
            // attach these same instances to the new editor, which lets RemoveEventsForwarders
            // take off exactly what was added.
            if (NavigateHandler == null) //Do once only
            {
                NavigateHandler = (s, e) => Navigate?.Invoke(s,e);
                // Pending Perform actions run before subscribers of ReadyStateChanged are told of
                // the change.
                ReadyStateChangedHandler = (s, e) =>
                {
                    PerformIfReady();
                    ReadyStateChanged?.Invoke(s, e);
                };
                UpdateUIHandler = (s, e) => UpdateUI?.Invoke(s, e);
                HtmlEventHandler = (s, e) => HtmlEvent?.Invoke(s, e);
                BeforeNavigateHandler = (s, e) => BeforeNavigate?.Invoke(s, e);
                BeforeShortcutHandler = (s,e) => BeforeShortcut?.Invoke(s,e);
                BeforePasteHandler = (s, e) => BeforePaste?.Invoke(s, e);
                ContentChangedHandler = (s, e) => ContentChanged?.Invoke(s, e);
                DOMSubtreeModifiedHandler = (sender, e) => DOMSubtreeModified?.Invoke(sender, e);
                DragLeavedHandler = () => DragLeaved?.Invoke();
                // With no subscribers the drag hooks fall back to fixed answers: false for drag
                // start, None for enter and All for drop. With several subscribers the value of
                // the last one invoked is returned.
                DragDropStartedHandler = () => DragDropStarted != null && DragDropStarted();
                DragEnteredHandler = (d, p) => DragEntered != null ? DragEntered(d, p) : DragDropEffects.None;
                DragDroppedHandler = (d, p) => DragDropped != null ? DragDropped(d, p) : DragDropEffects.All;
                // Mouse moves over the inner control are raised as this control's own MouseMove.
                MouseMoveEventHandler = (s, e) => InvokeOnMouseMove(e);
            }

            _adaptor.Navigate += NavigateHandler;
            _adaptor.ReadyStateChanged += ReadyStateChangedHandler;
           _adaptor.UpdateUI += UpdateUIHandler;
           _adaptor.HtmlEvent += HtmlEventHandler;
           _adaptor.BeforeNavigate += BeforeNavigateHandler;
           _adaptor.BeforeShortcut += BeforeShortcutHandler;
           _adaptor.BeforePaste += BeforePasteHandler;
           _adaptor.ContentChanged += ContentChangedHandler;
           _adaptor.DOMSubtreeModified += DOMSubtreeModifiedHandler;
           _adaptor.DragLeaved +=DragLeavedHandler;
           _adaptor.DragDropStarted += DragDropStartedHandler;
           _adaptor.DragEntered += DragEnteredHandler;
           _adaptor.DragDropped += DragDroppedHandler;
            // The MouseMove handler goes on the inner Control, so it moves to the new control when
            // the editor is replaced.
            _adaptor.Control.MouseMove += MouseMoveEventHandler;
        }

        private void RemoveEventsForwarders()
        {
            // Removal works only because these are the same instances that were added. If they are
            // still null (design mode), each -= leaves the event unchanged.
            _adaptor.Navigate -= NavigateHandler;
            _adaptor.ReadyStateChanged -= ReadyStateChangedHandler;
            _adaptor.UpdateUI -= UpdateUIHandler;
            _adaptor.HtmlEvent -= HtmlEventHandler;
            _adaptor.BeforeNavigate -= BeforeNavigateHandler;
            _adaptor.BeforeShortcut -= BeforeShortcutHandler;
            _adaptor.BeforePaste -= BeforePasteHandler;
            _adaptor.ContentChanged -= ContentChangedHandler;
            _adaptor.DOMSubtreeModified -= DOMSubtreeModifiedHandler;
            _adaptor.DragLeaved -=DragLeavedHandler;
            _adaptor.DragDropStarted -= DragDropStartedHandler;
            _adaptor.DragEntered -= DragEnteredHandler;
            _adaptor.DragDropped -= DragDroppedHandler;
            _adaptor.Control.MouseMove -= MouseMoveEventHandler;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Only on explicit disposal, not from a finalizer. Disposing is raised while the
                // forwarders are still attached to the inner editor.
                Disposing?.Invoke(this, EventArgs.Empty);
                RemoveEventsForwarders();
            }
            base.Dispose(disposing);
        }

        public static void Shutdown()
        {
            // Shuts down Gecko's XPCOM for the whole process, not just this control. The check
            // skips the call when XPCOM was never initialized.
            if (Xpcom.IsInitialized)
            {
                Xpcom.Shutdown();
            }
        }

        #region Implementation of IHtmlEditorAdaptor

        /// <summary>
        /// Both properties cast the inner editor to FirefoxHtmlEditor. If the factory returned any
        /// other type, the cast throws InvalidCastException.
        /// </summary>
        public bool WhiteSpacePreWrap { get { return ((FirefoxHtmlEditor) _adaptor).WhiteSpacePreWrap; } set {((FirefoxHtmlEditor) _adaptor).WhiteSpacePreWrap = value; } }
        public bool MultiLineTextWraps { get { return ((FirefoxHtmlEditor) _adaptor).MultiLineTextWraps; } set {((FirefoxHtmlEditor) _adaptor).MultiLineTextWraps = value; } }

        /// <summary>
        /// From here on, most members pass straight to whichever inner editor is current, so after
        /// a recreation they reach the replacement.
        /// </summary>
        public void Undo(int i)
        {
            _adaptor.Undo(i);
        }

        public void PreloadJavascript(string js)
        {
            _adaptor.PreloadJavascript(js);
        }

        public void ChangeCss(string css)
        {
            _adaptor.ChangeCss(css);
        }

        public IDisposable CreateJSContext()
        {
            return _adaptor.CreateJSContext();
        }


        public bool IsDocumentLoaded
        {
            get
            {
                var ret = false;
                // The check runs inside a delegate given to ProgressUtils.InvokeOnUIThread. The
                // getter returns whatever that delegate stored, so it is false unless the delegate
                // ran and found both HtmlDocument2 and DocumentHTML non-null.
                ProgressUtils.InvokeOnUIThread(() =>
                {
                    ret = _adaptor.HtmlDocument2 != null && _adaptor.DocumentHTML != null;
                });
                return ret;
            }
        }

        public ulong ModificaitonCount => _adaptor.ModificaitonCount;
        public void BeginUpdateSelection()
        {
           _adaptor.BeginUpdateSelection();
        }

        public void EndUpdateSelection()
        {
            _adaptor.EndUpdateSelection();
        }

        public bool IsSelectionInReadonlyBlock()
        {
            return _adaptor.IsSelectionInReadonlyBlock();
        }

        public void SetEditDesigner(IHTMLEditDesigner ds)
        {
           _adaptor.SetEditDesigner(ds);
        }

        public void LoadDocument(string documentVal)
        {
            _adaptor.LoadDocument(documentVal);
        }

        public string GetDocument()
        {
            return _adaptor.GetDocument();
        }

        public bool ActivateDocument()
        {
           return _adaptor.ActivateDocument();
        }

        public bool DeactivateDocument()
        {
            return _adaptor.DeactivateDocument();
        }

        public bool Cut()
        {
           return _adaptor.Cut();
        }

        public bool Copy()
        {
          return  _adaptor.Copy();
        }

        public bool Paste()
        {
          return  _adaptor.Paste();
        }

        public void DeleteSelection()
        {
            _adaptor.DeleteSelection();
        }

        public string GetDocumentSource()
        {
            return _adaptor.GetDocumentSource();
        }

        public void Print(bool bPreview, Action finishedPrinting = null)
        {
            _adaptor.Print(bPreview,finishedPrinting);
        }

        public bool SetSelectionBold()
        {
           return _adaptor.SetSelectionBold();
        }

        public bool SetSelectionItalic()
        {
            return _adaptor.SetSelectionItalic();
        }

        public bool SetDefaultFont()
        {
           return _adaptor.SetDefaultFont();
        }

        public DragDropEffects OnDragEntered(DataObject dataObject, Point screenPoint)
        {
            return _adaptor.OnDragEntered(dataObject, screenPoint);
        }

        public DragDropEffects OnDragDropped(DataObject dataObject, Point screenPoint)
        {
           return _adaptor.OnDragDropped(dataObject, screenPoint);
        }

        public bool OnDragStarted()
        {
          return _adaptor.OnDragStarted();
        }

        public void OnDragLeave()
        {
           _adaptor.OnDragLeave();
        }

        public void SetupWndProc()
        {
           _adaptor.SetupWndProc();
        }

        public void ReleaseWndProc()
        {
            _adaptor.ReleaseWndProc();
        }

        public void Uninitialize()
        {
            _adaptor.Uninitialize();
        }

        public void InvokeUpdateUI(IHTMLElement ae)
        {
           _adaptor.InvokeUpdateUI(ae);
        }

        public void OnBeforePaste(BeforePasteArgs e)
        {
            _adaptor.OnBeforePaste(e);
        }

        public void OnBeforeNavigate(BeforeNavigateEventArgs e)
        {
            _adaptor.OnBeforeNavigate(e);
        }

        public void ReadyStateChangeActions()
        {
            _adaptor.ReadyStateChangeActions();
        }

        public void InvokeHtmlKeyPress(ref IHTMLEventObj eobj)
        {
            _adaptor.InvokeHtmlKeyPress(ref eobj);
        }

        public void InvokeContentChanged()
        {
            _adaptor.InvokeContentChanged();
        }

        public void LoadUrl(string url)
        {
          _adaptor.LoadUrl(url);
        }

        public void Perform(Action action)
        {
            // Must be called on the UI thread, because the queue is a plain List that
            // PerformIfReady also touches there.
            if (InvokeRequired)
                throw new InvalidOperationException("Perform must be called on the UI Thread.");
            
            // For example, Perform(A) then Perform(B) before the editor is ready gives a queue of
            // [A, B]. On the next ready-state change with IsReady true, the UsfmUtils script runs,
            // then A, then B.
            if (IsReady)
                action();
            else
                _pendingActions.Add(action);
        }

        public void PerformAfterPainted(Action action)
        {
            _adaptor.PerformAfterPainted(action);
        }

        #endregion

        #region Implementation of IHtmlEditorAdaptorEvents

        public event HtmlNavigateEventHandler Navigate;
        public event ReadyStateChangedHandler ReadyStateChanged;
        public event UpdateUIHandler UpdateUI;
        public event HtmlEventHandler HtmlEvent;
        public event BeforeNavigateEventHandler BeforeNavigate;
        public event BeforeShortcutEventHandler BeforeShortcut;
        public event BeforePasteHandler BeforePaste;
        public event EventHandler ContentChanged;
        public event EventHandler DOMSubtreeModified;
        public event DragEnteredHandler DragEntered;
        public event DragDropStartedHandler DragDropStarted;
        public event DragLeavedHandler DragLeaved;
        public event DragDroppedHandler DragDropped;
        public event EventHandler<EventArgs> Disposing;

        #endregion

        #region Implementation of IManuallyInvokedEventForwarder

        public void DisableTableResize()
        {
            _adaptor.DisableTableResize();
        }

        public void InvokeOnDoubleClick()
        {
            OnDoubleClick(EventArgs.Empty);
        }

        public void InvokeOnMouseDown(MouseEventArgs e)
        {
            OnMouseDown(e);
        }

        public void InvokeOnMouseUp(MouseEventArgs e)
        {
            OnMouseUp(e);
        }

        public void InvokeOnMouseMove(MouseEventArgs e)
        {
            OnMouseMove(e);
        }

        /// <summary>
        /// These settings and the property block below store nothing here. Each get and set goes to
        /// the current inner editor.
        /// </summary>
        public bool IsDesignMode { get => _adaptor.IsDesignMode; set => _adaptor.IsDesignMode = value; }
        public bool IsActivationEnabled { get => _adaptor.IsActivationEnabled; set => _adaptor.IsActivationEnabled = value; }
        public bool AlwaysCancelDefaultNavigation { get => _adaptor.AlwaysCancelDefaultNavigation; set => _adaptor.AlwaysCancelDefaultNavigation = value; }
        public bool PreventScrollWhenVisible { get => _adaptor.PreventScrollWhenVisible; set => _adaptor.PreventScrollWhenVisible = value; }

        #endregion

        #region Implementation of IHtmlEditorAdaptorProperties

        public IHTMLDocument2 HtmlDocument2 => _adaptor.HtmlDocument2;

        /// <summary>The body of the shown document (null when the editor shows none or is not a browser)</summary>
        public Gecko.GeckoHtmlElement Body => (_adaptor as Gecko.GeckoWebBrowser)?.Document?.Body;

        public HTMLDocument Document => _adaptor.Document;
        public ComposeSettings DefaultComposeSettings => _adaptor.DefaultComposeSettings;

        public EncodingType DefaultPreamble { get => _adaptor.DefaultPreamble; set => _adaptor.DefaultPreamble = value; }

        public EncodingType DocumentEncoding { get => _adaptor.DocumentEncoding; set => _adaptor.DocumentEncoding = value; }

        public HorizontalAlignment SelectionAlignment { get => _adaptor.SelectionAlignment; set => _adaptor.SelectionAlignment = value; }

        public Color SelectionBackColor { get => _adaptor.SelectionBackColor; set => _adaptor.SelectionBackColor = value; }

        public bool SelectionBullets { get => _adaptor.SelectionBullets; set => _adaptor.SelectionBullets = value; }

        public Font SelectionFont { get => _adaptor.SelectionFont; set => _adaptor.SelectionFont = value; }

        public Color SelectionForeColor { get => _adaptor.SelectionForeColor; set => _adaptor.SelectionForeColor = value; }

        public bool SelectionNumbering { get => _adaptor.SelectionNumbering; set => _adaptor.SelectionNumbering = value; }

        public string ContentType { get => _adaptor.ContentType; set => _adaptor.ContentType = value; }

        public string ContentLangId { get => _adaptor.ContentLangId; set => _adaptor.ContentLangId = value; }
        /// <summary>
        /// The setter goes through Perform, so it throws off the UI thread. Before the editor is
        /// ready, the getter keeps returning the old zoom until the queued assignment runs.
        /// </summary>
        public double Zoom { get => _adaptor.Zoom; set => Perform(() => _adaptor.Zoom = value); }

        public Point SelectionScreenLocation => _adaptor.SelectionScreenLocation;
        public int LineHeight => _adaptor.LineHeight;
        public bool AcceptsTab { get => _adaptor.AcceptsTab; set => _adaptor.AcceptsTab = value; }
        public IDocHTML DocumentHTML => _adaptor.DocumentHTML;
        public bool IsScrollBarShown { get => _adaptor.IsScrollBarShown; set => _adaptor.IsScrollBarShown = value; }

        #endregion

        #region Windows message processing
        protected override void WndProc(ref Message m)
        {
            // In design mode every message goes to the base handler.
            if (DesignMode)
            {
                base.WndProc(ref m);
                return;
            }
            // WM_SETFOCUS is not handled by this control. The focus is handed to the inner
            // control, together with the window that GetFocus reports. If the inner control is
            // disposed, the message falls through to the base handler.
            if (m.Msg == (int)Win32.WM.SETFOCUS && !_adaptor.Control.IsDisposed) {

                NativeReplacements.SendSetFocusWindowsMessage(_adaptor.Control, NativeReplacements.GetFocus());
            }
            else
            {
                base.WndProc(ref m);
            }
        }


        #endregion

        /// <summary>
        /// Called from the ready-state forwarder on every ready-state change of the inner editor.
        /// </summary>
        private void PerformIfReady()
        {
            // When not ready or already disposed, it returns and leaves the queue intact for a
            // later change.
            if (!IsReady || IsDisposed) return;
            // The UsfmUtils script runs before the queued actions on every ready-state change
            // where IsReady holds, even when the queue is empty.
            _adaptor.ExecuteJavascript(Paratext.InternalShared.JavascriptUtils.UsfmUtils);
            // The queue is copied and cleared before running, so a Perform call made by an action
            // does not alter the list being looped over. An action that throws leaves the rest of
            // that batch unrun and removed from the queue.
            var pendingActions = _pendingActions.ToArray();
            _pendingActions.Clear();
            foreach (var action in pendingActions)
                action();
        }

        public void SendKey(string key)
        {
            _adaptor.SendKey(key);
        }

        public string ReadyState => _adaptor.ReadyState;

        public bool IsReady => _adaptor.IsReady;

        public bool IsAutoCompleteEnabled { get => _adaptor.IsAutoCompleteEnabled; set => _adaptor.IsAutoCompleteEnabled = value; }
        public bool IsActiveContentEnabled { get => _adaptor.IsActiveContentEnabled; set => _adaptor.IsActiveContentEnabled = value; }
        public bool NeedsActivation { get => _adaptor.NeedsActivation; set => _adaptor.NeedsActivation = value; }
        public uint ChangeCookie { get => _adaptor.ChangeCookie; set => _adaptor.ChangeCookie = value; }
        public bool IsContextMenuEnabled { get => _adaptor.IsContextMenuEnabled; set => _adaptor.IsContextMenuEnabled = value; }
        public bool IsDivOnEnter { get => _adaptor.IsDivOnEnter; set => _adaptor.IsDivOnEnter = value; }

        public IHTMLElement CurrentElement { get => _adaptor.CurrentElement; set => _adaptor.CurrentElement = value; }

        #region Implementation of IHtmlEditorAdaptorProperties

        public string OptionKeyPath { get => _adaptor.OptionKeyPath; set => _adaptor.OptionKeyPath = value; }

        #endregion

        #region Implementation of IHtmlEditorAdaptorProperties

        public bool OpenLinksInNewWindow { get => _adaptor.OpenLinksInNewWindow; set => _adaptor.OpenLinksInNewWindow = value; }

        public bool AcceptsReturn { get => _adaptor.AcceptsReturn; set => _adaptor.AcceptsReturn = value; }

        /// <summary>
        /// Through the interface, Control gives the inner editor's control, not this wrapper. A new
        /// one appears after each recreation.
        /// </summary>
        Control IHtmlEditorAdaptor.Control => _adaptor.Control;

        #endregion
        void IManuallyInvokedEventForwarder.ReportUnhandledException(Exception e)
        {
            // Raises the static UnhandledException event with this control as sender and
            // IsTerminating set to false.
            UnhandledException(this, new UnhandledExceptionEventArgs(e, false));
        }

        public ISelectionDetails GetSelectionDetails()
        {
            return _adaptor.GetSelectionDetails();
        }

        public string ExecuteJavascript(string javascript)
        {
            return _adaptor.ExecuteJavascript(javascript);
        }

        /// <summary>
        /// Both overloads hand the script and the expected member names and types to the inner
        /// editor unchanged. One of them also passes a this-context object.
        /// </summary>
        public Dictionary<string, object> ExecuteJavascriptThatReturnsJSObject(string js,
            params Tuple<string, Type>[] methods)
        {
            return _adaptor.ExecuteJavascriptThatReturnsJSObject(js, methods);
        }

        public Dictionary<string, object> ExecuteJavascriptThatReturnsJSObject(string js, object thisContext,
            params Tuple<string, Type>[] methods)
        {
            return _adaptor.ExecuteJavascriptThatReturnsJSObject(js, thisContext, methods);
        }

        public void ScrollIntoViewWithContext(IHTMLTxtRange range, int lines)
        {
            _adaptor.ScrollIntoViewWithContext(range, lines);
        }

        public void ScrollSelectionIntoView()
        {
            _adaptor.ScrollSelectionIntoView();
        }

        public IHtmlEditorCopyPaste CopyPasteBehaviour => _adaptor.CopyPasteBehaviour;

        public string GetUsedFontFaces()
        {
            return _adaptor.GetUsedFontFaces();
        }

        /// <summary>
        /// Listeners are registered on the current inner editor. HookUpEventsForwarders does not
        /// carry them over, so a recreated editor gets none of them from this control.
        /// </summary>
        public void AddMessageEventListener(string eventLabel, Action<string> action)
        {
            _adaptor.AddMessageEventListener(eventLabel,action);
        }

        public void RemoveMessageEventListener(string eventLabel)
        {
          _adaptor.RemoveMessageEventListener(eventLabel);
        }

        /// <summary>
        /// Starts with an empty handler, so ReportUnhandledException can invoke it without a null
        /// check. Being static, one subscription covers every instance.
        /// </summary>
        public static event UnhandledExceptionEventHandler UnhandledException = (s, args) => { };
    }

    /// <summary>
    /// Options handed to HtmlEditorFactory.Create, both at construction and again when the editor
    /// is rebuilt on handle recreation.
    /// </summary>
    public class HtmlEditorAdaptorOptions
    {
        public FirefoxHtmlEditorOptions FirefoxOptions;
    }
}
