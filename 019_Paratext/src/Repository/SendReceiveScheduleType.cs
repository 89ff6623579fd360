using Paratext.Data;
using PtxUtils;

namespace Paratext.Repository
{
    /// <summary>
    /// This enum represents the possible scheduling of automatic synchronization events when the user is not actively engaged
    /// in Paratext. These values need to persist across versions of Paratext, so we are going to hardcode our numeric values
    /// for enum definitions that Paratext is concerned with. Don't change these numbers or our settings will break.
    /// </summary>
    public enum SendReceiveScheduleType
    {
        /// <summary>
        /// Only Never is explicit. The rest count up from it, so OnStartupShutdown is 1, EveryDay
        /// is 4 and Custom is 5. Append new values only at the end.
        /// </summary>
        Never = 0,          // not used - SendReceive should go away.
        OnStartupShutdown,  // Automatic when using timers
        EveryHour,
        EveryFourHours,
        EveryDay,           // Automatic when using timers
        Custom              // displays UI to let user choose their own schedule
    };
}
