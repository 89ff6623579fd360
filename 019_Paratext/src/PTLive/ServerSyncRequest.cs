/*
 * Request root with BaseOrdinal, ObtainLock and LastKVPState attributes, plus repeated ChangeSet
 * and NewKVPs elements, which default to empty arrays.
 */
using System.Xml.Serialization;
using PTLiveBase;

namespace Paratext.PTLive
{
    [XmlRoot("Request")]
    public class ServerSyncRequest
    {
        [XmlAttribute]
        public int BaseOrdinal;
        [XmlAttribute]
        public bool ObtainLock;
        [XmlAttribute]
        public int LastKVPState;        // For detecting lost messages

        [XmlElement("ChangeSet")]
        public ChangeSet[] ChangeSets = new ChangeSet[0];

        [XmlElement("NewKVPs")]
        public KVP[] NewKVPs = new KVP[0];
    }
}
