using Paratext.Data;
using SIL.Scripture;
using System;
using System.Linq;

namespace Paratext.Python
{
    /// <summary>
    /// Converts project, language, style and verse-reference objects into plain ints and strings
    /// that scripts can pass back and forth.
    /// </summary>
    public static class PythonUtils
    {
        /// <summary>This method creates a unique int for a versification, which is needed to pass the
        /// versificaiton to Python</summary>
        public static int CreateIntVersification(ScrVers versification)
        {
            // Zero stands for no versification, so a null input and an Unknown type map to the
            // same value.
            if (versification == null)
                return 0;
            else if (versification.Type == ScrVersType.Unknown && versification.IsCustomized)
                return versification.FullPath.GetHashCode();
            else
                return (int)versification.Type;
        }

        /// <summary>
        /// This method gets a ScrVers from an int - used by Python code to tell this class
        /// what versification to use
        /// </summary>
        public static ScrVers GetVersificationFromInt(int versificationValue)
        {
            // Values 0 to 10 are read as built-in versification types; anything else is matched
            // against the path hash of a customized versification.
            if (0 <= versificationValue && versificationValue <= 10)
                return new ScrVers((ScrVersType)versificationValue);

            // Custom versifications are identified only by their path hash, so the value is
            // recovered by scanning every project; when nothing matches, Unknown is returned.
            return ScrTextCollection.ScrTexts(IncludeProjects.All)
                .Select(scr => scr.Settings.Versification)
                .FirstOrDefault(v => v.IsCustomized && v.FullPath.GetHashCode() == versificationValue)
                ?? new ScrVers(ScrVersType.Unknown);
        }
    }
}
