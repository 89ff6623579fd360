/*
 * A WinForms search text box with a search icon inside its left edge and a clear button inside its
 * right edge. The text always keeps at least paddingLength leading spaces so nothing is drawn
 * under the icon: OnTextChanged restores the spaces, and HandleKeyDown stops the caret from moving
 * into them. Each keystroke restarts a 500 ms timer. SimpleSearch is raised when that timer ticks,
 * when Enter is pressed, or when focus is lost while the timer is still pending.
 * AdvancedSearchStarted swaps the text for a fixed message and makes the box read-only, and
 * UpdateControlsVisibility applies that state through the theme extender.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Paratext.SubsystemInterfaces;
using PtxUtils;

namespace HelpEditor
{
    public class HelpEditorSearchTextBox : TextBox
    {
        #region Win32 API

        /// <summary>
        /// Win32 edit-control message; in the constructor, wParam 2 selects the right margin and
        /// the high word of lParam sets it to 16 pixels, so text stays clear of the 16-pixel clear
        /// button.
        /// </summary>
        private const int EM_SETMARGINS = 0xD3;

        [DllImport("user32.dll")]
        private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wp, IntPtr lp);

        #endregion

        private PictureBox searchPictureBox;
        private Button clearSearchButton;
        private IThemeExtender themeExtender;
        private bool advancedSearchMode;
        /// <summary>
        /// Number of leading whitespace characters kept in front of the real text; caret positions
        /// below this value sit under the icon.
        /// </summary>
        private const int paddingLength = 7;
        private const string advancedSearchMessage = "Complex filter in use";
        public event EventHandler SearchCleared;
        public event EventHandler SimpleSearch;

        /// <summary>
        /// Restarted by every key press while the box is editable, so SimpleSearch fires once, 500
        /// ms after the last key.
        /// </summary>
        private readonly Timer simpleSearchTimer = new Timer();

        public HelpEditorSearchTextBox()
        {
            clearSearchButton = new Button
            {
                Anchor = AnchorStyles.Top | AnchorStyles.Right,
                Size = new Size(16, 16),
                TabIndex = 0,
                TabStop = false,
                FlatStyle = FlatStyle.Flat,
                Text = ""
            };
            clearSearchButton.FlatAppearance.BorderSize = 0;
            clearSearchButton.Cursor = Cursors.Arrow; // Override parent TextBox IBeam
            clearSearchButton.MouseEnter += clearSearchButton_MouseEnter;
            clearSearchButton.MouseLeave += clearSearchButton_MouseLeave;

            // Uses the default width at construction time; the right anchor then keeps the button
            // at the right edge as the box is resized.
            clearSearchButton.Left = Width - clearSearchButton.Size.Width - 4;
            clearSearchButton.Top = 2;
            Controls.Add(clearSearchButton);
            clearSearchButton.Click += clearSearchButton_OnClick;

            simpleSearchTimer.Interval = 500;
            simpleSearchTimer.Tick += simpleSearchTimer_Tick;

            searchPictureBox = new PictureBox
            {
                Anchor = AnchorStyles.Top | AnchorStyles.Left,
                Size = new Size(16, 16),
                TabIndex = 0,
                TabStop = false,
                Left = 2,
                Top = 0,
                Visible = true
            };

            themeExtender = DependencyLookup.Get<IThemeExtender>();
            if (themeExtender != null)
            {
                themeExtender.EndInit();
                themeExtender.SetThemeBackColor(clearSearchButton, "background_white");
                themeExtender.SetThemeImage(clearSearchButton, "close");
                themeExtender.SetThemeBackColor(searchPictureBox, "background_white");
                themeExtender.SetThemeImage(searchPictureBox, "search");
            }

            // Setting a non-empty value runs OnTextChanged, which pads the single space out to
            // paddingLength spaces.
            Text = " ";
            Controls.Add(searchPictureBox);

            KeyDown += HandleKeyDown;

            SendMessage(Handle, EM_SETMARGINS, (IntPtr)2, (IntPtr)(16 << 16));

            UpdateControlsVisibility();
        }

        /// <summary>
        /// Trimming removes the padding that OnTextChanged always adds before the message.
        /// </summary>
        public bool IsAdvancedSearch => Text.Trim() == advancedSearchMessage;

        [Browsable(true)]
        public void AdvancedSearchStarted()
        {
            // Text is assigned before advancedSearchMode changes, so the UpdateControlsVisibility
            // call inside OnTextChanged still sees the old mode; the call below applies the new
            // one.
            Text = advancedSearchMessage;
            advancedSearchMode = true;
            UpdateControlsVisibility();
        }

        [Browsable(true)]
        public void PerformSearch(string searchTerm)
        {
            Text = searchTerm;
            advancedSearchMode = false;
            UpdateControlsVisibility();
            // Raises SimpleSearch at once and stops any pending timer.
            RunSimpleSearch();
        }

        [Browsable(true)]
        public void Clear()
        {
            // OnTextChanged turns the empty text into paddingLength spaces, so the caret can then
            // be placed right after them.
            Text = "";
            advancedSearchMode = false;
            // Set cursor after "search icon padding"
            SelectionLength = 0;
            SelectionStart = paddingLength;
        }

        protected override void OnTextChanged(EventArgs e)
        {
            // Don't allow text to go under search icon
            if (Text.TakeWhile(char.IsWhiteSpace).Count() >= paddingLength && SelectionStart < paddingLength)
            {
                // Example: typing a space at caret position 3 inside the seven-space padding gives
                // eight leading spaces with the caret at 4, so the caret jumps to 8.
                SelectionStart = paddingLength+1;
            }

            base.OnTextChanged(e);

            // Prevent whitespace at start of text being removed unexpectedly, which can happen
            // when pasting within the editor. We need enough whitespace at the start of the
            // text to mask the width of the search icon.
            if (Text.TakeWhile(char.IsWhiteSpace).Count() < paddingLength)
            {
                string padding = "";
                // Example: pasting leaves "abc" with no leading whitespace, so seven spaces are
                // prepended. Setting Text re-enters this method, which then finds enough padding
                // and adds nothing.
                padding = padding.PadLeft(paddingLength - Text.TakeWhile(char.IsWhiteSpace).Count());
                Text = padding + Text;
                SelectionLength = 0;
                if (string.IsNullOrWhiteSpace(Text))
                {
                    // Whitespace-only text, such as after Clear, puts the caret just after the
                    // padding.
                    SelectionStart = paddingLength;
                }
            }

            UpdateControlsVisibility();
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);

            UpdateControlsVisibility();
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);

            UpdateControlsVisibility();

            // A running timer means keys were pressed since the last search, so the search runs
            // now instead of being lost.
            if (simpleSearchTimer.Enabled)
            {
                RunSimpleSearch();
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The timer is stopped on both dispose paths but is disposed only when disposing is
            // true.
            if (simpleSearchTimer != null)
            {
                simpleSearchTimer.Stop();
                if (disposing) { simpleSearchTimer.Dispose(); }
            }
            base.Dispose(disposing);
        }

        private void clearSearchButton_OnClick(object sender, EventArgs e)
        {
            Clear();
            // Put cursor back in search box.
            Focus();
            // Reset search result list.
            SearchCleared?.Invoke(this, EventArgs.Empty);
        }

        private void clearSearchButton_MouseEnter(object sender, EventArgs e)
        {
            // Does nothing when no themeExtender was found.
            themeExtender?.SetThemeImage(clearSearchButton, "close_mouseover");
        }

        private void clearSearchButton_MouseLeave(object sender, EventArgs e)
        {
            themeExtender?.SetThemeImage(clearSearchButton, "close");
        }

        private void HandleKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                // start an immediate search
                RunSimpleSearch();
                // Returning here skips the timer restart below, so the immediate search is not
                // repeated 500 ms later.
                return;
            }

            if (e.KeyCode == Keys.Left || e.KeyCode == Keys.Back)
            {
                // Don't allow user-initiated go under search icon.
                if (SelectionStart < paddingLength)
                {
                    e.SuppressKeyPress = true;
                    return;
                }
            }

            if (e.KeyCode == Keys.Home)
            {
                if (e.Shift)
                {
                    var cursorPosition = SelectionStart;
                    // Extend highlighting to be between start and first character after padding
                    SelectionStart = paddingLength;
                    // Example: the caret at 12 gives a selection from 7 of length 5; a caret
                    // inside the padding gives length 0.
                    SelectionLength = Math.Max(0, cursorPosition - SelectionStart);
                }
                else
                {
                    // Put cursor after padding
                    SelectionStart = paddingLength;
                    SelectionLength = 0;
                }
                e.SuppressKeyPress = true;
                return;
            }

            // In advanced mode the box is read-only, so keys do not schedule a search; any other
            // key, including arrows, restarts the timer.
            if (!ReadOnly)
            {
                simpleSearchTimer.Stop();
                simpleSearchTimer.Start();
            }
        }

        private void UpdateControlsVisibility()
        {
            // Without a theme extender the clear button is never hidden and advanced mode never
            // sets ReadOnly.
            if (themeExtender == null)
                return;

            // Whitespace-only text counts as empty because the padding is always present.
            if (string.IsNullOrWhiteSpace(Text))
            {
                clearSearchButton.Visible = false;
            }
            else
            {
                clearSearchButton.Visible = true;
            }

            if (advancedSearchMode)
            {
                // Read-only blocks typing and, through HandleKeyDown, stops keys from restarting
                // the timer.
                ReadOnly = true;
                TabStop = false;
                themeExtender.SetThemeBackColor(this, "background_control");
                themeExtender.SetThemeForeColor(this, "text_dimmed");
                themeExtender.SetThemeForeColor(searchPictureBox, "text_normal");
                themeExtender.SetThemeBackColor(searchPictureBox, "background_control");
                themeExtender.SetThemeForeColor(clearSearchButton, "text_normal");
                themeExtender.SetThemeBackColor(clearSearchButton, "background_control");
            }
            else
            {
                ReadOnly = false;
                TabStop = true;
                themeExtender.SetThemeBackColor(this, "background_white");
                themeExtender.SetThemeForeColor(this, "text_normal");
                themeExtender.SetThemeForeColor(searchPictureBox, "background_white");
                themeExtender.SetThemeBackColor(searchPictureBox, "background_white");
                themeExtender.SetThemeForeColor(clearSearchButton, "background_white");
                themeExtender.SetThemeBackColor(clearSearchButton, "background_white");
            }
        }

        private void RunSimpleSearch()
        {
            simpleSearchTimer.Stop();
            // The event arguments are null, so handlers must not read them.
            SimpleSearch?.Invoke(this, null);
        }

        private void simpleSearchTimer_Tick(object sender, EventArgs e)
        {
            // Because RunSimpleSearch stops the timer, each burst of typing produces a single
            // tick.
            RunSimpleSearch();
        }
    }
}
