/*
 * Ping reply: a root ping element whose ver attribute holds an integer.
 */
using System.Xml.Serialization;

namespace Paratext.PTLive
{
	[XmlRoot("ping")]
	public class ServerPingResponse
	{
		[XmlAttribute("ver")]
		public int Version;
	}
	
}
