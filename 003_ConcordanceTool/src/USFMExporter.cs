/*
 * Turns a concordance into USFM text. Topics are sorted, and a new chapter opens whenever a
 * topic's index letter changes. Each topic becomes a keyword paragraph, optionally followed by its
 * model topic, description and see references, and then one line per entry with the reference and
 * the verse excerpt, the selected words styled. WriteUSFM writes to any TextWriter.
 * WriteToParatext creates the book in the project, adds the \id line, stores the text and then
 * saves the layout options in the project settings. All options are fixed by the constructor.
 */
using ConcordanceTool.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using CBUtilities;
using SIL.Scripture;
using PtxUtils;
using Paratext.Data;
using Paratext.Base.SharedSettings;
using Paratext.Base;

namespace ConcordanceTool
{
	/// <summary>
	/// This class has all the code to export a concordance as a USFM file.
	/// </summary>
	public class USFMExporter
	{
		ConcordanceTool.Data.Concordance conc;
		TextSource textSource;
		/// <summary>
		/// Built from the project's settings; GetIndexLetter uses it only when it is a
		/// StringCollator.
		/// </summary>
		IComparer<string> collator;
		bool indexLetters;
		bool includeDescriptions;
		bool includeSees;
		bool descNextLine, descIndent, descItalic;
		bool removeNumIfDesc;
		string descPrefix, descPostfix;
		bool seesNextLine;

		private readonly bool includeModelTopic;

		public USFMExporter(Data.Concordance conc, TextSource textSource,
			bool indexLetters, bool includeDescriptions,
			bool descNextLine, bool descIndent, bool descItalic, bool removeNumIfDesc, string descPrefix, string descPostfix,
			bool includeSees, bool seesNextLine, bool includeModelTopic)
		{
			this.conc = conc;
			this.textSource = textSource;
			this.collator = ParatextStringCollator.CreateStringCollator(conc.Project);
			this.indexLetters = indexLetters;
			this.includeDescriptions = includeDescriptions;
			this.descIndent = descIndent;
			this.descItalic = descItalic;
			this.descNextLine = descNextLine;
			this.removeNumIfDesc = removeNumIfDesc;
			this.descPrefix = descPrefix;
			this.descPostfix = descPostfix;
			this.includeSees = includeSees;
			this.seesNextLine = seesNextLine;
			this.includeModelTopic = includeModelTopic;
		}

        public void WriteToParatext(string exportBook)
        {
            ScrText scrText = conc.Project;
            // CreateOneBook makes the book in the project before PutText stores the generated text
            // in it.
            ScriptureTemplate scriptureTemplate = new Paratext.Base.ScriptureTemplate((ScrText)null);
            int bookNum = Canon.BookIdToNumber(exportBook);
            scriptureTemplate.CreateOneBook(scrText, bookNum, false, false);
            StringWriter sw = new StringWriter();
            sw.WriteLine(@"\id {0}", exportBook);
            WriteUSFM(sw);
            string usfm = sw.ToString();
            scrText.PutText(bookNum, 0, false, usfm, null);
            WriteSSFData(scrText);
        }

		void WriteSSFData(ScrText scr)
		{
			// Numbers are stored as plain strings and flags as "T" or "F"; nothing is persisted
			// until Save.
			scr.Settings.SetSetting("ppConcColWidth", string.Format("{0}", conc.Format.ColumnWidth));
			scr.Settings.SetSetting("ppConcBookChapterWidth", string.Format("{0}", conc.Format.BookChapterWidth));
			scr.Settings.SetSetting("ppConcRefWidth", string.Format("{0}", conc.Format.ReferenceWidth));

			scr.Settings.SetSetting("ppConcFontName", conc.Format.EntryFontName);
			scr.Settings.SetSetting("ppConcFontSize", string.Format("{0}", conc.Format.EntryFontSize));
			scr.Settings.SetSetting("ppConcChapterFormatBold", conc.Format.ChapterBold ? "T" : "F");
			scr.Settings.SetSetting("ppConcChapterVerseSeparator", conc.Format.ChapterVerseDivider);
			scr.Settings.SetSetting("ppConcDescriptionInclude", includeDescriptions ? "T" : "F");
			scr.Settings.SetSetting("ppConcDescriptionNextLine", descNextLine ? "T" : "F");
			scr.Settings.SetSetting("ppConcDescriptionIndent", descIndent ? "T" : "F");
			scr.Settings.SetSetting("ppConcDescriptionItalic", descItalic ? "T" : "F");
			scr.Settings.SetSetting("ppConcSeesInclude", includeSees ? "T" : "F");
			scr.Settings.SetSetting("ppConcSeesNextLine", seesNextLine ? "T" : "F");
			scr.Save();
		}

		/// <summary>
		/// Writes USFM text to the given stream writer.
		/// </summary>
		public void WriteUSFM(TextWriter writer)
		{
			ReferenceFormatter rf = new ReferenceFormatter(conc.Format, textSource);

			writer.WriteLine(@"\usfm 3");
			writer.WriteLine(@"\conc");

			writer.WriteLine(conc.USFMIntroText.UnescapeText());

			List<ConcTopic> topics = new List<ConcTopic>(conc.Topics);
			// Chapters start wherever the letter differs from the previous topic's, so grouping
			// relies on this sort. For example, Abba, Adam, Babel give \c 1 for A and \c 2 for B.
			topics.Sort(new TopicComparer(conc));

			// Starts empty, so a first topic with an empty index letter opens no chapter.
			string lastLetter = "";
            int chapter = 0;
			foreach (ConcTopic topic in topics)
			{
				string index = GetIndexLetter(topic);
				if (!index.Equals(lastLetter))
				{
					lastLetter = index;
                    chapter++;
                    writer.WriteLine(@"\c {0}", chapter);

					if (indexLetters)
						writer.WriteLine(@"\s {0}", lastLetter);
				}

				// The numberless title is chosen by removeNumIfDesc alone, whether or not the
				// topic has a description.
				writer.WriteLine(@"\p \k {0}\k*", 
					(removeNumIfDesc ? topic.TitleWithoutOptionalNumber : topic.Title));
				if (includeModelTopic)
				{
					writer.Write(@" {0}", GetModelTopic(topic));
				}

				// Empty descriptions are skipped entirely.
				if (includeDescriptions && topic.Description.Length > 0)
				{
					// // is the USFM optional line break; otherwise a space keeps the description
					// on the keyword line.
					if (descNextLine)
						writer.Write(@"//");
					else
						writer.Write(" ");
					if (descIndent)
						writer.Write(@"\t\t");
					writer.WriteLine(@"\zpa-d {0}{1}{2}\zpa-d*", descPrefix, topic.Description, descPostfix);
				}

				List<ConcTopic> seeTopics = conc.GetSeeTopics(topic);
				if (includeSees && seeTopics.Count > 0)
				{
					if (seesNextLine)
						writer.Write(@"//");
					else
						writer.Write(" ");

					// Joins titles with commas; for example, Faith and Hope give "Faith, Hope".
					var seeList = seeTopics[0].Title;
					for (int i = 1; i < seeTopics.Count; i++)
						seeList += ", " + seeTopics[i].Title;

					// A topic with its own entries gets See Also; one with none gets a plain See.
					if (topic.Entries.Count > 0)
						writer.WriteLine(@"\xtSeeAlso {0} {1}\xtSeeAlso*", conc.SeeAlsoString, seeList);
					else
						writer.WriteLine(@"\xtSee {0} {1}\xtSee*", conc.SeeString, seeList);
				}

				List<ConcEntry> entries = new List<ConcEntry>(topic.Entries);
				// Entries are sorted by the concordance's canon so that references run in book
				// order.
				entries.Sort(new EntryComparer(conc.Canon));

				string lastBook = "";
				foreach (ConcEntry entry in entries)
				{
					// An entry with any offset equal to ConcEntry.None has no usable excerpt and
					// is left out.
					if (entry.CutStart != ConcEntry.None && entry.CutLen != ConcEntry.None && entry.SelStart != ConcEntry.None && entry.SelLen != ConcEntry.None)
					{
						// The first three characters of the reference identify the book. For GEN
						// 1:1, GEN 2:3, EXO 1:1, the book is shown only for the first and third,
						// unless RepeatBookNames is set.
						bool repeatBook = conc.Format.RepeatBookNames || lastBook != entry.VerseRef.Substring(0, 3);
						lastBook = entry.VerseRef.Substring(0, 3);
						writer.Write(@"//{0}\t ", rf.FormattedReference(entry.VerseRef, true, repeatBook));
						string verse = textSource.GetVerse(entry.VerseRef);
						// Splits the cut into the text before, inside and after the selection. For
						// example, CutStart 5, CutLen 20, SelStart 10, SelLen 4 gives characters
						// 5–9, then 10–13 styled, then 14–24.
						switch (conc.Format.SelectionStyle)
						{
							case SelectionStyles.Bold:
								writer.WriteLine(@"{0}\bd {1}\bd*{2}",
									verse.Substring(entry.CutStart, entry.SelStart - entry.CutStart),
									verse.Substring(entry.SelStart, entry.SelLen),
									verse.Substring(entry.SelStart + entry.SelLen, (entry.CutStart + entry.CutLen) - (entry.SelStart + entry.SelLen)));
								break;

							case SelectionStyles.Italic:
								writer.WriteLine(@"{0}\it {1}\it*{2}",
									verse.Substring(entry.CutStart, entry.SelStart - entry.CutStart),
									verse.Substring(entry.SelStart, entry.SelLen),
									verse.Substring(entry.SelStart + entry.SelLen, (entry.CutStart + entry.CutLen) - (entry.SelStart + entry.SelLen)));
								break;

							// Plain style writes the whole cut with no markers.
							case SelectionStyles.Plain:
								writer.WriteLine(@"{0}", verse.Substring(entry.CutStart, entry.CutLen));
								break;
						}
					}
				}
			}
		}

		private string GetModelTopic(ConcTopic topic)
		{
			// Picks the most frequent ModelTopic among the entries; on a tie, the group met first
			// wins. A topic with no entries yields "".
			var mtGroup = topic.Entries.GroupBy(e => e.ModelTopic).OrderByDescending(g => g.Count()).FirstOrDefault();
			return mtGroup != null ? mtGroup.Key : "";
		}

		string GetIndexLetter(ConcTopic topic)
		{
			// Tries the collator's indexer first, then the project's letter list, then the first
			// character.
			var stringCollator = collator as StringCollator;
			if (stringCollator != null)
				return conc.Project.CharacterCategorizer.ToUpper(stringCollator.GetIndexer(topic.Title) ?? "");

			// Letters are tried in list order and the first case-insensitive match wins.
			foreach (string letter in conc.Project.CharacterCategorizer.Letters)
			{
				if (topic.Title.StartsWith(letter, StringComparison.InvariantCultureIgnoreCase))
					return conc.Project.CharacterCategorizer.ToUpper(letter);
			}

			// An empty title yields an empty index letter.
			if (topic.Title.Length > 0)
				return conc.Project.CharacterCategorizer.ToUpper(topic.Title.Substring(0, 1));

			return "";
		}
	}
}
