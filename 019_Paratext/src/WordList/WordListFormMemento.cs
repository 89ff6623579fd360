/*
 * Holds the word list window's saved state: which form to open, its localized name, its filters,
 * view toggles, zoom factors and layout sizes. The state is kept in public fields.
 */
using System.Drawing;
using Paratext.Base.ParatextWindows;
using Paratext.Data.Filters;

namespace Paratext.WordList
{
    public class WordListFormMemento : ParatextWindowMemento
    {
        public override string WindowType
        {
            // The assembly-qualified name identifies WordListForm as the window type this memento
            // belongs to.
            get { return typeof(WordListForm).AssemblyQualifiedName; }
        }

        public override string LocalizedName
        {
            get { return NetLoc.Localizer.Str("WordListForm_85", "Wordlist"); }
        }

        public string ImportExportInitialDirectory;

        public CustomLocationFilterBase LocationFilter;
        public CustomCompoundFilter Filter;
        /// <summary>
        /// Defaults to true, so a memento without a stored value ignores diacritics when filtering.
        /// </summary>
        public bool ignoreDiacriticsWhenFiltering = true;
        public bool displayUndecidedWrodsZeroOccurrence = true;

        public bool viewHyphenationChecked;

        public bool viewMorphologyChecked;

        public bool viewBaseSpellingNotesChecked;

        /// <summary>
        /// A factor of 1 is the unscaled default for both lists.
        /// </summary>
        public double wordListZoom = 1;

        public double verseListZoom = 1;

        public int splitterDistance;
        public Size Size;
    }
}
