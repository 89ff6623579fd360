namespace Paratext.SubsystemInterfaces
{
	/// <summary>The window that creates new books in a project</summary>
	public interface ICreateBooksWindow : IModalWindow
	{
	}
}
