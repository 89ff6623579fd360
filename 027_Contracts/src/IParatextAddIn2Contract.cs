using System.AddIn.Pipeline;

namespace Contracts
{
	/// <summary>
	/// An add-in that can also be brought forward again while it runs.
	/// </summary>
	[AddInContract]
	public interface IParatextAddIn2Contract : IParatextAddInContract
	{
		void Activate(string activeProjectName);
	}
}
