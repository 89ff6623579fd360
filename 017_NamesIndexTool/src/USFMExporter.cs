/*
 * Writes a names index as USFM, either to any TextWriter or as a book of the index's project, and
 * records print layout settings. The constructor stores the options and calls MeasureColumns once;
 * it sorts, filters and formats references exactly as WriteUSFM does, so the measured widths fit
 * the rows written later. WriteToParatext creates the book, writes an \id line followed by
 * WriteUSFM output, stores the text, then WriteSSFData saves format options and column widths into
 * the project settings. Letter sections come from GetSectionHeading, which prefers the collator's
 * indexer and otherwise uses the project's letter list.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Drawing;
using NamesIndexTool.Data;
using PtxUtils;
using CBUtilities;
using Paratext.Data;
using Paratext.Base;

namespace NamesIndexTool {
	public class USFMExporter {
		NamesIndex ni;
		BookInfoSource bookInfoSource;
		/// <summary>
		/// Built from the project; GetSectionHeading uses its indexer only when it is a
		/// StringCollator.
		/// </summary>
		IComparer<string> collator;

		bool indexLetters;
		bool includeDescriptions;
		bool includeSees;
		string nameStyle;

		//xt* conversion options
		bool descNextLine;
		bool descIndent;
		bool descItalic;
		bool removeNumIfDesc;
		string descPrefix;
		string descPostfix;
		bool seesNextLine;

		/// <summary>
		/// Largest measured widths for book plus chapter, verse groups and multiplier; they start
		/// at 0 and only grow.
		/// </summary>
		double[] colWidths = new double[3];

		public USFMExporter(NamesIndex ni, BookInfoSource bookInfoSource, bool indexLetters, bool includeDescriptions, bool descNextLine, bool descIndent, bool descItalic, bool removeNumIfDesc, string descPrefix, string descPostfix, bool includeSees, bool seesNextLine, string nameStyle) {
			this.ni = ni;
			this.bookInfoSource = bookInfoSource;
			collator = ParatextStringCollator.CreateStringCollator(ni.Project, false);
			this.indexLetters = indexLetters;
			this.includeDescriptions = includeDescriptions;
			this.includeSees = includeSees;
			this.nameStyle = nameStyle;
			this.descIndent = descIndent;
			this.descItalic = descItalic;
			this.descNextLine = descNextLine;
			this.descPrefix = descPrefix;
			this.descPostfix = descPostfix;
			this.removeNumIfDesc = removeNumIfDesc;
			this.seesNextLine = seesNextLine;
			// Widths are measured only here, so entries changed after construction are not
			// reflected in the saved column widths.
			MeasureColumns();
		}

		public void WriteToParatext(string exportBook)
		{
			ScrText paratext = ni.Project;

			ScriptureTemplate temp = new ScriptureTemplate(null);
			int book = SIL.Scripture.Canon.BookIdToNumber(exportBook, true);
			// The book is created in the project before PutText stores the generated text for it.
			temp.CreateOneBook(paratext, book, false, false);

			StringWriter writer = new StringWriter();
			writer.WriteLine("\\id {0}", exportBook);
			WriteUSFM(writer);
			string text = writer.ToString();
			paratext.PutText(book, 0, false, text, null);
			WriteSSFData(paratext);
		}

		private void WriteSSFData(ScrText scr) {
			scr.Settings.SetSetting("ppNamesChapterVerseSeparator", ni.Format.ChapterVerseDivider);
			scr.Settings.SetSetting("ppNamesFontName", ni.Format.PrintedFontName);
			// Numbers are written with the current culture's formatting.
			scr.Settings.SetSetting("ppNamesFontSize", string.Format("{0}", ni.Format.PrintedFontSize));
			scr.Settings.SetSetting("ppNamesMultiplierPrefix", ni.Format.MultiplierPrefix);
			scr.Settings.SetSetting("ppNamesMultiplierSuffix", ni.Format.MultiplierSuffix);
			// Booleans are stored as "T" or "F".
			scr.Settings.SetSetting("ppNamesChapterFormatBold", ni.Format.ChapterBold ? "T" : "F");
			scr.Settings.SetSetting("ppNamesRepeatBookNames", ni.Format.RepeatBookNames ? "T" : "F");
			scr.Settings.SetSetting("ppNamesCol1Width", string.Format("{0}",colWidths[0]));
			scr.Settings.SetSetting("ppNamesCol2Width", string.Format("{0}",colWidths[1]));
			scr.Settings.SetSetting("ppNamesCol3Width", string.Format("{0}",colWidths[2]));

			scr.Settings.SetSetting("ppNamesDescriptionInclude", includeDescriptions ? "T" : "F");
			scr.Settings.SetSetting("ppNamesDescriptionNextLine", descNextLine ? "T" : "F");
			scr.Settings.SetSetting("ppNamesDescriptionIndent", descIndent ? "T" : "F");
			scr.Settings.SetSetting("ppNamesDescriptionItalic", descItalic ? "T" : "F");
			scr.Settings.SetSetting("ppNamesSeesInclude", includeSees ? "T" : "F");
			scr.Settings.SetSetting("ppNamesSeesNextLine", seesNextLine ? "T" : "F");
			scr.Save();
		}

		public void WriteUSFM(TextWriter writer) {
			ReferenceGroupFormatter rgf = new ReferenceGroupFormatter(ni.Format, bookInfoSource, ni.Canon);
			// Must match the hyphen used in MeasureColumns, or the saved widths would not fit the
			// written rows.
			rgf.ChapterHyphen = "\u2014";
			writer.WriteLine("\\usfm 3");
			writer.WriteLine("\\nidx");
			writer.WriteLine(StringUtils.UnescapeText(ni.USFMIntroText));
			List<NIEntry> entries = new List<NIEntry>(ni.Entries);
			// Sorting puts entries with the same heading next to each other; otherwise a heading
			// could open more than one section.
			entries.Sort(new EntryComparer(ni));
			// Starts empty, so the first entry with a non-empty heading opens chapter 1.
			string curSection = "";
			int sectionCount = 0;
			foreach (NIEntry entry in entries) {
				if (!ni.IsEntryIncluded(entry)) continue;
				string sectionHeading = GetSectionHeading(entry);
				if (!sectionHeading.Equals(curSection)) {
					curSection = sectionHeading;
					sectionCount++;
					// Each letter section becomes a numbered chapter: for Aaron, Abel and Boaz
					// this writes \c 1 before Aaron and \c 2 before Boaz, each with \s A or \s B
					// only when indexLetters is set.
					writer.WriteLine("\\c {0}", sectionCount);
					if (indexLetters) writer.WriteLine("\\s {0}", curSection);
				}
				string name = (removeNumIfDesc ? entry.NameWithoutOptionalNumber : entry.Name);
				// nameStyle is a format string that receives the name as {0} and ModelName as {1}.
				string styledName = string.Format(nameStyle, name, entry.ModelName);
				writer.WriteLine("\\p \\k {0}\\k*", styledName);
				if (includeDescriptions && entry.Description.Length > 0) {
					// // is the USFM optional line break, so descNextLine puts the description on
					// its own line; otherwise a space separates it from the name.
					if (descNextLine) {writer.Write("//");} else {writer.Write(" ");}
					if (descIndent) {writer.Write("\\t\\t");}
					writer.WriteLine(@"\zpa-d {0}{1}{2}\zpa-d*", descPrefix, entry.Description, descPostfix);
				}
				List<NIEntry> sees = ni.GetSeeEntries(entry);
				if (includeSees && sees.Count > 0) {
					if (seesNextLine) {writer.Write("//");} else {writer.Write(" ");}
					string seesString = sees[0].Name;
					for (int i=1; i<sees.Count; i++) {
						seesString += ", " + sees[i].Name;
					}
					// An entry with verses gets a "see also" line; one without verses gets "see",
					// since its cross references are its only content.
					if (entry.Verses.Count > 0) {
						writer.WriteLine(@"\xtSeeAlso {0} {1}\xtSeeAlso*", ni.SeeAlsoString, seesString);
					} else {
						writer.WriteLine(@"\xtSee {0} {1}\xtSee*", ni.SeeString, seesString);
					}
				}
				// Each formatter result becomes one tab-separated row with book and chapter,
				// verses and multiplier, matching the three measured columns; second chapter parts
				// appear only when a range crosses chapters.
				foreach (ReferenceGroupFormatter.Result r in rgf.Format(entry.Verses)) {
					writer.Write(@"//");
					writer.Write(@"\zpa-xb {0}\zpa-xb*", r.Book);
					writer.Write(@"\t \zpa-xc {0}\zpa-xc*", r.FirstChapter);
					writer.Write(@"\t \zpa-xv {0}\zpa-xv*", r.FirstVerses);
					if (r.SecondChapter != "") {
						writer.Write("{0}\\zpa-xc {1}\\zpa-xc*", r.ChapterHyphen, r.SecondChapter);
						writer.Write("\\zpa-xv {0}\\zpa-xv*", r.SecondVerses);
					}
					if (r.Multiplier != "") {
						writer.Write(@"\t {0}", r.Multiplier);
					}
					writer.WriteLine();
				}
			}
		}

		void MeasureColumns() {
			UniscribeMeasurer uniscribe = new UniscribeMeasurer();
			Font bodyFont = ni.Format.PrintedFont;
			Font chapterFont = ni.Format.PrintedChapterFont;
			// use the same ReferenceGroupFormatter configuration that's used in WriteUSFM()
			ReferenceGroupFormatter rgf = new ReferenceGroupFormatter(ni.Format, bookInfoSource, ni.Canon) { ChapterHyphen = "\u2014" };

			List<NIEntry> entries = new List<NIEntry>(ni.Entries);
			entries.Sort(new EntryComparer(ni));
			foreach (NIEntry entry in entries) {
				if (!ni.IsEntryIncluded(entry)) continue;
				foreach (ReferenceGroupFormatter.Result r in rgf.Format(entry.Verses)) {
					// calculate the column widths for this format result
					// c1Width = book + first chapter
					double c1Width = uniscribe.MeasureString(r.Book + " ", bodyFont) +
						uniscribe.MeasureString(r.FirstChapter, chapterFont);
					
					// c2Width = first verse group + hyphen + second chapter + second verse group
					double c2Width = uniscribe.MeasureString(r.FirstVerses + " ", bodyFont);
					if (r.SecondChapter != "") {
						c2Width += uniscribe.MeasureString(r.ChapterHyphen + r.SecondChapter, chapterFont) +
							uniscribe.MeasureString(r.SecondVerses, bodyFont);
					}

					// c3Width = multiplier
					double c3Width = 0.0;
					if (r.Multiplier != "") {
						c3Width += uniscribe.MeasureString(r.Multiplier, bodyFont);
					}
					
					// Only a wider row raises a column's width.
					if (c1Width > colWidths[0]) {
						colWidths[0] = c1Width;
					}
					if (c2Width > colWidths[1]) {
						colWidths[1] = c2Width;
					}
					if (c3Width > colWidths[2]) {
						colWidths[2] = c3Width;
					}
				}
			}
		}

		string GetSectionHeading(NIEntry entry)
		{
			StringCollator sc = collator as StringCollator;
			if (sc != null)
			{
				// A null indexer becomes an empty heading.
				return ni.Project.CharacterCategorizer.ToUpper(sc.GetIndexer(entry.Name) ?? "");
			}
			// Without a StringCollator, the first project letter that the name starts with,
			// ignoring case, wins, so the order of Letters decides between overlapping letters.
			foreach (string letter in ni.Project.CharacterCategorizer.Letters)
			{
				if (entry.Name.StartsWith(letter, StringComparison.InvariantCultureIgnoreCase))
				{
					return ni.Project.CharacterCategorizer.ToUpper(letter);
				}
			}
			// When no letter matches, the name's first character becomes the heading.
			return ni.Project.CharacterCategorizer.ToUpper(entry.Name.Substring(0, 1));
		}
	}
}
