/*
 * Marks a note's caller, its quote and its callee in the editor's HTML by appending CSS classes to
 * elements found by id ("caller_", "quote_" or "callee_" followed by the note id). Those classes
 * are stripped again before a new id is applied. The current id is cached, so a repeated request
 * only re-scrolls a sidebar caller. Sidebar callers switch the editor's scroll-prevention flag on
 * and keep its earlier value, which is restored once a non-sidebar caller is highlighted.
 */
using System;
using System.Linq;
using System.Threading;
using quavitra;
using PtxUtils.Progress;
using PtxUtils.UI;
using Adaptor;
using Paratext.Base.StudyBible;
using Paratext.FormattedEditor;

namespace Paratext.Base.ScriptureEditor.CallerHighlighting
{
	/// <summary>
	/// Handles caller and callee highlighting.
	/// </summary>
	class CallerHighlighter
	{
		readonly IHtmlEditorAdaptor htmlEditor;
		bool isSidebar;
		/// <summary>
		/// Holds the editor's scroll-prevention setting from before a sidebar caller was
		/// highlighted. It is null while no sidebar caller holds it, so the value is saved only
		/// once across consecutive sidebar highlights.
		/// </summary>
		bool? savedPreventScroll;
		string callerId = "";
		EventHandler cancelEventHandler;

		public CallerHighlighter(IHtmlEditorAdaptor htmlEditor)
		{
			this.htmlEditor = htmlEditor;
		}

		/// <summary>
		/// Highlights a caller (footnote, endnote, or outline note) inline in the document, as well
		/// as the corresponding "provided by" or study bible addition.
		/// If the callerId is an empty string, no callers will be highlighted.
		/// </summary>
		/// <param name="callerId">Note id e.g. `f38.3`.</param>
		public void HighlightCaller(string callerId)
		{
			// A repeat of the current id skips the remove-and-reapply cycle, but a sidebar caller
			// is still scrolled back into view.
			if (callerId == this.callerId)
			{
				if (isSidebar)
					ScrollCallerIntoView(GetCallerElement());
				return;
			}

			// Removal must run before the id is replaced, because it finds the elements by the old
			// id.
			RemoveHighlight();
			this.callerId = callerId;
			ReapplyHighlight();
		}

		/// <summary>
		/// Applies the highlight that the caller id dictates to the editor.
		/// </summary>
		public void ReapplyHighlight()
		{
			if (htmlEditor.HtmlDocument2 == null)
				return;

			var callerElement = GetCallerElement();
			if (callerElement != null)
			{
				// Keeps the existing classes and adds a separating space only when there are some,
				// e.g. "note" becomes "note caller_highlight".
				var originalFootnoteClass = string.IsNullOrEmpty(callerElement.className) ? "" : callerElement.className + " ";
				callerElement.className = originalFootnoteClass + "caller_highlight";

				// The sidebar test looks at the classes as they were before the highlight class
				// was added.
				isSidebar = originalFootnoteClass.Contains("sidebar");
				if (isSidebar)
				{
					if (!savedPreventScroll.HasValue)
					{
						savedPreventScroll = htmlEditor.PreventScrollWhenVisible;
						htmlEditor.PreventScrollWhenVisible = true;
					}
					ScrollCallerIntoView(callerElement);
				}
				else
				{
					if (savedPreventScroll.HasValue)
					{
						htmlEditor.PreventScrollWhenVisible = savedPreventScroll.Value;
						savedPreventScroll = null;
					}
				}

				var quoteElement = ((IHTMLDocument3)htmlEditor.HtmlDocument2).getElementById("quote_" + callerId);
				if (quoteElement != null)
				{
					var originalQuoteClass = string.IsNullOrEmpty(quoteElement.className) ? "" : quoteElement.className + " ";
					quoteElement.className = originalQuoteClass + "quote_highlight";
				}
			}

			var calleeElement = ((IHTMLDocument3)htmlEditor.HtmlDocument2).getElementById("callee_" + callerId);
			if (calleeElement == null)
				return;

			// When the callee sits in a study Bible addition, a non-editable addition gets no
			// callee highlight. A "replacenote" addition is highlighted as a whole instead of the
			// callee element.
			var studyBibleElement = StudyBibleUtilsUI.GetStudyBibleAdditionElement(calleeElement, true);
			if (studyBibleElement != null)
			{
				if (!StudyBibleUtilsUI.IsEditableElementStudyBibleAddition(studyBibleElement))
					return;

				if (studyBibleElement?.className?.Contains("replacenote") == true)
					calleeElement = studyBibleElement;
			}

			var originalClassCallee = string.IsNullOrEmpty(calleeElement.className) ? "" : calleeElement.className + " ";
			calleeElement.className = originalClassCallee + "callee_highlight";
		}

		/// <summary>
		/// The id of the caller relating to the current selection, or the empty string if there
		/// are no callers in the selection.
		/// </summary>
		public string SelectionCallerId
		{
			get
			{
				var anchor = htmlEditor.GetSelectionDetails().GetSelectionAnchorElement();
				if (anchor == null)
					return string.Empty;
				var ancestors = HtmlUtilities.Ancestors(anchor, true);
				// Takes the first ancestor whose id starts with "callee_" and has more after it.
				// Substring(7) drops that prefix, so "callee_f38.3" yields "f38.3".
				var anchorElement = ancestors.FirstOrDefault(elem => elem.id != null && elem.id != "callee_" && elem.id.StartsWith("callee_", StringComparison.Ordinal));
				return anchorElement?.id.Substring(7) ?? "";
			}
		}

		void RemoveHighlight()
		{
			if (callerId == "")
				return;

			if (htmlEditor.HtmlDocument2 == null)
				return;

			var callerElement = ((IHTMLDocument3)htmlEditor.HtmlDocument2).getElementById("caller_" + callerId);
			if (callerElement != null)
				callerElement.className = callerElement.className.Replace("caller_highlight", "").TrimEnd();

			var calleeElement = ((IHTMLDocument3)htmlEditor.HtmlDocument2).getElementById("callee_" + callerId);
			if (calleeElement != null)
			{
				// Matches the replacenote case of ReapplyHighlight, where the highlight was put on
				// the enclosing element.
				if (calleeElement.parentElement?.className?.Contains("replacenote") == true)
					calleeElement = calleeElement.parentElement;

				calleeElement.className = calleeElement.className.Replace("callee_highlight", "").TrimEnd();
			}

			var quoteElement = ((IHTMLDocument3)htmlEditor.HtmlDocument2).getElementById("quote_" + callerId);
			if (quoteElement != null)
				quoteElement.className = quoteElement.className.Replace("quote_highlight", "").TrimEnd();
			callerId = "";
		}

		IHTMLElement GetCallerElement()
		{
			return ((IHTMLDocument3)htmlEditor.HtmlDocument2).getElementById("caller_" + callerId);
		}

		void ScrollCallerIntoView(IHTMLElement callerElement)
		{
			if (callerElement == null)
				return;

			var sel = htmlEditor.HtmlDocument2.GetSelection();
			if (!(sel?.createRange() is IHTMLTxtRange range))
				return;

			// Moves a copy of the selection range onto the caller's text, leaving the range taken
			// from the selection unchanged.
			range = range.duplicate();
			range.moveToElementText(callerElement);

			// Scrolling is deferred to idle time. The previous pending handler is passed in and
			// the returned one is kept, and the callback clears it once it has run.
			cancelEventHandler = ProgressUtils.InvokeLaterOnIdle(new ThreadStart(() =>
			{
				htmlEditor.ScrollIntoViewWithContext(range, 1);
				cancelEventHandler = null;
			}), cancelEventHandler, 250);
		}
	}
}
