using System;

namespace Paratext.ParallelPassages
{
    /// <summary>
    /// used to control how parallel passages are displayed
    /// Note: Row and Column are intended to be mutually exclusive
    /// but there is no enum restriction to enforce this
    /// </summary>
    [Flags]
    public enum ParallelPassageViewType
    {
        /// <summary>
        /// Each value is a single bit, so RowView | Dynamic is 0x05. Only the note above excludes
        /// RowView | ColumnView.
        /// </summary>
        RowView = 0x01, // display as row - ie one refernce per row
        ColumnView = 0x02, // display as a show - ie one verse per view
        Dynamic = 0x04
    }
}
