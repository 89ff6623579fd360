/*
 * Bit flags choosing which diff tool controls to show; None is 0 and All is 0xF, the four
 * single-bit options combined.
 */
using System;

namespace Paratext.ToolsMenu
{
    [Flags]
    public enum DiffToolDisplayOptions
    {
        None = 0x0,
        ShowToolbar = 0x1,
        ShowScrTextChooser = 0x2,
        ShowRevisionChooser = 0x4,
        ShowUncommonControls = 0x8,
        All = ShowToolbar | ShowScrTextChooser | ShowRevisionChooser | ShowUncommonControls
    }
}
