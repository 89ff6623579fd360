using System.CodeDom.Compiler;
using System.Runtime.Serialization;
using System.ServiceModel;


namespace PTLiveBase
{
	[GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
	[ServiceContractAttribute(Namespace="http://PTLive.net", ConfigurationName="IWCFSyncService")]
	public interface IWCFSyncService
	{
		
		[OperationContractAttribute(Action="http://PTLive.net/IWCFSyncService/JoinSession", ReplyAction="http://PTLive.net/IWCFSyncService/JoinSessionResponse")]
		string JoinSession(string project, string username, string hgRev, int sequenceNumber, string ptLiveVersion, string computer, string ptVersion);
		
		[OperationContractAttribute(Action="http://PTLive.net/IWCFSyncService/Ping", ReplyAction="http://PTLive.net/IWCFSyncService/PingResponse")]
		string Ping(int version);
		
		[OperationContractAttribute(Action="http://PTLive.net/IWCFSyncService/Status", ReplyAction="http://PTLive.net/IWCFSyncService/StatusResponse")]
		string Status();
		
		[OperationContractAttribute(Action="http://PTLive.net/IWCFSyncService/CloseSession", ReplyAction="http://PTLive.net/IWCFSyncService/CloseSessionResponse")]
		string CloseSession(int cid, int sequenceNumber, byte[] closeBundle, string closeHgRev);
		
		[OperationContractAttribute(Action="http://PTLive.net/IWCFSyncService/LeaveSession", ReplyAction="http://PTLive.net/IWCFSyncService/LeaveSessionResponse")]
		string LeaveSession(int cid, int sequenceNUmber, bool shutdown);
		
		[OperationContractAttribute(Action="http://PTLive.net/IWCFSyncService/Sync", ReplyAction="http://PTLive.net/IWCFSyncService/SyncResponse")]
		string Sync(out ServerSyncResponse response, int cid, int sequenceNumber, int baseOrdinal, int kvpState, bool obtainLock, ChangeSet[] newChangeSets, KVP[] newKVPs);
		
		[OperationContractAttribute(Action="http://PTLive.net/IWCFSyncService/ReleaseLock", ReplyAction="http://PTLive.net/IWCFSyncService/ReleaseLockResponse")]
		string ReleaseLock(int cid, int sequenceNumber);
		
		[OperationContractAttribute(Action="http://PTLive.net/IWCFSyncService/BringDownLocalServer", ReplyAction="http://PTLive.net/IWCFSyncService/BringDownLocalServerResponse")]
		string BringDownLocalServer();
		
		[OperationContractAttribute(Action="http://PTLive.net/IWCFSyncService/BringUpServer", ReplyAction="http://PTLive.net/IWCFSyncService/BringUpServerResponse")]
		string BringUpServer();
	}

	[GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
	[DataContractAttribute(Name="ServerLockStatus", Namespace="http://schemas.datacontract.org/2004/07/Paratext.PTLive")]
	public enum ServerLockStatus
	{
		
		[EnumMember()]
		None,
		
		[EnumMember()]
		Yours,
		
		[EnumMember()]
		Other,
		
		[EnumMember()]
		Closed,
	}
}
