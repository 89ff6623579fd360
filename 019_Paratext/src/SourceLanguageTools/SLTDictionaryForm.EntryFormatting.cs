/*
 * Turns entries of a backslash-marker dictionary database into HTML for display. FormatEntry walks
 * an entry's marker lines, writes the page head, one table per sense level and one span per field,
 * and hands each field's text to DoContents, which turns inline bar codes such as |b…|b* into
 * tags, footnote superscripts, reference links and abbreviation tooltips. DoJumpLinks turns field
 * values into database.php links, and DoIllustrations rewrites img tags to local file URLs and
 * copies the pictures into the output folder when IsPathInsideFolder allows it. GetDictionaryName
 * stands apart: it shows a chooser dialog and returns the picked database name. All of them read
 * modSLT.VDictionary, and FormatEntry resets and fills fReferenceLists so that its ref.php link
 * numbers index into that list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Web;
using System.Windows.Forms;
using NetLoc;
using Paratext.Base.ParatextWindows;
using Paratext.Data;
using Paratext.Data.Themes;
using PtxUtils;
using PtxUtils.UI;
using SIL.IO;

namespace Paratext.SourceLanguageTools
{
    public partial class SLTDictionaryForm : ParatextWindowWithMenus, IZoomable
    {
		#region DoContents
		/// <summary>
		/// Scans the text one character at a time, with xcase as the mode. A bar code either writes
		/// a tag straight away or switches the mode, and a plain character is copied or collected
		/// according to that mode. The result carries a trailing space, and empty or
		/// whitespace-only input gives "".
		/// </summary>
		public string DoContents(string tString, int tStandardLanguage, int tFontSize, bool tEmbeddedUnicode = false)
        {
            // Modes: 0 copies to the output, 1 collects an abbreviation, 2 collects link text, 3
            // collects footnote text, 4 collects references, 5 is a link inside a footnote, 6 is
            // references inside a footnote, and 7 collects raw |f text.
            int xcase = 0;
            // abbrev gathers |a text, xstring gathers |s references, digit gathers |l and |f text,
            // and xis gathers |n footnote text. Each is cleared by its opening code.
            StringBuilder xbuffer = new StringBuilder();
            string abbrev = string.Empty;
            string xstring = string.Empty;
            string digit = string.Empty;
            string sp;
            string xis;
            bool xparen;
            bool xbracket;
            int n;
            int space;
            int wx;
            int pt;

            sp = "";
            xis = "";
            xparen = false;
            xbracket = false;

            // Trimming comes first so that the paren and bracket tests below see the real first
            // and last characters.
            tString = tString.Trim();
            if (string.IsNullOrEmpty(tString)) return "";

			// The conversion runs before any wrapper is stripped, so the checks below see the
			// converted text.
			if(tEmbeddedUnicode)
				tString = modSLT.CheckEmbeddedUnicode(tString, tStandardLanguage);

            // An outer pair of parentheses is removed here and put back at the end, so its
            // contents are parsed on their own; "(|bx|b*)" becomes "(<b>x</b>) ". The emptiness
            // check after each strip is needed because "()" leaves nothing to index.
            if (tString[0] == '(' && tString[tString.Length - 1] == ')')
            {
                xparen = true;
                tString = tString.Substring(1, tString.Length - 2);
            }

            if (string.IsNullOrEmpty(tString)) return "";

            // Brackets are only stripped from inside the parentheses. "([a])" loses both pairs,
            // while in "[(a)]" only the brackets go and the parentheses stay as text.
            if (tString[0] == '[' && tString[tString.Length - 1] == ']')
            {
                xbracket = true;
                tString = tString.Substring(1, tString.Length - 2);
            }

            if (string.IsNullOrEmpty(tString)) return "";

            for (pt = 0; pt < tString.Length; pt++)
            {
                char c = tString[pt];
                // A bar code is two characters, or three with a closing star. pt is moved past the
                // code so the loop's own increment resumes after it.
                if (c == '|')
                {
                    // For "|b…", sp becomes "|b" and pt now points at the letter.
                    if (pt < (tString.Length - 1))
                    {
                        sp = tString.Substring(pt, 2);
                        pt++;
                    }
                    // For "|i*", pt sits on 'i', the next character is '*', so sp becomes
                    // Substring(pt - 1, 3) = "|i*" and pt moves onto the star.
                    if (pt < (tString.Length - 1))
                    {
                        if (tString[pt + 1] == '*')
                        {
                            sp = tString.Substring(pt - 1, 3);
                            pt++;
                        }
                    }
                    // A code not listed here writes nothing and leaves the mode as it was, so its
                    // letters are dropped from the output.
                    switch (sp)
                    {
                        case "|b*":
                            xbuffer.Append("</b>");
                            break;
                        case "|b":
                            xbuffer.Append("<b>");
                            break;
                        case "|i*":
                            xbuffer.Append("</i>");
                            break;
                        case "|i":
                            xbuffer.Append("<i>");
                            break;
                        case "|t*":
                            xbuffer.Append("</span>");
                            break;
                        case "|t":
                            xbuffer.Append("<span class=\"trans\">");
                            break;
                        case "|m*":
                            xbuffer.Append("</span>");
                            break;
                        case "|m":
                            xbuffer.Append("<span class=\"math\">");
                            break;
                        case "|u*":
                            xbuffer.Append("</u>");
                            break;
                        case "|u":
                            xbuffer.Append("<u>");
                            break;
                        case "|z*":
                            xbuffer.Append("</sup>");
                            break;
                        case "|z":
                            xbuffer.Append("<sup>");
                            break;
                        case "|g*":
                            xbuffer.Append("</span>");
                            break;
                        case "|g":
                            // The span size is the dictionary's Greek font size scaled by the
                            // form's zoom and truncated; a 12pt font at zoom 1.25 gives 15pt.
                            wx = (int) (modSLT.VDictionary[_fDictionaryIndex].GreekFont.Size*_fZoom);
                            xbuffer.Append("<span class=\"greek\" style=\"font-size:" + wx + "pt\">");
                            break;
                        case "|h*":
                            // The left-to-right mark after the Hebrew span restores the direction
                            // of the text that follows.
                            xbuffer.Append("\u200E</span>");
                            break;
                        case "|h":
                            wx = (int) (modSLT.VDictionary[_fDictionaryIndex].HebrewFont.Size*_fZoom);
                            // A left-to-right mark comes before the span and a right-to-left mark
                            // opens its content, so Hebrew runs right to left inside surrounding
                            // left-to-right text.
                            xbuffer.Append("\u200E" + "<span class=\"hebrew\" style=\"font-size:" + wx + "pt\">" + char.ConvertFromUtf32(0x200F));
                            break;
                        case "|n*":
                            // The collected footnote text is written as a superscript and the mode
                            // returns to plain output.
                            xbuffer.Append("<sup>" + xis + "</sup>");
                            xis = "";
                            xcase = 0;
                            break;
                        case "|n":
                            xis = "";
                            xcase = 3;
                            break;
                        // The collected references are converted only when there are both
                        // references and a ScriptureText. Which converter runs depends on
                        // ReferencesEncoded and ReferencesNumeric. The HTML goes into the main
                        // output even inside a footnote, and the mode then drops back to footnote
                        // (6 to 3) or plain output.
                        case "|s*":
                            if (!string.IsNullOrEmpty(xstring) && !string.IsNullOrEmpty(modSLT.VDictionary[_fDictionaryIndex].ScriptureText))
                            {
                                if (!modSLT.VDictionary[_fDictionaryIndex].ReferencesEncoded)
                                    xbuffer.Append(EncodeReferences2HTML(modSLT.VDictionary[_fDictionaryIndex].ScriptureText, xstring, tFontSize));
                                else if (modSLT.VDictionary[_fDictionaryIndex].ReferencesNumeric == false)
                                    xbuffer.Append(ConvertCodeToReferencesHTML(modSLT.VDictionary[_fDictionaryIndex].ScriptureText, xstring, false, 15, tFontSize));
                                else
                                    xbuffer.Append(ConvertCodeToReferencesHTML(modSLT.VDictionary[_fDictionaryIndex].ScriptureText, xstring, true, 15, tFontSize));
                            }
                            xcase = (xcase == 6 ? 3 : 0);
                            break;
                        case "|s":
                            xstring = string.Empty;
                            // A reference run opened inside a footnote uses mode 6, so that its
                            // close returns to footnote mode rather than to plain output.
                            xcase = (xcase == 3 ? 6 : 4);
                            break;
                        // Text between |f and |f* is gathered and then appended unchanged when |f*
                        // arrives.
                        case "|f":
                            digit = string.Empty;
                            xcase = 7;
                            break;
                        case "|f*":
                            xcase = 0;
                            xbuffer.Append(digit);
                            break;
                        // Link text is gathered as "name<target>". Inside a footnote it uses mode
                        // 5, so the close returns to footnote mode.
                        case "|l":
                            digit = string.Empty;
                            xcase = (xcase == 3 ? 5 : 2);
                            break;
                        case "|l*":
                            n = digit.IndexOf("<", StringComparison.Ordinal) + 1;
                            if (n > 0)
                            {
                                string lName = digit.Substring(0, n - 1);
                                string lUrl = digit.Substring(n, digit.Length - n - 1);
                                // A target starting with one of these three prefixes gets the
                                // logos-link class and a tooltip. Any other target starting with
                                // http is sent as a plain external.php link.
                                if (lUrl.StartsWith("https://ref.ly", StringComparison.OrdinalIgnoreCase)
                                    || lUrl.StartsWith("logos", StringComparison.OrdinalIgnoreCase)
                                    || lUrl.StartsWith("libronix", StringComparison.OrdinalIgnoreCase))
                                {
                                    xbuffer.Append("<a class=\"logos-link\" title=\"Open in Logos\" href=\"external.php?" + lUrl + "\">" + lName + "</a>");
                                }
                                else if (lUrl.StartsWith("http", StringComparison.OrdinalIgnoreCase))
                                {
                                    xbuffer.Append("<a href=\"external.php?" + lUrl + "\">" + lName + "</a>");
                                }
                                else
                                {
                                    // A target that is not a web address becomes a database.php
                                    // link into another database.
                                    xbuffer.Append("<a href=\"database.php?" + lUrl + "\">" + lName + "</a>");
                                }
                            }
                            // The mode goes back to footnote if the link was opened inside one,
                            // otherwise to plain output.
                            xcase = (xcase == 5 ? 3 : 0);
                            break;
                        case "|a":
                            abbrev = string.Empty;
                            xcase = 1;
                            break;
                        case "|a*":
                            // Looks the abbreviation up in the dictionary's Abbreviation table,
                            // whose entries have the form "abbr long form", checking at most
                            // indexes 0 to 50. The first empty entry ends the search and writes
                            // the abbreviation as plain text.
                            for (n = 0; n <= 50; n++)
                            {
                                if (string.IsNullOrEmpty(modSLT.VDictionary[_fDictionaryIndex].Abbreviation[n]))
                                {
                                    xbuffer.Append(abbrev);
                                    break;
                                }
                                // A match needs the abbreviation followed by a space at the very
                                // start of the entry. "n" matches "n noun" and becomes <a
                                // title="noun">n</a>, but it does not match "nt neuter".
                                if (modSLT.VDictionary[_fDictionaryIndex].Abbreviation[n].IndexOf(abbrev + " ", StringComparison.Ordinal) == 0)
                                {
                                    space = modSLT.VDictionary[_fDictionaryIndex].Abbreviation[n].IndexOf(' ') + 1;
                                    if (space > 0)
                                    {
                                        string longform = modSLT.VDictionary[_fDictionaryIndex].Abbreviation[n].Substring(space, modSLT.VDictionary[_fDictionaryIndex].Abbreviation[n].Length - space);
                                        xbuffer.Append("<a title=\"" + FormatTitle(longform) + "\">" + abbrev + "</a>");
                                        break;
                                    }
                                    xbuffer.Append(abbrev);
                                    break;
                                }
                            }
                            // n passes 50 only when the loop ran through every slot without a
                            // break, so an unmatched abbreviation is still written.
                            if (n > 50) xbuffer.Append(abbrev);
                            xcase = 0;
                            break;
                    }
                }
                else
                {
                    // Plain characters go to the buffer of the current mode. Link and |f text
                    // share digit, and both reference modes share xstring.
                    switch (xcase)
                    {
                        case 1:
                            abbrev += c;
                            break;
                        case 3:
                            xis += c;
                            break;
                        case 0:
                            xbuffer.Append(c);
                            break;
                        case 2:
                        case 5:
                        case 7:
                        {
                            digit += c;
                            break;
                        }
                        case 4:
                        case 6:
                        {
                            xstring += c; break;
                        }
                        default: break;
                    }
                }
            }
            // Brackets are restored first and parentheses around them, so the wrapping comes back
            // in its original order.
            if (xbracket)
            {
                xbuffer.Insert(0, "[");
                xbuffer.Append("]");
            }

            if (xparen)
            {
                xbuffer.Insert(0, "(");
                xbuffer.Append(")");
            }

            // Concatenating with a string calls the StringBuilder's ToString; the trailing space
            // separates this text from what follows.
            return xbuffer + " ";
        }

        #endregion

        #region DoIllustrations
        /// <summary>
        /// Rewrites every img tag in the entry HTML. The src becomes a file URL under tOutPath with
        /// slashes in the name flattened to dashes, and the picture's bytes are copied from the
        /// project's file manager to that path. The rewritten HTML is returned.
        /// </summary>
        public string DoIllustrations(string tName, string tEntry, ScrText scrText, string tOutPath)
        {
            string illustrationFilePath = String.Empty;
            // Renaming to "<imgxx " marks tags not yet handled. Each processed tag is written back
            // as "<img ", so the loop ends once no marked tag remains.
            tEntry = tEntry.Replace("<img ", "<imgxx ");
            while (true)
            {
                int start = tEntry.IndexOf("<imgxx ", StringComparison.Ordinal);
                if (start == -1)
                    break;
                // The tag runs from its start through the first '>' after it. If there is none,
                // the loop stops and the remaining marked tags are left as they are.
                int end = tEntry.IndexOf('>', start + 2);
                if (end == -1 || end < start)
                    break;
                string origImgTag = tEntry.Substring(start, end-start+1);
                string newImgTag = "";
                // Attributes are split on spaces; the tag name, src and label are rewritten and
                // every other piece is copied through with a leading space.
                string[] args = origImgTag.Split(' ');
                string srcString = null;
                foreach (string arg in args)
                {
                    if (arg == "<imgxx")
                        newImgTag = "<img ";
                    else if (arg.IndexOf("src=\"", StringComparison.Ordinal) == 0)
                    {
                        // For src="pics/a.jpg", Substring(4) gives "\"pics/a.jpg\"" and removing
                        // the quotes leaves pics/a.jpg. That is saved as tOutPath/pics-a.jpg.
                        srcString = arg.Substring(4);
                        srcString = srcString.Substring(1, srcString.Length - 2);
                        illustrationFilePath = Path.Combine(tOutPath, (srcString.Replace("/", "-")));
						string src = illustrationFilePath;
						// Fix path separator for mono on linux
						src = src.Replace ("\\", "/");
						// The image is right-aligned and points at the copied file through a file
						// URL.
						src = "align=\"right\" src=\"file://" + src + "\"";
						newImgTag = newImgTag + " " + src;
					}
                    else if (arg.IndexOf("label=\"", StringComparison.Ordinal) == 0)
                        newImgTag = newImgTag + " title" + arg.Substring(5);
                    else
                        newImgTag = newImgTag + " " + arg;
                }
                // Replace swaps every identical copy of the tag at once, so repeated identical
                // tags are handled in one pass.
                tEntry = tEntry.Replace(origImgTag, newImgTag);
                // The bytes are copied only when a src was found and the combined path resolves
                // inside the output folder.
                if (srcString != null && IsPathInsideFolder(illustrationFilePath, tOutPath))
                {
                    try
                    {
                        RobustFile.WriteAllBytes(illustrationFilePath, scrText.FileManager.ReadAllBytes(srcString));
                    }
                    catch
                    {
                        // Any failure while reading or writing is reported to the user as a
                        // missing file, and processing goes on with the next tag.
                        Alert.Show(Localizer.Str("SLTDictionaryForm_8", "File not found: ") + srcString, Localizer.Str("SLTDictionaryForm_9", "Illustration"));
                    }
                }
            }
            return tEntry;
        }

        /// <summary>
        /// Resolves both paths to absolute form and checks the path's prefix without regard to
        /// case. An empty folder means the current directory, and any exception during resolution
        /// counts as outside.
        /// </summary>
        private static bool IsPathInsideFolder(string path, string folder)
        {
            try
            {
                // A single trailing separator is forced so that a folder "C:\out" does not also
                // accept "C:\out2\x".
                string fullFolder = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder)
                    .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                return Path.GetFullPath(path).StartsWith(fullFolder, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }

        #endregion

        #region DoJumpLinks

        /// <summary>
        /// Splits tString on any character in tSeparators and turns each trimmed, non-empty piece
        /// into a link to tTargetDatabase. Every link has the given CSS class and the description
        /// as its tooltip. With no separators, the whole string becomes a single link.
        /// </summary>
        public string DoJumpLinks(string tStyle, string tTargetDatabase, string tDescription, string tSeparators, string tString)
        {
            // A null string is rejected up front, because both branches read its characters.
            if (tString == null)
                throw new ArgumentNullException("tString");
            string doJumpLinks = "";
            string headword = "";
            string xjam;
            if (!string.IsNullOrEmpty(tSeparators))
            {
                // Characters build up the headword until a separator is reached; the separator
                // then ends the current piece.
                for (int i = 0; i < tString.Length; i++)
                {
                    char ch = tString[i];
                    if (tSeparators.IndexOf(ch) == -1)
                        headword += ch;
                    else
                    {
                        headword = headword.Trim();
                        // The href uses the URL-encoded result of SearchModule.RemoveBrackets on
                        // the headword, while the visible link text keeps the headword as written.
                        xjam = SearchModule.RemoveBrackets(headword, "[", "]");
                        if (!string.IsNullOrEmpty(headword))
                        {
                            // The separator is kept after the link, followed by a space. With ","
                            // as separator, "a, b" gives link a, then ", ", then link b. A
                            // separator after an empty piece is dropped.
                            doJumpLinks = doJumpLinks + "<a class=\"" + tStyle + "\" title=\"" +
                                          FormatTitle(tDescription) + "\" href=\"database.php?"
                                          + tTargetDatabase + ":" + HttpUtility.UrlEncode(xjam) + "\">" + headword +
                                          "</a>" + ch + " ";
                            headword = "";
                        }
                    }
                }
                // Text after the last separator becomes the final link, with no separator after
                // it.
                headword = headword.Trim();
                xjam = SearchModule.RemoveBrackets(headword, "[", "]");
                if (!string.IsNullOrEmpty(headword))
                {
                    doJumpLinks = doJumpLinks + "<a class=\"" + tStyle + "\" title=\"" + FormatTitle(tDescription) +
                                  "\" href=\"database.php?"
                                  + tTargetDatabase + ":" + HttpUtility.UrlEncode(xjam) + "\">" + headword + "</a>";
                }
            }
            else
            {
                // Without separators, the untrimmed string is both the link text and, after
                // bracket removal, the lookup key.
                xjam = SearchModule.RemoveBrackets(tString, "[", "]");
                doJumpLinks = "<a class=\"" + tStyle + "\" title=\"" + FormatTitle(tDescription) +
                              "\" href=\"database.php?"
                              + tTargetDatabase + ":" + HttpUtility.UrlEncode(xjam) + "\">" + tString + "</a>";
            }

            return doJumpLinks;
        }

        #endregion

        #region Public methods and functions

        #region GetDictionaryName

        /// <summary>
        /// Shows the database chooser, listing the localized full name of each available database,
        /// and returns the short database name of the item chosen. Cancel, or a choice that cannot
        /// be mapped back, gives "".
        /// </summary>
        public static string GetDictionaryName(int tDictionaryIndex)
        {
            List<string> localizedDbNames = new List<string>();
            opendictionary opendictionaryDlg = new opendictionary();
            opendictionaryDlg.lstBox.Items.Clear();
            // The bound is inclusive, so gAvailableDatabaseCount is used as the last index, not as
            // a count.
            for (int xj = 0; xj <= modSLT.gAvailableDatabaseCount; xj++)
            {
                string fullName = modSLT.GetLocalizedDictionaryName(modSLT.gAvailableDatabaseFullNameLocalizations[xj], modSLT.gAvailableDatabaseFullName[xj] ?? modSLT.gAvailableDatabaseName[xj]);
                // Each display name is prefixed with its two-digit index, "03Lexicon" for example,
                // so that the chosen text can be mapped back to the arrays. The two-character
                // prefix matches the "00" format for indexes 0 to 99.
                localizedDbNames.Add(xj.ToString("00") + fullName);
            }
            foreach (string str in localizedDbNames)
            {
                opendictionaryDlg.lstBox.Items.Add(str.Substring(2));
            }
            // Tag holds the localized name of the current dictionary, or "" when no index is given
            // or its FullName is not among the available databases.
            if (tDictionaryIndex == -1)
            {
                opendictionaryDlg.Tag = "";
            }
            else
            {
                int xCurrentChoice = Array.IndexOf(modSLT.gAvailableDatabaseFullName, modSLT.VDictionary[tDictionaryIndex].FullName);
                opendictionaryDlg.Tag = xCurrentChoice == -1 ? "" : modSLT.GetLocalizedDictionaryName(modSLT.gAvailableDatabaseFullNameLocalizations[xCurrentChoice], modSLT.gAvailableDatabaseFullName[xCurrentChoice] ?? modSLT.gAvailableDatabaseName[xCurrentChoice]);
            }
            // Only the display text comes back from the dialog, so it is matched against the
            // stripped names to recover the index.
            if (opendictionaryDlg.ShowDialog() == DialogResult.OK)
            {
                string selected = (string)opendictionaryDlg.lstBox.SelectedItem;
                foreach (string xn in localizedDbNames)
                {
                    // If two databases share a display name, the first one listed wins.
                    if (xn.Substring(2) == selected)
                    {
                        int xi = int.Parse(xn.Substring(0, 2));
                        return modSLT.gAvailableDatabaseName[xi];
                    }
                }
            }
            return "";
        }

        #endregion

        #region FormatEntry
        /// <summary>
        /// Builds a complete HTML page for the entry at tPosition from dictionary tIndex. tSelect
        /// is an optional list of six-digit sense codes; when it is given and is not "000000", only
        /// the matching senses and the fields under them are shown. Every known field in a selected
        /// language is styled, linked where configured, and passed through DoContents.
        /// </summary>
        public string FormatEntry(int tIndex, int tPosition, string tSelect)
        {
            int xcase = 0;
            string fDoc = string.Empty;
            bool spanStarted = false;
            bool executed = false;
            int[] levelCounter = new int[6];
            string fieldDescription = "";
            DatabaseInfo dInfo;
            int standardFontSize;
            string language;
            string[] languages;
            bool qCancelNextParagraph;
            int level1Counter;
            int level2Counter;
            int level3Counter;
            int fieldFontSize;

            for (int i = 0; i <= 5; i++)
                levelCounter[i] = -1;

            // The list is cleared for each entry, so the ref.php numbers written below index into
            // this entry's references only.
            fReferenceLists = new List<string>();
            dInfo = modSLT.VDictionary[tIndex];
            standardFontSize = (int)dInfo.StandardFont.Size;
            // The form's language selection is a '|'-separated list. When it is empty, the
            // dictionary's own language is used.
            language = GetSelectedLanguages();
            if (string.IsNullOrEmpty(language))
                language = dInfo.Language;
            languages = language.Split('|');
            // The shared dictionary record is flagged as not editable every time an entry is
            // formatted.
            dInfo.Editable = false;
            qCancelNextParagraph = false;
            // The leading space lets " 01" match at the start of the first code, just as it does
            // after the spaces between codes.
            if (!string.IsNullOrEmpty(tSelect) && tSelect != "000000")
                tSelect = " " + tSelect;

            level1Counter = 0;
            level2Counter = 0;
            level3Counter = 0;
            fieldFontSize = 0;
            // Only lines that start with a backslash are handled; any other line of the entry is
            // skipped.
            foreach (string line in dictionary.GetLinesForEntryIndex(tPosition))
            {
                string xLine = line.Trim();
                if (!string.IsNullOrEmpty(xLine) && xLine.IndexOf('\\') == 0)
                {
                    // The marker runs up to the first space, and the rest of the line, trimmed, is
                    // the field text. A line that is only a marker has empty text.
                    int wlx = xLine.IndexOf(' ');
                    string xxi;
                    string xLineRemainder;
                    if (wlx > 0)
                    {
                        xxi = xLine.Substring(0, wlx);
                        xLineRemainder = xLine.Substring(wlx + 1).Trim();
                    }
                    else
                    {
                        xxi = xLine;
                        xLineRemainder = "";
                    }
                    int fieldIndex = -1;
                    // fieldDescription keeps the last value found, while fieldIndex stays -1 for a
                    // marker not defined in the dictionary.
                    for (int i = 0; i < dInfo.FieldCount; i++)
                        if (xxi == modSLT.VDictionary[tIndex].FieldMarker[i])
                        {
                            fieldDescription = dInfo.FieldDescription[i];
                            fieldIndex = i;
                            break;
                        }
                    bool noOutputForMarker = false;
                    var outputMarker = string.Empty;
                    var outputMarkerCloser = string.Empty;
                    // The marker without its backslash is used as the CSS class name, so "\lx"
                    // styles as class "lx".
                    string xcanceling = xxi.Substring(1, xxi.Length - 1);
                    // The key marker starts the document over, so anything output before it is
                    // discarded and the head with the dictionary CSS and the themed standard CSS
                    // is written again.
                    if (xxi == dInfo.KeyMarker)
                    {
                        fDoc = "<html>" + StringUtils.Crlf;
                        fDoc = fDoc + "  <head>" + StringUtils.Crlf;
                        fDoc = fDoc + "    <META http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\">" + StringUtils.Crlf;
                        fDoc = fDoc + "    <title>Entry</title>" + StringUtils.Crlf;
                        fDoc = fDoc + "\t\t<style rel=\"stylesheet\" type=\"text/css\" >" + StringUtils.Crlf;
                        fDoc = fDoc + "<!--" + StringUtils.Crlf;
                        fDoc = fDoc + dInfo.CSS + Theme.Current.ReplaceTokens(StandardCSS, true) + StringUtils.Crlf;
                        fDoc = fDoc + "-->" + StringUtils.Crlf;
                        fDoc = fDoc + "\t\t</style>" + StringUtils.Crlf;
                        fDoc = fDoc + "  </head>" + StringUtils.Crlf;
                        fDoc = fDoc + "  <body>" + StringUtils.Crlf;
                    }
                    // Unknown markers, and fields whose language is not among the selected ones,
                    // are renamed to "\$$$" so that the hidden-marker branch below swallows them.
                    if (fieldIndex == -1)
                        xxi = "\\$$$";
                    else if (!string.IsNullOrEmpty(dInfo.FieldLanguageString[fieldIndex]))
                        if (Array.IndexOf(languages, dInfo.FieldLanguageString[fieldIndex]) == -1)
                            xxi = "\\$$$";
                    if (fieldIndex > -1)
                    {
                        // An explicit size in the field definition wins. Otherwise the size comes
                        // from the font matching the language code: 1037 Hebrew, 1032 Greek, 1114
                        // Syriac, anything else the standard font. The result is scaled by the
                        // zoom; 12 at zoom 1.5 gives 18.
                        if (dInfo.FieldFontSize[fieldIndex] != 0)
                            fieldFontSize = dInfo.FieldFontSize[fieldIndex];
                        else
                            switch (dInfo.FieldLanguageCode[fieldIndex])
                            {
                                case 1037:
                                    fieldFontSize = (int)dInfo.HebrewFont.Size;
                                    break;
                                case 1032:
                                    fieldFontSize = (int)dInfo.GreekFont.Size;
                                    break;
                                case 1114:
                                    fieldFontSize = (int)dInfo.SyriacFont.Size;
                                    break;
                                default:
                                    fieldFontSize = (int)dInfo.StandardFont.Size;
                                    break;
                            }
                        fieldFontSize = (int)(fieldFontSize * _fZoom);
                    }

                    // The key field opens the outer table, and its cell stays open until a level
                    // marker or the end of the entry closes it.
                    if (xxi == dInfo.KeyMarker)
                    {
                        outputMarker = outputMarker + "<table width=\"100%\" border=\"0\">" + StringUtils.Crlf;
                        // A partial view gets a link back to the full entry at the standard font
                        // size.
                        if (!string.IsNullOrEmpty(tSelect) && tSelect != "000000")
                        {
                            outputMarker = outputMarker + "  <tr>" + StringUtils.Crlf;
                            outputMarker = outputMarker + "    <td align=\"right\" margin-right:10>" + StringUtils.Crlf;
                            outputMarker = outputMarker + "      <a class=\"more\" href=\"full.php\" style=\"font-size:" + standardFontSize + "pt\" title=\"" + NetLoc.Localizer.Str("SLTDictionaryForm_10", "click here to see the full entry") + "\">see full entry</a>" + StringUtils.Crlf;
                            outputMarker = outputMarker + "    </td>" + StringUtils.Crlf;
                            outputMarker = outputMarker + "  </tr>" + StringUtils.Crlf;
                        }
                        outputMarker = outputMarker + "  <tr>" + StringUtils.Crlf;
                        outputMarker = outputMarker + "    <td colspan=\"4\">" + StringUtils.Crlf;
                        spanStarted = true;
                        outputMarker = outputMarker + "<span class=\"" + xcanceling + "\" title=\"" + dInfo.FieldDescription[fieldIndex] + "\">";
                        outputMarkerCloser = outputMarkerCloser + "</span>";
                    }
                    else if (xxi == "\\ver" || xxi == "\\dat"
                                            || xxi == "\\zfr"
                                            || xxi == "\\zsp"
                                            || xxi == "\\zpt"
                                            || xxi == "\\zxx"
                                            || xxi == "\\$$$")
                    {
                        // These markers, and every hidden field, produce no output at all.
                        outputMarker = "";
                        xLineRemainder = "";
                        outputMarkerCloser = "";
                        noOutputForMarker = true;
                    }
                    else if (xxi == dInfo.LevelMarker[0]
                             || xxi == dInfo.LevelMarker[1]
                             || xxi == dInfo.LevelMarker[2])
                    {
                        string xxo;
                        // Each sense level resets the counters below it. The counters form codes
                        // such as " 01", " 0102" and " 010203", which are matched against tSelect
                        // to decide whether the sense is shown.
                        if (xxi == dInfo.LevelMarker[0])
                        {
                            xcase = 0;
                            level1Counter++;
                            level2Counter = 0;
                            level3Counter = 0;
                            // A level-one sense is shown when any selected code starts with its
                            // number, so " 01" matches both " 010000" and " 010203".
                            xxo = " " + $"{level1Counter:D2}";
                            if (!string.IsNullOrEmpty(tSelect) && tSelect != "000000")
                                executed = (tSelect.Contains(xxo) == false);
                        }
                        else if (xxi == dInfo.LevelMarker[1])
                        {
                            xcase = 1;
                            ++level2Counter;
                            level3Counter = 0;
                            if (level1Counter == 0)
                                level1Counter = 1;
                            // A missing parent level counts as 1. Also accepted is the parent code
                            // followed by 00, which stands for a whole first-level sense being
                            // selected.
                            xxo = " " + $"{level1Counter:D2}" + $"{level2Counter:D2}";
                            string xxp = " " + $"{level1Counter:D2}" + "00";
                            if (!string.IsNullOrEmpty(tSelect) && tSelect != "000000")
                                executed = (tSelect.Contains(xxo) == false
                                            && tSelect.Contains(xxp) == false);
                        }
                        else if (xxi == dInfo.LevelMarker[2])
                        {
                            xcase = 2;
                            ++level3Counter;
                            if (level1Counter == 0)
                                level1Counter = 1;
                            if (level2Counter == 0)
                                level2Counter = 1;
                            // With tSelect " 010200", sense 01 01 is hidden, sense 01 02 is shown,
                            // and its third-level sense 01 02 01 is shown through xxp " 010200".
                            // executed then holds for all following fields until the next level
                            // marker.
                            xxo = " " + $"{level1Counter:D2}" + $"{level2Counter:D2}" + $"{level3Counter:D2}";
                            string xxp = " " + $"{level1Counter:D2}" + $"{level2Counter:D2}" + "00";
                            string xxq = " " + $"{level1Counter:D2}" + "00";
                            if (!string.IsNullOrEmpty(tSelect) && tSelect != "000000")
                                executed = (tSelect.Contains(xxo) == false
                                            && tSelect.Contains(xxp) == false
                                            && tSelect.Contains(xxq) == false);
                        }
                        // Any table still open is closed first, so each sense gets its own table.
                        if (spanStarted)
                        {
                            outputMarker = "    </td>" + StringUtils.Crlf + "  </tr>" + StringUtils.Crlf + "</table>" + StringUtils.Crlf;
                        }

                        outputMarker = outputMarker + "<table width=\"100%\" border=\"0\">" + StringUtils.Crlf;
                        outputMarker = outputMarker + "  <tr>" + StringUtils.Crlf;
                        // executed set means the sense is not selected, so its marker and text are
                        // dropped.
                        if (!executed)
                        {
                            string xLevelHeadWord;
                            // A level encoding of "-" means no number column: the indent cell
                            // stays empty, and domain fields on the level line are expanded by
                            // DoDomain.
                            if (dInfo.LevelEncoding[xcase] == "-")
                            {
                                xLevelHeadWord = "&nbsp;&nbsp;&nbsp;&nbsp;";
                                for (int i = 0; i <= 1; i++)
                                    if ((dInfo.DomainMarker[i] + " ").Contains(xxi + " "))
                                    {
                                        if (xLineRemainder == "$" || string.IsNullOrEmpty(xLineRemainder))
                                            break;
                                        xLineRemainder = DoDomain(xLineRemainder, xxi, i, fieldDescription, fieldFontSize);
                                        break;
                                    }
                            }
                            else
                            {
                                // Otherwise the line text, with the field's pretext and postext,
                                // becomes the headword in a right-aligned cell, and the main text
                                // is cleared.
                                xLevelHeadWord = xLineRemainder;
                                if (!string.IsNullOrEmpty(dInfo.FieldPretext[fieldIndex]))
                                    xLevelHeadWord = dInfo.FieldPretext[fieldIndex] + xLevelHeadWord;
                                if (!string.IsNullOrEmpty(dInfo.FieldPostext[fieldIndex]))
                                    xLevelHeadWord += dInfo.FieldPostext[fieldIndex];
                                xLineRemainder = "";
                            }
                            // Deeper levels get colspans of 3, 2 and 1 and their own indent width
                            // from LevelIndent.
                            switch (xcase)
                            {
                                case 0:
                                    if (dInfo.LevelEncoding[0] == "-")
                                    {
                                        outputMarker = outputMarker + "    <td width=\"" + dInfo.LevelIndent[0] + "\"></td>" + StringUtils.Crlf;
                                        outputMarker = outputMarker + "    <td colspan=\"3\"><span class=\"" + xcanceling + "\">";
                                        outputMarkerCloser = outputMarkerCloser + "</span>";
                                    }
                                    else
                                    {
                                        outputMarker = outputMarker + "    <td align=\"right\" valign=\"top\" width=\"" + dInfo.LevelIndent[0] + "\"><span class=\"" + xcanceling + "\" style=\"font-size:" + fieldFontSize + "pt\">" + xLevelHeadWord + "&nbsp;</span></td>" + StringUtils.Crlf;
                                        outputMarker += "    <td colspan=\"3\">";
                                        outputMarkerCloser = "";
                                    }
                                    break;

                                case 1:
                                    if (dInfo.LevelEncoding[xcase] == "-")
                                    {
                                        outputMarker = outputMarker + "    <td width=\"" + dInfo.LevelIndent[1] + "\"></td>" + StringUtils.Crlf;
                                        outputMarker = outputMarker + "    <td colspan=\"2\"><span class=\"" + xcanceling + "\">";
                                        outputMarkerCloser = outputMarkerCloser + "</span>";
                                    }
                                    else
                                    {
                                        outputMarker = outputMarker + "    <td align=\"right\" valign=\"top\" width=\"" + dInfo.LevelIndent[1] + "\"><span class=\"" + xcanceling + "\" style=\"font-size:" + fieldFontSize + "pt\">" + xLevelHeadWord + "&nbsp;</span></td>" + StringUtils.Crlf;
                                        outputMarker += "    <td colspan=\"2\">";
                                        outputMarkerCloser = "";
                                    }
                                    break;

                                case 2:
                                    if (dInfo.LevelEncoding[xcase] == "-")
                                    {
                                        outputMarker = outputMarker + "    <td width=\"" + dInfo.LevelIndent[2] + "\"></td>" + StringUtils.Crlf;
                                        outputMarker = outputMarker + "    <td colspan=\"1\"><span class=\"" + xcanceling + "\">";
                                        outputMarkerCloser = outputMarkerCloser + "</span>";
                                    }
                                    else
                                    {
                                        outputMarker = outputMarker + "    <td align=\"right\" valign=\"top\" width=\"" + dInfo.LevelIndent[2] + "\"><span class=\"" + xcanceling + "\" style=\"font-size:" + fieldFontSize + "pt\">" + xLevelHeadWord + "&nbsp;</span></td>" + StringUtils.Crlf;
                                        outputMarker += "    <td colspan=\"1\">";
                                        outputMarkerCloser = "";
                                    }
                                    break;
                            }
                            spanStarted = true;
                        }
                        else
                        {
                            // The sense is hidden: nothing from this line is output.
                            outputMarker = "";
                            xLineRemainder = "";
                            outputMarkerCloser = "";
                        }
                    }
                    else if (xxi == "\\not")
                    {
                        // A note closes the open table and gets a single-cell table of its own,
                        // which its closer ends.
                        if (spanStarted)
                        {
                            outputMarker = "</table><table><tr><td>" + StringUtils.Crlf;
                        }
                        xLineRemainder = "<span class=\"" + xcanceling + "\">" + xLineRemainder + "</span>";
                        outputMarkerCloser = "</td></tr></table>" + StringUtils.Crlf;
                    }
                    else
                    {
                        // A field with text starts on a new line when it forces a paragraph, or
                        // when it is a paragraph field and the previous output field did not
                        // cancel the next paragraph.
                        if (string.IsNullOrEmpty(xLineRemainder))
                            outputMarker = "";
                        else if (dInfo.FieldForceParagraph[fieldIndex] || dInfo.FieldParagraph[fieldIndex] && !qCancelNextParagraph)
                            outputMarker = "<br>";

                        // The intro text is written in the standard style, with a left-to-right
                        // mark, before the field's value.
                        if (!string.IsNullOrEmpty(dInfo.FieldIntrotext[fieldIndex]) && !string.IsNullOrEmpty(xLineRemainder))
                            outputMarker = outputMarker + "<span class=\"standard\" style=\"font-size:" + standardFontSize + "pt\">\u200E" + dInfo.FieldIntrotext[fieldIndex] + "&nbsp;</span>";

                        int i;
                        // DomainMarker entries are space-separated marker lists. Appending a space
                        // to both sides means "\d" matches "\d " but not "\dx ".
                        for (i = 0; i <= 1; i++)
                            if (((dInfo.DomainMarker[i] + " ").IndexOf(xxi + " ", StringComparison.Ordinal) >= 0))
                            {
                                xLineRemainder = DoDomain(xLineRemainder, xxi, i, fieldDescription, fieldFontSize);
                                break;
                            }
                        // i reaches 2 only when neither domain list contained the marker, so the
                        // field is styled as an ordinary span.
                        if (i > 1)
                        {
                            outputMarker = outputMarker + "<span class=\"" + xcanceling + "\" title=\"" + dInfo.FieldDescription[fieldIndex] + "\">";
                            outputMarkerCloser = "</span>";
                            if (((dInfo.PartOfSpeechFields + " ").Contains(xxi + " ")))
                                xLineRemainder = ConvertPartsofSpeech(xLineRemainder);

                            if (((dInfo.ReferenceFields + " ").Contains(xxi + " ")))
                            {
                                // The raw reference text is kept so that ref.php can list it in
                                // full. The link number is the count after adding, which makes it
                                // 1-based.
                                fReferenceLists.Add(xLineRemainder);
                                if (!dInfo.ReferencesEncoded)
                                     xLineRemainder = EncodeReferences2HTML(dInfo.ScriptureText, xLineRemainder, fieldFontSize);
                                else
                                {
                                    string[] refs = xLineRemainder.Split(" ".ToCharArray());
                                    string clickToGetFullListOfRefs = Localizer.Str("SLTDictionaryForm_11", "Click to get a full list of references");
                                    if (dInfo.ReferencesNumeric == false)
                                    {
                                        xLineRemainder = ConvertCodeToReferencesHTML(dInfo.ScriptureText, xLineRemainder, false, 15, fieldFontSize);
                                        if (refs.Length > 0)
                                            xLineRemainder = xLineRemainder + " [<a title=\"" + FormatTitle(clickToGetFullListOfRefs) + "\" href=\"ref.php?" + fReferenceLists.Count + "\">" + refs.Length + "</a>]";
                                    }
                                    else
                                    {
                                        // When the numeric reference text contains the |b+|b*
                                        // code, that code and the one character before it are cut
                                        // off, the rest is converted with 0 in place of 15, and a
                                        // bold plus is appended instead of the count link.
                                        if(xLineRemainder.Contains("|b+|b*") == true)
                                        {
                                            int x = xLineRemainder.IndexOf("|b+|b*", StringComparison.Ordinal);
                                            xLineRemainder = xLineRemainder.Substring(0, x - 1);
                                            xLineRemainder = ConvertCodeToReferencesHTML(dInfo.ScriptureText, xLineRemainder, true, 0, fieldFontSize) + " <b>+</b>";
                                        }
                                        else
                                        {
                                            xLineRemainder = ConvertCodeToReferencesHTML(dInfo.ScriptureText, xLineRemainder, true, 15, fieldFontSize);
                                            if (refs.Length > 0)
                                                xLineRemainder = xLineRemainder + " [<a title=\"" + FormatTitle(clickToGetFullListOfRefs) + "\" href=\"ref.php?" + fReferenceLists.Count + "\">" + refs.Length + "</a>]";
                                        }
                                    }
                                }
                            }
                        }

                        // Fields set up to jump to another database have their value split into
                        // links by DoJumpLinks.
                        if (!string.IsNullOrEmpty(dInfo.FieldJumpTo[fieldIndex]) && !string.IsNullOrEmpty(xLineRemainder))
                        {
                            xLineRemainder = DoJumpLinks(xcanceling, dInfo.FieldJumpTo[fieldIndex], 
                                         dInfo.FieldDescription[fieldIndex], dInfo.FieldSeparators[fieldIndex],
                                         xLineRemainder);
                        }

                        // Pretext and posttext wrap the value after linking, and a trailing space
                        // separates it from the next field.
                        if (!string.IsNullOrEmpty(dInfo.FieldPretext[fieldIndex]))
                            xLineRemainder = dInfo.FieldPretext[fieldIndex] + xLineRemainder;
                        if (!string.IsNullOrEmpty(dInfo.FieldPostext[fieldIndex]))
                            xLineRemainder +=  dInfo.FieldPostext[fieldIndex];
                        xLineRemainder += " ";
                    }


                    // Each remaining field text goes through DoContents with the field's language
                    // code, size and embedded-unicode flag, so bar codes are expanded after the
                    // HTML added above.
                    if (!string.IsNullOrEmpty(xLineRemainder)
                        && fieldIndex > -1)
                        xLineRemainder = "<span class=\"" + xcanceling + "\" style=\"font-size:" + fieldFontSize + "pt\">" + DoContents(xLineRemainder, dInfo.FieldLanguageCode[fieldIndex], fieldFontSize, dInfo.FieldEmbeddedUnicode[fieldIndex]) + "</span>";

                    // Output and the paragraph-cancel flag change only for markers that are
                    // neither hidden nor in an unselected sense.
                    if (!noOutputForMarker && !executed)
                    {
                        fDoc += outputMarker;
                        fDoc += xLineRemainder;
                        fDoc += outputMarkerCloser;

                        if (fieldIndex > -1)
                            qCancelNextParagraph = dInfo.FieldCancelNextParagraph[fieldIndex];
                    }
                }
            }
            // Pictures are handled only when the page has an img tag and the dictionary has a
            // temporary output path.
            if (fDoc.Contains("<img") && dInfo.TempPath != null)
                fDoc = DoIllustrations(dInfo.Name, fDoc, dInfo.ScrText, dInfo.TempPath);
            // Closes the last sense or key table if one was opened.
            if (spanStarted)
                fDoc = fDoc + StringUtils.Crlf + "</td></tr></table>" + StringUtils.Crlf;
            // The page ends with the closing html tag.
            fDoc = fDoc + StringUtils.Crlf + "</html>" + StringUtils.Crlf;
            return fDoc;
        }
        #endregion
        #endregion
    }
}
