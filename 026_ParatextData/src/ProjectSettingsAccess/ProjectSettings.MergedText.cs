namespace Paratext.Data.ProjectSettingsAccess
{
	public partial class ProjectSettings
	{
		/// <summary>The project the draft printing writes the text merged with its notes and sidebars into ("" for none)</summary>
		public string MergedTextName => GetSetting("MergedTextName", "");
	}
}
