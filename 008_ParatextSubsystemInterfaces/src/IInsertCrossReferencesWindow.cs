namespace Paratext.SubsystemInterfaces
{
	/// <summary>The window that inserts cross references into a project</summary>
	public interface IInsertCrossReferencesWindow : IModalWindow
	{
	}
}
