using Paratext.Data;
using Paratext.Data.Repository;
using PtxUtils;

namespace Paratext.Repository
{
	/// <summary>
	/// Data for remembering Send/Receive schedule information between runs
	/// </summary>
	public class SendReceiveScheduleMemento
	{
		/// <summary>
		/// The type of source for SR Updates (e.g. SRSharedFolder).
		/// </summary>
		public SRSourceTypes SourceType;

		/// <summary>
		/// The drive for SRSharedFolder updates.
		/// </summary>
		public string Drive;

		/// <summary>
		/// The Folder for SRSharedFolder updates.
		/// </summary>
		public string Folder;

		/// <summary>
		/// The default update check setting.
		/// </summary>
		public SendReceiveScheduleType DefaultUpdateCheck;

		/// <summary>
		/// A dictionary of projects that need to SR on what frequency
		/// </summary>
		public SerializableDictionary<string, SendReceiveScheduleType> ProjectSettings =
			new SerializableDictionary<string, SendReceiveScheduleType>();

		/// <summary>
		/// Schedule per project keyed by id; the name-keyed map above is only read so it can be
		/// moved into this one.
		/// </summary>
		public SerializableDictionary<HexId, SendReceiveScheduleType> ProjectSettingsById =
			new SerializableDictionary<HexId, SendReceiveScheduleType>();

		/// <summary>
		/// The last time each project did a SR
		/// </summary>
		public SerializableDictionary<string, SerializableDateTimeOffset> LastSendReceive =
			new SerializableDictionary<string, SerializableDateTimeOffset>();

		/// <summary>
		/// Last run per project keyed by id; entries in the name-keyed map are moved here at
		/// startup.
		/// </summary>
		public SerializableDictionary<HexId, SerializableDateTimeOffset> LastSendReceiveById =
			new SerializableDictionary<HexId, SerializableDateTimeOffset>();

		/// <summary>
		/// The schedule for checking update status as a custom list of options.
		/// </summary>
		public SerializableDictionary<HexId, SendReceiveScheduleType> ProjectUpdateCheckById =
			new SerializableDictionary<HexId, SendReceiveScheduleType>();
	}
}
