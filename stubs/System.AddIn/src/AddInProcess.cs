// Stand-in for the external add-in process of System.AddIn.Hosting (the framework's System.AddIn.dll and its
// AddInProcess.exe, which Mono does not have): a process that add-ins are activated in, reached through .NET remoting on
// this machine (127.0.0.1), the controller that lets the host give an add-in up, and the server side of that process.
using System.AddIn.Contract;
using System.AddIn.Pipeline;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Serialization.Formatters;
using System.Threading;

[assembly: InternalsVisibleTo("AddInProcess")]

namespace System.AddIn.Hosting
{
	/// <summary>The trust an add-in is given (all add-ins run with full trust here)</summary>
	public enum AddInSecurityLevel
	{
		Internet,
		Intranet,
		FullTrust,
		Host,
	}

	/// <summary>An external process that add-ins are activated in (AddInProcess.exe beside this assembly)</summary>
	public sealed class AddInProcess
	{
		private Process process;

		internal AddInServer Server { get; private set; }

		/// <summary>The id of the process (-1 before it is started)</summary>
		public int ProcessId => process?.Id ?? -1;

		/// <summary>Starts the process (false when it runs already)</summary>
		public bool Start()
		{
			if (process != null && !process.HasExited)
				return false;
			Remoting.RegisterChannel();
			var start = new ProcessStartInfo(Path.Combine(Path.GetDirectoryName(typeof(AddInProcess).Assembly.Location), "AddInProcess.exe"),
				Process.GetCurrentProcess().Id.ToString()) { UseShellExecute = false, RedirectStandardOutput = true };
			process = Process.Start(start);
			// the process tells where its server is on its first line
			string url = process.StandardOutput.ReadLine();
			if (url == null)
				throw new InvalidOperationException("The add-in process ended before it started its server");
			Server = (AddInServer)Activator.GetObject(typeof(AddInServer), url);
			return true;
		}

		/// <summary>Ends the process at once, with the add-ins in it (false when it does not run)</summary>
		public bool Shutdown()
		{
			if (process == null || process.HasExited)
				return false;
			process.Kill();
			process.WaitForExit();
			return true;
		}
	}

	/// <summary>What the host holds of an activated add-in: it lets the host give the add-in up</summary>
	public sealed class AddInController
	{
		private static readonly ConditionalWeakTable<object, AddInController> controllers = new ConditionalWeakTable<object, AddInController>();
		private readonly ContractHandle handle;

		private AddInController(ContractHandle handle)
		{
			this.handle = handle;
		}

		internal static void Add(object addInView, IContract contract)
		{
			controllers.Add(addInView, new AddInController(new ContractHandle(contract)));
		}

		public static AddInController GetAddInController(object addInView)
		{
			if (addInView == null || !controllers.TryGetValue(addInView, out AddInController controller))
				throw new ArgumentException("Not an activated add-in", nameof(addInView));
			return controller;
		}

		/// <summary>Gives back the host's hold on the add-in: its process ends when the add-in's own work (its windows)
		/// has ended</summary>
		public void Shutdown()
		{
			handle.Dispose();
		}
	}

	/// <summary>The server in an add-in process: it activates add-ins there and ends the process's wait when the host
	/// gives the add-in up or ends</summary>
	internal sealed class AddInServer : MarshalByRefObject
	{
		private readonly ManualResetEvent givenUp = new ManualResetEvent(false);

		public override object InitializeLifetimeService() => null;

		/// <summary>Creates the add-in and its adapter to the contract (the adapter's constructor taking the add-in's view)</summary>
		public IContract Activate(string addInPath, string addInType, string adapterPath, string adapterType)
		{
			Type addIn = AddInStore.Load(addInPath, true).GetType(addInType, true);
			Type adapter = AddInStore.Load(adapterPath, false).GetType(adapterType, true);
			var contract = (ContractBase)adapter.GetConstructors()
				.Single(c => c.GetParameters().Length == 1 && c.GetParameters()[0].ParameterType.IsAssignableFrom(addIn))
				.Invoke(new[] { Activator.CreateInstance(addIn) });
			contract.FinalRevoke = () => givenUp.Set();
			return contract;
		}

		/// <summary>The process's main: starts the server, tells its address and waits until the add-in is given up or
		/// the host ends; the process then ends when the add-in's own threads have ended</summary>
		internal static void Run(string[] args)
		{
			Process host = Process.GetProcessById(int.Parse(args[0]));
			TcpChannel channel = Remoting.RegisterChannel();
			var server = new AddInServer();
			string uri = Guid.NewGuid().ToString("N");
			RemotingServices.Marshal(server, uri);
			Console.WriteLine(channel.GetUrlsForUri(uri)[0]);
			Console.Out.Flush();
			while (!server.givenUp.WaitOne(500) && !host.HasExited)
			{
			}
			ChannelServices.UnregisterChannel(channel);
		}
	}

	/// <summary>The remoting channel of a process (host or add-in process): on this machine only, on a free port, and
	/// letting contracts cross as references both ways</summary>
	internal static class Remoting
	{
		private static TcpChannel channel;

		public static TcpChannel RegisterChannel()
		{
			lock (typeof(Remoting))
			{
				if (channel == null)
				{
					IDictionary properties = new Hashtable { ["port"] = 0, ["bindTo"] = "127.0.0.1", ["machineName"] = "127.0.0.1",
						["name"] = "AddIns" };
					channel = new TcpChannel(properties, new BinaryClientFormatterSinkProvider(),
						new BinaryServerFormatterSinkProvider { TypeFilterLevel = TypeFilterLevel.Full });
					ChannelServices.RegisterChannel(channel, false);
				}
				return channel;
			}
		}
	}
}
