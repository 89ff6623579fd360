using Paratext.Data;
using Paratext.Data.ProjectSettingsAccess;
using Paratext.Data.Users;
using Paratext.LexicalContracts;
using PtxUtils;
using SIL.Scripture;

namespace Paratext.Marble
{
    /// <summary>
    /// This enum represents the various states of a Term being view in particular context.
    /// </summary>
    public enum TermRenderingStatusCode
    {
        /// <summary>
        /// Implicit values run from NotDefined = 0 to SomeRenderingsFound = 12. Inserting a member
        /// shifts every later value.
        /// </summary>
        NotDefined,
        NoTrackedProject,
        NoLink,
        NoDictionaryEntry,
        NotTermInProject,
        NotInVerse,
        NoVerseText,
        NoRenderingsEntered,
        RenderingMissingInVerse,
        RenderingDeniedInVerse,
        GuessedRendingFound,
        RenderingFound,
        SomeRenderingsFound
    }
}
