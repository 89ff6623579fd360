using System.Collections.Generic;
using SIL.Scripture;

namespace Paratext.Checks.References
{
    /// <summary>
    /// Provides the information necessary to determine where a match of a given reference was found and make decisions based on the
    /// type of match found. linkHrefProvided: the target was given after a '|' (the published text before it).
    /// </summary>
    public delegate void SuccessfullPartParse(List<MatchInfo> matches, VerseRef[] verseRefs, int startOffset, bool refIsBookOnly,
        bool linkHrefProvided);
}
