namespace Paratext.Data.ProjectSettingsAccess
{
	public partial class ProjectSettings
	{
		/// <summary>The study Bible additions project this study Bible was made from; null when it was not made from one.</summary>
		public HexId SourceAdditionsProjectId
		{
			get { return HexId.FromStrSafe(GetSetting("SourceAdditionsProjectId")); }
			set { SetSetting("SourceAdditionsProjectId", value?.ToString()); }
		}

		/// <summary>A study Bible made from a study Bible additions project (its publication).</summary>
		public bool IsStudyBiblePublication
		{
			get { return IsStudyBible && SourceAdditionsProjectId != null; }
		}
	}
}
