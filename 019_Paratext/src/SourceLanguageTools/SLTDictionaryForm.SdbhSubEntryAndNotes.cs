/*
 * Renders the part of one dictionary entry that matches a semantic domain code as HTML, and shows
 * any notes it cites in a second pane. SDBHDisplaySubEntry reads the entry line by line and splits
 * each line into a marker and its content. It picks a zoomed font size for the field, and keeps
 * running sense, sub-sense and sub-sub-sense counters whose two-digit codes are compared with the
 * requested code to set a flag. That flag decides whether later lines are shown. Note markup is
 * reduced to callers by SDBHGetNotes, and matching \not lines are handed to SDBHDisplayNotes.
 * DoLemmaLinks and DoDomain build the clickable links, and fReferenceLists is rebuilt per entry so
 * numbered ref.php links can find their lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using NetLoc;
using Paratext.Base.ParatextWindows;
using Paratext.Data;
using Paratext.Data.Languages;
using quavitra;
using PtxUtils;
using PtxUtils.Progress;
using PtxUtils.UI;
using SIL.IO;

namespace Paratext.SourceLanguageTools
{
    public partial class SLTDictionaryForm : ParatextWindowWithMenus, IZoomable
    {
        ///<summary>
        /// Display the part of a dictionary entry that belongs to a given semantic domain coding.
        /// entryIndex is the database entry number for this definition
        /// tCode is the OT semantic domain coding for the user's target text from VersesWithDomainInKeys
        /// </summary>
        private void SDBHDisplaySubEntry(int entryIndex, string tCode)
        {
            // tSens, tSubs and tSubSubs are the running sense, sub-sense and sub-sub-sense
            // counters. Each is formatted as two digits, and the three together form a
            // six-character code that is compared with tCode.
            int tSens = 0;
            int tSubs = 0;
            int tSubSubs = 0;
            // tFR says whether lines now belong to the requested coding. \frm, \pos, \num and \con
            // set it, and most other markers render only while it is true.
            bool tFR = false;
            // tStyleFR is 0 when tCode has at most four characters and 1 when it is longer; both
            // are set at each \num. \con sets it to 2 in show-all contextual mode. It picks which
            // toggle links appear and whether form rows start hidden.
            int tStyleFR = 0;
            // tOtherForm becomes true once a GRM1 row is open and tGramForm once a CON1 row is
            // open. Both are cleared at each \num.
            bool tGramForm = false;
            bool tOtherForm = false;
            // These flags let only one <br> come before each group of lexeme, gloss and
            // related-word lines. A matching \num resets them.
            bool tLexemeDone = false;
            bool tGlossDone = false;
            bool tRelatedDone = false;
            // tNewNoteCallers collects caller letters across the whole entry. tNewCaller is passed
            // by ref to SDBHGetNotes, which appends to it, and its whole current value is then
            // appended to tNewNoteCallers. Only whether tNewNoteCallers is empty, and which
            // letters it contains, matter later.
            string tNewNoteCallers = "";
            string tNewCaller = "";
            // Holds the raw \not lines whose caller letter was seen. It stays null when none
            // matched, and SDBHDisplayNotes then returns without loading anything.
            string[] tCaller = null;

            // tXMLgram and tXMLother mark whether the current \con content is "-" or something
            // else, and are cleared after every \con. tXMLform records that the forms table was
            // opened, so its closing tags are written after the loop.
            bool tXMLgram = false;
            bool tXMLother = false;
            bool tXMLform = false;
            // Filled by the lookahead at each \num. They count the "\con -" lines (grammatical)
            // and the other \con lines (contextual) before the next \heb, \num or "\con $".
            int tGrammaticalFormCount = 0;
            int tContextualFormCount = 0;

            // Passed to ConvertCodeToReferencesHTML for \ref and \crf lines.
            var tScripture = modSLT.VDictionary[_fDictionaryIndex].ScriptureText;

            // Reset for every displayed entry. Each \ref or \crf content is appended, and the
            // list's count right after the append becomes the ref.php link argument. The list must
            // therefore be rebuilt in the same order the links are written.
            fReferenceLists = new List<string>();

            // The page head embeds the dictionary's CSS inside an HTML comment within the style
            // element, so field class names such as "gle" or "con" pick up the dictionary's
            // styling.
            string tNewResult = "<html>" + StringUtils.Crlf;
            tNewResult = tNewResult + "  <head>" + StringUtils.Crlf;
            tNewResult = tNewResult + "    <META http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\">" +
                         StringUtils.Crlf;
            tNewResult = tNewResult + "    <title>Entry</title>" + StringUtils.Crlf;
            tNewResult = tNewResult + "\t\t<style rel=\"stylesheet\" type=\"text/css\" >" + StringUtils.Crlf;
            tNewResult = tNewResult + "<!--" + StringUtils.Crlf;
            tNewResult = tNewResult + modSLT.VDictionary[_fDictionaryIndex].CSS + StringUtils.Crlf;
            tNewResult = tNewResult + "-->" + StringUtils.Crlf;
            tNewResult = tNewResult + "\t\t</style>" + StringUtils.Crlf;
            tNewResult += "  </head>";
            tNewResult = tNewResult + "  <body>" + StringUtils.Crlf;
            tNewResult = tNewResult + "    <div align=\"center\">" + StringUtils.Crlf;
            // tTextSize keeps its last value from line to line. A line whose marker matches no
            // database field is rendered with the size from an earlier line, and with 0 if no
            // earlier line matched.
            int tTextSize = 0;

            DatabaseInfo tDatabase = modSLT.VDictionary[_fDictionaryIndex];
            // Size for separators and toggle links, taken from the standard font rather than the
            // field. Example: 12pt at zoom 1.5 gives 18.
            int tSizeForDot = (int) (tDatabase.StandardFont.Size * _fZoom);

            // After the increment, lineNum is the number of lines read so far. \num passes it to
            // GetEntryLinesStartingFrom as the start of its lookahead.
            var lineNum = 0;
            foreach (string tLine in dictionary.GetLinesForEntryIndex(entryIndex))
            {
                lineNum++;
                // The marker runs up to the first space and the content is everything after it.
                // Example: "\gle house, home" gives tField "\gle" and tContent "house, home".
                string tNewLine = tLine.Trim();
                int i = tNewLine.IndexOf(' ');
                string tField;
                string tContent;

                if (i == -1)
                {
                    // no content - not good
                    tField = tNewLine;
                    tContent = "";
                }
                else
                {
                    tField = tNewLine.Substring(0, i);
                    tContent = tNewLine.Substring(i + 1);

                    // Content for which StringUtils.IsEnclosedInBrackets returns true is cleared,
                    // and the next step then drops the field as well.
                    if (StringUtils.IsEnclosedInBrackets(tContent))
                    {
                        tContent = "";
                    }
                }

                // If there's a field with no content, get rid of the field as well
                if (string.IsNullOrEmpty(tContent))
                {
                    // An empty tField matches none of the switch cases, so the line adds nothing
                    // to the output.
                    tField = "";
                }

                // Every database field is scanned with no early exit, so the last field whose
                // marker matches sets the size. A nonzero FieldFontSize wins; otherwise the font
                // for the field's language code is used. The result is then scaled by zoom.
                for (int j = 0; j < tDatabase.FieldCount; j++)
                {
                    // Get style info
                    if (tDatabase.FieldMarker[j] == tField)
                    {
                        // Get the font sizes for this field
                        if (tDatabase.FieldFontSize[j] != 0)
                        {
                            tTextSize = tDatabase.FieldFontSize[j];
                        }
                        else
                        {
                            switch (tDatabase.FieldLanguageCode[j])
                            {
                                case 1037: // Hebrew
                                    tTextSize = (int) tDatabase.HebrewFont.Size;
                                    break;
                                case 1032: // Greek
                                    tTextSize = (int) tDatabase.GreekFont.Size;
                                    break;
                                case 1114: // Syriac
                                    tTextSize = (int) tDatabase.SyriacFont.Size;
                                    break;
                                default: // everything else including English, French, and Spanish font
                                    tTextSize = (int) tDatabase.StandardFont.Size;
                                    break;
                            } // end switch
                        }
                        // The cast to int truncates. Example: 14 at zoom 1.25 gives 17.5, which
                        // becomes 17.
                        tTextSize = (int) (tTextSize * _fZoom);
                    }
                }

                // Each marker's case either appends HTML or updates the counters and flags. Marker
                // order in the entry therefore decides both what matches tCode and where line
                // breaks fall.
                switch (tField)
                {
                    case null:
                        break;

                    // heb header Main entry
                    case "\\heb":
                        // The main entry header is shown whether or not tFR is set. The span class
                        // is the marker without its backslash, here "heb".
                        string tMainEntryTitle = NetLoc.Localizer.Str("SLTDictionaryForm_16", "Main entry");
                        tNewResult = tNewResult + "<span class=\"" + tField.Substring(1) + "\" title=\"" +
                                     tMainEntryTitle + "\" " + "style=\"font-size:" + tTextSize +
                                     "pt\">" + tContent + "</span>" +
                                     StringUtils.Crlf;
                        break;

                    // frm header entry
                    case "\\frm": // frm header
                        // Each \frm starts a new sense, so the sense counter advances and the
                        // sub-sense counter restarts. The code is built as three two-digit groups
                        // (sense, sub-sense, sub-sub-sense), and only the first two digits are
                        // compared with tCode. Example: with sense 3, tSenseCode is "030000", and it
                        // matches tCode "0302" because both start with "03".
                        tSens++;
                        tSubs = 0;
                        string tSenseCode = string.Format("{0:D2}", tSens) + string.Format("{0:D2}", tSubs) +
                                        string.Format("{0:D2}", tSubSubs);
                        // truncate to code for this entry
                        tFR = (tSenseCode.Substring(0, 2) == tCode.Substring(0, 2));
                        break;

                    // pos header
                    case "\\incpos":
                    case "\\pos": // pos header
                        // A \pos that comes before any \frm counts as sense 1, so entries with no
                        // \frm still match codes starting "01".
                        if (tSens == 0)
                        {
                            tSens = 1;
                        }

                        // tSubSubs is not reset here; only \num resets it.
                        tSubs = 0;
                        string tSenseDigits = string.Format("{0:D2}", tSens);
                        // Truncate to code for this entry
                        tFR = (tSenseDigits.Substring(0, 2) == tCode.Substring(0, 2));
                        string tPartOfSpeechTitle = NetLoc.Localizer.Str("SLTDictionaryForm_17", "Part of speech");
                        if (tFR)
                        {
                            // The part of speech is shown only for the matching sense, after a "|"
                            // separator, and the content goes through GetTagAnalysis.
                            tNewResult += "      <span class=\"" + tField.Substring(1) + "\" title=\"" + tPartOfSpeechTitle +
                                          "\" " + "style=\"font-size:" + tTextSize + "pt\">" +
                                          "|&nbsp;" + GetTagAnalysis(tContent) + "</span>" + StringUtils.Crlf;
                        }

                        break;

                    // num header
                    case "\\num": // num header
                        // Each \num opens the next sub-sense under the current sense. Example: at
                        // sense 3, the second \num builds "030200", and its first four characters
                        // "0302" must equal the first four of tCode. tCode must have at least four
                        // characters.
                        tSubs++;
                        tSubSubs = 0;
                        string tSubSenseCode = string.Format("{0:D2}", tSens) + string.Format("{0:D2}", tSubs) +
                                        string.Format("{0:D2}", tSubSubs);
                        // Truncate to code for this entry
                        if (tSubSenseCode.Substring(0, 4) != tCode.Substring(0, 4))
                        {
                            tFR = false;
                        }
                        else
                        {
                            tFR = true;
                            // A matching sub-sense starts on a new line. The group flags are
                            // cleared so its lexeme, gloss and related-word groups each get their
                            // own break.
                            tNewResult += "<br>";
                            tGlossDone = false;
                            tRelatedDone = false;
                            tLexemeDone = false;
                        }

                        // Codes longer than four characters ask for one contextual domain, so
                        // style 1 is used. A four-character code shows the whole sub-sense with
                        // style 0.
                        tStyleFR = (tCode.Length > 4) ? 1 : 0;

                        // Form tracking restarts for each sub-sense, so the first matching \con in
                        // it opens the toggle paragraph and table again.
                        tGramForm = false;
                        tOtherForm = false;
                        tXMLgram = false;
                        tXMLother = false;
                        tGrammaticalFormCount = 0;
                        tContextualFormCount = 0;

                        // See if there's any grammatical or other forms following.
                        // We need to know before we display so we can control the span
                        foreach (string tLine2 in dictionary.GetEntryLinesStartingFrom(entryIndex, lineNum))
                        {
                            // break if consecutive sub-sense or end of sense
                            if (tLine2.StartsWith("\\heb ", StringComparison.Ordinal) ||
                                tLine2.StartsWith("\\num ", StringComparison.Ordinal))
                            {
                                break;
                            }

                            if (tLine2.StartsWith("\\con $", StringComparison.Ordinal))
                            {
                                break;
                            }

                            if (tLine2.StartsWith("\\con -", StringComparison.Ordinal))
                            {
                                tGrammaticalFormCount += 1;
                                // continue keeps a "\con -" line from also matching the general
                                // "\con " prefix below and being counted twice.
                                continue;
                            }

                            if (tLine2.StartsWith("\\con ", StringComparison.Ordinal))
                            {
                                tContextualFormCount += 1;
                            }
                        }

                        break;

                    // inc header
                    case "\\inc": // inc header
                        // Included entries need both a matching sense and non-empty content.
                        if (!tFR || string.IsNullOrEmpty(tContent))
                        {
                            break;
                        }

                        // Note markup in the content is replaced by "{caller}" and the caller
                        // letters are recorded. Every rendered field does this so that its \not
                        // lines can be matched later.
                        tContent = SDBHGetNotes(tContent, ref tNewCaller);
                        tNewNoteCallers += tNewCaller;
                        string tIncludedEntryTitle = NetLoc.Localizer.Str("SLTDictionaryForm_18", "Included entry");
                        // &#8206; and &#8207; are the left-to-right and right-to-left marks. They
                        // keep the "|" separator in place between Hebrew and English text.
                        tNewResult = tNewResult + "&#8206;|&nbsp;&#8207;" + "<span class=\"" + tField.Substring(1) +
                                     "\" title=\"" + tIncludedEntryTitle + "\" " +
                                     "style=\"font-size:" + tTextSize + "pt\">" + tContent + "</span>" +
                                     StringUtils.Crlf;
                        break;

                    // sub header
                    case "\\sub": // sub header
                        if (!tFR)
                        {
                            break;
                        }

                        tContent = SDBHGetNotes(tContent, ref tNewCaller);
                        tNewNoteCallers += tNewCaller;
                        string tRelatedEntryTitle = NetLoc.Localizer.Str("SLTDictionaryForm_19", "Related entry");
                        // DoLemmaLinks makes each comma-separated lemma a database.php lookup
                        // link.
                        tNewResult = tNewResult + "&#8206;|&nbsp;&#8207;" + "<span class=\"" + tField.Substring(1) +
                                     "\" title=\"" + tRelatedEntryTitle + "\" " +
                                     "style=\"font-size:" + tTextSize + "pt\">" +
                                     DoLemmaLinks(tContent, tField.Substring(1)) + "</span>" + StringUtils.Crlf;
                        break;

                    // sbn header
                    case "\\sbn": // sbn header
                        if (!tFR)
                        {
                            break;
                        }

                        tContent = SDBHGetNotes(tContent, ref tNewCaller);
                        tNewNoteCallers += tNewCaller;
                        string tRelatedProperNameTitle = NetLoc.Localizer.Str("SLTDictionaryForm_20", "Related proper name");
                        tNewResult = tNewResult + "&#8206;|&nbsp;&#8207;" + "<span class=\"" + tField.Substring(1) +
                                     "\" title=\"" + tRelatedProperNameTitle + "\" " +
                                     "style=\"font-size:" + tTextSize + "pt\">" +
                                     DoLemmaLinks(tContent, tField.Substring(1)) + "</span>" + StringUtils.Crlf;
                        break;

                    // mne
                    case "\\mne":
                        if (!tFR)
                        {
                            break;
                        }

                        tContent = SDBHGetNotes(tContent, ref tNewCaller);
                        tNewNoteCallers += tNewCaller;
                        string tNameMeaningTitle = NetLoc.Localizer.Str("SLTDictionaryForm_21", "Meaning of name in English.");
                        tNewResult = tNewResult + "&#8206;|&nbsp;" + "<span class=\"" + tField.Substring(1) +
                                     "\" title=\"" + tNameMeaningTitle + "\" " +
                                     "style=\"font-size:" + tTextSize + "pt\">" + char.ConvertFromUtf32(8220) +
                                     tContent + char.ConvertFromUtf32(8221) + "</span>" + StringUtils.Crlf;
                        break;

                    // lex Lexeme form
                    case "\\lex": // lex Lexeme form
                        if (!tFR)
                        {
                            break;
                        }

                        tContent = SDBHGetNotes(tContent, ref tNewCaller);
                        tNewNoteCallers += tNewCaller;
                        // Only the first lexeme or level-of-derivation line in a sub-sense gets a
                        // leading <br>; tLexemeDone is shared with \lde.
                        if (!tLexemeDone)
                        {
                            tNewResult += "<br>";
                            tLexemeDone = true;
                        }

                        string tLexicalDomainTitle = NetLoc.Localizer.Str(
                            "SLTDictionaryForm_22",
                            "Lexical semantic domain or cognitive category - click to get a list of all words belonging to this domain.");
                        // Domain level 0 marks lexical domains in the domain.php links, while \ccn
                        // and \con use level 1.
                        tNewResult = tNewResult + DoDomain(tContent, tField, 0, tLexicalDomainTitle, tTextSize) + StringUtils.Crlf;
                        break;

                    // lde
                    case "\\lde":
                        if (!tFR)
                        {
                            break;
                        }

                        tContent = SDBHGetNotes(tContent, ref tNewCaller);
                        tNewNoteCallers += tNewCaller;
                        if (!tLexemeDone)
                        {
                            tNewResult += "<br>";
                            tLexemeDone = true;
                        }

                        string tDerivationLevelTitle = NetLoc.Localizer.Str("SLTDictionaryForm_23", "Level of derivation.");
                        tNewResult = tNewResult + "<span class=\"" + tField.Substring(1) + "\" title=\"" + tDerivationLevelTitle +
                                     "\" " + "style=\"font-size:" + tTextSize + "pt\">" +
                                     "(" + tContent + ")" + "</span>" + StringUtils.Crlf;
                        break;

                    // der
                    case "\\der":
                        if (!tFR)
                        {
                            break;
                        }

                        tContent = SDBHGetNotes(tContent, ref tNewCaller);
                        tNewNoteCallers += tNewCaller;
                        // tRelatedDone is shared by \der, \txt, \syn and \ant, so the first of
                        // them in a sub-sense starts the related-words line.
                        if (!tRelatedDone)
                        {
                            tNewResult += "<br>";
                            tRelatedDone = true;
                        }

                        string tDerivationTitle = NetLoc.Localizer.Str("SLTDictionaryForm_24", "Derivation");
                        tNewResult = tNewResult + "<span class=\"" + tField.Substring(1) + "\" title=\"" + tDerivationTitle +
                                     "\" " + "style=\"font-size:" + tTextSize + "pt\">" +
                                     GetTagAnalysis(tContent) + "</span>" + StringUtils.Crlf;
                        break;

                    // txt
                    case "\\txt":
                        if (!tFR)
                        {
                            break;
                        }

                        tContent = SDBHGetNotes(tContent, ref tNewCaller);
                        tNewNoteCallers += tNewCaller;
                        if (!tRelatedDone)
                        {
                            tNewResult += "<br>";
                            tRelatedDone = true;
                        }

                        string tCollocationTitle = NetLoc.Localizer.Str("SLTDictionaryForm_25", "Collocation");
                        tNewResult = tNewResult + "<span class=\"" + tField.Substring(1) + "\" title=\"" + tCollocationTitle +
                                     "\" " + "style=\"font-size:" + tTextSize + "pt\">" +
                                     tContent + "</span>" + StringUtils.Crlf;
                        break;

                    // syn
                    case "\\syn":
                        if (!tFR)
                        {
                            break;
                        }

                        tContent = SDBHGetNotes(tContent, ref tNewCaller);
                        tNewNoteCallers += tNewCaller;
                        if (!tRelatedDone)
                        {
                            tNewResult += "<br>";
                            tRelatedDone = true;
                        }

                        string tSimilarMeaningTitle = NetLoc.Localizer.Str("SLTDictionaryForm_26", "Word(s) with similar meaning");
                        // The "//" separator is drawn at the dot size, not the field size, so it
                        // stays the same size whatever the field's font.
                        tNewResult = tNewResult + "<span class=\"" + tField.Substring(1) + "\" " +
                                     "style=\"font-size:" + tSizeForDot + "pt\">&#8206;//&nbsp;&#8207;</span>" +
                                     StringUtils.Crlf;
                        tNewResult = tNewResult + "<span class=\"" + tField.Substring(1) + "\" title=\"" + tSimilarMeaningTitle +
                                     "\" " + "style=\"font-size:" + tTextSize + "pt\">" +
                                     DoLemmaLinks(tContent, tField.Substring(1)) + "</span>" + StringUtils.Crlf;
                        break;

                    // ant
                    case "\\ant":
                        if (!tFR)
                        {
                            break;
                        }

                        tContent = SDBHGetNotes(tContent, ref tNewCaller);
                        tNewNoteCallers += tNewCaller;
                        if (!tRelatedDone)
                        {
                            tNewResult += "<br>";
                            tRelatedDone = true;
                        }

                        string tOppositeMeaningTitle = NetLoc.Localizer.Str("SLTDictionaryForm_27", "Word(s) with opposite meaning");
                        tNewResult = tNewResult + "<span class=\"" + tField.Substring(1) + "\" " +
                                     "style=\"font-size:" + tSizeForDot + "pt\">&#8206;::&nbsp;&#8207;</span>" +
                                     StringUtils.Crlf;
                        // Opposite-meaning words are written as plain text, while \syn words go
                        // through DoLemmaLinks.
                        tNewResult = tNewResult + "<span class=\"" + tField.Substring(1) + "\" title=\"" + tOppositeMeaningTitle +
                                     "\" " + "style=\"font-size:" + tTextSize +
                                     "pt\">" + tContent + "</span>" + StringUtils.Crlf;
                        break;

                    // dfe definition in English
                    case "\\dfe":
                        if (!tFR)
                        {
                            break;
                        }

                        tContent = SDBHGetNotes(tContent, ref tNewCaller);
                        tNewNoteCallers += tNewCaller;
                        // tGlossDone is shared with \gle, so the definition and glosses share one
                        // line break.
                        if (!tGlossDone)
                        {
                            tNewResult += "<br>";
                            tGlossDone = true;
                        }

                        string tDefinitionTitle = NetLoc.Localizer.Str("SLTDictionaryForm_28", "Definition in English");
                        tNewResult = tNewResult + "<span class=\"" + tField.Substring(1) + "\" title=\"" + tDefinitionTitle +
                                     "\" " + "style=\"font-size:" + tTextSize + "pt\">" +
                                     SDBHConvertField(tContent, modSLT.VDictionary[_fDictionaryIndex].ScriptureText,
                                         tTextSize) + "</span>" +
                                     StringUtils.Crlf;

                        break;

                    // gle English gloss(es)
                    case "\\gle":
                        if (!tFR)
                        {
                            break;
                        }

                        tContent = SDBHGetNotes(tContent, ref tNewCaller);
                        tNewNoteCallers += tNewCaller;
                        if (!tGlossDone)
                        {
                            tNewResult += "<br>";
                            tGlossDone = true;
                        }

                        string tGlossesTitle = NetLoc.Localizer.Str("SLTDictionaryForm_29", "English gloss(es)");
                        // Each gloss is prefixed by "- " so several glosses read as a dashed run
                        // after the definition.
                        tNewResult = tNewResult + "- <span class=\"" + tField.Substring(1)
                                                + "\" title=\"" + tGlossesTitle
                                                + "\" style=\"font-size:" + tTextSize + "pt\">" + tContent + "</span>"
                                                + StringUtils.Crlf;
                        break;

                    // ref references
                    case "\\ref":
                        if (!tFR)
                        {
                            break;
                        }

                        tContent = SDBHGetNotes(tContent, ref tNewCaller);
                        tNewNoteCallers += tNewCaller;
                        // The add comes before the link is built, so Count is this list's 1-based
                        // position. Example: the third \ref or \crf line in the entry gets href
                        // "ref.php?3".
                        fReferenceLists.Add(tContent);
                        // The number of space-separated codes becomes the link text. It is taken
                        // before tContent is replaced by the converted HTML.
                        string[] tRefsList = tContent.Split(' ');
                        tContent = ConvertCodeToReferencesHTML(tScripture, tContent, false, 15, tTextSize);
                        string
                            tAllReferencesTitle = NetLoc.Localizer.Str("SLTDictionaryForm_30",
                                "Click here to display all references in the list");
                        tNewResult = tNewResult + "<br>" + StringUtils.Crlf;
                        tNewResult = tNewResult
                                     + "<span class=\"" + tField.Substring(1)
                                     + "\" style=\"font-size:" + tTextSize + "pt\">(" + tContent + " [<a title=\""
                                     + FormatTitle(tAllReferencesTitle) + "\" href=\"ref.php?"
                                     + fReferenceLists.Count
                                     + "\">" + tRefsList.GetLength(0) + "</a>])</span>"
                                     + StringUtils.Crlf;
                        break;

                    // ccn Core contextual semantic domain
                    case "\\ccn":
                        if (!tFR)
                        {
                            break;
                        }

                        tContent = SDBHGetNotes(tContent, ref tNewCaller);
                        tNewNoteCallers += tNewCaller;
                        string tCoreDomainTitle = NetLoc.Localizer.Str("SLTDictionaryForm_31",
                            "Core contextual semantic domain - click to get a list of all words belonging to this domain.");
                        // The core contextual domain always starts on its own line and links at
                        // domain level 1.
                        tNewResult = tNewResult + "<br>" + StringUtils.Crlf;
                        tNewResult = tNewResult + DoDomain(tContent, tField, 1, tCoreDomainTitle, tTextSize) + StringUtils.Crlf;
                        break;

                    // con Contextual semantic domain
                    case "\\con": // con Contextual semantic domain
                        // tSubSubs advances on every \con, whether or not it is shown, so each
                        // \con's six-character code follows its place in the sub-sense.
                        tSubSubs++;
                        string tTempX = string.Format("{0:D2}", tSens) + string.Format("{0:D2}", tSubs) +
                                        string.Format("{0:D2}", tSubSubs);
                        // With a four-character tCode, any \con in that sub-sense matches. A
                        // longer tCode must contain the full six-character code. Example: tCode
                        // "030201" matches tTempX "030201" but not "030202".
                        tFR = false;
                        if (tCode.Length == 4)
                        {
                            if (tTempX.Substring(0, 4) == tCode.Substring(0, 4))
                            {
                                tFR = true;
                            }
                        }
                        else
                        {
                            if (tCode.Contains(tTempX))
                            {
                                tFR = true;
                            }
                        }

                        // Show-all contextual mode matches every \con in the sub-sense and
                        // switches to style 2, so the GRM1 and CON1 rows start visible.
                        if (_fShowAllContextual && tTempX.Substring(0, 4) == tCode.Substring(0, 4))
                        {
                            tFR = true;
                            tStyleFR = 2;
                        }

                        // A "$" content is never shown; it is the same marker that stops the
                        // lookahead.
                        if ((tFR) && (tContent != "$"))
                        {
                            // Filter out dots
                            // if grammar or contextual form
                            if ((tGrammaticalFormCount > 0) || (tContextualFormCount > 0))
                            {
                                if (tContent == "-")
                                {
                                    tXMLgram = true;
                                }
                                else
                                {
                                    tXMLother = true;
                                }

                                tContent = SDBHGetNotes(tContent, ref tNewCaller);
                                tNewNoteCallers += tNewCaller;
                                // Only the first rendered \con of the sub-sense writes the toggle
                                // paragraph and opens the table. Later ones only add rows or
                                // breaks.
                                if (!tOtherForm && !tGramForm)
                                {
                                    if (tStyleFR == 0 || tStyleFR == 2)
                                    {
                                        // Styles 0 and 2 get separate toggle links for the GRM1
                                        // and CON1 rows, each shown only when the lookahead
                                        // counted that kind of form.
                                        tNewResult += ("<p class=\"more\" align=\"center\">");
                                        if (tGrammaticalFormCount > 0)
                                        {
                                            tNewResult = tNewResult + "<a class=\"more\" style=\"font-size:" +
                                                         tSizeForDot +
                                                         "pt\" title=\"click here to show/hide details\" href='toggle.php?GRM1'>[show/hide grammatical forms]</a>&nbsp;&nbsp;";
                                        }

                                        if (tContextualFormCount > 0)
                                        {
                                            tNewResult = tNewResult + "<a class=\"more\" style=\"font-size:" +
                                                         tSizeForDot +
                                                         "pt\" title=\"click here to show/hide details\" href='toggle.php?CON1'>[show/hide contextual forms]</a>";
                                        }

                                        tNewResult += ("</p>");
                                    }
                                    else
                                    {
                                        // Style 1 gets one showallcontextual.php link instead,
                                        // carrying the entry and code joined by "|". Example:
                                        // entry 57 and code "030201" give "57|030201".
                                        string tEntryAndCode = entryIndex + "|" + tCode;

                                        tNewResult = tNewResult + "<p class=\"more\" style=\"font-size:" + tSizeForDot +
                                                     "pt\" align=\"center\">";
                                        tNewResult = tNewResult + "<a class=\"more\" style=\"font-size:" + tSizeForDot +
                                                     "pt\" title=\"click here to show/hide other details\" href=\"showallcontextual.php?" +
                                                     tEntryAndCode + "\">[show/hide other details]</a>";
                                        tNewResult += ("</p>");
                                    }

                                    tNewResult = tNewResult + "<table width=\"100%\" align=\"center\">" +
                                                 StringUtils.Crlf;
                                    tXMLform = true;
                                }

                                // A "-" content starts the GRM1 row on its first appearance and
                                // adds a <br> on later ones. Style 0 hides the row with display:
                                // none; the other styles show it.
                                if (tXMLgram)
                                {
                                    if (tOtherForm)
                                    {
                                        tNewResult += "<br>";
                                    }
                                    else
                                    {
                                        if (tStyleFR == 0)
                                        {
                                            tNewResult += "<tr id=\"GRM1\" style=\"display: none;\"><td>";
                                        }
                                        else
                                        {
                                            tNewResult += "<tr id=\"GRM1\" style=\"display: block;\"><td>";
                                        }

                                        tOtherForm = true;
                                    }
                                }
                                else
                                {
                                    // The first non-"-" content closes any open GRM1 row and opens
                                    // the CON1 row; later ones add a <br>. The CON1 row is hidden
                                    // or shown by the same style rule.
                                    if (tXMLother)
                                    {
                                        if (tGramForm)
                                        {
                                            tNewResult += "<br>";
                                        }
                                        else
                                        {
                                            if (tOtherForm)
                                            {
                                                tNewResult = tNewResult + "</td>" + StringUtils.Crlf;
                                                tNewResult = tNewResult + "</tr>" + StringUtils.Crlf;
                                                tOtherForm = false;
                                            }

                                            if (tStyleFR == 0)
                                            {
                                                tNewResult += "<tr id=\"CON1\" style=\"display: none;\"><td>";
                                            }
                                            else
                                            {
                                                tNewResult += "<tr id=\"CON1\" style=\"display: block;\"><td>";
                                            }

                                            tGramForm = true;
                                        }
                                    }
                                }

                                // This title is a literal string, not fetched through
                                // NetLoc.Localizer like the other titles.
                                string tContextualDomainTitle =
                                    "Contextual semantic domain - click to get a list of all words belonging to this domain.";

                                // When the content is "-", DoDomain writes no link, so only the
                                // row markup and any note caller braces appear.
                                tNewResult = tNewResult + "            " + DoDomain(tContent, tField, 1, tContextualDomainTitle,
                                    tTextSize) + StringUtils.Crlf;
                            }
                        }

                        // Cleared so the next \con is classified from its own content.
                        tXMLgram = false;
                        tXMLother = false;
                        break;

                    // cde Derivation
                    case "\\cde":
                        if (!tFR)
                        {
                            break;
                        }

                        tContent = SDBHGetNotes(tContent, ref tNewCaller);
                        tNewNoteCallers += tNewCaller;
                        string tContextualDerivationTitle = NetLoc.Localizer.Str("SLTDictionaryForm_32", "Derivation");
                        tNewResult = tNewResult
                                     + "          <span class=\"" + tField.Substring(1) + "\" title=\"" + tContextualDerivationTitle +
                                     "\" " + "style=\"font-size:" + tTextSize + "pt\">" +
                                     GetTagAnalysis(tContent) + "</span>" + StringUtils.Crlf;
                        break;

                    // cva
                    case "\\cva":
                        if (!tFR)
                        {
                            break;
                        }

                        tContent = SDBHGetNotes(tContent, ref tNewCaller);
                        tNewNoteCallers += tNewCaller;

                        string tValenceTitle = NetLoc.Localizer.Str("SLTDictionaryForm_33", "Valence");
                        tNewResult = tNewResult + "          <span class=\"" + tField.Substring(1) + "\" title=\"" +
                                     tValenceTitle + "\" " + "style=\"font-size:" + tTextSize +
                                     "pt\">[" + tContent + "]</span>" + StringUtils.Crlf;
                        break;

                    // ctx
                    case "\\ctx":
                        if (!tFR)
                        {
                            break;
                        }

                        tContent = SDBHGetNotes(tContent, ref tNewCaller);
                        tNewNoteCallers += tNewCaller;

                        string tContextualCollocationTitle = NetLoc.Localizer.Str("SLTDictionaryForm_34", "Collocation");
                        tNewResult = tNewResult + "          <span class=\"" + tField.Substring(1) + "\" title=\"" +
                                     tContextualCollocationTitle + "\" " + "style=\"font-size:" + tTextSize + "pt\">" +
                                     tContent + "</span>" + StringUtils.Crlf;
                        break;

                    // csy
                    case "\\csy":
                        if (!tFR)
                        {
                            break;
                        }

                        tContent = SDBHGetNotes(tContent, ref tNewCaller);
                        tNewNoteCallers += tNewCaller;

                        string tContextualSimilarMeaningTitle =
                            NetLoc.Localizer.Str("SLTDictionaryForm_35", "Word(s) with similar meaning");
                        tNewResult = tNewResult + "          <span class=\"" + tField.Substring(1) + "\" " +
                                     "style=\"font-size:" + tSizeForDot + "pt\">&#8206;//&nbsp;&#8207;</span>" +
                                     StringUtils.Crlf;
                        tNewResult = tNewResult + "          <span class=\"" + tField.Substring(1) + "\" title=\"" +
                                     tContextualSimilarMeaningTitle + "\" " + "style=\"font-size:" + tTextSize + "pt\">" +
                                     tContent + "</span>" + StringUtils.Crlf;
                        break;

                    // can
                    case "\\can":
                        if (!tFR)
                        {
                            break;
                        }

                        tContent = SDBHGetNotes(tContent, ref tNewCaller);
                        tNewNoteCallers += tNewCaller;

                        string tContextualOppositeMeaningTitle =
                            NetLoc.Localizer.Str("SLTDictionaryForm_36", "Word(s) with opposite meaning");
                        tNewResult = tNewResult + "          <span class=\"" + tField.Substring(1) + "\" " +
                                     "style=\"font-size:" + tSizeForDot + "pt\">&#8206;::&nbsp;&#8207;</span>" +
                                     StringUtils.Crlf;
                        tNewResult = tNewResult + "          <span class=\"" + tField.Substring(1) + "\" title=\"" +
                                     tContextualOppositeMeaningTitle + "\" " + "style=\"font-size:" + tTextSize + "pt\">" +
                                     tContent + "</span>" + StringUtils.Crlf;
                        break;

                    // cge
                    case "\\cge":
                        if (!tFR)
                        {
                            break;
                        }

                        tContent = SDBHGetNotes(tContent, ref tNewCaller);
                        tNewNoteCallers += tNewCaller;

                        string tContextualGlossesTitle = NetLoc.Localizer.Str("SLTDictionaryForm_37", "English gloss(es)");
                        tNewResult = tNewResult + "          <span class=\"" + tField.Substring(1) + "\" title=\"" +
                                     tContextualGlossesTitle + "\" " + "style=\"font-size:" + tTextSize + "pt\">" +
                                     tContent + "</span>" + StringUtils.Crlf;
                        break;

                    // crf
                    case "\\crf": // crf references
                        if (!tFR)
                        {
                            break;
                        }

                        tContent = SDBHGetNotes(tContent, ref tNewCaller);
                        tNewNoteCallers += tNewCaller;
                        fReferenceLists.Add(tContent);
                        string[] tCrossReferences = tContent.Split(' ');
                        tContent = ConvertCodeToReferencesHTML(tScripture, tContent, false, 15, tTextSize);
                        tNewResult = tNewResult
                                     + "          <span class=\"" + tField.Substring(1)
                                     + "\" style=\"font-size:" + tTextSize + "pt\">(" + tContent + " [<a href=\"ref.php?"
                                     + fReferenceLists.Count
                                     + "\">" + tCrossReferences.GetLength(0) + "</a>])</span>"
                                     + StringUtils.Crlf;
                        break;

                    //not
                    case "\\not":
                        // Notes are gathered only if some rendered field had a caller. The second
                        // character of the note content is taken as its caller letter, so the
                        // content must be at least two characters long.
                        if (!string.IsNullOrEmpty(tNewNoteCallers))
                        {
                            string tNoteCaller = tContent.Substring(1, 1);

                            if (tNewNoteCallers.Contains(tNoteCaller))
                            {
                                // The first kept note allocates two slots and fills only the
                                // first. Later notes grow the array by one, so notes a and b are
                                // stored as [a, null, b]. SDBHDisplayNotes skips the null.
                                if (tCaller == null)
                                {
                                    tCaller = new string[2];
                                    tCaller[0] = tContent;
                                }
                                else
                                {
                                    Array.Resize(ref tCaller, tCaller.Length + 1);
                                    tCaller[tCaller.Length - 1] = tContent;
                                }
                            }
                        }

                        break;
                }
            }

            // The closing tags are written only when the forms table was opened by a \con.
            if (tXMLform)
            {
                tNewResult = tNewResult + "          </td>" + StringUtils.Crlf;
                tNewResult = tNewResult + "        </tr>" + StringUtils.Crlf;
                tNewResult = tNewResult + "      </table>" + StringUtils.Crlf;
                tNewResult = tNewResult + "    </div>" + StringUtils.Crlf;
            }

            tNewResult = tNewResult + "  </body>" + StringUtils.Crlf;
            tNewResult = tNewResult + "</html>" + StringUtils.Crlf;

            // With no callers the notes pane is collapsed. Otherwise it is shown and filled from
            // tCaller, which SDBHDisplayNotes ignores if it is null.
            if (string.IsNullOrEmpty(tNewNoteCallers))
            {
                SplitContainerNOTES.Panel2Collapsed = true;
            }
            else
            {
                SplitContainerNOTES.Panel2Collapsed = false;
                SDBHDisplayNotes(tCaller, tTextSize);
            }

            webDIC.IsActivationEnabled = false;

            // The finished page is handed to the browser control. Its link targets (ref.php,
            // domain.php, database.php, toggle.php, showallcontextual.php) are the strings this
            // form builds.
            webDIC.LoadDocument(tNewResult);
        }


        /// <summary>
        /// This function strips off the notes marking (|n#|...|n*) 
        /// and returns the note callers in tCallerString.
        /// </summary>
        /// <param name="tString"> Main entry string that contains tags.</param>
        /// <param name="tCallerString"> Brack-enclosed list of note callers, i.e. "", for no callers or "a" for one a, "ab" for two (a and b) etc.</param>
        private string SDBHGetNotes(string tString, ref string tCallerString)
        {
            // Each pass turns the first note, from "|n" to the first "|n*", into "{caller}", where
            // the caller is the character just after "|n". Example: "word|na text|n* more" becomes
            // "word{a} more" and "a" is appended to tCallerString.
            while (true)
            {
                int tNoteStart = tString.IndexOf("|n", StringComparison.Ordinal);

                if (tNoteStart <= -1)
                {
                    break;
                }

                // "|n*" itself contains "|n", so tNoteEnd is never before tNoteStart. Each pass
                // removes one "|n*", so the loop ends.
                int tNoteEnd = tString.IndexOf("|n*", StringComparison.Ordinal);
                if (tNoteEnd <= -1)
                {
                    break;
                }

                string tThisCaller = tString.Substring(tNoteStart + 2, 1);
                // The caller is appended, not assigned, so earlier letters in tCallerString are
                // kept.
                tCallerString += tThisCaller;

                string tTextBefore = tString.Substring(0, tNoteStart);
                string tTextAfter = tString.Substring(tNoteEnd + 3);

                tString = tTextBefore + "{" + tThisCaller + "}" + tTextAfter;
            }

            return tString;
        }

        /// <summary>
        /// Display notes
        /// </summary>
        private void SDBHDisplayNotes(string[] tNotes, int tFontSize)
        {
            // With no notes the method returns and leaves the notes browser's existing content in
            // place.
            if (tNotes == null)
            {
                return;
            }

            bool tColon = false;

            // The head is built the same way as the entry page's, so notes use the same dictionary
            // CSS.
            string tNewResult = "<html>" + StringUtils.Crlf;
            tNewResult = tNewResult + "  <head>" + StringUtils.Crlf;
            tNewResult = tNewResult + "    <META http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\">" +
                         StringUtils.Crlf;
            tNewResult = tNewResult + "    <title>Entry</title>" + StringUtils.Crlf;
            tNewResult = tNewResult + "\t\t<style rel=\"stylesheet\" type=\"text/css\" >" + StringUtils.Crlf;
            tNewResult = tNewResult + "<!--" + StringUtils.Crlf;
            tNewResult = tNewResult + modSLT.VDictionary[_fDictionaryIndex].CSS + StringUtils.Crlf;
            tNewResult = tNewResult + "-->" + StringUtils.Crlf;
            tNewResult = tNewResult + "\t\t</style>" + StringUtils.Crlf;
            tNewResult += "  </head>";

            tNewResult = tNewResult + "  <body>" + StringUtils.Crlf;

            // Each note's caller is its second character, and its text starts at index 4. The text
            // goes through SDBHConvertField with the same font size as the entry.
            foreach (string tNote in tNotes.Where(x => x != null))
            {
                string tNewNote = tNote;
                string tCaller = tNewNote.Substring(1, 1);
                tNewNote = tNewNote.Substring(4);
                tNewNote = SDBHConvertField(tNewNote, modSLT.VDictionary[_fDictionaryIndex].ScriptureText, tFontSize);
                // tColon is false only for the first note, so "||" is written between notes and
                // never before the first one.
                if (tColon)
                {
                    tNewResult = tNewResult
                                 + "    || <span class=\"caller\"><sup>"
                                 + tCaller + "</sup></span>&nbsp;" + "<span class=\"not\" style=\"font-size:" + tFontSize +
                                 "pt\">" + tNewNote + "</span>" + StringUtils.Crlf;
                }
                else
                {
                    tNewResult = tNewResult
                                 + "    <span class=\"caller\"><sup>"
                                 + tCaller + "</sup></span>&nbsp;" + "<span class=\"not\" style=\"font-size:" + tFontSize +
                                 "pt\">" + tNewNote + "</span>" + StringUtils.Crlf;
                }

                tColon = true;
            }

            tNewResult = tNewResult + "  </body>" + StringUtils.Crlf;
            tNewResult = tNewResult + "</html>" + StringUtils.Crlf;

            // Display notes
            webNOTES.IsActivationEnabled = false;
            webNOTES.LoadDocument(tNewResult);
        }

        internal static string DoLemmaLinks(string tString, string tStyle)
        {
            string tOutput = "";

            // Whitespace-only input gives an empty result.
            tString = tString.Trim();

            if (!string.IsNullOrEmpty(tString))
            {
                // Each comma-separated lemma is trimmed. The link target uses the
                // ConvertUnicode2HTML form while the visible text stays as written. Example: "a,
                // b" gives two links separated by ", ".
                string[] tWords = tString.Split(',');
                for (int i = 0; i < tWords.Length; i++)
                {
                    tWords[i] = tWords[i].Trim();

                    tOutput = tOutput + "<a class=\"" + tStyle
                                      + "\" title=\"Click here to look up this word\" href=\"database.php?SDBH:"
                                      + ConvertUnicode2HTML(tWords[i])
                                      + "\">" + tWords[i] + "</a>";
                    if (i < tWords.Length - 1)
                        tOutput += ", ";
                }
            }

            return tOutput;
        }

        internal static string DoDomain(string tString, string tMarker, int tDomainLevel, string tTitle, int tFontSize)
        {
            string tCode;

            // The content is split on ";" and each code is trimmed. tMarker must be non-empty,
            // since its first character (the backslash) is dropped to form the class name.
            string[] tCodes = tString.Split(';');
            string tOutput = "";

            for (int i = 0; i < tCodes.Length; i++)
            {
                tCodes[i] = tCodes[i].Trim();
                tCode = tCodes[i];

                // This tests for " > " anywhere in the code, as IndexOf + 1 > 0 holds whenever
                // IndexOf is 0 or more.
                if (tCode.IndexOf(" > ", StringComparison.Ordinal) + 1 > 0)
                {
                    // A hierarchical code gives three links: the parent part, the " > " arrow
                    // linking to the whole code, and the child part. Example at level 1: "A > B"
                    // links to domain.php?1:A, domain.php?1:A > B and domain.php?1:B. Only the
                    // first two split parts are used.
                    string[] tCodingSplit = tCode.Split(new string[] { " > " }, StringSplitOptions.None);
                    if (!string.IsNullOrEmpty(tOutput))
                        tOutput = tOutput + "; ";

                    tOutput = tOutput + "<a title=\"" + FormatTitle(tTitle) + "\" class=\"" + tMarker.Substring(1) +
                              "\" style=\"font-size: " + tFontSize + "pt\" " +
                              "href=\"domain.php?" + tDomainLevel + ":" + tCodingSplit[0] + "\">" + tCodingSplit[0] +
                              "</a>";
                    tOutput = tOutput + "<a title=\"" + FormatTitle(tTitle) + "\" class=\"" + tMarker.Substring(1) +
                              "\" style=\"font-size: " + tFontSize + "pt\" " +
                              "href=\"domain.php?" + tDomainLevel + ":" + tCode +
                              "\">&nbsp;>&nbsp;</a>";
                    tOutput = tOutput + "<a title=\"" + FormatTitle(tTitle) + "\" class=\"" + tMarker.Substring(1) +
                              "\" style=\"font-size: " + tFontSize + "pt\" " +
                              "href=\"domain.php?" + tDomainLevel + ":" + tCodingSplit[1] + "\">" + tCodingSplit[1] +
                              "</a>";
                }
                else
                {
                    // The "; " separator is added whenever output already exists, before the "-"
                    // and "$" check.
                    if (!string.IsNullOrEmpty(tOutput))
                        tOutput = tOutput + "; ";

                    // "-" and "$" are placeholders in \con content and get no link.
                    if (tCode != "-" && tCode != "$")
                    {
                        tOutput = tOutput + "<a title=\"" + FormatTitle(tTitle) + "\" class=\"" + tMarker.Substring(1) +
                                  "\" style=\"font-size: " + tFontSize + "pt\" " +
                                  "href=\"domain.php?" + tDomainLevel + ":" + tCode + "\">" + tCode + "</a>";
                    }
                }
            }

            return tOutput;
        }
    }
}
