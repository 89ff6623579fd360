using Contracts;

namespace HostViews
{
	/// <summary>
	/// An add-in as the host program sees it: the host runs it with itself (what it offers add-ins) and the active
	/// project, and asks it to shut down.
	/// </summary>
	public interface IParatextAddIn
	{
		void Run(IHostContract host, string activeProject);
		void RequestShutdown();
	}

	/// <summary>
	/// An add-in that the host can bring forward again while it runs.
	/// </summary>
	public interface IParatextAddIn2 : IParatextAddIn
	{
		void Activate(string activeProjectName);
	}
}
