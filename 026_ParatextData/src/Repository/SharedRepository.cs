namespace Paratext.Data.Repository
{
	/// <summary>A project repository on a Send/Receive server: the project's name and the id that ties the copies of the
	/// project together.</summary>
	public class SharedRepository
	{
		public SharedRepository(string scrTextName, HexId sendReceiveId)
		{
			ScrTextName = scrTextName;
			SendReceiveId = sendReceiveId;
		}

		public string ScrTextName { get; set; }
		public HexId SendReceiveId { get; set; }
		/// <summary>Id of the newest revision on the server, when the server tells it.</summary>
		public string TipId { get; set; }

		public override string ToString()
		{
			return ScrTextName;
		}
	}
}
