using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Paratext.Base.CommonForms;
using Paratext.Base.MegaMenu;
using Paratext.Base.ParatextWindows;
using Paratext.Data;
using Paratext.Data.Themes;
using Paratext.EditMenu;
using Paratext.SubsystemInterfaces;

using NetLoc;
using PtxUtils;
using PtxUtils.UI;
using PtxUtils.UI.Winforms;
using Adaptor;
using quavitra;
using System.Threading;

namespace Paratext.SourceLanguageTools
{
    using static StringUtils;

    public partial class SLTInterlinear : ParatextWindowWithMenus, IHandleListSelection, IZoomable
    {
        #region Constructors, Loaders & Unloaders
        private void SendFormToSearchList(Object sender, EventArgs e)
        {
            // The menu item's Tag holds the word form. Angle brackets are stripped so the search
            // gets the bare form.
            var formString = (String)((ToolStripMenuItem)sender).Tag;
            formString = SearchModule.RemoveBrackets(formString, "<", ">");
            // Ctrl held while the menu item is clicked means the results join the existing search
            // rather than replacing it. The key state is read at click time.
            bool addToExisting = (ControlExtensions.PortableModifierKeys & Keys.Control) != 0;
            modSLT.GoSearchWindow(_fMainWindow, this, _fSLT, _fText, "", formString, addToExisting);
        }

        private void OutputReferencesCurrent(Object sender, EventArgs e)
        {
            String formString = (String)((ToolStripMenuItem)sender).Tag;
            // Items with no form in their Tag do nothing, so no empty search is sent.
            if (String.IsNullOrEmpty(formString))
            {
                return;
            }

            formString = SearchModule.RemoveBrackets(formString, "<", ">");
            // The window's book mask is swapped out only for this search. It is put back at the
            // end so later searches keep the user's own book selection.
            string oldBookString = _fBookString;
            // The Ctrl state is read before the search runs, so the later merge decision reflects
            // the click and not any key pressed during the search.
            bool addToExistingVerseList = (ControlExtensions.PortableModifierKeys & Keys.Control) != 0;
            _fBookString = "";
            // Builds a 94-character book mask with one flag per book number from 1 to 94. Only the
            // current book gets "1", so the search covers that book alone. For book 40 the mask is
            // 39 zeros, then "1", then 54 zeros.
            for (int i = 1; i <= 94; i++)
            {
                if (i == _fSLT.Reference.BookNum)
                    _fBookString += "1";
                else
                    _fBookString += "0";
            }
            var refs = new List<string>();
            List<string> OutputReferences = _fSLT.SearchModule.GetReferencesFromLemmas(_fText, formString, "", _fBookString, ref refs);

            // Holding Shift copies the references as plain text in addition to sending them. The
            // method still goes on to fill the verse list afterwards.
            if ((ControlExtensions.PortableModifierKeys & Keys.Shift) != 0)
            {
                // copy all the verses to the clipboard
                String vrefsForPlainText = modReferences.ConvertReferencesForBT(OutputReferences);

                // Nothing is copied and no message is shown when the conversion yields no text,
                // for example when no references were found.
                if (!String.IsNullOrEmpty(vrefsForPlainText))
                {
                    if (ClipboardEx.SetText(vrefsForPlainText, TextDataFormat.UnicodeText))
                    {
                        Alert.Show(Localizer.Str("References copied to clipboard!"), Localizer.Str("References to Clipboard"));
                    }
                }
            }

            // A list that already holds verses needs the user to choose how the new ones are
            // loaded. An empty list is simply replaced, with no prompt.
            if (!_fMainWindow.IsVerseListEmpty)
            {
                // send dialog to get message for output
                output messageForm = new output();
                messageForm.RadioButton1.Checked = true;
                if (messageForm.ShowDialog() == DialogResult.OK)
                {
                    // The dialog leaves the chosen load mode as a string in its Tag. GetLoadType
                    // turns that string into a ListWindowLoadType.
                    ListWindowLoadType loadType = modSLT.GetLoadType((String)messageForm.Tag);
                    List<ScriptureSelection> scrositions = modSLT.GetScriptureSelections(_fText,
                        OutputReferences, addToExistingVerseList ? _fSLT.GetTextForSource(_fText) : null);
                    // in case we have a merge joined subset for the books, make sure the verse references are ordered.
                    scrositions.Sort();
                    _fMainWindow.SendVerseList(formString, loadType, scrositions, this);
                }
                // Disposed whether or not the user confirmed, because a form shown with ShowDialog
                // is not disposed when it closes.
                messageForm.Dispose();
            }
            else
            {
                // The Ctrl state is read again here instead of using addToExistingVerseList. The
                // value can differ if keys changed while the search ran.
                List<ScriptureSelection> scrositions = modSLT.GetScriptureSelections(_fText,
                    OutputReferences, (ControlExtensions.PortableModifierKeys & Keys.Control) != 0 ? _fSLT.GetTextForSource(_fText) : null);
                // in case we have a merge joined subset for the books, make sure the verse references are ordered.
                scrositions.Sort();
                _fMainWindow.SendVerseList(formString, ListWindowLoadType.Replace, scrositions, this);
            }

            // Restores the mask saved at the start. Without this, the window would stay limited to
            // the current book.
            _fBookString = oldBookString;
        }

        private void OutputReferencesAll(Object sender, EventArgs e)
        {
            String formString = (String)((ToolStripMenuItem)sender).Tag;
            if (String.IsNullOrEmpty(formString))
            {
                return;
            }

            formString = SearchModule.RemoveBrackets(formString, "<", ">");
            bool addToExistingVerseList = (ControlExtensions.PortableModifierKeys & Keys.Control) != 0;
            string oldBookString = _fBookString;
            // Unlike the "current" variant, this mask covers every book the text holds, so
            // references come from the whole text.
            _fBookString = SearchModule.GetBookstring(_fText.InternalValue);
            var refs = new List<string>();
            List<string> OutputReferences = _fSLT.SearchModule.GetReferencesFromLemmas(_fText, formString, "", _fBookString, ref refs);
            if ((ControlExtensions.PortableModifierKeys & Keys.Shift) != 0)
            {
                // copy all the verses to the clipboard
                OutputReferences.Sort();
                String vrefsForPlainText = modReferences.ConvertReferencesForBT(OutputReferences);

                if (!String.IsNullOrEmpty(vrefsForPlainText))
                {
                    if (ClipboardEx.SetText(vrefsForPlainText, TextDataFormat.UnicodeText))
                    {
                        Alert.Show(Localizer.Str("References copied to clipboard!"), Localizer.Str("References to Clipboard"));
                    }
                }
            }

            if (!_fMainWindow.IsVerseListEmpty)
            {
                // send dialog to get message for output
                output messageForm = new output();
                messageForm.RadioButton1.Checked = true;

                if (messageForm.ShowDialog() == DialogResult.OK)
                {
                    ListWindowLoadType loadType = modSLT.GetLoadType((String)messageForm.Tag);
                    List<ScriptureSelection> scrositions = modSLT.GetScriptureSelections(_fText,
                        OutputReferences, addToExistingVerseList ? _fSLT.GetTextForSource(_fText) : null);
                    // in case we have a merge joined subset for the books, make sure the verse references are ordered.
                    scrositions.Sort();
                    _fMainWindow.SendVerseList(formString, loadType, scrositions, this);
                }
                messageForm.Dispose();
            }
            else
            {
                List<ScriptureSelection> scrositions = modSLT.GetScriptureSelections(_fText,
                    OutputReferences, addToExistingVerseList ? _fSLT.GetTextForSource(_fText) : null);
                // in case we have a merge joined subset for the books, make sure the verse references are ordered.
                scrositions.Sort();
                _fMainWindow.SendVerseList(formString, ListWindowLoadType.Replace, scrositions, this);
            }

            _fBookString = oldBookString;
        }

        #endregion

        #region Other Private functions

        #region Event Handlers

        private void MenuViewFormElements_Click(Object sender, EventArgs e)
        {
            string title = Localizer.Str("Form Elements");
            string explanation = Localizer.Str("Specify the number of elements of a morphological form that you want displayed in the interlinear text window");

            // Ensure a minimum value of two
            if (_fFormElements == 0)
                _fFormElements = 2;

            string value = InputBoxForm.Show(this, explanation, title, _fFormElements.ToString());
            value = value.SafeTrim();
            // An empty or cancelled input leaves the setting unchanged and shows no warning.
            if (!String.IsNullOrEmpty(value))
            {
                // Only whole numbers from 1 to 20 are accepted. Any other input keeps the old
                // value and shows a warning.
                if (!Int32.TryParse(value, out var valueAsInt) || valueAsInt > 20 || valueAsInt < 1)
                {
                    explanation = Localizer.Str("Value must be a number between 1 and 20!");
                    Alert.Show(explanation, title, AlertButtons.OK, AlertLevel.Warning);
                }
                else
                {
                    _fFormElements = valueAsInt;
                    // The chapter is redrawn only when forms are being shown, since the count has
                    // no visible effect otherwise.
                    if (MenuViewInterlinearForms.Checked)
                        DisplayChapterIfVisible();
                }
            }
        }

        private void HtmlEditor_BeforeShortcut(IHtmlEditorAdaptor h, quavitra.BeforeShortcutEventArgs e)
        {
            // The editor's key is wrapped in KeyEventArgs so the shared zoom handler can be
            // reused. If that handler marks the key as handled, the editor's own shortcut is
            // cancelled.
            KeyEventArgs eKey = new KeyEventArgs(e.Key);
            PtxUtils.UI.Winforms.FormZoomer.KeyDown(eKey, new ThreadStart(this.ZoomLarger), new ThreadStart(this.ZoomSmaller), new ThreadStart(this.ZoomActual));
            if (eKey.SuppressKeyPress)
            {
                e.Cancel = true;
            }
        }

        private void frmText_KeyDown(Object sender, KeyEventArgs e)
        {
            FormZoomer.KeyDown(e, ZoomLarger, ZoomSmaller, ZoomActual);

            if (e.KeyCode == Keys.Escape)
            {
                // Escape is always swallowed so it never reaches other handlers. It closes the
                // window only when the window is a popup.
                e.SuppressKeyPress = true;
                if (_fIsPopup)
                {
                    this.Close();
                }
            }
        }
        #endregion

        #region Generating the HTML export interlinear text with default fonts or fonts and color setup by user

        /// <summary>
        ///  Take input with backslashed markup (SFM) and changes to css HTML5
        /// </summary>
        /// <param name="tString">SFM marked up text</param>
        /// <returns></returns>
        public string FormatTC(string tString)
        {
            // set english or french
            string s_Lang = Localizer.Default.LanguageId == "fr" ? "FR" : "EN";

            // set hebrew & arabic or greek & syriac
            Font hebFont;
            Font grkFont;

            // normal is main font size for greek/hebrew source, main font size for english
            float normSize = (float)(SearchModule.gStandardFont.Size * _fZoom);

            Font normalFont = new Font(SearchModule.gStandardFont.Name, normSize);
            // The text's own script uses the user's interlinear font. The other script falls back
            // to the shared default font for that script. Both are scaled by the zoom.
            if (TextSourceEx.IsHebrewOrAramaic(_fText))
            {
                hebFont = new Font(_fItemFont.Name, (float)(_fItemFont.Size * _fZoom));
                grkFont = new Font(SearchModule.gGreekFont.Name, (float)(SearchModule.gGreekFont.Size * _fZoom));
            }
            else
            {
                hebFont = new Font(SearchModule.gHebrewFont.Name, (float)(SearchModule.gHebrewFont.Size * _fZoom));
                grkFont = new Font(_fItemFont.Name, (float)(_fItemFont.Size * _fZoom));
            }

            string stext = "<html>" + Crlf;
            stext += "  <head>" + Crlf;
            stext += "    <META http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\">" + Crlf;
            stext += "    <title>Entry</title>" + Crlf;
            stext += "      <style>" + Crlf;
            stext += "        a:link{text-decoration: none; color: (color:text_link)}" + Crlf;
            stext += "        a:visited{text-decoration: none; color: (color:text_link)}" + Crlf;
            stext += "        a:hover{color: (color:text_guess);}" + Crlf;
            stext += "        td {vertical-align: baseline;}" + Crlf;
            // Point sizes are rounded to whole numbers. A zoomed size of 13.5 becomes 14pt.
            stext += "        span.hebmain {" + "font-family: \"" + hebFont.Name + "\"; font-size: " + Convert.ToInt32(hebFont.Size) + "pt}" + Crlf;
            stext += "        span.grkmain {" + "font-family: \"" + grkFont.Name + "\"; font-size: " + Convert.ToInt32(grkFont.Size) + "pt}" + Crlf;
            stext += "        span.heb {" + "font-family: \"" + hebFont.Name + "\";}" + Crlf;
            stext += "        span.grk {" + "font-family: \"" + grkFont.Name + "\";}" + Crlf;
            stext += "        span.mas {color: navy; font-family: \"" + normalFont.Name + "\"; font-size: " + Convert.ToInt32(normalFont.Size) + "pt}" + Crlf;
            stext += "        span.main {color: navy; font-family: \"" + normalFont.Name + "\"; font-size: " + Convert.ToInt32(normalFont.Size) + "pt; font-weight: bold;}" + Crlf;
            stext += "        span.var {color: purple; font-family: \"" + normalFont.Name + "\"; font-size: " + Convert.ToInt32(normalFont.Size) + "pt}" + Crlf;
            stext += "        span.lit {color: (color:text_normal); font-family: \"" + normalFont.Name + "\"; font-size: " + Convert.ToInt32(normalFont.Size) + "pt; font-style: italic;}" + Crlf;
            stext += "        span.scr {color: darkgreen; font-family: \"" + normalFont.Name + "\"; font-size: " + Convert.ToInt32(normalFont.Size) + "pt}" + Crlf;
            stext += "        span.rem {color: (color:text_normal); font-family: \"" + normalFont.Name + "\"; font-size: " + Convert.ToInt32(normalFont.Size) + "pt}" + Crlf;
            stext += "        span.sug {color: (color:text_normal); font-family: \"" + normalFont.Name + "\"; font-size: " + Convert.ToInt32(normalFont.Size) + "pt}" + Crlf;
            // Factor and rating spans use the unzoomed standard size, so they do not grow with
            // zoom.
            stext += "        span.fac {color: (color:text_guess); font-family: \"" + normalFont.Name + "\"; font-size: " + Convert.ToInt32(SearchModule.gStandardFont.Size) + "pt; font-weight: bold;}" + Crlf;
            stext += "        span.rat {color: (color:text_guess); font-family: \"" + normalFont.Name + "\"; font-size: " + Convert.ToInt32(SearchModule.gStandardFont.Size) + "pt; font-weight: bold;}" + Crlf;
            stext += "        p.lnk {color: navy; font-family: \"" + SearchModule.gStandardFont.Name + "\"; font-size: " + Convert.ToInt32(SearchModule.gStandardFont.Size) + "pt;}" + Crlf;
            stext += PreventUserSelect + Crlf;
            stext += "      </style>" + Crlf;
            stext += "  </head>";
            stext += "  <body>" + Crlf;
            stext += "    <table>" + Crlf;

            // Placeholders such as (color:text_link) become theme colours. This is done before any
            // note text is appended, so the notes are never passed through the token replacement.
            stext = Theme.Current.ReplaceTokens(stext, true);

            // Factor spans leave their table row open so that several factors can share one cell.
            // The next header or block closes the row first whenever this flag is set.
            bool endTd = false;
            // Splitting on CR and LF separately turns every CRLF into an extra empty entry. Those
            // entries are trimmed and then skipped below.
            string[] sLines = tString.Split(Crlf.ToCharArray());


            foreach (string line in sLines)
            {
                var curLine = line.Trim();
                if (modSLT.ReadSFMLine(curLine, out var marker, out var txt))
                {
                    // Lines with no marker or no text produce no output.
                    if (string.IsNullOrEmpty(marker) || string.IsNullOrEmpty(txt))
                        continue;
                    if (marker == null)
                        continue;

                    switch (marker)
                    {
                        // \fac1 = FACTOR
                        case "\\fac1":
                            {
                                var fTitle = GetFactor(txt);
                                stext += "      <span title=\"" + fTitle + "\" class=\"fac\">" + txt + "</span>" + Crlf;
                                endTd = true;
                            }
                            break;

                        case "\\fac2":
                        case "\\fac3":
                        case "\\fac4":
                        case "\\fac5":
                            {
                                var fTitle = GetFactor(txt);
                                // Factors after the first are written with a leading comma, so
                                // they form a list after the first factor in the same cell.
                                stext += "      <span title=\"" + fTitle + "\" class=\"fac\">, " + txt + "</span>" + Crlf;
                                endTd = true;
                            }
                            break;

                        case "\\hfac":
                            if (endTd)
                            {
                                endTd = false;
                                stext += "</td></tr>" + Crlf;
                            }
                            // Header cells are left open. The matching value line (factor, rating,
                            // remark or suggestion) writes its span and then closes the row.
                            switch (s_Lang)
                            {
                                case "EN":
                                    stext += "      <tr><td>&nbsp;&nbsp;&nbsp;</td><td colspan=\"2\"><span class=\"main\">Factor(s): </span>";
                                    break;
                                case "FR":
                                    stext += "      <tr><td>&nbsp;&nbsp;&nbsp;</td><td colspan=\"2\"><span class=\"main\">Facteur(s): </span>";
                                    break;
                            }
                            break;

                        case "\\hrat":
                            if (endTd)
                            {
                                endTd = false;
                                stext += "</td></tr>" + Crlf;
                            }
                            switch (s_Lang)
                            {
                                case "EN":
                                    stext += "      <tr><td width=\"20px\">&nbsp;</td><td colspan=\"2\"><span class=\"main\">Rating: </span>";
                                    break;
                                case "FR":
                                    stext += "      <tr><td width=\"20px\">&nbsp;</td><td colspan=\"2\"><span class=\"main\">Degré de probabilité: </span>";
                                    break;
                            }
                            break;

                        case "\\hrem":
                            if (endTd)
                            {
                                endTd = false;
                                stext += "</td></tr>" + Crlf;
                            }
                            switch (s_Lang)
                            {
                                case "EN":
                                    stext += "      <tr><td>&nbsp;&nbsp;&nbsp;</td><td colspan=\"2\"><span class=\"main\">Remark: </span>";
                                    break;
                                case "FR":
                                    stext += "      <tr><td>&nbsp;&nbsp;&nbsp;</td><td colspan=\"2\"><span class=\"main\">Remarque: </span>";
                                    break;
                            }
                            break;

                        case "\\hsug":
                            if (endTd)
                            {
                                endTd = false;
                                stext += "</td></tr>" + Crlf;
                            }
                            stext += "      <tr><td>&nbsp;&nbsp;&nbsp;</td><td colspan=\"2\"><span class=\"main\">Suggestion: </span>";
                            break;

                        // \var, \mas
                        case "\\mas":
                        case "\\var":
                            {
                                if (endTd)
                                {
                                    endTd = false;
                                    stext += "</td></tr>" + Crlf;
                                }
                                // The bracketed patterns must be replaced before the plain "\heb "
                                // pattern. Otherwise the plain pattern would consume them and the
                                // bracket would land outside the styled span.
                                txt = txt.Replace("[\\heb ", "<span class=\"hebmain\">[");
                                txt = txt.Replace("[= \\heb ", "<span class=\"hebmain\">[= ");
                                txt = txt.Replace("[-\\heb ", "<span class=\"hebmain\">[-");
                                txt = txt.Replace("(\\heb ", "<span class=\"hebmain\">(");
                                txt = txt.Replace("\\heb ", "<span class=\"hebmain\">");
                                // The mark added after each closing Hebrew span is a left-to-right
                                // mark. It stops following Latin punctuation from joining the
                                // right-to-left run. The longer closing patterns are again
                                // replaced first.
                                txt = txt.Replace("\\heb*)]", ")]</span>&#8206;");
                                txt = txt.Replace("\\heb*)", ")</span>&#8206;");
                                txt = txt.Replace("\\heb*]", "]</span>&#8206;");
                                txt = txt.Replace("\\heb*", "</span>&#8206;");
                                txt = txt.Replace("\\grk*", "</span>");
                                txt = txt.Replace("\\grk ", "<span class=\"grkmain\">");
                                switch (s_Lang)
                                {
                                    case "EN":
                                    case "":
                                        // The span class is the marker without its backslash, so
                                        // "\mas" gives class "mas" and "\var" gives class "var",
                                        // matching the styles above.
                                        stext += "      <tr><td colspan=\"3\"><span class=\"" + marker.Substring(1) + "\">" + txt + "</span></td></tr>" + Crlf;
                                        break;
                                    case "FR":
                                        stext += "      <tr><td colspan=\"3\"><span class=\"" + marker.Substring(1) + "\">" + txt + "</span></td></tr>" + Crlf;
                                        break;
                                }
                            }
                            break;

                        case "\\rat":
                            {
                                var rTitle = GetRating(txt);
                                // A rating closes the row opened by its header itself, so it does
                                // not set the open-row flag.
                                stext += "      <span title=\"" + rTitle + "\" class=\"rat\">" + txt + "</span></td></tr>" + Crlf;

                            }
                            break;

                        // \bj, \jrs, \lut, \neb, \rsv, \tob
                        case "\\bj":
                        case "\\jrs":
                        case "\\lut":
                        case "\\neb":
                        case "\\rsv":
                        case "\\tob":
                            {
                                if (endTd)
                                {
                                    endTd = false;
                                    stext += "</td></tr>" + Crlf;
                                }

                                // The marker becomes an upper-case label, so "\rsv" gives "RSV: "
                                // in its own indented row.
                                stext += "      <tr><td>&nbsp;&nbsp;&nbsp;</td><td>&nbsp;&nbsp;&nbsp;</td><td><span class=\"scr\">" + marker.Substring(1).ToUpper() + ": " + txt + "</span></td></tr>" + Crlf;
                            }
                            break;

                        // \lit-en, \lit-fr
                        case "\\lit-en":
                            {
                                // Closing markers are replaced before opening ones. That order
                                // keeps "\heb*" from being seen as the start of an opening marker.
                                txt = txt.Replace("\\heb*", "</span>&#8206;");
                                txt = txt.Replace("\\heb ", "<span class=\"heb\">");
                                txt = txt.Replace("\\grk*", "</span>");
                                txt = txt.Replace("\\grk ", "<span class=\"grk\">");
                                if (endTd)
                                {
                                    endTd = false;
                                    stext += "</td></tr>" + Crlf;
                                }
                                // Both language variants are always read, but only the one
                                // matching the UI language is written. The other is dropped.
                                if (s_Lang == "EN")
                                    stext += "      <tr><td>&nbsp;&nbsp;&nbsp;</td><td colspan=\"2\"><span class=\"lit\">" + txt + "</span></td></tr>" + Crlf;
                            }

                            break;

                        case "\\lit-fr":
                            {
                                txt = txt.Replace("\\heb*", "</span>&#8206;");
                                txt = txt.Replace("\\heb ", "<span class=\"heb\">");
                                txt = txt.Replace("\\grk*", "</span>");
                                txt = txt.Replace("\\grk ", "<span class=\"grk\">");
                                if (endTd)
                                {
                                    endTd = false;
                                    stext += "</td></tr>" + Crlf;
                                }
                                if (s_Lang == "FR")
                                    stext += "      <tr><td>&nbsp;&nbsp;&nbsp;</td><td colspan=\"2\"><span class=\"lit\">" + txt + "</span></td></tr>" + Crlf;
                            }
                            break;

                        // \rem-en, \rem-fr
                        case "\\rem-en":
                            {
                                txt = txt.Replace("\\heb*", "</span>&#8206;");
                                txt = txt.Replace("\\heb ", "<span class=\"heb\">");
                                txt = txt.Replace("\\grk*", "</span>");
                                txt = txt.Replace("\\grk ", "<span class=\"grk\">");
                                if (endTd)
                                {
                                    endTd = false;
                                    stext += "</td></tr>" + Crlf;
                                }
                                if (s_Lang == "EN")
                                    stext += "      <span class=\"rem\">" + txt + "</span></td></tr>" + Crlf;
                            }
                            break;

                        case "\\rem-fr":
                            {
                                txt = txt.Replace("\\heb*", "</span>&#8206;");
                                txt = txt.Replace("\\heb ", "<span class=\"heb\">");
                                txt = txt.Replace("\\grk*", "</span>");
                                txt = txt.Replace("\\grk ", "<span class=\"grk\">");
                                if (endTd)
                                {
                                    endTd = false;
                                    stext += "</td></tr>" + Crlf;
                                }
                                if (s_Lang == "FR")
                                    stext += "      <span class=\"rem\">" + txt + "</span></td></tr>" + Crlf;
                            }
                            break;

                        // \sug-en, \sug-fr
                        case "\\sug-en":
                            {
                                txt = txt.Replace("\\heb*", "</span>&#8206;");
                                txt = txt.Replace("\\heb ", "<span class=\"heb\">");
                                txt = txt.Replace("\\grk*", "</span>");
                                txt = txt.Replace("\\grk ", "<span class=\"grk\">");
                                if (endTd)
                                {
                                    endTd = false;
                                    stext += "</td></tr>" + Crlf;
                                }
                                if (s_Lang == "EN")
                                    stext += "      <span class=\"sug\">" + txt + "</span></td></tr>" + Crlf;
                            }
                            break;

                        case "\\sug-fr":
                            {
                                txt = txt.Replace("\\heb*", "</span>&#8206;");
                                txt = txt.Replace("\\heb ", "<span class=\"heb\">");
                                txt = txt.Replace("\\grk*", "</span>");
                                txt = txt.Replace("\\grk ", "<span class=\"grk\">");
                                if (endTd)
                                {
                                    endTd = false;
                                    stext += "</td></tr>" + Crlf;
                                }
                                if (s_Lang == "FR")
                                    stext += "      <span class=\"sug\">" + txt + "</span></td></tr>" + Crlf;
                            }
                            break;
                    }
                }
            }
            stext += "    </table>" + Crlf;
            stext += "  </body>" + Crlf;
            stext += "</html>" + Crlf;

            return stext;
        }

        #endregion

        private void MenuSettingsWord_Click(Object sender, EventArgs e)
        {
            FontDialog fdlg = new FontDialog();
            fdlg.ShowColor = true;
            fdlg.Font = _fItemFont;
            fdlg.Color = _fItemColor;
            // A font the dialog rejects is reported and treated as Cancel, so no settings change.
            if (SafeShowFontDialog(fdlg) !=      //  FontDialog exceptions: ArgumentException - The selected font is for a non-supported character set or The selected font is not a TrueType font.
                DialogResult.Cancel)
            {
                // get the selected interlinear font
                if (!_fItemFont.Equals(fdlg.Font))
                {
                    _fItemFont = fdlg.Font;
                    switch (_fText.InternalValue)
                    {
                        case "HEB":
                        case "ARM":
                            SearchModule.gHebrewFont = fdlg.Font;
                            break;
                        case "BYZ":
                        case "GRK":
                        case "LXX":
                        case "DC":
                            SearchModule.gGreekFont = fdlg.Font;
                            break;
                        case "SYR":
                            SearchModule.gSyriacFont = fdlg.Font;
                            break;
                    }
                }
                // The colour is applied even when the font is unchanged, and the chapter is then
                // redrawn.
                _fItemColor = fdlg.Color;
                this.DisplayChapterIfVisible();
            }
        }

        private DialogResult SafeShowFontDialog(FontDialog dialog)
        {
            try
            {
                return dialog.ShowDialog();
            }
            catch (System.ArgumentException)
            {
                string message = string.Format(Localizer.Str("{0} is not a TrueType font and can't be used"), dialog.Font.Name);
                Alert.Show(message, Localizer.Str("Paratext"), AlertButtons.OK, AlertLevel.Warning);
                return DialogResult.Cancel;
            }
        }

        private void MenuSettingsTransliteration_Click(Object sender, EventArgs e)
        {
            FontDialog fdlg = new FontDialog();
            fdlg.ShowColor = true;
            fdlg.Font = _fTransFont;
            fdlg.Color = _fTransColor;
            if (SafeShowFontDialog(fdlg) != DialogResult.Cancel)
            {
                if (!_fTransFont.Equals(fdlg.Font))
                {
                    _fTransFont = fdlg.Font;
                }
                _fTransColor = fdlg.Color;
                this.DisplayChapterIfVisible();
            }
        }
        #endregion
    }
}
