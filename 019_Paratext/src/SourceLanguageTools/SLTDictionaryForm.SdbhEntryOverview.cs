/*
 * Builds an HTML outline of one dictionary entry's senses, shows it in the skeleton browser panel,
 * and then opens a sub-entry. SDBHDoEntryOverview normalizes the highlight argument and asks the
 * dictionary for the entry's level counts. It then calls SDBHDoEntryOverviewGenerateHtml and
 * either collapses the panel or loads the returned HTML into it. The generator walks the entry's
 * marker lines in order, keeping running level counters and list-open flags that drive nested
 * ul/li output and the digit codes used in entry.php links. Through tRefCode it also returns the
 * code of the sense whose reference fields contain the highlight text, which the caller uses to
 * choose the sub-entry.
 */
using System;
using System.Windows.Forms;

using PtxUtils;
using PtxUtils.UI;
using Paratext.Base.ParatextWindows;
using quavitra;

namespace Paratext.SourceLanguageTools
{
	public partial class SLTDictionaryForm : ParatextWindowWithMenus, IZoomable
	{
		/// <summary>
		/// Returns a complete HTML page. In reference mode tHighlightCodes is text searched for
		/// inside \crf and \ref values; otherwise it is a space-prefixed sense code compared with
		/// the current code. The outer upper-roman list is used only when tLevel1Count exceeds 1.
		/// </summary>
		internal string SDBHDoEntryOverviewGenerateHtml(int entryIndex, string tHighlightCodes, bool tIsReference, int tLevel1Count, out string tRefCode)
		{
            // The two flags record whether an outer list and an inner list have been opened; the
            // three counters build the current sense code.
            var tIsListLevel1 = false;
            var tIsListLevel2 = false;
            var tLevel1       = 0;
            var tLevel2       = 0;
            var tLevel3       = 0;
            string tOutput;
            int    tFontSize;
			int    tLanguageCode;
			// Holds the last \dfe or \gle value, used as the link text of the next \ref line.
			var    tResultCode = "";
			tRefCode = "";

            tOutput = "<html>" + StringUtils.Crlf;
            tOutput = tOutput + "  <head>" + StringUtils.Crlf;
            tOutput = tOutput + "    <META http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\">" + StringUtils.Crlf;
            tOutput = tOutput + "    <title>Entry</title>" + StringUtils.Crlf;
            tOutput = tOutput + "		<style rel=\"stylesheet\" type=\"text/css\" >" + StringUtils.Crlf;
            tOutput = tOutput + "<!--" + StringUtils.Crlf;
            // The current dictionary's CSS is placed inside an HTML comment within the style
            // element.
            tOutput = tOutput + modSLT.VDictionary[_fDictionaryIndex].CSS + StringUtils.Crlf;
            tOutput = tOutput + "-->" + StringUtils.Crlf;
            tOutput = tOutput + "		</style>" + StringUtils.Crlf;
            tOutput += "  </head>";
            tOutput = tOutput + "  <body>" + StringUtils.Crlf;

            var tTempCode = "";
            var tStandardFontSize = (int) modSLT.VDictionary[_fDictionaryIndex].StandardFont.Size;
            var tFieldLineSplit = dictionary.GetLinesForEntryIndex(entryIndex);
            // tFontSize is not reset per line, so a marker with no matching field keeps the
            // previous line's size, or 0 if no field has matched yet.
            tFontSize = 0;
            foreach (var tRawFieldLine in tFieldLineSplit)
            {
	            string tMarker, tValue;

	            var tFieldLine = tRawFieldLine.Trim();
	            // Splits at the first space, so "\dfe word of text" gives marker "\dfe" and value
	            // "word of text"; a bracket-enclosed value counts as empty.
	            var tFieldBreak = tFieldLine.IndexOf(' ');
	            if (tFieldBreak == -1)
	            {
		            tMarker = tFieldLine;
		            tValue  = "";
	            }
	            else
	            {
		            tMarker = tFieldLine.Substring(0, tFieldBreak);
		            tValue  = tFieldLine.Substring(tFieldBreak + 1);
		            if (StringUtils.IsEnclosedInBrackets(tValue))
		            {
			            tValue = "";
		            }
	            }
				// Lines with an empty value are skipped entirely, so a bare \frm or \num does not
				// advance the counters.
				if (!String.IsNullOrEmpty(tValue))
				{
					// The loop does not stop at a match, so the last field with this marker
					// decides the size; a field size of 0 means the font chosen by the field's
					// language code is used instead. Zoom then scales it, e.g. 12pt at zoom 1.5
					// gives 18pt.
					for (var tField = 0; tField < modSLT.VDictionary[_fDictionaryIndex].FieldCount; tField++)
					{
						if (modSLT.VDictionary[_fDictionaryIndex].FieldMarker[tField] == tMarker)
						{
							if (modSLT.VDictionary[_fDictionaryIndex].FieldFontSize[tField] == 0)
							{
								tLanguageCode = modSLT.VDictionary[_fDictionaryIndex].FieldLanguageCode[tField];
								switch (tLanguageCode)
								{
									case 1037: // Hebrew
										tFontSize = (int) modSLT.VDictionary[_fDictionaryIndex].HebrewFont.Size;
										break;
									case 1032: // Greek
										tFontSize = (int) modSLT.VDictionary[_fDictionaryIndex].GreekFont.Size;
										break;
									case 1114: // Syriac
										tFontSize = (int) modSLT.VDictionary[_fDictionaryIndex].SyriacFont.Size;
										break;
									default:
										tFontSize = (int) modSLT.VDictionary[_fDictionaryIndex].StandardFont.Size;
										break;
								}
							}
							else
							{
								tFontSize = modSLT.VDictionary[_fDictionaryIndex].FieldFontSize[tField];
							}
							tFontSize = (int)(tFontSize * _fZoom);
						}
					}

					switch (tMarker)
					{
						case "\\heb":
							if (String.IsNullOrEmpty(tValue)) continue;
							tOutput = tOutput + "<span class=\"" + tMarker.Substring(1) + "\"" + " style=\"font-size:" + tFontSize + "pt\">" + tValue + "</span>" + StringUtils.Crlf;
							break;
						// Starts a new level-1 section with code "01", "02" and so on, resetting
						// the lower counters. Clearing tIsListLevel2 makes the next \num, \dfe,
						// \gle or \see open a fresh inner list.
						case "\\frm":
							tLevel1++;
							tLevel2 = 0;
							tLevel3 = 0;
							tTempCode = string.Format("{0:D2}", tLevel1);
							if (tIsListLevel2 && tLevel1Count > 1)
							{
								tOutput = tOutput + "</ul>" + StringUtils.Crlf;
							}
							if (!tIsListLevel1 && tLevel1Count > 1)
							{
								tOutput = tOutput + "<ul" + " style=\"font-size:" + tFontSize + "pt; " + "margin-left:30; " + "list-style: upper-roman outside" + "\">" + StringUtils.Crlf;
								tIsListLevel1 = true;
							}
							if (tLevel1Count > 1)
							{
								tOutput = tOutput + "<li>" + StringUtils.Crlf;
							}
							tIsListLevel2 = false;
							break;
						case "\\pos":
							// A \pos with no preceding \frm is treated as section 1, giving code
							// "01".
							if (tLevel1 == 0)
							{
								tLevel1 = 1;
							}
							tLevel2 = 0;
							tTempCode = string.Format("{0:D2}", tLevel1);
							if (!tIsListLevel1 && tLevel1Count > 1)
							{
								tOutput = tOutput + "<ul" + " style=\"font-size:" + tFontSize + "pt; " + "margin-left:30; " + "list-style: upper-roman outside" + "\">" + StringUtils.Crlf;
								tIsListLevel1 = true;
							}
							tOutput = tOutput + "<span" + " class=\"dfe\"" + " style=\"font-size:" + tFontSize + "pt\"" + " href=\"entry.php?" + entryIndex.ToString() + "|" + tTempCode + "\">" + GetTagAnalysis(tValue) + "</span>" + StringUtils.Crlf;
							if (tLevel1Count > 1)
							{
								tOutput = tOutput + "</li>" + StringUtils.Crlf;
							}
							break;
						// The sense code becomes four digits, e.g. level 2 and sense 3 give
						// "0203".
						case "\\num":
							tLevel2++;
							tLevel3 = 0;
							tTempCode = string.Format("{0:D2}", tLevel1) + string.Format("{0:D2}", tLevel2);
							if (!tIsListLevel2)
							{
								tOutput = tOutput + "<ul" + " style=\"font-size:" + tFontSize + "pt; " + "margin-left:30; " + "list-style: lower-alpha" + "\">" + StringUtils.Crlf;
							}
							tOutput = tOutput + "<li>" + StringUtils.Crlf;
							tIsListLevel2 = true;
							break;
						case "\\con":
							tLevel3++;
							// Extends the code to six digits, e.g. "020301"; later \crf and \ref
							// lines use this code.
							tTempCode = string.Format("{0:D2}", tLevel1) + string.Format("{0:D2}", tLevel2) + string.Format("{0:D2}", tLevel3);
							break;
						case "\\crf":
							// A code of length 4 is replaced; any other length is appended with a
							// space. For example, "" becomes "0203", a following match replaces
							// it, and a six-digit "020301" followed by another match becomes
							// "020301 020302".
							if (tIsReference && tValue.Contains(tHighlightCodes))
							{
								if (tRefCode.Length == 4)
								{
									tRefCode = tTempCode;
								}
								else
								{
									tRefCode = tRefCode + " " + tTempCode;
									tRefCode = tRefCode.Trim();
								}
							}
							break;
						case "\\txt":
							tOutput = tOutput + "<span class=\"" + tMarker.Substring(1) + "\"" + " style=\"font-size:" + tFontSize + "pt\">" + tValue + "</span>" + StringUtils.Crlf;
							break;
						// \dfe and \gle write nothing themselves; they make sure both lists are
						// open and store the text for the following \ref link.
						case "\\dfe":
							if (!tIsListLevel1 && tLevel1Count > 1)
							{
								tOutput = tOutput + "<ul" + " style=\"font-size:" + tFontSize + "pt; " + "margin-left:30; " + "list-style: upper-roman outside" + "\">" + StringUtils.Crlf;
								tIsListLevel1 = true;
							}
							if (!tIsListLevel2)
							{
								tOutput = tOutput + "<ul" + " style=\"font-size:" + tFontSize + "pt; " + "margin-left:30; " + "list-style: lower-alpha" + "\">" + StringUtils.Crlf;
								tIsListLevel2 = true;
							}
							tResultCode = tValue;
							break;
						case "\\gle":
							if (!tIsListLevel1 && tLevel1Count > 1)
							{
								tOutput = tOutput + "<ul" + " style=\"font-size:" + tFontSize + "pt; " + "margin-left:30; " + "list-style: upper-roman outside" + "\">" + StringUtils.Crlf;
								tIsListLevel1 = true;
							}
							if (!tIsListLevel2)
							{
								tOutput = tOutput + "<ul" + " style=\"font-size:" + tFontSize + "pt; " + "margin-left:30; " + "list-style: lower-alpha" + "\">" + StringUtils.Crlf;
								tIsListLevel2 = true;
							}
							tResultCode = tValue;
							break;
						case "\\see":
							if (!tIsListLevel1 && tLevel1Count > 1)
							{
								tOutput = tOutput + "<ul" + " style=\"font-size:" + tFontSize + "pt; " + "margin-left:30; " + "list-style: upper-roman outside" + "\">" + StringUtils.Crlf;
								tIsListLevel1 = true;
							}
							if (!tIsListLevel2)
							{
								tOutput = tOutput + "<ul" + " style=\"font-size:" + tFontSize + "pt; " + "margin-left:30; " + "list-style: lower-alpha" + "\">" + StringUtils.Crlf;
								tIsListLevel2 = true;
							}
							// The "see:" label uses the unzoomed standard size, and the href
							// carries the value converted by ConvertUnicode2HTML while the link
							// text shows it unchanged.
							tOutput = tOutput + "<span class=\"dfe\"" + " style=\"font-size:" + tStandardFontSize + "pt\">see:&nbsp;" + "</span>" + "<a class=\"see\"" + " style=\"font-size:" + tFontSize + "pt\"" + " href=\"database.php?SDBH:" + ConvertUnicode2HTML(tValue) + "\">" + tValue + "</a>" + StringUtils.Crlf;
							break;
						case "\\ref":
							// In reference mode a match overwrites any codes collected from \crf
							// lines with the current code.
							if (tIsReference && tValue.Contains(tHighlightCodes))
							{
								tRefCode = tTempCode;
							}
							// Outside reference mode the link is bold when, for example, highlight
							// " 0203" contains " " plus the current code "0203".
							if ((tIsReference && tValue.Contains(tHighlightCodes)) || (!tIsReference && tHighlightCodes.Contains(" " + tTempCode)))
							{
								tOutput = tOutput + "<a class=\"dfebold\"" + " style=\"font-size:" + tFontSize + "pt\"" + " href=\"entry.php?" + entryIndex.ToString() + "|" + tTempCode + "\">" + tResultCode + "</a>" + StringUtils.Crlf;
							}
							else
							{
								tOutput = tOutput + "<a class=\"dfe\"" + " style=\"font-size:" + tFontSize + "pt\"" + " href=\"entry.php?" + entryIndex.ToString() + "|" + tTempCode + "\">" + tResultCode + "</a>" + StringUtils.Crlf;
							}
							// Shows the number of space-separated items in the value, so "a b c"
							// is rendered as "(3)", and then closes the list item.
							string[] splitIt = tValue.Split(' ');
							tOutput = tOutput + "<span class=\"" + tMarker.Substring(1) + "\"" + " style=\"font-size:" + tFontSize + "pt\">(" + splitIt.Length + ")</span>" + StringUtils.Crlf;
							tOutput = tOutput + "</li>" + StringUtils.Crlf;
							break;
					}
				}
			}

            // At most one inner and one outer list are still open here, and the flags say which
            // ones.
            if (tIsListLevel2)
            {
                tOutput = tOutput + "</ul>" + StringUtils.Crlf;
            }
            if (tIsListLevel1)
            {
                tOutput = tOutput + "</ul>" + StringUtils.Crlf;
            }
            tOutput = tOutput + "  </body>" + StringUtils.Crlf;
            tOutput = tOutput + "</html>" + StringUtils.Crlf;

            return tOutput;
		}

		/// <summary>
		/// An empty highlight selects " 0101", the first sense; a leading 'R' marks the rest as
		/// reference text; any other code gets a leading space so it matches the generator's
		/// Contains(" " + code) test.
		/// </summary>
		private void SDBHDoEntryOverview(int entryIndex, string tHighlightCodes = "", bool tLoadSubentry = true)
		{
			var tIsReference = false;
			dictionary.GetLevelInfoForEntry(entryIndex, out var tLevel1Count, out var tLevel2Count);

			SplitContainerSKELETON.Panel1Collapsed = false;
			if (String.IsNullOrEmpty(tHighlightCodes))
			{
				tHighlightCodes = " 0101";
			}
			else if (tHighlightCodes[0] != 'R')
			{
				tHighlightCodes = " " + tHighlightCodes;
			}
			else
			{
				tHighlightCodes = tHighlightCodes.Substring(1);
				tIsReference = true;
			}

			var tContent = SDBHDoEntryOverviewGenerateHtml(entryIndex, tHighlightCodes, tIsReference, tLevel1Count, out string tRefCode);
			// An entry with exactly one level-1 and one level-2 item gets no outline, so the panel
			// is collapsed and the HTML is not loaded.
			if ((tLevel1Count == 1) && (tLevel2Count == 1))
			{
				SplitContainerSKELETON.Panel1Collapsed = true;
			}
			else
			{
				webSKELETON.IsActivationEnabled = false;
				webSKELETON.LoadDocument(tContent);
			}

			// A reference match opens that sub-entry. Otherwise the trimmed highlight string is
			// passed on if tLoadSubentry is set, which in reference mode without a match is the
			// reference text itself.
			if (tIsReference && !string.IsNullOrEmpty(tRefCode))
			{
				SDBHDisplaySubEntry(entryIndex, tRefCode);
			}
			else
			{
				if (tLoadSubentry)
				{
					SDBHDisplaySubEntry(entryIndex, tHighlightCodes.Trim());
				}
			}
		}
	}
}
