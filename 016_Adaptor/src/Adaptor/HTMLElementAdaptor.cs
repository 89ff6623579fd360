/*
 * Exposes a Gecko HTML element through the IHTMLElement and IHTMLElement2 interfaces, so code
 * written against that MSHTML-style element API can read and edit a Gecko document owned by a
 * FirefoxHtmlEditor. Element adaptors normally come from the editor's Cache through
 * CreateElementAdaptor, and each one keeps a few values of its own (class name, tag name, parent)
 * after the first read. Setters that replace content call ResetCaches, which clears the editor's
 * cached values and, when the body is rewritten, also clears the adaptor cache, resets the
 * selection listener and change monitor and raises a document reset event. Text setters and
 * getters convert between DOM text, CR-LF line breaks and br elements.
 * HTMLElementCollectionAdaptor wraps a sequence of Gecko elements and turns each item into an
 * editor node adaptor only as it is enumerated.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using Adaptor.GeckoExtensions;
using Gecko;
using Gecko.DOM;
using quavitra;

namespace Adaptor
{
	public class HTMLElementAdaptor : HTMLDOMNodeAdaptor, IHTMLElement, IHTMLElement2
	{
		/// <summary>
		/// The Gecko element every member reads and writes; it is readonly, so an adaptor stays
		/// bound to one element even after that element is replaced in the DOM.
		/// </summary>
		public readonly GeckoHtmlElement m_wrappedElement;
		/// <summary>
		/// Holds String.Empty once a read has found no class, so later reads return null without
		/// asking Gecko again; null here means the value has not been read yet.
		/// </summary>
		private string m_cachedClassName;
		private string cachedTagName = null;
		/// <summary>
		/// Set on the first parentElement read and reused after that, so a later move of the
		/// element does not change what this adaptor reports as its parent.
		/// </summary>
		private IHTMLElement cachedParent = null;

		/// <summary>
		/// Lookups go through the editor's Cache, so repeated requests for one element can share an
		/// adaptor and its cached values.
		/// </summary>
		public static HTMLElementAdaptor CreateElementAdaptor(FirefoxHtmlEditor adaptor, GeckoHtmlElement wrappedElement)
		{
			return adaptor.Cache.Get(adaptor, wrappedElement);
		}

		protected internal HTMLElementAdaptor(FirefoxHtmlEditor adaptor, GeckoHtmlElement wrappedElement)
			: base(adaptor, wrappedElement)
		{
			m_wrappedElement = wrappedElement;
		}

		#region Overrides of Object

		/// <summary>
		/// Determines whether the specified object is equal to the current object.
		/// </summary>
		/// <returns>
		/// true if the specified object  is equal to the current object; otherwise, false.
		/// </returns>
		/// <param name="o">The object to compare with the current object. </param>
		public override bool Equals(object o)
		{
			// Any non-adaptor argument, including null, gives false before the cast below.
			if (!(o is HTMLElementAdaptor))
				return false;

			HTMLElementAdaptor adaptor = (HTMLElementAdaptor)o;
			// Equality compares the hash codes of the wrapped node held by the base class rather
			// than comparing references.
			return (adaptor.m_wrappedNode.GetHashCode() == m_wrappedNode.GetHashCode());
		}

		/// <summary>
		/// Serves as a hash function for a particular type.
		/// </summary>
		/// <returns>
		/// A hash code for the current <see cref="T:System.Object"/>.
		/// </returns>
		/// <filterpriority>2</filterpriority>
		public override int GetHashCode()
		{
			// Returns 0 for an adaptor with no wrapped element, so such adaptors can still be
			// hashed.
			if (m_wrappedElement == null) return 0;
			return m_wrappedElement.GetHashCode();
		}
		#endregion
		/// <summary>
		/// Finds the first direct child (not any deeper descendant) whose node name matches
		/// elementType ignoring case, e.g. "td" matches a TD child; a match that is not a
		/// GeckoHtmlElement yields null through the as-cast.
		/// </summary>
		public HTMLElementAdaptor GetChildOfType(string elementType)
		{
			GeckoHtmlElement geckoHtmlElement =
				m_wrappedElement.ChildNodes.FirstOrDefault(n => StringComparer.OrdinalIgnoreCase.Equals(n.NodeName, elementType)) as GeckoHtmlElement;
			// Builds the adaptor with the constructor directly rather than through
			// CreateElementAdaptor, so this instance is not taken from the editor's Cache.
			return geckoHtmlElement != null ? new HTMLElementAdaptor(m_firefoxHtmlEditor, geckoHtmlElement) : null;
		}

		/// <summary>
		/// lFlags is accepted for interface compatibility but not used; a non-null value is stored
		/// as its ToString() text, e.g. the integer 5 becomes "5".
		/// </summary>
		public void SetAttribute(string strAttributeName, object attributeValue, int lFlags)
		{
			m_wrappedElement.SetAttribute(strAttributeName, attributeValue == null ? null : attributeValue.ToString());
		}

		/// <summary>
		/// Three outcomes: DBNull.Value when the attribute is absent, null when it is present but
		/// empty, otherwise the string value, so callers can tell a missing attribute from an empty
		/// one.
		/// </summary>
		public object GetAttribute(string strAttributeName, int lFlags)
		{
			if (!m_wrappedElement.HasAttribute(strAttributeName))
			{
				return DBNull.Value;
			}

			string value = m_wrappedElement.GetAttribute(strAttributeName);
			return !String.IsNullOrEmpty(value) ? value : null;
		}

		/// <summary>
		/// Returns true only if the attribute existed and was removed; lFlags is ignored.
		/// </summary>
		public bool RemoveAttribute(string strAttributeName, int lFlags)
		{
			if (!m_wrappedElement.HasAttribute(strAttributeName))
				return false;

			m_wrappedElement.RemoveAttribute(strAttributeName);
			return true;
		}

		/// <summary>
		/// varargStart is unboxed to bool, so a null or non-bool argument throws before any
		/// scrolling happens.
		/// </summary>
		public void scrollIntoView(object varargStart)
		{
			m_wrappedElement.ScrollIntoView((bool)varargStart);
		}
		public bool Contains(IHTMLElement pChild)
		{
			throw new NotImplementedException();
		}

		public void insertAdjacentHTML(string where, string html)
		{
			m_wrappedElement.InsertAdjacentHTML(@where, @html);
		}

		public void insertAdjacentText(string where, string text)
		{
			throw new NotImplementedException();
		}

		public void Click()
		{
			m_wrappedElement.Click();
		}

		public string toString()
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Reads go through m_cachedClassName, so a class change made directly in the DOM is not
		/// seen after the first read; the setter keeps the cache in step.
		/// </summary>
		public string className
		{
			get
			{
				if (m_cachedClassName != null)
				{
					// The empty-string sentinel maps back to null, matching the uncached path
					// below.
					return m_cachedClassName.Length == 0 ? null : m_cachedClassName;
				}
				var className = m_wrappedElement.ClassName;
				if (String.IsNullOrEmpty(className))
				{
					m_cachedClassName = String.Empty;
					return null;
				}
				return m_cachedClassName = className;
			}
			set
			{
				// Setting null clears the cache, so the next read asks Gecko again; setting ""
				// stores the sentinel and the next read returns null.
				m_cachedClassName = value;
				m_wrappedElement.ClassName = value;
			}
		}

		public string id
		{
			get
			{
				string id = m_wrappedElement.Id;
				// An empty id is reported as null, the same convention as className and innerHTML.
				if (String.IsNullOrEmpty(id))
					return null;
				return id;
			}
			set { m_wrappedElement.Id = value; }
		}

		public string tagName
		{
			get
			{
				// The tag name is read once and then reused for the life of the adaptor.
				if (cachedTagName != null)
				{
					return cachedTagName;
				}
				return cachedTagName = m_wrappedElement.TagName;
			}
		}

		public IHTMLElement parentElement
		{
			get
			{
				// _stale comes from the base adaptor; once it is set, no parent is reported even
				// if one is cached.
				if (_stale)
					return null;
				if (cachedParent != null)
					return cachedParent;

				if (m_wrappedElement.Parent == null)
					return null;
				// The parent adaptor is obtained through the Cache and then kept in cachedParent.
				return cachedParent = CreateElementAdaptor(m_firefoxHtmlEditor, m_wrappedElement.Parent);
			}
		}

		public IHTMLStyle style
		{
			get
			{
				// Each read builds a new style adaptor over the same element, so nothing is cached
				// between reads.
				return new HTMLStyleAdaptor(m_firefoxHtmlEditor, m_wrappedElement);
			}
		}

		public object onhelp { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }

		public object onclick { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }

		public object ondblclick { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }

		public object onkeydown { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }

		public object onkeyup { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }

		public object onkeypress { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }

		public object onmouseout { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }

		public object onmouseover { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }

		public object onmousemove { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }

		public object onmousedown { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }

		public object onmouseup { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }

		public object document
		{
			get
			{
				// Each read returns a new MarkupServicesAdaptor over the editor, not a per-element
				// object.
				return new MarkupServicesAdaptor(m_firefoxHtmlEditor);
			}
		}

		public string title
		{
			// Returns the raw Gecko value, without the DBNull.Value or null mapping that
			// GetAttribute applies.
			get { return m_wrappedElement.GetAttribute("title"); }
			set { m_wrappedElement.SetAttribute("title", value); }
		}

		public string language { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }

		public object onselectstart { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }

		public int sourceIndex
		{
			get { throw new NotImplementedException(); }
		}

		public object recordNumber
		{
			get { throw new NotImplementedException(); }
		}

		public string lang { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }

		public int offsetLeft
		{
			get
			{
				return m_wrappedElement.OffsetLeft;
			}
		}

		public int offsetTop
		{
			get
			{
				return m_wrappedElement.OffsetTop;
			}
		}

		public int offsetWidth
		{
			get
			{
				return m_wrappedElement.OffsetWidth;
			}
		}

		public int offsetHeight
		{
			get
			{
				return m_wrappedElement.OffsetHeight;
			}
		}

		public IHTMLElement offsetParent
		{
			get
			{
				// The body reports no offset parent; any other element wraps Gecko's OffsetParent
				// through the Cache.
				if (m_wrappedElement.TagName.ToLowerInvariant() == "body")
					return null;  // Otherwise, we would get NumbersSectionHead's offset, rather than the section's offset.
				else
					return CreateElementAdaptor(m_firefoxHtmlEditor, m_wrappedElement.OffsetParent);
			}
		}

		public string innerHTML
		{
			get
			{
				// An empty inner HTML is reported as null.
				if (m_wrappedElement.InnerHtml == String.Empty)
					return null;
				return m_wrappedElement.InnerHtml;
			}
			set
			{
				// The body is not edited in place: a shallow clone gets the new markup and then
				// replaces the old body in its parent, and the caches are reset for a
				// whole-document change.
				var isBodyElement = m_wrappedElement.IsBodyElement();
				if (isBodyElement)
				{
					// CloneNode(false) copies the element and its attributes but none of its
					// children, so only the new markup ends up inside.
					var clone = m_wrappedElement.CloneNode(false);
					// The clone is wrapped as a GeckoHtmlElement for the same window so that
					// InnerHtml can be set on it.
					var newElement = (GeckoHtmlElement)Gecko.GeckoElement.CreateDomElementWrapper(m_wrappedElement.Window, (nsIDOMElement)clone.DomObject);
					newElement.InnerHtml = value;
					// After the swap, the body in the document is the new element, while
					// m_wrappedElement still refers to the detached old body.
					m_wrappedElement.Parent.ReplaceChild(newElement, m_wrappedElement);
				}
				else
				{
					m_wrappedElement.InnerHtml = value;
				}
				// Runs after both branches, so ClearCachedValues is always called and the full
				// reset happens only for the body.
				ResetCaches(isBodyElement);
			}
		}

		/// <summary>
		/// Called after content writes; isBodyElement selects the heavier reset used when the whole
		/// document body has changed.
		/// </summary>
		private void ResetCaches(bool isBodyElement)
		{
			if (isBodyElement)
			{
				// The adaptor cache is cleared first, so adaptors created after the reset are not
				// handed out from before it.
				m_firefoxHtmlEditor.Cache.Clear();
				// we need to stop the old selectionListener before clearing it
				m_firefoxHtmlEditor.ResetSelectionListener();
				m_firefoxHtmlEditor.ResetChangeMonitor();
				// The reset event is raised last, after the cache, selection listener and change
				// monitor have been reset.
				m_firefoxHtmlEditor.FireDocumentResetEvent();
			}
			// Cached values on the editor are cleared for every content write, not only for the
			// body.
			m_firefoxHtmlEditor.ClearCachedValues();
		}

		/// <summary>
		/// Unlike innerTextLegacy, this property passes text through unchanged: no br handling,
		/// space trimming or line-break conversion.
		/// </summary>
		public string InnerText
		{
			get
			{
				// Null-conditional access returns null instead of throwing when there is no
				// wrapped element.
				return m_wrappedElement?.TextContent;
			}
			set
			{
				if (m_wrappedElement == null)
					return;
				m_wrappedElement.TextContent = value;
				ResetCaches(m_wrappedElement.IsBodyElement());
			}
		}

		/// <summary>
		/// Public form of innerTextInternal; the setter adds a cache reset after the text is
		/// written.
		/// </summary>
		public string innerTextLegacy
		{
			get
			{
				return innerTextInternal;
			}
			set
			{
				innerTextInternal = value;
				ResetCaches(m_wrappedElement.IsBodyElement());
			}
		}

		/// <summary>
		/// Virtual so that derived adaptors can supply their own text conversion.
		/// </summary>
		protected virtual string innerTextInternal
		{
			get
			{
				if (_stale)
					return null;

				// Textarea elements are rejected in both directions before any text is read or
				// written.
				if (m_wrappedElement is GeckoTextAreaElement)
					throw new NotImplementedException();

				var text = m_wrappedElement.TextContent;
				// TextContent leaves out br elements, so when the element contains at least one br
				// the text is rebuilt by ExtractTextHelper, which puts a newline at each br.
				if (text.Length > 0 && m_wrappedElement.CountNumberOfBreakElements() > 0)
					text = ExtractTextHelper(m_wrappedElement);

				if (String.IsNullOrEmpty(text))
					return null;
				// Leading spaces are trimmed only when there are at least two, e.g. "  foo"
				// becomes "foo" while " foo" is left as it is.
				if (text.StartsWith("  ", StringComparison.Ordinal))
					text = text.TrimStart(new[] { ' ' });
				// Two or more trailing spaces collapse to one, e.g. "foo   " becomes "foo" and
				// then "foo "; a single trailing space is kept.
				if (text.EndsWith("  ", StringComparison.Ordinal))
				{
					text = text.TrimEnd(new[] { ' ' });
					text += " ";
				}

				// When the editor's ReplaceNbspWitTilde flag is set, non-breaking spaces (U+00A0)
				// are returned as ordinary spaces.
				if(m_firefoxHtmlEditor.ReplaceNbspWitTilde)
					text = text.Replace((char)160, ' ');
				// Newlines, including those added for br elements, are returned as CR-LF; e.g.
				// "a<br>b" reads as "a\r\nb".
				text = text.Replace("\n", "\r\n");
				return text;
			}
			set
			{
				if (m_wrappedElement is GeckoTextAreaElement)
					throw new NotImplementedException();

				if (value == null)
				{
					// A null value clears the element's text and skips the escaping and line-break
					// steps below.
					m_wrappedElement.TextContent = null;
					return;
				}
				// Under this flag pair, multi-line values have every ordinary space changed to
				// U+00A0, e.g. "  x\ny" becomes two non-breaking spaces, then "x\ny".
				if (m_firefoxHtmlEditor.ReplaceNbspWitTilde && !m_firefoxHtmlEditor.MultiLineTextWraps)
				{
					//this following code is meant  keep multiline edits so that if you have a paragraph in a table
					// and select all the text in it you can still indent the text in exactly the same way as it looked
					// in the original layout engine and have it exactly the same after you edit it.
					// because with a single line text box (jscript set html) you only need to put in one &nbsp; at the begining
					// of the line to make the rest of the line act like a word so that if need be a <br> will be inserted
					// an the line wont be overflowed off the right hand side of the text area
					// where as with a multiline text box on the other hand if you only encode the first char they all become real
					// linefeeds and you wont be able to have easily have wordwrapping functionality for them anymore.
					// you must encode all of the leading spaces to &nbsp; just to get the effect that you require which is
					// to be able to have part of a DOM text section read-only, but be able to add and remove text to the end
					// (or middle) of it.
					if (value.Contains("\n") || value.Contains("\r"))
						value = value.Replace(' ', (char)160);
				}
				// Angle brackets are escaped before br tags are added, so the br elements inserted
				// below are the only markup this setter produces.
				value = value.Replace("<", "&lt;");
				value = value.Replace(">", "&gt;");
				// CR-LF is replaced before the lone CR and LF cases, so "a\r\nb" becomes "a<br>b"
				// with one br rather than two.
				value = value.Replace("\r\n", "<br>");
				value = value.Replace("\n\r", "<br>");
				value = value.Replace("\n", "<br>");
				value = value.Replace("\r", "<br>");
				// The text is written as HTML so the br elements become real line breaks; unlike
				// the innerHTML setter, the body is not swapped here.
				m_wrappedElement.InnerHtml = value;
			}
		}

		/// <summary>
		/// Depth-first walk that concatenates the text nodes in document order and adds "\n" for
		/// each br; e.g. p("a", br, span("b")) gives "a\nb".
		/// </summary>
		static string ExtractTextHelper(GeckoNode node)
		{
			var sb = new StringBuilder();
			if (node.NodeType == NodeType.Text)
			{
				sb.Append(node.TextContent);
			}
			// Checked separately from the text-node case, so a br node adds its newline and then
			// goes on to recurse like any other node.
			if (node.IsBr())
			{
				sb.Append("\n");
			}
			if (node.HasChildNodes)
			{
				foreach (var childNode in node.ChildNodes)
				{
					sb.Append(ExtractTextHelper(childNode));
				}
			}
			return sb.ToString();
		}

		public string outerHTML
		{
			get
			{
				return m_wrappedElement.OuterHtml;
			}
			set
			{
				// An element without a parent element is left as it is and the new markup is
				// dropped.
				if (m_wrappedElement.ParentElement == null)
				{
					return;
				}
				// The holder is made before the insertion so that it can still find its element
				// once the new markup sits beside it.
				var holder = new ElementHolder(m_firefoxHtmlEditor, m_wrappedElement);
				// The new markup goes in before the element, so after the removal below it
				// occupies the element's position.
				m_firefoxHtmlEditor.InsertHtmlBefore(value, m_wrappedElement);
				// The element yielded by the holder is the one detached below; if it has no
				// parent, only an error is traced and the inserted markup stays in place.
				var newElement = holder.GetElement();
				if (newElement?.ParentElement == null)
				{
					Trace.TraceError("HtmlElementAdaptor::outerHTML set failed to work correctly.");
					return;
				}
				newElement.ParentElement.RemoveChild(newElement);
			}
		}

		/// <summary>
		/// Simulate the MSHTML outerText property.
		/// </summary>
		public string outerText
		{
			get
			{
				// There doesn't seem to be the exact equivalent, so this should be close enough.
				return m_wrappedElement.TextContent;
			}
			set
			{
				throw new NotImplementedException();
			}
		}

		public IHTMLElement parentTextEdit
		{
			get { throw new NotImplementedException(); }
		}

		public bool isTextEdit
		{
			get { throw new NotImplementedException(); }
		}

		public object filters
		{
			get { throw new NotImplementedException(); }
		}

		public object ondragstart { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }

		public object onbeforeupdate { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }

		public object onafterupdate { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }

		public object onerrorupdate { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }

		public object onrowexit { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }

		public object onrowenter { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }

		public object ondatasetchanged { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }

		public object ondataavailable { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }

		public object ondatasetcomplete { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }

		public object onfilterchange { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }

		public object children
		{
			get { throw new NotImplementedException(); }
		}

		public object all
		{
			get { throw new NotImplementedException(); }
		}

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

		public IHTMLCurrentStyle GetCurrentStyle()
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
			// Returns Gecko's ClientRects object as it is, with no wrapping.
			return m_wrappedElement.ClientRects;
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

		public void Focus()
		{
			m_wrappedElement.Focus();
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
			// Returns the element's dir value from Gecko as it is.
			return m_wrappedElement.Dir;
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
			// Writes the scroll offset on any element, while GetScrollTop reads it back only for
			// the body or root element.
			m_wrappedElement.ScrollTop = p;
		}

		public void scrollIntoView(bool alignWithTop)
		{
			// Overload taking a bool directly, so no unboxing takes place, unlike the object
			// overload above.
			m_wrappedElement.ScrollIntoView(alignWithTop);
		}

		public int GetScrollTop()
		{
			// Elements other than the body and the html root always report 0, whatever their own
			// scroll position.
			if (!m_wrappedElement.IsBodyElement() && !m_wrappedElement.IsHtmlRootElement())
				return 0;
			return m_wrappedElement.ScrollTop;
		}

		public void SetScrollLeft(int p)
		{
			m_wrappedElement.ScrollLeft = p;
		}

		public int GetScrollLeft()
		{
			// Unlike GetScrollTop, this reads the offset from any element.
			return m_wrappedElement.ScrollLeft;
		}

		public void ClearAttributes()
		{
			throw new NotImplementedException();
		}

		public void MergeAttributes(IHTMLElement mergeThis)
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

		public IHTMLElement InsertAdjacentElement(string @where, IHTMLElement insertedElement)
		{
			throw new NotImplementedException();
		}

		public IHTMLElement ApplyElement(IHTMLElement apply, string where)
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

		public IHTMLStyle GetRuntimeStyle()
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

		public IHTMLElementCollection GetElementsByTagName(string tagname)
		{
			// Searches descendants of this element only, not the whole document.
			var result = m_wrappedElement.GetElementsByTagName(tagname);
			// Cast is lazy, so each node is cast only when the collection is enumerated or
			// counted; a node that is not a GeckoHtmlElement throws at that point.
			return new HTMLElementCollectionAdaptor(m_firefoxHtmlEditor, result.Cast<GeckoHtmlElement>());
		}

		public IHTMLStyle GetBaseStyle()
		{
			throw new NotImplementedException();
		}

		public IHTMLCurrentStyle GetBaseCurrentStyle()
		{
			throw new NotImplementedException();
		}

		public IHTMLStyle GetBaseRuntimeStyle()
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
	}

	/// <summary>
	/// Wraps a sequence of Gecko elements; the sequence is not copied, so each enumeration or
	/// length read walks it again.
	/// </summary>
	class HTMLElementCollectionAdaptor : IHTMLElementCollection, IEnumerable
	{
		public HTMLElementCollectionAdaptor(FirefoxHtmlEditor adaptor, IEnumerable<GeckoHtmlElement> elements)
		{
			_geckoWebBrowser = adaptor;
			_wrappedElements = elements;
		}

		public HTMLElementCollectionAdaptor(FirefoxHtmlEditor adaptor, IEnumerable<GeckoHtmlElement> elements, object elementsSource)
		{
			_geckoWebBrowser = adaptor;
			_wrappedElements = elements;
			_elementsSource = elementsSource;
		}

		#region IEnumerable Members
		public string toString()
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Each call returns a new enumerator over the wrapped sequence, so separate enumerations
		/// do not share position.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			return new HTMLElementCollectionEnumerator(_geckoWebBrowser, _wrappedElements.GetEnumerator());
		}
		#endregion

		/// <summary>
		/// Forwards movement to the Gecko enumerator and converts only the item that is read.
		/// </summary>
		protected class HTMLElementCollectionEnumerator : IEnumerator
		{
			public HTMLElementCollectionEnumerator(FirefoxHtmlEditor adaptor, IEnumerator geckoEnumerator)
			{
				m_geckoWebBrowser = adaptor;
				m_geckoEnumerator = geckoEnumerator;
			}

			public object Current
			{
				get
				{

					// The item must be a GeckoNode; the cast throws otherwise.
					GeckoNode geckoCurrent = (GeckoNode)m_geckoEnumerator.Current;
					// The conversion runs on every read of Current, so reading it twice converts
					// the same node twice.
					return m_geckoWebBrowser.ConvertGeckoNodeToIHTMLDomNode(geckoCurrent);
				}
			}

			/// <summary>
			/// Only moves the underlying enumerator; nothing is converted until Current is read.
			/// </summary>
			public bool MoveNext()
			{
				return m_geckoEnumerator.MoveNext();
			}

			public void Reset()
			{
				m_geckoEnumerator.Reset();
			}

			readonly FirefoxHtmlEditor m_geckoWebBrowser;
			readonly IEnumerator m_geckoEnumerator;
		}

		public object Item(object name, object index)
		{
			throw new NotImplementedException();
		}

		public object item(object name, object index)
		{
			throw new NotImplementedException();
		}

		public object tags(object tagName)
		{
			throw new NotImplementedException();
		}

		public int length
		{
			get
			{
				// Count() enumerates the wrapped sequence on every read of length, so the cost
				// grows with the number of elements and any lazy casts run again.
				return _wrappedElements.Count();
			}
			set
			{
				throw new NotImplementedException();
			}
		}

		readonly FirefoxHtmlEditor _geckoWebBrowser;
		readonly object _elementsSource;
		readonly IEnumerable<GeckoHtmlElement> _wrappedElements;
	}
}
