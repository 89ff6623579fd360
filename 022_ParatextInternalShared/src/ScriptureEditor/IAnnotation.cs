namespace Paratext.InternalShared.ScriptureEditor
{
    using System;
    using PtxUtils;
    using Paratext.Data;

    /// <summary>
    /// A tooltip font provider is a source for the font to use for the current form
    /// </summary>
    public interface AnnotationTooltipFontProvider
    {
        /// <summary>Gets the font to use for the annotation tooltips for the current form</summary>
        object Font { get; }

        /// <summary>Returns whether the text in question is right-to-left</summary>
        bool RightToLeft { get; }
    }

    /// <summary>
    /// Interface for an annotation on the scripture text
    /// </summary>
    public interface Annotation
    {
        /// <summary>
        /// Gets the scripture selection that identifies where the note anchors to the
        /// Scripture text
        /// </summary>
        ScriptureSelection ScriptureSelection { get; }

        /// <summary>
        /// Note should update selection based on the given adjusted anchor strings
        /// before returning the recalculated scripture selection
        /// </summary>
        ScriptureSelection RecalculatedScriptureSelection { get; set; }

        /// <summary>Style to render. Should be a commentary note style.</summary>
        string Style { get; }

        /// <summary>Icon to render (optional)</summary>
        string Icon { get; }

        /// <summary>Handle a click on this note thread. Returns true if the click was used.</summary>
        bool Click(int button, bool onIcon, object control, Coordinates point);

        /// <summary>Hover text (optional)</summary>
        string HoverText { get; }
    }

    /// <summary>
    /// Show notes flags.
    /// </summary>
    [Flags]
    public enum ShowNotes
    {
        /// <summary>No notes displayed.</summary>
        None = 0,
        /// <summary>Footnotes displayed.</summary>
        Footnotes = 1,
        /// <summary>Crossrefs displayed.</summary>
        CrossReferences = 2,
        /// <summary>Extra footnotes displayed.</summary>
        ExtendedFootnotes = 4,
        /// <summary>Extra crossrefs displayed.</summary>
        ExtendedCrossReferences = 8,
        /// <summary>Footnotes and crossrefs displayed.</summary>
        FootnotesAndCrossRefs = Footnotes | CrossReferences,
        /// <summary>Study notes (extra footnotes and crossrefs) displayed.</summary>
        StudyNotes = ExtendedFootnotes | ExtendedCrossReferences,
        /// <summary>All notes displayed.</summary>
        All = 15,
    }
}
