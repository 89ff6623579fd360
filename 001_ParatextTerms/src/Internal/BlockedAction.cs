using System;

namespace Paratext.Terms.Internal
{
    /// <summary>
    /// Represents any action(s) that should be blocked while the RenderingDifferencesDlg is open.
    /// </summary>
    [Flags]
    internal enum BlockedAction
    {
        /// <summary>
        /// Flag values, so they can be combined, for example 3 blocks both adding and editing.
        /// </summary>
        None = 0,
        AddRenderings = 1,
        EditRenderings = 2
    }
}
