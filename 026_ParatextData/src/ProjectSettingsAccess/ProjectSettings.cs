namespace Paratext.Data.ProjectSettingsAccess
{
	public class ProjectSettings { }
	public enum Setting { }
}
