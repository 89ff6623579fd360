using Paratext.Data;
using SIL.Scripture;
using SIL.Windows.Forms.Scripture;

namespace Paratext.Base.CommonForms
{
    /// <summary>
    /// A book set that can be used on a SelectBooksOrChaptersForm other than the main set in
    /// ProjectBookSelectionSet.
    /// </summary>
    public sealed class AlternativeBookSet
    {
        /// <summary>Text for a checkbox that can turn this option on or off</summary>
        public readonly string CheckBoxText;
        /// <summary>Tooltip for the above checkbox</summary>
        public readonly string CheckBoxTooltip;
        /// <summary>The books available in it</summary>
        public readonly BookSet Books;

        /// <summary>
        /// Creates a new alternative book set.
        /// </summary>
        /// <param name="checkBoxText">Text for a checkbox that can turn this option on or off
        /// </param>
        /// <param name="checkBoxTooltip">Tooltip for the above checkbox</param>
        /// <param name="bookSet">The books available in it</param>
        public AlternativeBookSet (string checkBoxText, string checkBoxTooltip, BookSet bookSet)
        {
            // No argument is checked here, so a null or empty text, tooltip or book set is stored
            // as given, and callers showing the checkbox must cope with that.
            this.CheckBoxText = checkBoxText;
            this.CheckBoxTooltip = checkBoxTooltip;
            // These fields are readonly and set only in this constructor, so a different book set
            // needs a new AlternativeBookSet.
            this.Books = bookSet;
        }
    }
}
