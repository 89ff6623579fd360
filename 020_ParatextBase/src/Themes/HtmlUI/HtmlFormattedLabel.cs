/*
 * Shows a list of label spans as HTML in an embedded editor and sizes the control to the rendered
 * content. OnLoad builds the page: CSS from every span and CSS provider, then each span's markup,
 * then a resize script. It then sets loaded, and only after that do SetSpans calls rebuild the
 * page. UpdateSize measures the widest div and the lowest span bottom, adds LabelPadding, stores
 * the result for GetPreferredSize and triggers layout if the size changed. Link navigation is
 * cancelled and reported through LinkClicked. At design time no editor exists, and OnPaint fills a
 * theme colour instead.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using quavitra;
using Paratext.Data.Themes;
using PtxUtils.Progress;

namespace Paratext.Base.Themes.HtmlUI
{
	/// <summary>
	/// Label that can have arbitrarily formatted multiple spans of text in it.
	/// Kind of like an HTML-lite.
	/// </summary>
	public class HtmlFormattedLabel : UserControl
	{
		/// <summary>
		/// When true, htmlEditor stays null; OnSizeChanged, OnLoad and OnPaint branch on this flag.
		/// </summary>
		readonly bool reallyInDesignMode;
		readonly HtmlEditorAdaptor htmlEditor;
		readonly SolidBrush colorBrush = new SolidBrush(Color.Wheat);
		/// <summary>
		/// Set at the end of OnLoad. Before then, SetSpans only stores the spans, and the first
		/// load renders them.
		/// </summary>
		bool loaded;
		readonly List<ILabelSpan> spans = new List<ILabelSpan>();
		/// <summary>
		/// Run in order after the spans' CSS. Each provider receives the builder and returns the
		/// one passed to the next provider and then to the page.
		/// </summary>
		readonly List<Func<StringBuilder, StringBuilder>> cssProviders = new List<Func<StringBuilder, StringBuilder>>();
		/// <summary>
		/// GetPreferredSize returns these defaults until UpdateSize first measures the page.
		/// </summary>
		int preferredHeight = 20;
		int preferredWidth = 30;

		public event Action<string> LinkClicked;

		public HtmlFormattedLabel()
		{
			// Combines the designer-host checks with LicenseManager's usage mode to decide design
			// time.
			reallyInDesignMode = (DesignMode || GetService(typeof(System.ComponentModel.Design.IDesignerHost)) != null ||
				LicenseManager.UsageMode == LicenseUsageMode.Designtime);
			if (!reallyInDesignMode)
			{
				htmlEditor = new HtmlEditorAdaptor();
				htmlEditor.Margin = new Padding(0);
				htmlEditor.Dock = DockStyle.Fill;
				htmlEditor.BeforeNavigate += htmlEditor_BeforeNavigate;
				Controls.Add(htmlEditor);
			}

			LabelPadding = new Padding(3);
			AutoSizeMode = AutoSizeMode.GrowAndShrink;
			AutoSize = true;
			BackColorName = "background_light_gray";
		}

		void htmlEditor_BeforeNavigate(object s, BeforeNavigateEventArgs e)
		{
			// Navigation never happens; the target string goes to LinkClicked subscribers, and
			// with none subscribed the click does nothing.
			e.Cancel = true;
			if (LinkClicked != null)
				LinkClicked(e.Target);
		}

		[DefaultValue("background_light_gray")]
		public string BackColorName { get; set; }

		[DefaultValue(false)]
		public bool UnderlineLinksWhenHoverOverLabel { get; set; }

		[DefaultValue("link_underline")]
		public string LinkUnderlineColor { get; set; }

		public Padding LabelPadding { get; set; }

		[DefaultValue(null)]
		public string LabelFont { get; set; }

		[DefaultValue(null)]
		public string LabelFontSize { get; set; }

		[DefaultValue(null)]
		public string JSScript { get; set; }

		public void SetSpans(params ILabelSpan[] newSpans)
		{
			SetSpans(newSpans.AsEnumerable());
		}

		public void SetSpans(IEnumerable<ILabelSpan> newSpans)
		{
			spans.Clear();
			spans.AddRange(newSpans);
			if (loaded)
			{
				LoadHtmlEditor();
				// UpdateSize is queued through the editor and then to idle time instead of being
				// called directly, so measuring happens after the new document is loaded.
				htmlEditor.Perform(() => ProgressUtils.InvokeLaterOnIdle(UpdateSize));
			}
		}

		/// <summary>
		/// Performs an action on the HTML editor
		/// </summary>
		public void Perform(Action action)
		{
			htmlEditor.Perform(action);
		}

		public void AddCssProvider(Func<StringBuilder, StringBuilder> cssProvider)
		{
			if (cssProvider == null)
				throw new ArgumentNullException("cssProvider");
			cssProviders.Add(cssProvider);
		}

		public override Size GetPreferredSize(Size proposedSize)
		{
			// Ignores proposedSize. With AutoSize and GrowAndShrink, layout sizes the control to
			// the last measured content.
			return new Size(preferredWidth, preferredHeight);
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
			if (!reallyInDesignMode && AutoSize)
			{
				// Measures now and also registers a one-shot listener. The page posts 'resized' 20
				// ms after its last resize; the handler measures again and then removes itself.
				htmlEditor.Perform(UpdateSize);
				htmlEditor.Perform(() => htmlEditor.AddMessageEventListener("resized", (string s) =>
				{
					UpdateSize();
					htmlEditor.RemoveMessageEventListener("resized");
				}));
			}
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			if (!reallyInDesignMode)
			{
				LoadHtmlEditor();
				htmlEditor.Perform(() => ProgressUtils.InvokeLaterOnIdle(UpdateSize));
				loaded = true;
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			if (!reallyInDesignMode)
				base.OnPaint(e);
			else
			{
				// Fills with the themed colour in the designer, or white when there is no name or
				// no current theme.
				colorBrush.Color = !string.IsNullOrEmpty(BackColorName) && Theme.Current != null
					? ThemeEx.GetColor(Theme.Current, BackColorName) : Color.White;
				e.Graphics.FillRectangle(colorBrush, e.ClipRectangle);
			}
		}

		void LoadHtmlEditor()
		{
			StringBuilder sb = new StringBuilder();
			AddHtml(sb);
			// The script text lands after the closing html tag that AddHtml writes.
			if (!String.IsNullOrEmpty(JSScript))
				sb.Append(JSScript);
			htmlEditor.LoadDocument(sb.ToString());
		}

		void AddHtml(StringBuilder strBldr)
		{
			var extraCss = new StringBuilder();
			// {0} is the font family, defaulting to Arial, and {1} is the size, defaulting to
			// 0.75rem. Doubled braces emit literal CSS braces. The body rule is left open so
			// padding and background can be appended before it is closed.
			extraCss.AppendFormat(
				"* {{ font-size: 100%; margin: 0; padding: 0; }}\r\n                " +
				"div.together {{ display: inline-block; white-space: pre; overflow: hidden; vertical-align: middle; }}\r\n                " +
				"body {{ overflow: hidden; font-family: {0}; font-size: {1}; -moz-user-select: none; \r\n                    " +
					"cursor: default; color:(color:text_normal); ", LabelFont ?? "Arial, sans-serif", LabelFontSize ?? "0.75rem");
			// we're going to use padding to get around the problem of a div not having Width or Height when empty
			extraCss.Append("padding: ").Append(LabelPadding.Top).Append("px ").Append(LabelPadding.Right).Append("px ").Append(LabelPadding.Bottom).Append(
				"px ").Append(LabelPadding.Left).Append("px;");
			// (color:name) tokens stay in the text until ReplaceTokens converts them below.
			if(BackColorName != null)
				extraCss.Append(" background-color:(color:").Append(BackColorName).Append(");");

			extraCss.Append(" }");
			extraCss.Append(@"a { text-decoration: none; color:(color:text_normal); }");
			if(UnderlineLinksWhenHoverOverLabel)
				extraCss.Append(@"body:hover a { text-decoration:underline; text-decoration-color:(color:").Append(LinkUnderlineColor).Append(");}");
			foreach (ILabelSpan span in spans)
				span.AddExtraCSS(extraCss);
			// Providers may return a different builder, so extraCss is reassigned each time.
			foreach (Func<StringBuilder, StringBuilder> cssProvider in cssProviders)
				extraCss = cssProvider(extraCss);
			strBldr.Append("<html><head>");
				// Without a current theme, the CSS is written with its tokens unreplaced.
				strBldr.Append("<style><!-- ").Append(Theme.Current?.ReplaceTokens(extraCss.ToString(), true) ?? extraCss.ToString())
					.Append("--></style>");
			// The body's onresize calls the debounce function defined in the script appended after
			// the spans.
			strBldr.Append("</head><body onresize=fireResizedEventAfterDelay()>");

			foreach (ILabelSpan span in spans)
				span.AddHtml(strBldr);
			// Each resize restarts a 20 ms timer, so a burst of resizes dispatches a single
			// 'resized' message event to the document.
			string NewSizeCallbackScript = "<script>\nvar resizeListner;var msDelay = 20;"
				+ "function fireResizedEventAfterDelay() {clearTimeout(resizeListner);resizeListner = setTimeout(function() { "
				+ "document.dispatchEvent (new MessageEvent('resized')); }, msDelay);}\n</script>\n";
			strBldr.Append(NewSizeCallbackScript);

			strBldr.Append("</body></html>");
		}

		private void UpdateSize()
		{
			// This can happen if the callback is called too late (TE-840)
			if (htmlEditor?.HtmlDocument2?.GetBody() == null)
				return;
			// Width is the widest div plus horizontal padding: divs of 120 and 80 px with padding
			// 3 give 126. With no divs, the width is just the padding.
			int newWidth = 0;
			foreach (IHTMLElement element in htmlEditor.HtmlDocument2.GetAll("//div").OfType<IHTMLElement>())
			{
				if (element.offsetWidth > newWidth)
					newWidth = element.offsetWidth;
			}
			newWidth += LabelPadding.Left + LabelPadding.Right;
			preferredWidth = newWidth;
			int newHeight = 0;
			// Height is the lowest span bottom plus vertical padding: spans at 0+16 and 18+16 with
			// padding 3 give 40.
			foreach (IHTMLElement element in htmlEditor.HtmlDocument2.GetAll("//span").OfType<IHTMLElement>())
			{
				int height = element.offsetTop + element.offsetHeight;
				if (height > newHeight)
					newHeight = height;
			}
			newHeight += LabelPadding.Top + LabelPadding.Bottom;
			preferredHeight = newHeight;

			// Relayout happens only on change, and that is what lets AutoSize pick up the new
			// GetPreferredSize.
			if (Width != preferredWidth || Height != preferredHeight)
			{
				PerformLayout();
			}
		}
	}
}
