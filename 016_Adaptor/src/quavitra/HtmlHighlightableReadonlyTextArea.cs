/*
 * Shows read-only text in an embedded HTML document and can highlight a character range of it.
 * While ControlReady is false, the setters for text, font, direction and highlight store their
 * values in cached fields. When the editor reports the 'complete' ready state, OnDocumentReady
 * replays those values through the same setters and then unsubscribes from the ready event. A
 * highlight either rebuilds the body HTML with a marked span, when ShowWhitespace is on, or pastes
 * a span around a text range. The editor is disposed when the window handle is destroyed and
 * rebuilt on the next handle creation.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;


using System.Security;
using System.Text;

namespace quavitra
{
	public class HtmlHighlightableReadonlyTextArea : ContainerControl
	{
		#region Public Properties
		/// <summary>
		/// Optional hook applied to the whitespace CSS before it goes into the page; being static,
		/// it is shared by every instance and read only when a control builds its page.
		/// </summary>
		static public Func<string, string> ThemeReplaceTokens;
		#endregion

		#region Cached value members

		/// <summary>
		/// Holds only the latest highlight requested before the document was ready, since each new
		/// request overwrites it; OnDocumentReady replays it.
		/// </summary>
		protected HightLightDetails _cachedHightlight;


		#endregion

		#region Private Properties
		/// <summary>
		/// Created in CreateHtmlControl and set to null when the handle is destroyed; ControlReady
		/// treats null as not ready.
		/// </summary>
		private HtmlEditorAdaptor _htmlEditor;
		/// <summary>
		/// Keeps the last assigned text even after the control is ready, because CreateMarkedText
		/// rebuilds highlighted markup from it.
		/// </summary>
		private string _cachedText;
		private Font _cachedFont;
		private RightToLeft? _cachedRightToLeft;
		#endregion

		#region Private Fields
		/// <summary>
		/// The {0} is filled by string.Format with the whitespace CSS; the template has no other
		/// braces for Format to trip on.
		/// </summary>
		private const string _htmlPage = @"<html>
<head>	
	<style type=""text/css"">
		<!-- {0} -->
	</style>
</head>
<body id=""textbox""></body>
</body>
</html>";
		#endregion

		/// <summary>
		/// Read once, in OnDocumentReady, so a value set after the document is ready is not applied
		/// by this class.
		/// </summary>
		public string PreloadedJavascript;

		/// <summary>
		/// Initializes a new instance of the HtmlHighlightableReadonlyTextArea class.
		/// </summary>
		public HtmlHighlightableReadonlyTextArea() : base()
		{
			CreateHtmlControl();
		}


		#region Public functions
		/// <summary>
		/// Highlight text on the webpage. Use CSS to pass custom styles - from http://css-tricks.com/almanac/properties/h/highlighted/
		/// </summary>
		/// <param name="pos">The position to be highlighted</param>
		/// <param name="length">The length to be highlighted</param>
		/// <param name="color">The highlight color.</param>
		public void HighlightText(int pos, int length, string color)
		{
			// Before the document is ready the request is only stored, replacing any earlier
			// cached one.
			if (!ControlReady)
			{
				_cachedHightlight = new HightLightDetails()
				{
					Pos = pos,
					Length = length,
					Color = color
				};
				return;
			}

			// With whitespace shown the whole body is rewritten from _cachedText, so an earlier
			// highlight is dropped and only this range is marked.
			if (ShowWhitespace && !string.IsNullOrEmpty(_cachedText))
			{
				var bodyElement = GetBodyElement();
				bodyElement.innerHTML = CreateMarkedText(pos, length, color);
				return;
			}

			// Otherwise the range from CreateRange is replaced by a span wrapping its own HTML, so
			// earlier highlights stay in place.
			var buffer = CreateRange(pos, length);
			buffer.pasteHTML(string.Format("<span class='highlighted' style=\"background-color: {0};\">{1}</span>", color, buffer.htmlText));
		}

		public override string Text
		{
			get
			{
				if (ControlReady)
				{
					// Reads the rendered text of the body rather than _cachedText.
					return GetBodyElement().innerTextLegacy;
				}
					
				else
					return _cachedText ?? String.Empty;
			}
			set
			{
				// Cached even when ready, so the whitespace path of HighlightText has source text
				// to mark.
				_cachedText = value;
				if (ControlReady)
				{
					GetBodyElement().innerHTML = SecurityElement.Escape(value); // Encoding is required for text with markups like '<<data' to get displayed properly.
					// Rewriting innerHTML removes the font-face style block that was appended to
					// the body, so the block is written again.
					if (_cachedFont != null)
						WriteFontFaceBlock(_cachedFont.Name);
				}
					
			}
		}

		public override Font Font
		{
			// A cached font wins; without one the inherited font is returned.
			get { return _cachedFont ?? base.Font; }
			set
			{
				_cachedFont = value;
				if (ControlReady)
				{
					WriteFontFaceBlock(value.Name);

					// The invariant culture keeps a dot as the decimal mark, so 10.5 points
					// becomes '10.5pt' in any locale.
					GetBodyElement().style.SetFontSize(value.SizeInPoints.ToString(System.Globalization.CultureInfo.InvariantCulture) + "pt");

					/////////
					// Note - double quotes for font family names seem to completely break containing style.
					// But single quotes seem to work fine in FF in all cases.
					// See http://www.w3.org/wiki/CSS/Properties/font-family for more details.

					GetBodyElement().style.SetFontFamily("'" + value.Name + "'");
				}
			}
		}

		public void Select(int start, int length)
		{
			// A selection is a light blue highlight, so it follows the same caching and
			// replacement rules as HighlightText.
			HighlightText(start, length, "LightBlue");
		}



		public override RightToLeft RightToLeft
		{
			// Reports only a value cached before the document was ready; with nothing cached it
			// returns the enum default, RightToLeft.No.
			get { return _cachedRightToLeft.GetValueOrDefault(); }
			set
			{
				if (!ControlReady)
				{
					_cachedRightToLeft = value;
					return;
				}

				// Yes maps to RTL; No and Inherit both give LTR.
				GetBodyElement().SetAttribute("DIR", value == RightToLeft.Yes ? "RTL" : "LTR");
			}
        }

        public bool Multiline { get; set; }

		public ScrollBars ScrollBars { get; set; }

		/// <summary>
		/// Always reads false and ignores assignments.
		/// </summary>
		public bool HideSelection { get { return false; } set { } }

        /// <summary>
        /// Always returns TRUE as this is a readonly control
        /// </summary>
        public virtual bool ReadOnly { get { return true; } set { } }


		public bool ShowWhitespace { get; set; }

		#endregion

		/// <summary>
		/// The style block gets the whitespace CSS with 'font_whitespace' renamed to 'text_blue',
		/// passed through ThemeReplaceTokens when set. Readiness and HTML events are hooked before
		/// the editor is added as a child control.
		/// </summary>
		protected void CreateHtmlControl()
		{
			_htmlEditor = new HtmlEditorAdaptor()
			{
				IsDesignMode = false,
				Dock = DockStyle.Fill,
				IsContextMenuEnabled = false
			};

			var whiteSpaceCSS = new StringBuilder();
			PtxUtils.CSS.StringBuilderUtils.AppendCssForWhitespace(whiteSpaceCSS, "");
			whiteSpaceCSS.Replace("font_whitespace", "text_blue");

			var resolvedWhitespaceCSS = whiteSpaceCSS.ToString();
			if (ThemeReplaceTokens != null)
				resolvedWhitespaceCSS = ThemeReplaceTokens(resolvedWhitespaceCSS);

			var loadPage = string.Format(_htmlPage, resolvedWhitespaceCSS);

			_htmlEditor.LoadDocument(loadPage);
			_htmlEditor.ReadyStateChanged += new ReadyStateChangedHandler(HtmlHighlightableReadonlyTextArea_ReadyStateChanged);
			_htmlEditor.HtmlEvent += new HtmlEventHandler(htmlEditor_HtmlEvent);
			Controls.Add(_htmlEditor);
		}

		/// <summary>
		/// Walks the whitespace-marked copy of _cachedText. Runs from '&lt;' to '&gt;' are copied
		/// unchanged, and only characters outside them are counted, so pos and length refer to
		/// positions in the visible text. Example: for 'ab' with pos 1 and length 1, the span opens
		/// before 'b' when currPos is 1 and closes after it when currPos reaches 2.
		/// </summary>
		private string CreateMarkedText(int pos, int length, string color)
		{
			var whitespaceReplacedText = PtxUtils.AutoReplace.AutoReplaceEntry.MarkWhiteSpaceInText(_cachedText, false);

			var b = new StringBuilder();
			int currPos = 0;
			bool insideTag = false;

			for (int idx = 0; idx < whitespaceReplacedText.Length; idx++)
			{
				var currCh = whitespaceReplacedText[idx];
				if (currCh == '<')
				{
					insideTag = true;
					b.Append(currCh);
				}
				else if (currCh == '>')
				{
					insideTag = false;
					b.Append(currCh);
				}
				else if (insideTag)
				{
					b.Append(currCh);
				}
				else
				{
					if (currPos == pos)
					{
						// A zero length writes an empty span at pos; if pos is never reached, no
						// span is written.
						b.Append("<span class='highlighted' style=\"background-color: " + color + ";\">");
						if (length == 0)
							b.Append("</span>");
					}
					// Escape text to avoid possible clashes with highlight html tags.
					b.Append(SecurityElement.Escape(currCh.ToString()));

					if (currCh != '\n') // newlines do not count as positions
					{
						currPos++; 
						// The span closes right after the character that brings currPos to pos +
						// length.
						if (length > 0 && currPos == pos + length)
							b.Append("</span>");
					}
				}
			}

			return b.ToString();
		}

		void htmlEditor_HtmlEvent(object s, HtmlEventArgs e)
		{
			// Shift plus right-click offers to open the document in a browser.
			if (e.Event.EventType == "contextmenu" && e.Event.ShiftKey)
			{
				HtmlForm.ShowOpenInBrowserMenu(_htmlEditor);
			}
		}

		#region Control Ready

		/// <summary>
		/// Ready only when the editor exists, reports ready, and its document has the element with
		/// id 'textbox', which the page gives to the body.
		/// </summary>
		protected internal bool ControlReady
		{
			get
			{
				if (_htmlEditor == null)
					return false;

				if (!_htmlEditor.IsReady)
					return false;

				if (_htmlEditor.DocumentHTML == null)
					return false;

				return _htmlEditor.DocumentHTML.GetElementByID("textbox") != null;
			}
		}

		/// <summary>
		/// Returns null when the editor or its document is missing.
		/// </summary>
		protected IHTMLElement GetBodyElement()
		{
			if (_htmlEditor == null)
				return null;

			if (_htmlEditor.HtmlDocument2 == null)
				return null;

			return (IHTMLElement)_htmlEditor.HtmlDocument2.GetBody();
		}

		void HtmlHighlightableReadonlyTextArea_ReadyStateChanged(object sender, ReadyStateChangedEventArgs readyStateChangedEventArgs)
		{
			// Only the 'complete' state triggers the replay; other states are ignored.
			if (readyStateChangedEventArgs.ReadyState == "complete")
			{
				OnDocumentReady();
			}
		}

		/// <summary>
		/// Text is replayed before the highlight, because setting Text rewrites innerHTML and would
		/// erase any span written earlier; the Text setter also rewrites the font-face block.
		/// </summary>
		protected virtual void OnDocumentReady()
		{
			if (Multiline == false)
				throw new NotImplementedException();

			if (PreloadedJavascript != null)
				_htmlEditor.PreloadJavascript(PreloadedJavascript);

			// Write in any cached text values -
			if (_cachedText != null)
				Text = _cachedText;

			if (_cachedFont != null)
				Font = _cachedFont;

			if (_cachedRightToLeft != null)
				RightToLeft = _cachedRightToLeft.Value;

			if (_cachedHightlight != null)
				HighlightText(_cachedHightlight.Pos, _cachedHightlight.Length, _cachedHightlight.Color);

			// A new delegate for the same method and target compares equal, so this removes the
			// earlier subscription and the replay runs once per editor.
			_htmlEditor.ReadyStateChanged -= new ReadyStateChangedHandler(HtmlHighlightableReadonlyTextArea_ReadyStateChanged);
		}

		/// <summary>
		/// move collapses the body range and shifts it forward by start characters, then moveEnd
		/// extends it by length; a zero or negative length leaves an empty range at start.
		/// </summary>
		internal IHTMLTxtRange CreateRange(int start, int length)
		{
			var doc = _htmlEditor.HtmlDocument2;
			var body = (IHTMLBodyElement)doc.GetBody();
			var range = body.createTextRange();

			range.move("character", start);
			if (length > 0)
				range.moveEnd("character", length);

			return range;
		}
		#endregion

		#region Overrides


		protected override void OnHandleCreated(EventArgs e)
		{
			if (_htmlEditor == null) // Task Manager, or some other application, can destroy our control, after
				CreateHtmlControl(); // which user cannot reinvoke this control, as the HTML window handle is rendered NULL.

			base.OnHandleCreated(e);
		}

		protected override void OnHandleDestroyed(EventArgs e)
		{
			// Disposing and clearing the editor lets OnHandleCreated build a new one when a handle
			// is created again.
			_htmlEditor.Dispose();
			_htmlEditor = null;
			base.OnHandleDestroyed(e);
		}

		#endregion

		/// <summary>
		/// Removes any earlier block with id 'inlineFontFaceStyle' from the body, then appends a
		/// new one holding font-face CSS built from the font name and the names of all installed
		/// font families.
		/// </summary>
		internal void WriteFontFaceBlock(string fontname)
		{
			var fontFaceElement = _htmlEditor.DocumentHTML.GetElementByID("inlineFontFaceStyle");
			if (fontFaceElement != null)
			{
				((IHTMLDOMNode)_htmlEditor.HtmlDocument2.GetBody()).removeChild((IHTMLDOMNode)fontFaceElement);
			}

			var fontCss = new StringBuilder();
			fontCss.Append("<style id='inlineFontFaceStyle'>");
			PtxUtils.CSS.StringBuilderUtils.AppendCssFontFace(fontCss, fontname, FontFamily.Families.Select(x=>x.Name));
			fontCss.Append("</style>");

			_htmlEditor.HtmlDocument2.GetBody().innerHTML += fontCss.ToString();

		}

		#region HightLight details
		/// <summary>
		/// Plain holder for a highlight request cached until the document is ready.
		/// </summary>
		protected class HightLightDetails
		{
			public int Pos;
			public int Length;
			public string Color;
		}
		#endregion
	}
}
