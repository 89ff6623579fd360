using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Linq;
using Gecko;
using PtxUtils.UI;
using Adaptor;
using Adaptor.GeckoExtensions;

namespace quavitra
{
	/// <summary>
	/// This static class implement higlighting using GeckoFx. It is moved out of Adaptors because GeckoFx is not supported
	/// in Linux, and therefore we don't want to create dependency on that with an assembly that needs to run on Linux.
	/// </summary>
	public static class HtmlHighlightUtils
	{
		// Highlights the text between start and end, if both are specified, otherwise, just start, using an html wrapper called Highlight
		// 'start' might be the END of the highlighted region depending on the direction of the selection if there is one
		public static void Highlight(IHTMLElement start, IHTMLElement end, Color highlightColor)
		{
			if (start == null)
				throw new ArgumentNullException(nameof(start));
			if (!(start is HTMLElementAdaptor))
				throw new NotImplementedException($"Only currently implemented for firefox. start is {start} : {start.GetType()}");
			var startAdaptor = (HTMLElementAdaptor)start;
			var wrappedStart = startAdaptor.m_wrappedElement;
			using (new AutoJSContext(startAdaptor.m_firefoxHtmlEditor.Window, true))
			{
				GeckoHtmlElement wrappedEnd = end == null ? null : ((HTMLElementAdaptor)end).m_wrappedElement;
				var domDocument = wrappedStart.OwnerDocument;
				var body = wrappedStart.OwnerDocument.Body;

				// We insert an element 'highlight' around text, so contained elements are preserved.
				int startPoint, anchorEndPointOffset;
				// Offsets are read before wrapping because the DOM changes below move the
				// selection.
				startAdaptor.m_firefoxHtmlEditor.GetAnchorAndEndPointOffsets(out startPoint, out anchorEndPointOffset);

				// Walks nodes in document order from the one after start up to, but not including,
				// end. A null end walks to the end of the document.
				for (GeckoNode current = wrappedStart.GetDocumentOrderNextNode(); current != null && !current.Equals(wrappedEnd);
					current = current.GetDocumentOrderNextNode())
				{
					if (current.IsTextNode())
					{
						// If its part of a hyperlink, I think the best thing to do is to highlight the link not part of it.
						if (current.ParentElement?.NodeName != "A")
						{
							var parent = current.ParentElement as GeckoHtmlElement;
							var backgroundColor = parent.ComputedStyle.GetPropertyValue("background-color");

							var bodyBackgroundColor = body.ComputedStyle.GetPropertyValue("background-color");
							// Wrap the text only where its element is transparent or has the same background as the body.
							if (backgroundColor == "rgba(0, 0, 0, 0)"
							    || backgroundColor == bodyBackgroundColor)
							{
								var wrapper = domDocument.CreateElement("highlight");
								var backgroundColorStyle = "background-color: " + Colors.ConvertToRgbString(highlightColor);
								wrapper.SetAttribute("style", backgroundColorStyle);
								// The wrapper first takes the text node's place, then the text
								// node moves inside it.
								parent.ReplaceChild(wrapper, current);
								wrapper.AppendChild(current);
							}
						}
					}
				}

				startAdaptor.m_firefoxHtmlEditor.SetInsertionPoint(startPoint);
				// Extends by the signed difference. Anchor 10 and end 25 gives +15; end 4 gives
				// -6, which restores a backwards selection.
				startAdaptor.m_firefoxHtmlEditor.MoveSelectionEndPoint(anchorEndPointOffset - startPoint);
			}
		}

		[SuppressMessage("ReSharper", "UnusedParameter.Local")]
		public static void RemoveHighlighting(IHTMLElement element)
		{
			if (element == null)
				return;
			if (!(element is HTMLElementAdaptor))
				throw new NotImplementedException("Only currently implemented for firefox.");
			var adaptor = (HTMLElementAdaptor)element;
			var wrapped = adaptor.m_wrappedElement;
			using (new AutoJSContext(adaptor.m_firefoxHtmlEditor.Window, true))
			{
				// Removes every highlight in the document, not only the one around element. ToList
				// takes a snapshot because replacing nodes changes the collection.
				foreach (var highlight in
					((GeckoDomDocument)wrapped.OwnerDocument).GetElementsByTagName("highlight").ToList())
				{
					var highlightParent = highlight.ParentElement;

					// Possibly the whole highlight was removed
					if (highlight.FirstChild != null)
					{
						// Each wrapper holds the single text node it wrapped, so its first child
						// is all there is to restore. An empty wrapper stays in place.
						highlightParent.ReplaceChild(highlight.FirstChild, highlight);
					}
				}
			}
		}

		/// <summary>
		/// Returns null when there is no window. ApplySelection treats null as nothing to restore.
		/// </summary>
		public static object RecordSelection(IHtmlEditorAdaptor editor)
		{
			var firefoxHtmlEditor = (FirefoxHtmlEditor) editor.Control;
			if (firefoxHtmlEditor?.Window == null)
				return null;
			return new CachedSelection(firefoxHtmlEditor, firefoxHtmlEditor.Window.Selection);
		}

		public static void ApplySelection(IHtmlEditorAdaptor editor, object selection)
		{
			if (selection == null)
				return;
			var firefoxHtmlEditor = (FirefoxHtmlEditor) editor.Control;
			var cachedSelection = (CachedSelection) selection;
			if (cachedSelection.Equals(firefoxHtmlEditor.Window.Selection))
				return;

			// Both ends are needed to restore the selection. The range starts collapsed at the
			// anchor and is then extended to the focus, which may lie before it. Offsets are cast
			// to uint for the range API.
			if (cachedSelection?.AnchorNode == null || cachedSelection?.FocusNode == null)
				return;
			firefoxHtmlEditor.Window.Selection.RemoveAllRanges();
			var range = ((GeckoDomDocument) firefoxHtmlEditor.Document).CreateRange();
			range.SetStart(cachedSelection.AnchorNode, (uint) cachedSelection.AnchorOffset);
			firefoxHtmlEditor.Window.Selection.AddRange(range);
			firefoxHtmlEditor.Window.Selection.Extend(cachedSelection.FocusNode, cachedSelection.FocusOffset);
		}
	}
}
