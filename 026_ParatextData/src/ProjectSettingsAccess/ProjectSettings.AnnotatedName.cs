namespace Paratext.Data.ProjectSettingsAccess
{
	public partial class ProjectSettings
	{
		/// <summary>The short name followed by the full name (when it has one), as project lists show a project.</summary>
		public string AnnotatedName
		{
			get { return string.IsNullOrEmpty(FullName) || FullName == Name ? Name : Name + " (" + FullName + ")"; }
		}
	}
}
