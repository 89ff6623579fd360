/*
 * Looks up likely translations of a word or phrase from a source Scripture text into a destination
 * text and lists them in a dialog, grouped by general lexeme. The constructor picks the
 * destination (passed in, or the name saved in the source's settings), builds a
 * LexemeGlossingEngine if none was given, and raises DestTextSelected. Translate checks
 * registration, destination and engine, turns the input into a lexeme, and stores grouped guesses
 * in listItems. It then sets the CSS and item count so the virtual list calls uiGuesses_RenderItem
 * for each row. Selecting a row sends that group's verse occurrences to a list window tied to a
 * text window showing the destination text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using NetLoc;
using Paratext.Base;
using Paratext.Base.CommonForms;
using Paratext.Base.ScriptureEditor;
using Paratext.Base.Help;
using Paratext.Base.Themes;
using Paratext.Base.Users;
using Paratext.Data;
using Paratext.Data.Find;
using Paratext.Data.Languages;
using Paratext.Data.Linguistics;
using Paratext.Data.Themes;
using Paratext.Data.Users;
using Paratext.LexicalContracts;
using Paratext.Linguistics;
using Paratext.SubsystemInterfaces;
using PtxUtils;
using PtxUtils.Progress;
using PtxUtils.UI;
using SIL.Scripture;

namespace Paratext.Interlinear
{
    /// <summary>
    /// Provides for viewing the candidate translations for words and phrases in a source language.
    /// </summary>
    public class GuessTranslationsForm : ParatextSnappingForm
    {
        private readonly ScrText sourceText;
        /// <summary>
        /// Can stay null after construction; Translate then prompts for a destination, and a
        /// cancelled engine load in SelectDestText resets it to null.
        /// </summary>
        private ScrText destText;
        /// <summary>
        /// Built from destText and sourceText, and rebuilt whenever a new destination is chosen.
        /// </summary>
        private LexemeGlossingEngine glossingEngine;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Button uiTranslate;
        private Paratext.Base.HtmlVirtualListControl uiGuesses;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private System.Windows.Forms.Label uiFromToLabel;
        private System.Windows.Forms.LinkLabel uiSelectDest;
        private Paratext.Base.Help.HelpBoxControlProxy helpBoxControl1;
        private Paratext.Base.ScriptureEditor.HtmlScrTextBox uiSource;
        private Paratext.Base.Users.RegistrationBannerControl registrationBannerCtrl;
        private Paratext.Base.Themes.ThemeExtender theme;
        /// <summary>
        /// Row i of uiGuesses renders listItems[i], so this list must be replaced before
        /// uiGuesses.ItemCount is set.
        /// </summary>
        private List<ListItem> listItems = new List<ListItem>();

        #region Constructor and destructor

        /// <summary>
        /// Only reached through constructor chaining, so designer setup, localization and position
        /// restoring happen before any field is assigned.
        /// </summary>
        private GuessTranslationsForm()
        {
            InitializeComponent();
            ParatextLocalizer.Ctrl(this);
            DialogRestorer.Register (this);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:GuessTranslationsForm" /> class.
        /// </summary>
        /// <param name="sourceText">The source text (may be <c>null</c>)</param>
        /// <param name="destText">The destination text (may be <c>null</c>)</param>
        /// <param name="glossingEngine">The engine for translating</param>
        /// <param name="destTextSelected">Called when the destination text is selected</param>
        public GuessTranslationsForm(ScrText sourceText,
                                     ScrText destText,
                                     LexemeGlossingEngine glossingEngine,
                                     EventHandler<DestTextSelectedEventArgs> destTextSelected)
            : this()
        {
            this.sourceText = sourceText;
            // With no destination argument, the name saved in the source's settings is used; if
            // sourceText is null the destination stays null.
            this.destText = destText ?? GetGuessTranslationsDestText();
            this.glossingEngine = glossingEngine;
            registrationBannerCtrl.Initialize(sourceText, true);
            // Unregistered users get a disabled Translate button, and Translate also returns early
            // for them.
            uiTranslate.Enabled = registrationBannerCtrl.IsRegistered;
            // The engine is built here only when one was not supplied and both texts are known;
            // otherwise it stays null until a destination is chosen.
            if (this.glossingEngine == null && this.sourceText != null && this.destText != null)
            {
                ProgressUtils.Execute("", CancelModes.NotCancelable, () => { this.glossingEngine = LexemeGlossingEngine.Get(this.destText, this.sourceText); }, false);
            }
            uiSource.ScrText = sourceText;
            DestTextSelected += destTextSelected;
            // Listeners get the initial destination and engine, even when either is null.
            OnDestTextSelected();
        }

        #endregion

        #region Public interface

        /// <summary>
        /// Translate the provided text.
        /// </summary>
        /// <param name="str">The text to translate.</param>
        public void Translate(string str)
        {
            // Unregistered use leaves the input box and list untouched.
            if (!registrationBannerCtrl.IsRegistered)
                return;

            // The text goes into the box first so it is still shown while the user picks a
            // destination.
            uiSource.Text = str;

            if (destText == null)
            {
                // Prompting may set destText and glossingEngine; Refresh repaints the form after
                // the dialog closes.
                SelectDestText();
                Refresh();
            }

            // A cancelled prompt or cancelled engine load leaves destText null, and the form
            // closes instead of translating.
            if (destText == null)
            {
                Close();
                return;
            }

            if (glossingEngine == null)
            {
                Alert.Show(this, Localizer.Str("GuessTranslationsForm_1", "Unable to translate because of failure during initialization of translation data."),
                    Localizer.Str("GuessTranslationsForm_2", "Paratext"));
                Close();
                return;
            }
            UpdateTitle();

            // Empty input keeps the previous list, after the title has been updated.
            if (string.IsNullOrEmpty(str))
                return;

            // A leading "=" asks for the whole input as one unit: "=in the beginning" becomes "in
            // the beginning" with splitInput false.
            bool splitInput = true;
            if (str.StartsWith("=", StringComparison.Ordinal))
            {
                splitInput = false;
                str = str.Substring(1);
            }
            var modelEntry = glossingEngine.ConvertModelStringToLexeme(str, splitInput);
            if (modelEntry == null)
                return;

            var allGuesses = glossingEngine.GuessMdlToPrjTranslation(modelEntry);
            if (allGuesses.Count == 0)
            {
                Alert.Show(this, Localizer.Str("GuessTranslationsForm_3", "Unable to translate. Word or phrase may not occur frequently enough to guess or it may be misspelled."),
                    Localizer.Str("GuessTranslationsForm_4", "Paratext"));
                return;
            }

            // Guesses with a general lexeme are grouped by it, and groups are ordered by how many
            // guesses they hold. Guesses A, A, B, A, B give row A (3) then row B (2). maxScore is
            // computed but the ordering uses only the count.
            listItems = allGuesses.Where(guess => guess.GeneralLexeme != null)
                                  .GroupBy(guess => guess.GeneralLexeme)
                                  .Select(grps => new { grps, maxScore = grps.Max(g => g.Score) })
                                  .Select(a => new { a, count = a.grps.Count() })
                                  .OrderByDescending(a => a.count)
                                  .Select(a => new ListItem { GroupKey = a.a.grps.Key, Guesses = a.a.grps.ToList() })
                                  .ToList();

            // All guesses without a general lexeme form one extra row with a null GroupKey, which
            // always comes last.
            if (allGuesses.Exists(g => g.GeneralLexeme == null))
            {
                listItems.Add(new ListItem { GroupKey = null, Guesses = allGuesses.Where(g => g.GeneralLexeme == null).ToList() });
            }

            SetCss();
            // Setting ItemCount after the CSS makes the list render every row with the destination
            // font rules.
            uiGuesses.ItemCount = listItems.Count;
        }

        /// <summary>
        /// Returns null when there is no source; otherwise whatever ScrTextCollection.Find returns
        /// for the saved name.
        /// </summary>
        private ScrText GetGuessTranslationsDestText()
        {
            if (sourceText == null)
                return null;

            string destTextName = sourceText.Settings.GuessTranslationsDestinationText;
            return ScrTextCollection.Find(destTextName);
        }

        private void SetGuessTranslalationsDestText()
        {
            // Resource projects are not written to, so their saved destination is never updated.
            if (destText == null || sourceText == null || sourceText.IsResourceProject)
                return;

            sourceText.Settings.GuessTranslationsDestinationText = destText.Name;
            sourceText.Save();
        }

        private void OnDestTextSelected()
        {
            if (DestTextSelected != null)
                DestTextSelected(this,
                    new DestTextSelectedEventArgs(destText, glossingEngine));
        }

        /// <summary>
        /// Offers every editable project except the source, one selection only; cancelling or
        /// choosing nothing leaves destText unchanged.
        /// </summary>
        private void SelectDestText()
        {
            var scrTexts = ScrTextCollection.ScrTexts(IncludeProjects.AllEditable).
                Where(scr => scr != sourceText);

            using (var frm = new SelectScrTextsForm(null, scrTexts, allowBiblical: true, allowStudyBible: false))
            {
                frm.AllowMultipleSelections = false;
                frm.DisplayProjectFilters = false;
                frm.Text = Localizer.Str("GuessTranslationsForm_5", "Select Target Text");
                if (frm.ShowDialog() != DialogResult.OK)
                    return;

                if (frm.Selections.Count == 0)
                    return;

                destText = frm.Selections[0];
            }

            // The title is updated before the engine loads, so it names the new destination during
            // the progress display.
            UpdateTitle();
            // If the load is cancelled, destText becomes null even when a valid destination was
            // set before.
            if (!LoadGlossingEngine())
            {
                destText = null;
                return;
            }

            if (DestTextSelected != null)
                DestTextSelected(this, new DestTextSelectedEventArgs(destText, glossingEngine));

            // The choice is saved only after the engine loaded successfully.
            SetGuessTranslalationsDestText();
        }

        /// <summary>
        /// Runs the engine load on the calling thread with a cancelable progress display; a cancel
        /// surfaces as ProgressCancelledException and gives false.
        /// </summary>
        private bool LoadGlossingEngine()
        {
            try
            {
                ProgressUtils.ExecuteOnSameThread("", CancelModes.Cancelable, () => { glossingEngine = LexemeGlossingEngine.Get(destText, sourceText); });
            }
            catch (ProgressCancelledException)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Both texts must be non-null here, because their Name properties are read directly.
        /// </summary>
        private void UpdateTitle()
        {
            uiFromToLabel.Text = string.Format(Localizer.Str("GuessTranslationsForm_6", "Translation from {0} to {1}"), sourceText.Name, destText.Name);
            Text = string.Format(Localizer.Str("GuessTranslationsForm_7", "Guess Translations ({0} -> {1})"), sourceText.Name, destText.Name);
        }

        /// <summary>
        /// Lexeme and specifics text use the destination language font; specifics are three
        /// quarters of its size, so 12pt becomes 9pt. Right-to-left destinations add direction:
        /// rtl. Theme tokens such as the color token are replaced before the CSS is handed to the
        /// list.
        /// </summary>
        private void SetCss()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(".item { font-family:Arial; font-size: 10pt; }");
            sb.AppendLine(".lexeme {");
            sb.AppendFormat(" font-family:\"{0}\";\n", destText.Language.FontName);
            sb.AppendFormat(" font-size:{0}pt;\n", destText.Language.FontSize);
            sb.AppendLine(" font-weight:bold;");
            if (destText.RightToLeft)
                sb.AppendLine("direction: rtl;");
            sb.AppendLine("}");
            sb.AppendLine(".verses { float: right; }");
            sb.AppendLine(".specifics {");
            sb.AppendFormat(" font-family:\"{0}\";\n", destText.Language.FontName);
            sb.AppendFormat(" font-size:{0}pt;\n", destText.Language.FontSize * 0.75);
            sb.AppendLine(" margin-left: 5pt;");
            if (destText.RightToLeft)
                sb.AppendLine("direction: rtl;");
            sb.AppendLine("}");
            sb.AppendLine(".unselected .specifics { color: (color:study_bible_base_text);}");
            sb.AppendLine(".notrans { font-family:Arial; font-size: 10pt; font-weight: bold; }");
            uiGuesses.Css = Theme.Current.ReplaceTokens(sb.ToString(), true);
        }
        #endregion

        #region Events
        /// <summary>
        /// This event is fired whenever the selected destination text in the Translate
        /// form has been changed.
        /// </summary>
        public event EventHandler<DestTextSelectedEventArgs> DestTextSelected;

        private void uiTranslate_Click(object sender, EventArgs e)
        {
            // Also reached by pressing Enter, since uiTranslate is the form's AcceptButton.
            Translate(uiSource.Text);
        }

        private void uiSelectDest_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // A new destination re-runs translation on the current input; a cancelled choice with
            // an earlier destination still set also re-runs it.
            SelectDestText();
            if (destText != null)
                Translate(uiSource.Text);
        }

        private void uiGuesses_RenderItem(object sender, HtmlVirtualListItemRenderEventArgs e)
        {
            ListItem item = listItems[e.Index];

            var sb = new StringBuilder();
            if (item.GroupKey != null)
            {
                // Within one row, guesses are grouped again by specific lexeme, with the most
                // frequent form first.
                var suggestions = item.Guesses.Where(guess => guess.SpecificLexeme != null).GroupBy(guess => guess.SpecificLexeme)
                                        .Select(grps => new { grps, count = grps.Count() })
                                        .OrderByDescending(a => a.count)
                                        .Select(a => a.grps)
                                        .ToList();

                sb.AppendLine("<td>");
                sb.AppendLine("<div class=\"item\">");
                sb.AppendLine("<div class=\"header\">");
                // The verse count is the number of guesses in the row, not the number of distinct
                // verses checked.
                sb.AppendFormat("<span class=\"verses\"> {0} {1}</span>", item.Guesses.Count, Localizer.Str("GuessTranslationsForm_8", "verses"));
                sb.AppendLine("<span class=\"lexeme\">");
                // With more than one specific form, the header shows the general lexeme and a
                // second line lists each form with its count, such as "x (4) y (2)". With fewer,
                // the header shows the first specific form instead.
                if (suggestions.Count > 1)
                {
                    sb.AppendLine(e.EscapeHtml(item.GroupKey.InterlinearDisplayString()));
                }
                else
                {
                    sb.AppendLine(e.EscapeHtml(suggestions[0].Key.InterlinearDisplayString()));
                }
                sb.AppendFormat("</span>");
                sb.AppendLine("</div>");

                if (suggestions.Count > 1)
                {
                    sb.AppendLine("<div class=\"specifics\">");
                    foreach (var group in suggestions)
                    {
                        sb.AppendFormat("{0} ({1}) ", e.EscapeHtml(group.Key.InterlinearDisplayString()), group.Count());
                    }
                    sb.AppendLine("</div>");
                }

                sb.AppendLine("</div>");
                sb.AppendLine("</td>");
            }
            else
            {
                // The null-key row shows only the guess count and a fixed "No translation found"
                // message.
                sb.AppendLine("<td>");
                sb.AppendLine("<div class=\"item\">");
                sb.AppendFormat("<span class=\"verses\"> {0} {1}</span>", item.Guesses.Count, Localizer.Str("GuessTranslationsForm_9", "verses"));
                sb.AppendFormat("<span class=\"notrans\">");
                sb.AppendLine(e.EscapeHtml(Localizer.Str("GuessTranslationsForm_10", "No translation found")));
                sb.AppendFormat("</span>");
                sb.AppendLine("</div>");
                sb.AppendLine("</td>");
            }

            e.Html = sb.ToString();
        }

        private void uiGuesses_SelectedIndexChanged(object sender, EventArgs e)
        {
            // -1 means no row is selected; without a destination there is no text window to attach
            // results to.
            if (uiGuesses.SelectedIndex == -1 || destText == null)
                return;

            ListItem item = listItems[uiGuesses.SelectedIndex];
            var findWindow = MainForm.Current.Windows.FindOrCreateListWindow(true);
            List<VerseListItem> findlist = new List<VerseListItem>();
            foreach (var hit in item.Guesses)
            {
                // Hits with a lexeme get 30 characters of context around the matched cluster and
                // select the matched substring. Others point at the verse with an empty selection
                // and markup.
                if (hit.Lexeme != null)
                {
                    string rtfMarkup = destText.Language.StringInContext(hit.VerseText, hit.ClusterIndex, hit.ClusterLength, 30);
                    findlist.Add(new VerseListItem(new ScriptureSelection(hit.PrjVerse,
                                    hit.VerseText.Substring(hit.ClusterIndex, hit.ClusterLength)),
                        rtfMarkup,
                        VerseListItemType.None));
                }
                else
                {
                    findlist.Add(new VerseListItem(new ScriptureSelection(hit.PrjVerse, ""), "", VerseListItemType.None));
                }
            }
            // The destination's text window is found or opened and passed to the list window, so
            // each result can open there.
            IParatextWindow window = MainForm.Current.Windows.FindOrCreateTextWindow(destText, new VerseRef(), false, true);
            // Replace discards whatever the list window already holds before showing these results.
            findWindow.LoadFindResults(new DefaultVerseListHandler(Localizer.Str("GuessTranslationsForm_11", "Word occurrences"),
                                   VerseListType.OccurrencesInText, null), findlist, ListWindowLoadType.Replace, destText, window, false);
        }


        #endregion

        #region Dispose method
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Components are disposed only on an explicit Dispose, not from a finalizer.
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Windows Forms Designer generated code
        /// <summary>
        /// Lays the form out in five table rows: registration banner, from/to label with the change
        /// link, source box beside the Translate button, the guess list taking all spare height,
        /// and the help box.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources =
                new System.ComponentModel.ComponentResourceManager(typeof (GuessTranslationsForm));
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.uiTranslate = new System.Windows.Forms.Button();
            this.uiGuesses = new Paratext.Base.HtmlVirtualListControl();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.uiFromToLabel = new System.Windows.Forms.Label();
            this.uiSelectDest = new System.Windows.Forms.LinkLabel();
            this.helpBoxControl1 = new Paratext.Base.Help.HelpBoxControlProxy();
            this.uiSource = new Paratext.Base.ScriptureEditor.HtmlScrTextBox();
            this.registrationBannerCtrl = new Paratext.Base.Users.RegistrationBannerControl();
            this.theme = new Paratext.Base.Themes.ThemeExtender();
            this.tableLayoutPanel1.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.uiSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.theme)).BeginInit();
            this.SuspendLayout();
            //
            // tableLayoutPanel1
            //
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.uiTranslate, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this.uiGuesses, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.flowLayoutPanel1, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.helpBoxControl1, 0, 4);
            this.tableLayoutPanel1.Controls.Add(this.uiSource, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.registrationBannerCtrl, 0, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 5;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(471, 547);
            this.tableLayoutPanel1.TabIndex = 0;
            this.theme.SetThemeForeColor(this.tableLayoutPanel1, "text_normal");
            //
            // uiTranslate
            //
            this.uiTranslate.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.uiTranslate.AutoSize = true;
            this.uiTranslate.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.uiTranslate.Location = new System.Drawing.Point(407, 23);
            this.uiTranslate.Name = "uiTranslate";
            this.uiTranslate.Size = new System.Drawing.Size(61, 23);
            this.uiTranslate.TabIndex = 2;
            this.uiTranslate.Text = "Translate";
            this.theme.SetThemeForeColor(this.uiTranslate, "text_normal");
            this.uiTranslate.UseVisualStyleBackColor = true;
            this.uiTranslate.Click += new System.EventHandler(this.uiTranslate_Click);
            //
            // uiGuesses
            //
            this.uiGuesses.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.uiGuesses.BackColor = System.Drawing.Color.White;
            this.tableLayoutPanel1.SetColumnSpan(this.uiGuesses, 2);
            this.uiGuesses.HeaderHtml = "";
            this.uiGuesses.Location = new System.Drawing.Point(2, 51);
            this.uiGuesses.Margin = new System.Windows.Forms.Padding(2);
            this.uiGuesses.Name = "uiGuesses";
            this.uiGuesses.Size = new System.Drawing.Size(467, 386);
            this.uiGuesses.TabIndex = 4;
            this.uiGuesses.SelectedIndexChanged += new System.EventHandler<Paratext.Base.SelectedIndexChangedEventArgs>(this.uiGuesses_SelectedIndexChanged);
            this.uiGuesses.RenderItem += new System.EventHandler<Paratext.Base.HtmlVirtualListItemRenderEventArgs>(this.uiGuesses_RenderItem);
            //
            // flowLayoutPanel1
            //
            this.flowLayoutPanel1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel1.SetColumnSpan(this.flowLayoutPanel1, 2);
            this.flowLayoutPanel1.Controls.Add(this.uiFromToLabel);
            this.flowLayoutPanel1.Controls.Add(this.uiSelectDest);
            this.flowLayoutPanel1.Location = new System.Drawing.Point(0, 3);
            this.flowLayoutPanel1.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(468, 14);
            this.flowLayoutPanel1.TabIndex = 5;
            this.theme.SetThemeForeColor(this.flowLayoutPanel1, "text_normal");
            //
            // uiFromToLabel
            //
            this.uiFromToLabel.AutoSize = true;
            this.uiFromToLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.uiFromToLabel.Location = new System.Drawing.Point(0, 0);
            this.uiFromToLabel.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
            this.uiFromToLabel.Name = "uiFromToLabel";
            this.uiFromToLabel.Size = new System.Drawing.Size(0, 13);
            this.uiFromToLabel.TabIndex = 0;
            this.theme.SetThemeForeColor(this.uiFromToLabel, "text_normal");
            //
            // uiSelectDest
            //
            this.uiSelectDest.AutoSize = true;
            this.uiSelectDest.Location = new System.Drawing.Point(6, 0);
            this.uiSelectDest.Name = "uiSelectDest";
            this.uiSelectDest.Size = new System.Drawing.Size(111, 13);
            this.uiSelectDest.TabIndex = 1;
            this.uiSelectDest.TabStop = true;
            this.uiSelectDest.Text = "Change Target Text...";
            this.theme.SetThemeForeColor(this.uiSelectDest, "text_normal");
            this.uiSelectDest.LinkClicked +=
                new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.uiSelectDest_LinkClicked);
            //
            // helpBoxControl1
            //
            this.helpBoxControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.helpBoxControl1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tableLayoutPanel1.SetColumnSpan(this.helpBoxControl1, 2);
            this.helpBoxControl1.Text = resources.GetString("helpBoxControl1.HelpText");
            this.helpBoxControl1.Hidden = false;
            this.helpBoxControl1.Location = new System.Drawing.Point(2, 441);
            this.helpBoxControl1.Margin = new System.Windows.Forms.Padding(2);
            this.helpBoxControl1.Name = "helpBoxControl1";
            this.helpBoxControl1.Size = new System.Drawing.Size(467, 104);
            this.helpBoxControl1.TabIndex = 6;
            //
            // uiSource
            //
            this.uiSource.AcceptsReturn = false;
            this.uiSource.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.uiSource.FontFeatures = null;
            this.uiSource.IsTextWrapped = true;
            this.uiSource.Location = new System.Drawing.Point(3, 24);
            this.uiSource.MaxLength = 2147483647;
            this.uiSource.Multiline = false;
            this.uiSource.Name = "uiSource";
            this.uiSource.ReadOnly = false;
            this.uiSource.ScrollBars = System.Windows.Forms.ScrollBars.None;
            this.uiSource.SelectionLength = 0;
            this.uiSource.SelectionStart = 0;
            this.uiSource.Size = new System.Drawing.Size(398, 20);
            this.uiSource.TabIndex = 7;
            this.theme.SetThemeForeColor(this.uiSource, "text_normal");
            this.uiSource.Title = null;
            //
            // registrationBannerCtrl
            //
            this.registrationBannerCtrl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.registrationBannerCtrl.AutoSize = true;
            this.registrationBannerCtrl.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel1.SetColumnSpan(this.registrationBannerCtrl, 2);
            this.registrationBannerCtrl.Location = new System.Drawing.Point(0, 0);
            this.registrationBannerCtrl.Margin = new System.Windows.Forms.Padding(0);
            this.registrationBannerCtrl.Name = "registrationBannerCtrl";
            this.registrationBannerCtrl.Size = new System.Drawing.Size(471, 1);
            this.registrationBannerCtrl.TabIndex = 8;
            //
            // GuessTranslationsForm
            //
            this.AcceptButton = this.uiTranslate;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(471, 547);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Icon = ((System.Drawing.Icon)resources.GetObject("$this.Icon"));
            this.MinimumSize = new System.Drawing.Size(132, 249);
            this.Name = "GuessTranslationsForm";
            this.Text = "Guess Translations";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.uiSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.theme)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// One list row: the general lexeme shared by its guesses, or null for the row of guesses
        /// that have none.
        /// </summary>
        private sealed class ListItem
        {
            public Lexeme GroupKey;
            public List<TranslationGuess> Guesses;
        }
    }
}
