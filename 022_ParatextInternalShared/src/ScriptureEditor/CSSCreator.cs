/*
 * Turns a project's stylesheet and language settings into CSS text for showing USFM-styled
 * Scripture, taking writing direction, vertical layout and zoom into account. CreateDefaultCSS
 * reads the settings from a ScrText and hands them to CreateCSS, which writes body direction and
 * alignment helper classes and then appends the output of CreateUsfmCss. CreateUsfmCss emits
 * optional font faces, a base .usfm rule, one rule per paragraph-level tag and the body::before
 * bar, then replaces color tokens through the current theme if there is one. CreateLanguagesCss
 * builds per-language rules through CreateCssForLanguage, and the two formatting helpers convert
 * stylesheet measurements using the invariant culture so decimals always use a period.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Paratext.Data;
using Paratext.Data.Themes;
using PtxUtils;
using PtxUtils.CSS;

namespace Paratext.InternalShared.ScriptureEditor
{
    public static class CSSCreator
    {
        /// <summary>
        /// The (color:...) tokens are not CSS on their own; CreateUsfmCss appends this block before
        /// its theme token replacement, and they stay as written when Theme.Current is null.
        /// </summary>
        public const string bodyBeforeCss = @"
body::before {
    background-image: linear-gradient(to top, (color:background_window_dimmed) 0%, (color:background_window));
    content: '';
    position: fixed;
    top: 0px;
    width: 100%;
    height: 4px;
}";

        /// <summary>
        /// Uses the project's default stylesheet rather than a per-book one, and the language's
        /// font name, features and size as the defaults.
        /// </summary>
        public static string CreateDefaultCSS(ScrText scrText, double zoom, IEnumerable<string> fontFamilies, bool includeFontFaces = true)
        {
            return CreateCSS(scrText.DefaultStylesheet, scrText.Language.FontName,
                scrText.Language.FontFeatures, scrText.Language.HtmlLang, scrText.Language.FontSize, scrText.RightToLeft,
                zoom, scrText.Settings.Vertical, fontFamilies, includeFontFaces);
        }

        /// <summary>
        /// Passes a null language name to CreateUsfmCss, so the generated paragraph selectors carry
        /// no language suffix.
        /// </summary>
        public static string CreateCSS(ScrStylesheet scrStylesheet, string defaultFont, string defaultFontFeature,
                                       string defaultLang, int defaultFontSize, bool rtl, double zoom, bool vertical,
                                       IEnumerable<string> fontFamilies, bool includeFontFaces = true)
        {
            StringBuilder cssText = new StringBuilder();
            cssText.AppendLine("body {");
            // Vertical RTL gives vertical-rl plus rtl direction, vertical LTR gives vertical-lr,
            // horizontal RTL only sets direction, and horizontal LTR leaves the body rule empty.
            if (vertical)
            {
                if (rtl)
                {
                    cssText.AppendLine("direction: rtl;");
                    cssText.AppendLine("writing-mode: vertical-rl;");
                }
                else
                {
                    cssText.AppendLine("writing-mode: vertical-lr;");
                }
            }
            else if (rtl)
            {
                cssText.AppendLine("direction: rtl;");
            }
            cssText.AppendLine("}");

            cssText.AppendLine(".leadingFloat");
            cssText.AppendLine("{");
            // The leading side is the start of the line, so floats and the start/end alignment
            // classes below are mirrored when rtl is true.
            cssText.AppendLine(rtl ? "float:right;" : "float:left;");
            cssText.AppendLine("}");

            cssText.AppendLine(".clearFloat {");
            cssText.AppendLine(" clear:both;");
            cssText.AppendLine("}");

            cssText.AppendLine(".align_start");
            cssText.AppendLine("{");
            cssText.AppendLine(rtl ? "text-align:right;" : "text-align:left;");
            cssText.AppendLine("}");

            cssText.AppendLine(".align_center");
            cssText.AppendLine("{");
            cssText.AppendLine("text-align:center;");
            cssText.AppendLine("}");

            cssText.AppendLine(".align_end");
            cssText.AppendLine("{");
            cssText.AppendLine(rtl ? "text-align:left;" : "text-align:right;");
            cssText.AppendLine("}");

            cssText.Append(CreateUsfmCss(scrStylesheet, defaultFont, defaultFontFeature, defaultLang, defaultFontSize, rtl, zoom, vertical, null, includeFontFaces, fontFamilies));
            return cssText.ToString();
        }

        /// <summary>
        /// When appendLanguageName is true, every paragraph selector gets "_" plus the project's
        /// language ID appended, so rules for different languages can coexist in one document.
        /// </summary>
        public static string CreateUsfmCss(ScrText scrText, double zoom, bool appendLanguageName, IEnumerable<string> fontFamilies, bool includeFontFaces = true)
        {
            return CreateUsfmCss(scrText.DefaultStylesheet, scrText.Language.FontName,
                scrText.Language.FontFeatures, scrText.Language.HtmlLang, scrText.Language.FontSize, scrText.RightToLeft,
                zoom, scrText.Settings.Vertical, appendLanguageName ? scrText.Settings.LanguageID.Id : null, includeFontFaces, fontFamilies);
        }

        private static string CreateUsfmCss(ScrStylesheet scrStylesheet, string defaultFont, string defaultFontFeature,
                                            string defaultLang, int defaultFontSize, bool rtl, double zoom, bool vertical,
                                            string languageName, bool includeFontFaces, IEnumerable<string> fontFamilies)
        {
            var css = new StringBuilder();
            // Materialized once because the tags are walked twice, first for font names and then
            // for the per-tag rules.
            var tags = scrStylesheet.Tags.ToArray();

            if (includeFontFaces)
            {
                // Font faces are only written on Windows or Android; on other platforms nothing is
                // emitted even when includeFontFaces is true.
                if (Platform.IsWindows || Platform.IsAndroid)
                {
                    css.AppendCssFontFace(defaultFont, fontFamilies);
                    css.AppendCssFontFace("SymChar", fontFamilies);
                    // Collects the distinct non-empty font names used by tags, skipping the
                    // default font that was already emitted just above.
                    foreach (var font in tags.Select(x => x.Fontname).Where(f => !string.IsNullOrEmpty(f)).Distinct().ToList().Where(x => x != defaultFont))
                        css.AppendCssFontFace(font, fontFamilies);
                }
            }

            css.AppendLine(".usfm {");
            // The font size is scaled by zoom and truncated to an int, so size 12 at zoom 1.25
            // gives 15 and size 11 at zoom 1.1 gives 12.
            css.AppendCssFontDetails(defaultFont, (int)(defaultFontSize * zoom), defaultFontFeature, defaultLang);
            css.AppendLine("}");

            foreach (var tag in tags)
            {
                // Character and word list styles get no rule here; only paragraph-level and other
                // block styles produce a .usfm_ class.
                if (tag.StyleType != ScrStyleType.Character && tag.StyleType != ScrStyleType.WordList)
                {
                    // The class name uses XMLTag when it is non-empty and the marker otherwise, so
                    // a tag with marker "p" and no XML tag and no language name yields ".usfm_p
                    // {".
                    css.AppendFormat(".usfm_{0}{1} {{ \n",
                        tag.XMLTag.Length > 0 ? tag.XMLTag : tag.Marker,
                        !string.IsNullOrEmpty(languageName) ? "_" + languageName : "");
                    if (tag.Bold) css.AppendLine(" font-weight:bold;");
                    // Color is only written when it differs from black, leaving black text to
                    // inherit from the page.
                    if (tag.Color.ToColor().ToArgb() != RgbColor.Black.ARGB) css.AppendFormat(" color:{0};\n",
                        ColorTranslator.ToHtml(tag.Color));
                    if (tag.FirstLineIndent != 0) css.AppendFormat(" text-indent:{0}vw;\n", FormatScaledIntForVW(tag.FirstLineIndent, zoom));
                    if (tag.Fontname.Length > 0) css.AppendFontFamily(tag.Fontname, " ");
                    // Size is written as a percentage of a 12-point base, so a tag size of 24
                    // gives 200%.
                    if (tag.FontSize > 0) css.AppendFormat(CultureInfo.InvariantCulture, " font-size:{0}%;\n", tag.FontSize * 100 / 12);
                    if (tag.SmallCaps) css.AppendLine(" font-variant: small-caps;");
                    if (tag.Italic) css.AppendLine(" font-style:italic;");
                    // Left and Right justification are swapped for RTL text so they keep meaning
                    // start and end; any other justification value adds no text-align.
                    switch (tag.JustificationType)
                    {
                        case ScrJustificationType.Left:
                            if (!rtl)
                                css.AppendLine(" text-align:left;");
                            else
                                css.AppendLine(" text-align:right;");
                            break;
                        case ScrJustificationType.Right:
                            if (!rtl)
                                css.AppendLine(" text-align:right;");
                            else
                                css.AppendLine(" text-align:left;");
                            break;
                        case ScrJustificationType.Center: css.AppendLine(" text-align:center;"); break;
                        case ScrJustificationType.Justified: css.AppendLine(" text-align:justify;"); break;
                    }
                    // Vertical layout maps the left margin to margin-top in inches; horizontal
                    // layout maps it to the start-side margin in vw, so 500 at zoom 1 becomes
                    // 0.500in or 10.000vw.
                    if (tag.LeftMargin > 0)
                        if (vertical)
                            css.AppendFormat(" margin-top:{0}in;\n", FormatScaledInt(tag.LeftMargin, zoom));
                        else if (!rtl)
                            css.AppendFormat(" margin-left:{0}vw;\n", FormatScaledIntForVW(tag.LeftMargin, zoom));
                        else
                            css.AppendFormat(" margin-right:{0}vw;\n", FormatScaledIntForVW(tag.LeftMargin, zoom));
                    // Only spacing values 1 and 2 change line height; any other value keeps the
                    // browser default.
                    switch (tag.LineSpacing)
                    {
                        case 1: css.AppendLine(" line-height:1.5;"); break;
                        case 2: css.AppendLine(" line-height:2;"); break;
                    }
                    // The right margin mirrors the left margin handling: margin-bottom when
                    // vertical, end-side margin in vw otherwise.
                    if (tag.RightMargin > 0)
                        if (vertical)
                            css.AppendFormat(" margin-bottom:{0}in;\n", FormatScaledInt(tag.RightMargin, zoom));
                        else if (!rtl)
                            css.AppendFormat(" margin-right:{0}vw;\n", FormatScaledIntForVW(tag.RightMargin, zoom));
                        else
                            css.AppendFormat(" margin-left:{0}vw;\n", FormatScaledIntForVW(tag.RightMargin, zoom));

                    // This does not appear to match the renderings typical of modern browsers...
                    if (tag.SpaceAfter > 0) css.AppendFormat(CultureInfo.InvariantCulture, " margin-bottom:{0}pt;\n",
                        tag.SpaceAfter * zoom);
                    // This results in broken PT showing nothing but blank space for overlapping empty Lang2 notes...
                    if (tag.SpaceBefore > 0) css.AppendFormat(CultureInfo.InvariantCulture, " margin-top:{0}pt;\n",
                        tag.SpaceBefore * zoom);

                    // Subscript and superscript set font-size after any size from tag.FontSize,
                    // and the later CSS declaration wins, so such tags render at 66%.
                    if (tag.Subscript)
                    {
                        css.AppendLine(" vertical-align: text-bottom;");
                        css.AppendLine(" font-size: 66%;");
                    }
                    if (tag.Superscript)
                    {
                        css.AppendLine(" vertical-align: text-top;");
                        css.AppendLine(" font-size: 66%;");
                    }
                    if (tag.Underline) css.AppendLine(" text-decoration:underline;");
                    // Tests the unbreakable bit of the text properties flags rather than comparing
                    // the whole value.
                    if ((tag.TextProperties & ScrTextProperties.unbreakable) > 0)
                    {
                        css.AppendLine(" white-space:nowrap;");

                        // CT-2602 - In some cases when the font-family is changed in a span with embedded
                        // right-to-left or left-to-right, with white-space set to nowrap, the browser fails
                        // to get the order right. Neither Firefox nor Chrome have the option to disable bidi,
                        // so the recommendation is to avoid font-families changes in spans which include embedded
                        // ranges of the directional formatting characters (the characters LRE - U+202A,
                        // RLE - U+202B, LRO - U+202D, RLO - U+202E, PDF - U+202C, LRI - U+2066, RLI - U+2067,
                        // and FSI - U+2068).
                        // Appears that we can accomplish the needed reordering using CSS (albeit with a warning
                        // that whatever we do "will disable HTML's native auto-directionality for the contents
                        // of the span (the default bidi behavior)." Which appears to be precisely what we want.
                        css.AppendLine(@" unicode-bidi: embed;");
                    }
                    // The blank line separates rules so the generated CSS stays readable when
                    // inspected.
                    css.AppendLine("}");
                    css.AppendLine("");
                }
            }

            // Bodies get a "::before" that is a white shadow bar at top of page, necessary because we have
            // headings floating above it and need a place to indicate they are separate and display something
            // to highlight the header.
            css.AppendLine(bodyBeforeCss);

            // replace color tokens with real colors
            return Theme.Current?.ReplaceTokens(css.ToString(), true) ?? css.ToString();
        }

        /// <summary>
        /// Produces a faded color variant for read-only paragraphs that are not inside an element
        /// with an attachmentId; black tags still get an empty rule, and no zoom or theme
        /// replacement is applied.
        /// </summary>
        public static string CreateReadonlyColorUsfmCss(ScrStylesheet scrStylesheet)
        {
            StringBuilder css = new StringBuilder();
            var tags = scrStylesheet.Tags.ToArray();

            foreach (var tag in tags)
            {
                if (tag.StyleType != ScrStyleType.Character && tag.StyleType != ScrStyleType.WordList)
                {
                    css.AppendFormat("div:not([attachmentId]) > div.readonly.usfm_{0}, div:not([attachmentId]) > div.readOnly > .usfm_{0} {{ \n",
                        tag.XMLTag.Length > 0 ? tag.XMLTag : tag.Marker);

                    // Reuses the tag's RGB channels with 0.4 alpha, so a red tag becomes rgba(255,
                    // 0, 0, .4).
                    if (tag.Color.ToColor().ToArgb() != RgbColor.Black.ARGB) css.AppendFormat(" color:rgba({0}, {1}, {2}, .4);\n",
                        tag.Color.R, tag.Color.G, tag.Color.B);

                    css.AppendLine("}");
                    css.AppendLine("");
                }
            }

            return css.ToString();
        }


        /// <summary>
        /// A null primaryTexts is treated as empty, leaving only the unique-language texts and the
        /// fixed UI classes.
        /// </summary>
        public static string CreateLanguagesCss(IEnumerable<string> fontFamilies, List<ScrText> primaryTexts = null, bool excludeFontSize = false, bool defineAsClass = true)
        {
            if (primaryTexts == null)
                primaryTexts = new List<ScrText>();
            StringBuilder result = new StringBuilder();

            // Primary texts use their settings' default font and size, whereas the other texts
            // below use their language's font name and size.
            foreach (var scrText in primaryTexts)
                result.Append(CreateCssForLanguage(scrText.Language.LanguageId.Id, scrText.Settings.DefaultFont, scrText.Settings.DefaultFontSize,
                    scrText.RightToLeft, fontFamilies, excludeFontSize, defineAsClass));

            // Get all bible texts with unique languages that are not primary texts
            var uniqueLangTexts = ScrTextCollection.ScrTextsWithUniqueLanguages(true)
                .Where(s => primaryTexts.All(p => p != s && p.Settings.LanguageID.Id != s.Settings.LanguageID.Id)).ToList();

            foreach (var scrText in uniqueLangTexts)
                result.Append(CreateCssForLanguage(scrText.Language.LanguageId.Id, scrText.Language.FontName, scrText.Language.FontSize, scrText.RightToLeft,
                    fontFamilies, excludeFontSize, defineAsClass));

            // The fixed UI classes are always appended last, whatever texts were found.
            result.Append(
                @"
.UILanguage {
 font-family: Arial;
 font-size: 10pt;
}

.UILanguageSmall {
 font-family: Arial;
 font-size: 7pt;
}
");

            return result.ToString();
        }

        /// <summary>
        /// With defineAsClass the rule targets ".language_ID"; otherwise it targets elements with a
        /// matching lang attribute.
        /// </summary>
        public static string CreateCssForLanguage(string languageId, string fontName, int fontSize, bool rightToLeft, IEnumerable<string> fontFamilies,
                                                      bool excludeFontSize = false, bool defineAsClass = true)
        {
            StringBuilder result = new StringBuilder();
            if (Platform.IsWindows || Platform.IsAndroid)
                result.AppendCssFontFace(fontName, fontFamilies);
            if (defineAsClass)
                result.AppendFormat(".language_{0} {{\n", languageId);
            else
                result.AppendFormat("[lang=\"{0}\"] {{\n", languageId);
            // Passing null when excludeFontSize is set lets callers take the font from the
            // language while keeping the surrounding font size.
            result.AppendCssFontDetails(fontName, excludeFontSize ? (int?)null : fontSize);

            // RTL languages get rtl direction; others get left alignment, overriding any inherited
            // RTL alignment.
            if (rightToLeft)
                result.AppendLine("direction: rtl;");
            else
                result.AppendLine("text-align: left;");
            result.AppendLine("}");

            return result.ToString();
        }

        /// <summary>
        /// Treats the value as thousandths of an inch, so 1250 at zoom 2 formats as 2.500.
        /// </summary>
        private static string FormatScaledInt(int value, double zoom)
        {
            return (value / 1000.0 * zoom).ToString("0.000", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Divides by 50 and scales by zoom, so 250 at zoom 1 formats as 5.000, which callers write
        /// as a vw length.
        /// </summary>
        private static string FormatScaledIntForVW(int value, double zoom)
        {
            // Translation PT has 1in = 50px;
            return (value / 50.0 * zoom).ToString("0.000", CultureInfo.InvariantCulture);
        }
    }
}
