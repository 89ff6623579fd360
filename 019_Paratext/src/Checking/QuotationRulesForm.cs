/*
 * Shows and edits one project's quotation rules: the quote marks and spacing for three nesting
 * levels, the continuers, the quote-type expectations and the footnote option, with a live example
 * of the marks. OpenQuotationRulesForProject either shows a new modal dialog or brings forward an
 * open modeless form for the same project. The project constructor chains to the parameterless one
 * for control setup and localization, then ties the combos to the project, loads their values
 * through GetValuesFromScrText, validates them and builds the example text. The initializing flag
 * is raised while settings are copied into controls. Quote counts are computed once and cached in
 * quoteCounts.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using HelpSystem;
using NetLoc;
using Paratext.Base;
using Paratext.Base.AutoReplace;
using Paratext.Base.Help;
using Paratext.Base.ParatextWindows;
using Paratext.Base.ScriptureEditor;
using Paratext.Base.Themes;
using Paratext.Checks;
using Paratext.Data;
using Paratext.Data.ProjectSettingsAccess;
using Paratext.Data.ProjectProgress;
using Paratext.SubsystemInterfaces;
using PtxUtils;
using PtxUtils.UI;
using quavitra;
using GlyssenCharacters;

namespace Paratext.Checking
{
	[ParatextWMClass]
	public sealed partial class QuotationRulesForm : Form
	{
		/// <summary>
		/// none is assigned first because defaultQuoteMarks ends with it; building the array before
		/// that assignment would leave a null as its last item.
		/// </summary>
		static QuotationRulesForm()
		{
			none = NetLoc.Localizer.Str("QuotationRulesForm_1", "*none*");
			// One shared item list for all nine quote-mark combos. The last entry is the localized
			// none text, which ShowNoneIfEmpty returns and GetDisplayedOption compares against.
			defaultQuoteMarks = new object[]
				{
					"“",
					"”",
					"‘",
					"’",
					"«",
					"»",
					"‹",
					"›",
					"„",
					"‚",
					"「",
					"」",
					"『",
					"』",
					"<",
					">",
					"<<",
					">>",
					"—", //em-dash
					none
				};
		}

		/// <summary>
		/// Becomes true as soon as any instance is built, because every construction passes through
		/// the parameterless constructor.
		/// </summary>
		public static bool AlreadyDisplayed { get; private set; }
		/// <summary>
		/// The modal path always builds a fresh form, even if a modeless one for the same project
		/// is open. The modeless path reuses an open form whose scrText is == to the argument, so
		/// two projects can each have their own form.
		/// </summary>
		public static void OpenQuotationRulesForProject(ScrText scrText, bool showModal = false, IWin32Window owner = null)
		{

			if (showModal)
			{
				QuotationRulesForm newForm = new QuotationRulesForm(scrText);
				newForm.ShowDialog(owner);
				return;
			}

			// The return inside the loop means only the first matching form is activated.
			foreach (var existingForm in Application.OpenForms.OfType<QuotationRulesForm>().Where(f => f.scrText == scrText))
			{
				existingForm.Activate();
				// Activate alone leaves a minimized window minimized, so it is restored to Normal
				// here.
				if (existingForm.WindowState == FormWindowState.Minimized)
					existingForm.WindowState = FormWindowState.Normal;
				return;
			}

			// No owner is passed to Show, so the modeless form is unowned even when owner was
			// given.
			QuotationRulesForm form = new QuotationRulesForm(scrText);
			form.Show();
		}

		/// <summary>
		/// These values are the item indices of the quote-type combos: 0 is expected, 1 is
		/// unexpected and 2 is optional. InitializeQuoteTypeCombos sets them in the same
		/// order.
		/// </summary>
		private const int kAlways = 0;
        private const int kNever = 1;
        private const int kOptional = 2;
        /// <summary>
        /// Item indices in the space separator combos. GetValuesFromScrText selects iNotAllowed on
        /// all three levels when it falls back to defaults, under its "No space for any level"
        /// comment.
        /// </summary>
        private const int iNotAllowed = 8;
        private const int iOptional = 9;
		/// <summary>
		/// CalculateExampleText replaces markers: @ for openers, # for closers, [ for continuers
		/// and % for the space after a mark, repeated one to three times for the nesting level.
		/// Each later string starts with a line break, so joining them gives one marker per line.
		/// </summary>
		private static readonly string[] examples =
			{
				"\\p Jesus said, @%A man carrying a jar of water will meet you. Follow him into the house he enters.",
                "\r\n\\p [%Say to the owner of the house, @@%%The teacher asks you, @@@%%%Where is the guest room, ",
                "\r\n\\p [% [[%% [[[%%%where I may eat with my disciples?%%%### %%##",
                "\r\n\\p [%He will show you a large room upstairs.%#"
            };

        private static readonly string[] SpaceCharacters = {
                "U+2003",	// em space
				"U+2002",	// en space
				"U+0020",	// space
				"U+00A0",	// non-breaking space
				"U+202F",	// narrow no-break space
				"U+2009",	// thin space
				"U+200A",	// hair space
				"U+3000",	// Ideographic space
				"",			// none
				"ANY"		// any whitespace character
		};
		private readonly string[] textExamples = new string[2];
		/// <summary>
		/// Raised at the start of GetValuesFromScrText and lowered at its end, so it is true while
		/// settings are being copied into the controls.
		/// </summary>
		private bool initializing = true;
		/// <summary>
		/// Fixed order: openers for levels 1 to 3, then continuers, then closers.
		/// </summary>
		private readonly HtmlScrComboBox[] comboHtmlEditableComboBoxes;
		/// <summary>
		/// Space combos indexed by level: first, second, third.
		/// </summary>
		private readonly SeparatorComboBox[] whitespaceCbx;
		private int textExampleIndex;
		/// <summary>
		/// Localized once in the static constructor; ShowNoneIfEmpty and
		/// SetQuotationContinuerComboText put it into a combo, and GetDisplayedOption maps it back
		/// to an empty string.
		/// </summary>
		private static string none;
		private static object[] defaultQuoteMarks;
		private QuoteTypeSettings customQuoteTypeSettings;
		private bool restoringQuoteCheckingSelections;
        private string defaultCopyRulesText;
		private bool canEdit = true;
		private bool displayingToolTipForDisabledCheckbox = true;
		private bool combosReady;
		private bool isProgmaticChange;
		private bool clearedForClosing;
		private bool userNeedsClosingExplanation;
		private bool hasErrorOnQuote;
		/// <summary>
		/// Filled from the quote-type panel's controls; each of these combos gets a QuoteType Tag
		/// in the project constructor.
		/// </summary>
		private readonly List<ComboBox> quoteTypeComboBoxes;
		/// <summary>
		/// The closer combos for the three levels, outer to inner.
		/// </summary>
		private readonly IReadOnlyCollection<HtmlEditableComboBox> closersComboBoxes;
		private readonly ScrText scrText;
		private AutoReplaceButtonActions autoReplaceActions;
		/// <summary>
		/// Null until the first GetQuoteCount call, which fills it for the rest of the form's life.
		/// </summary>
		private Dictionary<QuoteType, int> quoteCounts;

		private IContainer components;
		private ToolTip toolTip1;
		private HelpBoxControlProxy helpBoxControl1;
		private Button cmdCancel;
		private Button cmdOK;
		private Button cmdCopyRules;
		private Panel scrollablePanel;
		private TableLayoutPanel visibleTableLayoutPanel;
		private Label label1;
		private Label lblContinueAt;
		private Label lblQuotesInQuotes;
		private Label lblQuotes;
		private HtmlScrComboBox comboQuoteInQuoteBegin;
		private HtmlScrComboBox comboQuoteInQuoteEnd;
		private Label label2;
		private Label label4;
		private HtmlScrComboBox comboQuoteEnd;
		private HtmlScrComboBox comboQuoteBegin;
		private HtmlScrComboBox comboQuoteInQuoteInQuoteBegin;
		private HtmlScrComboBox comboQuoteInQuoteInQuoteEnd;
		private HtmlScrTextBox txtContinueAt;
		private SeparatorComboBox cbxFirstLevelSpace;
		private SeparatorComboBox cbxSecondLevelSpace;
		private SeparatorComboBox cbxThirdLevelSpace;
		private ErrorProvider errorProvider1;
		private Timer exampleTimer;
		private HtmlScrComboBox comboQuoteContinuer;
		private Label label3;
		private HtmlScrComboBox comboQuoteInQuoteContinuer;
		private HtmlScrComboBox comboQuoteInQuoteInQuoteContinuer;
		private CheckBox chkQuoteClosesAllQuoteLevels;
		private TableLayoutPanel tableLayoutPanel2;
		private GroupBox groupBoxExample;
		private ThemeExtender theme;
		private ErrorProvider warningProvider;
		private RibbonWarningMessage rbnSpacesOptionalWarning;
		private LinkLabel linkLanguageSettings1;
		private CheckBox chkFlagAllQuotes;
		private TabControl tabCtrlQuotationRules;
		private TabPage tabQuoteMarks;
		private CheckBox chkShowAlternateExample;
		private HtmlTextBox textExample;
		private TabPage tabQuoteLocations;
		private Label lblFirstLevel;
		private Label lblSecondLevel;
		private TableLayoutPanel tableLayoutPanelQuoteLocations;
		private RadioButton rdoRecommendedSettings;
		private RadioButton rdoCustomSettings;
		private GroupBox groupBoxSettings;
		private TableLayoutPanel tableLayoutPanelQuoteTypes;
		private Label lblSelectQuoteTypes;
		private Label lblImplicit;
		private Label lblImplicitWithPotentialSelfQuote;
		private Label lblNormalOrDialogue;
		private Label lblQuotation;
		private Label lblHypothetical;
		private Label lblIndirect;
		private Label lblPotential;
		private ComboBox comboPotential;
		private ComboBox comboIndirect;
		private ComboBox comboHypothetical;
		private ComboBox comboQuotation;
		private ComboBox comboNormalOrDialogue;
		private ComboBox comboImplicitWithPotentialSelfQuote;
		private ComboBox comboImplicit;
		private Label lblSeparatorLine;
		private Label lblThirdLevel;
		private TableLayoutPanel tableLayoutLevel3QuoteLabels;
		private Label lblQuotesInQuotesInQuotes;
		private TableLayoutPanel tableLayoutLevel2QuoteLabels;
		private TableLayoutPanel tableLayoutLevel1QuoteLabels;
		private LinkLabel linkLanguageSettings2;
		private LinkLabel linkLanguageSettings3;
		private LinkLabel linkLanguageSettings4;
		private LinkLabel linkLanguageSettings5;
		private LinkLabel linkLanguageSettings6;
		private LinkLabel linkLanguageSettings7;
		private LinkLabel linkLanguageSettings8;
		private LinkLabel linkLanguageSettings9;
		private CheckBox chkEnableQuoteTypes;
		private TabPage tabFootnotes;
		private CheckBox chkFootnoteCitations;
		private ToolStrip toolStrip1;
		private ToolStripSplitButtonCheckable showSpacesButton;
		private TableLayoutPanel tableLayoutPanelExample;
		private TableLayoutPanel tableLayoutPanelButtons;
		private TableLayoutPanel tableLayoutPanelMain;

		/// <summary>
		/// Builds and localizes the controls; the project constructor runs it first through its
		/// chain.
		/// </summary>
		private QuotationRulesForm()
		{
			AlreadyDisplayed = true;

			InitializeComponent();

			// The fewer Controls the HTML-parsing ScrComboBox needed to be placed in, the less flickering occurred when first displaying
			// the form, especially when using mono or CSS themes.
			visibleTableLayoutPanel.ReduceFlickerCausedByHtmlBasedControls();

			// Must follow InitializeComponent, which creates the panel and its combos.
			quoteTypeComboBoxes = tableLayoutPanelQuoteTypes.Controls.OfType<ComboBox>().ToList();
			closersComboBoxes = new[] { comboQuoteEnd, comboQuoteInQuoteEnd, comboQuoteInQuoteInQuoteEnd };

			// Localize the form's strings
			NetLoc.ParatextLocalizer.Ctrl(this);
            SetHelpControlBoxText();

            HelpSystemAccess.SetupHelpGuideTabControl(tabCtrlQuotationRules, helpBoxControl1);

            // Display the same tooltips on the quotation level labels as on the quote labels
            toolTip1.SetToolTip(lblFirstLevel, toolTip1.GetToolTip(lblQuotes));
			// Runs after the localization call, so the level labels receive the localized tooltip
			// text.
			toolTip1.SetToolTip(lblSecondLevel, toolTip1.GetToolTip(lblQuotesInQuotes));
			toolTip1.SetToolTip(lblThirdLevel, toolTip1.GetToolTip(lblQuotesInQuotesInQuotes));
		}

		/// <summary>
		/// Order matters here: scrText, the Tags and the default items must exist before
		/// UpdateLocalizedStrings and GetValuesFromScrText read them, and the example text is built
		/// only after the values are loaded.
		/// </summary>
		private QuotationRulesForm(ScrText scrText)
			: this()
		{
			DialogRestorer.Register(this);
			this.scrText = scrText;
			// Put all the editable comboboxes in an array
			comboHtmlEditableComboBoxes = new[] {
													comboQuoteBegin, comboQuoteInQuoteBegin, comboQuoteInQuoteInQuoteBegin, 
													comboQuoteContinuer, comboQuoteInQuoteContinuer,comboQuoteInQuoteInQuoteContinuer, 
													comboQuoteEnd, comboQuoteInQuoteEnd, comboQuoteInQuoteInQuoteEnd 
												};

			// Put all the space separator comboboxes in an array
			whitespaceCbx = new[] { cbxFirstLevelSpace, cbxSecondLevelSpace, cbxThirdLevelSpace };

			// Set the ScrText for the quote mark comboboxes
			comboQuoteBegin.ScrText = scrText;
			comboQuoteContinuer.ScrText = scrText;
			comboQuoteEnd.ScrText = scrText;
			comboQuoteInQuoteBegin.ScrText = scrText;
			comboQuoteInQuoteContinuer.ScrText = scrText;
			comboQuoteInQuoteEnd.ScrText = scrText;
			comboQuoteInQuoteInQuoteBegin.ScrText = scrText;
			comboQuoteInQuoteInQuoteContinuer.ScrText = scrText;
			comboQuoteInQuoteInQuoteEnd.ScrText = scrText;


			InitializeComboBoxesFont();

			// Every quote-mark combo gets the same default marks, ending with the none entry.
			comboQuoteBegin.Items.AddRange(defaultQuoteMarks);
			comboQuoteContinuer.Items.AddRange(defaultQuoteMarks);
			comboQuoteEnd.Items.AddRange(defaultQuoteMarks);
			comboQuoteInQuoteBegin.Items.AddRange(defaultQuoteMarks);
			comboQuoteInQuoteContinuer.Items.AddRange(defaultQuoteMarks);
			comboQuoteInQuoteEnd.Items.AddRange(defaultQuoteMarks);
			comboQuoteInQuoteInQuoteBegin.Items.AddRange(defaultQuoteMarks);
			comboQuoteInQuoteInQuoteContinuer.Items.AddRange(defaultQuoteMarks);
			comboQuoteInQuoteInQuoteEnd.Items.AddRange(defaultQuoteMarks);

			// The Tags map each quote-type combo to its QuoteType; the (QuoteType)combo.Tag casts
			// later in this class depend on every combo in quoteTypeComboBoxes having one.
			comboImplicit.Tag = QuoteType.Implicit;
			comboImplicitWithPotentialSelfQuote.Tag = QuoteType.ImplicitWithPotentialSelfQuote;
			comboQuotation.Tag = QuoteType.Quotation;
			comboNormalOrDialogue.Tag = QuoteType.NormalOrDialogue;
			comboHypothetical.Tag = QuoteType.Hypothetical;
			comboIndirect.Tag = QuoteType.Indirect;
			comboPotential.Tag = QuoteType.Potential;

			// Needs scrText for the window title and the Tags for the quote counts, so it follows
			// both.
			UpdateLocalizedStrings();

			txtContinueAt.ScrText = scrText;
			txtContinueAt.Font = FontForControls();
			AddWhitespaceSupportControl();
			GetValuesFromScrText(scrText);
			ValidateFields(null);

			// No combo or separator is passed, so the example shows no "<---" marker.
			textExample.Text = CalculateExampleText();

			textExample.Font = new Font("Microsoft Sans Serif", 10.2F, FontStyle.Regular, GraphicsUnit.Point,
											  0);

			// Set all components of the form to be enable unless caller doesn't have authority
			SetEnabledStates();
		}

		private void UpdateLocalizedStrings()
		{
            // The title embeds the project's name in the localized format string.
            Text = string.Format(NetLoc.Localizer.Str("QuotationRulesForm_2", "Quotation Rules: {0}"), scrText.Name);

		    // Keeps the button's text as it stands after localization.
		    defaultCopyRulesText = cmdCopyRules.Text;

            RestoreQuoteCheckingSelections(UpdateLocalizedStringsForQuoteTypeCombos);
		}

        /// <summary>
        /// Copies comboImplicit's item strings once and loads them into every other quote-type
        /// combo, so all of them share one list. comboImplicit itself is skipped for the item swap,
        /// but its label is still formatted.
        /// </summary>
        private void UpdateLocalizedStringsForQuoteTypeCombos()
        {
            object[] items = new object[comboImplicit.Items.Count];

            // Put the localized strings into an array
            for (int i = 0; i < comboImplicit.Items.Count; i++)
            {
                items[i] = comboImplicit.Items[i].ToString();
            }

            // Put some strings into the quote type options
            foreach (ComboBox combo in quoteTypeComboBoxes)
            {
                var quoteType = (QuoteType)combo.Tag;
                // Each combo's label is found in column 0 of the combo's own row, so this expects
                // a Label there.
                var label = (Label)tableLayoutPanelQuoteTypes.GetControlFromPosition(0, tableLayoutPanelQuoteTypes.GetCellPosition(combo).Row);
                // Formatting removes the {0}, so a later call leaves the label alone; for example
                // a label "Quotation ({0})" with a count of 12 becomes "Quotation (12)".
                if (label.Text.Contains("{0}"))
                    label.Text = string.Format(label.Text, GetQuoteCount(quoteType));

                if (combo == comboImplicit)
                    continue;

                // Items.Clear drops the selection, so the index is saved and restored. This works
                // because the new list has as many items as comboImplicit's; index 2 (optional)
                // stays 2.
                int savedSelectedIndex = combo.SelectedIndex;

                // Replace the Items with the localized strings
                combo.Items.Clear();
                combo.Items.AddRange(items);

                // Reset the selections
                combo.SelectedIndex = savedSelectedIndex;
            }
        }

	    /// <summary>
	    /// Counts quote entries by QuoteType, leaving out Quotation entries spoken by the narrator
	    /// and, when planned books are selected, entries from other books. The result is computed
	    /// once and cached; a type with no entries gives 0.
	    /// </summary>
	    private int GetQuoteCount(QuoteType type)
	    {
	        if (quoteCounts == null)
	        {
	            var booksToCount = scrText.Progress.PlannedBooks.SelectedBookNumbers.ToHashSet();
	            // With planned books {40, 41} only entries whose Book is 40 or 41 are counted;
	            // with no planned books every entry passes.
	            Func<CharacterVerse, bool> include = booksToCount.Any() ? (Func<CharacterVerse, bool>) (cv => booksToCount.Contains(cv.Book)) : (cv => true);

	            quoteCounts = ControlCharacterVerseData.Singleton.GetAllQuoteInfo()
	                .Where(cv => (cv.QuoteType != QuoteType.Quotation || !CharacterVerseData.IsCharacterOfType(cv.Character, CharacterVerseData.StandardCharacter.Narrator)) && include(cv))
	                .GroupBy(c => c.QuoteType).Select(g => new { Type = g.Key, Count = g.Count() })
	                .ToDictionary(p => p.Type, p => p.Count);
	        }

	        int count;
	        return quoteCounts.TryGetValue(type, out count) ? count : 0;
	    }

		///<summary>
		/// Gets selected values from the project settings.
		///</summary>
		///<param name="sourceScrText">Source of the settings we wish to set</param>
		///<param name="onlyCurrentTab">True if only the current tab should be set to the values from
		/// the ScrText, False otherwise</param>
		private void GetValuesFromScrText(ScrText sourceScrText, bool onlyCurrentTab = false)
		{
			initializing = true;
			// When onlyCurrentTab is true, only the controls on the selected tab are reloaded.
			if (!onlyCurrentTab || tabCtrlQuotationRules.SelectedTab == tabQuoteMarks)
			{
				// If quote settings are "none", set everything to "none"
				if (sourceScrText.Settings.Quotes.Begin == "none")
				{
                    SetAllFieldsToNone();
				}
				else
				{
					// Stays true only if all six begin and end values are empty, because
					// ShowNoneIfEmpty can only clear it.
					bool allEmpty = true;

					// Read the three available quote levels from the settings file
					// (including auto-generating the end/closing marks if not stored in settings file)
					comboQuoteBegin.Text =
						ShowNoneIfEmpty(sourceScrText.Settings.Quotes.BeginWithAlt, ref allEmpty);
					// The closer is checked against the opener combo's text just set, so an opener
					// with an alternate gets a matching '|' on the closer.
					comboQuoteEnd.Text =
						GetEndingQuoteString(comboQuoteBegin.Text, sourceScrText.Settings.Quotes.EndWithAlt,
						                     ref allEmpty);

					comboQuoteInQuoteBegin.Text =
						ShowNoneIfEmpty(sourceScrText.Settings.InnerQuotes.BeginWithAlt, ref allEmpty);
					comboQuoteInQuoteEnd.Text =
						GetEndingQuoteString(comboQuoteInQuoteBegin.Text,
						                     sourceScrText.Settings.InnerQuotes.EndWithAlt,
						                     ref allEmpty);

					comboQuoteInQuoteInQuoteBegin.Text =
						ShowNoneIfEmpty(sourceScrText.Settings.InnerInnerQuotes.BeginWithAlt, ref allEmpty);
					comboQuoteInQuoteInQuoteEnd.Text =
						GetEndingQuoteString(comboQuoteInQuoteInQuoteBegin.Text,
						                     sourceScrText.Settings.InnerInnerQuotes.EndWithAlt,
						                     ref allEmpty);

					// In this fallback the two checkboxes keep whatever state they had, while the
					// continue-at text gets a fixed default.
					if (allEmpty)
					{
						// We have an empty project settings file. Rather than showing *none* everywhere, show default quotation rules.
						comboQuoteBegin.Text = "“";
						comboQuoteEnd.Text = "”";
						comboQuoteInQuoteBegin.Text = "‘";
						comboQuoteInQuoteEnd.Text = "’";
						comboQuoteInQuoteInQuoteBegin.Text = "“";
						comboQuoteInQuoteInQuoteEnd.Text = "”";

						comboQuoteContinuer.Text = "“";
						comboQuoteInQuoteContinuer.Text = "‘";
						comboQuoteInQuoteInQuoteContinuer.Text = "“";

						txtContinueAt.Text = "p p/q1 b/q1"; // Not localizable

						// The space combos are changed only when invisible characters are allowed;
						// otherwise they keep their current selection.
						if (autoReplaceActions.AllowInvisibleCharacters)
						{
							// No space for any level.
							cbxSecondLevelSpace.SelectedIndex = cbxThirdLevelSpace.SelectedIndex = cbxFirstLevelSpace.SelectedIndex =
								iNotAllowed;
						}
					}
					else
					{
						SetQuotationContinuerComboText(comboQuoteContinuer, sourceScrText.Settings.Continuer);

						SetQuotationContinuerComboText(comboQuoteInQuoteContinuer,
													   sourceScrText.Settings.InnerContinuer);

						SetQuotationContinuerComboText(comboQuoteInQuoteInQuoteContinuer,
													   sourceScrText.Settings.InnerInnerContinuer);

						if (autoReplaceActions.AllowInvisibleCharacters)
						{
                            SetSpaceComboIndex(cbxFirstLevelSpace, sourceScrText.Settings.QuoteFirstLevelSpace);
                            SetSpaceComboIndex(cbxSecondLevelSpace, sourceScrText.Settings.QuoteSecondLevelSpace);
							SetSpaceComboIndex(cbxThirdLevelSpace, sourceScrText.Settings.QuoteThirdLevelSpace);
						}

						chkFlagAllQuotes.Checked = sourceScrText.Settings.VerboseQuotes;
						chkQuoteClosesAllQuoteLevels.Checked = sourceScrText.Settings.QuoteClosesAllQuoteLevels;
						txtContinueAt.Text = sourceScrText.Settings.ContinueAt;
					}
				}
			}

			if (!onlyCurrentTab || tabCtrlQuotationRules.SelectedTab == tabQuoteLocations)
			{
				// Custom settings load each combo from the expected and unexpected lists; any
				// other option selects the recommended settings.
				if (sourceScrText.Settings.QuotationTypesOption == QuotationTypesSettingsOption.Custom)
				{
					RestoreQuoteCheckingSelections(() => rdoCustomSettings.Checked = true);
					InitializeQuoteTypeCombos(sourceScrText.Settings);
				}
				else
				{
					rdoRecommendedSettings.Checked = true;
					SetRecommendedSetting();
				}
				// The study-Bible test reads this form's project even when sourceScrText is
				// another project, so the box stays clear for such projects whatever the source
				// says.
				chkEnableQuoteTypes.Checked = !scrText.Settings.IsStudyBibleAdditions && sourceScrText.Settings.QuoteTypesCheckEnabled;
			}

			// Applied on every call, whichever tab is selected.
			chkFootnoteCitations.Checked = sourceScrText.Settings.ApplyQuoteRulesInFootnoteCitations;

			initializing = false;
		}

		/// <summary>
		/// A type in both lists counts as expected, because that test comes first; a type in
		/// neither list becomes optional.
		/// </summary>
		private void InitializeQuoteTypeCombos(ProjectSettings settings)
		{
			RestoreQuoteCheckingSelections(() =>
			{
				var excepted = settings.UnexpectedQuoteTypes.GetQuoteTypes();
				var expected = settings.ExpectedQuoteTypes.GetQuoteTypes();

				foreach (var combo in quoteTypeComboBoxes)
				{
					var quoteType = (QuoteType)combo.Tag;
					if (expected.Contains(quoteType))
						combo.SelectedIndex = kAlways;
					else if (excepted.Contains(quoteType))
						combo.SelectedIndex = kNever;
					else
						combo.SelectedIndex = kOptional;
				}
			});
		}

		///<summary>
		/// Returns the ending quote string, or *none* if it is empty. If the beginning quote has an alternate (contains a |)
		/// and the ending quote does not, a | is appended.
		///</summary>
		///<param name="beginQuotesWithAlt"></param>
		///<param name="endQuotesWithAlt"></param>
		///<param name="allEmpty"></param>
		///<returns></returns>
		private static string GetEndingQuoteString(string beginQuotesWithAlt, string endQuotesWithAlt, ref bool allEmpty)
		{
			// For example, a begin of "“|«" with an end of "”" gives "”|". An empty end gives the
			// none text, with "|" appended when the begin has an alternate.
			string completeString = ShowNoneIfEmpty(endQuotesWithAlt, ref allEmpty);

			if (StringUtils.Contains(beginQuotesWithAlt, '|') && !StringUtils.Contains(completeString, '|'))
				return completeString + "|";
			return completeString;
		}

		///<summary>
		/// If quote is empty, it returns *none* instead.
		///</summary>
		///<param name="quote"></param>
		///<param name="allEmpty"></param>
		///<returns></returns>
		private static string ShowNoneIfEmpty(string quote, ref bool allEmpty)
		{
			// Both null and empty map to the none text and leave allEmpty unchanged.
			if (string.IsNullOrEmpty(quote))
			{
				return none;
			}

			// Only clears the flag, so callers start it at true and it collects the result over
			// several calls.
			allEmpty = false;
			return quote;
		}

		///<summary>
		/// Calculates the text of the example display by iterating through an array of example strings. Each string is altered
		/// by replacing the control references with the selected values for each control.</summary>
		///
		/// <param name="comboUpdated">Specifies which, if any, text to flash around the string in the display.</param>
		///
		/// <param name="cbxUpdated">Same as above.</param>
		private string CalculateExampleText(HtmlEditableComboBox comboUpdated = null,SeparatorComboBox cbxUpdated = null)
        {
            //Show the characters when flashing is happening
            string openQuote = GetFlash(comboUpdated, comboQuoteBegin);
            string closeQuote = GetFlash(comboUpdated, comboQuoteEnd);
            string openInnerQuote = GetFlash(comboUpdated, comboQuoteInQuoteBegin);
            string closeInnerQuote = GetFlash(comboUpdated, comboQuoteInQuoteEnd);
            string openInnerInnerQuote = GetFlash(comboUpdated, comboQuoteInQuoteInQuoteBegin);
            string closeInnerInnerQuote = GetFlash(comboUpdated, comboQuoteInQuoteInQuoteEnd);
            string quoteContinuer = GetFlash(comboUpdated, comboQuoteContinuer);
            string innerQuoteContinuer = GetFlash(comboUpdated, comboQuoteInQuoteContinuer);
            string innerInnerQuoteContinuer = GetFlash(comboUpdated, comboQuoteInQuoteInQuoteContinuer);
        
            string firstLevelSpace = GetFlash(cbxUpdated, cbxFirstLevelSpace);
            string secondLevelSpace = GetFlash(cbxUpdated, cbxSecondLevelSpace);
            string thirdLevelSpace = GetFlash(cbxUpdated, cbxThirdLevelSpace);

			// Markers are replaced longest first, so "@@@" is not consumed by the "@" pass; for
			// example "@@%%" becomes the level-2 opener followed by the level-2 space. With
			// invisible characters hidden, every % is simply removed.
			StringBuilder sb = new StringBuilder();

			foreach (string example in examples)
			{
				string exampleWithQuotes = example;

				exampleWithQuotes = exampleWithQuotes.Replace("@@@", GetDisplayedOption(comboQuoteInQuoteInQuoteBegin.Text) + openInnerInnerQuote);

				exampleWithQuotes = exampleWithQuotes.Replace("@@", GetDisplayedOption(comboQuoteInQuoteBegin.Text) + openInnerQuote);

				exampleWithQuotes = exampleWithQuotes.Replace("@", GetDisplayedOption(comboQuoteBegin.Text) + openQuote);

				exampleWithQuotes = exampleWithQuotes.Replace("###", GetDisplayedOption(comboQuoteInQuoteInQuoteEnd.Text) + closeInnerInnerQuote);

				exampleWithQuotes = exampleWithQuotes.Replace("##", GetDisplayedOption(comboQuoteInQuoteEnd.Text) + closeInnerQuote);

				exampleWithQuotes = exampleWithQuotes.Replace("#", GetDisplayedOption(comboQuoteEnd.Text) + closeQuote);

				exampleWithQuotes = exampleWithQuotes.Replace("[[[", GetDisplayedOption(comboQuoteInQuoteInQuoteContinuer.Text) + innerInnerQuoteContinuer);

				exampleWithQuotes = exampleWithQuotes.Replace("[[", GetDisplayedOption(comboQuoteInQuoteContinuer.Text) + innerQuoteContinuer);

				exampleWithQuotes = exampleWithQuotes.Replace("[", GetDisplayedOption(comboQuoteContinuer.Text) + quoteContinuer);

				exampleWithQuotes =
                    autoReplaceActions.ShowInvisibleCharacters ?
                    exampleWithQuotes.Replace("%%%", GetSpaceCharacter(cbxThirdLevelSpace, true) + thirdLevelSpace).Replace("%%", GetSpaceCharacter(cbxSecondLevelSpace, true) + secondLevelSpace).Replace("%", GetSpaceCharacter(cbxFirstLevelSpace, true) + firstLevelSpace)
                    : exampleWithQuotes.Replace("%", "");

				sb.Append(exampleWithQuotes);
			}
			// The example is HTML, so < and > are escaped last, after the quote marks and the
			// "<---" marker are inserted; a "<<" mark shows as "&lt;&lt;".
			sb.Replace("<", "&lt;");
			sb.Replace(">", "&gt;");

			return sb.ToString();
		}

        /// <summary>
        /// Reference comparison: returns the arrow only for the control that was just changed, so
        /// it appears right after that control's mark or space.
        /// </summary>
        private static string GetFlash<T>(T comboUpdated, T comboQuoteToCheck) where T : Control
        { 
            return comboUpdated == comboQuoteToCheck ? "<---" : "";
        }

		///<summary>
		/// If the show alternative example checkbox is checked, it returns the portion following a |, otherwise it returns
		/// the portion before the |.  If the string is *none*, the function returns nothing.  If the string is not one of
		/// usual examples, the string is simply returned.
		///</summary>
		///<param name="option"></param>
		///<returns></returns>
		private string GetDisplayedOption(string option)
		{
			// The none entry stands for no mark, so it contributes nothing to the example.
			if (option == none)
			{
				return "";
			}

			// Usual choices contain a | in the string.
			var choices = option.Split(new[] { '|' });
			// For "“|«" this returns "«" when the alternate box is checked and "“" otherwise; text
			// after a second '|' is never shown.
			if (choices.Length == 1) return option;
			return chkShowAlternateExample.Checked ? choices[1] : choices[0];
		}

		private static void SetQuotationContinuerComboText(HtmlEditableComboBox combo, Paratext.Data.ProjectSettingsAccess.ContinuerMarks continuer)
		{
			// The combo's text is read back, so an empty continuer is shown as the none text.
			combo.Text = continuer.ToString();
			if (combo.Text == "") combo.Text = none;
		}
	}
}
