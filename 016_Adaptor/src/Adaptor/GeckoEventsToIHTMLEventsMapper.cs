using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Adaptor.GeckoExtensions;
using Gecko;
using Gecko.DOM;
using Gecko.Events;
using Gecko.WebIDL;
using quavitra;
using PtxUtils.UI.Winforms;
using PtxUtils;


namespace Adaptor
{
	/// <summary>
	/// Designed to map Events that Gecko raises to IHTMLEditor calls consumed by HtmlEditor.NET.
	/// This class looks up the DOM to get event params of interest and also fires related events.
	/// We also have some workarounds for bugs in Gecko that disregard the XULRunner specs
	/// and cause HtmlEditor.NET difficulty.
	/// </summary>
	public class GeckoEventsToIHTMLEventsMapper : IHtmlEditorAdaptorEvents
	{
		#region Event handlers copied from IDispatchEvents

		/// <summary>
		/// These interface events keep no subscribers: add and remove ignore the handler, so
		/// nothing subscribed here is ever raised.
		/// </summary>
		public event HtmlNavigateEventHandler Navigate
		{
			add {}
			remove {}
		}

		public event ReadyStateChangedHandler ReadyStateChanged
		{
			add {}
			remove {}
		}

		public event UpdateUIHandler UpdateUI
		{
			add {}
			remove {}
		}

		public event BeforeShortcutEventHandler BeforeShortcut
		{
			add {}
			remove {}
		}

		public event BeforePasteHandler BeforePaste
		{
			add {}
			remove {}
		}

		public event EventHandler ContentChanged
		{
			add {}
			remove {}
		}

		public event EventHandler DOMSubtreeModified
		{
			add {}
			remove {}
		}

		public event DragEnteredHandler DragEntered
		{
			add {}
			remove {}
		}

		public event GetDropTypeHandler GetDropType
		{
			add {}
			remove {}
		}

		public event DragDropStartedHandler DragDropStarted
		{
			add {}
			remove {}
		}

		public event DragLeavedHandler DragLeaved
		{
			add {}
			remove {}
		}

		public event DragDroppedHandler DragDropped
		{
			add {}
			remove {}
		}
		#endregion

		#region Events actually used by HtmlEditor.NET

		/// <summary>
		/// Something relevant happened in the HTML.
		/// </summary>
		public event HtmlEventHandler HtmlEvent;

		/// <summary>
		/// Called when gecko is about to navigate to a new web page.
		///
		/// In general HtmlEditor.NET will display the entire page in Gecko
		/// but will handle a couple of spcial cases.
		/// </summary>
		public event BeforeNavigateEventHandler BeforeNavigate;
		#endregion


		/// <summary>
		/// Owns the editor only for event subscription; every handler below reads state and back
		/// references through it.
		/// </summary>
		private readonly FirefoxHtmlEditor _firefoxHtmlEditor;
		/// <summary>
		/// Built in the constructor; it calls back into DoEvent with a synthesized keypress, so it
		/// must be created after the event subscriptions.
		/// </summary>
		private readonly Keyman9KeyPressEmitterDetection _Keyman9KeyPressEmitterDetection;
		//The list callback when there is a HTMLEvent raise
		private readonly List<IHTMLEditDesigner> _editDesignerCollection = new List<IHTMLEditDesigner>();
		// We need to ignore keyup event for menu key if there is no menu key down event.
		// Because FirefoxHtmlEditor will get WM_KEYDOWN,Alt event from infocard selection dialog box
		// if user use tabkey to navigate to OK button and then press enter.
		private bool _ignoreMenuKeyUp;
		/// <summary>
		/// Drops an event that follows one already consumed, e.g. the keypress after a keydown that
		/// an accelerator handled.
		/// </summary>
		private NextEventDropper m_nextEventDropper = new NextEventDropper();


		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="firefoxHtmlEditor">The class that sends events to this class</param>
		public GeckoEventsToIHTMLEventsMapper(FirefoxHtmlEditor firefoxHtmlEditor)
		{
			_firefoxHtmlEditor = firefoxHtmlEditor;
			_firefoxHtmlEditor.DomCompositionStart += HandleDomCompositionStart;
			_firefoxHtmlEditor.DomCompositionEnd += HandleDomCompositionEnd;
			_firefoxHtmlEditor.DomContextMenu += HandleDomContextMenu;
			_firefoxHtmlEditor.DomKeyDown += HandleDomKeyDown;
			_firefoxHtmlEditor.DomKeyUp += HandleDomKeyUp;
			_firefoxHtmlEditor.DomKeyPress += HandleDomKeyPress;
			_firefoxHtmlEditor.DomMouseDown += HandleDomMouseDown;
			_firefoxHtmlEditor.DomMouseUp += HandleDomMouseUp;
			_firefoxHtmlEditor.DomMouseScroll += HandleDomMouseScroll;
			_firefoxHtmlEditor.DomClick += HandleDomClick;
			_firefoxHtmlEditor.DomFocus += HandleDomFocus;
			_firefoxHtmlEditor.DomBlur += HandleDomBlur;
			_firefoxHtmlEditor.DomMouseMove += HandleDomMouseMove;
			_firefoxHtmlEditor.DomDoubleClick += HandleDomDoubleClick;
			_firefoxHtmlEditor.DomDragEnter += HandleDomDragEnter;
			_firefoxHtmlEditor.DomDragLeave += HandleDomDragLeave;
			_firefoxHtmlEditor.DomDragStart += HandleDomDragStart;
			_firefoxHtmlEditor.DomDrop += HandleDomDrop;
			// When SimulateBeforeNaviage is set, link and submit clicks raise BeforeNavigate in
			// HandleDomClick instead, so Navigating is not hooked as well.
			if (!_firefoxHtmlEditor.SimulateBeforeNaviage)
				_firefoxHtmlEditor.Navigating += HandleNavigating;

			// Synthesized keypresses take the same DoEvent path as real ones, so designers and the
			// dropper see them in the same order.
			_Keyman9KeyPressEmitterDetection = new Keyman9KeyPressEmitterDetection(_firefoxHtmlEditor,
				(e, c) => DoEvent(new AdaptorHTMLEventObj
					{
						keyCode = c,
						EventType = "keypress"
					}, e ));
		}

		/// <summary>
		/// Decides whether Gecko may navigate. Reloading the current document or a null target
		/// passes unchanged; a load before the editor is ready is cancelled; otherwise the owner
		/// decides and non-file targets are cancelled regardless.
		/// </summary>
		private void HandleNavigating(object sender, GeckoNavigatingEventArgs geckoNavigatingEventArgs)
		{
			try
			{
				string url = ((FirefoxHtmlEditor) sender).LoadingDocumentsURL;
				// We really mean to compare strings here, not URIs!
				if (url == "about:memory")
					return;
				// The current URL is compared against three spellings of the target because the
				// stored string may match any one of them.
				if (geckoNavigatingEventArgs.Uri == null || url == geckoNavigatingEventArgs.Uri.AbsoluteUri ||
					url == geckoNavigatingEventArgs.Uri.ToString() || url == geckoNavigatingEventArgs.Uri.LocalPath)
				{
					return;
				}
				if (!((FirefoxHtmlEditor)sender).IsReady)
				{
					// We're internally loading the file into Gecko okay?
					geckoNavigatingEventArgs.Cancel = true;
					return;
				}

				// The owner's answer is kept only for file URIs; the next check overrides it for
				// any other scheme.
				geckoNavigatingEventArgs.Cancel = InvokeBeforeNavigate(geckoNavigatingEventArgs.Uri.AbsoluteUri, null);
				if (!geckoNavigatingEventArgs.Uri.IsFile)
				{
					// cancel navigation to anything that is not a local file
					geckoNavigatingEventArgs.Cancel = true;
				}
			}
			catch (Exception ex)
			{
				// Exceptions are reported and traced but not rethrown, so Gecko goes on with
				// whatever Cancel was last set to.
				_firefoxHtmlEditor?.AdaptorBackReference?.ReportUnhandledException(ex);
				Trace.TraceError("Error in HandleNavigating: {0}", ex);
			}
		}

		#region AdaptorCallBack Collection IHTMLEditDesigner Functions

		///
		public void SetEditDesigner(IHTMLEditDesigner ds)
		{
			// A designer is registered at most once, so it never gets the same callback twice for
			// one event.
			if (!_editDesignerCollection.Contains(ds))
				_editDesignerCollection.Add(ds);
		}

		///
		public void ClearEditDesigners()
		{
			_editDesignerCollection.Clear();
		}
		#endregion

		// Acts as a middle man, sending all events to the event handlers that FirefoxHtmlEditor is hooked into
		// with no further interference.
		private void DoEvent(AdaptorHTMLEventObj htmlEventObj, DomEventArgs geckoEvent)
		{
			// A dropped event is marked handled and no designer or HtmlEvent subscriber sees it.
			if (m_nextEventDropper.BeforeEvent(htmlEventObj))
			{
				geckoEvent.Handled = true;
				return;
			}

			// Funny things going on with Shift DEL (after Ekaya hijacks ctrl-home and Ctrl-End)
			// cf OLE Help:
			/* If a child window passes an accelerator keystroke to the host application's
			 * accelerator table, it should return zero (FALSE) without passing the keystroke
			 * to TranslateMessage or DispatchMessage.
			 *
			 * An application receiving an accelerator message from an embedded object
			 * should not process the message, that is, it should not translate or dispatch
			 * the message.
			 *
			 * Keystroke processing within the container's TranslateAccelerator method
			 * usually requires that the container follow these steps:
			 *    1  Determine whether or not the window passing the keystroke message is
			 *       the WM_DIALOGBOX active window. The best way to determine this is to
			 *       have the container registered as an OLE drop target by using the
			 *       IOleInPlaceSite::GetWindowContext member function.
			 *    2  If the container determines that an object is active, it next checks
			 *       whether the embedded object's message is an accelerator in it's own table.
			 *    3  If the keystroke represents an accelerator that is in the container's
			 *       table, it executes the command and returns zero (FALSE) without passing
			 *       the keystroke on.
			 *    4  If the keystroke does not represent an accelerator in the container's
			 *       table, it must determine whether the keystroke represents a command for
			 *       the embedded object or could possibly represent a dialog box navigation
			 *       (for example, TAB or RETURN). If so, it must pass the keystroke to the
			 *       embedded object by calling IOleInPlaceObject::TranslateAccelerator and
			 *       must return that object's return value.
			 *       If the keystroke is not intended for the container or the embedded object,
			 *       it passes the message to WM_DIALOGBOX
			 *       TranslateMessage or DispatchMessage.
			 *       TranslateMessage translates virtual-key messages
			 *       into character messages. DispatchMessage Dispatches a message to a window
			 *       procedure. It is typically used to dispatch a message retrieved by the
			 *       GetMessage function. */

			if (htmlEventObj.EventType == "keydown")
			{
				// Accelerators run only for keydown and before PreHandleEvent, matching the
				// container-first order quoted above.
				CallTranslateAcceleratorOnEditDesigners(htmlEventObj, geckoEvent);
				// The accelerator result is passed to the dropper here because
				// CallPreHandleEventOnEditDesigners assigns geckoEvent.Handled afresh and would
				// replace it.
				if (geckoEvent.Handled)
					m_nextEventDropper.KeyDownWasHandledByAccelerator(htmlEventObj);
			}

			CallPreHandleEventOnEditDesigners(htmlEventObj, geckoEvent);

			InvokeHtmlEvent(htmlEventObj);

			// The dropper looks at Handled after subscribers ran, so it sees the designers'
			// pre-handle result.
			m_nextEventDropper.AfterEvent(htmlEventObj, geckoEvent);

			CallPostHandleEventOnEditDesigners(htmlEventObj, geckoEvent);

			CallPostEditorEventNotifyOnEditDesigners(htmlEventObj, geckoEvent);
		}

		#region Generic Code to Call IHTMLEditDesigner virtual Functions

		/// <summary>
		/// Designers are asked in registration order; the first one returning 0 (S_OK) consumes the
		/// event and later ones are not called. Handled is always assigned, so it becomes false if
		/// none returns 0.
		/// </summary>
		private void CallPreHandleEventOnEditDesigners(AdaptorHTMLEventObj htmlEventObj, DomEventArgs geckoEvent)
		{
			bool handled = false;
			// Iterates over a copy so a designer can add or clear designers from inside its
			// callback.
			foreach (IHTMLEditDesigner list in _editDesignerCollection.ToArray())
			{
				handled |= (list.PreHandleEvent(0, htmlEventObj) == 0);
				if (handled)
					break;	// no need to continue with others calling IHTMLEditDesigner
			}
			geckoEvent.Handled = handled;
		}

		private void CallPostHandleEventOnEditDesigners(AdaptorHTMLEventObj htmlEventObj, DomEventArgs geckoEvent)
		{
			// Any() stops at the first designer returning 0, so later designers do not get
			// PostHandleEvent for that event. Handled is only ever set to true here, never
			// cleared.
			if (_editDesignerCollection.Any(list => list.PostHandleEvent(0, htmlEventObj) == 0))
			{
				geckoEvent.Handled = true;
			}
		}

		private void CallPostEditorEventNotifyOnEditDesigners(AdaptorHTMLEventObj htmlEventObj, DomEventArgs geckoEvent)
		{
				if (_editDesignerCollection.Any(list => list.PostEditorEventNotify(0, htmlEventObj) == 0))
			{
				geckoEvent.Handled = true;
			}
		}

		private void CallTranslateAcceleratorOnEditDesigners(AdaptorHTMLEventObj htmlEventObj, DomEventArgs geckoEvent)
		{
			// Same short-circuit rule: once one designer claims the accelerator, the rest are not
			// asked.
			if (_editDesignerCollection.Any(list => list.TranslateAccelerator(0, htmlEventObj) == 0))
			{
				geckoEvent.Handled = true;
			}
		}
		#endregion

		#region  Conversion functions
		/// <summary>
		/// Maps to the IE button bit values: left 1, right 2, middle 4. Any other button throws,
		/// which the calling handler reports and rethrows.
		/// </summary>
		private static int ConvertGeckoButtonValueToIHTMLEventObjButtonValue(GeckoMouseButton button)
		{
			switch (button)
			{
				case GeckoMouseButton.Left:
					return 1;
				case GeckoMouseButton.Right:
					return 2;
				case GeckoMouseButton.Middle:
					return 4;
				default:
					throw new NotImplementedException(String.Format("Unexpected button value {0}", button));
			}
		}

		private static void ConvertMouseCoords(DomMouseEventArgs e, AdaptorHTMLEventObj htmlEventObj)
		{
			// We can't quite predict where to find the cursor since what Gecko calls "client" coordinates are based on the
			// document origin, which may not matter.
			htmlEventObj.ScreenX = e.ScreenX;
			htmlEventObj.ScreenY = e.ScreenY;

			htmlEventObj.ClientX = e.ClientX;
			htmlEventObj.ClientY = e.ClientY;
		}

		private static void ConvertModifierKeys(DomMouseEventArgs e, AdaptorHTMLEventObj htmlEventObj)
		{
			htmlEventObj.AltKey = e.AltKey;
			htmlEventObj.CtrlKey = e.CtrlKey;
			htmlEventObj.ShiftKey = e.ShiftKey;
		}

		/// <summary>
		/// The source element is left unset when there is no target or the document has no body
		/// yet, e.g. during loading.
		/// </summary>
		private void SetSrcElement(DomEventArgs e, AdaptorHTMLEventObj htmlEventObj)
		{
			if (e.Target != null && _firefoxHtmlEditor.Document.Body != null)
			{
				htmlEventObj.SrcElement = HTMLElementAdaptor.CreateElementAdaptor(_firefoxHtmlEditor, (GeckoHtmlElement)e.Target.CastToGeckoElement());

			}
		}

		private static void ConvertModifierKeys(DomKeyEventArgs e, AdaptorHTMLEventObj htmlEventObj)
		{
			htmlEventObj.AltKey = e.AltKey;
			htmlEventObj.CtrlKey = e.CtrlKey;
			htmlEventObj.ShiftKey = e.ShiftKey;
		}

		private static MouseButtons ConvertGeckoButtonValueToMouseButtonsValue(GeckoMouseButton button)
		{
			switch (button)
			{
				case GeckoMouseButton.Left:
					return MouseButtons.Left;
				case GeckoMouseButton.Right:
					return MouseButtons.Right;
				case GeckoMouseButton.Middle:
					return MouseButtons.Middle;
				default:
					throw new NotImplementedException(String.Format("Unexpected button value {0}", button));
			}
		}
		#endregion

		/// <summary>
		/// Forward delete next to an invisible annotation or a non-editable node inside editable
		/// content removes that node directly. Only a collapsed caret in editable content at the
		/// end of a text node, or in an element, is handled.
		/// </summary>
		private void WorkaroundFirefoxDeleteKeyBug(DomKeyEventArgs e)
		{
			// Developing Case: ①<br>②, Expecting: ①②<br>, Got: ①<br>
			// <http://bugzilla.mozilla.org/show_bug.cgi?id=351746>
			GeckoSelection sel = _firefoxHtmlEditor.Window.Selection;
			if (!sel.IsCollapsed)
				return;
			if (!_firefoxHtmlEditor.IsNodeEditable(sel.AnchorNode))
				return;
			if (sel.AnchorNode.IsTextNode() && sel.AnchorOffset < sel.AnchorNode.GetNodeLength())
				return;

			GeckoNode nextNode;
			// Inside an element the offset counts children, so the node before the caret is child
			// offset-1; e.g. offset 2 means the caret sits after child 1, whose following node is
			// the one to delete.
			if (!(sel.AnchorNode is GeckoHtmlElement) || sel.AnchorOffset == 0)
			{
				// Expected, handle Windows IE behavior
				nextNode = sel.AnchorNode.GetDocumentOrderNextNode();
			}
			else
			{
				GeckoHtmlElement anchorNode = (GeckoHtmlElement) sel.AnchorNode;
				// Bug (Special case), handle Gecko behavior
				GeckoNode targetNode = anchorNode.ChildNodes[(uint) (sel.AnchorOffset - 1)];
				nextNode = targetNode.GetDocumentOrderNextNode();
			}

			if (nextNode == null)
				return;

			// Whitespace annotations are removed as a whole so the caret does not stop inside
			// them.
			if (WorkaroundFirefoxDeleteInvisibleChar(nextNode))
			{
				nextNode.ParentElement.RemoveChild(nextNode);
				_firefoxHtmlEditor.InvokeContentChanged();
				// PreventDefault stops Gecko's own delete, which would otherwise remove a second
				// character after the node removal.
				e.PreventDefault();
			}
			else if (!_firefoxHtmlEditor.IsNodeEditable(nextNode) && _firefoxHtmlEditor.IsNodeEditable(nextNode.ParentNode))
			{
				nextNode.ParentElement.RemoveChild(nextNode);
				_firefoxHtmlEditor.InvokeContentChanged();
				e.PreventDefault();
			}
		}

		// Possible known bugs:
		// transition from text node to an <img /> tag
		private void WorkaroundFirefoxBackspaceKeyBug(DomKeyEventArgs e)
		{
			// Developing Case: <br>① then Backspace, Expecting: <br>, Got: <br>①
			GeckoSelection sel = _firefoxHtmlEditor.Window.Selection;
			if (!sel.IsCollapsed)
				return;
			if (!_firefoxHtmlEditor.IsNodeEditable(sel.AnchorNode))
				return;
			if (sel.AnchorNode.IsTextNode() && sel.AnchorOffset > 0)
				return;

			GeckoNode node = null;
			if (!(sel.AnchorNode is GeckoHtmlElement))
				node = sel.AnchorNode.GetDocumentOrderPreviousNode();

			// A preceding comment node stands for its parent, so the parent is what gets tested
			// and removed.
			if (node != null && node.NodeType == NodeType.Comment)
				node = node.ParentNode;
			if (node == null)
				return;

			if (WorkaroundFirefoxDeleteInvisibleChar(node))
			{
				node.ParentElement.RemoveChild(node);
				_firefoxHtmlEditor.InvokeContentChanged();
				e.PreventDefault();
			}
		}

		// This method handles a bug in XULRunner that fails to recognize the ZWJ and ZWNJ characters
		// and allow the cursor to move past them
		// But also handles HiddenChars and Directionality characters that have similar cursor behaviour
		// The ZWJ and ZWNJ characters both are associated with Arabic features, and have different usage
		// patterns. They're added under an <annotation> element in the HTML body.
		// Additional fix attempts in XULRunner Bugzilla:
		// http://bugzilla.mozilla.org/show_bug.cgi?id=745132
		private void WorkaroundFirefoxZWNJAndZWJBehaviour(DomKeyEventArgs e, bool left)
		{
			GeckoSelection sel = _firefoxHtmlEditor.Window.Selection;

			if (!sel.IsCollapsed)
				return;
			if (!_firefoxHtmlEditor.IsNodeEditable(sel.AnchorNode))
				return;
			if (!sel.AnchorNode.IsTextNode())
				return;

			GeckoNode node = sel.AnchorNode;
			int offset = (int)sel.AnchorOffset;
			string textContent = node.TextContent;
			int length = node.TextContent.Length;

			// Find out what direction is most natural, LTR or RTL
			string nodeDir = ((GeckoHtmlElement)node.ParentElement).ComputedStyle.GetPropertyValue("direction");

			if (!String.IsNullOrEmpty(nodeDir))
			{
				nodeDir = nodeDir.ToLowerInvariant();
				if (nodeDir.Contains("rtl"))
					left = !left;
			}

			if (left) // If the cursor is moving to the left
			{
				// At offset 0 there is no character to inspect in this node, so only a
				// neighbouring annotation can apply.
				if (offset < 1)
				{
					if (AdjustOffsetForHiddenCharsAnnotated(sel, node, false))
						e.PreventDefault();
					return;
				}
				char c = textContent[offset - 1];

				// If the character prior to the cursor is a direction character and we're in an
				// LTR context, or the character we're moving past is a direction character and we're in
				// an RTL context, we jump past it to the left, and then again to the character before.
				if (AdjustOffsetForDirectionChars(textContent, sel, node, offset, false))
					e.PreventDefault();

				if (AdjustOffsetForHiddenChars(c, sel, node, offset - 1))
				{
					e.PreventDefault();
				}
			}
			else // cursor is moving to the right
			{
				// At the end of the node the caret can only move on through an annotation to the
				// next sibling.
				if (offset == length && AdjustOffsetForHiddenCharsAnnotated(sel, node, true))
					e.PreventDefault();

				// The character after the caret is read from offset+1, so at least two characters
				// must follow the caret.
				if (offset + 1 >= length)
					return;
				char c = textContent[offset + 1];

				if (AdjustOffsetForDirectionChars(textContent, sel, node, offset, true))
					e.PreventDefault();

				if (AdjustOffsetForHiddenChars(c, sel, node, offset + 1))
				{
					e.PreventDefault();
				}
			}
		}
		// This method advances or rewinds the cursor past the hidden character
		private bool AdjustOffsetForHiddenChars(char c, GeckoSelection selection, GeckoNode node, int offset)
		{
			// U+200C is ZWNJ and U+200D is ZWJ; any other character leaves the selection alone.
			if (c == '\u200c' || c == '\u200d')
			{
				var range = selection.GetSafeRange().CloneRange();
				if (range == null)
					return false;
				// The text node is split so the caret sits at the end of a separate node, where
				// Gecko cannot place it on the joiner.
				range = SplitTextNodeAndSetOffset(range, node, offset);
				selection.RemoveAllRanges();
				selection.AddRange(range);
				return true;
			}
			return false;
		}

		// This method advances or rewinds the cursor past the directionality character
		private bool AdjustOffsetForDirectionChars(string textContent, GeckoSelection selection, GeckoNode node, int offset, bool movePast)
		{
			// If we're in Whitespace annotation, the offset may not accurately reflect
			// the character the cursor is sitting on.
			if (node.IsNodeWhitespaceAnnotation() || String.IsNullOrEmpty(textContent) || offset >= textContent.Length)
				return false;

			char curChar = textContent[offset];
			char nextChar = movePast ? textContent[offset + 1] : textContent[offset - 1];

			// Moving forward skips U+200E (LRM) after the caret, or U+200F (RLM) at the caret;
			// moving backward skips U+200F or U+200E before the caret.
			if ((movePast && nextChar == '\u200e') || (!movePast && nextChar == '\u200f') // Left-to-Right if Moving Past, or Right-to-Left if Moving Before
				 || (movePast && curChar == '\u200f') || (!movePast && nextChar == '\u200e'))
			{
				var range = selection.GetSafeRange().CloneRange();
				if (range != null)
				{
					// The caret is collapsed one place over, to offset+1 forward or offset-1
					// backward.
					int tempOffset = movePast ? (offset + 1) : (offset - 1);
					range.SetEnd(node, (uint)tempOffset);
					range.SetStart(node, (uint)tempOffset);
					selection.RemoveAllRanges();
					selection.AddRange(range);
					return true;
				}
			}
			return false;
		}

		// If we're sitting in the gap before or after a hidden annotation, set the cursor in the text node next to
		// the annotation
		private bool AdjustOffsetForHiddenCharsAnnotated(GeckoSelection selection, GeckoNode node, bool movePast)
		{
			// Looks one sibling over for a whitespace annotation, then one more for a non-empty
			// node to move into.
			node = movePast ? node.NextSibling : node.PreviousSibling;
			if (node.IsNodeWhitespaceAnnotation())
			{
				node = movePast ? node.NextSibling : node.PreviousSibling;
				if (node != null && node.TextContent.Length > 0)
				{
					// If we find an annotated character next to our cursor, move past it by
					// using the text range and the move command
					if (_firefoxHtmlEditor.HtmlDocument2.GetSelection().createRange() is IHTMLTxtRange rng)
					{
						if (movePast)
							rng.move("character", 1);
						else
							rng.move("character", -1);
						rng.select();
						return true;
					}
				}
			}

			return false;
		}


		private bool WorkaroundFirefoxDeleteInvisibleChar(GeckoNode node)
		{
			if (node.IsNodeWhitespaceAnnotation())
				return true;
			return false;
		}

		/// <summary>
		/// Splits node at offset and collapses range at the end of the new first part. E.g. "abXcd"
		/// at offset 2: a new node "ab" is inserted before, the original becomes "Xcd", and the
		/// caret is placed at offset 2 in "ab".
		/// </summary>
		private GeckoRange SplitTextNodeAndSetOffset(GeckoRange range, GeckoNode node, int offset)
		{
			GeckoNode newNode = _firefoxHtmlEditor.Document.CreateTextNode(node.TextContent.Substring(0, offset));
			node.TextContent = node.TextContent.Substring(offset);
			node.ParentElement.InsertBefore(newNode, node);

			range.SetEnd(newNode, (uint)offset);
			range.SetStart(newNode, (uint)offset);

			return range;
		}

		// When double-clicking some characters in a Urdu text sentence in an HTML node
		// It's possible to end up with a range that doesn't include the whole text string
		// i.e. range is from 0 to n-1 characters in a text string containing n charactes
		// Setting the selection node ans its offsets fixes this problem
		internal void WorkaroundFirefoxDoubleClickTextSelectionBug()
		{
			GeckoSelection sel = _firefoxHtmlEditor.Window.Selection;

			// This bug occurs only when we have a non-collapsed selection (a selection containing text)
			if (sel.IsCollapsed)
				return;

			// Let's limit this fix to text/text selections only
			if (!sel.AnchorNode.IsTextNode() && !sel.FocusNode.IsTextNode())
				return;

			GeckoNode anchorNode = sel.AnchorNode;
			GeckoNode focusNode = sel.FocusNode;  // We use this one

			GeckoRange oRange = sel.GetSafeRange();
			if (oRange == null)
				return;

			GeckoNode selectionTextNode = anchorNode;
			int startOffset = (int)oRange.StartOffset;
			int endOffset = (int)oRange.EndOffset;

			// When the selection spans two nodes and the anchor sits at the end of its node, the
			// word is taken from the following text node starting at 0; otherwise it ends at the
			// end of the anchor's node.
			if (!anchorNode.Equals(focusNode))
			{
				if (sel.AnchorOffset == anchorNode.GetNodeLength() && focusNode.IsTextNode() && Equals(anchorNode.GetDocumentOrderNextTextNode(), focusNode))
				{
					selectionTextNode = focusNode;
					startOffset = 0;
				}
				else if (sel.AnchorOffset == anchorNode.GetNodeLength())
				{
					selectionTextNode = anchorNode.GetDocumentOrderNextTextNode();
					startOffset = 0;
				}
				else
				{
					// more complicated selection structure, bail and possibly produce an incorrect result
					if (focusNode.IsTextNode() && sel.FocusOffset != 0)
						return;
					endOffset = selectionTextNode.GetNodeLength();
				}
			}

			if (selectionTextNode == null)
				return;

			string nodeTextContent = selectionTextNode.TextContent;
			int newStartOffset = ExtendStartOffset(startOffset, nodeTextContent);
			int newEndOffset = ExtendEndOffset(endOffset, nodeTextContent);

			// Each range end is only set if it changed and is within the node; failures are
			// ignored because the selection is still usable.
			if ((newStartOffset != (long)oRange.StartOffset) && newStartOffset >= 0 && newStartOffset <= nodeTextContent.Length)
			{
				ErrorUtils.IgnoreErrors("Setting start for range is not critical", () => oRange.SetStart(selectionTextNode, (uint)newStartOffset));
			}

			if ((newEndOffset != (long)oRange.EndOffset) && newEndOffset >= 0 && newEndOffset <= nodeTextContent.Length)
			{
				ErrorUtils.IgnoreErrors("Setting end for range is not critical", () => oRange.SetEnd(selectionTextNode, (uint)newEndOffset));
			}
		}


		// Extends the start offset to the left as long as it finds word-forming characters
		private int ExtendStartOffset(int startOffset, string nodeTextContent)
		{
			if (startOffset >= nodeTextContent.Length)
				startOffset = nodeTextContent.Length;  // less likely

			while (startOffset > 0 && IsWordForming(nodeTextContent, startOffset - 1))
				startOffset--;

			return startOffset;
		}

		// Extends the end offset to the right as long as it finds word-forming characters
		private int ExtendEndOffset(int endOffset, string nodeTextContent)
		{
			if (endOffset >= nodeTextContent.Length)
				return nodeTextContent.Length;   // less likely

			while (endOffset <= nodeTextContent.Length - 1 &&
				!(endOffset != 0 && char.IsWhiteSpace(nodeTextContent, endOffset - 1)) &&
				IsWordForming(nodeTextContent, endOffset))
			{
				endOffset++;
			}

			if ((endOffset <= nodeTextContent.Length - 1))
			{
				var previousCharWasWhitespace = endOffset != 0 && char.IsWhiteSpace(nodeTextContent, endOffset - 1);
				var currentCharIsWhitespace = char.IsWhiteSpace(nodeTextContent, endOffset);
				if (!previousCharWasWhitespace && currentCharIsWhitespace)
					endOffset++;
			}

			return endOffset;
		}

		// Returns if a character is a character that can form part of a word, rather than
		// punctuation or whitespace
		private bool IsWordForming(string nodeTextContent, int offset)
		{
			if (Char.IsLetter(nodeTextContent, offset))
				return true;

			UnicodeCategory category = Char.GetUnicodeCategory(nodeTextContent[offset]);
			return category == UnicodeCategory.ModifierSymbol || category == UnicodeCategory.ModifierLetter ||
				   category == UnicodeCategory.NonSpacingMark || category == UnicodeCategory.SpacingCombiningMark ||
				   nodeTextContent[offset] == '\'';
		}

		#region Event Handlers called by FirfoxHtmlEditor's Dome Event raising methods
		private void HandleDomCompositionStart(object sender, DomEventArgs e)
		{
			try
			{
				// The Keyman detector must see the composition start before the event is
				// dispatched.
				_Keyman9KeyPressEmitterDetection.RecordCompositionStart(e);
				DoEvent(new AdaptorHTMLEventObj { EventType = "startComposition" }, e);

			}
			catch (Exception ex)
			{
				_firefoxHtmlEditor.AdaptorBackReference.ReportUnhandledException(ex);
				throw;
			}
		}

		private void HandleDomCompositionEnd(object sender, DomEventArgs e)
		{
			try
			{
				_Keyman9KeyPressEmitterDetection.RecordCompositionEnd(e);
				DoEvent(new AdaptorHTMLEventObj { EventType = "endComposition" }, e);
			}
			catch (Exception ex)
			{
				_firefoxHtmlEditor.AdaptorBackReference.ReportUnhandledException(ex);
				throw;
			}
		}

		private void HandleDomContextMenu(object sender, DomMouseEventArgs e)
		{
			try
			{
				var anAdaptorHTMLEventObj = new AdaptorHTMLEventObj { EventType = "contextmenu" };
				ConvertModifierKeys(e, anAdaptorHTMLEventObj);
				ConvertMouseCoords(e, anAdaptorHTMLEventObj);
				SetSrcElement(e, anAdaptorHTMLEventObj);
				DoEvent(anAdaptorHTMLEventObj, e);
			}
			catch (Exception ex)
			{
				_firefoxHtmlEditor.AdaptorBackReference.ReportUnhandledException(ex);
				throw;
			}
		}

		private void HandleDomKeyUp(object sender, DomKeyEventArgs e)
		{
			try
			{
				// A lone Alt keyup after Alt was held with another key is swallowed once, so it
				// does not open the menu.
				if (_ignoreMenuKeyUp && e.KeyCode == XulRunnerVKs.KEY_VK_ALT)
				{
					e.PreventDefault();
					_ignoreMenuKeyUp = false;
					return;
				}

				// Ctrl+F4 closes the hosting form. Without a Control sender it goes on to normal
				// processing.
				if (e.CtrlKey && !e.AltKey && !e.ShiftKey && e.KeyCode == XulRunnerVKs.KEY_VK_F4)
				{
					e.PreventDefault();
					Control ctrl = sender as Control;
					if (ctrl != null)
					{
						var form = ctrl.FindForm();
						form?.Close();
						return;
					}
				}

				// Keys taken by key preview are not passed on to designers.
				if (_firefoxHtmlEditor.DoProcessKeyPreview(e, GeckoKeyConverterMode.KeyUp))
				{
					e.PreventDefault();
					return;
				}

				var anAdaptorHTMLEventObj = new AdaptorHTMLEventObj
				{
					keyCode = GeckoKeyConverter.FirefoxVKtoWinVK(e.KeyCode)
				};

				// Keys with no Windows virtual-key code fall back to the character code.
				if (anAdaptorHTMLEventObj.keyCode == 0)
					anAdaptorHTMLEventObj.keyCode = e.KeyChar;
				anAdaptorHTMLEventObj.EventType = "keyup";
				ConvertModifierKeys(e, anAdaptorHTMLEventObj);
				DoEvent(anAdaptorHTMLEventObj, e);
			}
			catch (Exception ex)
			{
				_firefoxHtmlEditor.AdaptorBackReference.ReportUnhandledException(ex);
				throw;
			}
		}

		private void HandleDomKeyDown(object sender, DomKeyEventArgs e)
		{
			try
			{
				// Any key other than Alt pressed while Alt is held marks the next Alt keyup to be
				// ignored.
				if ((ControlExtensions.PortableModifierKeys & Keys.Alt) != 0)
				{
					_ignoreMenuKeyUp |= e.KeyCode != XulRunnerVKs.KEY_VK_ALT;
				}

				// The delete, backspace and arrow workarounds edit the DOM or the caret before
				// designers see the keydown.
				if (e.KeyCode == XulRunnerVKs.KEY_VK_DELETE)
				{
					WorkaroundFirefoxDeleteKeyBug(e);
				}

				if (e.KeyCode == XulRunnerVKs.KEY_VK_BACK_SPACE)
				{
					WorkaroundFirefoxBackspaceKeyBug(e);
				}

				if (e.KeyCode == XulRunnerVKs.KEY_VK_LEFT || e.KeyCode == XulRunnerVKs.KEY_VK_RIGHT)
				{
					// Failures in the caret adjustment are ignored; the key still reaches Gecko
					// unchanged.
					ErrorUtils.IgnoreErrors("Adjustment for ZWJ/ZWNJ has failed, but adjustment is not critical",
						() => WorkaroundFirefoxZWNJAndZWJBehaviour(e, e.KeyCode == XulRunnerVKs.KEY_VK_LEFT));
				}

				var anAdaptorHTMLEventObj = new AdaptorHTMLEventObj
				{
					keyCode = GeckoKeyConverter.FirefoxVKtoWinVK(e.KeyCode)
				};

				if (anAdaptorHTMLEventObj.keyCode == 0)
					anAdaptorHTMLEventObj.keyCode = e.KeyChar;
				anAdaptorHTMLEventObj.EventType = "keydown";
				ConvertModifierKeys(e, anAdaptorHTMLEventObj);

				// Command keys go to the owner before designers; if it takes one, designers never
				// get that keydown.
				if (_firefoxHtmlEditor.DoProcessCmdKey(e, GeckoKeyConverterMode.KeyPress))
				{
					e.PreventDefault();
					return;
				}

				DoEvent(anAdaptorHTMLEventObj, e);
			}
			catch (Exception ex)
			{
				_firefoxHtmlEditor.AdaptorBackReference.ReportUnhandledException(ex);
				throw;
			}
		}

		private void HandleDomKeyPress(object sender, DomKeyEventArgs e)
		{
			try
			{
				if (_firefoxHtmlEditor.IsDisposed)
					return;

				if (_firefoxHtmlEditor.DoProcessKeyPreview(e, GeckoKeyConverterMode.KeyPress))
				{
					e.PreventDefault();
					return;
				}

				var anAdaptorHTMLEventObj = new AdaptorHTMLEventObj
				{
					keyCode = GeckoKeyConverter.FirefoxVKtoWinVK(e.KeyCode),
					Qualifier = char.ToString((char)e.KeyChar)
				};
				if (anAdaptorHTMLEventObj.keyCode == 0)
				{
					// Keypresses without a virtual-key code are mapped from the character to a
					// Keys value.
					anAdaptorHTMLEventObj.keyCode = (int)GeckoKeyConverter.ConvertKeyCharCodeToKeys(e.KeyChar);
				}


				anAdaptorHTMLEventObj.EventType = "keypress";
				SetSrcElement(e, anAdaptorHTMLEventObj);
				ConvertModifierKeys(e, anAdaptorHTMLEventObj);

				// Checked here as well as inside DoEvent; a dropped keypress returns before
				// DoProcessCmdKey runs.
				if (m_nextEventDropper.BeforeEvent(anAdaptorHTMLEventObj))
				{
					e.PreventDefault();
					return;
				}

				if (_firefoxHtmlEditor.DoProcessCmdKey(e, GeckoKeyConverterMode.KeyPress))
				{
					e.PreventDefault();
					return;
				}

				DoEvent(anAdaptorHTMLEventObj, e);

				// PreventDefault is needed as well as Handled for Gecko to skip inserting the
				// character.
				if (e.Handled || _firefoxHtmlEditor.HandleCopyPasteShortCutKeys(e))
					e.PreventDefault();
			}
			catch (Exception ex)
			{
				_firefoxHtmlEditor.AdaptorBackReference.ReportUnhandledException(ex);
				throw;
			}
		}

		private void HandleDomMouseDown(object sender, DomMouseEventArgs e)
		{
			try
			{
				AdaptorHTMLEventObj anAdaptorHTMLEventObj = new AdaptorHTMLEventObj { EventType = "mousedown" };
				SetSrcElement(e, anAdaptorHTMLEventObj);
				anAdaptorHTMLEventObj.Button = ConvertGeckoButtonValueToIHTMLEventObjButtonValue(e.Button);
				ConvertMouseCoords(e, anAdaptorHTMLEventObj);
				ConvertModifierKeys(e, anAdaptorHTMLEventObj);
				DoEvent(anAdaptorHTMLEventObj, e);

				// The owner's mouse handlers run only when no designer consumed the event. Client
				// coordinates are passed, and the click and wheel counts are 0.
				if (!e.Handled && _firefoxHtmlEditor.AdaptorBackReference != null)
				{
					var anMouseEvent = new MouseEventArgs(ConvertGeckoButtonValueToMouseButtonsValue(e.Button),
						0,
						e.ClientX,
						e.ClientY,
						0);
					_firefoxHtmlEditor.AdaptorBackReference.InvokeOnMouseDown(anMouseEvent);
				}

			}
			catch (Exception ex)
			{
				_firefoxHtmlEditor.AdaptorBackReference.ReportUnhandledException(ex);
				throw;
			}
		}

		private void HandleDomMouseUp(object sender, DomMouseEventArgs e)
		{
			try
			{
				var anAdaptorHTMLEventObj = new AdaptorHTMLEventObj { EventType = "mouseup" };
				SetSrcElement(e, anAdaptorHTMLEventObj);
				anAdaptorHTMLEventObj.Button = ConvertGeckoButtonValueToIHTMLEventObjButtonValue(e.Button);
				ConvertMouseCoords(e, anAdaptorHTMLEventObj);
				ConvertModifierKeys(e, anAdaptorHTMLEventObj);
				DoEvent(anAdaptorHTMLEventObj, e);

				if (!e.Handled && _firefoxHtmlEditor.AdaptorBackReference != null)
				{
					var anMouseEvent = new MouseEventArgs(ConvertGeckoButtonValueToMouseButtonsValue(e.Button),
						0,
						e.ClientX,
						e.ClientY,
						0);
					_firefoxHtmlEditor.AdaptorBackReference.InvokeOnMouseUp(anMouseEvent);
				}

				// With SimulateShiftRightClickContextMenu, Shift+right-click raises the context
				// menu here, after mouseup.
				if (_firefoxHtmlEditor.SimulateShiftRightClickContextMenu && e.ShiftKey && e.Button == GeckoMouseButton.Right)
				{
					// Raise the contextmenu event ourselves for shift + right-click.
					HandleDomContextMenu(sender, e);
				}
			}
			catch (Exception ex)
			{
				_firefoxHtmlEditor.AdaptorBackReference.ReportUnhandledException(ex);
				throw;
			}
		}

		private void HandleDomMouseScroll(object sender, DomMouseEventArgs e)
		{
			try
			{
				// Do not forward the mouse scroll event if the event target is a <select> element check
				// FirefoxHtmlEditor DomMouseScroll event
				var element = e.Target?.CastToGeckoElement();
				if (element != null)
				{
					// Scrolling over an option inside a select element is left to the select and
					// not forwarded.
					if (element.ParentElement?.IsSelectElement() == true)
					{
						return;
					}
				}
				// see http://www.mozilla.org/editor/uidocs/DOMEvents.html
				// Gecko gives a positive detail when the wheel is rolled up, whereas
				// IE gives a negative value. So we flip the sign here, and correct
				// for a different multiple as well.
				var wheelDelta = -(e.Detail * 40); // arbitrary multiple, 40

				var htmlEventObj = new AdaptorHtmlEventObj4(wheelDelta);
				ConvertModifierKeys(e, htmlEventObj);
				ConvertMouseCoords(e, htmlEventObj);
				// Wheel events skip the dropper and post-handle designers; only PreHandleEvent and
				// HtmlEvent see them.
				CallPreHandleEventOnEditDesigners(htmlEventObj, e);

				InvokeHtmlEvent(htmlEventObj);
			}
			catch (Exception ex)
			{
				_firefoxHtmlEditor.AdaptorBackReference.ReportUnhandledException(ex);
				throw;
			}
		}

		private void HandleDomFocus(object sender, DomEventArgs e)
		{
			try
			{
				var anAdaptorHTMLEventObj = new AdaptorHTMLEventObj { EventType = "focusin" };
				SetSrcElement(e, anAdaptorHTMLEventObj);
				// Focus changes bypass DoEvent, so designers are not called for them.
				InvokeHtmlEvent(anAdaptorHTMLEventObj);

			}
			catch (Exception ex)
			{
				_firefoxHtmlEditor.AdaptorBackReference.ReportUnhandledException(ex);
				throw;
			}
		}

		private void HandleDomBlur(object sender, DomEventArgs e)
		{
			try
			{
				var anAdaptorHTMLEventObj = new AdaptorHTMLEventObj { EventType = "focusout" };
				SetSrcElement(e, anAdaptorHTMLEventObj);
				InvokeHtmlEvent(anAdaptorHTMLEventObj);

			}
			catch (GeckoException ex)
			{
				Trace.TraceWarning($"Exception process Blur event {ex.Message} {ex}");
			}
			catch (Exception ex)
			{
				_firefoxHtmlEditor.AdaptorBackReference.ReportUnhandledException(ex);
				throw;
			}
		}

		private void HandleDomClick(object sender, DomEventArgs e)
		{
			try
			{
				AdaptorHTMLEventObj obj = new AdaptorHTMLEventObj { EventType = "click" };
				if (m_nextEventDropper.BeforeEvent(obj))
				{
					return;
				}

				bool handled = false;
				GeckoHtmlElement aNode = (GeckoHtmlElement)e.Target.CastToGeckoElement();
				// With SimulateBeforeNaviage, left clicks on links, submit buttons and elements
				// inside a link raise BeforeNavigate here, since Navigating is not hooked.
				if (_firefoxHtmlEditor.SimulateBeforeNaviage && e.Target != null && aNode is GeckoAnchorElement
														&& ((DomMouseEventArgs)e).Button == GeckoMouseButton.Left)
				{
					string hrefLink = (aNode as GeckoAnchorElement).Href;
					handled = InvokeBeforeNavigate(hrefLink, HTMLElementAdaptor.CreateElementAdaptor(_firefoxHtmlEditor, aNode));
				}
				else if (_firefoxHtmlEditor.SimulateBeforeNaviage && e.Target != null && aNode is GeckoInputElement
					&& ((DomMouseEventArgs)e).Button == GeckoMouseButton.Left)
				{
					GeckoInputElement input = (GeckoInputElement)aNode;
					if (input.Type.ToLower() == "submit")
					{
						var hrefLink = input.Form;
						if (hrefLink != null)
							handled = InvokeBeforeNavigate(hrefLink.Action, HTMLElementAdaptor.CreateElementAdaptor(_firefoxHtmlEditor, aNode));
					}
				}
				else if (_firefoxHtmlEditor.SimulateBeforeNaviage && e.Target != null && !(aNode is GeckoAnchorElement) &&
														!(aNode is GeckoImageElement) && ((DomMouseEventArgs)e).Button == GeckoMouseButton.Left)
				{
					// Walks up from the clicked element to the nearest enclosing anchor; images
					// are left out.
					GeckoHtmlElement parentNode = aNode;
					while (parentNode != null)
					{
						parentNode = parentNode.Parent;
						if (parentNode is GeckoAnchorElement)
						{
							string hrefLink = (parentNode as GeckoAnchorElement).Href;
							handled = InvokeBeforeNavigate(hrefLink, HTMLElementAdaptor.CreateElementAdaptor(_firefoxHtmlEditor, parentNode));
							break;
						}
					}
				}
				// Designers still get the click when navigation was handled; only Gecko's default
				// action is stopped.
				DoEvent(obj, e);
				if (handled)
				{
					e.StopPropagation();
					e.PreventDefault();
				}
			}
			catch (Exception ex)
			{
				_firefoxHtmlEditor.AdaptorBackReference.ReportUnhandledException(ex);
				throw;
			}
		}

		private void HandleDomMouseMove(object sender, DomEventArgs e)
		{
			try
			{
				var anAdaptorHTMLEventObj = new AdaptorHTMLEventObj { EventType = "mousemove" };
				SetSrcElement(e, anAdaptorHTMLEventObj);
				DoEvent(anAdaptorHTMLEventObj, e);

				if (!e.Handled && _firefoxHtmlEditor.AdaptorBackReference != null)
				{
					var domMouseEventArgs = (DomMouseEventArgs)e;

					var anMouseEvent = new MouseEventArgs(MouseButtons.None,
						0,
						domMouseEventArgs.ClientX,
						domMouseEventArgs.ClientY,
						0);
					_firefoxHtmlEditor.AdaptorBackReference.InvokeOnMouseMove(anMouseEvent);
				}

			}
			catch (Exception ex)
			{
				_firefoxHtmlEditor.AdaptorBackReference.ReportUnhandledException(ex);
				throw;
			}
		}

		internal void HandleDomDoubleClick(object sender, DomEventArgs e)
		{
			try
			{
				if (_firefoxHtmlEditor.AdaptorBackReference != null)
				{
					_firefoxHtmlEditor.AdaptorBackReference.InvokeOnDoubleClick();
				}
			}
			catch (Exception ex)
			{
				_firefoxHtmlEditor.AdaptorBackReference.ReportUnhandledException(ex);
				throw;
			}
		}

		private void HandleDomDragEnter(object sender, DomEventArgs e)
		{
			try
			{
				var args = (DomDragEventArgs)e;
				var dataObject = CreateDataObject(_firefoxHtmlEditor.Window.DomWindow, args);
				if (dataObject == null)
					return;

				// A None effect from the owner refuses the drop by stopping the event.
				DragDropEffects effect = _firefoxHtmlEditor.OnDragEntered(dataObject, new Point(args.ScreenX, args.ScreenY));
				if (effect == DragDropEffects.None)
				{
					e.StopPropagation();
					e.PreventDefault();
				}
			}
			catch (Exception ex)
			{
				_firefoxHtmlEditor.AdaptorBackReference.ReportUnhandledException(ex);
				throw;
			}
		}

		private void HandleDomDragLeave(object sender, DomEventArgs e)
		{
			try
			{
				_firefoxHtmlEditor.OnDragLeave();
			}
			catch (Exception ex)
			{
				_firefoxHtmlEditor.AdaptorBackReference.ReportUnhandledException(ex);
				throw;
			}
		}

		private void HandleDomDragStart(object sender, DomEventArgs e)
		{
			try
			{
				if (!_firefoxHtmlEditor.OnDragStarted())
				{
					e.StopPropagation();
					e.PreventDefault();
					return;
				}

				// Drag start is replayed as drag enter so the owner gets its drop-type check for
				// drags that begin inside the editor.
				HandleDomDragEnter(sender, e); // Feed Start as Enter to fool the program.
			}
			catch (Exception ex)
			{
				_firefoxHtmlEditor.AdaptorBackReference.ReportUnhandledException(ex);
				throw;
			}
		}

		private void HandleDomDrop(object sender, DomEventArgs e)
		{
			try
			{
				var args = (DomDragEventArgs)e;
				var dataObject = CreateDataObject(_firefoxHtmlEditor.Window.DomWindow, args);

				DragDropEffects effect = _firefoxHtmlEditor.OnDragDropped(dataObject, new Point(args.ScreenX, args.ScreenY));
				if (effect == DragDropEffects.None)
				{
					e.StopPropagation();
					e.PreventDefault();
				}
			}
			catch (Exception ex)
			{
				_firefoxHtmlEditor.AdaptorBackReference.ReportUnhandledException(ex);
				throw;
			}
		}
		#endregion

		#region Copy/Paste related functions
		/// <summary>
		/// Builds a DataObject holding only the "Text" data of the drag. The listed COM error is
		/// ignored, which leaves the object without text.
		/// </summary>
		[DebuggerNonUserCode]
		private static DataObject CreateDataObject(nsISupports window, DomDragEventArgs arg)
		{
			DataObject obj = new DataObject(string.Empty);
			using (nsAString lpszDataType = new nsAString())
			{
				lpszDataType.SetData("Text");
				ErrorUtils.IgnoreCOMException(() =>
				{
					var dataTransfer = new DataTransfer((mozIDOMWindowProxy)window, arg.GetDataTransfer() as nsISupports);
					String text = dataTransfer.GetData("Text");
					if (!String.IsNullOrEmpty(text))
					{
						obj.SetText(text);
					}
				}, -2142044142);
				return obj;
			}
		}

		#endregion

		#region Connect to HtmlEditor.NET implementation
		/// <summary>
		/// Used when we need to call our outside owner for various purposes like navigating,
		/// reporting events,or reporting unhandled exceptions.
		/// </summary>
		internal void InvokeHtmlEvent(AdaptorHTMLEventObj e)
		{
			try
			{
				if (HtmlEvent != null)
				{
					HtmlEvent(this, new HtmlEventArgs(e));
				}
			}
			catch (Exception err)
			{
				_firefoxHtmlEditor.AdaptorBackReference.ReportUnhandledException(err);
				return;
			}
		}

		/// <summary>
		/// Invoke the request to let the outside owner process the navigation request.
		/// </summary>
		/// <param name="target">the url to naivate to</param>
		/// <param name="srcElement">usually a GeckoAnchorElement being navigated to</param>
		/// <returns>true if navigation was handled externally </returns>
		internal bool InvokeBeforeNavigate(string target, IHTMLElement srcElement)
		{
			// Starts from AlwaysCancelDefaultNavigation; a handler can only add a cancel, never
			// clear it. If a handler throws, the starting value is returned.
			bool canceled = _firefoxHtmlEditor.AlwaysCancelDefaultNavigation;


			try
			{
				if (BeforeNavigate != null)
				{
					var args = new BeforeNavigateEventArgs(target, srcElement);
					BeforeNavigate(this, args);

					if (args.Cancel)
					{
						canceled = true;
					}
				}
			}
			catch (Exception err)
			{
				_firefoxHtmlEditor.AdaptorBackReference?.ReportUnhandledException(err);
			}

			return canceled;
		}
		#endregion
	}
}
