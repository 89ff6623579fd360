/*
 * Enumerates four passage filter choices: all, unchecked, changed text and missing text.
 */
using Paratext.Data;
using Paratext.Data.ParallelPassages;
using Paratext.ParallelPassages.Filter;

namespace Paratext.ParallelPassages.Filter
{
    public enum PassageFilterType
    {
        All,
        Unchecked,
        ChangedText,
        MissingText
    }
}
