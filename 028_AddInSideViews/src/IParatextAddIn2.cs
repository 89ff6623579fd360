using System.AddIn.Pipeline;

namespace AddInSideViews
{
	/// <summary>
	/// An add-in that the host can bring forward again while it runs.
	/// </summary>
	[AddInBase]
	public interface IParatextAddIn2 : IParatextAddIn
	{
		void Activate(string activeProjectName);
	}
}
