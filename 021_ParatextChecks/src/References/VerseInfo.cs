/*
 * Pairs a verse separator with the verse that follows it, one entry for each verse after the first
 * in a reference; ToString joins both texts through the implicit string conversion.
 */
using System.Text.RegularExpressions;

namespace Paratext.Checks.References
{
    public sealed class VerseInfo
    {
        public GroupInfo VerseSep;
        public GroupInfo Verse;

        public VerseInfo(Capture vSep, Capture verse)
            : this(new GroupInfo(vSep), new GroupInfo(verse))
        { }

        public VerseInfo(GroupInfo vSep, GroupInfo verse)
        {
            VerseSep = vSep;
            Verse = verse;
        }

        public override string ToString()
        {
            return VerseSep + Verse;
        }
    }
}
