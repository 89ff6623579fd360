/*
 * Declares a store of VerseData keyed by VerseRef, with get and set for a single verse,
 * enumeration of every stored reference and data pair, and a separate Save call.
 */
using System.Collections.Generic;
using SIL.Scripture;
using Paratext.Data.Interlinear;

namespace Paratext.Interlinear
{
    #region VerseDataStorage
    /// <summary>
    /// VerseData objects can be stored somewhere.
    /// </summary>
    public interface VerseDataStorage
    {
        VerseData GetVerseData(VerseRef verseRef);
        void SetVerseData(VerseRef verseRef, VerseData verseData);
        IEnumerable<KeyValuePair<VerseRef, VerseData>> GetAllVerseData();
        void Save();
    }
    #endregion
}
