/*
 * Shows the source-language text (Hebrew, Aramaic, Greek, Septuagint or Syriac) of the current
 * verse as an interlinear page in an HTML view, with an optional second pane for the other Old
 * Testament text. A reference change goes through OnReferenceChanged to ShowReference. There
 * ChooseText picks the source of the canon that has the book, builds the SLT, and sets fonts,
 * direction and row menu checks before GoReference moves to the verse. Display settings call
 * DisplayChapterIfVisible, which redraws both panes and repaints the selected and highlighted
 * words. Clicks on the page are routed by the first letter of the element id, and context menu
 * items carry their arguments in Tag strings split at '|'. Window state is saved and restored
 * through a SourceTextFormMemento, and FormatTC turns SFM commentary lines into an HTML table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Drawing;
using System.Windows.Forms;

using Paratext.Base.CommonForms;
using Paratext.Base.MegaMenu;
using Paratext.Base.ParatextWindows;
using Paratext.Data;
using Paratext.Data.Themes;
using Paratext.EditMenu;
using Paratext.SubsystemInterfaces;
using Paratext.Base.ProjectComments;
using Paratext.Data.ProjectComments;
using Paratext.Data.Terms;
using Paratext.FileMenu;
using Paratext.InternalShared.ProjectComments;
using SIL.Scripture;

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
        #region Fields, construction and window state
        /// <summary>Keeps the page's text from being selected by dragging (the words are picked by clicking)</summary>
        private const string PreventUserSelect = "      body {-moz-user-select: none; user-select: none;}";

        /// <summary>
        /// Main window taken at construction; it receives the search requests and the verse lists
        /// sent from the menus.
        /// </summary>
        private readonly MainForm _fMainWindow;
        /// <summary>
        /// Text of the main pane. Setting it to null makes ChooseText build a new SLT even when the
        /// source is unchanged, which is how the canon setter, SetState and the Byzantine toggle
        /// force a reload.
        /// </summary>
        private SLT _fSLT;
        /// <summary>
        /// Text of the second pane; ShowAlternateWindow creates it and sets it back to null when
        /// the pane is hidden, so null means no second pane.
        /// </summary>
        private SLT _fSLTAlternate;
        /// <summary>The text shown (the source of the current book among those of the canon)</summary>
        private Enum<TextSource> _fText = TextSource.Hebrew;
        /// <summary>
        /// Parsed by TextSource.StringToEnums in ChooseText; the first source listed is the
        /// fallback when no source has the book.
        /// </summary>
        private string _fSourceTextCanon = "HEB/GRK";
        /// <summary>
        /// Backing field of IsPopup, saved in the memento; frmText_KeyDown reads it to close the
        /// window on Escape.
        /// </summary>
        private bool _fIsPopup;
        /// <summary>
        /// Multiplies the font sizes used for the page; ZoomLarger and ZoomSmaller change it by a
        /// factor of 1.07, and a stored value of 0 or less restores as 1.0.
        /// </summary>
        private double _fZoom = 1.0;
        /// <summary>The word of the verse shown highlighted when a reference is gone to (1 = first)</summary>
        private int _fWord = 1;
        /// <summary>
        /// Number of morphological form elements shown; MenuViewFormElements accepts 1 to 20 and
        /// offers 2 when the value is still 0.
        /// </summary>
        private int _fFormElements;
        private int _fDistance;
        /// <summary>
        /// Book filter string with one '0' or '1' per book number, taken from SearchModule for the
        /// current text; the output reference handlers swap it for a narrower filter and restore it
        /// afterwards.
        /// </summary>
        private string _fBookString;
        /// <summary>
        /// Row fonts: item and lemma fonts come from the shared SearchModule fonts of the source's
        /// script in ChooseText, the form font is reset to the standard font there, and the rest
        /// are set through the Settings menu.
        /// </summary>
        private Font _fItemFont, _fTransFont, _fLemmaFont, _fFormFont, _fGlossFont, _fGloss2Font;
        /// <summary>
        /// Row colours, kept per window and changed together with the matching font in the font
        /// dialogs.
        /// </summary>
        private Color _fItemColor, _fTransColor, _fLemmaColor, _fFormColor, _fGlossColor, _fGloss2Color;
        /// <summary>
        /// Colours chosen through the View settings menu items (highlighted, selected, selected and
        /// highlighted); every change redraws the chapter.
        /// </summary>
        private Color _fHighlightColor, _fHighlightSelectColor, _fSelectColor, _fCallerColor;
        /// <summary>
        /// Direction of the source script, set by ChooseText each time a new text is chosen.
        /// </summary>
        private RightToLeft _fDirection = RightToLeft.No;
        /// <summary>
        /// Direction of the additional glosses project, taken from that project's RightToLeft
        /// setting when the project is chosen.
        /// </summary>
        private RightToLeft _fGloss2Direction = RightToLeft.No;
        /// <summary>The rows shown for each source, "trans,lemmas,forms,glosses,glosses2," with 1 for a row shown</summary>
        private string _fViewInterlinearArm, _fViewInterlinearHeb, _fViewInterlinearGrk, _fViewInterlinearLxx, _fViewInterlinearSyr;
        /// <summary>The project whose verse words are shown as the additional glosses</summary>
        private string _fGloss2Text;
        /// <summary>
        /// Project chosen for the additional glosses row; while it is null, turning the row on asks
        /// for a project first.
        /// </summary>
        private ScrText _scMainGloss2;
        /// <summary>Element id of the word clicked last ("W00042", "L00042,2", ...) and of the words selected</summary>
        private string _fCurrentKey;
        /// <summary>
        /// Id of the word clicked last in the second pane, cleared of its highlight by
        /// ClearHighlightingAlternate.
        /// </summary>
        private string _fCurrentKeyAlternate;
        /// <summary>
        /// Ids of the selected words; the Clear methods replace the list instead of emptying it, so
        /// code that holds the old list keeps its contents.
        /// </summary>
        private List<string> _fSelectedKeys = new List<string>();
        private List<string> _fSelectedKeysAlternate = new List<string>();
        /// <summary>
        /// Used as the gloss of the Biblical Term that AddBT creates.
        /// </summary>
        private string _fCurrentGloss = "";
        /// <summary>
        /// One letter per installed dictionary that has an entry for the lemma, set by
        /// GetDictionaryCodes and read back through DictionaryOfCode.
        /// </summary>
        private string _fCurrentDictionaryCodeString = "";
        /// <summary>
        /// Lemma to open in the Realia, Flora or Fauna dictionary, or null when that dictionary has
        /// no entry for it.
        /// </summary>
        private string _fCurrentRealiaLink, _fCurrentFloraLink, _fCurrentFaunaLink;
        /// <summary>
        /// Entries "title|resource id" filled by GetLogosResourceList; GoLogosAll opens the
        /// headword in each of them.
        /// </summary>
        private List<string> _fCurrentLogosResourceList = new List<string>();
        private NoteForm _fCurrentNoteForm;
        /// <summary>Where the context menu opens, in the view's coordinates</summary>
        private Point _fClickPosition;
        /// <summary>
        /// Splitter position of the second pane, remembered on each move and saved in the memento;
        /// 0 means none has been stored yet.
        /// </summary>
        private int _fSplitAlternateDistance;

        /// <summary>The window as the layout restores it (its state comes from the memento)</summary>
        public SLTInterlinear()
        {
            // Designer controls must exist before the handlers below are attached and before the
            // splitter pane is collapsed.
            InitializeComponent();
            _fMainWindow = MainForm.Current;
            // Shared fonts are loaded here before any text is chosen, because ChooseText copies
            // its item and lemma fonts from them.
            SearchModule.LoadFontSettings();
            LoadSettings();
            // The second pane starts hidden; only ShowAlternateWindow opens it.
            SplitAlternate.Panel2Collapsed = true;
            // With KeyPreview the form sees key presses before its controls, so zoom keys and
            // Escape work wherever the focus is.
            KeyPreview = true;
            KeyDown += frmText_KeyDown;
            // The HTML views handle shortcuts themselves, so both panes send them to
            // HtmlEditor_BeforeShortcut to get the same zoom keys.
            webINT.BeforeShortcut += HtmlEditor_BeforeShortcut;
            webINTAlternate.BeforeShortcut += HtmlEditor_BeforeShortcut;
        }

        /// <summary>The window on the Old Testament text of the project (HEB, or OHEB when HEB is missing), with the
        /// Greek New Testament</summary>
        public SLTInterlinear(ScrText scrText) : this()
        {
            // A project named "LXX" gives "LXX/GRK" and any other name gives "HEB/GRK"; the
            // fallback to OHEB when HEB is missing happens later, in ChooseText.
            SourceTextCanon = (scrText.Name == "LXX" ? "LXX" : "HEB") + "/GRK";
        }

        /// <summary>The sources shown, joined by '/' ("HEB/GRK": Hebrew Old Testament, Greek New Testament), as the dictionary
        /// window sets and compares it</summary>
        public string SourceTextCanon
        {
            get { return _fSourceTextCanon; }
            set
            {
                _fSourceTextCanon = value;
                // A reload happens only after a text has been shown and while there is a
                // reference; before that, FinalizeInitialLoad shows the new canon.
                if (_fSLT != null && !Reference.IsDefault)
                {
                    // Without clearing it, ChooseText would keep the old SLT whenever the chosen
                    // source equals the current one.
                    _fSLT = null;
                    ShowReference(Reference);
                }
            }
        }

        /// <summary>A popup window closes on Escape</summary>
        public bool IsPopup
        {
            get { return _fIsPopup; }
            set { _fIsPopup = value; }
        }

        /// <summary>Goes to the verse of the selection and highlights its word (StartPosition: the word's number)</summary>
        public ScriptureSelection Selection
        {
            set
            {
                // A start position of 0 or less becomes 1, the first word.
                _fWord = Math.Max(1, value.StartPosition);
                // For the same verse, the verse is shown again here so that the new word number
                // takes effect; a different verse is shown through OnReferenceChanged.
                if (Reference.Equals(value.VerseRef))
                    ShowReference(value.VerseRef);
                Reference = value.VerseRef;
            }
        }

        public double Zoom
        {
            get { return _fZoom; }
            set
            {
                // The new zoom affects only the next drawing, so the chapter is redrawn at once if
                // one is shown.
                _fZoom = value;
                DisplayChapterIfVisible();
            }
        }

        /// <summary>
        /// Null until ChooseText has built a text.
        /// </summary>
        public override ScrText ScriptureText => _fSLT?.BaseScrText;

        public override void Save()
        {
            // Nothing in the text is edited here; only the window's display settings are written.
            SaveSettings();
        }

        /// <summary>
        /// The window holds no unsaved edits, so closing is never refused.
        /// </summary>
        public override bool PrepareToClose() => true;

        public override void UpdateWindowTitle()
        {
            // Uses the project name once a text is loaded and the canon string before that, for
            // example "HEB/GRK" when no project is loaded.
            string name = _fSLT?.BaseScrText?.Name ?? SourceTextCanon;
            Text = Reference.IsDefault ? name : name + ": " + Reference;
        }

        protected override void OnReferenceChanged(VerseRef oldReference, VerseRef newReference)
        {
            // showError is true here, so errors reach the user when the verse is gone to through a
            // reference change.
            ShowReference(newReference, true);
            base.OnReferenceChanged(oldReference, newReference);
        }

        protected override void FinalizeInitialLoad()
        {
            // The reference is made valid first, because ShowReference does nothing for a default
            // reference.
            EnsureReferenceSet();
            ShowReference(Reference);
        }

        protected override ParatextWindowMemento CreateMementoInternal()
        {
            // Only view options are saved; the selected words and the verse are not part of the
            // memento.
            return new SourceTextFormMemento
            {
                SourceTextCanon = SourceTextCanon,
                ShowAlternate = MenuViewAlternate.Checked,
                IsPopup = _fIsPopup,
                SplitAlternateDistance = _fSplitAlternateDistance,
                Zoom = _fZoom,
                ShowTransliterations = MenuViewInterlinearTransliteration.Checked,
                ShowLemmas = MenuViewInterlinearLemmas.Checked,
                ShowForms = MenuViewInterlinearForms.Checked,
                ShowGlosses = MenuViewInterlinearGlosses.Checked,
                ShowGlosses2 = MenuViewInterlinearGlosses2.Checked
            };
        }

        protected override void SetState(ParatextWindowMemento memento)
        {
            var state = memento as SourceTextFormMemento;
            // Any other memento type cannot be restored into this window.
            if (state == null)
                throw new RestoreMementoException();
            // A missing canon keeps the default "HEB/GRK".
            _fSourceTextCanon = state.SourceTextCanon ?? _fSourceTextCanon;
            _fIsPopup = state.IsPopup;
            // A stored zoom of 0 or less (for example from older state) restores as 1.0, so fonts
            // are never scaled to nothing.
            _fZoom = state.Zoom > 0 ? state.Zoom : 1.0;
            MenuViewAlternate.Checked = state.ShowAlternate;
            if (state.SplitAlternateDistance > 0)
                _fSplitAlternateDistance = state.SplitAlternateDistance;
            // Forces ChooseText to build the text again for the restored canon.
            _fSLT = null;
            // ChooseText must run before the row checks below, because it sets those checks from
            // the stored rows of the chosen text and would otherwise overwrite the memento's
            // values.
            ChooseText(Reference);
            MenuViewInterlinearTransliteration.Checked = state.ShowTransliterations;
            MenuViewInterlinearLemmas.Checked = state.ShowLemmas;
            MenuViewInterlinearForms.Checked = state.ShowForms;
            MenuViewInterlinearGlosses.Checked = state.ShowGlosses;
            MenuViewInterlinearGlosses2.Checked = state.ShowGlosses2;
            // The restored checks become the rows setting of the chosen text, in the "1,0,..."
            // form that ViewRows holds.
            StoreViewRows();
        }

        protected override void LoadMemento(ParatextWindowMemento memento)
        {
            // The state itself was applied in SetState; here the verse is only drawn.
            ShowReference(Reference);
        }

        /// <summary>Shows the reference in the text of the canon that has its book</summary>
        private void ShowReference(VerseRef vr, bool showError = false)
        {
            // A default reference means no verse has been set yet, so nothing is drawn.
            if (vr.IsDefault)
                return;
            // The text has to be chosen first, because GoReference works on _fSLT.
            ChooseText(vr);
            GoReference(vr, showError);
        }

        /// <summary>
        /// Takes the text of the canon that has the reference's book (the first one when none has it): its project, fonts,
        /// direction and the rows shown for it.
        /// </summary>
        private void ChooseText(VerseRef vr)
        {
            // The canon string is parsed each time, so a change to _fSourceTextCanon takes effect
            // on the next reference.
            var sources = TextSource.StringToEnums(_fSourceTextCanon);
            // Example: with "HEB/GRK" and a New Testament book, Hebrew's book string has '0' there
            // and Greek's has '1', so Greek is chosen; a book that no source has falls back to the
            // first source, Hebrew.
            Enum<TextSource> text = sources.Where(s => HasBook(s.InternalValue, vr.BookNum)).DefaultIfEmpty(sources[0]).First();
            // With the same source and a loaded text, nothing is rebuilt, so the SLT keeps its
            // state and the row checks stay as they are.
            if (_fSLT != null && text == _fText)
                return;
            _fText = text;
            // The Byzantine option changes only the project loaded for Greek; _fText stays Greek,
            // so the rows setting and fonts are the Greek ones.
            string name = text == TextSource.Greek && MenuViewUseByzantineText.Checked ? "BYZ" : text.InternalValue;
            // Hebrew or Aramaic falls back to the OHEB project when the named one is missing;
            // other sources have no fallback, so the SLT may get a null project.
            ScrText scrText = ScrTextCollection.Find(name, false, false) ??
                (text.IsHebrewOrAramaic() ? ScrTextCollection.Find("OHEB", false, false) : null);
            _fSLT = new SLT(text, scrText);
            // Right-to-left follows the source script, not the project settings.
            _fDirection = text.IsRightToLeft() ? RightToLeft.Yes : RightToLeft.No;
            if (text.IsHebrewOrAramaic())
            {
                _fItemFont = SearchModule.gHebrewFont;
                _fLemmaFont = SearchModule.gHebrewLemmaFont;
            }
            else if (text == TextSource.Syriac)
            {
                // A missing Syriac font falls back to the standard font, so the row fonts are
                // never null for Syriac.
                _fItemFont = SearchModule.gSyriacFont ?? SearchModule.gStandardFont;
                _fLemmaFont = SearchModule.gSyriacLemmaFont ?? SearchModule.gStandardFont;
            }
            else
            {
                _fItemFont = SearchModule.gGreekFont;
                _fLemmaFont = SearchModule.gGreekLemmaFont;
            }
            // The forms row always starts in the standard font when the text changes, whatever was
            // chosen before.
            _fFormFont = SearchModule.gStandardFont;
            // Book filter for searches on this text, with one character per book number.
            _fBookString = SearchModule.GetBookstring(text.InternalValue);
            // A text with no rows stored yet gets an empty string, which unchecks every row.
            string rows = ViewRows ?? "";
            var items = RowMenuItems;
            // Position i of the setting matches item i of RowMenuItems. Example: "1,0,1,1,0,"
            // checks transliteration, forms and glosses, and unchecks lemmas and additional
            // glosses.
            for (int i = 0; i < items.Length; i++)
                items[i].Checked = rows.Split(',').ElementAtOrDefault(i) == "1";
        }

        private static bool HasBook(string text, int bookNum)
        {
            // One character per book, '1' when the text has the book.
            string books = SearchModule.GetDefaultBookString(text);
            // Book numbers are 1-based, so book 1 reads books[0]; a number outside the string
            // counts as missing instead of throwing.
            return bookNum >= 1 && bookNum <= books.Length && books[bookNum - 1] == '1';
        }

        /// <summary>
        /// A new array on each use, in the same order as the positions of the rows setting;
        /// changing the order would shift every stored setting.
        /// </summary>
        private ToolStripMenuItem[] RowMenuItems => new ToolStripMenuItem[] { MenuViewInterlinearTransliteration,
            MenuViewInterlinearLemmas, MenuViewInterlinearForms, MenuViewInterlinearGlosses, MenuViewInterlinearGlosses2 };

        /// <summary>The rows shown setting of the current text</summary>
        private string ViewRows
        {
            get
            {
                // Keyed on the internal name of the current text; Greek and every other source not
                // listed share the Greek setting.
                switch (_fText.InternalValue)
                {
                    case "ARM": return _fViewInterlinearArm;
                    case "HEB": return _fViewInterlinearHeb;
                    case "LXX": return _fViewInterlinearLxx;
                    case "SYR": return _fViewInterlinearSyr;
                    default: return _fViewInterlinearGrk;
                }
            }
            set
            {
                switch (_fText.InternalValue)
                {
                    case "ARM": _fViewInterlinearArm = value; break;
                    case "HEB": _fViewInterlinearHeb = value; break;
                    case "LXX": _fViewInterlinearLxx = value; break;
                    case "SYR": _fViewInterlinearSyr = value; break;
                    default: _fViewInterlinearGrk = value; break;
                }
            }
        }

        private void StoreViewRows()
        {
            // Example: every row checked but the additional glosses gives "1,1,1,1,0,", with the
            // trailing comma that ChooseText's Split tolerates.
            ViewRows = string.Concat(RowMenuItems.Select(item => (item.Checked ? "1" : "0") + ","));
        }

        /// <summary>The chapter shown again (after a display setting changed)</summary>
        private void DisplayChapterIfVisible()
        {
            // Nothing is drawn before a text and verse are loaded, or after the window is
            // disposed.
            if (_fSLT == null || _fSLT.Reference.IsDefault || IsDisposed)
                return;
            // Drawing replaces the page, so the selection and the highlight are painted again
            // after it, in that order.
            DisplayChapter(_fSLT);
            SelectKeys();
            HighlightKey();
            // The second pane is redrawn only when it exists and has been given a verse.
            if (_fSLTAlternate != null && !_fSLTAlternate.Reference.IsDefault)
            {
                DisplayChapter(_fSLTAlternate, true);
                SelectKeysAlternate();
                HighlightKeyAlternate();
            }
        }

        /// <summary>Shows (or hides) the other Old Testament text (Septuagint beside Hebrew, Hebrew beside Septuagint)</summary>
        private void ShowAlternateWindow(bool show, VerseRef vr)
        {
            // The pane opens only when asked for, when a main text is loaded, and when the SLT's
            // CheckAlternate accepts the verse; otherwise it is closed.
            if (show && _fSLT != null && _fSLT.CheckAlternate(vr))
            {
                // A Septuagint main text gets the Hebrew beside it; any other main text gets the
                // Septuagint.
                var alternate = _fText == TextSource.Septuagint ? TextSource.Hebrew : TextSource.Septuagint;
                // An existing alternate text of the right source is kept, so it keeps its own
                // reference and keys.
                if (_fSLTAlternate == null || _fSLTAlternate.Source != alternate)
                    _fSLTAlternate = new SLT(alternate, ScrTextCollection.Find(alternate.InternalValue, false, false));
                SplitAlternate.Panel2Collapsed = false;
                // The stored splitter position is applied only while it lies inside the current
                // width; setting it otherwise could fail or hide a pane.
                if (_fSplitAlternateDistance > 0 && _fSplitAlternateDistance < SplitAlternate.Width)
                    SplitAlternate.SplitterDistance = _fSplitAlternateDistance;
            }
            else
            {
                // Dropping the text stops DisplayChapterIfVisible from drawing the hidden pane.
                _fSLTAlternate = null;
                SplitAlternate.Panel2Collapsed = true;
            }
        }

        private void ClearHighlighting()
        {
            // Only the background of the last clicked word is reset; its key is kept for the next
            // highlight.
            SetBackground(webINT, _fCurrentKey);
        }

        private void ClearHighlightingAlternate()
        {
            SetBackground(webINTAlternate, _fCurrentKeyAlternate);
        }

        private void ClearSelection()
        {
            // A null list is treated as empty.
            foreach (string key in _fSelectedKeys ?? new List<string>())
                SetBackground(webINT, key);
            // A new list replaces the old one, rather than emptying it.
            _fSelectedKeys = new List<string>();
        }

        private void ClearSelectionAlternate()
        {
            foreach (string key in _fSelectedKeysAlternate ?? new List<string>())
                SetBackground(webINTAlternate, key);
            _fSelectedKeysAlternate = new List<string>();
        }

        /// <summary>Gives the element of the id its page's background again</summary>
        private static void SetBackground(HtmlEditorAdaptor view, string key)
        {
            // A null key, a page not yet loaded, or an id missing from the page all leave nothing
            // to change.
            var element = key == null ? null : view.DocumentHTML?.GetElementByID(key);
            element?.style.SetBackgroundColor("transparent");
        }
        #endregion

        #region Clicks on the words
        private void webINT_HtmlEvent(object sender, HtmlEventArgs e)
        {
            // Clicks on elements without an id (spaces, the page body) are ignored.
            string id = e.Event.SrcElement?.id;
            // Only clicks and right-clicks act; any other event type is ignored.
            if (string.IsNullOrEmpty(id) || (e.Event.EventType != "click" && e.Event.EventType != "contextmenu"))
                return;
            // Both the screen position and the view-relative position are kept, for menus and for
            // windows opened from them.
            modSLT.gAbsoluteClickPosition = Cursor.Position;
            _fClickPosition = webINT.PointToClient(Cursor.Position);
            // The first letter of the id tells what was clicked.
            string type = id.Substring(0, 1);
            switch (type)
            {
                // Note callers show their notes: "N" passes "f" and "X" passes "x" to ShowNotes,
                // without changing the selection.
                case "N":
                case "X":
                    _fCurrentKey = id;
                    ShowNotes(_fSLT, type == "N" ? "f" : "x");
                    return;
                // A "C" element shows its commentary through ShowTC, again without touching the
                // selection.
                case "C":
                    _fCurrentKey = id;
                    ShowTC(_fSLT);
                    return;
                // These letters are word rows: they fall through to the selection code below.
                case "W":
                case "T":
                case "L":
                case "F":
                case "G":
                    break;
                // An id with any other first letter is ignored.
                default:
                    return;
            }
            // The old highlight is removed before the keys change, because it is found by
            // _fCurrentKey.
            ClearHighlighting();
            // Ctrl adds the word to the selection (or takes it out); a plain click selects the word alone
            if (e.Event.CtrlKey && _fSelectedKeys != null)
            {
                // Remove returns false when the word was not selected, so one Ctrl+click adds a
                // word and a second one takes it out.
                if (!_fSelectedKeys.Remove(id))
                    _fSelectedKeys.Add(id);
                // The word's background is reset so that a word taken out loses its colour; the
                // repaint below paints the words that are still selected.
                SetBackground(webINT, id);
            }
            else if (e.Event.EventType == "click" || !(_fSelectedKeys?.Contains(id) ?? false))
            {
                // A plain click, or a right-click on a word outside the selection, starts a new
                // selection with this word alone; a right-click inside the selection keeps it, so
                // the menu acts on all the selected words.
                ClearSelection();
                _fSelectedKeys.Add(id);
            }
            // The clicked word becomes the one that the copy and menu actions read.
            _fCurrentKey = id;
            // Selection is painted before the highlight, the same order that
            // DisplayChapterIfVisible uses.
            SelectKeys();
            HighlightKey();
            OnSelectionChanged();
            if (e.Event.EventType == "contextmenu")
            {
                // Stops the right-click from going further up the page before the window's own
                // menu is shown.
                e.Event.CancelBubble = true;
                // The menu built depends on the row type of the element clicked.
                DisplayMenu(type);
            }
        }

        /// <summary>The page's links only mark words and notes: they are never followed</summary>
        private void webINT_BeforeNavigate(object s, BeforeNavigateEventArgs e)
        {
            e.Cancel = true;
        }

        private void webINTAlternate_MouseDown(object sender, MouseEventArgs e)
        {
            // The second pane records positions from WinForms mouse events rather than page
            // events, so menus opened over it appear where it was clicked.
            modSLT.gAbsoluteClickPosition = Cursor.Position;
            _fClickPosition = e.Location;
        }

        private void webINTAlternate_MouseMove(object sender, MouseEventArgs e)
        {
            // While a button is held, the position follows the mouse; plain moves are ignored.
            if (e.Button != MouseButtons.None)
                _fClickPosition = e.Location;
        }

        private void webINTAlternate_MouseUp(object sender, MouseEventArgs e)
        {
            modSLT.gAbsoluteClickPosition = Cursor.Position;
            _fClickPosition = e.Location;
        }

        private void SplitAlternate_SplitterMoved(object sender, SplitterEventArgs e)
        {
            // Remembered so that reopening the pane and the memento can restore it.
            _fSplitAlternateDistance = SplitAlternate.SplitterDistance;
        }

        /// <summary>The menu of the word (its items' submenus: the actions of GetSubMenuItems)</summary>
        private ToolStripMenuItem AddSubMenu(string type, ToolStripMenuItem item, string tString)
        {
            // The submenu items are built each time the menu opens, from the word's type and tag
            // string.
            item.DropDownItems.AddRange(GetSubMenuItems(type, tString).ToArray<ToolStripItem>());
            return item;
        }

        private void DisplaySubMenu(List<ToolStripMenuItem> items)
        {
            // A new strip is made on each right-click and becomes the view's menu, replacing the
            // one before.
            var menu = new ContextMenuStrip();
            menu.Items.AddRange(items.ToArray<ToolStripItem>());
            webINT.ContextMenuStrip = menu;
            // Shown at the view-relative point saved when the click arrived.
            menu.Show(webINT, _fClickPosition);
        }

        /// <summary>The word clicked without its note callers</summary>
        private string CurrentWord => SearchModule.RemoveBrackets(GetSLTItem(_fCurrentKey).Word, "{", "}");

        /// <summary>The words of the verse of the word clicked, without callers</summary>
        private string CurrentVerse
        {
            get
            {
                // Position of the clicked word in the SLT's display word list.
                int index = GetSLTItem(_fCurrentKey).Index;
                var words = _fSLT.DisplayWord;
                // Searches back from the word for the "\v" token that starts its verse.
                int start = words.FindLastIndex(index, w => w == "\\v");
                // Searches forward for the next verse's "\v"; -1 means the word is in the last
                // verse shown.
                int end = words.FindIndex(index, w => w == "\\v");
                // Skips "\v" and the token after it. Example: ["\v","1","In","the","\v","2"] with
                // the word at index 3 gives start 0 and end 4, so it takes 4 - 0 - 2 = 2 tokens:
                // "In the"; with no next verse, the count runs to the end of the list.
                var verse = words.Skip(start + 2).Take((end < 0 ? words.Count : end) - start - 2)
                    .Where(w => w != "" && !w.StartsWith("\\"));
                // Bold tags and braced callers are removed from each word, and the words are
                // joined by single spaces.
                return string.Join(" ", verse.Select(w => SearchModule.RemoveBrackets(w.Replace("<b>", "").Replace("</b>", ""), "{", "}")));
            }
        }

        /// <summary>Hebrew without its cantillation marks (the vowels stay)</summary>
        private static string WithoutAccents(string text) => Regex.Replace(text, "[\u0591-\u05AF\u05BD]", "");

        private static void Copy(string text)
        {
            // Empty text leaves the clipboard as it is.
            if (!string.IsNullOrEmpty(text))
                ClipboardEx.SetText(text, TextDataFormat.UnicodeText);
        }

        /// <summary>
        /// The copy actions read _fCurrentKey, so they act on the word clicked last, not on the
        /// whole selection.
        /// </summary>
        private void CopyWord(object sender, EventArgs e) => Copy(CurrentWord);
        private void CopyWordWithoutAccents(object sender, EventArgs e) => Copy(WithoutAccents(CurrentWord));
        private void CopyVerse(object sender, EventArgs e) => Copy(CurrentVerse);
        private void CopyVerseWithoutAccents(object sender, EventArgs e) => Copy(WithoutAccents(CurrentVerse));
        /// <summary>
        /// The lemma comes from the menu item's tag, set when the menu was built, and is copied
        /// without its brackets.
        /// </summary>
        private void CopyLemma(object sender, EventArgs e) => Copy(SearchModule.RemoveBrackets(TagOf(sender)));
        /// <summary>The form (a tag "form|analysis" copies the form)</summary>
        private void CopyForm(object sender, EventArgs e) => Copy(SearchModule.RemoveBrackets(TagOf(sender).Split('|')[0]));
        /// <summary>
        /// Glosses are copied exactly as tagged, brackets included.
        /// </summary>
        private void CopyGloss(object sender, EventArgs e) => Copy(TagOf(sender));

        /// <summary>
        /// An item without a tag yields "", so the Split calls that follow always have a first
        /// part.
        /// </summary>
        private static string TagOf(object sender) => (string)((ToolStripItem)sender).Tag ?? "";

        /// <summary>Searches the lemma and form of the word (its tag: "lemma|form|gloss")</summary>
        private void SendWordToSearchList(object sender, EventArgs e)
        {
            // A tag without '|' searches the lemma with an empty form.
            string[] parts = TagOf(sender).Split('|');
            // Holding Ctrl while choosing the item adds to the search results instead of replacing
            // them.
            modSLT.GoSearchWindow(_fMainWindow, this, _fSLT, _fText, SearchModule.RemoveBrackets(parts[0]),
                parts.Length > 1 ? SearchModule.RemoveBrackets(parts[1]) : "", (ControlExtensions.PortableModifierKeys & Keys.Control) != 0);
        }

        private void SendLemmaToSearchList(object sender, EventArgs e)
        {
            // Lemma-only search: the form argument is empty.
            modSLT.GoSearchWindow(_fMainWindow, this, _fSLT, _fText, SearchModule.RemoveBrackets(TagOf(sender)), "",
                (ControlExtensions.PortableModifierKeys & Keys.Control) != 0);
        }

        /// <summary>Searches the lemma of each word selected, the later ones added to the results of the first</summary>
        private void SendAllItemsToSearchList(object sender, EventArgs e)
        {
            // Only the first search can replace the results, and only when Ctrl is up; the loop
            // sets the flag so every later search adds.
            bool addToExisting = (ControlExtensions.PortableModifierKeys & Keys.Control) != 0;
            // Ordered by Index, which puts the words in text order whatever order they were
            // selected in.
            foreach (SLTItem item in SelectedItems.OrderBy(i => i.Index))
            {
                // The first character of Gloss is skipped and the part before '|' is the lemma; a
                // Gloss of one character or less gives no search.
                string lemma = item.Gloss.Length > 1 ? item.Gloss.Substring(1).Split('|')[0] : "";
                // Joined lemmas are searched one by one. Example: "abc+def" runs a search for
                // "abc" and then one for "def", added to it; empty parts are skipped.
                foreach (string part in lemma.Split('+').Where(p => p != ""))
                {
                    modSLT.GoSearchWindow(_fMainWindow, this, _fSLT, _fText, SearchModule.RemoveBrackets(part), "", addToExisting);
                    addToExisting = true;
                }
            }
        }

        /// <summary>Adds the lemma to the Biblical Terms of the project (tag "project guid|lemma")</summary>
        private void AddBT(object sender, EventArgs e)
        {
            // A limit of 2 parts keeps any later '|' inside the lemma.
            string[] parts = TagOf(sender).Split(new[] { '|' }, 2);
            // The first part is the project's id in hex.
            ScrText scrText = ScrTextCollection.GetById(HexId.FromStr(parts[0]));
            // An unknown project or a tag without a lemma adds nothing.
            if (scrText == null || parts.Length < 2)
                return;
            string lemma = SearchModule.RemoveBrackets(parts[1]);
            BiblicalTerms terms = BiblicalTerms.GetProjectBiblicalTerms(scrText);
            // An existing term is left alone, so a lemma is never added twice.
            if (terms.GetIfPresent(lemma) != null)
                return;
            // Aramaic is tested before IsHebrewOrAramaic, which is true for Aramaic as well; every
            // source not named here is recorded as Greek.
            string language = _fText == TextSource.Aramaic ? "Aramaic" : _fText.IsHebrewOrAramaic() ? "Hebrew" : _fText == TextSource.Syriac ? "Syriac" : "Greek";
            var term = new Term { Id = lemma, Language = language, Gloss = _fCurrentGloss };
            // The term cites the verse being shown, not every place where the lemma occurs.
            term.References.Add(new Verse(_fSLT.Reference));
            terms.Add(term);
            // Saved at once; the term list is not kept open.
            terms.Save();
        }

        /// <summary>
        /// Finds the installed dictionaries with an entry for the lemma: their codes (the letter 'A' + the dictionary's place
        /// among the installed ones) and the entries of the realia, flora and fauna dictionaries.
        /// </summary>
        private void GetDictionaryCodes(string lemma)
        {
            // Brackets are removed so the lemma matches dictionary headwords, and the same
            // bracket-free form is kept for the Realia, Flora and Fauna links.
            lemma = SearchModule.RemoveBrackets(lemma);
            // A null result counts as no dictionary with an entry; only the dictionary names are
            // kept.
            var withEntry = (modSLT.GetDictionariesWithEntry(lemma) ?? Enumerable.Empty<Tuple<string, string>>()).Select(t => t.Item1).ToList();
            var dictionaries = modSLT.GetAvailableDictionaries().ToList();
            // Example: installed dictionaries [X, Y, Z] with entries in X and Z give "AC". The
            // letters depend on the order of GetAvailableDictionaries, which DictionaryOfCode
            // relies on when reading them back.
            _fCurrentDictionaryCodeString = string.Concat(Enumerable.Range(0, dictionaries.Count)
                .Where(i => withEntry.Contains(dictionaries[i].Name)).Select(i => (char)('A' + i)));
            // These three are looked up by fixed name, apart from the letter codes.
            _fCurrentRealiaLink = withEntry.Contains("Realia") ? lemma : null;
            _fCurrentFloraLink = withEntry.Contains("Flora") ? lemma : null;
            _fCurrentFaunaLink = withEntry.Contains("Fauna") ? lemma : null;
        }

        private static ScrText DictionaryOfCode(string code)
        {
            // Taken again on each use, so it maps back correctly only while the installed list is
            // in the same order as when the codes were made.
            var dictionaries = modSLT.GetAvailableDictionaries().ToList();
            // Only the first letter counts: 'C' gives index 2. An empty code gives -1.
            int i = string.IsNullOrEmpty(code) ? -1 : code[0] - 'A';
            // A letter outside the installed range gives null, and the name helpers below then
            // give null.
            return i >= 0 && i < dictionaries.Count ? dictionaries[i] : null;
        }

        private static string GetDictionaryNameFromCode(string code) => DictionaryOfCode(code)?.Name;
        private static string GetDictionaryFullNameFromCode(string code) => DictionaryOfCode(code)?.FullName;

        /// <summary>Shows the lemma in the dictionary (tag "dictionary|lemma")</summary>
        private void GoDatabase(object sender, EventArgs e)
        {
            // A limit of 2 parts keeps any '|' inside the lemma.
            string[] parts = TagOf(sender).Split(new[] { '|' }, 2);
            // A tag without '|' opens nothing.
            if (parts.Length == 2)
                modSLT.GoDictionary(parts[0], SearchModule.RemoveBrackets(parts[1]), DictionaryReference);
        }

        /// <summary>The verse shown, as the dictionary looks the senses citing it up: BBBCCCVVV</summary>
        private string DictionaryReference => _fSLT.Reference.BBBCCCVVV.ToString("000000000");

        /// <summary>
        /// The dictionary gets the verse as a nine-digit number: book 1, chapter 2, verse 3 is
        /// 1002003, formatted "001002003".
        /// </summary>
        private void GoRealia(object sender, EventArgs e) => modSLT.GoDictionary("Realia", _fCurrentRealiaLink, DictionaryReference);
        private void GoFlora(object sender, EventArgs e) => modSLT.GoDictionary("Flora", _fCurrentFloraLink, DictionaryReference);
        private void GoFauna(object sender, EventArgs e) => modSLT.GoDictionary("Fauna", _fCurrentFaunaLink, DictionaryReference);

        /// <summary>The Logos resources ("title|resource id") to look lemmas ("L") or glosses up in: the lexicons or the
        /// dictionaries of the running Logos (none when Logos is not running)</summary>
        private void GetLogosResourceList(string type)
        {
            // The list is replaced before Logos is asked, so a Logos that is not running leaves it
            // empty rather than stale.
            _fCurrentLogosResourceList = new List<string>();
            // Goes through the Logos COM launcher; a null Application means Logos is not running.
            var logos = new Logos4Lib.LogosLauncherClass().Application;
            if (logos == null)
                return;
            // Lemmas ("L") are looked up in lexicons, and every other type in dictionaries.
            foreach (Logos4Lib.LogosResourceInfo info in logos.Library.GetResourcesByResourceType(type == "L" ? "lexicon" : "dictionary"))
                _fCurrentLogosResourceList.Add(info.Title + "|" + info.ResourceId);
        }

        /// <summary>Opens the headword in the Logos resource</summary>
        private void NavigateLogos(string resourceId, string headword, bool isLemma)
        {
            var logos = new Logos4Lib.LogosLauncherClass().Application;
            // Unlike GetLogosResourceList, which stays silent, navigation tells the user when
            // Logos is not running.
            if (logos == null)
            {
                Alert.Show(Localizer.Str("Logos is not running."), Localizer.Str("Logos"));
                return;
            }
            var request = logos.CreateNavigationRequest();
            request.ResourceId = resourceId;
            request.Headword = SearchModule.RemoveBrackets(headword);
            // Glosses are looked up as English ("en"); lemmas as Hebrew ("he") for Hebrew or
            // Aramaic, otherwise as Greek ("el"), Syriac included.
            request.HeadwordLanguage = !isLemma ? "en" : _fText.IsHebrewOrAramaic() ? "he" : "el";
            logos.Navigate(request);
        }

        /// <summary>Looks the headword up in the resource of the item (tag "title|resource id|headword")</summary>
        private void GoLogos(object sender, bool isLemma)
        {
            // A limit of 3 parts keeps any '|' inside the headword; parts[0], the title, is not
            // used for navigation.
            string[] parts = TagOf(sender).Split(new[] { '|' }, 3);
            NavigateLogos(parts[1], parts[2], isLemma);
        }

        /// <summary>Looks the headword (the item's tag) up in each Logos resource listed</summary>
        private void GoLogosAll(object sender, bool isLemma)
        {
            // Each listed entry is "title|resource id", so the id is part 1; one navigation
            // request is sent per resource.
            foreach (string resource in _fCurrentLogosResourceList)
                NavigateLogos(resource.Split('|')[1], TagOf(sender), isLemma);
        }

        private void GoLogosLemma(object sender, EventArgs e) => GoLogos(sender, true);
        private void GoLogosLemmaAll(object sender, EventArgs e) => GoLogosAll(sender, true);
        private void GoLogosGloss(object sender, EventArgs e) => GoLogos(sender, false);
        private void GoLogosGlossAll(object sender, EventArgs e) => GoLogosAll(sender, false);

        /// <summary>The title of a textual factor number of the commentary. What each number stands for is said nowhere
        /// in the tree (nor in the commentary files), so the title names the factor by its number.</summary>
        private static string GetFactor(string factor) => string.Format(Localizer.Str("Factor {0}"), factor.Trim());

        /// <summary>The title of a rating letter of the commentary; what each letter stands for is said nowhere in the
        /// tree, so the title names the rating by its letter.</summary>
        private static string GetRating(string rating) => string.Format(Localizer.Str("Rating {0}"), rating.Trim());
        #endregion

        #region Menus
        private void MenuEditFind_Click(object sender, EventArgs e)
        {
            // Opens the search window with no lemma or form, replacing any results.
            modSLT.GoSearchWindow(_fMainWindow, this, _fSLT, _fText, "", "", false);
        }

        private void editFindStripButton_Click(object sender, EventArgs e) => MenuEditFind_Click(sender, e);

        private void ToggleRow(object sender)
        {
            var item = (ToolStripMenuItem)sender;
            // A CheckOnClick item has already flipped itself before Click is raised; the others
            // are flipped here, so each click changes the row once.
            if (!item.CheckOnClick)
                item.Checked = !item.Checked;
            // The rows setting of the current text is saved before the redraw, so ChooseText
            // restores it on the next visit to this text.
            StoreViewRows();
            DisplayChapterIfVisible();
        }

        private void MenuViewInterlinearTrans_Click(object sender, EventArgs e) => ToggleRow(sender);
        private void mnuViewInterlinearLemmas_Click(object sender, EventArgs e) => ToggleRow(sender);
        private void mnuViewInterlinearForms_Click(object sender, EventArgs e) => ToggleRow(sender);
        private void mnuViewInterlinearGlosses_Click(object sender, EventArgs e) => ToggleRow(sender);

        /// <summary>Additional glosses: the words of a project's verse shown under the words of the source</summary>
        private void MnuViewInterlinearGlosses2_Click(object sender, EventArgs e)
        {
            // A project is asked for when the row is not checked or no project has been chosen
            // yet; a checked row with a project goes straight to the toggle.
            if (!MenuViewInterlinearGlosses2.Checked || _scMainGloss2 == null)
            {
                // The last project name is offered as the default answer.
                string name = InputBoxForm.Show(this, Localizer.Str("Project whose verse words are shown as additional glosses"),
                    Localizer.Str("Additional glosses"), _fGloss2Text ?? "").SafeTrim();
                // An empty answer or an unknown project gives null.
                ScrText scrText = string.IsNullOrEmpty(name) ? null : ScrTextCollection.Find(name);
                if (scrText == null)
                {
                    // Without a project the row stays off and nothing is redrawn.
                    MenuViewInterlinearGlosses2.Checked = false;
                    return;
                }
                _scMainGloss2 = scrText;
                _fGloss2Text = scrText.Name;
                // The new project's direction is used for the additional glosses row.
                _fGloss2Direction = scrText.RightToLeft ? RightToLeft.Yes : RightToLeft.No;
            }
            // ToggleRow flips the row (when it does not check itself), stores the rows and
            // redraws.
            ToggleRow(sender);
        }

        private void MenuViewWordInfo_Click(object sender, EventArgs e)
        {
            MenuViewWordInfo.Checked = !MenuViewWordInfo.Checked;
            // The status strip shows word information only while the menu item is checked.
            StatusStrip1.Visible = MenuViewWordInfo.Checked;
            // Refreshes the status bar for the current word when it is shown.
            UpdateStatusBar();
        }

        private void MenuViewUseByzantineText_Click(object sender, EventArgs e)
        {
            MenuViewUseByzantineText.Checked = !MenuViewUseByzantineText.Checked;
            // Clearing the text makes ChooseText load BYZ or the Greek project again, even though
            // the source is still Greek.
            _fSLT = null;
            ShowReference(Reference);
        }

        private void MenuViewFullChapter_Click(object sender, EventArgs e)
        {
            // Redraws with the full-chapter setting; the selection is painted again.
            MenuViewShowFullChapter.Checked = !MenuViewShowFullChapter.Checked;
            DisplayChapterIfVisible();
        }

        private void MenuViewAlternate_Click(object sender, EventArgs e)
        {
            MenuViewAlternate.Checked = !MenuViewAlternate.Checked;
            VerseRef vr = Reference;
            // Opens or closes the second pane for the current verse; it may stay closed when
            // CheckAlternate refuses the verse.
            ShowAlternateWindow(MenuViewAlternate.Checked, vr);
            if (_fSLTAlternate != null)
            {
                // A new or reused alternate text is moved to the current verse before it is drawn.
                _fSLTAlternate.Reference = vr;
                // The key for the second pane is worked out for the same verse, so the matching
                // word is highlighted there.
                CalculateKey(_fSLTAlternate, vr, true);
            }
            // Draws both panes; a closed pane is skipped because its text is now null.
            DisplayChapterIfVisible();
        }

        /// <summary>Splits lines at the accent: the menu item and the toolbar button stay in step</summary>
        private void SetSplit(ToolStripMenuItem item, ToolStripButton button, bool split)
        {
            item.Checked = split;
            button.Checked = split;
            DisplayChapterIfVisible();
        }

        /// <summary>
        /// Menu items pass the opposite of their own check, while the toolbar buttons pass the
        /// state they have already taken.
        /// </summary>
        private void menuCantillationSplitOleAndYored_Click(object sender, EventArgs e) =>
            SetSplit(MenuViewCantillationSplitOleYored, btnOleYored, !MenuViewCantillationSplitOleYored.Checked);
        private void mnuCantillationSplitAtnah_Click(object sender, EventArgs e) =>
            SetSplit(MenuViewCantillationSplitAtnah, btnAtnah, !MenuViewCantillationSplitAtnah.Checked);
        private void mnuCantillationSplitSegoltaAndShalshelet_Click(object sender, EventArgs e) =>
            SetSplit(MenuViewCantillationSplitSegoltaAndShalshelet, btnSegolta, !MenuViewCantillationSplitSegoltaAndShalshelet.Checked);
        private void mnuCantillationSplitZaqefParvum_Click(object sender, EventArgs e) =>
            SetSplit(MenuViewCantillationSplitZaqefParvum, btnZaqefParvum, !MenuViewCantillationSplitZaqefParvum.Checked);
        private void mnuCantillationSplitZaqefMagnum_Click(object sender, EventArgs e) =>
            SetSplit(MenuViewCantillationSplitZaqefMagnum, btnZaqefMagnum, !MenuViewCantillationSplitZaqefMagnum.Checked);
        private void mnuCantillationSplitRevia_Click(object sender, EventArgs e) =>
            SetSplit(MenuViewCantillationSplitRevia, btnRevia, !MenuViewCantillationSplitRevia.Checked);
        private void mnuCantillationSplitTifha_Click(object sender, EventArgs e) =>
            SetSplit(MenuViewCantillationSplitTifha, btnTifha, !MenuViewCantillationSplitTifha.Checked);
        // The buttons check themselves on click (CheckOnClick)
        private void btnOleYored_Click(object sender, EventArgs e) => SetSplit(MenuViewCantillationSplitOleYored, btnOleYored, btnOleYored.Checked);
        private void btnAtnah_Click(object sender, EventArgs e) => SetSplit(MenuViewCantillationSplitAtnah, btnAtnah, btnAtnah.Checked);
        private void btnSegolta_Click(object sender, EventArgs e) =>
            SetSplit(MenuViewCantillationSplitSegoltaAndShalshelet, btnSegolta, btnSegolta.Checked);
        private void btnZaqefParvum_Click(object sender, EventArgs e) =>
            SetSplit(MenuViewCantillationSplitZaqefParvum, btnZaqefParvum, btnZaqefParvum.Checked);
        private void btnZaqefMagnum_Click(object sender, EventArgs e) =>
            SetSplit(MenuViewCantillationSplitZaqefMagnum, btnZaqefMagnum, btnZaqefMagnum.Checked);
        private void btnRevia_Click(object sender, EventArgs e) => SetSplit(MenuViewCantillationSplitRevia, btnRevia, btnRevia.Checked);
        private void btnTifha_Click(object sender, EventArgs e) => SetSplit(MenuViewCantillationSplitTifha, btnTifha, btnTifha.Checked);

        private void MenuViewCantillationUseTabs_Click(object sender, EventArgs e)
        {
            // Redraws with the tab layout of the cantillation lines on or off.
            MenuViewCantillationUseTabs.Checked = !MenuViewCantillationUseTabs.Checked;
            DisplayChapterIfVisible();
        }

        private void mnuViewCantillationToolbar_Click(object sender, EventArgs e)
        {
            // Only shows or hides the toolbar; nothing is redrawn.
            MenuViewCantillationToolbar.Checked = !MenuViewCantillationToolbar.Checked;
            toolCantillation.Visible = MenuViewCantillationToolbar.Checked;
        }

        /// <summary>Lets the user choose the font and colour of a row; true when chosen</summary>
        private bool ChooseFont(ref Font font, ref Color color)
        {
            // The dialog opens on the current font and colour, and is disposed on every path.
            using (var dialog = new FontDialog { ShowColor = true, Font = font, Color = color })
            {
                // Cancel, including a font the dialog cannot use, leaves the font and colour
                // unchanged.
                if (SafeShowFontDialog(dialog) == DialogResult.Cancel)
                    return false;
                // The ref parameters write straight into the window's font and colour fields.
                font = dialog.Font;
                color = dialog.Color;
            }
            // The chapter is redrawn only when something was chosen.
            DisplayChapterIfVisible();
            return true;
        }

        private void MenuSettingsLemmas_Click(object sender, EventArgs e)
        {
            // Nothing else changes when the dialog is cancelled.
            if (!ChooseFont(ref _fLemmaFont, ref _fLemmaColor))
                return;
            // The lemma font is also stored as the shared font of the source's script, so every
            // text of that script gets it from ChooseText.
            if (_fText.IsHebrewOrAramaic())
                SearchModule.gHebrewLemmaFont = _fLemmaFont;
            else if (_fText == TextSource.Syriac)
                SearchModule.gSyriacLemmaFont = _fLemmaFont;
            else
                SearchModule.gGreekLemmaFont = _fLemmaFont;
            // The status bar lemma label takes the new colour.
            slLemmas.ForeColor = _fLemmaColor;
        }

        private void MenuSettingsForms_Click(object sender, EventArgs e)
        {
            // Forms and glosses keep their font in this window only; only the status label colour
            // follows.
            if (ChooseFont(ref _fFormFont, ref _fFormColor))
                slForms.ForeColor = _fFormColor;
        }

        private void MenuSettingsGlosses_Click(object sender, EventArgs e)
        {
            if (ChooseFont(ref _fGlossFont, ref _fGlossColor))
                slGlosses.ForeColor = _fGlossColor;
        }

        /// <summary>
        /// The additional glosses row has no status label, so only the font and colour change.
        /// </summary>
        private void MenuSettingsGlosses2_Click(object sender, EventArgs e) => ChooseFont(ref _fGloss2Font, ref _fGloss2Color);

        private void ChooseColor(ref Color color)
        {
            using (var dialog = new ColorDialog { Color = color })
            {
                // Anything but OK keeps the old colour and skips the redraw.
                if (dialog.ShowDialog(this) != DialogResult.OK)
                    return;
                color = dialog.Color;
            }
            DisplayChapterIfVisible();
        }

        private void MenuViewSettingsHighlighted_Click(object sender, EventArgs e) => ChooseColor(ref _fHighlightColor);
        private void MenuViewSettingsSelected_Click(object sender, EventArgs e) => ChooseColor(ref _fSelectColor);
        private void MenuViewSettingsSelectedHighlighted_Click(object sender, EventArgs e) => ChooseColor(ref _fHighlightSelectColor);

        /// <summary>A consultant note on the verse, in the first notes project shown in this window</summary>
        private void consultantNoteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The first notes project shown for the base text gets the note; none shown, or a base
            // text not loaded yet, gives null.
            HexId noteProject = ConsultantNotesAnnotationSource.GetNoteProjectsDisplayedFor(_fSLT?.BaseScrText)?.FirstOrDefault();
            ScrText notes = noteProject == null ? null : ScrTextCollection.GetById(noteProject);
            // Without a notes project the user is told how to show one, and no note is made.
            if (notes == null)
            {
                Alert.Show(Localizer.Str("Show the notes of a consultant notes project in this window first (View menu)."),
                    Localizer.Str("Insert consultant note"));
                return;
            }
            // The new note is attached to the verse being shown and starts with the to-do status.
            CommentUtilsUI.InsertComment(notes, _fSLT.BaseScrText, new ScriptureSelection(_fSLT.Reference), NoteStatus.Todo);
        }

        private void downloadThisResourceToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Download is offered only for a base text that the schedule manager knows as a
            // resource; otherwise the click does nothing.
            var resource = InstallResourcesScheduleManager.GetResourceByScrText(_fSLT?.BaseScrText);
            if (resource != null)
                InstallResourcesForm.PerformDownloadResource(this, resource, true);
        }

        private void MenuHelpCopyrightInformation_Click(object sender, EventArgs e)
        {
            // No text loaded means no message at all.
            ScrText scrText = _fSLT?.BaseScrText;
            if (scrText != null)
                Alert.Show(scrText.Settings.CopyrightPlainText, Localizer.Str("Copyright information"));
        }

        private void ZoomLarger()
        {
            // Example: 1.0 becomes 1.07, then 1.1449; each step redraws through the Zoom setter.
            Zoom = _fZoom * 1.07;
        }

        private void ZoomSmaller()
        {
            // Dividing by the same factor undoes one ZoomLarger step.
            Zoom = _fZoom / 1.07;
        }

        private void ZoomActual()
        {
            // Back to actual size, which also redraws.
            Zoom = 1.0;
        }
        #endregion

        #region Constructors, Loaders & Unloaders
        private void SendFormToSearchList(Object sender, EventArgs e)
        {
            // The form comes from the menu item's tag.
            var formString = (String)((ToolStripMenuItem)sender).Tag;
            // Angle brackets are removed from the form before searching.
            formString = SearchModule.RemoveBrackets(formString, "<", ">");
            bool addToExisting = (ControlExtensions.PortableModifierKeys & Keys.Control) != 0;
            // Form-only search: the lemma argument is empty, and Ctrl adds to the existing
            // results.
            modSLT.GoSearchWindow(_fMainWindow, this, _fSLT, _fText, "", formString, addToExisting);
        }

        private void OutputReferencesCurrent(Object sender, EventArgs e)
        {
            String formString = (String)((ToolStripMenuItem)sender).Tag;
            // An item without a tag sends nothing.
            if (String.IsNullOrEmpty(formString))
            {
                return;
            }

            formString = SearchModule.RemoveBrackets(formString, "<", ">");
            // The window's book filter is borrowed for this search and restored at the end.
            string oldBookString = _fBookString;
            // Ctrl held when the item is chosen keeps the sources of the existing verse list.
            bool addToExistingVerseList = (ControlExtensions.PortableModifierKeys & Keys.Control) != 0;
            _fBookString = "";
            // Builds a 94-character filter with '1' only at the current book. Example: book 2
            // gives "01" followed by 92 zeros.
            for (int i = 1; i <= 94; i++)
            {
                if (i == _fSLT.Reference.BookNum)
                    _fBookString += "1";
                else
                    _fBookString += "0";
            }
            var refs = new List<string>();
            // References of the lemma, limited to the current book by the filter just built.
            List<string> OutputReferences = _fSLT.SearchModule.GetReferencesFromLemmas(_fText, formString, "", _fBookString, ref refs);

            // Shift also copies the references to the clipboard as plain text.
            if ((ControlExtensions.PortableModifierKeys & Keys.Shift) != 0)
            {
                // copy all the verses to the clipboard
                String vrefsForPlainText = modReferences.ConvertReferencesForBT(OutputReferences);

                // Nothing is copied when the conversion gives no text.
                if (!String.IsNullOrEmpty(vrefsForPlainText))
                {
                    // The message appears only when the clipboard accepted the text.
                    if (ClipboardEx.SetText(vrefsForPlainText, TextDataFormat.UnicodeText))
                    {
                        Alert.Show(Localizer.Str("References copied to clipboard!"), Localizer.Str("References to Clipboard"));
                    }
                }
            }

            // With a verse list already open, the user chooses how the new references are loaded.
            if (!_fMainWindow.IsVerseListEmpty)
            {
                // send dialog to get message for output
                output messageForm = new output();
                // The first option is the default choice in the dialog.
                messageForm.RadioButton1.Checked = true;
                // Cancel sends nothing.
                if (messageForm.ShowDialog() == DialogResult.OK)
                {
                    // The chosen option comes back in the dialog's Tag and is turned into a load
                    // type.
                    ListWindowLoadType loadType = modSLT.GetLoadType((String)messageForm.Tag);
                    // With Ctrl, the text of the source is passed so the selections keep to it.
                    List<ScriptureSelection> scrositions = modSLT.GetScriptureSelections(_fText,
                        OutputReferences, addToExistingVerseList ? _fSLT.GetTextForSource(_fText) : null);
                    // in case we have a merge joined subset for the books, make sure the verse references are ordered.
                    scrositions.Sort();
                    _fMainWindow.SendVerseList(formString, loadType, scrositions, this);
                }
                // The dialog is disposed whether it was confirmed or cancelled.
                messageForm.Dispose();
            }
            else
            {
                // An empty verse list needs no question; its contents are always replaced.
                List<ScriptureSelection> scrositions = modSLT.GetScriptureSelections(_fText,
                    OutputReferences, (ControlExtensions.PortableModifierKeys & Keys.Control) != 0 ? _fSLT.GetTextForSource(_fText) : null);
                // in case we have a merge joined subset for the books, make sure the verse references are ordered.
                scrositions.Sort();
                _fMainWindow.SendVerseList(formString, ListWindowLoadType.Replace, scrositions, this);
            }

            // Restores the window's own book filter; the borrowed one was only for this search.
            _fBookString = oldBookString;
        }

        private void OutputReferencesAll(Object sender, EventArgs e)
        {
            // Same flow as OutputReferencesCurrent, but over every book of the text.
            String formString = (String)((ToolStripMenuItem)sender).Tag;
            if (String.IsNullOrEmpty(formString))
            {
                return;
            }

            // Angle brackets are removed before searching.
            formString = SearchModule.RemoveBrackets(formString, "<", ">");
            bool addToExistingVerseList = (ControlExtensions.PortableModifierKeys & Keys.Control) != 0;
            string oldBookString = _fBookString;
            // The filter covers every book of the current text.
            _fBookString = SearchModule.GetBookstring(_fText.InternalValue);
            var refs = new List<string>();
            List<string> OutputReferences = _fSLT.SearchModule.GetReferencesFromLemmas(_fText, formString, "", _fBookString, ref refs);
            if ((ControlExtensions.PortableModifierKeys & Keys.Shift) != 0)
            {
                // copy all the verses to the clipboard
                OutputReferences.Sort();
                // Unlike the current-book version, the references are sorted before the copy.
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
                // The first option is the default; cancel sends nothing.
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
                // An empty verse list is replaced without asking.
                List<ScriptureSelection> scrositions = modSLT.GetScriptureSelections(_fText,
                    OutputReferences, addToExistingVerseList ? _fSLT.GetTextForSource(_fText) : null);
                // in case we have a merge joined subset for the books, make sure the verse references are ordered.
                scrositions.Sort();
                _fMainWindow.SendVerseList(formString, ListWindowLoadType.Replace, scrositions, this);
            }

            // The window's own book filter is put back.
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

            // The dialog starts on the current number, at least 2.
            string value = InputBoxForm.Show(this, explanation, title, _fFormElements.ToString());
            value = value.SafeTrim();
            // An empty or blank answer changes nothing.
            if (!String.IsNullOrEmpty(value))
            {
                // Anything not a whole number from 1 to 20 is refused with a warning and the old
                // value stays.
                if (!Int32.TryParse(value, out var valueAsInt) || valueAsInt > 20 || valueAsInt < 1)
                {
                    explanation = Localizer.Str("Value must be a number between 1 and 20!");
                    Alert.Show(explanation, title, AlertButtons.OK, AlertLevel.Warning);
                }
                else
                {
                    _fFormElements = valueAsInt;
                    // A redraw is needed only while the forms row is shown.
                    if (MenuViewInterlinearForms.Checked)
                        DisplayChapterIfVisible();
                }
            }
        }

        private void HtmlEditor_BeforeShortcut(IHtmlEditorAdaptor h, quavitra.BeforeShortcutEventArgs e)
        {
            // The key from the HTML view is wrapped as a WinForms key event so the shared zoom
            // handler can read it.
            KeyEventArgs eKey = new KeyEventArgs(e.Key);
            PtxUtils.UI.Winforms.FormZoomer.KeyDown(eKey, new ThreadStart(this.ZoomLarger), new ThreadStart(this.ZoomSmaller), new ThreadStart(this.ZoomActual));
            // The zoom handler suppresses the keys it used; those are cancelled in the view so it
            // does not act on them too.
            if (eKey.SuppressKeyPress)
            {
                e.Cancel = true;
            }
        }

        private void frmText_KeyDown(Object sender, KeyEventArgs e)
        {
            // Zoom keys are handled before the Escape check.
            FormZoomer.KeyDown(e, ZoomLarger, ZoomSmaller, ZoomActual);

            if (e.KeyCode == Keys.Escape)
            {
                // Escape is always swallowed, but only a popup window closes on it.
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

            // The standard font, scaled by the zoom, is used for the commentary's prose.
            Font normalFont = new Font(SearchModule.gStandardFont.Name, normSize);
            // The current text's item font is used for its own script, and the shared SearchModule
            // font for the other one, both scaled by the zoom.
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

            // The HTML is built by concatenation: the head with its styles first, then one table
            // row per commentary block.
            string stext = "<html>" + Crlf;
            stext += "  <head>" + Crlf;
            stext += "    <META http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\">" + Crlf;
            stext += "    <title>Entry</title>" + Crlf;
            stext += "      <style>" + Crlf;
            // Tokens such as (color:text_link) are theme colours, replaced by Theme.ReplaceTokens
            // below.
            stext += "        a:link{text-decoration: none; color: (color:text_link)}" + Crlf;
            stext += "        a:visited{text-decoration: none; color: (color:text_link)}" + Crlf;
            stext += "        a:hover{color: (color:text_guess);}" + Crlf;
            stext += "        td {vertical-align: baseline;}" + Crlf;
            // Sizes are rounded to whole points: standard size 10 at zoom 1.07 gives 10.7, written
            // as 11pt.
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
            // Factor and rating spans use the standard size without the zoom.
            stext += "        span.fac {color: (color:text_guess); font-family: \"" + normalFont.Name + "\"; font-size: " + Convert.ToInt32(SearchModule.gStandardFont.Size) + "pt; font-weight: bold;}" + Crlf;
            stext += "        span.rat {color: (color:text_guess); font-family: \"" + normalFont.Name + "\"; font-size: " + Convert.ToInt32(SearchModule.gStandardFont.Size) + "pt; font-weight: bold;}" + Crlf;
            stext += "        p.lnk {color: navy; font-family: \"" + SearchModule.gStandardFont.Name + "\"; font-size: " + Convert.ToInt32(SearchModule.gStandardFont.Size) + "pt;}" + Crlf;
            // Words cannot be selected by dragging, as in the interlinear page.
            stext += PreventUserSelect + Crlf;
            stext += "      </style>" + Crlf;
            stext += "  </head>";
            stext += "  <body>" + Crlf;
            stext += "    <table>" + Crlf;

            // The tokens are replaced only in the head built so far; the rows added later contain
            // no tokens.
            stext = Theme.Current.ReplaceTokens(stext, true);

            // True while a row opened by a heading (\hfac and the like) has had factors added and
            // is still open; the next block closes it first. \rat, \rem and \sug close their rows
            // themselves.
            bool endTd = false;
            // Each character of Crlf is a separator, so empty entries can occur; they are dropped
            // by the checks below.
            string[] sLines = tString.Split(Crlf.ToCharArray());


            foreach (string line in sLines)
            {
                // Lines are trimmed before being parsed, so indentation does not affect the
                // marker.
                var curLine = line.Trim();
                // ReadSFMLine splits a line into its marker and text; a line it refuses is
                // skipped.
                if (modSLT.ReadSFMLine(curLine, out var marker, out var txt))
                {
                    // A marker without text, or text without a marker, adds nothing.
                    if (string.IsNullOrEmpty(marker) || string.IsNullOrEmpty(txt))
                        continue;
                    if (marker == null)
                        continue;

                    // A marker not listed here is ignored.
                    switch (marker)
                    {
                        // \fac1 = FACTOR
                        case "\\fac1":
                            {
                                // The first factor is written without a leading comma; \fac2 to
                                // \fac5 add ", " before theirs. Example: \fac1 4 then \fac2 12
                                // shows "4, 12".
                                var fTitle = GetFactor(txt);
                                stext += "      <span title=\"" + fTitle + "\" class=\"fac\">" + txt + "</span>" + Crlf;
                                endTd = true;
                            }
                            break;

                        // Later factors follow the first inside the same open cell, so endTd stays
                        // true.
                        case "\\fac2":
                        case "\\fac3":
                        case "\\fac4":
                        case "\\fac5":
                            {
                                var fTitle = GetFactor(txt);
                                stext += "      <span title=\"" + fTitle + "\" class=\"fac\">, " + txt + "</span>" + Crlf;
                                endTd = true;
                            }
                            break;

                        // Each heading first closes a row left open by factors, then opens a new
                        // one with its label and leaves the cell open for the lines that follow.
                        case "\\hfac":
                            if (endTd)
                            {
                                endTd = false;
                                stext += "</td></tr>" + Crlf;
                            }
                            // The label follows the interface language: French for "fr", English
                            // otherwise.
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

                        // The rating row is closed by the \rat line that follows it.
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

                        // The remark row is closed by the \rem-en or \rem-fr line that follows it.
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
                            // The Suggestion label is the same in both languages.
                            stext += "      <tr><td>&nbsp;&nbsp;&nbsp;</td><td colspan=\"2\"><span class=\"main\">Suggestion: </span>";
                            break;

                        // \var, \mas
                        case "\\mas":
                        // \mas and \var lines become full rows, styled by the class of their own
                        // marker name.
                        case "\\var":
                            {
                                if (endTd)
                                {
                                    endTd = false;
                                    stext += "</td></tr>" + Crlf;
                                }
                                // Patterns with a bracket or parenthesis are replaced before the
                                // bare "\heb ", so the bracket ends up inside the Hebrew span.
                                // Example: "[\heb X\heb*]" becomes a hebmain span holding "[X]".
                                txt = txt.Replace("[\\heb ", "<span class=\"hebmain\">[");
                                txt = txt.Replace("[= \\heb ", "<span class=\"hebmain\">[= ");
                                txt = txt.Replace("[-\\heb ", "<span class=\"hebmain\">[-");
                                txt = txt.Replace("(\\heb ", "<span class=\"hebmain\">(");
                                txt = txt.Replace("\\heb ", "<span class=\"hebmain\">");
                                // &#8206; is a left-to-right mark, put after each Hebrew span so
                                // the English that follows is laid out left to right.
                                txt = txt.Replace("\\heb*)]", ")]</span>&#8206;");
                                txt = txt.Replace("\\heb*)", ")</span>&#8206;");
                                txt = txt.Replace("\\heb*]", "]</span>&#8206;");
                                txt = txt.Replace("\\heb*", "</span>&#8206;");
                                // Greek spans need no direction mark.
                                txt = txt.Replace("\\grk*", "</span>");
                                txt = txt.Replace("\\grk ", "<span class=\"grkmain\">");
                                // Both languages write the same row for these markers.
                                switch (s_Lang)
                                {
                                    case "EN":
                                    case "":
                                        // marker.Substring(1) drops the backslash, so the class is
                                        // "mas" or "var", the styles defined above.
                                        stext += "      <tr><td colspan=\"3\"><span class=\"" + marker.Substring(1) + "\">" + txt + "</span></td></tr>" + Crlf;
                                        break;
                                    case "FR":
                                        stext += "      <tr><td colspan=\"3\"><span class=\"" + marker.Substring(1) + "\">" + txt + "</span></td></tr>" + Crlf;
                                        break;
                                }
                            }
                            break;

                        // Completes the row opened by \hrat: the rating span and the closing tags.
                        case "\\rat":
                            {
                                var rTitle = GetRating(txt);
                                // The rating letter is shown, with its title as the tooltip.
                                stext += "      <span title=\"" + rTitle + "\" class=\"rat\">" + txt + "</span></td></tr>" + Crlf;

                            }
                            break;

                        // \bj, \jrs, \lut, \neb, \rsv, \tob
                        case "\\bj":
                        // Translation lines get their own row, labelled with the marker's name in
                        // capitals. Example: "\rsv" gives "RSV: ..." in the scr style.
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

                                stext += "      <tr><td>&nbsp;&nbsp;&nbsp;</td><td>&nbsp;&nbsp;&nbsp;</td><td><span class=\"scr\">" + marker.Substring(1).ToUpper() + ": " + txt + "</span></td></tr>" + Crlf;
                            }
                            break;

                        // \lit-en, \lit-fr
                        case "\\lit-en":
                            {
                                // Inline Hebrew and Greek get the plain heb and grk classes,
                                // without the larger main-text size.
                                txt = txt.Replace("\\heb*", "</span>&#8206;");
                                txt = txt.Replace("\\heb ", "<span class=\"heb\">");
                                txt = txt.Replace("\\grk*", "</span>");
                                txt = txt.Replace("\\grk ", "<span class=\"grk\">");
                                if (endTd)
                                {
                                    endTd = false;
                                    stext += "</td></tr>" + Crlf;
                                }
                                // Only the line in the interface language is written; its twin in
                                // the other language is dropped.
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
                                // French lines appear only when the interface is French.
                                if (s_Lang == "FR")
                                    stext += "      <tr><td>&nbsp;&nbsp;&nbsp;</td><td colspan=\"2\"><span class=\"lit\">" + txt + "</span></td></tr>" + Crlf;
                            }
                            break;

                        // \rem-en, \rem-fr
                        case "\\rem-en":
                            {
                                // The remark text goes into the cell left open by \hrem, and
                                // closes that row.
                                txt = txt.Replace("\\heb*", "</span>&#8206;");
                                txt = txt.Replace("\\heb ", "<span class=\"heb\">");
                                txt = txt.Replace("\\grk*", "</span>");
                                txt = txt.Replace("\\grk ", "<span class=\"grk\">");
                                if (endTd)
                                {
                                    endTd = false;
                                    stext += "</td></tr>" + Crlf;
                                }
                                // The open row is closed only for the matching language; the other
                                // language's line is dropped.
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
                                // French remarks appear only when the interface is French.
                                if (s_Lang == "FR")
                                    stext += "      <span class=\"rem\">" + txt + "</span></td></tr>" + Crlf;
                            }
                            break;

                        // \sug-en, \sug-fr
                        case "\\sug-en":
                            {
                                // Suggestion text closes the row opened by \hsug, in the same way
                                // as remarks.
                                txt = txt.Replace("\\heb*", "</span>&#8206;");
                                txt = txt.Replace("\\heb ", "<span class=\"heb\">");
                                txt = txt.Replace("\\grk*", "</span>");
                                txt = txt.Replace("\\grk ", "<span class=\"grk\">");
                                if (endTd)
                                {
                                    endTd = false;
                                    stext += "</td></tr>" + Crlf;
                                }
                                // Written only for the English interface.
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
            // The table is closed after the last line, whether or not a factor cell was left open.
            stext += "    </table>" + Crlf;
            stext += "  </body>" + Crlf;
            stext += "</html>" + Crlf;

            return stext;
        }

        #endregion

        private void MenuSettingsWord_Click(Object sender, EventArgs e)
        {
            // Unlike ChooseFont, this dialog also stores the font into the shared font of the
            // source's script.
            FontDialog fdlg = new FontDialog();
            fdlg.ShowColor = true;
            fdlg.Font = _fItemFont;
            fdlg.Color = _fItemColor;
            if (SafeShowFontDialog(fdlg) !=      //  FontDialog exceptions: ArgumentException - The selected font is for a non-supported character set or The selected font is not a TrueType font.
                DialogResult.Cancel)
            {
                // get the selected interlinear font
                if (!_fItemFont.Equals(fdlg.Font))
                {
                    // The shared font is updated only when the font changed.
                    _fItemFont = fdlg.Font;
                    // The shared font is chosen by the internal name of the current text; a name
                    // not listed updates only this window.
                    switch (_fText.InternalValue)
                    {
                        case "HEB":
                        case "ARM":
                            SearchModule.gHebrewFont = fdlg.Font;
                            break;
                        // Greek, Byzantine, Septuagint and "DC" share the Greek font.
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
                // The colour is taken even when the font is unchanged, and the chapter is redrawn.
                _fItemColor = fdlg.Color;
                this.DisplayChapterIfVisible();
            }
        }

        /// <summary>
        /// Showing the dialog can throw for an unusable font; this wrapper turns that into a
        /// warning and Cancel.
        /// </summary>
        private DialogResult SafeShowFontDialog(FontDialog dialog)
        {
            try
            {
                // The dialog opens without an owner window.
                return dialog.ShowDialog();
            }
            catch (System.ArgumentException)
            {
                // The message names the font the dialog was opened with.
                string message = string.Format(Localizer.Str("{0} is not a TrueType font and can't be used"), dialog.Font.Name);
                Alert.Show(message, Localizer.Str("Paratext"), AlertButtons.OK, AlertLevel.Warning);
                // Cancel makes every caller keep its old font and colour.
                return DialogResult.Cancel;
            }
        }

        private void MenuSettingsTransliteration_Click(Object sender, EventArgs e)
        {
            // Transliteration font and colour are kept in this window only; no shared font is
            // changed.
            FontDialog fdlg = new FontDialog();
            fdlg.ShowColor = true;
            fdlg.Font = _fTransFont;
            fdlg.Color = _fTransColor;
            if (SafeShowFontDialog(fdlg) != DialogResult.Cancel)
            {
                // The font is replaced only when it differs from the current one.
                if (!_fTransFont.Equals(fdlg.Font))
                {
                    _fTransFont = fdlg.Font;
                }
                // The colour is always taken, and the chapter is redrawn.
                _fTransColor = fdlg.Color;
                this.DisplayChapterIfVisible();
            }
        }
        #endregion
    }
}
