using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace Paratext.Data.Repository
{
	/// <summary>
	/// While one is alive on a thread, that thread's Mercurial commands go to one Mercurial process kept running (its
	/// command server, spoken to over pipes) instead of starting a process per command. Scopes nest; the process ends
	/// when the outermost scope is disposed (or at ResetPipe, after which the next command starts a fresh one).
	/// </summary>
	public sealed class EnableHgPipeMode : IDisposable
	{
		[ThreadStatic] private static int depth;
		[ThreadStatic] private static HgCommandServer server;
		private bool disposed;

		public EnableHgPipeMode()
		{
			depth++;
		}

		/// <summary>The running command server of this thread (started on first use); null when pipe mode is off.</summary>
		internal static HgCommandServer Server
		{
			get
			{
				if (depth == 0)
					return null;
				return server ?? (server = new HgCommandServer());
			}
		}

		/// <summary>Ends the running Mercurial process (freeing what it holds); the next command starts a new one.</summary>
		public void ResetPipe()
		{
			server?.Dispose();
			server = null;
		}

		public void Dispose()
		{
			if (disposed)
				return;
			disposed = true;
			if (--depth == 0)
				ResetPipe();
		}
	}

	/// <summary>A Mercurial command server ("hg serve --cmdserver pipe"): each command is sent as its arguments, and
	/// the answer comes back in channels (o: output, e: errors, r: exit code; I/L: a request for input).</summary>
	internal sealed class HgCommandServer : IDisposable
	{
		private readonly Process process;
		private readonly Stream toServer;
		private readonly Stream fromServer;

		public HgCommandServer()
		{
			var info = new ProcessStartInfo(Hg.HgPath, "serve --cmdserver pipe --config ui.interactive=False")
			{
				UseShellExecute = false,
				RedirectStandardOutput = true,
				RedirectStandardInput = true,
				CreateNoWindow = true,
				WorkingDirectory = Path.GetTempPath()
			};
			info.EnvironmentVariables["HGPLAIN"] = "1";
			info.EnvironmentVariables["HGENCODING"] = "utf-8";
			process = Process.Start(info);
			toServer = process.StandardInput.BaseStream;
			fromServer = process.StandardOutput.BaseStream;
			ReadChannel(out char _); // the hello message
		}

		/// <summary>Runs the command (arguments as typed on a command line) in the folder, with the input given.</summary>
		public HgResult Run(string folder, string args, byte[] input)
		{
			var argv = new List<string> { "--cwd", folder };
			argv.AddRange(SplitArgs(args));
			byte[] data = Encoding.UTF8.GetBytes(string.Join("\0", argv));
			Write(Encoding.ASCII.GetBytes("runcommand\n"));
			WriteBlock(data);
			var stdout = new MemoryStream();
			var stderr = new StringBuilder();
			int inputPos = 0;
			for (;;)
			{
				byte[] block = ReadChannel(out char channel);
				switch (channel)
				{
					case 'o':
						stdout.Write(block, 0, block.Length);
						break;
					case 'e':
						stderr.Append(Encoding.UTF8.GetString(block));
						break;
					case 'I':
					case 'L':
						int wanted = BigEndian(block, 0);
						int count = input == null ? 0 : Math.Min(wanted, input.Length - inputPos);
						var chunk = new byte[count];
						if (count > 0)
							Array.Copy(input, inputPos, chunk, 0, count);
						inputPos += count;
						WriteBlock(chunk);
						break;
					case 'r':
						return new HgResult
						{
							ErrorCode = BigEndian(block, 0),
							StdOutBytes = stdout.ToArray(),
							StdOut = Encoding.UTF8.GetString(stdout.ToArray()),
							StdErr = stderr.ToString()
						};
				}
			}
		}

		/// <summary>Splits a command line into arguments: spaces part them, double quotes group, \" is a quote.</summary>
		internal static List<string> SplitArgs(string args)
		{
			var result = new List<string>();
			var current = new StringBuilder();
			bool inQuotes = false, hasArg = false;
			for (int i = 0; i < args.Length; i++)
			{
				char c = args[i];
				if (c == '\\')
				{
					int slashes = 0;
					while (i < args.Length && args[i] == '\\')
					{
						slashes++;
						i++;
					}
					if (i < args.Length && args[i] == '"')
					{
						current.Append('\\', slashes / 2);
						if (slashes % 2 == 1)
							current.Append('"');
						else
							inQuotes = !inQuotes;
					}
					else
					{
						current.Append('\\', slashes);
						i--;
					}
					hasArg = true;
				}
				else if (c == '"')
				{
					inQuotes = !inQuotes;
					hasArg = true;
				}
				else if (char.IsWhiteSpace(c) && !inQuotes)
				{
					if (hasArg)
						result.Add(current.ToString());
					current.Clear();
					hasArg = false;
				}
				else
				{
					current.Append(c);
					hasArg = true;
				}
			}
			if (hasArg)
				result.Add(current.ToString());
			return result;
		}

		/// <summary>Reads one channel message; for I and L the block is the length asked for (4 bytes).</summary>
		private byte[] ReadChannel(out char channel)
		{
			byte[] header = ReadExactly(5);
			channel = (char)header[0];
			int length = BigEndian(header, 1);
			if (channel == 'I' || channel == 'L')
				return new[] { header[1], header[2], header[3], header[4] };
			return ReadExactly(length);
		}

		private byte[] ReadExactly(int count)
		{
			var buffer = new byte[count];
			int read = 0;
			while (read < count)
			{
				int n = fromServer.Read(buffer, read, count - read);
				if (n <= 0)
					throw new HgCommandException("The Mercurial command server ended unexpectedly", new HgResult { ErrorCode = -1, StdErr = "", StdOut = "" });
				read += n;
			}
			return buffer;
		}

		private void WriteBlock(byte[] data)
		{
			Write(new[] { (byte)(data.Length >> 24), (byte)(data.Length >> 16), (byte)(data.Length >> 8), (byte)data.Length });
			Write(data);
		}

		private void Write(byte[] data)
		{
			toServer.Write(data, 0, data.Length);
			toServer.Flush();
		}

		private static int BigEndian(byte[] data, int offset)
		{
			return data[offset] << 24 | data[offset + 1] << 16 | data[offset + 2] << 8 | data[offset + 3];
		}

		public void Dispose()
		{
			try
			{
				toServer.Close(); // the server ends when its input closes
				if (!process.WaitForExit(5000))
					process.Kill();
			}
			catch (Exception e)
			{
				Trace.TraceWarning("Mercurial command server did not end cleanly: " + e.Message);
			}
			process.Dispose();
		}
	}
}
