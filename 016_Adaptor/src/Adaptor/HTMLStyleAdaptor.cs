/*
 * Exposes one Gecko HTML element's inline style through IHTMLStyle. Most implemented accessors
 * read or write one CSS property by name on the element's Style declaration, turning object
 * arguments into text with ToString(). SetAttribute and GetAttribute work differently: they parse
 * the raw "style" attribute text with ParseStyleAttributes, change or look up one entry, and
 * SetAttribute writes the whole text back with WriteStyleAttributes. Setting "zoom" through
 * SetAttribute also applies a full zoom to the editor's focused browser.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using quavitra;
using Gecko;

namespace Adaptor
{
	/// <summary>
	/// Follows the adaptor pattern
	/// </summary>
	public class HTMLStyleAdaptor : IHTMLStyle
	{
		/// <summary>
		/// The editor is used here only to reach the focused browser's content viewer when a zoom
		/// value is set.
		/// </summary>
		internal FirefoxHtmlEditor m_firefoxHtmlEditor;
		/// <summary>
		/// Every style read and write in this class goes to this element.
		/// </summary>
		internal GeckoHtmlElement m_wrappedElement;

		public HTMLStyleAdaptor(FirefoxHtmlEditor adaptor, GeckoHtmlElement wrappedElement)
		{
			m_firefoxHtmlEditor = adaptor;
			m_wrappedElement = wrappedElement;
		}

		public void SetFontFamily(string p)
		{
			// The family string is stored as given, so a list such as "Arial, sans-serif" passes
			// through unchanged.
			m_wrappedElement.Style.SetPropertyValue("font-family", p);
		}

		public string GetFontFamily()
		{
			// An unset or empty property comes back as null rather than "", so callers can test
			// for null alone.
			var prop = m_wrappedElement.Style.GetPropertyValue("font-family");
			if (!String.IsNullOrEmpty(prop))
				return prop;
			return null;
		}

		public void SetFontStyle(string p)
		{
			throw new NotImplementedException();
		}

		public string GetFontStyle()
		{
			throw new NotImplementedException();
		}

		public void SetFontObject(string p)
		{
			throw new NotImplementedException();
		}

		public string GetFontObject()
		{
			throw new NotImplementedException();
		}

		public void SetFontWeight(string p)
		{
			// Keywords such as "bold" and numeric weights such as "700" are both passed through as
			// text.
			m_wrappedElement.Style.SetPropertyValue("font-weight", p);
		}

		public string GetFontWeight()
		{
			// As with the font family, an empty value is mapped to null.
			var prop = m_wrappedElement.Style.GetPropertyValue("font-weight");
			if (!String.IsNullOrEmpty(prop))
				return prop;
			return null;
		}

		public void SetFontSize(object p)
		{
			// The size is stored as p.ToString(). An int 12 becomes "12" with no unit, and a null
			// argument throws NullReferenceException.
			m_wrappedElement.Style.SetPropertyValue("font-size", p.ToString());
		}

		public object GetFontSize()
		{
			// The return value is the property text, not a number, even though the signature
			// returns object.
			var prop = m_wrappedElement.Style.GetPropertyValue("font-size");
			if (!String.IsNullOrEmpty(prop))
				return prop;
			return null;
		}

		public void SetFont(string p)
		{
			throw new NotImplementedException();
		}

		public string GetFont()
		{
			throw new NotImplementedException();
		}

		public void SetColor(object p)
		{
			// The colour is stored as p.ToString(), so a string such as "#ff0000" is written
			// unchanged.
			m_wrappedElement.Style.SetPropertyValue("color", p.ToString());
		}

		public object GetColor()
		{
			// An empty colour value reads back as null.
			var prop = m_wrappedElement.Style.GetPropertyValue("color");
			if (!String.IsNullOrEmpty(prop))
				return prop;
			return null;
		}

		public void SetBackground(string p)
		{
			throw new NotImplementedException();
		}

		public string GetBackground()
		{
			throw new NotImplementedException();
		}

		public void SetBackgroundColor(object p)
		{
			// The value is converted with ToString() before it is stored, as for SetColor.
			m_wrappedElement.Style.SetPropertyValue("background-color", p.ToString());
		}

		public object GetBackgroundColor()
		{
			// An empty background colour reads back as null.
			var prop = m_wrappedElement.Style.GetPropertyValue("background-color");
			if (!String.IsNullOrEmpty(prop))
				return prop;
			return null;
		}

		public void SetBackgroundImage(string p)
		{
			throw new NotImplementedException();
		}

		public string GetBackgroundImage()
		{
			throw new NotImplementedException();
		}

		public void SetBackgroundRepeat(string p)
		{
			throw new NotImplementedException();
		}

		public string GetBackgroundRepeat()
		{
			throw new NotImplementedException();
		}

		public void SetBackgroundAttachment(string p)
		{
			throw new NotImplementedException();
		}

		public string GetBackgroundAttachment()
		{
			throw new NotImplementedException();
		}

		public void SetBackgroundPosition(string p)
		{
			throw new NotImplementedException();
		}

		public string GetBackgroundPosition()
		{
			throw new NotImplementedException();
		}

		public void SetBackgroundPositionX(object p)
		{
			throw new NotImplementedException();
		}

		public object GetBackgroundPositionX()
		{
			throw new NotImplementedException();
		}

		public void SetBackgroundPositionY(object p)
		{
			throw new NotImplementedException();
		}

		public object GetBackgroundPositionY()
		{
			throw new NotImplementedException();
		}

		public void SetWordSpacing(object p)
		{
			throw new NotImplementedException();
		}

		public object GetWordSpacing()
		{
			throw new NotImplementedException();
		}

		public void SetLetterSpacing(object p)
		{
			throw new NotImplementedException();
		}

		public object GetLetterSpacing()
		{
			throw new NotImplementedException();
		}

		public void SetTextDecoration(string p)
		{
			throw new NotImplementedException();
		}

		public string GetTextDecoration()
		{
			throw new NotImplementedException();
		}

		public void SetTextDecorationNone(bool p)
		{
			throw new NotImplementedException();
		}

		public bool GetTextDecorationNone()
		{
			throw new NotImplementedException();
		}

		public void SetTextDecorationUnderline(bool p)
		{
			throw new NotImplementedException();
		}

		public bool GetTextDecorationUnderline()
		{
			throw new NotImplementedException();
		}

		public void SetTextDecorationOverline(bool p)
		{
			throw new NotImplementedException();
		}

		public bool GetTextDecorationOverline()
		{
			throw new NotImplementedException();
		}

		public void SetTextDecorationLineThrough(bool p)
		{
			throw new NotImplementedException();
		}

		public bool GetTextDecorationLineThrough()
		{
			throw new NotImplementedException();
		}

		public void SetTextDecorationBlink(bool p)
		{
			throw new NotImplementedException();
		}

		public bool GetTextDecorationBlink()
		{
			throw new NotImplementedException();
		}

		public void SetVerticalAlign(object p)
		{
			throw new NotImplementedException();
		}

		public object GetVerticalAlign()
		{
			throw new NotImplementedException();
		}

		public void SetTextTransform(string p)
		{
			throw new NotImplementedException();
		}

		public string GetTextTransform()
		{
			throw new NotImplementedException();
		}

		public void SetTextAlign(string p)
		{
			m_wrappedElement.Style.SetPropertyValue("text-align", p);
		}

		public string GetTextAlign()
		{
			// Unlike the font and colour getters, this returns the property text as it is, with no
			// empty-to-null mapping.
			return m_wrappedElement.Style.GetPropertyValue("text-align");
		}

		public void SetTextIndent(object p)
		{
			throw new NotImplementedException();
		}

		public object GetTextIndent()
		{
			throw new NotImplementedException();
		}

		public void SetLineHeight(object p)
		{
			// ToString() on a double uses the current culture, so 1.5 can be written as "1,5"
			// where a comma is the decimal separator.
			m_wrappedElement.Style.SetPropertyValue("line-height", p.ToString());
		}

		public object GetLineHeight()
		{
			// The raw property text is returned; an unset value is not turned into null.
			return m_wrappedElement.Style.GetPropertyValue("line-height");
		}

		public void SetMarginTop(object p)
		{
			// Each margin setter stores p.ToString(), so a unit must be part of the argument, as
			// in "10px".
			m_wrappedElement.Style.SetPropertyValue("margin-top", p.ToString());
		}

		public object GetMarginTop()
		{
			// The margin getters return the raw property text without parsing it into a number.
			return m_wrappedElement.Style.GetPropertyValue("margin-top");
		}

		public void SetMarginRight(object p)
		{
			m_wrappedElement.Style.SetPropertyValue("margin-right", p.ToString());
		}

		public object GetMarginRight()
		{
			return m_wrappedElement.Style.GetPropertyValue("margin-right");
		}

		public void SetMarginBottom(object p)
		{
			m_wrappedElement.Style.SetPropertyValue("margin-bottom", p.ToString());
		}

		public object GetMarginBottom()
		{
			return m_wrappedElement.Style.GetPropertyValue("margin-bottom");
		}

		public void SetMarginLeft(object p)
		{
			m_wrappedElement.Style.SetPropertyValue("margin-left", p.ToString());
		}

		public object GetMarginLeft()
		{
			return m_wrappedElement.Style.GetPropertyValue("margin-left");
		}

		public void SetMargin(string p)
		{
			throw new NotImplementedException();
		}

		public string GetMargin()
		{
			throw new NotImplementedException();
		}

		public void SetPaddingTop(object p)
		{
			throw new NotImplementedException();
		}

		public object GetPaddingTop()
		{
			throw new NotImplementedException();
		}

		public void SetPaddingRight(object p)
		{
			throw new NotImplementedException();
		}

		public object GetPaddingRight()
		{
			throw new NotImplementedException();
		}

		public void SetPaddingBottom(object p)
		{
			throw new NotImplementedException();
		}

		public object GetPaddingBottom()
		{
			throw new NotImplementedException();
		}

		public void SetPaddingLeft(object p)
		{
			throw new NotImplementedException();
		}

		public object GetPaddingLeft()
		{
			throw new NotImplementedException();
		}

		public void SetPadding(string p)
		{
			throw new NotImplementedException();
		}

		public string GetPadding()
		{
			throw new NotImplementedException();
		}

		public void SetBorder(string p)
		{
			// "border" is a shorthand, so one call can set width, style and colour together, as in
			// "1px solid black".
			m_wrappedElement.Style.SetPropertyValue("border", p.ToString());
		}

		public string GetBorder()
		{
			throw new NotImplementedException();
		}

		public void SetBorderTop(string p)
		{
			throw new NotImplementedException();
		}

		public string GetBorderTop()
		{
			throw new NotImplementedException();
		}

		public void SetBorderRight(string p)
		{
			throw new NotImplementedException();
		}

		public string GetBorderRight()
		{
			throw new NotImplementedException();
		}

		public void SetBorderBottom(string p)
		{
			throw new NotImplementedException();
		}

		public string GetBorderBottom()
		{
			throw new NotImplementedException();
		}

		public void SetBorderLeft(string p)
		{
			throw new NotImplementedException();
		}

		public string GetBorderLeft()
		{
			throw new NotImplementedException();
		}

		public void SetBorderColor(string p)
		{
			throw new NotImplementedException();
		}

		public string GetBorderColor()
		{
			throw new NotImplementedException();
		}

		public void SetBorderTopColor(object p)
		{
			throw new NotImplementedException();
		}

		public object GetBorderTopColor()
		{
			throw new NotImplementedException();
		}

		public void SetBorderRightColor(object p)
		{
			throw new NotImplementedException();
		}

		public object GetBorderRightColor()
		{
			throw new NotImplementedException();
		}

		public void SetBorderBottomColor(object p)
		{
			throw new NotImplementedException();
		}

		public object GetBorderBottomColor()
		{
			throw new NotImplementedException();
		}

		public void SetBorderLeftColor(object p)
		{
			throw new NotImplementedException();
		}

		public object GetBorderLeftColor()
		{
			throw new NotImplementedException();
		}

		public void SetBorderWidth(string p)
		{
			throw new NotImplementedException();
		}

		public string GetBorderWidth()
		{
			throw new NotImplementedException();
		}

		public void SetBorderTopWidth(object p)
		{
			throw new NotImplementedException();
		}

		public object GetBorderTopWidth()
		{
			throw new NotImplementedException();
		}

		public void SetBorderRightWidth(object p)
		{
			throw new NotImplementedException();
		}

		public object GetBorderRightWidth()
		{
			throw new NotImplementedException();
		}

		public void SetBorderBottomWidth(object p)
		{
			throw new NotImplementedException();
		}

		public object GetBorderBottomWidth()
		{
			throw new NotImplementedException();
		}

		public void SetBorderLeftWidth(object p)
		{
			throw new NotImplementedException();
		}

		public object GetBorderLeftWidth()
		{
			throw new NotImplementedException();
		}

		public void SetBorderStyle(string p)
		{
			throw new NotImplementedException();
		}

		public string GetBorderStyle()
		{
			throw new NotImplementedException();
		}

		public void SetBorderTopStyle(string p)
		{
			throw new NotImplementedException();
		}

		public string GetBorderTopStyle()
		{
			throw new NotImplementedException();
		}

		public void SetBorderRightStyle(string p)
		{
			throw new NotImplementedException();
		}

		public string GetBorderRightStyle()
		{
			throw new NotImplementedException();
		}

		public void SetBorderBottomStyle(string p)
		{
			throw new NotImplementedException();
		}

		public string GetBorderBottomStyle()
		{
			throw new NotImplementedException();
		}

		public void SetBorderLeftStyle(string p)
		{
			throw new NotImplementedException();
		}

		public string GetBorderLeftStyle()
		{
			throw new NotImplementedException();
		}

		public void SetWidth(object p)
		{
			// An int width such as 100 is written as "100" with no unit appended.
			m_wrappedElement.Style.SetPropertyValue("width", p.ToString());
		}

		public object GetWidth()
		{
			// An empty width reads back as null.
			var prop = m_wrappedElement.Style.GetPropertyValue("width");
			if (!String.IsNullOrEmpty(prop))
				return prop;
			return null;
		}

		public void SetHeight(object p)
		{
			m_wrappedElement.Style.SetPropertyValue("height", p.ToString());
		}

		public object GetHeight()
		{
			// An empty height reads back as null, the same as width.
			var prop = m_wrappedElement.Style.GetPropertyValue("height");
			if (!String.IsNullOrEmpty(prop))
				return prop;
			return null;
		}

		public void SetStyleFloat(string p)
		{
			throw new NotImplementedException();
		}

		public string GetStyleFloat()
		{
			throw new NotImplementedException();
		}

		public void SetClear(string p)
		{
			throw new NotImplementedException();
		}

		public string GetClear()
		{
			throw new NotImplementedException();
		}

		public void SetDisplay(string p)
		{
			// The display value is stored as given, such as "none" or "block".
			m_wrappedElement.Style.SetPropertyValue("display", p);
		}

		public string GetDisplay()
		{
			return m_wrappedElement.Style.GetPropertyValue("display");
		}

		public void SetVisibility(string p)
		{
			m_wrappedElement.Style.SetPropertyValue("visibility", p);
		}

		public string GetVisibility()
		{
			// Visibility is returned unfiltered, so an unset value is not mapped to null.
			return m_wrappedElement.Style.GetPropertyValue("visibility");
		}

		public void SetListStyleType(string p)
		{
			throw new NotImplementedException();
		}

		public string GetListStyleType()
		{
			throw new NotImplementedException();
		}

		public void SetListStylePosition(string p)
		{
			throw new NotImplementedException();
		}

		public string GetListStylePosition()
		{
			throw new NotImplementedException();
		}

		public void SetListStyleImage(string p)
		{
			throw new NotImplementedException();
		}

		public string GetListStyleImage()
		{
			throw new NotImplementedException();
		}

		public void SetListStyle(string p)
		{
			throw new NotImplementedException();
		}

		public string GetListStyle()
		{
			throw new NotImplementedException();
		}

		public void SetWhiteSpace(string p)
		{
			throw new NotImplementedException();
		}

		public string GetWhiteSpace()
		{
			throw new NotImplementedException();
		}

		public void SetTop(object p)
		{
			// The value is stored as p.ToString(), in the same way as the margin setters.
			m_wrappedElement.Style.SetPropertyValue("top", p.ToString());
		}

		public object GetTop()
		{
			return m_wrappedElement.Style.GetPropertyValue("top");
		}

		public void SetLeft(object p)
		{
			m_wrappedElement.Style.SetPropertyValue("left", p.ToString());
		}

		public object GetLeft()
		{
			// The raw text of "left" is returned, unit included, such as "20px".
			return m_wrappedElement.Style.GetPropertyValue("left");
		}

		public string GetPosition()
		{
			throw new NotImplementedException();
		}

		public void SetZIndex(object p)
		{
			throw new NotImplementedException();
		}

		public object GetZIndex()
		{
			throw new NotImplementedException();
		}

		public void SetOverflow(string p)
		{
			throw new NotImplementedException();
		}

		public string GetOverflow()
		{
			throw new NotImplementedException();
		}

		public void SetPageBreakBefore(string p)
		{
			throw new NotImplementedException();
		}

		public string GetPageBreakBefore()
		{
			throw new NotImplementedException();
		}

		public void SetPageBreakAfter(string p)
		{
			throw new NotImplementedException();
		}

		public string GetPageBreakAfter()
		{
			throw new NotImplementedException();
		}

		public void SetCssText(string p)
		{
			throw new NotImplementedException();
		}

		public string GetCssText()
		{
			throw new NotImplementedException();
		}

		public void SetPixelTop(int p)
		{
			throw new NotImplementedException();
		}

		public int GetPixelTop()
		{
			throw new NotImplementedException();
		}

		public void SetPixelLeft(int p)
		{
			throw new NotImplementedException();
		}

		public int GetPixelLeft()
		{
			throw new NotImplementedException();
		}

		public void SetPixelWidth(int p)
		{
			throw new NotImplementedException();
		}

		public int GetPixelWidth()
		{
			throw new NotImplementedException();
		}

		public void SetPixelHeight(int p)
		{
			throw new NotImplementedException();
		}

		public int GetPixelHeight()
		{
			throw new NotImplementedException();
		}

		public void SetPosTop(float p)
		{
			// The float is written with no unit and in the current culture's format, so 12.5
			// becomes "12.5" or "12,5".
			m_wrappedElement.Style.SetPropertyValue("Top", p.ToString());
		}

		/// <summary>
		/// Missing or non-numeric values read as 0; a trailing unit such as the "px" of "12px" is
		/// dropped before parsing.
		/// </summary>
		public float GetPosTop()
		{
			string top = m_wrappedElement.Style.GetPropertyValue("Top");
			if (String.IsNullOrEmpty(top))
				return 0;
			// Only trailing letters and '%' are removed. For example " 12.5em " becomes "12.5",
			// and "auto" becomes "", which then fails to parse and yields 0.
			top = top.Trim().TrimEnd("abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ%".ToCharArray());
			float value;
			// Single.TryParse uses the current culture, matching the ToString() formatting in
			// SetPosTop.
			if (!Single.TryParse(top, out value))
				return 0;
			return value;
		}

		public void SetPosLeft(float p)
		{
			throw new NotImplementedException();
		}

		public float GetPosLeft()
		{
			throw new NotImplementedException();
		}

		public void SetPosWidth(float p)
		{
			throw new NotImplementedException();
		}

		public float GetPosWidth()
		{
			throw new NotImplementedException();
		}

		public void SetPosHeight(float p)
		{
			throw new NotImplementedException();
		}

		public float GetPosHeight()
		{
			throw new NotImplementedException();
		}

		public void SetCursor(string p)
		{
			throw new NotImplementedException();
		}

		public string GetCursor()
		{
			throw new NotImplementedException();
		}

		public void SetClip(string p)
		{
			throw new NotImplementedException();
		}

		public string GetClip()
		{
			throw new NotImplementedException();
		}

		public void SetFilter(string p)
		{
			throw new NotImplementedException();
		}

		public string GetFilter()
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Turns inline style text into a name-to-value map. For example "Color: red;
		/// font-size:12px" gives {"color":"red", "font-size":"12px"}. Names are trimmed and
		/// lower-cased; values are trimmed but keep their case. Null or empty input gives an empty
		/// map.
		/// </summary>
		internal Dictionary<string, string> ParseStyleAttributes(string style)
		{
			var ret = new Dictionary<string, string>();
			if (String.IsNullOrEmpty(style))
				return ret;

			// RemoveEmptyEntries drops the empty pieces left by ";;" or a trailing ';'.
			// Whitespace-only pieces still get through and are skipped by the colon check below.
			var arr = style.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
			foreach (var str in arr)
			{
				if (String.IsNullOrEmpty(str) || !str.Contains(':'))
					continue;

				string[] attribute = str.Split(new[] { ':' }, 2);
				// Only the first colon separates name and value; a value may contain further colons.
				if (attribute.Length != 2)
					continue;

				// If the same property appears twice after lower-casing, e.g.
				// "color:red;COLOR:blue", the later value is kept.
				ret[attribute[0].ToLowerInvariant().Trim()] = attribute[1].Trim();
			}

			return ret;
		}

		/// <summary>
		/// Writes each entry as "name:value;" with no spaces. For example a map holding color=red
		/// and zoom=2 gives "color:red;zoom:2;". An empty map gives "".
		/// </summary>
		internal string WriteStyleAttributes(Dictionary<string, string> attributes)
		{
			var ret = new StringBuilder();

			foreach (string key in attributes.Keys)
				ret.Append(String.Format("{0}:{1};", key, attributes[key]));

			return ret.ToString();
		}

		/// <summary>
		/// This is a read-modify-write of the whole style attribute. Entries that are not changed
		/// are also rewritten into the compact form produced by WriteStyleAttributes.
		/// </summary>
		public void SetAttribute(string strAttributeName, object AttributeValue, int lFlags)
		{
			var styleAttr = m_wrappedElement.GetAttribute("style");
			var attributes = ParseStyleAttributes(styleAttr);

			// The name is lower-cased to match the parsed keys, and the value is stored in its
			// culture-invariant string form.
			attributes[strAttributeName.ToLowerInvariant()] = Convert.ToString(AttributeValue, CultureInfo.InvariantCulture);
			// Any zoom value is checked before the attribute is written back. If the value is
			// rejected, the element's style stays as it was.
			if (strAttributeName.ToLowerInvariant() == "zoom")
			{
				double zoomVal;
				// Only a plain decimal passes. "1.5" is accepted; "150%" fails on the '%'; "-1", "
				// 2" and "1e2" fail because AllowDecimalPoint allows no sign, surrounding
				// whitespace or exponent.
				if (attributes["zoom"].Contains('%') || !Double.TryParse(attributes["zoom"], NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out zoomVal) || zoomVal < 0)
					throw new NotImplementedException(String.Format("Non Firefox CSS style zoom emulation doesn't support this value: {0}.", AttributeValue));

				// The zoom is applied to the whole content viewer of the focused browser, not just
				// to this element, and it is also kept in the style text.
				Xpcom.QueryInterface<nsIDocShell>(m_firefoxHtmlEditor.WebBrowserFocus).GetContentViewerAttribute().SetFullZoomAttribute((float)zoomVal);
			}

			m_wrappedElement.SetAttribute("style", WriteStyleAttributes(attributes));
		}

		/// <summary>
		/// Looks up a name case-insensitively in the parsed style text and returns null when it is
		/// absent. For example "Color:Red" queried with "COLOR" gives "Red".
		/// </summary>
		internal string GetAttributeValue(string style, string strAttributeName)
		{
			var attributes = ParseStyleAttributes(style);
			if (attributes.Keys.Contains(strAttributeName.ToLowerInvariant()))
				return attributes[strAttributeName.ToLowerInvariant()];

			return null;
		}

		public object GetAttribute(string strAttributeName, int lFlags)
		{
			// The value comes from the raw style attribute, not from computed style, so a value
			// set only in a style sheet is not seen.
			var styleAttr = m_wrappedElement.GetAttribute("style");
			return GetAttributeValue(styleAttr, strAttributeName);
		}

		public bool RemoveAttribute(string strAttributeName, int lFlags)
		{
			throw new NotImplementedException();
		}
	}
}
