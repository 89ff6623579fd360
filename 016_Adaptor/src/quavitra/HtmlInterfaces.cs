using System.Collections;

// The engine-neutral HTML interfaces: the document, its nodes, text ranges, markup pointers and events as the
// editor code sees them, whatever engine shows the HTML. Only the members the code uses are declared.
namespace quavitra
{
	public interface IHTMLDOMNode
	{
		int nodeType { get; }
		string nodeName { get; }
		object nodeValue { get; set; }
		IHTMLDOMNode parentNode { get; }
		IHTMLDOMChildrenCollection childNodes { get; }
		IHTMLDOMNode firstChild { get; }
		IHTMLDOMNode lastChild { get; }
		IHTMLDOMNode previousSibling { get; }
		IHTMLDOMNode nextSibling { get; }
		bool hasChildNodes();
		IHTMLDOMNode removeChild(IHTMLDOMNode oldChild);
	}

	public interface IHTMLDOMChildrenCollection : IEnumerable
	{
		int length { get; }
		object item(int lIndex);
	}

	public interface IHTMLAttributeCollection
	{
	}

	public interface IHTMLElement
	{
		string tagName { get; }
		string id { get; set; }
		string className { get; set; }
		IHTMLElement parentElement { get; }
		IHTMLStyle style { get; }
		object document { get; }
		int offsetLeft { get; }
		int offsetTop { get; }
		int offsetWidth { get; }
		int offsetHeight { get; }
		IHTMLElement offsetParent { get; }
		string innerHTML { get; set; }
		string InnerText { get; set; }
		string innerTextLegacy { get; set; }
		string outerHTML { get; set; }
		object GetAttribute(string strAttributeName, int lFlags = 0);
		void SetAttribute(string strAttributeName, object attributeValue, int lFlags = 1);
		bool RemoveAttribute(string strAttributeName, int lFlags = 1);
		void insertAdjacentHTML(string where, string html);
		/// <summary>Scrolls the element into view (its top at the top of the view when alignWithTop)</summary>
		void scrollIntoView(bool alignWithTop);
	}

	public interface IHTMLElement2
	{
		int GetScrollTop();
		int GetScrollLeft();
		void SetScrollLeft(int p);
		void SetScrollTop(int p);
	}

	public interface IHTMLElementCollection : IEnumerable
	{
		int length { get; }
	}

	public interface IHTMLBodyElement
	{
		IHTMLTxtRange createTextRange();
	}

	public interface IHTMLInputElement
	{
		string value { get; set; }
		int maxLength { get; set; }
		bool @checked { get; set; }
		void select();
		IHTMLTxtRange createTextRange();
	}

	public interface IHTMLInputTextElement2
	{
	}

	public interface IHTMLOptionElement
	{
	}

	public interface IHTMLTextAreaElement
	{
		string type { get; }
		string value { get; set; }
		string name { get; set; }
		object status { get; set; }
		bool disabled { get; set; }
		IHTMLFormElement form { get; }
		string defaultValue { get; set; }
		object onchange { get; set; }
		object onselect { get; set; }
		bool readOnly { get; set; }
		int rows { get; set; }
		int cols { get; set; }
		string wrap { get; set; }
		void select();
		IHTMLTxtRange createTextRange();
	}

	public interface IHTMLFormElement
	{
	}

	/// <summary>An element's inline style, one getter and setter per property used.</summary>
	public interface IHTMLStyle
	{
		void SetFontFamily(string p);
		void SetFontSize(object p);
		void SetFontWeight(string p);
		void SetBackgroundColor(object p);
		void SetWidth(object p);
		void SetHeight(object p);
		void SetTop(object p);
		void SetLeft(object p);
		void SetPosTop(float p);
		void SetDisplay(string p);
		string GetDisplay();
		void SetVisibility(string p);
		string GetVisibility();
		void SetAttribute(string strAttributeName, object AttributeValue, int lFlags = 1);
		object GetAttribute(string strAttributeName, int lFlags = 0);
	}

	public interface IHTMLCurrentStyle
	{
	}

	public interface IHTMLStyleSheet
	{
		void SetCssText(string p);
	}

	public interface IHTMLStyleSheetsCollection : IEnumerable
	{
		int length { get; }
		object Item(ref object pvarIndex);
	}

	public interface IHTMLStyleSheetRulesCollection
	{
	}

	public interface IHTMLWindow2
	{
		void scrollTo(int x, int y);
	}

	public interface IHTMLFramesCollection2
	{
	}

	public interface IHTMLDocument2
	{
		IHTMLElement GetBody();
		IHTMLSelectionObject GetSelection();
		IHTMLElement GetActiveElement();
		IHTMLElementCollection GetAll(string xpath = "//*");
		IHTMLWindow2 GetParentWindow();
		IHTMLStyleSheetsCollection GetStyleSheets();
	}

	public interface IHTMLDocument3
	{
		IHTMLElement documentElement();
		string uniqueID();
		IHTMLElement getElementById(string v);
	}

	/// <summary>The document object of an editor: both document interfaces in one.</summary>
	public interface HTMLDocument : IHTMLDocument2, IHTMLDocument3
	{
	}

	/// <summary>The document as the HTML controls use it: elements by id, tag or class.</summary>
	public interface IDocHTML
	{
		IHTMLElement GetElementByID(string idval);
		IHTMLElementCollection GetElementsByTagName(string tagname);
		IHTMLElementCollection GetElementsByClassName(string className);
	}

	public interface IHTMLSelectionObject
	{
		string SelectionType { get; }
		object createRange();
	}

	public interface IHTMLTxtRange
	{
		string htmlText { get; }
		string text { get; set; }
		IHTMLElement parentElement();
		IHTMLTxtRange duplicate();
		void collapse(bool start);
		int move(string unit, int countInt);
		int moveStart(string unit, int countInt);
		int moveEnd(string unit, int countInt);
		void select();
		void pasteHTML(string html);
		void moveToElementText(IHTMLElement element);
		string getBookmark();
		bool moveToBookMark(string bookmark);
	}

	public interface IHTMLTextRangeMetrics
	{
		int offsetTop { get; }
		int offsetLeft { get; }
		int boundingTop { get; }
		int boundingLeft { get; }
		int boundingWidth { get; }
		int boundingHeight { get; }
	}

	public enum MARKUP_CONTEXT_TYPE
	{
		CONTEXT_TYPE_None,
		CONTEXT_TYPE_Text,
		CONTEXT_TYPE_EnterScope,
		CONTEXT_TYPE_ExitScope,
		CONTEXT_TYPE_NoScope
	}

	public enum ELEMENT_TAG_ID
	{
	}

	/// <summary>A place between two pieces of markup; Left and Right tell what lies next to it and may step over it.</summary>
	public interface IMarkupPointer
	{
		int OwningDoc(out IHTMLDocument2 ppDoc);
		int CurrentScope(out IHTMLElement ppElemCurrent);
		int MoveAdjacentToElement(IHTMLElement pElement, int eAdj);
		int MoveToPointer(IMarkupPointer pPointer);
		void IsLeftOf(IMarkupPointer pPointerThat, out bool pfResult);
		int Left(bool fMove, out MARKUP_CONTEXT_TYPE pContext, out IHTMLElement ppElement, ref int pcch, ref char pchText);
		int Right(bool fMove, out MARKUP_CONTEXT_TYPE pContext, out IHTMLElement ppElement, ref int pcch, ref char pchText);
	}

	public interface IMarkupContainer
	{
	}

	public interface IMarkupServices2
	{
		void CreateMarkupPointer(out IMarkupPointer ppPointer);
		void MovePointersToRange(IHTMLTxtRange pIRange, IMarkupPointer pPointerStart, IMarkupPointer pPointerFinish);
		void MoveRangeToPointers(IMarkupPointer pPointerStart, IMarkupPointer pPointerFinish, IHTMLTxtRange pIRange);
	}

	public interface IHTMLEventObj
	{
		string EventType { get; }
		IHTMLElement SrcElement { get; }
		int keyCode { get; set; }
		string Qualifier { get; }
		bool AltKey { get; }
		bool CtrlKey { get; }
		bool ShiftKey { get; }
		int Button { get; }
		int ClientX { get; }
		int ClientY { get; }
		bool CancelBubble { get; set; }
	}

	public interface IHTMLEventObj4
	{
		int wheelDelta { get; }
	}

	/// <summary>
	/// Sees the editor's events first (PreHandleEvent, TranslateAccelerator) and after the editor (PostHandleEvent,
	/// PostEditorEventNotify); returning S_OK (0) from the first two stops the editor's own handling.
	/// </summary>
	public interface IHTMLEditDesigner
	{
		int PreHandleEvent(int inEvtDispId, IHTMLEventObj pIEventObj);
		int PostHandleEvent(int inEvtDispId, IHTMLEventObj pIEventObj);
		int TranslateAccelerator(int inEvtDispId, IHTMLEventObj pIEventObj);
		int PostEditorEventNotify(int inEvtDispId, IHTMLEventObj pIEventObj);
	}

	/// <summary>What an edit designer returns: 0 (S_OK) when it dealt with the event, 1 (S_FALSE) to let the editor go on.</summary>
	public enum HTML_ED_RETVAL
	{
		HTML_ED_HANDLED = 0,
		HTML_ED_CANCEL_BROWSE = 0,
		HTML_ED_CONTINUE_BROWSE = 1
	}

	public interface IHTMLChangeSink
	{
		void Notify();
	}

	public interface IDisplayServices
	{
		void GetCaret(out IHTMLCaret ppCaret);
	}

	public interface IHTMLCaret
	{
		void IsVisible(out bool pIsVisible);
		void Show(bool fScrollIntoView);
		void Hide();
	}
}
