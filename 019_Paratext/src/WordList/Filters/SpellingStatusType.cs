/*
 * Bit flags for spelling status, Correct 1, Unknown 2 and Incorrect 4, so statuses can be
 * combined.
 */
using PtxUtils;
using System;

namespace Paratext.WordList.Filters
{
    #region SpellingStatusType

    [Flags]
    public enum SpellingStatusType
    {
        Correct = 0x1,
        Unknown = 0x2,
        Incorrect = 0x4
    }
    #endregion
}
