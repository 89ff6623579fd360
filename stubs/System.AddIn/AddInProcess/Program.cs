// Stand-in for the framework's AddInProcess.exe (which Mono does not have): the process System.AddIn's stand-in
// activates add-ins in; its argument is the id of the host's process.
namespace AddInProcess
{
	internal static class Program
	{
		private static void Main(string[] args)
		{
			System.AddIn.Hosting.AddInServer.Run(args);
		}
	}
}
