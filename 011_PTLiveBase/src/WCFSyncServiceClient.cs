namespace PTLiveBase
{
using System.Xml.Serialization;
using System.CodeDom.Compiler;
using System.ServiceModel;
    
    
    /// <summary>
    /// WCFSyncServiceClient: client for the WCF sync service.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    public class WCFSyncServiceClient : System.ServiceModel.ClientBase<IWCFSyncService>, IWCFSyncService {
        
        public WCFSyncServiceClient() {
        }

        public WCFSyncServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public WCFSyncServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public WCFSyncServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public WCFSyncServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public string JoinSession(string project, string username, string hgRev, int sequenceNumber, string ptLiveVersion, string computer, string ptVersion) {
            return base.Channel.JoinSession(project, username, hgRev, sequenceNumber, ptLiveVersion, computer, ptVersion);
        }
        
        public string Ping(int version) {
            return base.Channel.Ping(version);
        }
        
        public string Status() {
            return base.Channel.Status();
        }
        
        public string CloseSession(int cid, int sequenceNumber, byte[] closeBundle, string closeHgRev) {
            return base.Channel.CloseSession(cid, sequenceNumber, closeBundle, closeHgRev);
        }
        
        public string LeaveSession(int cid, int sequenceNUmber, bool shutdown) {
            return base.Channel.LeaveSession(cid, sequenceNUmber, shutdown);
        }
        
        public string Sync(out PTLiveBase.ServerSyncResponse response, int cid, int sequenceNumber, int baseOrdinal, int kvpState, bool obtainLock, PTLiveBase.ChangeSet[] newChangeSets, PTLiveBase.KVP[] newKVPs) {
            return base.Channel.Sync(out response, cid, sequenceNumber, baseOrdinal, kvpState, obtainLock, newChangeSets, newKVPs);
        }
        
        public string ReleaseLock(int cid, int sequenceNumber) {
            return base.Channel.ReleaseLock(cid, sequenceNumber);
        }
        
        public string BringDownLocalServer() {
            return base.Channel.BringDownLocalServer();
        }
        
        public string BringUpServer() {
            return base.Channel.BringUpServer();
        }
    }
}
