namespace Paratext.SubsystemInterfaces
{
	/// <summary>The window that copies books from one project to another</summary>
	public interface ICopyBooksWindow : IModalWindow
	{
		/// <summary>The book copied last (0 when none was copied)</summary>
		int LastCopiedBookNum { get; }
	}
}
