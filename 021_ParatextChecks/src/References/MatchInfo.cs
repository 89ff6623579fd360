using System.Collections.Generic;
using System.Text;

namespace Paratext.Checks.References
{
    /// <summary>
    /// One parsed reference split into its matched parts; each part keeps its own text and
    /// position.
    /// </summary>
    public class MatchInfo
    {
        public int Offset { get; set; }

        private string _refOnly;

        public GroupInfo ExtraStart;
        public GroupInfo Book;
        public GroupInfo BookChapSep;
        public GroupInfo Chapter;
        public GroupInfo ChapVerseSep;
        public GroupInfo Verse;
        public List<VerseInfo> FollowingVerses;
        public GroupInfo ExtraEnd;
        public GroupInfo MajorRangeSep;
        public GroupInfo Final;

        /// <summary>Don't call this</summary>
        public MatchInfo()
        {
            // This is only is public to support Catharsis coding style for constructing types from text representation
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="refOnly">The xref string</param>
        /// <param name="offset">The offset to the reference</param>
        public MatchInfo(string refOnly, int offset)
        {
            // When built from a whole string, WholeRef and RefOnly return that string and ignore
            // the part fields.
            _refOnly = refOnly;
            Offset = offset;
        }

        /// <summary>Retrieves the whole reference if constructed by catalog regex</summary>
        public string WholeRef
        {
            get
            {
                if (_refOnly != null)
                    return _refOnly;

                var sb = new StringBuilder();
                sb.Append(ExtraStart);
                sb.Append(Book);
                sb.Append(BookChapSep);
                sb.Append(Chapter);
                sb.Append(ChapVerseSep);
                sb.Append(AllVerses);
                // ExtraEnd is kept as matched, like ExtraStart, so the whole reference covers the
                // matched span that starts at Offset.
                if (ExtraEnd.Matched)
                    sb.Append(ExtraEnd);
                sb.Append(Final);
                return sb.ToString();
            }
        }

        /// <summary>Retrieves the reference only if constructed by catalog regex</summary>
        public string RefOnly
        {
            get
            {
                if (_refOnly != null)
                    return _refOnly;

                var sb = new StringBuilder();
                sb.Append(Book);
                sb.Append(BookChapSep);
                sb.Append(Chapter);
                sb.Append(ChapVerseSep);
                sb.Append(AllVerses);
                return sb.ToString();
            }
        }

        /// <summary>
        /// Offset of the reference text itself, skipping any leading text matched as ExtraStart.
        /// </summary>
        public int RefOnlyOffset => ExtraStart.Matched ? Offset + ExtraStart.Length : Offset;

        /// <summary>
        /// Returns a string of all verses in the ref, including any subsequent
        /// <see cref="VerseInfo"/>'s.
        /// </summary>
        public string AllVerses
        {
            get
            {
                if (FollowingVerses == null)
                    return Verse;

                var sb = new StringBuilder();
                sb.Append(Verse);
                foreach (var verse in FollowingVerses)
                    sb.Append(verse.VerseSep).Append(verse.Verse);
                return sb.ToString();
            }
        }

        /// <summary>
        /// Returns a string of all verses in the ref, including any subsequent
        /// <see cref="VerseInfo"/>'s, with vernacular numbers cleaned up to the scripture.
        /// </summary>
        public string AllCleanedVerses
        {
            get
            {
                // Without following verses only the single verse's cleaned text is returned.
                if (FollowingVerses == null)
                    return Verse.CleanedText;

                var sb = new StringBuilder();
                sb.Append(Verse.CleanedText);
                foreach (var verse in FollowingVerses)
                    sb.Append(verse.VerseSep).Append(verse.Verse.CleanedText);
                return sb.ToString();
            }
        }

        public virtual bool AnyRefPart => Book.Matched || Chapter.Matched || Verse.Matched;

        public bool BookOnly => Book.Matched && !Chapter.Matched && !Verse.Matched;
        /// <summary>
        /// Chapter-only means a chapter with no book and no verse, e.g. a bare number within an
        /// earlier book context.
        /// </summary>
        public bool ChapterOnly => !Book.Matched && Chapter.Matched && !Verse.Matched;

        /// <summary>
        /// Adds a given <see cref="VerseInfo"/> to the following verses list.
        /// </summary>
        /// <param name="verseInfo"></param>
        /// <param name="index"></param>
        public void AddFollowingVerse(VerseInfo verseInfo, int index = -1)
        {
            if (FollowingVerses == null)
                FollowingVerses = new List<VerseInfo>(1);
            // A negative index appends; otherwise the verse is inserted at that position, which
            // must not exceed the count.
            FollowingVerses.Insert(index >= 0 ? index : FollowingVerses.Count, verseInfo);
        }

        public override string ToString()
        {
            return WholeRef;
        }
    }
}
