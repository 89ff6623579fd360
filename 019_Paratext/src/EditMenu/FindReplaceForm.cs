/*
 * Runs a modal dialog that searches a Scripture project, or replaces text in it, on up to four
 * tabs: basic find, multi-word find, find and replace, and source-language lemma search. Static
 * factory methods pick a constructor chain, remove the tabs a caller must not see and set the
 * search engine held in findReplaceSource. Because tabs are removed, SSTabIndex turns the visible
 * tab index back into the FIND_TAB..SOURCELANG_TAB constants, and SetupTab reconfigures the shared
 * option controls from that value. Searches load results into the main list window. Replacements
 * run through findReplaceSource. Except for replace-only forms, the settings are saved in a
 * memento when the form closes and restored by SetState the next time it opens.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Collections;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Paratext.Base;
using Paratext.Base.AutoReplace;
using Paratext.Base.CommonForms;
using Paratext.Base.Help;
using Paratext.Base.ParatextWindows;
using Paratext.Base.ScriptureEditor;
using Paratext.Base.Themes;
using Paratext.Base.Themes.HtmlUI;
using Paratext.Data;
using Paratext.Data.Filters;
using Paratext.Data.Find;
using Paratext.Data.Languages;
using Paratext.EditMenu;
using Paratext.Data.ProjectProgress;
using Paratext.Marble;
using Paratext.PTLive;
using Paratext.SourceLanguageTools;
using PtxUtils;
using PtxUtils.Progress;
using PtxUtils.UI;
using PtxUtils.UI.Winforms;
using SIL.Scripture;
using Paratext.SubsystemInterfaces;
using HelpSystem;
using NetLoc;
using Paratext.Properties;
using PtxUtils.Extensions;

namespace Paratext.EditMenu
{
	/// <summary>
	/// Form for doing Find and Replace in the Scripture.
	/// </summary>
	public class FindReplaceForm : ParatextForm
	{
		/// <summary>
		/// Whether the lower options panel is expanded; toggled by cmdMore, applied by
		/// SetSizeOfBottomPanel and persisted in the memento.
		/// </summary>
		bool showMore;
		/// <summary>
		/// Engine that performs the finds and replaces; the main constructor creates a
		/// FindReplaceInFiles, and the revision constructor swaps in a FindInRevision afterwards.
		/// </summary>
		private readonly FindReplaceSource findReplaceSource;
		/// <summary>
		/// Project being searched; SetupForScrText replaces it when another project is chosen in
		/// cmbProjects.
		/// </summary>
		private ScrText scrText;
		/// <summary>
		/// Book and chapter of the verse the dialog was opened at; both stay 0 when no verse
		/// reference was supplied.
		/// </summary>
		private readonly int currentBook;
		private readonly int currentChapter;
		private readonly string selectedText;
		/// <summary>
		/// Lexicon token the enhanced-resource search was opened on; SetupTab reads its first
		/// lexical link to pre-fill the source-language box.
		/// </summary>
		private MarbleToken selectedWord;
		private bool showTransliteratedForm;
		/// <summary>
		/// Maps each editable search box to the read-only preview box that shows its text with
		/// whitespace made visible; filled in the main constructor and used by the text, resize and
		/// show-invisible handlers.
		/// </summary>
		private readonly Dictionary<Control,Control> controlToPreviewMap = new Dictionary<Control, Control>();
		/// <summary>
		/// Books chosen through the book chooser; used by ChosenPassages only when "Current Book"
		/// is not selected.
		/// </summary>
		private SelectedPassages selectedPassages = new SelectedPassages(new BookSet());
		/// <summary>
		/// Logical tab last configured by SetupTab; the -1 start guarantees that the first call is
		/// never skipped.
		/// </summary>
		private int lastTabIndex = -1;
		private readonly IParatextWindow paratextWindow;
		/// <summary>
		/// Re-entrancy guard for SetupForScrText.
		/// </summary>
		private bool scrTextSetupInProgress;
		/// <summary>
		/// Checkbox values the user last set by clicking. The replace and source-language tabs
		/// force these checkboxes, so SetupTab restores these values when going back to a find tab,
		/// and GetState saves them rather than the forced ones.
		/// </summary>
		private bool lastManuallySetWhitespaceValue;
		private readonly bool replaceOnly;
		/// <summary>
		/// Set when the form has no current verse; the current book and current chapter options are
		/// then disabled, and the Paratext Live checks in the handlers are skipped.
		/// </summary>
		private readonly bool multibookOnly;
		/// <summary>
		/// True for Marble resources; these keep the source-language tab and always search verse
		/// text.
		/// </summary>
		private readonly bool enhancedResourceSearch;
		/// <summary>
		/// Match-in value read from the memento, kept so that a forced VerseText in
		/// enhanced-resource mode is never written back over the user's saved choice.
		/// </summary>
		private MatchInOption savedMatchVerseText;
		private bool lastManuallySetIgnoreDiacritics;
		private bool lastManuallySetMatchCase;
		/// <summary>
		/// One instance per show-whitespace button (basic, multi-word, replace); the change handler
		/// keeps all three set to the same value.
		/// </summary>
		private readonly AutoReplaceButtonActions autoReplaceActionsBasic;
		private readonly AutoReplaceButtonActions autoReplaceActionsMulti;
		private readonly AutoReplaceButtonActions autoReplaceActionsReplace;

		/// <summary>
		/// Base constructor used by every chain: builds the designer controls, then localizes them.
		/// </summary>
		private FindReplaceForm()
		{
			InitializeComponent();

			ParatextLocalizer.Ctrl(this);
		}

		/// <summary>
		/// Replace-only form: runs the main constructor on the replace tab with a default VerseRef,
		/// so multibookOnly is true, then strips the tab strip down to the replace page.
		/// </summary>
		private FindReplaceForm(ScrText scrText, string word, string replacement, BookSet bookSet) :
			this(REPLACE_TAB, scrText, new VerseRef(), word, null, false, false)
		{
			replaceOnly = true;
			// Overrides the remembered restriction so that only whole words are replaced.
			cmbWordRestrictions.SelectedIndex = WHOLE_WORD_ONLY;
			Text = Localizer.Str("FindReplaceForm_1", "Find/Replace : ") + scrText.Name;
			// A null book set means every book present in the project.
			selectedPassages = new SelectedPassages(bookSet ?? scrText.BooksPresentSet);
			txtBooks.Text = bookSet == null ? BookSetX.AllBooksMessage : bookSet.Summary(scrText.BooksPresentSet);
			optChooseBooks.Checked = true;
			cmbReplaceWith.Text = replacement;
			// MULTIFIND_TAB is removed before FIND_TAB because removing index 0 first would shift
			// the multi-word page to index 0 and the replace page to index 1, and RemoveAt(1)
			// would then delete the replace page.
			SSTab1.TabPages.RemoveAt(MULTIFIND_TAB);
			SSTab1.TabPages.RemoveAt(FIND_TAB);
			// Once replaceOnly is set, SSTabIndex reports REPLACE_TAB whatever the selected page
			// index is.
			SetupTab();
		}

		/// <summary>
		/// Main constructor; every other instance constructor chains to it. The order of steps
		/// matters: the project is applied before the memento, because SetMatchOption does nothing
		/// without scrText and needs the match-in list that SetupForScrText builds.
		/// </summary>
		private FindReplaceForm(int tabIndex, ScrText scrText, VerseRef vref, string selectedText,
			IParatextWindow paratextWindow, bool hasAssociatedModule, bool useSpecification) : this()
		{
			// Only Marble resources keep the source-language page; for every other project it is
			// removed while it is still the last page, so the other pages keep their indices.
			if (scrText.IsMarbleResource)
			{
				enhancedResourceSearch = true;
			}
			else
			{
				SSTab1.TabPages.RemoveAt(SOURCELANG_TAB);
			}

			findReplaceSource = new FindReplaceInFiles(scrText, useSpecification, false);
			this.paratextWindow = paratextWindow;
			if (!enhancedResourceSearch)
			{
				cmbProjects.LoadAllScripture();
			}
			else
			{
				cmbProjects.Enabled = false;
			}

			// Height of the tab headers and border, measured before any layout change. For the
			// designer sizes this is 200 − 169 = 31. SetTabHeightInternal adds the content height
			// to it.
			originalTabHeight = SSTab1.Height - tabBasic.Height;
			cmbProjects.SelectedItem = scrText.Name;
			SetupForScrText(scrText);
			// The memento is shared by all projects; with nothing saved yet, defaults are used.
			SetState(Settings.Default.FindReplaceFormMemento ?? new FindReplaceFormMemento(), scrText);
			this.selectedText = selectedText != null ? selectedText.Trim() : "";
			// Runs after SetState so that text selected in the editor overrides the remembered
			// search text.
			SetupDefaultFieldValues();
			// KeyPreview is set in the designer, so the form sees Escape before the focused
			// control does.
			KeyDown += FindReplaceForm_KeyDown;
			SSTab1.SelectedIndex = tabIndex;
			SetupTab();
			// A real verse ties "Current Book" to that book. Opening straight on the replace tab
			// for a project in a Paratext Live session forces the current-book option, without a
			// warning.
			if (!vref.IsDefault)
			{
				currentBook = vref.BookNum;
				currentChapter = vref.ChapterNum;
				txtCurrentBook.Text = CanonX.BookNumberToName(currentBook);
				if (NeedPTLiveRestriction())
					EnforcePTLiveRestriction(false);
			}
			else
			{
				// With no verse there is no current book, so only the chosen-books option can be
				// used.
				multibookOnly = true;
				optChooseBooks.Checked = true;
				optCurrentBook.Enabled = false;
				chkCurrentChapter.Enabled = false;
				txtCurrentBook.Text = "";
			}

			SetSizeOfBottomPanel();
			// Forms opened from a module keep the replace page only when a specification is used.
			// Project and book selection are locked in either case.
			if (hasAssociatedModule)
			{
				if (!useSpecification)
				{
					SSTab1.TabPages.RemoveAt(REPLACE_TAB);
				}
				cmbProjects.Enabled = false;
				optChooseBooks.Enabled = false;
				cmdChoose.Enabled = false;
			}

			HelpSystemAccess.SetupHelpGuideTabControl(SSTab1, helpBoxControl1);

			controlToPreviewMap.Add(cmbFind, txtFindPreview);
			controlToPreviewMap.Add(txtMulti1, txtMulti1Preview);
			controlToPreviewMap.Add(txtMulti2, txtMulti2Preview);
			controlToPreviewMap.Add(txtMulti3, txtMulti3Preview);
			controlToPreviewMap.Add(txtMulti4, txtMulti4Preview);
			controlToPreviewMap.Add(txtMulti5, txtMulti5Preview);
			controlToPreviewMap.Add(txtMulti6, txtMulti6Preview);
			controlToPreviewMap.Add(cmbFindWhat, txtFindWhatPreview);
			controlToPreviewMap.Add(cmbReplaceWith, txtReplacePreview);

			// Resizing an input or its preview changes the tab height, and typing in an input
			// refreshes its preview.
			foreach (var keyValPair in controlToPreviewMap)
			{
				keyValPair.Key.Resize += control_Resize;
				keyValPair.Key.TextChanged += control_TextChanged;
				keyValPair.Value.Resize += control_Resize;
			}

			// Each instance is bound to its own show-whitespace button and inherits the project's
			// rule on invisible characters.
			autoReplaceActionsBasic = new AutoReplaceButtonActions(btnShowWhitespaceBasic, null, null, true, false)
			{
				AllowInvisibleCharacters = scrText.Settings.AllowInvisibleChars
			};
			autoReplaceActionsMulti = new AutoReplaceButtonActions(btnShowWhitespaceMulti, null, null, true, false)
			{
				AllowInvisibleCharacters = scrText.Settings.AllowInvisibleChars
			};
			autoReplaceActionsReplace = new AutoReplaceButtonActions(btnShowWhitespaceReplace, null, null, true, false)
			{
				AllowInvisibleCharacters = scrText.Settings.AllowInvisibleChars
			};
			autoReplaceActionsBasic.ShowInvisibleCharactersChanged += AutoReplaceActions_ShowInvisibleCharactersChanged;
			autoReplaceActionsMulti.ShowInvisibleCharactersChanged += AutoReplaceActions_ShowInvisibleCharactersChanged;
			autoReplaceActionsReplace.ShowInvisibleCharactersChanged += AutoReplaceActions_ShowInvisibleCharactersChanged;
			// Only the basic instance is set from the saved setting; the
			// ShowInvisibleCharactersChanged handler subscribed above copies whatever value it
			// reports to the other two instances and to the preview boxes.
			autoReplaceActionsBasic.ShowInvisibleCharacters = AutoReplaceSetting.Get(this, scrText);
		}

		/// <summary>
		/// Revision search: a find-only form over text supplied by versionGetter. The main
		/// constructor runs first with a FindReplaceInFiles, which is then replaced.
		/// </summary>
		private FindReplaceForm(ScrText scrText, IGetText versionGetter, VerseRef vref, string selectedText,
			ParatextWindow paratextWindow) : this(FIND_TAB, scrText, vref, selectedText, paratextWindow, false, false)
		{
			findReplaceSource = new FindInRevision(scrText, versionGetter);
			// Removes index 2, the replace page; the source-language page, if present, shifts down
			// by one.
			SSTab1.TabPages.RemoveAt(REPLACE_TAB);
			cmbProjects.Enabled = false;
		}

		/// <summary>
		/// Marble resources are routed to the enhanced form. Transliteration follows the owning
		/// MarbleForm, or defaults to true when the window is not a MarbleForm.
		/// </summary>
		public static FindReplaceForm CreateStandardFindReplaceForm(
			int tabIndex, ScrText scrText, VerseRef vref, string selectedText, IParatextWindow paratextWindow)
		{
			return scrText.IsMarbleResource ?
				CreateEnhancedResourceFindReplaceForm(scrText, vref, selectedText, null,
					(paratextWindow as MarbleForm)?.UseTransliteratedForm ?? true, paratextWindow, false) :
				new FindReplaceForm(tabIndex, scrText, vref, selectedText, paratextWindow, false, false);
		}

		public static FindReplaceForm CreateEnhancedResourceFindReplaceForm(ScrText scrText, VerseRef vref,
			string selectedText, MarbleToken selectedWord, bool showTransliteratedForm, IParatextWindow paratextWindow,
			bool forceFindTab)
		{
			// Opens on the find tab if forced, if text was selected or if there is no word; only a
			// word without selected text opens the source-language tab.
			bool showFindTab = forceFindTab || !String.IsNullOrEmpty(selectedText) || selectedWord == null;
			if (String.IsNullOrEmpty(selectedText) && selectedWord != null)
			{
				// A phrase becomes a regex search in which each ellipsis matches anything, so "a …
				// b" becomes "regex:a .* b"; a single word is searched by its plain value.
				if (selectedWord.PhraseText != null)
					selectedText = "regex:" + selectedWord.PhraseText.Replace("…", ".*");
				else
					selectedText = selectedWord.Value;
			}

			var findReplaceForm = new FindReplaceForm(FIND_TAB, scrText, vref, selectedText,
				paratextWindow, false, false)
			{
				showTransliteratedForm = showTransliteratedForm,
				selectedWord = selectedWord
			};

			// After the replace page is removed, the pages are Find, Multi-word and Source
			// language, so index 2 below is the source-language page, and SSTabIndex maps it to
			// SOURCELANG_TAB.
			findReplaceForm.SSTab1.TabPages.RemoveAt(REPLACE_TAB);
			if (!showFindTab)
				findReplaceForm.SSTab1.SelectedIndex = 2;
			findReplaceForm.SetupTab();
			return findReplaceForm;
		}

		public static FindReplaceForm CreateRevisionFindReplaceForm(ScrText scrText, IGetText versionGetter,
			VerseRef vref, string selectedText, ParatextWindow paratextWindow)
		{
			return new FindReplaceForm(scrText, versionGetter, vref, selectedText, paratextWindow);
		}

		public static FindReplaceForm CreateReplaceOnlyFindReplaceForm(ScrText scrText, string word,
			string replacement, BookSet bookSet)
		{
			return new FindReplaceForm(scrText, word, replacement, bookSet);
		}

		public static FindReplaceForm CreateBibleModuleFindReplaceForm(int tabIndex, ScrText scrText, VerseRef vref,
			string selectedText, ParatextWindow paratextWindow, bool useSpecification)
		{
			return new FindReplaceForm(tabIndex, scrText, vref, selectedText, paratextWindow, true, useSpecification);
		}

		/// <summary>
		/// Without a filter, shows the dialog on the source-language tab with the formatted lemma
		/// already entered. With a filter, no dialog is shown: every occurrence in the resource's
		/// books is collected, the filter removes the rejected ones and the rest are loaded
		/// straight into a list window.
		/// </summary>
		public static void PerformSourceWordSearch(ParatextWindow owningWindow, MarbleScrText marbleText,
			MarbleToken selectedWord, Lexicon_Entry entry, int baseIndex, int meaningIndex,
			bool showTransliteratedForm, VerseRef vRef, Func<MarbleExtendedData, bool> resultFilter = null)
		{
			if (resultFilter == null)
			{
				using (var findReplace = CreateEnhancedResourceFindReplaceForm(marbleText, vRef, null, selectedWord,
					showTransliteratedForm, owningWindow, false))
				{
					findReplace.txtSourceLanguageWord.Text =
						FormatWord(baseIndex, meaningIndex, entry, showTransliteratedForm, vRef.BookNum);
					findReplace.ShowDialog();
				}
			}
			else
			{
				var findResults = new List<VerseListItem>();
				FindEntryOccurrences(marbleText, entry, baseIndex, meaningIndex, findResults, true,
					showTransliteratedForm, false, vRef.BookNum,
					new SelectedPassages(marbleText.BooksPresentSet));
				// Items built by FindEntryOccurrences always carry MarbleExtendedData, so this
				// cast holds.
				findResults.RemoveAll(
					e => !resultFilter((MarbleExtendedData) e.ExtendedData));
				var listWindow = MainForm.Current.Windows.FindOrCreateListWindow(true);
				var findHandler = new FindVerseListHandler(new SelectedPassages(marbleText.BooksPresentSet),
					DateTime.Now, 
					new string[] {FormatWord(baseIndex, meaningIndex, entry, showTransliteratedForm, vRef.BookNum)});
				listWindow.LoadFindResults(findHandler, findResults, ListWindowLoadType.ClearSaveType, marbleText,
					owningWindow, entry.Lemma, baseIndex, meaningIndex, vRef.BookNum, false);
				listWindow.Show();
			}
		}

		/// <summary>
		/// Counts occurrences without verse context; the count is the number of distinct lexicon
		/// references that fall in the selected books.
		/// </summary>
		public static int GetSourceWordOccurrenceCount(MarbleScrText marbleText, Lexicon_Entry entry, int baseIndex, int meaningIndex, int bookNum, BookSet selectedBooks)
		{
			var findResults = new List<VerseListItem>();
			FindEntryOccurrences(marbleText, entry, baseIndex, meaningIndex, findResults, false, false, false, bookNum, new SelectedPassages(selectedBooks));
			return findResults.Count;
		}

		/// <summary>
		/// Selected text seeds the basic, first multi-word and replace-find boxes. cmbFind is set
		/// first because its TextChanged handler clears the other two; setting them in the other
		/// order would lose them.
		/// </summary>
		private void SetupDefaultFieldValues()
		{
			if (selectedText != "")
			{
				cmbFind.Text = selectedText;
				txtMulti1.Text = selectedText;
				cmbFindWhat.Text = selectedText;
			}
		}

		/// <summary>
		/// Points the form and every search box at a project and rebuilds the project-dependent
		/// options. Setting cmbProjects.ScrText or control fonts can lead back here through
		/// cmbProjects_SelectedIndexChanged or control_FontChanged; the flag stops that recursion.
		/// </summary>
		private void SetupForScrText(ScrText scrText)
		{
			if(scrText == null || scrTextSetupInProgress)
				return;

			scrTextSetupInProgress = true;
			try
			{
				Text = string.Format(Localizer.Str("FindReplaceForm_2", "Find/Replace: {0}"), scrText.Name);
				cmbProjects.ScrText = scrText;
				this.scrText = scrText;

				cmbFind.ScrText = scrText;
				txtFindPreview.ScrText = scrText;
				txtMulti1.ScrText = scrText;
				txtMulti1Preview.ScrText = scrText;
				txtMulti2.ScrText = scrText;
				txtMulti2Preview.ScrText = scrText;
				txtMulti3.ScrText = scrText;
				txtMulti3Preview.ScrText = scrText;
				txtMulti4.ScrText = scrText;
				txtMulti4Preview.ScrText = scrText;
				txtMulti5.ScrText = scrText;
				txtMulti5Preview.ScrText = scrText;
				txtMulti6.ScrText = scrText;
				txtMulti6Preview.ScrText = scrText;

				cmbFindWhat.ScrText = scrText;
				txtFindWhatPreview.ScrText = scrText;
				cmbReplaceWith.ScrText = scrText;
				txtReplacePreview.ScrText = scrText;
				// A read-only project keeps the replace page but disables it; SetupTab then also
				// disables the Replace button.
				tabReplacement.Enabled = scrText.Settings.Editable;

				SetupTab();
				SetTabHeight();
				SetMatchOptions();
				// The engine is told about the project last, after the controls and the match
				// options are rebuilt.
				findReplaceSource.ChangeScrText(scrText);
			}
			finally
			{
				scrTextSetupInProgress = false;
			}
		}
		/// <summary>
		/// Indexes into cmbWordRestrictions; index 0 is "No Restriction".
		/// </summary>
		private const int WHOLE_WORD_ONLY = 1;
		private const int BEGINNING_OF_WORD = 2;
		private const int END_OF_WORD = 3;
		private readonly int originalTabHeight;
		/// <summary>
		/// Handler returned by the last InvokeLaterOnIdle call, passed back on the next call.
		/// </summary>
		EventHandler setTabHeightHandler;
		/// <summary>
		/// Created on first use by ShowWarningMessage and then reused.
		/// </summary>
		private RibbonWarningMessage rbnWarningMessage;

		/// <summary>
		/// Defers the resize until the application is idle; it is called from many resize and tab
		/// events.
		/// </summary>
		private void SetTabHeight()
		{
			setTabHeightHandler = ProgressUtils.InvokeLaterOnIdle(SetTabHeightInternal, setTabHeightHandler);
		}

		bool _inSetTabHeight = false;
		/// <summary>
		/// Sizes the tab control to fit the tallest of the three input tabs, using each preview
		/// box's bottom while previews are shown. For example, with original height 31 and bottoms
		/// 86, 142 and 141, the height becomes 31 + 142 + 5 = 178. Zero means the constructor has
		/// not yet measured the header height.
		/// </summary>
		private void SetTabHeightInternal()
		{
			if (_inSetTabHeight || originalTabHeight == 0)
				return;
			_inSetTabHeight = true;
			bool showInvisibleCharacters = autoReplaceActionsBasic.ShowInvisibleCharacters;
			var bottom1 = showInvisibleCharacters ? txtFindPreview.Bottom : cmbFind.Bottom;
			var bottom2 = showInvisibleCharacters ? txtMulti6Preview.Bottom : txtMulti6.Bottom;
			var bottom3 = showInvisibleCharacters ? txtReplacePreview.Bottom : cmbReplaceWith.Bottom;
			SSTab1.Height = originalTabHeight + Math.Max(Math.Max(bottom1, bottom2), bottom3) + 5;

			_inSetTabHeight = false;
		}

		/// <summary>
		/// Logical tab numbers in designer order; after pages are removed they can differ from
		/// SSTab1.SelectedIndex, so read the tab through SSTabIndex.
		/// </summary>
		public const int FIND_TAB = 0;
		public const int MULTIFIND_TAB = 1;
		public const int REPLACE_TAB = 2;
		public const int SOURCELANG_TAB = 3;

		/// <summary>
		/// In enhanced mode the replace page is gone and the source-language page is last, so the
		/// last index maps to SOURCELANG_TAB and indices 0 and 1 stay the same. Elsewhere only the
		/// last page can be removed, so indices match, except in replace-only forms, which always
		/// report REPLACE_TAB.
		/// </summary>
		private int SSTabIndex
		{
			get
			{
				if (enhancedResourceSearch)
				{
					return SSTab1.SelectedIndex != SSTab1.TabCount - 1 ? SSTab1.SelectedIndex : SOURCELANG_TAB;
				}
				return replaceOnly ? REPLACE_TAB : SSTab1.SelectedIndex;
			}
		}

		private bool DoingReplace => SSTabIndex == REPLACE_TAB;

		/// <summary>
		/// Paratext Live only matters while replacing in a project that has a running session.
		/// </summary>
		private bool NeedPTLiveRestriction()
		{
			return DoingReplace && PTLiveControlCentre.Default.IsRunning(scrText);
		}

		/// <summary>
		/// Enables "Current Book" even where the constructor disabled it, then selects it, limiting
		/// the replace to one book.
		/// </summary>
		private void EnforcePTLiveRestriction(bool showWarning)
		{
			optCurrentBook.Enabled = true;
			optCurrentBook.Checked = true;
			if (showWarning)
				ShowPTLiveRestrictionWarning();
		}

		private void ShowPTLiveRestrictionWarning()
		{
			Alert.Show(this, Localizer.Str("FindReplaceForm_3",
				"Paratext Live can only make this change in one book at a time. To make this change, you first need to leave your Paratext Live session."),
				Localizer.Str("FindReplaceForm_4", "Paratext"), AlertButtons.OK,
				AlertLevel.Warning);
		}

		/// <summary>
		/// Indexes into cmbList, in the order of its designer items.
		/// </summary>
		const int CREATE_LIST = 0;
		const int ADD_TO_LIST = 1;
		const int REMOVE_FROM_LIST = 2;
		const int SHARED_WITH_LIST = 3;

		/// <summary>
		/// Reconfigures the shared controls for the logical tab; it does nothing if that tab is
		/// already set up. Focus is not moved while cmbProjects has it, because a project change
		/// calls this method through SetupForScrText.
		/// </summary>
		private void SetupTab()
		{
			if(lastTabIndex == SSTabIndex)
				return;

			switch(SSTabIndex)
			{
				case FIND_TAB:
					cmbFind.SelectionStart = 0;
					cmbFind.SelectionLength = 0;
					if(!cmbProjects.Focused)
						cmbFind.Select();
					cmdFindReplace.Enabled = true;
					cmdFindReplace.Text = Localizer.Str("FindReplaceForm_5", "&Find");
					// Leaving the replace or source-language tab restores the user's own option
					// values over the forced ones.
					chkIgnoreWhitespaceDifferences.Checked = lastManuallySetWhitespaceValue;
					chkIgnoreWhitespaceDifferences.Enabled = true;
					chkMatchCase.Checked = lastManuallySetMatchCase;
					chkMatchCase.Enabled = true;
					chkIgnoreDiacritics.Checked = lastManuallySetIgnoreDiacritics;
					chkIgnoreDiacritics.Enabled = true;
					break;

				case MULTIFIND_TAB:
					cmdFindReplace.Enabled = true;
					cmdFindReplace.Text = Localizer.Str("FindReplaceForm_6", "&Find");
					// An empty first multi-word box takes the basic search text, selected so that
					// typing replaces it.
					if(txtMulti1.Text == "")
						txtMulti1.Text = cmbFind.Text;
					txtMulti1.SelectionStart = 0;
					txtMulti1.SelectionLength = txtMulti1.Text.Length;
					if(!cmbProjects.Focused)
						txtMulti1.Select();
					chkIgnoreWhitespaceDifferences.Checked = lastManuallySetWhitespaceValue;
					chkIgnoreWhitespaceDifferences.Enabled = true;
					chkMatchCase.Checked = lastManuallySetMatchCase;
					chkMatchCase.Enabled = true;
					chkIgnoreDiacritics.Checked = lastManuallySetIgnoreDiacritics;
					chkIgnoreDiacritics.Enabled = true;
					break;

				case REPLACE_TAB:
					// The replace search box is seeded from the basic search; focus goes to
					// whichever box still needs input.
					if(cmbFindWhat.Text == "")
						cmbFindWhat.Text = cmbFind.Text;
					if(cmbFindWhat.Text == "")
					{
						if(!cmbProjects.Focused)
							cmbFindWhat.Select();
					}
					else
					{
						cmbReplaceWith.SelectionStart = 0;
						cmbReplaceWith.SelectionLength = 0;
						if(!cmbProjects.Focused)
							cmbReplaceWith.Select();
					}
					cmdFindReplace.Enabled = tabReplacement.Enabled;
					cmdFindReplace.Text = Localizer.Str("FindReplaceForm_7", "&Replace");
					// Replacement is always case-sensitive and exact, matching the fixed options
					// in DoReplace, so these checkboxes are locked to those values.
					chkMatchCase.Enabled = false;
					chkMatchCase.Checked = true;
					chkIgnoreDiacritics.Enabled = false;
					chkIgnoreDiacritics.Checked = false;
					chkIgnoreWhitespaceDifferences.Checked = false;
					chkIgnoreWhitespaceDifferences.Enabled = false;
					break;
				case SOURCELANG_TAB:
					// Text is filled in from the selected word's first lexical link only when the
					// box is empty, so a lemma the user typed, or one set by
					// PerformSourceWordSearch, is kept.
					var link = MarbleLexicalLink.ParseLexicalLinks(selectedWord?.LexicalLinks)
						.FirstOrDefault();
					if(link != null && String.IsNullOrEmpty(txtSourceLanguageWord.Text))
					{
						var sourceLangBible = ScrTextCollection.Find("HEB", false, false);
						// Transliterated display takes the box's text source from book MAT of the
						// project found as "HEB"; otherwise from the current book. Either is null
						// if that project is not found.
						if (showTransliteratedForm)
							txtSourceLanguageWord.ScrText = sourceLangBible?.GetJoinedText(Canon.BookIdToNumber("MAT", true));
						else
							txtSourceLanguageWord.ScrText = sourceLangBible?.GetJoinedText(currentBook);

						var entry = MarbleDataAccess.Default.GetEntry(link.DbKey);
						txtSourceLanguageWord.Text = FormatWord(
							link.BaseForm, link.LexMeaning, entry, showTransliteratedForm, currentBook);
					}

					// Caret placement and focus run through the HTML editor adaptor, putting the
					// caret at the end of the lemma.
					txtSourceLanguageWord.HtmlEditorAdaptor.Perform(() =>
					{
						txtSourceLanguageWord.SelectionLength = 0;
						txtSourceLanguageWord.SelectionStart = txtSourceLanguageWord.Text.Length;
						txtSourceLanguageWord.Focus();
					});

					chkIgnoreWhitespaceDifferences.Checked = false;
					chkIgnoreWhitespaceDifferences.Enabled = false;
					chkMatchCase.Checked = false;
					chkMatchCase.Enabled = false;
					chkIgnoreDiacritics.Checked = false;
					chkIgnoreDiacritics.Enabled = false;
					break;
			}

			// Replacing produces no result list, so the list options are disabled on that tab.
			chkShowInContext.Enabled = !DoingReplace;
			chkQuickReference.Enabled = !DoingReplace;
			cmbList.Enabled = !DoingReplace;
			lastTabIndex = SSTabIndex;
		}

		/// <summary>
		/// Builds the lemma label with a suffix that picks a base form and meaning, shown 1-based.
		/// With 2 base forms, baseIndex 1 and meaningIndex 0, where that base form has 3 meanings,
		/// the result is "lemma 2-1". With one base form of 3 meanings and meaningIndex 2, it is
		/// "lemma -3". When baseIndex is negative, or there is one base form with one meaning, the
		/// bare lemma is returned. When baseIndex is 0 or more, the entry must have at least one
		/// base form.
		/// </summary>
		public static string FormatWord(int baseIndex, int meaningIndex, Lexicon_Entry entry,
			bool showTransliteratedForm, int bookNum)
		{
			var lemmaString = LemmaDisplayForm(entry.Lemma, showTransliteratedForm, bookNum);
			if (baseIndex >= 0 && (entry.BaseForms.Count > 1 || entry.BaseForms[0].LEXMeanings.Count > 1))
			{
				lemmaString += " ";
				if (entry.BaseForms.Count > 1)
					lemmaString += (baseIndex + 1).ToString();
				if (meaningIndex >= 0 && entry.BaseForms[baseIndex].LEXMeanings.Count > 1)
					lemmaString += "-" + (meaningIndex + 1);
			}

			return lemmaString;
		}

		/// <summary>
		/// Height 0 hides the options panel; when shown, it extends just past the help box.
		/// </summary>
		private void SetSizeOfBottomPanel()
		{
			if(showMore)
			{
				pnlBottom1.Height = helpBoxControl1.Bottom + 10;
				cmdMore.Text = "<< " + Localizer.Str("FindReplaceForm_8", "Less");
			}
			else
			{
				pnlBottom1.Height = 0;
				cmdMore.Text = Localizer.Str("FindReplaceForm_9", "More") + " >>";
			}
		}

		private void cmdMore_Click(object sender, EventArgs e)
		{
			showMore = !showMore;
			SetSizeOfBottomPanel();
		}

		void FindReplaceForm_KeyDown(object sender, KeyEventArgs e)
		{
			Keys keyCode = e.KeyCode;
			if(keyCode == Keys.Escape)
				DialogResult = DialogResult.Cancel;
		}

		/// <summary>
		/// Passages a search or replace covers. "Current Book" gives that book, optionally narrowed
		/// to the current chapter, for example book 40 chapter 5 gives BookPriority(40, "5");
		/// otherwise the chooser's selection is used.
		/// </summary>
		SelectedPassages ChosenPassages
		{
			get
			{
				if(optCurrentBook.Checked)
				{
					if (chkCurrentChapter.Checked)
						return new SelectedPassages(new BookPriority( currentBook, currentChapter.ToString()));

					return new SelectedPassages(new BookPriority(currentBook));
				}
				return selectedPassages;
			}
		}

		/// <summary>
		/// A non-null out value from Convert is taken to mean that some replacement characters
		/// cannot be encoded; the user is warned and the replace does not run.
		/// </summary>
		bool ReplacementHasCharsNotInCurrentEncoding()
		{
			string converted;
			scrText.Settings.Encoder.Convert(cmbReplaceWith.Text, out converted);
			if (converted != null)
			{
				Alert.Show(Localizer.Str("FindReplaceForm_10", "One or more replacement characters not valid in this project encoding."), Localizer.Str("FindReplaceForm_11", "Paratext"),	AlertButtons.OK,
					AlertLevel.Warning);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Whole Word Only sets both word-boundary flags; Beginning of Word and End of Word each
		/// set one.
		/// </summary>
		bool MatchAtBeginningOfWord => cmbWordRestrictions.SelectedIndex == WHOLE_WORD_ONLY ||
		                               cmbWordRestrictions.SelectedIndex == BEGINNING_OF_WORD;

		bool MatchAtEndOfWord => cmbWordRestrictions.SelectedIndex == WHOLE_WORD_ONLY ||
		                               cmbWordRestrictions.SelectedIndex == END_OF_WORD;

		/// <summary>
		/// Returns true once the replace has run, closing the dialog, and false when it is refused
		/// (unencodable characters or a regex replacement), which leaves the dialog open for
		/// editing.
		/// </summary>
		bool DoReplace()
		{
			if(ReplacementHasCharsNotInCurrentEncoding())
				return false;
			var options = new FindReplaceOptions
			{
				MatchOnlyIn = GetMatchOption(),
				MatchCase = true,
				MatchAtBeginningOfWord = MatchAtBeginningOfWord,
				MatchAtEndOfWord = MatchAtEndOfWord,
				IgnoreWhitespaceDifferences = false,
				ShowInvisibleCharacters = autoReplaceActionsReplace.ShowInvisibleCharacters
			};

			var searchText = cmbFindWhat.Text;
			var replaceText = cmbReplaceWith.Text;
			// Only the search text may be a regex; a "regex:" prefix on the replacement is
			// rejected.
			if (replaceText.StartsWith("regex:"))
			{
				Alert.Show(Localizer.Str("FindReplaceForm_12",
						"Regular expressions are not supported in the replacement text."),
					Localizer.Str("FindReplaceForm_13", "Paratext"),
					AlertButtons.OK, AlertLevel.Info);
				return false;
			}

			ProgressUtils.ExecuteOnSameThread(Localizer.Str("FindReplaceForm_14", "Searching text..."), CancelModes.GiveUp,
				() => findReplaceSource.DoReplace(searchText, replaceText, options, ChosenPassages, false, true, true));

			return true;
		}

		/// <summary>
		/// Returns the number of matches; 0, from no match or a bad regex, keeps the dialog open.
		/// Control values are read into locals first because the search runs inside
		/// ProgressUtils.Execute, and errors are sent back with InvokeOnUIThread.
		/// </summary>
		int DoFind()
		{
			int totalFound = 0;

			var items = new List<VerseListItem>();
			bool isMultipleWordFind = SSTabIndex == MULTIFIND_TAB;
			var searchText = cmbFind.Text;
			var multiText1 = txtMulti1.Text;
			var multiText2 = txtMulti2.Text;
			var multiText3 = txtMulti3.Text;
			var multiText4 = txtMulti4.Text;
			var multiText5 = txtMulti5.Text;
			var multiText6 = txtMulti6.Text;

			var options = new FindReplaceOptions
			{
				MatchOnlyIn = GetMatchOption(),
				MatchCase = chkMatchCase.Checked,
				IgnoreDiacritics = chkIgnoreDiacritics.Checked,
				IgnoreWhitespaceDifferences = chkIgnoreWhitespaceDifferences.Checked,
				MatchAtBeginningOfWord = MatchAtBeginningOfWord,
				MatchAtEndOfWord = MatchAtEndOfWord,
				IgnoreUsfmMarkers = searchText.All(c => c != '\\')
			};
			var hadRegexError = false;
			ProgressUtils.Execute(NetLoc.Localizer.Str("FindReplaceForm_15", "Searching text..."), CancelModes.GiveUp,
				() =>
				{
					try
					{
						if (isMultipleWordFind)
							totalFound = findReplaceSource.DoFind(multiText1, multiText2, multiText3, multiText4,
							multiText5, multiText6, ChosenPassages, options, chkShowInContext.Checked, items);
						else
							totalFound = findReplaceSource.DoFind(searchText, ChosenPassages, options, chkShowInContext.Checked, items);
					}
					catch (SearchRegexInvalidException e)
					{
						ProgressUtils.InvokeOnUIThread(() =>
						{
							ShowWarningMessage(String.Format(Localizer.Str("FindReplaceForm_16", "Regular expression is not valid: {0}"), e.RegexStr));
						});
						hadRegexError = true;
					}
				},
				false);

			// A regex error already showed its warning, so no not-found message is added.
			if (hadRegexError)
				return 0;
			// if we got something to display; load display to the hilt!
			if (totalFound != 0)
			{
				// The dialog hides before the list window loads, and the quick-reference choice is
				// saved in settings for the list.
				Hide();
				Settings.Default.List_UseQuickMode = chkQuickReference.Checked;
				var listWindow = MainForm.Current.Windows.FindOrCreateListWindow(true);
				listWindow.LoadFindResults(CreateFindListHandler(), items, GetListLoadOption(), scrText, paratextWindow,
					Settings.Default.List_UseQuickMode);
			}
			else
			{
				ShowWarningMessage(GetNotFoundMessage(options));
			}
			return totalFound;
		}

		/// <summary>
		/// Maps the list-operation combo to a load type and resets the combo to Create List, so
		/// each later search starts a new list unless the user chooses again.
		/// </summary>
		private ListWindowLoadType GetListLoadOption()
		{
			ListWindowLoadType option = ListWindowLoadType.ClearSaveType;
			switch (cmbList.SelectedIndex)
			{
				case CREATE_LIST:
					option = ListWindowLoadType.ClearSaveType;
					break;
				case ADD_TO_LIST:
					option = ListWindowLoadType.AddToListType;
					break;
				case REMOVE_FROM_LIST:
					option = ListWindowLoadType.RemoveFromListType;
					break;
				case SHARED_WITH_LIST:
					option = ListWindowLoadType.SharedWithListType;
					break;
			}
			cmbList.SelectedIndex = CREATE_LIST;
			return option;
		}

		/// <summary>
		/// Searches every lexicon entry that matches the typed lemma and returns true when anything
		/// was found, which closes the dialog.
		/// </summary>
		bool DoSourceLanguageFind()
		{
			var items = new List<VerseListItem>();
			var marbleText = (MarbleScrText) scrText;

			var label = UpdateSearchLabel(out var baseIndex, out var meaningIndex);
			var searchInContext = chkShowInContext.Checked;
			foreach (var entry in label)
			{
				FindEntryOccurrences(marbleText, entry, baseIndex, meaningIndex,
					items, searchInContext, showTransliteratedForm, chkCurrentChapter.Checked, currentBook, ChosenPassages);
				// After 10,000 items with context the user is asked whether to go on. Cancel stops
				// searching further entries; continuing searches the remaining entries without
				// context.
				if (searchInContext && items.Count >= 10000)
				{
					if (FindSource.AskIfSearchShouldContinue() == AlertResult.Cancel)
					{
						break;
					}
					searchInContext = false;
				}
			}

			if (items.Count > 0)
			{
				var listWindow = MainForm.Current.Windows.FindOrCreateListWindow(true);
				listWindow.LoadFindResults(CreateFindListHandler(), items,
					GetListLoadOption(), scrText, paratextWindow, false);
				listWindow.Show();
			}
			else
			{
				ShowWarningMessage(Localizer.Str("FindReplaceForm_17", "No occurrences of the selected words were found in the chosen books."));
			}
			return items.Count > 0;
		}

		/// <summary>
		/// Adds one list item per distinct lexicon reference of the chosen base forms and meanings
		/// (negative indices mean all), limited to the chosen passages. References shorter than 14
		/// characters are skipped. The first nine characters are parsed as an integer verse
		/// reference in the Original versification, converted to the project's versification, and
		/// characters 9 to 13 give the number passed with the found token.
		/// </summary>
		public static void FindEntryOccurrences(MarbleScrText marbleText, Lexicon_Entry entry, int baseIndex, int meaningIndex,
			List<VerseListItem> items, bool showInContext, bool showTransliteratedForm, bool currentChapterOnly, int bookNum, SelectedPassages chosenPassages)
		{
			var lemmaString = FormatWord(baseIndex, meaningIndex, entry, showTransliteratedForm, bookNum);

			var refSet = new HashSet<string>();
			foreach (var baseForm in GetBaseForms(entry, baseIndex))
			{
				foreach (var meaningForm in GetMeaningForms(baseForm, meaningIndex))
				{
					foreach (var meaningRef in meaningForm.LEXReferences.Where(r=> r.Length >= 14))
					{
						var vRef = new VerseRef(Int32.Parse(meaningRef.Substring(0, 9)), ScrVers.Original);
						vRef.ChangeVersification(marbleText.Settings.Versification);
						// The same reference can occur under several base forms or meanings; the
						// set keeps only its first occurrence.
						if (refSet.Contains(meaningRef))
							continue;
						refSet.Add(meaningRef);
						if (currentChapterOnly && !chosenPassages.IsChapterSelected(vRef))
							continue;
						if (!chosenPassages.IsBookSelected(vRef.BookNum))
							continue;
						// If no token is found for the reference, the item selects the whole
						// verse.
						var token = marbleText.FindToken(vRef, meaningRef);
						var selection = token != null
							? new ScriptureSelection(vRef, token.Value, Int32.Parse(meaningRef.Substring(9, 5)))
							: new ScriptureSelection(vRef);
						items.Add(new VerseListItem(selection,
							new MarbleExtendedData(marbleText, lemmaString, token, showInContext)));
					}
				}
			}
		}

		/// <summary>
		/// A negative index yields every base form; otherwise only the one at that index.
		/// </summary>
		private static IEnumerable<Lexicon_BaseForm> GetBaseForms(Lexicon_Entry entry, int baseIndex)
		{
			if (baseIndex >= 0)
				yield return entry.BaseForms[baseIndex];
			else
			{
				foreach (var baseForm in entry.BaseForms)
					yield return baseForm;
			}
		}

		/// <summary>
		/// A negative index yields every meaning of the base form; otherwise only the one at that
		/// index.
		/// </summary>
		private static IEnumerable<Lexicon_LexicalMeaning> GetMeaningForms(Lexicon_BaseForm baseForm, int meaningIndex)
		{
			if (meaningIndex >= 0)
				yield return baseForm.LEXMeanings[meaningIndex];
			else
			{
				foreach (var meaningForm in baseForm.LEXMeanings)
					yield return meaningForm;
			}
		}

		/// <summary>
		/// Shows a message in a ribbon laid over the top of the form; it is created on first use at
		/// the layout panel's position and width and reused afterwards.
		/// </summary>
		private void ShowWarningMessage(string message)
		{
			if (rbnWarningMessage == null)
			{
				rbnWarningMessage = new RibbonWarningMessage();
				rbnWarningMessage.MessageType = RibbonMessageType.Question;
				rbnWarningMessage.Icon = RibbonIconType.QuestionIcon;
				rbnWarningMessage.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
				rbnWarningMessage.AutoSize = true;
				rbnWarningMessage.AutoSizeMode = AutoSizeMode.GrowAndShrink;
				rbnWarningMessage.Location = tableLayoutPanelForm.Location;
				rbnWarningMessage.Width = tableLayoutPanelForm.Width;
				rbnWarningMessage.MinimumSize = new Size(rbnWarningMessage.Width, 0);
				Controls.Add(rbnWarningMessage);
			}

			rbnWarningMessage.BringToFront();
			rbnWarningMessage.SetMessage(new LabelTextSpan(message));
			rbnWarningMessage.Visible = true;
		}

		/// <summary>
		/// Picks the most helpful not-found hint. A verse-text-only search containing a backslash
		/// gets the "All text" hint. Any restricting option gets the "More&gt;&gt;" hint, and with
		/// the defaults (Match Case on) that is the usual case. Only fully relaxed options give the
		/// plain message.
		/// </summary>
		private string GetNotFoundMessage(FindReplaceOptions options)
		{
			if (options.MatchOnlyIn == MatchInOption.VerseText && !options.IgnoreUsfmMarkers)
				return Localizer.Str("FindReplaceForm_18",
					"No matches found. To find all matches that include a backslash (\\), select \"All text\" in the \"Match in\" dropdown list.");
			if (options.MatchOnlyIn == MatchInOption.VerseText || options.MatchAtBeginningOfWord ||
				options.MatchAtEndOfWord || options.MatchCase ||
				!options.IgnoreWhitespaceDifferences || !options.IgnoreDiacritics)
				return Localizer.Str("FindReplaceForm_19", "No matches found. You may need to click \"More>>\" and choose less restrictive options.");

			return Localizer.Str("FindReplaceForm_20", "No matches found.");
		}

		/// <summary>
		/// The texts stored in the list header follow the tab: one basic text, six multi-word
		/// texts, or the source-language text for any other tab.
		/// </summary>
		private VerseListHandler CreateFindListHandler()
		{
			string[] findTexts;
			if (SSTabIndex == FIND_TAB)
				findTexts = new [] {cmbFind.Text};
			else if (SSTabIndex == MULTIFIND_TAB)
				findTexts = new [] {txtMulti1.Text, txtMulti2.Text, txtMulti3.Text, txtMulti4.Text, txtMulti5.Text,
					txtMulti6.Text};
			else
				findTexts = new [] {txtSourceLanguageWord.Text};
			return new FindVerseListHandler(ChosenPassages, DateTime.Now, findTexts);
		}

		/// <summary>
		/// Header and metadata for a list of find results; the values are fixed when the search
		/// runs.
		/// </summary>
		class FindVerseListHandler : VerseListHandler
		{
			private readonly SelectedPassages selectedPassages;
			private readonly DateTime dateRun;
			private readonly string[] findTexts;

			public FindVerseListHandler(SelectedPassages selectedPassages, DateTime dateRun, string[] findTexts)
			{
				this.selectedPassages = selectedPassages;
				this.dateRun = dateRun;
				this.findTexts = findTexts;
			}
			
			public string LongHeader
			{
				get
				{
					var header = new StringBuilder();
					header.Append(selectedPassages.Summary());
					header.Append("; ");
					header.Append(GetFindString());
					// After right-to-left search text a left-to-right mark is appended, so the
					// date that follows is laid out after it.
					var direction = AutoDirectionAdapter.DetermineDirection(findTexts[0],
						Localizer.RightToLeft ? RightToLeft.Yes : RightToLeft.No);
					if (direction == RightToLeft.Yes)
						header.Append('\u200e');
					header.AppendFormat("; {0:yyyy-MM-dd HH:mm}", dateRun);
					return header.ToString();
				}
			}
			
			public string ShortHeader => GetFindString();

			public string HeaderTooltip => null;

			public VerseListType Type => VerseListType.Find;

			public string Parameter => findTexts[0];

			public bool SupportsReload => false;

			public void ReloadList(object owningForm)
			{
				throw new NotImplementedException();
			}

			/// <summary>
			/// One text gives "Find: x". Otherwise there must be six: the first three and the last
			/// three each join their non-empty texts with " - ", so {"a","b","","c","",""} gives
			/// "Find: a - b OR c".
			/// </summary>
			private string GetFindString()
			{
				if (findTexts.Length == 1)
					return string.Format(Localizer.Str("FindReplaceForm_24", "Find: {0}"), findTexts[0]);
				var firstGroup = new [] { findTexts[0], findTexts[1], findTexts[2]};
				var secondGroup = new[] { findTexts[3], findTexts[4], findTexts[5]};
				return string.Format(Localizer.Str("FindReplaceForm_25", "Find: {0} OR {1}"),
					string.Join(" - ", firstGroup.Where(item=>!string.IsNullOrEmpty(item))),
					string.Join(" - ", secondGroup.Where(item=>!string.IsNullOrEmpty(item))));
			}
		}

		/// <summary>
		/// Captures the form into the shared memento. The existing memento object is updated, so
		/// filters saved for other projects are kept. A selection covering all books is stored as
		/// null so that it follows the project's books later. Drop-down histories are limited to 15
		/// entries.
		/// </summary>
		private FindReplaceFormMemento GetState()
		{
			var selectedBooks = selectedPassages.Summary(scrText.Settings.BooksPresentSet) == BookSetX.AllBooksMessage
				? null
				: selectedPassages;

			var state = Settings.Default.FindReplaceFormMemento ?? new FindReplaceFormMemento();
			state.WordRestrictionsIndex = cmbWordRestrictions.SelectedIndex;
			state.MatchOnlyIn = enhancedResourceSearch ? savedMatchVerseText : GetMatchOption();
			state.MatchCase = lastManuallySetMatchCase;
			state.IgnoreDiacritics = lastManuallySetIgnoreDiacritics;
			state.IgnoreWhitespaceDifferences = lastManuallySetWhitespaceValue;
			state.QuickReference = chkQuickReference.Checked;
			state.ShowInContext = chkShowInContext.Checked;
			// GetListLoadOption resets this combo after each find, so a completed search saves
			// Create List here.
			state.ListIndex = cmbList.SelectedIndex;
			state.ShowMore = showMore;
			state.TxtFindText = cmbFind.Text;
			state.TxtFindWhatText = cmbFindWhat.Text;
			state.TxtReplaceWithText = cmbReplaceWith.Text;
			state.TxtFindTextList = cmbFind.GetItems(15);
			state.TxtFindWhatTextList = cmbFindWhat.GetItems(15);
			state.TxtReplaceWithTextList = cmbReplaceWith.GetItems(15);
			state.TxtMulit1Text = txtMulti1.Text;
			state.TxtMulit2Text = txtMulti2.Text;
			state.TxtMulit3Text = txtMulti3.Text;
			state.TxtMulit4Text = txtMulti4.Text;
			state.TxtMulit5Text = txtMulti5.Text;
			state.TxtMulit6Text = txtMulti6.Text;
			var filterOptions = new FilterOptions
			{
				OptCurrentBook = optCurrentBook.Checked,
				ChkCurrentChapter = chkCurrentChapter.Checked,
				OptChooseBooks = optChooseBooks.Checked,
				SelectedPassages = selectedBooks?.AsSettingString()
			};
			// Book filters are stored per project, keyed by the project's Guid.
			state.ProjectFilters[scrText.Guid] = filterOptions;
			return state;
		}

		/// <summary>
		/// Applies a memento to the controls for one project; projects without saved filters get
		/// default filter options.
		/// </summary>
		private void SetState(FindReplaceFormMemento state, ScrText scrText)
		{
			var filterOptions = state.ProjectFilters.ContainsKey(scrText.Guid) 
				? state.ProjectFilters[scrText.Guid]
				: new FilterOptions();

			cmbWordRestrictions.SelectedIndex = state.WordRestrictionsIndex;
			savedMatchVerseText = state.MatchOnlyIn;
			// Enhanced resources always search verse text and lock the combo, while the stored
			// value is kept in savedMatchVerseText.
			SetMatchOption(enhancedResourceSearch ? MatchInOption.VerseText : state.MatchOnlyIn);
			cmbMatchOption.Enabled = !enhancedResourceSearch;
			chkMatchCase.Checked = state.MatchCase;
			chkIgnoreDiacritics.Checked = state.IgnoreDiacritics;
			chkIgnoreWhitespaceDifferences.Checked = state.IgnoreWhitespaceDifferences;
			lastManuallySetWhitespaceValue = state.IgnoreWhitespaceDifferences;
			lastManuallySetIgnoreDiacritics = state.IgnoreDiacritics;
			lastManuallySetMatchCase = state.MatchCase;
			chkQuickReference.Checked = state.QuickReference;
			chkShowInContext.Checked = state.ShowInContext;
			cmbList.SelectedIndex = state.ListIndex;
			optCurrentBook.Checked = filterOptions.OptCurrentBook;
			chkCurrentChapter.Checked = filterOptions.ChkCurrentChapter;
			optChooseBooks.Checked = filterOptions.OptChooseBooks;
			showMore = state.ShowMore;
			// With no stored selection, every book present in the project is selected.
			selectedPassages = SelectedPassages.FromSettingString(filterOptions.SelectedPassages) ?? new SelectedPassages(scrText.Settings.BooksPresentSet);
			txtBooks.Text = selectedPassages.Summary(scrText.BooksPresentSet);
			// Setting cmbFind.Text fires cmbFind_TextChanged, which clears the replace and
			// multi-word boxes, so those are restored after it, never before.
			cmbFind.Text = state.TxtFindText;
			cmbFindWhat.Text = state.TxtFindWhatText;
			cmbReplaceWith.Text = state.TxtReplaceWithText;
			cmbFind.SetItems(state.TxtFindTextList);
			cmbFindWhat.SetItems(state.TxtFindWhatTextList);
			cmbReplaceWith.SetItems(state.TxtReplaceWithTextList);
			txtMulti1.Text = state.TxtMulit1Text;
			txtMulti2.Text = state.TxtMulit2Text;
			txtMulti3.Text = state.TxtMulit3Text;
			txtMulti4.Text = state.TxtMulit4Text;
			txtMulti5.Text = state.TxtMulit5Text;
			txtMulti6.Text = state.TxtMulit6Text;
		}

		/// <summary>
		/// Replace-only forms do not save their state, so they do not affect the next normal
		/// dialog.
		/// </summary>
		private void FindReplaceForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (!replaceOnly)
			{		// Add/replace FindReplaceFormMemmento in Settings
				Settings.Default.FindReplaceFormMemento = GetState();
				Settings.Default.SafeSave();
			}
		}

		/// <summary>
		/// Opens the book chooser on the current passages. Accepting switches to chosen books and
		/// clears the chapter limit. While a Paratext Live restriction applies, the chooser does
		/// not open and the current book is forced with a warning.
		/// </summary>
		private void cmdChoose_Click(object sender, EventArgs e)
		{
			if(!multibookOnly && NeedPTLiveRestriction())
			{
				EnforcePTLiveRestriction(true);
				return;
			}

			string title = Localizer.Str("FindReplaceForm_21", "Books to Search");
			string book_help = Localizer.Str("FindReplaceForm_22", "Choose the books which will be searched.");
			string priority_help = Localizer.Str("FindReplaceForm_23", "Choose the priorities to be searched. Click anywhere in a row to select or deselect that priority. Click the checkbox in the header row to select or deselect all priorities.");
			using(var bookChooserForm = new BookChooserForm(title, 
				scrText.BooksPresentSet, ChosenPassages, scrText, showPriorityTab:true))
			{
				bookChooserForm.BookHelpText = book_help;
				bookChooserForm.PriorityHelpText = priority_help;
				if(bookChooserForm.ShowDialog() == DialogResult.OK)
				{
					selectedPassages = bookChooserForm.SelectedPassages;
					txtBooks.Text = selectedPassages.Summary(scrText.BooksPresentSet);
					optChooseBooks.Checked = true;
					chkCurrentChapter.Checked = false;
				}
			}
		}

		private void cmdCancel_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
		}

		/// <summary>
		/// Runs the action for the logical tab and closes the dialog with OK only when that action
		/// reports success.
		/// </summary>
		private void cmdFindReplace_Click(object sender, EventArgs e)
		{
			var finish = true;
			switch(SSTabIndex)
			{
				case FIND_TAB:
				case MULTIFIND_TAB:
					finish = DoFind() != 0;
					break;
				case REPLACE_TAB:
					Trace.TraceInformation("~~~ Replace \"{0}\" with \"{1}\" in Project: {2} and Books: {3}.",
						cmbFindWhat.Text, cmbReplaceWith.Text, scrText.Name, ChosenPassages.Summary(null));
					// More than one chosen passage cannot be replaced during a Paratext Live
					// session; the dialog stays open.
					if(ChosenPassages.Count > 1 && NeedPTLiveRestriction())
					{
						ShowPTLiveRestrictionWarning();
						return;
					}
					finish = DoReplace();
					break;
				case SOURCELANG_TAB:
					finish = DoSourceLanguageFind();
					break;
			}
			if(finish)
				DialogResult = DialogResult.OK;
		}

		/// <summary>
		/// Applies a show-invisible change from any button: previews are shown or hidden and, when
		/// shown, take their input's current text. The value is saved for the project, copied to
		/// all three button handlers, and the tab height is recomputed.
		/// </summary>
		void AutoReplaceActions_ShowInvisibleCharactersChanged(bool newValue)
		{
			foreach (var keyValPair in controlToPreviewMap)
			{
				keyValPair.Value.Visible = newValue;
				if (newValue)
					keyValPair.Value.Text = keyValPair.Key.Text;
			}
			AutoReplaceSetting.Set(this, scrText, newValue);
			autoReplaceActionsBasic.ShowInvisibleCharacters = newValue;
			autoReplaceActionsMulti.ShowInvisibleCharacters = newValue;
			autoReplaceActionsReplace.ShowInvisibleCharacters = newValue;
			SetTabHeight();
		}

		/// <summary>
		/// Tab changes rerun the tab setup and rebuild the match-in list, since study Bible
		/// additions drop two choices while replacing, then apply the Paratext Live rule and
		/// resize.
		/// </summary>
		private void SSTab1_SelectedIndexChanged(object sender, EventArgs e)
		{
			SetupTab();
			SetMatchOptions();
			if (!multibookOnly && NeedPTLiveRestriction())
			{
				EnforcePTLiveRestriction(false);
			}

			SetTabHeight();
		}

		private void cmbProjects_SelectedIndexChanged(object sender, EventArgs e)
		{
			SetupForScrText(cmbProjects.ScrText);
			if(!multibookOnly && NeedPTLiveRestriction())
				EnforcePTLiveRestriction(false);
		}

		/// <summary>
		/// A font change re-applies the project to the controls, which also resizes the tabs.
		/// </summary>
		private void control_FontChanged(object sender, EventArgs e)
		{
			SetupForScrText(scrText);
		}

		/// <summary>
		/// New basic search text clears the other tabs' boxes, so SetupTab seeds them from this
		/// text when the user switches tabs.
		/// </summary>
		private void cmbFind_TextChanged(object sender, EventArgs e)
		{
			cmbFindWhat.Text = "";
			cmbReplaceWith.Text = "";
			txtMulti1.Text = "";
			txtMulti2.Text = "";
			txtMulti3.Text = "";
			txtMulti4.Text = "";
			txtMulti5.Text = "";
			txtMulti6.Text = "";
		}

		/// <summary>
		/// Previews are updated only while they are shown; the show-invisible handler copies the
		/// text when they appear.
		/// </summary>
		void control_TextChanged(object sender, EventArgs e)
		{
			if (!autoReplaceActionsBasic.ShowInvisibleCharacters)
				return;
			var control = (Control) sender;
			if (!controlToPreviewMap.TryGetValue(control, out var previewTextBox))
				return;
			previewTextBox.Text = control.Text;
		}

		/// <summary>
		/// Limiting to the current chapter implies searching the current book.
		/// </summary>
		private void chkCurrentChapter_CheckedChanged(object sender, EventArgs e)
		{
			if (chkCurrentChapter.Checked == true)
				optCurrentBook.Checked = true;
		}

		/// <summary>
		/// The else belongs to the inner if: choosing books clears the chapter limit unless a
		/// Paratext Live restriction applies, in which case the current book is forced again with a
		/// warning.
		/// </summary>
		private void optChooseBooks_CheckedChanged(object sender, EventArgs e)
		{
			if(optChooseBooks.Checked)
				if(!multibookOnly && NeedPTLiveRestriction())
					EnforcePTLiveRestriction(true);
				else
					chkCurrentChapter.Checked = false;
		}

		private void control_Resize(object sender, EventArgs e)
		{
			SetTabHeight();
		}

		/// <summary>
		/// Click handlers, unlike CheckedChanged, fire for user clicks, so SetupTab's own changes
		/// to these checkboxes are not recorded as the user's choice.
		/// </summary>
		private void chkIgnoreWhitespaceDifferences_Click(object sender, EventArgs e)
		{
			lastManuallySetWhitespaceValue = chkIgnoreWhitespaceDifferences.Checked;
		}

		private void chkMatchCase_Click(object sender, EventArgs e)
		{
			lastManuallySetMatchCase = chkMatchCase.Checked;
		}

		private void chkIgnoreDiacritics_Click(object sender, EventArgs e)
		{
			lastManuallySetIgnoreDiacritics = chkIgnoreDiacritics.Checked;
		}

		/// <summary>
		/// Restarting the 1000 ms timer on every keystroke refreshes the match label one second
		/// after typing stops.
		/// </summary>
		private void txtSourceLanguageWord_TextChanged(object sender, EventArgs e)
		{
			refreshTimer.Stop();
			refreshTimer.Start();
		}

		private void refreshTimer_Tick(object sender, EventArgs e)
		{
			UpdateSearchLabel(out _, out _);
		}

		/// <summary>
		/// Looks up the typed lemma, shows the result in the match label and returns the matching
		/// entries; the indices are set only when exactly one entry matches. A trailing " 2-1" or "
		/// -3" selector is removed before the lookup, so "lemma 2-1" searches "lemma". Trimming
		/// guarantees that a character follows the last space.
		/// </summary>
		private List<Lexicon_Entry> UpdateSearchLabel(out int baseIndex, out int meaningIndex)
		{
			refreshTimer.Stop();
			var entryMatches = new List<Lexicon_Entry>();
			baseIndex = meaningIndex = -1;
			var searchString = txtSourceLanguageWord.Text.Trim();
			var spaceIndex = searchString.LastIndexOf(' ');
			if (spaceIndex > 0 && (searchString[spaceIndex + 1] == '-' || char.IsDigit(searchString[spaceIndex + 1])))
			{
				searchString = searchString.Substring(0, spaceIndex);
			}
			if (searchString.Length == 0)
			{
				lblSourceLanguageMatches.Text = "";
			}
			else
			{
				// Zero matches reports "No matching lemma"; several list up to three lemmas plus
				// ", ..."; one match picks the indices and shows glosses when it can.
				entryMatches = MarbleDataAccess.Default.FindMatchingEntries(currentBook, searchString, showTransliteratedForm);
				if (entryMatches.Count == 0)
				{
					lblSourceLanguageMatches.Text = Localizer.Str("FindReplaceForm_26", "No matching lemma");
				}
				else if (entryMatches.Count > 1)
				{
					var matches = String.Join(", ", entryMatches.Take(3).Select(entry =>
						LemmaDisplayForm(entry.Lemma, showTransliteratedForm, currentBook)));
					if (entryMatches.Count > 3)
						matches += ", ...";
					lblSourceLanguageMatches.Text = matches;
				}
				else
				{
					var entry = entryMatches[0];
					GetEntryIndices(entry, out baseIndex, out meaningIndex);
					// Glosses need both indices and the window's language; otherwise the formatted
					// lemma is shown.
					if (baseIndex == -1 || meaningIndex == -1 || paratextWindow?.ScriptureText == null)
						lblSourceLanguageMatches.Text = FormatWord(baseIndex, meaningIndex, entry, showTransliteratedForm, currentBook);
					else
					{
						var glosses = new List<string>();
						var bestSense = entry.BaseForms[baseIndex].LEXMeanings[meaningIndex].BestSense(paratextWindow.ScriptureText.Language.LanguageId.Id);
						AddGlosses(glosses, bestSense);
						if (glosses.Count > 0)
						{
							// At most two glosses are shown; more are marked with "; ...".
							lblSourceLanguageMatches.Text = string.Join("; ", glosses.Take(2));
							if (glosses.Count > 2)
								lblSourceLanguageMatches.Text += "; ...";
						}
						else
						{
							lblSourceLanguageMatches.Text = FormatWord(baseIndex, meaningIndex, entry, showTransliteratedForm, currentBook);
						}
					}
				}
			}
			return entryMatches;
		}

		/// <summary>
		/// Adds the sense's glosses, skipping any already in the list without regard to case; a
		/// null sense adds nothing.
		/// </summary>
		void AddGlosses(List<string> glosses, Sense bestSense)
		{
			if (bestSense == null)
				return;
			foreach (var gloss in bestSense.Glosses)
				if (glosses.Find(g => g.Equals(gloss, StringComparison.OrdinalIgnoreCase)) == null)
					glosses.Add(gloss);
		}

		/// <summary>
		/// Gets 0-based indices from the selector suffix in the typed text. An entry with one base
		/// form and one meaning always gives 0,0. "lemma 2-3" gives base 1 and meaning 2, each
		/// clamped to the last one that exists, so "lemma 9" with two base forms gives 1. "lemma
		/// -3" implies base form 0. Without a suffix both stay -1.
		/// </summary>
		private void GetEntryIndices(Lexicon_Entry entry, out int baseIndex, out int meaningIndex)
		{
			baseIndex = meaningIndex = -1;
			if (entry.BaseForms.Count == 1 && entry.BaseForms[0].LEXMeanings.Count == 1)
			{
				baseIndex = 0;
				meaningIndex = 0;
				return;
			}
			var matches = new Regex(@" (?<base>\d+)?(-(?<meaning>\d+))?$").Match(txtSourceLanguageWord.Text.Trim());
			if (matches.Success)
			{
				if (matches.Groups["base"].Success)
				{
					baseIndex = Math.Min(Int32.Parse(matches.Groups["base"].Value) - 1, entry.BaseForms.Count - 1);
				}
				if (matches.Groups["meaning"].Success)
				{
					if (baseIndex == -1)
						baseIndex = 0;
					meaningIndex = Math.Min(Int32.Parse(matches.Groups["meaning"].Value) - 1, entry.BaseForms[baseIndex].LEXMeanings.Count - 1);
				}
			}
		}

		/// <summary>
		/// Transliterated display decomposes the lemma to NFD, then transliterates it as Hebrew for
		/// Old Testament books and as Greek otherwise.
		/// </summary>
		private static string LemmaDisplayForm(string lemma, bool showTransliteratedForm, int bookNum)
		{
			if (!showTransliteratedForm)
				return lemma;
			lemma = lemma.Normalize(NormalizationForm.FormD);
			return Canon.IsBookOT(bookNum) ? modTransliteration.HebrewTrans(lemma, true) : modTransliteration.GreekTrans(lemma);
		}

		/// <summary>
		/// Rebuilds the match-in choices for the project. Normal projects get two, study Bible
		/// additions four, or six when not replacing. The previous index is kept if it is still in
		/// range; otherwise it becomes 0, so index 5 falls back to 0 when switching to replace.
		/// </summary>
		void SetMatchOptions()
		{
			var selectedIndex = cmbMatchOption.SelectedIndex;
			cmbMatchOption.Items.Clear();
			if (!scrText.Settings.IsStudyBibleAdditions)
			{
				cmbMatchOption.Items.Add(Localizer.Str("FindReplaceForm_27", "All text"));
				cmbMatchOption.Items.Add(Localizer.Str("FindReplaceForm_28", "Verse text"));
			}
			else
			{
				cmbMatchOption.Items.Add(Localizer.Str("FindReplaceForm_29", "All study content in") + " " + scrText.Name);
				cmbMatchOption.Items.Add(Localizer.Str("FindReplaceForm_30", "Added heading and paragraphs"));
				cmbMatchOption.Items.Add(Localizer.Str("FindReplaceForm_31", "Extended notes (\\ef and \\ex)"));
				cmbMatchOption.Items.Add(Localizer.Str("FindReplaceForm_32", "Sidebars (\\esb)"));
				if (!DoingReplace)
				{
					cmbMatchOption.Items.Add(String.Format(
						Localizer.Str("FindReplaceForm_33", "All text in {0} (unless hidden/replaced)"),
						scrText.Settings.TranslationInfo.BaseProjectName));
					cmbMatchOption.Items.Add(String.Format(
						Localizer.Str("FindReplaceForm_34",
							"All text in {0} (unless hidden/replaced) and {1}"), scrText.Settings.TranslationInfo.BaseProjectName,
						scrText.Name));
				}
			}

			cmbMatchOption.AutoSizeDropDownWidth(3000);
			cmbMatchOption.SelectedIndex = selectedIndex == -1 || selectedIndex >= cmbMatchOption.Items.Count ? 0 : selectedIndex;
		}

		/// <summary>
		/// Converts the combo index to a MatchInOption; must mirror the item order built in
		/// SetMatchOptions and the reverse mapping in SetMatchOption.
		/// </summary>
		MatchInOption GetMatchOption()
		{
			if (!scrText.Settings.IsStudyBibleAdditions)
				return cmbMatchOption.SelectedIndex == 0 ? MatchInOption.AllText : MatchInOption.VerseText;
			switch (cmbMatchOption.SelectedIndex)
			{
				case 0:
					return MatchInOption.AllStudyContentInProject;
				case 1:
					return MatchInOption.BaseProjectAdditions;
				case 2:
					return MatchInOption.ExtendedNotes;
				case 3:
					return MatchInOption.IntroductionsSidebars;
				case 4:
					return MatchInOption.AdvanceableContent;
				case 5:
					return MatchInOption.AllText;
				default:
					return MatchInOption.AllStudyContentInProject;
			}
		}

		/// <summary>
		/// Selects the combo item for a MatchInOption; values without an item select index 0. Does
		/// nothing before a project is set.
		/// </summary>
		void SetMatchOption(MatchInOption matchOption)
		{
			if (scrText == null)
				return;
			if (!scrText.Settings.IsStudyBibleAdditions)
				cmbMatchOption.SelectedIndex = matchOption == MatchInOption.AllText ? 0 : 1;
			else
			{
				var index = 0;
				switch (matchOption)
				{
					case MatchInOption.AllStudyContentInProject:
						index = 0;
						break;
					case MatchInOption.BaseProjectAdditions:
						index = 1;
						break;
					case MatchInOption.ExtendedNotes:
						index = 2;
						break;
					case MatchInOption.IntroductionsSidebars:
						index = 3;
						break;
					case MatchInOption.AdvanceableContent:
						index = 4;
						break;
					case MatchInOption.AllText:
						index = 5;
						break;
				}
				cmbMatchOption.SelectedIndex = index;
			}
		}
#region Windows Form Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Disposes the designer's component container, which owns refreshTimer.
			if(disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			components = new Container();
			var resources = new ComponentResourceManager(typeof(FindReplaceForm));
			tableLayoutPanelForm = new TableLayoutPanel();
			pnlBottom1 = new Panel();
			groupBox2 = new GroupBox();
			chkIgnoreWhitespaceDifferences = new CheckBox();
			chkIgnoreDiacritics = new CheckBox();
			lblRestrictions = new Label();
			cmbWordRestrictions = new ComboBox();
			chkMatchCase = new CheckBox();
			lblProject = new Label();
			helpBoxControl1 = new HelpBoxControlProxy();
			cmbProjects = new ScrTextComboBox();
			Line1 = new Label();
			chkQuickReference = new CheckBox();
			chkShowInContext = new CheckBox();
			cmbList = new ComboBox();
			groupBox1 = new GroupBox();
			lblListOperations = new Label();
			panelTabs = new Panel();
			SSTab1 = new ParatextTabControl();
			tabBasic = new TabPage();
			tableLayoutPanel1 = new TableLayoutPanel();
			Label1 = new Label();
			cmbFind = new HtmlScrComboBox();
			txtFindPreview = new HtmlScrTextBox();
			toolStrip1 = new ToolStrip();
			btnShowWhitespaceBasic = new ToolStripSplitButtonCheckable();
			tabMultiWord = new TabPage();
			tableLayoutPanelMultiWord = new TableLayoutPanel();
			label6 = new Label();
			label5 = new Label();
			txtMulti6 = new HtmlScrTextBox();
			label3 = new Label();
			label4 = new Label();
			txtMulti5 = new HtmlScrTextBox();
			label2 = new Label();
			txtMulti1 = new HtmlScrTextBox();
			txtMulti3 = new HtmlScrTextBox();
			txtMulti4 = new HtmlScrTextBox();
			txtMulti2 = new HtmlScrTextBox();
			txtMulti1Preview = new HtmlScrTextBox();
			txtMulti2Preview = new HtmlScrTextBox();
			txtMulti3Preview = new HtmlScrTextBox();
			txtMulti4Preview = new HtmlScrTextBox();
			txtMulti5Preview = new HtmlScrTextBox();
			txtMulti6Preview = new HtmlScrTextBox();
			toolStrip3 = new ToolStrip();
			btnShowWhitespaceMulti = new ToolStripSplitButtonCheckable();
			Line2 = new Label();
			tabReplacement = new TabPage();
			tableLayoutPanelFindReplace = new TableLayoutPanel();
			Label10 = new Label();
			Label11 = new Label();
			cmbFindWhat = new HtmlScrComboBox();
			cmbReplaceWith = new HtmlScrComboBox();
			toolStrip2 = new ToolStrip();
			btnShowWhitespaceReplace = new ToolStripSplitButtonCheckable();
			txtFindWhatPreview = new HtmlScrTextBox();
			txtReplacePreview = new HtmlScrTextBox();
			Line3 = new Label();
			tabSourceLanguage = new TabPage();
			tableLayoutSourceLanguage = new TableLayoutPanel();
			lblSourceLanguageFind = new Label();
			txtSourceLanguageWord = new HtmlScrTextBox();
			lblSourceLanguageMatches = new Label();
			panelBooks = new Panel();
			chkCurrentChapter = new CheckBox();
			txtCurrentBook = new Label();
			cmdChoose = new Button();
			txtBooks = new Label();
			optChooseBooks = new RadioButton();
			optCurrentBook = new RadioButton();
			panelButtons = new Panel();
			cmdCancel = new Button();
			cmdMore = new Button();
			cmdFindReplace = new Button();
			panel1 = new Panel();
			lblMatchIn = new Label();
			cmbMatchOption = new ComboBox();
			refreshTimer = new Timer(components);
			theme = new ThemeExtender();
			tableLayoutPanelForm.SuspendLayout();
			pnlBottom1.SuspendLayout();
			groupBox2.SuspendLayout();
			groupBox1.SuspendLayout();
			panelTabs.SuspendLayout();
			SSTab1.SuspendLayout();
			tabBasic.SuspendLayout();
			tableLayoutPanel1.SuspendLayout();
			((ISupportInitialize)cmbFind).BeginInit();
			((ISupportInitialize)txtFindPreview).BeginInit();
			toolStrip1.SuspendLayout();
			tabMultiWord.SuspendLayout();
			tableLayoutPanelMultiWord.SuspendLayout();
			((ISupportInitialize)txtMulti6).BeginInit();
			((ISupportInitialize)txtMulti5).BeginInit();
			((ISupportInitialize)txtMulti1).BeginInit();
			((ISupportInitialize)txtMulti3).BeginInit();
			((ISupportInitialize)txtMulti4).BeginInit();
			((ISupportInitialize)txtMulti2).BeginInit();
			((ISupportInitialize)txtMulti1Preview).BeginInit();
			((ISupportInitialize)txtMulti2Preview).BeginInit();
			((ISupportInitialize)txtMulti3Preview).BeginInit();
			((ISupportInitialize)txtMulti4Preview).BeginInit();
			((ISupportInitialize)txtMulti5Preview).BeginInit();
			((ISupportInitialize)txtMulti6Preview).BeginInit();
			toolStrip3.SuspendLayout();
			tabReplacement.SuspendLayout();
			tableLayoutPanelFindReplace.SuspendLayout();
			((ISupportInitialize)cmbFindWhat).BeginInit();
			((ISupportInitialize)cmbReplaceWith).BeginInit();
			toolStrip2.SuspendLayout();
			((ISupportInitialize)txtFindWhatPreview).BeginInit();
			((ISupportInitialize)txtReplacePreview).BeginInit();
			tabSourceLanguage.SuspendLayout();
			tableLayoutSourceLanguage.SuspendLayout();
			((ISupportInitialize)txtSourceLanguageWord).BeginInit();
			panelBooks.SuspendLayout();
			panelButtons.SuspendLayout();
			panel1.SuspendLayout();
			((ISupportInitialize)theme).BeginInit();
			SuspendLayout();
			// 
			// tableLayoutPanelForm
			// 
			tableLayoutPanelForm.AutoSize = true;
			tableLayoutPanelForm.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			tableLayoutPanelForm.ColumnCount = 1;
			tableLayoutPanelForm.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			tableLayoutPanelForm.Controls.Add(pnlBottom1, 0, 5);
			tableLayoutPanelForm.Controls.Add(panelTabs, 0, 1);
			tableLayoutPanelForm.Controls.Add(panelBooks, 0, 3);
			tableLayoutPanelForm.Controls.Add(panelButtons, 0, 4);
			tableLayoutPanelForm.Controls.Add(panel1, 0, 2);
			tableLayoutPanelForm.Dock = DockStyle.Fill;
			tableLayoutPanelForm.ForeColor = SystemColors.ControlText;
			tableLayoutPanelForm.Location = new Point(0, 0);
			tableLayoutPanelForm.Margin = new Padding(2);
			tableLayoutPanelForm.Name = "tableLayoutPanelForm";
			tableLayoutPanelForm.RowCount = 6;
			tableLayoutPanelForm.RowStyles.Add(new RowStyle());
			tableLayoutPanelForm.RowStyles.Add(new RowStyle());
			tableLayoutPanelForm.RowStyles.Add(new RowStyle());
			tableLayoutPanelForm.RowStyles.Add(new RowStyle());
			tableLayoutPanelForm.RowStyles.Add(new RowStyle(SizeType.Absolute, 38F));
			tableLayoutPanelForm.RowStyles.Add(new RowStyle());
			tableLayoutPanelForm.Size = new Size(509, 648);
			tableLayoutPanelForm.TabIndex = 79;
			theme.SetThemeForeColor(tableLayoutPanelForm, "text_normal");
			// 
			// pnlBottom1
			// 
			pnlBottom1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			pnlBottom1.Controls.Add(groupBox2);
			pnlBottom1.Controls.Add(lblProject);
			pnlBottom1.Controls.Add(helpBoxControl1);
			pnlBottom1.Controls.Add(cmbProjects);
			pnlBottom1.Controls.Add(Line1);
			pnlBottom1.Controls.Add(chkQuickReference);
			pnlBottom1.Controls.Add(chkShowInContext);
			pnlBottom1.Controls.Add(cmbList);
			pnlBottom1.Controls.Add(groupBox1);
			pnlBottom1.Location = new Point(2, 348);
			pnlBottom1.Margin = new Padding(2);
			pnlBottom1.Name = "pnlBottom1";
			pnlBottom1.Size = new Size(505, 298);
			pnlBottom1.TabIndex = 77;
			theme.SetThemeForeColor(pnlBottom1, "text_normal");
			// 
			// groupBox2
			// 
			groupBox2.Controls.Add(chkIgnoreWhitespaceDifferences);
			groupBox2.Controls.Add(chkIgnoreDiacritics);
			groupBox2.Controls.Add(lblRestrictions);
			groupBox2.Controls.Add(cmbWordRestrictions);
			groupBox2.Controls.Add(chkMatchCase);
			groupBox2.Location = new Point(5, 11);
			groupBox2.Name = "groupBox2";
			groupBox2.Size = new Size(235, 113);
			groupBox2.TabIndex = 100;
			groupBox2.TabStop = false;
			groupBox2.Text = "Options:";
			theme.SetThemeForeColor(groupBox2, "text_normal");
			// 
			// chkIgnoreWhitespaceDifferences
			// 
			chkIgnoreWhitespaceDifferences.AutoEllipsis = true;
			chkIgnoreWhitespaceDifferences.Font = new Font("Arial", 8F);
			chkIgnoreWhitespaceDifferences.Location = new Point(6, 88);
			chkIgnoreWhitespaceDifferences.Margin = new Padding(2);
			chkIgnoreWhitespaceDifferences.Name = "chkIgnoreWhitespaceDifferences";
			chkIgnoreWhitespaceDifferences.Size = new Size(213, 18);
			chkIgnoreWhitespaceDifferences.TabIndex = 96;
			chkIgnoreWhitespaceDifferences.Text = "Ignore whitespace differences";
			theme.SetThemeForeColor(chkIgnoreWhitespaceDifferences, "text_normal");
			chkIgnoreWhitespaceDifferences.UseVisualStyleBackColor = false;
			chkIgnoreWhitespaceDifferences.Click += chkIgnoreWhitespaceDifferences_Click;
			// 
			// chkIgnoreDiacritics
			// 
			chkIgnoreDiacritics.AutoEllipsis = true;
			chkIgnoreDiacritics.BackColor = SystemColors.Control;
			chkIgnoreDiacritics.Cursor = Cursors.Default;
			chkIgnoreDiacritics.Enabled = false;
			chkIgnoreDiacritics.Font = new Font("Arial", 8F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			chkIgnoreDiacritics.ForeColor = SystemColors.ControlText;
			chkIgnoreDiacritics.Location = new Point(6, 67);
			chkIgnoreDiacritics.Margin = new Padding(2);
			chkIgnoreDiacritics.Name = "chkIgnoreDiacritics";
			chkIgnoreDiacritics.Size = new Size(213, 18);
			chkIgnoreDiacritics.TabIndex = 93;
			chkIgnoreDiacritics.Text = "Ignore Diacritics And Vowel Points";
			theme.SetThemeForeColor(chkIgnoreDiacritics, "text_normal");
			chkIgnoreDiacritics.UseVisualStyleBackColor = false;
			chkIgnoreDiacritics.Click += chkIgnoreDiacritics_Click;
			// 
			// lblRestrictions
			// 
			lblRestrictions.AutoSize = true;
			lblRestrictions.Location = new Point(6, 22);
			lblRestrictions.Name = "lblRestrictions";
			lblRestrictions.Size = new Size(65, 13);
			lblRestrictions.TabIndex = 98;
			lblRestrictions.Text = "Restrictions:";
			lblRestrictions.TextAlign = ContentAlignment.MiddleLeft;
			theme.SetThemeForeColor(lblRestrictions, "text_normal");
			// 
			// cmbWordRestrictions
			// 
			cmbWordRestrictions.BackColor = SystemColors.Window;
			cmbWordRestrictions.Cursor = Cursors.Default;
			cmbWordRestrictions.DropDownStyle = ComboBoxStyle.DropDownList;
			cmbWordRestrictions.Font = new Font("Arial", 8F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			cmbWordRestrictions.ForeColor = SystemColors.WindowText;
			cmbWordRestrictions.Items.AddRange(new object[] {
			"No Restriction",
			"Whole Word Only",
			"Beginning of Word",
			"End of Word"});
			cmbWordRestrictions.Location = new Point(76, 20);
			cmbWordRestrictions.Margin = new Padding(2);
			cmbWordRestrictions.Name = "cmbWordRestrictions";
			cmbWordRestrictions.Size = new Size(143, 22);
			cmbWordRestrictions.TabIndex = 82;
			theme.SetThemeForeColor(cmbWordRestrictions, "text_normal");
			// 
			// chkMatchCase
			// 
			chkMatchCase.AutoEllipsis = true;
			chkMatchCase.BackColor = SystemColors.Control;
			chkMatchCase.Checked = true;
			chkMatchCase.CheckState = CheckState.Checked;
			chkMatchCase.Cursor = Cursors.Default;
			chkMatchCase.Enabled = false;
			chkMatchCase.Font = new Font("Arial", 8F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			chkMatchCase.ForeColor = SystemColors.ControlText;
			chkMatchCase.Location = new Point(6, 45);
			chkMatchCase.Margin = new Padding(2);
			chkMatchCase.Name = "chkMatchCase";
			chkMatchCase.Size = new Size(213, 18);
			chkMatchCase.TabIndex = 92;
			chkMatchCase.Text = "Match Case";
			theme.SetThemeForeColor(chkMatchCase, "text_normal");
			chkMatchCase.UseVisualStyleBackColor = false;
			chkMatchCase.Click += chkMatchCase_Click;
			// 
			// lblProject
			// 
			lblProject.ForeColor = SystemColors.ControlText;
			lblProject.Location = new Point(5, 131);
			lblProject.Margin = new Padding(2, 0, 2, 0);
			lblProject.Name = "lblProject";
			lblProject.Size = new Size(114, 18);
			lblProject.TabIndex = 82;
			lblProject.Text = "Project:";
			theme.SetThemeForeColor(lblProject, "text_normal");
			// 
			// helpBoxControl1
			// 
			helpBoxControl1.BorderStyle = BorderStyle.FixedSingle;
			helpBoxControl1.Hidden = false;
			helpBoxControl1.Location = new Point(2, 163);
			helpBoxControl1.Margin = new Padding(2);
			helpBoxControl1.Name = "helpBoxControl1";
			helpBoxControl1.Size = new Size(489, 63);
			helpBoxControl1.TabIndex = 80;
			helpBoxControl1.Text = "Find (and optionally replace) words or phrases in a text.";
			helpBoxControl1.FontChanged += control_FontChanged;
			// 
			// cmbProjects
			// 
			cmbProjects.AllowNone = false;
			cmbProjects.DropDownStyle = ComboBoxStyle.DropDownList;
			cmbProjects.FormattingEnabled = true;
			cmbProjects.Location = new Point(120, 129);
			cmbProjects.Margin = new Padding(2);
			cmbProjects.Name = "cmbProjects";
			cmbProjects.Size = new Size(371, 21);
			cmbProjects.TabIndex = 81;
			theme.SetThemeForeColor(cmbProjects, "text_normal");
			cmbProjects.SelectedIndexChanged += cmbProjects_SelectedIndexChanged;
			// 
			// Line1
			// 
			Line1.BackColor = SystemColors.AppWorkspace;
			Line1.Location = new Point(2, 5);
			Line1.Margin = new Padding(2, 0, 2, 0);
			Line1.Name = "Line1";
			Line1.Size = new Size(482, 2);
			Line1.TabIndex = 88;
			theme.SetThemeForeColor(Line1, "text_normal");
			// 
			// chkQuickReference
			// 
			chkQuickReference.AutoEllipsis = true;
			chkQuickReference.BackColor = SystemColors.Control;
			chkQuickReference.Cursor = Cursors.Default;
			chkQuickReference.Font = new Font("Arial", 8F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			chkQuickReference.ForeColor = SystemColors.ControlText;
			chkQuickReference.Location = new Point(253, 63);
			chkQuickReference.Margin = new Padding(2);
			chkQuickReference.Name = "chkQuickReference";
			chkQuickReference.Size = new Size(231, 18);
			chkQuickReference.TabIndex = 86;
			chkQuickReference.Text = "Quick Reference Mode";
			theme.SetThemeForeColor(chkQuickReference, "text_normal");
			chkQuickReference.UseVisualStyleBackColor = false;
			// 
			// chkShowInContext
			// 
			chkShowInContext.AutoEllipsis = true;
			chkShowInContext.BackColor = SystemColors.Control;
			chkShowInContext.Cursor = Cursors.Default;
			chkShowInContext.Font = new Font("Arial", 8F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			chkShowInContext.ForeColor = SystemColors.ControlText;
			chkShowInContext.Location = new Point(253, 38);
			chkShowInContext.Margin = new Padding(2);
			chkShowInContext.Name = "chkShowInContext";
			chkShowInContext.Size = new Size(231, 18);
			chkShowInContext.TabIndex = 85;
			chkShowInContext.Text = "Show Verse Context";
			theme.SetThemeForeColor(chkShowInContext, "text_normal");
			chkShowInContext.UseVisualStyleBackColor = false;
			// 
			// cmbList
			// 
			cmbList.BackColor = SystemColors.Window;
			cmbList.Cursor = Cursors.Default;
			cmbList.DropDownStyle = ComboBoxStyle.DropDownList;
			cmbList.Font = new Font("Arial", 8F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			cmbList.ForeColor = SystemColors.WindowText;
			cmbList.Items.AddRange(new object[] {
			"Create List",
			"Add To List",
			"Remove From List",
			"Shared With List"});
			cmbList.Location = new Point(336, 83);
			cmbList.Margin = new Padding(2);
			cmbList.Name = "cmbList";
			cmbList.Size = new Size(155, 22);
			cmbList.TabIndex = 87;
			theme.SetThemeForeColor(cmbList, "text_normal");
			// 
			// groupBox1
			// 
			groupBox1.Controls.Add(lblListOperations);
			groupBox1.Location = new Point(246, 11);
			groupBox1.Name = "groupBox1";
			groupBox1.Size = new Size(249, 99);
			groupBox1.TabIndex = 95;
			groupBox1.TabStop = false;
			groupBox1.Text = "Results List:";
			theme.SetThemeForeColor(groupBox1, "text_normal");
			// 
			// lblListOperations
			// 
			lblListOperations.AutoSize = true;
			lblListOperations.Location = new Point(7, 77);
			lblListOperations.Name = "lblListOperations";
			lblListOperations.Size = new Size(78, 13);
			lblListOperations.TabIndex = 0;
			lblListOperations.Text = "List operations:";
			lblListOperations.TextAlign = ContentAlignment.MiddleLeft;
			theme.SetThemeForeColor(lblListOperations, "text_normal");
			// 
			// panelTabs
			// 
			panelTabs.AutoSize = true;
			panelTabs.Controls.Add(SSTab1);
			panelTabs.Location = new Point(2, 2);
			panelTabs.Margin = new Padding(2);
			panelTabs.Name = "panelTabs";
			panelTabs.Size = new Size(491, 200);
			panelTabs.TabIndex = 0;
			theme.SetThemeForeColor(panelTabs, "text_normal");
			// 
			// SSTab1
			// 
			SSTab1.Controls.Add(tabBasic);
			SSTab1.Controls.Add(tabMultiWord);
			SSTab1.Controls.Add(tabReplacement);
			SSTab1.Controls.Add(tabSourceLanguage);
			SSTab1.Font = new Font("Arial", 8F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			SSTab1.ItemSize = new Size(42, 23);
			SSTab1.Location = new Point(0, 0);
			SSTab1.Margin = new Padding(0);
			SSTab1.Name = "SSTab1";
			SSTab1.Padding = new Point(3, 3);
			SSTab1.SelectedIndex = 0;
			SSTab1.Size = new Size(491, 200);
			SSTab1.SizeMode = TabSizeMode.FillToRight;
			SSTab1.TabIndex = 53;
			SSTab1.SelectedIndexChanged += SSTab1_SelectedIndexChanged;
			// 
			// tabBasic
			// 
			tabBasic.Controls.Add(tableLayoutPanel1);
			tabBasic.Location = new Point(4, 27);
			tabBasic.Margin = new Padding(2);
			tabBasic.Name = "tabBasic";
			tabBasic.Size = new Size(483, 169);
			tabBasic.TabIndex = 0;
			tabBasic.Text = "Basic Search ";
			theme.SetThemeForeColor(tabBasic, "text_normal");
			// 
			// tableLayoutPanel1
			// 
			tableLayoutPanel1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			tableLayoutPanel1.AutoSize = true;
			tableLayoutPanel1.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			tableLayoutPanel1.ColumnCount = 2;
			tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
			tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			tableLayoutPanel1.Controls.Add(Label1, 0, 1);
			tableLayoutPanel1.Controls.Add(cmbFind, 1, 1);
			tableLayoutPanel1.Controls.Add(txtFindPreview, 1, 2);
			tableLayoutPanel1.Controls.Add(toolStrip1, 1, 0);
			tableLayoutPanel1.Location = new Point(0, 0);
			tableLayoutPanel1.Name = "tableLayoutPanel1";
			tableLayoutPanel1.Padding = new Padding(10, 0, 10, 0);
			tableLayoutPanel1.RowCount = 3;
			tableLayoutPanel1.RowStyles.Add(new RowStyle());
			tableLayoutPanel1.RowStyles.Add(new RowStyle());
			tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
			tableLayoutPanel1.Size = new Size(483, 89);
			tableLayoutPanel1.TabIndex = 28;
			theme.SetThemeForeColor(tableLayoutPanel1, "text_normal");
			// 
			// Label1
			// 
			Label1.Anchor = AnchorStyles.Right;
			Label1.BackColor = SystemColors.Control;
			Label1.Cursor = Cursors.Default;
			Label1.Font = new Font("Arial", 8F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			Label1.ForeColor = SystemColors.ControlText;
			Label1.Location = new Point(13, 31);
			Label1.Name = "Label1";
			Label1.Size = new Size(95, 20);
			Label1.TabIndex = 26;
			Label1.Text = "Find:";
			Label1.TextAlign = ContentAlignment.MiddleRight;
			theme.SetThemeForeColor(Label1, "text_normal");
			// 
			// cmbFind
			// 
			cmbFind.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			cmbFind.Centered = false;
			cmbFind.DisableAutoCorrect = false;
			cmbFind.DropDownWidth = 0;
			cmbFind.ExtraPadding = false;
			cmbFind.FormattingEnabled = true;
			cmbFind.Location = new Point(114, 30);
			cmbFind.MaxDropDownItems = 0;
			cmbFind.Name = "cmbFind";
			cmbFind.SelectionLength = 0;
			cmbFind.SelectionStart = 0;
			cmbFind.Size = new Size(356, 22);
			cmbFind.TabIndex = 27;
			theme.SetThemeForeColor(cmbFind, "text_normal");
			cmbFind.FontChanged += control_FontChanged;
			cmbFind.TextChanged += cmbFind_TextChanged;
			// 
			// txtFindPreview
			// 
			txtFindPreview.AcceptsReturn = false;
			txtFindPreview.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			txtFindPreview.FontFeatures = null;
			txtFindPreview.IsTextWrapped = false;
			txtFindPreview.Location = new Point(114, 58);
			txtFindPreview.MaxLength = int.MaxValue;
			txtFindPreview.Multiline = false;
			txtFindPreview.Name = "txtFindPreview";
			txtFindPreview.ReadOnly = true;
			txtFindPreview.ReplaceWhitespaceMarker = false;
			txtFindPreview.ScrollBars = ScrollBars.None;
			txtFindPreview.SelectionLength = 0;
			txtFindPreview.SelectionStart = 0;
			txtFindPreview.ShowWhitespace = true;
			txtFindPreview.Size = new Size(356, 28);
			txtFindPreview.SupportsShowWhitespace = true;
			txtFindPreview.TabIndex = 28;
			txtFindPreview.Text = "htmlScrTextBox1";
			theme.SetThemeBackColor(txtFindPreview, "background_gray");
			theme.SetThemeForeColor(txtFindPreview, "text_normal");
			txtFindPreview.Title = null;
			txtFindPreview.Visible = false;
			// 
			// toolStrip1
			// 
			toolStrip1.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			toolStrip1.CanOverflow = false;
			toolStrip1.Dock = DockStyle.None;
			toolStrip1.GripStyle = ToolStripGripStyle.Hidden;
			toolStrip1.Items.AddRange(new ToolStripItem[] {
			btnShowWhitespaceBasic});
			toolStrip1.LayoutStyle = ToolStripLayoutStyle.Flow;
			toolStrip1.Location = new Point(442, 0);
			toolStrip1.Name = "toolStrip1";
			toolStrip1.Size = new Size(31, 27);
			toolStrip1.TabIndex = 29;
			toolStrip1.Text = "toolStrip1";
			theme.SetThemeForeColor(toolStrip1, "text_normal");
			// 
			// btnShowWhitespaceBasic
			// 
			btnShowWhitespaceBasic.AutoSize = false;
			btnShowWhitespaceBasic.Checked = false;
			btnShowWhitespaceBasic.DisplayStyle = ToolStripItemDisplayStyle.Image;
			btnShowWhitespaceBasic.Image = ((Image)(resources.GetObject("btnShowWhitespaceBasic.Image")));
			btnShowWhitespaceBasic.ImageScaling = ToolStripItemImageScaling.None;
			btnShowWhitespaceBasic.ImageTransparentColor = Color.Magenta;
			btnShowWhitespaceBasic.Name = "btnShowWhitespaceBasic";
			btnShowWhitespaceBasic.Size = new Size(30, 24);
			btnShowWhitespaceBasic.Text = "toolStripButton1";
			theme.SetThemeForeColor(btnShowWhitespaceBasic, "text_normal");
			theme.SetThemeImage(btnShowWhitespaceBasic, "paragraph");
			btnShowWhitespaceBasic.ToolTipTextChecked = null;
			btnShowWhitespaceBasic.ToolTipTextUnchecked = null;
			// 
			// tabMultiWord
			// 
			tabMultiWord.Controls.Add(tableLayoutPanelMultiWord);
			tabMultiWord.Controls.Add(Line2);
			tabMultiWord.Location = new Point(4, 27);
			tabMultiWord.Margin = new Padding(2);
			tabMultiWord.Name = "tabMultiWord";
			tabMultiWord.Size = new Size(483, 169);
			tabMultiWord.TabIndex = 1;
			tabMultiWord.Text = "Multi Word Search ";
			theme.SetThemeForeColor(tabMultiWord, "text_normal");
			// 
			// tableLayoutPanelMultiWord
			// 
			tableLayoutPanelMultiWord.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			tableLayoutPanelMultiWord.AutoSize = true;
			tableLayoutPanelMultiWord.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			tableLayoutPanelMultiWord.ColumnCount = 5;
			tableLayoutPanelMultiWord.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33.33333F));
			tableLayoutPanelMultiWord.ColumnStyles.Add(new ColumnStyle());
			tableLayoutPanelMultiWord.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33.33333F));
			tableLayoutPanelMultiWord.ColumnStyles.Add(new ColumnStyle());
			tableLayoutPanelMultiWord.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33.33333F));
			tableLayoutPanelMultiWord.Controls.Add(label6, 0, 3);
			tableLayoutPanelMultiWord.Controls.Add(label5, 1, 1);
			tableLayoutPanelMultiWord.Controls.Add(txtMulti6, 4, 4);
			tableLayoutPanelMultiWord.Controls.Add(label3, 3, 4);
			tableLayoutPanelMultiWord.Controls.Add(label4, 3, 1);
			tableLayoutPanelMultiWord.Controls.Add(txtMulti5, 2, 4);
			tableLayoutPanelMultiWord.Controls.Add(label2, 1, 4);
			tableLayoutPanelMultiWord.Controls.Add(txtMulti1, 0, 1);
			tableLayoutPanelMultiWord.Controls.Add(txtMulti3, 4, 1);
			tableLayoutPanelMultiWord.Controls.Add(txtMulti4, 0, 4);
			tableLayoutPanelMultiWord.Controls.Add(txtMulti2, 2, 1);
			tableLayoutPanelMultiWord.Controls.Add(txtMulti1Preview, 0, 2);
			tableLayoutPanelMultiWord.Controls.Add(txtMulti2Preview, 2, 2);
			tableLayoutPanelMultiWord.Controls.Add(txtMulti3Preview, 4, 2);
			tableLayoutPanelMultiWord.Controls.Add(txtMulti4Preview, 0, 5);
			tableLayoutPanelMultiWord.Controls.Add(txtMulti5Preview, 2, 5);
			tableLayoutPanelMultiWord.Controls.Add(txtMulti6Preview, 4, 5);
			tableLayoutPanelMultiWord.Controls.Add(toolStrip3, 4, 0);
			tableLayoutPanelMultiWord.Location = new Point(0, 0);
			tableLayoutPanelMultiWord.Margin = new Padding(2);
			tableLayoutPanelMultiWord.Name = "tableLayoutPanelMultiWord";
			tableLayoutPanelMultiWord.RowCount = 6;
			tableLayoutPanelMultiWord.RowStyles.Add(new RowStyle());
			tableLayoutPanelMultiWord.RowStyles.Add(new RowStyle());
			tableLayoutPanelMultiWord.RowStyles.Add(new RowStyle());
			tableLayoutPanelMultiWord.RowStyles.Add(new RowStyle());
			tableLayoutPanelMultiWord.RowStyles.Add(new RowStyle());
			tableLayoutPanelMultiWord.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
			tableLayoutPanelMultiWord.Size = new Size(481, 145);
			tableLayoutPanelMultiWord.TabIndex = 34;
			theme.SetThemeForeColor(tableLayoutPanelMultiWord, "text_normal");
			// 
			// label6
			// 
			label6.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			label6.AutoSize = true;
			tableLayoutPanelMultiWord.SetColumnSpan(label6, 5);
			label6.Location = new Point(2, 79);
			label6.Margin = new Padding(2, 0, 2, 0);
			label6.Name = "label6";
			label6.Size = new Size(477, 14);
			label6.TabIndex = 44;
			label6.Text = "OR";
			label6.TextAlign = ContentAlignment.MiddleCenter;
			theme.SetThemeForeColor(label6, "text_normal");
			// 
			// label5
			// 
			label5.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			label5.AutoSize = true;
			label5.Location = new Point(143, 33);
			label5.Margin = new Padding(2, 0, 2, 0);
			label5.Name = "label5";
			label5.Size = new Size(25, 14);
			label5.TabIndex = 43;
			label5.Text = "and";
			label5.TextAlign = ContentAlignment.MiddleCenter;
			theme.SetThemeForeColor(label5, "text_normal");
			// 
			// txtMulti6
			// 
			txtMulti6.AcceptsReturn = false;
			txtMulti6.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			txtMulti6.FontFeatures = null;
			txtMulti6.IsTextWrapped = true;
			txtMulti6.Location = new Point(343, 96);
			txtMulti6.MaxLength = int.MaxValue;
			txtMulti6.Multiline = false;
			txtMulti6.Name = "txtMulti6";
			txtMulti6.ReadOnly = false;
			txtMulti6.ReplaceWhitespaceMarker = false;
			txtMulti6.ScrollBars = ScrollBars.None;
			txtMulti6.SelectionLength = 0;
			txtMulti6.SelectionStart = 0;
			txtMulti6.ShowWhitespace = false;
			txtMulti6.Size = new Size(135, 20);
			txtMulti6.SupportsShowWhitespace = false;
			txtMulti6.TabIndex = 39;
			theme.SetThemeForeColor(txtMulti6, "text_normal");
			txtMulti6.Title = null;
			txtMulti6.FontChanged += control_FontChanged;
			// 
			// label3
			// 
			label3.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			label3.AutoSize = true;
			label3.Location = new Point(313, 99);
			label3.Margin = new Padding(2, 0, 2, 0);
			label3.Name = "label3";
			label3.Size = new Size(25, 14);
			label3.TabIndex = 41;
			label3.Text = "and";
			label3.TextAlign = ContentAlignment.MiddleCenter;
			theme.SetThemeForeColor(label3, "text_normal");
			// 
			// label4
			// 
			label4.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			label4.AutoSize = true;
			label4.Location = new Point(313, 33);
			label4.Margin = new Padding(2, 0, 2, 0);
			label4.Name = "label4";
			label4.Size = new Size(25, 14);
			label4.TabIndex = 42;
			label4.Text = "and";
			label4.TextAlign = ContentAlignment.MiddleCenter;
			theme.SetThemeForeColor(label4, "text_normal");
			// 
			// txtMulti5
			// 
			txtMulti5.AcceptsReturn = false;
			txtMulti5.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			txtMulti5.FontFeatures = null;
			txtMulti5.IsTextWrapped = true;
			txtMulti5.Location = new Point(173, 96);
			txtMulti5.MaxLength = int.MaxValue;
			txtMulti5.Multiline = false;
			txtMulti5.Name = "txtMulti5";
			txtMulti5.ReadOnly = false;
			txtMulti5.ReplaceWhitespaceMarker = false;
			txtMulti5.ScrollBars = ScrollBars.None;
			txtMulti5.SelectionLength = 0;
			txtMulti5.SelectionStart = 0;
			txtMulti5.ShowWhitespace = false;
			txtMulti5.Size = new Size(135, 20);
			txtMulti5.SupportsShowWhitespace = false;
			txtMulti5.TabIndex = 38;
			theme.SetThemeForeColor(txtMulti5, "text_normal");
			txtMulti5.Title = null;
			txtMulti5.FontChanged += control_FontChanged;
			// 
			// label2
			// 
			label2.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			label2.AutoSize = true;
			label2.Location = new Point(143, 99);
			label2.Margin = new Padding(2, 0, 2, 0);
			label2.Name = "label2";
			label2.Size = new Size(25, 14);
			label2.TabIndex = 40;
			label2.Text = "and";
			label2.TextAlign = ContentAlignment.MiddleCenter;
			theme.SetThemeForeColor(label2, "text_normal");
			// 
			// txtMulti1
			// 
			txtMulti1.AcceptsReturn = false;
			txtMulti1.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			txtMulti1.FontFeatures = null;
			txtMulti1.IsTextWrapped = true;
			txtMulti1.Location = new Point(3, 30);
			txtMulti1.MaxLength = int.MaxValue;
			txtMulti1.Multiline = false;
			txtMulti1.Name = "txtMulti1";
			txtMulti1.ReadOnly = false;
			txtMulti1.ReplaceWhitespaceMarker = false;
			txtMulti1.ScrollBars = ScrollBars.None;
			txtMulti1.SelectionLength = 0;
			txtMulti1.SelectionStart = 0;
			txtMulti1.ShowWhitespace = false;
			txtMulti1.Size = new Size(135, 20);
			txtMulti1.SupportsShowWhitespace = false;
			txtMulti1.TabIndex = 34;
			theme.SetThemeForeColor(txtMulti1, "text_normal");
			txtMulti1.Title = null;
			txtMulti1.FontChanged += control_FontChanged;
			// 
			// txtMulti3
			// 
			txtMulti3.AcceptsReturn = false;
			txtMulti3.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			txtMulti3.FontFeatures = null;
			txtMulti3.IsTextWrapped = true;
			txtMulti3.Location = new Point(343, 30);
			txtMulti3.MaxLength = int.MaxValue;
			txtMulti3.Multiline = false;
			txtMulti3.Name = "txtMulti3";
			txtMulti3.ReadOnly = false;
			txtMulti3.ReplaceWhitespaceMarker = false;
			txtMulti3.ScrollBars = ScrollBars.None;
			txtMulti3.SelectionLength = 0;
			txtMulti3.SelectionStart = 0;
			txtMulti3.ShowWhitespace = false;
			txtMulti3.Size = new Size(135, 20);
			txtMulti3.SupportsShowWhitespace = false;
			txtMulti3.TabIndex = 36;
			theme.SetThemeForeColor(txtMulti3, "text_normal");
			txtMulti3.Title = null;
			txtMulti3.FontChanged += control_FontChanged;
			// 
			// txtMulti4
			// 
			txtMulti4.AcceptsReturn = false;
			txtMulti4.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			txtMulti4.FontFeatures = null;
			txtMulti4.IsTextWrapped = true;
			txtMulti4.Location = new Point(3, 96);
			txtMulti4.MaxLength = int.MaxValue;
			txtMulti4.Multiline = false;
			txtMulti4.Name = "txtMulti4";
			txtMulti4.ReadOnly = false;
			txtMulti4.ReplaceWhitespaceMarker = false;
			txtMulti4.ScrollBars = ScrollBars.None;
			txtMulti4.SelectionLength = 0;
			txtMulti4.SelectionStart = 0;
			txtMulti4.ShowWhitespace = false;
			txtMulti4.Size = new Size(135, 20);
			txtMulti4.SupportsShowWhitespace = false;
			txtMulti4.TabIndex = 37;
			theme.SetThemeForeColor(txtMulti4, "text_normal");
			txtMulti4.Title = null;
			txtMulti4.FontChanged += control_FontChanged;
			// 
			// txtMulti2
			// 
			txtMulti2.AcceptsReturn = false;
			txtMulti2.FontFeatures = null;
			txtMulti2.IsTextWrapped = true;
			txtMulti2.Location = new Point(173, 30);
			txtMulti2.MaxLength = int.MaxValue;
			txtMulti2.Multiline = false;
			txtMulti2.Name = "txtMulti2";
			txtMulti2.ReadOnly = false;
			txtMulti2.ReplaceWhitespaceMarker = false;
			txtMulti2.ScrollBars = ScrollBars.None;
			txtMulti2.SelectionLength = 0;
			txtMulti2.SelectionStart = 0;
			txtMulti2.ShowWhitespace = false;
			txtMulti2.Size = new Size(127, 20);
			txtMulti2.SupportsShowWhitespace = false;
			txtMulti2.TabIndex = 35;
			theme.SetThemeForeColor(txtMulti2, "text_normal");
			txtMulti2.Title = null;
			txtMulti2.FontChanged += control_FontChanged;
			// 
			// txtMulti1Preview
			// 
			txtMulti1Preview.AcceptsReturn = false;
			txtMulti1Preview.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			txtMulti1Preview.FontFeatures = null;
			txtMulti1Preview.IsTextWrapped = false;
			txtMulti1Preview.Location = new Point(3, 56);
			txtMulti1Preview.MaxLength = int.MaxValue;
			txtMulti1Preview.Multiline = false;
			txtMulti1Preview.Name = "txtMulti1Preview";
			txtMulti1Preview.ReadOnly = true;
			txtMulti1Preview.ReplaceWhitespaceMarker = false;
			txtMulti1Preview.ScrollBars = ScrollBars.None;
			txtMulti1Preview.SelectionLength = 0;
			txtMulti1Preview.SelectionStart = 0;
			txtMulti1Preview.ShowWhitespace = true;
			txtMulti1Preview.Size = new Size(135, 20);
			txtMulti1Preview.SupportsShowWhitespace = true;
			txtMulti1Preview.TabIndex = 45;
			txtMulti1Preview.Text = "htmlScrTextBox1";
			theme.SetThemeBackColor(txtMulti1Preview, "background_gray");
			theme.SetThemeForeColor(txtMulti1Preview, "text_normal");
			txtMulti1Preview.Title = null;
			txtMulti1Preview.Visible = false;
			// 
			// txtMulti2Preview
			// 
			txtMulti2Preview.AcceptsReturn = false;
			txtMulti2Preview.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			txtMulti2Preview.FontFeatures = null;
			txtMulti2Preview.IsTextWrapped = false;
			txtMulti2Preview.Location = new Point(173, 56);
			txtMulti2Preview.MaxLength = int.MaxValue;
			txtMulti2Preview.Multiline = false;
			txtMulti2Preview.Name = "txtMulti2Preview";
			txtMulti2Preview.ReadOnly = true;
			txtMulti2Preview.ReplaceWhitespaceMarker = false;
			txtMulti2Preview.ScrollBars = ScrollBars.None;
			txtMulti2Preview.SelectionLength = 0;
			txtMulti2Preview.SelectionStart = 0;
			txtMulti2Preview.ShowWhitespace = true;
			txtMulti2Preview.Size = new Size(135, 20);
			txtMulti2Preview.SupportsShowWhitespace = true;
			txtMulti2Preview.TabIndex = 46;
			txtMulti2Preview.Text = "htmlScrTextBox2";
			theme.SetThemeBackColor(txtMulti2Preview, "background_gray");
			theme.SetThemeForeColor(txtMulti2Preview, "text_normal");
			txtMulti2Preview.Title = null;
			txtMulti2Preview.Visible = false;
			// 
			// txtMulti3Preview
			// 
			txtMulti3Preview.AcceptsReturn = false;
			txtMulti3Preview.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			txtMulti3Preview.FontFeatures = null;
			txtMulti3Preview.IsTextWrapped = false;
			txtMulti3Preview.Location = new Point(343, 56);
			txtMulti3Preview.MaxLength = int.MaxValue;
			txtMulti3Preview.Multiline = false;
			txtMulti3Preview.Name = "txtMulti3Preview";
			txtMulti3Preview.ReadOnly = true;
			txtMulti3Preview.ReplaceWhitespaceMarker = false;
			txtMulti3Preview.ScrollBars = ScrollBars.None;
			txtMulti3Preview.SelectionLength = 0;
			txtMulti3Preview.SelectionStart = 0;
			txtMulti3Preview.ShowWhitespace = true;
			txtMulti3Preview.Size = new Size(135, 20);
			txtMulti3Preview.SupportsShowWhitespace = true;
			txtMulti3Preview.TabIndex = 47;
			txtMulti3Preview.Text = "htmlScrTextBox3";
			theme.SetThemeBackColor(txtMulti3Preview, "background_gray");
			theme.SetThemeForeColor(txtMulti3Preview, "text_normal");
			txtMulti3Preview.Title = null;
			txtMulti3Preview.Visible = false;
			// 
			// txtMulti4Preview
			// 
			txtMulti4Preview.AcceptsReturn = false;
			txtMulti4Preview.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			txtMulti4Preview.FontFeatures = null;
			txtMulti4Preview.IsTextWrapped = false;
			txtMulti4Preview.Location = new Point(3, 122);
			txtMulti4Preview.MaxLength = int.MaxValue;
			txtMulti4Preview.Multiline = false;
			txtMulti4Preview.Name = "txtMulti4Preview";
			txtMulti4Preview.ReadOnly = true;
			txtMulti4Preview.ReplaceWhitespaceMarker = false;
			txtMulti4Preview.ScrollBars = ScrollBars.None;
			txtMulti4Preview.SelectionLength = 0;
			txtMulti4Preview.SelectionStart = 0;
			txtMulti4Preview.ShowWhitespace = true;
			txtMulti4Preview.Size = new Size(135, 20);
			txtMulti4Preview.SupportsShowWhitespace = true;
			txtMulti4Preview.TabIndex = 48;
			txtMulti4Preview.Text = "htmlScrTextBox4";
			theme.SetThemeBackColor(txtMulti4Preview, "background_gray");
			theme.SetThemeForeColor(txtMulti4Preview, "text_normal");
			txtMulti4Preview.Title = null;
			txtMulti4Preview.Visible = false;
			// 
			// txtMulti5Preview
			// 
			txtMulti5Preview.AcceptsReturn = false;
			txtMulti5Preview.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			txtMulti5Preview.FontFeatures = null;
			txtMulti5Preview.IsTextWrapped = false;
			txtMulti5Preview.Location = new Point(173, 122);
			txtMulti5Preview.MaxLength = int.MaxValue;
			txtMulti5Preview.Multiline = false;
			txtMulti5Preview.Name = "txtMulti5Preview";
			txtMulti5Preview.ReadOnly = true;
			txtMulti5Preview.ReplaceWhitespaceMarker = false;
			txtMulti5Preview.ScrollBars = ScrollBars.None;
			txtMulti5Preview.SelectionLength = 0;
			txtMulti5Preview.SelectionStart = 0;
			txtMulti5Preview.ShowWhitespace = true;
			txtMulti5Preview.Size = new Size(135, 20);
			txtMulti5Preview.SupportsShowWhitespace = true;
			txtMulti5Preview.TabIndex = 49;
			txtMulti5Preview.Text = "htmlScrTextBox5";
			theme.SetThemeBackColor(txtMulti5Preview, "background_gray");
			theme.SetThemeForeColor(txtMulti5Preview, "text_normal");
			txtMulti5Preview.Title = null;
			txtMulti5Preview.Visible = false;
			// 
			// txtMulti6Preview
			// 
			txtMulti6Preview.AcceptsReturn = false;
			txtMulti6Preview.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			txtMulti6Preview.FontFeatures = null;
			txtMulti6Preview.IsTextWrapped = false;
			txtMulti6Preview.Location = new Point(343, 122);
			txtMulti6Preview.MaxLength = int.MaxValue;
			txtMulti6Preview.Multiline = false;
			txtMulti6Preview.Name = "txtMulti6Preview";
			txtMulti6Preview.ReadOnly = true;
			txtMulti6Preview.ReplaceWhitespaceMarker = false;
			txtMulti6Preview.ScrollBars = ScrollBars.None;
			txtMulti6Preview.SelectionLength = 0;
			txtMulti6Preview.SelectionStart = 0;
			txtMulti6Preview.ShowWhitespace = true;
			txtMulti6Preview.Size = new Size(135, 20);
			txtMulti6Preview.SupportsShowWhitespace = true;
			txtMulti6Preview.TabIndex = 50;
			txtMulti6Preview.Text = "htmlScrTextBox6";
			theme.SetThemeBackColor(txtMulti6Preview, "background_gray");
			theme.SetThemeForeColor(txtMulti6Preview, "text_normal");
			txtMulti6Preview.Title = null;
			txtMulti6Preview.Visible = false;
			// 
			// toolStrip3
			// 
			toolStrip3.Anchor = AnchorStyles.Right;
			toolStrip3.Dock = DockStyle.None;
			toolStrip3.GripStyle = ToolStripGripStyle.Hidden;
			toolStrip3.Items.AddRange(new ToolStripItem[] {
			btnShowWhitespaceMulti});
			toolStrip3.LayoutStyle = ToolStripLayoutStyle.Flow;
			toolStrip3.Location = new Point(450, 0);
			toolStrip3.Name = "toolStrip3";
			toolStrip3.Size = new Size(31, 27);
			toolStrip3.TabIndex = 51;
			toolStrip3.Text = "toolStrip3";
			theme.SetThemeForeColor(toolStrip3, "text_normal");
			// 
			// btnShowWhitespaceMulti
			// 
			btnShowWhitespaceMulti.AutoSize = false;
			btnShowWhitespaceMulti.Checked = false;
			btnShowWhitespaceMulti.DisplayStyle = ToolStripItemDisplayStyle.Image;
			btnShowWhitespaceMulti.Image = ((Image)(resources.GetObject("btnShowWhitespaceMulti.Image")));
			btnShowWhitespaceMulti.ImageScaling = ToolStripItemImageScaling.None;
			btnShowWhitespaceMulti.ImageTransparentColor = Color.Magenta;
			btnShowWhitespaceMulti.Name = "btnShowWhitespaceMulti";
			btnShowWhitespaceMulti.Size = new Size(30, 24);
			btnShowWhitespaceMulti.Text = "toolStripSplitButtonCheckable1";
			theme.SetThemeForeColor(btnShowWhitespaceMulti, "text_normal");
			theme.SetThemeImage(btnShowWhitespaceMulti, "paragraph");
			btnShowWhitespaceMulti.ToolTipTextChecked = null;
			btnShowWhitespaceMulti.ToolTipTextUnchecked = null;
			// 
			// Line2
			// 
			Line2.BackColor = SystemColors.AppWorkspace;
			Line2.Location = new Point(-4680, 264);
			Line2.Margin = new Padding(2, 0, 2, 0);
			Line2.Name = "Line2";
			Line2.Size = new Size(454, 1);
			Line2.TabIndex = 33;
			theme.SetThemeForeColor(Line2, "text_normal");
			// 
			// tabReplacement
			// 
			tabReplacement.Controls.Add(tableLayoutPanelFindReplace);
			tabReplacement.Controls.Add(Line3);
			tabReplacement.Location = new Point(4, 27);
			tabReplacement.Margin = new Padding(2);
			tabReplacement.Name = "tabReplacement";
			tabReplacement.Size = new Size(483, 169);
			tabReplacement.TabIndex = 2;
			tabReplacement.Text = "Find and Replace ";
			theme.SetThemeForeColor(tabReplacement, "text_normal");
			// 
			// tableLayoutPanelFindReplace
			// 
			tableLayoutPanelFindReplace.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			tableLayoutPanelFindReplace.AutoSize = true;
			tableLayoutPanelFindReplace.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			tableLayoutPanelFindReplace.ColumnCount = 2;
			tableLayoutPanelFindReplace.ColumnStyles.Add(new ColumnStyle());
			tableLayoutPanelFindReplace.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			tableLayoutPanelFindReplace.Controls.Add(Label10, 0, 1);
			tableLayoutPanelFindReplace.Controls.Add(Label11, 0, 4);
			tableLayoutPanelFindReplace.Controls.Add(cmbFindWhat, 1, 1);
			tableLayoutPanelFindReplace.Controls.Add(cmbReplaceWith, 1, 4);
			tableLayoutPanelFindReplace.Controls.Add(toolStrip2, 1, 0);
			tableLayoutPanelFindReplace.Controls.Add(txtFindWhatPreview, 1, 2);
			tableLayoutPanelFindReplace.Controls.Add(txtReplacePreview, 1, 5);
			tableLayoutPanelFindReplace.Location = new Point(0, 0);
			tableLayoutPanelFindReplace.Name = "tableLayoutPanelFindReplace";
			tableLayoutPanelFindReplace.Padding = new Padding(10, 0, 10, 0);
			tableLayoutPanelFindReplace.RowCount = 6;
			tableLayoutPanelFindReplace.RowStyles.Add(new RowStyle());
			tableLayoutPanelFindReplace.RowStyles.Add(new RowStyle());
			tableLayoutPanelFindReplace.RowStyles.Add(new RowStyle());
			tableLayoutPanelFindReplace.RowStyles.Add(new RowStyle(SizeType.Absolute, 7F));
			tableLayoutPanelFindReplace.RowStyles.Add(new RowStyle());
			tableLayoutPanelFindReplace.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
			tableLayoutPanelFindReplace.Size = new Size(483, 144);
			tableLayoutPanelFindReplace.TabIndex = 30;
			theme.SetThemeForeColor(tableLayoutPanelFindReplace, "text_normal");
			// 
			// Label10
			// 
			Label10.Anchor = AnchorStyles.Right;
			Label10.BackColor = SystemColors.Control;
			Label10.Cursor = Cursors.Default;
			Label10.Font = new Font("Arial", 8F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			Label10.ForeColor = SystemColors.ControlText;
			Label10.Location = new Point(12, 27);
			Label10.Margin = new Padding(2, 0, 2, 0);
			Label10.Name = "Label10";
			Label10.Size = new Size(95, 26);
			Label10.TabIndex = 27;
			Label10.Text = "Find:";
			Label10.TextAlign = ContentAlignment.MiddleRight;
			theme.SetThemeForeColor(Label10, "text_normal");
			// 
			// Label11
			// 
			Label11.Anchor = AnchorStyles.Right;
			Label11.BackColor = SystemColors.Control;
			Label11.Cursor = Cursors.Default;
			Label11.Font = new Font("Arial", 8F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			Label11.ForeColor = SystemColors.ControlText;
			Label11.Location = new Point(12, 89);
			Label11.Margin = new Padding(2, 0, 2, 0);
			Label11.Name = "Label11";
			Label11.Size = new Size(95, 26);
			Label11.TabIndex = 28;
			Label11.Text = "Replace With:";
			Label11.TextAlign = ContentAlignment.MiddleRight;
			theme.SetThemeForeColor(Label11, "text_normal");
			// 
			// cmbFindWhat
			// 
			cmbFindWhat.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			cmbFindWhat.Centered = false;
			cmbFindWhat.DisableAutoCorrect = false;
			cmbFindWhat.DropDownWidth = 0;
			cmbFindWhat.ExtraPadding = false;
			cmbFindWhat.FormattingEnabled = true;
			cmbFindWhat.Location = new Point(112, 30);
			cmbFindWhat.MaxDropDownItems = 0;
			cmbFindWhat.Name = "cmbFindWhat";
			cmbFindWhat.SelectionLength = 0;
			cmbFindWhat.SelectionStart = 0;
			cmbFindWhat.Size = new Size(358, 20);
			cmbFindWhat.TabIndex = 32;
			theme.SetThemeForeColor(cmbFindWhat, "text_normal");
			cmbFindWhat.FontChanged += control_FontChanged;
			// 
			// cmbReplaceWith
			// 
			cmbReplaceWith.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			cmbReplaceWith.Centered = false;
			cmbReplaceWith.DisableAutoCorrect = false;
			cmbReplaceWith.DropDownWidth = 0;
			cmbReplaceWith.ExtraPadding = false;
			cmbReplaceWith.FormattingEnabled = true;
			cmbReplaceWith.Location = new Point(112, 92);
			cmbReplaceWith.MaxDropDownItems = 0;
			cmbReplaceWith.Name = "cmbReplaceWith";
			cmbReplaceWith.SelectionLength = 0;
			cmbReplaceWith.SelectionStart = 0;
			cmbReplaceWith.Size = new Size(358, 20);
			cmbReplaceWith.TabIndex = 33;
			theme.SetThemeForeColor(cmbReplaceWith, "text_normal");
			cmbReplaceWith.FontChanged += control_FontChanged;
			// 
			// toolStrip2
			// 
			toolStrip2.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			toolStrip2.Dock = DockStyle.None;
			toolStrip2.GripStyle = ToolStripGripStyle.Hidden;
			toolStrip2.Items.AddRange(new ToolStripItem[] {
			btnShowWhitespaceReplace});
			toolStrip2.LayoutStyle = ToolStripLayoutStyle.Flow;
			toolStrip2.Location = new Point(442, 0);
			toolStrip2.Name = "toolStrip2";
			toolStrip2.Size = new Size(31, 27);
			toolStrip2.TabIndex = 34;
			toolStrip2.Text = "toolStrip2";
			theme.SetThemeForeColor(toolStrip2, "text_normal");
			// 
			// btnShowWhitespaceReplace
			// 
			btnShowWhitespaceReplace.AutoSize = false;
			btnShowWhitespaceReplace.Checked = false;
			btnShowWhitespaceReplace.DisplayStyle = ToolStripItemDisplayStyle.Image;
			btnShowWhitespaceReplace.Image = ((Image)(resources.GetObject("btnShowWhitespaceReplace.Image")));
			btnShowWhitespaceReplace.ImageScaling = ToolStripItemImageScaling.None;
			btnShowWhitespaceReplace.ImageTransparentColor = Color.Magenta;
			btnShowWhitespaceReplace.Name = "btnShowWhitespaceReplace";
			btnShowWhitespaceReplace.Size = new Size(30, 24);
			btnShowWhitespaceReplace.Text = "toolStripButton1";
			theme.SetThemeForeColor(btnShowWhitespaceReplace, "text_normal");
			theme.SetThemeImage(btnShowWhitespaceReplace, "paragraph");
			btnShowWhitespaceReplace.ToolTipTextChecked = null;
			btnShowWhitespaceReplace.ToolTipTextUnchecked = null;
			// 
			// txtFindWhatPreview
			// 
			txtFindWhatPreview.AcceptsReturn = false;
			txtFindWhatPreview.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			txtFindWhatPreview.FontFeatures = null;
			txtFindWhatPreview.IsTextWrapped = false;
			txtFindWhatPreview.Location = new Point(112, 56);
			txtFindWhatPreview.MaxLength = int.MaxValue;
			txtFindWhatPreview.Multiline = false;
			txtFindWhatPreview.Name = "txtFindWhatPreview";
			txtFindWhatPreview.ReadOnly = true;
			txtFindWhatPreview.ReplaceWhitespaceMarker = false;
			txtFindWhatPreview.ScrollBars = ScrollBars.None;
			txtFindWhatPreview.SelectionLength = 0;
			txtFindWhatPreview.SelectionStart = 0;
			txtFindWhatPreview.ShowWhitespace = true;
			txtFindWhatPreview.Size = new Size(358, 23);
			txtFindWhatPreview.SupportsShowWhitespace = true;
			txtFindWhatPreview.TabIndex = 35;
			txtFindWhatPreview.Text = "htmlScrTextBox1";
			theme.SetThemeBackColor(txtFindWhatPreview, "background_gray");
			theme.SetThemeForeColor(txtFindWhatPreview, "text_normal");
			txtFindWhatPreview.Title = null;
			txtFindWhatPreview.Visible = false;
			// 
			// txtReplacePreview
			// 
			txtReplacePreview.AcceptsReturn = false;
			txtReplacePreview.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			txtReplacePreview.FontFeatures = null;
			txtReplacePreview.IsTextWrapped = false;
			txtReplacePreview.Location = new Point(112, 118);
			txtReplacePreview.MaxLength = int.MaxValue;
			txtReplacePreview.Multiline = false;
			txtReplacePreview.Name = "txtReplacePreview";
			txtReplacePreview.ReadOnly = true;
			txtReplacePreview.ReplaceWhitespaceMarker = false;
			txtReplacePreview.ScrollBars = ScrollBars.None;
			txtReplacePreview.SelectionLength = 0;
			txtReplacePreview.SelectionStart = 0;
			txtReplacePreview.ShowWhitespace = true;
			txtReplacePreview.Size = new Size(358, 23);
			txtReplacePreview.SupportsShowWhitespace = true;
			txtReplacePreview.TabIndex = 36;
			txtReplacePreview.Text = "htmlScrTextBox2";
			theme.SetThemeBackColor(txtReplacePreview, "background_gray");
			theme.SetThemeForeColor(txtReplacePreview, "text_normal");
			txtReplacePreview.Title = null;
			txtReplacePreview.Visible = false;
			// 
			// Line3
			// 
			Line3.BackColor = SystemColors.AppWorkspace;
			Line3.Location = new Point(-4680, 264);
			Line3.Margin = new Padding(2, 0, 2, 0);
			Line3.Name = "Line3";
			Line3.Size = new Size(454, 1);
			Line3.TabIndex = 29;
			theme.SetThemeForeColor(Line3, "text_normal");
			// 
			// tabSourceLanguage
			// 
			tabSourceLanguage.BackColor = SystemColors.Control;
			tabSourceLanguage.Controls.Add(tableLayoutSourceLanguage);
			tabSourceLanguage.Location = new Point(4, 27);
			tabSourceLanguage.Name = "tabSourceLanguage";
			tabSourceLanguage.Padding = new Padding(3);
			tabSourceLanguage.Size = new Size(483, 169);
			tabSourceLanguage.TabIndex = 3;
			tabSourceLanguage.Text = "Source Language";
			theme.SetThemeForeColor(tabSourceLanguage, "text_normal");
			// 
			// tableLayoutSourceLanguage
			// 
			tableLayoutSourceLanguage.ColumnCount = 2;
			tableLayoutSourceLanguage.ColumnStyles.Add(new ColumnStyle());
			tableLayoutSourceLanguage.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			tableLayoutSourceLanguage.Controls.Add(lblSourceLanguageFind, 0, 0);
			tableLayoutSourceLanguage.Controls.Add(txtSourceLanguageWord, 1, 0);
			tableLayoutSourceLanguage.Controls.Add(lblSourceLanguageMatches, 1, 1);
			tableLayoutSourceLanguage.Dock = DockStyle.Fill;
			tableLayoutSourceLanguage.Location = new Point(3, 3);
			tableLayoutSourceLanguage.Name = "tableLayoutSourceLanguage";
			tableLayoutSourceLanguage.Padding = new Padding(4, 9, 11, 0);
			tableLayoutSourceLanguage.RowCount = 3;
			tableLayoutSourceLanguage.RowStyles.Add(new RowStyle());
			tableLayoutSourceLanguage.RowStyles.Add(new RowStyle());
			tableLayoutSourceLanguage.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
			tableLayoutSourceLanguage.Size = new Size(477, 163);
			tableLayoutSourceLanguage.TabIndex = 0;
			theme.SetThemeForeColor(tableLayoutSourceLanguage, "text_normal");
			// 
			// lblSourceLanguageFind
			// 
			lblSourceLanguageFind.AutoSize = true;
			lblSourceLanguageFind.Dock = DockStyle.Fill;
			lblSourceLanguageFind.Location = new Point(7, 9);
			lblSourceLanguageFind.Name = "lblSourceLanguageFind";
			lblSourceLanguageFind.Padding = new Padding(0, 0, 10, 0);
			lblSourceLanguageFind.Size = new Size(40, 29);
			lblSourceLanguageFind.TabIndex = 0;
			lblSourceLanguageFind.Text = "Find:";
			lblSourceLanguageFind.TextAlign = ContentAlignment.MiddleRight;
			theme.SetThemeForeColor(lblSourceLanguageFind, "text_normal");
			// 
			// txtSourceLanguageWord
			// 
			txtSourceLanguageWord.AcceptsReturn = false;
			txtSourceLanguageWord.Dock = DockStyle.Fill;
			txtSourceLanguageWord.FontFeatures = null;
			txtSourceLanguageWord.IsTextWrapped = true;
			txtSourceLanguageWord.Location = new Point(53, 12);
			txtSourceLanguageWord.MaxLength = int.MaxValue;
			txtSourceLanguageWord.Multiline = false;
			txtSourceLanguageWord.Name = "txtSourceLanguageWord";
			txtSourceLanguageWord.ReadOnly = false;
			txtSourceLanguageWord.ReplaceWhitespaceMarker = false;
			txtSourceLanguageWord.ScrollBars = ScrollBars.None;
			txtSourceLanguageWord.SelectionLength = 0;
			txtSourceLanguageWord.SelectionStart = 0;
			txtSourceLanguageWord.ShowWhitespace = false;
			txtSourceLanguageWord.Size = new Size(410, 23);
			txtSourceLanguageWord.SupportsShowWhitespace = false;
			txtSourceLanguageWord.TabIndex = 1;
			theme.SetThemeForeColor(txtSourceLanguageWord, "text_normal");
			txtSourceLanguageWord.Title = null;
			txtSourceLanguageWord.TextChanged += txtSourceLanguageWord_TextChanged;
			// 
			// lblSourceLanguageMatches
			// 
			lblSourceLanguageMatches.AutoSize = true;
			lblSourceLanguageMatches.Dock = DockStyle.Fill;
			lblSourceLanguageMatches.Location = new Point(53, 38);
			lblSourceLanguageMatches.Name = "lblSourceLanguageMatches";
			lblSourceLanguageMatches.Size = new Size(410, 14);
			lblSourceLanguageMatches.TabIndex = 2;
			theme.SetThemeForeColor(lblSourceLanguageMatches, "text_normal");
			// 
			// panelBooks
			// 
			panelBooks.Controls.Add(chkCurrentChapter);
			panelBooks.Controls.Add(txtCurrentBook);
			panelBooks.Controls.Add(cmdChoose);
			panelBooks.Controls.Add(txtBooks);
			panelBooks.Controls.Add(optChooseBooks);
			panelBooks.Controls.Add(optCurrentBook);
			panelBooks.Location = new Point(2, 246);
			panelBooks.Margin = new Padding(2);
			panelBooks.Name = "panelBooks";
			panelBooks.Size = new Size(489, 60);
			panelBooks.TabIndex = 1;
			theme.SetThemeForeColor(panelBooks, "text_normal");
			// 
			// chkCurrentChapter
			// 
			chkCurrentChapter.AutoEllipsis = true;
			chkCurrentChapter.Location = new Point(323, 8);
			chkCurrentChapter.Name = "chkCurrentChapter";
			chkCurrentChapter.Size = new Size(161, 17);
			chkCurrentChapter.TabIndex = 82;
			chkCurrentChapter.Text = "Current Chapter";
			theme.SetThemeForeColor(chkCurrentChapter, "text_normal");
			chkCurrentChapter.UseVisualStyleBackColor = true;
			chkCurrentChapter.CheckedChanged += chkCurrentChapter_CheckedChanged;
			// 
			// txtCurrentBook
			// 
			txtCurrentBook.BackColor = SystemColors.Control;
			txtCurrentBook.BorderStyle = BorderStyle.Fixed3D;
			txtCurrentBook.Cursor = Cursors.IBeam;
			txtCurrentBook.Font = new Font("Arial", 8F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			txtCurrentBook.ForeColor = SystemColors.WindowText;
			txtCurrentBook.Location = new Point(118, 6);
			txtCurrentBook.Margin = new Padding(2);
			txtCurrentBook.Name = "txtCurrentBook";
			txtCurrentBook.Size = new Size(180, 20);
			txtCurrentBook.TabIndex = 81;
			txtCurrentBook.Text = "NONE";
			theme.SetThemeForeColor(txtCurrentBook, "text_normal");
			// 
			// cmdChoose
			// 
			cmdChoose.BackColor = SystemColors.Control;
			cmdChoose.Cursor = Cursors.Default;
			cmdChoose.Font = new Font("Arial", 8F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			cmdChoose.ForeColor = SystemColors.ControlText;
			cmdChoose.Location = new Point(395, 35);
			cmdChoose.Margin = new Padding(2);
			cmdChoose.Name = "cmdChoose";
			cmdChoose.Size = new Size(91, 23);
			cmdChoose.TabIndex = 79;
			cmdChoose.Text = "Choose ...";
			theme.SetThemeForeColor(cmdChoose, "text_normal");
			cmdChoose.UseVisualStyleBackColor = false;
			cmdChoose.Click += cmdChoose_Click;
			// 
			// txtBooks
			// 
			txtBooks.BackColor = SystemColors.Control;
			txtBooks.BorderStyle = BorderStyle.Fixed3D;
			txtBooks.Cursor = Cursors.IBeam;
			txtBooks.Font = new Font("Arial", 8F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			txtBooks.ForeColor = SystemColors.WindowText;
			txtBooks.Location = new Point(118, 37);
			txtBooks.Margin = new Padding(2);
			txtBooks.Name = "txtBooks";
			txtBooks.Size = new Size(272, 20);
			txtBooks.TabIndex = 80;
			txtBooks.Text = "NONE";
			theme.SetThemeForeColor(txtBooks, "text_normal");
			txtBooks.UseMnemonic = false;
			// 
			// optChooseBooks
			// 
			optChooseBooks.BackColor = SystemColors.Control;
			optChooseBooks.Cursor = Cursors.Default;
			optChooseBooks.Font = new Font("Arial", 8F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			optChooseBooks.ForeColor = SystemColors.ControlText;
			optChooseBooks.Location = new Point(2, 33);
			optChooseBooks.Margin = new Padding(2);
			optChooseBooks.Name = "optChooseBooks";
			optChooseBooks.Size = new Size(112, 26);
			optChooseBooks.TabIndex = 78;
			optChooseBooks.Text = "Choose Books";
			theme.SetThemeForeColor(optChooseBooks, "text_normal");
			optChooseBooks.UseVisualStyleBackColor = false;
			optChooseBooks.CheckedChanged += optChooseBooks_CheckedChanged;
			// 
			// optCurrentBook
			// 
			optCurrentBook.BackColor = SystemColors.Control;
			optCurrentBook.Checked = true;
			optCurrentBook.Cursor = Cursors.Default;
			optCurrentBook.Font = new Font("Arial", 8F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			optCurrentBook.ForeColor = SystemColors.ControlText;
			optCurrentBook.Location = new Point(2, 2);
			optCurrentBook.Margin = new Padding(2);
			optCurrentBook.Name = "optCurrentBook";
			optCurrentBook.Size = new Size(112, 26);
			optCurrentBook.TabIndex = 77;
			optCurrentBook.TabStop = true;
			optCurrentBook.Text = "Current Book";
			theme.SetThemeForeColor(optCurrentBook, "text_normal");
			optCurrentBook.UseVisualStyleBackColor = false;
			// 
			// panelButtons
			// 
			panelButtons.Controls.Add(cmdCancel);
			panelButtons.Controls.Add(cmdMore);
			panelButtons.Controls.Add(cmdFindReplace);
			panelButtons.Dock = DockStyle.Fill;
			panelButtons.Location = new Point(2, 310);
			panelButtons.Margin = new Padding(2);
			panelButtons.Name = "panelButtons";
			panelButtons.Size = new Size(505, 34);
			panelButtons.TabIndex = 81;
			theme.SetThemeForeColor(panelButtons, "text_normal");
			// 
			// cmdCancel
			// 
			cmdCancel.BackColor = SystemColors.Control;
			cmdCancel.Cursor = Cursors.Default;
			cmdCancel.DialogResult = DialogResult.Cancel;
			cmdCancel.Font = new Font("Arial", 8F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			cmdCancel.ForeColor = SystemColors.ControlText;
			cmdCancel.Location = new Point(395, 8);
			cmdCancel.Margin = new Padding(2);
			cmdCancel.Name = "cmdCancel";
			cmdCancel.Size = new Size(91, 23);
			cmdCancel.TabIndex = 67;
			cmdCancel.Text = "&Cancel";
			theme.SetThemeForeColor(cmdCancel, "text_normal");
			cmdCancel.UseVisualStyleBackColor = false;
			cmdCancel.Click += cmdCancel_Click;
			// 
			// cmdMore
			// 
			cmdMore.BackColor = SystemColors.Control;
			cmdMore.Cursor = Cursors.Default;
			cmdMore.Font = new Font("Arial", 8F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			cmdMore.ForeColor = SystemColors.ControlText;
			cmdMore.Location = new Point(0, 8);
			cmdMore.Margin = new Padding(2);
			cmdMore.Name = "cmdMore";
			cmdMore.Size = new Size(91, 23);
			cmdMore.TabIndex = 90;
			cmdMore.Text = "More >>";
			theme.SetThemeForeColor(cmdMore, "text_normal");
			cmdMore.UseVisualStyleBackColor = false;
			cmdMore.Click += cmdMore_Click;
			// 
			// cmdFindReplace
			// 
			cmdFindReplace.BackColor = SystemColors.Control;
			cmdFindReplace.Cursor = Cursors.Default;
			cmdFindReplace.Font = new Font("Arial", 8F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			cmdFindReplace.ForeColor = SystemColors.ControlText;
			cmdFindReplace.Location = new Point(299, 8);
			cmdFindReplace.Margin = new Padding(2);
			cmdFindReplace.Name = "cmdFindReplace";
			cmdFindReplace.Size = new Size(91, 23);
			cmdFindReplace.TabIndex = 68;
			cmdFindReplace.Text = "&Find";
			theme.SetThemeForeColor(cmdFindReplace, "text_normal");
			cmdFindReplace.UseVisualStyleBackColor = false;
			cmdFindReplace.Click += cmdFindReplace_Click;
			// 
			// panel1
			// 
			panel1.Controls.Add(lblMatchIn);
			panel1.Controls.Add(cmbMatchOption);
			panel1.Location = new Point(3, 207);
			panel1.Name = "panel1";
			panel1.Size = new Size(503, 34);
			panel1.TabIndex = 82;
			theme.SetThemeForeColor(panel1, "text_normal");
			// 
			// lblMatchIn
			// 
			lblMatchIn.Location = new Point(7, 6);
			lblMatchIn.Name = "lblMatchIn";
			lblMatchIn.Size = new Size(104, 20);
			lblMatchIn.TabIndex = 97;
			lblMatchIn.Text = "Match in:";
			lblMatchIn.TextAlign = ContentAlignment.TopRight;
			theme.SetThemeForeColor(lblMatchIn, "text_normal");
			// 
			// cmbMatchOption
			// 
			cmbMatchOption.DropDownStyle = ComboBoxStyle.DropDownList;
			cmbMatchOption.DropDownWidth = 300;
			cmbMatchOption.FormattingEnabled = true;
			cmbMatchOption.Location = new Point(117, 3);
			cmbMatchOption.Name = "cmbMatchOption";
			cmbMatchOption.Size = new Size(356, 21);
			cmbMatchOption.TabIndex = 99;
			theme.SetThemeForeColor(cmbMatchOption, "text_normal");
			// 
			// refreshTimer
			// 
			refreshTimer.Interval = 1000;
			refreshTimer.Tick += refreshTimer_Tick;
			// 
			// FindReplaceForm
			// 
			AcceptButton = cmdFindReplace;
			AutoScaleMode = AutoScaleMode.None;
			AutoSize = true;
			AutoSizeMode = AutoSizeMode.GrowAndShrink;
			CancelButton = cmdCancel;
			ClientSize = new Size(509, 648);
			Controls.Add(tableLayoutPanelForm);
			Icon = ((Icon)(resources.GetObject("$this.Icon")));
			KeyPreview = true;
			Margin = new Padding(2);
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "FindReplaceForm";
			ShowInTaskbar = false;
			SizeGripStyle = SizeGripStyle.Hide;
			StartPosition = FormStartPosition.CenterParent;
			Text = "Find/Replace";
			FormClosing += FindReplaceForm_FormClosing;
			tableLayoutPanelForm.ResumeLayout(false);
			tableLayoutPanelForm.PerformLayout();
			pnlBottom1.ResumeLayout(false);
			groupBox2.ResumeLayout(false);
			groupBox2.PerformLayout();
			groupBox1.ResumeLayout(false);
			groupBox1.PerformLayout();
			panelTabs.ResumeLayout(false);
			SSTab1.ResumeLayout(false);
			tabBasic.ResumeLayout(false);
			tabBasic.PerformLayout();
			tableLayoutPanel1.ResumeLayout(false);
			tableLayoutPanel1.PerformLayout();
			((ISupportInitialize)cmbFind).EndInit();
			((ISupportInitialize)txtFindPreview).EndInit();
			toolStrip1.ResumeLayout(false);
			toolStrip1.PerformLayout();
			tabMultiWord.ResumeLayout(false);
			tabMultiWord.PerformLayout();
			tableLayoutPanelMultiWord.ResumeLayout(false);
			tableLayoutPanelMultiWord.PerformLayout();
			((ISupportInitialize)txtMulti6).EndInit();
			((ISupportInitialize)txtMulti5).EndInit();
			((ISupportInitialize)txtMulti1).EndInit();
			((ISupportInitialize)txtMulti3).EndInit();
			((ISupportInitialize)txtMulti4).EndInit();
			((ISupportInitialize)txtMulti2).EndInit();
			((ISupportInitialize)txtMulti1Preview).EndInit();
			((ISupportInitialize)txtMulti2Preview).EndInit();
			((ISupportInitialize)txtMulti3Preview).EndInit();
			((ISupportInitialize)txtMulti4Preview).EndInit();
			((ISupportInitialize)txtMulti5Preview).EndInit();
			((ISupportInitialize)txtMulti6Preview).EndInit();
			toolStrip3.ResumeLayout(false);
			toolStrip3.PerformLayout();
			tabReplacement.ResumeLayout(false);
			tabReplacement.PerformLayout();
			tableLayoutPanelFindReplace.ResumeLayout(false);
			tableLayoutPanelFindReplace.PerformLayout();
			((ISupportInitialize)cmbFindWhat).EndInit();
			((ISupportInitialize)cmbReplaceWith).EndInit();
			toolStrip2.ResumeLayout(false);
			toolStrip2.PerformLayout();
			((ISupportInitialize)txtFindWhatPreview).EndInit();
			((ISupportInitialize)txtReplacePreview).EndInit();
			tabSourceLanguage.ResumeLayout(false);
			tableLayoutSourceLanguage.ResumeLayout(false);
			tableLayoutSourceLanguage.PerformLayout();
			((ISupportInitialize)txtSourceLanguageWord).EndInit();
			panelBooks.ResumeLayout(false);
			panelButtons.ResumeLayout(false);
			panel1.ResumeLayout(false);
			((ISupportInitialize)theme).EndInit();
			ResumeLayout(false);
			PerformLayout();
		}

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private IContainer components;

		private TableLayoutPanel tableLayoutPanelForm;
		private Panel panelTabs;
		/// <summary>
		/// Tab strip whose visible indices can differ from the logical tab constants once pages are
		/// removed; read the tab through SSTabIndex.
		/// </summary>
		private ParatextTabControl SSTab1;
		private TabPage tabBasic;
		private Label Label1;
		private TabPage tabMultiWord;
		private TableLayoutPanel tableLayoutPanelMultiWord;
		private Label label6;
		private Label label5;
		private HtmlScrTextBox txtMulti6;
		private Label label3;
		private Label label4;
		private HtmlScrTextBox txtMulti5;
		private Label label2;
		private HtmlScrTextBox txtMulti1;
		private HtmlScrTextBox txtMulti3;
		private HtmlScrTextBox txtMulti4;
		private HtmlScrTextBox txtMulti2;
		private Label Line2;
		private TabPage tabReplacement;
		private TableLayoutPanel tableLayoutPanelFindReplace;
		private Label Label10;
		private Label Label11;
		private Label Line3;
		private Panel panelBooks;
		private Label txtCurrentBook;
		private Button cmdChoose;
		private Label txtBooks;
		private RadioButton optChooseBooks;
		private RadioButton optCurrentBook;
		private Panel panelButtons;
		private Button cmdCancel;
		private Button cmdMore;
		private Button cmdFindReplace;
		private HtmlScrComboBox cmbFind;
		private HtmlScrComboBox cmbFindWhat;
		private HtmlScrComboBox cmbReplaceWith;
		private CheckBox chkCurrentChapter;
		private TabPage tabSourceLanguage;
		private TableLayoutPanel tableLayoutSourceLanguage;
		private Label lblSourceLanguageFind;
		/// <summary>
		/// Source-language lemma input; its text may end with a selector suffix such as " 2-1" that
		/// GetEntryIndices parses.
		/// </summary>
		private HtmlScrTextBox txtSourceLanguageWord;
		private Label lblSourceLanguageMatches;
		/// <summary>
		/// Debounce timer for the source-language match label, at 1000 ms.
		/// </summary>
		private Timer refreshTimer;
		private ThemeExtender theme;
		private Panel pnlBottom1;
		private GroupBox groupBox2;
		private Label lblMatchIn;
		private CheckBox chkIgnoreWhitespaceDifferences;
		private CheckBox chkIgnoreDiacritics;
		private Label lblRestrictions;
		/// <summary>
		/// Match-in choices, rebuilt by SetMatchOptions for each project and tab.
		/// </summary>
		private ComboBox cmbMatchOption;
		private ComboBox cmbWordRestrictions;
		private CheckBox chkMatchCase;
		private Label lblProject;
		private HelpBoxControlProxy helpBoxControl1;
		private ScrTextComboBox cmbProjects;
		private Label Line1;
		private CheckBox chkQuickReference;
		private CheckBox chkShowInContext;
		/// <summary>
		/// List operation for the next find, indexed by the CREATE_LIST..SHARED_WITH_LIST
		/// constants.
		/// </summary>
		private ComboBox cmbList;
		private GroupBox groupBox1;
		private Label lblListOperations;
		private Panel panel1;
		private TableLayoutPanel tableLayoutPanel1;
		private HtmlScrTextBox txtFindPreview;
		private ToolStrip toolStrip1;
		/// <summary>
		/// Show-whitespace button on the basic tab; bound to autoReplaceActionsBasic, whose value
		/// SetTabHeightInternal and control_TextChanged read.
		/// </summary>
		private ToolStripSplitButtonCheckable btnShowWhitespaceBasic;
		private ToolStrip toolStrip2;
		private ToolStripSplitButtonCheckable btnShowWhitespaceReplace;
		/// <summary>
		/// Read-only whitespace previews, hidden until show-invisible is turned on; each is linked
		/// to its input through controlToPreviewMap.
		/// </summary>
		private HtmlScrTextBox txtFindWhatPreview;
		private HtmlScrTextBox txtReplacePreview;
		private HtmlScrTextBox txtMulti1Preview;
		private HtmlScrTextBox txtMulti2Preview;
		private HtmlScrTextBox txtMulti3Preview;
		private HtmlScrTextBox txtMulti4Preview;
		private HtmlScrTextBox txtMulti5Preview;
		private HtmlScrTextBox txtMulti6Preview;
		private ToolStrip toolStrip3;
		private ToolStripSplitButtonCheckable btnShowWhitespaceMulti;
#endregion
	}
}
