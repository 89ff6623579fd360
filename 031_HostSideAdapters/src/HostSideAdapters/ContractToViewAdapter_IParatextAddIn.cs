using System.AddIn.Pipeline;
using Contracts;
using HostViews;

namespace HostSideAdapters
{
	/// <summary>
	/// The host's view of an add-in over its contract; the add-in process holds the add-in while the host holds it
	/// (through System.AddIn's controller of the add-in), so this adapter takes no handle of its own.
	/// </summary>
	[HostAdapter]
	public sealed class ContractToViewAdapter_IParatextAddIn : IParatextAddIn
	{
		private readonly IParatextAddInContract contract;

		public ContractToViewAdapter_IParatextAddIn(IParatextAddInContract contract)
		{
			this.contract = contract;
		}

		public void Run(IHostContract host, string activeProject)
		{
			contract.Run(host, activeProject);
		}

		public void RequestShutdown()
		{
			contract.RequestShutdown();
		}
	}

	/// <summary>
	/// The host's view of an add-in that can be brought forward again, over its contract.
	/// </summary>
	[HostAdapter]
	public sealed class ContractToViewAdapter_IParatextAddIn2 : IParatextAddIn2
	{
		private readonly IParatextAddIn2Contract contract;

		public ContractToViewAdapter_IParatextAddIn2(IParatextAddIn2Contract contract)
		{
			this.contract = contract;
		}

		public void Run(IHostContract host, string activeProject)
		{
			contract.Run(host, activeProject);
		}

		public void RequestShutdown()
		{
			contract.RequestShutdown();
		}

		public void Activate(string activeProjectName)
		{
			contract.Activate(activeProjectName);
		}
	}
}
