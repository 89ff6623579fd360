/*
 * Holds one static helper that sets the process-wide security protocols used by
 * ServicePointManager connections.
 */
using System.Net;

namespace PtxUtils
{
	public class WebRequests
	{
		/// <summary>
		/// Sets the app-wide security protocols.
		/// </summary>
		// TLS 1.0 is now considered insecure and is no longer supported by "Let's Encrypt" or by
		// sites that are run by Let's Encrypt certificates which are now the majority of certificates.
		// But we don't want to let go of data from network-isolated projects or other group-sharing
		// projects that don't support TLS 1.1 or 1.2.  So leaving another chance to send data to
		// network-isolated or group-sharing projects that support TLS 1.0, however individual
		// connections might choose to support a more secure protocol.
		public static void SetAppWideSecurityProtocols()
		{
			// The flags are combined with a bitwise OR, so all three versions are enabled together
			// and each connection can negotiate whichever one the server supports.
			ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls |
				SecurityProtocolType.Tls11 |
				SecurityProtocolType.Tls12;
		}
	}
}
