/*
 * Reads text, HTML and elements around the current selection in a Gecko-based editor window and
 * turns them into plain strings for callers. Most public methods look up the editor's window and
 * its first selection range, and return an empty string, null or false when either is absent. Text
 * extraction follows the DOM in document order. ReadTextFromChildNodes recurses over a cloned
 * fragment, while ContextBeforeRange and ContextAfterRange step node by node backward or forward
 * from a collapsed copy of the range until n characters are gathered. Along the way, comments pass
 * through the caller's decoder, ruby markup becomes a backslash-rb form, br elements become single
 * spaces, and the caller's class filter plus the ruby-part check decide which text nodes count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Gecko;
using Gecko.DOM;
using PtxUtils;
using Adaptor.GeckoExtensions;

namespace Adaptor
{
	/// <summary>
	/// Holds only the editor whose window supplies the live selection; every query reads it again,
	/// so no selection state is kept between calls.
	/// </summary>
	class SelectionDetails : ISelectionDetails
	{
		#region Member variables

		readonly FirefoxHtmlEditor _editor;

		#endregion Member variables

		#region Constructor

		public SelectionDetails(FirefoxHtmlEditor editor)
		{
			_editor = editor;
		}

		#endregion Constructor

		#region helper methods

		/// <summary>
		/// Decides whether a text node's text counts. It walks up from scope, then from the start
		/// container (or that node's parent element when it is not an element), and stops at the
		/// first ancestor that is a ruby part (excluded) or for which the filter returns a value.
		/// With no verdict on either chain, the text is included. The second chain lets a fragment
		/// cloned from a range, whose ancestors are cut off, still take its verdict from the live
		/// document.
		/// </summary>
		static bool IsElementTextIncluded(GeckoHtmlElement scope, GeckoNode startContainerNode, Func<string, bool?> classNameFilter)
		{
			while (scope != null)
			{
				if (IsRubyTextElement(scope))
					return false;
				var returnedValue = classNameFilter(scope.ClassName);
				if (returnedValue.HasValue)
					return returnedValue.Value;
				scope = scope.ParentElement as GeckoHtmlElement;
			}
			// The first loop only ends with scope null, so with no start container the second walk
			// is skipped and the answer is true.
			if (startContainerNode != null)
				scope = (startContainerNode.NodeType == NodeType.Element ? startContainerNode : startContainerNode.ParentElement) as GeckoHtmlElement;
			while (scope != null)
			{
				if (IsRubyTextElement(scope))
					return false;
				var returnedValue = classNameFilter(scope.ClassName);
				if (returnedValue.HasValue)
					return returnedValue.Value;
				scope = scope.ParentElement as GeckoHtmlElement;
			}
			return true;
		}

		/// <summary>
		/// Compares lower-cased node names, so tag case does not matter; a null name matches none
		/// of them.
		/// </summary>
		static bool IsRubyTextElement(GeckoHtmlElement scope)
		{
			var scopeNodeName = scope.NodeName?.ToLowerInvariant();
			return scopeNodeName == "rt" || scopeNodeName == "rtc" || scopeNodeName == "rb" || scopeNodeName == "rbc";
		}

		/// <summary>
		/// Concatenates, in child order, the text under node. Elements recurse, except ruby, which
		/// GetRubyText renders instead. Comments go through commentDecoder, and text nodes are kept
		/// only when IsElementTextIncluded allows; other node types add nothing. startContainNode
		/// is passed down unchanged so filtering can fall back to the live document.
		/// </summary>
		private string ReadTextFromChildNodes(GeckoNode node, GeckoNode startContainNode, Func<string, String> commentDecoder, Func<string, bool?> classNameFilter)
		{
			if (!node.HasChildNodes)
				return string.Empty;
			StringBuilder text = new StringBuilder();
			foreach (var childNode in node.ChildNodes)
			{
				switch (childNode.NodeType)
				{
					case NodeType.Element:
						if (childNode.NodeName?.ToLowerInvariant() == "ruby")
							text.Append(GetRubyText(childNode));
						else
							text.Append(ReadTextFromChildNodes(childNode, startContainNode, commentDecoder, classNameFilter));
						break;
					case NodeType.Comment:
						text.Append(commentDecoder(((GeckoComment)childNode).Data));
						break;
					case NodeType.Text:
						if (IsElementTextIncluded((GeckoHtmlElement)childNode.ParentElement, startContainNode, classNameFilter))
							text.Append(childNode.TextContent);
						break;
				}
			}
			return text.ToString();
		}

		#endregion helper methods

		#region ISelectionDetails methods

		/// <summary>
		/// Up to n characters ending at the start of the first selection range; a missing window,
		/// selection or range gives an empty string.
		/// </summary>
		public string GetContextBeforeSelection(int n, Func<string, String> commentDecoder, Func<string, bool?> classNameFilter)
		{
			var window = _editor.Window;
			if (window == null)
				return string.Empty;
			GeckoSelection selection = window.Selection;
			if (selection == null)
				return string.Empty;
			if (selection.RangeCount <= 0)
				return string.Empty;
			GeckoRange range = selection.GetSafeRange();
			if (range == null)
				return string.Empty;
			return ContextBeforeRange(n, range, commentDecoder, classNameFilter);
		}

		public string GetContextAfterSelection(int n, Func<string, String> commentDecoder, Func<string, bool?> classNameFilter)
		{
			var window = _editor.Window;
			if (window == null)
				return string.Empty;
			GeckoSelection selection = window.Selection;
			if (selection.RangeCount <= 0)
				return string.Empty;
			// Only the first range is considered, even when the selection holds several.
			GeckoRange range = selection.GetRangeAt(0);
			return ContextAfterRange(n, range, commentDecoder, classNameFilter);
		}

		/// <summary>
		/// A caret, where anchor and focus sit at the same node and offset, gives an empty string;
		/// otherwise text is read from a copy of the first range's contents.
		/// </summary>
		public string GetSelectionText(Func<string, String> commentDecoder, Func<string, bool?> classNameFilter)
		{
			var window = _editor.Window;
			if (window == null)
				return string.Empty;
			GeckoSelection selection = window.Selection;
			if (selection.RangeCount <= 0)
				return string.Empty;
			if (selection.AnchorNode.Equals(selection.FocusNode) && selection.AnchorOffset == selection.FocusOffset)
				return string.Empty;

			// As long as we don't do XML manipulation (like inserting tags into the body of a range),
			// even in cases where the range ends up ignoring a range which is not well-contained, this
			// approach will always work to extract the range's text. However, if we do XML manipulation,
			// we may need to use something akin to Gecko's RangeSubtreeIterator to find the right nodes
			// that are contained within the range and handle the portions that encroach upon the range
			// backwards direction.
			GeckoRange range = selection.GetRangeAt(0).CloneRange();
			// CloneContents yields a detached fragment, so the range's StartContainer is passed
			// along to let the class filter reach the real ancestors of the first text.
			var rangeContents = range.CloneContents();
			return ReadTextFromChildNodes(rangeContents, range.StartContainer, commentDecoder, classNameFilter);
		}

		/// <summary>
		/// Serialized HTML of the first range's cloned contents, or empty when that range is
		/// collapsed.
		/// </summary>
		public string GetSelectionHtml()
		{
			var window = _editor.Window;
			if (window == null)
				return string.Empty;
			GeckoSelection selection = window.Selection;
			if (selection.RangeCount <= 0)
				return string.Empty;

			GeckoRange range = selection.GetRangeAt(0);
			if (range.Collapsed)
				return string.Empty;
			return range.CloneContents().SerializeToHtml();
		}

		public string GetRangeText(quavitra.IHTMLTxtRange tr, Func<string, String> commentDecoder, Func<string, bool?> classNameFilter)
		{
			// The cast requires an HtmlRangeObjectAdaptor and reaches its underlying Gecko range.
			var range = ((HtmlRangeObjectAdaptor)tr).m_rangeDefinition.Range;
			var rangeContents = range.CloneContents();
			return ReadTextFromChildNodes(rangeContents, range.StartContainer, commentDecoder, classNameFilter);
		}

		/// <summary>
		/// True as soon as one range exists, whether it is a caret or an extended selection.
		/// </summary>
		public bool DoesSelectionOrInsertionPointExist()
		{
			var window = _editor.Window;
			if (window == null)
				return false;
			var sel = window.Selection;
			if (sel == null)
				return false;
			if (sel.RangeCount <= 0)
				return false;
			return true;
		}

		public bool DoesSelectionRangeExist()
		{
			// SelectionType passes the non-collapsed flag to
			// HTMLSelectionObjectAdaptor.GetSelectionType; only the result "Text" counts as a
			// range.
			return SelectionType == "Text";
		}

		/// <summary>
		/// Shared guard that returns the selection only when window and selection exist and at
		/// least one range is present, else null.
		/// </summary>
		private GeckoSelection GetSelection()
		{
			var window = _editor.Window;
			if (window == null)
				return null;
			var sel = window.Selection;
			if (sel == null)
				return null;
			if (sel.RangeCount <= 0)
				return null;
			return sel;
		}

		/// <summary>
		/// When the anchor is an element with children and offset k &gt; 0, child k-1 (the node
		/// just before the caret) is taken instead, e.g. offset 2 picks ChildNodes[1]. The result
		/// is that node if it is an element for which IsSingleElement is false, otherwise its
		/// parent element.
		/// </summary>
		public quavitra.IHTMLElement GetSelectionAnchorElement()
		{
			var selection = GetSelection();
			if (selection == null)
				return null;

			GeckoNode node = selection.AnchorNode;

			if (node.NodeType == NodeType.Element)
			{
				var element = (GeckoHtmlElement)node;

				if (element.HasChildNodes && selection.AnchorOffset > 0)
				{
					node = element.ChildNodes[(uint)(selection.AnchorOffset - 1)];
				}
			}

			var pNode = (node.NodeType == NodeType.Element && !node.IsSingleElement() ? node : node.ParentElement) as GeckoHtmlElement;
			return HTMLElementAdaptor.CreateElementAdaptor(_editor, pNode);
		}

		public IEnumerable<quavitra.IHTMLElement> GetPreviousElements()
		{
			// This method was built to return one ancestor at a time so we can traverse up
			// the element ancestors and find a matching element. The tag tooltip code uses
			// this and that is why this was built the way it is. We break out of the loop
			// in that callee as soon as we find a match.

			var selection = GetSelection();
			if (selection == null)
				yield break;

			GeckoHtmlElement currentElement = null;

			GeckoNode node = selection.AnchorNode;

			// For an element anchor at offset k > 0, the walk starts from child k-1, or from the
			// node after it when one exists; the start element is set only if that node is itself
			// an element.
			if (node.NodeType == NodeType.Element)
			{
				currentElement = (GeckoHtmlElement) node;
				if (currentElement.HasChildNodes && selection.AnchorOffset > 0)
				{
					node = currentElement.ChildNodes[(uint)(selection.AnchorOffset - 1)];
					if (node.GetNextNode() != null)
						node = node.GetNextNode();
					currentElement = null;
				}

				if (node.NodeType == NodeType.Element)
					currentElement = (GeckoHtmlElement) node;
			}

			// For a non-element start, the nearest preceding element sibling is used, falling back
			// to the parent element.
			if (currentElement == null)
			{
				var sibling = node.PreviousSibling;
				while (sibling != null && sibling.NodeType != NodeType.Element)
					sibling = sibling.PreviousSibling;

				currentElement = (GeckoHtmlElement) (sibling ?? node.ParentElement);
			}

			// Yields each element going backward in document order; the enumeration is lazy, so a
			// caller that stops early never visits the rest.
			while (currentElement != null)
			{
				yield return HTMLElementAdaptor.CreateElementAdaptor(_editor, currentElement);
				currentElement = currentElement.GetDocumentOrderPreviousElement();
			}
		}

		public IEnumerable<quavitra.IHTMLElement> AllElementsInSelection()
		{
			var selection = GetSelection();
			if (selection == null)
				yield break;

			// Comparable nodes map element-offset positions to concrete child nodes so the two
			// ends can be ordered.
			GeckoNode node = selection.GetComparableAnchorNode();
			GeckoNode endNode = selection.GetComparableFocusNode();
			// Swaps the ends of a backward selection so the walk always moves forward.
			if (selection.IsAnchorAfterFocus())
			{
				endNode = selection.GetComparableAnchorNode();
				node = selection.GetComparableFocusNode();
			}

			// The first element yielded is the start node itself or, for text, its parent element.
			if (node.NodeType == NodeType.Element)
				yield return HTMLElementAdaptor.CreateElementAdaptor(_editor, (GeckoHtmlElement) node);
			else
				yield return HTMLElementAdaptor.CreateElementAdaptor(_editor, (GeckoHtmlElement) node.ParentElement);

			// When both ends map to the same node, only that one element is yielded.
			if (Equals(node, endNode))
				yield break;

			GeckoNode currentNode = node.GetDocumentOrderNextNode();
			// Every element met before the end node is yielded; the end node itself is never
			// yielded.
			while (currentNode != null && !Equals(currentNode, endNode))
			{
				if (currentNode.NodeType == NodeType.Element)
				{
					// Standard implementation of GetDocumentOrderNextNode() should skip over children
					// and not even get to them. That doesn't work with this scenario though because
					// if the node has attributes that have style, we need to add formatting tags.
					// So all children also need to be included as a standalone element.
					yield return HTMLElementAdaptor.CreateElementAdaptor(_editor, (GeckoHtmlElement) currentNode);
				}

				currentNode = currentNode.GetDocumentOrderNextNode();
			}
		}

		/// <summary>
		/// True when the end of the first range sits at the end of its content and a block-display
		/// element follows before more text.
		/// </summary>
		public bool IsIPBeforeNewLine()
		{
			var window = _editor.Window;
			if (window == null)
				return false;
			var sel = window.Selection;
			if (sel == null)
				return false;
			if (sel.RangeCount <= 0)
				return false;
			GeckoRange range = sel.GetRangeAt(0);
			GeckoNode node = range.EndContainer;
			int offset = (int)range.EndOffset;

			// A text end that is not after its last character returns false at once.
			if (node.NodeType == NodeType.Text && (offset != node.TextContent.Length))
				return false;

			// For an element end at offset k > 0, the search starts from child k-1; offset 0 keeps
			// the element itself.
			if (node.NodeType == NodeType.Element)
			{
				if (offset != 0)
					node = node.ChildNodes[(uint)(offset - 1)];
			}

			GeckoNode nextNode = node.GetDocumentOrderNextNode();
			if (nextNode == null)
				return false;
			// Checks following nodes in document order for display: block; the walk ends with
			// false at the document's end or on reaching a text node other than the very first
			// following node.
			do
			{
				if (nextNode.NodeType == NodeType.Element && ((GeckoHtmlElement)nextNode).ComputedStyle.GetPropertyValue("display") == "block")
					return true;
				nextNode = nextNode.GetDocumentOrderNextNode();
			} while (nextNode != null && nextNode.NodeType != NodeType.Text);

			return false;
		}

		/// <summary>
		/// Same backward context as for the selection, but for a range made by
		/// HtmlRangeObjectAdaptor; a null inner range gives an empty string.
		/// </summary>
		public string GetContextBeforeRange(quavitra.IHTMLTxtRange tr, int n, Func<string, String> commentDecoder, Func<string, bool?> classNameFilter)
		{
			var range = ((HtmlRangeObjectAdaptor) tr).m_rangeDefinition.Range;
			if (range == null)
				return string.Empty;
			return ContextBeforeRange(n, range, commentDecoder, classNameFilter);
		}

		public string GetContextAfterRange(quavitra.IHTMLTxtRange tr, int n, Func<string, String> commentDecoder, Func<string, bool?> classNameFilter)
		{
			var range = ((HtmlRangeObjectAdaptor)tr).m_rangeDefinition.Range;
			if (range == null)
				return string.Empty;
			return ContextAfterRange(n, range, commentDecoder, classNameFilter);
		}

		/// <summary>
		/// "None" when there is no window or selection; otherwise the type comes from
		/// HTMLSelectionObjectAdaptor using the non-collapsed flag.
		/// </summary>
		public string SelectionType
		{
			get
			{
				var window = _editor.Window;
				if (window == null)
					return "None";
				GeckoSelection selection = window.Selection;
				if (selection == null)
					return "None";
				return HTMLSelectionObjectAdaptor.GetSelectionType(selection, !selection.IsCollapsed);
			}
		}

		/// <summary>
		/// Turns a class list holding both "usfmopen" and a "usfm_" token into a marker. The first
		/// token containing "usfm_" loses that text and gains a leading backslash and a trailing
		/// space, e.g. class "usfmopen usfm_p" gives "\p ". Returns null when either part is
		/// missing.
		/// </summary>
		private string ExtractUsfmFromClassAttribute(GeckoHtmlElement node)
		{
			string classProp = node.GetAttribute("class");
			if (classProp == null || !classProp.Contains("usfmopen") || !classProp.Contains("usfm_"))
				return null;
			var usfm = classProp.Split(' ').First(x => x.Contains("usfm_"));
			return "\\" + usfm.Replace("usfm_", string.Empty) + " ";
		}

		/// <summary>
		/// Looks at the first character when start is true, else the last; an empty builder gives
		/// false.
		/// </summary>
		private bool IsExistingWhiteSpace(StringBuilder context, bool start)
		{
			return context.Length > 0 && char.IsWhiteSpace(start ? context[0] : context[context.Length - 1]);
		}

		/// <summary>
		/// Collects up to n characters ending at the range start by walking backward in document
		/// order and prepending each node's contribution. offset holds the caret position only for
		/// the first node; afterwards it is -1, meaning a text node gives its whole text. The walk
		/// stops at body, at the document start, or once n characters are gathered.
		/// </summary>
		private string ContextBeforeRange(int n, GeckoRange range, Func<string, String> commentDecoder, Func<string, bool?> classNameFilter)
		{
			range = range.CloneRange();	// avoid changing original
			range.Collapse(true);	// Collapse to start point

			GeckoNode node = range.StartContainer;
			int offset = (int)range.StartOffset;

			StringBuilder context = new StringBuilder();
			while (context.Length < n && node != null)
			{
				var breakLoop = false;
				switch (node.NodeType)
				{
					case NodeType.Element:
						if (node.NodeName?.ToLowerInvariant() == "ruby")
						{
							context.Insert(0, GetRubyText(node));
						}
						else if (node.HasChildNodes && offset > 0)
						{
							// Special case: within an element - start at the folowing (sub-)node
							var childCount = node.ChildNodes.Length;
							// An offset past the last child starts at the element's last
							// descendant, the node just before the caret.
							if (offset == (uint) childCount)
								node = node.GetDocumentOrderRightMostChildOfNode();
							else if (offset > 0)
							{
								// For offset k, child k is taken and then one step back in
								// document order reaches the node just before it, which is the
								// content left of the caret.
								node = node.ChildNodes[(uint) offset];
								node = node.GetDocumentOrderPreviousNode(); // Back to last possible actual content to be shown!
							}
							else
							{
								node = node.GetDocumentOrderPreviousNode();
							}
							// -1 makes the reached node count as wholly before the caret; continue
							// processes it without stepping back again.
							offset = -1;
							continue; // Process the current match without changing it.
						}
						// A br becomes one space, unless the gathered context already starts with
						// whitespace.
						if (node.IsBr())
						{
							if (!IsExistingWhiteSpace(context, true))
								context.Insert(0, " ");
							// don't bother checking if the node "contains" the range
						}
						else if (node is GeckoHtmlElement element)
						{
							// Reaching body ends the walk, so nothing before the body is read.
							if (node.NodeName.ToLowerInvariant() == "body")
							{
								breakLoop = true;
							}
							else if (ExtractUsfmFromClassAttribute(element) is string usfm)
							{
								context.Insert(0, usfm);
							}
						}
						break;
					case NodeType.Comment:
						context.Insert(0, commentDecoder(((GeckoComment) node).Data));
						break;
					case NodeType.Text:
						// Offset 0 means the caret is at the start of this text, which then gives
						// nothing. A positive offset keeps the text before it, e.g. offset 3 on
						// "abcdef" gives "abc". U+FEFF characters are removed, and trailing
						// whitespace is trimmed when the context already starts with whitespace,
						// so spaces are not doubled.
						if (offset != 0 && IsElementTextIncluded((GeckoHtmlElement)node.ParentElement, null, classNameFilter))
						{
							var textToPrepend = (offset == -1 ? node.TextContent : node.TextContent.Substring(0, offset)).Replace("\uFEFF", string.Empty);
							if (IsExistingWhiteSpace(context, true))
								textToPrepend = textToPrepend.TrimEnd();
							context.Insert(0, textToPrepend);
						}
						break;
				}
				offset = -1;
				if (breakLoop)
					break;
				node = node.GetDocumentOrderPreviousNode();
			}
			// A whole node's text can push the builder past n, so only the last n characters are
			// kept, e.g. n = 5 with "hello world" gives "world".
			var result = context.ToString().Substring(context.Length - Math.Min(n, context.Length));
			// With the editor's ReplaceNbspWitTilde flag set, no-break spaces become ordinary
			// spaces.
			if (_editor.ReplaceNbspWitTilde)
				result = result.Replace('\u00A0', ' ');
			return result;
		}

		/// <summary>
		/// Forward mirror of ContextBeforeRange. It appends from the range end, reads the first
		/// text node from the caret offset and later ones from 0, and keeps the first n characters.
		/// Unlike the backward walk, it does not stop at body.
		/// </summary>
		private string ContextAfterRange(int n, GeckoRange range, Func<string, String> commentDecoder, Func<string, bool?> classNameFilter)
		{
			if (range == null)
				return string.Empty;

			range = range.CloneRange(); // avoid changing original
			range.Collapse(false); // Collapse to end point

			GeckoNode node = range.EndContainer;
			int offset = (int)range.EndOffset;
			StringBuilder context = new StringBuilder();
			while (context.Length < n && node != null)
			{
				switch (node.NodeType)
				{
					case NodeType.Element:
						if (node.NodeName?.ToLowerInvariant() == "ruby")
						{
							context.Append(GetRubyText(node));
						}
						else if (node.HasChildNodes && offset > 0)
						{
							// Special case: within an element - start at the folowing (sub-)node
							var childCount = node.ChildNodes.Length;
							// An offset equal to the child count means the caret is after the last
							// child, so the walk continues past the element's last descendant.
							node = (offset == (uint) childCount) ? node.GetDocumentOrderRightMostChildOfNode().GetDocumentOrderNextNode() : node.ChildNodes[(uint) offset];
							// only do this once - after that we are not "in" an element.
							offset = 0;
							continue; // Process the current match without changing it.
						}
						if (node.IsBr())
						{
							if (!IsExistingWhiteSpace(context, false))
								context.Append(" ");
							// don't bother checking if the node "contains" the range
						}
						else if (node is GeckoHtmlElement element)
						{
							if (ExtractUsfmFromClassAttribute(element) is string usfm)
								context.Append(usfm);
						}
						break;
					case NodeType.Comment:
						context.Append(commentDecoder(((GeckoComment) node).Data));
						break;
					case NodeType.Text:
						// Text from offset onward, with U+FEFF removed and spaces normalized by
						// NormalizeSpacesWithoutTrim; leading whitespace is trimmed when the
						// context already ends with whitespace.
						if (IsElementTextIncluded((GeckoHtmlElement)node.ParentElement, null, classNameFilter))
						{
							var textToAppend = node.TextContent.Substring(offset).Replace("\uFEFF", string.Empty).NormalizeSpacesWithoutTrim();
							if (IsExistingWhiteSpace(context, false))
								textToAppend = textToAppend.TrimStart();
							context.Append(textToAppend);
						}
						break;
				}
				offset = 0;
				node = node.GetDocumentOrderNextNode();
			}
			// Keeps the first n characters, e.g. n = 5 with "hello world" gives "hello".
			var result = context.ToString().Substring(0, Math.Min(n, context.Length));
			if (_editor.ReplaceNbspWitTilde)
				result = result.Replace('\u00A0', ' ');
			return result;
		}

		/// <summary>
		/// Renders a ruby element as base text, a bar, then annotation text, wrapped in \rb and
		/// \rb*, e.g. base "ab" with annotation "x" gives "\rb ab|x\rb*".
		/// </summary>
		string GetRubyText(GeckoNode node)
		{
			var text = new StringBuilder();
			text.Append("\\rb ");
			text.Append(GetRubySubText(node, "rbc", "rb"));
			text.Append("|");
			text.Append(GetRubySubText(node, "rtc", "rt"));
			text.Append("\\rb*");
			return text.ToString();
		}

		/// <summary>
		/// Concatenates the text of direct children named textNodeName and goes one level into
		/// children named groupName; the recursive call passes a null group, so groups are not
		/// followed deeper.
		/// </summary>
		string GetRubySubText(GeckoNode node, string groupName, string textNodeName)
		{
			StringBuilder text = new StringBuilder();
			foreach (var childNode in node.ChildNodes)
			{
				if (childNode.NodeName?.ToLowerInvariant() == groupName)
				{
					text.Append(GetRubySubText(childNode, null, textNodeName));
				}
				else if (childNode.NodeName?.ToLowerInvariant() == textNodeName)
				{
					text.Append(childNode.TextContent);
				}
			}
			return text.ToString();
		}

		#endregion ISelectionDetails methods
	}
}
