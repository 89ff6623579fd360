/*
 * Adapts a Gecko comment node to the quavitra IHTMLElement and IHTMLElement2 interfaces, holding
 * the editor and the node through HTMLDOMNodeAdaptor plus its own typed reference to the comment.
 * Only a few members do work: equality and hashing on the wrapped node, HTML insertion before the
 * comment with an insertion-point correction, the parent lookup, a fixed tag name, a document
 * adaptor and zero offsets. Every other member, including toString, throws
 * NotImplementedException. Callers walking mixed element collections therefore have to tell
 * comments apart before calling most members.
 */
using System;
using Adaptor.GeckoExtensions;
using Gecko;

namespace Adaptor
{
	/// <summary>
	/// m_firefoxHtmlEditor, m_wrappedNode and _stale, used below, are inherited from
	/// HTMLDOMNodeAdaptor, since nothing in this class declares them.
	/// </summary>
	public class HTMLCommentAdaptor : HTMLDOMNodeAdaptor, quavitra.IHTMLElement, quavitra.IHTMLElement2
	{
		#region Instance variables/constructor/destructor
		/// <summary>
		/// Set from the same constructor argument that the base receives, kept with its
		/// GeckoComment type so ParentElement and InsertHtmlBefore get the comment without a cast.
		/// </summary>
		private readonly GeckoComment m_wrappedComment;
		/// <summary>
		/// Passes the comment to the base class as its node and also stores it in the typed field.
		/// </summary>
		public HTMLCommentAdaptor (FirefoxHtmlEditor adaptor, GeckoComment wrappedComment)
			: base (adaptor, wrappedComment)
		{
			m_wrappedComment = wrappedComment;
		}
		#endregion Instance variables/constructor/destructor

		#region Overrides/Methods

		/// <summary>
		/// Only another HTMLCommentAdaptor can be equal, so an element adaptor never equals a
		/// comment adaptor even if their nodes hash alike. Equality is decided by comparing hash
		/// codes of the base-class wrapped nodes rather than by reference, so two adaptors created
		/// separately for the same node compare equal.
		/// </summary>
		public override bool Equals(object o)
		{
			if (!(o is HTMLCommentAdaptor))
				return false;

			var a = (HTMLCommentAdaptor)o;
			return a.m_wrappedNode.GetHashCode() == m_wrappedNode.GetHashCode();
		}

		/// <summary>
		/// Returns 0 when no comment is wrapped and otherwise the GeckoComment's own hash code.
		/// Adaptors used as dictionary or set keys are therefore grouped by the wrapped comment,
		/// not by adaptor instance.
		/// </summary>
		public override int GetHashCode()
		{
			return m_wrappedComment == null ? 0 : m_wrappedComment.GetHashCode();
		}

		/// <summary>
		/// SetAttribute, GetAttribute and RemoveAttribute all throw NotImplementedException. Code
		/// that touches attributes on mixed collections should check for tagName "!" first.
		/// </summary>
		public void SetAttribute(string strAttributeName, object attributeValue, int lFlags)
		{
			throw new NotImplementedException();
		}

		public object GetAttribute(string strAttributeName, int lFlags)
		{
			throw new NotImplementedException();
		}

		public bool RemoveAttribute(string strAttributeName, int lFlags)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// This object overload throws, as does the bool overload in the IHTMLElement2 region.
		/// </summary>
		public void scrollIntoView(object varargStart)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Throws NotImplementedException, so containment tests cannot be run against a comment.
		/// </summary>
		public bool Contains(quavitra.IHTMLElement pChild)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Only the exact string "beforeBegin" is accepted, compared with case. "afterEnd",
		/// "afterBegin", "beforeEnd" and even "BeforeBegin" throw NotImplementedException.
		/// </summary>
		public void insertAdjacentHTML(string where, string html)
		{
			//it would appear that were is not what you might assume it means, in this case it is where the real element is to go not the adjacent commenet
			//so for instace the first html displayed in the editor has this issue
			if (where != "beforeBegin")
				throw new NotImplementedException();

			// The anchor offset is read before inserting because the correction is relative to the
			// position before the new nodes exist. Example: anchor at 5 and InsertHtmlBefore
			// reporting 2 inserted nodes gives SetInsertionPoint(5 + 2 = 7).
			var origAnchorOffset = m_firefoxHtmlEditor.GetAnchorOffset();
			var moveCount = m_firefoxHtmlEditor.InsertHtmlBefore (html, m_wrappedComment);
			//adjust insertion point by the number of nodes added so that insertions that
			// just happen to be at the current insertion point are added before the current insertion point.
			m_firefoxHtmlEditor.SetInsertionPoint(origAnchorOffset + moveCount);
		}

		/// <summary>
		/// Text insertion, unlike HTML insertion, throws for every where value.
		/// </summary>
		public void insertAdjacentText(string where, string text)
		{
			throw new NotImplementedException();
		}

		public void Click()
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// This lower-case toString throws; it is a separate method from Object.ToString, which C#
		/// treats as a different name.
		/// </summary>
		public string toString()
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// className and id throw on both get and set, so comments cannot be looked up or restyled
		/// by class or id here.
		/// </summary>
		public string className
		{
			get
			{
				throw new NotImplementedException();
			}
			set
			{
				throw new NotImplementedException();
			}
		}

		public string id
		{
			get
			{
				throw new NotImplementedException();
			}
			set
			{
				throw new NotImplementedException();
			}
		}

		/// <summary>
		/// Always "!" whatever the comment holds, so code that dispatches on tagName sees every
		/// comment under one name that no HTML element uses.
		/// </summary>
		public string tagName
		{
			get
			{
				return "!";
			}
		}

		/// <summary>
		/// Returns null in two cases: the inherited _stale flag is set, or the comment has no
		/// parent element, as for a detached comment.
		/// </summary>
		public quavitra.IHTMLElement parentElement
		{
			get
			{
				if (_stale)
				{
					return null;
				}
				var parentNode = m_wrappedComment.ParentElement;
				if (parentNode == null)
				{
					return null;
				}
				// The parent node is cast to GeckoHtmlElement and wrapped with
				// HTMLElementAdaptor.CreateElementAdaptor, the same factory DocHTMLAdaptor uses
				// for ID lookups.
				return HTMLElementAdaptor.CreateElementAdaptor(m_firefoxHtmlEditor, (GeckoHtmlElement)parentNode);
			}
		}

		/// <summary>
		/// style throws, so style reads on a collection that may hold comments need a tagName check
		/// first.
		/// </summary>
		public quavitra.IHTMLStyle style
		{
			get
			{
				throw new NotImplementedException();
			}
		}

		/// <summary>
		/// The event-handler properties from onhelp through onmouseup throw on both get and set, so
		/// no handler can be attached to a comment through this adaptor.
		/// </summary>
		public object onhelp
		{
			get
			{
				throw new NotImplementedException();
			}
			set
			{
				throw new NotImplementedException();
			}
		}

		public object onclick
		{
			get
			{
				throw new NotImplementedException();
			}
			set
			{
				throw new NotImplementedException();
			}
		}

		public object ondblclick
		{
			get
			{
				throw new NotImplementedException();
			}
			set
			{
				throw new NotImplementedException();
			}
		}

		public object onkeydown
		{
			get
			{
				throw new NotImplementedException();
			}
			set
			{
				throw new NotImplementedException();
			}
		}

		public object onkeyup
		{
			get
			{
				throw new NotImplementedException();
			}
			set
			{
				throw new NotImplementedException();
			}
		}

		public object onkeypress
		{
			get
			{
				throw new NotImplementedException();
			}
			set
			{
				throw new NotImplementedException();
			}
		}

		public object onmouseout
		{
			get
			{
				throw new NotImplementedException();
			}
			set
			{
				throw new NotImplementedException();
			}
		}

		public object onmouseover
		{
			get
			{
				throw new NotImplementedException();
			}
			set
			{
				throw new NotImplementedException();
			}
		}

		public object onmousemove
		{
			get
			{
				throw new NotImplementedException();
			}
			set
			{
				throw new NotImplementedException();
			}
		}

		public object onmousedown
		{
			get
			{
				throw new NotImplementedException();
			}
			set
			{
				throw new NotImplementedException();
			}
		}

		public object onmouseup
		{
			get
			{
				throw new NotImplementedException();
			}
			set
			{
				throw new NotImplementedException();
			}
		}

		/// <summary>
		/// Each read builds a new MarkupServicesAdaptor over the same editor, so two reads return
		/// different objects and a reference comparison between them is false.
		/// </summary>
		public object document
		{
			get
			{
				return new MarkupServicesAdaptor (m_firefoxHtmlEditor);
			}
		}

		public string title
		{
			get
			{
				throw new NotImplementedException();
			}
			set
			{
				throw new NotImplementedException();
			}
		}

		/// <summary>
		/// title, language, lang, onselectstart, sourceIndex and recordNumber all throw on every
		/// accessor they have.
		/// </summary>
		public string language
		{
			get
			{
				throw new NotImplementedException();
			}
			set
			{
				throw new NotImplementedException();
			}
		}

		public object onselectstart
		{
			get
			{
				throw new NotImplementedException();
			}
			set
			{
				throw new NotImplementedException();
			}
		}

		public int sourceIndex
		{
			get
			{
				throw new NotImplementedException();
			}
		}

		public object recordNumber
		{
			get
			{
				throw new NotImplementedException();
			}
		}

		public string lang
		{
			get
			{
				throw new NotImplementedException();
			}
			set
			{
				throw new NotImplementedException();
			}
		}

		/// <summary>
		/// offsetLeft, offsetTop, offsetWidth and offsetHeight return 0 rather than throwing.
		/// Layout code reading a comment's position therefore gets an empty box at the origin
		/// instead of an exception.
		/// </summary>
		public int offsetLeft
		{
			get
			{
				return 0;
			}
		}

		public int offsetTop
		{
			get
			{
				return 0;
			}
		}

		public int offsetWidth
		{
			get
			{
				return 0;
			}
		}

		public int offsetHeight
		{
			get
			{
				return 0;
			}
		}

		/// <summary>
		/// offsetParent throws even though the four offset values return 0.
		/// </summary>
		public quavitra.IHTMLElement offsetParent
		{
			get
			{
				throw new NotImplementedException();
			}
		}

		/// <summary>
		/// innerHTML, innerTextLegacy, InnerText, outerHTML and outerText all throw on get and set,
		/// so the comment's text cannot be read or replaced through this adaptor.
		/// </summary>
		public string innerHTML
		{
			get
			{
				throw new NotImplementedException();
			}
			set
			{
				throw new NotImplementedException();
			}
		}

		public string innerTextLegacy
		{
			get
			{
				throw new NotImplementedException();
			}
			set
			{
				throw new NotImplementedException();
			}
		}

		public string InnerText
		{
			get
			{
				throw new NotImplementedException();
			}
			set
			{
				throw new NotImplementedException();
			}
		}

		public string outerHTML
		{
			get
			{
				throw new NotImplementedException();
			}
			set
			{
				throw new NotImplementedException();
			}
		}

		public string outerText
		{
			get
			{
				throw new NotImplementedException();
			}
			set
			{
				throw new NotImplementedException();
			}
		}

		/// <summary>
		/// parentTextEdit, isTextEdit and filters throw, so a comment cannot be treated as an
		/// editable text region.
		/// </summary>
		public quavitra.IHTMLElement parentTextEdit
		{
			get
			{
				throw new NotImplementedException();
			}
		}

		public bool isTextEdit
		{
			get
			{
				throw new NotImplementedException();
			}
		}

		public object filters
		{
			get
			{
				throw new NotImplementedException();
			}
		}

		/// <summary>
		/// ondragstart and the data-binding event properties that follow, through onfilterchange,
		/// throw on get and set.
		/// </summary>
		public object ondragstart
		{
			get
			{
				throw new NotImplementedException();
			}
			set
			{
				throw new NotImplementedException();
			}
		}

		public object onbeforeupdate
		{
			get
			{
				throw new NotImplementedException();
			}
			set
			{
				throw new NotImplementedException();
			}
		}

		public object onafterupdate
		{
			get
			{
				throw new NotImplementedException();
			}
			set
			{
				throw new NotImplementedException();
			}
		}

		public object onerrorupdate
		{
			get
			{
				throw new NotImplementedException();
			}
			set
			{
				throw new NotImplementedException();
			}
		}

		public object onrowexit
		{
			get
			{
				throw new NotImplementedException();
			}
			set
			{
				throw new NotImplementedException();
			}
		}

		public object onrowenter
		{
			get
			{
				throw new NotImplementedException();
			}
			set
			{
				throw new NotImplementedException();
			}
		}

		public object ondatasetchanged
		{
			get
			{
				throw new NotImplementedException();
			}
			set
			{
				throw new NotImplementedException();
			}
		}

		public object ondataavailable
		{
			get
			{
				throw new NotImplementedException();
			}
			set
			{
				throw new NotImplementedException();
			}
		}

		public object ondatasetcomplete
		{
			get
			{
				throw new NotImplementedException();
			}
			set
			{
				throw new NotImplementedException();
			}
		}

		public object onfilterchange
		{
			get
			{
				throw new NotImplementedException();
			}
			set
			{
				throw new NotImplementedException();
			}
		}

		/// <summary>
		/// children and all throw instead of returning an empty collection, even though a comment
		/// has no child nodes.
		/// </summary>
		public object children
		{
			get
			{
				throw new NotImplementedException();
			}
		}

		public object all
		{
			get
			{
				throw new NotImplementedException();
			}
		}
		#endregion Overrides/Methods

		#region IHTMLElement2 Members

		/// <summary>
		/// Every IHTMLElement2 member in this region throws NotImplementedException without
		/// touching the wrapped comment or the editor.
		/// </summary>
		public string GetScopeName()
		{
			throw new NotImplementedException();
		}

		public void SetCapture(bool containerCapture)
		{
			throw new NotImplementedException();
		}

		public void ReleaseCapture()
		{
			throw new NotImplementedException();
		}

		public void SetOnlosecapture(object p)
		{
			throw new NotImplementedException();
		}

		public object GetOnlosecapture()
		{
			throw new NotImplementedException();
		}

		public string ComponentFromPoint(int x, int y)
		{
			throw new NotImplementedException();
		}

		public void DoScroll(object component)
		{
			throw new NotImplementedException();
		}

		public void SetOnscroll(object p)
		{
			throw new NotImplementedException();
		}

		public object GetOnscroll()
		{
			throw new NotImplementedException();
		}

		public void SetOndrag(object p)
		{
			throw new NotImplementedException();
		}

		public object GetOndrag()
		{
			throw new NotImplementedException();
		}

		public void SetOndragend(object p)
		{
			throw new NotImplementedException();
		}

		public object GetOndragend()
		{
			throw new NotImplementedException();
		}

		public void SetOndragenter(object p)
		{
			throw new NotImplementedException();
		}

		public object GetOndragenter()
		{
			throw new NotImplementedException();
		}

		public void SetOndragover(object p)
		{
			throw new NotImplementedException();
		}

		public object GetOndragover()
		{
			throw new NotImplementedException();
		}

		public void SetOndragleave(object p)
		{
			throw new NotImplementedException();
		}

		public object GetOndragleave()
		{
			throw new NotImplementedException();
		}

		public void SetOndrop(object p)
		{
			throw new NotImplementedException();
		}

		public object GetOndrop()
		{
			throw new NotImplementedException();
		}

		public void SetOnbeforecut(object p)
		{
			throw new NotImplementedException();
		}

		public object GetOnbeforecut()
		{
			throw new NotImplementedException();
		}

		public void SetOncut(object p)
		{
			throw new NotImplementedException();
		}

		public object GetOncut()
		{
			throw new NotImplementedException();
		}

		public void SetOnbeforecopy(object p)
		{
			throw new NotImplementedException();
		}

		public object GetOnbeforecopy()
		{
			throw new NotImplementedException();
		}

		public void SetOncopy(object p)
		{
			throw new NotImplementedException();
		}

		public object GetOncopy()
		{
			throw new NotImplementedException();
		}

		public void SetOnbeforepaste(object p)
		{
			throw new NotImplementedException();
		}

		public object GetOnbeforepaste()
		{
			throw new NotImplementedException();
		}

		public void SetOnpaste(object p)
		{
			throw new NotImplementedException();
		}

		public object GetOnpaste()
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// GetCurrentStyle throws here, as do GetRuntimeStyle and the GetBase style getters further
		/// down.
		/// </summary>
		public quavitra.IHTMLCurrentStyle GetCurrentStyle()
		{
			throw new NotImplementedException();
		}

		public void SetOnpropertychange(object p)
		{
			throw new NotImplementedException();
		}

		public object GetOnpropertychange()
		{
			throw new NotImplementedException();
		}

		public object GetClientRects()
		{
			throw new NotImplementedException();
		}

		public object GetBoundingClientRect()
		{
			throw new NotImplementedException();
		}

		public void SetExpression(string propname, string expression, string language)
		{
			throw new NotImplementedException();
		}

		public object GetExpression(object propname)
		{
			throw new NotImplementedException();
		}

		public bool RemoveExpression(string propname)
		{
			throw new NotImplementedException();
		}

		public void SetTabIndex(short p)
		{
			throw new NotImplementedException();
		}

		public short GetTabIndex()
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Focus, Blur and the focus, blur and resize handler accessors throw, so a comment cannot
		/// take part in keyboard focus.
		/// </summary>
		public void Focus()
		{
			throw new NotImplementedException();
		}

		public void SetAccessKey(string p)
		{
			throw new NotImplementedException();
		}

		public string GetAccessKey()
		{
			throw new NotImplementedException();
		}

		public void SetOnblur(object p)
		{
			throw new NotImplementedException();
		}

		public object GetOnblur()
		{
			throw new NotImplementedException();
		}

		public void SetOnfocus(object p)
		{
			throw new NotImplementedException();
		}

		public object GetOnfocus()
		{
			throw new NotImplementedException();
		}

		public void SetOnresize(object p)
		{
			throw new NotImplementedException();
		}

		public object GetOnresize()
		{
			throw new NotImplementedException();
		}

		public void Blur()
		{
			throw new NotImplementedException();
		}

		public void AddFilter(object pUnk)
		{
			throw new NotImplementedException();
		}

		public void RemoveFilter(object pUnk)
		{
			throw new NotImplementedException();
		}

		public int GetClientHeight()
		{
			throw new NotImplementedException();
		}

		public int GetClientWidth()
		{
			throw new NotImplementedException();
		}

		public int GetClientTop()
		{
			throw new NotImplementedException();
		}

		public int GetClientLeft()
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// AttachEvent and DetachEvent throw, so no event of any name can be subscribed on a
		/// comment.
		/// </summary>
		public bool AttachEvent(string ev, object pdisp)
		{
			throw new NotImplementedException();
		}

		public void DetachEvent(string ev, object pdisp)
		{
			throw new NotImplementedException();
		}

		public object GetReadyState()
		{
			throw new NotImplementedException();
		}

		public void SetOnreadystatechange(object p)
		{
			throw new NotImplementedException();
		}

		public object GetOnreadystatechange()
		{
			throw new NotImplementedException();
		}

		public void SetOnrowsdelete(object p)
		{
			throw new NotImplementedException();
		}

		public object GetOnrowsdelete()
		{
			throw new NotImplementedException();
		}

		public void SetOnrowsinserted(object p)
		{
			throw new NotImplementedException();
		}

		public object GetOnrowsinserted()
		{
			throw new NotImplementedException();
		}

		public void SetOncellchange(object p)
		{
			throw new NotImplementedException();
		}

		public object GetOncellchange()
		{
			throw new NotImplementedException();
		}

		public void SetDir(string p)
		{
			throw new NotImplementedException();
		}

		public string GetDir()
		{
			throw new NotImplementedException();
		}

		public object CreateControlRange()
		{
			throw new NotImplementedException();
		}

		public int GetScrollHeight()
		{
			throw new NotImplementedException();
		}

		public int GetScrollWidth()
		{
			throw new NotImplementedException();
		}

		public void SetScrollTop(int p)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// This overload takes a bool, unlike the object overload in the IHTMLElement region; both
		/// throw.
		/// </summary>
		public void scrollIntoView(bool alignWithTop)
		{
			throw new NotImplementedException();
		}

		public int GetScrollTop()
		{
			throw new NotImplementedException();
		}

		public void SetScrollLeft(int p)
		{
			throw new NotImplementedException();
		}

		public int GetScrollLeft()
		{
			throw new NotImplementedException();
		}

		public void ClearAttributes()
		{
			throw new NotImplementedException();
		}

		public void MergeAttributes(quavitra.IHTMLElement mergeThis)
		{
			throw new NotImplementedException();
		}

		public void SetOncontextmenu(object p)
		{
			throw new NotImplementedException();
		}

		public object GetOncontextmenu()
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// InsertAdjacentElement throws for every where value, unlike insertAdjacentHTML, which
		/// accepts "beforeBegin".
		/// </summary>
		public quavitra.IHTMLElement InsertAdjacentElement(string where, quavitra.IHTMLElement insertedElement)
		{
			throw new NotImplementedException();
		}

		public quavitra.IHTMLElement ApplyElement(quavitra.IHTMLElement apply, string where)
		{
			throw new NotImplementedException();
		}

		public string GetAdjacentText(string where)
		{
			throw new NotImplementedException();
		}

		public string ReplaceAdjacentText(string where, string newText)
		{
			throw new NotImplementedException();
		}

		public bool GetCanHaveChildren()
		{
			throw new NotImplementedException();
		}

		public int AddBehavior(string bstrUrl, ref object pvarFactory)
		{
			throw new NotImplementedException();
		}

		public bool RemoveBehavior(int cookie)
		{
			throw new NotImplementedException();
		}

		public quavitra.IHTMLStyle GetRuntimeStyle()
		{
			throw new NotImplementedException();
		}

		public object GetBehaviorUrns()
		{
			throw new NotImplementedException();
		}

		public void SetTagUrn(string p)
		{
			throw new NotImplementedException();
		}

		public string GetTagUrn()
		{
			throw new NotImplementedException();
		}

		public void SetOnbeforeeditfocus(object p)
		{
			throw new NotImplementedException();
		}

		public object GetOnbeforeeditfocus()
		{
			throw new NotImplementedException();
		}

		public int GetReadyStateValue()
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Throws for a comment, whereas DocHTMLAdaptor.GetElementsByTagName on the document
		/// returns a collection.
		/// </summary>
		public quavitra.IHTMLElementCollection GetElementsByTagName(string tagname)
		{
			throw new NotImplementedException();
		}

		public quavitra.IHTMLStyle GetBaseStyle()
		{
			throw new NotImplementedException();
		}

		public quavitra.IHTMLCurrentStyle GetBaseCurrentStyle()
		{
			throw new NotImplementedException();
		}

		public quavitra.IHTMLStyle GetBaseRuntimeStyle()
		{
			throw new NotImplementedException();
		}

		public void SetOnmousehover(object p)
		{
			throw new NotImplementedException();
		}

		public object GetOnmousehover()
		{
			throw new NotImplementedException();
		}

		public void SetOnkeydownpreview(object p)
		{
			throw new NotImplementedException();
		}

		public object GetOnkeydownpreview()
		{
			throw new NotImplementedException();
		}

		public object GetBehavior(string bstrName, string bstrUrn)
		{
			throw new NotImplementedException();
		}
		#endregion
	}
}
