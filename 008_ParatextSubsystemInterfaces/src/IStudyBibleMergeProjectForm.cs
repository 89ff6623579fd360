namespace Paratext.SubsystemInterfaces
{
	/// <summary>The window that makes a project of a Study Bible Additions project merged with its base project</summary>
	public interface IStudyBibleMergeProjectForm : IModalWindow
	{
	}
}
