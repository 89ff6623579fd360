namespace PTLiveBase
{
using System.Xml.Serialization;
using System.Runtime.Serialization;
    
    
    /// <summary>
    /// Original file generator for the PTLiveBase ServerSyncResponse class
    /// </summary>
    /// <remarks>
    /// XmlElementAttributes and XmlAttributeAttributes are after-the-fact additions
    /// </remarks>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ServerSyncResponse", Namespace="http://schemas.datacontract.org/2004/07/Paratext.PTLive")]
    [XmlRoot("sync")]
    public class ServerSyncResponse : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private PTLiveBase.ChangeSet[] ChangeSetsField;
        
        private byte[] CloseBundleField;
        
        private string CloseHgRevField;
        
        private PTLiveBase.ServerLockStatus LockStatusField;
        
        private int NewKVPStateField;
        
        private PTLiveBase.KVP[] NewKVPsField;
        
        private int ShutdownField;
        
        /// <summary>
        /// Gets or sets an object that contains data not explicitly declared.
        /// </summary>
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        [XmlElement("cs")]
        public PTLiveBase.ChangeSet[] ChangeSets {
            get {
                return this.ChangeSetsField;
            }
            set {
                this.ChangeSetsField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        [XmlElement("CloseBundle")]
        public byte[] CloseBundle {
            get {
                return this.CloseBundleField;
            }
            set {
                this.CloseBundleField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        [XmlElement("CloseHgRev")]
        public string CloseHgRev {
            get {
                return this.CloseHgRevField;
            }
            set {
                this.CloseHgRevField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        [XmlAttribute("lock")]
        public PTLiveBase.ServerLockStatus LockStatus {
            get {
                return this.LockStatusField;
            }
            set {
                this.LockStatusField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        [XmlAttribute("ks")]
        public int NewKVPState {
            get {
                return this.NewKVPStateField;
            }
            set {
                this.NewKVPStateField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        [XmlElement("kvp")]
        public PTLiveBase.KVP[] NewKVPs {
            get {
                return this.NewKVPsField;
            }
            set {
                this.NewKVPsField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        [XmlElement("Shutdown")]
        public int Shutdown {
            get {
                return this.ShutdownField;
            }
            set {
                this.ShutdownField = value;
            }
        }
    }
}
