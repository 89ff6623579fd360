using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Adaptor;
using Gecko;
using Gecko.DOM;
using Gecko.Interfaces;
using PtxUtils;
using PtxUtils.UI;

namespace quavitra
{
    /// <summary>
    /// This class is a singleton that remembers the last browser focused (if there has been one) and if the program
    /// has lost focus, the message filter makes sure the keyboard focus is returned to the last browser that had it.
    /// </summary>
    internal class GtkFocusFixerSingleton : IMessageFilter
    {
        private FirefoxHtmlEditor _focusedEditor;
        /// <summary>
        /// The control currently either focused or having focus stolen from it
        /// </summary>
        private Control _currentControl = null;
        /// <summary>
        /// Both times start at their default value, so the first WM_SETFOCUS or WM_ENTERIDLE always
        /// passes both 200 ms throttles.
        /// </summary>
        private DateTimeOffset _lastPosChanged;
        private DateTimeOffset _lastIdleCheck;
        // Number of ms to wait until after last WmWindowPosChanged event before doing idle processing
        private const int MinTimeBetweenIdleMS = 200;
        private const int MinTimeToIgnoreIdleProcessingAfterWmWindowPosChangedEventMS = 200;

        /// <summary>
        /// Reads a private field named has_focus through reflection. This is null when the running
        /// Control type has no such field, and setting it below would then throw.
        /// </summary>
        private static readonly FieldInfo hasFocusField = typeof(Control).GetField("has_focus", BindingFlags.NonPublic | BindingFlags.Instance);

        /// <summary>
        /// Constructed eagerly, so on non-Windows platforms the message filter is registered as
        /// soon as the class is first used.
        /// </summary>
        private static readonly GtkFocusFixerSingleton _singletonInstance = new GtkFocusFixerSingleton();
        /// <summary>
        /// In the non-active application case we need to ignore the click that causes the focus,
        /// </summary>
        private Control _controlClickedOnWhenFormInactive = null;
        /// <summary>
        /// When a dialog is created we need to keep track of if the app is active or not
        /// </summary>
        private bool _applicationActive = true;

        // The following list of controls are ones that have been tested and found not to respond badly
        // to the focus being stolen, in fact they usually won't have the focus stolen because they remove
        // it themselves on losing the focus - this is a nicer solution than forcing the focus back.
        // The list may need to be extended over time.
        private readonly string[] controlsThatRemoveFocus = new string[] {
            "Utilities.EnterTextBox",
            "Utilities.SafeComboBox",
            "Paratext.Base.ScriptureEditor.HtmlScrTextBox",
            "Paratext.Base.ScriptureEditor.SearchScrTextBox",
            "HelpSystem.GuideStepControl",
            "System.Windows.Forms.TextBox",
            "System.Windows.Forms.RadioButton",
            "System.Windows.Forms.ComboBox",
            "System.Windows.Forms.CheckBox",
            "System.Windows.Forms.DataGridView",
            "Paratext.Terms.BiblicalTermsGridControl",
            "System.Windows.Forms.ToolStripComboBox+ToolStripComboBoxControl",
            "System.Windows.Forms.ToolStripTextBox",
            "System.Windows.Forms.ToolStripTextBox+ToolStripTextBoxControl",
            "System.Windows.Forms.ListView",
            "System.Windows.Forms.DataGridViewTextBoxEditingControl",
            "Paratext.Base.ScrTextComboBox",
            // Next is the search combo
            "Paratext.Base.ScriptureEditor.ScrComboBox",
            "Paratext.Base.CommonForms.TextInputBoxForm.ScrTextBox",
            "System.Windows.Forms.Button",
            // This is the Biblical Terms Term Rendering Differences tab
            "Paratext.Terms.RenderingDifferences.TermRenderingDifferencesGridControl",
            "PtxUtils.UI.AeroTextBox"
        };

        /// <summary>
        /// Private constructor (to prevent compiler creating a default constructor)
        /// </summary>
        private GtkFocusFixerSingleton()
        {
            if (Xpcom.IsWindows)
                return;
            // Make sure we check for focus changes & start checking when the focus is not known.
            Application.AddMessageFilter(this);
        }
        public static GtkFocusFixerSingleton Get()
        {
            return _singletonInstance;
        }
        public void Remove(FirefoxHtmlEditor htmlEditor)
        {
            if (Xpcom.IsWindows)
                return;
            // We don't care what control is focused anymore since the control being focused has gone away.
            if (_focusedEditor == htmlEditor)
                _focusedEditor = null;
        }

        //Focus is on htmleditor (but the user hasn't started typing)
        public void RecordInputFocus(FirefoxHtmlEditor htmlEditor)
        {
            if (Xpcom.IsWindows)
                return;
            _focusedEditor = htmlEditor;
            // Recording also moves input focus into the editor straight away.
            _focusedEditor.SetInputFocus();
        }

        //Restore Keyboard focus to the last edit box that had it if, from Gecko's perspective, it lost it
        //Note: must be called when ScriptureEditor/GeckoFx app regains control (on App.Idle)
        //Also must be called to restore focus if Windows names away (alt+tab task switched to another app)
        // and then returns (alt+tab back)
        private void IdleCheckFocus()
        {
            if (Xpcom.IsWindows)
                return;
            if (_focusedEditor == null)
                return;
            bool fFocus = _focusedEditor.Focused;

            // We want to get the focus back to the FirefoxHtmlEditor if we had it there but now don't.
            // This can happen in selecting a browser by clicking on an adjacent window.
            if (!fFocus && _focusedEditor.HasInputFocus())
            {
                var formFocusedEditor = _focusedEditor.FindForm();
                var activeForm = Form.ActiveForm;
                if (formFocusedEditor != null
                    && (activeForm == formFocusedEditor
                    || (activeForm != null && activeForm.ActiveMdiChild == formFocusedEditor)))
                {
                    if (_focusedEditor.CanFocus)
                        _focusedEditor.Focus();
                }
                return;
            }

            // The opposite case: Windows Forms says the editor is focused, but it has lost input
            // focus.
            if (fFocus && !_focusedEditor.HasInputFocus())
            {
                // This handler returns 0 for every X error, so a BadWindow from XGetInputFocus
                // does not abort the process.
                NativeX11Methods.XErrorHandlerDelegate del = delegate (IntPtr display, IntPtr ThisCallerNeedsAllArgsJustBecauseICant, ref X11ErrorEvent bad) { return 0; };
                //To detect bad window (BadWindow will occur (and crash) if the destination terminates with the error BadWindow.)

                //remove before calling NativeX11Methods.XGetInputFocus
                NativeX11Methods.XSetErrorHandlerDelegate setErrorHandler = NativeX11Methods.XSetErrorHandler(del);
                // Get Xwindow focus
                IntPtr w;
                IntPtr display = NativeReplacements.MonoGetDisplayHandle();
                NativeX11Methods.RevertTo revertTo;
                NativeX11Methods.XGetInputFocus(display, out w, out revertTo);
                // Put the previous handler back and keep this one alive until native code is done with it.
                NativeX11Methods.XSetErrorHandler(setErrorHandler);
                GC.KeepAlive(del);
                // When the X focus window has no Mono handle, the window is closing, and
                // refocusing it could segfault.
                if (NativeReplacements.MonoGetHandleFromWindowHandle(w) == IntPtr.Zero)
                {
                    return; // the focused window has recently closed - don't want a seg fault!
                }

                //If get to here then focus was stolen so set it back
                RecordInputFocus(_focusedEditor);
            }
        }
        /// <summary>
        /// Returns <c>true</c> if the specified html editor has the input focus; <c>false</c> otherwise (there might
        /// still be a cursor in the box if and when focus returns).
        /// </summary>
        public static bool HasInputFocus(Adaptor.FirefoxHtmlEditor htmlEditor)
        {
            return htmlEditor.HasInputFocus();
        }
        /// <summary>
        /// Removes the focus from the html editor to prevent Gtk crash.
        /// Generally to only steal X Window focus (and redisplay the caret)
        /// it is necessary to say XSetInputFocus(display, w, RevertToNone, CurrentTime);
        /// </summary>
        private void RemoveInputFocus()
        {
            if (_focusedEditor == null)
                return;

            // Focus goes to the current control's X window. If there is none, a zero handle is
            // passed on to MonoGetX11Window.
            IntPtr blackholedWindow = _currentControl != null ? _currentControl.Handle : IntPtr.Zero;
            IntPtr display = NativeReplacements.MonoGetDisplayHandle();
            NativeX11Methods.XSetInputFocus(display, NativeReplacements.MonoGetX11Window(blackholedWindow),
                NativeX11Methods.RevertTo.PointerRoot, IntPtr.Zero);
            // Clearing the editor stops IdleCheckFocus from pulling focus back straight after it
            // was handed away.
            _focusedEditor = null; // prevent IdleCheckFocus doing anything stupid
        }


        #region IMessageFilter Members

        // This method is called by Windows whenever anything happens in the Program. It is defined as a method
        // of the IMessageFilter class which is Gecko's Application context. We can intercept some of the messages
        // and update the focus if we need to.
        bool IMessageFilter.PreFilterMessage(ref Message m)
        {
            if (Xpcom.IsWindows)
                throw new ApplicationException("Programmer error this code should not be used on Windows");

            switch (m.Msg)
            {
                // WParam is zero on deactivation. The message is swallowed only when the app
                // becomes active after a click that came in while it was inactive.
                case 6 /*WM_ACTIVATE*/:
                    // check for losing focus, because the focus will need to be reset in the window manager
                    _applicationActive = m.WParam != (IntPtr)0;
                    bool result = _applicationActive && _controlClickedOnWhenFormInactive != null;
                    _controlClickedOnWhenFormInactive = null;
                    return result;
                case 513 /*WM_LBUTTONDOWN*/:// left mouse button down
                    if (_applicationActive)
                        _controlClickedOnWhenFormInactive = null;
                    else
                        _controlClickedOnWhenFormInactive = Control.FromHandle(m.HWnd);
                    break;
            }
            // Everything below only matters while an editor holds recorded focus.
            if (_focusedEditor == null)
                return false;

            Control focusedControl = null;
            focusedControl = Control.FromHandle(NativeReplacements.GetFocus());

            switch (m.Msg)
            {
                case 71: // WmWindowPosChanged
                    _lastPosChanged = DateTime.Now;
                    break;
                case 7: // WM_SETFOCUS
                case 289: // WM_ENTERIDLE
                    // These are events which could give focus
                    if (focusedControl != null)
                    {
                        // Idle checks are skipped within 200 ms of a window move and spaced at
                        // least 200 ms apart. For example, a message 150 ms after
                        // WM_WINDOWPOSCHANGED does nothing.
                        if ((DateTime.Now - _lastPosChanged).TotalMilliseconds >= MinTimeToIgnoreIdleProcessingAfterWmWindowPosChangedEventMS)
                        {
                            if ((DateTime.Now - _lastIdleCheck).TotalMilliseconds >= MinTimeBetweenIdleMS)
                            {
                                _lastIdleCheck = DateTime.Now;
                                // The same control as last time means focus may have drifted from
                                // the editor. A new control means focus moved on purpose.
                                if (_currentControl == focusedControl)
                                {
                                    ErrorUtils.IgnoreErrors("minor focus problem on error", () => IdleCheckFocus());
                                }
                                else
                                {
                                    _currentControl = focusedControl;
                                    // For some reason if we check that IBus is still wanting to know about our InputContext
                                    // then calling IBus hard crashes.
                                    // However, moving focus to the htmleditor seems to solve the same problem.
                                    if (controlsThatRemoveFocus.Contains(_currentControl.GetType().ToString()))
                                    {
                                        // We have stolen Focus from someone else
                                        // So we need to set "has_focus" to false on
                                        // all the parent controls of Paratext 8's HtmlEditBox
                                        // In principle we could do this even to the first control
                                        // of a different type to the editbox.
                                        for (Control editBox = _focusedEditor; editBox != null; editBox = editBox.Parent)
                                        {
                                            hasFocusField.SetValue(editBox, false);
                                        }
                                        // Once we've done that then we need to remove focus after we know we've
                                        // been called back about its focused state because otherwise the isFocused
                                        // state is not broadcast correctly.
                                        RemoveInputFocus();
                                    }
                                }
                            }
                        }
                    }
                    break;
            }
            return false;
        }
        #endregion
    }
}
