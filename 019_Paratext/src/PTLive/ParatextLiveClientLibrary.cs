/*
 * Starts the sync service and shuts it down, either as a separate Paratext process (WCFProcess) or
 * hosted inside the current process (WCFServer). Both start paths decide success by pinging
 * through LANSyncServer.CreateSimpleServer(). Both stop paths first ask the server to bring itself
 * down and poll for a zero load, then end the process or close the host. WCFProcess keeps the
 * started process and its configuration in static fields, so StopProcess only has an effect after
 * StartProcess.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.ServiceModel;
using System.Threading;
using Paratext.Data;
using PTLiveBase;

namespace Paratext.PTLive
{
	/// <summary>
	/// Starts and stops the sync service in a separate process.
	/// </summary>
	public static class WCFProcess
	{
		/// <summary>
		/// Set by StartProcess; StopProcess acts only while this is non-null and the process has
		/// not exited.
		/// </summary>
		private static Process wcf;
		/// <summary>
		/// StopProcess reads testMode from here to choose between an immediate kill and a graceful
		/// close.
		/// </summary>
		private static WCFServiceConfiguration wcfConfiguration;

		/// <summary>
		/// Starts the sync service process and checks that it answers.
		/// </summary>
		public static bool StartProcess(WCFServiceConfiguration configuration)
		{
			try
			{
				// Falls back to the current directory when no base folder is known.
				string directory = ParatextInfo.BaseFolder ?? ".\\";
				wcfConfiguration = configuration;
				wcf = new Process();
				var psi = wcf.StartInfo;
				psi.FileName = Path.Combine(directory, "Paratext.exe");
				psi.Arguments = "/paratextliveserver /wcf";
				// defaultMode wins over testMode; with both false no suffix is appended.
				if (configuration.defaultMode)
					psi.Arguments += "amdm";
				else if (configuration.testMode)
					psi.Arguments += "amtm";
				Trace.TraceInformation("{0}", "PTL-Service attempting to start:  \"" + psi.FileName + " " +
																			 psi.Arguments + "\"");
				if (wcf.Start())
				{
					Trace.TraceInformation("{0}", "PTL-Service started.");
					// Gives the new process a second to start. An early exit is only traced,
					// because the ping below still decides the result.
					Thread.Sleep(1000);
					if (wcf.HasExited)
					{
						Trace.TraceInformation("{0}", "PTL-Service died.");
					}
					var server = LANSyncServer.CreateSimpleServer();
					return server.Ping();
				}
			}
			catch (Exception error)
			{
				// Any failure, such as a missing executable, is logged and falls through to return
				// false.
				PtxUtils.ErrorUtils.LogException(error);
			}
			Trace.TraceInformation("{0}", "PTL-Service not started.");
			return false;
		}

		public static void StopProcess()
		{
			if (wcf != null && !wcf.HasExited)
			{
				// An EndpointNotFoundException abandons the polling and goes straight on to ending
				// the process.
				try
				{
					// Up to 60 polls, one second apart. The reply string matches what
					// WCFSyncService.BringDownLocalServer returns when no user is active, and
					// setting the counter to 0 ends the loop.
					int bringUpRetryCount = 60;
					while (bringUpRetryCount-- > 0)
					{
						var server = LANSyncServer.CreateSimpleServer();
						var result = server.BringDownLocalServer();
						if (result == "<Load>0</Load>")
						{
							// 'success'
							bringUpRetryCount = 0;
						}
						else
						{
							Thread.Sleep(1000);
						}
					}
				}
				catch (EndpointNotFoundException)
				{
					// Give up.
				}
				// Errors from closing or killing the process (InvalidOperationException,
				// Win32Exception) are ignored.
				try
				{
					if (wcfConfiguration.testMode)
					{
						wcf.Kill();
					}
					else
					{
						wcf.CloseMainWindow();
						// Waits up to 60000 ms for a graceful exit before killing.
						wcf.WaitForExit(60000); // Wait only a minute
						if (!wcf.HasExited)
							wcf.Kill();
					}
				}
				catch (InvalidOperationException)
				{
				}
				catch (System.ComponentModel.Win32Exception)
				{
				}
			}
		}
	}

	/// <summary>
	/// defaultMode and testMode choose the process arguments, and testMode also chooses how
	/// StopProcess ends the process.
	/// </summary>
	public class WCFServiceConfiguration
	{
		/// <summary>
		/// Whether master is in Ad Hoc mode
		/// </summary>
		public bool adHocMasterMode;

		/// <summary>
		/// Whether slave is in ad hoc mode
		/// </summary>
		public bool adHocSlaveMode;

		/// <summary>
		/// Whether in default mode
		/// </summary>
		public bool defaultMode;

		/// <summary>
		/// Whether in test mode
		/// </summary>
		public bool testMode;
	}

	public static class WCFServer
	{
		/// <summary>
		/// Opens the host in this process, then brings the server up before pinging it.
		/// </summary>
		public static bool StartProcess()
		{
			try
			{
				Trace.TraceInformation("{0}", "PTL-Service attempting to start WCF server");
				WCFSyncServiceHost.StartServer();
				Trace.TraceInformation("{0}", "PTL-Service started.");
				var server = LANSyncServer.CreateSimpleServer();
				server.BringUpServer();
				return server.Ping();
			}
			catch (Exception error)
			{
				PtxUtils.ErrorUtils.LogException(error);
			}
			Trace.TraceInformation("{0}", "PTL-Service not started.");
			return false;
		}

		public static void StopProcess()
		{
			try
			{
				// Same polling as WCFProcess.StopProcess. Any exception here skips StopServer and
				// is only logged.
				int bringUpRetryCount = 60;
				var server = LANSyncServer.CreateSimpleServer();
				while (bringUpRetryCount-- > 0)
				{
					var result = server.BringDownLocalServer();
					if (result == "<Load>0</Load>")
					{
						// 'success'
						bringUpRetryCount = 0;
					}
					else
					{
						Thread.Sleep(1000);
					}
				}
				WCFSyncServiceHost.StopServer();
			}
			catch (Exception releaseLock)
			{
				PtxUtils.ErrorUtils.LogException(releaseLock);
			}
			try
			{
				// Guarded separately so the trace is flushed even when shutdown failed.
				Trace.Flush();
			}
			catch (Exception releaseLock)
			{
				PtxUtils.ErrorUtils.LogException(releaseLock);
			}
		}
	}
}
