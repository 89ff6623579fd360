using System;
using System.Diagnostics;
using System.Security;
using System.Text;
using Gecko;
using Gecko.DOM;

namespace Adaptor.GeckoExtensions
{
    /// <summary>
    /// Extensions for GeckoWebBrowser as well as related classes in the Gecko interop assemblies
    /// that were made to make the Gecko API usable and at a higher level of abstraction.
    /// Properties and Methods in this class are presumed to be executing on the main/UI thread.
    /// </summary>
    public static class GeckoWebBrowserExtensions
    {
        /// <summary>
        /// Gives the document a caret when it has none: an empty selection is made at the very
        /// start of the body, so later offset reads have a range to work from.
        /// </summary>
        public static void EnsureASelectionExists(this GeckoWebBrowser browser)
        {
            // A non-null focus node means a selection already exists, and it is left as it is.
            if (browser.Window.Selection.FocusNode != null)
                return;

            GeckoSelection selection = browser.Window.Selection;
            selection.SelectAllChildren(browser.Document.Body);
            selection.CollapseToStart();
        }

        /// <summary>
        /// Returns the offset within the document of the anchor point of the specified GeckoWebBrowser's current selection.
        /// </summary>
        public static int GetAnchorOffset(this GeckoWebBrowser browser)
        {
            return GetAnchorOffset(browser, null);
        }

        /// <summary>
        /// When a range is passed in it is changed in place: it is collapsed to its start and then
        /// stretched back to the start of the body. Callers that still need the range should pass a
        /// clone.
        /// </summary>
        public static int GetAnchorOffset(this GeckoWebBrowser browser, GeckoRange range)
        {
            if (browser == null)
                throw new ArgumentException("browser");

            if (browser.Window == null)
                return 0;

            // The selection's range is cloned so that collapsing and re-anchoring it below does
            // not move the user's selection.
            if (range == null)
            {
                if (browser.Window == null || browser.Window.Selection == null)
                    return 0;

                range = browser.Window.Selection.GetSafeRange()?.CloneRange();
                if (range == null)
                    return 0;
            }

            // The range is collapsed to its start and then widened back to body offset 0, so its
            // length is the number of characters before the selection. For example, a selection
            // starting after "Hello " gives 6.
            range.Collapse(true);
            range.SetStart(browser.Document.Body, 0);

            return range.JSGetRangeLength(browser);
        }

        /// <summary>
        /// Returns the offset within the document of the end point of the specified GeckoWebBrowser's current selection.
        /// </summary>
        public static int GetEndPointOffset(this GeckoWebBrowser browser)
        {
            return GetEndPointOffset(browser, null);
        }

        /// <summary>
        /// This mirrors GetAnchorOffset but collapses to the end point, so the result counts every
        /// character up to the end of the selection.
        /// </summary>
        public static int GetEndPointOffset(this GeckoWebBrowser browser, GeckoRange range)
        {
            if (browser == null)
                throw new ArgumentException("browser");

            if (browser.Window == null)
                return 0;

            using (new AutoJSContext(browser.Window, true))
            {
                if (range == null)
                {
                    if (browser.Window == null || browser.Window.Selection == null)
                        return 0;

                    range = browser.Window.Selection.GetSafeRange()?.CloneRange();
                    if (range == null)
                        return 0;
                }

                range.Collapse(false);
                range.SetStart(browser.Document.Body, 0);

                return range.JSGetRangeLength(browser);
            }
        }

        /// <summary>
        /// Calculates the anchorOffset & endPointOffsets same as GetAnchorOffset() & GetEndPointOffset(), but
        /// this is done much more efficiently than making two individual calls to those methods.
        /// </summary>
        public static void GetAnchorAndEndPointOffsets(this GeckoWebBrowser browser, out int anchorOffset, out int anchorEndPoint)
        {
            anchorOffset = 0;
            anchorEndPoint = 0;

            if (browser.Window == null || browser.Window.Selection == null)
                return;

            if (browser.Document.Body == null)
                return;

            using (new AutoJSContext(browser.Window, true))
            {
                GeckoSelection selection = browser.Window.Selection;

                GeckoRange range = browser.Window.Selection.GetSafeRange()?.CloneRange();
                if (range == null)
                    return;

                // A collapsed selection is taken as length 0 without measuring, which saves one
                // JavaScript round trip.
                var selectionLength = selection.IsCollapsed ? 0 : range.JSGetRangeLength(browser);

                range.Collapse(true);
                range.SetStart(browser.Document.Body, 0);

                anchorOffset = range.JSGetRangeLength(browser);
                // The end point is worked out from the anchor plus the selection length rather
                // than measured again. For example, anchor 4 with length 3 gives 7.
                anchorEndPoint = anchorOffset + selectionLength;
            }
        }

        /// <summary>
        /// Calculates the offsets of the beginning and end of the selection, as well as its length.
        /// this is done much more efficiently than making multiple consecutive calls to those methods.
        /// </summary>
        public static void GetSelectionOffsets(this GeckoWebBrowser browser, out int startOffset, out int endOffset, out int selectionLength)
        {
            GetAnchorAndEndPointOffsets(browser, out startOffset, out endOffset);
            selectionLength = endOffset - startOffset;
        }

        /// <summary>
        /// Returns a string that contains a sub-section of the text represented by the GeckoWebBrowser specified.
        /// </summary>
        /// <param name="browser">browser to retrieve characters from</param>
        /// <param name="offset">the offset the sub-section will start</param>
        /// <param name="length">specifies the length of the sub-section, in the generic sense</param>
        /// <param name="startInfo">If passing startInfo & endInfo from an earlier call, much more efficient</param>
        /// <param name="endInfo">see above</param>
        /// <returns>Substring of body text, or Empty if the browser has no Document.</returns>
        public static string GetCharacters(this GeckoWebBrowser browser, int offset, int length, GeckoNodeInfo startInfo = null, GeckoNodeInfo endInfo = null)
        {
            if (browser.Document == null)
                return string.Empty;

            if (offset < 0)
                throw new ArgumentException("offset");

            if (length < 0)
                throw new ArgumentException("length");

            if (length == 0)
                return string.Empty;

            using (new AutoJSContext(browser.Window, true))
            {
                GeckoRange range;
                if (startInfo == null || endInfo == null || startInfo.Node == null || endInfo.Node == null)
                {
                    range = CreateRange(browser, offset, length);
                }
                else
                {
                    // If the cached node infos no longer line up with the offsets, that overload
                    // returns null, and the range is rebuilt by searching from the start of the
                    // document.
                    range = CreateRange(browser, offset, length, startInfo, endInfo) ?? CreateRange(browser, offset, length);
                }
                if (range == null)
                    return string.Empty;
                string result = range.CloneContents().TextContent;
                // The cloned contents can run past the requested end when a boundary falls after a
                // whole node, so the text is cut to the requested length.
                return result.Length <= length ? result : result.Substring(0, length);
            }
        }

        /// <summary>
        /// Collects text by walking nodes in document order from startNode. Each br counts as one
        /// '\r' character, and other elements add nothing.
        /// </summary>
        public static string GetCharacters(this GeckoWebBrowser browser, GeckoNode startNode, int localOffset, int length)
        {
            if (browser.Document == null || startNode == null)
                return string.Empty;

            if (length == 0)
                return string.Empty;

            if (length < 0)
                throw new ArgumentException("length");

            if (localOffset < 0)
                throw new ArgumentException("localOffset");

            // A non-zero local offset only makes sense inside a text node, so it is refused for
            // any other node type.
            if (startNode.NodeType != NodeType.Text && localOffset != 0)
            {
                throw new NotImplementedException();
            }

            var result = new StringBuilder();

            using (new AutoJSContext(browser.Window, true))
            {
                // The walk stops once enough characters have been gathered to cover localOffset +
                // length, or when the document ends.
                for (GeckoNode node = startNode; node != null && result.Length < localOffset + length; node = node.GetDocumentOrderNextNode())
                {
                    switch (node.NodeType)
                    {
                        case NodeType.Element:
                            if (node.IsBr())
                            {
                                result.Append('\r');
                            }
                            break;

                        case NodeType.Text:
                            result.Append(node.TextContent);
                            break;
                    }
                }
            }

            String content = result.ToString();

            // This throws when the text from startNode to the end of the document is shorter than
            // localOffset.
            if (localOffset > content.Length)
                throw new ArgumentException("localOffset");

            // The result is shortened when the document ends before the requested length is
            // reached.
            return content.Substring(localOffset, Math.Min(length, content.Length - localOffset));
        }

        /// <summary>
        /// Creates a new GeckoRange with boundaries just wide enough to encapsulate/contain the given range.
        /// </summary>
        public static GeckoRange CreateRange(this GeckoWebBrowser browser, int offset, int length)
        {
            GeckoNodeInfo startNodeInfo = FindNodeThatContainsOffset(browser, offset);

            if (startNodeInfo == null) // could occur at start-up if the body hasn't loaded yet
                return null;

            return browser.CreateRange(offset, length, startNodeInfo);
        }

        /// <summary>
        /// Creates a new GeckoRange with boundaries just wide enough to encapsulate/contain the given range.
        /// If given the startNodeInfo, this is more efficient.
        /// </summary>
        public static GeckoRange CreateRange(this GeckoWebBrowser browser, int offset, int length, GeckoNodeInfo start)
        {
            // The search for the end node starts at the start node, so it does not walk the
            // document again from the body.
            GeckoNodeInfo endNodeInfo = FindNodeThatContainsOffset(browser, offset + length, start);

            if (endNodeInfo == null) // could occur at start-up if the body hasn't loaded yet
                return null;

            return CreateRange(browser, offset, length, start, endNodeInfo);
        }

        /// <summary>
        /// Creates a new GeckoRange with boundaries just wide enough to encapsulate/contain the given range.
        /// If given the startNodeInfo, this is more efficient.
        /// </summary>
        public static GeckoRange CreateRange(this GeckoWebBrowser browser, int offset, int length, GeckoNodeInfo startInfo, GeckoNodeInfo endInfo)
        {
            using (new AutoJSContext(browser.Window, true))
            {
                int startNodeStart = startInfo.StartOffset;
                int endNodeStart = endInfo.StartOffset;

                GeckoRange range = browser.Document.CreateRange();

                // These are the offsets relative to the nodes that contain the two boundaries. If
                // either is negative, a node info lies after its boundary and the range cannot be
                // built.
                int localStartOffset = offset - startNodeStart;
                int localEndOffset = offset + length - endNodeStart;

                if (localStartOffset < 0 || localEndOffset < 0)
                    return null;

                // A local offset of 0 puts the boundary before the node itself, which also handles
                // element nodes such as br.
                if (localStartOffset == 0)
                {
                    range.SetStartBefore(startInfo.Node);
                }
                else if (startInfo.Node.TextContent.Length < localStartOffset)
                {
                    range.SetStartAfter(startInfo.Node);
                }
                else
                {
                    // A character offset can only be set on a text node, so the walk moves forward
                    // to the first text node in document order. It assumes one exists.
                    GeckoNode incrementalNode = startInfo.Node;
                    while (incrementalNode.NodeType != NodeType.Text)
                        incrementalNode = incrementalNode.GetDocumentOrderNextNode();
                    range.SetStart(incrementalNode, (uint) localStartOffset);
                }

                if (localEndOffset == 0)
                {
                    range.SetEndBefore(endInfo.Node);
                }
                else if (endInfo.Node.TextContent.Length < localEndOffset)
                {
                    range.SetEndAfter(endInfo.Node);
                }
                else
                {
                    GeckoNode incrementalNode = endInfo.Node;
                    while (incrementalNode.NodeType != NodeType.Text)
                        incrementalNode = incrementalNode.GetDocumentOrderNextNode();
                    range.SetEnd(incrementalNode, (uint) localEndOffset);
                }

                return range;
            }
        }

        /// <summary>
        /// This method is NOT for inserting text in to the document. It is for replacing the text at location offsetStart to offsetEnd with new text.
        /// </summary>
        public static void SetCharacters(this GeckoWebBrowser browser, string text, int offset, int length)
        {
            if (offset < 0)
                throw new ArgumentException("offset");

            if (length < 0)
                throw new ArgumentException("length");

            // The old text is deleted before the new text is inserted at the same offset, so the
            // insertion lands where the removed span began.
            if (length > 0)
                DeleteText(browser, offset, offset + length);

            if (!String.IsNullOrEmpty(text))
                InsertText(browser, text, offset);
        }

        /// <summary>
        /// Collapses the selection to the specified offset. If a non-collapsed selection is present, it it deselected first.
        /// </summary>
        public static void SetInsertionPoint(this GeckoWebBrowser browser, int offset)
        {
            if (offset < 0)
                throw new ArgumentException("offset");

            using (new AutoJSContext(browser.Window, true))
            {
                browser.EnsureASelectionExists();

                // When the anchor is already at the target offset, collapsing to the start is
                // enough. A COM failure during that collapse is swallowed.
                if (browser.GetAnchorOffset() == offset)
                {
                    try
                    {
                        browser.Window.Selection.CollapseToStart();
                    }
                    catch (System.Runtime.InteropServices.COMException)
                    {
                    }
                    return;
                }

                GeckoNodeInfo nodeInfo = FindNodeThatContainsOffset(browser, offset);

                if (nodeInfo == null) // can occur when the XHTML body content hasn't been properly initialized.
                    return;

                GeckoRange range = browser.Window.Selection.GetSafeRange();
                if (range == null)
                    return;

                // The selection's own range is changed here, not a clone, so the caret moves. The
                // local offset is the document offset minus the start of the node that holds it.
                range.SetStart(nodeInfo.Node, (uint)(offset - nodeInfo.StartOffset));
                range.Collapse(true);
            }
        }

        /// <summary>
        /// Locates the element that contains the given document offset.
        /// </summary>
        /// <returns>null if not found (can only occur if the XHTML data has problems)</returns>
        public static GeckoHtmlElementInfo FindElementThatContainsOffset(this GeckoWebBrowser browser, int offset)
        {
            return FindElementThatContainsOffset(browser, offset, new GeckoHtmlElementInfo(browser.Document.Body, 0));
        }

        /// <summary>
        /// Locates the element that contains the given document offset.
        /// </summary>
        /// <returns>null if not found (can only occur if the XHTML data has problems)</returns>
        public static GeckoHtmlElementInfo FindElementThatContainsOffset(this GeckoWebBrowser browser, int offset, GeckoHtmlElementInfo startInfo)
        {
            GeckoNodeInfo node = FindNodeThatContainsOffset(browser, offset, startInfo);
            if (node == null)
                return null;

            // The body has no HTML element above it, so it is returned directly at offset 0.
            if (node.Node is GeckoBodyElement)
                return new GeckoHtmlElementInfo(browser.Document.Body, 0);

            GeckoNode parentNode = node.Node.ParentNode;
            // This climbs to the nearest HTML element ancestor and assumes one exists above every
            // non-body node. Its offset is then measured from the start of the body.
            while (!(parentNode is GeckoHtmlElement))
                parentNode = parentNode.ParentNode;

            return new GeckoHtmlElementInfo((GeckoHtmlElement)parentNode, GeckoWebBrowserExtensions.Measure(browser, browser.Document.Body, 0, parentNode, 0));
        }

        /// <summary>
        /// Locates the leaf node that contains the given document offset.
        /// </summary>
        public static GeckoNodeInfo FindNodeThatContainsOffset(this GeckoWebBrowser browser, int offset)
        {
            // The search begins at the first node after the body in document order, at offset 0.
            // It returns null until the body has content.
            var firstNode = browser.Document?.Body?.GetDocumentOrderNextNode();
            if (firstNode is null)
                return null;

            return browser.FindNodeThatContainsOffset(offset, new GeckoNodeInfo(firstNode, 0));
        }

        /// <summary>
        /// Locates the leaf node that contains the given document offset, starting the search at the given node.
        /// </summary>
        /// <param name="browser"></param>
        /// <param name="offset"></param>
        /// <param name="startFrom"></param>
        /// <returns>null if the editor is not ready or no node was found</returns>
        public static GeckoNodeInfo FindNodeThatContainsOffset(this GeckoWebBrowser browser, int offset, GeckoNodeInfo startFrom)
        {
            if (startFrom == null)
                throw new ArgumentNullException("startFrom");

            // A start offset of -1 marks an unmeasured start, so it is measured from the body
            // before the search runs.
            if (startFrom.StartOffset == -1)
                startFrom.Set(startFrom.Node, Measure(browser, browser.Document.Body, 0, startFrom.Node, 0));

            // The cast means this only works with a FirefoxHtmlEditor. Any other browser type
            // throws here.
            FirefoxHtmlEditor autoJSBrowser = (FirefoxHtmlEditor)browser;
            if (!autoJSBrowser.IsReady) // when editor changes, viewer might not be fully loaded yet
                return null;

            // The search runs in page script, with the start node bound as 'this'. The returned
            // node and startOffset become the new info.
            var result = autoJSBrowser.ExecuteJavascriptThatReturnsJSObject(
                    $"findNodeThatContainsOffset({offset}, {{node: this, startOffset : {startFrom.StartOffset}}}, true)",
                    startFrom.Node.DomObject,
                    new Tuple<string, Type>[] {
                        new Tuple<string, Type>("node", typeof(GeckoNode)),
                        new Tuple<string, Type>("startOffset", typeof(int))
                    });

            return result == null ? null : new GeckoNodeInfo((GeckoNode)result["node"], (int)result["startOffset"]);
        }


        /// <summary>
        /// Measures the text between a start point and an end point in the document.
        /// </summary>
        /// <returns>the number of characters between the two points.</returns>
        public static int Measure(this GeckoWebBrowser browser, GeckoNode start, int startNodeOffset, GeckoNode end, int endNodeOffset)
        {
            using (new AutoJSContext(browser.Window, true))
            {
                GeckoRange range = browser.Document.CreateRange();
                // The uint casts mean a negative offset wraps around to a very large value instead
                // of being rejected here.
                range.SetStart(start, (uint)startNodeOffset);
                range.SetEnd(end, (uint)endNodeOffset);
                return range.JSGetRangeLength(browser);
            }
        }

        /// <summary>
        /// Moves the entire selection the given number of characters, collapsing the selection if need be.
        /// </summary>
        public static void MoveSelectionAnchorPoint(this GeckoWebBrowser browser, int delta)
        {
            if (delta == 0)
                return;

            int offsetAnchor = browser.GetAnchorOffset();
            int offsetEndPoint = browser.GetEndPointOffset();

            browser.SetInsertionPoint(offsetAnchor + delta);

            // The end point is moved only when the shifted selection still has its end at or after
            // the new anchor. Otherwise the caret stays collapsed at the new anchor.
            if (offsetEndPoint - delta >= offsetAnchor)
                browser.MoveSelectionEndPoint((offsetEndPoint - offsetAnchor) - delta);
        }

        public static void MoveSelectionEndPoint(this GeckoWebBrowser browser, int delta)
        {
            if (delta == 0)
                return;

            int cursorPos = browser.GetEndPointOffset();

            GeckoNodeInfo nodeInfo = FindNodeThatContainsOffset(browser, cursorPos);

            if (nodeInfo == null)
                return;

            // When moving forward, the search starts from the current node. When moving backward,
            // it has to start again from the start of the document, because the search only moves
            // forward.
            GeckoNode toNode = delta > 0 ? FindNodeThatContainsOffset(browser, cursorPos + delta, nodeInfo)?.Node
                : FindNodeThatContainsOffset(browser, cursorPos + delta)?.Node;

            if (toNode == null)
                return;

            using (new AutoJSContext(browser.Window, true))
            {
                GeckoRange range = browser.Window.Selection.GetSafeRange();
                if (range == null)
                    return;

                if (nodeInfo.Node.DomObject == toNode.DomObject)
                {
                    // We're only adjusting in the current node
                    range.SetEnd(nodeInfo.Node, (uint)Math.Max(0, Math.Min(range.EndOffset + delta, nodeInfo.Node.GetNodeLength())));
                    return;
                }

                // We're moving outside the current node
                // Set the selection to the start of the target node and then continue extending in the direction of the offset
                range.SetEnd(toNode, 0);
                int endPoint = browser.GetEndPointOffset();
                int targetOffset = cursorPos + delta - endPoint;

                range.SetEnd(toNode, (uint)Math.Max(0, Math.Min(targetOffset, toNode.GetNodeLength())));
            }
        }

        public static string GetSelectionText(this GeckoWebBrowser browser)
        {
            GetSelectionOffsets(browser, out int offsetStart, out _, out int selectionLength);
            return GetCharacters(browser, offsetStart, selectionLength);
        }

        public static void DeleteSelectionText(this GeckoWebBrowser browser)
        {
            GetSelectionOffsets(browser, out int offsetStart, out int offsetEnd, out int selectionLength);
            if (selectionLength > 0)
                DeleteText(browser, offsetStart, offsetEnd);
        }

        public static void InsertText(this GeckoWebBrowser browser, String text, int offset)
        {
            // The selection offsets are saved before the edit so the selection can be put back
            // once the DOM has changed.
            int anchor = browser.GetAnchorOffset();
            int end = browser.GetEndPointOffset();

            using (new AutoJSContext(browser.Window, true))
            {
                GeckoNodeInfo info = FindNodeThatContainsOffset(browser, offset);
                if (info == null)
                    return;

                int localOffset = offset - info.StartOffset;
                if (info.Node.NodeType == NodeType.Text)
                {
                    InsertText(text, info.Node, localOffset);
                }
                else if (localOffset == 0 && info.Node.NodeType == NodeType.Element)
                {
                    GeckoHtmlElementInfo elInfo = browser.FindElementThatContainsOffset(offset);

                    if (elInfo == null)
                    {
                        Trace.TraceWarning("InsertText: could not insert {0} at offset {1}", text, offset);
                        return;
                    }

                    GeckoNode node = browser.Document.CreateTextNode(text);
                    elInfo.Element.InsertBefore(node, info.Node);
                }
                else
                {
                    throw new NotImplementedException("Only currently implemented for Text nodes, or offsets not at the start of Elements.");
                }

                browser.AdjustSelectionAfterTextInsertion(offset, text.Length, anchor, end);
            }
        }

        /// <summary>
        /// Puts the selection back after the document length changes at a given offset. A negative
        /// inserted length stands for removed text.
        /// </summary>
        public static void AdjustSelectionAfterTextInsertion(this GeckoWebBrowser browser, int offsetTextInsertedAt, int insertedTextLength, int originalOffset, int originalEndPointOffset)
        {
            int selectionLength = originalEndPointOffset - originalOffset;

            // An edit after the selection leaves its offsets unchanged, so the selection is only
            // put back in place.
            if (offsetTextInsertedAt > originalEndPointOffset)
            {
                browser.SetInsertionPoint(originalOffset);
                if (selectionLength != 0)
                {
                    browser.MoveSelectionEndPoint(selectionLength);
                }
            }
            else if (offsetTextInsertedAt > originalOffset && selectionLength != 0)
            {
                browser.SetInsertionPoint(originalOffset);
                browser.MoveSelectionEndPoint(selectionLength + insertedTextLength);
            }
            else if (offsetTextInsertedAt == originalOffset)
            {
                // A negative length at the anchor collapses the caret to the old end minus the
                // removed length.
                if (insertedTextLength < 0)
                {
                    browser.SetInsertionPoint(originalEndPointOffset + insertedTextLength);
                    return;
                }
                browser.SetInsertionPoint(originalOffset + insertedTextLength);
            }
            else if (offsetTextInsertedAt < originalOffset)
            {
                browser.SetInsertionPoint(originalOffset + insertedTextLength);
                if (selectionLength != 0)
                    browser.MoveSelectionEndPoint(selectionLength);
            }
        }

        /// <summary>
        /// Deletes the text of the document between startOffset and endOffset.
        /// Throws if endOffset is less than or equal to startOffset.
        /// </summary>
        public static void DeleteText(this GeckoWebBrowser browser, int startOffset, int endOffset)
        {
            if (startOffset < 0)
                throw new ArgumentException("startOffset");

            if (endOffset < 0)
                throw new ArgumentException("endOffset");

            // A range that is empty or reversed is refused, so callers must skip zero-length
            // deletes themselves, as SetCharacters does.
            if (startOffset >= endOffset)
                throw new ArgumentException("startOffset");

            using (new AutoJSContext(browser.Window, true))
            {
                GeckoRange range = CreateRange(browser, startOffset, endOffset - startOffset);
                if (range == null) // can occur at start-up if the body hasn't loaded yet
                    return;

                range.DeleteContents();
            }
        }

        /// <summary>
        /// Inserts the specified html at the given offset and adjusts the selection to account for the inserted content.
        /// </summary>
        public static int InsertHtmlAdjustingSelection(this GeckoWebBrowser browser, string html, int offset)
        {
            int offsetAnchor;
            int offsetEndPoint;
            GetAnchorAndEndPointOffsets(browser, out offsetAnchor, out offsetEndPoint);
            int selectionLength = offsetEndPoint - offsetAnchor;
            // The selection is read before inserting, because the insertion changes the offsets
            // that would be measured afterwards.
            int insertionLength = InsertHtml(browser, html, offset);
            if (offset > offsetEndPoint) // insert is beyond the end of the selection
            {
                browser.SetInsertionPoint(offsetAnchor);
                browser.MoveSelectionEndPoint(selectionLength);
            }
            else if (offset == offsetAnchor && selectionLength == 0)
            {
                browser.SetInsertionPoint(offsetAnchor + insertionLength);
            }
            else if (offset < offsetAnchor) // insert is before the beginning of the selection
            {
                browser.SetInsertionPoint(offsetAnchor + insertionLength);
                browser.MoveSelectionEndPoint(selectionLength);
            }
            else if (offset >= offsetAnchor) // insert is before the end of the selection but not before its beginning
            {
                browser.SetInsertionPoint(offsetAnchor);
                browser.MoveSelectionEndPoint(selectionLength + insertionLength);
            }
            else
            {
                throw new NotImplementedException(string.Format("InsertHtmlAdjustingSelection html = {0} offset = {1} originalAnchorOffset = {2} originalEndOffset = {3}", html, offset, offsetAnchor, offsetEndPoint));
            }
            return insertionLength;
        }

        /// <summary>
        /// Inserts the specified html into the element that contains the offset specified. It splits the nodes of the existing
        /// element at the offset. This could become a problem if in the future we allow things like lists and tables
        /// to be handled by the HtmlEditor, however for now, the code is much more simple this way, as opposed to finding
        /// the topmost body element that contains the offset.
        /// </summary>
        /// <param name="browser"></param>
        /// <param name="html"></param>
        /// <param name="offset"></param>
        /// <returns></returns>
        public static int InsertHtml(this GeckoWebBrowser browser, string html, int offset)
        {
            // The return value is the number of characters the insertion added to the document. It
            // is 0 when no node is found.
            int adjustInsert = 0;
            using (new AutoJSContext(browser.Window, true))
            {
                GeckoNodeInfo nodeInfo;
                GeckoHtmlElementInfo elementInfo = FindElementThatContainsOffset(browser, offset);
                if (elementInfo == null)
                    return 0;
                nodeInfo = FindNodeThatContainsOffset(browser, offset, elementInfo);
                if (nodeInfo == null)
                    return adjustInsert;

                int nodeStart = nodeInfo.StartOffset;
                var original = nodeInfo.Node.TextContent;

                // The temp element to store our new html in
                GeckoHtmlElement tempelement = browser.CreateTemporaryGeckoHtmlElement();

                // At offset 0 of a br, the HTML goes in front of the br. At offset 1 it goes after
                // the br, so the line break is kept.
                if (nodeInfo.Node.IsBr() && offset - nodeStart == 0)
                {
                    tempelement.InnerHtml = html;
                    adjustInsert = tempelement.GetElementLength();
                    elementInfo.Element.InsertBefore(tempelement, nodeInfo.Node);
                }
                else if (nodeInfo.Node.IsBr() && offset - nodeStart == 1)
                {
                    tempelement.InnerHtml = html;
                    adjustInsert = tempelement.GetElementLength();
                    if (nodeInfo.Node.NextSibling == null)
                        elementInfo.Element.AppendChild(tempelement);
                    else
                        elementInfo.Element.InsertBefore(tempelement, nodeInfo.Node.NextSibling);
                }
                else
                {
                    // we need to split this node and insert between them.
                    tempelement.InnerHtml = SecurityElement.Escape(original.Substring(0, offset - nodeStart)) +
                                            html + SecurityElement.Escape(original.Substring(offset - nodeStart));

                    // Only the growth counts, because the original text was already part of the
                    // document. For example, "ab" becoming "aXb" adds 1.
                    adjustInsert = tempelement.GetElementLength() - original.Length;

                    GeckoNode realBeforeNode = nodeInfo.Node;
                    var parent = realBeforeNode.ParentElement;
                    parent.ReplaceChild(tempelement, nodeInfo.Node);
                }

                // The wrapper is removed by rewriting the parent's markup. This rebuilds all of
                // its children, so node references held from before become stale.
                RemoveTemporaryGeckoHtmlElementTags(elementInfo.Element);

                return adjustInsert;
            }
        }

        public static int InsertHtmlBefore(this GeckoWebBrowser browser, string html, GeckoNode before)
        {
            using (new AutoJSContext(browser.Window, true))
            {

                GeckoHtmlElement parent = (GeckoHtmlElement)before.ParentElement;
                if (parent == null)
                    return 0;

                // The temp element to store our new html in
                GeckoHtmlElement tempelement = browser.CreateTemporaryGeckoHtmlElement();

                tempelement.InnerHtml = html;
                int adjustInsert = tempelement.GetElementLength();
                parent.InsertBefore(tempelement, before);

                // This will strip the temp tag and leave the rest of the content
                RemoveTemporaryGeckoHtmlElementTags(parent);

                return adjustInsert;
            }
        }

        public static int InsertHtmlAfter(this GeckoWebBrowser browser, string html, GeckoNode after)
        {
            using (new AutoJSContext(browser.Window, true))
            {
                GeckoHtmlElement parent = (GeckoHtmlElement)after.ParentElement;
                if (parent == null)
                    return 0;

                // The temp element to store our new html in
                GeckoHtmlElement tempelement = browser.CreateTemporaryGeckoHtmlElement();

                GeckoNode nextSibling = after.NextSibling;
                tempelement.InnerHtml = html;
                int adjustInsert = tempelement.GetElementLength();
                if (nextSibling != null)
                    parent.InsertBefore(tempelement, nextSibling);
                else
                    parent.AppendChild(tempelement);

                // This will strip the temp tag and leave the rest of the content
                RemoveTemporaryGeckoHtmlElementTags(parent);

                return adjustInsert;
            }
        }

        public static int AppendHtmlAfterLastChildOfElement(this GeckoWebBrowser browser, string html,
            GeckoHtmlElement element)
        {
            if (element == null)
                throw new ArgumentNullException("element");

            using (new AutoJSContext(browser.Window, true))
            {
                // The temp element to store our new html in
                GeckoHtmlElement tempelement = browser.CreateTemporaryGeckoHtmlElement();

                tempelement.InnerHtml = html;
                int adjustInsert = tempelement.GetElementLength();
                element.AppendChild(tempelement);
                RemoveTemporaryGeckoHtmlElementTags(element);

                return adjustInsert;
            }
        }

        public static int InsertHtmlBeforeFirstChildOfElement(this GeckoWebBrowser browser, string html,
            GeckoHtmlElement element)
        {
            if (element == null)
                throw new ArgumentNullException("element");

            using (new AutoJSContext(browser.Window, true))
            {
                // The temp element to store our new html in
                GeckoHtmlElement tempelement = browser.CreateTemporaryGeckoHtmlElement();

                tempelement.InnerHtml = html;
                int adjustInsert = tempelement.GetElementLength();
                GeckoNode firstChild = element.FirstChild;
                if (firstChild == null)
                    element.AppendChild(tempelement);
                else
                    element.InsertBefore(tempelement, firstChild);

                RemoveTemporaryGeckoHtmlElementTags(element);

                return adjustInsert;
            }
        }

        public static bool IsDocumentReadonly(this GeckoWebBrowser browser)
        {
            if (browser == null)
                return false;

            if (browser.Document == null)
                return false;

            if (browser.Document.Body == null)
                return false;

            if (browser.Document.Body.DomObject == null)
                return false;

            string documentReadonly = browser.Document.Body.ContentEditable;

            bool readonlyState;

            // This returns true unless contentEditable parses as true. Values such as "inherit" or
            // an empty string count as read-only.
            return !(bool.TryParse(documentReadonly, out readonlyState) && readonlyState);
        }

        #region Private Members
        private static void InsertText(string text, GeckoNode node, int nodeOffset)
        {
            // if the insertion is at the beginning of the line, and the line is actually a BR element,
            // we need to insert the text elsewhere and not into the actual <br/> element (because it removes the element), and thereby shifts the node it was inserted at.
            if (nodeOffset == 0 && node is GeckoHtmlElement)
            {
                var element = node as GeckoHtmlElement;
                if (element.IsBr())
                {
                    if (element.PreviousSibling != null)
                    {
                        // If the br element isn't the first element on the line, then we can just use the previous sibling's string instead and insert
                        // at the end of it's string.
                        node = element.PreviousSibling;
                        nodeOffset = node.TextContent.Length;
                    }
                    else
                    {
                        node = element.Parent;
                    }
                }
            }
            // Setting TextContent on an element replaces all of its children with one text node.
            node.TextContent = node.TextContent.Insert(nodeOffset, text);
        }

        /// <summary>
        /// Creates a temporary Xhtml element that can be used for things like InsertHtml
        /// </summary>
        /// <param name="browser"></param>
        /// <returns>A temporary GeckoHtmlElement that can be used to insert or append</returns>
        private static GeckoHtmlElement CreateTemporaryGeckoHtmlElement(this GeckoWebBrowser browser)
        {
            // The tag name is unusual so that the string replacements that remove it later cannot
            // match real content.
            return (GeckoHtmlElement)browser.Document.CreateElement("tempdeletemeffab9590b1ef11e0a00b0800200c9a66");
        }

        /// <summary>
        /// Removes the temporary element tags used in InsertHtml methods
        /// </summary>
        /// <param name="parentOfTemporaryElement"></param>
        private static void RemoveTemporaryGeckoHtmlElementTags(GeckoHtmlElement parentOfTemporaryElement)
        {
            var html = new StringBuilder(parentOfTemporaryElement.InnerHtml);
            html = html.Replace("<tempdeletemeffab9590b1ef11e0a00b0800200c9a66>", string.Empty);
            html = html.Replace("</tempdeletemeffab9590b1ef11e0a00b0800200c9a66>", string.Empty);
            // This form covers serialisers that add the XHTML namespace attribute to the wrapper's
            // opening tag.
            html = html.Replace("<tempdeletemeffab9590b1ef11e0a00b0800200c9a66 xmlns=\"http://www.w3.org/1999/xhtml\">", string.Empty);
            parentOfTemporaryElement.InnerHtml = html.ToString();
        }
        #endregion
    }
}
