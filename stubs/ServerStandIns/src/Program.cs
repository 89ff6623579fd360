// Starts the stand-in servers (see StandInServer.cs) until Enter is pressed:
//   mono bin/ServerStandIns.exe [port] [root folder]   (defaults: 8086 and ./ServerStandIns)
using System;
using System.IO;

namespace ServerStandIns
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			int port = args.Length > 0 ? int.Parse(args[0]) : 8086;
			string root = args.Length > 1 ? args[1] : "ServerStandIns";
			Directory.CreateDirectory(root);
			using (var server = new StandInServer(port, root))
			{
				Console.WriteLine("Serving " + Path.GetFullPath(root) + " on " + server.BaseAddress + "; Enter stops.");
				Console.ReadLine();
			}
		}
	}
}
