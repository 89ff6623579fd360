/*
 * Extension methods that highlight, select and scroll to character offsets in an HTML editor.
 * Every offset becomes a text range over the body through CreateRange. HighlightText wraps a range
 * in a span with a background-color style. SetSelectedHighlight recolours one of those spans, and
 * ClearAllSelections unwraps them all again. SetRightToLeft and SetHtmlFont write style attributes
 * on the body and do nothing when the document or body is not available.
 */
using System;
using System.Linq;
using Adaptor;

namespace Paratext.RegExPal
{
    public static class HtmlEditorAdaptorExtensions
    {
        public static void SetSelection(this IHtmlEditorAdaptor adaptor, int pos1, int length)
        {
            var range = CreateRange(adaptor, pos1, length);
            range.select();
        }

        public static void HighlightText(this IHtmlEditorAdaptor adaptor, int pos1, int length, string color)
        {
            // Returns without change when the editor is not ready or the range is empty, so no
            // empty span is pasted.
            if (!adaptor.IsReady)
                return;
            if (length == 0)
                return;
            var range = CreateRange(adaptor, pos1, length);
            var html = range.htmlText;
            // Watch out for HTML not starting with <p> or something that will force a line break no matter what we do.
            // Otherwise it might look as though the code isn't working.
            if (!String.IsNullOrEmpty(html) && html[0] == ' ')
                html = "\u00A0" + html.Substring(1);

            // pasteHTML replaces the range's content, so the original text comes back inside the
            // coloured span.
            range.pasteHTML(String.Format("<span style=\"background-color: {0};\">{1}</span>", color, html));
        }

        /// <summary>
        /// Removes every span that has a non-empty background-color, whatever its colour, leaving
        /// the span's inner content in place.
        /// </summary>
        public static void ClearAllSelections(this IHtmlEditorAdaptor adaptor)
        {
            // Select the span tags
            var tags = adaptor.DocumentHTML.GetElementsByTagName("span").Cast<quavitra.IHTMLElement>()
                .Where(x => !String.IsNullOrEmpty((x.style.GetAttribute("background-color", 0) ?? "").ToString()));

            // Find first element
            var tag = tags.FirstOrDefault();

            while (tag != null)
            {
                // Assigning the inner HTML to outerHTML removes the span tag and keeps its
                // content. The document has changed, so the span list is fetched again before the
                // next span is chosen.
                tag.outerHTML = tag.innerHTML;
                tags = adaptor.DocumentHTML.GetElementsByTagName("span").Cast<quavitra.IHTMLElement>()
                .Where(x => !String.IsNullOrEmpty((x.style.GetAttribute("background-color", 0) ?? "").ToString()));

                tag = tags.FirstOrDefault();
            }
        }

        /// <summary>
        /// pos1 is the character offset of the match that becomes the selected one, and colour
        /// comparisons ignore case. For example, with "yellow" unselected and "orange" selected,
        /// any span currently coloured "Orange" turns yellow first.
        /// </summary>
        public static void SetSelectedHighlight(this IHtmlEditorAdaptor adaptor, int pos1, string unselectedHighlightColor, string selectedHighlightColor)
        {
            var tags = adaptor.DocumentHTML.GetElementsByTagName("span");
            // Find the currently selected element and change the color back to unselectedHighlightColor if needed
            var selectedElements = tags.Cast<quavitra.IHTMLElement>().Where(
                x => ((x.style.GetAttribute("background-color", 0) ?? "").ToString().ToLowerInvariant() == selectedHighlightColor.ToLowerInvariant()));
            foreach (var element in selectedElements)
                element.style.SetAttribute("background-color", unselectedHighlightColor, 0);

            // Builds a zero-length range at pos1 so that its parent element shows which tag
            // contains that position.
            var range = CreateRange(adaptor, pos1, 0);
            var tries = 10;
            var tag = range.parentElement();
            // Steps forward one character at a time, at most 10 times, to reach a span that starts
            // just after pos1. If none is found, the method returns without colouring anything.
            while (tag.tagName.ToLowerInvariant() != "span" && tries > 0)
            {
                range.move("character", 1);
                tag = range.parentElement();
                tries--;
            }
            if (tag.tagName.ToLowerInvariant() != "span")
                return;

            tag.style.SetAttribute("background-color", selectedHighlightColor, 0);
        }

        public static void ScrollToPos(this IHtmlEditorAdaptor adaptor, int pos)
        {
            var range = CreateRange(adaptor, pos, 0);
            adaptor.ScrollIntoViewWithContext(range, 0);
        }

        public static void SetRightToLeft(this IHtmlEditorAdaptor adaptor, bool enabled)
        {
            if (adaptor.HtmlDocument2 == null || adaptor.HtmlDocument2.GetBody() == null)
                return;
            // The boolean chooses the CSS direction value, "rtl" when true and "ltr" when false.
            adaptor.HtmlDocument2.GetBody().style.SetAttribute("direction", enabled ? "rtl" : "ltr", 0);
        }

        public static void SetHtmlFont(this IHtmlEditorAdaptor adaptor, string font, int fontSize)
        {
            if (adaptor.HtmlDocument2 == null || adaptor.HtmlDocument2.GetBody() == null)
                return;
            adaptor.HtmlDocument2.GetBody().style.SetAttribute("font-family", font, 0);
            // The size is given in points, so 12 becomes "12pt".
            adaptor.HtmlDocument2.GetBody().style.SetAttribute("font-size", fontSize.ToString() + "pt", 0);
        }

        /// <summary>
        /// Creates a text range over the whole body, moves it start characters forward, and extends
        /// its end by length characters only when length is positive. A length of 0 leaves the
        /// range marking a position, which ScrollToPos and SetSelectedHighlight depend on. A null
        /// range is returned as it is.
        /// </summary>
        internal static quavitra.IHTMLTxtRange CreateRange(IHtmlEditorAdaptor htmlEditorAdaptor, int start, int length)
        {
            quavitra.IHTMLBodyElement body =
                (quavitra.IHTMLBodyElement)htmlEditorAdaptor.HtmlDocument2.GetBody();
            quavitra.IHTMLTxtRange range = body.createTextRange();

            if (range == null)
                return range;

            range.move("character", start);

            if (length > 0)
                range.moveEnd("character", length);

            return range;
        }
    }
}
