/*
 * Defines the AMQP message contracts the client and server exchange. It also defines AMQP-friendly
 * mirrors of ChangeSet, ChangeSetFile and KVP, with static converters in both directions. A
 * session message carries a Type plus the fields that type uses, and the server answers with an
 * update broadcast. The array converters turn a null or zero-length array into null rather than an
 * empty array, so an empty list never crosses the wire as such. AMQPChangeSetFile flattens a
 * file's DiffData (Position, Deleted, Inserted) into its own members and rebuilds a new DiffData
 * on the way back.
 */
using Amqp.Serialization;
using System.Collections.Generic;

namespace PTLiveBase
{
    /// <summary>
    /// Message that the client sends to the server in an Amqp message's body.
    /// </summary>
    [AmqpContract]
    public class AMQPSessionMessage
    {
        /// <summary>
        /// Link name that the Amqp.Messaging Sender and Receiver will use to identify each other.
        /// </summary>
        public const string sessionLinkName = "session-link";

        /// <summary>
        /// Queue name prefix for a session queue.
        /// </summary>
        public const string sessionQueueNamePrefix = "exclusive.sessionQueue.";

        /// <summary>
        /// Which of the members below are relevant depends on Type, as ToString shows by reporting
        /// a different subset for Ping, JoinSession, Sync and CloseSession.
        /// </summary>
        [AmqpMember]
        public AMQPSessionMessageType Type { get; set; }

        [AmqpMember]
        public string ProjectId { get; set; }

        [AmqpMember]
        public string UserName { get; set; }

        [AmqpMember]
        public string HgRev { get; set; }

        [AmqpMember]
        public int SequenceNbr { get; set; }

        [AmqpMember]
        public string ServerVersion { get; set; }

        [AmqpMember]
        public string ComputerName { get; set; }

        [AmqpMember]
        public string ParatextVersion { get; set; }

        [AmqpMember]
        public int ClientId { get; set; }

        [AmqpMember]
        public int BaseOrdinal { get; set; }

        [AmqpMember]
        public int LastKVPState { get; set; }

        [AmqpMember]
        public bool ObtainLock { get; set; }

        [AmqpMember]
        public AMQPChangeSet[] ChangeSets { get; set; }

        [AmqpMember]
        public AMQPKVP[] NewKVPs { get; set; }

        [AmqpMember]
        public string CloseHgRev { get; set; }

        [AmqpMember]
        public byte[] CloseBundle { get; set; }

        /// <summary>
        /// Only CloseSession, or a Sync that carries change sets or asks for the lock, needs a
        /// reply. For example, a Sync with ChangeSets null and ObtainLock false returns false, and
        /// a Ping returns false. ChangeSets built through AMQPChangeSet.ToAMQP is null for an empty
        /// list, so an empty change list counts as no changes.
        /// </summary>
        public bool ResponseRequired()
        {
            return (Type == AMQPSessionMessageType.CloseSession ||
                (Type == AMQPSessionMessageType.Sync && (ChangeSets != null || ObtainLock)));
        }

        public override string ToString()
        {
            switch (Type)
            {
                case AMQPSessionMessageType.Ping:
                    return $"Type {Type}";
                case AMQPSessionMessageType.JoinSession:
                    return $"Type: {Type} Project: {ProjectId} User: {UserName} HgRev: {HgRev}";
                case AMQPSessionMessageType.Sync:
                    return $"Type: {Type} Client: {ClientId} ObtainLock: {ObtainLock} BaseOrd: {BaseOrdinal} " +
                        $"NbrChanges: {ChangeSets?.Length ?? 0} LastKVP: {LastKVPState} NbrKVPs: {NewKVPs?.Length ?? 0}";
                case AMQPSessionMessageType.CloseSession:
                    return $"Type: {Type} Client: {ClientId} NewRev: {CloseHgRev}";
            }
            // Any Type not handled above, including values not named in the switch, falls back to
            // printing Type and ClientId.
            return $"Type: {Type} Client: {ClientId}";
        }
    }

    /// <summary>
    /// Message that AMQP server sends back to clients as a response to a session message, or semi-regularly as a broadcast.
    /// </summary>
    [AmqpContract]
    public class AMQPUpdateBroadcastMessage
    {
        public const string broadcastQueueNamePrefix = "broadcast.";

        /// <summary>
        /// Set for response to joinSession only
        /// </summary>
        [AmqpMember]
        public int ClientId { get; set; }

        /// <summary>
        /// Set for response to joinSession only, who the ClientId is assigned to
        /// </summary>
        [AmqpMember]
        public string UserName { get; set; }

        [AmqpMember]
        public string BroadcastRev { get; set; }

        [AmqpMember]
        public string CloseHgRev { get; set; }

        [AmqpMember]
        public byte[] CloseBundle { get; set; }

        [AmqpMember]
        public int LockedByClientId { get; set; }

        [AmqpMember]
        public int NewBaseOrdinal { get; set; }

        [AmqpMember]
        public AMQPChangeSet[] ChangeSets { get; set; }

        [AmqpMember]
        public AMQPKVP[] NewKVPs { get; set; }

        [AmqpMember]
        public int NewKVPState { get; set; }        

        [AmqpMember]
        public int RequestClientId { get; set; }

        [AmqpMember]
        public int RequestSequenceNbr { get; set; }

        [AmqpMember]
        public string RequestResponse { get; set; }

        [AmqpMember]
        public string PingRequester { get; set; }          //null if the broadcast was in response to something else, not null if a Ping broadcast

        /// <summary>
        /// The checks run in order: a non-null PingRequester wins even if UserName is also set; a
        /// non-null UserName marks a join response; anything else is reported as a regular
        /// broadcast, with a null CloseHgRev printed as "none".
        /// </summary>
        public override string ToString()
        {
            if (PingRequester != null)
                return $"Ping response for User: {PingRequester} Response: {RequestResponse}";
            if (UserName != null)
                return $"Join response for User: {UserName} ClientId: {ClientId} NbrChanges: {ChangeSets?.Length ?? 0} NbrKVPs: {NewKVPs?.Length ?? 0}";
            return $"Regular broadcast: BaseRev: {BroadcastRev} LockedBy: {LockedByClientId} CloseRev: {CloseHgRev ?? "none"} BaseOrd: {NewBaseOrdinal} " +
                $"NbrChanges: {ChangeSets?.Length ?? 0} KvpState: {NewKVPState} NbrKVPs: {NewKVPs?.Length ?? 0} Request Client: {RequestClientId} " +
                $"Request Response: {RequestResponse}";
        }
    }   

    [AmqpContract]
    public class AMQPChangeSet
    {
        [AmqpMember]
        public AMQPChangeSetFile[] Files { get; set; }

        /// <summary>
        /// Returns null for null or zero-length input; otherwise converts each element in the same
        /// order. Elements must be non-null because the single-item overload reads change.Files.
        /// </summary>
        public static AMQPChangeSet[] ToAMQP(ChangeSet[] changes)
        {
            if (changes == null || changes.Length == 0)
                return null;

            AMQPChangeSet[] amqpChanges = new AMQPChangeSet[changes.Length];
            for (int i = 0; i < changes.Length; i++)
                amqpChanges[i] = AMQPChangeSet.ToAMQP(changes[i]);
            return amqpChanges;
        }

        public static AMQPChangeSet ToAMQP(ChangeSet change)
        {
            // A ChangeSet whose Files is null or empty yields an AMQPChangeSet with Files null.
            return new AMQPChangeSet { Files = AMQPChangeSetFile.ToAMQP(change.Files) };
        }

        /// <summary>
        /// Mirrors ToAMQP. A null or empty array gives null, and element order is kept.
        /// </summary>
        public static ChangeSet[] FromAMQP(AMQPChangeSet[] changes)
        {
            if (changes == null || changes.Length == 0)
                return null;

            ChangeSet[] amqpChanges = new ChangeSet[changes.Length];
            for (int i = 0; i < changes.Length; i++)
                amqpChanges[i] = FromAMQP(changes[i]);
            return amqpChanges;
        }

        public static ChangeSet FromAMQP(AMQPChangeSet change)
        {
            return new ChangeSet { Files = AMQPChangeSetFile.FromAMQP(change.Files)};
        }
    }

    [AmqpContract]
    public class AMQPChangeSetFile
    {
        [AmqpMember]
        public string Name { get; set; }

        [AmqpMember]
        public int Position { get; set; }

        [AmqpMember]
        public int Deleted { get; set; }

        [AmqpMember]
        public string Inserted { get; set; }

        /// <summary>
        /// Same null-or-empty-to-null rule as the other converters.
        /// </summary>
        public static AMQPChangeSetFile[] ToAMQP(ChangeSetFile[] files)
        {
            if (files == null || files.Length == 0)
                return null;

            AMQPChangeSetFile[] amqpFiles = new AMQPChangeSetFile[files.Length];
            for (int i = 0; i < files.Length; i++)
                amqpFiles[i] = AMQPChangeSetFile.ToAMQP(files[i]);
            return amqpFiles;
        }

        /// <summary>
        /// Copies the three DiffData fields directly onto the AMQP object, so file.DiffData must be
        /// non-null.
        /// </summary>
        public static AMQPChangeSetFile ToAMQP(ChangeSetFile file)
        {
            return new AMQPChangeSetFile {
                Name = file.Name,
                Position = file.DiffData.Position,
                Deleted = file.DiffData.Deleted,
                Inserted = file.DiffData.Inserted };
        }

        public static ChangeSetFile[] FromAMQP(AMQPChangeSetFile[] files)
        {
            if (files == null || files.Length == 0)
                return null;

            ChangeSetFile[] amqpFiles = new ChangeSetFile[files.Length];
            for (int i = 0; i < files.Length; i++)
                amqpFiles[i] = FromAMQP(files[i]);
            return amqpFiles;
        }

        /// <summary>
        /// Each call builds a new DiffData. A null Inserted from the wire replaces the empty string
        /// that the DiffData constructor sets, so Inserted can come back as null.
        /// </summary>
        public static ChangeSetFile FromAMQP(AMQPChangeSetFile file)
        {
            var changeSetFile = new ChangeSetFile();
            changeSetFile.Name = file.Name;
            changeSetFile.DiffData = new DiffData();
            changeSetFile.DiffData.Position = file.Position;
            changeSetFile.DiffData.Deleted = file.Deleted;
            changeSetFile.DiffData.Inserted = file.Inserted;
            return changeSetFile;
        }
    }

    [AmqpContract]
    public class AMQPKVP                    //same as core KVP but so it can be sent by Amqp easily
    {
        [AmqpMember]
        public string Key { get; set; }

        [AmqpMember]
        public string Value { get; set; }

        /// <summary>
        /// Copies Key and Value pairwise into new objects. A null or empty array gives null, and a
        /// null element would fail on kvps[i].Key.
        /// </summary>
        public static AMQPKVP[] ToAMQP(KVP[] kvps)
        {
            if (kvps == null || kvps.Length == 0)
                return null;

            AMQPKVP[] amqpKvps = new AMQPKVP[kvps.Length];
            for (int i = 0; i < kvps.Length; i++)
                amqpKvps[i] = new AMQPKVP { Key = kvps[i].Key, Value = kvps[i].Value };
            return amqpKvps;
        }

        public static KVP[] FromAMQP(AMQPKVP[] kvps)
        {
            if (kvps == null || kvps.Length == 0)
                return null;

            KVP[] amqpKvps = new KVP[kvps.Length];
            for (int i = 0; i < kvps.Length; i++)
                amqpKvps[i] = new KVP { Key = kvps[i].Key, Value = kvps[i].Value };
            return amqpKvps;
        }

        public override string ToString()
        {
            return "Key: " + Key + " Value: " + Value;
        }
    }
}
