/*
 * Renders tooltips off-screen in one shared Gecko browser and captures them as images. SetHtml
 * clears the body, creates a span with a fixed id, fills it with text and styles it with the given
 * font, colours and direction. It also starts a PerformAfterPaint watcher whose callback raises
 * ToolTipReady. Callers then use GetSize and GetOffset to find the tip's box, padding included,
 * and pass them to GetImage, which returns null until that watcher reports completion. All state
 * is static, so each SetHtml call replaces the previous tooltip.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using Gecko;
using Gecko.DOM;
using PtxUtils.Text;
using PtxUtils.UI;

namespace Adaptor
{
	/// <summary>
	/// Contains methods to set html tooltip.
	/// </summary>
	public static class HtmlToolTip
	{
		/// <summary>
		/// A fixed id lets GetToolTipElement find the same span on later calls.
		/// </summary>
		private const string ToolTipId = "htmlTooltip_9469bf1f-2442-490b-9601-c50992b21db6";
		private const int browserControlWidth = 300;
		private const int padding = 4;

		private static GeckoWebBrowser _browser;
		private static quavitra.PerformAfterPaint _performAfterPaint;

		static HtmlToolTip()
		{
			// Reading Handle makes the control create its window handle; the browser is then sized
			// to 300 by 500 pixels and given an empty page.
			_browser = new GeckoWebBrowser();
			IntPtr handle = _browser.Handle;
			_browser.Width = browserControlWidth;
			_browser.Height = 500;
			_browser.LoadHtml("<html><body></body></html>", "file://tooltip.html");
		}

		/// <summary>
		/// Starts with an empty handler, so raising the event never needs a null check.
		/// </summary>
		public static event ToolTipReadyHandler ToolTipReady = () => { };

		/// <param name="tooltipText">Text to be displayed in html tooltip</param>
		/// <param name="tooltipFont">Font to be applied on the text of tooltip</param>
		/// <param name="rtl">Sets direction of flow of text to RTL, if true</param>
		/// <param name="backColor">Background color of the tooltip</param>
		public static void SetHtml(string tooltipText, Font tooltipFont, bool rtl, Color backColor)
		{
			if (tooltipText == null)
				return;

			_performAfterPaint = new quavitra.PerformAfterPaint(_browser.Window, () => { ToolTipReady(); });
			// Clearing the body removes the old span, so GetToolTipElement creates a fresh one.
			_browser.Document.Body.InnerHtml = string.Empty;
			GeckoWebBrowser browser = _browser;
			var tipElement = GetToolTipElement(browser);
			// RTL is turned off when no character satisfies IsRandALCat, in which case
			// FirstOrDefault returns '\0'; empty text also turns it off.
			if (rtl && tooltipText.FirstOrDefault(c => c.IsRandALCat()) == '\0')
				rtl = false;
			SetTextContent(_browser, tipElement, tooltipText);
			string rgbaBackColor = backColor.ConvertToRgbString();
			SetElementAttributes(_browser, tipElement, tooltipFont, rtl, rgbaBackColor);
			GeckoStyle style = browser.Document.Body.Style;
			style.SetPropertyValue("direction", rtl ? "rtl" : "ltr");
		}

		/// <returns>Returns size of tooltip, height includes padding in both top and bottom direction</returns>
		public static Size GetSize()
		{
			GeckoHtmlElement element = GetToolTipElement(_browser);
			if (element == null)
				return new Size();
			// Adds 4 pixels of padding on each side, e.g. a 100 by 20 span gives 108 by 28.
			return new Size(element.OffsetWidth + (2 * padding), element.OffsetHeight + (2 * padding));
		}

		/// <returns>Returns offset of tooltip</returns>
		public static Point GetOffset()
		{
			GeckoHtmlElement element = GetToolTipElement(_browser);
			if (element == null)
				return new Point();
			// Half the difference between the root and body sizes gives the body margin on one
			// side.
			int dxHalfMargin = (_browser.Document.Body.Parent.OffsetWidth - _browser.Document.Body.OffsetWidth) / 2;
			int dyHalfMargin = (_browser.Document.Body.Parent.OffsetHeight - _browser.Document.Body.OffsetHeight) / 2;
			int x = dxHalfMargin;
			int y = dyHalfMargin;
			// For RTL, the span sits against the right edge of the 300-pixel control, so x is
			// measured back from there.
			if (element.OwnerDocument.Body.Style.GetPropertyValue("direction") == "rtl")
				x = browserControlWidth - dxHalfMargin - (element.OffsetWidth);
			// Subtracting the padding shifts the capture to match the padded size from GetSize.
			return new Point(x - padding, y - padding);
		}

		public static Image GetImage(Point offset, Size size)
		{
			if (!_performAfterPaint.Complete)
				return null;
			ImageCreator imageCreator = new ImageCreator(_browser);
			// Captures the canvas region at offset with the given size as PNG bytes.
			byte[] tooltipImage = imageCreator.CanvasGetPngImage((uint)offset.X, (uint)offset.Y,
																	(uint)size.Width, (uint)size.Height);
			return Image.FromStream(new MemoryStream(tooltipImage));
		}

		private static GeckoHtmlElement GetToolTipElement(GeckoWebBrowser browser)
		{
			GeckoHtmlElement element = browser.Document.GetHtmlElementById(ToolTipId);
			if (element == null)
			{
				// Created on first use, or after SetHtml has cleared the body.
				element = browser.Document.CreateHtmlElement("span");
				element.SetAttribute("id", ToolTipId);
				browser.Document.Body.AppendChild(element);
			}
			return element;
		}

		/// <summary>
		/// Reuses the first child's text when there is one, else appends a new text node; setting
		/// text content means markup in the text is shown, not parsed.
		/// </summary>
		private static void SetTextContent(GeckoWebBrowser browser, GeckoHtmlElement element, string text)
		{
			if (element.FirstChild != null)
			{
				element.FirstChild.TextContent = text;
				return;
			}
			GeckoTextNode textNode = browser.Document.CreateTextNode(text);
			element.AppendChild(textNode);
		}

		private static void SetElementAttributes(GeckoWebBrowser browser, GeckoHtmlElement element, Font font, bool rtl, string color)
		{
			GeckoStyle style = element.Style;
			style.SetPropertyValue("visibility", "visible");
			style.SetPropertyValue("color", "rgb(0, 0, 0)");
			style.SetPropertyValue("opacity", "1.0");
			style.SetPropertyValue("max-width", browserControlWidth.ToString() + "px");
			style.SetPropertyValue("direction", rtl ? "rtl" : "ltr");
			style.SetPropertyValue("font-family", font.Name);
			// The invariant culture keeps a decimal point in sizes such as 9.75pt whatever the
			// locale.
			style.SetPropertyValue("font-size", string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}pt", font.SizeInPoints));
			style.SetPropertyValue("background-color", color);
			browser.Document.Body.Style.SetPropertyValue("padding", "1px");
			browser.Document.Body.Style.SetPropertyValue("background-color", color);
			// pre-wrap keeps line breaks and runs of spaces in the tip while still wrapping at the
			// 300-pixel max width.
			browser.Document.Body.Style.SetPropertyValue("white-space", "pre-wrap");
		}
	}
}
