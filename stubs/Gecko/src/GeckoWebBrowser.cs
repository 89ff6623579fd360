// Stand-in for the Gecko HTML engine: the browser control and its window. It holds the document tree, loads HTML
// into it, runs scripts with a script interpreter, and raises the navigation and DOM events; it draws nothing.
using System;
using Gecko.Interop;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Gecko.Events;

namespace Gecko
{
	public partial class GeckoWebBrowser : Control
	{
		private GeckoDocument m_document;
		private GeckoWindow m_window;
		private readonly StandInWebBrowserFocus m_focus;
		private readonly StandInEditor m_editor;

		public GeckoWebBrowser()
		{
			m_editor = new StandInEditor(this);
			m_focus = new StandInWebBrowserFocus(this);
			// Like the engine, a new browser starts on an empty page before its first load.
			m_document = new GeckoDocument { Browser = this };
			m_document.Load("<html><head></head><body></body></html>");
			Url = new Uri("about:blank");
		}

		public GeckoDocument Document => m_document;

		public GeckoDomDocument DomDocument => m_document;

		public GeckoWindow Window => m_document == null ? null : (m_window ?? (m_window = new GeckoWindow(this)));

		public Uri Url { get; private set; }

		public bool NoDefaultContextMenu { get; set; }

		/// <summary>The engine's focus, window and docshell object.</summary>
		public nsIWebBrowserFocus WebBrowserFocus => m_focus;

		/// <summary>The engine's editor for the document, which tells its observers of edits.</summary>
		public nsIEditor Editor => m_document == null ? null : m_editor;

		public event EventHandler<GeckoNavigatingEventArgs> Navigating;
		public event EventHandler<GeckoNavigatedEventArgs> Navigated;
		public event EventHandler<GeckoDocumentCompletedEventArgs> DocumentCompleted;
		public event EventHandler<GeckoNavigationErrorEventArgs> NavigationError;

		public event EventHandler<DomKeyEventArgs> DomKeyDown;
		public event EventHandler<DomKeyEventArgs> DomKeyUp;
		public event EventHandler<DomKeyEventArgs> DomKeyPress;
		public event EventHandler<DomMouseEventArgs> DomMouseDown;
		public event EventHandler<DomMouseEventArgs> DomMouseUp;
		public event EventHandler<DomMouseEventArgs> DomMouseMove;
		public event EventHandler<DomMouseEventArgs> DomMouseScroll;
		public event EventHandler<DomMouseEventArgs> DomContextMenu;
		public event EventHandler<DomMouseEventArgs> DomClick;
		public event EventHandler<DomMouseEventArgs> DomDoubleClick;
		public event EventHandler<DomEventArgs> DomFocus;
		public event EventHandler<DomEventArgs> DomBlur;
		public event EventHandler<DomEventArgs> DomCompositionStart;
		public event EventHandler<DomEventArgs> DomCompositionEnd;
		public event EventHandler<DomDragEventArgs> DomDragEnter;
		public event EventHandler<DomDragEventArgs> DomDragLeave;
		public event EventHandler<DomDragEventArgs> DomDragStart;
		public event EventHandler<DomDragEventArgs> DomDrop;

		/// <summary>Loads the html as a document from the given address.</summary>
		public void LoadHtml(string content, string url = "about:blank")
		{
			LoadContent(content, url, "text/html");
		}

		public void LoadContent(string content, string url, string contentType)
		{
			var uri = new Uri(string.IsNullOrEmpty(url) ? "about:blank" : url);
			var navigating = new GeckoNavigatingEventArgs(uri);
			Navigating?.Invoke(this, navigating);
			if (navigating.Cancel)
				return;
			var document = new GeckoDocument { Browser = this };
			document.Load(content);
			if (m_document != null)
				m_document.Browser = null;
			m_document = document;
			Url = uri;
			RunPageScripts();
			m_editor.OnEdited();
			if (IsHandleCreated)
				Invalidate();
			Navigated?.Invoke(this, new GeckoNavigatedEventArgs(uri));
			DocumentCompleted?.Invoke(this, new GeckoDocumentCompletedEventArgs(uri));
		}

		/// <summary>Runs the page's inline scripts in order; a failing script is reported to the trace, as a console would.</summary>
		private void RunPageScripts()
		{
			foreach (var script in m_document.GetElementsByTagName("script").Where(e => !e.HasAttribute("src")).ToList())
			{
				try
				{
					Window.ScriptEngine.Execute(script.TextContent ?? "");
				}
				catch (Exception e) when (e is Jint.Runtime.JavaScriptException || e is Jint.Parser.ParserException)
				{
					System.Diagnostics.Trace.TraceWarning("Script error in page {0}: {1}", Url, e.Message);
				}
			}
		}

		/// <summary>Loads a file address into the document; any other address ends in a navigation error.</summary>
		public void Navigate(string url)
		{
			var uri = new Uri(url);
			if (uri.IsFile && System.IO.File.Exists(uri.LocalPath))
			{
				LoadContent(System.IO.File.ReadAllText(uri.LocalPath), url, "text/html");
				return;
			}
			if (uri.AbsoluteUri == "about:blank")
			{
				LoadContent("", url, "text/html");
				return;
			}
			var navigating = new GeckoNavigatingEventArgs(uri);
			Navigating?.Invoke(this, navigating);
			if (!navigating.Cancel)
				NavigationError?.Invoke(this, new GeckoNavigationErrorEventArgs(uri, unchecked((int)0x804B001E)));
		}

		/// <summary>Dispatches a DOM event to the matching Dom* event, as the engine does on user input.</summary>
		internal void RaiseDomEvent(string type, GeckoNode target, DomEventArgs e)
		{
			// A click on a check box toggles it, on a radio button chooses it (its group's others cleared), before the
			// click's handlers run; a handler that prevents the click undoes it, else the input's "change" event follows.
			var box = type == "click" && target is DOM.GeckoInputElement input && (input.Type == "checkbox" || input.Type == "radio") &&
				!input.HasAttribute("disabled") ? input : null;
			var group = box == null ? null : box.Type == "checkbox" ? new[] { box } : m_document.GetElementsByTagName("input")
				.OfType<DOM.GeckoInputElement>().Where(i => i == box || i.Type == "radio" && box.HasAttribute("name") && i.GetAttribute("name") == box.GetAttribute("name")).ToArray();
			bool[] wasChecked = group?.Select(i => i.Checked).ToArray();
			if (box != null)
				foreach (var i in group)
					i.Checked = box.Type == "checkbox" ? !i.Checked : i == box;
			switch (type)
			{
				case "click": OnDomClick((DomMouseEventArgs)e); break;
				case "dblclick": OnDomDoubleClick((DomMouseEventArgs)e); break;
				case "mousedown": OnDomMouseDown((DomMouseEventArgs)e); break;
				case "mouseup": OnDomMouseUp((DomMouseEventArgs)e); break;
				case "mousemove": OnDomMouseMove((DomMouseEventArgs)e); break;
				case "contextmenu": OnDomContextMenu((DomMouseEventArgs)e); break;
				case "keydown": OnDomKeyDown((DomKeyEventArgs)e); break;
				case "keyup": OnDomKeyUp((DomKeyEventArgs)e); break;
				case "keypress": OnDomKeyPress((DomKeyEventArgs)e); break;
				case "focus": OnDomFocus(e); break;
				case "blur": OnDomBlur(e); break;
			}
			if (type == "click" && !e.DefaultPrevented && target is DOM.GeckoAnchorElement anchor && !string.IsNullOrEmpty(anchor.Href))
				Navigate(anchor.Href);
			if (box != null && e.DefaultPrevented)
				for (int i = 0; i < group.Length; i++)
					group[i].Checked = wasChecked[i];
			else if (box != null && box.Checked != wasChecked[Array.IndexOf(group, box)])
				m_document.DispatchEvent("change", box);
			// A click on a label (not on its control) then clicks the label's control: its "for" element, else the input inside it.
			var label = type == "click" && !e.DefaultPrevented ? (target as GeckoHtmlElement ?? target.ParentElement) : null;
			while (label != null && label.LocalName != "label")
				label = label.Parent;
			var control = label == null ? null : label.HasAttribute("for") ? m_document.GetElementById(label.GetAttribute("for")) :
				label.GetElementsByTagName("input").FirstOrDefault();
			if (control != null && !control.IsInclusiveAncestorOf(target))
				control.Click();
		}

		protected virtual void OnDomClick(DomMouseEventArgs e) => DomClick?.Invoke(this, e);
		protected virtual void OnDomDoubleClick(DomMouseEventArgs e) => DomDoubleClick?.Invoke(this, e);
		protected virtual void OnDomMouseDown(DomMouseEventArgs e) => DomMouseDown?.Invoke(this, e);
		protected virtual void OnDomMouseUp(DomMouseEventArgs e) => DomMouseUp?.Invoke(this, e);
		protected virtual void OnDomMouseMove(DomMouseEventArgs e) => DomMouseMove?.Invoke(this, e);
		protected virtual void OnDomContextMenu(DomMouseEventArgs e) => DomContextMenu?.Invoke(this, e);
		protected virtual void OnDomKeyDown(DomKeyEventArgs e) => DomKeyDown?.Invoke(this, e);
		protected virtual void OnDomKeyUp(DomKeyEventArgs e) => DomKeyUp?.Invoke(this, e);
		protected virtual void OnDomKeyPress(DomKeyEventArgs e) => DomKeyPress?.Invoke(this, e);
		protected virtual void OnDomFocus(DomEventArgs e) => DomFocus?.Invoke(this, e);
		protected virtual void OnDomBlur(DomEventArgs e) => DomBlur?.Invoke(this, e);

		private readonly Dictionary<string, Action<string>> m_messageListeners = new Dictionary<string, Action<string>>();

		/// <summary>Listens for a message the page's script sends under the label.</summary>
		public void AddMessageEventListener(string eventName, Action<string> action)
		{
			m_messageListeners[eventName] = action;
		}

		public void RemoveMessageEventListener(string eventName)
		{
			m_messageListeners.Remove(eventName);
		}

		internal void OnDocumentModified()
		{
			m_editor.OnEdited();
			if (IsHandleCreated)
				Invalidate();
		}

		/// <summary>Times the control has been painted; the page itself draws nothing.</summary>
		internal ulong PaintCount { get; private set; }

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			PaintCount++;
		}

		/// <summary>Focus, window and docshell object of the browser: it shows nothing and is never busy.</summary>
		private class StandInWebBrowserFocus : nsIWebBrowserFocus, nsIBaseWindow, nsIDocShell, nsIContentViewer
		{
			private readonly GeckoWebBrowser m_browser;
			private bool m_visible;
			private float m_zoom = 1;
			private nsIDOMElement m_focused;

			public StandInWebBrowserFocus(GeckoWebBrowser browser)
			{
				m_browser = browser;
			}

			public void SetFocusedElementAttribute(nsIDOMElement element)
			{
				m_focused = element;
				(element as GeckoHtmlElement)?.Focus();
			}

			public nsIDOMElement GetFocusedElementAttribute() => m_focused ?? m_browser.Document?.ActiveElement;
			public mozIDOMWindowProxy GetFocusedWindowAttribute() => m_browser.ContainsFocus ? m_browser.Window : null;
			/// <summary>Takes the keyboard into the browser, as the engine gives its own window the focus.</summary>
			public void Activate()
			{
				if (!m_browser.ContainsFocus)
					m_browser.Focus();
			}

			public void Deactivate() { }
			public void SetVisibilityAttribute(bool visible) => m_visible = visible;
			public uint GetBusyFlagsAttribute() => 0;
			public nsIContentViewer GetContentViewerAttribute() => this;
			public void SetFullZoomAttribute(float zoom) => m_zoom = zoom;
		}

		/// <summary>
		/// The document's editor. The changes made before the program next goes idle make one edit: its observers hear
		/// of it once, and one undo step returns the document to the state before it.
		/// </summary>
		private class StandInEditor : nsIEditor
		{
			private readonly GeckoWebBrowser m_browser;
			private readonly List<nsIEditorObserver> m_observers = new List<nsIEditorObserver>();
			private readonly Stack<string> m_undo = new Stack<string>();
			private string m_current;
			private GeckoDocument m_document;
			private bool m_undoing;
			private bool m_editOpen;

			public StandInEditor(GeckoWebBrowser browser)
			{
				m_browser = browser;
			}

			public void AddEditorObserver(nsIEditorObserver observer) => m_observers.Add(observer);

			public void RemoveEditorObserver(nsIEditorObserver observer) => m_observers.Remove(observer);

			private string Snapshot() => m_browser.Document?.Body?.InnerHtml;

			internal void OnEdited()
			{
				if (m_document != m_browser.Document)
				{
					CloseEdit(null, EventArgs.Empty);
					m_document = m_browser.Document;
					m_undo.Clear();
					m_current = Snapshot();
					return;
				}
				if (m_undoing || m_editOpen)
					return;
				m_editOpen = true;
				m_undo.Push(m_current);
				Application.Idle += CloseEdit;
			}

			private void CloseEdit(object sender, EventArgs e)
			{
				Application.Idle -= CloseEdit;
				if (!m_editOpen)
					return;
				m_editOpen = false;
				var now = Snapshot();
				if (now == m_undo.Peek())
				{
					m_undo.Pop();
					return;
				}
				m_current = now;
				foreach (var observer in m_observers.ToArray())
					observer.EditAction();
			}

			public void CanUndo(ref bool isEnabled, ref bool canUndo)
			{
				isEnabled = true;
				canUndo = m_document == m_browser.Document && m_undo.Count > 0;
			}

			public void Undo(uint count)
			{
				CloseEdit(null, EventArgs.Empty);
				var body = m_browser.Document?.Body;
				if (body == null || m_document != m_browser.Document)
					return;
				for (; count > 0 && m_undo.Count > 0; count--)
				{
					m_current = m_undo.Pop();
					m_undoing = true;
					try
					{
						body.InnerHtml = m_current;
					}
					finally
					{
						m_undoing = false;
					}
				}
				foreach (var observer in m_observers.ToArray())
					observer.EditAction();
			}
		}
	}

	/// <summary>The browser's window: its document, selection and scroll position.</summary>
	public class GeckoWindow : mozIDOMWindowProxy, mozIDOMWindow, nsIWebBrowserPrint
	{
		private readonly GeckoWebBrowser m_browser;
		private GeckoSelection m_selection;

		internal GeckoWindow(GeckoWebBrowser browser)
		{
			m_browser = browser;
		}

		/// <summary>Wraps a window object the engine handed out (here always a window already).</summary>
		public GeckoWindow(object domWindow)
		{
			m_browser = (domWindow as GeckoWindow)?.m_browser;
			m_selection = (domWindow as GeckoWindow)?.Selection;
		}

		public GeckoDocument Document => m_browser?.Document;

		private Jint.Engine m_scriptEngine;
		private GeckoDocument m_scriptDocument;

		/// <summary>
		/// The script engine of the window's current document, made when first needed. Scripts reach the DOM objects'
		/// members under their names with a lower-case first letter (childNodes, cloneContents, ...).
		/// </summary>
		internal Jint.Engine ScriptEngine
		{
			get
			{
				var document = Document;
				if (document == null)
					return null;
				if (m_scriptEngine == null || m_scriptDocument != document)
				{
					m_scriptDocument = document;
					m_scriptEngine = new Jint.Engine();
					m_scriptEngine.SetValue("window", this);
					m_scriptEngine.SetValue("document", document);
					m_scriptEngine.Execute("var Node = { ELEMENT_NODE: 1, TEXT_NODE: 3, COMMENT_NODE: 8, DOCUMENT_NODE: 9, DOCUMENT_FRAGMENT_NODE: 11, " +
						"DOCUMENT_POSITION_DISCONNECTED: 1, DOCUMENT_POSITION_PRECEDING: 2, DOCUMENT_POSITION_FOLLOWING: 4, " +
						"DOCUMENT_POSITION_CONTAINS: 8, DOCUMENT_POSITION_CONTAINED_BY: 16 };");
				}
				return m_scriptEngine;
			}
		}

		public GeckoSelection GetSelection() => Selection;

		public GeckoSelection Selection => Document == null ? null : (m_selection ?? (m_selection = new GeckoSelection(this)));

		public mozIDOMWindowProxy DomWindow => this;

		public mozIDOMWindowProxy Content => this;

		public string Name { get; set; }

		public int ScrollX { get; private set; }

		public int ScrollY { get; private set; }

		/// <summary>Times the window was painted.</summary>
		public ulong MozPaintCount => m_browser?.PaintCount ?? 0;

		public void ScrollTo(int x, int y)
		{
			ScrollX = x;
			ScrollY = y;
		}

		/// <summary>Nothing is drawn, so nothing goes to a printer; the listener hears at once that printing stopped.</summary>
		public void Print(nsIPrintSettings settings, nsIWebProgressListener listener)
		{
			const uint STATE_STOP = 0x00000010, STATE_IS_DOCUMENT = 0x00020000;
			listener?.OnStateChange(null, null, STATE_STOP | STATE_IS_DOCUMENT, 0);
		}

		public void ScrollBy(int x, int y) => ScrollTo(ScrollX + x, ScrollY + y);

		/// <summary>Nothing is laid out, so the page never reaches past the window.</summary>
		public int ScrollMaxY => 0;

		public void ScrollByLines(int lines)
		{
		}

		public override bool Equals(object obj) => obj is GeckoWindow w && w.m_browser == m_browser;

		public override int GetHashCode() => m_browser?.GetHashCode() ?? 0;
	}
}

namespace Gecko
{
	/// <summary>Takes pictures of the browser's page. Nothing is drawn, so a picture is blank.</summary>
	public class ImageCreator
	{
		private readonly GeckoWebBrowser m_browser;

		public ImageCreator(GeckoWebBrowser browser)
		{
			m_browser = browser;
		}

		/// <summary>A PNG picture of the given part of the page.</summary>
		public byte[] CanvasGetPngImage(uint xOffset, uint yOffset, uint width, uint height)
		{
			using (var bitmap = new System.Drawing.Bitmap((int)Math.Max(1, width), (int)Math.Max(1, height)))
			using (var stream = new System.IO.MemoryStream())
			{
				bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
				return stream.ToArray();
			}
		}
	}
}
