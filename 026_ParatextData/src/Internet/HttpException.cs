using System;
using System.Net;

namespace Paratext.Data
{
	/// <summary>
	/// A server answered a request with an error status.
	/// </summary>
	[Serializable]
	public class HttpException : Exception
	{
		public HttpException(HttpWebResponse response, string body)
			: base(string.Format("The server answered {0} ({1}): {2}", (int)response.StatusCode, response.StatusCode, body))
		{
			Response = response;
			Code = response.StatusCode;
			Body = body ?? "";
		}

		/// <summary>The answer (its body already read)</summary>
		public HttpWebResponse Response { get; }

		/// <summary>Status code of the answer</summary>
		public HttpStatusCode Code { get; }

		/// <summary>Body of the answer (never null)</summary>
		public string Body { get; }
	}

	/// <summary>
	/// The server could not be reached.
	/// </summary>
	[Serializable]
	public class CannotConnectException : Exception
	{
		public CannotConnectException()
			: base("Cannot connect to the server.")
		{
		}

		public CannotConnectException(string message, HttpStatusCode code)
			: base(message)
		{
			Code = code;
		}

		public CannotConnectException(string message, Exception innerException)
			: base(message, innerException)
		{
		}

		public HttpStatusCode Code { get; }
	}

	/// <summary>
	/// The connection to the server broke off while a request was under way.
	/// </summary>
	[Serializable]
	public class ConnectionLostException : Exception
	{
		public ConnectionLostException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}
}
