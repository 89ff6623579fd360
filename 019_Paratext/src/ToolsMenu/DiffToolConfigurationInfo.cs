using NetLoc;
using Paratext.Base.ParatextWindows;
using Paratext.Data;
using Paratext.Data.Repository;
using SIL.Scripture;

namespace Paratext.ToolsMenu
{
	/// <summary>Information used to configure a <see cref="DifferencesToolForm"/>.</summary>
	public sealed class DiffToolConfigurationInfo
	{
		/// <summary>
		/// Verse history starts with the revision chooser only, and never restores a memento,
		/// because its filter range is specific to the request.
		/// </summary>
		public static DiffToolConfigurationInfo ForVerseHistory(ScrText scrText, VerseRef initialVerseRef,
			VerseRef filteredStartRef, VerseRef filteredEndRef)
		{
			DiffToolConfigurationInfo info = ForRevisions(scrText, initialVerseRef,
				DiffToolDisplayOptions.ShowRevisionChooser);
			info.FilterStartRef = filteredStartRef;
			info.FilterEndRef = filteredEndRef;
			info.AllowMementoRestore = false;
			string format = Localizer.Str("DiffToolConfigurationInfo_1", "View Verse History: {1}");
			// The title shows the range placeholders only when both ends are set. With equal ends,
			// only one reference is shown.
			if (filteredStartRef.IsDefault || filteredEndRef.IsDefault)
				info.WindowTitleFormatString = format;
			else if (filteredStartRef.Equals(filteredEndRef))
				info.WindowTitleFormatString = format + " {2}";
			else
				info.WindowTitleFormatString = format + " {2}-{3}";
			info.VerseHistoryView = true;
			return info;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DiffToolConfigurationInfo"/> class for
		/// comparing current and most recent saved text.
		/// </summary>
		public static DiffToolConfigurationInfo ForRevisions(ScrText scrText, VerseRef initialVerseRef,
			DiffToolDisplayOptions displayOptions = DiffToolDisplayOptions.All)
		{
			return ForRevisions(scrText, null, null, initialVerseRef, displayOptions);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DiffToolConfigurationInfo"/> class for
		/// comparing a commit and (the project's current version based on) another commit.  If
		/// revision2 is null, compares revision1 to the project's current version.
		/// </summary>
		public static DiffToolConfigurationInfo ForRevisions(ScrText scrText, HgRevision revision1, HgRevision revision2,
			VerseRef initialVerseRef, DiffToolDisplayOptions displayOptions = DiffToolDisplayOptions.All)
		{
			// Stages -1 and -2 are passed through unchanged to the panes. Both sides use the same
			// project.
			return ForRevisions(scrText, revision1, -1, scrText, revision2, -2,
				initialVerseRef, displayOptions);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DiffToolConfigurationInfo"/> class for
		/// comparing two commits.
		/// </summary>
		public static DiffToolConfigurationInfo ForRevisions(ScrText scrText1, HgRevision revision1, int stageToShow1,
			ScrText scrText2, HgRevision revision2, int stageToShow2, VerseRef initialVerseRef,
			DiffToolDisplayOptions displayOptions = DiffToolDisplayOptions.All)
		{
			DiffToolConfigurationInfo info = new DiffToolConfigurationInfo();
			info.ScrText1 = scrText1;
			info.ScrText2 = scrText2;
			info.Revision1 = revision1;
			info.Revision2 = revision2;
			info.StageToShow1 = stageToShow1;
			info.StageToShow2 = stageToShow2;
			info.InitialVerseRef = initialVerseRef;
			info.DisplayOptions = displayOptions;
			info.CreatedFromRevisions = true;
			return info;
		}

		/// <summary>
		/// Initializes a new instance of the DiffToolConfigurationInfo class for comparing
		/// two texts.  textPutter1 and textPutter2 can be null if the corresponding text
		/// isn't editable.
		/// </summary>
		public static DiffToolConfigurationInfo ForGetPutTexts(ScrText scrText, string paneCaption1,
			IGetText textGetter1, IPutText textPutter1, string paneCaption2, IGetText textGetter2, IPutText textPutter2,
			VerseRef initialVerseRef, DiffToolDisplayOptions displayOptions, bool navToolbarEnabled = true)
		{
			DiffToolConfigurationInfo info = new DiffToolConfigurationInfo();
			info.NavToolbarEnabled = navToolbarEnabled;
			info.ScrText1 = scrText;
			info.ScrText2 = scrText;
			info.PaneCaption1 = paneCaption1;
			info.PaneCaption2 = paneCaption2;
			info.TextGetter1 = textGetter1;
			info.TextGetter2 = textGetter2;
			info.TextPutter1 = textPutter1;
			info.TextPutter2 = textPutter2;
			info.InitialVerseRef = initialVerseRef;
			info.DisplayOptions = displayOptions;
			info.CreatedFromRevisions = false;
			info.AllowMementoRestore = false;
			return info;
		}

		/// <summary>
		/// Creates a DiffToolConfigurationInfo that restores the given memento.
		/// </summary>
		/// <exception cref="RestoreMementoException">If the memento no longer references an
		/// installed project.</exception>
		public static DiffToolConfigurationInfo FromMemento(DifferencesToolFormMemento memento)
		{
			// Every project named by the memento must still be found. Any lookup that fails aborts
			// the restore with RestoreMementoException, rather than opening a partial comparison.
			ScrText scrText1 = ScrTextCollection.FindById(memento.ScrTextId, memento.ScrTextName, false, false, true);
			if (scrText1 == null)
				throw new RestoreMementoException();
			DiffToolConfigurationInfo info;
			// When ScrTextName2 is present, the memento was saved from a revision comparison; when
			// it is absent, it was saved from a get/put text comparison.
			if (memento.ScrTextName2 != null)
			{
				ScrText scrText2 = ScrTextCollection.FindById(memento.ScrTextId2, memento.ScrTextName2, false, false, true);
				if (scrText2 == null)
					throw new RestoreMementoException();
				info = ForRevisions(scrText1, memento.Revision1, memento.StageToShow1, scrText2, memento.Revision2,
					memento.StageToShow2, memento.Reference, memento.DisplayOptions);
			}
			else
			{
				ScrText textGetter1 = ScrTextCollection.FindById(memento.TextGetter1Id, memento.TextGetter1, false, false, true);
				ScrText textGetter2 = ScrTextCollection.FindById(memento.TextGetter2Id, memento.TextGetter2, false, false, true);
				if (textGetter1 == null || textGetter2 == null)
					throw new RestoreMementoException();
				ScrText textPutter1 = null;
				// A null putter name means that pane was read-only, so it stays null instead of
				// being treated as a missing project.
				if (memento.TextPutter1 != null)
				{
					textPutter1 = ScrTextCollection.FindById(memento.TextPutter1Id, memento.TextPutter1, false, false, true);
					if (textPutter1 == null)
						throw new RestoreMementoException();
				}
				ScrText textPutter2 = null;
				if (memento.TextPutter2 != null)
				{
					textPutter2 = ScrTextCollection.FindById(memento.TextPutter2Id, memento.TextPutter2, false, false, true);
					if (textPutter2 == null)
						throw new RestoreMementoException();
				}
				// ForGetPutTexts clears AllowMementoRestore, so a restored text comparison will
				// not be saved again.
				info = ForGetPutTexts(scrText1, memento.PaneCaption1, textGetter1, textPutter1,
					memento.PaneCaption2, textGetter2, textPutter2, memento.Reference, memento.DisplayOptions);
			}
			info.FilterStartRef = memento.FilteredStartRef;
			info.FilterEndRef = memento.FilteredEndRef;
			info.WindowTitleFormatString = memento.WindowTitleFormatStr;
			return info;
		}

		private DiffToolConfigurationInfo()
		{
			this.AllowMementoRestore = true;
			this.DisplayOptions = DiffToolDisplayOptions.All;
			// int.MinValue marks a stage that was never set. Only ForRevisions assigns real
			// stages.
			this.StageToShow1 = int.MinValue;
			this.StageToShow2 = int.MinValue;
		}

		/// <summary>
		/// ScrText of the left or top pane.
		/// </summary>
		public ScrText ScrText1 { get; private set; }

		/// <summary>
		/// Caption for the left or top pane.
		/// </summary>
		public string PaneCaption1 { get; private set; }

		/// <summary>
		/// Revision for the left or top pane, or null to show the working directory version.
		/// If CreatedFromRevisions is false, this property should not be used.
		/// </summary>
		public HgRevision Revision1 { get; private set; }

		/// <summary>
		/// The stage passed to the left revision combo. It is int.MinValue unless the object was
		/// built by ForRevisions.
		/// </summary>
		public int StageToShow1 { get; private set; }

		/// <summary>
		/// The get interface for the left or top pane.
		/// </summary>
		public IGetText TextGetter1 { get; private set; }

		/// <summary>
		/// The put interface for the left or top pane.
		/// </summary>
		public IPutText TextPutter1 { get; private set; }

		/// <summary>
		/// ScrText of the right or bottom pane.
		/// </summary>
		public ScrText ScrText2 { get; private set; }

		/// <summary>
		/// Caption for the right or bottom pane.
		/// </summary>
		public string PaneCaption2 { get; private set; }

		/// <summary>
		/// Revision for the right or bottom pane, or null to show the working directory version.
		/// If CreatedFromRevisions is false, this property should not be used.
		/// </summary>
		public HgRevision Revision2 { get; private set; }

		public int StageToShow2 { get; private set; }

		/// <summary>
		/// The get interface for the right or bottom pane.
		/// </summary>
		public IGetText TextGetter2 { get; private set; }

		/// <summary>
		/// The put interface for the right or bottom pane, or null if the other pane isn't
		/// editable.
		/// </summary>
		public IPutText TextPutter2 { get; private set; }

		/// <summary>
		/// Format string to use for the window title.  Null for the default.
		/// </summary>
		public string WindowTitleFormatString { get; private set; }

		/// <summary>
		/// Whether this object was created using ForRevisions; if so, Revision1 and Revision2
		/// contain the required information.
		/// </summary>
		public bool CreatedFromRevisions { get; private set; }

		/// <summary>
		/// Only applies when CreatedFromRevision is true.  If set, DifferencesToolForm will
		/// create a memento when the form closes and recreate the form from the memento when
		/// the user re-runs the Compare tool.
		/// </summary>
		public bool AllowMementoRestore { get; private set; }

		/// <summary>
		/// Reference to verse that should be shown when the window first opens.
		/// </summary>
		public VerseRef InitialVerseRef { get; private set; }

		/// <summary>
		/// Flags to control the display options.
		/// </summary>
		public DiffToolDisplayOptions DisplayOptions { get; private set; }

		/// <summary>
		/// Startref of filtered list of revisions.
		/// </summary>
		public VerseRef FilterStartRef { get; private set; }

		/// <summary>
		/// Endref of filtered list of revisions.
		/// </summary>
		public VerseRef FilterEndRef { get; private set; }

		/// <summary>
		/// True if the caller wants the verse history view.
		/// </summary>
		public bool VerseHistoryView { get; private set; }

		public bool NavToolbarEnabled { get; private set; } = true;
	}
}
