using SIL.Scripture;
using PtxUtils;
using Paratext.Data;

namespace Paratext.Ruby
{
    #region ActionType
    // This is a set of all the possible kind of actions the GlossTransferController knows how to handle
    public enum ActionType
    {
        /// <summary>
        /// Implicit values run from SelectMeaning = 0 to DeleteMeaning = 11. Appending keeps
        /// existing values stable.
        /// </summary>
        SelectMeaning,
        AddNewMeaning,
        ApplyGlossEverywhere,
        NextIssue,
        PreviousIssue,
        SelectMore,
        SelectLess,
        ApproveVerse,
        ApproveChapter,
        RemoveGloss,
        NeverGloss,
        DeleteMeaning
    }
    #endregion
}
