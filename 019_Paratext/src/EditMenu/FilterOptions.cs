/*
 * Holds find scope choices, defaulting to the current book, plus passage text.
 */
namespace Paratext.EditMenu
{
    public class FilterOptions
    {
        public bool ChkCurrentChapter;
        public bool OptChooseBooks;
        public bool OptCurrentBook = true;
        public string SelectedPassages;
    }
}
