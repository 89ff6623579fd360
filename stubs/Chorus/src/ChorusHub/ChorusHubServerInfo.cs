// Stand-in for Chorus.ChorusHub.ChorusHubServerInfo (Chorus version-control library): finds a
// Chorus Hub on the local network. A hub announces itself by UDP broadcast to AdvertisingPort with
// the text "ChorusHub|<host name>|<address>|<service port>|<Mercurial port>"; no hub heard within
// the wait means none is running.
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Chorus.ChorusHub
{
	public class ChorusHubServerInfo
	{
		public const int AdvertisingPort = 5911;
		private const string AdvertisementPrefix = "ChorusHub";
		private static readonly TimeSpan ListenTime = TimeSpan.FromSeconds(2);
		private static ChorusHubServerInfo serverInfo;
		private static bool searched;

		private ChorusHubServerInfo(string hostName, string address, int servicePort, int hgPort)
		{
			HostName = hostName;
			Address = address;
			ServicePort = servicePort;
			HgPort = hgPort;
		}

		public string HostName { get; }

		public string Address { get; }

		public int ServicePort { get; }

		public int HgPort { get; }

		/// <summary>Address of the hub's WCF service.</summary>
		public string ServiceUri => $"net.tcp://{Address}:{ServicePort}";

		/// <summary>Address through which Mercurial pulls from and pushes to the named repository.</summary>
		public string GetHgHttpUri(string repositoryName)
		{
			return $"http://{Address}:{HgPort}/{repositoryName}";
		}

		/// <summary>
		/// The hub found on the network, or null when none answered. The answer is kept until
		/// ClearServerInfoForTests is called.
		/// </summary>
		public static ChorusHubServerInfo FindServerInformation()
		{
			if (!searched)
			{
				serverInfo = ListenForHub();
				searched = true;
			}
			return serverInfo;
		}

		/// <summary>Forgets the hub found before, so the next search listens afresh.</summary>
		public static void ClearServerInfoForTests()
		{
			serverInfo = null;
			searched = false;
		}

		private static ChorusHubServerInfo ListenForHub()
		{
			using (var client = new UdpClient())
			{
				client.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
				client.Client.Bind(new IPEndPoint(IPAddress.Any, AdvertisingPort));
				DateTime end = DateTime.UtcNow + ListenTime;
				for (TimeSpan left = ListenTime; left > TimeSpan.Zero; left = end - DateTime.UtcNow)
				{
					client.Client.ReceiveTimeout = Math.Max(1, (int)left.TotalMilliseconds);
					IPEndPoint sender = null;
					byte[] data;
					try
					{
						data = client.Receive(ref sender);
					}
					catch (SocketException)
					{
						return null; // nothing heard in time
					}
					ChorusHubServerInfo info = Parse(Encoding.UTF8.GetString(data));
					if (info != null)
						return info;
				}
				return null;
			}
		}

		private static ChorusHubServerInfo Parse(string advertisement)
		{
			string[] parts = advertisement.Split('|');
			if (parts.Length != 5 || parts[0] != AdvertisementPrefix ||
				!int.TryParse(parts[3], out int servicePort) || !int.TryParse(parts[4], out int hgPort))
				return null;
			return new ChorusHubServerInfo(parts[1], parts[2], servicePort, hgPort);
		}
	}
}
