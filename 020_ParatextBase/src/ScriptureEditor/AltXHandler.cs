using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Adaptor;
using NetLoc;
using quavitra;
using quavitra.Extensions;
using Paratext.Base.AutoReplace;
using Paratext.FormattedEditor;
using UnicodeHelper;
using PtxUtils;
using PtxUtils.Progress;
using PtxUtils.Text;

namespace Paratext.Base.ScriptureEditor
{
    /// <summary>
    /// Simplifies entering Unicode characters by their hexadecimal value. Pressing Alt-X
    /// when the IP follows 8 or 4 hex characters replaces them with the character for
    /// that value. Otherwise, the character before the IP is replaced by its hex value.
    /// Surrogate values are not converted. Input is case insensitive.
    /// </summary>
    public abstract class AltXHandler
    {
        /// <summary>
        /// SelectionStart and Text must describe the same string, since positions are used as
        /// indexes into Text.
        /// </summary>
        protected abstract int SelectionStart { get; }
        protected abstract string Text { get; set; }

        protected abstract void SetIpLocation(int newPos);

        /// <summary>
        /// Throws on an empty list. Each handler stays alive through its event subscription on the
        /// control, so the return values can be dropped.
        /// </summary>
        public static void Handle(params Control[] controls)
        {
            if (controls.Length == 0)
                throw new ArgumentException("You must specify at least one control to handle");
            foreach (Control c in controls)
                Handle(c);
        }

        public static AltXHandler Handle(Control ctrl)
        {
            AltXHandler handler;
            var textBox = ctrl as HtmlTextBox;
            if (textBox != null)
            {
                handler = new HtmlTextBoxAltXHandler(textBox);
            }
            else if (ctrl is TextBox)
            {
                handler = new TextBoxAltXHandler((TextBox)ctrl);
            }
            else if (ctrl is ComboBox)
            {
                handler = new ComboBoxAltXHandler((ComboBox)ctrl);
            }
            else if (ctrl is HtmlEditableComboBox)
            {
                handler = new HtmlEditableComboBoxAltXHandler((HtmlEditableComboBox)ctrl);
            }
            else if (ctrl is FormattedEditorControl)
            {
                handler = new HtmlEditorAdaptorAltXHandler(((FormattedEditorControl)ctrl).HtmlEditor, ctrl);
            }
            else if (ctrl is XmlDisplayControl)
            {
                handler = new HtmlEditorAdaptorAltXHandler(((XmlDisplayControl)ctrl).HtmlEditor, ctrl);
            }
            else if (ctrl is HtmlEditorAdaptor)
            {
                handler = new HtmlEditorAdaptorAltXHandler((HtmlEditorAdaptor)ctrl, ctrl);
            }
            else
            {
                // Any other control type is rejected rather than silently ignored.
                throw new ArgumentException("ctrl is not a type that the AltXHandler is able to handle");
            }

            return handler;
        }

        /// <summary>
        /// Replaces the hex characters (4 or 8) before the selection start with the character
        /// they represent.
        /// </summary>
        /// <returns>the new text, an empty string if the 4 hex characters denote a surrogate,
        /// or null if no replacement can be made</returns>
        internal static string ReplaceHexCharsWithCharacter(int hexChars, string text, int selStart)
        {
            // Only 4- or 8-digit codes are accepted; any other count is a caller error.
            if (hexChars != 4 && hexChars != 8)
                throw new ArgumentException("hexChars count must be either 4 or 8.");

            // Fewer than 4 characters before the selection can never hold a code.
            if (selStart < 4)
                return null;

            try
            {
                // With fewer than 8 characters available the 4-digit parse runs instead; for
                // hexChars 8 the negative Substring start then throws and null is returned.
                if (selStart >= 8 && hexChars == 8)
                {
                    UCodepoint codepoint = UCodepoint.FromHexStr(text.Substring(selStart - 8, 8), false);
                    // A surrogate value gives null here, so the caller goes on to try 4 digits.
                    if (UCodepoint.IsSurrogate(codepoint))
                        return null;
                    return text.Substring(0, selStart - hexChars) + codepoint.ToString() + text.Substring(selStart);
                }

                // Four hex digits always fit in a char (at most 0xFFFF). Case is ignored, e.g.
                // "xy00e9" with selStart 6 becomes "xyé".
                char ch = (char)int.Parse(text.Substring(selStart - 4, 4), NumberStyles.AllowHexSpecifier);
                if (char.IsSurrogate(ch))
                    return string.Empty;
                return text.Substring(0, selStart - hexChars) + ch.ToString() + text.Substring(selStart);
            }
            catch (ArgumentException)
            {
                return null;
            }
            catch (FormatException)
            {
                return null;
            }
        }

        /// <summary>
        /// Button click method to toggle the selected text between the hex value & the
        /// character associated with that hex value
        /// </summary>
        public virtual void ToggleHexValue()
        {
            int selStart = SelectionStart;
            string text = Text;
            // Does nothing when the text ends with a line break.
            if (StringUtils.EndsWith(text, '\r') || StringUtils.EndsWith(text, '\n'))
                return;

            string newText;
            // Eight digits are tried first, so "0001F600" becomes one character instead of only
            // "F600" being converted.
            if (selStart >= 8 && (newText = ReplaceHexCharsWithCharacter(8, text, selStart)) != null)
            {
                if (string.IsNullOrEmpty(newText))
                    return;
                Text = newText;
                // selStart - 8 + 2 puts the IP after a character stored as two UTF-16 units.
                SetIpLocation(selStart - 6);
                return;
            }

            if (selStart >= 4 && (newText = ReplaceHexCharsWithCharacter(4, text, selStart)) != null)
            {
                if (string.IsNullOrEmpty(newText))
                    return;
                Text = newText;
                // selStart - 4 + 1 puts the IP just after the single new character.
                SetIpLocation(selStart - 3);
                return;
            }

            // No code before the IP, so the character before it is turned into its hex value
            // instead.
            string hexValue = HexValueAtSelection;
            if (string.IsNullOrEmpty(hexValue))
                return;
            // charLength is 2 for a surrogate pair and 1 otherwise, so both units of a pair are
            // replaced. E.g. "A" at selStart 5 becomes "0041" and the IP moves to 8.
            int charLength = char.ConvertFromUtf32(int.Parse(hexValue, NumberStyles.HexNumber)).Length;
            Text = text.Substring(0, selStart - charLength) + hexValue + text.Substring(selStart);
            SetIpLocation(selStart + hexValue.Length - charLength);
        }

        private void HandleKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.X && e.Modifiers == Keys.Alt)
            {
                // SuppressKeyPress stops the x from also being typed.
                e.SuppressKeyPress = true;
                ToggleHexValue();
            }
        }

        /// <summary>
        /// The hex value of the character just before the selection start.
        /// </summary>
        protected string HexValueAtSelection
        {
            get
            {
                int selStart = SelectionStart;
                string text = Text;
                // Empty when nothing precedes the IP or the position is past the end of the text.
                if (selStart < 1 || selStart > text.Length)
                    return "";
                char ch = text[selStart - 1];
                // A BMP character gives four upper-case digits, e.g. 'é' gives "00E9".
                if (!char.IsLowSurrogate(ch))
                    return string.Format("{0:X4}", (int)ch);
                // A low surrogate at the very start has no high surrogate to pair with.
                if (selStart < 2)
                    return "";
                int codepoint = char.ConvertToUtf32(text[selStart - 2], ch);
                // Supplementary characters give eight digits, e.g. U+1F600 gives "0001F600", which
                // the 8-digit path turns back into the character.
                return string.Format("{0,8:X8}", codepoint);
            }
        }

        private sealed class TextBoxAltXHandler : AltXHandler
        {
            private readonly TextBox textBox;

            public TextBoxAltXHandler(TextBox textBox)
            {
                this.textBox = textBox;
                textBox.KeyDown += (s, e) => HandleKeyDown(e);
            }

            protected override int SelectionStart
            {
                get { return textBox.SelectionStart; }
            }

            protected override string Text
            {
                get { return textBox.Text; }
                set { textBox.Text = value; }
            }

            protected override void SetIpLocation(int newPos)
            {
                textBox.Select(newPos, 0);
                // The scroll is needed when working with XFRM footnote boxes.
                textBox.ScrollToCaret();
            }
        }

        private sealed class ComboBoxAltXHandler : AltXHandler
        {
            private readonly ComboBox comboBox;

            public ComboBoxAltXHandler(ComboBox comboBox)
            {
                this.comboBox = comboBox;
                comboBox.KeyDown += (s, e) => HandleKeyDown(e);
            }

            protected override int SelectionStart
            {
                get { return comboBox.SelectionStart; }
            }

            protected override string Text
            {
                get { return comboBox.Text; }
                set { comboBox.Text = value; }
            }

            protected override void SetIpLocation(int newPos)
            {
                // Needed for control-c control-v to work for a regular editable ComboBox.
                comboBox.Select(newPos, 0);
            }
        }

        private sealed class HtmlTextBoxAltXHandler : AltXHandler
        {
            private readonly HtmlTextBox textBox;

            public HtmlTextBoxAltXHandler(HtmlTextBox textBox)
            {
                this.textBox = textBox;
                // The control raises AltXDown itself, so no key test is needed here.
                textBox.AltXDown += (s, e) => ToggleHexValue();
            }

            protected override int SelectionStart
            {
                get { return textBox.SelectionStart; }
            }

            protected override string Text
            {
                get { return textBox.Text; }
                set { textBox.Text = value; }
            }

            protected override void SetIpLocation(int newPos)
            {
                textBox.Select(newPos, 0);
                // The scroll is needed when working with XFRM footnote boxes.
                textBox.ScrollToCaret();
            }
        }

        private sealed class HtmlEditableComboBoxAltXHandler : AltXHandler
        {
            private readonly HtmlEditableComboBox comboBox;

            public HtmlEditableComboBoxAltXHandler(HtmlEditableComboBox comboBox)
            {
                this.comboBox = comboBox;
                comboBox.AltXDown += (s, e) => ToggleHexValue();
            }

            protected override int SelectionStart
            {
                get { return comboBox.SelectionStart; }
            }

            protected override string Text
            {
                get { return comboBox.Text; }
                set
                {
                    // Sets the text without rebuilding the combo's list of options.
                    comboBox.SetTextWithOutChangingComboOptions(value);
                }
            }

            protected override void SetIpLocation(int newPos)
            {
                // Needed for control-c control-v to work for a regular editable HtmlEditableComboBox.
                comboBox.Select(newPos, 0);
            }
        }

        private sealed class HtmlEditorAdaptorAltXHandler : AltXHandler, IHTMLEditDesigner
        {
            private readonly IHtmlEditorAdaptor editorControl;
            private readonly FormattedEditorControl editableCtrl;
            private int lastTextLength;

            public HtmlEditorAdaptorAltXHandler(IHtmlEditorAdaptor editorControl, Control ctrl)
            {
                this.editorControl = editorControl;
                // Alt+X is only intercepted once the document is complete and this object is
                // registered as its edit designer.
                editorControl.ReadyStateChanged += editorControl_ReadyStateChanged;
                editableCtrl = ctrl as FormattedEditorControl;
            }

            private void editorControl_ReadyStateChanged(object sender, ReadyStateChangedEventArgs e)
            {
                if ("complete".Equals(e.ReadyState))
                    editorControl.SetEditDesigner(this);
            }

            /// <summary>
            /// Because Text is only this short range, SelectionStart equals Text.Length. E.g. an
            /// 8-character range gives selStart 8, so the whole range is read as the code.
            /// </summary>
            protected override int SelectionStart
            {
                // Ideally, SelectionStart would be the number of characters from the start of
                // the document to the start of the selection. Since inserting invisible characters
                // into the middle of a input control caused problems, this is only finding the
                // length of the selection and not the location of the selection in the document.
                get
                {
                    var rng = GetRangeSelection();
                    return rng == null ? 0 : rng.Length();
                }
            }

            protected override string Text
            {
                // Only works on selected text.
                get
                {
                    IHTMLTxtRange rng = GetRangeSelection();
                    return (rng == null) ? "" : rng.text ?? "";
                }
                set
                {
                    var rng = GetRangeSelection();
                    if (rng == null)
                        return;
                    // Writing text replaces the range's content; select() then makes the range the
                    // visible selection.
                    rng.text = value;
                    lastTextLength = value.Length;
                    rng.select();
                }
            }

            protected override void SetIpLocation(int newPos)
            {
                // Unfortunately, we cannot select a new position.
                // There seems to be a problem eith text insertion at the specified location
                // (TE-6596). Although the string is inserted, it does not seem to register; anything
                // thrown in later overwrites the previously entered information.
                var ipRange = GetHtmlInputElementRange();
                if (ipRange == null)
                    return;
                // The replaced text ends at the end of the input element, so move back from there
                // to newPos within that text.
                ipRange.collapse(false);
                ipRange.move("character", newPos - lastTextLength);
                ipRange.select();
            }

            public override void ToggleHexValue()
            {
                // Edits only when the control can be edited and its lock is held, or when it is
                // not a FormattedEditorControl; otherwise the value is only shown.
                if (editableCtrl == null || (editableCtrl.UserCanEdit && editableCtrl.LockHeld))
                {
                    base.ToggleHexValue();
                    // Reformatting is put off by 500 ms rather than done for each toggle.
                    editableCtrl?.ReformatLater(500);
                }
                else
                {
                    // This read-only editor should display codepoint information in a popup
                    Point popupLocation = editableCtrl.HtmlEditor.SelectionScreenLocation;
                    // Point.Empty is taken to mean there is no on-screen selection, so no popup is
                    // shown.
                    if (popupLocation != Point.Empty)
                    {
                        var hexValue = HexValueAtSelection;
                        if (string.IsNullOrEmpty(hexValue))
                            return;
                        var popup = new ToolStripDropDown();
                        var lbl = new ToolStripLabel(hexValue);
                        lbl.AutoSize = false;
                        lbl.Height = 25;
                        lbl.Width = 45;
                        lbl.TextAlign = ContentAlignment.MiddleLeft;
                        lbl.AutoSize = true;
                        popup.Items.Add(lbl);
                        ProgressUtils.InvokeLaterOnUIThread(() => popup.Show(popupLocation.X + 5, popupLocation.Y));
                    }
                }
            }

            /// <summary>
            /// When the numeric text is selected, shift the end Start & End TextRanges (the -8).
            /// The code then returns a HTMLTextRange corresponding to the current selection.
            /// </summary>
            /// <returns>the html text range representing the selected text</returns>
            private IHTMLTxtRange GetRangeSelection()
            {
                var ipRange = GetHtmlInputElementRange();
                // If in an html input box, use it.
                if (ipRange != null)
                {
                    // The range is collapsed to its end and stretched back 8 characters, the most
                    // any code needs.
                    ipRange.collapse(false);
                    ipRange.moveStart("character", -8);
                    return ipRange;
                }

                var rangeSelection = HtmlUtilities.GetSelection(editorControl.HtmlDocument2);
                if (rangeSelection == null)
                    return null;

                // If the selection is positioned after an annotation corresponding to an autoReplace
                // or autoCorrect process, use the point between the annotation and the character pressed.
                ipRange = GetWhitespaceAnnotationRange();
                if (ipRange != null)
                {
                    ipRange.collapse(false);
                    ipRange.moveStart("character", -1);
                    return ipRange;
                }

                rangeSelection.collapse(false);
                // Otherwise the range reaches back up to 8 characters from the IP.
                HtmlUtilities.MakeRangeInsideSameParentElement(rangeSelection, -8, false);
                return rangeSelection;
            }

            private IHTMLTxtRange GetHtmlInputElementRange()
            {
                var ip = editorControl.HtmlDocument2?.GetActiveElement();
                if (ip != null && ip.IsInput())
                    return ((IHTMLInputElement)ip).createTextRange();
                return null;
            }

            /// <summary>
            /// The last record in the USFM stream may be an annotation that documents a
            /// character change for the last inserted character. We need to continue to
            /// support the number lookup for these kinds of characters.
            /// We may ultimately decide that this requirement is buggy and removes functionality
            /// we want ... but we're being consistent with the existing behavior.
            /// </summary>
            /// <returns>the range produced from an autoreplace or autocorrect annotation</returns>
            private IHTMLTxtRange GetWhitespaceAnnotationRange()
            {
                var rangeSelection = HtmlUtilities.GetSelection(editorControl.HtmlDocument2);
                // Only called after GetRangeSelection has found a non-null selection.
                rangeSelection.collapse(false);
                rangeSelection.moveStart("character", -1);

                var parentElem = rangeSelection.parentElement();
                // Only classed elements whose text is 1 or 2 UTF-16 units, one character or one
                // surrogate pair, are considered.
                if (parentElem == null || parentElem.InnerText.Length < 1 || parentElem.InnerText.Length > 2 || String.IsNullOrEmpty(parentElem.className))
                    return null;

                var tchar = UCodepoint.ReadFromStr(parentElem.InnerText, 0);
                // we don't care about the left context since we're just displaying.
                if (String.Equals(parentElem.tagName, "span", StringComparison.OrdinalIgnoreCase)
                    && parentElem.className.StartsWith("annot_autoReplace", true, CultureInfo.InvariantCulture))
                {
                    if (tchar.IsInvisibleCharOrWhitespace() ||
                        tchar.IsNonPrintingCharacter())
                    {
                        return rangeSelection;
                    }
                }
                return null;
            }

            [SuppressMessage("Gendarme.Rules.Design.Generic", "IEventHandlerRule",
                Justification = "unused events")]
            public int PreHandleEvent(int inEvtDispId, IHTMLEventObj pIEventObj)
            {
                return 1;
            }

            [SuppressMessage("Gendarme.Rules.Design.Generic", "IEventHandlerRule",
                Justification = "unused events")]
            public int PostHandleEvent(int inEvtDispId, IHTMLEventObj pIEventObj)
            {
                return 1;
            }

            [SuppressMessage("Gendarme.Rules.Design.Generic", "IEventHandlerRule",
                Justification = "unused events")]
            [SuppressMessage("Gendarme.Rules.Maintainability", "AvoidComplexMethodsRule",
                Justification = "unused events")]
            public int TranslateAccelerator(int inEvtDispId, IHTMLEventObj pIEventObj)
            {
                // 0x58 is the virtual key code of X. Ctrl is excluded because AltGr arrives as
                // Ctrl+Alt and must still type normally.
                if (pIEventObj.EventType == "keydown" && !pIEventObj.CtrlKey
                    && pIEventObj.AltKey && pIEventObj.keyCode == 0x58)
                {
                    ToggleHexValue();
                    // Returning 0 marks the key as handled so the editor does not process it
                    // further.
                    return 0; // FormattedEditorControl has lots of handling for keyboard events.
                }
                return 1;
            }

            [SuppressMessage("Gendarme.Rules.Design.Generic", "IEventHandlerRule",
                Justification = "unused events")]
            public int PostEditorEventNotify(int inEvtDispId, IHTMLEventObj pIEventObj)
            {
                return 1;
            }
        }
    }
}
