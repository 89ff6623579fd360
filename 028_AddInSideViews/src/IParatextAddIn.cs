using System.AddIn.Pipeline;
using System.Collections.Generic;

namespace AddInSideViews
{
	/// <summary>
	/// The base an add-in implements: the host runs it with itself and the active project, asks it to
	/// shut down, and reads which of its data files merge how (file name to merge info).
	/// </summary>
	[AddInBase]
	public interface IParatextAddIn
	{
		void Run(IHost host, string activeProject);
		void RequestShutdown();
		Dictionary<string, IPluginDataFileMergeInfo> DataFileKeySpecifications { get; }
	}
}
