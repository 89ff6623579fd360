/*
 * Holds a Scripture text window's saved state as public fields with defaults, so the window can be
 * stored and restored. Its window type names TextForm, and its display name fills the project name
 * into a localized pattern.
 */
using Paratext.Base.ParatextWindows;
using System.Collections.Generic;
using NetLoc;

namespace Paratext
{
    /// <summary>
    /// A serializable class that remembers the current state of a Scripture TextForm.
    /// </summary>
    public class TextFormMemento: ParatextWindowMemento
    {
		/// <summary>
		/// Gives the full assembly-qualified name of TextForm, not just its short name.
		/// </summary>
		public override string WindowType => typeof(TextForm).AssemblyQualifiedName;

		public double Zoom		= 1.0;
		public string ViewName;
        public double[] SecondaryViewProportions;
        public bool[] SecondaryViewCollapsed;
        public double[] SecondaryViewZooms;
		/// <summary>
		/// Starts as an empty string rather than null.
		/// </summary>
		public string UnsavedUsfm = "";
		public bool ByChapter	= true;
		public bool HighlightTermRenderings; // = false;
		public bool HighlightInvalidCharacters; // = false;
		public bool SpellingOn; // = false;
		public bool ShowDerivedStatusIcons = true;
	    public int ShowNotes;
        public int CurrentFootnotes;
        public HashSet<string> ShowConsultantNotes = new HashSet<string>();
        public HashSet<Data.HexId> ShowConsultantNoteIds = new HashSet<Data.HexId>();
        public bool CopyrightBannerDismissed; // = false;
        public bool CallerToLeftOfSelection; // = false
        public HashSet<string> EnabledPluginAnnotationSourceIds = new HashSet<string>();

		/// <summary>
		/// With ScrTextName "ABC", the English pattern gives "Text window for ABC".
		/// </summary>
		public override string LocalizedName => string.Format(Localizer.Str("TextFormMemento_1", "Text window for {0}"), ScrTextName);
	}
}
