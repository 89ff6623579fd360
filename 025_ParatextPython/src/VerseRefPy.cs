/*
 * Wraps a verse reference for Python scripts. Versifications go to and from ints through
 * PythonUtils, while navigation and parsing forward to the wrapped VerseRef. ScrTextPy reads the
 * wrapped value through ReferenceInternal when it fetches or stores text.
 */
using PtxUtils;
using SIL.Scripture;

namespace Paratext.Python
{
    public sealed class VerseRefPy
    {
        /// <summary>
        /// Not readonly, because the Book setter replaces the whole value after it edits a boxed
        /// copy.
        /// </summary>
        VerseRef verseRef;

        public VerseRefPy()
        {
            verseRef = new VerseRef();
        }

        public VerseRefPy(int bookNum, int chapterNum, int verseNum)
        {
            verseRef = new VerseRef(bookNum, chapterNum, verseNum);
        }

        internal VerseRef ReferenceInternal => verseRef;

        public string AsString => verseRef.ToString();

        public int BBBCCCVVV => verseRef.BBBCCCVVV;

        public int Book
        {
            get
            {
                return verseRef.BookNum;
            }
            set
            {
                // Book numbers up to Canon.LastBook, negative ones included, go through the normal
                // setter.
                if (value <= Canon.LastBook)
                {
                    verseRef.BookNum = value;
                    return;
                }
                // Larger numbers are written by reflection straight into the bookNum field as a
                // short, so the setter's own handling is bypassed. The boxed copy is edited and
                // then unboxed back into the field. Values above 32767 wrap when cast to short.
                var boxedRef = (object)verseRef;
                ReflectionHelperLite.SetField(boxedRef, "bookNum", (short)value);
                verseRef = (VerseRef)boxedRef;
            }
        }

        public int Chapter
        {
            get
            {
                return verseRef.ChapterNum;
            }
            set
            {
                verseRef.ChapterNum = value;
            }
        }

        public int LastBook => Canon.LastBook;

        public int LastChapter => verseRef.LastChapter;

        public int LastVerse => verseRef.LastVerse;

        public string Segment => verseRef.Segment();

        public bool Valid => verseRef.Valid;

        public int Verse
        {
            get
            {
                return verseRef.VerseNum;
            }
            set
            {
                verseRef.VerseNum = value;
            }
        }

        public int Versification
        {
            get
            {
                // A null versification reads as 0.
                if (verseRef.Versification != null)
                    return PythonUtils.CreateIntVersification(verseRef.Versification);
                return 0;
            }
            set
            {
                // Values 0 to 10 pick a standard versification. Any other value is matched against
                // the path hashes of customized project versifications and falls back to Unknown.
                verseRef.Versification = PythonUtils.GetVersificationFromInt(value);
            }
        }

        public void ChangeVersification(int newVersification)
        {
            verseRef.ChangeVersification(PythonUtils.GetVersificationFromInt(newVersification));
        }

        public void NextVerse()
        {
            verseRef.NextVerse();
        }

        public void Parse(string verseRefStr)
        {
            // Every dot becomes a colon first, so "GEN 1.1" parses like "GEN 1:1".
            verseRef.Parse(verseRefStr.Replace('.', ':'));
        }

        public void PreviousVerse()
        {
            verseRef.PreviousVerse();
        }

        public void SetToEnd()
        {
            // Order matters here: the book is set before LastChapter is read, and the chapter
            // before LastVerse. Each last value depends on the fields set just before it.
            verseRef.BookNum = Canon.LastBook;
            verseRef.ChapterNum = verseRef.LastChapter;
            verseRef.VerseNum = verseRef.LastVerse;
        }
    }
}
