using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Web;

namespace Paratext.Data
{
	/// <summary>
	/// Client for the program's web servers: each call sends a request to BaseUri plus the given
	/// call name, with query variables given as name, value pairs, and returns the answer.
	/// Error answers throw HttpException; a server that cannot be reached throws CannotConnectException.
	/// </summary>
	public class RESTClient
	{
		/// <summary>Options of a single call</summary>
		public class CgiCallOptions
		{
			/// <summary>Name of a query variable whose value must not be written to the trace log</summary>
			public string UnsafeTraceField;

			/// <summary>Extra headers sent with the request</summary>
			public Dictionary<string, string> Headers = new Dictionary<string, string>();

			/// <summary>Time to wait for an answer, in milliseconds</summary>
			public int Timeout = 100000;
		}

		/// <summary>
		/// State of a file download (see GetFile). Callers name each state in several ways; the
		/// names of one state share its value.
		/// </summary>
		public enum DLStatus
		{
			/// <summary>No download has been started</summary>
			NotStarted,
			NoDownloadInProgress = NotStarted,

			/// <summary>A download is under way</summary>
			Started,
			DownloadInProgress = Started,
			busy = Started,

			/// <summary>The download finished and the file is on disk</summary>
			Cached,
			DownloadComplete = Cached,

			/// <summary>The download failed or was cancelled</summary>
			Failed,
			Error = Failed,
			DownloadError = Failed,
		}

		/// <summary>Agent sent to the servers in place of the application product version (e.g. by the
		/// smaller tools)</summary>
		public static string OverrideApplicationAgent;

		private static InternetUse internetUse = InternetUse.Unrestricted;
		private static IWebProxy proxy;

		private readonly string applicationProductVersion;
		private string userName;
		private string password;

		private volatile DLStatus currStatus = DLStatus.NotStarted;
		private long currFileSize;
		private long currBytesRead;
		private volatile bool cancelDownload;

		public RESTClient(string baseUri, string applicationProductVersion = null)
		{
			BaseUri = baseUri;
			this.applicationProductVersion = applicationProductVersion;
			RetryOnFaillure = true;
		}

		/// <summary>Proxy mode last set up ("Http", "Socks" or null for none)</summary>
		public static string ProxyMode { get; private set; }

		/// <summary>Address every call name is added to</summary>
		public string BaseUri { get; set; }

		/// <summary>Bearer token sent with every request when set</summary>
		public string JwtToken { get; set; }

		/// <summary>When true a call that cannot connect is tried once more</summary>
		public bool RetryOnFaillure { get; set; }

		/// <summary>
		/// Sets how all clients reach the internet: with no internet use every call fails with
		/// CannotConnectException; with a proxy host the requests go through that proxy.
		/// </summary>
		public static void Setup(InternetUse status, string proxyMode, string proxyHost, int proxyPort,
			string proxyUsername, string proxyPassword)
		{
			internetUse = status;
			ProxyMode = string.IsNullOrEmpty(proxyHost) ? null : proxyMode;
			proxy = null;
			if (!string.IsNullOrEmpty(proxyHost))
			{
				var webProxy = new WebProxy(proxyHost, proxyPort);
				if (!string.IsNullOrEmpty(proxyUsername))
					webProxy.Credentials = new NetworkCredential(proxyUsername, proxyPassword);
				proxy = webProxy;
			}
		}

		/// <summary>MIME type of a file, from its extension</summary>
		public static string GetMIMEType(string filePath)
		{
			return MimeMapping.GetMimeMapping(filePath);
		}

		/// <summary>Sends basic authentication with every request</summary>
		public void SetAuthentication(string user, string pass)
		{
			userName = user;
			password = pass;
		}

		public string Get(string cgiCall, params string[] queryVariables)
		{
			return Get(new CgiCallOptions(), cgiCall, queryVariables);
		}

		public string Get(CgiCallOptions options, string cgiCall = "", params string[] queryVariables)
		{
			return ReadString(Send(options, "GET", BuildUri(cgiCall, queryVariables), null, null));
		}

		/// <summary>Sends the query variables as form data</summary>
		public string Post(CgiCallOptions options, string cgiCall, params string[] queryVariables)
		{
			byte[] body = Encoding.UTF8.GetBytes(BuildQuery(queryVariables));
			return ReadString(Send(options, "POST", BuildUri(cgiCall), body, "application/x-www-form-urlencoded"));
		}

		/// <summary>Gets, or posts when the query is too long for an address</summary>
		public string GetOrPost(string cgiCall, params string[] queryVariables)
		{
			string uri = BuildUri(cgiCall, queryVariables);
			if (uri.Length <= 2000)
				return Get(cgiCall, queryVariables);
			return Post(new CgiCallOptions(), cgiCall, queryVariables);
		}

		/// <summary>Puts data of the given format ("json" or "xml")</summary>
		public string PutFormData(CgiCallOptions options, string cgiCall, string data, string format)
		{
			return ReadString(Send(options, "PUT", BuildUri(cgiCall), Encoding.UTF8.GetBytes(data ?? ""),
				"application/" + (format ?? "json")));
		}

		/// <summary>Puts the bytes as content of the type</summary>
		public string PutBytes(CgiCallOptions options, string cgiCall, byte[] data, string contentType)
		{
			return ReadString(Send(options, "PUT", BuildUri(cgiCall), data, contentType));
		}

		public string PostJsonFormData(CgiCallOptions options, string cgiCall, string json)
		{
			return ReadString(Send(options, "POST", BuildUri(cgiCall), Encoding.UTF8.GetBytes(json ?? ""), "application/json"));
		}

		public string PatchJsonFormData(CgiCallOptions options, string cgiCall, string data)
		{
			return ReadString(Send(options, "PATCH", BuildUri(cgiCall), Encoding.UTF8.GetBytes(data ?? ""), "application/json"));
		}

		/// <summary>Gets the answer as bytes</summary>
		public byte[] GetStreaming(string cgiCall, params string[] queryVariables)
		{
			using (HttpWebResponse response = Send(new CgiCallOptions(), "GET", BuildUri(cgiCall, queryVariables), null, null))
			using (Stream stream = response.GetResponseStream())
			using (var memory = new MemoryStream())
			{
				stream.CopyTo(memory);
				return memory.ToArray();
			}
		}

		/// <summary>
		/// Downloads a file to localPath, keeping track of the progress (GetCurrProgress,
		/// GetCurrStatus). Returns false when the download failed or was cancelled.
		/// </summary>
		public bool GetFile(string remoteFile, string localPath)
		{
			cancelDownload = false;
			currBytesRead = 0;
			currFileSize = 0;
			currStatus = DLStatus.Started;
			try
			{
				using (HttpWebResponse response = Send(new CgiCallOptions(), "GET", BuildUri(remoteFile), null, null))
				using (Stream stream = response.GetResponseStream())
				using (FileStream file = File.Create(localPath))
				{
					currFileSize = response.ContentLength;
					byte[] buffer = new byte[65536];
					int read;
					while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
					{
						if (cancelDownload)
							break;
						file.Write(buffer, 0, read);
						currBytesRead += read;
					}
				}
				if (cancelDownload)
				{
					File.Delete(localPath);
					currStatus = DLStatus.Failed;
					return false;
				}
				currStatus = DLStatus.Cached;
				return true;
			}
			catch (Exception e)
			{
				Trace.TraceWarning("Download of {0} failed: {1}", remoteFile, e.Message);
				currStatus = DLStatus.Failed;
				return false;
			}
		}

		/// <summary>Part of the current download done (0.34 == 34%)</summary>
		public double GetCurrProgress()
		{
			return currFileSize > 0 ? (double)currBytesRead / currFileSize : 0;
		}

		/// <summary>Size of the current download in MB</summary>
		public double GetCurrFileSize()
		{
			return currFileSize / (1024.0 * 1024.0);
		}

		public DLStatus GetCurrStatus()
		{
			return currStatus;
		}

		public void CancelCurrentDownload()
		{
			cancelDownload = true;
		}

		private string BuildUri(string cgiCall, params string[] queryVariables)
		{
			string uri = BaseUri + (cgiCall ?? "");
			string query = BuildQuery(queryVariables);
			if (query.Length == 0)
				return uri;
			return uri + (uri.Contains("?") ? "&" : "?") + query;
		}

		private static string BuildQuery(string[] queryVariables)
		{
			if (queryVariables == null || queryVariables.Length == 0)
				return "";
			if (queryVariables.Length % 2 != 0)
				throw new ArgumentException("Query variables must be name, value pairs", nameof(queryVariables));
			var parts = new List<string>();
			for (int i = 0; i < queryVariables.Length; i += 2)
				parts.Add(Uri.EscapeDataString(queryVariables[i]) + "=" + Uri.EscapeDataString(queryVariables[i + 1] ?? ""));
			return string.Join("&", parts);
		}

		private HttpWebResponse Send(CgiCallOptions options, string method, string uri, byte[] body, string contentType)
		{
			if (internetUse == InternetUse.Never)
				throw new CannotConnectException("Internet use is turned off.", 0);

			Trace.WriteLine(method + " " + HideUnsafeField(uri, options?.UnsafeTraceField));
			for (int attempt = 0; ; attempt++)
			{
				try
				{
					return SendOnce(options ?? new CgiCallOptions(), method, uri, body, contentType);
				}
				catch (CannotConnectException)
				{
					if (!RetryOnFaillure || attempt > 0)
						throw;
				}
			}
		}

		private HttpWebResponse SendOnce(CgiCallOptions options, string method, string uri, byte[] body, string contentType)
		{
			var request = (HttpWebRequest)WebRequest.Create(uri);
			request.Method = method;
			request.Timeout = options.Timeout;
			request.UserAgent = OverrideApplicationAgent ?? applicationProductVersion ?? "";
			if (proxy != null)
				request.Proxy = proxy;
			if (!string.IsNullOrEmpty(JwtToken))
				request.Headers[HttpRequestHeader.Authorization] = "Bearer " + JwtToken;
			else if (userName != null)
				request.Headers[HttpRequestHeader.Authorization] = "Basic " +
					Convert.ToBase64String(Encoding.UTF8.GetBytes(userName + ":" + password));
			foreach (var header in options.Headers)
				request.Headers[header.Key] = header.Value;

			try
			{
				if (body != null)
				{
					request.ContentType = contentType;
					request.ContentLength = body.Length;
					using (Stream stream = request.GetRequestStream())
						stream.Write(body, 0, body.Length);
				}
				return (HttpWebResponse)request.GetResponse();
			}
			catch (WebException e) when (e.Response is HttpWebResponse errorResponse)
			{
				// Only the body stream is closed, so the answer's status and headers stay readable.
				using (var reader = new StreamReader(errorResponse.GetResponseStream(), Encoding.UTF8))
					throw new HttpException(errorResponse, reader.ReadToEnd());
			}
			catch (WebException e) when (e.Status == WebExceptionStatus.ReceiveFailure ||
				e.Status == WebExceptionStatus.ConnectionClosed || e.Status == WebExceptionStatus.KeepAliveFailure)
			{
				throw new ConnectionLostException("The connection to " + request.RequestUri.Host + " was lost.", e);
			}
			catch (WebException e)
			{
				throw new CannotConnectException("Cannot connect to " + request.RequestUri.Host + ": " + e.Message, e);
			}
		}

		private static string ReadString(HttpWebResponse response)
		{
			using (response)
			using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
				return reader.ReadToEnd();
		}

		private static string HideUnsafeField(string uri, string unsafeField)
		{
			if (string.IsNullOrEmpty(unsafeField))
				return uri;
			string marker = Uri.EscapeDataString(unsafeField) + "=";
			int start = uri.IndexOf(marker, StringComparison.Ordinal);
			if (start < 0)
				return uri;
			start += marker.Length;
			int end = uri.IndexOf('&', start);
			return uri.Substring(0, start) + "***" + (end < 0 ? "" : uri.Substring(end));
		}
	}
}
