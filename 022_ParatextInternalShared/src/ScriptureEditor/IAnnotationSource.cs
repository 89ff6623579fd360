namespace Paratext.InternalShared.ScriptureEditor
{
    using System;
    using System.Collections.Generic;
    using System.Xml;
    using Paratext.Data;
    using PtxUtils;
    using SIL.Scripture;

    /// <summary>View modes</summary>
    public enum ViewEditMode : int
    {
        /// <summary>Fully editable</summary>
        Edit,
        /// <summary>readonly only</summary>
        ReadOnly,
        /// <summary>Body is readonly (footnotes and headings) only</summary>
        BodyReadOnly,
        /// <summary>Read-only except in the regions hidden from the body text, which stay editable
        /// (PartiallyEditableEditHandler)</summary>
        ReadOnlyOutsideHiddenRegions,
    }

    /// <summary>
    /// Different keywords identifying secondary views in the display area of the main window.
    /// </summary>
    public enum SecondaryViewCategories : int
    {
        /// <summary>A normal secondary view component</summary>
        Normal,
        /// <summary>A secondary view component for notes of one kind or another (Footnotes,
        /// Endnotes, Crossrefs, etc.)</summary>
        Footnotes,
        /// <summary>A secondary view component in a sidebar (including all the Translation Notes
        /// components)</summary>
        FloatingSuggestion
    }

    /// <summary>
    /// Interface for source of Annotations for the scripture text.
    /// </summary>
    public interface AnnotationSource
    {
        /// <summary>Returns whether to adjust selections and annotations in the view to start at
        /// beginning of word and end before space</summary>
        bool MaintainSelectionsOnWordBoundaries { get; }

        /// <summary>Returns whether to adjust selections and annotations for duplicate spaces</summary>
        bool AdjustForDuplicateSpaces { get; }

        /// <summary>Returns whether to consider selections at end of a form as part of the annotation</summary>
        bool AllowAtEndOfEditableText { get; }

        /// <summary>Assign the annotations to the given set of verses.</summary>
        void AssignVerses(ScrText scrText, List<VerseRef> verses, object usfmSource);

        /// <summary>Returns annotations that are attached to the verse. The annotations are for the given usfm text.</summary>
        IEnumerable<Annotation> GetAnnotations(ScrText scrText, VerseRef verseRef, string usfm);

        /// <summary>
        /// Gets the annotations for the default view - uses the entire formatted text as context
        /// and the text font to view them.
        /// </summary>
        /// <param name="scrText">The scripture text</param>
        /// <param name="verseRef">The single verse to return annotations for</param>
        /// <returns>Enumerable collection of annotations</returns>
        IEnumerable<Annotation> GetAnnotations(ScrText scrText, VerseRef verseRef);

        /// <summary>Get CSS to display annotations.</summary>
        string GetCss(double zoom);

        /// <summary>Fires whenever Paratext annotations change for any view. </summary>
        event EventHandler<AnnotationsChangedEventArgs> AnnotationsChanged;
    }

    /// <summary>
    /// Converts USFM to XHTML and back.
    /// </summary>
    public interface UsfmXhtmlConverter
    {
        /// <summary>
        /// Convert USFM to XHTML using this converter. Also converts USX to XHTML using this converter. Stores the
        /// resulting USX in the optional given parameter.
        /// </summary>
        string UsfmToXhtml(object usfm, XmlDocument convertedUsx = null,
            Dictionary<string, Annotation> annotationsMap = null);

        /// <summary>
        /// Convert the given XHTML to USFM.
        /// </summary>
        object XhtmlToUsfm(string xhtml, object existingUsfm);

        /// <summary>
        /// Does the XHTML from usfm correspond well enough to allow converting it back to usfm?
        /// </summary>
        bool Reversible { get; }

        /// <summary>Get CSS to display USX in XHTML.</summary>
        string GetCss(double zoom, IEnumerable<string> fontFamilies);

        /// <summary>
        /// Fires when annotations are mapped by the last conversion.
        /// </summary>
        event EventHandler<AnnotationsMappedEventArgs> AnnotationsMapped;

        /// <summary>Get or set last USX document generated during USFM to XHTML conversion.</summary>
        XmlDocument LastUsx { get; set; }

        /// <summary>Get or set last annotations map generated during USFM to XHTML conversion.</summary>
        Dictionary<string, Annotation> LastAnnotationsMap { get; set; }
    }
}
