/*
 * Declares the contracts for an HTML editing control: loading and reading documents, clipboard and
 * formatting commands, drag-and-drop hooks, selection queries, JavaScript execution and lifecycle
 * calls. IHtmlEditorAdaptor combines its own members with the events of IHtmlEditorAdaptorEvents
 * and with IZoomable, so one reference lets a consumer both drive the editor and subscribe to it.
 * Clipboard operations also have their own contract, IHtmlEditorCopyPaste, reached through
 * CopyPasteBehaviour and bound to a browser by SetBrowser. Selection and context queries sit on
 * ISelectionDetails, which GetSelectionDetails returns.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using PtxUtils.UI;
using quavitra;

namespace Adaptor
{
    public interface IHtmlEditorAdaptor : IHtmlEditorAdaptorEvents, IZoomable
    {
        void SetEditDesigner(IHTMLEditDesigner ds);

        void LoadDocument(string documentVal);

        string GetDocument();

        bool ActivateDocument();

        bool DeactivateDocument();

        bool Cut();

        bool Copy();

        bool Paste();

        void DeleteSelection();

        string GetDocumentSource();

        /// <summary>
        /// finishedPrinting defaults to null, so callers that need no completion callback can leave
        /// it out.
        /// </summary>
        void Print(bool bPreview, Action finishedPrinting = null);

        bool SetSelectionBold();

        bool SetSelectionItalic();

        bool SetDefaultFont();

        bool OnDragStarted();

        /// <summary>
        /// The returned DragDropEffects and the screen-coordinate point match the
        /// DragEnteredHandler and DragDroppedHandler delegate shapes.
        /// </summary>
        DragDropEffects OnDragEntered(DataObject dataObject, Point screenPoint);

        void OnDragLeave();

        DragDropEffects OnDragDropped(DataObject dataObject, Point screenPoint);

        void SetupWndProc();

        void ReleaseWndProc();

        void Uninitialize();

        void InvokeUpdateUI(IHTMLElement ae);

        void OnBeforePaste(BeforePasteArgs e);

        void OnBeforeNavigate(BeforeNavigateEventArgs e);

        void ReadyStateChangeActions();

        /// <summary>
        /// The event object is passed by ref, so an implementation may replace the caller's
        /// reference.
        /// </summary>
        void InvokeHtmlKeyPress(ref IHTMLEventObj eobj);

        void InvokeContentChanged();

        void LoadUrl(string url);

        void BeginUpdateSelection();

        void EndUpdateSelection();

        bool IsSelectionInReadonlyBlock();

        bool AlwaysCancelDefaultNavigation { get; set; }
        bool PreventScrollWhenVisible { get; set; }
        bool IsDesignMode { get; set; }
        bool IsActivationEnabled { get; set; }
        IHTMLDocument2 HtmlDocument2 { get; }
        HTMLDocument Document { get; }
        ComposeSettings DefaultComposeSettings { get; }
        EncodingType DefaultPreamble { get; set; }
        EncodingType DocumentEncoding { get; set; }
        HorizontalAlignment SelectionAlignment { get; set; }
        Color SelectionBackColor { get; set; }
        bool SelectionBullets { get; set; }
        Font SelectionFont { get; set; }
        Color SelectionForeColor { get; set; }
        bool SelectionNumbering { get; set; }
        string ContentType { get; set; }
        string ContentLangId { get; set; }
        Point SelectionScreenLocation { get; }
        int LineHeight { get; }
        bool AcceptsTab { get; set; }
        IDocHTML DocumentHTML { get; }
        bool IsScrollBarShown { get; set; }
        string ReadyState { get; }
        bool IsReady { get; }
        bool IsAutoCompleteEnabled { get; set; }
        bool IsActiveContentEnabled { get; set; }
        bool NeedsActivation { get; set; }
        uint ChangeCookie { get; set; }
        bool IsContextMenuEnabled { get; set; }
        bool IsDivOnEnter { get; set; }
        IHTMLElement CurrentElement { get; set; }
        string OptionKeyPath { get; set; }
        bool OpenLinksInNewWindow { get; set; }
        bool AcceptsReturn { get; set; }
        bool IsDocumentLoaded { get; }
        /// <summary>
        /// Read-only ulong counter; callers can compare two readings, but the interface gives them
        /// no way to reset it.
        /// </summary>
        ulong ModificaitonCount { get; }
        Control Control { get; }

        void Perform(Action action);

        void PerformAfterPainted(Action action);

        void DisableTableResize();

        void SendKey(string key);

        ISelectionDetails GetSelectionDetails();

        string ExecuteJavascript(string javascript);

        /// <summary>
        /// methods is a params array of name and type pairs, so it may be omitted entirely; the
        /// result maps string keys to objects.
        /// </summary>
        Dictionary<string, Object> ExecuteJavascriptThatReturnsJSObject(string js, params Tuple<string, Type>[] methods);

        /// <summary>
        /// Same as the overload above, but also takes an explicit thisContext object.
        /// </summary>
        Dictionary<string, Object> ExecuteJavascriptThatReturnsJSObject(string js, Object thisContext, params Tuple<string, Type>[] methods);

        void ScrollIntoViewWithContext(IHTMLTxtRange range, int lines);
        
        void ScrollSelectionIntoView();

        IHtmlEditorCopyPaste CopyPasteBehaviour { get; }

        string GetUsedFontFaces();

        void AddMessageEventListener(string eventLabel, Action<string> action);

        void RemoveMessageEventListener(string eventLabel);

        void Undo(int i);

        void PreloadJavascript(string js);

        void ChangeCss(string newCss);

        /// <summary>
        /// Returns an IDisposable, so a caller can scope the context with a using block.
        /// </summary>
        IDisposable CreateJSContext();
    }

    /// <summary>
    /// Unlike plain notifications, the drag handlers return values: DragDropStarted returns bool,
    /// while DragEntered and DragDropped return DragDropEffects.
    /// </summary>
    public interface IHtmlEditorAdaptorEvents
    {
        event HtmlNavigateEventHandler Navigate;

        event ReadyStateChangedHandler ReadyStateChanged;

        event UpdateUIHandler UpdateUI;

        event HtmlEventHandler HtmlEvent;

        event BeforeNavigateEventHandler BeforeNavigate;

        event BeforeShortcutEventHandler BeforeShortcut;

        event BeforePasteHandler BeforePaste;

        event EventHandler ContentChanged;

        event EventHandler DOMSubtreeModified;

        event DragEnteredHandler DragEntered;

        event DragDropStartedHandler DragDropStarted;

        event DragLeavedHandler DragLeaved;

        event DragDroppedHandler DragDropped;
    }

    /// <summary>
    /// The Before* events use HandledEventArgs, whose Handled flag a subscriber can set.
    /// </summary>
    public interface IHtmlEditorCopyPaste
    {
        void SetBrowser(FirefoxHtmlEditor browser);

        bool Copy();

        bool Paste();

        bool Cut();

        void DeleteSelection();

        void SetReplaceNbspWithTilde(bool replaceNbspWithTilde);

        /// <summary>
        /// Getter counterpart of SetReplaceNbspWithTilde.
        /// </summary>
        bool ReplaceNbspWithTilde();

        event HandledEventHandler BeforeCopy;

        event HandledEventHandler BeforeCut;

        event HandledEventHandler BeforePaste;
    }

    /// <summary>
    /// Has no access modifier, so it is internal to this assembly.
    /// </summary>
    interface IManuallyInvokedEventForwarder
    {
        void InvokeOnMouseDown(MouseEventArgs e);

        void InvokeOnDoubleClick();

        void InvokeOnMouseUp(MouseEventArgs e);

        void InvokeOnMouseMove(MouseEventArgs e);

        void ReportUnhandledException(Exception e);
    }

    /// <summary>
    /// Most text methods take a decoder for comment strings and a class-name filter that returns
    /// bool?, allowing three outcomes per class name.
    /// </summary>
    public interface ISelectionDetails
    {
        string SelectionType { get; }
        /// <summary>
        /// n is passed alongside the decoder and filter and sizes the context taken before the
        /// selection.
        /// </summary>
        string GetContextBeforeSelection(int n, Func<string, string> commentDecoder, Func<string, bool?> classNameFilter);
        string GetContextAfterSelection(int n, Func<string, string> commentDecoder, Func<string, bool?> classNameFilter);
        string GetSelectionText(Func<string, string> commentDecoder, Func<string, bool?> classNameFilter);
        string GetSelectionHtml();
        string GetRangeText(IHTMLTxtRange tr, Func<string, string> commentDecoder, Func<string, bool?> classNameFilter);
        bool DoesSelectionOrInsertionPointExist();
        bool DoesSelectionRangeExist();
        IHTMLElement GetSelectionAnchorElement();
        IEnumerable<IHTMLElement> GetPreviousElements();
        bool IsIPBeforeNewLine();
        IEnumerable<IHTMLElement> AllElementsInSelection();
        string GetContextBeforeRange(IHTMLTxtRange tr, int n, Func<string, string> commentDecoder, Func<string, bool?> classNameFilter);
        string GetContextAfterRange(IHTMLTxtRange tr, int n, Func<string, string> commentDecoder, Func<string, bool?> classNameFilter);
    }
}
