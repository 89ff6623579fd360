namespace PTLiveBase
{
using System.Xml.Serialization;
using System.Runtime.Serialization;
using System;
    
    
    /// <summary>
    /// Original file generator for the PTLiveBase ChangeSetFile class
    /// </summary>
    /// <remarks>
    /// XmlElementAttributes and XmlAttributeAttributes are after-the-fact additions
    /// </remarks>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ChangeSetFile", Namespace="http://schemas.datacontract.org/2004/07/Paratext.PTLive")]
    public class ChangeSetFile : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private PTLiveBase.DiffData DiffDataField;
        
        private string NameField;
        
        /// <summary>
        /// Return the change that should be applied to "from" to get "to". Can be null.
        /// </summary>
        /// <param name="from">Original file</param>
        /// <param name="to">Revised file</param>
        /// <returns></returns>
        public static ChangeSetFile Create(RevisionFile from, RevisionFile to)
        {
            return from.Hash == to.Hash ? null
                : new ChangeSetFile { Name = from.Name, DiffData = DiffData.Create(from.Data, to.Data) };
        }

        /// <summary>
        /// Transform this changeset as needed so that it can be applied after "peer"
        /// </summary>
        /// <param name="peer">Change to transform against</param>
        /// <returns></returns>
        public ChangeSetFile TransformOTForward(ChangeSetFile peer)
        {
            if (peer == null)
                return null;

            // We can disregard the names because peer transformations are within a file

            if (peer.DiffData.Position == this.DiffData.Position)
            {
                // Either case (child or peer insert) the current one gets discarded

                // Peer position is the same, so either (peer.deleted == 0 and peer inserted > 0, or the peer deleted
                // up to or beyond the end of the insert which is within the change range in one case.

                return null;
            }
            else if (this.DiffData.Position + this.DiffData.Deleted <= peer.DiffData.Position)
            {
                // Change is prior to peer's, so apply change to position in peer (deletion maintains position)
                peer.DiffData.Position += this.DiffData.Inserted.Length - this.DiffData.Deleted;
            }
            else if (peer.DiffData.Position + peer.DiffData.Deleted > this.DiffData.Position) // Ranges in data overlap
            {
                //// Complex overlap stuff happens here -- for now, just discard change and hope
                return null;
            }

            return peer;
        }
        
        /// <summary>
        /// Transform this changeset as needed so that it can be applied before "child"
        /// </summary>
        public ChangeSetFile TransformOTReverse(ChangeSetFile child)
        {
            if (child == null)
                return null;

            // We can disregard the names because peer transformations are within a file

            if (child.DiffData.Position == this.DiffData.Position)
            {
                // Either case (child or peer insert) the current one gets discarded

                // child position is the same, so either (child.delete == 0 and child inserted > 0), or the child deleted
                // up to or beyond the end of the insert, or we are both deleting at the same point and one deletes a different 
                // number of characters than the other.
                return null;
            }

            if (this.DiffData.Position + this.DiffData.Inserted.Length <= child.DiffData.Position)
            {
                // Change is prior to childs's, so apply change to position in child
                child.DiffData.Position -= this.DiffData.Inserted.Length - this.DiffData.Deleted;
            }
            else if (child.DiffData.Position + child.DiffData.Deleted > this.DiffData.Position) // Ranges in data overlap
            {
                //// Complex overlap stuff happens here -- for now, just overwrite child data
                return null;
            }

            return child;
        }

        /// <summary>
        /// Return a ChangeSetFile with all Inserted strings converted to Base64 equivalents
        /// </summary>
        /// <returns>This ChangeSetFile, with all Inserted strings converted to Base64</returns>
        internal ChangeSetFile ToBase64()
        {
            return new ChangeSetFile { Name = Name, DiffData = DiffData.ToBase64() };
        }

        public override int GetHashCode()
        {
            return Name.GetHashCode() ^ DiffData.GetHashCode();
        }

        public override bool Equals(Object obj)
        {
            ChangeSetFile other = obj as ChangeSetFile;

            if (other == null)
                return false;

            return (Name == other.Name && DiffData.Equals(other.DiffData));
        }

        public override string ToString()
        {
            return "CS[" + Name + "] " + DiffData?.ToString();
        }
        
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
        [XmlElement("dd")]
        public PTLiveBase.DiffData DiffData {
            get {
                return this.DiffDataField;
            }
            set {
                this.DiffDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        [XmlAttribute("n")]
        public string Name {
            get {
                return this.NameField;
            }
            set {
                this.NameField = value;
            }
        }
    }
}
