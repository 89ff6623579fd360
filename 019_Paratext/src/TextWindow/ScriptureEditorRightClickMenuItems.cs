using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using NetLoc;
using Paratext.Base;
using Paratext.Base.Themes;
using Paratext.Base.ParatextWindows;
using Paratext.Base.ScriptureEditor;
using Paratext.Data;
using Paratext.Data.Linguistics;
using Paratext.Data.Repository;
using Paratext.Data.StudyBible;
using Paratext.Data.Terms;
using Paratext.Data.Themes;
using Paratext.Data.Users;
using Paratext.InternalShared.ScriptureEditor;
using Paratext.LexicalContracts;
using Paratext.Linguistics;
using PtxUtils;
using PtxUtils.Progress;
using Paratext.SubsystemInterfaces;
using Paratext.Terms;
using Paratext.ToolsMenu;
using SIL.Scripture;
using UnicodeHelper;
using Image = System.Drawing.Image;
using System.Drawing;

namespace Paratext.TextWindow
{
    /// <summary>
    /// Provides the context menu command shown when selecting and right-clicking on a Study Bible caller that is part of a word or selection in the Text Window.
    /// </summary>
    public class MoveStudyBibleCaller : BaseStudyBibleCaller
    {
        /// <summary>
        /// Text of the menu item.
        /// </summary>
        public override string Text
        {
            get
            {
                if (_footnoteIsRightOfContext == null)
                {
                    return "";
                }
                return string.Format(Localizer.Str("MoveStudyBibleCaller_1", "Move Caller to {0} of Selection"), _footnoteIsRightOfContext.Value ? Localizer.Str("MoveStudyBibleCaller_2", "Left") : Localizer.Str("MoveStudyBibleCaller_3", "Right"));
            }
        }

        /// <summary>
        /// Always enabled.
        /// </summary>
        public override bool Enabled
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// True if the side of the caller relative to its context is known.
        /// </summary>
        public override bool Visible
        {
            get
            {
                return _footnoteIsRightOfContext != null;
            }
        }

        /// <summary>
        /// Name to use in the debug UI.
        /// </summary>
        public override string Name
        {
            get
            {
                return "StudyBibleFlipCallerToOtherSideOfAttachedWords";
            }
        }

        /// <summary>
        /// Perform the action of the context menu.
        /// </summary>
        /// <remarks>Only works for attachments that are selections or words in the text.</remarks>
        public override void Execute(object o, EventArgs ev)
        {
            // The menu item is hidden when the side is unknown. This check also stops a direct
            // call from running.
            if (_footnoteIsRightOfContext == null)
            {
                return;
            }

            var context = _context;
            if (context.ScriptureEditorControl.ShowNotEditableWarningIfNeeded())
            {
                return;
            }

            StudyBibleSourceObject source = (StudyBibleSourceObject)context.ScriptureEditorControl.UsfmPane.Usfm;
            List<UsfmModify> additions = source.Additions;

            // Edits go to a deep clone so that StudyBibleUtils.Replace can still find the original
            // cached addition in the list and swap the clone in for it.
            var attachment = _cachedAddition.DeepClone(true);
            var studyBibleAttachment = attachment.Attachment;
            var cat = context.ScriptureText.CharacterCategorizer;

            // For a word attachment, the one stored context string moves from one side to the
            // other and the old side is cleared.
            if (studyBibleAttachment.Type == AttachmentType.Word)
            {
                if (_footnoteIsRightOfContext == true)
                {
                    // The caller is right of the word, so the word's context becomes AfterContext
                    // and the caller now precedes it.
                    studyBibleAttachment.AfterContext = attachment.Attachment.BeforeContext;
                    studyBibleAttachment.BeforeContext = null;
                }
                else
                {
                    studyBibleAttachment.BeforeContext = attachment.Attachment.AfterContext;
                    studyBibleAttachment.AfterContext = null;
                }
            }
            else if (studyBibleAttachment.Type == AttachmentType.Selection)
            {
                if (!string.IsNullOrEmpty(studyBibleAttachment.SelectedText))
                {
                    // For a non-empty selection only the caller's placement flag changes and the
                    // context strings stay as they are. In right-to-left text a caller shown to
                    // the right of the selection sits before it in logical order. So the visual
                    // side is mapped through RightToLeft before choosing
                    // PlaceCallerBeforeSelection.
                    var leftSide = context.ScriptureText.RightToLeft
                        ? (_footnoteIsRightOfContext == true)
                        : (_footnoteIsRightOfContext == false);
                    studyBibleAttachment.PlaceCallerBeforeSelection = !leftSide;
                }
                else
                {
                    // there's no selection text, moving only the attachment context
                    // so move a word from one side of the caller to the other
                    if (_footnoteIsRightOfContext == true && !context.ScriptureText.RightToLeft
                        || _footnoteIsRightOfContext == false && context.ScriptureText.RightToLeft)
                    {
                        // move the last word of BeforeContext to the start of AfterContext
                        var afterContext = new UString(studyBibleAttachment.BeforeContext);

                        // Scanning starts one character before the end, so the final character
                        // always moves even if it is not word-forming. With a BeforeContext of "in
                        // the beginning" the scan stops after the space, and "beginning" moves to
                        // AfterContext. An empty BeforeContext gives -1, which skips the loop and
                        // hands a negative index to ToString.
                        int endOfWord = afterContext.Length - 1; // not at end
                                                                 // Allow for a number of what would normally be a valid part of a word
                        while (endOfWord > 0 && cat.IsWordFormingCharacter(afterContext[endOfWord - 1], true))
                            endOfWord--;

                        // AfterContext must be built before BeforeContext is overwritten, because
                        // both are taken from the same copy of the old BeforeContext.
                        studyBibleAttachment.AfterContext = afterContext.ToString(endOfWord) + studyBibleAttachment.AfterContext;
                        studyBibleAttachment.BeforeContext = afterContext.ToString(0, endOfWord);
                    }
                    else
                    {
                        // move the first word of AfterContext to the end of BeforeContext
                        var beforeContext = new UString(studyBibleAttachment.AfterContext);

                        // Scanning starts one character after the start, so the first character
                        // always moves even if it is not word-forming. It then stops at the first
                        // character that does not form a word, so only the leading word moves.
                        int beginningOfWord = beforeContext.Length > 0 ? 1 : 0; // not at start
                                                 // Allow for a number of what would normally be a valid part of a word
                        while (beginningOfWord < beforeContext.Length && cat.IsWordFormingCharacter(beforeContext[beginningOfWord], true))
                            beginningOfWord++;

                        // The moved word is appended to BeforeContext before AfterContext is
                        // shortened. Both come from the same copy of the old AfterContext, so the
                        // order between these two lines does not matter.
                        studyBibleAttachment.BeforeContext += beforeContext.ToString(0, beginningOfWord);
                        studyBibleAttachment.AfterContext = beforeContext.ToString(beginningOfWord);
                    }
                }
            }
            else
            {
                // Other attachment types have no words or selection to move past, so the text is
                // left unchanged.
                return;
            }

            // The pane is given a new source object, rebuilt from the text and the updated
            // additions, so the editor redraws with the moved caller.
            StudyBibleUtils.Replace(additions, attachment, _cachedAddition);
            StudyBibleSourceObject sb = new StudyBibleSourceObject(source.ToString(), additions, source.Pane);
            context.ScriptureEditorControl.UsfmPane.Usfm = sb;
        }
    }

    public class MoveStudyBibleCallerToVerseAttachment : BaseStudyBibleCaller
    {
        private readonly bool _start;

        /// <summary>
        /// Initializes a new instance of the <see cref="MoveStudyBibleCallerToVerseAttachment"/> class.
        /// </summary>
        public MoveStudyBibleCallerToVerseAttachment(bool start)
        {
            _start = start;
        }

        /// <summary>
        /// Text to show on the menu item.
        /// </summary>
        public override string Text
        {
            get
            {
                return string.Format(Localizer.Str("MoveStudyBibleCallerToVerseAttachment_1", "Attach Caller to {0} of Verse"), _start ? Localizer.Str("MoveStudyBibleCallerToVerseAttachment_2", "Start") : Localizer.Str("MoveStudyBibleCallerToVerseAttachment_3", "End"));
            }
        }

        /// <summary>
        /// Always enabled.
        /// </summary>
        public override bool Enabled
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Visible when not already verse.
        /// </summary>
        public override bool Visible
        {
            get
            {
                // Word and selection attachments can always move to either end of the verse. A
                // verse attachment is offered only the end it is not already at.
                if (_cachedAddition != null)
                    return _cachedAddition.Attachment.Type == AttachmentType.Word || _cachedAddition.Attachment.Type == AttachmentType.Selection || (_cachedAddition.Attachment.Type == AttachmentType.VerseStart && !_start) || (_cachedAddition.Attachment.Type == AttachmentType.VerseEnd && _start);
                return false;
            }
        }

        /// <summary>
        /// Name to use in the API.
        /// </summary>
        public override string Name
        {
            get
            {
                return $"AttachCallerTo{(_start ? "Start" : "End")}OfVerse";
            }
        }

        /// <summary>
        /// Perform the action of the context menu.
        /// </summary>
        public override void Execute(object o, EventArgs ev)
        {
            if (_cachedAddition == null)
                return;

            if (_context.ScriptureEditorControl.ShowNotEditableWarningIfNeeded())
                return;

            StudyBibleSourceObject source = (StudyBibleSourceObject)_context.ScriptureEditorControl.UsfmPane.Usfm;
            List<UsfmModify> additions = source.Additions;

            var additionClone = _cachedAddition.DeepClone(true);
            // A verse attachment is found by type alone, so the context, selection and
            // duplicate-count fields of the old attachment are cleared. This keeps them from
            // carrying over to the new attachment.
            additionClone.Attachment.BeforeContext = null;
            additionClone.Attachment.AfterContext = null;
            additionClone.Attachment.SelectedText = null;
            additionClone.Attachment.Type = _start ? AttachmentType.VerseStart : AttachmentType.VerseEnd;
            additionClone.Attachment.DuplicatesTotals = null;
            additionClone.Attachment.DuplicatesIndexs = null;

            StudyBibleUtils.Replace(additions, additionClone, _cachedAddition);
            StudyBibleSourceObject sb = new StudyBibleSourceObject(source.ToString(), additions, source.Pane);
            _context.ScriptureEditorControl.UsfmPane.Usfm = sb;
        }
    }

    /// <summary>
    /// Context menu item for the "View Biblical Terms" command.
    /// </summary>
    internal class ViewBiblicalTerms : IScriptureEditorRightClickMenuItemWithSubItems
    {
        private const int currentVerseIndex = 0;
        private const int currentChapterIndex = 1;
        private const int currentBookIndex = 2;

        private ScrText scrText;
        private VerseRef firstRef;
        private VerseRef lastRef;
        private ParatextWindow paraWindow;

        /// <summary>
        /// Set up the context for the menu item.
        /// </summary>
        /// <param name="context">Item context.</param>
        public void Setup(RightClickMenuItemContext context)
        {
            scrText = context.ScriptureText;
            firstRef = context.Reference;
            lastRef = context.Selection.EndVerseRef;

            // A reference can span a verse range or bridge. The first verse of the start reference
            // and the last verse of the end reference are kept, so the whole selection is covered.
            var firstRefVerses = new List<VerseRef>(firstRef.AllVerses());
            firstRef = firstRefVerses[0];
            var lastRefVerses = new List<VerseRef>(lastRef.AllVerses());
            lastRef = lastRefVerses[lastRefVerses.Count - 1];

            var editorControl = (Control)context.ScriptureEditorControl;
            // This is null when the editor is not hosted in a ParatextWindow. Execute reads
            // ScrollingGroup from it without checking.
            paraWindow = editorControl.FindForm() as ParatextWindow;
        }

        /// <summary>
        /// Shortcut.
        /// </summary>
        public Keys Shortcut => Keys.None;

        /// <summary>
        /// Text of the menu item.
        /// </summary>
        public string Text => Localizer.Str("ViewBiblicalTerms_1", "View Biblical Terms");

        /// <summary>
        /// Name to use in the debug UI.
        /// </summary>
        public string Name => "ContextMenuBiblicalTerms";

        /// <summary>
        /// Icon.
        /// </summary>
        public Image Icon => null;

        /// <summary>
        /// Enabled when there is a project and valid references.
        /// </summary>
        public bool Enabled
        {
            get
            {
                if (scrText == null || firstRef.IsDefault || lastRef.IsDefault)
                    return false;
                return true;
            }
        }

        /// <summary>
        /// Visible always.
        /// </summary>
        public bool Visible
        {
            get { return true; }
        }

        /// <summary>
        /// Perform the action of the context menu.
        /// </summary>
        public void Execute(object o, EventArgs ev)
        {
            if (!Enabled)
                return;

            var menuItemClicked = (ToolStripMenuItem)o;
            var theOwnerMenuItem = ((ToolStripMenuItem)menuItemClicked.OwnerItem);

            // The sub-item clicked is picked out by its position among its siblings. This position
            // has to match the order of SubMenuItemNames: verse, then chapter, then book.
            var index = theOwnerMenuItem.DropDownItems.IndexOf(menuItemClicked);
            switch (index)
            {
                // The current verse range is kept as it was set up.
                case currentVerseIndex:
                    break;
                case currentChapterIndex: // Current chapter(s)
                    // Verse 0 is used so that the range includes any content before verse 1, such
                    // as chapter headings.
                    firstRef = new VerseRef(firstRef.BookNum, firstRef.ChapterNum, 0, firstRef.Versification);
                    // The end chapter is taken from lastRef, so a selection that crosses chapters
                    // covers every chapter it touches.
                    lastRef = new VerseRef(lastRef.BookNum, lastRef.ChapterNum, lastRef.LastVerse, lastRef.Versification);
                    break;
                case currentBookIndex: // Current book
                    firstRef = new VerseRef(firstRef.BookNum, 1, 0, firstRef.Versification);
                    // The last chapter is created with verse 0 and only then given its LastVerse.
                    // LastVerse depends on the chapter and versification already held by the
                    // reference.
                    lastRef = new VerseRef(firstRef.BookNum, firstRef.LastChapter, 0, firstRef.Versification);
                    lastRef.VerseNum = lastRef.LastVerse;
                    break;
            }

            BiblicalTermsAccess.CreateToolWindow(Localizer.Str("Checks shared text StudyBible for", "For:"), firstRef, lastRef, firstRef, scrText, paraWindow.ScrollingGroup, null, false); 
        }

        /// <summary>
        /// Gets the names of the submenu items. This allows setting the localized text in the menu configuration JSON file.
        /// </summary>
        /// <value>The names of the submenu items.</value>
        public string[] SubMenuItemNames
        {
            get
            {
                return new string[]
                {
                    Localizer.Str("ViewBiblicalTerms_2", "Current verse(s)"),
                    Localizer.Str("ViewBiblicalTerms_3", "Current chapter(s)"),
                    Localizer.Str("ViewBiblicalTerms_4", "Current book")
                };
            }
        }
    }

    /// <summary>
    /// Context menu item for the FLEx "Find related words" command.
    /// </summary>
    internal class FindRelatedWords : IScriptureEditorRightClickMenuItem
    {
        private RightClickMenuItemContext context;

        /// <summary>
        /// Set up the context for the menu item.
        /// </summary>
        /// <param name="context">Item context.</param>
        public void Setup(RightClickMenuItemContext context)
        {
            this.context = context;
        }

        /// <summary>
        /// Gets the keyboard shortcut for the menu item.
        /// </summary>
        public Keys Shortcut
        {
            get { return Keys.None; }
        }

        /// <summary>
        /// Text to show on the menu item.
        /// </summary>
        public string Text
        {
            get { return Localizer.Str("FindRelatedWords_1", "Find related words (FLEx)..."); }
        }

        /// <summary>
        /// Name to use in debug UI.
        /// </summary>
        public string Name
        {
            get { return "ContextMenuFindEntry"; }
        }

        /// <summary>
        /// Icon to show on the menu item.
        /// </summary>
        public Image Icon
        {
            get { return ThemeEx.GetImage(Theme.Current, "FLEx"); }
        }

        /// <summary>
        /// Enabled when FieldWorks is installed and the associated lexical project is available.
        /// </summary>
        public bool Enabled
        {
            get
            {
                return FieldWorks.IsInstalled && context.ScriptureText != null &&
                    LexiconManager.IsAvailableDB(context.ScriptureText.Settings.AssociatedLexicalProject,
                                                context.ScriptureText.Settings.LanguageID.Id);
            }
        }

        /// <summary>
        /// Visible always.
        /// </summary>
        public bool Visible
        {
            get { return true; }
        }

        /// <summary>
        /// Perform the action of the context menu.
        /// </summary>
        public void Execute(object o, EventArgs ev)
        {
            Run(context.ScriptureText, context);
        }

        /// <summary>
        /// Run this operation directly.
        /// </summary>
        public static void Run(ScrText scrText, RightClickMenuItemContext menuContext)
        {
            // A backslash means the selection contains a USFM marker, and a marker cannot be
            // looked up as a word.
            if (menuContext.UsfmSelection.Selection.Contains(@"\"))
            {
                Alert.Show(Localizer.Str("FindRelatedWords_2", "Invalid selection. Selected text must be a simple word or phrase with no markers."),
                    Localizer.Str("FindRelatedWords_3", "Paratext"), AlertButtons.OK, AlertLevel.Error);
                return;
            }

            // Trailing whitespace is trimmed before expanding, so a selection that ends in a space
            // expands around the word and not past it.
            var newSelection = menuContext.UsfmSelection.TrimEnd().ExpandSelectionToNearestWord(scrText.CharacterCategorizer);
            var searchTerm = newSelection.Selection.Trim();
            if (searchTerm.Length > 0)
            {
                // The selection is widened before the dialog opens, so an inserted word replaces
                // the whole word rather than a part of it.
                menuContext.UsfmSelection = newSelection;

                var editable = scrText.Permissions.CanEdit(menuContext.Reference.BookNum, menuContext.Reference.ChapterNum, null, PermissionSet.Merged);
                string newWord = Run(scrText, searchTerm, editable);
                if (newWord != null)
                {
                    // The text before and after the word is kept, and only the selected word is
                    // replaced with the chosen related word.
                    menuContext.UsfmSelection = new UsfmSelection(menuContext.UsfmSelection.Before, newWord, menuContext.UsfmSelection.After);
                }
            }
        }

        /// <summary>
        /// Run this operation directly, returns new context if one is defined.
        /// </summary>
        public static string Run(ScrText scrText, string selectedWord, bool editable)
        {
            LexiconV2 lexicon;
            Lexeme entry;
            // The wait cursor is reset in finally, so a failing lexicon call does not leave it
            // showing.
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                lexicon = LexiconManager.GetAssociatedLexicon(scrText);
                if (lexicon == null)
                    return null;
                entry = lexicon.FindClosestMatchingLexeme(selectedWord);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
            if (entry == null)
            {
                Alert.Show(Localizer.Str("FindRelatedWords_4", "That entry is not yet in the dictionary"), Localizer.Str("FindRelatedWords_5",
                    "Find related words"),
                    AlertButtons.OK, AlertLevel.Info);
                return null;
            }

            // Each pass shows the words related to one entry. Choosing "Look Up" on a related word
            // makes it the next entry. Closing the dialog any other way ends the loop.
            while (entry != null)
            {
                Cursor.Current = Cursors.WaitCursor;
                RelatedLexeme[] relatedWords;
                try
                {
                    relatedWords = lexicon.GetRelatedLexemes(entry).ToArray();
                }
                finally
                {
                    Cursor.Current = Cursors.Default;
                }
                if (relatedWords.Length == 0)
                {
                    Alert.Show(Localizer.Str("FindRelatedWords_6", "There are no related words to display"),
                        Localizer.Str("FindRelatedWords_7", "Find related words"), AlertButtons.OK, AlertLevel.Info);
                    entry = null;
                }
                else
                {
                    var helpText = "Click a related word to select it and enable possible actions for that word.\n\n" +
                        "Clicking \"Look Up\" will search for words that are related to the selected related word.\n\n" +
                        "If you can edit the text, clicking \"Insert\" will replace the word you searched on with the currently selected related word.\n\n" +
                        "Clicking \"Copy\" will put the selected related word on the clipboard so you can paste it where you want.";

                    using (var frm = new RelatedLexemesForm(lexicon, entry, relatedWords, scrText.Settings.LanguageID.Id, scrText.Settings.LanguageID.Id, true,
                        "Find related words", helpText, editable))
                    {
                        frm.ShowDialog();
                        entry = frm.LookupRequested ? frm.SelectedLexeme : null;
                        if (frm.InsertRequested && frm.SelectedLexeme != null)
                        {
                            var newWord = frm.SelectedLexeme.LexicalForm;
                            // If the searched word began with a capital, the inserted form is put
                            // in sentence case to match. selectedWord is never empty here, because
                            // the caller only passes trimmed text with a length above zero.
                            if (scrText.CharacterCategorizer.IsUpper(selectedWord[0]))
                                newWord = scrText.CharacterCategorizer.ToSentenceCase(newWord);
                            return newWord;
                        }
                    }
                }
            }
            return null;
        }
    }
    /// <summary>
    /// Uses the FLEx configuration to display information in FLEx about the selected text.
    /// </summary>
    internal class FindInDictionary : IScriptureEditorRightClickMenuItem
    {
        private RightClickMenuItemContext context;

        /// <summary>
        /// Set up the context for the menu item.
        /// </summary>
        /// <param name="context">Item context.</param>
        public void Setup(RightClickMenuItemContext context)
        {
            this.context = context;
        }

        /// <summary>
        /// Gets the keyboard shortcut for the menu item.
        /// </summary>
        public Keys Shortcut
        {
            get { return Keys.Control | Keys.D; }
        }

        /// <summary>
        /// Text to show on the menu item.
        /// </summary>
        public string Text
        {
            get { return Localizer.Str("FindInDictionary_1", "Find in dictionary (FLEx)..."); }
        }

        /// <summary>
        /// Name to use in debug UI.
        /// </summary>
        public string Name
        {
            get { return "ContextMenuLookUpWord"; }
        }

        /// <summary>
        /// Icon to show on the menu item.
        /// </summary>
        public Image Icon
        {
            get { return Paratext.Base.Themes.ThemeEx.GetImage(Paratext.Data.Themes.Theme.Current, "FLEx"); }
        }

        /// <summary>
        /// Enabled when FieldWorks is installed and the associated lexical project is available.
        /// </summary>
        public bool Enabled
        {
            get
            {
                return FieldWorks.IsInstalled && context.ScriptureText != null &&
                    LexiconManager.IsAvailableDB(context.ScriptureText.Settings.AssociatedLexicalProject,
                                                context.ScriptureText.Settings.LanguageID.Id);
            }
        }

        /// <summary>
        /// Visible always.
        /// </summary>
        public bool Visible
        {
            get { return true; }
        }

        /// <summary>
        /// Perform the action of the context menu.
        /// </summary>
        public void Execute(object o, EventArgs ev)
        {
            // Deferring to a later UI-thread turn lets the context menu close before the modal
            // lexicon dialogs open.
            ProgressUtils.InvokeLaterOnUIThread(() => Run(context.ScriptureText, context));
        }

        /// <summary>
        /// Run this operation directly.
        /// </summary>
        public static void Run(ScrText scrText, RightClickMenuItemContext menuContext)
        {
            var newSelection = menuContext.UsfmSelection.TrimEnd().ExpandSelectionToNearestWord(scrText.CharacterCategorizer);
            var searchTerm = newSelection.Selection.Trim();
            if (searchTerm.Length > 0)
            {
                menuContext.UsfmSelection = newSelection;
                Run(scrText, searchTerm);
            }
        }

        /// <summary>
        /// Run this operation directly.
        /// </summary>
        public static void Run(ScrText scrText, string selectedWord)
        {
            LexiconV2 lexicon;
            List<Lexeme> entries;
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                lexicon = LexiconManager.GetAssociatedLexicon(scrText);
                if (lexicon == null)
                    return;
                entries = lexicon.FindMatchingLexemes(selectedWord).ToList();
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
            while (true)
            {
                // When nothing matched, the find dialog lets the user pick an existing entry or
                // create a new one. Choosing create leaves the loop once the create dialog closes.
                if (!entries.Any())
                {
                    using (FindLexemeForm findForm = new FindLexemeForm(selectedWord, scrText, lexicon))
                    {
                        DialogResult findFormResult = findForm.ShowDialog();
                        if (findFormResult != DialogResult.OK)
                            break;
                        if (findForm.CreateRequested)
                        {
                            var candidateLanguages = lexicon.ValidLanguages;
                            var paratextLanguages =
                                from project in ScrTextCollection.ScrTextsWithUniqueLanguages(false)
                                select project.Settings.LanguageID.Id;
                            // A new entry can be created only when at least one Paratext project's
                            // language is among the lexicon's valid languages.
                            if (!paratextLanguages.Intersect(candidateLanguages).Any())
                            {
                                string validLangs = String.Join(", ", candidateLanguages);
                                // Can't create a new entry in FLEx unless it's in a known analysis langauge
                                Alert.Show(string.Format(Localizer.Str("FindInDictionary_2",
                                    "Paratext and the associated lexical project don't have a common analysis language identifier.  In order to create new lexical entries, a Paratext project must first be created for one of the following analysis languages:\n\n{0}"),
                                    validLangs), Localizer.Str("FindInDictionary_3", "Error Creating Lexical Entry"), AlertButtons.OK, AlertLevel.Error);
                                break;
                            }
                            selectedWord = findForm.LexemeForm;
                            using (CreateLexemeForm dlg = new CreateLexemeForm(selectedWord, scrText, lexicon))
                            {
                                if (dlg.ShowDialog() == DialogResult.OK)
                                {
                                    var entry = lexicon.CreateLexeme(LexemeType.Stem, dlg.LexemeForm);
                                    var sense = entry.AddSense();
                                    if (dlg.GlossText.Length > 0)
                                        sense.AddGloss(dlg.GlossLangComboBox, dlg.GlossText);
                                    lexicon.Save();
                                }
                                break;
                            }
                        }
                        // The entry the user picked becomes the only entry shown in the summary.
                        // Its citation form is used if there is one, otherwise its lexical form.
                        selectedWord = findForm.SelectedLexeme.CitationForm ?? findForm.SelectedLexeme.LexicalForm;
                        entries.Add(findForm.SelectedLexeme);
                    }
                }

                using (var frm = new LexemeSummaryForm(scrText.Settings.LanguageID.Id, lexicon, entries))
                {
                    frm.ShowDialog();
                    if (frm.FindOtherRequested)
                    {
                        // The list is cleared so the next pass goes back to the find dialog with
                        // the last word chosen.
                        entries.Clear();
                        continue; // loop if they want to try again
                    }
                    if (frm.OpenInLexiconRequested)
                    {
                        lexicon.OpenInLexicon(frm.SelectedLexeme);
                    }
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Context menu item for the "View history for verse(s)" projects command.
    /// </summary>
    internal class ViewHistoryForVerses : IScriptureEditorRightClickMenuItem
    {
        private ScrText scrText;
        private VerseRef firstRef;
        private VerseRef lastRef;

        /// <summary>
        /// Set up the context for the menu item.
        /// </summary>
        /// <param name="context">Item context.</param>
        public void Setup(RightClickMenuItemContext context)
        {
            scrText = context.ScriptureText;
            firstRef = context.Reference;
            lastRef = context.Selection.EndVerseRef;
            // The history range has to run forward, so a selection made from end to start is
            // swapped, with a trace warning.
            if (firstRef <= lastRef)
                return;
            Trace.TraceWarning($"ViewHistoryForVerses: Switching Refs as First after last : {firstRef} {lastRef}");
            MathUtils.Swap(ref firstRef, ref lastRef);
        }

        /// <summary>
        /// Gets the keyboard shortcut for the menu item.
        /// </summary>
        public Keys Shortcut
        {
            get { return Keys.None; }
        }

        /// <summary>
        /// Text to show on the menu item.
        /// </summary>
        public string Text
        {
            get { return Localizer.Str("ViewHistoryForVerses_1", "View history for verse(s)"); }
        }

        /// <summary>
        /// Name to use in debug UI.
        /// </summary>
        public string Name
        {
            get { return "ContextMenuViewHistory"; }
        }

        /// <summary>
        /// Icon to show on the menu item.
        /// </summary>
        public Image Icon
        {
            get { return null; }
        }

        /// <summary>
        /// Enabled when the book is canonical and the project is versioned.
        /// </summary>
        public bool Enabled
        {
            get
            {
                if (scrText == null || firstRef.IsDefault || lastRef.IsDefault)
                    return false;
                return Canon.IsCanonical(firstRef.Book) && VersioningManager.IsTextVersioned(scrText);
            }
        }

        /// <summary>
        /// Visible always.
        /// </summary>
        public bool Visible
        {
            get { return true; }
        }

        /// <summary>
        /// Perform the action of the context menu.
        /// </summary>
        public void Execute(object o, EventArgs ev)
        {
            if (!Enabled)
                return;
            // Unsaved edits are saved first so the history comparison includes them. If saving
            // fails, nothing is shown.
            if (!scrText.PersistChanges())
                return; // don't proceed if it didn't work
            var versionedText = VersioningManager.Get(scrText);
            if (versionedText == null)
                return;
            var differencesTool = (DifferencesToolForm) MainForm.Current.Windows.FindOrCreateDifferenceToolWindow(scrText, true);
            // The first reference is passed as the starting position as well as the start of the
            // range.
            differencesTool.Setup(DiffToolConfigurationInfo.ForVerseHistory(versionedText.ScrText, firstRef, firstRef, lastRef), false);
            MainForm.Current.Windows.ShowWindow(differencesTool);
        }
    }
}
