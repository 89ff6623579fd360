/*
 * Wraps a Gecko browser as an HTML editor behind the editor adaptor interfaces, so callers can
 * load markup, edit it, query the selection, print and receive IE-style events. Markup stored by
 * LoadDocument loads once the window handle exists. DocumentCompleted then arms an idle check that
 * finishes setup only when the document is fully usable: it marks ReadyState complete and hooks
 * event forwarding, the change monitor and the selection listener. Destroying the handle unhooks
 * all of this and keeps the current markup for a later reload. The remaining members route keys,
 * drag and drop, clipboard work and JavaScript evaluation.
 */
namespace Adaptor
{
    using Gecko;
    using Gecko.DOM;
    using Adaptor.GeckoExtensions;
    using Gecko.Interop;
    using OC = quavitra;
    using Gecko.WebIDL;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Drawing;
    using System.Globalization;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using Gecko.Events;

    /// <summary>
    /// Firefox specific implementation of Html Editor functions
    /// </summary>
    public class FirefoxHtmlEditor : GeckoWebBrowser, IHtmlEditorAdaptor, IHtmlEditorAdaptorEvents, PtxUtils.UI.IZoomable
    {
        /// <summary>
        /// The listener that monitors number and type of changes in content in Browser
        /// </summary>
        protected GeckoEventsToIHTMLEventsMapper m_eventMapper;

        /// <summary>
        /// Whether a left click on an image inside a link simulates a BeforeNavigate event.
        /// </summary>
        internal bool SimulateBeforeNaviage { get; private set; }
        /// <summary>
        /// Set to true by every constructor, and nothing in this class clears it.
        /// </summary>
        internal bool SimulateShiftRightClickContextMenu { get; private set; }

        /// <summary>
        /// Whether spaces and newlines should be preserved.
        /// </summary>
        internal bool WhiteSpacePreWrap { get; set; }

        /// <summary>
        /// Whether target="linktarget" links should treat newlines as spurious and force a space in their place or not.
        /// </summary>
        internal bool MultiLineTextWraps { get; set; }
        /// <summary>
        /// option to show js find function control form
        /// </summary>
        private bool EnableFindDialog { get; set; }

        /// <summary>
        /// When true, HandlePrint treats Ctrl+P as a request to print the current document. It is
        /// set only from the options given to the constructor.
        /// </summary>
        private bool EnablePrintDialog { get; set; }

        /// <summary>
        /// should we replace non breaking space with a tilda
        /// </summary>
        private bool _replaceNbspWitTilde = true;

        /// <summary>
        /// representation of body that can provide a limited subset of activities
        /// that are common between firefox and IE.
        /// </summary>
        private HtmlDocumentAdaptor m_document;
        /// <summary>
        /// Created lazily by DocumentHTML on first access and reused after that.
        /// </summary>
        private OC.IDocHTML m_docHtml;

        /// <summary>
        /// Whether the document has finished loading
        /// </summary>
        private bool m_documentReady;

        /// <summary>
        /// required to separate out the loadcontent characteristic of an attached event
        /// </summary>
        private bool m_initialDocumentLoaded;
        /// <summary>
        /// Stores the first document given to FirefoxHtmlEditor
        /// </summary>
        private string m_documentVal;

        /// <summary>
        /// Gets note of ready state
        /// </summary>
        private string m_readyState;

        /// <summary>
        /// Whether default navigation is always cancelled.
        /// </summary>
        private bool _alwaysCancelDefaultNavigation;

        /// <summary>
        /// Used to determine whether or not to scroll to a selection when the control is already visible and the selection is visible.
        /// </summary>
        private bool _preventScrollWhenVisible;

        /// <summary>
        /// zoom value to act upon
        /// </summary>
        private double _zoom = 1.0d;
        /// <summary>
        /// language code for the document.
        /// </summary>
        private string _contentLangId;
        /// <summary>
        /// type of document content
        /// </summary>
        private string _contentType = "text/html";
        /// <summary>
        /// keep track of firefox change events
        /// </summary>
        private FirefoxChangeMonitor m_firefoxChangeMonitor;
        /// <summary>
        /// listens for firefox selection events
        /// </summary>
        private FirefoxSelectionListener m_firefoxSelectionListener;

        /// <summary>
        /// Options passed to the constructor. They are kept so the hidden print editor created by
        /// Print is built with the same settings as this one.
        /// </summary>
        private FirefoxHtmlEditorOptions m_adaptorOptions;

        /// <summary>
        /// Routes activation of this editor. OnGotFocus, ActivateDocument, DeactivateDocument and
        /// the focus messages in WndProc call it, and Dispose clears the static last-active tracker
        /// if it is this one.
        /// </summary>
        private ActiveControlTracker _activeControlTracker;

        /// <summary>
        /// Maps each Gecko element to an adaptor, choosing the adaptor class from the lower-cased
        /// tag name. The checks run in order, so a text input is caught before the general input
        /// case, and any unlisted tag gets the plain element adaptor. For example, INPUT with
        /// type="text" yields HTMLInputTextAdaptor, while INPUT with type="checkbox" yields
        /// HTMLInputAdaptor. The body adaptor is built from the editor alone, without the element.
        /// </summary>
        internal AdaptorWrapperCache<GeckoHtmlElement, HTMLElementAdaptor> Cache = new AdaptorWrapperCache<GeckoHtmlElement, HTMLElementAdaptor>((editor, element) =>
        {
            var tagName = element.TagName.ToLowerInvariant();
            if (tagName == "body")
            {
                return new HTMLBodyAdaptor(editor);
            }
            if (tagName == "form")
            {
                return new HTMLFormElementAdaptor(editor, element);
            }
            if (tagName == "input" && element.GetAttribute("type") == "text")
            {
                return new HTMLInputTextAdaptor(editor, element);
            }
            if (tagName == "input")
            {
                return new HTMLInputAdaptor(editor, element);
            }
            if (tagName == "option")
            {
                return new HTMLOptionElement(editor, element);
            }
            if (tagName == "textarea")
            {
                return new HTMLTextAreaElementAdaptor(editor, element);
            }
            if (tagName == "select")
            {
                return new HTMLEnumerableHTMLElementAdaptor(editor, element);
            }
            return new HTMLElementAdaptor(editor, element);
        });

        /// <summary>
        /// Pairs of weakly held owners and callbacks, run once by FireDocumentResetEvent. The
        /// WeakReference lets an owner be collected without unregistering. Dispose sets the list to
        /// null, after which registering and firing are silently skipped.
        /// </summary>
        private List<Tuple<WeakReference, Action<FirefoxHtmlEditor, object>>> _resetActionList = new List<Tuple<WeakReference, Action<FirefoxHtmlEditor, object>>>();

        /// <summary>
        /// The logic for how copying and pasting behave.
        /// </summary>
        IHtmlEditorCopyPaste copyPasteBehaviour;
        /// <summary>
        /// Assigning a behaviour immediately binds it to this browser and passes it the current
        /// tilde option. A null value is accepted, as OnHandleDestroyed does, and skips both calls.
        /// </summary>
        public IHtmlEditorCopyPaste CopyPasteBehaviour
        {
            get
            {
                return copyPasteBehaviour;
            }
            private set
            {
                copyPasteBehaviour = value;
                copyPasteBehaviour?.SetBrowser(this);
                copyPasteBehaviour?.SetReplaceNbspWithTilde(_replaceNbspWitTilde);
            }
        }

        /// <summary>
        /// Created in the constructor and set to null when the handle is destroyed, which is why
        /// BeginUpdateSelection and EndUpdateSelection use null-conditional calls.
        /// </summary>
        internal SelectionUpdaterManager SelectionUpdaterManager { get; private set; }

        /// <summary>
        /// refers back to the counterpart HTML Editor API wrapper that should get events that are manually emitted.
        /// </summary>
        internal IManuallyInvokedEventForwarder AdaptorBackReference { get; set; }

        /// <summary>
        /// Base URL passed to LoadContent together with the markup. It starts as a fixed file URL.
        /// While remote debugging is on, it is replaced by the per-window debug file URL, and
        /// LoadUrl replaces it with the navigated address.
        /// </summary>
        internal string LoadingDocumentsURL { get; private set; }

        /// <summary>
        /// Told when a navigation of this editor has finished; dropped with the window handle.
        /// </summary>
        internal EventHandler NavigateFinishedNotifier { get; set; }

        /// <summary>
        /// Runs once per process before any editor exists, so every Gecko prompt is created through
        /// FilteredPromptService.
        /// </summary>
        static FirefoxHtmlEditor()
        {
            PromptFactory.PromptServiceCreator = () =>
            {
                return new FilteredPromptService();
            };
        }

        /// <summary>
        /// Parameterless constructor with default options: simulated BeforeNavigate and pre-wrap
        /// whitespace on, find and print shortcuts off, debugging off.
        /// </summary>
        public FirefoxHtmlEditor() : this(new FirefoxHtmlEditorOptions
        {
            Debug = false,
            Graphite = true,
            SimulatedBeforeNavigate = true,
            WhiteSpacePreWrap = true,
            EnableFindDialog = false,
            EnablePrintDialog = false
        })
        { }

        /// <summary>
        /// Holds a single range selection object. Dispose sets it to null.
        /// </summary>
        public SingleHtmlRangeObjectDocumentSelection SingleHtmlRangeObjectDocumentSelection { get; set; }

        /// <summary>
        /// Builds the editor from options. Activation, scroll bar, active content and design mode
        /// are copied from inheritProps when one is given, and otherwise default to true, true,
        /// true and false. Gecko preferences and the event mapper are set up only outside design
        /// mode, so in the designer m_eventMapper stays null and every event hookup is skipped.
        /// SimulatedBeforeNavigate and WhiteSpacePreWrap are turned on unless the option is false,
        /// while the find and print dialogs need the option to be exactly true.
        /// </summary>
        public FirefoxHtmlEditor(FirefoxHtmlEditorOptions options, IHtmlEditorAdaptor inheritProps = null)
        {
            // dont allow the browser to focus, if the client asks.
            if (options.Unselectable == true)
            {
                // Without the Selectable style the control cannot receive focus.
                SetStyle(ControlStyles.Selectable, false);
            }

            this.Name = "FirefoxHtmlEditor";

            _activeControlTracker = new ActiveControlTracker(this);

            LoadingDocumentsURL = "file:///c:/ParatextDocument.html/";

            // Each instance takes the next value of the shared static counter, so the first editor
            // gets 1. The number names the page window and the debug file. unchecked lets the
            // ulong wrap instead of throwing.
            _windowCounterInstance = _windowCounter = unchecked(_windowCounter + 1);
            // Must run after the counter assignment, because the debug file name includes
            // _windowCounterInstance.
            RefreshDebuggingFileName();

            this.DefaultComposeSettings = new OC.ComposeSettings(this);

            // Falls back to DefaultCopyPasteImplementation when the options give none. The
            // property setter then binds the behaviour to this browser.
            this.CopyPasteBehaviour = options.CopyPasteImplementation ?? new DefaultCopyPasteImplementation();

            m_adaptorOptions = options;

            this.NoDefaultContextMenu = true;
            // Assigned to the field rather than the ReadyState property, so no ReadyStateChanged
            // event fires during construction.
            m_readyState = "interactive";
            // Default property values
            this.IsActivationEnabled = (inheritProps == null) ? true : inheritProps.IsActivationEnabled;
            this.IsScrollBarShown = (inheritProps == null) ? true : inheritProps.IsScrollBarShown;
            this.OptionKeyPath = null;
            this.IsActiveContentEnabled = (inheritProps == null) ? true : inheritProps.IsActiveContentEnabled;
            this.IsDesignMode = (inheritProps == null) ? false : inheritProps.IsDesignMode;

            this.SelectionUpdaterManager = new SelectionUpdaterManager(this);

            this.SingleHtmlRangeObjectDocumentSelection = new SingleHtmlRangeObjectDocumentSelection();

            // Sets up the rendering webpage.
            if (!OC.FirefoxHtmlControlCreator.DesignMode)
            {
                // Preferences from the options are applied before the mapper is created and starts
                // listening to this browser.
                GeckoPreferenceSetter.SetPreferences(m_adaptorOptions);
                m_eventMapper = new GeckoEventsToIHTMLEventsMapper(this);
            }

            if (options.SimulatedBeforeNavigate != false)
            {
                SimulateBeforeNaviage = true;
            }

            if (options.WhiteSpacePreWrap != false)
            {
                WhiteSpacePreWrap = true;
            }

            if (options.EnableFindDialog == true)
            {
                EnableFindDialog = true;
            }

            if (options.EnablePrintDialog == true)
            {
                EnablePrintDialog = true;
            }
            SimulateShiftRightClickContextMenu = true;
        }

        #region Body length

        /// <summary>
        /// Disposes the existing monitor and calls AttachChangeMonitor. That method builds a new
        /// monitor only when Window and Editor exist; otherwise the field stays null until the next
        /// document completes.
        /// </summary>
        public void ResetChangeMonitor()
        {
            // reset the change monitor
            if (m_firefoxChangeMonitor != null)
            {
                m_firefoxChangeMonitor.Dispose();
                m_firefoxChangeMonitor = null;
            }
            AttachChangeMonitor();
        }

        /// <summary>
        /// Queues a callback for the next FireDocumentResetEvent. The callback receives this editor
        /// and t, but only if t is still alive at that point. Duplicate registrations are all kept
        /// and each one runs.
        /// </summary>
        internal void WeaklyRegisterForReset(object t, Action<FirefoxHtmlEditor, object> a)
        {
            if (_resetActionList == null)
            {
                return;
            }
            _resetActionList.Add(new Tuple<WeakReference, Action<FirefoxHtmlEditor, object>>(new WeakReference(t), a));
        }

        /// <summary>
        /// Runs and clears the actions registered for a document reset.
        /// </summary>
        internal void FireDocumentResetEvent()
        {
            // The body length cache is cleared even when the list is gone after Dispose.
            ClearCachedValues();
            if (_resetActionList == null)
            {
                return;
            }
            // Iterates over a copy so entries can be removed inside the loop. Each entry is
            // removed whether or not its owner survived, so each registration runs at most once.
            foreach (var v in _resetActionList.ToArray())
            {
                var obj = v.Item1.Target;
                if (obj != null)
                {
                    v.Item2(this, obj);
                }
                _resetActionList.Remove(v);
            }
        }

        /// <summary>
        /// Makes the next GetBodyLength call run the script again. Called on document load, on
        /// reset and on content changes.
        /// </summary>
        internal void ClearCachedValues()
        {
            _cachedBodyLength = null;
        }

        #endregion

        #region SelectionListener

        /// <summary>
        /// Creates the selection listener once, when Window and its Selection exist. An existing
        /// listener is kept as it is.
        /// </summary>
        private void AttachSelectionListener()
        {
            if (m_firefoxSelectionListener != null)
            {
                return;
            }
            if (Window == null || Window.Selection == null)
            {
                return;
            }
            m_firefoxSelectionListener = new FirefoxSelectionListener(this, this.Window.Selection);
        }

        /// <summary>
        /// Replaces an existing listener with one bound to the current Window.Selection, so the
        /// selection of a newly loaded document is observed. When there is no listener yet, nothing
        /// happens and AttachSelectionListener creates one later.
        /// </summary>
        public void ResetSelectionListener()
        {
            if (m_firefoxSelectionListener == null)
            {
                return;
            }
            m_firefoxSelectionListener.Dispose();
            m_firefoxSelectionListener = new FirefoxSelectionListener(this, this.Window.Selection);
        }

        #endregion

        /// <summary>
        /// Chooses the adaptor by runtime type. HTML elements go through CreateElementAdaptor,
        /// comments get a comment adaptor, and any other node, such as text, gets the generic node
        /// adaptor. A null node yields null.
        /// </summary>
        public OC.IHTMLDOMNode ConvertGeckoNodeToIHTMLDomNode(GeckoNode node)
        {
            if (node == null)
            {
                return null;
            }
            if (node is GeckoHtmlElement)
            {
                return HTMLElementAdaptor.CreateElementAdaptor(this, node as GeckoHtmlElement);
            }
            if (node is GeckoComment)
            {
                return new HTMLCommentAdaptor(this, (GeckoComment)node);
            }
            return new HTMLDOMNodeAdaptor(this, node);
        }

        /// <summary>
        /// Runs the page's getBodyLength() script once and caches the parsed integer until
        /// ClearCachedValues is called. An empty or non-numeric result, including null when there
        /// is no Window, is cached as 0. For example, a script result of "42" gives 42 on this call
        /// and on later calls.
        /// </summary>
        public int GetBodyLength()
        {
            if (_cachedBodyLength != null)
            {
                return _cachedBodyLength.Value;
            }
            var result = ExecuteJavascript(@"getBodyLength()");
            int val;
            _cachedBodyLength = !string.IsNullOrEmpty(result) && int.TryParse(result, out val) ? val : 0;
            return (_cachedBodyLength ?? 0);
        }

        #region Events

        /// <summary>
        /// Raised with this editor as sender by the forwarders built in HookupEventNotifications.
        /// The drag events are instead called directly by the OnDrag methods, and
        /// InvokeContentChanged also raises ContentChanged and PriorityContentChanged.
        /// </summary>
        public event OC.HtmlNavigateEventHandler Navigate;
        public event OC.ReadyStateChangedHandler ReadyStateChanged;
        public event OC.UpdateUIHandler UpdateUI;
        public event OC.HtmlEventHandler HtmlEvent;
        public event OC.BeforeNavigateEventHandler BeforeNavigate;
        public event OC.BeforeShortcutEventHandler BeforeShortcut;
        public event OC.BeforePasteHandler BeforePaste;
        public event EventHandler ContentChanged;
        public event EventHandler PriorityContentChanged;
        public event OC.DragDropStartedHandler DragDropStarted;
        public event OC.DragEnteredHandler DragEntered;
        public event OC.DragLeavedHandler DragLeaved;
        public event OC.DragDroppedHandler DragDropped;

        #region Event Handlers

        /// <summary>
        /// The forwarders are kept in fields so that exactly these delegate instances can later be
        /// removed from the mapper in UnhookEventNotifications.
        /// </summary>
        private OC.HtmlNavigateEventHandler NavigateHandler;
        private OC.UpdateUIHandler UpdateUIHandler;
        private OC.HtmlEventHandler HtmlEventHandler;
        private OC.BeforeNavigateEventHandler BeforeNavigateHandler;
        private OC.BeforeShortcutEventHandler BeforeShortcutHandler;
        private OC.BeforePasteHandler BeforePasteHandler;
        private EventHandler ContentChangedHandler;

        /// <summary>
        /// Dropping the delegates makes the next HookupEventNotifications build new ones. It is
        /// called after unhooking in OnHandleDestroyed.
        /// </summary>
        private void ClearEventHandlers()
        {
            NavigateHandler = null;
            UpdateUIHandler = null;
            HtmlEventHandler = null;
            BeforeNavigateHandler = null;
            BeforeShortcutHandler = null;
            BeforePasteHandler = null;
            ContentChangedHandler = null;
        }

        /// <summary>
        /// Builds the seven forwarders once, using the NavigateHandler check to stand for all of
        /// them, and subscribes them to the mapper. ChangeReadyStateToCompleteState calls this once
        /// per loaded document, and LoadDocument unhooks first, so the same delegates are not
        /// subscribed twice.
        /// </summary>
        private void HookupEventNotifications()
        {
            if (NavigateHandler == null)
            {
                NavigateHandler = (s, e) =>
                {
                    if (Navigate != null)
                    {
                        Navigate(this, e);
                    }
                };

                UpdateUIHandler = (s, e) =>
                {
                    if (UpdateUI != null)
                    {
                        UpdateUI(this, e);
                    }
                };

                HtmlEventHandler = (s, e) =>
                {
                    if (HtmlEvent != null)
                    {
                        HtmlEvent(this, e);
                    }
                };

                // Cancel is preset from AlwaysCancelDefaultNavigation before listeners run, so a
                // listener can still override it. Usage tracking is recorded only when a listener
                // exists.
                BeforeNavigateHandler = (s, e) =>
                {
                    e.Cancel = AlwaysCancelDefaultNavigation;

                    if (BeforeNavigate != null)
                    {
                        PtxUtils.UsageTrackingCallbacks.BeforeNavigateUsage(this, e.Target);
                        BeforeNavigate(this, e);
                    }
                };

                // Unlike the other forwarders, this one passes on the mapper's sender instead of
                // substituting this editor.
                BeforeShortcutHandler = (s, e) =>
                {
                    if (BeforeShortcut != null)
                    {
                        BeforeShortcut(s, e);
                    }
                };

                BeforePasteHandler = (s, e) =>
                {
                    if (BeforePaste != null)
                    {
                        BeforePaste(this, e);
                    }
                };

                ContentChangedHandler = (s, e) =>
                {
                    if (ContentChanged != null)
                    {
                        ContentChanged(this, e);
                    }
                };
            }

            // The mapper is null in design mode and after the handle has been destroyed. In those
            // cases the delegates exist but nothing is subscribed.
            if (m_eventMapper != null)
            {
                m_eventMapper.Navigate += NavigateHandler;
                m_eventMapper.UpdateUI += UpdateUIHandler;
                m_eventMapper.HtmlEvent += HtmlEventHandler;
                m_eventMapper.BeforeNavigate += BeforeNavigateHandler;
                m_eventMapper.BeforeShortcut += BeforeShortcutHandler;
                m_eventMapper.BeforePaste += BeforePasteHandler;
                m_eventMapper.ContentChanged += ContentChangedHandler;
            }
        }

        /// <summary>
        /// Helper to cleanup the events hooked up during Init and hookupEventNotifications
        /// </summary>
        private void UnhookEventNotifications()
        {
            // Removes the same delegate instances that HookupEventNotifications added. Does
            // nothing without a mapper.
            if (m_eventMapper != null)
            {
                m_eventMapper.Navigate -= NavigateHandler;
                m_eventMapper.UpdateUI -= UpdateUIHandler;
                m_eventMapper.HtmlEvent -= HtmlEventHandler;
                m_eventMapper.BeforeNavigate -= BeforeNavigateHandler;
                m_eventMapper.BeforeShortcut -= BeforeShortcutHandler;
                m_eventMapper.BeforePaste -= BeforePasteHandler;
                m_eventMapper.ContentChanged -= ContentChangedHandler;
            }
        }

        #endregion

        #region Subtree Modified

        /// <summary>
        /// Initialised with an empty handler so InvokeDomSubtreeModified can raise the event
        /// without a null check.
        /// </summary>
        public event EventHandler DOMSubtreeModified = (a, c) => { };

        /// <summary>
        /// Registers capturing listeners for DOMSubtreeModified and input on the body. Without a
        /// body it returns and leaves the listener fields unchanged. The listeners are kept in
        /// fields so RemoveDOMSubtreeModifedListener can pass the same objects. The target
        /// interface is released once registration is done.
        /// </summary>
        private void AddDOMSubtreeModifiedListener()
        {
            var handle = base.Document?.Body?.DOMHtmlElement;
            if (handle == null)
            {
                return;
            }
            _domSubtreeModifiedEventListener = new DOMSubtreeModifiedEventListener(this);
            _inputEventListener = new HtmlEventListener(this, "input");
            var target = Xpcom.QueryInterface<nsIDOMEventTarget>(handle);
            using (var nsString = new nsAString("DOMSubtreeModified"))
            {
                // true selects the capture phase. RemoveEventListener must pass the same capture
                // flag for the registration to match.
                target.AddEventListener(nsString, _domSubtreeModifiedEventListener, true, false, 1);
            }
            using (var nsString = new nsAString("input"))
            {
                // A text box the user changed tells the page's controls through the HTML event.
                target.AddEventListener(nsString, _inputEventListener, true, false, 1);
            }
            Marshal.ReleaseComObject(target);
        }

        /// <summary>
        /// Returns at once when no listener was added. Otherwise it unregisters both listeners from
        /// the current body, disposes the subtree listener and clears both fields. If the body is
        /// already gone, it returns early and the fields stay set.
        /// </summary>
        private void RemoveDOMSubtreeModifedListener()
        {
            if (_domSubtreeModifiedEventListener == null)
            {
                return;
            }
            var handle = base.Document?.Body?.DOMHtmlElement;
            if (handle == null)
            {
                return;
            }
            var target = Xpcom.QueryInterface<nsIDOMEventTarget>(handle);
            using (var nsString = new nsAString("DOMSubtreeModified"))
            {
                target.RemoveEventListener(nsString, _domSubtreeModifiedEventListener, true);
            }
            using (var nsString = new nsAString("input"))
            {
                target.RemoveEventListener(nsString, _inputEventListener, true);
            }
            _domSubtreeModifiedEventListener?.Dispose();
            Marshal.ReleaseComObject(target);
            _domSubtreeModifiedEventListener = null;
            _inputEventListener = null;
        }

        /// <summary>
        /// Increments the counter read through ModificaitonCount before notifying, so handlers
        /// already see the new value.
        /// </summary>
        internal void InvokeDomSubtreeModified()
        {
            this._modificaitonCount++;
            DOMSubtreeModified(this, EventArgs.Empty);
        }
        #endregion

        /// <summary>
        /// Fires an HTML event in javascript
        /// </summary>
        /// <param name="type">
        /// input, drop, etc.
        /// </param>
        internal void InvokeHtmlEvent(string type)
        {
            // Raises the mapper's HTML event with only the event type set. Nothing happens without
            // a mapper.
            if (m_eventMapper != null)
            {
                m_eventMapper.InvokeHtmlEvent(new AdaptorHTMLEventObj() { EventType = type });
            }
        }

        #endregion

        #region Focus Support

        /// <summary>
        /// After the base focus handling, the tracker marks this editor as active.
        /// </summary>
        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);

            if (_activeControlTracker != null)
            {
                _activeControlTracker.Activate(true, false);
            }
        }

        /// <summary>
        /// Also reports focus when a child window inside the control holds it.
        /// </summary>
        public override bool Focused
        {
            get
            {
                return (base.Focused || ContainsFocus);
            }
        }

        #endregion

        #region navigation

        /// <summary>
        /// Runs once per load: m_documentReady blocks repeats until LoadDocument clears it.
        /// Dropping m_document makes HtmlDocument2 build a fresh adaptor for the new document.
        /// Event forwarding is then hooked. Setting ReadyState to complete raises
        /// ReadyStateChanged, and after that the setter ignores further changes.
        /// </summary>
        public void ChangeReadyStateToCompleteState()
        {
            if (m_documentReady)
            {
                return;
            }
            m_documentReady = true;
            m_document = null;
            HookupEventNotifications();
            this.ReadyState = "complete";
        }

        /// <summary>
        /// Creating the handle hides the base window. If markup was stored earlier by LoadDocument
        /// or saved by OnHandleDestroyed, it is loaded now; with no stored markup nothing loads.
        /// OnDocumentCompleted makes the window visible again.
        /// </summary>
        protected override void OnHandleCreated(EventArgs e)
        {
            if (IsDisposed)
            {
                return;
            }
            base.OnHandleCreated(e);
            // copied from Navigate
            _baseWindow = _baseWindow ?? (nsIBaseWindow)WebBrowserFocus;
            _baseWindow.SetVisibilityAttribute(false);

            if (string.IsNullOrEmpty(m_documentVal))
            {
                return;
            }

            LoadInitialDocument();
        }

        /// <summary>
        /// Removes listeners and event hooks while the document still exists. When the document was
        /// complete, its current markup is saved into m_documentVal so a recreated handle reloads
        /// it in OnHandleCreated, and the loaded flag is reset. The base class teardown is deferred
        /// to idle time, with any errors ignored.
        /// </summary>
        protected override void OnHandleDestroyed(EventArgs e)
        {
            RemoveDOMSubtreeModifedListener();
            if (m_eventMapper != null)
            {
                UnhookEventNotifications();
                m_eventMapper.ClearEditDesigners();
            }
            ClearEventHandlers();
            UnattachLoadingEventHandlers();
            this.SelectionUpdaterManager = null;
            m_eventMapper = null;
            this.CopyPasteBehaviour = null;
            this.NavigateFinishedNotifier = null;

            // Saved only when the state is complete. Otherwise m_documentVal keeps whatever was
            // last passed to LoadDocument.
            if (IsReady)
            {
                m_documentVal = base.Document?.Body.Parent.OuterHtml;
            }
            m_initialDocumentLoaded = false;
            _baseWindow = null;
            m_document = null;

            PtxUtils.Progress.ProgressUtils.InvokeLaterOnIdle(() =>
            {
                PtxUtils.ErrorUtils.IgnoreErrors("COM errors have been causing tests to hang", () => base.OnHandleDestroyed(e));
            }, null);
        }

        /// <summary>
        /// Managed cleanup. It stops the idle completion check and forgets the static last-active
        /// form if it is this editor's form. It disposes the monitors and the hidden print editor
        /// and clears the static tracker reference if it points here. Finally it drops the reset
        /// list so later registrations are ignored, then clears the element adaptor cache.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Application.Idle -= IdleCheckDocumentCompleted;
                var lastActiveForm = this.FindForm();
                if (lastActiveForm == _lastActiveMdiWindow)
                {
                    _lastActiveMdiWindow = null;
                }

                SingleHtmlRangeObjectDocumentSelection.Set(null);

                DisposeHelper.Dispose(ref m_firefoxChangeMonitor);
                DisposeHelper.Dispose(ref m_firefoxSelectionListener);
                AdaptorBackReference = null;
                if (_cachedPrintWindow != null && !_cachedPrintWindow.IsDisposed)
                {
                    _cachedPrintWindow.Dispose();
                    _cachedPrintWindow = null;
                }

                if (ActiveControlTracker.LastActiveInstance == _activeControlTracker)
                {
                    ActiveControlTracker._lastActiveInstance = null;
                }
                _activeControlTracker = null;
                _resetActionList?.Clear();
                _resetActionList = null;

                Cache.Clear();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Lifecycle

        /// <summary>
        /// Shared across all editors. Each constructor increments it to give the new instance its
        /// number.
        /// </summary>
        private static ulong _windowCounter;
        private ulong _windowCounterInstance;

        /// <summary>
        /// Starts loading m_documentVal at most once per LoadDocument call, guarded by
        /// m_initialDocumentLoaded. It clears the preload hashes so PreloadJavascript runs scripts
        /// again in the new page. The loading handlers are removed before being added, so they are
        /// never doubled. It also removes the previous document's body listeners, then passes
        /// markup, base URL and content type to LoadContent.
        /// </summary>
        private void LoadInitialDocument()
        {
            if (m_initialDocumentLoaded)
            {
                return;
            }
            _alreadyCompiledJs.Clear();
            m_initialDocumentLoaded = true;
            // Raises ReadyStateChanged unless the state is already complete. LoadDocument resets
            // the field to interactive first, so this change is not ignored.
            ReadyState = "loading";

            if (NavigatingHandler == null)
            {
                NavigatingHandler = (object s, GeckoNavigatingEventArgs e) =>
                {
                    ReadyState = "loading";
                };

                // Navigating to about:blank disposes this editor. Any other address moves the
                // state to interactive.
                NavigatedHandler = (object s, GeckoNavigatedEventArgs e) =>
                {
                    if (e.Uri.AbsoluteUri == "about:blank")
                    {
                        Dispose();
                        return;
                    }
                    ReadyState = "interactive";
                };
            }

            UnattachLoadingEventHandlers();
            Navigating += NavigatingHandler;
            Navigated += NavigatedHandler;
            this.DocumentCompleted += OnDocumentCompleted;
            // A navigation error goes to the same completion handler, which skips the body
            // listeners in that case.
            this.NavigationError += OnDocumentCompleted;

            RemoveDOMSubtreeModifedListener();
            LoadContent(m_documentVal, this.LoadingDocumentsURL, this.ContentType);
            // While remote debugging is on, the markup is also written to the debug file that
            // LoadingDocumentsURL names. Write failures are ignored.
            if (OC.Tools.GeckoRemoteDebuggingServer.Debugging && _debuggingFileName != null && m_documentVal != null)
            {
                PtxUtils.ErrorUtils.IgnoreErrors("Writing debug information is optional", () =>
                {
                    System.IO.File.WriteAllText(_debuggingFileName, m_documentVal);
                });
            }
        }

        private void UnattachLoadingEventHandlers()
        {
            Navigating -= NavigatingHandler;
            Navigated -= NavigatedHandler;
            DocumentCompleted -= OnDocumentCompleted;
            NavigationError -= OnDocumentCompleted;
        }

        #region DocumentCompleted
        /// <summary>
        /// Raised on each idle check once the document body and selection exist. A handler that
        /// leaves ContentReady false postpones completion to the next idle.
        /// </summary>
        public event EventHandler<ContentReadyEventArgs> CheckContentLoaded;
        /// <summary>
        /// Event observers that listen for when the browwser content is ready. 
        /// This has 2 steps
        /// 1. 1st the DocumentCompleted is called when the DOM is done.
        /// 2. At Idle time IdleCheckDocumentComplete will run to check other things
        /// </summary>
        private void OnDocumentCompleted(object sender, EventArgs e)
        {
            if (IsReady)
            {
                return;
            }

            if (_baseWindow != null)
            {
                // This is needed because we put the editor in design mode
                _baseWindow.SetVisibilityAttribute(true);
            }

            // The loading handlers are removed so that a later completion or error event does not
            // enter this method again.
            UnattachLoadingEventHandlers();

            // We need to defer some of our tests until a later idle time
            Application.Idle += IdleCheckDocumentCompleted;

            // After a navigation error the body listeners are not registered, but the idle check
            // still runs.
            if (!(e is GeckoNavigationErrorEventArgs))
            {
                AddDOMSubtreeModifiedListener();
            }
        }
        /// <summary>
        /// Helper to prevent not being able to finish application normally
        /// This seemes to occur if we set focus to URL in address line from within the browser app
        /// and then need to complete a shutdown
        /// </summary>
        /// <param name="sender">n/a</param>
        /// <param name="e">n/a</param>
        private void IdleCheckDocumentCompleted(object sender, EventArgs e)
        {
            // An InvalidComObjectException means the underlying browser object is gone. The
            // handler then unsubscribes itself instead of failing on every idle.
            try
            {
                IdleCheckDocumentCompletedInternal();
            }
            catch (InvalidComObjectException)
            {
                Application.Idle -= IdleCheckDocumentCompleted;
            }
        }
        /// <summary>
        /// Executes an editing command on the current document.
        /// </summary>
        public bool ExecCommand(string command, bool showUI, string val)
        {
            // Wraps the current Gecko document as a WebIDL HTMLDocument for the window and runs
            // the named editing command. Returns false when no document can be reached, including
            // while the control is being disposed.
            var doc = GetGeckoDocument();
            if (doc == null)
            {
                return false; //precautionary
            }
            var geckoHtmlDoc = new HTMLDocument(Window.DomWindow, doc.DomObject);
            return geckoHtmlDoc.ExecCommand(command, showUI, val);
        }

        private EventHandler<GeckoNavigatedEventArgs> NavigatedHandler;

        private EventHandler<GeckoNavigatingEventArgs> NavigatingHandler;

        /// <summary>
        /// Every early return keeps the idle subscription, so the check repeats until four things
        /// hold: the doc shell reports no busy flags, a body and a selection exist, and
        /// CheckContentLoaded agrees. Then it unsubscribes and finishes setup in a fixed order. It
        /// sets contentEditable, turns off the resize handles and puts the caret at the start. It
        /// then marks the state complete, applies pre-wrap, and attaches the change monitor and the
        /// selection listener.
        /// </summary>
        private void IdleCheckDocumentCompletedInternal()
        {
            if (IsDisposed)
            {
                return;
            }
            if (WebBrowserFocus == null)
            {
                return;
            }
            // The doc shell is queried once and then cached for later idle checks.
            if (_docShell == null)
            {
                _docShell = Xpcom.QueryInterface<nsIDocShell>(WebBrowserFocus);
            }
            if (_docShell == null || _docShell.GetBusyFlagsAttribute() != 0)
            {
                return;
            }

            var doc = GetGeckoDocument();
            if (doc == null || doc.Body == null)
            {
                return;
            }

            if (Window == null) return;
            if (Window.Selection == null) return;

            if (CheckContentLoaded != null)
            {
                var args = new ContentReadyEventArgs();
                CheckContentLoaded(this, args);
                if (!args.ContentReady)
                {
                    return;
                }
            }
            // done waiting for the document to finish
            Application.Idle -= IdleCheckDocumentCompleted;

            var body = doc.Body;

            // A body that already says contentEditable="false" keeps that value, so such a page
            // stays read-only even in design mode. Any other value is replaced according to
            // IsDesignMode.
            if (body.GetAttribute("contentEditable") != "false")
                body.SetAttribute("contentEditable", IsDesignMode ? "true" : "false");

            try
            {
                // The table and object resize handles are turned off only for an editable body. A
                // COMException here is swallowed so completion still goes ahead.
                if (body.GetAttribute("contentEditable") == "true")
                {
                    ExecCommand(@"enableInLineTableEditing", false, "false");
                    ExecCommand(@"enableObjectResizing", false, "false");
                }
            }
            catch (COMException)
            {

            }

            try
            {
                ResetSelectionListener();
                // Place cursor at beginning
                var selection = Window.Selection;
                // Selecting all children and then collapsing to the start places the caret before
                // the first content of the body.
                selection.SelectAllChildren(body);
                selection.CollapseToStart();
            }
            catch (COMException)
            {
                Trace.TraceError("FB32097 - Body has childnodes {0}", body.HasChildNodes);
            }

            // The complete state is set before the remaining steps. ReadyStateChanged listeners
            // may dispose this editor, and the next check handles that case.
            ChangeReadyStateToCompleteState();

            if (IsDisposed)
            {
                // CompletlyDone and ready are tow different steps.
                return;
            }

            // The document is fetched again, because handlers run by the state change may have
            // replaced it.
            doc = GetGeckoDocument();
            if (doc == null || doc.Body == null)
            {
                return;
            }
            body = doc.Body;

            if (WhiteSpacePreWrap)
            {
                body.Style.SetPropertyValue(@"white-space", @"pre-wrap");
            }

            // Both attach only when none is present yet. ResetChangeMonitor and
            // ResetSelectionListener are the ways to replace them.
            AttachChangeMonitor();
            AttachSelectionListener();

            if (Window != null)
            {
                // Gives each page window a distinct name, for example "FirefoxHtmlEditor Window 3"
                // for the third editor created.
                Window.Name = string.Format("FirefoxHtmlEditor Window {0}",_windowCounterInstance);                
            }
        }
        #endregion
        #endregion
      
        #region Changes

        /// <summary>
        /// Gets the active Gecko Document.
        /// </summary>
        /// <returns>The gecko document.</returns>
        private GeckoDocument GetGeckoDocument()
        {
            // Callers can test for null instead of handling exceptions.
            try
            {
                return base.Document;
            }
            catch (COMException)
            {
                // Deal with thie case where the control is being disposed while events remain unprocessed.
                return null;
            }
        }

        /// <summary>
        /// Needs both a Window and an Editor. An existing monitor is kept.
        /// </summary>
        private void AttachChangeMonitor()
        {
            if (Window == null)
            {
                return;
            }
            if (m_firefoxChangeMonitor != null)
            {
                return;
            }
            var ed = this.Editor;
            if (ed != null)
            {
                m_firefoxChangeMonitor = new FirefoxChangeMonitor(this, ed);
            }
        }

        #endregion
        #region LoadDocument

        /// <summary>
        /// Counts reloads of this instance. It is part of the debug file name, so each load while
        /// debugging writes a new file.
        /// </summary>
        private int _reloadCount = 0;

        internal string _debuggingFileName = null;

        internal string _debuggingTempFileNameBase = null;

        private void RefreshDebuggingFileName()
        {
            if (!OC.Tools.GeckoRemoteDebuggingServer.Debugging)
            {
                return;
            }
            if (string.IsNullOrEmpty(_debuggingTempFileNameBase))
            {
                _debuggingTempFileNameBase = System.IO.Path.GetTempFileName().Replace("\\", "/");
            }

            _debuggingFileName = _debuggingTempFileNameBase + "." + _windowCounterInstance +
                                 "." + _reloadCount + ".html";
            LoadingDocumentsURL = "file:///" + _debuggingFileName + "/";
        }

        /// <summary>
        /// Stores the markup and resets the load, ready and state flags so the next load runs the
        /// whole completion sequence again. It also unhooks event forwarding so
        /// ChangeReadyStateToCompleteState can hook it afresh. If the handle exists, loading starts
        /// now; otherwise OnHandleCreated starts it. The reload count and debug name advance after
        /// loading, so the new name applies to the next load.
        /// </summary>
        public void LoadDocument(string documentVal)
        {
            m_documentVal = documentVal;
            m_initialDocumentLoaded = false;
            m_documentReady = false;
            // Written to the field so it takes effect even when the old document was complete, a
            // case the ReadyState setter would ignore.
            m_readyState = "interactive";
            ClearCachedValues();
            if (m_eventMapper != null)
            {
                UnhookEventNotifications();
                m_eventMapper.ClearEditDesigners();
            }
            if (IsHandleCreated)
            {
                LoadInitialDocument();
                _reloadCount++;
                RefreshDebuggingFileName();
            }
        }

        /// <summary>
        /// Gets the current document markup.
        /// </summary>
        /// <returns>dom as string</returns>
        public string GetDocument()
        {
            // Returns the outer markup of the root element. Returns null when disposed, when no
            // document is available, or when the root is not an HTML element.
            if (this.IsDisposed)
            {
                return null;
            }
            var doc = GetGeckoDocument();
            return (((GeckoDomDocument)doc)?.DocumentElement as GeckoHtmlElement)?.OuterHtml;
        }
        #endregion
        #region AlwaysCancelDefaultNavigation

        /// <summary>
        /// The BeforeNavigate forwarder reads this to preset Cancel on every navigation request.
        /// </summary>
        public bool AlwaysCancelDefaultNavigation
        {
            get
            {
                return _alwaysCancelDefaultNavigation;
            }
            set
            {
                _alwaysCancelDefaultNavigation = value;
            }
        }
        #endregion
        #region Preventing Scroll when Visible

        /// <summary>
        /// Considers whether to prevent scrolling to a selection if the control is already visible.
        /// <remarks>
        /// This came from our change to the FirefoxHtmlEditor to fix scrolling the control to the start of the document onLoading the content,
        /// however in some situations this property needed control over whether the browser scrolled to the selection in the control or not.
        /// Without it, placing the cursor in Firefox scrolls the text to the top.
        /// </remarks>
        public bool PreventScrollWhenVisible
        {
            get
            {
                return _preventScrollWhenVisible;
            }
            set
            {
                _preventScrollWhenVisible = value;
            }
        }
        #endregion

        /// <summary>
        /// Asks the copy-paste behaviour instead of reading the _replaceNbspWitTilde field. That
        /// field is only passed into a behaviour when one is assigned.
        /// </summary>
        public bool ReplaceNbspWitTilde => this.CopyPasteBehaviour.ReplaceNbspWithTilde();

        #region IHtmlEditorAdaptor implementation 

        #region Selection updates

        public void BeginUpdateSelection()
        {
            this.SelectionUpdaterManager?.BeginUpdateSelection();
        }

        /// <summary>
        /// Ends the batch, then scrolls the current selection range into view. Scrolling is skipped
        /// when no document adaptor or selection is available.
        /// </summary>
        public void EndUpdateSelection()
        {
            this.SelectionUpdaterManager?.EndUpdateSelection();
            if (HtmlDocument2 == null)
            {
                return;
            }
            var selection = HtmlDocument2.GetSelection();
            if (selection == null)
            {
                return;
            }
            var range = (HtmlRangeObjectAdaptor)selection.createRange();
            if (range != null)
            {
                range.ScrollIntoView(false);
            }
        }

        /// <summary>
        /// Walks up from the selection anchor to the nearest explicit contentEditable value,
        /// compared case-insensitively: true means editable and false means read-only. Reaching the
        /// body, running out of ancestors or having no anchor defers to IsDocumentReadonly. For
        /// example, a caret in a span inside a div with contentEditable="False" returns true even
        /// when the body is editable.
        /// </summary>
        public bool IsSelectionInReadonlyBlock()
        {
            var selection = Window.Selection;
            if (selection.AnchorNode == null)
            {
                return this.IsDocumentReadonly();
            }

            GeckoElement element;
            if (selection.AnchorNode.NodeType == NodeType.Element)
            {
                element = (GeckoHtmlElement)selection.AnchorNode;
            }
            else
            {
                element = selection.AnchorNode.ParentElement;
            }

            while (element != null)
            {
                if (element.TagName.ToLowerInvariant() == "body")
                {
                    return this.IsDocumentReadonly();
                }
                if (element.HasAttribute("contentEditable") && element.GetAttribute("contentEditable").ToLowerInvariant() == "true")
                {
                    return false;
                }
                if (element.HasAttribute("contentEditable") && element.GetAttribute("contentEditable").ToLowerInvariant() == "false")
                {
                    return true;
                }
                element = element.ParentElement;
            }
            return this.IsDocumentReadonly();
        }

        /// <summary>
        /// Ignored when there is no event mapper, as in design mode or after the handle was
        /// destroyed.
        /// </summary>
        public void SetEditDesigner(OC.IHTMLEditDesigner ds)
        {
            m_eventMapper?.SetEditDesigner(ds);
        }

        #endregion

        #region Editor state properties

        /// <summary>
        /// IsDesignMode is read when a document completes, to decide the body's contentEditable
        /// value. Changing it later does not touch the body that is already loaded.
        /// </summary>
        public bool IsDesignMode { get; set; }

        public bool IsActivationEnabled { get; set; }

        public bool NeedsActivation { get; set; }

        public uint ChangeCookie { get; set; }

        public bool IsContextMenuEnabled { get; set; }

        public bool IsDivOnEnter { get; set; }

        public OC.IHTMLElement CurrentElement { get; set; }

        public string OptionKeyPath { get; set; }

        public bool OpenLinksInNewWindow { get; set; }

        #endregion

        #region Document Properties

        #region BeforeAfterPasteEvent properties

        /// <summary>
        /// Gets the Browsr Document
        /// </summary>
        public OC.IHTMLDocument2 HtmlDocument2
        {
            // Returns null when disposed, when called off the UI thread, or when the control has a
            // parent but no Gecko document. Otherwise it builds the document adaptor once and
            // reuses it until ChangeReadyStateToCompleteState or handle destruction drops it. A
            // control without a parent skips the document check.
            get
            {
                if (this.IsDisposed)
                {
                    return null;
                }

                if (!PtxUtils.Progress.ProgressUtils.OnMainUiThread)
                {
                    return null;
                }

                if (Parent != null && GetGeckoDocument() == null)
                {
                    return null;
                }

                if (m_document != null)
                {
                    return m_document;
                }
                m_document = new HtmlDocumentAdaptor(this);
                return m_document;
            }
        }

        /// <summary>
        /// Not Implemented for firefox, in IE returns the Browser doucment
        /// </summary>
        OC.HTMLDocument IHtmlEditorAdaptor.Document => null;

        #endregion
        #endregion
        #region Activation

        /// <summary>
        /// Activate this instance as the current WM Embedded Browser
        /// </summary>
        public bool ActivateDocument()
        {
            // Returns false without activating when activation is disabled or the browser has no
            // focus interface. Returns true once the tracker has been activated.
            if (!IsActivationEnabled)
            {
                return false;
            }
            if (WebBrowserFocus == null)
            {
                return false;
            }

            // Activating the tracker controls what is the current active browser from
            // the point of view of the Paratext global viewmodel.
            // Here is a fairly simple case where forms load-up and re-activate previously opended controls.
            _activeControlTracker.Activate(false, false);
            return true;
        }

        public bool DeactivateDocument()
        {
            if (!IsActivationEnabled)
            {
                return false;
            }
            if (WebBrowserFocus == null)
            {
                return false;
            }
            _activeControlTracker.Deactivate();
            return true;
        }

        #endregion

        #region CutCopyPaste

        /// <summary>
        /// Cut the current selection
        /// </summary>
        /// <returns></returns>
        public bool Cut()
        {
            // Cut, Copy, Paste and DeleteSelection all delegate to the behaviour that was bound to
            // this browser when it was assigned.
            return CopyPasteBehaviour.Cut();
        }

        /// <summary>
        /// Copy the current selection
        /// </summary>
        /// <returns></returns>
        public bool Copy()
        {
            return CopyPasteBehaviour.Copy();
        }

        /// <summary>
        /// Paste the current selection
        /// </summary>
        public bool Paste()
        {
            return CopyPasteBehaviour.Paste();
        }

        /// <summary>
        /// Delete the current selection
        /// </summary>
        public void DeleteSelection()
        {
            CopyPasteBehaviour.DeleteSelection();
        }

        #endregion

        #region Content Loading

        /// <summary>
        /// This fetches the content of the browser
        /// </summary>
        /// <returns></returns>
        public string GetDocumentSource()
        {
            // If no markup was ever stored, for example before any LoadDocument call, it returns a
            // minimal document string without reading the live page. Otherwise it prefers the live
            // markup of the html element and falls back to the stored markup. The result always
            // ends with a NUL character.
            var documentVal = m_documentVal;
            if (string.IsNullOrEmpty(documentVal))
            {
                return "<HTML></HTML>\0";
            }

            GeckoWebBrowser documents = this;
            if (documents.Document != null && documents.Document.Body != null && documents.Document.Body.Parent != null)
            {
                documentVal = documents.Document.Body.Parent.OuterHtml;
            }
            return documentVal + "\0";
        }

        #endregion

        #region Default Properties

        /// <summary>
        /// Created in the constructor for this editor and never replaced from outside.
        /// </summary>
        public OC.ComposeSettings DefaultComposeSettings { get; private set; }
        public OC.EncodingType DefaultPreamble { get; set; }
        public OC.EncodingType DocumentEncoding { get; set; }

        #endregion

        #region Selection properties

        public HorizontalAlignment SelectionAlignment { get; set; }

        private Color _selectionBackColor;

        /// <summary>
        /// The getter throws a COMException until the document has completed, unless in design
        /// mode. The setter only stores the value for later reads.
        /// </summary>
        public Color SelectionBackColor
        {
            get
            {
                if (!m_documentReady && !OC.FirefoxHtmlControlCreator.DesignMode)
                {
                    throw new COMException();
                }
                return _selectionBackColor;
            }
            set
            {
                _selectionBackColor = value;
            }
        }

        // Not supported
        public bool SelectionBullets { get; set; }

        public Font SelectionFont
        {
            get
            {
                if (this.Window == null)
                {
                    return null;
                }

                if (this.Window.Selection == null)
                {
                    return null;
                }

                if (this.Window.Selection.AnchorNode == null)
                {
                    return null;
                }

                var selection = this.HtmlDocument2.GetSelection();
                if (selection == null)
                {
                    return null;
                }

                using (new AutoJSContext(this.Window, true))
                {


                    var textRange = ((OC.IHTMLTxtRange)selection.createRange()).duplicate();
                    // An empty range is first widened one character backwards, so a caret placed
                    // just after bold text counts as bold.
                    if (string.IsNullOrEmpty(textRange.text))
                    {
                        textRange.moveStart("character", -1);
                    }
                    Func<string, OC.IHTMLElement> getElementAncestorOfTextRange = x => GetElementAncestorOfTextRange(textRange, x);
                    var fontStyle = FontStyle.Regular;
                    foreach (var ancestorElement in new[] { "B", "I" }.Select(getElementAncestorOfTextRange).Where(ancestorElement => ancestorElement != null))
                    {
                        switch (ancestorElement.tagName.ToLowerInvariant())
                        {
                            case "b":
                                fontStyle |= FontStyle.Bold;
                                break;
                            case "i":
                                fontStyle |= FontStyle.Italic;
                                break;
                            default:
                                throw new NotImplementedException();
                        }
                    }

                    return fontStyle == FontStyle.Regular ? null : new Font(this.Font, fontStyle);
                }
            }
            set
            {
            }
        }

        private Color _selectionForeColor;

        /// <summary>
        /// Uses the same readiness rule as SelectionBackColor.
        /// </summary>
        public Color SelectionForeColor
        {
            get
            {
                if (!m_documentReady && !OC.FirefoxHtmlControlCreator.DesignMode)
                {
                    throw new COMException();
                }
                return _selectionForeColor;
            }
            set
            {
                _selectionForeColor = value;
            }
        }

        public bool SelectionNumbering { get; set; }

        #endregion

        #region Document item properties

        /// <summary>
        /// Clamps the value to the range 0.05 to 20 and writes it as the body's zoom style in
        /// invariant culture, so the decimal point is always a dot. For example, 1.5 is written as
        /// "1.5" and 30 becomes 20. With no document or body the call is ignored and the stored
        /// value stays unchanged.
        /// </summary>
        public double Zoom
        {
            get
            {
                return _zoom;
            }
            set
            {
                if (HtmlDocument2 == null || HtmlDocument2.GetBody() == null)
                {
                    return;
                }
                _zoom = Math.Min(Math.Max(0.05, value), 20);
                HtmlDocument2.GetBody().style.SetAttribute("zoom", _zoom.ToString(CultureInfo.InvariantCulture), 0);
            }
        }

        public string ContentType
        {
            get { return _contentType; }
            set { _contentType = value; }
        }

        public string ContentLangId
        {
            get { return _contentLangId; }
            set { _contentLangId = value; }
        }

        #endregion

        #region Printing Properties
        /// <summary>
        /// Action to take when printing is finished
        /// </summary>
        private sealed class PrintProgressListener : nsIWebProgressListener
        {
            private const uint STATE_STOP = 0x00000010; // Stop state

            private readonly Action finishedPrinting;

            public PrintProgressListener(Action finishedPrinting)
            {
                this.finishedPrinting = finishedPrinting;
            }

            /// <summary>
            /// Calls the callback each time a state change has the stop bit set. All other progress
            /// notifications are ignored.
            /// </summary>
            public void OnStateChange(nsIWebProgress aWebProgress, nsIRequest aRequest, uint aStateFlags,
                int aStatus)
            {
                if ((aStateFlags & STATE_STOP) != 0)
                {
                    finishedPrinting?.Invoke();
                }
            }

            public void OnProgressChange(nsIWebProgress aWebProgress, nsIRequest aRequest, int aCurSelfProgress,
                int aMaxSelfProgress, int aCurTotalProgress, int aMaxTotalProgress)
            {}

            public void OnLocationChange(nsIWebProgress aWebProgress, nsIRequest aRequest, nsIURI aLocation,
                uint aFlags)
            {}

            public void OnStatusChange(nsIWebProgress aWebProgress, nsIRequest aRequest, int aStatus, string aMessage)
            {}

            public void OnSecurityChange(nsIWebProgress aWebProgress, nsIRequest aRequest, uint aState)
            {}
        }

        /// <summary>
        /// Setup the print settings to print without showing the print preview
        /// </summary>
        public void Print(bool bPreview, Action finishedPrinting=null)
        {
            // This implementation doesn't do print preview for us, using the cached print window as a substitute
            // because preview is often desirable
            if (bPreview)
            {
                Trace.TraceError("Print preview is not yet implemented in Firefox Adaptor.");
            }

            // The work is queued on the UI thread. It copies the current markup into a new hidden
            // editor parented to this control, disposing any earlier print editor. Printing starts
            // from that editor's ReadyStateChanged handler once its state is complete. The parent
            // link is needed during printing because the print editor's Window is used, and it is
            // removed afterwards.
            PtxUtils.Progress.ProgressUtils.InvokeLaterOnUIThread(() =>
            {
                var doc = GetGeckoDocument();
                // Will fail badly if this control is in the process of being disposed.
                // For some reason a CWITab is sometimes being disposed while the background
                // task to do its printing is still running.  Ignore that printing request.
                if (IsDisposed || doc == null || doc.Body == null)
                {
                    return;
                }
                var editorContent = doc.Body.Parent.OuterHtml;
                if (_cachedPrintWindow != null && !_cachedPrintWindow.IsDisposed)
                {
                    _cachedPrintWindow.Dispose();
                }
                _cachedPrintWindow = new FirefoxHtmlEditor(m_adaptorOptions);
                _cachedPrintWindow.Parent = this;
                // ReadyStateChanged also fires for loading and interactive. Only the complete
                // state goes on to print.
                _cachedPrintWindow.ReadyStateChanged += (sender, a) =>
                    {
                        if (!_cachedPrintWindow.IsReady)
                        {
                            return;
                        }

                        var browserWinPreview = Xpcom.QueryInterface<nsIWebBrowserPrint>(_cachedPrintWindow.Window.Content);

                        var printSettingsServ = Xpcom.GetService<nsIPrintSettingsService>("@mozilla.org/gfx/printsettings-service;1");

                        // Override default preferences...
                        // Background images and background colors are not printed by default,
                        // but we wan't them to be printed by default.
                        var printSettings = printSettingsServ.GetGlobalPrintSettingsAttribute();

                        printSettings.SetPrintBGColorsAttribute(true);
                        printSettings.SetPrintBGImagesAttribute(true);
        
                        // Setting the center header to an empty string removes the title from page headers - a wise move for scripture/paratext. Text or a variable eg (&T for the document title) can be added
                        
                        using(var printHeaderVar = new nsAString(string.Empty))
                        {
                            printSettings.SetHeaderStrRightAttribute(printHeaderVar);
                        }

                        // Any exception from printing is swallowed. The finally block still
                        // detaches the print editor from this control.
                        try
                        {
                            var printListener = new PrintProgressListener(finishedPrinting);
                            browserWinPreview.Print(printSettings, printListener);
                        }
                        catch
                        {}
                        finally
                        {
                            // Restore the parent trick.  Has to be done after printing since 
                            // it needs the Window property during printing.
                            if (_cachedPrintWindow != null)
                            {
                                _cachedPrintWindow.Parent = null;
                            }
                        }

                        // The settings service is released once the print call has returned or
                        // failed.
                        Marshal.ReleaseComObject(printSettingsServ);
                    };

                // LoadDocument only stores the markup while the print editor has no handle.
                // CreateControl then creates the handle, which starts the load and, through the
                // handler above, the print.
                _cachedPrintWindow?.LoadDocument(editorContent);

                _cachedPrintWindow?.CreateControl();

            });
        }
        #endregion

        #region SelectionScreenLocation Property

        /// <summary>
        /// Returns the screen position of the top-left corner of the selection's bounding box.
        /// Returns Point.Empty when there is no selection or no range.
        /// </summary>
        public Point SelectionScreenLocation
        {
            get
            {
                if (Window == null || Window.Selection == null)
                {
                    return Point.Empty;
                }

                var safeRange = Window.Selection.GetSafeRange();
                if (safeRange == null)
                {
                    return Point.Empty;
                }
                
                var selectionPrivate = Window.Selection.DomSelection as nsISelectionPrivate;

                var boundingClientRect = safeRange.BoundingClientRect.Location;

                // A collapsed caret that Gecko draws at the end of the previous line (interline
                // position), and that is not at offset 0, is moved to x 0 and down by the caret
                // height. This puts it at the start of the next line. For example, a caret box at
                // (120, 40) with height 18 becomes (0, 58) before screen conversion.
                if (safeRange.Collapsed && selectionPrivate != null && selectionPrivate.GetInterlinePositionAttribute() && !(safeRange.StartOffset ==  0 && safeRange.EndOffset == 0))
                {
                    // If the interline position is true (the selection should display at the end of the previous line) and it selects the end of the document,
                    // the selection will not be on the bottom of the current line. To correct this, we set the X value to 0 and add the
                    // height of the original selection.

                    boundingClientRect.X = 0;
                    boundingClientRect.Y += safeRange.BoundingClientRect.Height;
                }

                return this.PointToScreen(boundingClientRect);
            }
        }

        #endregion

        #region LineHeight property

        /// <summary>
        /// Gets the line height of the first line of the selection.
        /// </summary>
        public int LineHeight
        {
            // For a collapsed selection this is the height of the caret box. For a range, a clone
            // is collapsed to its start so only the first line is measured. Returns 0 without a
            // selection or range.
            get
            {
                if (Window == null || Window.Selection == null)
                {
                    return 0;
                }

                var safeRange = Window.Selection.GetSafeRange();
                if (safeRange == null)
                {
                    return 0;
                }
                
                if (safeRange.Collapsed)
                {
                    return safeRange.BoundingClientRect.Height;
                }

                var firstLineRange = safeRange.CloneRange();
                firstLineRange.Collapse(true);
                return firstLineRange.BoundingClientRect.Height;
            }
            
        }
        #endregion
        #region Misc.

        public bool AcceptsTab { get; set; }

        public bool AcceptsReturn { get; set; }

        public OC.IDocHTML DocumentHTML => m_docHtml ?? (m_docHtml = new DocHTMLAdaptor(this));

        #endregion
        #region Editing Features

        /// <summary>
        /// Walks from the range's parent element upwards and returns the first element whose tag
        /// matches any of the given names, ignoring case. Returns null if none matches.
        /// </summary>
        private OC.IHTMLElement GetElementAncestorOfTextRange(OC.IHTMLTxtRange tr, params string[] elementTags)
        {
            var element = tr.parentElement();
            while (element != null)
            {
                if (elementTags.Any(elementTag => element.tagName.ToLowerInvariant() == elementTag.ToLowerInvariant()))
                {
                    return element;
                }
                element = element.parentElement;
            }
            return null;
        }

        /// <summary>
        /// For a non-element node such as text, it starts from the parent element. It then uses the
        /// element returned by GetFirstContentEditableElement: no element means not editable, and
        /// otherwise the node is editable unless that element's ContentEditable is "false". A null
        /// node is not editable.
        /// </summary>
        protected internal bool IsNodeEditable(GeckoNode startNode)
        {
            if (startNode == null)
            {
                return false;
            }

            // If we have text, get the parent element, since we want to find the content 
            // editable element.
            GeckoHtmlElement currentGeckoElement;
            if(startNode is GeckoHtmlElement)
            {
                currentGeckoElement = (GeckoHtmlElement)startNode;
            }
            else
            {
                currentGeckoElement = (GeckoHtmlElement)startNode.ParentElement;
            }

            var firstContentEditableElement = currentGeckoElement.GetFirstContentEditableElement();
            if (firstContentEditableElement == null)
            {
                return false;
            }

            return firstContentEditableElement.ContentEditable != "false";
        }

        #region Format Text Buttons

        /// <summary>
        /// When the selection is a bare caret inside a word, it records the caret offset and opens
        /// a batch on the selection. It then widens the selection to the whole word by moving back
        /// one word and extending forward one word. The saved offset is returned so the caller can
        /// restore the caret and close the batch. -1 means nothing changed and no batch was opened.
        /// </summary>
        private int ExpandToWordBoundaryIfIPInWord()
        {
            int ret = -1;
            if (this.Window == null || this.Window.Selection == null)
            {
                return ret;
            }

            var selection = this.Window.Selection;
            var sd = this.GetSelectionDetails();
            if (sd.DoesSelectionRangeExist())
            {
                return ret; // Nothing to do.
            }

            var safeRange = selection.GetSafeRange();
            if (safeRange == null)
            {
                return ret;
            }

            var anchorNode = safeRange.StartContainer;
            if (anchorNode.NodeType != NodeType.Text)
            {
                return ret; // Not a caret position in text
            }

            var anchorText = anchorNode.TextContent;
            var offset = (int)safeRange.StartOffset;
            // At either end of the text node, the neighbouring text node decides. For "he"
            // followed by "llo", a caret at offset 2 of "he" still expands because the next node
            // starts with 'l'. If that node began with a space, nothing would happen.
            if (offset <= 0 ||offset >= anchorText.Length)
            {
                if (offset == anchorText.Length)
                {
                    // we are at the end of the text node. Maybe there's a following text node without intervening whitespace.
                    var followingText = anchorNode.GetDocumentOrderNextTextNode();
                    if (followingText == null || Char.IsWhiteSpace((followingText.TextContent).FirstOrDefault()))
                    {
                        return ret;
                    }
                }
                else if (offset == 0)
                {
                    // At the beginning. Maybe there's preceding text without intervening whitespace
                    var precedingText = anchorNode.GetDocumentOrderPreviousTextNode();
                    if (precedingText == null || Char.IsWhiteSpace((precedingText.TextContent).LastOrDefault()))
                    {
                        return ret;
                    }

                }
                else
                {
                    return ret;
                }
            }

            // Inside the node, whitespace on either side of the caret means the caret sits between
            // words. In "a b" at offset 1 the preceding 'a' is fine, but the following space stops
            // the expansion.
            if (offset != 0 && offset != anchorText.Length)
            {
                if (Char.IsWhiteSpace(anchorText[offset - 1]) || Char.IsWhiteSpace(anchorText[offset]))
                {
                    return ret;
                }
            }

            // The offset is saved before the selection moves, so the caret can be put back after
            // formatting.
            ret = this.GetAnchorOffset();
            selection.StartBatchChanges();
            // Moving backward by a word collapses the caret to the start of the word. Extending
            // forward by a word then selects up to its end.
            using (var strUnit = new nsAString("move"))
            {
                using (var strDirection = new nsAString("backward"))
                {
                    using (var strAmount = new nsAString("word"))
                    {
                        ((nsISelection)selection.DomSelection).Modify(strUnit, strDirection, strAmount);
                    }
                }
            }

            using (var strUnit = new nsAString("extend"))
            {
                using (var strDirection = new nsAString("forward"))
                {
                    using (var strAmount = new nsAString("word"))
                    {
                        ((nsISelection)selection.DomSelection).Modify(strUnit, strDirection, strAmount);
                    }
                }
            }

            return ret;
        }


        #region Bold / Italic / Underline
        /// <summary>
        /// Toggle selected text to become bold
        /// </summary>
        public bool SetSelectionBold()
        {
            // Returns false without acting until the document has completed. A caret inside a word
            // is widened to the whole word so the command applies to it. The caret is then put
            // back at its saved offset and the selection batch opened by the expansion is closed.
            if (!m_documentReady)
            {
                return false; //precautionary
            }
            int mod = ExpandToWordBoundaryIfIPInWord();
            var results = ExecCommand(@"bold", false, null);
            if (mod != -1)
            {
                this.SetInsertionPoint(mod);
                var selection = this.Window.Selection;
                selection.EndBatchChanges();
            }
            return results;
        }

        /// <summary>
        /// Toggle selected text to become italic
        /// </summary>
        public bool SetSelectionItalic()
        {

            if (!m_documentReady)
            {
                return false; //precautionary
            }
            // Same sequence as SetSelectionBold, using the italic command.
            int mod = ExpandToWordBoundaryIfIPInWord();
            var results= ExecCommand(@"italic", false, null);
            if (mod != -1)
            {
                this.SetInsertionPoint(mod);
                var selection = this.Window.Selection;
                selection.EndBatchChanges();

            }
            return results;
        }

        public bool SetDefaultFont()
        {
            return false;
        }
        #endregion

        #endregion
        #endregion

        #region Drop Handling

        /// <summary>
        /// Without a DragEntered listener the drop is refused. Without a DragDropped listener every
        /// effect is reported as allowed.
        /// </summary>
        public DragDropEffects OnDragEntered(DataObject dataObject, Point screenPoint)
        {
            return DragEntered == null ? DragDropEffects.None : DragEntered(dataObject, screenPoint);
        }

        public DragDropEffects OnDragDropped(DataObject dataObject, Point screenPoint)
        {
            return DragDropped == null ? DragDropEffects.All : DragDropped(dataObject, screenPoint);
        }

        /// <summary>
        /// Returns false without a listener, and otherwise the listener's answer.
        /// </summary>
        public bool OnDragStarted()
        {
            return DragDropStarted != null && DragDropStarted();
        }

        public void OnDragLeave()
        {
            if (DragLeaved != null)
            {
                DragLeaved();
            }
        }
        #endregion

        #region unsupported 

        /// <summary>
        /// Not needed for Firefox - Was Used by Default IE controls
        /// </summary>
        public void SetupWndProc()
        { }

        /// <summary>
        /// Not needed for Firefox - Was Used by Default IE controls
        /// </summary>
        public void ReleaseWndProc()
        { }


        /// <summary>
        /// Disposes the control.
        /// </summary>
        public void Uninitialize()
        {
            Dispose(true);
        }

        /// <summary>
        /// Not needed for Firefox - Was Used by IE HtmlEditor
        /// </summary>
        /// <param name="ae"></param>
        public void InvokeUpdateUI(OC.IHTMLElement ae)
        {
            throw new NotImplementedException();
        }

        public virtual void OnBeforePaste(OC.BeforePasteArgs e)
        {
            throw new NotImplementedException();
        }

        public virtual void OnBeforeNavigate(OC.BeforeNavigateEventArgs e)
        {
            throw new NotImplementedException();
        }

        public void ReadyStateChangeActions()
        {
            throw new NotImplementedException();
        }

        public void InvokeHtmlKeyPress(ref OC.IHTMLEventObj eobj)
        {
            throw new NotImplementedException();
        }

        #endregion
        #region Unsued

        /// <summary>
        /// Clears the body length cache first, so handlers that call GetBodyLength get a fresh
        /// value. PriorityContentChanged is raised before ContentChanged.
        /// </summary>
        public void InvokeContentChanged()
        {
            this.ClearCachedValues();
            PriorityContentChanged?.Invoke(this, new EventArgs());
            ContentChanged?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Navigates straight to an address and shows the base window at once. This path does not
        /// go through LoadInitialDocument, so the loading and completion handlers are not attached
        /// by it.
        /// </summary>
        public void LoadUrl(string url)
        {
            LoadingDocumentsURL = url;
            base.Navigate(url);

            _baseWindow.SetVisibilityAttribute(true);
        }

        public bool IsScrollBarShown { get; set; }
        /// <summary>
        /// Once the state is complete, the setter ignores every value until LoadDocument resets the
        /// field. Every accepted value raises ReadyStateChanged, even one equal to the current
        /// state.
        /// </summary>
        public string ReadyState
        {
            get
            {
                return m_readyState;
            }
            protected set
            {
                if (IsReady)
                {
                    return;
                }
                m_readyState = value;
                ReadyStateChanged?.Invoke(this, new OC.ReadyStateChangedEventArgs(value));
            }
        }

        public bool IsReady
        {
            get
            {
                return "complete" == ReadyState;
            }
        }

        public bool IsAutoCompleteEnabled { get; set; }

        #region ActiveX Content Handling

        public bool IsActiveContentEnabled { get; set; }

        #endregion

        /// <summary>
        /// True whenever HtmlDocument2 can produce an adaptor. That depends on the disposal, thread
        /// and parent checks, not on ReadyState.
        /// </summary>
        public bool IsDocumentLoaded
        {
            get
            {
                return HtmlDocument2 != null;
            }
        }

       
        /// <summary>
        /// At most one after-paint action is pending: PerformAfterPainted disposes the previous one
        /// before creating the next.
        /// </summary>
        private OC.PerformAfterPaint _performAfterPaint;

        /// <summary>
        /// increments after DOM modification.
        /// </summary>
        private ulong _modificaitonCount;
        private FirefoxHtmlEditor _cachedPrintWindow;
        private ISelectionDetails _selectionDetails;

        private DOMSubtreeModifiedEventListener _domSubtreeModifiedEventListener;
        private HtmlEventListener _inputEventListener;
        /// <summary>
        /// Null means the body length has not been computed since the last clear.
        /// </summary>
        private int? _cachedBodyLength;

        /// <summary>
        /// Taken from WebBrowserFocus when the handle is created and cleared when it is destroyed.
        /// Its visibility is switched off before loading and on after completion.
        /// </summary>
        private nsIBaseWindow _baseWindow;

        /// <summary>
        /// increments after DOM modification.
        /// </summary>
        public ulong ModificaitonCount
        {
            get
            {
                return _modificaitonCount;
            }
        }

        /// <summary>
        /// This shouldn't be used, It's trying to mirror the IE interface and so will need
        /// to be removed.
        /// </summary>
        public Control Control => this;

        public void Perform(Action action)
        {
            throw new NotImplementedException();
        }

        public void PerformAfterPainted(Action action)
        {
            _performAfterPaint?.Dispose();
            _performAfterPaint = new OC.PerformAfterPaint(Window, action);
        }

        /// <summary>
        /// Does nothing without a document body. Otherwise it turns off table and object resize
        /// handles, tolerating the masked COM error.
        /// </summary>
        public void DisableTableResize()
        {
            var doc = GetGeckoDocument();
            if (doc == null || doc.Body == null)
            {
                return;
            }
            DisableInlineEditing_ErrorMasked();
        }

        /// <summary>
        /// Parses the key string: ^ means Ctrl, % means Alt and + means Shift, each removed
        /// wherever it occurs. Exactly one remaining character is then sent. For example, "^+a"
        /// sends 'a' with Ctrl and Shift; "^" alone throws ArgumentException and "ab" throws
        /// NotImplementedException.
        /// </summary>
        public void SendKey(string key)
        {
            // parse key and call method to include alt and ctl states

            bool ctrlState = false;
            bool altState = false;
            bool shiftState = false;

            if (key.Length == 0)
            {
                throw new ArgumentException("key");
            }

            // single character is the only thing actually sent.

            if (key.Contains(@"^"))
            {
                ctrlState = true;
                key = key.Replace(@"^", string.Empty);
            }

            if (key.Contains(@"%"))
            {
                altState = true;
                key = key.Replace(@"%", string.Empty);
            }

            if (key.Contains(@"+"))
            {
                shiftState = true;
                key = key.Replace(@"+", string.Empty);
            }

            if (key.Length == 0)
            {
                throw new ArgumentException("key only contains modifiers");
            }

            if (key.Length > 1)
            {
                throw new NotImplementedException();
            }

            try
            {
                SendKeyEvent("keypress", key[0].ToString(), altState, ctrlState, shiftState);
            }
            catch (COMException e)
            {
                // A COMException from the input processor is logged and the key is dropped.
                Trace.TraceError(@"FB37901 - SendKeyEvent produced COMException {0}", e);
            }
        }

        /// <summary>
        /// Escapes backslashes and single quotes so the key can sit inside a JavaScript string
        /// literal; for example, ' becomes \'. It builds a KeyboardEvent with the modifier flags in
        /// the page, then sends it as key down and key up through a text input processor bound to
        /// the document's window.
        /// </summary>
        private void SendKeyEvent(string type, string key, bool alt, bool ctrl, bool shift)
        {
            key = key.Replace(@"\", @"\\").Replace("'", @"\'");
            var tip = Xpcom.CreateInstance<nsITextInputProcessor>("@mozilla.org/text-input-processor;1");
            using (var jsContext = new AutoJSContext(Window, false))
            {
                var evt =
                    jsContext.EvaluateScript($"new KeyboardEvent('', {{ key: '{key}', code: '', keyCode: 0, ctrlKey : {(ctrl ? "true" : "false")}, shiftKey : {(shift ? "true" : "false")}, altKey : {(alt ? "true" : "false")} }});");
                tip.BeginInputTransaction((mozIDOMWindow)((GeckoDomDocument)base.Document).DefaultView.DomWindow, new TextInputProcessorCallback());
                tip.Keydown((nsIDOMEvent)evt.ToObject(), 0, 0x01);
                tip.Keyup((nsIDOMEvent)evt.ToObject(), 0, 0x01);
            }
            Marshal.ReleaseComObject(tip);
        }

        /// <summary>
        /// Answers every notification from the text input processor with true.
        /// </summary>
        public class TextInputProcessorCallback : nsITextInputProcessorCallback
        {
            public bool OnNotify(nsITextInputProcessor aTextInputProcessor, nsITextInputProcessorNotification aNotification)
            {
                return true;
            }
        }

        /// <summary>
        /// Turns off inline table editing and object resizing. Any COM error other than the one
        /// suppressed below is rethrown to the caller.
        /// </summary>
        [DebuggerNonUserCode]
        private void DisableInlineEditing_ErrorMasked()
        {
            try
            {
                ExecCommand(@"enableInLineTableEditing", false, "false");
                ExecCommand(@"enableObjectResizing", false, "false");
            }
            catch (COMException e)
            {
                // Suppress E_FAIL - can occur during shutdown
                if (e.ErrorCode != unchecked((int)0x80004005))
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Created on first use and reused after that.
        /// </summary>
        public ISelectionDetails GetSelectionDetails()
        {
            return _selectionDetails ?? (_selectionDetails = new SelectionDetails(this));
        }

        /// <summary>
        /// Evaluates the script in the page window inside an automatic JS context. It returns the
        /// string that EvaluateScript writes to its out parameter, or null when there is no window.
        /// </summary>
        public string ExecuteJavascript(string javascript)
        {
            if (this.Window == null) return null;
            using (var con = new AutoJSContext(this.Window, false))
            {
                string errorReport;
                con.EvaluateScript(javascript, this.Window.DomWindow, out errorReport);
                return errorReport;
            }
        }

        /// <summary>
        /// Uses the page window itself as the this value.
        /// </summary>
        public Dictionary<string, object> ExecuteJavascriptThatReturnsJSObject(string js, params Tuple<string, Type>[] methods)
        {
            if (this.Window == null) return null;
            return ExecuteJavascriptThatReturnsJSObject(js, this.Window.DomWindow, methods);
        }

        /// <summary>
        /// Evaluates the script with thisContext, then reads the requested properties from the
        /// resulting object. Any exception, including the one for a non-object result, is logged
        /// with the first 100 characters of the script and turned into null.
        /// </summary>
        public Dictionary<string, object> ExecuteJavascriptThatReturnsJSObject(string js, object thisContext, params Tuple<string, Type>[] methods)
        {
            if (this.Window == null) return null;
            using (var con = new AutoJSContext(this.Window, false))
            {
                try
                {
                    var val = con.EvaluateScript(js, this.Window.DomWindow, (nsISupports)thisContext);
                    return ProcessArguments(con, val, methods);
                }
                catch (Exception e)
                {
                    PtxUtils.ErrorUtils.LogException(e, "Error calling " + js.Substring(0, Math.Min(100, js.Length)));
                    return null;
                }
            }
        }

        /// <summary>
        /// Reads each requested property from the JS object and converts it according to the
        /// requested type name: string, int, GeckoNode or GeckoElement. Other types are skipped. An
        /// undefined property is left out of the dictionary while a null one is stored as null, so
        /// callers can tell missing from null. A JS null yields null, and a non-object throws.
        /// </summary>
        private Dictionary<string, object> ProcessArguments(AutoJSContext context, JsVal jsVal, Tuple<string, Type>[] methods)
        {
            if (jsVal.IsNull)
            {
                return null;
            }

            if(!jsVal.IsObject)
            {
                throw new ArgumentException(nameof(jsVal));
            }

            var ret = new Dictionary<string, object>();

            var objPtr = SpiderMonkey.JS_ValueToObject(context.ContextPointer, jsVal); 
            var containers = new Dictionary<string, JsVal>();

            foreach (var m in methods)
            {
                var key = m.Item1;
                // A dotted key such as "range.start" reads the container "range" once per call,
                // caching it, then recurses for "start". The value is stored under the full dotted
                // key.
                if (key.Contains("."))
                {
                    var i = key.IndexOf(".", StringComparison.Ordinal);
                    var container = key.Substring(0, i);
                    if (!containers.ContainsKey(container))
                    {
                        containers[container] = SpiderMonkey.JS_GetProperty(context.ContextPointer, objPtr, container);
                    }

                    if (containers[container].IsUndefined)
                    {
                        // Ignore, since we queried a container for something inside the container
                        // that doesn't really exist.
                        continue;
                    }

                    if (containers[container].IsNull)
                    {
                        ret[key] = null;
                        continue;
                    }

                    var actualKey = key.Substring(i + 1);
                    var newargs = ProcessArguments(context, containers[container],
                        new[] {new Tuple<string, Type>(actualKey, m.Item2)});
                    if (newargs.ContainsKey(actualKey))
                    {
                        ret[key] = newargs[actualKey];
                    }
                }
                var val = SpiderMonkey.JS_GetProperty(context.ContextPointer, objPtr, m.Item1);
                if (val.IsUndefined)
                {
                    continue;
                }

                if (val.IsNull)
                {
                    ret[key] = null;
                    continue;
                }
                // Types are matched by their simple Name only.
                if (m.Item2.Name == typeof(string).Name)
                {
                    ret[key] = val.ToString();
                    continue;
                }
                else if (m.Item2.Name == typeof(int).Name)
                {
                    ret[key] = val.ToInteger();
                    continue;
                }
                else if (m.Item2.Name == typeof(GeckoNode).Name)
                {
                    // This is a bit of a hack because IWrappable isn't public in wrap.cs
                    // This should go away when we have our own license for Gecko.
                    // Test by enabling the GeckoNode.Wrap test in DomWrappingTest.cs
                    var createGeckoNodeCreator = typeof(GeckoNode).GetMethod(@"Create",
                        BindingFlags.Static | BindingFlags.NonPublic, Type.DefaultBinder,
                        new[] { typeof(mozIDOMWindowProxy), typeof(nsIDOMNode) }, null);
                    // The non-public static Create factory of GeckoNode is looked up by reflection
                    // and used to wrap the native node. If that method is not found,
                    // NotImplementedException is thrown.
                    if (createGeckoNodeCreator == null)
                    {
                        throw new NotImplementedException("I guess Gecko API has changed");
                    }

                    var nodePtr = (nsIDOMNode)val.ToObject<nsIDOMNode>();
                    var node = nodePtr.Wrap(this.Window.DomWindow, (proxy, domNodePtr) => (GeckoNode)createGeckoNodeCreator.Invoke(null, new object[]
                        {
                            proxy,domNodePtr
                        }));
                    ret[key] = node;
                    continue;
                }
                else if (m.Item2.Name == typeof(GeckoElement).Name)
                {
                    // Elements are wrapped with the public element factory and then cast to
                    // GeckoHtmlElement.
                    var intr = (nsIDOMElement) val.ToObject<nsIDOMElement>();
                    var wrapped = (GeckoHtmlElement) intr.Wrap(this.Window.DomWindow, GeckoElement.CreateDomElementWrapper);
                    ret[key] = wrapped;
                    continue;
                }

            }
            return ret;
        }

        /// <summary>
        /// Defers the scroll to idle time, passing in the previous request's handler and keeping
        /// the returned one. Scrolling errors are ignored.
        /// </summary>
        public void ScrollIntoViewWithContext(OC.IHTMLTxtRange range, int contextLines)
        {
            m_scrollIntoViewWithContextIdleHandler = PtxUtils.Progress.ProgressUtils.InvokeLaterOnIdle(() =>
            {
                // Minor problem if scrolling fails
                PtxUtils.ErrorUtils.IgnoreErrors("Minor problem if scrolling fails", 
                    () => this.ScrollIntoViewWithContextInternal(range, 1));
            }, m_scrollIntoViewWithContextIdleHandler);
        }

        EventHandler m_scrollIntoViewWithContextIdleHandler;

        public void ScrollSelectionIntoView()
        {
            Window.Selection?.ScrollIntoView(0, true, -1, -1);
        }

        public string GetUsedFontFaces()
        {
            // no-op for Firefox. Used for Graphite support in IE.
            return string.Empty;
        }


        /// <summary>
        /// Cached doc shell of the browser.
        /// </summary>
        private nsIDocShell _docShell;

        /// <summary>
        /// Scrolls by the range's top offset so that the range reaches the top of the view, then
        /// adjusts. Near the top it snaps to 0, and near the old bottom it snaps to the end.
        /// Otherwise it scrolls back contextLines + 1 lines so some preceding text shows. With
        /// PreventScrollWhenVisible, a range already well inside the view is left alone.
        /// </summary>
        private void ScrollIntoViewWithContextInternal(OC.IHTMLTxtRange range, int contextLines)
        {
            if (Window == null || Window.DomWindow == null)
            {
                return;
            }

            var htmlRangeObjectAdaptor = (HtmlRangeObjectAdaptor)range;
            if (!htmlRangeObjectAdaptor.RangeExistsInDocument)
            {
                return;
            }

            // Get the current maximum vertical scroll position
            int oldMaxY = Window.ScrollMaxY;

            // Get the current vertical scroll position of the start of the selection
            var tmr = (OC.IHTMLTextRangeMetrics)range;
            var newY = tmr.offsetTop;

            // With a 400 pixel tall control the limit is 325. A range top of 200 is left alone,
            // while 350 or 0 still scrolls.
            if (PreventScrollWhenVisible && newY > 0 && newY < Height - 75)
            {
                // We are not going to act, because we are already scrolled sufficiently (if it didnt scroll we'd have to crop the text)
                // and we are in the middle of the control
                return;
            }

            // Scroll down by that amount
            Window.ScrollBy(0, newY);

            // If we've not scrolled much to the top, scroll there completely to avoid
            // showing the scroll button just for 5px or whatever
            if (Window.ScrollY < 30)
            {
                Window.ScrollTo(0, 0);
                return;
            }

            // Get the new vertical position of the start of the selection
            int newOrgY = tmr.offsetTop;

            // If the IP is very close to the end of the document then scroll completely to the end of the document
            // to avoid the scroll controls appearing then being painfully close to, or disappearing when the last
            // line of text is being cropped
            if (Math.Abs(Window.ScrollY - oldMaxY) < 2
                && newOrgY > 30)
            {
                // Uses the maximum read before scrolling. A position within 1 pixel of it, with
                // the range more than 30 pixels down, counts as the end of the document.
                Window.ScrollTo(0, oldMaxY);
                return;
            }

            // Otherwise, just go down a few lines to get context (-1 to fix off by one error)
            Window.ScrollByLines(-contextLines - 1);
        }

        /// <summary>
        /// A mouse down on an image is replaced by a caret placed just after the node that precedes
        /// the image, and default handling and propagation are stopped. A left click on an image
        /// directly inside a link also raises BeforeNavigate with the link's href and the image
        /// adaptor, when simulation is on. The base handler still runs afterwards.
        /// </summary>
        protected override void OnDomMouseDown(DomMouseEventArgs e)
        {
            if (e.Target.CastToGeckoElement() is GeckoImageElement)
            {
                // Take the node before the image, and select it, then remove the selection
                // Wrap the image up as if we had right clicked on the image.
                var previousNode = e.Target.CastToGeckoElement().GetDocumentOrderPreviousNode();
                var doc = base.Document;
                var range = doc.CreateRange();
                range.SetStartAfter(previousNode);
                range.SetEndAfter(previousNode);
                var selection = this.Window.Selection;
                selection.RemoveAllRanges();
                selection.AddRange(range);

                var parentNode = ((GeckoHtmlElement)e.Target.CastToGeckoElement()).Parent;
                if (e.Button == GeckoMouseButton.Left && (parentNode is GeckoAnchorElement ) && SimulateBeforeNaviage)
                {
                    var parent = (GeckoAnchorElement) parentNode;

                    // simulating context BeforeNaviage
                    m_eventMapper.InvokeBeforeNavigate(parent.Href,
                                                     HTMLElementAdaptor.CreateElementAdaptor(this, (GeckoHtmlElement)e.Target.CastToGeckoElement()));
                }
                e.PreventDefault();
                e.StopPropagation();
            }

            base.OnDomMouseDown(e);
        }

        /// <summary>
        /// Handled entirely by the event mapper.
        /// </summary>
        protected override void OnDomDoubleClick(DomMouseEventArgs e)
        {
           m_eventMapper.HandleDomDoubleClick(this, e);
        }

        /// <summary>
        /// Tries, in order, the find overlay, printing, a tool strip shortcut through
        /// ProcessCmdKey, and finally Ctrl+C, Ctrl+V and Ctrl+X. True means the key was handled.
        /// The converter turns the Gecko key event into a Windows message and a Keys value for the
        /// WinForms calls.
        /// </summary>
        public bool DoProcessCmdKey(DomKeyEventArgs args, OC.GeckoKeyConverterMode mode)
        {

            var aGeckoKeyConverter = new OC.GeckoKeyConverter(Handle,mode, args);
            var msg = aGeckoKeyConverter.Message;
            var keyData = aGeckoKeyConverter.Keys;

            // Attempt to run Find.
            if (HandleFind(args))
            {
                return true;
            }

            // Attempt to run Print.
            if (HandlePrint(args))
            {
                return true;
            }

            // ProcessCmdKey is only called for key combinations that ToolStripManager accepts as
            // shortcuts.
            var handleByToolStrip = ToolStripManager.IsValidShortcut(keyData) && ProcessCmdKey(ref msg,keyData);

            return handleByToolStrip || HandleCopyPasteShortCutKeys(args);
        }

        /// <summary>
        /// Offers the character to ProcessDialogChar first, then the converted message to
        /// ProcessKeyPreview. Returns true if either handled it.
        /// </summary>
        public bool DoProcessKeyPreview(DomKeyEventArgs args, OC.GeckoKeyConverterMode mode)
        {
            var aGeckoKeyConverter = new OC.GeckoKeyConverter(Handle, mode, args);
            var msg = aGeckoKeyConverter.Message;
         
            if (ProcessDialogChar((char)args.KeyChar))
            {
                return true;
            }

            if (ProcessKeyPreview(ref msg))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Acts only while Alt is the sole modifier. The base class gets the character as a
        /// mnemonic, and if it handled it and focus moved to another control, that control is told
        /// to show its focus cues. In any other modifier state it returns false without calling the
        /// base.
        /// </summary>
        protected override bool ProcessDialogChar(char charCode)
        {
            const uint WM_UPDATEUISTATE = 0x0128;
            const int UIS_CLEAR_HIDEFOCUS = 0x00010002;

            // Forward a return while on a Gecko HTML document to the base class.
            if (PtxUtils.UI.Winforms.ControlExtensions.PortableModifierKeys == Keys.Alt)
            {
                bool fHookUpAndDown = base.ProcessDialogChar(charCode);
                if (!fHookUpAndDown)
                {
                    return false;
                }

                var windowUnderFocus = Control.FromHandle(PtxUtils.UI.NativeReplacements.GetFocus());
                if (windowUnderFocus != null && windowUnderFocus != this)
                {
                    PtxUtils.UI.NativeReplacements.SendMessage(windowUnderFocus.Handle, WM_UPDATEUISTATE, UIS_CLEAR_HIDEFOCUS, 0);
                }
                return true;
            }

            return false;
        }

        #region Find/Print Dialogues

        /// <summary>
        /// here we can handle say ctrl+f to show our find dialogue
        /// </summary>
        private bool HandleFind(DomKeyEventArgs args)
        {
            // When enabled, Ctrl+F toggles a find bar inside the page. The first press appends a
            // sticky overlay with a text box and backward and forward buttons that call
            // window.find, fills the box with the trimmed selected text and focuses it. The next
            // press removes the overlay. The key counts as handled either way.
            if (!EnableFindDialog)
            {
                return false;
            }

            if (args.CtrlKey && (args.KeyChar == 'f' || args.KeyChar == 'F') )
            {
                // Insert into HTML of body DOM element: a find bar element when element doesn't
                // already exist.
                GeckoWebBrowser browser = this;

                using (new AutoJSContext(Window, true))
                {
                    // The content div does not fill the editor window in the preview, because the div doesn't fill the editor because
                    // the div has height fitted to its content, but it doesn't have a width.
                    var findOverlay = ((GeckoDomDocument)browser.Document).GetElementById(@"FindOverlay");
                    if (findOverlay == null)
                    {
                        string currentTextSelection = null;
                        PtxUtils.ErrorUtils.IgnoreErrors("Getting selection not critical", () => 
                        currentTextSelection = browser.Window.Selection.GetRangeAt(0).CloneContents().TextContent);
                        // Appending to InnerHtml reparses the whole body, so the body's existing
                        // nodes are replaced by new ones.
                        browser.Document.Body.InnerHtml +=
                        @"<div 
                            id=""FindOverlay""
                            class=""finder""
                            style=""position: sticky; top: 0; margin-left: 19px; display: grid; grid-template-columns: 10fr 20px 20px; background-color:white;"">
                                <input 
                                    id=""searchvalue""
                                    type=""text""
                                    style=""margin: 8px 0px 8px 2px;""
                                    onblur=""this.nextElementSibling.focus()"">
                                <input 
                                    type=""image""
                                    src=""data:image/svg+xml;base64,PD94bWwgdmVyc2lvbj0iMS4wIiA/PjwhRE9DVFlQRSBzdmcgIFBVQkxJQyAnLS8vVzNDLy9EVEQgU1ZHIDEuMS8vRU4nICAnaHR0cDovL3d3dy53My5vcmcvR3JhcGhpY3MvU1ZHLzEuMS9EVEQvc3ZnMTEuZHRkJz48c3ZnIGhlaWdodD0iNTEycHgiIGlkPSJMYXllcl8xIiBzdHlsZT0iZW5hYmxlLWJhY2tncm91bmQ6bmV3IDAgMCA1MTIgNTEyOyIgdmVyc2lvbj0iMS4xIiB2aWV3Qm94PSIwIDAgNTEyIDUxMiIgd2lkdGg9IjUxMnB4IiB4bWw6c3BhY2U9InByZXNlcnZlIiB4bWxucz0iaHR0cDovL3d3dy53My5vcmcvMjAwMC9zdmciIHhtbG5zOnhsaW5rPSJodHRwOi8vd3d3LnczLm9yZy8xOTk5L3hsaW5rIj48cG9seWdvbiBwb2ludHM9IjM1MiwxMjguNCAzMTkuNyw5NiAxNjAsMjU2IDE2MCwyNTYgMTYwLDI1NiAzMTkuNyw0MTYgMzUyLDM4My42IDIyNC43LDI1NiAiLz48L3N2Zz4=""
                                    style=""display: inline; top: 5px; width: 20px; height:20px; position: relative; margin: 3px 0px 0px 0px;"" 
                                    onclick=""window.find(document.getElementById('searchvalue').value, false, true, true, false, true); return false;"">
                                <input 
                                    type=""image""
                                    src=""data:image/svg+xml;base64,PD94bWwgdmVyc2lvbj0iMS4wIiA/PjwhRE9DVFlQRSBzdmcgIFBVQkxJQyAnLS8vVzNDLy9EVEQgU1ZHIDEuMS8vRU4nICAnaHR0cDovL3d3dy53My5vcmcvR3JhcGhpY3MvU1ZHLzEuMS9EVEQvc3ZnMTEuZHRkJz48c3ZnIGhlaWdodD0iNTEycHgiIGlkPSJMYXllcl8xIiBzdHlsZT0iZW5hYmxlLWJhY2tncm91bmQ6bmV3IDAgMCA1MTIgNTEyOyIgdmVyc2lvbj0iMS4xIiB2aWV3Qm94PSIwIDAgNTEyIDUxMiIgd2lkdGg9IjUxMnB4IiB4bWw6c3BhY2U9InByZXNlcnZlIiB4bWxucz0iaHR0cDovL3d3dy53My5vcmcvMjAwMC9zdmciIHhtbG5zOnhsaW5rPSJodHRwOi8vd3d3LnczLm9yZy8xOTk5L3hsaW5rIj48cG9seWdvbiBwb2ludHM9IjE2MCwxMjguNCAxOTIuMyw5NiAzNTIsMjU2IDM1MiwyNTYgMzUyLDI1NiAxOTIuMyw0MTYgMTYwLDM4My42IDI4Ny4zLDI1NiAiLz48L3N2Zz4="" 
                                    style=""display: inline; top: 5px; width: 20px; height:20px; position: relative; margin: 3px 0px 0px 0px;"" 
                                    onclick=""
                                            /* doing a forward window.find while selection is in inputElement doesn't work - so ensure this isn't the case. */
                                            if (document.getElementById('searchvalue').selectionEnd != document.getElementById('searchvalue').selectionStart)
                                            {
                                                document.getElementById('searchvalue').selectionStart = document.getElementById('searchvalue').selectionEnd;
                                                document.getElementById('searchvalue').nextElementSibling.focus();
                                            }
                                            window.find(document.getElementById('searchvalue').value, false, false, true, false, true); return false;
                                    "">
                        </div>";


                        var searchInput = ((GeckoDomDocument)browser.Document).GetElementById(@"searchvalue") as GeckoInputElement;

                        // add the selected text (if any) to text box
                        if (currentTextSelection != null && searchInput != null)
                        {
                            searchInput.Value = (currentTextSelection.Trim());
                        }

                        searchInput?.Focus();
                    }
                    else
                    {
                        // Otherwise remove find overlay
                        browser.Document.Body.RemoveChild(findOverlay);
                    }

                    Window.Selection.AddRange(Window.Document.CreateRange());
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// here we can handle say ctrl+p to print
        /// </summary>
        private bool HandlePrint(DomKeyEventArgs args)
        {
            // When enabled, Ctrl+P prints without preview if a window exists. It reports the key
            // as handled even when there is no window.
            if (!EnablePrintDialog)
            {
                return false;
            }

            if (args.CtrlKey && (args.KeyChar == 'p' || args.KeyChar == 'P'))
            {
                if (Window != null && Window.DomWindow != null)
                {
                    Print(false);
                }

                return true;
            }

            return false;
        }
        #endregion

        /// <summary>
        /// reproducing some windows behaviours to workaround missing component support
        /// </summary>
        public bool HandleCopyPasteShortCutKeys(DomKeyEventArgs args)
        {
            // check for ctrl+c
            if (args.CtrlKey && (args.KeyChar == 'c' || args.KeyChar == 'C'))
            {
                // Copy leaves the document unchanged, so unlike paste and cut it raises no content
                // change events. Every matching shortcut reports handled, whatever the operation
                // returned.
                Copy();
                return true;
            }

            // check for ctrl+v; this changes the contents
            if (args.CtrlKey && (args.KeyChar == 'v' || args.KeyChar == 'V'))
            {
                Paste();
                this.InvokeContentChanged();
                return true;
            }

            // check for ctrl+x; this changes the contents
            if (args.CtrlKey && (args.KeyChar == 'x' || args.KeyChar == 'X'))
            {
                Cut();
                this.InvokeContentChanged();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Focus gain activates this editor through the tracker, and focus loss deactivates the
        /// browser's focus interface. Both happen only when activation is enabled and the interface
        /// exists. The message always continues to the base class.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            const int WM_SETFOCUS = 0x7;
            const int WM_KILLFOCUS = 0x8;
 
            switch (m.Msg)
            {
                case WM_SETFOCUS:
                     if (IsActivationEnabled)
                    {
                        var p = this.WebBrowserFocus;
                        if (p != null)
                        {
                            // Just clicking in the window seems enough to get us activated
                            _activeControlTracker?.Activate(false, false);
                        }
                    }
                    break;
                case WM_KILLFOCUS:
                    if (IsActivationEnabled)
                    {
                        var p = this.WebBrowserFocus;
                        if (p != null)
                        {
                            p.Deactivate();
                        }
                    }
                    break;
                default:
                    break;
            }

            base.WndProc(ref m);
        }


       
        /// <summary>
        /// Undoes a single step whatever i is, and only when the editor reports both flags as true.
        /// Without an editor nothing happens.
        /// </summary>
        public void Undo(int i)
        {
            // firefox can only undo one less than IE
            bool blnCanFlush = false, blnCanUndo = false;
            this.Editor?.CanUndo(ref blnCanFlush, ref blnCanUndo);
            if (blnCanFlush && blnCanUndo)
            {
               this.Editor.Undo(1);
            }
        }

        private List<string> _alreadyCompiledJs = new List<string>();

        /// <summary>
        /// Runs each distinct script once per loaded document, keyed by the Base64 MD5 digest of
        /// its UTF-8 text. LoadInitialDocument clears the list, so the next document runs the
        /// scripts again. The hash is recorded before running, so a failing script is not retried.
        /// </summary>
        public void PreloadJavascript(string js)
        {
            var hash = Convert.ToBase64String(System.Security.Cryptography.MD5.Create().ComputeHash(System.Text.Encoding.UTF8.GetBytes(js)));
            if (_alreadyCompiledJs.Contains(hash))
            {
                return;
            }
            _alreadyCompiledJs.Add(hash);
            this.ExecuteJavascript(js);
        }

        public IDisposable CreateJSContext()
        {
            return new AutoJSContext(Window, true);
        }

        #region CSS and Graphite handling
        
        /// <summary>
        /// Replaces the text of the first style sheet with newCss. Nothing happens without a
        /// document or style sheets. The index is passed by reference as the Item method requires.
        /// </summary>
        public void ChangeCss(string newCss)
        {
            object index = 0;
            if (HtmlDocument2 == null)
            {
                return;
            }

            var styleSheets = HtmlDocument2.GetStyleSheets();

            // there should only be 1 stylesheet collection, and it should not be empty,
            // but this is not guaranteed so check for that
            if (styleSheets == null || styleSheets.length == 0)
            {
                return;
            }
            
            var firstSheet = styleSheets.Item(ref index) as OC.IHTMLStyleSheet;
            firstSheet?.SetCssText(newCss);
        }
        #endregion

        #region HTML observer methods (...)

        /// <summary>
        /// To add an observer for a triggered event from JavaScript, call this from your JavaScript:
        /// var htmlObserver = window.__prototype_Observer;
        /// htmlObserver.createTriggerDiv();
        /// </summary>
        /// <param name="eventLabel">This is the eventLabel sent from JavaScript when asking for trigger DIVs to be created.</param>
        void IHtmlEditorAdaptor.AddMessageEventListener(string eventLabel, Action<string> action)
        {
            // Forwards to the Gecko base class implementation of the same name.
            base.AddMessageEventListener(eventLabel, action);
        }

        /// <summary>
        /// To remove an observer for a (JavaScript) triggered event, call this from your JavaScript:
        /// var htmlObserver = window.__prototype_Observer;
        /// htmlObserver.sendRemoveTriggerDivMessage();
        /// </summary>
        /// <param name="eventLabel">This is the eventLabel sent from JavaScript when asking for trigger DIVs to be removed.</param>
        void IHtmlEditorAdaptor.RemoveMessageEventListener(string eventLabel)
        {
            base.RemoveMessageEventListener(eventLabel);
        }

        #endregion

        #region Browser Window/Control Stuff

        /// <summary>
        /// Shared by all editors. Dispose clears it when it refers to the disposing editor's form.
        /// </summary>
        private static Form _lastActiveMdiWindow;

        #endregion

        #endregion

        #endregion

        /// <summary>
        /// Passed to CheckContentLoaded. ContentReady starts false, so a listener must set it to
        /// true to let completion go ahead.
        /// </summary>
        public class ContentReadyEventArgs : EventArgs
        {
            public bool ContentReady { get; set; }
        }
    }
}
