/*
 * Adds length and selection tests to text ranges. A range whose text length is zero is an
 * insertion point; any other range is a selection.
 */
using System;

namespace quavitra.Extensions
{
    public static class IHTMLTxtRangeExtensions
    {
        public static int Length(this IHTMLTxtRange tr)
        {
            if (tr == null)
            {
                throw new ArgumentNullException("tr");
            }

            // Null text counts as length 0, so such a range is an insertion point.
            if (tr.text == null)
            {
                return 0;
            }

            return tr.text.Length;
        }

        public static bool IsSelection(this IHTMLTxtRange tr)
        {
            return !tr.IsInsertionPoint();
        }

        public static bool IsInsertionPoint(this IHTMLTxtRange tr)
        {
            return tr.Length() == 0;
        }
    }
}
