namespace PTLiveBase
{
using System.Xml.Serialization;
using System.Runtime.Serialization;
using System;
using System.Linq;
    
    
    /// <summary>
    /// Original file generator for the PTLiveBase ChangeSet class
    /// </summary>
    /// <remarks>
    /// XmlElementAttributes and XmlAttributeAttributes are after-the-fact additions
    /// </remarks>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ChangeSet", Namespace="http://schemas.datacontract.org/2004/07/Paratext.PTLive")]
    [XmlRoot("cs")]
    public class ChangeSet : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private ChangeSetFile[] FilesField;
        
        /// <summary>
        /// Return the change that should be applied to "from" to get "to". Can be null.
        /// </summary>
        /// <param name="from">Original revision</param>
        /// <param name="to">Revised revision</param>
        /// <returns></returns>
        public static ChangeSet Create(Revision from, Revision to)
        {
            if (from.Id == to.Id)
                return null;

            var change = new ChangeSet() { Files = new ChangeSetFile[0] };
            for (int i = 0; i < from.Files.Count; i++)
            {
                var fileDelta = ChangeSetFile.Create(from.Files[i], to.Files[i]);
                if (fileDelta != null)
                {
                    var updated = change.Files.ToList();
                    updated.Add(fileDelta);
                    change.Files = updated.ToArray();
                }
            }

            return change;
        }

        /// <summary>
        /// Return a ChangeSet[] with all Inserted strings converted to Base64 equivalents
        /// </summary>
        /// <param name="changeSets">A ChangeSet[] to be transformed</param>
        /// <returns>Same ChangeSet[], with all Inserted converted to Base64</returns>
        public static ChangeSet[] ToBase64(ChangeSet[] changeSets) {
            ChangeSet[] cs = new ChangeSet[changeSets.Length];
            for(int i = 0; i < changeSets.Length; i++)
                cs[i] = changeSets[i].ToBase64();
            return cs;
        }
        /// <summary>
        /// Return a ChangeSet with all Inserted strings converted to Base64 equivalents
        /// </summary>
        /// <returns>This ChangeSet, with all Inserted converted to Base64</returns>
        internal ChangeSet ToBase64()
        {
            var newChangeSet = new ChangeSet();
            newChangeSet.Files = new ChangeSetFile[Files.Length];
            for (int i = 0; i < Files.Length; i++)
                newChangeSet.Files[i] = Files[i].ToBase64();
            return newChangeSet;
        }

        public override int GetHashCode()
        {
            if (!Files.Any())
                return 0;
            return Files[0].GetHashCode() + Files.Length;
        }

        public override bool Equals(Object obj)
        {
            ChangeSet other = obj as ChangeSet;

            if (other == null)
                return false;

            return Files.SequenceEqual(other.Files);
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
        
        /// <summary>Files that have changed</summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        [XmlElement("f")]
        public ChangeSetFile[] Files {
            get {
                return this.FilesField;
            }
            set {
                this.FilesField = value;
            }
        }
    }
}
