namespace Paratext.InternalShared.Terms
{
    using System.Collections.Generic;
    using Paratext.Data;
    using Paratext.Data.Terms;
    using SIL.Scripture;

    /// <summary>
    /// List of references generator interface
    /// </summary>
    public interface IReferencesGenerator
    {
        /// <summary>Start the list of references</summary>
        void Begin(List<ScrText> projects, IEnumerable<string> fontFamilies, bool showWhitespace);

        /// <summary>End the list of references</summary>
        void End(int outsideOfVerseRange, int outsideOfCreatedBooks, bool listOfReferencesTruncated);

        /// <summary>Start a reference</summary>
        void BeginReference(VerseRef verseRef);

        /// <summary>End a reference</summary>
        void EndReference();

        /// <summary>Start a project</summary>
        void BeginProject(int projectNumber, ScrText scrText);

        /// <summary>Begin a cell</summary>
        void BeginCell(VerseRef vref);

        /// <summary>End a cell</summary>
        void EndCell();

        /// <summary>Begin the cell header</summary>
        void BeginCellHeader();

        /// <summary>End the cell header</summary>
        void EndCellHeader();

        /// <summary>Add some verse text</summary>
        void AddVerseText(string verseText);

        /// <summary>Add some readonly rendering status text</summary>
        void AddReadonlyRenderingStatus(string status);

        /// <summary>Add some editable rendering status text</summary>
        void AddEditableRenderingStatus(VerseRef vref, string className);

        /// <summary>Add a link</summary>
        void AddLink(VerseRef verseref);

        /// <summary>Add an edit link</summary>
        void AddEditLink(VerseRef verseref);

        /// <summary>Returns the output string</summary>
        string ToOutputString();
    }
}
