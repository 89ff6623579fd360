namespace Paratext.Data.ProjectFileAccess
{
	public class ProjectFileManager { }
	public enum ProjectFileType { }
	public class ProjectFileClassifier { }
}
