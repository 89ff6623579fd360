using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Paratext.Data.Networking
{
	/// <summary>
	/// Talks with the other programs of the same kind on the local network through one UDP port:
	/// questions are broadcast (or sent to one address) and each program that hears one may answer
	/// it (Response). Every message ends with the unique id of its sender, which holds the
	/// sender's computer name, so a program can tell its own messages apart and name the others.
	/// </summary>
	public abstract class PortEncapsulator
	{
		private const int answerWaitMs = 1000;

		private readonly int port;
		private readonly string tag;
		private UdpClient listener;

		/// <summary>Id of this program, at the end of every message it sends</summary>
		protected string myUniqueId;

		protected PortEncapsulator(int port, string tag)
		{
			this.port = port;
			this.tag = tag + "|";
			SetUniqueId();
		}

		/// <summary>Answer to a question heard on the port (null for none)</summary>
		protected abstract string Response(string question, string address);

		/// <summary>Gives this program a new unique id</summary>
		protected void SetUniqueId()
		{
			myUniqueId = "[" + Dns.GetHostName() + "#" + Guid.NewGuid().ToString("N").Substring(0, 12) + "]";
		}

		/// <summary>Computer name of the sender of a message</summary>
		public static string GetName(string description)
		{
			int start = description?.LastIndexOf('[') ?? -1;
			int end = start < 0 ? -1 : description.IndexOf('#', start);
			return end < 0 ? "" : description.Substring(start + 1, end - start - 1);
		}

		/// <summary>True if the address (or else the computer name) is this computer</summary>
		public static bool IsLocalAddress(string address, string name)
		{
			if (IPAddress.TryParse(address, out IPAddress ip))
			{
				if (IPAddress.IsLoopback(ip))
					return true;
				try
				{
					if (Dns.GetHostAddresses(Dns.GetHostName()).Contains(ip))
						return true;
				}
				catch (SocketException)
				{
				}
			}
			return string.Equals(name, Dns.GetHostName(), StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>Starts answering questions heard on the port</summary>
		public void StartProcess()
		{
			if (listener != null)
				return;
			listener = new UdpClient();
			listener.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
			listener.Client.Bind(new IPEndPoint(IPAddress.Any, port));
			new Thread(Listen) { IsBackground = true, Name = "PortEncapsulator " + port }.Start(listener);
		}

		/// <summary>Stops answering questions</summary>
		public void StopProcess()
		{
			listener?.Close();
			listener = null;
		}

		/// <summary>Stops answering questions at once</summary>
		public void AbortProcess()
		{
			StopProcess();
		}

		/// <summary>Sends a message to everyone on the port, waiting for no answer</summary>
		public void Broadcast(string message)
		{
			using (UdpClient client = CreateSender())
				SendToAll(client, message);
		}

		/// <summary>Broadcasts a question and gives the first answer (all null if none came)</summary>
		public void Broadcast(string question, out string serverAddress, out string serverName, out string answer)
		{
			Broadcast(question, out List<string> servers, out List<string> names, out List<string> answers, true);
			serverAddress = servers.FirstOrDefault();
			serverName = names.FirstOrDefault();
			answer = answers.FirstOrDefault();
		}

		/// <summary>Broadcasts a question and gives every answer that came</summary>
		public void Broadcast(string question, out List<string> servers, out List<string> serverNames, out List<string> answers)
		{
			Broadcast(question, out servers, out serverNames, out answers, false);
		}

		/// <summary>Asks the program at the address; its answer, or null if none came</summary>
		public string Ask(string question, string address, int bufferLen)
		{
			using (UdpClient client = CreateSender())
			{
				Send(client, question, new IPEndPoint(ResolveAddress(address), port));
				client.Client.ReceiveTimeout = answerWaitMs * 2;
				try
				{
					IPEndPoint from = null;
					byte[] data = client.Receive(ref from);
					return Decode(data.Length > bufferLen ? data.Take(bufferLen).ToArray() : data);
				}
				catch (SocketException e) when (e.SocketErrorCode == SocketError.TimedOut)
				{
					return null;
				}
			}
		}

		/// <summary>Sends a message to the program at the address, waiting for no answer</summary>
		protected void Say(string message, string address)
		{
			using (UdpClient client = CreateSender())
				Send(client, message, new IPEndPoint(ResolveAddress(address), port));
		}

		private void Broadcast(string question, out List<string> servers, out List<string> serverNames,
			out List<string> answers, bool firstOnly)
		{
			servers = new List<string>();
			serverNames = new List<string>();
			answers = new List<string>();
			using (UdpClient client = CreateSender())
			{
				SendToAll(client, question);
				var watch = Stopwatch.StartNew();
				while (watch.ElapsedMilliseconds < answerWaitMs && !(firstOnly && answers.Count > 0))
				{
					client.Client.ReceiveTimeout = Math.Max(1, answerWaitMs - (int)watch.ElapsedMilliseconds);
					try
					{
						IPEndPoint from = null;
						string answer = Decode(client.Receive(ref from));
						if (answer == null || answer.EndsWith(myUniqueId, StringComparison.Ordinal) || answers.Contains(answer))
							continue;
						servers.Add(from.Address.ToString());
						serverNames.Add(GetName(answer));
						answers.Add(answer);
					}
					catch (SocketException)
					{
						break;
					}
				}
			}
		}

		private void Listen(object state)
		{
			var client = (UdpClient)state;
			while (client == listener)
			{
				try
				{
					IPEndPoint from = null;
					string question = Decode(client.Receive(ref from));
					if (question == null || question.EndsWith(myUniqueId, StringComparison.Ordinal))
						continue;
					string answer = Response(question, from.Address.ToString());
					if (answer != null)
						Send(client, answer, from);
				}
				catch (ObjectDisposedException)
				{
					return;
				}
				catch (Exception e)
				{
					if (client != listener)
						return;
					Trace.TraceWarning("PortEncapsulator: " + e.Message);
				}
			}
		}

		private static UdpClient CreateSender()
		{
			return new UdpClient(0) { EnableBroadcast = true };
		}

		private void SendToAll(UdpClient client, string message)
		{
			Send(client, message, new IPEndPoint(IPAddress.Broadcast, port));
			// Programs on this computer hear the loopback copy even where broadcasts don't come back.
			Send(client, message, new IPEndPoint(IPAddress.Loopback, port));
		}

		private void Send(UdpClient client, string message, IPEndPoint to)
		{
			byte[] data = Encoding.UTF8.GetBytes(tag + message + myUniqueId);
			try
			{
				client.Send(data, data.Length, to);
			}
			catch (SocketException e) when (to.Address.Equals(IPAddress.Broadcast))
			{
				Trace.TraceWarning("PortEncapsulator: no broadcast: " + e.Message);
			}
		}

		private string Decode(byte[] data)
		{
			string text = Encoding.UTF8.GetString(data);
			return text.StartsWith(tag, StringComparison.Ordinal) ? text.Substring(tag.Length) : null;
		}

		private static IPAddress ResolveAddress(string address)
		{
			if (IPAddress.TryParse(address, out IPAddress ip))
				return ip;
			return Dns.GetHostAddresses(address).First(a => a.AddressFamily == AddressFamily.InterNetwork);
		}
	}
}
