namespace Paratext.WordList.Filters
{
    /// <summary>
    /// This enum provides the available filter types (combos) for filtering the Occurances List
    /// </summary>
    public enum OccurrencesFactoryFilterType
    {
        /// <summary>
        /// The enum has no [Flags] attribute. Values 0x5 to 0x7 are distinct codes, yet 0x5 equals
        /// HasSpellingNote | Unknown numerically, so compare with equality, not bit masks.
        /// </summary>
        AllItems = 0x0,                                     // Default
        Unknown = 0x1,                                      // SpellingStatusType - unknown      Word not in current dictionary
        Incorrect = 0x2,                                    // SpellingStatusType - incorrect    Word is listed in the current exception list

        /// <summary>
        /// IncorrectAndUnknown is 0x3.
        /// </summary>
        IncorrectAndUnknown = Unknown | Incorrect,          // OR: Items that are new and have not been examined by user  

        HasSpellingNote = 0x4,                              // Has a spelling note - read or unread 
        HasUnreadSpellingNote = 0x5,                        // Has an unread spelling note
        NoApprovedHyphenation = 0x6,                        // No approved hyphenation (soft hyphen character)
        NoApprovedMorphology = 0x7                          // No approved morphology analysis (morph break)
    }
}
