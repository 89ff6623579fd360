// Stand-in for the Gecko HTML engine: elements, their attributes, inline style and HTML serialisation.
using System;
using Gecko.Interop;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Gecko.DOM;

namespace Gecko
{
	public class GeckoAttribute
	{
		public GeckoAttribute(string name, string value)
		{
			Name = name;
			Value = value;
		}

		public string Name { get; }
		public string Value { get; internal set; }
	}

	public class GeckoElement : GeckoNode, nsIDOMElement
	{
		internal readonly List<GeckoAttribute> m_attributes = new List<GeckoAttribute>();
		private readonly string m_localName;

		internal GeckoElement(GeckoDomDocument owner, string localName) : base(owner, NodeType.Element)
		{
			m_localName = localName.ToLowerInvariant();
		}

		/// <summary>The object the engine would hand back for a DOM element: the element itself.</summary>
		public static GeckoElement CreateDomElementWrapper(GeckoWindow window, nsIDOMElement element) => element as GeckoElement;

		public override string NodeName => TagName;

		public string TagName => m_localName.ToUpperInvariant();

		public string LocalName => m_localName;

		public string GetAttribute(string name)
		{
			return m_attributes.FirstOrDefault(a => string.Equals(a.Name, name, StringComparison.OrdinalIgnoreCase))?.Value;
		}

		public void SetAttribute(string name, string value)
		{
			var attribute = m_attributes.FirstOrDefault(a => string.Equals(a.Name, name, StringComparison.OrdinalIgnoreCase));
			if (attribute == null)
				m_attributes.Add(new GeckoAttribute(name.ToLowerInvariant(), value ?? ""));
			else
				attribute.Value = value ?? "";
			OwnerDocumentOrSelf?.NotifyModified(this);
		}

		public bool HasAttribute(string name) => GetAttribute(name) != null;

		public void RemoveAttribute(string name)
		{
			if (m_attributes.RemoveAll(a => string.Equals(a.Name, name, StringComparison.OrdinalIgnoreCase)) > 0)
				OwnerDocumentOrSelf?.NotifyModified(this);
		}

		// With no layout, every box has no size.
		public int ClientWidth => 0;
		public int ClientHeight => 0;

		public string Id
		{
			get { return GetAttribute("id") ?? ""; }
			set { SetAttribute("id", value); }
		}

		public string ClassName
		{
			get { return GetAttribute("class") ?? ""; }
			set { SetAttribute("class", value); }
		}

		public GeckoElementCollection GetElementsByTagName(string tagName)
		{
			return new GeckoElementCollection(TreeOrder.Descendants(this).OfType<GeckoHtmlElement>()
				.Where(e => tagName == "*" || string.Equals(e.LocalName, tagName, StringComparison.OrdinalIgnoreCase)));
		}

		internal bool HasClass(string className)
		{
			return ClassName.Split(new[] { ' ', '\t', '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries).Contains(className);
		}

		internal override GeckoNode ShallowClone()
		{
			var copy = OwnerDocumentOrSelf.CreateHtmlElement(m_localName);
			foreach (var attribute in m_attributes)
				copy.m_attributes.Add(new GeckoAttribute(attribute.Name, attribute.Value));
			return copy;
		}

		public string InnerHtml
		{
			get
			{
				var sb = new StringBuilder();
				foreach (var child in m_children)
					HtmlSerializer.Write(child, sb);
				return sb.ToString();
			}
			set
			{
				foreach (var child in m_children.ToArray())
					RemoveChild(child);
				foreach (var node in HtmlParser.ParseFragment(OwnerDocumentOrSelf, value ?? "", m_localName))
					AppendChild(node);
			}
		}

		/// <summary>InnerHtml under the name scripts use.</summary>
		public string innerHTML
		{
			get { return InnerHtml; }
			set { InnerHtml = value; }
		}

		/// <summary>OuterHtml under the name scripts use.</summary>
		public string outerHTML
		{
			get { return OuterHtml; }
			set { OuterHtml = value; }
		}

		public string OuterHtml
		{
			get
			{
				var sb = new StringBuilder();
				HtmlSerializer.Write(this, sb);
				return sb.ToString();
			}
			set
			{
				var parent = m_parent;
				if (parent == null)
					return;
				var next = NextSibling;
				parent.RemoveChild(this);
				foreach (var node in HtmlParser.ParseFragment(OwnerDocumentOrSelf, value ?? "", parent is GeckoElement e ? e.m_localName : "body"))
					parent.InsertBefore(node, next);
			}
		}
	}

	/// <summary>An HTML element. Known tags get their own class (Gecko.DOM); the rest use this one.</summary>
	public class GeckoHtmlElement : GeckoElement
	{
		internal GeckoHtmlElement(GeckoDomDocument owner, string localName) : base(owner, localName)
		{
		}

		public GeckoHtmlElement Parent => m_parent as GeckoHtmlElement;

		public nsIDOMElement DOMHtmlElement => this;

		public nsIDOMElement DOMElement => this;

		public GeckoStyle Style => new GeckoStyle(this);

		public string Title
		{
			get { return GetAttribute("title") ?? ""; }
			set { SetAttribute("title", value); }
		}

		public string Dir
		{
			get { return GetAttribute("dir") ?? ""; }
			set { SetAttribute("dir", value); }
		}

		public GeckoHtmlElement OffsetParent => Parent;

		// With no layout, every box has no size or position.
		public int OffsetLeft => 0;
		public int OffsetTop => 0;
		public int OffsetWidth => 0;
		public int OffsetHeight => 0;
		public int ScrollLeft { get; set; }
		public int ScrollTop { get; set; }

		public System.Drawing.Rectangle[] ClientRects => new System.Drawing.Rectangle[0];

		public GeckoWindow Window => OwnerDocument?.DefaultView;

		/// <summary>The style the element ends up with: its own and inherited declarations, else the defaults.</summary>
		public GeckoComputedStyle ComputedStyle => new GeckoComputedStyle(this);

		/// <summary>"true", "false" or "inherit", as the contenteditable attribute sets it.</summary>
		public string ContentEditable
		{
			get
			{
				var value = GetAttribute("contenteditable");
				// Any other value comes back lowercased as written here, whereas a browser reports
				// an unrecognised contenteditable value as inherit.
				return value == null ? "inherit" : value == "" ? "true" : value.ToLowerInvariant();
			}
			set
			{
				if (value == "inherit")
					RemoveAttribute("contenteditable");
				else
					SetAttribute("contenteditable", value);
			}
		}

		/// <summary>Parses html and puts it beforebegin, afterbegin, beforeend or afterend of this element.</summary>
		public void InsertAdjacentHTML(string where, string html)
		{
			GeckoNode parent;
			GeckoNode before;
			switch (where.ToLowerInvariant())
			{
				case "beforebegin": parent = m_parent; before = this; break;
				case "afterbegin": parent = this; before = FirstChild; break;
				case "beforeend": parent = this; before = null; break;
				case "afterend": parent = m_parent; before = NextSibling; break;
				default: throw new GeckoException("SyntaxError");
			}
			if (parent == null)
				throw new GeckoException("NoModificationAllowedError");
			foreach (var node in HtmlParser.ParseFragment(OwnerDocumentOrSelf, html ?? "", LocalName))
				parent.InsertBefore(node, before);
		}

		/// <summary>
		/// Does nothing here; in a browser it scrolls the element's ancestors until the element is
		/// visible.
		/// </summary>
		public void ScrollIntoView(bool alignWithTop)
		{
		}

		/// <summary>Raises a left-button click on this element through its browser, as a user click would.</summary>
		public void Click()
		{
			OwnerDocument?.Browser?.RaiseDomEvent("click", this, new DomMouseEventArgs(this, "click", GeckoMouseButton.Left));
		}

		public void Focus()
		{
			var document = OwnerDocument;
			if (document == null)
				return;
			// Any element takes focus here, whereas a browser ignores focus() on an element that
			// cannot be focused, such as a plain div without tabindex.
			document.ActiveElement = this;
			document.Browser?.RaiseDomEvent("focus", this, new DomEventArgs(this, "focus"));
		}

		public void Blur()
		{
			var document = OwnerDocument;
			if (document == null || document.ActiveElement != this)
				return;
			document.ActiveElement = null;
			document.Browser?.RaiseDomEvent("blur", this, new DomEventArgs(this, "blur"));
		}
	}

	public class GeckoElementCollection : IEnumerable<GeckoHtmlElement>
	{
		private readonly List<GeckoHtmlElement> m_elements;

		internal GeckoElementCollection(IEnumerable<GeckoHtmlElement> elements)
		{
			m_elements = elements.ToList();
		}

		public int Length => m_elements.Count;

		public GeckoHtmlElement this[int index] => index >= 0 && index < m_elements.Count ? m_elements[index] : null;

		public IEnumerator<GeckoHtmlElement> GetEnumerator() => m_elements.GetEnumerator();

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
	}

	/// <summary>An element's inline style, read from and written to its style attribute.</summary>
	public class GeckoStyle
	{
		private readonly GeckoElement m_element;

		internal GeckoStyle(GeckoElement element)
		{
			m_element = element;
		}

		private List<KeyValuePair<string, string>> Read()
		{
			return (m_element.GetAttribute("style") ?? "").Split(';')
				.Select(d => d.Split(new[] { ':' }, 2))
				.Where(p => p.Length == 2 && p[0].Trim().Length > 0)
				.Select(p => new KeyValuePair<string, string>(p[0].Trim().ToLowerInvariant(), p[1].Trim()))
				.ToList();
		}

		private void Write(List<KeyValuePair<string, string>> declarations)
		{
			if (declarations.Count == 0)
				m_element.RemoveAttribute("style");
			else
				m_element.SetAttribute("style", string.Join(" ", declarations.Select(d => d.Key + ": " + d.Value + ";")));
		}

		public string GetPropertyValue(string name)
		{
			return Read().LastOrDefault(d => d.Key == name.ToLowerInvariant()).Value ?? "";
		}

		/// <summary>
		/// Values are stored as given, with no CSS validation; a browser drops a declaration whose
		/// value it cannot parse.
		/// </summary>
		public void SetPropertyValue(string name, string value)
		{
			var declarations = Read();
			declarations.RemoveAll(d => d.Key == name.ToLowerInvariant());
			if (!string.IsNullOrEmpty(value))
				declarations.Add(new KeyValuePair<string, string>(name.ToLowerInvariant(), value));
			Write(declarations);
		}
	}

	public class GeckoComputedStyle
	{
		private static readonly HashSet<string> Inherited = new HashSet<string>
			{ "direction", "white-space", "color", "font-family", "font-size", "font-style", "font-weight", "line-height", "text-align", "visibility" };

		private static readonly HashSet<string> Blocks = new HashSet<string>
			{ "html", "body", "div", "p", "h1", "h2", "h3", "h4", "h5", "h6", "ul", "ol", "li", "table", "form", "pre", "blockquote", "hr", "address", "center" };

		private readonly GeckoHtmlElement m_element;

		internal GeckoComputedStyle(GeckoHtmlElement element)
		{
			m_element = element;
		}

		/// <summary>
		/// Only inline style attributes and dir are read here, never style sheets, and a property
		/// not handled in the switch below gives an empty string. A browser's computed style
		/// applies style sheets and gives a value for every property, with colours as rgb().
		/// </summary>
		public string GetPropertyValue(string name)
		{
			name = name.ToLowerInvariant();
			for (var element = m_element; element != null; element = Inherited.Contains(name) ? element.Parent : null)
			{
				var value = element.Style.GetPropertyValue(name);
				if (value.Length > 0)
					return value;
				if (name == "direction" && (element.GetAttribute("dir") == "rtl" || element.GetAttribute("dir") == "ltr"))
					return element.GetAttribute("dir");
			}
			switch (name)
			{
				case "display": return m_element.LocalName == "li" ? "list-item" : Blocks.Contains(m_element.LocalName) ? "block" : "inline";
				case "direction": return "ltr";
				case "white-space": return m_element.LocalName == "pre" ? "pre" : "normal";
				case "visibility": return "visible";
				default: return "";
			}
		}
	}

	internal static class HtmlSerializer
	{
		internal static readonly HashSet<string> VoidElements = new HashSet<string>
			{ "area", "base", "br", "col", "embed", "hr", "img", "input", "link", "meta", "param", "source", "track", "wbr" };

		private static readonly HashSet<string> RawTextElements = new HashSet<string> { "script", "style" };

		public static void Write(GeckoNode node, StringBuilder sb)
		{
			switch (node.NodeType)
			{
				case NodeType.Text:
					if (node.m_parent is GeckoElement p && RawTextElements.Contains(p.LocalName))
						sb.Append(node.m_data);
					else
						sb.Append(EscapeText(node.m_data));
					break;
				case NodeType.Comment:
					sb.Append("<!--").Append(node.m_data).Append("-->");
					break;
				case NodeType.Element:
					var element = (GeckoElement)node;
					sb.Append('<').Append(element.LocalName);
					foreach (var attribute in element.m_attributes)
						sb.Append(' ').Append(attribute.Name).Append("=\"").Append(EscapeAttribute(attribute.Value)).Append('"');
					sb.Append('>');
					if (VoidElements.Contains(element.LocalName))
						break;
					foreach (var child in node.m_children)
						Write(child, sb);
					sb.Append("</").Append(element.LocalName).Append('>');
					break;
				default:
					foreach (var child in node.m_children)
						Write(child, sb);
					break;
			}
		}

		private static string EscapeText(string text)
		{
			return text.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\u00A0", "&nbsp;");
		}

		private static string EscapeAttribute(string text)
		{
			return text.Replace("&", "&amp;").Replace("\"", "&quot;").Replace("\u00A0", "&nbsp;");
		}
	}
}
