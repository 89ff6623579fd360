using Paratext.Data;
using Paratext.Marble;

using Paratext.Data.ProjectFileAccess;
using Paratext.LexicalContracts;
using PtxUtils;
using SIL.Scripture;
using Paratext.Checking;
using Paratext.Data.Users;
using Paratext.Checking.Reference;

namespace Paratext.Marble
{
    #region MarbleEnums

    public enum MarbleTokenType
    {
        /// <summary>
        /// Verse 1 handling:
        /// When we see a Chapter, we set the Verse Number to 1.
        /// However, this Verse 1 merely records the Chapter,
        /// it does not get displayed in the output.
        /// </summary>
        Book,

        /// <summary>
        /// As noted on Book, a chapter sets the verse number to 1, and that verse is never
        /// displayed.
        /// </summary>
        Chapter,

        /// <summary>
        /// When we see a Verse, we parse the verse number
        /// and display the verse number only info on screen (as a superscript)
        /// and only if it's not 0 or 1.
        /// </summary>
        Verse,

        /// <summary>
        /// The start and end values come in pairs for paragraphs and for character runs.
        /// </summary>
        ParagraphStart,
        ParagraphEnd,
        CharacterStart,
        CharacterEnd,
        PlainText,
        TextLink,
        Note,
        Reference
    }
    #endregion
}
