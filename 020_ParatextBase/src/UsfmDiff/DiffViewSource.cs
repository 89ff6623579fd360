/*
 * Builds the Scripture views and converters that show USFM differences. DiffViewSource picks a
 * base view by pane layout and appends CSS that styles added and removed text according to a
 * DiffChangeStyle and the shared highlight setting. It then passes the combined CSS through the
 * current theme so that color tokens such as (color:text_warning) are replaced. The static CSS
 * helpers are layered: the single-selector overloads wrap their selector in a list, and
 * GetCssForDiff joins the add rule and the remove rule with CRLF. DiffViewUsfmXhtmlConverter
 * always shows footnotes and cross references, gets its USFM-to-USX step from a function the
 * caller supplies, and can be forced to report itself as not reversible.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NetLoc;
using Paratext.Data;
using Paratext.Data.Themes;
using Paratext.InternalShared.ScriptureEditor;

namespace Paratext.Base.UsfmDiff
{
	/// <summary>
	/// ViewSource for Diff Viewer
	/// provides a method for getting a new view with custom CSS
	/// </summary>
	public sealed class DiffViewSource : ViewSourceBase
	{
		/// <summary>
		/// Starts with an empty view array and a single prefix string; GetViewByName below relies
		/// on the base class to look up views by name.
		/// </summary>
		public DiffViewSource()
			: base(false, new List<string> { "Paratext.InternalShared.UsfmDiff." }, new List<string> {},
				new ScriptureView[] { })
		{
		}

		protected override string DefaultViewName => "Preview";

		/// <summary>
		/// A two-pane layout uses the "Standard" view and a single pane uses "Preview". The result
		/// is a new ScriptureView that keeps the base view's name, XSLTs and settings but carries
		/// the combined, theme-resolved CSS; the view returned by the lookup is not changed here.
		/// </summary>
		public ScriptureView GetViewByName(bool twoPane, DiffChangeStyle changeStyle)
		{
			var newView = GetViewByName(twoPane ? "Standard" : "Preview");
			// The diff rules are appended after the view's own CSS, so they come later in the
			// cascade. ReplaceTokens runs over the whole string, so tokens in either part are
			// resolved.
			var css = Theme.Current.ReplaceTokens(newView.Css
				+ GetCssForDiff(changeStyle, ".diffadd", ".diffremove"), true);
			newView = new ScriptureView(newView.Name, newView.XsltForward, newView.XsltReverse, css,
				newView.Settings);
			// The fresh view gets a resolver bound to this source.
			newView.XmlResolver = new ScriptureViewXmlResolver(this);
			return newView;
		}

		/// <summary>
		/// Joins all selectors with ", " into one rule. Example: UnderlineStrikeThrough with
		/// [".diffadd", ".x"] gives ".diffadd, .x { color: (color:text_warning); text-decoration:
		/// underline; }". Both underline styles produce the same add rule and differ only in how
		/// removals look.
		/// </summary>
		public static string GetCSSForDiffAdd(DiffChangeStyle changeStyle,
			IEnumerable<string> cssAddSelectors)
		{
			switch (changeStyle)
			{
				case DiffChangeStyle.UnderlineStrikeThrough:
					return String.Join(", ", cssAddSelectors)
					       + " { color: (color:text_warning); text-decoration: underline; }";
				case DiffChangeStyle.Underlinesuperscript:
					return String.Join(", ", cssAddSelectors)
						   + " { color: (color:text_warning); text-decoration: underline; }";
				case DiffChangeStyle.BlueGray:
					// BlueGray reads the shared HighlightColor setting. "Bright" selects the
					// high-contrast _hc background token; any other value, not only "Light", falls
					// through to the light token.
					switch (Paratext.Base.SharedSettings.Settings.Default.HighlightColor)
					{
						case "Bright":
							return String.Join(", ", cssAddSelectors)
								   + " { background: (color:background_text_new_hc); font-weight: bold; text-decoration: none; color: Black; }";
						default:
						case "Light":
							return String.Join(", ", cssAddSelectors)
								   + " { background: (color:background_text_new); font-weight: bold; text-decoration: none; color: Black; }";
					}
				// Every other style gets a bold rule with a literal light-green background, so no
				// theme token is involved.
				default:
					return String.Join(", ", cssAddSelectors)
					       + " { background:lightgreen; font-weight: bold; text-decoration: none; color: Black; }";
			}
		}

		public static string GetCSSForDiffAdd(DiffChangeStyle changeStyle, string cssAddSelector)
		{
			return GetCSSForDiffAdd(changeStyle, new List<string>() {cssAddSelector});
		}

		/// <summary>
		/// Mirrors GetCSSForDiffAdd. Underlinesuperscript shows removed text at 0.66em, aligned to
		/// text-top, instead of striking it through. isSBAHiddenAddition changes only the default
		/// branch, where it adds bold.
		/// </summary>
		public static string GetCSSForDiffRemove(DiffChangeStyle changeStyle,
			IEnumerable<string> cssRemoveSelectors, bool isSBAHiddenAddition = false)
		{
			switch (changeStyle)
			{
				case DiffChangeStyle.UnderlineStrikeThrough:
					return String.Join(", ", cssRemoveSelectors)
						   + " { color: (color:text_warning); text-decoration: line-through; }";
				case DiffChangeStyle.Underlinesuperscript:
					return String.Join(", ", cssRemoveSelectors)
						   + " { color: (color:text_warning); text-decoration: none; vertical-align: text-top; font-size: 0.66em; }";
				case DiffChangeStyle.BlueGray:
					switch (Paratext.Base.SharedSettings.Settings.Default.HighlightColor)
					{
						case "Bright":
							// BlueGray emits two rules separated by CRLF, and the second removes
							// the line-through on hover. Example: [".diffremove"] gives
							// ".diffremove { ... line-through ... }\r\n.diffremove:hover {
							// text-decoration: none; }". The selector sequence is enumerated
							// twice.
							return String.Join(", ", cssRemoveSelectors)
								   + " { background: (color:background_text_deleted_hc); text-decoration: line-through; color: White; }\r\n" + String.Join(", ", cssRemoveSelectors.Select(style => style + ":hover"))
								   + " { text-decoration: none; }";
						default:
						case "Light":
							return String.Join(", ", cssRemoveSelectors)
								   + " { background: (color:background_text_deleted); text-decoration: line-through; color: White; }\r\n" + String.Join(", ", cssRemoveSelectors.Select(style => style + ":hover"))
								   + " { text-decoration: none; }";
					}
				// Uses a literal pink background with no theme token; bold is added only for an
				// SBA hidden addition.
				default:
					return String.Join(", ", cssRemoveSelectors) + " { background:pink;"
						+ (isSBAHiddenAddition ? " font-weight: bold;" : "")
						+ " text-decoration: none; color: Black; }";
			}
		}

		public static string GetCSSForDiffRemove(DiffChangeStyle changeStyle, string cssRemoveSelector,
			bool isSBAHiddenAddition = false)
		{
			return GetCSSForDiffRemove(changeStyle, new List<string>() {cssRemoveSelector}, isSBAHiddenAddition);
		}

		/// <summary>
		/// Produces the add rule, then CRLF, then the remove rule; isSBAHiddenAddition stays at its
		/// default of false here.
		/// </summary>
		public static string GetCssForDiff(DiffChangeStyle changeStyle,
			IEnumerable<string> cssAddSelectors, IEnumerable<string> cssRemoveSelectors)
		{
			return GetCSSForDiffAdd(changeStyle, cssAddSelectors) + "\r\n" +
				GetCSSForDiffRemove(changeStyle, cssRemoveSelectors);
		}

		public static string GetCssForDiff(DiffChangeStyle changeStyle, string cssAddSelector,
			string cssRemoveSelector)
		{
			return GetCssForDiff(changeStyle, new List<string>() {cssAddSelector},
				new List<string> {cssRemoveSelector});
		}
	}

	/// <summary>
	/// Converter for diff views that hands the USFM-to-USX step to a caller-supplied function
	/// instead of the base conversion.
	/// </summary>
	internal class DiffViewUsfmXhtmlConverter : ViewUsfmXhtmlConverter
	{
		readonly Func<string, System.Xml.XmlDocument> usfmToUsxDocument;
		readonly bool forceNonReversible;

		/// <summary>
		/// Always passes ShowNotes.FootnotesAndCrossRefs, whatever the view is. The two xslParams
		/// entries give the XSLT localized pieces of the label for chapters reported as unchanged.
		/// </summary>
		public DiffViewUsfmXhtmlConverter(ScriptureView view,
			List<AnnotationSource> annotationSources, ScrText scrText, SIL.Scripture.VerseRef vRef,
			ScrStylesheet scrStylesheet, SIL.Scripture.ScrVers versification, string defaultFont,
			string defaultFontFeature, string defaultHtmlLang, int defaultFontSize, string scrTextDirectory,
			string settingsDirectory, string footnoteCallers, string crossReferenceCallers,
			bool rightToLeft,
			bool vertical,
			Func<string, System.Xml.XmlDocument> usfmToUsxDocument,
			bool forceNonReversible)
		: base(view, annotationSources, ShowNotes.FootnotesAndCrossRefs,
				scrText, vRef,
				scrStylesheet, versification, defaultFont, defaultFontFeature, defaultHtmlLang,
				defaultFontSize, scrTextDirectory, settingsDirectory, footnoteCallers,
				crossReferenceCallers,
				rightToLeft, vertical)
		{
			this.usfmToUsxDocument = usfmToUsxDocument;
			this.forceNonReversible = forceNonReversible;
			xslParams["UnchangedChapterPre"] = Localizer.Str("DiffViewUsfmXhtmlConverter_1", "Chapter ");
			xslParams["UnchangedChapterPost"] = Localizer.Str("DiffViewUsfmXhtmlConverter_2", " unchanged");
		}

		/// <summary>
		/// Takes every display setting from scrText: the stylesheet for the reference's book, the
		/// versification, font and language data, the directories, and the text direction. An empty
		/// CrossReferenceCallers string is replaced by "†".
		/// </summary>
		public DiffViewUsfmXhtmlConverter(ScriptureView view,
			ScrText scrText, SIL.Scripture.VerseRef vRef, List<AnnotationSource> annotationSources,
			Func<string, System.Xml.XmlDocument> usfmToUsxDocument, bool forceNonReversible)
		: this(view, annotationSources, scrText, vRef, scrText.ScrStylesheet(vRef.BookNum),
				scrText.Settings.Versification, scrText.Language.FontName, scrText.Language.FontFeatures,
				scrText.Language.HtmlLang, scrText.Language.FontSize,
				scrText.Directory, scrText.SettingsDirectory,
				scrText.Language.FootnoteCallers,
				scrText.Language.CrossReferenceCallers != "" ? scrText.Language.CrossReferenceCallers : "†",
				scrText.RightToLeft,
				scrText.Settings.Vertical,
				usfmToUsxDocument, forceNonReversible)
		{
			// These lines run after the chained constructor has already set the same values, so
			// the strings from these localizer keys are the ones left in xslParams.
			this.usfmToUsxDocument = usfmToUsxDocument;
			this.forceNonReversible = forceNonReversible;
			xslParams["UnchangedChapterPre"] = Localizer.Str("DiffViewUsfmXhtmlConverter_3", "Chapter ");
			xslParams["UnchangedChapterPost"] = Localizer.Str("DiffViewUsfmXhtmlConverter_4", " unchanged");
		}

		/// <summary>
		/// True only when the base converter is reversible and the caller has not forced it to be
		/// non-reversible.
		/// </summary>
		public override bool Reversible => base.Reversible && !forceNonReversible;

		protected override System.Xml.XmlDocument ConvertUsfmToUsx(string usfm)
		{
			// Whatever the supplied function returns is the USX that gets rendered.
			return usfmToUsxDocument.Invoke(usfm);
		}

		/// <summary>
		/// Returns the converter's own dictionary, not a copy, so any change made through it
		/// affects this converter.
		/// </summary>
		public Dictionary<string, object> XslParams => xslParams;
	}
}
