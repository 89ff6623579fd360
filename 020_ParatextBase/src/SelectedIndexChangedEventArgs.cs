/*
 * Records a selection move from PreviousIndex to NewIndex, with StartIndex and EndIndex giving the
 * lower and higher index, and captures modifier keys when constructed.
 */
using System;
using System.Windows.Forms;
using PtxUtils.UI.Winforms;

namespace Paratext.Base;

public class SelectedIndexChangedEventArgs : EventArgs
{
    public readonly int PreviousIndex, NewIndex;
    public readonly bool AltPressed, ShiftPressed;

    internal SelectedIndexChangedEventArgs(int previousIndex, int newIndex)
    {
        PreviousIndex = previousIndex;
        NewIndex = newIndex;
        // Equality rather than a flag test, so only Alt held alone counts; Alt plus Shift sets
        // neither flag.
        AltPressed = ControlExtensions.PortableModifierKeys == Keys.Alt;
        ShiftPressed = ControlExtensions.PortableModifierKeys == Keys.Shift;
    }

    public int StartIndex => (NewIndex > PreviousIndex) ? PreviousIndex : NewIndex;
    public int EndIndex => (NewIndex > PreviousIndex) ? NewIndex : PreviousIndex;
}
