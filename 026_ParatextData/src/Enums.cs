namespace Paratext.Data
{
	public enum ScrTextType { }
	public enum IncludeProjects { }
	public enum ProjectType { }
}
