/*
 * Status reply: root X with one C element per client, whose U, P, A, M and V give user, project,
 * active flag, computer and version.
 */
using System.Xml.Serialization;

namespace Paratext.PTLive
{
	[XmlRoot("X")]
	// ReSharper disable once InconsistentNaming
	public class ServerStatusResponse
	{
		[XmlElement("C")]
		public ServerClientStatus[] Clients;
	}

	public class ServerClientStatus
	{
		[XmlElement("U")]
		public string User;

		[XmlElement("P")]
		public string Project;

		[XmlElement("A")]
		public bool Active;
		
		[XmlElement("M")]
		public string Computer;

		[XmlElement("V")]
		public string PtVersion;
	}
}
