using System;
using Paratext.Data;
using SIL.Scripture;

namespace Paratext.RegExPal
{
    #region IRegExMatchingEngine interface
    /// <summary>
    /// Matches and replacements are read only after CalculateMatches or CalculateReplacements.
    /// Valid indexes run from 0 to NumberOfMatches - 1, and ClearResults discards them.
    /// </summary>
    public interface IRegExMatchingEngine
    {
        /// <summary>
        /// Get or set the data to search.
        /// </summary>
        string Data { get; set; }

        /// <summary>
        /// Get or set the regular expression to apply.
        /// </summary>
        string RegEx { get; set; }

        /// <summary>
        /// Calculates the matches of the regex within the set data.
        /// </summary>
        /// <returns><c>true</c> if there is at least 1 match, <c>false</c> otherwise.</returns>
        bool CalculateMatches();

        /// <summary>
        /// Gets the total number of matches after calculation.
        /// </summary>
        int NumberOfMatches { get; }

        /// <summary>
        /// Retrieves the match at the specified index.
        /// Refer to <see cref="Match"/> for details about the returned object.
        /// </summary>
        /// <param name="index">The index of the match.</param>
        /// <returns>the match object.</returns>
        Match GetAt(int index);

        /// <summary>
        /// Using the current RegEx and the provided replacement string,
        /// calculates all replacements.
        /// </summary>
        /// <param name="replacement">A replacement string.</param>
        bool CalculateReplacements(string replacement);

        /// <summary>
        /// Retrieves the result of applying a replacement on a match.
        /// </summary>
        string GetReplacementAt(int index);

        /// <summary>
        /// Clears the complete result set.
        /// </summary>
        void ClearResults();

        /// <summary>
        /// A run count extract is a sequence: call StartRunCountExtract once,
        /// ContinueRunCountExtract for each verse, then FinishRunCountExtract.
        /// </summary>
        string StartRunCountExtract(RunCountExtractOptions options);

        bool ContinueRunCountExtract(VerseRef verseRef);

        string FinishRunCountExtract();
    }
    #endregion

    #region RunCountExtractOptions
    /// <remarks>
    /// A long sample resulted in 2.4% saving for IncludeReferences above CombineNonMarkerTet + CombineDigits + Unique
    /// </remarks>
    [Flags]
    public enum RunCountExtractOptions
    {
        /// <summary>
        /// Options combine as bits. For example, Count | Sort | Unique is 0x07.
        /// </summary>
        Count = 0x01,
        Sort = 0x02,
        Unique = 0x04,
        CombineDigits = 0x08,
        CombineNonMarkerText = 0x10,
        IncludeReferences = 0x20
    }
    #endregion
}
