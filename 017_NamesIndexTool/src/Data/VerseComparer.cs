using System;
using System.Collections.Generic;
using Paratext.Data;
using SIL.Scripture;

namespace NamesIndexTool.Data
{
    public class VerseComparer : IComparer<string>
    {
        /// <summary>
        /// Keys are zero-padded book numbers such as "001", matching the first three characters of
        /// a reference string. Values are positions in the custom canon.
        /// </summary>
        private readonly Dictionary<string, int> bookToOrder;     // Maps book abbreviation (GEN, EXO,..) to an integer for sorting

        public VerseComparer(CustomCanon canon)
        {
            // Without a canon, references fall back to plain ordinal string order.
            if (canon != null)
            {
                bookToOrder = new Dictionary<string, int>();
                // Initialize book to order mapping for sorting by canon order
                for (int i = 0; i < canon.Books.Count; i++)
                    bookToOrder.Add(Canon.BookIdToNumber(canon.Books[i], true).ToString("000"), i);
            }
            else
                bookToOrder = null;
        }

        /// <summary>
        /// Compares two scripture verses according to canon order.
        /// </summary>
        /// <param name="x">Verse to compare</param>
        /// <param name="y">Verse to compare</param>
        /// <returns>Negative number if x occurs before y in canon order. Positive if y occurs first.
        /// If both in the same book, falls back on plain string comparison between the verses.
        /// </returns>
        public int Compare(string x, string y)
        {
            if (bookToOrder == null)
                return string.CompareOrdinal(x, y);

            int xBook;
            if (!bookToOrder.TryGetValue(x.Substring(0, 3), out xBook))
            {
                xBook = -1;
                Console.WriteLine("Warning: Verse {0} not in canon", x);
            }
            int yBook;
            if (!bookToOrder.TryGetValue(y.Substring(0, 3), out yBook))
            {
                yBook = -1;
                Console.WriteLine("Warning: Verse {0} not in canon", y);
            }
            // When either book is not in the canon, ordinal order is used for that pair. With a
            // mix of known and unknown books, the ordering may not be transitive.
            if (xBook == yBook || xBook == -1 || yBook == -1)
                return string.CompareOrdinal(x, y);
            return xBook < yBook ? -1 : 1;
        }
    }
}
