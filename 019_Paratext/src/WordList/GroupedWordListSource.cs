using System.Collections.Generic;

namespace Paratext.WordList
{
    /// <summary>
    /// The Grouping and word list filtering adds complexity to the exposed interface on WordListTool.
    /// By exposing parts of the interface, we can now have two different classes that can handle
    /// getting information about the currently selected items; the class that handles the actual
    /// word lists and class that handles the groups, and one class coordinates the
    /// sub-classes. This prevents us from implementing methods in apparently unrelated classes that
    /// instead are implemented in interface, but continue to provide a strong contract between
    /// diverse classes.
    /// </summary>
    public interface GroupedWordListSource
    {
        /// <summary>
        /// WordLists may now have groups. 
        /// </summary>
        /// <returns>True if the word at index starts a group. False if there are no groups, or no group starts
        /// here.</returns>
        bool IsGroupStart(int index);

        /// <summary>
        /// Set the list words.
        /// </summary>
        System.Collections.Generic.List<string> SetFilteredWords(List<string> filteredWords);

        /// <summary>
        /// Returns a bool indicating whether or not the word passes thru a current filter.
        /// </summary>
        /// <returns><c>true</c> if the given word is not filtered out of the word list. </returns>
        bool MatchesFilter(string word);
    }
}
