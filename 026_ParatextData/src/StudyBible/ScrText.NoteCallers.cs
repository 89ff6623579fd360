namespace Paratext.Data
{
	public partial class ScrText
	{
		/// <summary>True when a note's caller goes before (to the left of) the selected text, not after it.</summary>
		public bool CallerBeforeSelection
		{
			get { return Settings.PlaceCallerToLeftOfSelection; }
		}
	}
}

namespace Paratext.Data.ProjectSettingsAccess
{
	public partial class ProjectSettings
	{
		/// <summary>Whether a note's caller is placed to the left of the selected text (project properties).</summary>
		public bool PlaceCallerToLeftOfSelection
		{
			get { return GetFlag("PlaceCallerToLeftOfSelection", false); }
			set { SetFlag("PlaceCallerToLeftOfSelection", value); }
		}
	}
}
