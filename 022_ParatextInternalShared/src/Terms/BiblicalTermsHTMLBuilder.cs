/*
 * Produces the HTML for the Biblical Terms tool, showing one term across several projects.
 * BuildRenderingsPane writes one column per project with its renderings, notes and glossary entry.
 * Build walks verse references and drives an IReferencesGenerator through Begin, per-reference,
 * per-project and per-cell calls, then End. Renderings, edit permissions and glossaries come from
 * GetOriginalProjects, index for index with the displayed projects, while verse text and column
 * attributes come from the displayed projects themselves. The first project alone decides whether
 * a reference is shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;
using System.Runtime;
using System.Text;
using SIL.Scripture;
using Paratext.Data;
using Paratext.Data.Linguistics;
using Paratext.Data.Terms;
using Paratext.Data.Terms.Filters;
using Paratext.InternalShared.ScriptureEditor;
using Paratext.Data.Users;
using UnicodeHelper;
using PtxUtils;
using PtxUtils.AutoReplace;
using PtxUtils.CSS;
using Paratext.Data.Themes;
using NetLoc;

namespace Paratext.InternalShared.Terms
{
	/// ---------------------------------------------------------------------------------------
	/// <summary>
	/// Helper class to build content for Biblical Terms screen
	/// </summary>
	/// ---------------------------------------------------------------------------------------

	public class BiblicalTermsHTMLBuilder
	{
		/// <summary>
		/// Font families handed to CSSCreator and, in Build, to the generator.
		/// </summary>
		private readonly IEnumerable<string> _fontFamilies;
		/// <summary>
		/// Language CSS computed once in the constructor for the projects and fonts given then; it
		/// is not rebuilt later.
		/// </summary>
		private readonly string languagesCss;
		/// <summary>
		/// Displayed projects in column order; each index also selects the matching entry of
		/// GetOriginalProjects and of the per-project lists built in Build and BuildRenderingsPane.
		/// </summary>
		private readonly List<ScrText> projects;
		
		public BiblicalTermsHTMLBuilder(IEnumerable<ScrText> scrTexts, IEnumerable<string> fontFamilies)
		{
			_fontFamilies = fontFamilies;
			projects = scrTexts.ToList();
			languagesCss = CSSCreator.CreateLanguagesCss(_fontFamilies, projects);
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Formats the notes of a rendering as HTML: the first line as a span,
		/// each further line as a paragraph.
		/// </summary>
		/// <param name="termRendering">The term rendering.</param>
		/// <returns>the formatted notes</returns>
		/// ------------------------------------------------------------------------------------
		public static string FormattedNotes(TermRendering termRendering)
		{
			// Outer whitespace is dropped first, so notes holding only blanks yield an empty
			// string. Example: "a\nb" gives " --- <span class="Notes">a</span>" followed by a
			// newline and "<p class="Notes">b</p>".
			string notes = termRendering.Notes.Trim();

			if (notes == "")
				return "";

			string retValue;
			if (notes.Contains("\n"))
			{
				var arr = notes.Split(new[] { '\n'});
				retValue = " --- <span class=\"Notes\">" + EscapeText(arr[0]) + "</span>";

				for (int i = 1; i < arr.Length; i++)
					retValue = retValue + "\n<p class=\"Notes\">" + EscapeText(arr[i]) + "</p>";
			}
			else
				retValue = " --- <span class=\"Notes\">" + EscapeText(notes) + "</span>";
			return retValue;
		}

		/// <summary>
		/// Passes null through so callers can hand in values that may be null; StringBuilder.Append
		/// then appends nothing for them.
		/// </summary>
		private static string EscapeText(string value)
		{
			return value == null ? null : HTMLBuilder.EscapeSpecialCharacters(value);
		}

		/// <summary>
		/// Returns a whole HTML page. It holds a fixed header table of per-project links, then a
		/// second table whose header row lists each project's rendering entries, notes and any
		/// glossary entry. With showWhitespace, whitespace is marked both in the CSS and in each
		/// rendering entry.
		/// </summary>
		public string BuildRenderingsPane(string termId, bool showWhitespace)
		{
			var requestingView = new List<bool>(projects.Count);
			var renderings = new List<TermRendering>(projects.Count);
			var glossaries = new List<KeyValuePair<string, string>>(projects.Count);
			
			List<ScrText> origProjects = GetOriginalProjects();
			for (int i = 0; i < origProjects.Count; i++)
			{
				// Permission, rendering and glossary are read from the original project, so a
				// Study Bible additions column shows its base translation's renderings.
				requestingView.Add(origProjects[i].Permissions.CanEdit(Data.Users.PermissionType.Renderings));
				var rendering = TermRenderings.GetTermRenderings(origProjects[i]).GetRendering(termId);
				renderings.Add(rendering);
				string glossaryTerm = rendering.Glossary;
				string glossaryDefinition = null;
				// The definition is looked up only when the rendering names a glossary term; "\p "
				// markers in it become line breaks.
				if (!String.IsNullOrEmpty(glossaryTerm))
				{
					GlossaryParser glossaryParser =
						new GlossaryParser(origProjects[i]);
					glossaryDefinition =
						glossaryParser.GetDefinition(glossaryTerm).Replace(@"\p ", Environment.NewLine);
				}
				// Added even when there is no term, which keeps glossaries aligned by index with
				// projects.
				glossaries.Add(new KeyValuePair<string, string>(glossaryTerm, glossaryDefinition));
			}

			var bldr = new StringBuilder();
			bldr.Append("<html><head><meta charset='UTF-8'><style>");
			// The stylesheet is an embedded resource scoped to this type's namespace, and it is
			// read afresh on each call.
			var cssStream = new StreamReader(Assembly.GetExecutingAssembly().
				GetManifestResourceStream(GetType(), "BiblicalTermsRenderings.css"));
			var cssSb = new StringBuilder(cssStream.ReadToEnd());
			// Whitespace rules are appended before ReplaceTokens so that theme tokens in them are
			// substituted too.
			if (showWhitespace)
				StringBuilderUtils.AppendCssForWhitespace(cssSb, "");
			bldr.Append(Theme.Current.ReplaceTokens(cssSb.ToString()));
			bldr.Append(languagesCss);
			bldr.Append("</style></head>");
			bldr.Append("<body class='tool'>");

			bldr.Append("<table class='fixed'><colgroup>");
			for (int i = 0; i < projects.Count; i++)
				bldr.Append("<col/>");
			bldr.Append("</colgroup>");

			bldr.Append("<thead><tr>");

			for (int i = 0; i < projects.Count; i++)
			{
				bldr.Append("<th scope='col' dir='").Append(projects[i].RightToLeft ? "rtl" : "ltr").Append("'>");
				// The link targets the displayed project's GUID, even though the permission was
				// taken from the original project.
				bldr.Append("<a href='renderings:" ).Append( projects[i].Guid).Append("' title='");
				if (requestingView[i])
				{
					bldr.Append(Localizer.Str("BiblicalTermsHTMLBuilder_1", "Edit Renderings"));
					// This closes the title attribute and opens a class attribute; the quote that
					// ends it comes from the next append, giving title='…' class='editable'.
					bldr.Append("' class='editable");
				}
				else
					bldr.Append(Localizer.Str("BiblicalTermsHTMLBuilder_2", "View Renderings"));
				// The anchor holds only a non-breaking space, so what it shows depends on the
				// stylesheet.
				bldr.Append("'>&#160;</a>");
				// A glossary link is written only when the rendering names a glossary term.
				if (!String.IsNullOrEmpty(glossaries[i].Key))
				{
					bldr.Append("<a href='glossary:").Append(projects[i].Guid).Append("' title='");
					bldr.Append(Localizer.Str("BiblicalTermsHTMLBuilder_3",
						"Glossary entry related to the biblical term"));
					bldr.Append("'>&#160;</a>");
				}
				bldr.Append("<span>");
				bldr.Append(projects[i].Name);
				bldr.Append("</span></th>");
			}

			bldr.Append("</tr></thead></table>");

			bldr.Append("<table><colgroup>");
			for (int i = 0; i < projects.Count; i++)
				bldr.Append("<col/>");
			bldr.Append("</colgroup>");

			bldr.Append("<thead><tr>");

			for (int i = 0; i < projects.Count; i++)
			{
				TermRendering rendering = renderings[i];
				// Same language class form as HtmlReferencesGenerator.AddVerseText, so both panes
				// use one class name for a project's language.
				var langAsClass = "language_" + StringUtils.ToSafeText(projects[i].Settings.LanguageID.Id);

				bldr.Append("<th scope='col' dir='").Append(projects[i].RightToLeft ? "rtl" : "ltr").Append("'>");

				string notes = rendering.Notes;

				// A column with no entries, no notes and no glossary term gets just a non-breaking
				// space.
				if (rendering.RenderingsEntries.Any() || !string.IsNullOrEmpty(notes) || !string.IsNullOrEmpty(glossaries[i].Key))
				{
					// A guessed rendering adds the guessed class to the list.
					bldr.Append("<ul class='").Append(langAsClass).Append(rendering.Guess ? " guessed" : "").Append("'>");
					foreach (string entry in rendering.RenderingsEntries)
					{
						string notesProperty;
						// Splits an entry into its rendering text, which is returned, and its
						// attached notes, which come back through the out parameter; both are
						// escaped before output.
						string r = EscapeText(TermRendering.RemoveNotesFromRenderingEntry(entry, out notesProperty));
						if (showWhitespace)
							r = AutoReplaceEntry.MarkWhiteSpaceInText(r, false);
						bldr.Append("<li><span>").Append(r).Append("</span>  <span>").Append(EscapeText(notesProperty)).Append("</span></li>");
					}
					bldr.Append("</ul>");
					if (!string.IsNullOrEmpty(notes))
						bldr.Append("<p>").Append(EscapeText(notes)).Append("</p>");
					if (!string.IsNullOrEmpty(glossaries[i].Key))
					{
						bldr.Append("<dl class='").Append(langAsClass).Append("'>");
						bldr.Append("<dt>").Append(EscapeText(glossaries[i].Key)).Append("</dt>");
						bldr.Append("<dd>").Append(EscapeText(glossaries[i].Value)).Append("</dd></dl>");
					}
				}
				else
				{
					bldr.Append("&#160;");
				}
				bldr.Append("</th>");
			}
			
			bldr.Append("</tr></thead>");
			bldr.Append("</body></html>");

			return bldr.ToString();
		}

		/// <summary>
		/// Returns whatever the generator produces. References are de-duplicated by verse and
		/// filtered by the first project. When limitCountOfOccurrences is set, shown occurrences
		/// are capped at 500. Counts of references hidden because they fall outside the verse range
		/// or outside created books are passed to End.
		/// </summary>
		public string Build(IReferencesGenerator generator, List<VerseRef> references, string termId,
			TermFilterSelectionAdapter filterAdapter, bool showReferencesOutsideOfVerseRange,
			bool showReferencesOutsideOfCreatedBooks, bool limitCountOfOccurrences, bool useMorphology, bool showWhitespace)
		{
			var analysers = new List<LexicalAnalyser>();
			var renderings = new List<TermRendering>(projects.Count);
			var requestingView = new List<bool>(projects.Count);

			List<ScrText> origProjects = GetOriginalProjects();
			for (int i = 0; i < origProjects.Count; i++)
			{
				// Only the first project gets a lexical analyser, and only when useMorphology is
				// set; the other columns match renderings without one.
				analysers.Add((useMorphology && i == 0) ? ParatextLexicalAnalyser.Get(origProjects[i]) : null);
				requestingView.Add(origProjects[i].Permissions.CanEdit(Data.Users.PermissionType.Renderings));
				
				TermRendering rendering = TermRenderings.GetTermRenderings(origProjects[i]).GetRendering(termId);
				renderings.Add(rendering);
			}

			// Counters for references hidden by the two filter options; End receives them.
			int outsideOfVerseRange = 0;
			int outsideOfCreatedBooks = 0;
			int occurrencesIncluded = 0;
			bool listOfReferencesTruncated = false;

			generator.Begin(projects, _fontFamilies, showWhitespace);

			// Keys on BBBCCCVVV, so a verse listed several times yields one row; for example, two
			// entries for GEN 1:1 give a single row.
			HashSet<int> referencesToShow = new HashSet<int>();
			for (int i = 0; i < references.Count; i++)
			{
				VerseRef vref = references[i];
				if (referencesToShow.Contains(vref.BBBCCCVVV))
					continue;
				referencesToShow.Add(vref.BBBCCCVVV);

				// Each break below leaves only the project loop, so a skipped reference still gets
				// its BeginReference and EndReference, just no cells.
				generator.BeginReference(vref);
				// Once 500 occurrences are included the flag stays set. Later references still
				// update the filter counts for project 0 but break before any cell; for example,
				// the 501st accepted reference is dropped and End offers to show all.
				if (limitCountOfOccurrences && occurrencesIncluded >= 500)
					listOfReferencesTruncated = true;

				for (int projectNumber = 0; projectNumber < projects.Count; projectNumber++)
				{
					VerseRef vrefClone;

					// Cloned so the versification change leaves the entry in references untouched;
					// each project converts from that entry afresh.
					vrefClone = vref.Clone();
					var scrText = projects[projectNumber].GetJoinedText(vrefClone.BookNum);
					vrefClone.ChangeVersification(scrText.Settings.Versification);

					ScrText sText = scrText;
					// Must come before the cell calls, which use the project set here.
					generator.BeginProject(projectNumber, sText);

					// First check to be sure we should include this reference
					if (projectNumber == 0)
					{
						var referenceAcceptableResult = filterAdapter.AcceptOccurrenceReference(vrefClone);
						if (referenceAcceptableResult != OccurrenceAcceptanceState.Accepted) // Test for possible suppression
						{
							if (!showReferencesOutsideOfCreatedBooks &&
								referenceAcceptableResult == OccurrenceAcceptanceState.OutsideCreatedBooks)
							{
								++outsideOfCreatedBooks;
								break;
							}

							if (!showReferencesOutsideOfVerseRange &&
								referenceAcceptableResult == OccurrenceAcceptanceState.OutsideVerseRange)
							{
								++outsideOfVerseRange;
								break;
							}

							// Now know that the state actually is suppression-worthy
							if (referenceAcceptableResult == OccurrenceAcceptanceState.Rejected)
								break;
						}
					}

					LexicalAnalyser analyser = analysers[projectNumber];
					TermRendering rendering = renderings[projectNumber];

					bool renderingFound, renderingDenied;
					string markedVerseText;
					GetRenderingStatus(sText, vrefClone, rendering, analyser, showWhitespace, out renderingFound, out renderingDenied,
						out markedVerseText);

					// Use the search result to determine whether
					// the instance is actually to be shown.
					if (projectNumber == 0)
					{
						if (listOfReferencesTruncated || !filterAdapter.AcceptOccurrenceState(renderingFound, renderingDenied))
							break;

						++occurrencesIncluded;
					}

					generator.BeginCell(vrefClone);

					generator.BeginCellHeader();
					// A found rendering, or one the user may not edit, gets a plain status of
					// found, denied or missing. Otherwise the status is a link that toggles the
					// denial; for example, not found and not denied gives class deny.
					if (renderingFound || !requestingView[projectNumber])
					{
						string status = "found";
						if (!renderingFound)
							status = renderingDenied ? "denied" : "missing";
						generator.AddReadonlyRenderingStatus(status);
					}
					else
					{
						string className = renderingDenied ? "undeny" : "deny";
						generator.AddEditableRenderingStatus(vrefClone, className);
					}
					// The goto link appears only in the first column.
					if (projectNumber == 0)
						generator.AddLink(vrefClone);

					//Create edit link for this verse
					if (sText.Settings.BooksPresentSet.IsSelected(vrefClone.BookNum) &&
						sText.Permissions.CanEdit(vrefClone.BookNum, vrefClone.ChapterNum, null, PermissionSet.Merged))
					{
						generator.AddEditLink(vrefClone);
					}
					generator.EndCellHeader();

					generator.AddVerseText(markedVerseText);
					generator.EndCell();
				}
				generator.EndReference();
			}
			generator.End(outsideOfVerseRange, outsideOfCreatedBooks, listOfReferencesTruncated);
			return generator.ToOutputString();
		}

		protected static string MarkRenderings(ScrText scrText, LexicalAnalyser analyser,
			TermRendering rendering, string text, bool showWhitespace, out bool renderingFound)
		{
			// Empty verse text counts as not found.
			if (string.IsNullOrEmpty(text))
			{
				renderingFound = false;
				return "";
			}

			// Every match is wrapped in a b element, with the guessed class for a guessed
			// rendering.
			var startElement = rendering.Guess ? "<b class='guessed'>" : "<b>";
			var renderingsMarked = rendering.GetMatcher().ReplaceAllMatches(text, analyser, scrText, true,
				(fullText, match, offset) =>
				{
					if (showWhitespace)
						match = AutoReplaceEntry.MarkWhiteSpaceInText(match, false);
					return startElement + match + "</b>";
				});
			// Found is derived by comparing output with input: each match adds a tag, so the text
			// differs exactly when at least one match was wrapped.
			renderingFound = renderingsMarked != text;
			return renderingsMarked;
		}

		/// <summary>
		/// Where the verse texts of term references are read from: the project's parser, which keeps
		/// the parsed books (as GetRenderingStatus reads them).
		/// </summary>
		public static ScrParser GetVerseCache(ScrText scrText)
		{
			return scrText.Parser;
		}

		/// <summary>
		/// Determines if a reference is in the text and bold marks it if found.
		/// </summary>
		private static void GetRenderingStatus(ScrText scrText,
			VerseRef vref, TermRendering rendering, LexicalAnalyser analyser, bool showWhitespace,
			out bool renderingFound, out bool renderingDenied, out string markedVerseText)
		{
			var scrParser = scrText.Parser;

			string text = "";

			// For Psalms, verse 0 is discounted as a reference in the results.
			// This is a cheat that allows Psalms 1:1.0 to be fetched.
			// This vref gets incremented before the generated anchor is written to the user,
			// thus restoring the rendering's original verse switch back to point to verse 1.
			if (vref.VerseNum == 1 && vref.Book == "PSA")
			{
				vref.VerseNum = 0;
				text = scrParser.GetVerseTextAllSegments(vref);
				// Restored before the next read, so verse 1 itself is appended after verse 0 and
				// the denial lookup below uses verse 1.
				vref.VerseNum = 1;
			}

			text += scrParser.GetVerseTextAllSegments(vref);

			// Escaped before marking, so the b tags added by MarkRenderings are the only markup;
			// matching runs on the escaped text.
			text = HTMLBuilder.EscapeSpecialCharacters(text);

			renderingDenied = false;
			markedVerseText = MarkRenderings(scrText, analyser, rendering, text, showWhitespace, out renderingFound);
			// Denials are consulted only when no rendering was found, so a found rendering is
			// never reported as denied; they are keyed by BBBCCCVVV.
			if (!renderingFound)
				renderingDenied = rendering.Denials.Contains(vref.BBBCCCVVV);
		}

		/// <summary>
		/// Returns a list of the same length and order as projects, which callers index in step
		/// with projects.
		/// </summary>
		private List<ScrText> GetOriginalProjects()
		{
			var origProjects = new List<ScrText>();
			//Find the original-language project (i.e., the parent project if this is an SB Additions project)
			for (int i = 0; i < projects.Count; i++)
			{
				if (projects[i].Settings.IsStudyBibleAdditions && projects[i].Settings.TranslationInfo.BaseTranslationExists)
					origProjects.Add(projects[i].Settings.TranslationInfo.BaseScrText);
				else
					origProjects.Add(projects[i]);
			}
			return origProjects;
		}
	}
}
