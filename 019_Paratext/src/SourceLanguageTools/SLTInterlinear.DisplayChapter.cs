/*
 * Renders an interlinear view of one chapter, or of one verse, as an HTML page and loads it into
 * one of two HTML editor controls. DisplayChapter walks the token list tSLT.DisplayWord. Each
 * token's entry in DisplayLTG, at the same index, holds its lemma, form and gloss data. From these
 * it builds up to six parallel table rows per line: words, transliteration, lemmas, forms, glosses
 * and a second gloss text. Each word's pixel width is measured with GDI and added to a running
 * line length. When the line would overflow, or when a paragraph, poetry, heading or cantillation
 * marker asks for a break, the pending rows are written out as one table and new rows begin. Menu
 * check states choose which rows appear and which breaks apply.
 */
#region Using directives
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Paratext.Base.ParatextWindows;
using Paratext.Data;
using Paratext.Data.Themes;
using Paratext.EditMenu;
using Paratext.InternalShared.ProjectComments;
using Paratext.InternalShared.ScriptureEditor;
using PtxUtils;
using PtxUtils.UI;
using SIL.Scripture;
#endregion

namespace Paratext.SourceLanguageTools {
	public partial class SLTInterlinear : ParatextWindowWithMenus, IHandleListSelection, IZoomable {
		/// <summary>
		/// Returns at once for a null SLT or a default reference. tAlternate picks webINTAlternate
		/// instead of webINT as the target. The method reads menu check states, font and color
		/// fields and _fZoom, and calls CreateGraphics on the form. Any exception thrown while the
		/// body is built is traced, and the partly built page is still loaded.
		/// </summary>
		private void DisplayChapter(SLT tSLT, bool tAlternate = false)
		{
			if (tSLT == null || tSLT.Reference.IsDefault)
			{
				return;
			}
			List<Annotation> notesForBook;
			List<HexId> bookNoteProjectIds = new List<HexId>();
			List<VerseRef> chapterVerses = new List<VerseRef>();
			string sVerseRef = "";
			int vNbrNotes = 0;
			// These are the note projects shown for the base text. When the set is null, no verse
			// list is built and the per-verse note loop further down runs over an empty list, so
			// no note icons appear.
			HashSet<HexId> oNoteProjectIds = ConsultantNotesAnnotationSource.GetNoteProjectsDisplayedFor(_fSLT.BaseScrText);
			if (oNoteProjectIds != null)
			{
				foreach (HexId id in oNoteProjectIds)
				{
					bookNoteProjectIds.Add(id);
				}
				// Builds one reference for each verse from 1 to LastVerse, so a 22-verse chapter
				// yields 22 references. The list is handed to each comment manager before
				// annotations are requested.
				VerseRef versesInChapter = tSLT.Reference.Clone();
				for (var verseNum = 1; verseNum <= versesInChapter.LastVerse; verseNum++)
				{
					versesInChapter.VerseNum = verseNum;
					var fullChapterVerse = versesInChapter.Clone();
					chapterVerses.Add(fullChapterVerse);
				}
			}
			string lastVerseNumberString;
			string sHolder = "";
			string sTrans = "";
			string sGloss2Word = "";
			bool lPrefix = false;
			// sResult collects the whole page. The per-row strings further down collect the cells
			// of the current line until a flush appends them as one table.
			StringBuilder sResult = new StringBuilder();
			string sTempVerseNumber = "";
			bool lFirstVerse = true;
			// When bAllDone is set, the current word must start a new line, so the pending rows
			// are flushed before its cells are added. Markers and cantillation checks set it, and
			// it is cleared after each word.
			bool bAllDone = false;
			// The number of cantillation tab cells, 20 px each, used to indent the next line. It
			// is set at the end of a word, after that word's own reset to 0.
			short vWidthTab = 0;
			// The pixel indent for the next line, set by paragraph and poetry markers. At the next
			// flush it becomes a spacer cell and is reset to 0.
			int xPos = 0;
			bool vSectionHeading = false;
			bool vMajorSectionHeading = false;
			bool vParallelRef = false;
			// These index into the section, major section and parallel reference lists. Each
			// matching marker advances its own index by one, so the n-th marker shows the n-th
			// entry.
			short idxSection = -1;
			short idxMajorSection = -1;
			short idxParallelRef = -1;
			// Menu states are read once here, so every row of this render follows the same
			// choices.
			bool lDisplayTrans = MenuViewInterlinearTransliteration.Checked;
			bool lDisplayLemmas = MenuViewInterlinearLemmas.Checked;
			bool lDisplayForms = MenuViewInterlinearForms.Checked;
			bool lDisplayGlosses = MenuViewInterlinearGlosses.Checked;
			bool lDisplayGlosses2 = MenuViewInterlinearGlosses2.Checked;
			Graphics g = CreateGraphics();
			string sInterlinearRow = string.Empty;
			string sTransliterationRow = string.Empty;
			string sLemmaRow = string.Empty;
			string sFormRow = string.Empty;
			string sGlossRow = string.Empty;
			string sGloss2Row = string.Empty;
			// The pixel width already used on the current line. It is compared against the control
			// width to decide wrapping.
			int vLenUsed = 0;
			string[] vArr2 = null;
			string[] vArr3 = null;
			string[] vArr4 = null;
			// These fonts are scaled by _fZoom. They are used to measure cell widths and, rounded
			// to whole points, as the CSS font sizes, so both follow the same zoom.
			Font fItemFont = new Font(_fItemFont.Name, (float)(_fItemFont.Size * _fZoom));
			Font fTransFont = new Font(_fTransFont.Name, (float)(_fTransFont.Size * _fZoom));
			Font fLemmaFont = new Font(_fLemmaFont.Name, (float)(_fLemmaFont.Size * _fZoom));
			Font fFormFont = new Font(_fFormFont.Name, (float)(_fFormFont.Size * _fZoom));
			Font fGlossFont = new Font(_fGlossFont.Name, (float)(_fGlossFont.Size * _fZoom));
			Font fGloss2Font = new Font(_fGloss2Font.Name, (float)(_fGloss2Font.Size * _fZoom));
			string doc = "";
			// Holds the second gloss text's words for the current verse and the position of the
			// next one. The count restarts at -1 at each verse, so the first word's increment
			// reads entry 0.
			string[] gloss2List = null;
			short gloss2Count = 0;
			quavitra.HtmlEditorAdaptor webInt;
			if (tAlternate)
			{
				webInt = webINTAlternate;
			}
			else
			{
				webInt = webINT;
			}
			//set up the Gloss2 words, if it will apply
			if (lDisplayGlosses2 && !string.IsNullOrEmpty(_fGloss2Text) && _scMainGloss2 != null)
			{
				// The second gloss row needs the chapter text of _scMainGloss2, fetched with that
				// project's own versification and the reference of _fSLT. If the fetch throws or
				// returns nothing, the row is turned off for this call only, since
				// lDisplayGlosses2 is a local copy of the menu state.
				try
				{
					VerseRef vOsis = _fSLT.Reference;
					vOsis.Versification = _scMainGloss2.Settings.Versification;
					doc = _scMainGloss2.GetText(vOsis, true, false);
				}
				catch (Exception)
				{
					doc = "";
				}
				if (string.IsNullOrEmpty(doc))
				{
					lDisplayGlosses2 = false;
				}
			}

			//set-up the document with the full style-sheet
			if (TextSourceEx.IsRightToLeft(_fText))
			{
				// Right-to-left texts get dir=rtl on the page, so their tables lay out from the
				// right.
				sResult.Append("<html dir=\"rtl\">" + StringUtils.Crlf);
			}
			else
			{
				sResult.Append("<html>" + StringUtils.Crlf);
			}
			// Verse-number cells are aligned to the bottom of their row through the td.verse rule.
			String sVTop;
			sVTop = "bottom";
			sResult.Append("  <head>" + StringUtils.Crlf);
			sResult.Append("    <META http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\">" + StringUtils.Crlf);
			sResult.Append("    <title>Word Information</title>" + StringUtils.Crlf);
			sResult.Append("    <style type=\"text/css\">" + StringUtils.Crlf);
			// Tokens written as (color:...) are placeholders that are replaced from the current
			// theme once the head is complete.
			sResult.Append("      body {background-color: (color:background_window);}" + StringUtils.Crlf);
			sResult.Append("      a:link {text-decoration: none; background: transparent;}" + StringUtils.Crlf);
			sResult.Append("      a:visited {text-decoration: none}" + StringUtils.Crlf);
			// Each class pairs a base font name with the zoomed size rounded to whole points.
			// mainword takes the highlight color and word the item color. The lemmaplus and
			// glossplus classes underline entries that carry extra text in a title tooltip.
			sResult.Append("      a.mainword {text-decoration: none; font-family: \"" +
				_fItemFont.Name + "\"; font-size: " +
				Convert.ToInt32(fItemFont.Size).ToString() +
				"pt; color: " + modSLT.Color2RGB(_fHighlightColor) + "}" + StringUtils.Crlf);
			sResult.Append("      a.word{text-decoration: none; font-family: \"" +
				_fItemFont.Name + "\"; font-size: " +
				Convert.ToInt32(fItemFont.Size).ToString() + "pt; color: " + modSLT.Color2RGB(_fItemColor) + "}" + StringUtils.Crlf);
			sResult.Append("      a.trans{text-decoration: none; font-family: \"" + _fTransFont.Name + "\"; font-size: " + Convert.ToInt32(fTransFont.Size).ToString() + "pt; color: " + modSLT.Color2RGB(_fTransColor) + "}" + StringUtils.Crlf);
			sResult.Append("      a.lemma{text-decoration: none; font-family: \"" + _fLemmaFont.Name + "\"; font-size: " + Convert.ToInt32(fLemmaFont.Size).ToString() + "pt; color: " + modSLT.Color2RGB(_fLemmaColor) + "}" + StringUtils.Crlf);
			sResult.Append("      a.lemmaplus{text-decoration: underline; font-family: \"" + _fLemmaFont.Name + "\"; font-size: " + Convert.ToInt32(fLemmaFont.Size).ToString() + "pt; color: " + modSLT.Color2RGB(_fLemmaColor) + "}" + StringUtils.Crlf);
			sResult.Append("      a.form{text-decoration: none; font-family: \"" + _fFormFont.Name + "\"; font-size: " + Convert.ToInt32(fFormFont.Size).ToString() + "pt; color: " + modSLT.Color2RGB(_fFormColor) + "}" + StringUtils.Crlf);
			sResult.Append("      a.gloss{text-decoration: none; font-family: \"" + _fGlossFont.Name + "\"; font-size: " + Convert.ToInt32(fGlossFont.Size).ToString() + "pt; color: " + modSLT.Color2RGB(_fGlossColor) + "}" + StringUtils.Crlf);
			sResult.Append("      a.glossplus{text-decoration: underline; font-family: \"" + _fGlossFont.Name + "\"; font-size: " + Convert.ToInt32(fGlossFont.Size).ToString() + "pt; color: " + modSLT.Color2RGB(_fGlossColor) + "}" + StringUtils.Crlf);
			sResult.Append("      a.gloss2{text-decoration: none; font-family: \"" + _fGloss2Font.Name + "\"; font-size: " + Convert.ToInt32(fGloss2Font.Size).ToString() + "pt; color: " + modSLT.Color2RGB(_fGloss2Color) + "}" + StringUtils.Crlf);
			sResult.Append("      a.caller{font-family: \"" + _fFormFont.Name + "\"; font-size: " + Convert.ToInt32(fFormFont.Size).ToString() + "pt; color: " + modSLT.Color2RGB(_fCallerColor) + "}" + StringUtils.Crlf);
			// The verse-number classes take their size from SearchModule.gStandardFont without
			// zoom. versenumbernote adds a cyan background.
			sResult.Append("      a.versenumber {font-family: \"" + _fItemFont.Name + "\"; font-size: " + SearchModule.gStandardFont.Size.ToString() + "pt; color: " + modSLT.Color2RGB(_fItemColor) + "}" + StringUtils.Crlf);
			sResult.Append("      a.versenumbernote {font-family: \"" + _fItemFont.Name + "\"; font-size: " + SearchModule.gStandardFont.Size.ToString() + "pt; color: " + modSLT.Color2RGB(_fItemColor) + "; background-color: cyan}" + StringUtils.Crlf);
			sResult.Append("      span.currentversenumber {font-family: \"" + _fItemFont.Name + "\"; font-size: " + SearchModule.gStandardFont.Size.ToString() + "pt; color: " + modSLT.Color2RGB(_fHighlightColor) + "}" + StringUtils.Crlf);
			sResult.Append("      span.chapter {text-decoration: none; font-family: \"" + _fFormFont.Name + "\"; font-size: " + Convert.ToInt32(fFormFont.Size).ToString() + "pt; color: (color:text_normal); font-weight:bold; text-align:center}" + StringUtils.Crlf);
			sResult.Append("      span.section {text-decoration: none; font-family: \"" + _fFormFont.Name + "\"; font-size: " + Convert.ToInt32(fFormFont.Size).ToString() + "pt; color: (color:text_normal); font-weight:bold; text-align:center}" + StringUtils.Crlf);
			sResult.Append("      span.references {text-decoration: none; font-family: \"" + _fFormFont.Name + "\"; font-size: " + Convert.ToInt32(fFormFont.Size).ToString() + "pt; color: (color:text_normal); font-style:italic; text-align:center}" + StringUtils.Crlf);
			sResult.Append("      sup.ltr {vertical-align: baseline; font-size: 0.8em; position: relative; top: -0.4em}" + StringUtils.Crlf);
			sResult.Append("      table:ltr {direction:ltr; text-align:left; width:90%}" + StringUtils.Crlf);
			sResult.Append("      table:rtl {direction:rtl; text-align:right; width:90%}" + StringUtils.Crlf);
			sResult.Append("      td.wordinterlinear {padding:10px 8px 0px 0px}" + StringUtils.Crlf);
			sResult.Append("      td.word {padding:0px 8px 0px 0px}" + StringUtils.Crlf);
			sResult.Append("      td.tab {padding:0px 8px 0px 0px; width:20px}" + StringUtils.Crlf);
			sResult.Append("      td.verse {vertical-align: " + sVTop + "; padding: 0px; width:20px; direction: ltr; text-align: right}" + StringUtils.Crlf);
			sResult.Append(PreventUserSelect + StringUtils.Crlf);
			sResult.Append("    </style>" + StringUtils.Crlf);
			sResult.Append("  </head>" + StringUtils.Crlf);
			sResult.Append("  <body>" + StringUtils.Crlf);
			// Theme tokens are replaced over the head only, before any word text is appended, so
			// scripture text never goes through the replacement.
			sResult = new StringBuilder(Theme.Current.ReplaceTokens(sResult.ToString(), isHtml:true));
			// The title appears only in full-chapter mode. Canonical books show the name and
			// chapter; other books show only the name. The left-to-right marks around it keep its
			// order inside a right-to-left page.
			if ((!tSLT.Reference.IsDefault) && MenuViewShowFullChapter.Checked)
			{
				sResult.Append("    <p align=\"center\">" + StringUtils.Crlf);
				if (Canon.IsCanonical(tSLT.Reference.BookNum))
				{
					sResult.Append("      <span class=\"chapter\">\u200E" + CanonX.BookNumberToName(tSLT.Reference.BookNum) + " " + tSLT.Reference.Chapter
						+ "\u200E</span>" + StringUtils.Crlf);
				}
				else
				{
					sResult.Append("      <span class=\"chapter\">\u200E" + CanonX.BookNumberToName(tSLT.Reference.BookNum) + "\u200E</span>"
						+ StringUtils.Crlf);
				}
				sResult.Append("    </p>" + StringUtils.Crlf);
			}
			try
			{
				// nStart and nEnd are the inclusive bounds of the DisplayWord range to render.
				// Full-chapter mode takes every token.
				int nStart = 0;
				int nEnd = tSLT.DisplayWord.Count - 1;
				// In single-verse mode, nStart moves to the \v token whose next token equals the
				// current verse, and nEnd to the token before the following \v. Example: tokens
				// [\v, 1, a, b, \v, 2, c] with verse 1 give nStart 0 and nEnd 3; with verse 2,
				// nStart is 4 and nEnd stays 6. If the verse is not found, the whole range is
				// rendered. The search stops one short of the end so idx + 1 stays in range.
				if (!MenuViewShowFullChapter.Checked)
				{
					string tVerseNumber = tSLT.Reference.Verse;
					bool localFound = false;
					for (int idx = nStart; idx <= (nEnd - 1); idx++)
					{
						if (tSLT.DisplayWord[idx] == "\\v")
						{
							if (localFound)
							{
								nEnd = idx - 1;
								break;
							}
							else if (tSLT.DisplayWord[idx + 1] == tVerseNumber)
							{
								nStart = idx;
								localFound = true;
							}
						}
					}
				}
				for (int i = nStart; i <= nEnd; i++)
				{
					int vWidthItem;
					int vTransWidth;
					int vLemmaWidth;
					int vFormWidth;
					int vGlossWidth;
					int vGloss2Width;
					int loc;
					int LocEndBrace;
					string sTemp;
					short vCount;
					string vWord;
					string tempText;

					// The token index, zero-padded: i = 42 gives 00042. Every anchor and image ID
					// for this word is a type letter plus this string, which ties page elements
					// back to positions in DisplayWord and DisplayLTG.
					lastVerseNumberString = i.ToString("00000");
					string sWord = tSLT.DisplayWord[i];
					// DisplayLTG holds up to five fields separated by |: lemma, form, gloss, extra
					// lemma text and extra gloss text. Missing fields stay empty. The lemma drops
					// its first character when it is longer than one. The extra texts turn dots
					// into spaces. Lemma, form and gloss pass through RemoveBrackets with angle
					// brackets.
					string[] sLTGSplit = tSLT.DisplayLTG[i].Split("|".ToCharArray());
					string lastFormString = "";
					string lastGlossString = "";
					string lastLemmaStringPlus = "";
					string lastGlossStringPlus = "";
					string lastLemmaString = sLTGSplit.Length > 0 ? sLTGSplit[0] : "";
					if (sLTGSplit.Length > 1)
						lastFormString = sLTGSplit[1];
					if (sLTGSplit.Length > 2)
						lastGlossString = sLTGSplit[2];
					if (sLTGSplit.Length > 3)
						lastLemmaStringPlus = sLTGSplit[3].Replace(".", " ");
					if (sLTGSplit.Length > 4)
						lastGlossStringPlus = sLTGSplit[4].Replace(".", " ");
					if (lastLemmaString.Length > 1)
						lastLemmaString = lastLemmaString.Substring(1);
					lastLemmaString = SearchModule.RemoveBrackets(lastLemmaString, "<", ">");
					lastFormString = SearchModule.RemoveBrackets(lastFormString, "<", ">");
					lastGlossString = SearchModule.RemoveBrackets(lastGlossString, "<", ">");

					// Marker tokens only change layout state and then continue, so they get no
					// cells of their own and are never measured.
					switch (sWord)
					{
						case "\\v":
							//\v is in the DisplayWord meaning this is a verse number marker.
							lPrefix = false;
							// The verse number is the token after \v. It is held in
							// sTempVerseNumber until the next word, which gets the verse cell, and
							// i++ skips it. This verse's second-gloss words are loaded here and
							// the gloss position restarts.
							sTempVerseNumber = tSLT.DisplayWord[i + 1];
							gloss2List = null;
							gloss2Count = -1;
							if (lDisplayGlosses2)
							{
								string sTempGloss2 = modBible.GetVerseST(doc, sTempVerseNumber, false);
								if (!string.IsNullOrEmpty(sTempGloss2))
								{
									gloss2List = sTempGloss2.Split(" ".ToCharArray());
								}
							}
							// The first \v does not start a new line; every later one does.
							if (lFirstVerse)
							{
								lFirstVerse = false;
							}
							else
							{
								//close out the previous word's row since this verse starts a new one
								bAllDone = true;
								vLenUsed = 0;
							}
							//skip the verse number, we handle that
							i++;
							sVerseRef = "";
							vNbrNotes = 0;
							// For each note project that has annotations on this verse, one icon
							// image is queued in sVerseRef. Its ID holds V, the token index, the
							// verse and the project Guid. vNbrNotes counts the icons, so the next
							// word's width grows by 10 px per icon.
							VerseRef newoVerse = tSLT.Reference.Clone();
							foreach (HexId hexid in bookNoteProjectIds)
							{
								newoVerse.Verse = sTempVerseNumber;
								var scrText = ScrTextCollection.GetById(hexid);
								var commentManager = ParatextCommentManager.Get(scrText);
								//send commentManager the full VerseRefCollection
								commentManager.AssignVerses(chapterVerses);
								notesForBook = commentManager.GetAnnotations(newoVerse).ToList();
								if (notesForBook.Count > 0)
								{
									sVerseRef = sVerseRef + "<img ID=\"V" + lastVerseNumberString + "," + sTempVerseNumber + "," + scrText.Guid + "\" src=\"" + notesForBook[0].Icon + "\" />";
									vNbrNotes++;
								}
							}
							continue;

						// Poetry-style markers set a fixed indent for the next line: 20 px here,
						// 40 for \q2 and 60 for \q3. \m sets 0.
						case "\\q":
						case "\\d":
						case "\\q1":
							//start a non indented line
							lPrefix = false;
							bAllDone = true;
							vLenUsed = 0;
							xPos = 20;
							continue;

						// The indent here is vWidthTab taken as pixels. vWidthTab is the tab count
						// left by the previous word's cantillation checks, which is 0 unless one
						// of them matched.
						case "\\p":
							//start a new line with Verse Number
							lPrefix = false;
							bAllDone = true;
							vLenUsed = 0;
							xPos = vWidthTab;
							continue;

						case "\\m":
							//start a new line with NO Verse Number
							lPrefix = false;
							bAllDone = true;
							vLenUsed = 0;
							xPos = 0;
							continue;

						case "\\q2":
							lPrefix = false;
							bAllDone = true;
							vLenUsed = 0;
							xPos = 40;
							continue;

						case "\\q3":
							lPrefix = false;
							bAllDone = true;
							vLenUsed = 0;
							xPos = 60;
							continue;

						// Heading markers set a flag and advance their index. The heading itself
						// is written at the flush that the next word triggers, after the rows of
						// the line before.
						case "\\s$":
							//we want to display the section heading
							lPrefix = false;
							bAllDone = true;
							vLenUsed = 0;
							vSectionHeading = true;
							idxSection++;
							continue;

						case "\\r$":
							//we want to display the parallel references
							lPrefix = false;
							bAllDone = true;
							vLenUsed = 0;
							vParallelRef = true;
							idxParallelRef++;
							continue;

						case "\\ms$":
							//we want to display the major section heading
							lPrefix = false;
							bAllDone = true;
							vLenUsed = 0;
							vMajorSectionHeading = true;
							idxMajorSection++;
							continue;

						// \nb clears the indent and, unlike the other markers, leaves the next
						// word on the current line.
						case "\\nb":
							//a note break of some kind - mainly in relation to the verse number, but could be elsewhere
							lPrefix = false;
							bAllDone = false;
							xPos = 0;
							continue;
					}

					// Each non-marker word takes the next second-gloss word by position. When the
					// verse has fewer words, or none, a dash is shown.
					if (lDisplayGlosses2)
					{
						gloss2Count++;
						sGloss2Word = gloss2List != null && gloss2Count < gloss2List.Length ? gloss2List[gloss2Count] : "-";
					}
					string sLeadingCallers = "";
					string sTrailingCallers = "";
					string sLeadingCallerText = "";
					string sTrailingCallerText = "";
					//callers at the start of the word
					while (sWord.Length >= 4 && sWord.Substring(0, 1) == "{")
					{
						// A leading {..} group whose closing brace is at index 3 or 4 is a caller.
						// The text inside is kept as type letter plus caller, and the part after
						// the type letter becomes its visible text. Example: {fa}word gives caller
						// fa, text a and word word; {fab}word gives fab and ab. Any other brace
						// position ends the loop.
						loc = sWord.IndexOf('}');
						if (loc == 3)
						{
							sLeadingCallers = sLeadingCallers + sWord.Substring(1, 2) + ",";
							sLeadingCallerText = sLeadingCallerText + sWord.Substring(2, 1) + "\u00A0";
							sWord = sWord.Substring(4);
						}
						else if (loc == 4)
						{
							sLeadingCallers = sLeadingCallers + sWord.Substring(1, 3) + ",";
							sLeadingCallerText = sLeadingCallerText + sWord.Substring(2, 2) + "\u00A0";
							sWord = sWord.Substring(5);
						}
						else
						{
							break;
						}
					}
					//callers elsewhere in the word
					while (sWord.Length >= 4 && sWord.IndexOf('{') > -1)
					{
						// Callers inside or after the word are cut out the same way, with bodies
						// of two to four characters. Example: wo{x5}rd has braces at 2 and 5,
						// which gives caller x5 and text 5, and the word becomes word. A missing
						// closing brace gives a negative gap and ends the loop.
						loc = sWord.IndexOf('{');
						LocEndBrace = sWord.IndexOf('}', loc);
						if (LocEndBrace - loc == 3)
						{
							sTrailingCallers = sTrailingCallers + sWord.Substring(loc + 1, 2) + ",";
							sTrailingCallerText = sTrailingCallerText + sWord.Substring(loc + 2, LocEndBrace - loc - 2) + "\u00A0";
							sWord = sWord.Substring(0, loc) + sWord.Substring(LocEndBrace + 1);
						}
						else if (LocEndBrace - loc == 4)
						{
							sTrailingCallers = sTrailingCallers + sWord.Substring(loc + 1, 3) + ",";
							sTrailingCallerText = sTrailingCallerText + sWord.Substring(loc + 2, LocEndBrace - loc - 2) + "\u00A0";
							sWord = sWord.Substring(0, loc) + sWord.Substring(LocEndBrace + 1);
						}
						else if (LocEndBrace - loc == 5)
						{
							sTrailingCallers = sTrailingCallers + sWord.Substring(loc + 1, 4) + ",";
							sTrailingCallerText = sTrailingCallerText + sWord.Substring(loc + 2, LocEndBrace - loc - 2) + "\u00A0";
							sWord = sWord.Substring(0, loc) + sWord.Substring(LocEndBrace + 1);
						}
						else
						{
							break;
						}
					}
					// Per-word widths restart at 0 so that hidden rows never widen the item. vArr2
					// is cleared so a word with no form shows no form parts.
					vTransWidth = 0;
					vLemmaWidth = 0;
					vFormWidth = 0;
					vGlossWidth = 0;
					vGloss2Width = 0;
					vArr2 = null;

					// A transliteration is produced only for Hebrew or Aramaic texts and for Greek
					// texts.
					if (lDisplayTrans)
					{
						if (TextSourceEx.IsHebrewOrAramaic(_fText))
						{
							sTrans = modTransliteration.HebrewTrans(sWord);
						}
						else if (TextSourceEx.IsGreek(_fText))
						{
							sTrans = modTransliteration.GreekTrans(sWord);
						}
					}
					// The item width is the measured word plus its caller text plus 8 px padding,
					// plus 10 px per note icon queued at the verse. If measuring throws, Hebrew
					// text is retried after Simplify.Hebrew, and other text falls back to 8 px.
					// vNbrNotes is cleared so the icons count only once.
					try
					{
						//this is the bit needed to measure when combined with the callers
						vWidthItem = (int)(g.MeasureString(sWord + sLeadingCallerText + sTrailingCallerText, fItemFont).Width + 8);
						vWidthItem += 10 * vNbrNotes;
						vNbrNotes = 0;
					}
					catch
					{
						if (TextSourceEx.IsHebrewOrAramaic(_fText))
						{
							tempText = Simplify.Hebrew(sWord);
							vWidthItem = (int)(g.MeasureString(tempText + sLeadingCallerText + sTrailingCallerText, fItemFont).Width + 8);
						}
						else
						{
							vWidthItem = 8;
						}
						vWidthItem += 10 * vNbrNotes;
						vNbrNotes = 0;
					}
					if (lDisplayTrans)
					{
						vTransWidth = (int)(g.MeasureString(sTrans, fTransFont).Width + 8);
					}
					if (lDisplayLemmas)
					{
						vLemmaWidth = (int)(g.MeasureString(lastLemmaString, fLemmaFont).Width + 8);
					}
					// For New Testament Greek the whole form is one part. Its + signs are removed
					// before TagAnalysis with space separators, and that result serves as both the
					// short and the long analysis. x is shown as a dash.
					if (lDisplayForms && !string.IsNullOrEmpty(lastFormString))
					{
						if (TextSourceEx.IsNTGreek(_fText))
						{
							vArr2 = new string[1];
							vArr2[0] = lastFormString;
							vArr3 = new string[1];
							vArr4 = new string[1];
							sTemp = lastFormString.Replace("+", "");
							vArr3[0] = _fSLT.SearchModule.TagAnalysis(_fText, sTemp, " ");
							vArr4[0] = vArr3[0];
							vArr2[0] = vArr2[0].Replace("x", "-");
							vFormWidth = vFormWidth + (int)g.MeasureString(vArr2[0], fFormFont).Width;
						}
						else
						{
							// Other texts split the form on +. A part longer than _fFormElements
							// is cut to that many non-x characters before the short analysis with
							// dots; x characters are copied but not counted. With _fFormElements
							// 3, Vxqp3 becomes Vxqp. The full part gives the long analysis with
							// spaces, which is shown as a tooltip.
							vArr2 = lastFormString.Split("+".ToCharArray());
							vArr3 = new string[vArr2.Length];
							vArr4 = new string[vArr2.Length];
							vFormWidth = 0;
							for (short k = 0; k <= (vArr2.Length - 1); k++)
							{
								if (vArr2[k].Length > _fFormElements)
								{
									sTemp = "";
									vCount = 0;
									for (short j = 0; j <= (vArr2[k].Length - 1); j++)
									{
										if (vArr2[k].Substring(j, 1) == "x")
										{
											sTemp = sTemp + "x";
										}
										else
										{
											sTemp = sTemp + vArr2[k].Substring(j, 1);
											vCount++;
										}
										if (vCount == _fFormElements)
											break;
									}
									vArr3[k] = _fSLT.SearchModule.TagAnalysis(_fText, sTemp, ".");
									vArr4[k] = _fSLT.SearchModule.TagAnalysis(_fText, vArr2[k], " ");
								}
								else
								{
									vArr3[k] = _fSLT.SearchModule.TagAnalysis(_fText, vArr2[k], ".");
									vArr4[k] = _fSLT.SearchModule.TagAnalysis(_fText, vArr2[k], " ");
								}
								// The width sums the short analyses, with a + before every part
								// after the first. The 8 px padding is added once, after the loop.
								if (k > 0)
								{
									vFormWidth = vFormWidth + (int)g.MeasureString("+" + vArr3[k], fFormFont).Width;
								}
								else
								{
									vFormWidth = vFormWidth + (int)g.MeasureString(vArr3[k], fFormFont).Width;
								}
							}
						}
						vFormWidth = vFormWidth + 8;
					}
					if (lDisplayGlosses)
					{
						vGlossWidth = (int)g.MeasureString(lastGlossString, fGlossFont).Width + 8;
					}
					if (lDisplayGlosses2)
					{
						vGloss2Width = (int)g.MeasureString(sGloss2Word, fGloss2Font).Width + 8;
					}

					//Determine the widest of the displayed rows
					if (lDisplayTrans && vTransWidth > vWidthItem)
					{
						vWidthItem = vTransWidth;
					}
					if (lDisplayLemmas && vLemmaWidth > vWidthItem)
					{
						vWidthItem = vLemmaWidth;
					}
					if (lDisplayForms && vFormWidth > vWidthItem)
					{
						vWidthItem = vFormWidth;
					}
					if (lDisplayGlosses && vGlossWidth > vWidthItem)
					{
						vWidthItem = vGlossWidth;
					}
					if (lDisplayGlosses2 && vGloss2Width > vWidthItem)
					{
						vWidthItem = vGloss2Width;
					}
					//room for the Verse Number
					if (!string.IsNullOrEmpty(sTempVerseNumber))
					{
						// A pending verse number reserves 20 px for its verse cell.
						vWidthItem += 20;
					}
					// A pending indent and each cantillation tab, 20 px each, widen this item,
					// since those cells go on the same line as it.
					if (xPos > 0)
					{
						vWidthItem = vWidthItem + xPos;
					}
					//Cantillation Tabs
					if (MenuViewCantillationUseTabs.Checked && vWidthTab > 0)
					{
						for (short j = 1; j <= vWidthTab; j++)
							vWidthItem += 20;
					}
					// Wrap rule: if the item would pass the control width minus 20 px, a new line
					// starts that holds just this item. Example: width 600, used 500 and item 90
					// give 590 > 580, so the rows flush and vLenUsed becomes 90. Markers that set
					// vLenUsed to 0 make the next item start counting from zero.
					if ((vLenUsed + vWidthItem) > (webInt.Width - 20))
					{
						bAllDone = true;
						vLenUsed = vWidthItem;
					}
					else
					{
						vLenUsed += vWidthItem;
					}
					// A flush writes the rows collected so far as one table, with one tr per
					// enabled row, then any pending headings. Fresh rows then begin for this word.
					if (bAllDone)
					{
						// Because sHolder is cleared here, the Yored-after-Ole check below never
						// fires for a word that started a new line.
						sHolder = "";
						// An empty word row means nothing is pending, as at the start, so no empty
						// table is written.
						if (!string.IsNullOrEmpty(sInterlinearRow))
						{
							if (TextSourceEx.IsRightToLeft(_fText))
							{
								sResult.Append("<table class=\"rtl\">" + StringUtils.Crlf);
							}
							else
							{
								sResult.Append("<table class=\"ltr\">" + StringUtils.Crlf);
							}

							sResult.Append("  <tr>" + StringUtils.Crlf + sInterlinearRow + "</tr>" + StringUtils.Crlf);

							if (lDisplayTrans)
							{
								sResult.Append("  <tr>" + StringUtils.Crlf + sTransliterationRow + "  </tr>" + StringUtils.Crlf);
							}

							if (lDisplayLemmas)
							{
								sResult.Append("  <tr>" + StringUtils.Crlf + sLemmaRow + "  </tr>" + StringUtils.Crlf);
							}

							if (lDisplayForms)
							{
								sResult.Append("  <tr>" + StringUtils.Crlf + sFormRow + "  </tr>" + StringUtils.Crlf);
							}

							if (lDisplayGlosses)
							{
								sResult.Append("  <tr>" + StringUtils.Crlf + sGlossRow + "  </tr>" + StringUtils.Crlf);
							}

							if (lDisplayGlosses2)
							{
								sResult.Append("  <tr>" + StringUtils.Crlf + sGloss2Row + "  </tr>" + StringUtils.Crlf);
							}

							sResult.Append("</table>" + StringUtils.Crlf);
						}

						// Headings go in their own left-to-right table after a blank spacer row.
						// Substring(3) drops the first three characters of each stored heading.
						// Each flag is cleared once its heading is written.
						if (vMajorSectionHeading || vSectionHeading || vParallelRef)
						{
							sResult.Append("<table class=\"ltr\">" + StringUtils.Crlf);

							sResult.Append("<tr><td>&nbsp;</td></tr>" + StringUtils.Crlf);
							if (vMajorSectionHeading)
							{
								sResult.Append("<tr><td class=\"verse\">&nbsp;</td><td><span class=\"section\">" + tSLT.DisplayMajorSectionHeadings[idxMajorSection].Substring(3) + "</span></td></tr>");
								vMajorSectionHeading = false;
							}

							if (vSectionHeading)
							{
								sResult.Append("<tr><td class=\"verse\">&nbsp;</td><td><span class=\"section\">" + tSLT.DisplaySectionHeadings[idxSection].Substring(3) + "</span></td></tr>");
								vSectionHeading = false;
							}
							if (vParallelRef)
							{
								sResult.Append("<tr><td class=\"verse\">&nbsp;</td><td><span class=\"references\">" + tSLT.DisplayParallelReferences[idxParallelRef].Substring(3) + "</span></td></tr>");
								vParallelRef = false;
							}

							sResult.Append("</table>" + StringUtils.Crlf);
						}

						// With no verse number pending, each new row opens with an empty
						// verse-width cell, so the words line up with lines that begin with a
						// verse number. Otherwise the rows start empty and the verse cell is added
						// further down.
						if (string.IsNullOrEmpty(sTempVerseNumber))
						{
							sInterlinearRow = "    <td class=\"verse\">&nbsp;</td>" + StringUtils.Crlf;
							if (lDisplayTrans)
							{
								sTransliterationRow = "    <td class=\"verse\">&nbsp;</td>" + StringUtils.Crlf;
							}
							if (lDisplayLemmas)
							{
								sLemmaRow = "    <td class=\"verse\">&nbsp;</td>" + StringUtils.Crlf;
							}
							if (lDisplayForms)
							{
								sFormRow = "    <td class=\"verse\">&nbsp;</td>" + StringUtils.Crlf;
							}
							if (lDisplayGlosses)
							{
								sGlossRow = "    <td class=\"verse\">&nbsp;</td>" + StringUtils.Crlf;
							}
							if (lDisplayGlosses2)
							{
								sGloss2Row = "    <td class=\"verse\">&nbsp;</td>" + StringUtils.Crlf;
							}
						}
						else
						{
							sInterlinearRow = "";
							sTransliterationRow = "";
							sLemmaRow = "";
							sFormRow = "";
							sGlossRow = "";
							sGloss2Row = "";
						}

						// A pending indent becomes one spacer cell of xPos pixels in every enabled
						// row and is then cleared.
						if (xPos > 0)
						{
							sInterlinearRow = sInterlinearRow + "    <td width=\"" + xPos.ToString() + "px\">&nbsp;</td>" + StringUtils.Crlf;
							if (lDisplayTrans)
							{
								sTransliterationRow = sTransliterationRow + "    <td width=\"" + xPos.ToString() + "px\">&nbsp;</td>" + StringUtils.Crlf;
							}

							if (lDisplayLemmas)
							{
								sLemmaRow = sLemmaRow + "    <td width=\"" + xPos.ToString() + "px\">&nbsp;</td>" + StringUtils.Crlf;
							}

							if (lDisplayForms)
							{
								sFormRow = sFormRow + "    <td width=\"" + xPos.ToString() + "px\">&nbsp;</td>" + StringUtils.Crlf;
							}

							if (lDisplayGlosses)
							{
								sGlossRow = sGlossRow + "    <td width=\"" + xPos.ToString() + "px\">&nbsp;</td>" + StringUtils.Crlf;
							}

							if (lDisplayGlosses2)
							{
								sGloss2Row = sGloss2Row + "    <td width=\"" + xPos.ToString() + "px\">&nbsp;</td>" + StringUtils.Crlf;
							}

							xPos = 0;
						}
						// Adds one tab cell per vWidthTab in every row, using the count set by the
						// previous word.
						if (MenuViewCantillationUseTabs.Checked && vWidthTab > 0)
						{
							for (short j = 1; j <= vWidthTab; j++)
							{
								sInterlinearRow = sInterlinearRow + "    <td class=\"tab\">&nbsp;</td>" + StringUtils.Crlf;
								if (lDisplayTrans)
								{
									sTransliterationRow = sTransliterationRow + "    <td class=\"tab\">&nbsp;</td>" + StringUtils.Crlf;
								}

								if (lDisplayLemmas)
								{
									sLemmaRow = sLemmaRow + "    <td class=\"tab\">&nbsp;</td>" + StringUtils.Crlf;
								}

								if (lDisplayForms)
								{
									sFormRow = sFormRow + "    <td class=\"tab\">&nbsp;</td>" + StringUtils.Crlf;
								}

								if (lDisplayGlosses)
								{
									sGlossRow = sGlossRow + "    <td class=\"tab\">&nbsp;</td>" + StringUtils.Crlf;
								}

								if (lDisplayGlosses2)
								{
									sGloss2Row = sGloss2Row + "    <td class=\"tab\">&nbsp;</td>" + StringUtils.Crlf;
								}
							}
						}
					}

					// The verse number cell goes in the word row with an ID of - plus the index,
					// and a note icon cell follows when sVerseRef is set. The other rows get
					// matching empty cells so their columns stay aligned.
					if (!string.IsNullOrEmpty(sTempVerseNumber))
					{
						sInterlinearRow = sInterlinearRow + "    <td class=\"verse\"><sup><a ID=\"-" + lastVerseNumberString + "\" href=\"#\" class=\"versenumber\">" + sTempVerseNumber + "</a></sup></td>" + StringUtils.Crlf;
						if (sVerseRef != "")
						{
							sInterlinearRow = sInterlinearRow + "    <td>" + sVerseRef + "</td>" + StringUtils.Crlf;
						}
						if (lDisplayTrans)
						{
							sTransliterationRow = sTransliterationRow + "    <td class=\"verse\">&nbsp;</td>" + StringUtils.Crlf;
							if (sVerseRef != "")
							{
								sTransliterationRow = sTransliterationRow + "    <td>&nbsp;</td>" + StringUtils.Crlf;
							}
						}

						if (lDisplayLemmas)
						{
							sLemmaRow = sLemmaRow + "    <td class=\"verse\">&nbsp;</td>" + StringUtils.Crlf;
							if (sVerseRef != "")
							{
								sLemmaRow = sLemmaRow + "    <td>&nbsp;</td>" + StringUtils.Crlf;
							}
						}

						if (lDisplayForms)
						{
							sFormRow = sFormRow + "    <td class=\"verse\">&nbsp;</td>" + StringUtils.Crlf;
							if (sVerseRef != "")
							{
								sFormRow = sFormRow + "    <td>&nbsp;</td>" + StringUtils.Crlf;
							}
						}

						if (lDisplayGlosses)
						{
							sGlossRow = sGlossRow + "    <td class=\"verse\">&nbsp;</td>" + StringUtils.Crlf;
							if (sVerseRef != "")
							{
								sGlossRow = sGlossRow + "    <td>&nbsp;</td>" + StringUtils.Crlf;
							}
						}
						if (lDisplayGlosses2)
						{
							sGloss2Row = sGloss2Row + "    <td class=\"verse\">&nbsp;</td>" + StringUtils.Crlf;
							if (sVerseRef != "")
							{
								sGloss2Row = sGloss2Row + "    <td>&nbsp;</td>" + StringUtils.Crlf;
							}
						}
					}
					// Clearing sVerseRef here means the icons are emitted only once, at the first
					// word after the verse marker.
					sVerseRef = "";
					// wordinterlinear adds 10 px of top padding when any extra row is shown.
					if (lDisplayTrans || lDisplayLemmas || lDisplayForms || lDisplayGlosses || lDisplayGlosses2)
					{
						sInterlinearRow += "    <td class=\"wordinterlinear\">";
					}
					else
					{
						sInterlinearRow += "    <td class=\"word\">";
					}
					//now insert any callers flagged before this word
					if (!string.IsNullOrEmpty(sLeadingCallers))
					{
						// The trailing comma is dropped before splitting. The first letter picks
						// the kind: x draws *, f draws the caller text, and any other letter is
						// skipped. IDs are X or N, the token index, and the caller without its
						// type letter.
						if (sLeadingCallers.EndsWith(","))
						{
							sLeadingCallers = sLeadingCallers.Substring(0, sLeadingCallers.Length - 1);
						}
						string[] stringArray1 = sLeadingCallers.Split(",".ToCharArray());

						foreach (string sCallerWithType in stringArray1)
						{
							string sCaller = sCallerWithType;
							switch (sCaller.Substring(0, 1))
							{
								case "x":
									sCaller = sCaller.Substring(1);
									sInterlinearRow = sInterlinearRow + "<sup class=\"ltr\"><a href=\"ignore.php\" class=\"caller\" ID=\"X" + lastVerseNumberString + "," + sCaller + "\">*&nbsp;</a></sup>";
									break;
								case "f":
									sCaller = sCaller.Substring(1);
									sInterlinearRow = sInterlinearRow + "<sup class=\"ltr\"><a href=\"ignore.php\" class=\"caller\" ID=\"N" + lastVerseNumberString + "," + sCaller + "\">" + sCaller + "&nbsp;</a></sup>";
									break;
								default:
									continue;
							}
						}
					}

					// A word that starts with <b> has that tag moved outside its anchor. lPrefix
					// carries bold across words. While it is set, a word with only an opening tag
					// is closed, a word with only a closing tag gets an opening tag and ends the
					// run, and a plain word is wrapped in bold. Layout markers clear lPrefix.
					if (sWord.IndexOf("<b>") == 0)
					{
						vWord = "<b><a ID=\"W" + lastVerseNumberString + "\" class=\"word\">" + sWord.Substring(3) + "</a>";
					}
					else
					{
						vWord = "<a ID=\"W" + lastVerseNumberString + "\" class=\"word\">" + sWord + "</a>";
					}

					if (vWord.IndexOf("<b>") > -1)
					{
						lPrefix = true;
					}
					if (lPrefix)
					{
						if (vWord.IndexOf("<b>") > -1 && vWord.IndexOf("</b>") == -1) //prefix open but not closed
						{
							vWord = vWord + "</b>";
						}
						else if (vWord.IndexOf("<b>") == -1 && vWord.IndexOf("</b>") > -1) //prefix started before the verse number
						{
							vWord = "<b>" + vWord;
							lPrefix = false;
						}
						else if (vWord.IndexOf("<b>") == -1 && vWord.IndexOf("</b>") == -1) //nothing before or after so add some bolds
						{
							vWord = "<b>" + vWord + "</b>";
						}
					}
					sInterlinearRow = sInterlinearRow + vWord;
					//now insert any callers flagged after this word
					if (!string.IsNullOrEmpty(sTrailingCallers))
					{
						// Trailing callers work like leading ones, but the space goes before the
						// mark. They also accept t, which is drawn as t with an ID starting with
						// C.
						if (sTrailingCallers.EndsWith(","))
						{
							sTrailingCallers = sTrailingCallers.Substring(0, sTrailingCallers.Length - 1);
						}
						string[] stringArray2 = sTrailingCallers.Split(",".ToCharArray());

						foreach (string sCallerWithType in stringArray2)
						{
							string sCaller = sCallerWithType;
							switch (sCaller.Substring(0, 1))
							{
								case "t":
									sCaller = sCaller.Substring(1);
									sInterlinearRow = sInterlinearRow + "<sup><a href=\"ignore.php\" class=\"caller\" ID=\"C" + lastVerseNumberString + "," + sCaller + "\">&nbsp;t</a></sup>";
									break;
								case "x":
									sCaller = sCaller.Substring(1);
									sInterlinearRow = sInterlinearRow + "<sup class=\"ltr\"><a href=\"ignore.php\" class=\"caller\" ID=\"X" + lastVerseNumberString + "," + sCaller + "\">&nbsp;*</a></sup>";
									break;
								case "f":
									sCaller = sCaller.Substring(1);
									sInterlinearRow = sInterlinearRow + "<sup class=\"ltr\"><a href=\"ignore.php\" class=\"caller\" ID=\"N" + lastVerseNumberString + "," + sCaller + "\">&nbsp;" + sCaller + "</a></sup>";
									break;
								default:
									continue;
							}
						}
					}
					sInterlinearRow = sInterlinearRow + "</td>" + StringUtils.Crlf;
					if (lDisplayTrans)
					{
						// The transliteration is wrapped in left-to-right marks so it keeps its
						// order inside a right-to-left page.
						sTransliterationRow = sTransliterationRow + "    <td class=\"word\"><a id=\"T" + lastVerseNumberString + "\" class=\"trans\">\u200E" + sTrans + "\u200E</a></td>" + StringUtils.Crlf;
					}

					if (lDisplayLemmas)
					{
						// A compound lemma is split on +, and each part gets its own anchor,
						// joined by +. The anchor ID is L, the index and a part number starting at
						// 1. A lemma with extra text uses lemmaplus, with that text as the title.
						sLemmaRow = sLemmaRow + "    <td class=\"word\">";
						if (lastLemmaString.IndexOf('+') > -1)
						{
							string[] lemmaParts = lastLemmaString.Split('+');
							for (short k = 1; k <= lemmaParts.Length; k++)
							{
								if (k > 1)
								{
									sLemmaRow = sLemmaRow + "+";
								}

								if (!string.IsNullOrEmpty(lastLemmaStringPlus))
								{
									sLemmaRow = sLemmaRow + "<a title=\"" + lastLemmaStringPlus + "\" id=\"L" + lastVerseNumberString + "," + k.ToString() + "\" class=\"lemmaplus\">" + lemmaParts[k - 1] + "</a>";
								}
								else
								{
									sLemmaRow = sLemmaRow + "<a id=\"L" + lastVerseNumberString + "," + k.ToString() + "\" class=\"lemma\">" + lemmaParts[k - 1] + "</a>";
								}
							}
						}
						else if (!string.IsNullOrEmpty(lastLemmaStringPlus))
						{
							sLemmaRow = sLemmaRow + "<a title=\"" + lastLemmaStringPlus + "\" id=\"L" + lastVerseNumberString + "\" class=\"lemmaplus\">" + lastLemmaString + "</a></td>" + StringUtils.Crlf;
						}
						else
						{
							sLemmaRow = sLemmaRow + "<a id=\"L" + lastVerseNumberString + "\" class=\"lemma\">" + lastLemmaString + "</a></td>" + StringUtils.Crlf;
						}
						sLemmaRow = sLemmaRow + "</td>" + StringUtils.Crlf;
					}

					if (lDisplayForms)
					{
						sFormRow += "    <td class=\"word\">";
						// Each form part gets one anchor with ID F, the index and a part number
						// starting at 1, titled with the long analysis. NT Greek shows the form
						// itself; other texts show the short analysis. The vArr2 null check leaves
						// the cell empty for words without a form.
						for (short k = 0; vArr2 != null && k <= (vArr2.Length - 1); k++)
						{
							if (k > 0)
							{
								sFormRow += "+";
							}
							if (TextSourceEx.IsNTGreek(_fText))
							{
								sFormRow = sFormRow + "<a title=\"" + vArr4[k] + "\" id=\"F" + lastVerseNumberString + "," + (k + 1).ToString() + "\" class=\"form\">" + vArr2[k] + "</a>";
							}
							else
							{
								sFormRow = sFormRow + "<a title=\"" + vArr4[k] + "\" id=\"F" + lastVerseNumberString + "," + (k + 1).ToString() + "\" class=\"form\">" + vArr3[k] + "</a>";
							}
						}
					}
					// This "</td>" is added even when forms are hidden. A word with no form gets
					// an empty cell.
					sFormRow = sFormRow + "</td>" + StringUtils.Crlf;

					// A gloss with extra text uses glossplus and a title. Both kinds are wrapped
					// in left-to-right marks.
					if (lDisplayGlosses)
					{
						if (!string.IsNullOrEmpty(lastGlossStringPlus))
						{
							sGlossRow = sGlossRow + "    <td><a title=\"" + lastGlossStringPlus + "\" id=\"G" + lastVerseNumberString + "\" class=\"glossplus\">\u200E" + lastGlossString + "\u200E</a></td>" + StringUtils.Crlf;
						}
						else
						{
							sGlossRow = sGlossRow + "    <td><a id=\"G" + lastVerseNumberString + "\" class=\"gloss\">\u200E" + lastGlossString + "\u200E</a></td>" + StringUtils.Crlf;
						}
					}

					// When the second gloss runs in the other direction from the main text, its
					// word is wrapped in direction marks. A right-to-left main text gets
					// left-to-right marks; otherwise right-to-left marks are used. When the
					// directions match, no marks are added.
					if (_fDirection != _fGloss2Direction)
					{
						if (_fDirection == RightToLeft.Yes)
						{
							if (lDisplayGlosses2)
							{
								sGloss2Row = sGloss2Row + "    <td><a id=\"A" + lastVerseNumberString + "\" class=\"gloss2\">\u200E" + sGloss2Word + "\u200E</a></td>" + StringUtils.Crlf;
							}
						}
						else if (lDisplayGlosses2)
						{
							sGloss2Row = sGloss2Row + "    <td><a id=\"A" + lastVerseNumberString + "\" class=\"gloss2\">\u200F" + sGloss2Word + "\u200F</a></td>" + StringUtils.Crlf;
						}
					}
					else if (lDisplayGlosses2)
					{
						sGloss2Row = sGloss2Row + "    <td><a id=\"A" + lastVerseNumberString + "\" class=\"gloss2\">" + sGloss2Word + "</a></td>" + StringUtils.Crlf;
					}

					// Per-word state is reset before the cantillation checks, which may set
					// bAllDone and vWidthTab again to break the line after this word.
					sTempVerseNumber = "";
					bAllDone = false;
					vWidthTab = 0;

					//Ole followed by Yored (Merkha)
					if (MenuViewCantillationSplitOleYored.Checked && sWord.IndexOf(char.ConvertFromUtf32(0x05AB)) > -1 && sWord.IndexOf(char.ConvertFromUtf32(0x05A5)) > 0)
					{
						// Each enabled split whose mark is found in the word makes the next word
						// start a new line, indented by a fixed tab count from 1 to 7. When
						// several checks match, the last one wins: a word matching both the Atnach
						// and Tifha checks gets 7 tabs.
						vWidthTab = 1;
						bAllDone = true;
						vLenUsed = 0;
					}
					//Yored after a word that had Ole without Yored
					if (!string.IsNullOrEmpty(sHolder) && MenuViewCantillationSplitOleYored.Checked && sWord.IndexOf(char.ConvertFromUtf32(0x05A5)) > -1
						&& sHolder.IndexOf(char.ConvertFromUtf32(0x05AB)) > -1 && sHolder.IndexOf(char.ConvertFromUtf32(0x05A5)) == -1)
					{
						// sHolder is the previous word. A word with Yored breaks the line when the
						// previous word had Ole but no Yored.
						bAllDone = true;
						vLenUsed = 0;
						vWidthTab = 1;
					}

					//Atnach
					if (MenuViewCantillationSplitAtnah.Checked && sWord.IndexOf(char.ConvertFromUtf32(0x0591)) > -1)
					{
						bAllDone = true;
						vLenUsed = 0;
						vWidthTab = 2;
					}

					//Segolta or Shalshelet
					if (MenuViewCantillationSplitSegoltaAndShalshelet.Checked)
					{
						if (sWord.IndexOf(char.ConvertFromUtf32(0x0592)) > -1 || sWord.IndexOf(char.ConvertFromUtf32(0x0593)) > -1)
						{
							bAllDone = true;
							vLenUsed = 0;
							vWidthTab = 3;
						}
					}

					//Zaqef qatan
					if (MenuViewCantillationSplitZaqefParvum.Checked && sWord.IndexOf(char.ConvertFromUtf32(0x0594)) > -1)
					{
						bAllDone = true;
						vLenUsed = 0;
						vWidthTab = 4;
					}

					//Zaqef gadol
					if (MenuViewCantillationSplitZaqefMagnum.Checked && sWord.IndexOf(char.ConvertFromUtf32(0x0595)) > -1)
					{
						bAllDone = true;
						vLenUsed = 0;
						vWidthTab = 5;
					}

					//Revia
					if (MenuViewCantillationSplitRevia.Checked && sWord.IndexOf(char.ConvertFromUtf32(0x0597)) > -1)
					{
						bAllDone = true;
						vLenUsed = 0;
						vWidthTab = 6;
					}

					//Tifha
					if (MenuViewCantillationSplitTifha.Checked && sWord.IndexOf(char.ConvertFromUtf32(0x0596)) > -1)
					{
						bAllDone = true;
						vLenUsed = 0;
						vWidthTab = 7;
					}

					// Keeps this word for the next word's Yored check.
					sHolder = sWord;
				}

				// After the last token, the rows still pending are written out as a final table.
				if (!string.IsNullOrEmpty(sInterlinearRow))
				{
					if (TextSourceEx.IsRightToLeft(_fText))
					{
						sResult.Append("<table class=\"rtl\">" + StringUtils.Crlf);
					}
					else
					{
						sResult.Append("<table class=\"ltr\">" + StringUtils.Crlf);
					}

					sResult.Append("  <tr>" + StringUtils.Crlf + sInterlinearRow + "</tr>" + StringUtils.Crlf);

					if (lDisplayTrans)
					{
						sResult.Append("  <tr>" + StringUtils.Crlf + sTransliterationRow + "  </tr>" + StringUtils.Crlf);
					}

					if (lDisplayLemmas)
					{
						sResult.Append("  <tr>" + StringUtils.Crlf + sLemmaRow + "  </tr>" + StringUtils.Crlf);
					}

					if (lDisplayForms)
					{
						sResult.Append("  <tr>" + StringUtils.Crlf + sFormRow + "  </tr>" + StringUtils.Crlf);
					}

					if (lDisplayGlosses)
					{
						sResult.Append("  <tr>" + StringUtils.Crlf + sGlossRow + "  </tr>" + StringUtils.Crlf);
					}

					if (lDisplayGlosses2)
					{
						sResult.Append("  <tr>" + StringUtils.Crlf + sGloss2Row + "  </tr>" + StringUtils.Crlf);
					}

					sResult.Append("</table>" + StringUtils.Crlf);
				}

				sResult.Append("</body>" + StringUtils.Crlf);

				sResult.Append("</html>" + StringUtils.Crlf);

			}
			catch (Exception e)
			{
				// Errors are only traced. The page built so far, which may lack its closing body
				// and html tags, is still loaded.
				Trace.TraceError("Error in SLTInterlinear.DisplayChapter: {0}", e);
			}
			// Loads the page into the control chosen by tAlternate.
			webInt.LoadDocument(sResult.ToString());
		}
	}
}
