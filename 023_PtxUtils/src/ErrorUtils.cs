using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;

namespace PtxUtils
{
	public static class ErrorUtils
	{
		public const string dataStackTraceKey = "Stacktrace";

		private static bool isFirstTime = true;

		/// <summary>
		/// Triggers Trace.Fail only on the first error; subsequent errors are only logged
		/// </summary>
		public static void FirstTimeTraceFail(string message)
		{
			// Only the first call in the process raises Trace.Fail; later ones are only logged.
			// IsFirstTime is public, so an earlier caller of it also uses up the Trace.Fail.
			if (IsFirstTime())
			{
				Trace.TraceError("### Trace.Fail triggered: " + message);
				Trace.Fail(message);
			}
			else
			{
				Trace.TraceError("### Additional Trace.Fail triggered: " + message);
			}
		}

		/// <summary>
		/// Runs the action, logging and ignoring any error it throws.
		/// </summary>
		public static void IgnoreErrors(string why, Action action, bool rethrowCriticalExceptions = false)
		{
			try
			{
				action();
			}
			catch (Exception exc) when (!rethrowCriticalExceptions || !(exc is OutOfMemoryException || exc is AccessViolationException))
			{
				Trace.TraceWarning("##" + String.Format("# Ignored error ({0}):\n{1}\n", why, exc));
			}
		}

		public static void IgnoreError<T1, T2>(string why, Action action)
			where T1 : Exception
			where T2 : Exception
		{
			try
			{
				action();
			}
			catch (Exception exc)
			{
				// Other exception types are rethrown with throw; so their original stack survives.
				if (exc is T1 || exc is T2)
					Trace.TraceWarning("##" + string.Format("# Ignored error ({0}):\n{1}\n", why, exc));
				else
					throw;
			}
		}

		public static void IgnoreCOMException(Action action, int errorCode = 0)
		{
			try
			{
				action();
			}
			catch (COMException ex)
			{
				// An errorCode of 0 swallows every COMException; otherwise only a matching
				// ErrorCode is swallowed. Swallowed errors are not logged.
				if (errorCode != 0 && ex.ErrorCode != errorCode)
					throw;
			}
		}

		/// Repeatedly try to execute the action until it succeeds.
		///
		/// <param name="why">describe why the error may occur</param>
		/// <param name="action">the function to execute.</param>
		/// <param name="tries">the number of times to loop.</param>
		/// <param name="pause">a pause in milliseconds between each call.</param>
		public static bool IgnoreErrorsWithRetry(string why, Action action, int tries, int pause)
		{
			// A tries value of zero or less never runs the action and returns false. The pause
			// follows every failure, including the last: tries 3 with pause 500 sleeps at least
			// 1500 ms before returning false.
			for (var i = 0; i < tries; i++)
			{
				try
				{
					action();
					return true; // done.
				}
				catch (Exception exc)
				{
					Trace.TraceWarning("##" + String.Format("# Ignored error ({0}):\n{1}\n", why, exc));
				}
				Thread.Sleep(pause); // pause before next loop
			}
			return false;
		}

		/// <summary>
		/// Runs the function and returns its result; if it throws, the error is ignored
		/// (and optionally logged) and the default value is returned.
		/// </summary>
		public static T IgnoreErrors<T>(string why, Func<T> function, bool logWarning = true)
		{
			try
			{
				return function();
			}
			catch (Exception exc)
			{
				if (logWarning)
					Trace.TraceWarning("##" + String.Format("# Ignored error ({0}):\n{1}\n", why, exc));
			}
			// On failure the caller cannot tell this apart from a function that returned
			// default(T).
			return default;
		}

		/// Repeatedly try to execute the function until its result is accepted.
		/// <param name="f">the function f to repeat checking to see if the result is acceptable.</param>
		/// <param name="acceptanceFunc">the acceptance function the results of f check for.</param>
		/// <returns>the result of f</returns>
		public static T RetryFunction<T>(string why, Func<T> f, Func<T, bool> acceptanceFunc,
			int maxRetries, int pause, bool logWarning = true)
		{
			if (f == null)
				throw new ArgumentNullException("f");
			if (acceptanceFunc == null)
				throw new ArgumentNullException("acceptanceFunc");
			var result = default(T);
			// A maxRetries value of zero or less returns default(T) without calling f. After the
			// last attempt the unaccepted result is returned, not default(T), so callers must
			// check it again.
			for (var i = 0; i < maxRetries; i++)
			{
				result = f();
				if (acceptanceFunc(result))
					return result;

				if (logWarning)
				{
					Trace.TraceWarning("### Retrying failed Function (" + why + "):\n");
				}
				Thread.Sleep(pause);
			}
			return result;
		}

		/// Repeatedly try to execute the function until it returns a non-null result or the acceptable time is up.
		/// <param name="f">the function f to repeat checking to see if the result is null.</param>
		/// <param name="secondsMaxWaitTime">Number of seconds which is allowed to elapse before giving up.</param>
		/// <returns>the result of f</returns>
		public static T RetryFunction<T>(string why, Func<T> f, uint secondsMaxWaitTime = 30,
			int secoundsPause = 0, bool logWarning = true)
		{
			var startTime = DateTime.Now;
			var result = f();
			// For value types T this test is always false, so f runs once and its result is
			// returned. The deadline is checked after each pause, so time spent inside f counts
			// toward it.
			while (result == null)
			{
				Thread.Sleep(TimeSpan.FromSeconds(secoundsPause));
				if ((DateTime.Now - startTime).TotalSeconds > secondsMaxWaitTime)
					break;
				if (logWarning)
				{
					Trace.TraceWarning("### Retrying failed Function (" + why + "):\n");
				}
				result = f();
			}
			return result;
		}

		/// <summary>
		/// Saves the StackTrace from within the exception temporarily.
		/// This is necessary because Mono doesn't really make the StackTrace property readable, so throws lose their original location support.
		/// The reason why this needs to be manually added to each error is because the stack is destroyed on throw.
		/// To ensure the sub-routine stack doesn't override, the Throw must be within a catch statement.
		/// </summary>
		public static void SaveStackTrace(Exception ex)
		{
			// Nothing is saved if Data is read-only. Each call appends, so a rethrow through
			// several catch blocks accumulates each segment's trace under the one key.
			if (!ex.Data.IsReadOnly)
			{
				if (!ex.Data.Contains(dataStackTraceKey))
					ex.Data[dataStackTraceKey] = "";
				ex.Data[dataStackTraceKey] = ex.Data[dataStackTraceKey]?.ToString() + ex.StackTrace;
			}
		}

		const int memoryCount = 15;

		/// <summary>
		/// Logs the current stack, avoiding any stacks within the memory list.
		/// This is useful for determining how a method is being called in the trace log.
		/// </summary>
		public static void LogStackTrace(string comment)
		{
			lock (memoryLock)
			{
				// Post-increment means the remembered stacks are cleared on every 252nd call, so
				// recurring stacks are printed in full again. memorySlot is not reset.
				if (memoryStaleCount++ > 250)
				{
					memoryStaleCount = 0;
					memoryStacks = new string[memoryCount];
				}
				var thisTrace = GetStackTrace();
				// The whole trace must match, file and line numbers included.
				var index = Array.FindIndex(memoryStacks, s => s == thisTrace);
				if (index < 0)
				{
					memoryStacks[memorySlot] = thisTrace;
					Trace.TraceInformation("{0}=====>{1}\r\n{2}",
						comment, "Stack #" + memorySlot, GetStackTrace());
					// Ring of memoryCount slots: the sixteenth distinct stack overwrites slot 0.
					memorySlot = (memorySlot + 1) % memoryCount;
				}
				else
					Trace.TraceInformation("{0}=====>{1}",
						comment, "Stack #" + index);
			}
		}

		/// <summary>
		/// Simplify tracing StackTraces
		/// </summary>
		public static string GetStackTrace()
		{
			var trace = "";
			foreach (var frame in new StackTrace(true).GetFrames())
			{
				var trim = frame.ToString();
				// Frames without source file information, and frames whose text names
				// GetStackTrace or PrintStackTrace, are left out.
				if (!trim.Contains("filename unknown") && !trim.Contains("PrintStackTrace") && !trim.Contains("GetStackTrace"))
					trace += "     " + frame;
			}
			return trace;
		}

		/// <summary>
		/// Converts a stack frame into a fully qualified method name
		/// </summary>
		/// <param name="sf">the stack frame</param>
		public static string FormatStackFrame(StackFrame sf)
		{
			var type = sf.GetMethod().DeclaringType.FullName;
			var name = sf.GetMethod().Name;
			// Lambdas and iterators live in nested types with "+<>" in the name and have methods
			// named like "<Run>b__3_0". The text between '<' and '>' is the enclosing method, so
			// "Ns.Cls+<>c" with "<Run>b__3_0" becomes "Ns.Cls.Run".
			if(type.Contains("+<>") && name.Contains(">"))
			{
				type = type.Substring(0, type.IndexOf("+<>"));
				name = name.Substring(1, name.IndexOf(">") - 1);
			}
			else if(type.Contains("+_") && name.Contains("Lambda$"))
			{
				// Types containing "+_" with methods containing "Lambda$" are reported as the
				// outer type plus "Lambda".
				type = type.Substring(0, type.IndexOf("+_"));
				name = "Lambda";
			}
			return type + "." + name;
		}

		/// <summary>
		/// Converts an exception (e) into a fully qualified name.
		/// With a stack trace directly after it.
		/// </summary>
		/// <param name="e">the exception.</param>
		public static void LogException(Exception e)
		{
			// Skipping one frame makes frame 0 the caller of this method.
			Trace.TraceInformation("### Exception reported on line: {0}", new StackTrace(1, true).GetFrame(0));
			var text = "";
			if (e.Data != null)
			{
				foreach (var key in e.Data.Keys)
				{
					text += string.Format("Data {0}: {1}\r\n\r\n", key, e.Data[key]);
				}
			}
			text += e;
			var first = text.IndexOf("\r", StringComparison.Ordinal);
			// The HResult is shown in hex and decimal, e.g. -2147024894 prints as "80070002
			// (-2147024894)". It goes before the first '\r', so with Data entries it ends the
			// first Data line. Text with no '\r' gets it at the end.
			var insert = string.Format(" // HResult = {0:X8} ({0})", e.HResult);
			if (first > 0)
			{
				text = text.Substring(0, first) + insert + text.Substring(first);
			}
			else
			{
				text += insert;
			}
			Trace.TraceInformation("### {0}", text);
		}

		/// <summary>
		/// Logs a fully qualified name with respect to thrown exception
		/// </summary>
		/// <param name="e">the exception</param>
		/// <param name="message">the message to output</param>
		public static void LogException(Exception e, string message)
		{
			Trace.TraceInformation("### Exception reported on line: {0}", new StackTrace(1, true).GetFrame(0));
			Trace.TraceInformation("### {0}", message);
			LogException(e);
		}

		/// <summary>
		/// Creates a list of parameters.
		/// If there is an even number of params and every even param is a string, then it's treated as key/value pairs.
		/// Otherwise, it lists the params in a comma delimited list.
		/// </summary>
		/// <param name="list">the list of parameters to show</param>
		public static void LogParameters(params object[] list)
		{
			Trace.TraceInformation("{0} {1}", "%%% Parameters reported on line: ",
				new StackTrace(1, true).GetFrame(0).ToString().Trim());
			// Pair mode needs an even count with a string at every even index: ("id", 5, "name",
			// null) logs id: "5", name: "", while ("a", 1, 2) logs "a", "1", "2",. An empty list
			// logs nothing after the prefix.
			var ok = list.Length % 2 == 0;
			for (var i = 0; i < list.Length; i += 2)
				ok = ok && list[i] is string;
			var text = "";
			if (ok)
			{
				for (var i = 0; i < list.Length; i += 2)
					text += list[i]?.ToString() + ": \"" + list[i + 1] + "\", ";
			}
			else
			{
				text = System.Linq.Enumerable.Aggregate(list, "", (current, o) => current
					+ (o == null ? "(null), " : $"\"{o}\", "));
			}
			Trace.TraceInformation("{0} {1}", "%%%", text);
		}

		private static int memoryStaleCount = 0;
		private static string[] memoryStacks = new string[memoryCount];
		private static int memorySlot;
		private static readonly object memoryLock = new object();

		/// <summary>
		/// Reads and clears the flag, so only the first caller in the process gets true.
		/// </summary>
		public static bool IsFirstTime()
		{
			bool originalValue = isFirstTime;
			isFirstTime = false;
			return originalValue;
		}
	}
}
