using System.Collections.Generic;
using System;
using System.Linq;
using PtxUtils;

namespace Paratext.Interlinear
{
    public class InterlinearPunctCreator
    {
        private readonly Func<char, bool> isPhraseGap;

        public InterlinearPunctCreator(Func<char, bool> isPhraseGap)
        {
            this.isPhraseGap = isPhraseGap;
        }

        /// <summary>
        /// Creates an InterlinearPunct for each gapRange, and copies the user specified replacement of the text if available.
        /// Also identifies whether or not this is meant to signify a "phrase gap" that splits a clump.
        /// </summary>
        public List<InterlinearPunct> Create(string text, IEnumerable<StringRange> gapRanges, IEnumerable<Data.Interlinear.PunctuationData> punctuationDatas)
        {
            var punctData = new List<InterlinearPunct>();

            var punctuationDataLookup = punctuationDatas.ToLookup(pd => pd.TextRange);
            foreach (var gapRange in gapRanges)
            {
                string beforeText = gapRange.Substring(text);
                // Stored replacement text is used only if its range matches and its original text
                // still equals the current text, so edited text reverts to showing itself.
                Data.Interlinear.PunctuationData pdata = punctuationDataLookup[gapRange].FirstOrDefault(pd => pd.BeforeText == beforeText);
                punctData.Add(new InterlinearPunct
                {
                    TextRange = gapRange,
                    BeforeText = beforeText,
                    AfterText = pdata != null ? pdata.AfterText : beforeText,
                    PhraseGap = beforeText.All(isPhraseGap)
                });
            }

            return punctData;
        }

        /// <summary>
        /// Takes multiple ranges of text which are used together in some way to find the
        /// ranges of text that are NOT used in the passed in ranges. Great for finding gaps in the case of a clump
        /// of text that can be made up of multiple StringRanges.
        /// </summary>
        /// <example>
        ///   012345678
        ///   -----XXX- 
        ///   -------X-
        ///   -----XX--
        /// 
        ///   XXXXX---X  (gaps = {[0,5],[8,1]})
        /// </example>
        /// <param name="textRanges">Ranges for text meant to figure out the ranges it's not composed of</param>
        /// <param name="usedRanges">Ranges whose gaps are of note</param>
        public StringRange[] FindGaps(StringRange[] textRanges, StringRange[] usedRanges)
        {
            var result = new List<StringRange>();
            foreach (var textRange in textRanges)
            {
                // Get the used ranges that overlap this text range.
                var rangesWithThisWord = usedRanges
                    .Where(tr => tr.Overlaps(textRange))
                    .OrderBy(tr => tr.Index).ToArray();
                // A text range that no used range touches becomes a single gap covering all of it.
                if (rangesWithThisWord.Length == 0)
                {
                    result.Add(new StringRange(textRange.Index, textRange.Length));
                    continue;
                }

                if (rangesWithThisWord[0].Index > textRange.Index)
                {
                    result.Add(new StringRange(textRange.Index, rangesWithThisWord[0].Index - textRange.Index));
                }
                for (var i = 0; i < rangesWithThisWord.Length - 1; i++)
                {
                    // Overlapping or touching used ranges produce no gap; only a strict hole
                    // between one range's end and the next one's start does.
                    if (rangesWithThisWord[i].End < rangesWithThisWord[i + 1].Index)
                    {
                        result.Add(new StringRange(rangesWithThisWord[i].End, rangesWithThisWord[i + 1].Index - rangesWithThisWord[i].End));
                    }
                }
                if (rangesWithThisWord[rangesWithThisWord.Length - 1].End < textRange.End)
                {
                    // The gap from the last used range to the end of the text range; a used range
                    // running past the end adds nothing.
                    result.Add(new StringRange(rangesWithThisWord[rangesWithThisWord.Length - 1].End, textRange.End - rangesWithThisWord[rangesWithThisWord.Length - 1].End));
                }
            }
            // Gaps from different text ranges are merged and sorted by start index, so callers get
            // them in text order.
            return result.OrderBy(sr => sr.Index).ToArray();
        }
    }
}
