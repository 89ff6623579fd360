/*
 * Raises UserIdle after MsTimeout milliseconds with no qualifying input. Start, on the UI thread,
 * hooks Application.Idle and installs this instance as a message filter. Each idle pass starts the
 * timer if it is stopped. Input messages stop it, so the next idle pass starts the countdown
 * again. Each tick multiplies the interval by ten, so repeated idleness is reported at growing
 * gaps until input resets it.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using PtxUtils.Progress;

namespace PtxUtils.UI.Winforms
{
    public class UserIdleMonitor : IMessageFilter
    {
        #region Private/Protected Data Members
        #region Static Data Members

        internal static UserIdleMonitor _instance;
        private static Timer _idleTimer;
        /// <summary>
        /// Must stay in ascending order, because PreFilterMessage looks messages up with
        /// Array.BinarySearch.
        /// </summary>
        private static int[] Messages = { 0xA1, 0xA2, 0xA4, 0xA5, 0xA7, 0xA8, 0xAB, 0xAC, 0x100, 0x101, 0x201, 0x202, 0x204, 0x205, 0x207, 0x208, 0x20B, 0x20C };
        private static bool _running;

        #endregion

        #region Constructors, Destructors, and Other Root Object Overrides
        /// <summary>
        /// Protected constructor to prevent consumers of this class from trying to
        /// explicitly get an instance of this class.  Instances will be obtained
        /// by calls to the static methods of this class.
        /// </summary>
        protected UserIdleMonitor()
        {
        }

        #endregion
        #endregion

        #region Public Properties
        /// <summary>
        /// Converted with Convert.ToInt32 on every timer start, so it must fit in an int; a change
        /// takes effect at the next start.
        /// </summary>
        public static double MsTimeout { get; set; } = TimeSpan.FromSeconds(5d).TotalMilliseconds;
        #endregion // Public Properties

        #region Public Methods

        public static event EventHandler UserIdle;

        public static void Start()
        {
            ProgressUtils.AssertOnMainUiThread();
            if (_running)
                return;
            if (_instance == null)
                _instance = new UserIdleMonitor();
            Application.Idle += ApplicationOnIdle;
            Application.AddMessageFilter(_instance);
            _running = true;
        }

        public static void Stop()
        {
            ProgressUtils.AssertOnMainUiThread();
            if (!_running)
                return;
            _idleTimer?.Stop();
            ProgressUtils.AssertOnMainUiThread();

            Application.Idle -= ApplicationOnIdle;
            Application.RemoveMessageFilter(_instance);
            _running = false;
            // Clearing the timer makes the next Start build a fresh one with the Tick handler
            // attached.
            _idleTimer = null;
        }

        private static void ApplicationOnIdle(object sender, EventArgs eventArgs)
        {
            if (_idleTimer == null)
            {
                _idleTimer = new Timer();
                // Removing before adding guarantees a single Tick subscription.
                _idleTimer.Tick -= IdleTimerOnTick;
                _idleTimer.Tick += IdleTimerOnTick;
                StartTimer();
            }
            else if (!_idleTimer.Enabled)
            {
                StartTimer();
            }
        }

        private static void StartTimer()
        {
            _idleTimer.Interval = Convert.ToInt32(MsTimeout);
            _idleTimer.Start();
        }

        private static void IdleTimerOnTick(object sender, EventArgs eventArgs)
        {
            if (_idleTimer == null)
                return;
            Trace.TraceInformation($"UserIdleMonitor : user has been idle for {_idleTimer.Interval} ms.");
            // 5000 ms becomes 50000, then 500000. If the product overflows to a non-positive
            // value, int.MaxValue is used instead.
            int tmpInterval = _idleTimer.Interval * 10;
            _idleTimer.Interval = tmpInterval > 0 ? tmpInterval : int.MaxValue;

            UserIdle?.Invoke(null, EventArgs.Empty);
        }

        /// <summary>
        /// Always returns false, so every message still reaches its target. It only stops the
        /// timer; restarting happens on the next Application.Idle.
        /// </summary>
        public bool PreFilterMessage(ref Message m)
        {
            if (_idleTimer == null)
                return false;
            // Mouse movement stops the timer even when it is not running, ahead of the Enabled
            // check.
            if (m.Msg == 0x200) // Reset on any mouse-move
            {
                _idleTimer?.Stop();
                return false;
            }

            if (_idleTimer?.Enabled != true)
                return false;
            if (Array.BinarySearch(Messages, m.Msg) >= 0)
            {
                _idleTimer.Stop();
            }
            return false;
        }

        /// <summary>
        /// Stopping makes the next Application.Idle restart the countdown at MsTimeout.
        /// </summary>
        public static void ExternalReset()
        {
            if (_idleTimer == null)
                return;
            _idleTimer.Stop();
        }
        #endregion // Public Methods
    }
}
