using System.Collections.Generic; // GENERATED CODE -- DO NOT EDIT

using System; // GENERATED CODE -- DO NOT EDIT
using System.Globalization; // GENERATED CODE -- DO NOT EDIT
using System.Linq; // GENERATED CODE -- DO NOT EDIT
using System.AddIn.Contract; // GENERATED CODE -- DO NOT EDIT
using System.AddIn.Pipeline; // GENERATED CODE -- DO NOT EDIT
using Contracts; // GENERATED CODE -- DO NOT EDIT
using Pipeline; // GENERATED CODE -- DO NOT EDIT

namespace AddInSideAdapters
{

	[AddInAdapter]
	public sealed class ViewToContractAdapter_IParatextAddIn2 : ContractBase, IParatextAddIn2Contract
	{
		private readonly global::AddInSideViews.IParatextAddIn2 view;

		public ViewToContractAdapter_IParatextAddIn2(global::AddInSideViews.IParatextAddIn2 view)
		{
			this.view = view;
		}

		public string AddinPath
		{
			get
			{
				return view.GetType().Assembly.Location;
			}
		}

		public void Run(IHostContract host, string activeProject)
		{
			view.Run(Adapt.ToView<IHostContract, global::AddInSideViews.IHost, ContractToViewAdapter_IHost>(host), activeProject);
		}
		public void RequestShutdown()
		{
			view.RequestShutdown();
		}
		public void GetDataFileKeySpecifications(out System.AddIn.Contract.IListContract<string> filenames, out System.AddIn.Contract.IListContract<IPluginDataFileMergeInfoContract> keySpecifications)
		{
			Dictionary<string, global::AddInSideViews.IPluginDataFileMergeInfo> html = view.DataFileKeySpecifications;
			filenames = html == null ? null : CollectionAdapters.ToIListContract(html.Keys.ToList());
			keySpecifications = html == null ? null : CollectionAdapters.ToIListContract<global::AddInSideViews.IPluginDataFileMergeInfo, IPluginDataFileMergeInfoContract>(html.Values.ToList(), Adapt.ToContract<global::AddInSideViews.IPluginDataFileMergeInfo, IPluginDataFileMergeInfoContract, ViewToContractAdapter_IPluginDataFileMergeInfo>, Adapt.ToView<IPluginDataFileMergeInfoContract, global::AddInSideViews.IPluginDataFileMergeInfo, ContractToViewAdapter_IPluginDataFileMergeInfo>);
		}

		public void Activate(string activeProjectName)
		{
			view.Activate(activeProjectName);
		}
	}
}
