using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.AccessControl;
using PtxUtils;
using Adaptor;

namespace quavitra
{
    /// <summary>
    /// One instance belongs to each editor and caches that editor's input context path, while the
    /// static members track focus across all editors.
    /// </summary>
    class FocusFixerIBus
    {
        private Adaptor.FirefoxHtmlEditor _adaptor = null;
        private string _cachedInputcontextPath = null;
        // If IBus is not running then don't try to use it.
        private static bool _ibusNotRunning = false;
        // Paratext only has one instance of each of these static variables
        // If paratext has multiple windows each with an html control then we are in trouble.
        private static FirefoxHtmlEditor _lastFocusedFirefoxAdaptorControl = null;
        private static string _lastedFocusedIBusInputContextName = null;
        private static bool _focusIsOutOfApp = false;
        // Useful for debugging if you change IBus related code
        private static bool _debugEnable = !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DEBUGIBUS"));

        /// <summary>
        /// Throws NullReferenceException rather than ArgumentNullException, so callers that catch
        /// by type must expect that.
        /// </summary>
        public FocusFixerIBus(FirefoxHtmlEditor adaptor)
        {
            if (adaptor == null)
            {
                throw new NullReferenceException("adaptor");
            }
            _adaptor = adaptor;
        }
        /// <summary>
        /// Write-once. The first non-empty value sticks, and a later different value is only logged
        /// and ignored.
        /// </summary>
        private string CachedInputContextPath
        {
            get
            {
                return _cachedInputcontextPath;
            }
            set
            {
                // We should only ever set this once and it should already be correct if not then there is a bug
                if (string.IsNullOrEmpty(_cachedInputcontextPath))
                {
                    _cachedInputcontextPath = value;
                }
                else
                {
                    if (_cachedInputcontextPath != value)
                    {
                        DebugMessage(string.Format("Error: trying to set control to {0} when its already set to {1}",
                                value, _cachedInputcontextPath));
                    }
                }
            }
        }
        private static void SendFocusOut(string inputContextPath)
        {
            SendFocus(inputContextPath, true);
        }
        private static void SendFocusIn(string inputContextPath)
        {
            SendFocus(inputContextPath, false);
        }
        /// <summary>
        /// Only logs the request. An empty or null path is skipped without logging, and reset is
        /// never read.
        /// </summary>
        private static void SendFocus(string inputContextPath, bool sendOut, bool reset = false)
        {
            if (string.IsNullOrEmpty(inputContextPath))
            {
                return;
            }
            DebugMessage(string.Format("SendFocus{1} to {0}", inputContextPath, sendOut?"Out":"In"));
        }

        // When the focus moves out of Paratext then tell IBus that the focus has left *so that* when it returns
        // it will be recognised and IBus can be told which control has gained focus.
        public static void FocusIsNotInParatext()
        {
            if (_ibusNotRunning)
            {
                return;
            }
            // Repeated out-of-app notifications are ignored until FirefoxAdaptorFocusChanged
            // clears the flag, so the focus-out is sent once per absence.
            if (_focusIsOutOfApp)
            {
                return;
            }
            DebugMessage("Focus moved out of Paratext.");
            _focusIsOutOfApp = true;
            SendFocusOut(_lastedFocusedIBusInputContextName);
        }
        public static void FirefoxAdaptorFocusChanged(Adaptor.FirefoxHtmlEditor controlThatGainedFocus)
        {
            if (_ibusNotRunning)
            {
                return;
            }
            DebugMessage(string.Format("FirefoxAdaptorFocusChanged _lastedFocusedIBusInputContextName = {0}", _lastedFocusedIBusInputContextName));
            // The previous context gets a focus-out on every editor focus change, even when the
            // same editor regains focus.
            SendFocusOut(_lastedFocusedIBusInputContextName);
            _lastFocusedFirefoxAdaptorControl = controlThatGainedFocus;
            // A focus-in is sent only when focus returns from outside the app. Moves between
            // editors inside the app send only the focus-out.
            if (_focusIsOutOfApp)
            {
                DebugMessage("Focus moved into Paratext.");
                _focusIsOutOfApp = false;
                // If the newly focused editor has never cached a path, SendFocus drops the call
                // because the path is empty.
                SendFocusIn(controlThatGainedFocus.FocusFixerIBus.CachedInputContextPath);
            }
        }

        private static void InputContextChanged(string newInputContextPath)
        {
            DebugMessage(string.Format("InputContextChanged to {0}", newInputContextPath));
            // Context changes reported while the app is unfocused are dropped, so they cannot
            // overwrite the remembered context.
            if (_focusIsOutOfApp)
            {
                return;
            }
            _lastedFocusedIBusInputContextName = newInputContextPath;
            
            if (_lastFocusedFirefoxAdaptorControl == null)
            {
                DebugMessage("Unhandled Error: _lastFocusedFirefoxAdaptorControl hasn't been set");
                return;
            }
            // Because the setter is write-once, this only takes effect the first time. Afterwards
            // the cached path may differ from the new one, which the check below detects.
            _lastFocusedFirefoxAdaptorControl.FocusFixerIBus.CachedInputContextPath = newInputContextPath;

            // Detect & correct a possible IBus focus error where it had jumped to a non-FF window that didn't know
            // what an input context was - resend the focus information to see if we can track focus again.
            if (_lastedFocusedIBusInputContextName != _lastFocusedFirefoxAdaptorControl.FocusFixerIBus.CachedInputContextPath)
            {
                DebugMessage("Detected incorrect state: Attempting to refocus");
                SendFocusOut(_lastedFocusedIBusInputContextName);
                SendFocus(_lastFocusedFirefoxAdaptorControl.FocusFixerIBus.CachedInputContextPath, false, true);
                // Adopt the editor's cached path so the next focus-out targets the context that
                // was just refocused.
                _lastedFocusedIBusInputContextName = _lastFocusedFirefoxAdaptorControl.FocusFixerIBus.CachedInputContextPath;
            }
        }  

        // IBus 1.5.2/1.5.3 seems to have a subtle problem that is usually reported as a ibus crash. One
        // symptom is the following sequence of events on the same control (more confirminng info can be found in
        // FocusFixerIBus.cs
        // 1. focus changed to control
        // 2. IBus input context changed to a windows input context which it said was VIM-0
        // 3 unix then says real focus is at VIM-10
        // Trying to do what Unix suggests was following on with a number of Unix errors - this may explain some of
        // IBus's misbehaviour.
        internal static void IdleCheckIfInputContextHasChanged()
        {
            // Only this flag is checked. The method does nothing more while IBus is running.
            if (_ibusNotRunning)
            {
                return;
            }
            // For some reason IBus hard crashes if we check the input focus upon an idle event.
        }

        private static void DebugMessage(string msg)
        {
            if (_debugEnable)
            {
                Console.WriteLine(msg);
            }
        }
    }
}
