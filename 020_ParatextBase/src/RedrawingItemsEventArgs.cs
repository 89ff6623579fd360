/*
 * Holds a read-only first-to-last item index range that only code in this assembly can construct.
 */
using System;

namespace Paratext.Base;

public class RedrawingItemsEventArgs : EventArgs
{
    public readonly int FirstItemIndex, LastItemIndex;

    internal RedrawingItemsEventArgs(int firstItemIndex, int lastItemIndex)
    {
        FirstItemIndex = firstItemIndex;
        LastItemIndex = lastItemIndex;
    }
}
