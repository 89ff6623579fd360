/*
 * Gives Python scripts one Paratext project: its settings, its stylesheet tags, and reading and
 * writing USFM for a book or a chapter. The wrapped ScrText is fixed at construction, either found
 * by name or newly made for the default user, and the internal constructor rejects resource
 * projects. GetText and PutText clone the caller's reference and give the clone the project's own
 * versification object when the numbers match. Every write passes the shared static WriteLock.
 * Members left from older file-based access throw NotImplementedException.
 */
using Paratext.Data;
using Paratext.Data.Users;
using PtxUtils;
using System;
using System.Linq;

namespace Paratext.Python
{
    public sealed class ScrTextPy
    {
        /// <summary>
        /// Static, so every instance shares one lock. PutText passes it on with each write.
        /// </summary>
        public static WriteLock WriteLock;

        readonly ScrText scrText;

        internal ScrTextPy(ScrText scrText)
        {
            // Checked before the field is set, so a name lookup that resolves to a resource also
            // fails here.
            if (scrText.IsResourceProject)
                throw new ArgumentException($"{scrText.Name} is a resource text and resources may not be used in Python scripts");

            this.scrText = scrText;
        }

        public ScrTextPy()
        {
            // Builds a fresh ScrText for the default registered user instead of loading a project.
            // The resource check in the internal constructor is not run on this path.
            scrText = new ScrText(RegistrationInfo.DefaultUser);
        }

        /// <summary>
        /// Finds the project by name and hands it to the internal constructor, so the resource
        /// check applies here too.
        /// </summary>
        public ScrTextPy(string scrTextName)
            : this(ScrTextCollection.Get(scrTextName, false, false))
        { }

        public string BooksPresent => scrText.Settings.BooksPresentSet.Books;

        public string DefaultFont => scrText.Settings.DefaultFont;

        public int DefaultFontSize => scrText.Settings.DefaultFontSize;

        public string Directory => scrText.Directory;

        public bool Editable => scrText.Settings.Editable;

        public string FullName => scrText.Settings.FullName;

        public string Language => scrText.Settings.LanguageID.Id;

        public bool LeftToRight => !scrText.RightToLeft;

        public string Name => scrText.Name;

        /// <summary>
        /// Lists every project in the collection except resources, one name per line with CRLF. The
        /// mask All &amp; ~Resources clears the resource flag. The result does not depend on this
        /// instance's project.
        /// </summary>
        public string TextsPresent => string.Join("\r\n",
            ScrTextCollection.ScrTexts(IncludeProjects.All & ~IncludeProjects.Resources)
            .Select(scr => scr.Name)
        );

        public string SettingsDirectory
        {
            get
            {
                var path = ScrTextCollection.SettingsDirectory;
                // Adds a trailing backslash so scripts can append a file name directly. For
                // example, "Settings" becomes "Settings\", and a path that already ends with one
                // is left as it is.
                if (!path.EndsWith('\\'))
                    path += '\\';
                return path;
            }
        }

        public string StyleSheet => scrText.Settings.DefaultStylesheetFileName;

        /// <summary>
        /// Encoded by CreateIntVersification: a standard versification gives its enum number, and a
        /// customized Unknown one gives a hash of its path.
        /// </summary>
        public int Versification => PythonUtils.CreateIntVersification(scrText.Settings.Versification);

        public string GetParameterValue(string paramName)
        {
            return scrText.Settings.GetSetting(paramName, "", true);
        }

        public string GetText(VerseRefPy verseRef, int singleChapter, int doMapIn)
        {
            // The clone gets the project's versification below, and the reference inside verseRef
            // keeps its own.
            var vRef = verseRef.ReferenceInternal.Clone();
            // Only numbers are compared. When the caller's versification number equals the
            // project's type number, the project's own versification object is used. Nonzero ints
            // for singleChapter and doMapIn mean true.
            if (verseRef.Versification == (int)scrText.Settings.Versification.Type)
                vRef.Versification = scrText.Settings.Versification;
            return scrText.GetText(vRef, singleChapter != 0, doMapIn != 0);
        }

        public int MaxChapter(VerseRefPy verseRef)
        {
            var vRef = verseRef.ReferenceInternal;
            // Asks for the text with the single-chapter flag off and no mapping. The result is the
            // number of pieces that SplitIntoChapters makes of it.
            var bookText = scrText.GetText(vRef, false, false);
            return ScrText.SplitIntoChapters(scrText.Name, vRef.BookNum, bookText).Count;
        }

        public ScrTagPy NthTag(int index)
        {
            // Valid indexes run from 0 to TagCount minus 1. Any other index returns null instead
            // of throwing.
            if (0 <= index && index < scrText.DefaultStylesheet.TagCount)
                return new ScrTagPy(scrText.DefaultStylesheet[index]);
            return null;
        }

        public void PutText(VerseRefPy verseRef, int singleChapter, int doMapOut, string usfm)
        {
            var vRef = verseRef.ReferenceInternal.Clone();
            if (verseRef.Versification == (int)scrText.Settings.Versification.Type)
                vRef.Versification = scrText.Settings.Versification;
            // Only the book and, when singleChapter is nonzero, the chapter are passed. Zero sends
            // chapter 0 instead, and the verse number is not used.
            scrText.PutText(vRef.BookNum, singleChapter != 0 ? vRef.ChapterNum : 0, doMapOut != 0, usfm, WriteLock);
        }

        public void Save(string fileName)
        {
            // Only the project's own name is accepted, so a script cannot save under another name.
            // The call then saves the project.
            if (fileName != scrText.Name)
                throw new ArgumentException("Can not save project to another file.");
            scrText.Save();
        }

        public void SetParameterValue(string paramName, string value)
        {
            scrText.Settings.SetSetting(paramName, value);
        }

        public int TagIndex(string tagName)
        {
            // Returns whatever GetTagIndex gives for the name. A found index can be passed to
            // NthTag.
            return scrText.DefaultStylesheet.GetTagIndex(tagName);
        }

        /// <summary>
        /// Reading either property throws, and its message points scripts to the built-in Encoding
        /// variable.
        /// </summary>
        public int CodePage => throw new NotImplementedException("CodePage is obselete. Use the built-in 'Encoding' variable");

        public string Encoding => throw new NotImplementedException("Encoding should be accessed from the built-in 'Encoding' variable");

        public string FileNameForm => throw new NotImplementedException();
        public string FileNamePostPart => throw new NotImplementedException();
        public string FileNamePrePart => throw new NotImplementedException();
        public string FileNameChapterNumberForm => throw new NotImplementedException();

        /// <summary>
        /// This class previously allowed direct access to a project's Scripture files, but
        /// puting the format in one spot (the ScrText class)
        /// </summary>
        public TextEnumPy TextEnum(VerseRefPy startRef, VerseRefPy endRef, int textTypeFilter, int textPropSmushing)
        {
            throw new NotImplementedException("If someone gets this, we should cry. :(");
        }

        /// <summary>
        /// This class previously allowed direct access to a project's Scripture files, but
        /// puting the format in one spot (the ScrText class)
        /// </summary>
        public string FileName(VerseRefPy reference, out VerseRefPy startRef, out VerseRefPy endRef, int alwaysReturnName)
        {
            throw new NotImplementedException("FileName should not be used as it's not good to directly access the Paratext Scripture files");
        }

        /// <summary>
        /// This class previously allowed direct access to a project's Scripture files, but
        /// puting the format in one spot (the ScrText class)
        /// </summary>
        public string NthFileName(int fileNum, out VerseRefPy startRef, out VerseRefPy endRef)
        {
            throw new NotImplementedException("NthFileName should not be used as it's not good to directly access the Paratext Scripture files");
        }

        /// <summary>
        /// This was used in the old days when PT used one file per chapter.  Not anymore!
        /// </summary>
        public void SetNaming(string prePart, string postPart, string bookPart, string chapterPart)
        {
            throw new NotImplementedException("SetNaming should not be used as the file naming should not be changed after a project is created");
        }
    }
}
