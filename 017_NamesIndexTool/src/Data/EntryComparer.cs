using System;
using System.Linq;
using Paratext.Data;
using System.Collections.Generic;
using CBUtilities;
using SIL.Scripture;

namespace NamesIndexTool.Data
{
    /// <summary>
    /// This class determines the sorting order for entries in the Names Index.<br/>
    /// The comparison is a two level in the sense that to compare 2 entries, (1) the entry names are
    /// compared, ignoring, but remembering any numbers in parenthesis at the end of the name. (e.g. "Vessels (3)").<br/>
    /// If the entry names do not compare at step (1), (2) then the verse references of the 2 entries are compared.
    /// Since each entry may have multiple references, the references are sorted by canon order, and the
    /// first ones are picked to compare with the second entry.
    /// </summary>
    public class EntryComparer : Comparer<NIEntry>
    {
        /// <summary>
        /// Keys are zero-padded book numbers. Values are canon positions.
        /// </summary>
        private readonly Dictionary<string, int> bookToOrder;     // Maps book abbreviation (GEN, EXO,..) to an integer for sorting
        private NamesIndex ni;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="ni"></param>
        public EntryComparer(NamesIndex ni)
        {
            this.ni = ni;
            if (ni.Canon != null)
            {
                bookToOrder = new Dictionary<string, int>();
                try
                {
                    // Initialize book to order mapping for sorting by canon order
                    for (int i = 0; i < ni.Canon.Books.Count; i++)
                    {
                        string sBookId = Canon.BookIdToNumber(ni.Canon.Books[i], true).ToString("000");
                        bookToOrder.Add(sBookId, i);
                    }
                }
                catch (ArgumentException)
                {
                    // A duplicate book in the canon makes Dictionary.Add throw ArgumentException,
                    // which is reported here as a canon file error.
                    throw new ArgumentException("Internal error in Canon.xml file");
                }
            }
            else
                bookToOrder = null;
        }

        /// <summary>
        /// Compares two strings according to the sort order determined by this EntryComparer
        /// </summary>
        /// <param name="x">First entry to compare</param>
        /// <param name="y">Second entry to compare</param>
        /// <returns>negative number if x comes before y, positive number if y comes before x, and zero if
        /// x and y are the "same" as far as sorting is concerned.
        /// </returns>
        public override int Compare(NIEntry x, NIEntry y)
        {
            // An entry is always the same as itself
            if ((object)x == (object)y)
                return 0;
            
            // first check if the names are the same
            var result = ni.StringComparer.Compare(x.NameWithoutOptionalNumber, y.NameWithoutOptionalNumber);
            if (result == 0)
            {
                // if the names ARE the same, compare by verse

                // If there are no references, consider them the same
                if (x.Verses.Count == 0 || y.Verses.Count == 0)
                    return 0;

                // otherwise
                // if we don't have canon order, use compare the first reference of each in alphanumeric order.
                if (bookToOrder == null)
                    return string.Compare(ListUtilities.FindSmallestItem(x.Verses), ListUtilities.FindSmallestItem(y.Verses));
                
                // if we DO have a canon order, find the reference that comes first in the canon,
                // and compare those first references.
                var firstInEntryX = x.Verses.Select(v => bookToOrder[v.Substring(0, 3)].ToString("000") + v.Substring(3)).Min();
                var firstInEntryY = y.Verses.Select(v => bookToOrder[v.Substring(0, 3)].ToString("000") + v.Substring(3)).Min();
                // The three-digit padding keeps string order equal to numeric order for canon
                // positions up to 999.
                return string.Compare(firstInEntryX, firstInEntryY, StringComparison.InvariantCulture);
            }

            return result;
        }
    }
}
