/*
 * Turns a list of verse reference strings into display rows for one index entry. Format copies the
 * list and sorts it in canon order with VerseComparer. GroupByBook splits it into runs of one
 * book, and GroupByStyle splits each run again by the format's grouping style. FormatRefGroup
 * builds one Result per group. Each reference is read by position: three characters of book code,
 * then three digits of chapter and three of verse. After all rows exist, a last pass can blank
 * repeated book names.
 */
using System;
using System.Collections.Generic;
using NamesIndexTool.Data;
using System.Drawing;

namespace NamesIndexTool.Data
{
    public class ReferenceGroupFormatter
    {
        private NIFormat format;
        private CBUtilities.BookInfoSource bookInfoSource;
        private Paratext.Data.CustomCanon canon;
        /// <summary>
        /// Separators placed between the two ends of a chapter or verse range; they are read on
        /// every Format call, so changing them affects later calls.
        /// </summary>
        public string ChapterHyphen = "-";
        public string VerseHyphen = "-";

        public ReferenceGroupFormatter(NIFormat format, CBUtilities.BookInfoSource bookInfoSource, Paratext.Data.CustomCanon canon)
        {
            this.format = format;
            this.bookInfoSource = bookInfoSource;
            this.canon = canon;
        }

        public List<Result> Format(List<string> refs)
        {
            var results = new List<Result>();

            refs = new List<string>(refs);      // clone it to avoid messing up external list
            // The groupers below only compare each reference with the one before it, so this sort
            // is what brings a book's and a chapter's references together; unsorted 001002001,
            // 002001001, 001002002 would otherwise form three book groups instead of two.
            refs.Sort(new VerseComparer(canon));

            var bookGroups = GroupByBook(refs);
            
            foreach (var bookGroup in bookGroups)
            {
                var refStringsGroups = GroupByStyle(bookGroup, format.GroupingStyle);
                
                foreach(var refStringGroup in refStringsGroups)
                {
                    results.Add(FormatRefGroup(refStringGroup));
                }
            }
            
            if (!format.RepeatBookNames)
            {
                // Starts at index 1 so the first row always keeps its name; it compares
                // RepeatedBook rather than Book because the previous row's Book may already be
                // blank, e.g. three rows of one book give name, blank, blank.
                for (int i = 1; i < results.Count; i++)
                {
                    if (results[i].RepeatedBook.Equals(results[i - 1].RepeatedBook))
                        results[i].Book = "";
                }
            }
            
            return results;
        }

        /// <summary>
        /// Builds one row from a non-empty group; only the first and last references are parsed, so
        /// inner references count only toward the multiplier and References.
        /// </summary>
        private Result FormatRefGroup(List<string> refs)
        {
            var result = new Result();

            result.References.AddRange(refs);

            result.Book = bookInfoSource.GetBookNameFromRef(refs[0], format.ReferenceBookFormat);
            // RepeatedBook keeps the name even when Format later blanks Book.
            result.RepeatedBook = result.Book;

            string firstRefStr = refs[0];
            int firstChapterInt = int.Parse(firstRefStr.Substring(3, 3));
            int firstVerseInt = int.Parse(firstRefStr.Substring(6, 3));
            string lastRefStr = refs[refs.Count - 1];
            int lastChapterInt = int.Parse(lastRefStr.Substring(3, 3));
            int lastVerseInt = int.Parse(lastRefStr.Substring(6, 3));

            // Digit counts used as lengths of chapter ranges: chapterStringLength for the first
            // chapter, verseStringLength for the last chapter, e.g. chapters 9 and 12 give 1 and
            // 2.
            var chapterStringLength = ("" + firstChapterInt).Length;
            var verseStringLength = ("" + lastChapterInt).Length;

            // ChapterCharacterRanges mark where chapter numbers sit inside Verses, as start and
            // length pairs.
            switch (format.GroupingStyle)
            {
                // 8:26
                case GroupingStyle.None:
                    result.Verses = String.Format("{0}{1}{2}", firstChapterInt, format.ChapterVerseDivider, firstVerseInt);
                    result.ChapterCharacterRanges.Add(new CharacterRange(0, chapterStringLength));
                    result.FirstChapter = firstChapterInt.ToString();
                    result.FirstVerses = String.Format("{0}{1}", format.ChapterVerseDivider, firstVerseInt);
                    break;
                // 7:17-19
                case GroupingStyle.ConsecutiveVerses:
                case GroupingStyle.Verses:
                    // GroupByStyle never lets a Verses or ConsecutiveVerses group cross a chapter,
                    // so first and last chapter match here and firstChapterInt serves both ends.
                    if (firstVerseInt != lastVerseInt)
                    {
                        if (format.RepeatChapterNumber)
                        {
                            // 63:1-63:7
                            result.Verses = String.Format("{0}{1}{2}{3}", firstChapterInt, format.ChapterVerseDivider, firstVerseInt, VerseHyphen);
                            result.ChapterCharacterRanges.Add(new CharacterRange(0, chapterStringLength));
                            // The second chapter starts right after the text built so far, e.g.
                            // "63:1-" has length 5, giving a range of start 5 and length 2 when
                            // ':' is the divider.
                            result.ChapterCharacterRanges.Add(new CharacterRange(result.Verses.Length, chapterStringLength));
                            result.Verses += String.Format("{0}{1}{2}", firstChapterInt, format.ChapterVerseDivider, lastVerseInt);
                            result.FirstChapter = firstChapterInt.ToString();
                            result.FirstVerses = String.Format("{0}{1}", format.ChapterVerseDivider, firstVerseInt);
                            result.ChapterHyphen = ChapterHyphen;
                            result.SecondChapter = lastChapterInt.ToString();
                            result.SecondVerses = String.Format("{0}{1}", format.ChapterVerseDivider, lastVerseInt);
                        }
                        else
                        {
                            // 7:17-19
                            result.Verses = String.Format("{0}{1}{2}{3}{4}", firstChapterInt, format.ChapterVerseDivider, firstVerseInt, VerseHyphen, lastVerseInt);
                            result.FirstChapter = firstChapterInt.ToString();
                            result.FirstVerses = String.Format("{0}{1}{2}{3}", format.ChapterVerseDivider, firstVerseInt, VerseHyphen, lastVerseInt);
                            result.ChapterCharacterRanges.Add(new CharacterRange(0, chapterStringLength));
                        }
                    }
                    else
                    {
                        // Reached for one reference, or for a ConsecutiveVerses group holding only
                        // repeats of the same verse, which then shows only through the multiplier.
                        result.Verses = String.Format("{0}{1}{2}", firstChapterInt, format.ChapterVerseDivider, firstVerseInt);
                        result.FirstChapter = firstChapterInt.ToString();
                        result.FirstVerses = String.Format("{0}{1}", format.ChapterVerseDivider, firstVerseInt);
                        result.ChapterCharacterRanges.Add(new CharacterRange(0, chapterStringLength));
                    }
                    break;
                // 1-7
                case GroupingStyle.ConsecutiveChapters:
                case GroupingStyle.Chapters:
                    // For Chapters every reference of the book is one group, so this spans the
                    // book's first to last chapter.
                    if (firstChapterInt != lastChapterInt)
                    {
                        result.Verses = String.Format("{0}{1}{2}", firstChapterInt, ChapterHyphen, lastChapterInt);
                        result.ChapterCharacterRanges.Add(new CharacterRange(0, chapterStringLength));
                        // The +1 steps over the hyphen, counted as one character, e.g. "9-12"
                        // gives ranges (0,1) and (2,2).
                        result.ChapterCharacterRanges.Add(new CharacterRange(chapterStringLength + 1, verseStringLength));
                        result.FirstChapter = firstChapterInt.ToString();
                        result.ChapterHyphen = ChapterHyphen;
                        result.SecondChapter = lastChapterInt.ToString();
                    }
                    else
                    {
                        // Within one chapter, a single verse is shown with its verse number, while
                        // several verses collapse to the chapter number alone.
                        if (firstVerseInt == lastVerseInt)
                        {
                            result.Verses = String.Format("{0}{1}{2}", firstChapterInt, format.ChapterVerseDivider, firstVerseInt);
                            result.FirstVerses = String.Format("{0}{1}", format.ChapterVerseDivider, firstVerseInt);
                        }
                        else
                        {
                            result.Verses = String.Format("{0}", firstChapterInt);
                        }
                        result.ChapterCharacterRanges.Add(new CharacterRange(0, chapterStringLength));
                        result.FirstChapter = firstChapterInt.ToString();
                    }
                    break;
            }

            // E.g. with prefix "(" and suffix ")" a group of three references gets "(3)"; a single
            // reference gets none.
            if (format.ShowMultiplier && (refs.Count > 1))
            {
                result.Multiplier = String.Format("{0}{1}{2}", format.MultiplierPrefix, refs.Count, format.MultiplierSuffix);
            }

            return result;
        }


        /// <summary>
        /// Splits the sorted list into runs sharing the first three characters, relying on the sort
        /// in Format to keep one book's references together.
        /// </summary>
        private static List<List<string>> GroupByBook(List<string> refs)
        {
            var bookGroups = new List<List<string>>();
            List<string> currentBookGroup = null;
            string currentBook = "";
            
            foreach (var refStr in refs)
            {
                var book = refStr.Substring(0, 3);
                // The null test opens the first group whatever currentBook starts as.
                if ((currentBookGroup == null) || (!currentBook.Equals(book)))
                {
                    currentBookGroup = new List<string>();
                    bookGroups.Add(currentBookGroup);
                }
                currentBookGroup.Add(refStr);
                currentBook = book;
            }

            return bookGroups;
        }


        /// <summary>
        /// Splits one book's sorted references into runs; each reference is tested only against the
        /// previous one, and every group gets at least one reference.
        /// </summary>
        private static List<List<string>> GroupByStyle(List<string> refs, GroupingStyle style)
        {
            var refStringsGroups = new List<List<string>>();
            List<string> currentRefGroup = null;
            // These starting values are never compared, since the null check opens the first
            // reference's group.
            int prevChapterInt = -1;
            int prevVerseInt = -1;
            
            foreach (var refStr in refs)
            {
                int chapterInt = int.Parse(refStr.Substring(3, 3));
                int verseInt = int.Parse(refStr.Substring(6, 3));

                bool needNewGroup = false;
                if (currentRefGroup == null)
                {
                    needNewGroup = true;
                }
                else
                {
                    // the refs are grouped by style
                    switch (style)
                    {
                        // Chapters never splits, so the whole book lands in one group.
                        case GroupingStyle.Chapters:
                            // need all refs to be in the first group
                            break;
                        case GroupingStyle.None:
                            needNewGroup = true;
                            break;
                        // E.g. 7:17, 7:17, 7:18, 7:20 gives [7:17, 7:17, 7:18] and [7:20]; a
                        // chapter change always splits, so 7:40 then 8:1 are never joined.
                        case GroupingStyle.ConsecutiveVerses:
                            // The same verse or the next one stays in the run.
                            if ((chapterInt != prevChapterInt) || ((verseInt != prevVerseInt) && (verseInt != (prevVerseInt + 1))))
                                needNewGroup = true;
                            break;
                        // Any verses of one chapter share a group, gaps included.
                        case GroupingStyle.Verses:
                            if (chapterInt != prevChapterInt)
                                needNewGroup = true;
                            break;
                        // Same or next chapter continues the run, e.g. chapters 3, 4, 4, 6 give
                        // [3, 4, 4] and [6]; verses are ignored.
                        case GroupingStyle.ConsecutiveChapters:
                            if ((chapterInt != prevChapterInt) && (chapterInt != (prevChapterInt + 1)))
                                needNewGroup = true;
                            break;
                    }
                }

                if (needNewGroup)
                {
                    currentRefGroup = new List<string>();
                    refStringsGroups.Add(currentRefGroup);
                }

                currentRefGroup.Add(refStr);

                prevChapterInt = chapterInt;
                prevVerseInt = verseInt;
            }
            
            return refStringsGroups;
        }
        
        /// <summary>
        /// One displayed row: Verses is the full text, while the other string fields hold its
        /// pieces and stay empty when a style has no such piece.
        /// </summary>
        public class Result
        {
            public string Book = "";
            public string RepeatedBook = "";
            public string Verses = "";      // combination of all of these fields for one row in the NI
            public string FirstChapter = "";
            public string FirstVerses = "";
            public string ChapterHyphen = "";
            public string SecondChapter = "";
            public string SecondVerses = "";
            public string Multiplier = "";
            /// <summary>
            /// Start and length of each chapter number within Verses.
            /// </summary>
            public List<CharacterRange> ChapterCharacterRanges = new List<CharacterRange>();
            /// <summary>
            /// The group's references in sorted order.
            /// </summary>
            public List<string> References = new List<string>();
        };
    }
}
