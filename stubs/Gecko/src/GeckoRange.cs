// Stand-in for the Gecko HTML engine: DOM ranges and the window's selection over the node tree.
using System;
using Gecko.Interop;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Gecko
{
	public class GeckoRange : nsIDOMRange, ICloneable
	{
		private readonly GeckoDomDocument m_document;
		private GeckoNode m_start, m_end;
		private int m_startOffset, m_endOffset;

		internal GeckoRange(GeckoDomDocument document)
		{
			m_document = document;
			m_start = m_end = document;
		}

		public object DomRange => this;

		public GeckoNode StartContainer => m_start;
		public int StartOffset => m_startOffset;
		public GeckoNode EndContainer => m_end;
		public int EndOffset => m_endOffset;
		public bool Collapsed => m_start == m_end && m_startOffset == m_endOffset;

		public GeckoNode CommonAncestorContainer
		{
			get
			{
				var node = m_start;
				while (!node.IsInclusiveAncestorOf(m_end))
					node = node.m_parent;
				return node;
			}
		}

		private static void Check(GeckoNode node, int offset)
		{
			if (node == null)
				throw new GeckoException("InvalidNodeTypeError");
			if (offset < 0 || offset > node.BoundaryLength)
				throw new GeckoException("IndexSizeError");
		}

		public void SetStart(GeckoNode node, int offset)
		{
			Check(node, offset);
			m_start = node;
			m_startOffset = offset;
			if (GeckoNode.Root(m_end) != GeckoNode.Root(node) || TreeOrder.ComparePoints(node, offset, m_end, m_endOffset) > 0)
			{
				m_end = node;
				m_endOffset = offset;
			}
		}

		public void SetEnd(GeckoNode node, int offset)
		{
			Check(node, offset);
			m_end = node;
			m_endOffset = offset;
			if (GeckoNode.Root(m_start) != GeckoNode.Root(node) || TreeOrder.ComparePoints(node, offset, m_start, m_startOffset) < 0)
			{
				m_start = node;
				m_startOffset = offset;
			}
		}

		public void SetStart(GeckoNode node, uint offset) => SetStart(node, (int)offset);
		public void SetEnd(GeckoNode node, uint offset) => SetEnd(node, (int)offset);
		public void SetStartBefore(GeckoNode node) => SetStart(node.m_parent, node.IndexInParent);
		public void SetStartAfter(GeckoNode node) => SetStart(node.m_parent, node.IndexInParent + 1);
		public void SetEndBefore(GeckoNode node) => SetEnd(node.m_parent, node.IndexInParent);
		public void SetEndAfter(GeckoNode node) => SetEnd(node.m_parent, node.IndexInParent + 1);

		public void Collapse(bool toStart)
		{
			if (toStart)
			{
				m_end = m_start;
				m_endOffset = m_startOffset;
			}
			else
			{
				m_start = m_end;
				m_startOffset = m_endOffset;
			}
		}

		/// <summary>
		/// A node with no parent is not rejected before its parent is used in this stub, unlike
		/// Gecko, which throws InvalidNodeTypeError for it.
		/// </summary>
		public void SelectNode(GeckoNode node)
		{
			var parent = node.m_parent;
			int index = node.IndexInParent;
			m_start = m_end = parent;
			m_startOffset = index;
			m_endOffset = index + 1;
		}

		public void SelectNodeContents(GeckoNode node)
		{
			m_start = m_end = node;
			m_startOffset = 0;
			m_endOffset = node.BoundaryLength;
		}

		public GeckoRange CloneRange()
		{
			var range = m_document.CreateRange();
			range.m_start = m_start;
			range.m_startOffset = m_startOffset;
			range.m_end = m_end;
			range.m_endOffset = m_endOffset;
			return range;
		}

		object ICloneable.Clone() => CloneRange();

		public const ushort START_TO_START = 0, START_TO_END = 1, END_TO_START = 3;

		/// <summary>
		/// Neither an unknown how value nor a source range in another tree is rejected in this
		/// stub, unlike Gecko, which throws NotSupportedError and WrongDocumentError for those. A
		/// how of 2, END_TO_END in the DOM, still compares both ends through the fallback branches.
		/// </summary>
		public short CompareBoundaryPoints(ushort how, GeckoRange sourceRange)
		{
			GeckoNode thisNode = how == START_TO_START || how == END_TO_START ? m_start : m_end;
			int thisOffset = how == START_TO_START || how == END_TO_START ? m_startOffset : m_endOffset;
			GeckoNode otherNode = how == START_TO_START || how == START_TO_END ? sourceRange.m_start : sourceRange.m_end;
			int otherOffset = how == START_TO_START || how == START_TO_END ? sourceRange.m_startOffset : sourceRange.m_endOffset;
			return (short)TreeOrder.ComparePoints(thisNode, thisOffset, otherNode, otherOffset);
		}

		// With no layout, the range covers no boxes on screen.
		public System.Drawing.Rectangle BoundingClientRect => System.Drawing.Rectangle.Empty;

		public System.Drawing.Rectangle[] ClientRects => new System.Drawing.Rectangle[0];

		#region contents

		private enum Mode { Clone, Extract, Delete }

		public GeckoNode CloneContents() => Process(Mode.Clone);

		public GeckoNode ExtractContents() => Process(Mode.Extract);

		public void DeleteContents() => Process(Mode.Delete);

		private GeckoNode Process(Mode mode)
		{
			var fragment = m_document.CreateDocumentFragment();
			if (Collapsed)
				return fragment;
			GeckoNode newNode = m_start;
			int newOffset = m_startOffset;
			if (!m_start.IsInclusiveAncestorOf(m_end))
			{
				var reference = m_start;
				while (reference.m_parent != null && !reference.m_parent.IsInclusiveAncestorOf(m_end))
					reference = reference.m_parent;
				newNode = reference.m_parent;
				newOffset = reference.IndexInParent + 1;
			}
			var removals = new List<GeckoNode>();
			ProcessNode(CommonAncestorContainer, fragment, mode, removals);
			foreach (var node in removals)
				node.m_parent?.RemoveChild(node);
			if (mode != Mode.Clone)
			{
				m_start = m_end = newNode;
				m_startOffset = m_endOffset = Math.Min(newOffset, newNode.BoundaryLength);
			}
			return fragment;
		}

		private void ProcessNode(GeckoNode node, GeckoNode into, Mode mode, List<GeckoNode> removals)
		{
			if (node.IsCharacterData)
			{
				int from = node == m_start ? m_startOffset : 0;
				int to = node == m_end ? m_endOffset : node.m_data.Length;
				var copy = node.ShallowClone();
				copy.m_data = node.m_data.Substring(from, to - from);
				into.AppendChild(copy);
				if (mode != Mode.Clone)
					node.ReplaceData(from, to - from, "");
				return;
			}
			for (int i = 0; i < node.m_children.Count; i++)
			{
				var child = node.m_children[i];
				bool afterStart = TreeOrder.ComparePoints(node, i, m_start, m_startOffset) >= 0;
				bool beforeEnd = TreeOrder.ComparePoints(node, i + 1, m_end, m_endOffset) <= 0;
				if (afterStart && beforeEnd)
				{
					into.AppendChild(child.CloneNode(true));
					if (mode != Mode.Clone)
						removals.Add(child);
				}
				else if (child.IsInclusiveAncestorOf(m_start) || child.IsInclusiveAncestorOf(m_end))
				{
					if (child.IsCharacterData)
						ProcessNode(child, into, mode, removals);
					else
					{
						var shallow = child.ShallowClone();
						into.AppendChild(shallow);
						ProcessNode(child, shallow, mode, removals);
					}
				}
			}
		}

		/// <summary>Inserts the node at the start of the range, splitting a text node there.</summary>
		public void InsertNode(GeckoNode node)
		{
			bool wasCollapsed = Collapsed;
			GeckoNode parent;
			GeckoNode before;
			if (m_start.NodeType == NodeType.Text)
			{
				parent = m_start.m_parent;
				before = ((GeckoTextNode)m_start).SplitText(m_startOffset);
			}
			else
			{
				parent = m_start;
				before = m_startOffset < m_start.m_children.Count ? m_start.m_children[m_startOffset] : null;
			}
			parent.InsertBefore(node, before);
			if (wasCollapsed)
				SetEndAfter(node);
		}

		public void SurroundContents(GeckoNode newParent)
		{
			var contents = ExtractContents();
			foreach (var child in newParent.m_children.ToArray())
				newParent.RemoveChild(child);
			InsertNode(newParent);
			newParent.AppendChild(contents);
			SelectNode(newParent);
		}

		/// <summary>The text the range covers.</summary>
		public override string ToString()
		{
			if (m_start == m_end && m_start.NodeType == NodeType.Text)
				return m_start.m_data.Substring(m_startOffset, m_endOffset - m_startOffset);
			return CloneContents().TextContent ?? "";
		}

		#endregion

		#region live updates

		private void Move(ref GeckoNode node, ref int offset, GeckoNode newNode, int newOffset)
		{
			node = newNode;
			offset = newOffset;
		}

		internal void AdjustAfterInsert(GeckoNode parent, int index)
		{
			if (m_start == parent && m_startOffset > index)
				m_startOffset++;
			if (m_end == parent && m_endOffset > index)
				m_endOffset++;
		}

		internal void AdjustBeforeRemove(GeckoNode node, GeckoNode parent, int index)
		{
			if (node.IsInclusiveAncestorOf(m_start))
				Move(ref m_start, ref m_startOffset, parent, index);
			if (node.IsInclusiveAncestorOf(m_end))
				Move(ref m_end, ref m_endOffset, parent, index);
			if (m_start == parent && m_startOffset > index)
				m_startOffset--;
			if (m_end == parent && m_endOffset > index)
				m_endOffset--;
		}

		internal void AdjustAfterReplaceData(GeckoNode node, int offset, int count, int length)
		{
			if (m_start == node && m_startOffset > offset)
				m_startOffset = m_startOffset <= offset + count ? offset : m_startOffset + length - count;
			if (m_end == node && m_endOffset > offset)
				m_endOffset = m_endOffset <= offset + count ? offset : m_endOffset + length - count;
		}

		internal void AdjustAfterSplit(GeckoNode node, int offset, GeckoNode rest)
		{
			if (m_start == node && m_startOffset > offset)
				Move(ref m_start, ref m_startOffset, rest, m_startOffset - offset);
			if (m_end == node && m_endOffset > offset)
				Move(ref m_end, ref m_endOffset, rest, m_endOffset - offset);
		}

		#endregion
	}

	/// <summary>The window's selection: at most one range, with an anchor and a focus end.</summary>
	public class GeckoSelection : nsISelection, nsISelectionPrivate
	{
		private readonly GeckoWindow m_window;
		private GeckoRange m_range;
		private bool m_backward;
		private readonly List<nsISelectionListener> m_listeners = new List<nsISelectionListener>();

		internal GeckoSelection(GeckoWindow window)
		{
			m_window = window;
		}

		public object DomSelection => this;

		private GeckoRange Range => m_range != null && m_window.Document != null && GeckoNode.Root(m_range.StartContainer) == m_window.Document ? m_range : null;

		public GeckoNode AnchorNode => Range == null ? null : m_backward ? m_range.EndContainer : m_range.StartContainer;
		public int AnchorOffset => Range == null ? 0 : m_backward ? m_range.EndOffset : m_range.StartOffset;
		public GeckoNode FocusNode => Range == null ? null : m_backward ? m_range.StartContainer : m_range.EndContainer;
		public int FocusOffset => Range == null ? 0 : m_backward ? m_range.StartOffset : m_range.EndOffset;

		public bool IsCollapsed => Range == null || m_range.Collapsed;

		public int RangeCount => Range == null ? 0 : 1;

		public GeckoRange GetRangeAt(int index)
		{
			if (index != 0 || Range == null)
				throw new GeckoException("IndexSizeError");
			return m_range;
		}

		/// <summary>
		/// Any range already held is replaced in this stub, whereas a Gecko selection can hold
		/// several ranges and adds the new one to them.
		/// </summary>
		public void AddRange(GeckoRange range)
		{
			m_range = range;
			m_backward = false;
			Changed();
		}

		public void RemoveAllRanges()
		{
			m_range = null;
			Changed();
		}

		private int m_batch;

		/// <summary>Holds back change notices until the matching EndBatchChanges.</summary>
		public void StartBatchChanges() => m_batch++;

		public void EndBatchChanges()
		{
			if (m_batch > 0 && --m_batch == 0)
				Changed();
		}

		/// <summary>Nothing is drawn, so there is nothing to scroll to.</summary>
		public void ScrollIntoView(short region, bool isSynchronous, short vPercent, short hPercent)
		{
		}

		/// <summary>Whether a caret at a line break shows at the end of the line before it.</summary>
		public bool GetInterlinePositionAttribute() => false;

		public void Collapse(GeckoNode node, int offset)
		{
			var range = m_window.Document.CreateRange();
			range.SetStart(node, offset);
			AddRange(range);
		}

		public void CollapseToStart()
		{
			if (Range == null)
				throw new GeckoException("InvalidStateError");
			Collapse(m_range.StartContainer, m_range.StartOffset);
		}

		/// <summary>Moves the focus end to the point, keeping the anchor.</summary>
		public void Extend(GeckoNode node, int offset)
		{
			if (Range == null)
				throw new GeckoException("InvalidStateError");
			var anchorNode = AnchorNode;
			var anchorOffset = AnchorOffset;
			var range = m_window.Document.CreateRange();
			m_backward = TreeOrder.ComparePoints(node, offset, anchorNode, anchorOffset) < 0;
			if (m_backward)
			{
				range.SetStart(node, offset);
				range.SetEnd(anchorNode, anchorOffset);
			}
			else
			{
				range.SetStart(anchorNode, anchorOffset);
				range.SetEnd(node, offset);
			}
			m_range = range;
			Changed();
		}

		public void SelectAllChildren(GeckoNode node)
		{
			var range = m_window.Document.CreateRange();
			range.SelectNodeContents(node);
			AddRange(range);
		}

		public override string ToString() => Range?.ToString() ?? "";

		/// <summary>
		/// Moves ("move") or stretches ("extend") the focus one character or word forward or backward through the text.
		/// </summary>
		public void Modify(nsAString alter, nsAString direction, nsAString granularity)
		{
			if (Range == null)
				return;
			bool forward = direction.ToString() == "forward" || direction.ToString() == "right";
			var node = FocusNode;
			int offset = FocusOffset;
			if (node.NodeType != NodeType.Text)
			{
				var child = offset < node.m_children.Count ? node.m_children[offset] : null;
				var text = (child != null ? new[] { child }.Concat(TreeOrder.Descendants(child)) : Enumerable.Empty<GeckoNode>())
					.FirstOrDefault(n => n.NodeType == NodeType.Text);
				if (text == null)
					return;
				node = text;
				offset = 0;
			}
			// Any granularity other than word moves by one character here, and the focus never
			// leaves its text node, unlike Gecko, which also moves by line and line boundary and
			// carries on into neighbouring nodes.
			bool word = granularity.ToString() == "word";
			string data = node.m_data;
			if (forward)
			{
				if (offset < data.Length)
					offset++;
				if (word)
				{
					while (offset < data.Length && !char.IsWhiteSpace(data[offset - 1]))
						offset++;
					while (offset < data.Length && char.IsWhiteSpace(data[offset]))
						offset++;
				}
			}
			else
			{
				if (offset > 0)
					offset--;
				if (word)
				{
					while (offset > 0 && char.IsWhiteSpace(data[offset]))
						offset--;
					while (offset > 0 && !char.IsWhiteSpace(data[offset - 1]))
						offset--;
				}
			}
			if (alter.ToString() == "extend")
				Extend(node, offset);
			else
				Collapse(node, offset);
		}

		public void AddSelectionListener(nsISelectionListener listener)
		{
			m_listeners.Add(listener);
		}

		public void RemoveSelectionListener(nsISelectionListener listener)
		{
			m_listeners.Remove(listener);
		}

		/// <summary>
		/// The reason passed to listeners is always 0 in this stub, whereas Gecko passes flags
		/// saying what caused the change.
		/// </summary>
		private void Changed()
		{
			if (m_batch > 0)
				return;
			foreach (var listener in m_listeners.ToArray())
				listener.NotifySelectionChanged(m_window.Document, this, 0);
		}
	}
}
