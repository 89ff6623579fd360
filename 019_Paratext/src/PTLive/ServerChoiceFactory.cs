using System;
using System.Net;

namespace Paratext.PTLive
{
	internal static class ServerChoiceFactory
	{
		public static ServerChoice CreateServerChoice(string id)
		{
			// An empty id, or one of the ids starting with a space, selects a built-in server
			// type; "solitary" is matched ignoring case. Any other id is treated as the name of a
			// LAN host. A saved id is read back without its leading space under Mono.
			string builtInId = " " + id.TrimStart();
			if (id == "" || builtInId == " Internet")
				return new InternetServerChoice();
			else if (builtInId == " InternetWCF")
				return new InternetWCFServerChoice();
			else if (builtInId == " Default")
				return new DefaultServerChoice();
			else if (id == Dns.GetHostName() || id == "127.0.0.1")  // We will only have 1 self client, so localhost/127.0.0.1 should be good for all.
				return new SelfServerChoice();
			else if (builtInId.ToLowerInvariant() == " solitary")
				return new SolitaryServerChoice();
			else
				return new LocalServerChoice(id);
		}
	}
}
