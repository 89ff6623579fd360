namespace PTLiveBase
{
using System.Xml.Serialization;
using System.Runtime.Serialization;
using System;
using System.Text;
    
    
    /// <summary>
    /// Original file generator for the PTLiveBase DiffData class
    /// </summary>
    /// <remarks>
    /// XmlElementAttributes and XmlAttributeAttributes are after-the-fact additions
    /// </remarks>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="DiffData", Namespace="http://schemas.datacontract.org/2004/07/Paratext.PTLive")]
    public class DiffData : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private int DeletedField;
        
        private string InsertedField;
        
        private int PositionField;

        public DiffData()
        {
            Inserted = String.Empty;
        }

        private static readonly UTF8Encoding utf8Encoding = new UTF8Encoding(false);
        [XmlText]
        public string InsertedBase64
        {
            get
            {
                return Inserted == String.Empty ? null : Convert.ToBase64String(utf8Encoding.GetBytes(Inserted));
            }
            set
            {
                Inserted = value == null ? String.Empty : utf8Encoding.GetString(Convert.FromBase64String(value));
            }
        }

        public DiffData ToBase64()
        {
            return new DiffData { Position = Position, Deleted = Deleted, Inserted = Convert.ToBase64String(utf8Encoding.GetBytes(Inserted??String.Empty)) };
        }

        public void InsertedFromBase64()
        {
            Inserted = String.IsNullOrEmpty(Inserted) ? String.Empty : utf8Encoding.GetString(Convert.FromBase64String(Inserted));
        }

        /// <summary>
        /// Return a string that is the result of applying the diff data to the input
        /// </summary>
        /// <param name="data">Original data before diff is applied</param>
        /// <returns>Data with diff applied</returns>
        public string Apply(String data)
        {
            return data.Substring(0, Position) + Inserted + data.Substring(Position + Deleted);
        }

        /// <summary>
        /// Return the difference between two strings as a diff data class
        /// </summary>
        /// <param name="from">Original string</param>
        /// <param name="to">Revised string</param>
        /// <returns></returns>
        public static DiffData Create(String from, String to)
        {
            int headLen = 0;
            int prog = Math.Min(from.Length, to.Length);
            while (headLen < prog && from[headLen] == to[headLen])
                ++headLen;

            int tailLen = 0;
            prog -= headLen;
            while (tailLen < prog && from[from.Length - tailLen - 1] == to[to.Length - tailLen - 1])
                ++tailLen;

            string inserted = to.Substring(headLen, to.Length - headLen - tailLen);
            int deleted = from.Length - headLen - tailLen;
            return new DiffData { Inserted = inserted, Position = headLen, Deleted = deleted };
        }

        public override int GetHashCode()
        {
            return Inserted.GetHashCode() ^ Position ^ (Deleted << 16);
        }

        public override bool Equals(Object obj)
        {
            DiffData other = obj as DiffData;

            if (other == null)
                return false;

            return (Position == other.Position && Deleted == other.Deleted && Inserted == other.Inserted);
        }

        public override string ToString()
        {
            string max500Inserted = Inserted.Length < 1000 ?
                Inserted : Inserted.Substring(0, 500) + "..." + Inserted.Substring(Inserted.Length - 500);

            return "Pos = " + Position.ToString() + ", Del = " + Deleted.ToString() +
                ", Ins = " + Inserted.Length.ToString() + " \"" + max500Inserted + "\"";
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
        [XmlAttribute("d")]
        public int Deleted {
            get {
                return this.DeletedField;
            }
            set {
                this.DeletedField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        [XmlIgnore]
        public string Inserted {
            get {
                return this.InsertedField;
            }
            set {
                this.InsertedField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        [XmlAttribute("p")]
        public int Position {
            get {
                return this.PositionField;
            }
            set {
                this.PositionField = value;
            }
        }
    }
}
