/*
 * Shows a drop-down popup that hosts an HTML editor and lets the user pick, add, delete or apply
 * ruby glosses for one base text. GeneratePopupHtml builds the page from the project's ruby
 * glossing data. Clicks on its links arrive in htmlEditor_BeforeNavigate as navigation targets,
 * which are cancelled and turned into UserAction events. Number keys are handled in
 * htmlEditor_HtmlEvent. After each Reload, UpdateSize measures the rendered body and stores the
 * height that GetPreferredSize reports. orderedMeanings is rebuilt on every page build and is what
 * the number keys and row numbers refer to.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Adaptor;
using HelpSystem;
using NetLoc;
using quavitra;
using Paratext.Base;
using Paratext.Base.Keyboarding;
using Paratext.Base.AutoCorrect;
using Paratext.Base.ScriptureEditor;
using Paratext.Data;
using Paratext.Data.Ruby;
using Paratext.Data.Themes;
using Paratext.InternalShared.ScriptureEditor;
using PtxUtils.Progress;

namespace Paratext.Ruby
{
    /// <summary>
    /// Holds two counts, set once in the constructor and read-only afterwards.
    /// </summary>
    public class ApprovedGlossCount
    {
        public readonly int BooksChanged;
        public readonly int GlossesApproved;

        public ApprovedGlossCount(int booksChanged, int glossesApproved)
        {
            BooksChanged = booksChanged;
            GlossesApproved = glossesApproved;
        }
    }

    /// <summary>
    /// Wrapper class for the HTML display of the ruby glossing popup window.
    /// </summary>
    public class RubyEditorPopup : ToolStripDropDown
    {
        public event Action<ActionType, object> UserAction;

        private readonly ScrText scrText;
        private readonly string baseText;
        private readonly string existingGloss;
        /// <summary>
        /// Filled by GeneratePopupHtml in display order and set to null when the base text has no
        /// ruby entry. Number keys 1–9 index into it.
        /// </summary>
        private OrderedMeaning[] orderedMeanings;
        /// <summary>
        /// Stays null when the constructor gets no scrHtmlEditor; the rest of the class uses it
        /// without further checks.
        /// </summary>
        private readonly HtmlEditorAdaptor htmlEditor;
        private readonly KeyboardHelper keyboardHelper;
        private readonly Adaptor.IHtmlEditorAdaptor scrHtmlEditor;
        private readonly HtmlEventHandler eventHandler;
        private readonly bool canExpandRubyRight;
        private readonly bool isGuess;

        private string css;
        private string javaScript;
        /// <summary>
        /// Replaced by UpdateSize with the measured body height plus 2 for the border.
        /// GetPreferredSize returns it with the fixed width.
        /// </summary>
        private int preferredHeight = 50;
        private const int preferredWidth = 300;

        private readonly string newGlossStr = Localizer.Str("RubyEditorPopup_1", "New gloss");
        private readonly string helpTooltipStr = Localizer.Str("RubyEditorPopup_2", "Click for help on ruby glossing.");
        private readonly string applyAllStr = Localizer.Str("RubyEditorPopup_3", "Apply gloss everywhere");
        private readonly string nextIssueStr = Localizer.Str("RubyEditorPopup_4", "Next issue");
        private readonly string nextIssueShortCutStr = Localizer.Str("RubyEditorPopup_5", "Ctrl+Right");
        private readonly string previousIssueStr = Localizer.Str("RubyEditorPopup_6", "Previous issue");
        private readonly string previousIssueShortCutStr = Localizer.Str("RubyEditorPopup_7", "Ctrl+Left");
        private readonly string selectMoreStr = Localizer.Str("RubyEditorPopup_8", "Select more");
        private readonly string selectMoreShortCutStr = Localizer.Str("RubyEditorPopup_9", "Shift+Right");
        private readonly string selectLessStr = Localizer.Str("RubyEditorPopup_10", "Select less");
        private readonly string selectLessShortCutStr = Localizer.Str("RubyEditorPopup_11", "Shift+Left");
        private readonly string approveVerseStr = Localizer.Str("RubyEditorPopup_12", "Approve verse");
        private readonly string approveVerseShortCutStr = Localizer.Str("RubyEditorPopup_13", "Ctrl+Enter");
        private readonly string approveChapterStr = Localizer.Str("RubyEditorPopup_14", "Approve chapter");
        private readonly string removeGlossStr = Localizer.Str("RubyEditorPopup_15", "Remove gloss");
        private readonly string removeGlossShortCutStr = Localizer.Str("RubyEditorPopup_16", "Del");
        private readonly string neverGlossStr = Localizer.Str("RubyEditorPopup_17", "Never gloss this");
        private readonly string glossToolTipStr = Localizer.Str("RubyEditorPopup_18",
            "Gloss has been applied approximately {0} time(s) in this project");

        // corrects colons to most standard one for user input 
        // since multiple languages could use different ones
        // this will make meanings consistent
        private static Regex correctColons = new Regex(@"(︓|：|﹕)", RegexOptions.Compiled);

        /// <summary>
        /// Key codes of the 0 and 9 keys, checked on keyup to pick a row by number.
        /// </summary>
        private const int zeroKey = 48;
        private const int nineKey = 57;

        // HTML expand / collapse / visibility flags
        private static bool isCommandRegionCollapsed;

        /// <summary>
        /// Initializes a new instance of the <see cref="RubyEditorPopup"/> class.
        /// </summary>
        /// <param name="scrText">The ScrText to use rendering the HTML.</param>
        /// <param name="baseText">The text to be displayed as the ruby "base text".</param>
        /// <param name="glosses">The current gloss for the baseText.</param>
        /// <param name="scrHtmlEditor">The main HTML Editor control. This control will be used by the popup editor
        /// to generate and measure the dimensions of its HTML. Since we currently cannot generate an instance of an
        /// HTML editor without a parent UI control, we pass this in.</param>
        /// <param name="canExpandRubyRight">True if we can expand the ruby to "right" of the start verse.</param>
        public RubyEditorPopup(ScrText scrText, string baseText, string glosses,
            Adaptor.IHtmlEditorAdaptor scrHtmlEditor, bool canExpandRubyRight, bool isGuess, HtmlEventHandler eventHandler)
        {
            this.scrText = scrText;
            this.baseText = baseText;
            existingGloss = glosses;
            this.scrHtmlEditor = scrHtmlEditor;
            this.canExpandRubyRight = canExpandRubyRight;
            this.isGuess = isGuess;
            this.eventHandler = eventHandler;

            // The editor, keyboard helper and first page are created only when a main editor is
            // given. Without one the popup has no content.
            if (scrHtmlEditor != null)
            {
                htmlEditor = new HtmlEditorAdaptor(new HtmlEditorAdaptorOptions
                {
                    FirefoxOptions = new Adaptor.FirefoxHtmlEditorOptions
                    {
                        CopyPasteImplementation = new Adaptor.HtmlFormCopyPasteImplementation()
                    },
                });

                AltXHandler.Handle(htmlEditor);
                htmlEditor.IsContextMenuEnabled = false;
                htmlEditor.BeforeNavigate += htmlEditor_BeforeNavigate;
                htmlEditor.HtmlEvent += htmlEditor_HtmlEvent;
                htmlEditor.MinimumSize = new Size(preferredWidth, 50);
                htmlEditor.Margin = new Padding(0);
                // The 1-pixel padding on each side is the 2 pixels that UpdateSize subtracts from
                // the width and adds to the height.
                Padding = new Padding(1);

                htmlEditor.Dock = DockStyle.Fill;
                Items.Add(new ToolStripControlHost(htmlEditor));

                LayoutStyle = ToolStripLayoutStyle.Table;

                // The helper is created before the editor is selected and the keyboard activated,
                // so the project's keyboard applies to the gloss input.
                keyboardHelper = KeyboardHelper.Create(htmlEditor, scrText);

                htmlEditor.Select();

                keyboardHelper.ActivateKeyboard();

                Reload();
            }
        }

        private string Css
        {
            get
            {
                // Built once per popup and then cached: the embedded stylesheet, then CSS for the
                // project's language, font, size, direction and the installed font names, then
                // theme tokens replaced. Theme changes after the first build do not reach this
                // popup.
                if (css == null)
                {
                    using (var stream = Assembly.GetExecutingAssembly()
                        .GetManifestResourceStream(GetType(), "RubyEditorPopup.css"))
                    {
                        css = new StreamReader(stream).ReadToEnd();
                    }
                    css += CSSCreator.CreateCssForLanguage(scrText.Language.LanguageId.Id,
                        scrText.Language.FontName, scrText.Language.FontSize, scrText.RightToLeft,
                        FontFamily.Families.Select(x => x.Name));

                    css = Theme.Current.ReplaceTokens(css);
                }

                return css;
            }
        }

        private string JavaScript
        {
            get
            {
                if (javaScript == null)
                {
                    // The embedded script is read once per popup and appended to every generated
                    // page.
                    using (var stream = Assembly.GetExecutingAssembly()
                        .GetManifestResourceStream(GetType(), "RubyEditorPopup.js"))
                    {
                        javaScript = new StreamReader(stream).ReadToEnd();
                    }
                }

                return javaScript;
            }
        }

        private IHTMLInputElement InputElement
        {
            get
            {
                // Looked up by id each time, because Reload replaces the whole document and any
                // element held from before would belong to the old page.
                return htmlEditor.DocumentHTML.GetElementByID("gloss") as IHTMLInputElement;
            }
        }

        private IHTMLElement ApplyGlossEverywhereElement
        {
            get
            {
                return htmlEditor.DocumentHTML.GetElementByID("applyall");
            }
        }

        // Show Gloss Everywhere if there are zero or one meanings
        private bool ShowGlossEverywhereOption
        {
            get
            {
                return (scrText.RubyGlossing.MeaningCount(baseText) <= 1);
            }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);

            // The size is measured at once and again on the first "resized" message. The listener
            // removes itself, so the second measurement happens only once per size change.
            htmlEditor.Perform(UpdateSize);

            // bug in IE force us to call it a second time
            htmlEditor.Perform(() => htmlEditor.AddMessageEventListener("resized", s =>
            {
                UpdateSize();
                htmlEditor.RemoveMessageEventListener("resized");
            }));
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);

            if (Visible)
            {
                // Focus is deferred through Perform so it lands in the hosted editor after the
                // popup becomes visible.
                htmlEditor.Perform(() => htmlEditor.Focus());
            }
        }

        public override Size GetPreferredSize(Size proposedSize)
        {
            return new Size(preferredWidth, preferredHeight);
        }

        protected override bool ProcessDialogKey(Keys keyData)
        {
            if ((keyData & Keys.Alt) != 0)
            {
                return false; // allow xlat KB shortcuts to process
            }
            else
            {
                return base.ProcessDialogKey(keyData);
            }
        }


        private void htmlEditor_HtmlEvent(object s, HtmlEventArgs e)
        {
            // Auto-correction is deferred so that it sees the input value and caret after the
            // typed character is in place.
            if (e.Event.EventType == "keypress")
            {
                // need to wait for the UI thread to catch up, the caret needs to actually move in the input box.
                ProgressUtils.InvokeLaterOnUIThread(() => AutoCorrectAdapterUI.Correct(scrText.AutoCorrect, InputElement));
            }
            else if (e.Event.EventType == "keyup")
            {
                // Digit keys act as row shortcuts only while focus is outside the gloss input;
                // digits typed into the input go to the outer handler like every other keyup.
                // keypress events are not forwarded.
                if ((e.Event.keyCode) >= zeroKey && (e.Event.keyCode) <= nineKey
                    && !Equals(htmlEditor.HtmlDocument2.GetActiveElement(), InputElement))
                {
                    int index = e.Event.keyCode - zeroKey;
                    // Key 0 matches the "0" shown beside the input row. Selecting all and then
                    // setting selectionStart to the text length leaves the caret at the end of the
                    // text, or at 0 for an empty range.
                    if (index == 0)
                    {
                        // move focus to input value
                        InputElement.select();
                        IHTMLTxtRange range = InputElement.createTextRange();
                        var input = (HTMLInputTextAdaptor) InputElement;
                        input.selectionStart = range.text?.Length ?? 0;
                    }
                    else
                    {
                        RubyInfo ruby = scrText.RubyGlossing.GetRuby(baseText);
                        // Rows are numbered from 1, so key 3 picks orderedMeanings[2] and reports
                        // its OriginalIndex. A digit beyond the number of rows does nothing.
                        int actualIndex = index - 1;
                        if (ruby != null)
                        {
                            if ((orderedMeanings?.Length ?? 0) > actualIndex)
                            {
                                UserAction?.Invoke(ActionType.SelectMeaning, orderedMeanings[actualIndex].OriginalIndex);
                            }
                        }
                    }
                }
                else
                {
                    eventHandler(s, e);
                }
            }
        }

        private void htmlEditor_BeforeNavigate(object s, BeforeNavigateEventArgs e)
        {
            // The part before the first colon names the action and the part after carries an
            // argument, e.g. "deletemeaning:2" gives 2. Navigation is always cancelled so the page
            // stays loaded.
            string[] split = e.Target.Split(':');
            e.Cancel = true;

            if (split[0] == "expand")
            {
                isCommandRegionCollapsed = false;
                // Collapse and expand only change the shared flag; Reload redraws the page with or
                // without the command table.
                Reload();
            }
            else if (split[0] == "collapse")
            {
                isCommandRegionCollapsed = true;
                Reload();
            }
            else if (split[0] == "next")
            {
                UserAction?.Invoke(ActionType.NextIssue, null);
            }
            else if (split[0] == "previous")
            {
                UserAction?.Invoke(ActionType.PreviousIssue, null);
            }
            else if (split[0] == "selectmeaning")
            {
                UserAction?.Invoke(ActionType.SelectMeaning, int.Parse(split[1]));
            }
            else if (split[0] == "new")
            {
                // Other colon forms are turned into ':' before the check. Input made only of
                // colons and whitespace, such as a single '：', trims to nothing and is ignored.
                // Otherwise the new meaning is reported and the page rebuilt to list it.
                string gloss = correctColons.Replace(InputElement.value, ":");
                if (!string.IsNullOrWhiteSpace(gloss.Trim(':')))
                {
                    UserAction?.Invoke(ActionType.AddNewMeaning, gloss);
                    Reload();
                }
            }
            else if (split[0] == "glosstext")
            {
                // an action that occurs when the input box text changes. We use this to enable/disable the 
                // "apply gloss to all" option based on whether it applies to more than one ruby.
                UpdateApplyEverywhereMenuOption();
            }
            else if (split[0] == "applytoall")
            {
                // With exactly one existing meaning, that meaning's text is applied, whatever the
                // input holds. Otherwise the input's current value is used.
                string ruby = scrText.RubyGlossing.MeaningCount(baseText) == 1
                  ? scrText.RubyGlossing.GetMeaning(baseText, 0).Text
                  : InputElement.value;
                UserAction?.Invoke(ActionType.ApplyGlossEverywhere, ruby);
            }
            else if (split[0] == "nevergloss")
            {
                UserAction?.Invoke(ActionType.NeverGloss, null);
            }
            else if (split[0] == "deletemeaning")
            {
                UserAction?.Invoke(ActionType.DeleteMeaning, int.Parse(split[1]));
                // The page is rebuilt after the delete is reported, so the list reflects the
                // change if the handler removed the meaning.
                Reload();
            }
            else if (split[0] == "approveverse")
            {
                UserAction?.Invoke(ActionType.ApproveVerse, null);
            }
            else if (split[0] == "approvechapter")
            {
                UserAction?.Invoke(ActionType.ApproveChapter, null);
            }
            else if (split[0] == "selectmore")
            {
                UserAction?.Invoke(ActionType.SelectMore, null);
            }
            else if (split[0] == "selectless")
            {
                UserAction?.Invoke(ActionType.SelectLess, null);
            }
            else if (split[0] == "removegloss")
            {
                UserAction?.Invoke(ActionType.RemoveGloss, null);
            }
            else if (split[0] == "help")
            {
                HelpSystemAccess.ShowHelpBrowserWindow(scrHtmlEditor.Control.FindForm(), "6a077474086c");
            }
        }

        private void UpdateSize()
        {
            // Before the document has a body there is nothing to measure, so the last height is
            // kept.
            if (htmlEditor?.HtmlDocument2?.GetBody() == null)
            {
                return;
            }

            // Example: a body 120 pixels tall gives the editor a minimum size of 298×120 and a
            // reported popup height of 122. Layout runs again only if the current size differs
            // from 300×122.
            preferredHeight = htmlEditor.HtmlDocument2.GetBody().offsetHeight;

            htmlEditor.MinimumSize = new Size(preferredWidth - 2, preferredHeight);
            preferredHeight += 2; // border

            if (Width != preferredWidth || Height != preferredHeight)
            {
                PerformLayout();
            }
        }

        private void Reload()
        {
            htmlEditor.LoadDocument(GeneratePopupHtml());

            // The "applyall" cell is empty in the HTML and is filled here, only when the option is
            // shown at all.
            if (ShowGlossEverywhereOption)
            {
                UpdateApplyEverywhereMenuOption();
            }

            // Measurement waits for idle time so the new document has been laid out before its
            // body height is read.
            htmlEditor.Perform(() => ProgressUtils.InvokeLaterOnIdle(UpdateSize));
        }

        private string GeneratePopupHtml()
        {
            var sb = new StringBuilder();
            RubyInfo ruby = scrText.RubyGlossing.GetRuby(baseText);

            sb.Append("<html>");
            sb.Append("<head><style type=\"text/css\">").Append(Css).Append("</style></head>")
                .Append("<body><table id='glosses'>");
            if (ruby != null)
            {
                // Each row links to "selectMeaning:" with the meaning's OriginalIndex, not its row
                // position, so the reported index matches the project's own order. The glosses are
                // joined with ':' and HTML-encoded. Rows are numbered i + 1 for the digit
                // shortcuts.
                orderedMeanings = scrText.RubyGlossing.GetMeaningsByCount(ruby.BaseText).ToArray();

                for (int i = 0; i < orderedMeanings.Length; i++)
                {
                    string tooltip = string.Format(glossToolTipStr, orderedMeanings[i].OccursCount);
                    sb.Append($"<tr><td lang='{scrText.Settings.LanguageID.Id}' title='{tooltip}'><a href='selectMeaning:{orderedMeanings[i].OriginalIndex}'>" +
                        $"<div class='fill'>{System.Net.WebUtility.HtmlEncode(String.Join(":", orderedMeanings[i].Meaning.Glosses))}</div></a></td><td>{i + 1}</td>");

                    //suppressing delete gloss capability if the gloss is being used in a project which is version controlled or is admin/consult
                    if (orderedMeanings[i].Meaning.IsReadOnly || (!scrText.Permissions.AmAdministrator && !scrText.Permissions.AmConsultant))
                    {
                        sb.Append("<td>&#160;</td>");
                    }
                    else
                    {
                        sb.Append($"<td class='trashCan'><a href='deleteMeaning:{orderedMeanings[i].OriginalIndex}'><div class='icon'>&#160;</div></a></td>");
                    }

                    sb.Append("</tr>");
                }
            }
            else
            {
                orderedMeanings = null;
            }

            // The gloss passed in counts as new when there is no ruby entry or no meaning has
            // exactly that text.
            bool isNew = ruby == null || !ruby.Meanings.Exists(m => m.Text == existingGloss);

            // construct replacement colon text
            string replacementFirstVal;
            // Prefills the input. A one-character base text gets the passed gloss if it is new,
            // else nothing. A longer base text gets the new gloss, or a guessed one when that is
            // empty. For a known gloss it gets one colon between each pair of characters, e.g.
            // "::" for three characters.
            if (baseText.Length == 1)
            {
                replacementFirstVal = isNew ? existingGloss : "";
            }
            else if (isNew)
            {
                replacementFirstVal = !string.IsNullOrEmpty(existingGloss)
                    ? existingGloss
                    : scrText.RubyGlossing.GuessGloss(baseText);
            }
            else
            {
                replacementFirstVal = new string(':', baseText.Length - 1);
            }

            // defaults
            sb.Append("<tr><td><input lang='" + scrText.Settings.LanguageID.Id + "' placeholder='" +
                newGlossStr + "' type='text' name='gloss' id='gloss' maxlength='30' onkeyup='detectNewRubyMeaning(event)' value='" +
                System.Net.WebUtility.HtmlEncode(replacementFirstVal) + "'/><a href='new:meaning' id='new:meaning'></a><a href='glossText:changed' id='glosstext:changed'></a></td>");
            // The input row is numbered 0 to match the 0 key, which moves focus into the input.
            sb.Append("<td>0</td><td class='help'><a href='help:ruby' title='" + helpTooltipStr +
                "'><div class='icon'>&#160;</div></a></td></tr>");
            // When collapsed, only an expand row is added inside the glosses table and the command
            // table is left out entirely.
            if (isCommandRegionCollapsed)
            {
                sb.Append("<tr><td colspan='3'><a href='expand:commands'><div class='expand'>&#160;</div></a></td></tr>");
            }

            sb.Append("</table>");

            if (!isCommandRegionCollapsed)
            {
                sb.Append("<div class='space'>&#160;</div>");
                sb.Append("<table id='command'>");

                if (ShowGlossEverywhereOption)
                {
                    sb.Append("<tr><td colspan='3' id='applyall'></td></tr>");
                }

                // The "never gloss" command is offered unless the entry's status is already
                // NeverGloss.
                if (ruby == null || ruby.Status != MeaningStatusType.NeverGloss)
                {
                    sb.Append("<tr><td colspan='3'><a href='neverGloss:ruby'><div class='fill'>" +
                        neverGlossStr + "</div></a></td></tr>");
                }

                sb.Append("<tr><td><a href='next:ruby'><div class='fill'>" +
                    nextIssueStr + "</div></a></td><td>" + nextIssueShortCutStr + "</td><td>&#160;</td></tr>");
                sb.Append("<tr><td><a href='previous:ruby'><div class='fill'>" +
                    previousIssueStr + "</div></a></td><td>" + previousIssueShortCutStr + "</td><td>&#160;</td></tr>");
                if (canExpandRubyRight)
                {
                    sb.Append("<tr><td><a href='selectMore:ruby'><div class='fill'>" +
                        selectMoreStr + "</div></a></td><td>" + selectMoreShortCutStr + "</td><td>&#160;</td></tr>");
                }
                else
                {
                    // Without room to extend to the right, the command is shown as plain disabled
                    // text with no link, so it cannot be clicked.
                    sb.Append("<tr><td><div class='disabled'>" +
                        selectMoreStr + "</div></td><td>" + selectMoreShortCutStr + "</td><td>&#160;</td></tr>");
                }

                // Selecting less needs at least two characters, so the row is left out for a
                // single character.
                if (baseText.Length > 1)
                {
                    sb.Append("<tr><td><a href='selectLess:ruby'><div class='fill'>" +
                        selectLessStr + "</div></a></td><td>" + selectLessShortCutStr + "</td><td>&#160;</td></tr>");
                }

                sb.Append("<tr><td><a href='approveVerse:ruby'><div class='fill'>" +
                    approveVerseStr + "</div></a></td><td>" + approveVerseShortCutStr + "</td><td>&#160;</td></tr>");
                sb.Append("<tr><td><a href='approveChapter:ruby'><div class='fill'>" +
                    approveChapterStr + "</div></a></td><td></td><td>&#160;</td></tr>");

                // "Remove gloss" is left out when the shown gloss is a guess.
                if (!isGuess)
                {
                    sb.Append("<tr><td><a href='removeGloss:ruby'><div class='fill'>" +
                        removeGlossStr + "</div></a></td><td>" + removeGlossShortCutStr + "</td><td>&#160;</td></tr>");
                }

                sb.Append("<tr><td colspan='3'><a href='collapse:commands'><div class='collapse'>" +
                    "&#160;</div>&#160;</a></td></tr></table>");
            }

            // javascript
            sb.AppendLine("<script type='text/javascript'>");
            // The script is placed at the end of the body so it runs after all elements above it
            // exist.
            sb.Append(JavaScript);
            sb.AppendLine("</script>");

            sb.Append("</body></html>");

            return sb.ToString();
        }

        private void UpdateApplyEverywhereMenuOption()
        {
            htmlEditor.Perform(() =>
            {
                // The cell exists only when the option is shown and the command region is
                // expanded, so the null check covers both cases.
                if (ApplyGlossEverywhereElement != null)
                {
                    ApplyGlossEverywhereElement.innerHTML = GetApplyEverywhereHtml();
                }
            });
        }

        private string GetApplyEverywhereHtml()
        {
            // Compares the meaning count with 1 or 0 (whether the input has anything besides
            // colons and whitespace), and enables the link only when they differ. No meanings with
            // text typed, or one meaning with an empty input, gives a link. No meanings with an
            // empty input, or one meaning with text typed, gives disabled text.
            var hasNewGloss = scrText.RubyGlossing.MeaningCount(baseText) ==
                              (!string.IsNullOrWhiteSpace(InputElement.value.Trim(':')) ? 1 : 0);

            return !hasNewGloss
                ? "<a href='applyToAll:ruby'><div class='fill'>" + applyAllStr + "</div></a>"
                : "<div class='disabled fill'>" + applyAllStr + "</div>";
        }
    }
}
