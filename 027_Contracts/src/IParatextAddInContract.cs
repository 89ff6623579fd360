using System.AddIn.Contract;
using System.AddIn.Pipeline;

namespace Contracts
{
	/// <summary>
	/// An add-in as the host sees it across the boundary.
	/// </summary>
	[AddInContract]
	public interface IParatextAddInContract : IContract
	{
		string AddinPath { get; }
		void Run(IHostContract host, string activeProject);
		void RequestShutdown();
		void GetDataFileKeySpecifications(out IListContract<string> filenames, out IListContract<IPluginDataFileMergeInfoContract> keySpecifications);
	}
}
