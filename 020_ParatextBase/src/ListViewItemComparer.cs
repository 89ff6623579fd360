using System.Collections;
using System.Windows.Forms;

namespace Paratext.Base
{
    /// <summary>
    /// Defines a sorting routine for a <see cref="System.Windows.Forms.ListView"/>.
    /// </summary>
    public sealed class ListViewItemComparer : IComparer
    {
        private readonly int column;
        private readonly bool sortAscending;

        public ListViewItemComparer(int column = 0, bool sortAscending = true)
        {
            this.column = column;
            this.sortAscending = sortAscending;
        }

        public int Compare(object x, object y)
        {
            var xItem = (ListViewItem)x;
            var yItem = (ListViewItem)y;
            // Both items need at least column + 1 subitems, or the indexer throws.
            var comparandX = xItem.SubItems[column].Text;
            var comparandY = yItem.SubItems[column].Text;
            int result;

            // Ensure that if the columns are numeric, numeric sorting is used rather
            // than lexicographical.
            if (int.TryParse(comparandX, out var xInt) &&
                int.TryParse(comparandY, out var yInt))
                result = xInt == yInt ? 0 : (xInt < yInt ? -1 : 1);
            else
                result = string.CompareOrdinal(comparandX, comparandY);

            // The sign flips for descending. The tie-break below runs afterwards and always stays
            // ascending: "05" and "5" parse as equal ints, then order ordinally. Column 0 gets no
            // tie-break.
            if (!sortAscending)
                result = -result;

            // Ensure a definitive/secondary order if no value found in requested column.
            if (column != 0 && result == 0)
                result = string.CompareOrdinal(comparandX, comparandY);

            return result;
        }
    }
}
