/*
 * Colours word elements in the main and alternate interlinear web views, saves and restores the
 * window's display settings, fills the word-info status strip, and opens note and
 * textual-commentary pop-ups near the last click. Word keys are strings whose first character is a
 * word type. The rest is an index into the SLT display lists, optionally followed by a comma and a
 * second number. DisplayWordInfo, ShowNotes, ShowTC and GetSLTItem each parse that format.
 * LoadSettings and SaveSettings handle the same settings keys, and LoadSettings substitutes
 * defaults for zero, empty-colour or null stored values.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using SIL.Scripture;
using quavitra;
using NetLoc;
using Paratext.Base.ParatextWindows;
using Paratext.Checking;
using Paratext.Data;
using Paratext.Data.Languages;
using Paratext.Data.Repository;
using Paratext.Data.Users;
using Paratext.EditMenu;
using PtxUtils;
using PtxUtils.Extensions;
using PtxUtils.UI;
using Paratext.Properties;

namespace Paratext.SourceLanguageTools
{
    public partial class SLTInterlinear : ParatextWindowWithMenus, IHandleListSelection, IZoomable
    {
        #region Properties specific to SLT

        /// <summary>
        /// Colours the main view's element whose id equals _fCurrentKey. If the key is also
        /// selected it uses the highlight-select colour, otherwise the plain highlight colour. Both
        /// colours come from LoadSettings, where they share a theme default. The work is queued
        /// through webINT.Perform.
        /// </summary>
        private void HighlightKey(bool tScroll = false)
        {
            // Without a loaded document nothing is queued, so the status bar is not refreshed
            // either.
            if (webINT.DocumentHTML == null)
            {
                return;
            }

            //Do this last
            webINT.Perform(() =>
            {
                try
                {
                    var tElement = webINT.DocumentHTML.GetElementByID(_fCurrentKey);
                    // A null selection list leaves the element uncoloured, but the status bar
                    // update after the try still runs.
                    if (tElement != null && _fSelectedKeys != null)
                    {
                        if (_fSelectedKeys.IndexOf(_fCurrentKey) > -1)
                        {
                            tElement.style.SetBackgroundColor(modSLT.Color2RGB(_fHighlightSelectColor));
                        }
                        else
                        {
                            tElement.style.SetBackgroundColor(modSLT.Color2RGB(_fHighlightColor));
                        }
                        if (tScroll)
                        {
                            // Passing true aligns the element with the top of the visible area.
                            tElement.scrollIntoView(true);
                        }
                    }
                }
                catch (Exception)
                {
                }
                // Sits outside the try, so it runs even when the element is missing or a DOM call
                // throws.
                UpdateStatusBar();
            });
        }


        /// <summary>
        /// Alternate-view counterpart of HighlightKey, working from _fCurrentKeyAlternate and
        /// _fSelectedKeysAlternate.
        /// </summary>
        private void HighlightKeyAlternate(bool tScroll = false)
        {
            if (webINTAlternate.DocumentHTML == null)
            {
                return;
            }

            //Do this last
            webINTAlternate.Perform(() =>
            {
                try
                {
                    // Returning here leaves the whole lambda. Unlike HighlightKey, a null key or
                    // selection list therefore also skips UpdateStatusBar.
                    if (_fCurrentKeyAlternate == null)
                    {
                        return;
                    }

                    if (_fSelectedKeysAlternate == null)
                    {
                        return;
                    }

                    var tElement = webINTAlternate.DocumentHTML.GetElementByID(_fCurrentKeyAlternate);
                    if (tElement != null)
                    {
                        if (_fSelectedKeysAlternate.IndexOf(_fCurrentKeyAlternate) > -1)
                        {
                            tElement.style.SetBackgroundColor(modSLT.Color2RGB(_fHighlightSelectColor));
                        }
                        else
                        {
                            tElement.style.SetBackgroundColor(modSLT.Color2RGB(_fHighlightColor));
                        }
                        if (tScroll)
                        {
                            tElement.scrollIntoView(true);
                        }
                    }
                }
                catch (Exception)
                {
                }
                UpdateStatusBar();
            });
        }


        /// <summary>
        /// Paints every selected key's element in the main view with _fSelectColor. Unlike the
        /// highlight methods, this runs at once rather than through Perform. A null or empty
        /// selection returns before the status bar is refreshed.
        /// </summary>
        private void SelectKeys(bool tScroll = false)
        {
            if (_fSelectedKeys == null || _fSelectedKeys.Count <= 0)
            {
                return;
            }
            try
            {
                // The query is deferred, so each GetElementByID call happens during the foreach
                // and inside the try. Keys with no matching element are dropped.
                var tElements = from tKey in _fSelectedKeys
                                let element = webINT.DocumentHTML.GetElementByID(tKey)
                                where element != null
                                select element;

                foreach (var element in tElements)
                {
                    element.style.SetBackgroundColor(modSLT.Color2RGB(_fSelectColor));
                    if (tScroll)
                    {
                        // With several elements, each one is scrolled to in turn, so the last one
                        // found ends up at the top.
                        element.scrollIntoView(true);
                    }
                }
            }
            catch (Exception)
            {
            }

            UpdateStatusBar();
        }
        /// <summary>
        /// Alternate-view counterpart of SelectKeys, with the same early return and the same
        /// deferred lookups.
        /// </summary>
        private void SelectKeysAlternate(bool tScroll = false)
        {
            if (_fSelectedKeysAlternate == null || _fSelectedKeysAlternate.Count <= 0)
            {
                return;
            }
            try
            {
                var tElements = from tKey in _fSelectedKeysAlternate
                                let element = webINTAlternate.DocumentHTML.GetElementByID(tKey)
                                where element != null
                                select element;

                foreach (var element in tElements)
                {
                    element.style.SetBackgroundColor(Paratext.SourceLanguageTools.modSLT.Color2RGB(_fSelectColor));
                    if (tScroll)
                    {
                        element.scrollIntoView(true);
                    }
                }
            }
            catch (Exception)
            {
            }

            UpdateStatusBar();
        }



        /// <summary>
        /// Save the settings for this object
        /// </summary>
        public void SaveSettings()
        {
            // Fonts come from the shared SearchModule fields. Colours and view strings come from
            // this window's fields. The remaining flags are read straight from menu check states.
            Settings s = Settings.Default;
            s.SLTGreekFont = SearchModule.gGreekFont;
            s.SLTHebrewFont = SearchModule.gHebrewFont;
            s.SLTSyriacFont = SearchModule.gSyriacFont;
            s.SLTGreekLemmaFont = SearchModule.gGreekLemmaFont;
            s.SLTHebrewLemmaFont = SearchModule.gHebrewLemmaFont;
            s.SLTSyriacLemmaFont = SearchModule.gSyriacLemmaFont;
            s.SLTStandardFont = SearchModule.gStandardFont;


            // Narrowed to UInt16 for storage. LoadSettings assigns the stored value back without a
            // cast.
            s.SLTShowTagElements = (UInt16)_fFormElements;

            s.SLTDistance = _fDistance;

            s.SLTItemColor = _fItemColor;
            s.SLTTransColor = _fTransColor;
            s.SLTLemmaColor = _fLemmaColor;
            s.SLTFormColor = _fFormColor;
            s.SLTGlossColor = _fGlossColor;
            s.SLTGloss2Color = _fGloss2Color;
            s.SLTHighlightColor = _fHighlightColor;
            s.SLTHighlightSelectColor = _fHighlightSelectColor;
            s.SLTSelectColor = _fSelectColor;
            s.SLTCallerColor = _fCallerColor;

            s.SLTViewInterlinearARM = _fViewInterlinearArm;
            s.SLTViewInterlinearHEB = _fViewInterlinearHeb;
            s.SLTViewInterlinearGRK = _fViewInterlinearGrk;
            s.SLTViewInterlinearLXX = _fViewInterlinearLxx;
            s.SLTViewInterlinearSYR = _fViewInterlinearSyr;

            // For these options the menu items' Checked state is the only record kept, so they
            // must be in sync before saving.
            s.SLTViewFullChapter = MenuViewShowFullChapter.Checked;

            s.SLTUseByzantineText = MenuViewUseByzantineText.Checked;

            s.SLTSplitOleYored = MenuViewCantillationSplitOleYored.Checked;
            s.SLTSplitAtnah = MenuViewCantillationSplitAtnah.Checked;
            s.SLTSplitSegoltaAndShalshelet = MenuViewCantillationSplitSegoltaAndShalshelet.Checked;
            s.SLTSplitZaqefParvum = MenuViewCantillationSplitZaqefParvum.Checked;
            s.SLTSplitZaqefMagnum = MenuViewCantillationSplitZaqefMagnum.Checked;
            s.SLTSplitRevia = MenuViewCantillationSplitRevia.Checked;
            s.SLTSplitTifha = MenuViewCantillationSplitTifha.Checked;

            s.SLTUseTABs = MenuViewCantillationUseTabs.Checked;

            s.SLTViewToolbar = MenuViewCantillationToolbar.Checked;

            s.SLTViewWordInfo = MenuViewWordInfo.Checked;

            // Writes everything at once, after every field has been copied.
            s.SafeSave();
        }
        /// <summary>
        /// Load the settings for this object
        /// </summary>
        public void LoadSettings()
        {
            // Reads the keys that SaveSettings writes and replaces unset values with defaults. It
            // also pushes loaded state into the status-strip labels, menu items, toolbar buttons
            // and the toolbar's and status strip's visibility.
            Settings s = Settings.Default;
            _fFormElements = s.SLTShowTagElements;
            _fDistance = s.SLTDistance;
            // Zero means never stored. For example, fresh settings with both values at 0 end with
            // _fFormElements 2 and _fDistance 3.
            if (_fFormElements == 0)
            {
                _fFormElements = 2;
            }
            if (_fDistance == 0)
            {
                _fDistance = 3;
            }
            _fHighlightColor = s.SLTHighlightColor;
            // default(Color) is Color.Empty, meaning no colour was stored. The highlight, select
            // and caller colours fall back to current theme colours, and the remaining colours
            // fall back to fixed named colours.
            if (_fHighlightColor == default(Color))
            {
                _fHighlightColor = Base.Themes.ThemeEx.GetColor(Paratext.Data.Themes.Theme.Current, "background_dark_yellow");
            }
            _fHighlightSelectColor = s.SLTHighlightSelectColor;
            if (_fHighlightSelectColor == default(Color))
            {
                _fHighlightSelectColor = Base.Themes.ThemeEx.GetColor(Paratext.Data.Themes.Theme.Current, "background_dark_yellow");
            }
            _fSelectColor = s.SLTSelectColor;
            if (_fSelectColor == default(Color))
            {
                _fSelectColor = Base.Themes.ThemeEx.GetColor(Paratext.Data.Themes.Theme.Current, "background_light_yellow");
            }
            _fCallerColor = s.SLTCallerColor;
            if (_fCallerColor == default(Color))
            {
                _fCallerColor = Base.Themes.ThemeEx.GetColor(Paratext.Data.Themes.Theme.Current, "text_guess");
            }
            _fItemColor = s.SLTItemColor;
            if (_fItemColor == default(Color))
            {
                _fItemColor = Color.DarkBlue;
            }
            _fTransColor = s.SLTTransColor;
            if (_fTransColor == default(Color))
            {
                _fTransColor = Color.Brown;
            }
            _fLemmaColor = s.SLTLemmaColor;
            if (_fLemmaColor == default(Color))
            {
                _fLemmaColor = Color.Purple;
            }
            _fFormColor = s.SLTFormColor;
            if (_fFormColor == default(Color))
            {
                _fFormColor = Color.DarkGreen;
            }
            _fGlossColor = s.SLTGlossColor;
            if (_fGlossColor == default(Color))
            {
                _fGlossColor = Color.Teal;
            }
            _fGloss2Color = s.SLTGloss2Color;
            if (_fGloss2Color == default(Color))
            {
                _fGloss2Color = Color.Brown;
            }
            // The word-info labels take their text colours from the loaded lemma, form and gloss
            // colours.
            slLemmas.ForeColor = _fLemmaColor;
            slForms.ForeColor = _fFormColor;
            slGlosses.ForeColor = _fGlossColor;

            // Each split option sets both the menu item and its toolbar button, so the two start
            // out matching.
            if (s.SLTSplitOleYored)
            {
                MenuViewCantillationSplitOleYored.Checked = true;
                btnOleYored.Checked = true;
            }
            else
            {
                MenuViewCantillationSplitOleYored.Checked = false;
                btnOleYored.Checked = false;
            }
            if (s.SLTSplitAtnah)
            {
                MenuViewCantillationSplitAtnah.Checked = true;
                btnAtnah.Checked = true;
            }
            else
            {
                MenuViewCantillationSplitAtnah.Checked = false;
                btnAtnah.Checked = false;
            }
            if (s.SLTSplitSegoltaAndShalshelet)
            {
                MenuViewCantillationSplitSegoltaAndShalshelet.Checked = true;
                btnSegolta.Checked = true;
            }
            else
            {
                MenuViewCantillationSplitSegoltaAndShalshelet.Checked = false;
                btnSegolta.Checked = false;
            }
            if (s.SLTSplitZaqefParvum)
            {
                MenuViewCantillationSplitZaqefParvum.Checked = true;
                btnZaqefParvum.Checked = true;
            }
            else
            {
                MenuViewCantillationSplitZaqefParvum.Checked = false;
                btnZaqefParvum.Checked = false;
            }
            if (s.SLTSplitZaqefMagnum)
            {
                MenuViewCantillationSplitZaqefMagnum.Checked = true;
                btnZaqefMagnum.Checked = true;
            }
            else
            {
                MenuViewCantillationSplitZaqefMagnum.Checked = false;
                btnZaqefMagnum.Checked = false;
            }
            if (s.SLTSplitRevia)
            {
                MenuViewCantillationSplitRevia.Checked = true;
                btnRevia.Checked = true;
            }
            else
            {
                MenuViewCantillationSplitRevia.Checked = false;
                btnRevia.Checked = false;
            }
            if (s.SLTSplitTifha)
            {
                MenuViewCantillationSplitTifha.Checked = true;
                btnTifha.Checked = true;
            }
            else
            {
                MenuViewCantillationSplitTifha.Checked = false;
                btnTifha.Checked = false;
            }


            if (s.SLTUseTABs)
            {
                MenuViewCantillationUseTabs.Checked = true;
            }
            else
            {
                MenuViewCantillationUseTabs.Checked = false;
            }

            // The toolbar's visibility follows the same saved flag as its menu item.
            if (s.SLTViewToolbar)
            {
                MenuViewCantillationToolbar.Checked = true;
                toolCantillation.Visible = true;
            }
            else
            {
                MenuViewCantillationToolbar.Checked = false;
                toolCantillation.Visible = false;
            }

            // The word-info option shows or hides the whole status strip that holds slLemmas,
            // slForms and slGlosses.
            if (s.SLTViewWordInfo)
            {
                MenuViewWordInfo.Checked = true;
                StatusStrip1.Visible = true;
            }
            else
            {
                MenuViewWordInfo.Checked = false;
                StatusStrip1.Visible = false;
            }

            MenuViewShowFullChapter.Checked = s.SLTViewFullChapter;

            // The Byzantine option is offered only when a text named "BYZ" is present. Otherwise
            // it is unchecked and hidden, so a later SaveSettings stores false.
            if (ScrTextCollection.IsPresent("BYZ"))
            {
                MenuViewUseByzantineText.Visible = true;
                MenuViewUseByzantineText.Enabled = true;
                MenuViewUseByzantineText.Checked = s.SLTUseByzantineText;
            }
            else
            {
                MenuViewUseByzantineText.Checked = false;
                MenuViewUseByzantineText.Enabled = false;
                MenuViewUseByzantineText.Visible = false;
            }

            // Fonts are created only when null, so fonts already set on the shared SearchModule
            // fields are kept. If a constructor throws, the rest of this block is skipped,
            // including the gloss font assignments.
            try
            {
                if (SearchModule.gStandardFont == null) SearchModule.gStandardFont = new Font("Arial", 10.0f);
                if (SearchModule.gHebrewFont == null) SearchModule.gHebrewFont = new Font("SBL Hebrew", 16.0f);
                if (SearchModule.gHebrewLemmaFont == null) SearchModule.gHebrewLemmaFont = new Font("SBL Hebrew", 16.0f);
                if (SearchModule.gGreekFont == null) SearchModule.gGreekFont = new Font("SBL Greek", 12.0f);
                if (SearchModule.gGreekLemmaFont == null) SearchModule.gGreekLemmaFont = new Font("SBL Greek", 12.0f);
                if (_fTransFont == null) _fTransFont = new Font("Charis SIL", 10.0f);
                _fGlossFont = SearchModule.gStandardFont;
                _fGloss2Font = SearchModule.gStandardFont;
            }
            catch (Exception)
            {
            }
            // Any font still null after the block above gets Arial 10 here.
            if (SearchModule.gStandardFont == null) SearchModule.gStandardFont = new Font("Arial", 10.0f);
            if (SearchModule.gHebrewFont == null) SearchModule.gHebrewFont = new Font("Arial", 10.0f);
            if (SearchModule.gHebrewLemmaFont == null) SearchModule.gHebrewLemmaFont = new Font("Arial", 10.0f);
            if (SearchModule.gGreekFont == null) SearchModule.gGreekFont = new Font("Arial", 10.0f);
            if (SearchModule.gGreekLemmaFont == null) SearchModule.gGreekLemmaFont = new Font("Arial", 10.0f);
            if (_fTransFont == null) _fTransFont = new Font("Arial", 10.0f);

            // A view string that was never stored becomes "0,0,0,0,0,", and a stored string is
            // used unchanged.
            _fViewInterlinearArm = s.SLTViewInterlinearARM;
            if (_fViewInterlinearArm == null) _fViewInterlinearArm = "0,0,0,0,0,";
            _fViewInterlinearHeb = s.SLTViewInterlinearHEB;
            if (_fViewInterlinearHeb == null) _fViewInterlinearHeb = "0,0,0,0,0,";
            _fViewInterlinearGrk = s.SLTViewInterlinearGRK;
            if (_fViewInterlinearGrk == null) _fViewInterlinearGrk = "0,0,0,0,0,";
            _fViewInterlinearLxx = s.SLTViewInterlinearLXX;
            if (_fViewInterlinearLxx == null) _fViewInterlinearLxx = "0,0,0,0,0,";
            _fViewInterlinearSyr = s.SLTViewInterlinearSYR;
            if (_fViewInterlinearSyr == null) _fViewInterlinearSyr = "0,0,0,0,0,";
        }
        /// <summary>
        /// Fills the status-strip labels for one key. Keys shorter than six characters, or a null
        /// SLT or key, leave the labels as they were. An unparsable index clears them, and an index
        /// past DisplayLTG leaves them unchanged. For example, "W00012" gives type W and index 12,
        /// while "L00012,2" gives type L, index 12 and position 2.
        /// </summary>
        private void DisplayWordInfo(SLT tSLT, string tKey)
        {
            if (tSLT == null)
            {
                //Error
                return;
            }
            if (tKey == null)
            {
                //Error
                return;
            }
            if (tKey.Length < 6)
            {
                //Error
                return;
            }
            // The type is taken before the canonical check, which can override it.
            string tWordType = tKey.Substring(0, 1);
            //Determine if reference is canonical
            if (!tSLT.Reference.IsDefault)
            {
                // The check only applies when the SLT has a non-default reference. A non-canonical
                // book forces type Q, which clears the panel below.
                if (!Canon.IsCanonical(tSLT.Reference.BookNum))
                {
                    tWordType = "Q";
                }
            }
            if (tWordType == "N" || tWordType == "X" || tWordType == "C" || tWordType == "Q")
            {
                slLemmas.Text = "";
                slForms.Text = "";
                slGlosses.Text = "";
                return;
            }
            int tIndex;
            int tPosition = 0;
            // Drops the type character, leaving either "index" or "index,position".
            tKey = tKey.Substring(1);
            try
            {
                if (tKey.IndexOf(",") > -1)
                {
                    var tFields = tKey.Split(',');
                    tIndex = Convert.ToInt32(tFields[0]);
                    tPosition = Convert.ToInt32(tFields[1]);
                }
                else
                {
                    tIndex = Convert.ToInt32(tKey);
                }
            }
            catch (Exception)
            {
                // Any conversion failure, such as a non-numeric index or a missing second field,
                // becomes -1 and clears the panel.
                tIndex = -1;
            }
            if (tIndex == -1)
            {
                slLemmas.Text = "";
                slForms.Text = "";
                slGlosses.Text = "";
                return;
            }
            // An index at or beyond DisplayLTG.Count falls through with no branch taken, so the
            // labels keep their previous text.
            if (tIndex < tSLT.DisplayLTG.Count)
            {
                string tWord = tSLT.DisplayLTG[tIndex];
                if (tWord.Length > 0)
                {
                    // The first character of the record is dropped before the fields are split.
                    tWord = tWord.Substring(1);
                }
                // After splitting on '|', field 0 is the lemma, field 1 the form tags and field 2
                // the gloss. Fields 3 and 4 are only used when at least five fields exist.
                var tLTG = tWord.Split("|".ToCharArray());
                //Show  Word Info Panel
                if (tWordType == "W" || tWordType == "T" || tWordType == "G")
                {
                    // Types W, T and G fill all three labels from the whole record.
                    slLemmas.Text = SearchModule.RemoveBrackets(tLTG[0]);
                    if (tLTG.Length >= 5)
                    {
                        if (tLTG[3] != "")
                        {
                            // Dots become spaces, so "a.b" is shown as " | a b" after the lemma.
                            slLemmas.Text += " | " + tLTG[3].Replace(".", " ");
                        }
                    }
                    if (tLTG.Length >= 2)
                    {
                        string tTemp = tLTG[1];
                        tTemp = SearchModule.RemoveBrackets(tTemp);
                        // NT Greek forms are shown with 'x' replaced by '-'. Other texts split the
                        // form on '+' and expand each part through TagAnalysis. For example,
                        // "p1+p2" becomes the two analyses joined by " + ".
                        if (TextSourceEx.IsNTGreek(_fText))
                        {
                            tTemp = tTemp.Replace("x", "-");
                            slForms.Text = tTemp;
                        }
                        else
                        {
                            string[] tParts = tTemp.Split("+".ToCharArray());
                            tTemp = "";
                            foreach (var tPart in tParts)
                            {
                                if (tTemp != "")
                                {
                                    tTemp += " + ";
                                }
                                tTemp += _fSLT.SearchModule.TagAnalysis(_fText, tPart, " ");
                            }
                            slForms.Text = tTemp;
                        }
                    }
                    else
                    {
                        slForms.Text = "";
                    }
                    if (tLTG.Length >= 3)
                    {
                        string tGloss = SearchModule.RemoveBrackets(tLTG[2]);
                        if (!String.IsNullOrEmpty(tGloss))
                        {
                            tGloss = tGloss.Replace(".", " ");
                        }
                        if (tLTG.Length >= 5)
                        {
                            if (tLTG[4] != "")
                            {
                                tGloss = tGloss + " | " + tLTG[4].Replace(".", " ");
                            }
                        }
                        // Wraps the gloss in U+201C and U+201D curly quotes, with a U+200E
                        // left-to-right mark inside each. The marks keep the quotes from being
                        // reordered against right-to-left text.
                        tGloss = char.ConvertFromUtf32(Convert.ToInt32("201c", 16)) + "\u200E" + tGloss + "\u200E" + char.ConvertFromUtf32(Convert.ToInt32("201d", 16));
                        slGlosses.Text = tGloss;
                    }
                    else
                    {
                        slGlosses.Text = "";
                    }
                }
                else if (tWordType == "L")
                {
                    // Type L shows one part of a compound lemma, chosen by the 1-based position.
                    // For example, lemma "a+b" at position 2 shows "b". The gloss label is
                    // cleared.
                    string tLemma = tLTG[0];
                    bool tCompound = tLemma.IndexOf('+') > -1;
                    if (tCompound)
                    {
                        string[] tParsedLemmas = tLemma.Split('+');
                        tLemma = tParsedLemmas[tPosition - 1];
                    }
                    slLemmas.Text = SearchModule.RemoveBrackets(tLemma);
                    if (tLTG.Length >= 2)
                    {
                        string tTemp = tLTG[1];
                        // The form is split by position only when the lemma was compound and the
                        // form also contains '+'.
                        if (tCompound && tTemp.IndexOf('+') > -1)
                        {
                            string[] tParsedForms = tTemp.Split('+');
                            tTemp = tParsedForms[tPosition - 1];
                        }
                        tTemp = SearchModule.RemoveBrackets(tTemp);
                        if (TextSourceEx.IsNTGreek(_fText))
                        {
                            tTemp = tTemp.Replace("x", "-");
                        }
                        else
                        {
                            tTemp = _fSLT.SearchModule.TagAnalysis(_fText, tTemp, " ");
                        }
                        slForms.Text = tTemp;
                    }
                    else
                    {
                        slForms.Text = "";
                    }
                    slGlosses.Text = "";
                }
                else if (tWordType == "F")
                {
                    // Type F shows only the form and clears the lemma and gloss labels. For texts
                    // other than NT Greek, any '+' form is split by position even if the lemma is
                    // not compound.
                    slLemmas.Text = "";
                    if (tLTG.Length >= 2)
                    {
                        string tTemp = tLTG[1];
                        tTemp = SearchModule.RemoveBrackets(tTemp);
                        if (TextSourceEx.IsNTGreek(_fText))
                        {
                            tTemp = tTemp.Replace("x", "-");
                            slForms.Text = tTemp;
                        }
                        else
                        {
                            if (tTemp.IndexOf('+') > -1)
                            {
                                string[] tParsedForms = tTemp.Split('+');
                                tTemp = tParsedForms[tPosition - 1];
                            }
                            slForms.Text = _fSLT.SearchModule.TagAnalysis(_fText, tTemp, " ");
                        }
                    }
                    slGlosses.Text = "";
                }
            }
        }

        /// <summary>
        /// Opens a pop-up for a footnote (type "f") or cross reference (type "x"). The number after
        /// the comma in the current key selects the record starting with "{n}". For example, key
        /// "W00012,3" matches the record "{3}text", and "text" is formatted into the pop-up. Any
        /// other type searches an empty list and shows nothing.
        /// </summary>
        private void ShowNotes(SLT tSLT, string tType, bool tAlternate = false)
        {
            var tAbsoluteClickPosition = modSLT.gAbsoluteClickPosition;
            string tCurrentKey = tAlternate ? _fCurrentKeyAlternate : _fCurrentKey;

            // Keys without a comma carry no note number, so nothing is shown and any existing
            // pop-up stays open.
            if (tCurrentKey.IndexOf(",") <= -1) return;
            string[] tSplit = tCurrentKey.Split(new[] { ',' });
            string tIndex = tSplit[1];
            if (_fCurrentNoteForm != null)
            {
                // The previous pop-up is disposed before searching, so at most one is open. It
                // closes even when no record matches.
                _fCurrentNoteForm.Dispose();
            }
            string tNoteIndex = "{" + tIndex + "}";
            List<string> tList = new List<string>();
            switch (tType)
            {
                case "x":
                    tList = tSLT.DisplayCrossReferences;
                    break;
                case "f":
                    tList = tSLT.DisplayNotes;
                    break;
            }
            foreach (string tRecord in tList)
            {
                string tRecordNew = tRecord;
                // IndexOf returning 0 means the record starts with "{n}". Because the closing
                // brace is part of the prefix, "{3}" does not match "{31}".
                if (tRecordNew.IndexOf(tNoteIndex) == 0)
                {
                    tRecordNew = tRecordNew.Substring(tNoteIndex.Length);
                    string tHTML = FormatNote(tRecordNew);

                    var tNoteForm = new NoteForm();
                    _fCurrentNoteForm = tNoteForm;

                    int tLeft;
                    int tTop;

                    tNoteForm.webNOTE.LoadDocument(tHTML);

                    // Places the pop-up 20 pixels right of and below the last click position.
                    // These values are provisional until AdjustNoteForm runs.
                    tLeft = tAbsoluteClickPosition.X + 20;
                    tTop = tAbsoluteClickPosition.Y + 20;

                    tNoteForm.Left = tLeft;
                    tNoteForm.Top = tTop;
                    tNoteForm.Text = Localizer.Str("Apparatus");

                    // Navigation from links inside the note is routed to Note_BeforeNavigate.
                    tNoteForm.webNOTE.BeforeNavigate += Note_BeforeNavigate;

                    // Sizing needs the rendered text, so it is queued through Perform after
                    // LoadDocument rather than done now.
                    tNoteForm.webNOTE.Perform(() => AdjustNoteForm(tNoteForm, tTop, tLeft));

                    tNoteForm.Show();

                    // Only the first matching record is shown.
                    return;
                }
            }
        }

        /// <summary>
        /// Sizes a pop-up to its text and keeps it on screen. The form height becomes the text
        /// range's top plus its height plus 50, capped at the working-area height minus 100. For
        /// example, with a working width of 1920, a left of 1700 and a width of 400, the form is
        /// flipped to 1700 - 400 - 20 = 1280.
        /// </summary>
        private void AdjustNoteForm(NoteForm tNoteForm, int tTop, int tLeft)
        {
            var body = tNoteForm.webNOTE.HtmlDocument2.GetBody();
            IHTMLBodyElement bodyElement = ((IHTMLBodyElement)body);
            IHTMLTxtRange txtRange = bodyElement.createTextRange();
            IHTMLTextRangeMetrics textRangeMetrics = (IHTMLTextRangeMetrics)txtRange;
            int txtEnd = textRangeMetrics.boundingHeight;

            int txtFromTop = textRangeMetrics.boundingTop;
            int textHeight = txtEnd + txtFromTop;

            tNoteForm.Height = Math.Min(textHeight + 50, Screen.FromControl(this).WorkingArea.Height - 100);

            if (tLeft + tNoteForm.Width > Screen.FromControl(this).WorkingArea.Width)
            {
                tLeft -= tNoteForm.Width;
                tLeft -= 20;
            }
            // Vertical overflow flips the form above the click point, with a 30-pixel gap.
            if (tTop + tNoteForm.Height > Screen.FromControl(this).WorkingArea.Height)
            {
                tTop -= tNoteForm.Height;
                tTop -= 30;
            }

            // Clamping to 0 keeps a flipped form from starting off the top or left edge.
            if (tTop < 0) tTop = 0;
            if (tLeft < 0) tLeft = 0;

            tNoteForm.Left = tLeft;
            tNoteForm.Top = tTop;
        }

        /// <summary>
        /// Opens the Hebrew textual commentary for the current key. The number after the comma is
        /// the verse passed to SLT.GetVerseTC with the whole commentary text from tSLT.GetTC. It
        /// reuses the NoteForm placement and AdjustNoteForm sizing that ShowNotes uses, but
        /// attaches no navigation handler.
        /// </summary>
        private void ShowTC(SLT tSLT, bool tAlternate = false)
        {
            NoteForm tNoteForm;
            int tTop;
            int tLeft;

            var tAbsoluteClickPosition = modSLT.gAbsoluteClickPosition;

            string tCurrentKey;
            if (tAlternate)
            {
                tCurrentKey = _fCurrentKeyAlternate;
            }
            else
            {
                tCurrentKey = _fCurrentKey;
            }

            if (tCurrentKey.IndexOf(",") > -1)
            {
                string[] tSplit = tCurrentKey.Split(new[] { ',' });
                string tRefTC = tSplit[1];
                if (_fCurrentNoteForm != null)
                {
                    _fCurrentNoteForm.Dispose();
                }

                string tTC = tSLT.GetTC;
                // Convert.ToInt32 throws when the second field is not numeric, and nothing here
                // catches it.
                var tTCVerse = SLT.GetVerseTC(tTC, Convert.ToInt32(tRefTC));
                string tHTML = FormatTC(tTCVerse);

                tNoteForm = new NoteForm();
                _fCurrentNoteForm = tNoteForm;

                tNoteForm.webNOTE.LoadDocument(tHTML);

                tLeft = tAbsoluteClickPosition.X + 20;
                tTop = tAbsoluteClickPosition.Y + 20;

                tNoteForm.Left = tLeft;
                tNoteForm.Top = tTop;
                tNoteForm.Text = Localizer.Str("Hebrew Textual Commentary (HOTTP)");

                tNoteForm.webNOTE.Perform(() => AdjustNoteForm(tNoteForm, tTop, tLeft));

                tNoteForm.Show();
            }
        }


        #endregion

        #region Private helper members

        /// <summary>
        /// Maps each selected key to an item lazily, so the mapping is redone every time the
        /// sequence is enumerated.
        /// </summary>
        IEnumerable<SLTItem> SelectedItems => _fSelectedKeys.Select(key => GetSLTItem(key));

        /// <summary>
        /// Returns up to five words before index.
        /// </summary>
        private string ContextBefore(int index)
        {
            // Walks backwards from index-1 until it has five words, reaches the list start, or
            // meets a "\v" entry. Inserting at position 0 keeps reading order. For example, index
            // 10 with no verse marker yields "w5 w6 w7 w8 w9 ", with a trailing space.
            StringBuilder tContextBefore = new StringBuilder();
            for (int i = index - 1; i >= 0 && _fSLT.DisplayWord[i] != "\\v" && i >= index - 5; i--)
            {
                tContextBefore.Insert(0, GetSLTItem(i).Word + " ");
            }
            return tContextBefore.ToString();
        }

        /// <summary>
        /// Returns up to five words after index.
        /// </summary>
        private string ContextAfter(int index)
        {
            StringBuilder tContextAfter = new StringBuilder();
            // Mirrors ContextBefore going forwards. Each word is preceded by a space, so index 10
            // yields " w11 w12 w13 w14 w15".
            for (int i =index + 1; i < _fSLT.DisplayWord.Count && _fSLT.DisplayWord[i] != "\\v" && i <= index + 5; i++)
            {
                tContextAfter.Append(" ").Append(GetSLTItem(i).Word);

            }
            return tContextAfter.ToString();
        }

        /// <summary>
        /// Return true if the selection consists of contiguous strings.
        /// </summary>
        private bool IsSelectionContiguous
        {
            get
            {
                // An empty or missing selection counts as not contiguous.
                if (_fSelectedKeys == null || _fSelectedKeys.Count == 0)
                {
                    return false;
                }

                int last = -1;
                // Sorting by index makes selection order irrelevant. For example, keys for 7, 5
                // and 6 sort to 5, 6, 7 and pass, while 5 and 7 fail. A duplicated index also
                // fails, because it is not last + 1.
                var items = _fSelectedKeys.Select(k => GetSLTItem(k)).OrderBy(slt => slt.Index).ToList();
                for (int i = 0; i < items.Count; i++)
                {
                    var slt = items[i];
                    if (i != 0 && slt.Index != last + 1)
                    {
                        return false;
                    }
                    last = slt.Index;
                }
                return true;
            }
        }

        /// <summary>
        /// Drops the type character and anything from the comma onward. For example, "W00012,3"
        /// resolves to index 12. A non-numeric index throws from Convert.ToInt32.
        /// </summary>
        private SLTItem GetSLTItem(string key)
        {
            int index;
            int commaIndex = key.IndexOf(',');
            if (commaIndex!=-1)
            {
                string indexPortion = key.Substring(0, commaIndex);
                index = Convert.ToInt32(indexPortion.Substring(1));
            }
            else
            {
                index = Convert.ToInt32(key.Substring(1));
            }

            return GetSLTItem(index);
        }

        private SLTItem GetSLTItem(int index)
        {
            // Bold tags are stripped from the displayed word, while the LTG record is passed on
            // unchanged.
            string word = _fSLT.DisplayWord[index].Replace("<b>", "").Replace("</b>", "");
            return new SLTItem(index, word, _fSLT.DisplayLTG[index]);
        }
        #endregion
    }
}
