// Stand-in for the program's web servers (registry/licence, update, usage, survey, feedback,
// DBL, GBC, resource and live-sharing servers), which can't be had here. It listens on
// 127.0.0.1 only, where the internet settings (ServerBase) point the program's clients.
// The registry server part (paths under /registry/) refuses every request, so no registration
// or project licence is ever confirmed. Other GET requests are answered with the file of the
// same path under the root folder (404 if there is none); POST, PUT and PATCH bodies are stored
// under root/received/ and answered with {"received":"<file name>"}.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace ServerStandIns
{
	public class StandInServer : IDisposable
	{
		public const string RegistryPath = "/registry/";

		private readonly HttpListener listener = new HttpListener();
		private readonly string rootFolder;
		private int receivedCount;

		/// <summary>Starts serving rootFolder on http://127.0.0.1:port/</summary>
		public StandInServer(int port, string rootFolder)
		{
			this.rootFolder = Path.GetFullPath(rootFolder);
			BaseAddress = "http://127.0.0.1:" + port + "/";
			listener.Prefixes.Add(BaseAddress);
			listener.Start();
			new Thread(Serve) { IsBackground = true, Name = "StandInServer" }.Start();
		}

		public string BaseAddress { get; }

		/// <summary>Folder the bodies of POST, PUT and PATCH requests are stored in</summary>
		public string ReceivedFolder => Path.Combine(rootFolder, "received");

		/// <summary>Number of requests the registry part refused</summary>
		public int RegistryRequestsRefused { get; private set; }

		public void Dispose()
		{
			listener.Close();
		}

		private void Serve()
		{
			while (listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = listener.GetContext();
				}
				catch (Exception)
				{
					return; // stopped
				}
				try
				{
					Answer(context);
				}
				catch (Exception e)
				{
					Console.Error.WriteLine(e.Message);
				}
			}
		}

		private void Answer(HttpListenerContext context)
		{
			HttpListenerRequest request = context.Request;
			string path = Uri.UnescapeDataString(request.Url.AbsolutePath);
			Console.WriteLine(request.HttpMethod + " " + path);

			if (path.StartsWith(RegistryPath, StringComparison.Ordinal))
			{
				RegistryRequestsRefused++;
				Reply(context, HttpStatusCode.Unauthorized, "refused: this registry server confirms no registration or licence");
				return;
			}

			if (request.HttpMethod == "GET")
			{
				string file = Path.GetFullPath(Path.Combine(rootFolder, path.TrimStart('/')));
				if (file.StartsWith(rootFolder, StringComparison.Ordinal) && File.Exists(file))
					Reply(context, HttpStatusCode.OK, File.ReadAllBytes(file));
				else
					Reply(context, HttpStatusCode.NotFound, "not found");
				return;
			}

			Directory.CreateDirectory(ReceivedFolder);
			string name = Interlocked.Increment(ref receivedCount) + "_" + path.Trim('/').Replace('/', '_') + ".txt";
			using (FileStream stored = File.Create(Path.Combine(ReceivedFolder, name)))
				request.InputStream.CopyTo(stored);
			Reply(context, HttpStatusCode.OK, "{\"received\":\"" + name + "\"}");
		}

		private static void Reply(HttpListenerContext context, HttpStatusCode code, string body)
		{
			Reply(context, code, Encoding.UTF8.GetBytes(body));
		}

		private static void Reply(HttpListenerContext context, HttpStatusCode code, byte[] body)
		{
			context.Response.StatusCode = (int)code;
			context.Response.ContentLength64 = body.Length;
			context.Response.OutputStream.Write(body, 0, body.Length);
			context.Response.Close();
		}
	}
}
