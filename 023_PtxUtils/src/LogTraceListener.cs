/*
 * A TraceListener that appends UTF-8 text to a log file and keeps it near maxLen by discarding the
 * oldest fifth when it grows too large. Every write path takes syncHandle, and the StreamWriter is
 * closed and recreated on Flush, LogData and trimming. If the requested file cannot be opened, the
 * constructor falls back to a name suffixed with the process id. Trace events are prefixed with a
 * local timestamp and the thread's name or id.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using SIL.IO;

namespace PtxUtils
{
	public class LogTraceListener : TraceListener
	{
		/// <summary>
		/// Read from application configuration by this name. When enabled, each Write and WriteLine
		/// ends with a Flush.
		/// </summary>
		public static readonly BooleanSwitch flushSwitch = new BooleanSwitch("LogTraceListenerFlush", "Autoflush toggle");

		private readonly string _logFilePath;
		protected TextWriter logWriter;
		private readonly int maxLen;
		/// <summary>
		/// Starts as the file length in bytes, then grows by the character count of each message.
		/// </summary>
		private long size;
		private readonly object syncHandle = new object();

		public LogTraceListener(string logFilePath, int maxLen)
		{
			_logFilePath = logFilePath;
			this.maxLen = maxLen;
			if (!Directory.Exists(Path.GetDirectoryName(logFilePath)))
				Directory.CreateDirectory(Path.GetDirectoryName(logFilePath));
			// On an IOException, retries with ".<process id>" appended to the path, and throws
			// only if that also fails.
			if (!OpenLogFile(logFilePath))
			{
				_logFilePath = logFilePath + "." + Process.GetCurrentProcess().Id;
				if (!OpenLogFile(_logFilePath))
					throw new ApplicationException("Cannot create log file: " + _logFilePath);
			}
		}

		private bool OpenLogFile(string logFilePath)
		{
			size = 0;
			try
			{
				if (File.Exists(logFilePath))
					size = new FileInfo(logFilePath).Length;

				// Append keeps earlier contents, and FileShare.Read lets other readers open the
				// file while it is being written.
				var file = File.Open(logFilePath, FileMode.Append, FileAccess.Write, FileShare.Read);
				logWriter = new StreamWriter(file, Encoding.UTF8);
			}
			catch (IOException)
			{
				return false;
			}
			return true;
		}

		public string LogFilePath
		{
			get { return _logFilePath; }
		}

		public string LogData
		{
			get
			{
				// Closing pushes buffered text to disk before the whole file is read; the writer
				// is then reopened for appending. After Close this returns "".
				lock (syncHandle)
				{
					if (logWriter == null)
						return "";
					logWriter.Close();
					string data = RobustFile.ReadAllText(_logFilePath, Encoding.UTF8);
					logWriter = new StreamWriter(_logFilePath, true, Encoding.UTF8);
					return data;
				}
			}
		}

		public override void Close()
		{
			base.Close();
			lock (syncHandle)
			{
				if (logWriter == null)
					return;
				logWriter.Close();
				logWriter = null;
			}
		}

		public override void Flush()
		{
			base.Flush();
			lock (syncHandle)
			{
				if (logWriter == null)
					return;
				// Flushing is done by closing and reopening the writer, which forces buffered text
				// onto disk.
				logWriter.Close();
				logWriter = new StreamWriter(_logFilePath, true, Encoding.UTF8);
			}
		}

		public override void Write(string message)
		{
			// C# lock is re-entrant, so the nested Flush and CheckLength calls taking the same
			// lock do not block.
			lock (syncHandle)
			{
				if (logWriter == null || message == null)
					return;

				logWriter.Write(message);
				size += message.Length;
				CheckLength();
				if (flushSwitch.Enabled)
					Flush();
			}
		}

		public override void WriteLine(string message)
		{
			lock (syncHandle)
			{
				if (logWriter == null || message == null)
					return;

				// On Mono, messages containing these level markers get a timestamp prefix written
				// first.
				if (Platform.IsMono)
				{
					if (message.Contains("Information :") || message.Contains("Warning :") || message.Contains("Error :"))
						Write(CreateTracePrefix());
				}

				logWriter.WriteLine(message);
				// The +2 counts a two-character line terminator.
				size += message.Length + 2;
				CheckLength();
				if (flushSwitch.Enabled)
					Flush();
			}
		}

		public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string message)
		{
			try
			{
				Write(CreateTracePrefix());
				// Goes through the base Write(object), which forwards the text to Write(string)
				// above.
				Write(eventType);
				Write(": ");
				WriteLine(message);
			}
			catch
			{
				// We don't want to throw here if we can't write to the output, or for
				// some similar reason can't process the trace event
			}
		}

		public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string format, params object[] args)
		{
			// We don't want to throw here if we can't write to the output, or for
			// some similar reason can't process the trace event
			try
			{
				// Builds the same prefix shape as CreateTracePrefix, with the event type appended.
				Write(string.Format("[{0}{1}] - {2}: ", DateTime.Now.ToString("yyyy-MM-dd'T'HH:mm:sszz"), ThreadInfo(), eventType));
				WriteLine(string.Format(format, args));
			}
			catch
			{
			}
		}

		public override void Fail(string message, string detailMessage)
		{
			// We don't want to throw here if we can't write to the output, or for
			// some similar reason can't process the trace event
			try
			{
				base.Fail(message, detailMessage);
			}
			catch
			{
			}
		}

		public static string CreateTracePrefix(string moreInfo = null)
		{
			if (moreInfo == null)
				moreInfo = ThreadInfo();
			return string.Format("[{0:yyyy-MM-dd'T'HH:mm:sszz}{1}] - ", DateTime.Now, moreInfo);
		}

		private void CheckLength()
		{
			lock (syncHandle)
			{
				if (logWriter == null)
					return;

				// Example: with maxLen 1000 and size 1010, the first 202 characters are removed,
				// leaving 808. The cut can land in the middle of a line.
				if (size > maxLen)
				{
					logWriter.Close();

					// truncate the log back to the last 80%
					StringBuilder buff = new StringBuilder(RobustFile.ReadAllText(_logFilePath, Encoding.UTF8));
					buff.Remove(0, buff.Length / 5);
					RobustFile.WriteAllText(_logFilePath, buff.ToString(), Encoding.UTF8);
					size = buff.Length;
					logWriter = new StreamWriter(_logFilePath, true, Encoding.UTF8);
				}
			}
		}

		/// <summary>
		/// Produces ", Thread=7" for an unnamed thread, or ", Thread=Worker(7)" for a named one.
		/// </summary>
		private static string ThreadInfo()
		{
			string name;
			if (Thread.CurrentThread.Name == null)
				name = Thread.CurrentThread.ManagedThreadId.ToString();
			else
				name = Thread.CurrentThread.Name + "(" + Thread.CurrentThread.ManagedThreadId + ")";
			return ", Thread=" + name;
		}
	}
}
