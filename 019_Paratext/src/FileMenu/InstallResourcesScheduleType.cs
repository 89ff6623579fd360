using SIL.Extensions;
using Paratext.Data;

namespace Paratext.FileMenu
{
    // These are persisted.
    /// <summary>
    /// When we can schedule to install updates or resource updates (parent directory of base dir).
    /// These values assumed to be persisted in the registry. (Changing enum values will break things!)
    /// </summary>
    public enum InstallResourcesScheduleType
    {
        /// <summary>
        /// Implicit values are Never = 0, OnStartup = 1 and Daily = 2. Append new values only at
        /// the end.
        /// </summary>
        Never,      // Presumably would require a manual update check.
        OnStartup,
        Daily
    }
}
