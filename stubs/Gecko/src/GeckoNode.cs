// Stand-in for the Gecko HTML engine: the DOM node tree (nodes, elements, text, comments), with no drawing.
using System;
using Gecko.Interop;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Gecko
{
	public enum NodeType
	{
		Element = 1,
		Text = 3,
		Comment = 8,
		Document = 9,
		DocumentType = 10,
		DocumentFragment = 11
	}

	/// <summary>
	/// A node of the tree. One object stands for one node, so reference equality is node identity.
	/// </summary>
	public class GeckoNode : nsIDOMNode, nsIDOMEventTarget
	{
		internal GeckoNode m_parent;
		internal readonly List<GeckoNode> m_children = new List<GeckoNode>();
		internal GeckoDomDocument m_ownerDocument;
		private readonly NodeType m_nodeType;
		internal string m_data;
		internal List<Tuple<string, nsIDOMEventListener, bool>> m_listeners;

		internal GeckoNode(GeckoDomDocument owner, NodeType nodeType, string data = null)
		{
			m_ownerDocument = owner;
			m_nodeType = nodeType;
			m_data = data;
		}

		/// <summary>The node object for a DOM node the engine handed out: the node itself.</summary>
		internal static GeckoNode Create(mozIDOMWindowProxy window, nsIDOMNode node) => node as GeckoNode;

		public NodeType NodeType => m_nodeType;

		public virtual string NodeName
		{
			get
			{
				switch (m_nodeType)
				{
					case NodeType.Text: return "#text";
					case NodeType.Comment: return "#comment";
					case NodeType.Document: return "#document";
					case NodeType.DocumentFragment: return "#document-fragment";
					default: return "";
				}
			}
		}

		public string NodeValue
		{
			get { return IsCharacterData ? m_data : null; }
			set { if (IsCharacterData) SetData(value); }
		}

		internal bool IsCharacterData => m_nodeType == NodeType.Text || m_nodeType == NodeType.Comment;

		internal void SetData(string value)
		{
			ReplaceData(0, m_data.Length, value ?? "");
		}

		/// <summary>Replaces count characters at offset, moving range boundaries after them as the DOM does.</summary>
		internal void ReplaceData(int offset, int count, string text)
		{
			// An offset past the end is clamped here, whereas the DOM throws an IndexSizeError for
			// it.
			offset = Math.Min(offset, m_data.Length);
			count = Math.Min(count, m_data.Length - offset);
			m_data = m_data.Substring(0, offset) + text + m_data.Substring(offset + count);
			OwnerDocumentOrSelf?.AfterReplaceData(this, offset, count, text.Length);
			OwnerDocumentOrSelf?.NotifyModified(this);
		}

		public virtual string TextContent
		{
			get
			{
				if (IsCharacterData)
					return m_data;
				if (m_nodeType == NodeType.Document)
					return null;
				var sb = new StringBuilder();
				AppendText(this, sb);
				return sb.ToString();
			}
			set
			{
				if (IsCharacterData)
				{
					SetData(value);
					return;
				}
				foreach (var child in m_children.ToArray())
					RemoveChild(child);
				if (!string.IsNullOrEmpty(value))
					AppendChild(new GeckoTextNode(OwnerDocumentOrSelf, value));
			}
		}

		private static void AppendText(GeckoNode node, StringBuilder sb)
		{
			foreach (var child in node.m_children)
			{
				if (child.NodeType == NodeType.Text)
					sb.Append(child.m_data);
				else if (child.NodeType == NodeType.Element || child.NodeType == NodeType.DocumentFragment)
					AppendText(child, sb);
			}
		}

		public GeckoNode ParentNode => m_parent;

		public GeckoHtmlElement ParentElement => m_parent as GeckoHtmlElement;

		public GeckoNode FirstChild => m_children.Count > 0 ? m_children[0] : null;

		public GeckoNode LastChild => m_children.Count > 0 ? m_children[m_children.Count - 1] : null;

		public GeckoNode NextSibling
		{
			get
			{
				if (m_parent == null)
					return null;
				int i = m_parent.m_children.IndexOf(this);
				return i + 1 < m_parent.m_children.Count ? m_parent.m_children[i + 1] : null;
			}
		}

		public GeckoNode PreviousSibling
		{
			get
			{
				if (m_parent == null)
					return null;
				int i = m_parent.m_children.IndexOf(this);
				return i > 0 ? m_parent.m_children[i - 1] : null;
			}
		}

		public bool HasChildNodes => m_children.Count > 0;

		public GeckoNodeCollection ChildNodes => new GeckoNodeCollection(m_children.ToList());

		public GeckoDocument OwnerDocument => m_ownerDocument as GeckoDocument;

		internal GeckoDomDocument OwnerDocumentOrSelf => m_ownerDocument ?? this as GeckoDomDocument;

		/// <summary>The object the engine hands out for this node: the node itself.</summary>
		public object DomObject => this;

		internal int IndexInParent => m_parent == null ? 0 : m_parent.m_children.IndexOf(this);

		internal bool IsInclusiveAncestorOf(GeckoNode node)
		{
			for (; node != null; node = node.m_parent)
				if (node == this)
					return true;
			return false;
		}

		public GeckoNode AppendChild(GeckoNode node)
		{
			return InsertBefore(node, null);
		}

		public GeckoNode InsertBefore(GeckoNode node, GeckoNode before)
		{
			if (node == null)
				throw new ArgumentNullException(nameof(node));
			if (node.IsInclusiveAncestorOf(this))
				throw new GeckoException("HierarchyRequestError");
			if (before != null && before.m_parent != this)
				throw new GeckoException("NotFoundError");
			if (node == before)
				before = node.NextSibling;
			if (node.NodeType == NodeType.DocumentFragment)
			{
				foreach (var child in node.m_children.ToArray())
					InsertBefore(child, before);
				return node;
			}
			node.m_parent?.RemoveChild(node);
			node.SetOwner(OwnerDocumentOrSelf);
			int index = before == null ? m_children.Count : m_children.IndexOf(before);
			m_children.Insert(index, node);
			node.m_parent = this;
			OwnerDocumentOrSelf?.AfterInsert(this, index);
			OwnerDocumentOrSelf?.NotifyModified(this);
			return node;
		}

		public GeckoNode RemoveChild(GeckoNode node)
		{
			if (node == null || node.m_parent != this)
				throw new GeckoException("NotFoundError");
			int index = m_children.IndexOf(node);
			OwnerDocumentOrSelf?.BeforeRemove(node, this, index);
			m_children.RemoveAt(index);
			node.m_parent = null;
			OwnerDocumentOrSelf?.NotifyModified(this);
			return node;
		}

		public GeckoNode ReplaceChild(GeckoNode newChild, GeckoNode oldChild)
		{
			InsertBefore(newChild, oldChild);
			return RemoveChild(oldChild);
		}

		internal void SetOwner(GeckoDomDocument owner)
		{
			if (NodeType == NodeType.Document)
				return;
			m_ownerDocument = owner;
			foreach (var child in m_children)
				child.SetOwner(owner);
		}

		public GeckoNode CloneNode(bool deep)
		{
			var copy = ShallowClone();
			if (deep)
				foreach (var child in m_children)
				{
					var childCopy = child.CloneNode(true);
					childCopy.m_parent = copy;
					copy.m_children.Add(childCopy);
				}
			return copy;
		}

		internal virtual GeckoNode ShallowClone()
		{
			if (m_nodeType == NodeType.Text)
				return new GeckoTextNode(m_ownerDocument, m_data);
			if (m_nodeType == NodeType.Comment)
				return new GeckoComment(m_ownerDocument, m_data);
			// Cloning a document gives a document fragment here, whereas cloneNode on a DOM
			// document returns a new document.
			return new GeckoNode(OwnerDocumentOrSelf, m_nodeType == NodeType.Document ? NodeType.DocumentFragment : m_nodeType, m_data);
		}

		/// <summary>
		/// Bit flags as the DOM defines them: 1 disconnected, 2 preceding, 4 following, 8 contains, 16 contained by.
		/// </summary>
		public ushort CompareDocumentPosition(GeckoNode other)
		{
			if (other == this)
				return 0;
			if (Root(other) != Root(this))
				return 1 | 32;
			if (other.IsInclusiveAncestorOf(this))
				return 2 | 8;
			if (IsInclusiveAncestorOf(other))
				return 4 | 16;
			return (ushort)(TreeOrder.Compare(other, this) < 0 ? 2 : 4);
		}

		internal static GeckoNode Root(GeckoNode node)
		{
			while (node.m_parent != null)
				node = node.m_parent;
			return node;
		}

		/// <summary>
		/// Finds elements by a path of the forms //name, //* and //name[@attribute='value'] (names in any case).
		/// </summary>
		public XPathResult EvaluateXPath(string xpath)
		{
			var match = System.Text.RegularExpressions.Regex.Match(xpath.Trim(), @"^//(?<name>\*|[\w-]+)(\[@(?<attr>[\w-]+)\s*=\s*['""](?<value>[^'""]*)['""]\])?$");
			// Any other expression throws here, even one that is valid XPath 1.0 and that the
			// browser's evaluator would run.
			if (!match.Success)
				throw new GeckoException("The expression is not a legal expression: " + xpath);
			var name = match.Groups["name"].Value;
			var nodes = TreeOrder.Descendants(this).OfType<GeckoElement>()
				.Where(e => name == "*" || string.Equals(e.LocalName, name, StringComparison.OrdinalIgnoreCase))
				.Where(e => !match.Groups["attr"].Success || e.GetAttribute(match.Groups["attr"].Value) == match.Groups["value"].Value);
			return new XPathResult(nodes.Cast<GeckoNode>().ToList());
		}

		/// <summary>Length as a range boundary counts it: characters for text, children otherwise.</summary>
		internal int BoundaryLength => IsCharacterData ? m_data.Length : m_children.Count;

		#region events

		/// <summary>
		/// The same type, listener and capture flag can be added twice here, so the listener then
		/// runs twice; the DOM ignores such a duplicate.
		/// </summary>
		public void AddEventListener(nsAString type, nsIDOMEventListener listener, bool useCapture, bool wantsUntrusted, int argc)
		{
			(m_listeners ?? (m_listeners = new List<Tuple<string, nsIDOMEventListener, bool>>())).Add(Tuple.Create(type.ToString(), listener, useCapture));
		}

		public void RemoveEventListener(nsAString type, nsIDOMEventListener listener, bool useCapture)
		{
			m_listeners?.RemoveAll(t => t.Item1 == type.ToString() && t.Item2 == listener && t.Item3 == useCapture);
		}

		#endregion

		public override string ToString() => NodeName;
	}

	/// <summary>The live child list of a node (a snapshot here, taken when asked).</summary>
	public class GeckoNodeCollection : IEnumerable<GeckoNode>
	{
		private readonly IList<GeckoNode> m_nodes;

		internal GeckoNodeCollection(IList<GeckoNode> nodes)
		{
			m_nodes = nodes;
		}

		public int Length => m_nodes.Count;

		public GeckoNode this[uint index] => index < m_nodes.Count ? m_nodes[(int)index] : null;

		public GeckoNode this[int index] => index >= 0 && index < m_nodes.Count ? m_nodes[index] : null;

		public IEnumerator<GeckoNode> GetEnumerator() => m_nodes.GetEnumerator();

		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}

	public class XPathResult
	{
		private readonly List<GeckoNode> m_nodes;

		internal XPathResult(List<GeckoNode> nodes)
		{
			m_nodes = nodes;
		}

		public IEnumerable<GeckoNode> GetNodes() => m_nodes;
	}

	public class GeckoTextNode : GeckoNode
	{
		internal GeckoTextNode(GeckoDomDocument owner, string data) : base(owner, NodeType.Text, data ?? "")
		{
		}

		/// <summary>Splits the text at offset; the part after it becomes the next sibling, which is returned.</summary>
		public GeckoTextNode SplitText(int offset)
		{
			// An offset past the end or below zero makes Substring throw
			// ArgumentOutOfRangeException here, where the DOM throws an IndexSizeError.
			var rest = new GeckoTextNode(m_ownerDocument, m_data.Substring(offset));
			m_parent?.InsertBefore(rest, NextSibling);
			OwnerDocumentOrSelf?.AfterSplit(this, offset, rest);
			ReplaceData(offset, m_data.Length - offset, "");
			return rest;
		}
	}

	public class GeckoComment : GeckoNode
	{
		internal GeckoComment(GeckoDomDocument owner, string data) : base(owner, NodeType.Comment, data ?? "")
		{
		}

		public string Data
		{
			get { return m_data; }
			set { SetData(value); }
		}
	}

	/// <summary>Orders nodes as they come in the document.</summary>
	internal static class TreeOrder
	{
		private static List<int> Path(GeckoNode node)
		{
			var path = new List<int>();
			for (; node.m_parent != null; node = node.m_parent)
				path.Insert(0, node.IndexInParent);
			return path;
		}

		public static int Compare(GeckoNode a, GeckoNode b)
		{
			if (a == b)
				return 0;
			var pa = Path(a);
			var pb = Path(b);
			for (int i = 0; i < Math.Min(pa.Count, pb.Count); i++)
				if (pa[i] != pb[i])
					return pa[i].CompareTo(pb[i]);
			return pa.Count.CompareTo(pb.Count);
		}

		/// <summary>Compares boundary points (node, offset) as ranges do: -1 before, 0 equal, 1 after.</summary>
		public static int ComparePoints(GeckoNode nodeA, int offsetA, GeckoNode nodeB, int offsetB)
		{
			if (nodeA == nodeB)
				return offsetA.CompareTo(offsetB);
			if (nodeA.IsInclusiveAncestorOf(nodeB))
			{
				var child = nodeB;
				while (child.m_parent != nodeA)
					child = child.m_parent;
				return child.IndexInParent < offsetA ? 1 : -1;
			}
			if (nodeB.IsInclusiveAncestorOf(nodeA))
				return -ComparePoints(nodeB, offsetB, nodeA, offsetA);
			return Compare(nodeA, nodeB) < 0 ? -1 : 1;
		}

		public static GeckoNode Next(GeckoNode node, GeckoNode stayWithin = null)
		{
			if (node.m_children.Count > 0)
				return node.m_children[0];
			for (; node != null && node != stayWithin; node = node.m_parent)
			{
				var next = node.NextSibling;
				if (next != null)
					return next;
			}
			return null;
		}

		public static IEnumerable<GeckoNode> Descendants(GeckoNode root)
		{
			for (var node = root.m_children.Count > 0 ? root.m_children[0] : null; node != null; node = Next(node, root))
				yield return node;
		}
	}
}
