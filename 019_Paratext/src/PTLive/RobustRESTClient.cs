/*
 * Makes REST calls resilient by running each attempt on its own thread while the caller polls a
 * shared Answer until it gets a reply, an error or a timeout given in seconds. GetOrPostAction
 * fills the Answer: a non-empty body is the reply, and HTTP failures become either an immediate
 * exception, thrown as soon as it is seen, or a delayed one, thrown only when nothing better
 * arrives before the timeout. RobustGetOrPost starts overlapping attempts that all write to one
 * Answer. RobustGetOrPostSingleThread starts a new attempt only after the previous one has
 * answered, and GetOrPost makes one attempt on the caller's thread.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Threading;
using NetLoc;
using Paratext.Data;
using Paratext.Data.Feedback;
using Paratext.Data.Languages;
using Paratext.Data.ProjectFileAccess;
using Paratext.Data.ProjectSettingsAccess;
using Paratext.Data.RegistryServerAccess;
using Paratext.Data.Repository;
using Paratext.Data.Terms;
using Paratext.Data.Users;
using PtxUtils;
using PtxUtils.Progress;
using ErrorReporter = Paratext.Data.ProblemReporter.ErrorReporter;
using Exception = System.Exception;
using Timer = System.Timers.Timer;
using System.Resources;

namespace Paratext.PTLive
{
	/// <summary>
	/// this is intended to encapsulate a user-ish robust conversation with the host
	/// </summary>
	public class RobustRESTClient
	{
		protected RESTClient client;
		public RobustRESTClient(string baseUri)
		{
			client = new RESTClient(baseUri, ApplicationProduct.DefaultVersion);
		}

		public string BaseUri
		{
			get { return client.BaseUri; }
			set { client.BaseUri = value; }
		}

		static bool gatewayTraceFailDone = false;

		/// <summary>
		/// Attempts start at 0 s, at 5 s, and then 10 s after each previous retry; with a 30 s
		/// delay they start near 0, 5, 15 and 25 s. Every attempt writes the same Answer, so the
		/// last to finish sets its fields. An answer with only a delayed exception does not end the
		/// wait; it is thrown after the timeout, and CannotConnectException is thrown when nothing
		/// answered.
		/// </summary>
		public string RobustGetOrPost(string cgiCall, int delay, params string[] queryVariables)
		{
			// 3/19/2013: Apparently there is an internal timeout of 5 seconds. So as soon as the server receives a response back it still waits 5 seconds before
			// returning it back to the client.
			var interval_lengths = new List<int> { 5000, 10000};
			var ans = new Answer();
			{
				var thread = new Thread(() => GetOrPostAction(cgiCall, ans, queryVariables));
				thread.Start();
			}

			// The delay argument is in seconds and is compared with the stopwatch in milliseconds.
			delay *= 1000;
			long interval_length = interval_lengths[0];
			var sw = Stopwatch.StartNew();
			while (delay >= sw.ElapsedMilliseconds)
			{
				Thread.Sleep(25);
				if (ans.Answered)
				{
					if (ans.Response != "")
						return ans.Response;

					if (ans.ImmediateException != null)
						throw ans.ImmediateException;
				}

				if (interval_length <= sw.ElapsedMilliseconds)
				{
					var thread = new Thread(() => GetOrPostAction(cgiCall, ans, queryVariables));
					thread.Start();

					interval_lengths.RemoveAt(0);
					interval_lengths.Add(10000);
					interval_length = interval_lengths[0] + sw.ElapsedMilliseconds;
				}
			}
			if (ans.Answered)
			{
				if (ans.Response != "")
					return ans.Response;
				if (ans.ImmediateException != null)
					throw ans.ImmediateException;
				if (ans.DelayedException != null)
					throw ans.DelayedException;
			}
			throw new CannotConnectException();
		}

		/// <summary>
		/// this supports the PT client's consumption of SyncHost's point of vue about the state
		/// of each project's sync activity. It is essential for the robustness of the PT client's
		/// sync interface. Never call this from the UI thread - the timeout mechanism WILL
		/// fail intermittently.
		/// </summary>
		public string RobustGetOrPostSingleThread(string cgiCall, int delay, params string[] queryVariables)
		{
			// When an attempt answers with only a delayed exception, that exception is remembered,
			// Answered is cleared and a fresh attempt starts at once. At the timeout, the last
			// remembered delayed exception is thrown, or CannotConnectException if there was none.
			Exception delayedException = null;
			var ans = new Answer();
			var thread = new Thread(() => GetOrPostAction(cgiCall, ans, queryVariables));
			thread.Start();

			delay = delay * 1000;
			var sw = Stopwatch.StartNew();
			while (delay >= sw.ElapsedMilliseconds)
			{
				Thread.Sleep(25);

				if (ans.Answered)
				{
					if (ans.Response != "")
						return ans.Response;

					if (ans.ImmediateException != null)
						throw ans.ImmediateException;

					if (ans.DelayedException != null)
						delayedException = ans.DelayedException;

					ans.Answered = false;
					thread = new Thread(() => GetOrPostAction(cgiCall, ans, queryVariables));
					thread.Start();
				}
			}

			if (ans.Answered)
			{
				if (ans.Response != "")
					return ans.Response;
				if (ans.ImmediateException != null)
					throw ans.ImmediateException;
				if (ans.DelayedException != null)
					delayedException = ans.DelayedException;
			}
			if (delayedException != null)
				throw delayedException;
			throw new CannotConnectException();
		}

		private void GetOrPostAction(string cgiCall, Answer answer, params string[] queryVariables)
		{
			try
			{
				var response = client.GetOrPost(cgiCall, queryVariables);
				// An empty body leaves the Answer unanswered, so the waiting caller keeps polling
				// until its timeout.
				if (response != "")
				{
					answer.Response = response;
					answer.Answered = true;
				}
			}
			catch (HttpException httpe)
			{
				// Immediate exceptions end the wait at once: unknown or outdated clients, a
				// missing server, lock conflicts, oversized requests, or a server that is offline
				// or full. Delayed ones, for timeouts and server errors, are thrown only if no
				// attempt succeeds before the timeout.
				switch (httpe.Code)
				{
				case HttpStatusCode.Forbidden:
					if (httpe.Body.StartsWith("client not found", StringComparison.Ordinal))
						answer.ImmediateException = new ClientNotFoundException();
					else if (httpe.Body.StartsWith("client too old", StringComparison.Ordinal))
						answer.ImmediateException = new ClientTooOldException();
					else
						answer.ImmediateException = httpe;
					break;

				case HttpStatusCode.NotFound:
					answer.ImmediateException = new CannotConnectException();
					break;

				case HttpStatusCode.RequestTimeout:
					answer.DelayedException = new ServerRequestTimeoutException();
					break;

				case HttpStatusCode.Conflict:
					if (httpe.Body.StartsWith("not locked by you", StringComparison.Ordinal))
						answer.ImmediateException = new DontHaveServerLockException();
					else
						answer.ImmediateException = httpe;
					break;

				case HttpStatusCode.Gone:
					// A Gone reply whose body starts with "old packet" is marked answered with
					// neither reply nor exception. The robust callers treat it as no result, and
					// GetOrPost then throws CannotConnectException.
					if (httpe.Body.StartsWith("old packet", StringComparison.Ordinal))
						answer.Answered = true;
					else
						answer.ImmediateException = httpe;
					break;

				case HttpStatusCode.RequestEntityTooLarge:
					answer.ImmediateException = new RequestTooLargeException();
					break;

				case HttpStatusCode.InternalServerError:
					answer.DelayedException = new CannotConnectException();
					break;

				case HttpStatusCode.NotImplemented:
					// Things are apparently so out of sync, that we aren't supported by server.
					ProgressUtils.InvokeLaterOnUIThread(delegate { ErrorReporter.Default.ReportException(httpe); });
					answer.DelayedException = new CannotConnectException();
					break;

				case HttpStatusCode.ServiceUnavailable:
					switch (httpe.Body)
					{
					case "offline":
						answer.ImmediateException = new ServerOfflineException();
						break;
					case "full":
						answer.ImmediateException = new ServerFullException();
						break;
					default:
						// A body such as "timeout 30" is treated as a connection failure that a
						// later attempt may get past.
						if (httpe.Body.StartsWith("timeout ", StringComparison.Ordinal))	// timeout in seconds
							answer.DelayedException = new CannotConnectException();
						else
							answer.ImmediateException = httpe;
						break;
					}
					break;

				case HttpStatusCode.GatewayTimeout:
					// Timeout. Trace.Fail once and Delay later.
					if (!gatewayTraceFailDone)
					{
						gatewayTraceFailDone = true;
						Trace.Fail("FB 21653", "Gateway timeout");
					}

					answer.DelayedException = new CannotConnectException();
					break;

				default:
					answer.ImmediateException = httpe;
					break;
				}
				answer.Answered = true;
			}
			catch (CannotConnectException e)
			{
				answer.DelayedException = e;
				answer.Answered = true;
			}
			catch (ConnectionLostException e)
			{
				answer.DelayedException = e;
				answer.Answered = true;
			}
			catch (ThreadAbortException)
			{
				// The answer is left unset, so the caller times out as if no reply came.
				return;     //Close server can cause thread abort
			}
			catch (Exception e)
			{
				// Any other exception ends the wait at once and is also logged and reported on the
				// UI thread.
				answer.ImmediateException = e;
				answer.Answered = true;
				ErrorUtils.LogException(e);
				ProgressUtils.InvokeLaterOnUIThread(delegate { ErrorReporter.Default.ReportException(e); });
			}
		}

		/// <summary>
		/// Get or post.
		/// </summary>
		/// <param name="cgiCall">CGI call.</param>
		/// <param name="queryVariables">Query variables.</param>
		public string GetOrPost(string cgiCall, params string[] queryVariables)
		{
			// Single attempt on the calling thread. With no reply or exception, as after an empty
			// body or an old packet, CannotConnectException is thrown.
			var ans = new Answer();
			GetOrPostAction(cgiCall, ans, queryVariables);
			if (ans.Answered)
			{
				if (ans.Response != "")
					return ans.Response;
				if (ans.ImmediateException != null)
					throw ans.ImmediateException;
				if (ans.DelayedException != null)
					throw ans.DelayedException;
			}

			throw new CannotConnectException();
		}
	}

	/// <summary>
	/// Result slot shared between a waiting caller and its attempt threads; an empty Response means
	/// no reply yet.
	/// </summary>
	class Answer
	{
		public bool Answered;
		public Exception ImmediateException;
		public Exception DelayedException;
		public string Response = "";
	}
}
