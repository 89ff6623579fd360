/*
 * Drives a window that shows a chosen Bible text as HTML alongside tabbed panes for dictionary,
 * encyclopedia, image and map material, plus a footnotes pane. The constructor loads localized
 * strings, saved settings and the tab images, and builds one tab object per bottom-pane page.
 * LoadBible, the filter members and SetActiveTerm change shared state such as currentScrText, the
 * Filtered* properties and the scope. ReloadDisplay then redraws the text from that state, either
 * by loading a whole document or by swapping only the body. Most HTML work is queued to run later
 * on the UI thread rather than done inline.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using NetLoc;
using quavitra;
using Paratext.Base;
using Paratext.Base.MegaMenu;
using Paratext.Base.ParatextWindows;
using Paratext.Base.Themes;
using Paratext.Base.Themes.HtmlUI;
using Paratext.Data;
using Paratext.Data.Linguistics;
using Paratext.Data.Terms;
using Paratext.Data.Themes;
using Paratext.EditMenu;
using Paratext.InternalShared.ScriptureEditor;
using Paratext.SourceLanguageTools;
using Paratext.SubsystemInterfaces;
using Paratext.TextWindow;
using PtxUtils;
using PtxUtils.Progress;
using PtxUtils.UI;
using PtxUtils.UI.Winforms;
using SIL.Scripture;

namespace Paratext.Marble
{
	/// <summary>
	/// The Marble form to show the dictionary articles and media articles analyzed
	/// for the current verse, along with the text.
	/// </summary>
	public partial class MarbleForm : ParatextWindowWithMenus, IHandleListSelection, IZoomable, IMarbleWindow, IUpdateMenus
	{
		/// <summary>
		/// Size of each bottom-pane tab image, applied to tabImageList after all eight images are
		/// added.
		/// </summary>
		private const int tabImageWidth = 36;
		private const int tabImageHeight = 16;
		/// <summary>
		/// These three values match the order of the first items in cbx_BottomPaneFilter, so index
		/// 0 (set in the constructor) selects the current-verse scope.
		/// </summary>
		private const int currentVerseScope = 0;
		private const int currentSectionScope = 1;
		private const int currentChapterScope = 2;
		/// <summary>
		/// Index of the extra "Current Sense" item, which sits after the three fixed scopes while a
		/// sense filter is active; ClearSenseFilter removes it again.
		/// </summary>
		private const int senseScopeFilterIndex = 3;
		/// <summary>
		/// Inserted as attributes of the body tag through placeholder {3} of baseHtml, so mouse
		/// movement over the text calls functions in the window's script.
		/// </summary>
		private const string mouseMovementEvents = "onmouseover=\"setLinksForLemmasDelayed(event);\" onmouseout=\"removeAddedClasses();\"";
		/// <summary>
		/// Placeholders are filled with string.Format: {0} is the CSS, {1} the body HTML, {2} the
		/// script and {3} extra body-tag attributes. Passing empty strings for all four, as
		/// ClearNotesTab does, gives an empty document.
		/// </summary>
		private const string baseHtml = "<html>\r\n<head>\r\n<style type=\"text/css\">\r\n{0}\r\n</style>\r\n<script type='text/javascript'>\r\n{2}\r\n</script>\r\n</head>\r\n<body class='usfm' {3}>\r\n{1}\r\n</body>\r\n</html>";
		private const string foundClassStr = "term";
		private const string researchableClassStr = "textlink";
		/// <summary>
		/// Footnote-pane styles; tokens such as the image reference are replaced by the current
		/// theme in ReloadFootnoteDisplay before use.
		/// </summary>
		private const string footnoteCss = "a { text-decoration: none; }.notecallee{font-weight:bold;line-height: 0;vertical-align: super;font-size: 0.66em;text-decoration: none;margin-right:1px;}a.reficon{background-repeat: no-repeat;background-position: center;text-decoration: none;padding-top: 5px;padding-bottom: 4px;padding-left: 6px;padding-right: 6px;margin-right: 2px;width: 16px;background-image: url(\"(image:reference_link)\");}";

		public MarbleBookTokens currentChapter;
		private SortOrders selectedSortOrder;
		private bool sortForward;
		public bool hideIrrelevantMeanings;
		private readonly string noBibleSelected;
		private string researchableTermBtnStr;
		private string missingBtnTooltipStr;
		private string foundBtnTooltipStr;
		private string researchableBtnTooltipStr;
		private string noProjectStr;
		private string noRenderingsForTermStr;
		private string missingRenderingStr;
		private string deniedRenderingStr;
		private string guessedRenderingFoundStr;
		private string renderingFoundStr;
		private string phraseStr;
		private string noPartOfSpeechStr;
		private string noEntryStr;
		private string noGlossStr;
		private string senseScopeFilterStr;
		private string quickReferenceTooltipStr;
		private string showTranslationsMenuItemStr;
		private string reviewStatusMessageStr;
		private string updateRequiredDataStr;
		private string clickHereStr;
		private string toUpdateStr;
		private string updateVideoLoadStr;
		private string showBTStr;

		public MarbleForm()
			: base(true)
		{
			RightToLeft = NetLoc.Localizer.RightToLeft ? RightToLeft.Yes : RightToLeft.No;
			// Without a theme, none of the images or colours below can be fetched. The constructor
			// returns before InitializeComponent, so only this tooltip string is set and the
			// controls stay unassigned.
			if (Theme.Current == null)
			{
				// Theme is not yet initialized, skip certain operations
				quickReferenceTooltipStr = "View in Quick Reference window";
				return;
			}

			// Stays true until CreateViews has run at the end, so other code can see that the form
			// is still being built.
			IsLoading = true;
			InitializeComponent();

			DialogRestorer.Register(this);

			ParatextLocalizer.Ctrl(this);

			// The toolbar is given the designer texts of its two buttons before those buttons are
			// resized below.
			toolStripHighlight.FoundButtonText = btnFound.Text;
			toolStripHighlight.MissingButtonText = btnMissing.Text;

			// Keeps the clear-filter icon the same colour as the filter box, including the green
			// and orange set by SetFilterBackground.
			filterBox.BackColorChanged += (sender, args) => { btnClearFilter.BackColor = filterBox.BackColor; };

			noBibleSelected = "None";
			SelectedHighlightOption = ProjectTermHighlight.None;
			noRenderingsForTermStr = NetLoc.Localizer.Str("MarbleForm_1", "No renderings listed in Biblical Terms for \"{0}\"");
			missingBtnTooltipStr = NetLoc.Localizer.Str("MarbleForm_2", "Highlight missing or guessed terms in \"{0}\"");
			foundBtnTooltipStr = NetLoc.Localizer.Str("MarbleForm_3", "Highlight found terms in \"{0}\"");
			researchableBtnTooltipStr = NetLoc.Localizer.Str("MarbleForm_4", "Highlight all terms with research material in \"{0}\"");
			noProjectStr = NetLoc.Localizer.Str("MarbleForm_5", "No project");
			researchableTermBtnStr = NetLoc.Localizer.Str("MarbleForm_6", "All Research Terms ({0})");
			missingRenderingStr = NetLoc.Localizer.Str("MarbleForm_7", "Rendering not found in verse ({0})");
			deniedRenderingStr = NetLoc.Localizer.Str("MarbleForm_8", "Verse manually accepted without a rendering ({0})");
			guessedRenderingFoundStr = NetLoc.Localizer.Str("MarbleForm_9", "Could only guess rendering in verse ({0}): {1}");
			renderingFoundStr = NetLoc.Localizer.Str("MarbleForm_10", "Rendering found in verse ({0}): {1}");
			phraseStr = NetLoc.Localizer.Str("MarbleForm_11", "Phrase");
			noPartOfSpeechStr = NetLoc.Localizer.Str("MarbleForm_12", "no POS");
			noEntryStr = NetLoc.Localizer.Str("MarbleForm_13", "no entry");
			noGlossStr = NetLoc.Localizer.Str("MarbleForm_14", "no gloss");
			senseScopeFilterStr = NetLoc.Localizer.Str("MarbleForm_15", "Current Sense");
			quickReferenceTooltipStr = NetLoc.Localizer.Str("MarbleForm_16", "View in Quick Reference window");
			showTranslationsMenuItemStr = NetLoc.Localizer.Str("MarbleForm_17", "Show translations ({0})");
			reviewStatusMessageStr = NetLoc.Localizer.Str("MarbleForm_18", "Pre-release version: The text is complete, but research materials and links may contain errors.");
			showBTStr = NetLoc.Localizer.Str("MarbleForm_19", "Open Biblical Terms: {0}");
			updateRequiredDataStr = NetLoc.Localizer.Str("MarbleForm_UpdateRequiredData", "Some metadata for Enhanced Resources needs to be updated for them to function correctly. Click ");
			clickHereStr = NetLoc.Localizer.Str("MarbleForm_ClickHere", "here");
			toUpdateStr = NetLoc.Localizer.Str("MarbleForm_ToUpdate", " to update.");
			updateVideoLoadStr = NetLoc.Localizer.Str("MarbleForm_UpdateVideoLoadStr", "Updating list of videos...");

			UpdateHighlightButtonSize(btnResearchTerms);
			UpdateHighlightButtonSize(btnFound);
			UpdateHighlightButtonSize(btnMissing);

			// The images are added in enabled/disabled pairs, and this order fixes each image's
			// index in the list: dictionary 0 and 1, books 2 and 3, image 4 and 5, map pin 6 and
			// 7.
			tabImageList.Images.Add(FixTabImage(Theme.Current.GetImage("dictionary")));
			tabImageList.Images.Add(FixTabImage(Theme.Current.GetImage("dictionary_disabled")));
			tabImageList.Images.Add(FixTabImage(Theme.Current.GetImage("books")));
			tabImageList.Images.Add(FixTabImage(Theme.Current.GetImage("books_disabled")));
			tabImageList.Images.Add(FixTabImage(Theme.Current.GetImage("image")));
			tabImageList.Images.Add(FixTabImage(Theme.Current.GetImage("image_disabled")));
			tabImageList.Images.Add(FixTabImage(Theme.Current.GetImage("map_pin")));
			tabImageList.Images.Add(FixTabImage(Theme.Current.GetImage("map_pin_disabled")));
			tabImageList.ImageSize = new Size(tabImageWidth, tabImageHeight);
			tabImageList.ColorDepth = ColorDepth.Depth32Bit;
			bottomPaneTabControl.ImageList = tabImageList;

			// Set saved splitter percentage
			double splitterPercentage = Properties.Settings.Default.MarbleSplitterPercentage;
			// The setting is a percentage of the container height; for example a height of 600 and
			// a saved 40 gives a splitter distance of 240.
			splitContainer.SafeSetSplitterDistance((int)(splitContainer.Height * splitterPercentage / 100));

			// Set saved sort order
			var sortOrderSetting = Properties.Settings.Default.MarbleSortOrder;
			// Each known setting value picks a sort order, with "Gloss" and "Translations" both
			// mapping to Translations. Any other value leaves selectedSortOrder at its default
			// enum value.
			if (sortOrderSetting.Equals("Translit"))
				selectedSortOrder = SortOrders.Translit;
			if (sortOrderSetting.Equals("Lemma"))
				selectedSortOrder = SortOrders.Lemma;
			if (sortOrderSetting.Equals("Gloss") || sortOrderSetting.Equals("Translations"))
				selectedSortOrder = SortOrders.Translations;
			if (sortOrderSetting.Equals("Found"))
				selectedSortOrder = SortOrders.Found;
			sortForward = Properties.Settings.Default.MarbleSortForward;
			hideIrrelevantMeanings = Properties.Settings.Default.MarbleHideIrrelevantMeanings;

			// The tool button is enabled only when a project is tracked. With no project, the null
			// name formats as an empty string in the tooltip.
			btnShowBTTool.Enabled = trackedProject != null;
			showBTToolTip.SetToolTip(btnShowBTTool, string.Format(showBTStr, trackedProject?.Name));

			cbx_BottomPaneFilter.SelectedIndex = 0;
			filterBox.Text = "";
			filterBox.ForeColor = Color.FromArgb(94, 94, 94);

			// Each bottom-pane tab reports focus changes through TabFocusChanged. The two media
			// tabs share one class and differ only by MediaTabType.
			DictionaryTab dictionaryTab = new DictionaryTab(this, null);
			dictionaryTab.FocusChanged += (s, e) => TabFocusChanged(e);
			dictionaryTabPage.Controls.Add(dictionaryTab);

			EncyclopediaTab encyclopediaTab = new EncyclopediaTab(this);
			encyclopediaTab.FocusChanged += (s, e) => TabFocusChanged(e);
			encyclopediaTabPage.Controls.Add(encyclopediaTab);

			MediaTab mediaTab = new MediaTab(this, MediaTab.MediaTabType.Images);
			mediaTab.FocusChanged += (s, e) => TabFocusChanged(e);
			mediaTabPage.Controls.Add(mediaTab);

			MediaTab mapTab = new MediaTab(this, MediaTab.MediaTabType.Maps);
			mapTab.FocusChanged += (s, e) => TabFocusChanged(e);
			mapsTabPage.Controls.Add(mapTab);

			// Term highlighting is disabled if a correct bible has not been loaded
			btnFound.Enabled = false;
			btnMissing.Enabled = false;

			UpdateTabImages();
			UserViewSettingManager.ViewSettingChanged += UserViewSettingManager_ViewSettingChanged;

			// Registers ChangeListener so this form hears about write-lock changes until the form
			// is unregistered.
			WriteLockManager.Default.AddFormChangeListener(this, ChangeListener);
			CreateViews();
			// The show flags are set only after loading ends, so during CreateViews they still
			// hold their default false.
			IsLoading = false;
			showTranslationsCol = true;
			showHebrewScript = true;
			showGreekScript = true;
			showHebrewTransliteration = true;
			showGreekTransliteration = true;
		}

		private readonly ImageList tabImageList = new ImageList();
		/// <summary>
		/// Holds the scope index that was selected before the sense filter item was chosen; -1
		/// means no index is saved.
		/// </summary>
		private int lastScopeIndex = -1;
		private ToolTip filterToolTip = new ToolTip();
		private ToolTip textBoxToolTip = new ToolTip();
		private DateTime lastCheckTime = DateTime.MinValue;
		private readonly string[] brackets = new[]
		{
			"[",
			"]"
		};

		/// <summary>
		/// Runs the full parameterless setup first, then sets Reference, so the reference is
		/// applied to an already built window.
		/// </summary>
		public MarbleForm(VerseRef verseRef)
			: this()
		{
			Reference = verseRef;
		}

		/// <summary>
		/// Is the Marble form currently loading?
		/// </summary>
		public bool IsLoading { get; private set; }

		/// <summary>
		/// Gets the currently active TabPage of the bottom pane.
		/// </summary>
		internal MarbleTabBase ActiveTab => GetTabPageContent(bottomPaneTabControl.SelectedTab);

		/// <summary>
		/// Gets or sets the selected highlighting option
		/// </summary>
		private ProjectTermHighlight SelectedHighlightOption
		{
			get => selectedMarbleTermHighlight;
			// Setting the flags value also refreshes the three toggle buttons. For example
			// Missing|Found checks btnMissing and btnFound and unchecks btnResearchTerms.
			set
			{
				selectedMarbleTermHighlight = value;
				btnMissing.Checked = selectedMarbleTermHighlight.HasFlag(ProjectTermHighlight.Missing);
				btnFound.Checked = selectedMarbleTermHighlight.HasFlag(ProjectTermHighlight.Found);
				btnResearchTerms.Checked = selectedMarbleTermHighlight.HasFlag(ProjectTermHighlight.Research);

				UpdateHighlightButtonState(btnMissing);
				UpdateHighlightButtonState(btnFound);
				UpdateHighlightButtonState(btnResearchTerms);
			}
		}

		public bool UseTransliteratedForm
		{
			// Old Testament books follow the Hebrew transliteration flag; every other book,
			// including deuterocanonical ones, follows the Greek flag.
			get
			{
				var isOT = Canon.IsBookOT(Reference.BookNum);
				return (isOT && showHebrewTransliteration) || (!isOT && showGreekTransliteration);
			}
		}

		public Paratext.Data.Terms.TermRenderings TermRenderings => renderings;

		public Paratext.Data.Linguistics.LexicalAnalyser Analyzer => analyzer;

		public BiblicalTerms TermsList { get; private set; }

		public string FilteredSource
		{
			get => clickedTokenSource;
			// Setting the source word also derives FilteredTranslit through TransliterateWord;
			// null or empty input gives an empty transliteration.
			set
			{
				clickedTokenSource = value;
				FilteredTranslit = !string.IsNullOrEmpty(clickedTokenSource) ? TransliterateWord(clickedTokenSource) : "";
			}
		}

		public string FilteredLemma { get; set; }

		public string FilteredTranslit { get; private set; }

		public string FilteredTokenId { get; set; }

		public MarbleToken FilteredToken { get; set; }

		public string FilteredSenses { get; set; }

		public FilterOrigin FilterClickedFrom { get; set; }

		public string FilteredTargetLinks { get; set; }

		/// <summary>
		/// Prefers the token's phrase text, falls back to its value, and is null when no token is
		/// filtered.
		/// </summary>
		public string FilteredPhraseText => FilteredToken?.PhraseText ?? FilteredToken?.Value;

		/// <summary>
		/// The browser control that zoom should be performed upon
		/// </summary>
		private double FocusedZoom
		{
			// Zoom follows whichever of the two HTML editors was last active; otherwise it goes to
			// the list control inside the selected bottom-pane tab.
			get
			{
				if (htmlScrDisplay == lastActiveEditor)
					return htmlScrDisplay.Zoom;
				if (htmlFootnotes == lastActiveEditor)
					return htmlFootnotes.Zoom;

				return GetTabPageContent(bottomPaneTabControl.SelectedTab).ListControl.Zoom;
			}
			set
			{
				if (htmlScrDisplay == lastActiveEditor)
					htmlScrDisplay.Zoom = value;
				else if (htmlFootnotes == lastActiveEditor)
					htmlFootnotes.Zoom = value;
				else
					GetTabPageContent(bottomPaneTabControl.SelectedTab).ListControl.Zoom = value;
			}
		}

		public bool AreTranslationsShown => showTranslationsCol;

		private string currentBible;
		private string currentBibleFullName;
		private MarbleScrText currentScrText; // Bible for Marble to display
		private MarbleScrText pendingScrText; // Next bible to load
		private Paratext.Data.ScrText trackedProject;
		private bool IsWindowRestored;
		private HtmlEditorAdaptor htmlScrDisplay;
		private HtmlEditorAdaptor htmlFootnotes;
		private bool isTextFilterActive;
		private Scope currentScope;
		private Scope lastScope;
		private string sectionStart;
		private string sectionEnd;
		private Paratext.Data.Terms.TermRenderings renderings;
		private Paratext.Data.Linguistics.LexicalAnalyser analyzer;
		private string clickedTokenSource;
		private ProjectTermHighlight selectedMarbleTermHighlight;
		private bool imageWarningShown;
		private bool copyrightBannerDismissed;
		private bool reviewStatusBannerDismissed;
		private bool showTranslationsCol;
		private bool showHebrewScript;
		private bool showGreekScript;
		private bool showHebrewTransliteration;
		private bool showGreekTransliteration;
		private bool showFoundCol;
		private string javaScript;
		private HtmlZoomHelper zoomHelperMain;
		private HtmlZoomHelper zoomHelperNotes;
		private HtmlEditorAdaptor lastActiveEditor;
		private Version lastSeenVersion;
		private RedrawActiveTabParameters _queuedRedrawActiveTab;

		private IContainer components;
		private SplitContainer splitContainer;
		private TabControlWithoutHeader bottomPaneTabControl;
		private TabPage dictionaryTabPage;
		private TabPage encyclopediaTabPage;
		private TabPage mediaTabPage;
		private TabPage mapsTabPage;
		private ComboBox cbx_BottomPaneFilter;
		private PictureBox btnClearFilter;
		private TableLayoutPanel marbleTopPanel;
		private MarbleToolStrip toolStripHighlight;
		private ToolStripDropDownButton cbxTrackProject;
		private RibbonWarningMessage rbnImageWarning;
		private RibbonWarningMessage rbnMissingBookWarning;
		private Label filterBox;
		private RibbonWarningMessage rbnCopyrightWarning;
		private MenuStrip menuStrip1;
		private ToolStripMenuItem viewToolStripMenuItem;
		private ZoomMenuItem zoomToolStripMenuItem;
		private ToolStripButton infoIconBtn;
		private ThemeExtender themeExtender;
		private ToolStripToggleButton btnMissing;
		private ToolStripToggleButton btnFound;
		private ToolStripLabel lblBiblicalTerms;
		private ToolStripToggleButton btnResearchTerms;
		private BinaryMenuItem showTranslationsToolStripMenuItem;
		private BinaryMenuItem showFoundStatusToolStripMenuItem;
		private ToolStripSeparator toolStripSeparator1;
		private SplitContainer2 scrSplitContainer;
		private BinaryMenuItem showFootnotesToolStripMenuItem;
		private ToolStripSeparator toolStripSeparator2;
		private RibbonWarningMessage rbnUpdateAvailable;
		private ToolStripMenuItem editToolStripMenuItem;
		private ToolStripMenuItem findToolStripMenuItem;
		private ToolStripMenuItem exportTermMappingToolStripMenuItem;
		private RibbonWarningMessage rbnReviewStatus;
		private RibbonWarningMessage rbnUpdateRequiredData;
		private ToolStripMenuItem showHebrewWordsToolStripMenuItem;
		private ToolStripMenuItem showGreekWordsToolStripMenuItem;
		private ToolStripSeparator toolStripSeparator3;
		private ToolStripMenuItem hebrewScriptToolStripMenuItem;
		private ToolStripMenuItem hebrewTransliterationToolStripMenuItem;
		private ToolStripMenuItem greekScriptToolStripMenuItem;
		private ToolStripMenuItem greekTransliterationToolStripMenuItem;
		private ToolStripMenuItem bothHebrewTransliterationAndScriptToolStripMenuItem;
		private ToolStripMenuItem bothGreekTransliterationAndScriptToolStripMenuItem;
		private ToolStripSeparator toolStripSeparator4;
		private ToolStripSeparator toolStripMenuItem1;
		private ToolStripMenuItem copyrightInformationToolStripMenuItem;
		private Button btnShowBTTool;
		private ToolTip showBTToolTip;

		/// <summary>
		/// Loads the given bible into the Marble window.
		/// </summary>
		public void LoadBible(ScrText bibleText)
		{
			// A non-empty currentBible means a bible was loaded before, and that decides below
			// whether to load now or defer.
			var hadBible = !string.IsNullOrEmpty(currentBible);
			// Compares object identity, so passing the same instance again does nothing and keeps
			// the current banners and data.
			if (!ReferenceEquals(currentScrText, bibleText))
			{
				// A new bible resets the version seen and the dismissed state of the review
				// banner, so that banner can appear again for the new text.
				lastSeenVersion = null;
				reviewStatusBannerDismissed = false;
				rbnReviewStatus.Visible = false;
				currentBible = bibleText.Name;
				currentBibleFullName = bibleText.ToString();
				ClearData();
				// With a bible already shown, the new text is loaded at once. For the first bible
				// it is parked in pendingScrText, and ScriptureText returns it until
				// currentScrText is set.
				if (hadBible)
					LoadText(false);
				else
				{
					// The "as" cast yields null for a ScrText that is not a MarbleScrText, so
					// nothing is parked in that case.
					pendingScrText = bibleText as MarbleScrText;
					currentScrText = null;
					UpdateWindowTitle();
				}
			}
		}

		public bool IsTransliterationShown
		{
			get
			{
				// Unlike UseTransliteratedForm, a book that is in none of the three groups gives
				// false here rather than following the Greek flag.
				var isOT = Canon.IsBookOT(Reference.BookNum);
				var isNT = Canon.IsBookNT(Reference.BookNum);
				var isDC = Canon.IsBookDC(Reference.BookNum);
				return (isOT && showHebrewTransliteration ||
					(isNT && showGreekTransliteration) ||
					(isDC && showGreekTransliteration));
			}
		}

		public bool IsOriginalScriptShown
		{
			get
			{
				var isOT = Canon.IsBookOT(Reference.BookNum);
				var isNT = Canon.IsBookNT(Reference.BookNum);
				var isDC = Canon.IsBookDC(Reference.BookNum);
				return (isOT && showHebrewScript ||
					(isNT && showGreekScript || (isDC && showGreekScript)));
			}
		}

		public bool IsFoundStatusShown => showFoundCol;

		public MarbleScrText CurrentScrText => currentScrText;

		public double Zoom
		{
			get => FocusedZoom;
			set => FocusedZoom = value;
		}

		/// <summary>
		/// Transliterates a word from the original language being displayed
		/// </summary>
		/// <param name="word">The word to be transliterated</param>
		/// <returns>The transliteration of the word</returns>
		public string TransliterateWord(string word)
		{
			// Old Testament words go through the Hebrew transliterator; all other books use the
			// Greek one.
			if (Canon.IsBookOT(Reference.BookNum))
			{
				return modTransliteration.HebrewTrans(word, true);
			}

			return modTransliteration.GreekTrans(word);
		}

		public void ShowImageWarningIfNeeded()
		{
			// Nothing is shown when full images are installed. Otherwise the flag is set and the
			// ribbon shows a message with a link whose id is "download:images".
			if (MarbleDataAccess.HaveFullImages)
				return;
			imageWarningShown = true;
			rbnImageWarning.SetMessage(
				new ILabelSpan[]
				{
					new LabelTextSpan(Localizer.Str("MarbleForm_20", "Only thumbnail images are installed.") + " "),
					new LabelLinkSpan("download:images",
						new ILabelSpan[]
						{
							new LabelTextSpan(Localizer.Str("MarbleForm_21", "Download a set of images and maps..."),
								Localizer.Str("MarbleForm_22", "Opens a dialog listing all available media packages for enhanced resources"),
								new TextStyle(true))
						})
				});
			rbnImageWarning.Visible = true;
		}

		public void SetFilterBackground(int count)
		{
			// Colours only while a text filter is active: green when the filter matched at least
			// one item, orange when it matched none. When inactive, the colour is left unchanged.
			if (isTextFilterActive)
			{
				if (count > 0)
				{
					filterBox.BackColor = Theme.Current.GetColor("background_green");
				}
				else
				{
					filterBox.BackColor = Theme.Current.GetColor("background_orange");
				}
			}
		}

		public void ReloadDisplay(bool fullReload = true, Action scrollToVerse = null)
		{
			// htmlScrDisplay stays null when the views were never set up, so there is nothing to
			// draw into.
			if (htmlScrDisplay == null)
				return; // Never initialized due to error.
			// The body is built now from the current chapter and filters, before any of the queued
			// actions below run.
			var body = GetBody();
			// A text with no chapter loaded yet needs LoadText first, which is queued with the
			// caller's scroll action.
			if (currentScrText != null && currentChapter == null)
			{
				ProgressUtils.InvokeLaterOnUIThread(() => LoadText(false, scrollToVerse));
			}
			else
			{
				ProgressUtils.InvokeLaterOnUIThread(() =>
				{
					if (currentScrText == null)
					{
						body =
							$"<font style='font-family:\"{MeasureText.SystemFontFamily.Name}\"'>{Localizer.Str("MarbleForm_NoTextTracked", "In the Paratext Dashboard, please select a source Bible text to show here.")}</font>";
						LoadText(false);
					}
				});
			}

			// A full reload, or an editor with no document body yet, needs a whole new document
			// with CSS and script. Otherwise only the body is swapped, which keeps the loaded
			// page.
			if (fullReload || htmlScrDisplay.HtmlDocument2?.GetBody() == null)
			{
				var html = string.Format(baseHtml, GetCSS(), body, JavaScript, mouseMovementEvents);
				ProgressUtils.InvokeLaterOnUIThread(() =>
				{
					// The zoom helper is attached before loading so the new document gets the
					// editor's zoom handling.
					HtmlZoomHelper.SetZoomHelper(htmlScrDisplay, ref zoomHelperMain);

					htmlScrDisplay.LoadDocument(html);
				});
			}
			else
			{
				ProgressUtils.InvokeLaterOnUIThread(() =>
				{
					// The script is run again before the body is replaced, and the scroll happens
					// after the new body is in place, so the verse being scrolled to exists.
					BindMarbleFunctionsToScriptureText();
					htmlScrDisplay.Body.InnerHtml = body;
					if (scrollToVerse != null)
						scrollToVerse();
					else
					{
						ScrollToVerse();
					}
					// After a body swap the footnotes pane is emptied and then rebuilt from the
					// new body's notes.
					ClearNotesTab();
					ReloadFootnoteDisplay();
				});
			}
		}

		/// <summary>
		/// Runs the window's script (Marble.js) in the shown document again, so its functions work on the body that
		/// replaces the old one.
		/// </summary>
		private void BindMarbleFunctionsToScriptureText()
		{
			htmlScrDisplay.ExecuteJavascript(JavaScript);
		}

		/// <summary>Empties the footnotes pane (its notes are those of the body shown before)</summary>
		private void ClearNotesTab()
		{
			htmlFootnotes?.LoadDocument(string.Format(baseHtml, "", "", "", ""));
		}

		private void ReloadFootnoteDisplay()
		{
			if (htmlFootnotes == null)
				return;

			// CSS comes from the text's default styles at scale 1 with all installed font family
			// names, plus the footnote styles after theme tokens are replaced. The footnote
			// document gets no script and no body attributes.
			var css = CSSCreator.CreateDefaultCSS(currentScrText, 1d,
					   FontFamily.Families.Select(f => f.Name), true) +
				Theme.Current.ReplaceTokens(footnoteCss, true);
			var html = string.Format(baseHtml, css, GetFootnotesHtml(), "", "");
			ProgressUtils.InvokeLaterOnUIThread(() =>
			{
				HtmlZoomHelper.SetZoomHelper(htmlFootnotes, ref zoomHelperNotes);

				htmlFootnotes.LoadDocument(html);
			});
		}

		/// <summary>
		/// Clear the filter settings that are applied over rendering of the HTML view.
		/// </summary>
		public void ClearFilter()
		{
			// Restores the scope that was in force before the filter was set.
			currentScope = lastScope;
			filterBox.Text = "";
			FilteredTokenId = null;
			FilteredToken = null;
			// Clearing the source through its setter also empties FilteredTranslit.
			FilteredSource = null;
			FilteredLemma = null;
			FilteredTargetLinks = null;
			FilteredSenses = null;
			isTextFilterActive = false;
			UpdateFilterText();
			// The sense filter, cached data and display are reset in this order;
			// ReloadDisplay(false) only swaps the body when a document exists.
			ClearSenseFilter();
			ClearData();
			ReloadDisplay(false);
			QueueRedrawActiveTab(true, false, false);
			// The active term is also cleared for the tracked project, using an empty verse
			// reference.
			if (trackedProject != null)
				BiblicalTermAnnotationSource.SetActiveTerm(trackedProject, null, new VerseRef());
		}

		/// <summary>
		/// Clears sense level filter option.
		/// Corresponding item is removed from scope combobox.
		/// </summary>
		public void ClearSenseFilter()
		{
			// Acts only while the sense item is selected. It removes that item, returns to the
			// scope index saved before it, re-enables the box and forgets the saved index.
			if (cbx_BottomPaneFilter.SelectedIndex == senseScopeFilterIndex)
			{
				cbx_BottomPaneFilter.Items.RemoveAt(senseScopeFilterIndex);
				cbx_BottomPaneFilter.SelectedIndex = lastScopeIndex;
				cbx_BottomPaneFilter.Enabled = true;
				lastScopeIndex = -1;
			}
		}

		public void SetActiveTerm(MarbleToken token, bool filterByTargetLinks)
		{
			// The token must not be null, since its links are read directly. The filter text comes
			// from FilteredTranslit, so it reflects the last FilteredSource that was set.
			FilteredToken = token;
			FilteredTargetLinks = filterByTargetLinks ? token.TargetLinks : null;
			FilteredSenses = token.LexicalLinks;
			FilterText = FilteredTranslit;
			// Only the first lexical link of the token decides the term whose rendering status is
			// checked.
			var termLink = MarbleLexicalLink.ParseLexicalLinks(token.LexicalLinks).FirstOrDefault();
			var renderingStatus = new TermRenderingStatus(trackedProject, TermsList, renderings,
				analyzer, termLink, Reference, token.TargetLinks, true);
			// The reference is copied now so the deferred action uses the verse at the time of the
			// call, even if the window moves on before idle time.
			var reference = Reference;
			ProgressUtils.InvokeLaterOnIdle(() =>
			{
				// A found or guessed rendering makes that term active in the tracked project; any
				// other status clears the active term, but only when a project is tracked.
				if (renderingStatus.Code == TermRenderingStatusCode.GuessedRendingFound
					|| (renderingStatus.Code == TermRenderingStatusCode.RenderingFound))
					BiblicalTermAnnotationSource.SetActiveTerm(trackedProject, renderingStatus.Term, reference);
				else if (trackedProject != null)
					BiblicalTermAnnotationSource.SetActiveTerm(trackedProject, null, reference);
			});
		}

		public void SelectWord(VerseRef verseRef, string tokenId)
		{
			// Navigates first, and the token is selected only after the reference update calls
			// back.
			UpdateReference(verseRef, true, () => SetFilteredToken(tokenId, true));
		}

		public ScriptureSelection Selection
		{
			set
			{
				UpdateReference(value.VerseRef, true, () =>
				{
					// Once the verse is shown, the selection is placed inside it. Nothing is
					// selected if the verse element is missing or the selected text is empty.
					var vref = ScrollToVerse();
					if (vref == null || string.IsNullOrEmpty(value.SelectedText))
						return;
					// The quick try places a range of the selection's length 4 characters before
					// the reported start. It is used only if its text equals the selection
					// exactly.
					var selectedRange = CreateRange(vref, value.StartPosition - 4, value.SelectedText.Length);
					if (selectedRange != null && selectedRange.text == value.SelectedText)
					{
						selectedRange.select();
						return;
					}

					var verseText = GetDisplayedText(vref);
					// The 4-char buffer before StartPosition is to work around a bug in the HTML editor
					// where the reported StartPosition is off, even when ContextBefore/After match
					var start = Math.Max(0, value.StartPosition - 4);
					if (StringUtils.MatchContexts(verseText, value.ContextBefore, value.SelectedText, value.ContextAfter, null, ref start,
						out var end))
					{
						selectedRange = CreateRange(vref, start, end - start);
						// If the range built from the match still holds different text,
						// AdjustSelectedRange corrects it against the displayed verse text before
						// selecting.
						if (selectedRange != null && selectedRange.text != value.SelectedText)
							selectedRange = AdjustSelectedRange(vref, selectedRange, verseText, value.SelectedText, start);
						selectedRange?.select();
					}
				});
			}
		}

		public override WindowCategory WindowCategory => WindowCategory.Text;

		protected override bool IncludeProjectClose => true;

		public override void UpdateMenuStatus()
		{
			base.UpdateMenuStatus();
			// The export item is shown only while Shift alone is held when the menus are updated.
			var debug = ControlExtensions.PortableModifierKeys == Keys.Shift;
			exportTermMappingToolStripMenuItem.Visible = debug;
		}

		/// <summary>
		/// Before the first bible finishes loading, the parked pending text stands in as this
		/// window's text.
		/// </summary>
		public override ScrText ScriptureText => currentScrText ?? pendingScrText;
	}
}
