/*
 * Tallies the found, denied and missing occurrences of one rendering as Update is called per
 * occurrence; Status stays SomeMissing until some occurrence had verse text.
 */
using Paratext.Data.Terms;
using Paratext.Data.Terms.Filters;

namespace Paratext.Data.Terms
{
    public sealed class RenderingCounts
    {
        public int Found;
        public int Denied;
        public int Missing;
        public bool AtLeastOneBook;

        public BiblicalTermStatus Status => AtLeastOneBook ? SimpleStatus : BiblicalTermStatus.SomeMissing;

        /// <summary>
        /// Missing outranks Denied: 3 found, 1 denied and 1 missing give SomeMissing, while 3 found
        /// and 1 denied give AllFoundOrDenied.
        /// </summary>
        public BiblicalTermStatus SimpleStatus => (Missing > 0)
                ? BiblicalTermStatus.SomeMissing
                : ((Denied > 0) ? BiblicalTermStatus.AllFoundOrDenied : BiblicalTermStatus.AllFound);

        public int Handled => Found + Denied;

        public int Total => Found + Denied + Missing;

        public void Update(bool foundText, bool renderingFound, bool renderingDenied)
        {
            AtLeastOneBook = foundText || AtLeastOneBook;
            if (renderingFound)
                Found++;
            else if (renderingDenied)
                Denied++;
            else
                Missing++;
        }
    }
}
