using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Adaptor;
using quavitra;
using ExternalControlAdaptor;
using System.Collections;
using PtxUtils;

namespace Paratext.FormattedEditor
{
	/// <summary>
	/// Static helpers over MSHTML markup pointers, text ranges and DOM nodes. Walks skip comment
	/// nodes except where a caller asks otherwise.
	/// </summary>
	public static class HtmlUtilities
	{
		/// <summary>
		/// Returns null when there is no document, no selection, or the range cannot be created;
		/// callers must handle null.
		/// </summary>
		public static IHTMLTxtRange GetSelection(IHTMLDocument2 doc)
		{
			if (doc == null)
				return null;

			IHTMLSelectionObject selection = doc.GetSelection();
			if (selection == null)
				return null;

			try
			{
				return selection.createRange() as IHTMLTxtRange;
			}
			catch (Exception)
			{
				// sometimes the control isn't active, so this fails
				return null;
			}
		}

		/// <summary>
		/// Builds both pointers from the range but hands back only the start one; each call creates
		/// fresh pointers.
		/// </summary>
		public static IMarkupPointer GetStartPointer(this IHTMLTxtRange txtRange)
		{
			IMarkupServices2 markupServices = (IMarkupServices2)txtRange.parentElement().document;
			IMarkupPointer start;
			markupServices.CreateMarkupPointer(out start);
			IMarkupPointer end;
			markupServices.CreateMarkupPointer(out end);
			markupServices.MovePointersToRange(txtRange, start, end);
			return start;
		}

		public static IMarkupPointer GetEndPointer(this IHTMLTxtRange txtRange)
		{
			IMarkupServices2 markupServices = (IMarkupServices2)txtRange.parentElement().document;
			IMarkupPointer start;
			markupServices.CreateMarkupPointer(out start);
			IMarkupPointer end;
			markupServices.CreateMarkupPointer(out end);
			markupServices.MovePointersToRange(txtRange, start, end);
			return end;
		}

		public static IMarkupPointer GetStartPointer(this IHTMLSelectionObject selection)
		{
			return ((IHTMLTxtRange)selection.createRange()).GetStartPointer();
		}

		public static IMarkupPointer GetEndPointer(this IHTMLSelectionObject selection)
		{
			return ((IHTMLTxtRange)selection.createRange()).GetEndPointer();
		}

		/// <summary>
		/// Both pointers must belong to the same document; the range is created from the body and
		/// then moved onto them.
		/// </summary>
		public static IHTMLTxtRange GetRangeFromPointers(this IMarkupPointer start, IMarkupPointer end)
		{
			IHTMLDocument2 doc;
			start.OwningDoc(out doc);
			IMarkupServices2 markupServices = (IMarkupServices2)doc.GetBody().document;
			IHTMLTxtRange range = ((IHTMLBodyElement)doc.GetBody()).createTextRange();
			markupServices.MoveRangeToPointers(start, end, range);
			return range;
		}

		public static IMarkupPointer GetStartPointer(this IHTMLElement elem)
		{
			IMarkupServices2 markupServices = (IMarkupServices2)elem.document;
			IMarkupPointer startPtr;
			markupServices.CreateMarkupPointer(out startPtr);
			startPtr.MoveAdjacentToElement(elem, _ELEMENT_ADJACENCY.ELEM_ADJ_BeforeBegin);
			return startPtr;
		}

		public static IMarkupPointer GetEndPointer(this IHTMLElement elem)
		{
			IMarkupServices2 markupServices = (IMarkupServices2)elem.document;
			IMarkupPointer endPtr;
			markupServices.CreateMarkupPointer(out endPtr);
			endPtr.MoveAdjacentToElement(elem, _ELEMENT_ADJACENCY.ELEM_ADJ_AfterEnd);
			return endPtr;
		}

		public static IMarkupPointer DuplicatePointer(IMarkupPointer ptr)
		{
			IHTMLDocument2 doc;
			ptr.OwningDoc(out doc);
			IMarkupServices2 markupServices = (IMarkupServices2)doc;
			IMarkupPointer newPtr;
			markupServices.CreateMarkupPointer(out newPtr);
			newPtr.MoveToPointer(ptr);
			return newPtr;
		}

		/// <summary>
		/// Yields elements whose scope the pointer leaves going left, until the document start; the
		/// caller's pointer ends up moved there.
		/// </summary>
		public static IEnumerable<IHTMLElement> PreviousElements(IMarkupPointer start /* is modified */)
		{
			MARKUP_CONTEXT_TYPE context;
			do
			{
				IHTMLElement previous;
				// we look to the left, because that's what aligns with what user sees
				int pcch = -1;
				string dummy;
				start.IMarkupPointer_Left(true, out context, out previous, ref pcch, out dummy);
				
				// we don't care about (possibly) partial text here. also if we allow this, the node moved
				// to can be Empty, and that breaks caret drawing
				if (context == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_ExitScope || context == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_NoScope)
				{
					// Comment nodes are not yielded, but the walk keeps going past them.
					if (((IHTMLDOMNode)previous).nodeType != (int)NODE_TYPE.NODE_TYPE_COMMENT)
						yield return previous;
				}
				// we should expect this to end in a context that doesn't actually containthe cursor
				// so we keep looping until we find that, as well as look to see if it's a node we need
			}
			while (context != MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_None);
		}

		/// <summary>
		/// Mirror of PreviousElements going right, yielding elements as their scope is entered.
		/// </summary>
		public static IEnumerable<IHTMLElement> NextElements(IMarkupPointer start /* is modified */)
		{
			MARKUP_CONTEXT_TYPE context;
			do
			{
				IHTMLElement next;
				// we look to the right, because that's what aligns with what user sees
				int pcch = -1;
				string dummy;
				start.IMarkupPointer_Right(true, out context, out next, ref pcch, out dummy);
				// we don't care about (possibly) partial text here. also if we allow this, the node moved
				// to can be Empty, and that breaks caret drawing
				if (context == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_EnterScope || context == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_NoScope)
				{
					if (((IHTMLDOMNode)next).nodeType != (int)NODE_TYPE.NODE_TYPE_COMMENT)		// OTOH, the cursor can be in a comment. Let's not move the cursor.
						yield return next;
				}
				// we should expect this to end in a context that doesn't actually containthe cursor
				// so we keep looping until we find that, as well as look to see if it's a node we need
			}
			while (context != MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_None);
		}

		/// <summary>
		/// Defaults to not skipping comments, unlike GetNextElement which defaults to skipping
		/// them.
		/// </summary>
		public static IHTMLElement GetPreviousElement(this IHTMLTxtRange range)
		{
			return GetPreviousElement(range, false);
		}

		/// <summary>
		/// Works on a private pointer at the range start, so the range itself is never moved.
		/// Returns null if the document start is reached first.
		/// </summary>
		public static IHTMLElement GetPreviousElement(this IHTMLTxtRange range, bool skipComments)
		{
			IMarkupServices2 markupServices = (IMarkupServices2)range.parentElement().document;
			IMarkupPointer start;
			markupServices.CreateMarkupPointer(out start);
			IMarkupPointer end;
			markupServices.CreateMarkupPointer(out end);
			markupServices.MovePointersToRange(range, start, end);
			MARKUP_CONTEXT_TYPE context;
			do
			{
				IHTMLElement previous;
				// we look to the left, because that's what aligns with what user sees
				int pcch = -1;
				string dummy;
				start.IMarkupPointer_Left(true, out context, out previous, ref pcch, out dummy);
				// we don't care about (possibly) partial text here. also if we allow this, the node moved
				// to can be Empty, and that breaks caret drawing
				if (context == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_ExitScope || context == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_NoScope)
				{
					if (!skipComments || ((IHTMLDOMNode)previous).nodeType != (int) NODE_TYPE.NODE_TYPE_COMMENT)
						return previous;
					else
						continue;
				}
				// we should expect this to end in a context that doesn't actually containthe cursor
				// so we keep looping until we find that, as well as look to see if it's a node we need
			}
			while (context != MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_None);
			return null;
		}

		/// <summary>
		/// Defaults to skipping comments, unlike GetPreviousElement.
		/// </summary>
		public static IHTMLElement GetNextElement(this IHTMLTxtRange range)
		{
			return GetNextElement(range, true);
		}

		// skipComments indicates that comments should be skipped
		// not that if nothing is found that it should be skipped to
		public static IHTMLElement GetNextElement(this IHTMLTxtRange range, bool skipComments)
		{
			IMarkupServices2 markupServices = (IMarkupServices2)range.parentElement().document;
			IMarkupPointer start;
			markupServices.CreateMarkupPointer(out start);
			IMarkupPointer end;
			markupServices.CreateMarkupPointer(out end);
			markupServices.MovePointersToRange(range, start, end);
			MARKUP_CONTEXT_TYPE context;
			do
			{
				IHTMLElement next;
				// we look to the right, because that's what aligns with what user sees
				int pcch = -1;
				string dummy;
				// Walks from the range end, not its start, so a selection's own contents are never
				// returned.
				end.IMarkupPointer_Right(true, out context, out next, ref pcch, out dummy);
				// we don't care about (possibly) partial text here. also if we allow this, the node moved
				// to can be Empty, and that breaks caret drawing
				if (context == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_EnterScope || context == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_NoScope)
				{
					if (!skipComments || ((IHTMLDOMNode)next).nodeType != (int) NODE_TYPE.NODE_TYPE_COMMENT)
						return next;
					else
						continue;
				}
				// we should expect this to end in a context that doesn't actually containthe cursor
				// so we keep looping until we find that, as well as look to see if it's a node we need
			}
			while (context != MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_None);
			return null;
		}

		/// <summary>
		/// Yields from the element upward to the root, with the element itself first only if
		/// includeSelf is set.
		/// </summary>
		public static IEnumerable<IHTMLElement> Ancestors(IHTMLElement elem, bool includeSelf)
		{
			if (includeSelf)
				yield return elem;

			IHTMLElement parent = elem.parentElement;
			while (parent != null)
			{
				yield return parent;
				parent = parent.parentElement;
			}
		}

		/// <summary>
		/// Starts just before the element's opening tag and walks left in document order. Empty for
		/// a null start.
		/// </summary>
		public static IEnumerable<IHTMLElement> Reverse(this IHTMLElement start, bool includeSelf = false)
		{
			if (start == null)
				yield break;

			IMarkupServices2 markupServices = (IMarkupServices2)start.document;
			IMarkupPointer mptr;
			markupServices.CreateMarkupPointer(out mptr);
			mptr.MoveAdjacentToElement(start,_ELEMENT_ADJACENCY.ELEM_ADJ_BeforeBegin);

			if (includeSelf)
				yield return start;

			MARKUP_CONTEXT_TYPE context;
			do
			{
				IHTMLElement next;
				int pcch = -1;
				string dummy;
				mptr.IMarkupPointer_Left(true, out context, out next, ref pcch, out dummy);
				if (context == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_ExitScope || context == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_NoScope)
					if (((IHTMLDOMNode)next).nodeType != (int)NODE_TYPE.NODE_TYPE_COMMENT)
						yield return next;
			}
			while (context != MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_None);
		}

	   /// <summary>
	   /// Wraps IMarkupPointer.Left. A negative pcch means no text is wanted; otherwise pcch is the
	   /// buffer size on entry and the count read on return. Any HRESULT other than S_OK throws.
	   /// </summary>
	   public static void IMarkupPointer_Left(this IMarkupPointer pointer, bool fMove, out MARKUP_CONTEXT_TYPE pContext,
	   out IHTMLElement ppElement, ref int pcch, out string pchText)
	   {
		  var fetchText = (pcch >= 0); // we're going to request some text
		  // The native call needs at least one char slot even when no text is requested.
		  var charArray = new char[pcch > 0 ? pcch : 1];
		  int hr = pointer.Left(fMove, out pContext, out ppElement, ref pcch, ref charArray[0]);
		  // Text is built from the pcch value written back by the call, so only the characters
		  // actually read are used.
		  pchText = fetchText ? new string(charArray, 0, pcch) : null;
		  if (hr != HRESULT.S_OK)
		  {
			 throw new InvalidOperationException();
		  }
	   }

	   public static void IMarkupPointer_Right(this IMarkupPointer pointer, bool fMove, out MARKUP_CONTEXT_TYPE pContext,
	   out IHTMLElement ppElement, ref int pcch, out string pchText)
	   {
		  var fetchText = (pcch >= 0); // we're going to request some text
		  var charArray = new char[pcch > 0 ? pcch : 1];
		  int hr = pointer.Right(fMove, out pContext, out ppElement, ref pcch, ref charArray[0]);
		  pchText = fetchText ? new string(charArray, 0, pcch) : null;
		  if (hr != HRESULT.S_OK)
		  {
			 throw new InvalidOperationException();
		  }
	   }

	   /// <summary>
	   /// Starts just inside the opening tag, so the element's own children come first.
	   /// </summary>
	   public static IEnumerable<IHTMLElement> Forward(this IHTMLElement start, bool includeSelf = false)
		{
			if (start == null)
				yield break;

			IMarkupServices2 markupServices = (IMarkupServices2)start.document;
			IMarkupPointer mptr;
			markupServices.CreateMarkupPointer(out mptr);
			mptr.MoveAdjacentToElement(start, _ELEMENT_ADJACENCY.ELEM_ADJ_AfterBegin);

			if (includeSelf)
				yield return start;

			MARKUP_CONTEXT_TYPE context;
			do
			{
				IHTMLElement next;
				// we look to the right, because that's what aligns with what user sees
				int pcch = -1;
				string dummy;
				mptr.IMarkupPointer_Right(true, out context, out next, ref pcch, out dummy);
				if (context == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_EnterScope || context == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_NoScope)
					if (((IHTMLDOMNode)next).nodeType != (int) NODE_TYPE.NODE_TYPE_COMMENT)
						yield return next;
			}
			while (context != MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_None);
		}

		/// <summary>
		/// Pre-order DOM walk to the end of the document, not just the subtree of start: after the
		/// last child it climbs to the nearest ancestor with a next sibling.
		/// </summary>
		public static IEnumerable<IHTMLDOMNode> ForwardDOM(this IHTMLDOMNode start, bool includeSelf)
		{
			IHTMLDOMNode node = start;
			do
			{
				if (includeSelf || node != start)
					yield return node;

				if (node.hasChildNodes())
					node = node.childNodes.item(0) as IHTMLDOMNode;
				else
				{
					while (node != null && node.nextSibling == null)
						node = node.parentNode;
					if (node != null)
						node = node.nextSibling;
				}
			}
			while (node != null);
		}

		/// <summary>
		/// Reverse document order: the previous sibling's deepest last descendant comes before the
		/// sibling, and then the parent.
		/// </summary>
		public static IEnumerable<IHTMLDOMNode> ReverseDOM(this IHTMLDOMNode start, bool includeSelf)
		{
			IHTMLDOMNode node = start;
			do
			{
				if (includeSelf || node != start)
					yield return node;

				if (node.previousSibling != null)
				{
					node = node.previousSibling;
					while (node.lastChild != null)
						node = node.lastChild;
				}
				else
					node = node.parentNode;
			}
			while (node != null);
		}

		/// <summary>
		/// Selects exactly the given text node. Offsets are counted from the nearest preceding
		/// element sibling, or from the parent's start if there is none.
		/// </summary>
		public static void MoveRangeToTextNode(this IHTMLTxtRange range, IHTMLDOMNode node)
		{
			if (node.nodeType != (int) NODE_TYPE.NODE_TYPE_TEXT)
				throw new ArgumentException("Not a text node");

			if (!HtmlUtilities.AreSame(HtmlUtilities.DocumentOf(range), HtmlUtilities.DocumentOf(node)))
				throw new ArgumentException(string.Format("range and node are not in the same document. {0} {1}",
					HtmlUtilities.DocumentOf(range).uniqueID(),
					HtmlUtilities.DocumentOf(node).uniqueID()));

			// start at the passed text node and walk backwards in the DOM until we have an element
			// from which we can move the range - that will be the offset then.
			IHTMLDOMNode n = node.previousSibling;
			int chars = 0;
			while (n != null)
			{
				if (n.nodeType == (int)NODE_TYPE.NODE_TYPE_ELEMENT)
				{
					IHTMLElement el = (IHTMLElement)n;
					range.moveToElementText(el);
					// Collapse to the end of the sibling element, since the text node follows it.
					range.collapse(false);
					range.move("character", chars);
					range.moveEnd("character", node.nodeValue.ToString().Length);
					return;
				}
				else if (n.nodeType == (int)NODE_TYPE.NODE_TYPE_TEXT)
					chars += n.nodeValue?.ToString().Length ?? 0;

				n = n.previousSibling;
			}

			IHTMLElement par = (IHTMLElement)node.parentNode;
			range.moveToElementText(par);
			range.collapse(true);
			range.move("character", chars);
			range.moveEnd("character", node.nodeValue.ToString().Length);
		}

		/// <summary>
		/// Extends the range over up to |charsToMove| characters but never across a tag; it stops
		/// at the first scope boundary.
		/// </summary>
		private static void NewMakeRangeInsideSameParentElement(IHTMLTxtRange range, int charsToMove)
		{
			if (charsToMove==0)
				throw new ArgumentException("charsToMove must not be zero");

			bool goingFwds = charsToMove > 0;

			IMarkupServices2 markupServices = (IMarkupServices2)range.parentElement().document;
			IMarkupPointer start;
			markupServices.CreateMarkupPointer(out start);
			IMarkupPointer end;
			markupServices.CreateMarkupPointer(out end);
			markupServices.MovePointersToRange(range, start, end);
			int movedsofar = 0;

			do
			{
				string dummy;
				MARKUP_CONTEXT_TYPE context;
				// Asks only for the characters still needed, e.g. charsToMove 5 with 2 already
				// moved requests 3.
				int pcch = Math.Abs(charsToMove) - movedsofar;
				IHTMLElement dummyEl;
				if (goingFwds)
				{
					start.IMarkupPointer_Right(true, out context, out dummyEl, ref pcch, out dummy);
				}
				else
				{
					start.IMarkupPointer_Left(true, out context, out dummyEl, ref pcch, out dummy);
				}
				if (context == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_Text)
				{
					movedsofar += pcch;
				}
				if (context == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_EnterScope || context == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_ExitScope)
				{
					// step back out of the scope that was just crossed
					pcch = 1;
					if (goingFwds)        
						start.IMarkupPointer_Left(true, out context, out dummyEl, ref pcch, out dummy);
					else
						start.IMarkupPointer_Right(true, out context, out dummyEl, ref pcch, out dummy);
					break;
				}
		   }
			while (movedsofar < Math.Abs(charsToMove));

			// Leaves the range unchanged when the pointer ended where it began, for example at an
			// immediate tag.
			if (movedsofar==0) // not able to move
				return;

			markupServices.MoveRangeToPointers(start, end, range);
		}

		/// <summary>
		/// Adaptor ranges go through the markup-pointer version. Otherwise the range is stepped one
		/// character at a time until the parent element changes.
		/// </summary>
		public static void MakeRangeInsideSameParentElement(IHTMLTxtRange range, int charsToMove, bool allowExtraCharWhenMovingBackwards)
		{
			if (range is HtmlRangeObjectAdaptor)
			{
				NewMakeRangeInsideSameParentElement(range,charsToMove);
				return;
			}
			if (charsToMove==0)
				throw new ArgumentException("charsToMove must not be zero");

			bool goingFwds = charsToMove > 0;

			IHTMLElement parent = range.parentElement();
			IHTMLTxtRange dup = range.duplicate();
			// The probe starts at the range end in both directions.
			dup.collapse(false);
			int movedsofar = 0;
			do
			{
				dup.move("character", goingFwds?1:-1);
				if (parent != dup.parentElement())
				{
					// When going backwards with allowExtraCharWhenMovingBackwards, the character
					// that crossed into another parent is still counted.
					if (goingFwds || !allowExtraCharWhenMovingBackwards)
						break;

					movedsofar++;
					break;
				}
				movedsofar++;
			}
			while (movedsofar != Math.Abs(charsToMove));
			if (movedsofar != 0)
			{
				// The range is rebuilt from its collapsed end, so any earlier selection is
				// discarded first.
				range.collapse(false);
				if (goingFwds)
				{
					// selected more text
					range.moveEnd("character", movedsofar);
				}
				else
				{
					// selected more text
					range.moveStart("character", -movedsofar);
				}
			}
		}

		/// <summary>
		/// Checks the scope of the pointer, ensures that its editable, if it isn't, then move onwards or backwards until it is (or until
		/// maxMoves times have been tried). 
		/// </summary>
		/// <param name="pointer">(moves only if required, ie. when moves finish we are at
		/// an editable region.)</param>
		/// <param name="maxMovesToTry"></param>
		/// <returns>Whether a move was necessary.</returns>
		public static bool MoveToEditableRegion(IMarkupPointer pointer, int maxMovesToTry = 5)
		{
			MARKUP_CONTEXT_TYPE context;
			IHTMLElement dummyEl;
			string dummy;

			IMarkupPointer duppointer = HtmlUtilities.DuplicatePointer(pointer);
			for (int i = 0; i < maxMovesToTry; i++)
			{
				IHTMLElement scope;
				if (duppointer.CurrentScope(out scope) != HRESULT.S_OK)
					throw new InvalidOperationException();

				if (scope == null)
					return false;

				if (HtmlUtilities.IsScopeEditable(scope))
				{
					pointer.MoveToPointer(duppointer);
					return true;
				}

				int pcch = -1;
				duppointer.IMarkupPointer_Right(true, out context, out dummyEl, ref pcch, out dummy);
				if (context == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_None)
					break;

				// Stepping onto the body means the walk left the content, so it steps back and
				// stops that direction.
				if (dummyEl is IHTMLBodyElement)
				{
					pcch = -1;
					duppointer.IMarkupPointer_Left(true, out context, out dummyEl, ref pcch, out dummy);
					break;
				}
			}

			// look backwards
			duppointer = HtmlUtilities.DuplicatePointer(pointer);
			for (int i = 0; i < maxMovesToTry; i++)
			{
				IHTMLElement scope;
				if (duppointer.CurrentScope(out scope) != HRESULT.S_OK)
					throw new InvalidOperationException();

				if (scope == null)
					return false;

				if (HtmlUtilities.IsScopeEditable(scope))
				{
					pointer.MoveToPointer(duppointer);
					return true;
				}

				int pcch = -1;
				duppointer.IMarkupPointer_Left(true, out context, out dummyEl, ref pcch, out dummy);
				if (context == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_None)
					return false;

				if (dummyEl is IHTMLBodyElement)
				{
					pcch = -1;
					duppointer.IMarkupPointer_Right(true, out context, out dummyEl, ref pcch, out dummy);
					return false;
				}
			}

			return false;
		}

		/// <summary>
		/// The nearest contentEditable attribute set to "true" or "false" decides. Reaching the
		/// body, or running out of ancestors, counts as editable.
		/// </summary>
		public static bool IsScopeEditable(IHTMLElement elem)
		{
			if (elem == null)
				throw new ArgumentNullException("elem");

			do
			{
				object attr = elem.GetAttribute("contentEditable", 0);
				if (object.Equals(attr, "false"))
					return false;

				if (object.Equals(attr, "true") || elem is IHTMLBodyElement)
					return true;

				elem = elem.parentElement;
			} while (elem != null);

			// no such attribute.  Body can't be.
			return true;
		}

		/// <summary>
		/// Adaptor elements report their selected index directly. Others are scanned for the text
		/// "selected" in their markup. Index -1 and null mean none found.
		/// </summary>
		private static void GetSelectedOption(IHTMLElement selectElement, out int index, out IHTMLElement element)
		{
			if (selectElement == null)
				throw new ArgumentNullException("selectElement");

			var enumer = selectElement as IEnumerable;
			if (enumer == null)
				throw new InvalidOperationException(string.Format("{0} doesn't implemented IEnumerable. parent outerHTML : {1}",
					selectElement.tagName,
					selectElement.parentElement == null ? "element doesn't have parent" : selectElement.parentElement.outerHTML));

			index = -1;
			element = null;
			if (selectElement is HTMLElementAdaptor)
			{
				var htmlSelectElement = (HTMLEnumerableHTMLElementAdaptor)selectElement;
				index = htmlSelectElement.SelectedIndex;
				if (index != -1)
				{
					element = enumer.Cast<IHTMLElement>().ToArray()[index];
					return;
				}
			}
			else
			{
				var options = enumer.Cast<IHTMLElement>().ToArray();
				for (int i = 0; i < options.Length; i++)
				{
					var option = options[i];
					if (option.outerHTML.Contains("selected"))
					{
						index = i;
						element = option;
						return;
					}
				}
			}
		}

		public static int GetSelectedOptionIndex(IHTMLElement selectElement)
		{
			int index;
			IHTMLElement element;
			GetSelectedOption(selectElement, out index, out element);
			return index;
		}
		public static IHTMLElement GetSelectedOptionElement(IHTMLElement selectElement)
		{
			int index;
			IHTMLElement element;
			GetSelectedOption(selectElement, out index, out element);
			return element;
		}

		public static IHTMLDocument3 DocumentOf(IHTMLTxtRange range)
		{
			if (range == null)
				return null;

			if (range.parentElement() == null)
				return null;

			return (IHTMLDocument3) range.parentElement().document;
		}

		public static IHTMLDocument3 DocumentOf(IHTMLDOMNode node)
		{
			if (node == null)
				return null;

			if (node.parentNode == null)
				return null;

			return (IHTMLDocument3)((IHTMLElement)node.parentNode).document;
		}

		/// <summary>
		/// Returns true whenever the first document is not the adaptor, so only adaptor documents
		/// are compared by uniqueID.
		/// </summary>
		public static bool AreSame(IHTMLDocument3 document1, IHTMLDocument3 document2)
		{
			if (!(document1 is HtmlDocumentAdaptor))
				// Use the any document that isn't the adaptor
				return true;

			if (document2 == null)
				// passed adaptor is not
				return false;

			return document1.uniqueID() == document2.uniqueID();
		}

		/// <summary>
		/// Climbs to the root first, so the whole tree is written to the console.
		/// </summary>
		public static void DumpDOM(IHTMLDOMNode node)
		{
			// go up until we're at the top
			for (; node.parentNode != null; node = node.parentNode);

			DumpDOMNode(node, 0);
		}

		private static void DumpDOMNode(IHTMLDOMNode node, int indent)
		{
			for (int i = 0; i < indent; i++)
				Console.Write("    ");
			Console.WriteLine("+{0}:{1}:{2}",node.nodeType, node.nodeName, node.nodeValue);
			var children = node.childNodes;
			for (int i = 0; i < children.length; i++)
				DumpDOMNode(children.item(i) as IHTMLDOMNode, indent+1);
		}

		public static void PrintPos(IMarkupPointer ptr)
		{
		}

		private static string DebugPos(IMarkupPointer ptr)
		{
			StringBuilder sb = new StringBuilder();
			MARKUP_CONTEXT_TYPE type;
			IHTMLElement element;
			string charsAfter;
			// Peeks up to 1000 characters on each side without moving the pointer.
			int nChars = 1000;
			ptr.IMarkupPointer_Left(false, out type, out element, ref nChars, out charsAfter);
			sb.AppendLine(string.Format("before: {0} {1} {2}", type, element != null ? element.outerHTML : "<none>", charsAfter));
			nChars = 1000;
			ptr.IMarkupPointer_Right(false, out type, out element, ref nChars, out charsAfter);
			sb.AppendLine(string.Format("after: {0} {1} {2}", type, element != null ? element.outerHTML : "<none>", charsAfter));
			return sb.ToString();
		}

		public static string DebugMarkupPointerState(IMarkupPointer pointer)
		{
			if (pointer == null)
				return null;

			IHTMLElement frm;
			pointer.CurrentScope(out frm);
			string state = "CurrentScope is null";
			if (frm != null)
			{
				var bodyNodeHtml = frm.outerHTML;
				while (frm.parentElement != null)
					frm = frm.parentElement;
				var docNodeHtml = frm.outerHTML;
				state = string.Format("currentNode is {0} doc is {1}", bodyNodeHtml, docNodeHtml);
			}

			state += "\n" + DebugPos(pointer);

			return state;
		}
	}
}
