// Stand-in for the Gecko HTML engine: documents, a tolerant HTML parser, and the bookkeeping that keeps ranges
// and listeners up to date as the tree changes.
using System;
using Gecko.Interop;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Gecko.DOM;

namespace Gecko
{
	public class GeckoDomDocument : GeckoNode, nsIDOMDocument
	{
		private readonly List<WeakReference> m_liveRanges = new List<WeakReference>();
		private int m_notifySuspended;

		internal GeckoDomDocument() : base(null, NodeType.Document)
		{
		}

		/// <summary>The browser showing this document, or null for a document made on its own.</summary>
		internal GeckoWebBrowser Browser { get; set; }

		public GeckoWindow DefaultView => Browser?.Window;

		public GeckoHtmlElement DocumentElement => m_children.OfType<GeckoHtmlElement>().FirstOrDefault();

		public GeckoHtmlElement Body => DocumentElement?.m_children.OfType<GeckoHtmlElement>().FirstOrDefault(e => e.LocalName == "body");

		public GeckoHtmlElement Head => DocumentElement?.m_children.OfType<GeckoHtmlElement>().FirstOrDefault(e => e.LocalName == "head");

		public GeckoHtmlElement ActiveElement { get; internal set; }

		/// <summary>"on" when the whole document is editable.</summary>
		public string DesignMode { get; set; } = "off";

		public GeckoHtmlElement GetElementById(string id)
		{
			return TreeOrder.Descendants(this).OfType<GeckoHtmlElement>().FirstOrDefault(e => e.GetAttribute("id") == id);
		}

		public GeckoHtmlElement GetHtmlElementById(string id) => GetElementById(id);

		/// <summary>The document's style elements, in document order.</summary>
		public GeckoStyleSheetCollection StyleSheets =>
			new GeckoStyleSheetCollection(TreeOrder.Descendants(this).OfType<GeckoHtmlElement>().Where(e => e.LocalName == "style").Select(e => new GeckoStyleSheet(e)).ToList());

		/// <summary>Nothing is laid out, so no element is found at a point.</summary>
		public GeckoHtmlElement ElementFromPoint(int x, int y) => null;

		public GeckoElementCollection GetElementsByTagName(string tagName)
		{
			return DocumentElement == null ? new GeckoElementCollection(new GeckoHtmlElement[0]) :
				new GeckoElementCollection(new[] { DocumentElement }.Where(e => tagName == "*" || e.LocalName == tagName.ToLowerInvariant())
					.Concat(DocumentElement.GetElementsByTagName(tagName)));
		}

		public GeckoElementCollection GetElementsByClassName(string className)
		{
			return new GeckoElementCollection(TreeOrder.Descendants(this).OfType<GeckoHtmlElement>().Where(e => e.HasClass(className)));
		}

		public GeckoHtmlElement CreateElement(string tagName) => CreateHtmlElement(tagName.ToLowerInvariant());

		public GeckoTextNode CreateTextNode(string data) => new GeckoTextNode(this, data);

		public GeckoNode CreateDocumentFragment() => new GeckoNode(this, NodeType.DocumentFragment);

		public GeckoRange CreateRange()
		{
			var range = new GeckoRange(this);
			m_liveRanges.Add(new WeakReference(range));
			return range;
		}

		public GeckoHtmlElement CreateHtmlElement(string tagName)
		{
			var localName = tagName.ToLowerInvariant();
			switch (localName)
			{
				case "a": return new GeckoAnchorElement(this, localName);
				case "body": return new GeckoBodyElement(this, localName);
				case "form": return new GeckoFormElement(this, localName);
				case "img": return new GeckoImageElement(this, localName);
				case "input": return new GeckoInputElement(this, localName);
				case "option": return new GeckoOptionElement(this, localName);
				case "select": return new GeckoSelectElement(this, localName);
				case "textarea": return new GeckoTextAreaElement(this, localName);
				default: return new GeckoHtmlElement(this, localName);
			}
		}

		/// <summary>Replaces the whole content with the parsed html, always giving html, head and body elements.</summary>
		internal void Load(string html)
		{
			m_notifySuspended++;
			try
			{
				foreach (var child in m_children.ToArray())
					RemoveChild(child);
				HtmlParser.ParseDocument(this, html ?? "");
			}
			finally
			{
				m_notifySuspended--;
			}
		}

		#region keeping ranges and listeners up to date

		private IEnumerable<GeckoRange> LiveRanges
		{
			get
			{
				m_liveRanges.RemoveAll(w => !w.IsAlive);
				return m_liveRanges.Select(w => w.Target as GeckoRange).Where(r => r != null).ToList();
			}
		}

		internal void AfterInsert(GeckoNode parent, int index)
		{
			foreach (var range in LiveRanges)
				range.AdjustAfterInsert(parent, index);
		}

		internal void BeforeRemove(GeckoNode node, GeckoNode parent, int index)
		{
			foreach (var range in LiveRanges)
				range.AdjustBeforeRemove(node, parent, index);
			if (ActiveElement != null && node.IsInclusiveAncestorOf(ActiveElement))
				ActiveElement = null;
		}

		internal void AfterReplaceData(GeckoNode node, int offset, int count, int length)
		{
			foreach (var range in LiveRanges)
				range.AdjustAfterReplaceData(node, offset, count, length);
		}

		internal void AfterSplit(GeckoNode node, int offset, GeckoNode rest)
		{
			foreach (var range in LiveRanges)
				range.AdjustAfterSplit(node, offset, rest);
		}

		/// <summary>Tells the DOMSubtreeModified listeners of the target and its ancestors, and the browser, of a change.</summary>
		internal void NotifyModified(GeckoNode target)
		{
			if (m_notifySuspended > 0 || !IsInclusiveAncestorOf(target))
				return;
			DispatchEvent("DOMSubtreeModified", target);
			Browser?.OnDocumentModified();
		}

		/// <summary>Tells the listeners of the type on the target and its ancestors of an event.</summary>
		internal void DispatchEvent(string type, GeckoNode target)
		{
			var domEvent = new DomEvent(type, target);
			// Listeners run only from the target upward, and the capture flag they were added with
			// is ignored. In the DOM, capturing listeners on the ancestors run first, from the top
			// down, before the bubbling ones.
			for (var node = target; node != null && !domEvent.Stopped; node = node.m_parent)
				foreach (var listener in node.m_listeners?.Where(l => l.Item1 == type).ToList() ?? Enumerable.Empty<Tuple<string, nsIDOMEventListener, bool>>())
					listener.Item2.HandleEvent(domEvent);
		}

		#endregion
	}

	/// <summary>A style sheet given by a style element of the document.</summary>
	public class GeckoStyleSheet
	{
		internal GeckoStyleSheet(GeckoHtmlElement ownerNode)
		{
			OwnerNode = ownerNode;
		}

		public GeckoHtmlElement OwnerNode { get; }
	}

	public class GeckoStyleSheetCollection
	{
		private readonly List<GeckoStyleSheet> m_sheets;

		internal GeckoStyleSheetCollection(List<GeckoStyleSheet> sheets)
		{
			m_sheets = sheets;
		}

		public uint Count => (uint)m_sheets.Count;

		public GeckoStyleSheet this[uint index] => index < m_sheets.Count ? m_sheets[(int)index] : null;
	}

	public class GeckoDocument : GeckoDomDocument
	{
		internal GeckoDocument()
		{
		}
	}

	/// <summary>
	/// A forgiving HTML reader: tags, attributes, text, comments and entities; void elements; a missing end tag is
	/// closed at its parent's end tag, and p/li/option/td/tr close their open sibling.
	/// </summary>
	internal static class HtmlParser
	{
		private static readonly Regex Token = new Regex(
			@"<!--(?<comment>.*?)(-->|$)|<!(?<decl>[^>]*)>|<\?[^>]*>|</(?<end>[A-Za-z][^\s/>]*)[^>]*>|<(?<start>[A-Za-z][^\s/>]*)(?<attrs>(?:[^>""']|""[^""]*""|'[^']*')*?)(?<self>/?)>",
			RegexOptions.Singleline | RegexOptions.Compiled);

		private static readonly Regex Attribute = new Regex(
			@"(?<name>[^\s=/""'>]+)(?:\s*=\s*(?:""(?<value>[^""]*)""|'(?<value>[^']*)'|(?<value>[^\s>]+)))?",
			RegexOptions.Compiled);

		private static readonly Dictionary<string, string[]> ClosedBy = new Dictionary<string, string[]>
		{
			{ "p", new[] { "p", "div", "ul", "ol", "table", "h1", "h2", "h3", "h4", "h5", "h6", "pre", "form", "blockquote" } },
			{ "li", new[] { "li" } },
			{ "option", new[] { "option" } },
			{ "td", new[] { "td", "th", "tr" } },
			{ "th", new[] { "td", "th", "tr" } },
			{ "tr", new[] { "tr" } },
		};

		private static readonly HashSet<string> HeadElements = new HashSet<string> { "title", "meta", "link", "style", "script", "base" };

		public static void ParseDocument(GeckoDomDocument document, string html)
		{
			var container = new GeckoNode(document, NodeType.DocumentFragment);
			Parse(document, html, container);
			var root = container.m_children.OfType<GeckoHtmlElement>().FirstOrDefault(e => e.LocalName == "html");
			if (root == null)
			{
				root = document.CreateHtmlElement("html");
				var head = document.CreateHtmlElement("head");
				var body = document.CreateHtmlElement("body");
				root.AppendChild(head);
				root.AppendChild(body);
				foreach (var node in container.m_children.ToArray())
				{
					if (node is GeckoHtmlElement e && e.LocalName == "head")
					{
						root.ReplaceChild(e, head);
						head = e;
					}
					else if (node is GeckoHtmlElement b && b.LocalName == "body")
					{
						root.ReplaceChild(b, body);
						body = b;
					}
					else if (node is GeckoHtmlElement h && HeadElements.Contains(h.LocalName) && !body.HasChildNodes)
						head.AppendChild(h);
					else
						body.AppendChild(node);
				}
			}
			else
			{
				if (!root.m_children.OfType<GeckoHtmlElement>().Any(e => e.LocalName == "head"))
					root.InsertBefore(document.CreateHtmlElement("head"), root.FirstChild);
				if (!root.m_children.OfType<GeckoHtmlElement>().Any(e => e.LocalName == "body"))
				{
					var body = document.CreateHtmlElement("body");
					foreach (var node in root.m_children.Where(n => !(n is GeckoHtmlElement e && e.LocalName == "head")).ToArray())
						body.AppendChild(node);
					root.AppendChild(body);
				}
			}
			document.AppendChild(root);
		}

		/// <summary>
		/// contextTag is ignored here, so markup is parsed the same way inside any element. The
		/// HTML fragment parsing algorithm lets the context element, such as table or textarea,
		/// change how the markup is read.
		/// </summary>
		public static List<GeckoNode> ParseFragment(GeckoDomDocument document, string html, string contextTag)
		{
			var container = new GeckoNode(document, NodeType.DocumentFragment);
			Parse(document, html, container);
			return container.m_children.ToList();
		}

		private static void Parse(GeckoDomDocument document, string html, GeckoNode container)
		{
			var open = new List<GeckoNode> { container };
			GeckoNode Current() => open[open.Count - 1];
			int position = 0;
			foreach (Match match in Token.Matches(html))
			{
				if (match.Index < position)
					continue;
				AddText(document, Current(), html.Substring(position, match.Index - position));
				position = match.Index + match.Length;
				if (match.Groups["comment"].Success)
					Current().AppendChild(new GeckoComment(document, match.Groups["comment"].Value));
				else if (match.Groups["end"].Success)
				{
					var name = match.Groups["end"].Value.ToLowerInvariant();
					int index = open.FindLastIndex(n => n is GeckoElement e && e.LocalName == name);
					// An end tag with no matching open element is dropped here. The HTML parser
					// instead turns a stray </p> into an empty p element and a stray </br> into a
					// br element.
					if (index > 0)
						open.RemoveRange(index, open.Count - index);
				}
				else if (match.Groups["start"].Success)
				{
					var name = match.Groups["start"].Value.ToLowerInvariant();
					if (ClosedBy.Any(c => c.Value.Contains(name)))
					{
						int index = open.FindLastIndex(n => n is GeckoElement e && ClosedBy.TryGetValue(e.LocalName, out var closers) && closers.Contains(name));
						if (index > 0 && open.Skip(index + 1).All(n => n is GeckoElement e && ClosedBy.ContainsKey(e.LocalName)))
							open.RemoveRange(index, open.Count - index);
					}
					var element = document.CreateHtmlElement(name);
					foreach (Match attribute in Attribute.Matches(match.Groups["attrs"].Value))
						if (!element.HasAttribute(attribute.Groups["name"].Value))
							element.m_attributes.Add(new GeckoAttribute(attribute.Groups["name"].Value.ToLowerInvariant(),
								WebUtility.HtmlDecode(attribute.Groups["value"].Success ? attribute.Groups["value"].Value : "")));
					Current().AppendChild(element);
					if (name == "script" || name == "style" || name == "textarea" || name == "title")
					{
						int end = html.IndexOf("</" + name, position, StringComparison.OrdinalIgnoreCase);
						var content = html.Substring(position, (end < 0 ? html.Length : end) - position);
						if (content.Length > 0)
							element.AppendChild(new GeckoTextNode(document, name == "script" || name == "style" ? content : WebUtility.HtmlDecode(content)));
						if (end < 0)
							position = html.Length;
						else
						{
							int close = html.IndexOf('>', end);
							position = close < 0 ? html.Length : close + 1;
						}
						continue;
					}
					if (!HtmlSerializer.VoidElements.Contains(name) && match.Groups["self"].Value.Length == 0)
						open.Add(element);
				}
			}
			AddText(document, Current(), html.Substring(Math.Min(position, html.Length)));
		}

		private static void AddText(GeckoDomDocument document, GeckoNode parent, string text)
		{
			if (text.Length == 0)
				return;
			text = WebUtility.HtmlDecode(text);
			if (parent.LastChild is GeckoTextNode last)
				last.m_data += text;
			else
				parent.AppendChild(new GeckoTextNode(document, text));
		}
	}
}
