namespace PTLiveBase
{
using System.Xml.Serialization;
using System.Runtime.Serialization;
using System;
    
    
    /// <summary>
    /// Original file generator for the PTLiveBase KVP class
    /// </summary>
    /// <remarks>
    /// XmlElementAttributes and XmlAttributeAttributes are after-the-fact additions
    /// </remarks>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="KVP", Namespace="http://schemas.datacontract.org/2004/07/Paratext.PTLive")]
    [XmlRoot("KVP")]
    public class KVP : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private string KeyField;
        
        private string ValueField;
        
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
        [XmlAttribute("k")]
        public string Key {
            get {
                return this.KeyField;
            }
            set {
                this.KeyField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        [XmlText]
        public string Value {
            get {
                return this.ValueField;
            }
            set {
                this.ValueField = value;
            }
        }

        protected bool Equals(KVP other)
        {
            return string.Equals(Key, other.Key) && string.Equals(Value, other.Value);
        }

        public override int GetHashCode()
        {
            return ( Key != null ? Key.GetHashCode() : 0 ) * 397 ^ ( Value != null ? Value.GetHashCode() : 0 );
        }

        public KVP()
        {
        }

        public KVP(String key, String value)
        {
            Key = key;
            Value = value;
        }

        public override bool Equals(Object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            return obj.GetType() == GetType() && Equals((KVP)obj);
        }

        public override string ToString()
        {
            return "[" + Key + ", " + Value + "]";
        }
    }
}
