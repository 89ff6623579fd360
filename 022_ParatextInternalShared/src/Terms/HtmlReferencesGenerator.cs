/*
 * Writes the references pane as one HTML table in a StringBuilder, in the call order
 * BiblicalTermsHTMLBuilder.Build uses. Begin starts the page, stylesheet and table body.
 * BeginReference and EndReference wrap one row per verse, and BeginProject selects the project
 * that the following cell calls read. End closes the table and adds links offering hidden
 * references. Begin creates the builder, so it must be the first call. Verse references in ids and
 * hrefs have spaces replaced by underscores, so GEN 1:1 becomes GEN_1:1.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.IO;
using System.Security.Policy;
using System.Text;
using Paratext.Data.Themes;
using Paratext.InternalShared.ScriptureEditor;
using NetLoc;
using PtxUtils;

namespace Paratext.InternalShared.Terms
{
	public class HtmlReferencesGenerator : IReferencesGenerator
	{
		private StringBuilder _builder;
		/// <summary>
		/// Set by BeginProject; BeginCell uses it so that only the first column allows dragging and
		/// dropping.
		/// </summary>
		private int _projectNumber;
		private Data.ScrText _scrText;

		public void Begin(List<Data.ScrText> projects, IEnumerable<string> fontFamilies, bool showWhitespace)
		{
			_builder = new StringBuilder();
			_builder.Append("<html><head><meta charset='UTF-8'><style>");
			var cssStream = new StreamReader(Assembly.GetExecutingAssembly().
				GetManifestResourceStream(GetType(), "BiblicalTermsRenderings.css"));
			var origCss = cssStream.ReadToEnd();
			// With showWhitespace, the whitespace rules are appended to the stylesheet before
			// theme tokens are replaced.
			if (!showWhitespace)
				_builder.Append(Theme.Current.ReplaceTokens(origCss));
			else
			{
				StringBuilder bldr = new StringBuilder(origCss);
				PtxUtils.CSS.StringBuilderUtils.AppendCssForWhitespace(bldr, "");
				_builder.Append(Theme.Current.ReplaceTokens(bldr.ToString()));
			}
			_builder.Append(CSSCreator.CreateLanguagesCss(fontFamilies, projects));
			_builder.Append("</style></head>");

			_builder.Append("<body class='tool'>");
			_builder.Append("<table><colgroup>");
			for (int i = 0; i < projects.Count; i++)
				_builder.Append("<col/>");
			_builder.Append("</colgroup>");

			_builder.Append("<tbody>");
		}

		public void End(int outsideOfVerseRange, int outsideOfCreatedBooks, bool listOfReferencesTruncated)
		{
			_builder.Append("</tbody></table>");

			// Each link appears only when something was hidden or cut off, and each is told apart
			// by its href scheme.
			if (outsideOfVerseRange > 0)
				_builder.Append("<p><a href='verserange:'>" + Localizer.Str("HtmlReferencesGenerator_1",
				"Also show references in other books in this project") + "</a></p>");
			if (outsideOfCreatedBooks > 0)
				_builder.Append("<p><a href='createdbooks:'>" + Localizer.Str("HtmlReferencesGenerator_2",
				"Also show references in books not yet created in this project") + "</a></p>");
			if (listOfReferencesTruncated)
				_builder.Append("<p><a href='showall:'>" + Localizer.Str("HtmlReferencesGenerator_3",
				"Show All Occurrences") + "</a></p>");

			_builder.Append("</body></html>");
		}

		public void BeginReference(SIL.Scripture.VerseRef verseRef)
		{
			_builder.Append("<tr id='" + verseRef.ToString().Replace(' ', '_') + "'>");
		}

		public void EndReference()
		{
			_builder.Append("</tr>");
		}

		public void BeginProject(int projectNumber, Data.ScrText scrText)
		{
			_projectNumber = projectNumber;
			_scrText = scrText;
		}

		public void BeginCell(SIL.Scripture.VerseRef vref)
		{
			var vrefSafe = VrefSafe(vref);
			// Every column but the first cancels drag-start and drop events.
			string suppressDrag = _projectNumber == 0 ? "" :
				" ondragstart='return false;' ondrop='return false;' ";
			_builder.Append("<td dir='").Append(_scrText.RightToLeft ? "rtl" : "ltr").Append("'").Append(suppressDrag).Append(">");
			// An HTML comment records the project GUID and the reference, as in
			// projref=GUID|GEN_1:1.
			_builder.Append("<!-- projref=").Append(_scrText.Guid).Append("|").Append(vrefSafe).Append(" -->");
		}

		public void EndCell()
		{
			_builder.Append("</td>");
		}

		public void BeginCellHeader()
		{
			_builder.Append("<div>");
		}

		public void EndCellHeader()
		{
			_builder.Append("</div>");
		}

		public void AddVerseText(string markedVerseText)
		{
			_builder.Append("<p class='language_").Append(StringUtils.ToSafeText(_scrText.Settings.LanguageID.Id)).
				Append("'>").Append(markedVerseText).Append("</p>");
		}

		public void AddReadonlyRenderingStatus(string status)
		{
			_builder.Append("<span class='status ").Append(status).Append("'>&#160;</span>");
		}

		public void AddEditableRenderingStatus(SIL.Scripture.VerseRef vref, string className)
		{
			var vrefSafe = VrefSafe(vref);
			// The status link's href has the form className:GUID|reference, such as
			// deny:GUID|GEN_1:1.
			_builder.Append("<a href='").Append(className).Append(':').Append(_scrText.Guid).Append("|").Append(vrefSafe).Append("'>&#160;</a>");
		}

		public void AddLink(SIL.Scripture.VerseRef vref)
		{
			var vrefSafe = VrefSafe(vref);
			// The link text keeps the unmodified reference; only the href uses the underscore
			// form.
			_builder.Append("<a href='goto:" + vrefSafe + "'>").Append(vref).Append("</a>");
		}

		public void AddEditLink(SIL.Scripture.VerseRef vref)
		{
			var vrefSafe = VrefSafe(vref);
			// Edit links use hrefs of the form edit:GUID|reference.
			_builder.Append("<a href='edit:").Append(_scrText.Guid).Append("|").Append(vrefSafe).Append("'>"
				+ Localizer.Str("HtmlReferencesGenerator_4", "Edit") + "</a>");
		}

		public string ToOutputString()
		{
			return _builder.ToString();
		}

		private static string VrefSafe(SIL.Scripture.VerseRef vref)
		{
			return vref.ToString().Replace(' ', '_');
		}
	}
}
