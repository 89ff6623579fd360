/*
 * Holds the saved state of an interlinear window (display settings, setup, pane visibility, and
 * project and model text) and reports the window type and a localized title.
 */
using NetLoc;
using Paratext.Base.ParatextWindows;
using Paratext.Data;
using Paratext.Data.Interlinear;

namespace Paratext.Interlinear
{
	public class InterlinearFormMemento : ParatextWindowMemento
	{
		public CssDisplaySettings DisplaySettings = new CssDisplaySettings();
		public InterlinearSetup Setup;
		public bool ShowWordParses = true;
		public string ExportPaneViewName;
		public bool ShowExportPane;
		public string PrjTextName;
		public HexId PrjTextId;
		public string MdlTextName;
		public bool RelatedLanguages;
		public override string WindowType => typeof(InterlinearForm).AssemblyQualifiedName;
		/// <summary>
		/// The project text name fills the {0} slot; a null name gives a title ending after "for".
		/// </summary>
		public override string LocalizedName => string.Format(Localizer.Str("InterlinearFormMemento_1", "Interlinear window for {0}"),PrjTextName);
	};
}
