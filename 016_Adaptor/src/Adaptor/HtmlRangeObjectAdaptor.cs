/*
 * Adapts a Gecko DOM range to the IHTMLTxtRange text-range interface. It tracks one range in three
 * linked forms: a character Offset and Length into the body text, a GeckoRange, and a pair of
 * RangePointer boundary descriptions, all held in the nested RangeDefinition. UpdateRange maps
 * character offsets to DOM positions through a locator callback. UpdateRangePointersBasedUponRange
 * derives the pointers from the GeckoRange, and UpdateRangeBasedUponRangePointers rebuilds the
 * GeckoRange from the pointers. Public operations such as move, moveStart, moveEnd, the text
 * setter, pasteHTML and collapse first adjust Offset and Length, then call one of these methods so
 * the DOM range follows. select pushes the range into the window's GeckoSelection and raises
 * selectionchange when this instance is the editor's document selection.
 */
using Adaptor.GeckoExtensions;
using System;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Gecko;
using Gecko.Interop;
using quavitra;
using System.Runtime.InteropServices;
using PtxUtils;

namespace Adaptor
{
    /// ------------------------------------------------------------------------------------
    /// <summary>
    /// Implements quavitra.IHTMLTxtRange for Gecko.
    /// </summary>
    /// ------------------------------------------------------------------------------------
    public class HtmlRangeObjectAdaptor : IHTMLTxtRange, IHTMLTextRangeMetrics, ICloneable
    {
        /// <summary>
        /// Describes one boundary by the node on its left and the node on its right. Two flags tell
        /// whether a side is an element's end tag, and a character offset gives the position when
        /// the left node is text. Pointers are filled from a DOM position by
        /// UpdateRangePointerBasedUponRange and turned back into one by
        /// UpdateRangeBasedUponRangePointers.
        /// </summary>
        public sealed class RangePointer : ICloneable
        {
            internal GeckoNode LeftNode;
            internal GeckoNode RightNode;
            /// <summary>
            /// Character position inside LeftNode when LeftNode is text; for example 2 for a
            /// boundary between "he" and "llo" in "hello". It is 0 for comment and most element
            /// boundaries.
            /// </summary>
            internal int LocalTextOffset;
            /// <summary>
            /// True when the boundary lies just after LeftNode's closing tag, so the position is
            /// after the whole element rather than inside it. Single (void) elements never set it.
            /// </summary>
            internal bool LeftNodeIsAnEndTag;
            /// <summary>
            /// True when the boundary lies just before RightNode's closing tag, i.e. at the end of
            /// RightNode's content; RightNode is then the containing element, not a sibling.
            /// </summary>
            internal bool RightNodeIsAndEndTag;

            /// ------------------------------------------------------------------------------------
            public object Clone()
            {
                // The copy has its own flags and offset but refers to the same DOM nodes as this
                // pointer.
                return new RangePointer
                {
                    LeftNode = LeftNode,
                    RightNode = RightNode,
                    LeftNodeIsAnEndTag = LeftNodeIsAnEndTag,
                    RightNodeIsAndEndTag = RightNodeIsAndEndTag,
                    LocalTextOffset = LocalTextOffset
                };
            }

            /// ------------------------------------------------------------------------------------
            public bool Equals(RangePointer pointer)
            {
                // Compares all five fields, so two pointers naming the same nodes but a different
                // offset or flag are unequal. The argument, LeftNode and RightNode must all be
                // non-null because members are called on each.
                return LeftNodeIsAnEndTag == pointer.LeftNodeIsAnEndTag &&
                    RightNodeIsAndEndTag == pointer.RightNodeIsAndEndTag &&
                    LocalTextOffset == pointer.LocalTextOffset &&
                    LeftNode.Equals(pointer.LeftNode) &&
                    RightNode.Equals(pointer.RightNode);
            }

            /// ------------------------------------------------------------------------------------
            public override bool Equals(object obj)
            {
                // A null or non-RangePointer argument fails the pattern match and compares
                // unequal.
                if (!(obj is RangePointer pointer))
                    return false;

                return Equals(pointer);
            }

            /// ------------------------------------------------------------------------------------
            public override int GetHashCode()
            {
                // LeftNode and RightNode must be non-null here, as with Equals.
                return base.GetHashCode() ^ LeftNode.GetHashCode() ^
                    (RightNode.GetHashCode() + LocalTextOffset);
            }
        }

        /// <summary>
        /// Holds the full state of one range: character Offset and Length into the body, the
        /// GeckoRange, and the Start and End pointers. The locator callback maps a body character
        /// offset to the node containing it and that node's own starting character offset. Callers
        /// keep the three forms consistent by calling one of the Update methods after changing any
        /// of them.
        /// </summary>
        internal sealed class RangeDefinition : ICloneable
        {
            internal RangePointer Start = new RangePointer();
            internal RangePointer End = new RangePointer();
            internal int Offset;
            internal int Length;
            internal GeckoRange Range;
            /// <summary>
            /// In this file the locator is FindNodeThatContainsOffset on the owning browser,
            /// supplied by the adaptor's constructor.
            /// </summary>
            private readonly Func<int, GeckoNodeInfo> m_locateNodeFromOffset;

            public RangeDefinition(Func<int, GeckoNodeInfo> locateNodeFromOffset)
            {
                m_locateNodeFromOffset = locateNodeFromOffset;
            }

            public object Clone()
            {
                // Pointers and the GeckoRange are copied, so moving the clone's DOM range or
                // pointer offsets leaves the original unchanged; the locator is shared. Range must
                // be non-null, since CloneRange is called on it.
                var rangeDefinition = new RangeDefinition(m_locateNodeFromOffset)
                {
                    Start = (RangePointer)Start.Clone(),
                    End = (RangePointer)End.Clone(),
                    Length = Length,
                    Offset = Offset,
                    Range = Range.CloneRange()
                };
                return rangeDefinition;
            }

            /// <summary>
            /// Places the GeckoRange at newOffset..newOffset+newLength in body characters, then
            /// refreshes the pointers. oldOffset and oldLength only appear in the trace message.
            /// Example: newOffset 10, and the locator returns a text node starting at character 7,
            /// so the start goes to (node, 3); with newLength 0 the range then collapses there.
            /// </summary>
            internal void UpdateRange(int oldOffset, int oldLength, int newOffset, int newLength)
            {
                var startInfo = m_locateNodeFromOffset(newOffset);
                // When no node contains the offset, nothing is changed. The caller's Offset and
                // Length may then already hold the new values while Range and the pointers keep
                // the old position.
                if (startInfo?.Node == null)
                    return;

                var startInternalOffset = newOffset - startInfo.StartOffset;

                // A br counts as characters but has no text to index. Any positive offset into it
                // therefore puts the start after the br element rather than inside it.
                if (startInternalOffset > 0 && startInfo.Node.IsBr())
                    Range.SetStartAfter(startInfo.Node);
                else
                {
                    // An offset past the last node's text is clamped to that text's length, so
                    // SetStart receives an index that lies within the node.
                    if (startInternalOffset > startInfo.Node.TextContent.Length
                        && startInfo.Node.GetDocumentOrderNextNode() == null)
                    {
                        Trace.TraceError($"UpdateRange {oldOffset} {oldLength} {newOffset} {newLength} but {newOffset} is apparently greater than document length.");
                        startInternalOffset = startInfo.Node.TextContent.Length;
                    }
                    Range.SetStart(startInfo.Node, (uint)startInternalOffset);
                }

                // A collapsed range needs no second lookup. The end is folded onto the start, and
                // the pointers are taken from the result.
                if (newLength == 0)
                {
                    Range.Collapse(true);
                    UpdateRangePointersBasedUponRange();
                    return;
                }

                // The end is located independently of the start, so a range may begin and end in
                // different nodes.
                var endInfo = m_locateNodeFromOffset(newOffset + newLength);
                if (endInfo?.Node == null)
                    return;

                // Example: newOffset 10 and newLength 5 give end offset 15. If the located node
                // starts at 12, the end falls 3 characters into it.
                var endInternalOffset = newOffset + newLength - endInfo.StartOffset;

                var endNodeCharLen = endInfo.Node.TextContent.Length;
                // Besides the text-end case described below, a node with no text (endNodeCharLen
                // 0) also lands here. An internal offset of 0 puts the end before such a node;
                // anything larger puts it after.
                if (endNodeCharLen == 0 || endNodeCharLen == endInternalOffset)
                {
                    // Setting an end point to the end of a text node can cause problems
                    // in some cases. For example, if the node is followed by a br element
                    // and the text range's text is likewise followed by br, then a call
                    // to pasteHTML will fail if the end of the range is the end of the
                    // text node. It can also cause issues when there are more than two
                    // consecutive text nodes. Therefore, it's better just to set the end
                    // point as being after the element when end point is at the end of
                    // text node.
                    if (endInternalOffset == 0)
                        Range.SetEndBefore(endInfo.Node);
                    else
                        Range.SetEndAfter(endInfo.Node);
                }
                else
                    Range.SetEnd(endInfo.Node, (uint)Math.Min(endNodeCharLen, endInternalOffset));

                // The pointers must follow the new DOM boundaries, or later pointer-based
                // operations would restore the previous range.
                UpdateRangePointersBasedUponRange();
            }

            /// <summary>
            /// Translates a DOM boundary (container, offset) into a RangePointer. Text containers
            /// split on offset: at 0 the left side is whatever precedes the text; inside the text
            /// both sides are the text node; at its end the right side is the next sibling or the
            /// parent's end tag. Comments map to themselves. Other containers read offset as a
            /// child index.
            /// </summary>
            internal static void UpdateRangePointerBasedUponRange(RangePointer rangePointer, GeckoNode container, int offset)
            {
                switch (container.NodeType)
                {
                    case NodeType.Text:
                        // At the start of a text node the left neighbour is the previous sibling.
                        // For a first child it is the parent, whose opening tag sits immediately
                        // to the left, so the end-tag flag is false.
                        if (offset == 0)
                        {
                            rangePointer.LeftNode = container.PreviousSibling;
                            if (rangePointer.LeftNode == null)
                            {
                                rangePointer.LeftNode = container.ParentNode;
                                rangePointer.LeftNodeIsAnEndTag = false;
                            }
                            else
                            {
                                // A preceding sibling element with content means the boundary
                                // follows that element's closing tag. A preceding void element
                                // such as br does not set the flag.
                                rangePointer.LeftNodeIsAnEndTag = rangePointer.LeftNode.NodeType == NodeType.Element &&
                                    !rangePointer.LeftNode.IsSingleElement();
                            }

                            rangePointer.RightNode = container;
                            rangePointer.RightNodeIsAndEndTag = false;
                            // When the left neighbour is text the offset is that text's full
                            // length, placing the boundary at its end. For example, a previous
                            // sibling "ab" gives 2.
                            rangePointer.LocalTextOffset = (rangePointer.LeftNode.NodeType == NodeType.Text) ?
                                rangePointer.LeftNode.GetNodeLength() : 0;

                            break;
                        }

                        // Strictly inside the text, both sides are the same node and the DOM
                        // offset is used unchanged; "hello" at 2 keeps LocalTextOffset 2.
                        if (offset < container.GetNodeLength())
                        {
                            rangePointer.LeftNode = container;
                            rangePointer.LeftNodeIsAnEndTag = false;

                            rangePointer.RightNode = container;
                            rangePointer.RightNodeIsAndEndTag = false;
                            rangePointer.LocalTextOffset = offset;

                            break;
                        }

                        // At or past the end of the text: when the text is the last child, the
                        // right side becomes the parent with RightNodeIsAndEndTag set, meaning the
                        // boundary sits before the parent's closing tag.
                        rangePointer.LeftNode = container;
                        rangePointer.LeftNodeIsAnEndTag = false;

                        var nextSibling = container.NextSibling;
                        rangePointer.RightNode = nextSibling ?? container.ParentNode;
                        rangePointer.RightNodeIsAndEndTag = (nextSibling == null);
                        rangePointer.LocalTextOffset = offset;

                        break;

                    // Inside a comment the offset is ignored and the boundary is pinned to the
                    // comment itself at 0.
                    case NodeType.Comment:
                        rangePointer.LeftNode = container;
                        rangePointer.LeftNodeIsAnEndTag = false;
                        rangePointer.RightNode = container;
                        rangePointer.RightNodeIsAndEndTag = false;
                        rangePointer.LocalTextOffset = 0;
                        break;

                    // Element and document containers: offset counts child nodes, so 0 is before
                    // the first child and ChildNodes.Length is after the last.
                    default:
                        /* special cases that we aren't explicitly handling in the code
                         * above because we don't explictly create these cases. */
                        if (offset == 0 && container.IsSingleElement())
                        {
                            // For a void element container at 0, the left side is the node found
                            // by GetPreviousNode. The end-tag flag is left false even if that node
                            // is an element.
                            rangePointer.LeftNode = container.GetPreviousNode();
                            rangePointer.LeftNodeIsAnEndTag = false;
                            rangePointer.LocalTextOffset = (rangePointer.LeftNode.NodeType == NodeType.Text) ?
                                rangePointer.LeftNode.GetNodeLength() : 0;

                            rangePointer.RightNode = container;
                            rangePointer.RightNodeIsAndEndTag = false;
                        }
                        else if (offset == 0 && !container.HasChildNodes)
                        {
                            // An empty element at 0 has both sides set to the element itself, with
                            // the right flagged as its end tag: the boundary is between its open
                            // and close tags.
                            rangePointer.LeftNode = container;
                            rangePointer.LeftNodeIsAnEndTag = false;
                            rangePointer.LocalTextOffset = 0;

                            rangePointer.RightNode = container;
                            rangePointer.RightNodeIsAndEndTag = true;
                        }
                        else if (offset == 0 && container.HasChildNodes)
                        {
                            // Between the element's opening tag and its first child.
                            rangePointer.LeftNode = container;
                            rangePointer.LeftNodeIsAnEndTag = false;
                            rangePointer.LocalTextOffset = 0;

                            rangePointer.RightNode = container.FirstChild;
                            rangePointer.RightNodeIsAndEndTag = false;
                        }
                        else if (offset == container.ChildNodes.Length)
                        {
                            rangePointer.LeftNode = container.ChildNodes[(uint)(offset - 1)];
                            rangePointer.LeftNodeIsAnEndTag = (rangePointer.LeftNode.NodeType == NodeType.Element) && !rangePointer.LeftNode.IsSingleElement();
                            rangePointer.LocalTextOffset = (rangePointer.LeftNode.NodeType == NodeType.Text) ?
                                rangePointer.LeftNode.GetNodeLength() : 0;

                            rangePointer.RightNode = container;
                            rangePointer.RightNodeIsAndEndTag = true;
                        }
                        else
                        {
                            // Between two children. Example: offset 1 gives LeftNode child 0 and
                            // RightNode child 1.
                            rangePointer.LeftNode = container.ChildNodes[(uint)(offset - 1)];
                            rangePointer.LeftNodeIsAnEndTag = (rangePointer.LeftNode.NodeType == NodeType.Element) && !rangePointer.LeftNode.IsSingleElement();
                            rangePointer.LocalTextOffset = (rangePointer.LeftNode.NodeType == NodeType.Text) ?
                                rangePointer.LeftNode.GetNodeLength() : 0;

                            rangePointer.RightNode = container.ChildNodes[(uint)offset];
                            rangePointer.RightNodeIsAndEndTag = false;
                        }
                        break;
                }
            }

            /// <summary>
            /// Rebuilds the GeckoRange from the two pointers. Each end is decided by the first test
            /// that matches: after an end tag; an element followed by text whose left node is
            /// shared with the end pointer; a void element, which puts the boundary after it;
            /// otherwise (LeftNode, LocalTextOffset).
            /// </summary>
            internal static void UpdateRangeBasedUponRangePointers(GeckoRange range, RangePointer start, RangePointer end)
            {
                if (start.LeftNodeIsAnEndTag)
                    range.SetStartAfter(start.LeftNode);
                else if (start.LeftNode.NodeType == NodeType.Element &&
                    start.RightNode.NodeType == NodeType.Text &&
                    !start.LeftNode.IsSingleElement() &&
                    start.LeftNode.Equals(end.LeftNode))
                {
                    // For this case the start is placed using the ancestor returned by
                    // FindNonFirstChildParent. If that is the body, the start goes to offset 0 of
                    // the left element. Otherwise it goes to the end of a text node immediately
                    // before that ancestor, or just before the ancestor itself.
                    var nonFirstChildParent = start.LeftNode.FindNonFirstChildParent();

                    if (nonFirstChildParent.IsBodyElement())
                        range.SetStart(start.LeftNode, 0);
                    else
                    {
                        var previousSibling = nonFirstChildParent.PreviousSibling;
                        if (previousSibling != null && previousSibling.NodeType == NodeType.Text)
                            range.SetStart(previousSibling, (uint)previousSibling.GetNodeLength());
                        else
                            range.SetStartBefore(nonFirstChildParent);
                    }
                }
                else if (start.LeftNode.IsSingleElement())
                    range.SetStartAfter(start.LeftNode);
                else
                    range.SetStart(start.LeftNode, (uint)start.LocalTextOffset);

                // The end boundary follows the same order of tests as the start, with SetEnd
                // variants in place of SetStart.
                if (end.LeftNodeIsAnEndTag)
                    range.SetEndAfter(end.LeftNode);
                else if (end.LeftNode.NodeType == NodeType.Element &&
                    end.RightNode.NodeType == NodeType.Text &&
                    !end.LeftNode.IsSingleElement() &&
                    start.LeftNode.Equals(end.LeftNode))
                {
                    var nonFirstChildParent = start.LeftNode.FindNonFirstChildParent();

                    if (nonFirstChildParent.IsBodyElement())
                        range.SetEnd(start.LeftNode, 0);
                    else
                    {
                        var previousSibling = nonFirstChildParent.PreviousSibling;
                        if (previousSibling.NodeType == NodeType.Text)
                            range.SetEnd(previousSibling, (uint)previousSibling.GetNodeLength());
                        else
                            range.SetEndBefore(end.LeftNode.FindNonFirstChildParent());
                    }
                }
                else if (end.LeftNode.IsSingleElement())
                    range.SetEndAfter(end.LeftNode);
                else
                    range.SetEnd(end.LeftNode, (uint)end.LocalTextOffset);
            }

            /// <summary>
            /// Applies the stored pointers to this definition's own Range.
            /// </summary>
            internal void UpdateRangeBasedUponRangePointers()
            {
                UpdateRangeBasedUponRangePointers(Range, Start, End);
            }

            /// <summary>
            /// Acts only on a collapsed range (Length 0) and returns how many characters Offset
            /// moved forward, 0 when nothing moved. A caret on a br inside an editable parent is
            /// re-expressed as a child index of that parent. A caret already in an editable area,
            /// or on neither text nor br, is left alone. Otherwise the caret jumps forward to the
            /// next node GetNextEditableNode accepts.
            /// </summary>
            internal int EnsureInsertionPointIsInContentEditableBlock()
            {
                if (Length != 0)
                    return 0;

                var parentNode = Range.StartContainer;
                // The start container's parent element is expected to be a GeckoHtmlElement; the
                // cast assumes it.
                var parent = (GeckoHtmlElement)Range.StartContainer.ParentElement;
                var inEditableArea = parent.IsContentEditable();

                if (Range.StartContainer.IsBr() && inEditableArea)
                {
                    // The caret goes before the br when Start.RightNode is missing or is the br
                    // itself, and after it otherwise.
                    SetRangeInParentOffsetTerms(parentNode, parent, Start.RightNode == null ||
                        Start.RightNode.Equals(parentNode));
                    UpdateRangePointersBasedUponRange();
                    return 0;
                }

                if (inEditableArea)
                    return 0;
                if (!Range.StartContainer.IsBr() && Range.StartContainer.NodeType != NodeType.Text)
                    return 0;

                int charactersMoved;
                var nextEditableNode = GetNextEditableNode(Range.StartContainer, out charactersMoved);
                if (nextEditableNode == null)
                    return 0;

                // GetNextEditableNode counts the whole starting text node, so the caret's local
                // offset is subtracted. Example: a caret at 2 in a 5-character text node, with the
                // next accepted node right after it, moves 5 − 2 = 3 characters.
                charactersMoved = charactersMoved - Start.LocalTextOffset;
                Range.SetStart(nextEditableNode, 0);
                Range.SetEnd(nextEditableNode, 0);

                // Editability is re-read for the node just reached, since the jump may have
                // crossed into a different parent.
                parent = (GeckoHtmlElement)Range.StartContainer.ParentElement;
                inEditableArea = parent.IsContentEditable();

                // A br reached this way is handled like the earlier case, with the caret placed
                // before it in parent-index terms.
                if (nextEditableNode.IsBr() && inEditableArea)
                    SetRangeInParentOffsetTerms(nextEditableNode, parent, true);

                // Offset is adjusted directly, without the property's bounds checks, so the
                // character offset matches the moved DOM position.
                Offset += charactersMoved;
                UpdateRangePointersBasedUponRange();
                return charactersMoved;
            }

            /// <summary>
            /// Collapses the range to a child index within parent: the index of start, or one past
            /// it. A br at child index 2 gives offset 2 (before) or 3 (after).
            /// </summary>
            private void SetRangeInParentOffsetTerms(GeckoNode start, GeckoHtmlElement parent, bool beforeStart)
            {
                var offset = parent.ChildOffset(start);
                Range.SetStart(parent, (uint)(offset + (beforeStart ? 0 : 1)));
                Range.SetEnd(parent, (uint)(offset + (beforeStart ? 0 : 1)));
            }

            /// <summary>
            /// Walks forward in document order from start. It stops at the first non-comment node
            /// that is a contentEditable element, or a text node whose parent element is not
            /// content editable. Characters of text and br nodes passed on the way are counted.
            /// Returns null after reaching the end of the document.
            /// </summary>
            private GeckoNode GetNextEditableNode(GeckoNode start, out int charactersMoved)
            {
                charactersMoved = 0;

                var node = start;
                // The starting text node's own length is included;
                // EnsureInsertionPointIsInContentEditableBlock subtracts the caret's local offset
                // afterwards.
                if (node.NodeType == NodeType.Text)
                    charactersMoved += start.GetNodeLength();

                while ((node = node.GetDocumentOrderNextNode()) != null)
                {
                    if ((node.NodeType != NodeType.Comment) &&
                        (((node.NodeType == NodeType.Element) &&
                            ((GeckoHtmlElement)node).IsContentEditable()) ||
                        ((node.NodeType == NodeType.Text) &&
                            !((GeckoHtmlElement)node.ParentElement).IsContentEditable())))
                    {
                        break;
                    }

                    // Elements other than br add no characters to the count.
                    if (node.NodeType != NodeType.Text && !node.IsBr())
                        continue;

                    // The node that stopped the walk is not counted, because the break comes
                    // before this line.
                    charactersMoved += node.GetNodeLength();
                }

                return node;
            }

            /// <summary>
            /// Start and End are read from the current GeckoRange boundaries. Call this after any
            /// direct change to Range so the pointers do not go stale.
            /// </summary>
            internal void UpdateRangePointersBasedUponRange()
            {
                UpdateRangePointerBasedUponRange(Start, Range.StartContainer, (int)Range.StartOffset);
                UpdateRangePointerBasedUponRange(End, Range.EndContainer, (int)Range.EndOffset);
            }
        }

        /// <summary>
        /// The window's selection; select writes into it, and ScrollIntoView and ToString read it.
        /// </summary>
        private readonly GeckoSelection m_selection;
        /// <summary>
        /// Internal and writable so duplicate can swap in a cloned definition after construction.
        /// </summary>
        internal RangeDefinition m_rangeDefinition;
        /// <summary>
        /// Optional owning selection object, told to drop its cached range whenever this range is
        /// selected.
        /// </summary>
        private readonly HTMLSelectionObjectAdaptor m_parentSelectionObject;

        /// <summary>
        /// True when the editor's single document-selection holder refers to this instance. The
        /// setter returns early when nothing changes, so setting false on an instance that is not
        /// the holder never clears another instance's registration.
        /// </summary>
        private bool ActualSelection
        {
            get { return FirefoxHtmlEditor.SingleHtmlRangeObjectDocumentSelection.IsDocumentSelection(this); }
            set
            {
                if (ActualSelection == value)
                    return;

                FirefoxHtmlEditor.SingleHtmlRangeObjectDocumentSelection.Set(value ? this : null);
            }
        }

        internal FirefoxHtmlEditor FirefoxHtmlEditor { get; private set; }

        /// <summary>
        /// Writes Offset without the property's range checks. It is used where the body length
        /// cache may lag behind an edit just made.
        /// </summary>
        private void UncheckedSetOffset(int offset)
        {
            m_rangeDefinition.Offset = offset;
        }

        /// <summary>
        /// Setting it checks the value against the body length. A value past the cached length
        /// first clears the editor's caches and re-checks, so a stale length does not cause a false
        /// error; ArgumentException is thrown if it is still too large or is negative.
        /// </summary>
        internal int Offset
        {
            get { return m_rangeDefinition.Offset; }
            private set
            {
                // Offset changed, so clear out the cached values in the
                // owning document.
                if (value > FirefoxHtmlEditor.GetBodyLength())
                {
                    FirefoxHtmlEditor.ClearCachedValues();

                    // If the offset is still greater than the body length,
                    // then we have a problem.
                    if (value > FirefoxHtmlEditor.GetBodyLength())
                    {
                        throw new ArgumentException(
                            $"Offset({value}) > Body Length({FirefoxHtmlEditor.GetBodyLength()}) '{FirefoxHtmlEditor.HtmlDocument2.GetBody().outerHTML}'");
                    }
                }

                if (value < 0)
                    throw new ArgumentException("Offset < 0");

                UncheckedSetOffset(value);
            }
        }

        /// <summary>
        /// Only negative values are rejected; Length is not checked against the body length.
        /// </summary>
        internal int Length
        {
            get { return m_rangeDefinition.Length; }
            private set
            {
                if (value < 0)
                    throw new ArgumentException("Length < 0");

                m_rangeDefinition.Length = value;
            }
        }

        /// <summary>
        /// False when the document, body or body DOM element is missing, or when any pointer node
        /// is reported disconnected from the body. Pointer nodes that are null are skipped rather
        /// than failing the test.
        /// </summary>
        internal bool RangeExistsInDocument
        {
            get
            {
                var doc = ((GeckoWebBrowser)FirefoxHtmlEditor).Document;
                if (doc == null)
                    return false;
                var body = doc.Body;
                if (body == null)
                    return false;
                var domElement = body.DOMElement;
                if (domElement == null)
                    return false;
                var startPointer = GetStartPointer();
                var end = GetEndPointer();

                var startLeftNode = startPointer.LeftNode;
                var startRightNode = startPointer.RightNode;
                var endLeftNode = end.LeftNode;
                var endRightNode = end.RightNode;
                // 33 = DOCUMENT_POSITION_DISCONNECTED | DOCUMENT_POSITION_IMPLEMENTATION_SPECIFIC
                if (startLeftNode != null && (body.CompareDocumentPosition(startLeftNode) & 33) != 0)
                    return false;
                if (startRightNode != null && (body.CompareDocumentPosition(startRightNode) & 33) != 0)
                    return false;
                if (endLeftNode != null && (body.CompareDocumentPosition(endLeftNode) & 33) != 0)
                    return false;
                if (endRightNode != null && (body.CompareDocumentPosition(endRightNode) & 33) != 0)
                    return false;
                return true;
            }
        }

        /// <summary>
        /// Returns the live pointer, not a copy; changes made through it alter this range's state.
        /// </summary>
        internal RangePointer GetStartPointer()
        {
            return m_rangeDefinition.Start;
        }

        internal RangePointer GetEndPointer()
        {
            return m_rangeDefinition.End;
        }

        /// <summary>
        /// Both arguments must be MarkupPointerAdaptor instances. Each supplies a boundary pointer
        /// and a character offset; if the first lies after the second they are swapped, so start 12
        /// and end 5 give Offset 5 and Length 7. The pointers then drive the GeckoRange.
        /// </summary>
        internal void SetFromMarkupPointers(IMarkupPointer pPointerStart, IMarkupPointer pPointerFinish)
        {
            var openingMarkup = (MarkupPointerAdaptor)pPointerStart;
            var closingMarkup = (MarkupPointerAdaptor)pPointerFinish;
            m_rangeDefinition.Start = openingMarkup.GetRangeDefinition();
            m_rangeDefinition.End = closingMarkup.GetRangeDefinition();

            var start = openingMarkup.GetCharaterOffset();
            var end = closingMarkup.GetCharaterOffset();
            if (start > end)
            {
                var tmp = start;

                m_rangeDefinition.Start = closingMarkup.GetRangeDefinition();
                m_rangeDefinition.End = openingMarkup.GetRangeDefinition();

                start = end;
                end = tmp;
            }

            Offset = start;
            Length = end - Offset;
            m_rangeDefinition.UpdateRangeBasedUponRangePointers();
        }

        /// <summary>
        /// Offset and Length pass through their validating setters before UpdateRange maps them
        /// onto the DOM. The old values are passed along only for UpdateRange's trace message.
        /// </summary>
        public void SetOffsetAndLength(int offset, int length)
        {
            var oldOffset = Offset;
            var oldLength = Length;
            Offset = offset;
            Length = length;
            m_rangeDefinition.UpdateRange(oldOffset, oldLength, offset, length);
        }

        /// <summary>
        /// Use this version when initially creating a GeckoRangeObjectAdator.
        /// That is the only way I have found to allow clients to specify a
        /// GeckoRange explicitly (e.g. to specify a range that has the GFSelection and
        /// a range on the Gecko Side as being the same range).
        /// </summary>
        /// <remarks>
        /// One use case involving knowingly setting the GeckoRange explicitly is when
        /// the document is empty. If you move to the beginning of the body and determine
        /// that the offset is zero, the GeckoRangeObjectAdaptor can't differentiate between
        /// the start position at the beginning of the document or an empty document
        /// position, so it will default to an empty document position, when the GeckoRange
        /// is passed in by the caller to GeckoSelection.
        /// </remarks>
        public void SetRange(GeckoRange range, int offset, int length)
        {
            // The given range is adopted as is and the pointers are taken from it. Offset is
            // validated but not compared with where the range actually sits.
            Offset = offset;
            Length = length;
            m_rangeDefinition.Range = range;
            m_rangeDefinition.UpdateRangePointersBasedUponRange();
        }

        /// <summary>
        /// This is an internal routine I created so that HTMLSelectionObjectAdaptor
        /// can ensure that selections which are placed at the beginning of the document
        /// are not set to be after the document nodes. For whatever reason, if you
        /// do a GeckoSelection.Collapse on a completely empty body whose offset must
        /// be zero, Firefox will put the selection in a location that is not before or
        /// after the main content element.
        /// </summary>
        internal void UnCheckedSetRange(GeckoRange range, int offset, int length)
        {
            // Same as SetRange except that offset bypasses the body-length checks; Length is still
            // rejected if negative.
            UncheckedSetOffset(offset);
            Length = length;
            m_rangeDefinition.Range = range;
            m_rangeDefinition.UpdateRangePointersBasedUponRange();
        }

        /// <summary>
        /// Select All text in the GeckoWebBrowser.
        /// </summary>
        public void SelectAll()
        {
            // Does nothing when there is no document body or no GeckoRange. Otherwise the range
            // spans from offset 0 of the body to after the body, and Length becomes the whole body
            // length.
            var body = ((GeckoWebBrowser)FirefoxHtmlEditor)?.Document?.Body;
            if (body == null || m_rangeDefinition?.Range == null)
                return;

            Offset = 0;
            Length = FirefoxHtmlEditor.GetBodyLength();

            m_rangeDefinition.Range.SetStart(body, 0);
            m_rangeDefinition.Range.SetEndAfter(body);
            m_rangeDefinition.UpdateRangePointersBasedUponRange();
        }

        /// <summary>
        /// Node from which the text getter starts counting characters. After an end tag it is the
        /// following node; for a br it is the next node in document order. For an element with
        /// children it is the child at Range.StartOffset; an element without children is returned
        /// itself. Otherwise it is the left text node.
        /// </summary>
        internal GeckoNode AnchorNode
        {
            get
            {
                if (m_rangeDefinition.Start.LeftNodeIsAnEndTag)
                    return m_rangeDefinition.Start.LeftNode.GetNextNode();

                var node = m_rangeDefinition.Start.LeftNode;

                if (node.IsBr())
                    return node.GetDocumentOrderNextNode();
                if (node is GeckoHtmlElement)
                {
                    if (!node.HasChildNodes)
                        return node;
                    node = node.FirstChild;

                    var offset = m_rangeDefinition.Range.StartOffset;

                    // Steps StartOffset times along siblings and stays on the last child if there
                    // are too few. With children [a, b, c], offset 2 gives c and offset 5 also
                    // gives c.
                    for (var i = 0; i < offset; i++)
                        node = (node.NextSibling == null) ? node : node.NextSibling;
                }

                return node;
            }
        }

        /// <summary>
        /// Character offset within AnchorNode where the text getter begins reading.
        /// </summary>
        public int AnchorLocalOffset
        {
            get { return m_rangeDefinition.Start.LocalTextOffset; }
        }

        /// <summary>
        /// True only for a collapsed range whose left node is text and whose offset equals that
        /// text's length; for "abc" that means offset 3.
        /// </summary>
        public bool IsIPAtEndOfTextNode
        {
            get
            {
                var node = m_rangeDefinition.Start.LeftNode;
                return node != null && Length == 0 && node.NodeType == NodeType.Text &&
                    m_rangeDefinition.Start.LocalTextOffset == node.TextContent.Length;
            }
        }

        /// ------------------------------------------------------------------------------------
        private HtmlRangeObjectAdaptor(HtmlRangeObjectAdaptor toClone)
        {
            // Shares the editor, window selection and parent selection object, but deep-copies the
            // range definition.
            FirefoxHtmlEditor = toClone.FirefoxHtmlEditor;
            m_rangeDefinition = (RangeDefinition)toClone.m_rangeDefinition.Clone();
            m_selection = toClone.m_selection;

            // Even though this is a clone of an orginal (which could be
            // the DocumentSelection), we never want a clone to be the
            // document selection since if someone changes the text through
            // this object's API, we don't want it to raise the
            // onselectionchange event, as if the document selection changed.
            ActualSelection = false;
            m_parentSelectionObject = toClone.m_parentSelectionObject;
        }

        /// ------------------------------------------------------------------------------------
        public HtmlRangeObjectAdaptor(FirefoxHtmlEditor adaptor, bool isSelection, HTMLSelectionObjectAdaptor parentSelectionObject = null)
        {
            FirefoxHtmlEditor = adaptor;
            ActualSelection = isSelection;
            // The locator reads FirefoxHtmlEditor each time it runs, rather than capturing the
            // adaptor argument.
            m_rangeDefinition = new RangeDefinition(o => ((GeckoWebBrowser)FirefoxHtmlEditor).FindNodeThatContainsOffset(o));
            m_selection = adaptor.Window.Selection;

            if (isSelection)
                m_rangeDefinition.Range = m_selection.GetSafeRange();
            else
                m_rangeDefinition.Range = ((GeckoWebBrowser)adaptor).Document.CreateRange();
            m_parentSelectionObject = parentSelectionObject;
        }

        /// ------------------------------------------------------------------------------------
        private void SelectionChanged()
        {
            if (ActualSelection)
                FirefoxHtmlEditor.InvokeHtmlEvent("selectionchange");
        }

        /// ------------------------------------------------------------------------------------
        private GeckoHtmlElement ParentElementInternal(bool allowSelectionAtEnd)
        {
            if (m_rangeDefinition.Range.StartContainer == null)
                return ((GeckoWebBrowser)FirefoxHtmlEditor).Document.Body;

            if (m_rangeDefinition.Range.StartContainer.NodeType == NodeType.Document)
                return ((GeckoWebBrowser)FirefoxHtmlEditor).Document.Body;

            GeckoNode container;
            if (!allowSelectionAtEnd && m_rangeDefinition.Start.LeftNodeIsAnEndTag)
            {
                var range = m_rangeDefinition.Range.CloneRange();

                // If it's the end of a structure element, like div, p, body, etc,
                // get the div, p, body element it encapsulates.
                var next = m_rangeDefinition.Start.LeftNode.NextSibling;
                // When the closed element has no next sibling, the node after its last child in
                // document order is used instead.
                if (next == null && m_rangeDefinition.Start.LeftNode.LastChild != null)
                    next = m_rangeDefinition.Start.LeftNode.LastChild.GetDocumentOrderNextNode();

                if (next != null)
                    range.SetStart(next, 0);
                else
                    range.SetStartAfter(m_rangeDefinition.Start.LeftNode);

                container = range.CommonAncestorContainer;
            }
            else if (m_rangeDefinition.Length > 0 && m_rangeDefinition.Start.LeftNode.NodeType == NodeType.Text &&
                m_rangeDefinition.Start.LeftNode.GetNodeLength() == m_rangeDefinition.Start.LocalTextOffset)
            {
                var range = m_rangeDefinition.Range.CloneRange();

                var next = m_rangeDefinition.Start.LeftNode.GetDocumentOrderNextNode();
                if (next != null)
                    range.SetStart(next, 0);
                else
                    range.SetStartAfter(m_rangeDefinition.Start.LeftNode);

                container = range.CommonAncestorContainer;
            }
            else
                container = m_rangeDefinition.Range.CommonAncestorContainer;

            // A common ancestor that is the document itself maps to the body.
            if (container.NodeType == NodeType.Document)
                return ((GeckoWebBrowser)FirefoxHtmlEditor).Document.Body;

            // A non-element container such as a text node gives its parent element.
            return (container as GeckoHtmlElement) ?? (GeckoHtmlElement)container.ParentElement;
        }

        /// ------------------------------------------------------------------------------------
        private static bool PerformCharacterReplacements(ref string str)
        {
            // Returns false and leaves str alone unless it holds a newline, carriage return or
            // tab. & is escaped first so entities added later are not escaped again. \r\n is
            // replaced before lone \n or \r, so it yields one break rather than two. Example:
            // "a<b\n c" becomes "a&lt;b<br>&nbsp;c".
            if (str.IndexOfAny("\n\r\t".ToCharArray()) == -1)
                return false;

            var builder = new StringBuilder(str);

            builder.Replace("&", "&amp;");
            builder.Replace("<", "&lt;");
            builder.Replace(">", "&gt;");
            builder.Replace("\r\n", "<br>");
            builder.Replace("\n ", "<br>&nbsp;");
            builder.Replace("\r ", "<br>&nbsp;");
            builder.Replace("\t", "&nbsp;");
            builder.Replace("\n", "<br>");
            builder.Replace("\r", "<br>");

            str = builder.ToString();

            return true;
        }

        /// ------------------------------------------------------------------------------------
        private GeckoHtmlElement GetContentEditableBlockNeedingToBeFocus()
        {
            // The range represents what is selected. Since we're concerned about
            // the IP, we need to determine the block where the IP would be,
            // which would be container of the end of the range.
            var container = m_rangeDefinition.Range.EndContainer;
            if (container == null)
                return ((GeckoWebBrowser)FirefoxHtmlEditor).Document.Body;

            // If our IE WebBrowser does not not have the focus, then we have to give it the focus.
            // But first we have to make sure the browser doesn't already have the focus, since we
            // don't want the selection to be flustered by setting the focus.
            var focusedWindowAttribute = FirefoxHtmlEditor.WebBrowserFocus.GetFocusedWindowAttribute();

            var focusedWindow  = new GeckoWindow(focusedWindowAttribute);
            if (FirefoxHtmlEditor.Window.Name != focusedWindow.Name)
                return null;

            // We've determined that our IE web browser control is the one supposed to have the focus,
            // but we need to go one step further. The container we've obtained might not be controlled
            // by IE. For example, the container might be something in the External Notes pane. In such
            // a case, another control might have the focus, which means our IE control would have had
            // to have lost the focus already. So we need to ensure that the container we find, isn't
            // going to be controlled by some other control with exclusive focus.
            var edittableBlock = (GeckoHtmlElement)(container.NodeType == NodeType.Element ? container : container.ParentElement);


            var editableElement = edittableBlock.GetFirstContentEditableElement();
            if (editableElement == null)
                return null;

            var focusedElement = FirefoxHtmlEditor.WebBrowserFocus.GetFocusedElementAttribute();
            while (focusedElement != null &&
                focusedElement != ((GeckoNode)editableElement).DomObject)
            {
                // The raw DOM element is wrapped so its parent node can be read; a parent that is
                // not a DOM element ends the walk.
                var result = focusedElement.Wrap(edittableBlock.Window,
                    GeckoElement.CreateDomElementWrapper).ParentNode.DomObject;
                if (!(result is nsIDOMElement))
                {
                    focusedElement = null;
                    break;
                }

                focusedElement = (nsIDOMElement)result;
            }

            // If we went through all that and the focus is on the wrong element,
            // then don't offer up a block he IE control needs to give the focus to.
            return (focusedElement == null ? editableElement : null);
        }

        /// ------------------------------------------------------------------------------------
        public void ScrollIntoView(bool synchronous = false)
        {
            // Scrolls the window's current selection rather than this range's own GeckoRange, so
            // it shows this range only after select. Failures are swallowed by IgnoreErrors.
            ErrorUtils.IgnoreErrors("Scrolling to selection may fail", () =>
            {
                m_selection.ScrollIntoView(2, synchronous, -1, -1);
            });
        }

        /// ------------------------------------------------------------------------------------
        public string htmlText
        {
            // Null for a collapsed range. Otherwise both boundaries are rebuilt on a cloned range
            // from the pointers: after the left node when it is an end tag or void element, else
            // at the local text offset. The cloned contents are serialized to HTML, and the real
            // range is not changed.
            get
            {
                if (Length == 0)
                    return null;

                var range = m_rangeDefinition.Range.CloneRange();

                if (m_rangeDefinition.Start.LeftNodeIsAnEndTag ||
                    m_rangeDefinition.Start.LeftNode.IsSingleElement())
                {
                    range.SetStartAfter(m_rangeDefinition.Start.LeftNode);
                }
                else
                {
                    range.SetStart(m_rangeDefinition.Start.LeftNode,
                        (uint)m_rangeDefinition.Start.LocalTextOffset);
                }

                if (m_rangeDefinition.End.LeftNodeIsAnEndTag ||
                    m_rangeDefinition.End.LeftNode.IsSingleElement())
                {
                    range.SetEndAfter(m_rangeDefinition.End.LeftNode);
                }
                else
                {
                    range.SetEnd(m_rangeDefinition.End.LeftNode,
                        (uint)m_rangeDefinition.End.LocalTextOffset);
                }

                return range.CloneContents().SerializeToHtml();
            }
        }

        /// ------------------------------------------------------------------------------------
        public string text
        {
            get
            {
                // Reads Length characters starting at AnchorLocalOffset in AnchorNode; an empty
                // result becomes null.
                var result = ((GeckoWebBrowser)FirefoxHtmlEditor).GetCharacters(
                    AnchorNode, AnchorLocalOffset, Length);
                if (string.IsNullOrEmpty(result))
                    return null;
                // When ReplaceNbspWitTilde is set, non-breaking spaces are returned as ordinary
                // spaces.
                return FirefoxHtmlEditor.ReplaceNbspWitTilde ?
                    result.Replace('\u00A0', ' ') : result;
            }
            // Replaces the range's content with value and leaves a collapsed range just after the
            // inserted text. Text with line breaks or tabs is escaped to HTML and inserted as
            // markup; plain text takes one of three direct DOM paths. Afterwards Offset moves past
            // the insertion, Length becomes 0, the DOM range is remapped, and the document
            // selection is reselected.
            set
            {
                var oldOffset = Offset;
                var oldLength = Length;
                if (PerformCharacterReplacements(ref value))
                {
                    // Existing content is removed by character offsets before the HTML goes in at
                    // the same Offset.
                    if (Length > 0)
                        ((GeckoWebBrowser)FirefoxHtmlEditor).DeleteText(Offset, Offset + Length);

                    FirefoxHtmlEditor.ClearCachedValues();

                    if (FirefoxHtmlEditor.ReplaceNbspWitTilde)
                        value = value.Replace('\u00A0', ' ');
                    // The insertion helper returns the number of characters added, which moves
                    // Offset past the inserted text.
                    UncheckedSetOffset(Offset + ((GeckoWebBrowser)FirefoxHtmlEditor).InsertHtmlAdjustingSelection(value,
                        Offset));
                }
                else
                {
                    // A caret inside a text node inserts directly into that node's text; "hello"
                    // with local offset 2 and value "XY" becomes "heXYllo".
                    if (Length == 0 && m_rangeDefinition.Start.LeftNode.NodeType == NodeType.Text)
                    {
                        // The selection's anchor and end offsets are captured before the edit so
                        // AdjustSelectionAfterTextInsertion can shift them by the size of the
                        // change.
                        var anchorOffset = 0;
                        var endPointOffset = 0;

                        ((GeckoWebBrowser)FirefoxHtmlEditor).GetAnchorAndEndPointOffsets(out anchorOffset, out endPointOffset);

                        m_rangeDefinition.Start.LeftNode.TextContent =
                            m_rangeDefinition.Start.LeftNode.TextContent.Insert(m_rangeDefinition.Start.LocalTextOffset, value);
                        ((GeckoWebBrowser)FirefoxHtmlEditor).AdjustSelectionAfterTextInsertion(Offset, value.Length,
                            anchorOffset, endPointOffset);
                    }
                    else if (m_rangeDefinition.Start.LeftNode.NodeType == NodeType.Text &&
                        m_rangeDefinition.Start.LeftNode.Equals(m_rangeDefinition.End.LeftNode))
                    {
                        var anchorOffset = 0;
                        var endPointOffset = 0;

                        ((GeckoWebBrowser)FirefoxHtmlEditor).GetAnchorAndEndPointOffsets(out anchorOffset, out endPointOffset);

                        // A range inside a single text node is spliced in place. "hello" with
                        // start 1, length 3 and value "A" becomes "hAo", and the selection is
                        // adjusted by 1 − 3 = −2.
                        var node = m_rangeDefinition.Start.LeftNode;
                        var textNodeStart = m_rangeDefinition.Start.LocalTextOffset;
                        var replacementCharCount = m_rangeDefinition.Length;

                        node.TextContent = node.TextContent.Remove(textNodeStart, replacementCharCount)
                            .Insert(textNodeStart, value);

                        ((GeckoWebBrowser)FirefoxHtmlEditor).AdjustSelectionAfterTextInsertion(Offset,
                            value.Length - replacementCharCount, anchorOffset, endPointOffset);
                    }
                    else
                    {
                        try
                        {
                            // The range's content is wrapped in a temporary element, which is then
                            // swapped for a single text node, dropping the old content. If the DOM
                            // refuses the wrap, SetCharacters replaces the characters by offset
                            // instead.
                            var textNode = ((GeckoWebBrowser)FirefoxHtmlEditor).Document.CreateTextNode(value);
                            var element = ((GeckoWebBrowser)FirefoxHtmlEditor).Document.CreateElement("temp");
                            m_rangeDefinition.Range.SurroundContents(element);
                            element.ParentElement.ReplaceChild(textNode, element);
                        }
                        catch (COMException)
                        {
                            ((GeckoWebBrowser)FirefoxHtmlEditor).SetCharacters(value, Offset, Length);
                        }
                    }

                    // The body text changed, so cached lengths and offsets held by the editor must
                    // be dropped.
                    FirefoxHtmlEditor.ClearCachedValues();

                    UncheckedSetOffset(Offset + value.Length);
                }

                // The range collapses after the new text and is then re-placed in the DOM from the
                // updated Offset.
                Length = 0;
                m_rangeDefinition.UpdateRange(oldOffset, oldLength, Offset, Length);

                // The document selection is pushed back to the window so the caret shows at the
                // new position.
                if (ActualSelection)
                    select();
            }
        }

        /// ------------------------------------------------------------------------------------
        public IHTMLElement parentElement()
        {
            // Treats a start just after an end tag as belonging to the following content.
            return HTMLElementAdaptor.CreateElementAdaptor(FirefoxHtmlEditor, ParentElementInternal(false));
        }

        public IHTMLElement GetExactParentElement()
        {
            // Passing true skips the end-tag adjustment, so the plain common ancestor of the range
            // is reported.
            return HTMLElementAdaptor.CreateElementAdaptor(FirefoxHtmlEditor, ParentElementInternal(true));
        }

        /// ------------------------------------------------------------------------------------
        public IHTMLTxtRange duplicate()
        {
            // A new non-selection adaptor is built, then its definition is replaced by a clone of
            // this one. The copy starts at the same place but moves independently, and it is not
            // the document selection.
            var range = new HtmlRangeObjectAdaptor(FirefoxHtmlEditor, false)
            {
                m_rangeDefinition = (RangeDefinition)m_rangeDefinition.Clone()
            };

            return range;
        }

        /// ------------------------------------------------------------------------------------
        public void temp5()
        {
            throw new NotSupportedException();
        }

        /// ------------------------------------------------------------------------------------
        public void temp6()
        {
            throw new NotSupportedException();
        }

        /// ------------------------------------------------------------------------------------
        public void temp7()
        {
            throw new NotSupportedException();
        }

        /// ------------------------------------------------------------------------------------
        public void collapse(bool start)
        {
            if (Length == 0)
                return;

            if (start)
                Length = 0;
            else
            {
                Offset += Length;
                Length = 0;
            }

            if (start)
                m_rangeDefinition.End = (RangePointer)m_rangeDefinition.Start.Clone();
            else
                m_rangeDefinition.Start = (RangePointer)m_rangeDefinition.End.Clone();

            m_rangeDefinition.UpdateRangeBasedUponRangePointers();
        }

        /// ------------------------------------------------------------------------------------
        public void temp9()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Only the unit "character" is accepted; anything else throws NotSupportedException. The
        /// range collapses and its start moves by Count characters, clamped to between 0 and the
        /// body length, and the count actually moved is returned.
        /// </summary>
        public int move(string Unit, int Count)
        {
            var oldOffset = Offset;
            var oldLength = Length;

            // We don't support moving by words or lines.
            if (Unit != "character")
                throw new NotSupportedException();

            // We'll try and optimize the move if we can simply adjust within the
            // text node at which we're anchored.
            if (Length == 0 && m_rangeDefinition.Start.LeftNode != null &&
                m_rangeDefinition.Start.LeftNode.NodeType == NodeType.Text &&
                Count < 0 && m_rangeDefinition.Start.LocalTextOffset >= -Count)
            {
                m_rangeDefinition.Start.LocalTextOffset -= -Count;
                m_rangeDefinition.End.LocalTextOffset = m_rangeDefinition.Start.LocalTextOffset;
                m_rangeDefinition.UpdateRangeBasedUponRangePointers();
                UncheckedSetOffset(Offset + Count);
                return Count;
            }

            var charactersMoved = Count;

            // The first condition might answer the question about whether a move
            // by only a character in an empty document can work, but the second
            // condition tries to get the cases where we move beyond range of the
            // current node.
            if (Count < -Offset)
            {
                Count = -Offset;
                charactersMoved = Count;
            }

            // A forward move stops at the body's end; body length 20, Offset 18 and Count 5 move 2
            // characters.
            if (Count > 0 && (uint)(Count + Offset) > FirefoxHtmlEditor.GetBodyLength())
            {
                Count = FirefoxHtmlEditor.GetBodyLength() - Offset;
                charactersMoved = FirefoxHtmlEditor.GetBodyLength() - Offset;
            }

            // Length is zeroed before moving, so a range with content also collapses, moving from
            // its start.
            Length = 0;
            UncheckedSetOffset(Offset + Count);
            m_rangeDefinition.UpdateRange(oldOffset, oldLength, Offset, Length);

            // selectionchange fires only when the position actually moved.
            if (charactersMoved != 0)
                SelectionChanged();

            return charactersMoved;
        }

        /// ------------------------------------------------------------------------------------
        public int moveStart(string unit, int count)
        {
            var oldOffset = Offset;
            var oldLength = Length;

            // We don't support moving by words or lines.
            if (unit != "character")
                throw new NotSupportedException();

            // We'll try and optimize the move if we can simply adjust within the
            // text node at which we're anchored.
            if (m_rangeDefinition.Start.LeftNode != null &&
                m_rangeDefinition.Start.LeftNode.NodeType == NodeType.Text &&
                count < 0 && count > int.MinValue && m_rangeDefinition.Start.LocalTextOffset >= -count)
            {
                m_rangeDefinition.Start.LocalTextOffset -= -count;
                m_rangeDefinition.UpdateRangeBasedUponRangePointers();
                UncheckedSetOffset(Offset + count);
                // Length is written straight to the definition, so the non-negative check of the
                // Length property is not applied here.
                m_rangeDefinition.Length += -count;
                return count;
            }

            // Forward within the range: Offset 5, Length 4 and count 3 give Offset 8 and Length 1.
            if (count > 0 && count <= Length)
            {
                Offset += count;
                Length -= count;
            }
            else if (count > 0 && count > Length)
            {
                // We're increasing the offset, so we should clear out the cached
                // value of the body length.
                if (count + Offset > FirefoxHtmlEditor.GetBodyLength())
                    count = FirefoxHtmlEditor.GetBodyLength() - Offset;

                Offset += count;
                Length = 0;
            }
            else if (count < 0)
            {
                // A backward move stops at 0; Offset 2 with count −5 becomes count −2, giving
                // Offset 0 and Length + 2.
                if (count + Offset < 0)
                    count = -Offset;

                Offset += count;
                Length += Math.Abs(count);
            }

            m_rangeDefinition.UpdateRange(oldOffset, oldLength, Offset, Length);
            return count;
        }

        /// ------------------------------------------------------------------------------------
        public int moveEnd(string unit, int count)
        {
            var oldOffset = Offset;
            var oldLength = Length;

            // We don't support moving by words or lines.
            if (unit != "character")
                throw new NotSupportedException();

            // We'll try and optimize the move if we can simply adjust within the
            // text node at which we're anchored.
            if (m_rangeDefinition.End.LeftNode != null &&
                m_rangeDefinition.End.LeftNode.NodeType == NodeType.Text && count > 0 &&
                m_rangeDefinition.End.LeftNode.GetNodeLength() > m_rangeDefinition.End.LocalTextOffset + count)
            {
                m_rangeDefinition.End.LocalTextOffset += count;
                m_rangeDefinition.UpdateRangeBasedUponRangePointers();
                m_rangeDefinition.Length += count;
                return count;
            }

            if (count < 0)
            {
                // int.MinValue is tested first because Math.Abs throws OverflowException for it.
                // Moving back past the start collapses at the new end: Offset 5, Length 2 and
                // count −4 give Offset 3 and Length 0.
                if (count == int.MinValue || Math.Abs(count) > Length)
                {
                    // The collapsed end cannot go below 0; with Offset 5, Length 2 and count −10,
                    // count becomes −7 and Offset 0.
                    if (count + Offset + Length < 0)
                        count = -(Offset + Length);

                    Offset += count + Length;
                    Length = 0;
                }
                else
                    Length += count;
            }
            else if (count > 0)
            {
                // Don't allow movement past range of document.
                if (count + Offset + Length > FirefoxHtmlEditor.GetBodyLength())
                {
                    // Math.Max keeps count from going negative when the range already ends at or
                    // past the reported body length.
                    count = Math.Max(0, FirefoxHtmlEditor.GetBodyLength() - (Offset + Length));
                    Length += count;
                }
                else
                    Length += count;
            }

            m_rangeDefinition.UpdateRange(oldOffset, oldLength, Offset, Length);
            return count;
        }

        /// <summary>
        /// Use this to move the insertion point from the start of the text within a certain
        /// HTML element to the end of the previous HTML element.
        /// </summary>
        public bool MoveIpAtTextStartToEndOfPreviousSpan(string classMatch)
        {
            if (m_rangeDefinition.Length > 0 || m_rangeDefinition.Range.StartOffset > 0)
                return false;
            var prevSpan = AnchorNode?.PreviousSibling as GeckoHtmlElement;
            if (prevSpan == null || prevSpan.TagName.ToLowerInvariant() != "span")
                return false;

            // If classMatch was specified but the class of the Span does not contain the right
            // class, then don't allow the move.
            if (!String.IsNullOrEmpty(classMatch))
            {
                var spanClass = prevSpan.ClassName ?? "";
                if (!spanClass.Contains(classMatch))
                    return false;
            }

            var spanAdaptor = HTMLElementAdaptor.CreateElementAdaptor(FirefoxHtmlEditor, prevSpan);
            moveToElementText(spanAdaptor);
            collapse(false);
            return true;
        }

        /// ------------------------------------------------------------------------------------
        public void select()
        {
            m_rangeDefinition.EnsureInsertionPointIsInContentEditableBlock();

            if (m_selection.RangeCount > 0)
                m_selection.RemoveAllRanges();
            m_selection.AddRange(m_rangeDefinition.Range);

            var needingFocus = GetContentEditableBlockNeedingToBeFocus();
            if (needingFocus != null)
                FirefoxHtmlEditor.SelectionUpdaterManager.SetFocus(needingFocus);

            if (m_parentSelectionObject != null)
                m_parentSelectionObject.ClearCachedRange();

            ActualSelection = true;
            SelectionChanged();
        }

        /// ------------------------------------------------------------------------------------
        public void pasteHTML(string html)
        {
            using (new AutoJSContext(FirefoxHtmlEditor.Window, true))
            {
                pasteHTMLInternal(html);
            }
        }

        /// ------------------------------------------------------------------------------------
        private void pasteHTMLInternal(string html)
        {
            var oldOffset = Offset;
            var oldLength = Length;

            if (Length > 0)
                m_rangeDefinition.Range.DeleteContents();

            // The Length property should always be zero after pasting html, because pasted html
            // is not considered selected.
            Length = 0;

            int htmlCharacterOffsetLength;
            // When the end sits before an element's opening tag, the HTML goes immediately before
            // that element. ElementHolder lets the element be found again after the DOM changes,
            // and the range then collapses just before it.
            if (m_rangeDefinition.End.RightNode.NodeType == NodeType.Element &&
                !m_rangeDefinition.End.RightNodeIsAndEndTag)
            {
                var wrapped = new ElementHolder(FirefoxHtmlEditor, (GeckoHtmlElement)m_rangeDefinition.End.RightNode);
                htmlCharacterOffsetLength = FirefoxHtmlEditor.InsertHtmlBefore(html, m_rangeDefinition.End.RightNode);
                FirefoxHtmlEditor.ClearCachedValues();
                var element = wrapped.GetElement();
                // If the element can no longer be found, the error is traced and the position
                // falls back to offset mapping through UpdateRange.
                if (element == null)
                {
                    Trace.TraceError("pasteHTML error FB38376. html = {0} htmlCharacterOffsetLength = {1} Offset = {2}", html, htmlCharacterOffsetLength, Offset);
                    Offset += htmlCharacterOffsetLength;
                    m_rangeDefinition.UpdateRange(oldOffset, oldLength, Offset, Length);
                    return;
                }
                m_rangeDefinition.Range.SetStartBefore(element);
                m_rangeDefinition.Range.Collapse(true);
                m_rangeDefinition.UpdateRangePointersBasedUponRange();
                try
                {
                    // The validating setter is used here; its ArgumentException is rethrown as
                    // ApplicationException carrying the HTML and the body state.
                    Offset += htmlCharacterOffsetLength;
                }
                catch(ArgumentException exception)
                {
                    var msg = String.Format("FB30103: Invalid update of Offset. \nhtml = '{0}'" +
                                            "\noldOffset = {1}, oldLength = {2}, htmlCharacterOffsetLength = {3}, afterPasteBodyLength = {4}, afterPasteBodyOuterHtml = {5}",
                                            html, oldOffset, oldLength, htmlCharacterOffsetLength, FirefoxHtmlEditor.GetBodyLength(), ((GeckoWebBrowser)FirefoxHtmlEditor).Document.Body.OuterHtml);
                    throw new ApplicationException(msg, exception);
                }
            }
            else
            {
                // The end sits before an element's closing tag with no text to its left, so the
                // HTML is appended as that element's last content.
                if (m_rangeDefinition.End.RightNode.NodeType == NodeType.Element && m_rangeDefinition.End.RightNodeIsAndEndTag &&
                    m_rangeDefinition.End.LeftNode.NodeType != NodeType.Text)
                {
                    htmlCharacterOffsetLength = FirefoxHtmlEditor.AppendHtmlAfterLastChildOfElement(html, (GeckoHtmlElement)m_rangeDefinition.End.RightNode);
                }
                else if (m_rangeDefinition.Start.RightNode.NodeType == NodeType.Text &&
                    m_rangeDefinition.Start.LocalTextOffset == 0)
                {
                    // The start is at the beginning of a text node. If the left side is a
                    // non-element, an end tag or a br, the HTML goes after that node. Otherwise
                    // the left side is the parent's opening tag, and the HTML becomes the parent's
                    // first content.
                    if (m_rangeDefinition.Start.LeftNode.NodeType != NodeType.Element ||
                        m_rangeDefinition.Start.LeftNodeIsAnEndTag || m_rangeDefinition.Start.LeftNode.IsBr())
                    {
                        htmlCharacterOffsetLength = FirefoxHtmlEditor.InsertHtmlAfter(html, m_rangeDefinition.Start.LeftNode);
                    }
                    else
                    {
                        htmlCharacterOffsetLength = FirefoxHtmlEditor.InsertHtmlBeforeFirstChildOfElement(html, (GeckoHtmlElement)m_rangeDefinition.Start.LeftNode);
                    }
                }
                else if (m_rangeDefinition.Start.LeftNode.NodeType == NodeType.Element && !m_rangeDefinition.Start.LeftNodeIsAnEndTag &&
                    m_rangeDefinition.Start.RightNode.NodeType == NodeType.Element)
                {
                    // The start lies between an element's opening tag and an element child, so the
                    // HTML becomes the first content of that element.
                    htmlCharacterOffsetLength = FirefoxHtmlEditor.InsertHtmlBeforeFirstChildOfElement(html, (GeckoHtmlElement)m_rangeDefinition.Start.LeftNode);
                }
                else
                {
                    // Any other shape falls back to inserting by character offset.
                    htmlCharacterOffsetLength = FirefoxHtmlEditor.InsertHtml(html, Offset);
                }

                FirefoxHtmlEditor.ClearCachedValues();

                // Offset moves past the pasted characters without bounds checks, and the DOM range
                // is remapped from it.
                UncheckedSetOffset(Offset + htmlCharacterOffsetLength);
                m_rangeDefinition.UpdateRange(oldOffset, oldLength, Offset, Length);
            }
        }

        /// ------------------------------------------------------------------------------------
        public void moveToElementText(IHTMLElement element)
        {
            var nsElement = ((HTMLElementAdaptor)element).m_wrappedElement;
            Offset = nsElement.GetStartOffset();
            Length = nsElement.GetEndOffset() - Offset;

            if (((HTMLElementAdaptor)element).m_wrappedElement.IsSingleElement())
            {
                m_rangeDefinition.Range.SetStartBefore(nsElement);
                m_rangeDefinition.Range.SetEndAfter(nsElement);
            }
            else if (nsElement.FirstChild == null)
            {
                m_rangeDefinition.Range.SetStart(nsElement, 0);
                m_rangeDefinition.Range.SetEnd(nsElement, 0);
            }
            else
            {
                m_rangeDefinition.Range.SetStartBefore(nsElement.FirstChild);
                m_rangeDefinition.Range.SetEndAfter(nsElement.LastChild);
            }

            m_rangeDefinition.UpdateRangePointersBasedUponRange();
        }

        /// ------------------------------------------------------------------------------------
        public void setEndPoint(string how, IHTMLTxtRange sourceRange)
        {
            // Endpoint transfer between ranges is not available; moveStart and moveEnd are the
            // offset-based ways this class changes one end.
            throw new NotSupportedException();
        }

        /// ------------------------------------------------------------------------------------
        public int compareEndPoints(string how, IHTMLTxtRange sourceRange)
        {
            throw new NotSupportedException();
        }

        /// ------------------------------------------------------------------------------------
        public void temp18()
        {
            throw new NotSupportedException();
        }

        /// ------------------------------------------------------------------------------------
        public void temp19()
        {
            throw new NotSupportedException();
        }

        /// ------------------------------------------------------------------------------------
        public string getBookmark()
        {
            // Bookmarks are not available; callers must save Offset and Length through other
            // means, such as SetOffsetAndLength.
            throw new NotSupportedException();
        }

        /// ------------------------------------------------------------------------------------
        public bool moveToBookMark(string bookmark)
        {
            throw new NotSupportedException();
        }

        /// ------------------------------------------------------------------------------------
        public void temp22()
        {
            throw new NotSupportedException();
        }

        /// ------------------------------------------------------------------------------------
        public void temp23()
        {
            throw new NotSupportedException();
        }

        /// ------------------------------------------------------------------------------------
        public void temp24()
        {
            throw new NotSupportedException();
        }

        /// ------------------------------------------------------------------------------------
        public void temp25()
        {
            throw new NotSupportedException();
        }

        /// ------------------------------------------------------------------------------------
        public void temp26()
        {
            throw new NotSupportedException();
        }

        /// ------------------------------------------------------------------------------------
        public void temp27()
        {
            throw new NotSupportedException();
        }

        /// ------------------------------------------------------------------------------------
        public bool execCommand(string cmdID, bool showUI, object value)
        {
            throw new NotSupportedException();
        }

        /// ------------------------------------------------------------------------------------
        public void temp29()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The metrics read the bounding rectangle of the live GeckoRange, not of the window
        /// selection.
        /// </summary>
        int IHTMLTextRangeMetrics.boundingHeight
        {
            get { return m_rangeDefinition.Range.BoundingClientRect.Height; }
        }

        int IHTMLTextRangeMetrics.boundingLeft
        {
            get { return m_rangeDefinition.Range.BoundingClientRect.Left; }
        }

        int IHTMLTextRangeMetrics.boundingTop
        {
            get { return m_rangeDefinition.Range.BoundingClientRect.Top; }
        }

        int IHTMLTextRangeMetrics.boundingWidth
        {
            get { return m_rangeDefinition.Range.BoundingClientRect.Width; }
        }

        /// <summary>
        /// Gets the horizontal distance that the caret is off from the left edege
        /// of the body element.
        /// </summary>
        int IHTMLTextRangeMetrics.offsetLeft
        {
            get
            {
                var range = m_rangeDefinition.Range;
                var rangeToBeginning = range.CloneRange();
                rangeToBeginning.SetStart(((GeckoWebBrowser)FirefoxHtmlEditor).Document.Body, 0);
                rangeToBeginning.SetEnd(m_rangeDefinition.Range.StartContainer, m_rangeDefinition.Range.StartOffset);
                var firstRect = rangeToBeginning.ClientRects.LastOrDefault();

                return firstRect.Left + firstRect.Width -
                    (int)FirefoxHtmlEditor.Window.ScrollX;
            }
        }

        /// <summary>
        /// Selects a nearby visible node into range so it has a measurable rectangle. When the
        /// start sits at an end tag, the last child of that element is tried; otherwise the node
        /// before Start.RightNode in document order, or RightNode itself. The walk then steps
        /// backwards past comments and elements with zero client height. If the walk runs out, the
        /// first candidate is used, and nothing happens when there is no candidate.
        /// </summary>
        private static void FallbackUpdateRange(RangeDefinition rangeDefinition, GeckoRange range)
        {
            GeckoNode node = null;

            if (rangeDefinition.Start.RightNodeIsAndEndTag)
                node = rangeDefinition.Start.RightNode.LastChild;
            else
            {
                node = rangeDefinition.Start.RightNode;
                var previous = node?.GetDocumentOrderPreviousNode();
                node = previous ?? node;
            }

            if (node == null)
                return;

            var pathing = node;
            while (pathing != null && (pathing.NodeType == NodeType.Comment ||
                (pathing is GeckoElement && ((GeckoElement)pathing).ClientHeight == 0)))
            {
                pathing = pathing.GetDocumentOrderPreviousNode();
            }

            range.SelectNode(pathing ?? node);
        }

        /// <summary>
        /// Gets the vertical distance that the caret is off from the top edege.
        /// </summary>
        int IHTMLTextRangeMetrics.offsetTop
        {
            get
            {
                // The range's own rectangle is used whenever it has client rects, or when the
                // start container has no owner document to create a fallback range from.
                if ((m_rangeDefinition.Range.ClientRects.Any()) ||
                    (m_rangeDefinition.Range.StartContainer.OwnerDocument == null))
                {
                    return m_rangeDefinition.Range.BoundingClientRect.Top;
                }

                // Okay, from what I gathered, there appears to be a bug in Gecko
                // where the caret's client rect isn't calculated until it's moved.
                // This can be problematic for an empty document, where what is
                // considered the first and last position in the document are the
                // same. So here we move the caret to segment off the last caret
                // position in the document, which then returns valid rectangle data.
                var newRange =
                    ((GeckoDomDocument)m_rangeDefinition.Range.StartContainer.OwnerDocument).CreateRange();
                FallbackUpdateRange(m_rangeDefinition, newRange);

                return newRange.BoundingClientRect.Top;
            }
        }

        /// <summary>
        /// Creates the copy through the private constructor, so it has its own definition and
        /// starts out not being the document selection.
        /// </summary>
        public object Clone()
        {
            return new HtmlRangeObjectAdaptor(this);
        }

        /// <summary>
        /// Describes the window's selection anchor rather than this range, adding the anchor's
        /// outer HTML only when it is an HTML element.
        /// </summary>
        public override string ToString()
        {
            var result = string.Empty;
            if (m_selection.AnchorNode is GeckoHtmlElement)
            {
                result = ((GeckoHtmlElement)m_selection.AnchorNode).OuterHtml;
            }

            return $"Adaptor.HtmlRangeObjectAdaptor GeckoSelection.AnchorNode = {m_selection.AnchorNode} GeckoSelection.AnchorOffset = {m_selection.AnchorOffset} OuterHtml = {result}";
        }
    }
}
