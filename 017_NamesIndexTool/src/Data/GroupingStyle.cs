/*
 * Grouping styles deciding how one book's references merge into rows.
 */
namespace NamesIndexTool.Data
{
    public enum GroupingStyle { None, ConsecutiveVerses, Verses, ConsecutiveChapters, Chapters };
}
