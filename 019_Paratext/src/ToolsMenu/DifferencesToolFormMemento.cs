/*
 * Holds the saved settings of a window that compares two texts: display toggles, a getter and
 * putter name and id for each of two sources, a revision and stage for each side, an optional
 * verse range and a title format.
 */
using Paratext.Base.ParatextWindows;
using Paratext.Data;
using Paratext.Data.Repository;
using SIL.Scripture;
using NetLoc;

namespace Paratext.ToolsMenu
{
	public class DifferencesToolFormMemento : ParatextWindowMemento
	{
		#region Display Settings

		/// <summary>
		/// Display options start at All, while every other field starts at its type's default.
		/// </summary>
		public DiffToolDisplayOptions DisplayOptions = DiffToolDisplayOptions.All;
		public bool TwoPane;
		public bool ShowInvisibleCharacters;
		public bool ByChapter;
		public bool DoubleSpaced;
		public bool HideUnchangedPara;
		public bool ShowVerseTextOnly;
		public bool ShowOlderText;
		#endregion
		// 2 Data Sources
		public string PaneCaption1;
		public string TextGetter1;
		public HexId TextGetter1Id;
		public string TextPutter1;
		public HexId TextPutter1Id;

		public string PaneCaption2;
		public string TextGetter2;
		public HexId TextGetter2Id;
		public string TextPutter2;
		public HexId TextPutter2Id;

		// TextGetter specific
		public string ScrTextName2;
		public HexId ScrTextId2;
		public HgRevision Revision1;
		public int StageToShow1;
		public HgRevision Revision2;
		public int StageToShow2;

		public VerseRef FilteredStartRef;
		public VerseRef FilteredEndRef;
		public string WindowTitleFormatStr;

		/// <summary>
		/// The assembly-qualified name of DifferencesToolForm is a string from which that window
		/// type can be resolved.
		/// </summary>
		public override string WindowType => typeof(DifferencesToolForm).AssemblyQualifiedName;
		public override string LocalizedName
		{
			get
			{
				// {0} takes ScrTextName from the base memento and {1} takes ScrTextName2.
				return string.Format(Localizer.Str("DifferencesToolForm_16", "Compare versions for {0} and {1}"), ScrTextName, ScrTextName2);
			}
		}
	}
}
