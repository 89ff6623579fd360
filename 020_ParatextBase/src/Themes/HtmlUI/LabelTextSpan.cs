/*
 * Span types that each write two parts of the label's page. AddExtraCSS writes CSS rules, which
 * are gathered from all spans into the head before any markup; AddHtml writes the span's HTML into
 * the body. Container spans keep inner spans and recurse into them in both passes, so nested spans
 * produce matching CSS and markup. Colours and images are written as (color:name) and (image:name)
 * tokens for the theme to replace. Link spans emit a target that the label reports on click;
 * checkbox spans navigate to a query URL, which ParseLinkTarget turns back into a name and a
 * checked state.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using Paratext.Data.Themes;
using PtxUtils;

namespace Paratext.Base.Themes.HtmlUI
{
	/// <summary>
	/// Single run of text from a label.
	/// </summary>
	public interface ILabelSpan
	{
		void AddExtraCSS(StringBuilder strBldr);
		void AddHtml(StringBuilder strBldr);
	}

	/// <summary>
	/// Base class that just does inner spans first pass
	/// </summary>
	public abstract class LabelTextSpanBase : ILabelSpan
	{
		/// <summary>
		/// Starts with capacity for two inner spans; it is filled by derived constructors.
		/// </summary>
		protected readonly List<ILabelSpan> innerSpans = new List<ILabelSpan>(2);

		protected LabelTextSpanBase()
		{
		}
		public abstract void AddHtml(StringBuilder strBldr);

		/// <summary>
		/// Recurses into inner spans. Overrides call base so that CSS for nested spans is still
		/// written.
		/// </summary>
		public virtual void AddExtraCSS(StringBuilder strBldr)
		{
			foreach (ILabelSpan span in innerSpans)
				span.AddExtraCSS(strBldr);
		}
	}

	/// <summary>
	/// Span that ensures that items underneath it never gets separated, but gets moved to
	/// another line in a flow layout together.
	/// </summary>
	public sealed class KeepTogetherSpan : LabelTextSpanBase
	{
		public KeepTogetherSpan(params ILabelSpan[] innerSpans) : this(innerSpans.AsEnumerable())
		{
		}

		public KeepTogetherSpan(IEnumerable<ILabelSpan> innerSpans)
		{
			this.innerSpans.AddRange(innerSpans);
		}

		public override void AddHtml(StringBuilder strBldr)
		{
			// The together class (inline-block, white-space: pre) from the label's CSS keeps the
			// contents unbroken, so they wrap to a new line as one block.
			strBldr.Append("<div class='together'>");
			foreach (ILabelSpan span in innerSpans)
				span.AddHtml(strBldr);
			strBldr.Append("</div>");
		}
	}

	/// <summary>
	/// Span that acts like a link anchor.
	/// </summary>
	public class LabelLinkSpan : LabelTextSpanBase
	{
		/// <summary>
		/// Used both as the href and inside CSS selectors that identify this link.
		/// </summary>
		protected readonly string target;

		public LabelLinkSpan(string target, params ILabelSpan[] innerSpans)
		{
			this.target = target;
			this.innerSpans.AddRange(innerSpans);
		}

		/// <summary>
		/// Makes hovering anywhere on the link switch each direct child image to its mouseover
		/// image. Target 'go' with image 'save' gives the selector a[href='go']:hover &gt;
		/// span.imagesave.
		/// </summary>
		public override void AddExtraCSS(StringBuilder strBldr)
		{
			foreach (LabelImageSpan imageSpan in innerSpans.OfType<LabelImageSpan>())
			{
				if (Theme.Current != null && Theme.Current.ImageHasMouseoverState(imageSpan.ImageName))
				{
					strBldr.AppendFormat("a[href='{0}']:hover > span.image{1}{{", target, imageSpan.ImageName);
					strBldr.AppendFormat("background-image: url('(image:{0}_mouseover)');}}", imageSpan.ImageName);
				}
			}

			base.AddExtraCSS(strBldr);
		}

		public override void AddHtml(StringBuilder strBldr)
		{
			strBldr.Append("<a href='").Append(target).Append("'>");
			foreach(ILabelSpan span in innerSpans)
				span.AddHtml(strBldr);
			strBldr.Append("</a>"); 
		}
	}

	/// <summary>
	/// Link span that looks good as a clickable button like action or navigation.
	/// </summary>
	public sealed class LabelButtonSpan : LabelLinkSpan
	{
		readonly string buttonColor;
		readonly string textColor;
		readonly string buttonMouseoverColor;
		readonly string buttonBorder;
		readonly string styleName;
		readonly string tooltip;

		public LabelButtonSpan(string target, string buttonColor, string textColor, string buttonMouseoverColor,
			string buttonBorder, string tooltip, params ILabelSpan[] innerSpans) : base(target, innerSpans)
		{
			if(buttonColor == null)
				throw new ArgumentNullException("buttonColor");
			if (textColor == null)
				throw new ArgumentNullException("textColor");
			this.buttonColor = buttonColor;
			this.textColor = textColor;
			this.buttonMouseoverColor = buttonMouseoverColor;
			this.buttonBorder = buttonBorder;
			this.tooltip = tooltip;
			// Colons become dashes because a colon in a class selector starts a pseudo-class;
			// target 'cmd:open' gives class 'buttoncmd-open'.
			styleName = "button" + target.Replace(':', '-');
		}

		public override void AddExtraCSS(StringBuilder strBldr)
		{
			// Background and text colours are always written. The border and hover rules are added
			// only when their colour names are not null.
			strBldr.AppendFormat("div.{0} {{ display: inline-block; padding: 8px 8px 8px 8px;", styleName);
			strBldr.AppendFormat("background-color: (color:{0});", buttonColor);
			strBldr.AppendFormat("color: (color:{0});", textColor);
			if (buttonBorder != null)
				strBldr.AppendFormat("border:1px solid (color:{0});", buttonBorder);
			strBldr.Append("}");
			if (buttonMouseoverColor != null)
				strBldr.AppendFormat("div.{0}:hover {{ background-color: (color:{1}); }}", styleName, buttonMouseoverColor);
			base.AddExtraCSS(strBldr);
		}

		public override void AddHtml(StringBuilder strBldr)
		{
			// {2} is either a title attribute holding the tooltip or nothing.
			strBldr.AppendFormat("<a href='{0}'><div class='{1}'{2}>", target, styleName,
				tooltip != null ? string.Format(" title='{0}'", tooltip) : "");
			foreach (ILabelSpan span in innerSpans)
				span.AddHtml(strBldr);
			strBldr.Append("</div></a>"); }
	}

	/// <summary>
	/// Span that has simple text content.
	/// </summary>
	public class LabelTextSpan : LabelTextSpanBase
	{
		readonly string text;
		readonly string tooltip;
		readonly TextStyle overriddenStyle;
		/// <summary>
		/// Static and shared by all text spans, so each instance gets a distinct id that CSS such
		/// as the fade rule can target.
		/// </summary>
		static int idCounter;
		protected readonly string id;

		public LabelTextSpan(string text, string tooltip = null, TextStyle overriddenStyle = null)
		{
			this.text = text;
			this.tooltip = tooltip;
			this.overriddenStyle = overriddenStyle;
			id = "labelTextSpan" + idCounter++;
		}

		public override void AddHtml(StringBuilder strBldr)
		{
			// Without an overridden style, the span is written with no style attribute.
			if (overriddenStyle == null)
				strBldr.Append("<span");
			else
			{
				// Alignment needs a block element, so the span is wrapped in a div with
				// text-align; the div is closed after the span.
				if (overriddenStyle.TextAlign != TextAlign.None)
				{
					strBldr.Append("<div style='");
					switch (overriddenStyle.TextAlign)
					{
						case TextAlign.Left:
							strBldr.Append("text-align:left;"); break;
						case TextAlign.Center:
							strBldr.Append("text-align: center;"); break;
						case TextAlign.Right:
							strBldr.Append("text-align:right;"); break;
						case TextAlign.Justify:
							strBldr.Append("text-align:justify;"); break;
					}
					strBldr.Append("'>");
				}
				strBldr.Append("<span style='");
				// The colour is resolved to an RGB string here instead of being left as a theme
				// token.
				if (Theme.Current != null && overriddenStyle.ColorName != null)
					strBldr.Append("color:").Append(Theme.Current.GetColorInfo(overriddenStyle.ColorName).GetRgbAsStr(true)).Append(';');
				if (overriddenStyle.FontFamily != null)
					strBldr.Append("font-family:" + overriddenStyle.FontFamily + ";");
				if (overriddenStyle.FontSize != null)
					strBldr.Append("font-size:" + overriddenStyle.FontSize + ";");
				if (overriddenStyle.Bold)
					strBldr.Append("font-weight:bold;");
				if(overriddenStyle.Italics)
					strBldr.Append("font-style:italic;");
				if(overriddenStyle.Underline)
					strBldr.Append("text-decoration:underline;");
			// Closes the style attribute opened above.
			strBldr.Append('\'');
			}
			if(tooltip != null)
				strBldr.Append(" title='").Append(tooltip).Append('\'');
			strBldr.AppendFormat(" id='{0}'", id);
			strBldr.Append('>');

			// The text is HTML-escaped; inner spans are written after it, inside the same span.
			strBldr.Append(StringUtils.EscapeHtml(text, false));
			foreach (LabelTextSpanBase inner in innerSpans)
				inner.AddHtml(strBldr);

			strBldr.Append("</span>");
			// Closes the div under the same condition that opened it.
			if (overriddenStyle != null && overriddenStyle.TextAlign != TextAlign.None)
				strBldr.Append("</div>");
		}
	}

	public class FadeOutLabelTextSpan : LabelTextSpan
	{
		/// <summary>
		/// Total time until the text is faded.
		/// </summary>
		readonly uint ms;

		public FadeOutLabelTextSpan(uint ms, string text, string tooltip = null, bool bold = false, string colorName = null) :
			base(text, tooltip, new TextStyle(bold, colorName))
		{
			this.ms = ms;
		}

		public override void AddExtraCSS(StringBuilder strBldr)
		{
			// A value of zero means no fade rule, so the text stays opaque.
			if (ms == 0)
				return;

			strBldr.AppendFormat("{1}span#{0}{1}", id, Environment.NewLine);
			strBldr.Append("{ opacity: 1;");
			// The fade lasts 2500 ms and is delayed so that it ends at ms. ms 4000 gives a delay
			// of 1500; ms 1000 clamps to 0, so the fade still takes the full 2500 ms. The cast to
			// long stops the uint subtraction from wrapping.
			strBldr.AppendFormat("animation: fade 2500ms ease-in {0}ms forwards;",
				Math.Max(0, (long)ms - 2500));
			strBldr.AppendLine("}");
			// Each fading span writes this keyframes rule again under the same name.
			strBldr.AppendLine("@keyframes fade { 100% { opacity: 0.1 } 0% { opacity: 1 } }");
		}
	}

	/// <summary>
	/// Span that consists of inner list items. Uses Html &lt;ul&gt; element.
	/// </summary>
	public sealed class LabelListSpan : LabelTextSpanBase
	{
		public LabelListSpan(params ILabelSpan[] innerSpans) : this(innerSpans.AsEnumerable())
		{
		}

		public LabelListSpan(IEnumerable<ILabelSpan> innerSpans)
		{
			this.innerSpans.AddRange(innerSpans);
		}

		public override void AddHtml(StringBuilder strBldr)
		{
			strBldr.Append("<ul>");
			foreach (ILabelSpan span in innerSpans)
			{
				strBldr.Append("<li>");
				span.AddHtml(strBldr);
				strBldr.Append("</li>");
			}
			strBldr.Append("</ul>");
		}

		public override void AddExtraCSS(StringBuilder strBldr)
		{
			// Each list appends this rule again; it applies to every li on the page.
			strBldr.Append("li {margin-left: 20px; margin-top: 5px;}");
			base.AddExtraCSS(strBldr);
		}
	}

	/// <summary>
	/// Span that simply starts a new line in possibly a flow layout
	/// </summary>
	public sealed class LabelNewLineSpan : ILabelSpan
	{
		public void AddExtraCSS(StringBuilder strBldr) { }

		public void AddHtml(StringBuilder strBldr)
		{
			strBldr.Append("<br/>");
		}
	}

	public sealed class LabelImageSpan : ILabelSpan
	{
		/// <summary>
		/// Forms part of the CSS class name and the image token; LabelLinkSpan reads it for hover
		/// rules.
		/// </summary>
		public readonly string ImageName;
		readonly bool supportMouseOver;
		readonly string tooltip;

		public LabelImageSpan(string imageName, bool supportMouseOver = true, string tooltip = null)
		{
			ImageName = imageName;
			this.supportMouseOver = supportMouseOver;
			this.tooltip = tooltip;
		}

		public void AddExtraCSS(StringBuilder strBldr)
		{
			if (Theme.Current == null)
				return;
			// The image size drives the span's box. For a 17 px wide image, halfWidth is 8, so
			// padding-left is 10 and padding-right is 11. The centred background image then shows
			// across that padding, and the height equals the image height.
			Image image = ThemeEx.GetImage(Theme.Current, ImageName, false);
			int halfWidth = image.Width / 2;
			strBldr.Append(".image" + ImageName);
			strBldr.Append(@" { text-decoration: none;
                background-image: url(""(image:" + ImageName + @")"");");
			strBldr.AppendFormat(@"background-repeat: no-repeat;
                background-position: center;
                height: {0}px;
                padding-left: {1}px;
                padding-right: {2}px;
                padding-top: 2px;
                padding-bottom: 2px;
                margin-right: 4px; }}", image.Height, halfWidth + 2, (image.Width - halfWidth) + 2);
			// The hover rule is written only when mouseover is allowed and the theme has a
			// mouseover image.
			if (supportMouseOver && Theme.Current.ImageHasMouseoverState(ImageName))
			{
				strBldr.Append(".image" + ImageName + ":hover");
				strBldr.Append(@"{ background-image: url(""(image:" + ImageName + "_mouseover" + @")""); }");
			}
		}

		public void AddHtml(StringBuilder strBldr)
		{
			// The non-breaking space gives the span content, so its padding and background render.
			strBldr.Append(@"<span class='image").Append(ImageName).Append(@"' title=""").Append(tooltip).Append("\">&#160;</span>");
		}
	}

	/// <summary>
	/// Span of text enclose in a 'rounded' rectangle of a particular background color
	/// </summary>
	public sealed class LabelLozengeSpan : ILabelSpan
	{
		readonly string lozengeColor;
		readonly string text;

		public LabelLozengeSpan(string backgroundColor, string text)
		{
			lozengeColor = backgroundColor;
			this.text = text;
		}

		public void AddExtraCSS(StringBuilder strBldr)
		{
			// The class name comes from the colour name, so two lozenges of the same colour write
			// identical rules.
			strBldr.Append(".lozenge" + lozengeColor);
			strBldr.AppendFormat("{{ background-color: (color:{0});", lozengeColor);
			strBldr.Append("color: (color:text_white);");
			strBldr.Append("font-size: 90%; padding: 2px 4px 2px 4px;");
			strBldr.Append("-moz-border-radius: 3px; border-radius: 3px;}");
		}

		public void AddHtml(StringBuilder strBldr)
		{
			strBldr.Append("<span class='lozenge")
				.Append(lozengeColor).AppendFormat("'>{0}</span>", text);
		}
	}

	/// <summary>
	/// This is used for editing the value of a bool setting. It should not be associated
	/// with any url (links will not be clickable), and it responds to the standard
	/// CheckboxChanged method of the settings.
	/// </summary>
	public sealed class LabelCheckBoxSpan : LabelTextSpanBase
	{
		/// <summary>
		/// Used in the script's function name, the CSS class and the navigation query.
		/// </summary>
		string name;
		string baseStyleName;
		string styleName;

		public LabelCheckBoxSpan(string name, bool initiallyChecked, params ILabelSpan[] innerSpans)
		{
			this.name = name;
			baseStyleName = "checkbox-" + name;
			// The initial class selects the checked or unchecked image; the script switches the
			// suffix later.
			styleName = baseStyleName + (initiallyChecked ? "-checked" : "-unchecked");
			this.innerSpans.AddRange(innerSpans);
		}

		public override void AddExtraCSS(StringBuilder strBldr)
		{
			// Writes four image rules, checked and unchecked, each with a hover variant; the
			// margin rule targets the span by its id.
			strBldr.AppendFormat("span#{0} {{ margin-right: 1em; }}", baseStyleName);
			strBldr.AppendFormat("span.{0} {{ display: inline-block; padding: 8px 8px 8px 8px;", baseStyleName + "-checked");
			strBldr.Append("background-image: url('(image:cbox_filled)');");
			strBldr.Append("}");
			strBldr.AppendFormat("span.{0}:hover {{ display: inline-block; padding: 8px 8px 8px 8px;", baseStyleName + "-checked");
			strBldr.Append("background-image: url('(image:cbox_filled_mouseover)');");
			strBldr.Append("}");
			strBldr.AppendFormat("span.{0} {{ display: inline-block; padding: 8px 8px 8px 8px;", baseStyleName + "-unchecked");
			strBldr.Append("background-image: url('(image:cbox_empty)');");
			strBldr.Append("}");
			strBldr.AppendFormat("span.{0}:hover {{ display: inline-block; padding: 8px 8px 8px 8px;", baseStyleName + "-unchecked");
			strBldr.Append("background-image: url('(image:cbox_ghost_mouseover)');");
			strBldr.Append("}");
			strBldr.Append("span.checkBoxText { ");
			strBldr.Append("top: -3px; ");
			strBldr.Append("position: relative; ");
			strBldr.Append("}");
			base.AddExtraCSS(strBldr);
		}

		public override void AddHtml(StringBuilder strBldr)
		{
			// NAME is replaced by the checkbox name. On click the script swaps the class suffix
			// and navigates to a query URL carrying the name and new state, which the label
			// cancels and reports as a link target.
			string toggleScript = "<script>\n" +
				"function toggleCheckbox_NAME(checkbox) { if (checkbox.className.endsWith('-checked')) { checkbox.className=checkbox.className.replace('-checked', '-unchecked'); location.href = 'http://somehost.com/checkbox.php?name=NAME&state=unchecked'; }  else { checkbox.className=checkbox.className.replace('-unchecked', '-checked'); location.href = 'http://somehost.com/checkbox.php?name=NAME&state=checked'; } return false;}\n" +
				"</script>\n";
			strBldr.Append(toggleScript.Replace("NAME", name));
			strBldr.AppendFormat("<div class=together><span id='{0}' class='{1}' onclick='toggleCheckbox_{2}(this)'></span><span class=checkBoxText>",
				baseStyleName, styleName, name);
			foreach (ILabelSpan span in innerSpans)
				span.AddHtml(strBldr);
			strBldr.Append(@"</span></div>");
		}

		/// <summary>
		/// Inverse of the script's query. 'name=spell&amp;state=checked' gives name 'spell' and
		/// isChecked true; Substring(5) drops 'name='.
		/// </summary>
		public static bool ParseLinkTarget(string target, out string name, out bool isChecked)
		{
			name = null;
			isChecked = false;
			string query;
			if (!StringUtils.ParseUrl(target, "checkbox.php", out query))
				return false;
			string[] parts = query.Split('&');
			// could be from an old checkbox that has a different query string - tolerate this
			if (parts.Length != 2)
				return false;
			name = parts[0].Substring(5);
			isChecked = parts[1].EndsWith("=checked");
			return true;
		}
	}
	/// <summary>
	/// Immutable formatting overrides; the shorter constructors forward to the full one with the
	/// remaining flags false.
	/// </summary>
	public sealed class TextStyle
	{
		public readonly bool Bold;
		public readonly bool Italics;
		public readonly string ColorName;
		public readonly bool Underline;
		public readonly string FontFamily;
		public readonly string FontSize;
		public readonly TextAlign TextAlign;

		public TextStyle(string colorName) :
			this(false, false, false, colorName)
		{
		}

		public TextStyle(bool bold, string colorName) :
			this(bold, false, false, colorName)
		{
		}

		public TextStyle(bool bold, bool underline, string colorName) :
			this(bold, underline, false, colorName)
		{
		}

		public TextStyle(bool bold, bool underline = false, bool italics = false, string colorName = null,
			TextAlign textAlign = TextAlign.None, string fontFamily = null, string fontSize = null)
		{
			Bold = bold;
			Underline = underline;
			Italics = italics;
			ColorName = colorName;
			TextAlign = textAlign;
			FontFamily = fontFamily;
			FontSize = fontSize;
		}
	}

	/// <summary>
	/// None means LabelTextSpan writes no alignment div.
	/// </summary>
	public enum TextAlign { None, Left, Center, Right, Justify }
}
