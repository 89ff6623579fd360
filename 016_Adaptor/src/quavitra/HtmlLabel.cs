/*
 * Shows text or markup in an embedded HTML document, styled to clip, show an ellipsis or size
 * itself to the text. OnLayout fills the page's WHITESPACECSS and BACKCOLOR placeholders and loads
 * the page until the label is ready. OnControlReady then replays cached text and font, sets the
 * container width and picks its CSS class. Once IsLabelReady is true, Text and Font write straight
 * into the container element; Text writes refresh the tooltip, and both refresh the size when
 * AutoSize is on.
 */
using System;
using System.Drawing;
using System.Security;
using System.Text;
using System.Windows.Forms;
using PtxUtils.AutoReplace;

namespace quavitra
{
	public class HtmlLabel : HtmlBaseControl
	{
		/// <summary>
		/// Ready when the editor exists, its document has loaded, and the element with id
		/// 'textContainer' is found.
		/// </summary>
		protected bool IsLabelReady
		{
			get
			{
				return _htmlEditor != null && _htmlEditor.IsDocumentLoaded && GetTextContainerElement() != null;
			}
		}

		protected string _cachedText;
		protected Font _cachedFont;
		private ToolTip _toolTip;
		private string tooltipText;
		/// <summary>
		/// Static hook shared by all labels, applied to the whitespace CSS before it replaces
		/// WHITESPACECSS.
		/// </summary>
		static public Func<string, string> ThemeReplaceTokens;
		private bool showWhitespace;

		/// <summary>
		/// Write-only; when unset, the tooltip falls back to the current Text.
		/// </summary>
		public string ToolTipText
		{ set { tooltipText = value; } }

		/// <summary>
		/// BACKCOLOR and WHITESPACECSS are placeholders filled in OnLayout; the container starts
		/// with the ellipsis class.
		/// </summary>
		private string _htmlPage = @"<html>
				<head>
				<style>
					body.fillpage
					{
						width: 100%; 
						height: 100%; 
						padding: 0 0 0 0; 
						margin: 0 0 0 0;
						background-color: BACKCOLOR;
                        overflow: hidden;
					}
                    div.overflowclip
                    {
                        font-family: Arial, sans-serif;
                        text-overflow: clip;
                        white-space: nowrap;
                        width:100%; 
                        overflow:hidden;
                    }
                    div.overflowellipsis
                    {   
                        font-family: Arial, sans-serif;
                        text-overflow: ellipsis;
                        white-space: nowrap;
                        width:100%;
                        overflow:hidden; 
                    }
                    div.autosize
                    {
						font-family: Arial, sans-serif;
                        width: 100%;
                    }
                    WHITESPACECSS
				</style>
				</head>
				<body contentEditable=""false"" class=""fillpage"" tabindex=""-1""><div id=""textContainer"" class=""overflowellipsis""></div></body></html>";

		public HtmlLabel()
		{
			_toolTip = new ToolTip();

			if (_htmlEditor != null)
			{
				_htmlEditor.HtmlEvent += new HtmlEventHandler(htmlEditor_HtmlEvent);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (_toolTip != null)
					_toolTip.Dispose();
			}
			base.Dispose(disposing);
		}

		protected override void OnLayout(LayoutEventArgs e)
		{
			base.OnLayout(e);
			// Once the label is ready, later layouts no longer reload the page.
			if (IsLabelReady)
				return;

			var whiteSpaceCSS = new StringBuilder();
			PtxUtils.CSS.StringBuilderUtils.AppendCssForWhitespace(whiteSpaceCSS, "");

			var resolvedWhitespaceCSS = whiteSpaceCSS.ToString();
			if (ThemeReplaceTokens != null)
				resolvedWhitespaceCSS = ThemeReplaceTokens(resolvedWhitespaceCSS);

			// The replacement is stored back into _htmlPage, so after the first pass the
			// placeholders are gone and later loads reuse the page filled with the first back
			// color.
			_htmlPage = _htmlPage.Replace("WHITESPACECSS", resolvedWhitespaceCSS)
				.Replace("BACKCOLOR", PtxUtils.UI.Colors.ConvertToRgbString(this.BackColor));

			_htmlEditor.LoadDocument(_htmlPage);
		}

		protected override HtmlEditorAdaptor CreateHtmlEditorAdaptor()
		{
			return new HtmlEditorAdaptor()
			{
				IsDesignMode = false,
				Dock = DockStyle.Fill,
				IsContextMenuEnabled = false
			};
		}

		protected override void OnControlReady()
		{
			if (_cachedText != null)
				Text = _cachedText;

			if (_cachedFont != null)
				Font = _cachedFont;

			_htmlEditor.Width = this.Width;
			_htmlEditor.Height = this.Height;

			// The container gets the control's width in pixels only when it is positive; a width
			// of 120 becomes '120px'.
			if (this.Width > 0)
				GetTextContainerElement().style.SetWidth(string.Format("{0}px", this.Width));


			// AutoSize takes priority. With neither AutoSize nor AutoEllipsis the text is clipped;
			// otherwise the ellipsis class from the page stays.
			if (this.AutoSize)
				GetTextContainerElement().className = "autosize";
			else if (!AutoEllipsis)
				GetTextContainerElement().className = "overflowclip";

			UpdateTooltip();
		}

		private IHTMLElement GetTextContainerElement()
		{
			return _htmlEditor?.DocumentHTML?.GetElementByID("textContainer");
		}

		private void AutoSizeControl()
		{
			if (!AutoSize)
				return;

			// Sizes the control to the container's rendered offset size, so it follows the text
			// after each text or font change.
			var actual_width = GetTextContainerElement().offsetWidth;
			var actual_height = GetTextContainerElement().offsetHeight;
			Size = new Size(actual_width, actual_height);
		}

		#region Public Proprties

		public bool AutoEllipsis { get; set; }

		public virtual ContentAlignment TextAlign { get; set; }

		public override string Text
		{
			get
			{
				// Because the setter always caches, the container's HTML is read only when no text
				// was ever assigned.
				if (IsLabelReady && !showWhitespace)
					return _cachedText ?? GetTextContainerElement().innerHTML;

				return _cachedText ?? String.Empty; // For markup purpose, innerText is not appropriate as it strips off the tags
			}
			set
			{
				_cachedText = value;
				if (IsLabelReady)
				{
					if (!showWhitespace)
					{
						// Use legacy version of innerText, so that all whitespaces are preserved during assignment. But beware,
						// that most special html tags are stripped off when using this variant.
						GetTextContainerElement().innerTextLegacy = value;
					}
					else
					{
						// With ShowWhitespace on, the text is converted to marked-up HTML and
						// assigned as innerHTML.
						var whitespaceReplacedText = AutoReplaceEntry.MarkWhiteSpaceInText(value, true);
						GetTextContainerElement().innerHTML = whitespaceReplacedText;
					}
					UpdateTooltip();
					AutoSizeControl();
				}
			}
		}

		public bool ShowWhitespace
		{
			get
			{
				return showWhitespace;
			}
			set
			{
				// Reassigning the cached text redraws it in the new mode at once when the label is
				// ready.
				showWhitespace = value;
				if (_cachedText != null)
				{
					Text = _cachedText;
				}
			}
		}

		private void UpdateTooltip()
		{
			// An explicit ToolTipText wins; otherwise the label's Text becomes the title.
			GetTextContainerElement().SetAttribute("title", tooltipText ?? this.Text);
		}

		#endregion

		#region Public Events

		protected override void OnResize(EventArgs e)
		{
			// Keeps the container's pixel width in step with the control, so clipping and the
			// ellipsis use the new width.
			if (IsLabelReady)
			{
				GetTextContainerElement().style.SetWidth(string.Format("{0}px", this.Width));
			}
			base.OnResize(e);
		}

		void htmlEditor_HtmlEvent(object s, HtmlEventArgs e)
		{
			if (e.Event.EventType == "contextmenu" && e.Event.ShiftKey)
			{
				// Shift plus right-click shows a one-item menu that opens the current document
				// source in the system browser.
				var contextMenu = new ContextMenuStrip();
				var item = new ToolStripMenuItem();
				item.Text = "Open In System Browser";
				item.Click += delegate (object sender, EventArgs args)
				{
					PtxUtils.UI.Winforms.SystemTools.OpenInSystemBrowser(_htmlEditor.GetDocumentSource());
				};

				contextMenu.Items.Add(item);
				contextMenu.Show(MousePosition);
			}
		}

		public override Font Font
		{
			get
			{
				return base.Font;
			}
			set
			{
				if (IsLabelReady)
				{
					// The invariant culture keeps a dot as the decimal mark, so 10.5 points
					// becomes '10.5pt'.
					GetTextContainerElement().style.SetFontSize(value.SizeInPoints.ToString(System.Globalization.CultureInfo.InvariantCulture) + "pt");
					GetTextContainerElement().style.SetFontFamily(value.FontFamily.Name);
					GetTextContainerElement().style.SetFontWeight(value.Bold ? "bold" : "normal");
					WriteFontFaceBlock(value.Name);
					AutoSizeControl();
				}
				else
				{
					_cachedFont = value;
				}
				// base.Font is set in both branches, so the getter reflects the last assignment
				// either way.
				base.Font = value;
			}
		}



		public override bool AutoSize { get; set; }

		#endregion
	}
}
