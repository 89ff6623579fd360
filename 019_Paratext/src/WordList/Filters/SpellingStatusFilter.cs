/*
 * Accepts a word occurrence when the project's recorded spelling state for its word is one of the
 * flags the filter was built with. The SpellingStatuses object is fetched once in the constructor,
 * and Accept asks it about each word in turn. Description names the flag combination, and Equals
 * compares only the flags.
 */
using Paratext.Data;
using Paratext.Data.Checking.Spelling;
using Paratext.Data.Filters;
using Paratext.Data.Words;

namespace Paratext.WordList.Filters
{
    /// <summary>
    /// Filter to include / exclude words based on the spelling status of a word.
    /// </summary>
    public sealed class SpellingStatusFilter : OccurrencesFilter
    {
        readonly SpellingStatusType statusType;
        readonly SpellingStatuses statuses;
        readonly ScrText scrText;

        public SpellingStatusFilter(ScrText scrText, SpellingStatusType type)
        {
            statusType = type;
            this.scrText = scrText;
            // Clone passes scrText back through this constructor, so each copy fetches its own
            // statuses reference.
            statuses = SpellingStatuses.Get(scrText);
        }

        public SpellingStatusType SpellingStatusType
        {
            get { return statusType; }
        }

        public override FilterComponent<WordOccurrences> Clone()
        {
            return new SpellingStatusFilter(scrText, statusType);
        }

        public override int Priority
        {
            get
            {
                // This ordering of priority is optimized to prevent unnecessary reference lookups,
                // especially with resolving the go-back locations for all the occurrences.
                return 10;
            }
        }

        /// <summary>
        /// Flags are tested bitwise. With Unknown | Incorrect, an Incorrect word passes, an Unknown
        /// word passes and a Correct word fails.
        /// </summary>
        public override bool Accept(WordOccurrences item)
        {
            SpellingStatus sc = statuses.GetSpellingStatus(item.Word);
            switch (sc.State)
            {
                case SpellingStates.Correct:
                    return (statusType & SpellingStatusType.Correct) != 0;

                case SpellingStates.Incorrect:
                    return (statusType & SpellingStatusType.Incorrect) != 0;

                case SpellingStates.Unknown:
                    return (statusType & SpellingStatusType.Unknown) != 0;
            }

            // Any state other than the three handled is rejected, whatever flags are set.
            return false;
        }

        public override string Description
        {
            get
            {
                // Only exact flag values are matched. Unknown alone, and every combination not
                // listed, such as Correct | Unknown, falls to "Undecided".
                switch (statusType)
                {
                    case SpellingStatusType.Correct:
                        return NetLoc.Localizer.Str("OccurrencesFilters_1", "Correct");

                    case SpellingStatusType.Incorrect:
                        return NetLoc.Localizer.Str("OccurrencesFilters_2", "Incorrect");

                    case (SpellingStatusType.Unknown | SpellingStatusType.Incorrect):
                        return NetLoc.Localizer.Str("OccurrencesFilters_3", "Incorrect and Undecided");

                    default:
                        return NetLoc.Localizer.Str("OccurrencesFilters_4", "Undecided");
                }
            }
        }

        protected override bool Equals(FilterComponent<WordOccurrences> other)
        {
            // The project is not compared, so two filters with the same flags on different
            // projects are equal.
            return other is SpellingStatusFilter && ((SpellingStatusFilter)other).statusType == statusType;
        }
    }
}
