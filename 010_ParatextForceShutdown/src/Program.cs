/*
 * Finds running processes named Paratext, passes the first one's id to MainClass.ForceShutdown,
 * and shows a message box when none runs or that call returns false.
 */
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using Paratext.Base.Feedback;
using SendProblemReport;

namespace ParatextForceShutdown
{
	class Program
	{
		static void Main()
		{
			var processes = Process.GetProcessesByName("Paratext");
			if (!processes.Any())
			{
				MessageBox.Show("Paratext not running.", "Paratext Force Shutdown");
				return;
			}

			// Only the first match is passed on; any other Paratext processes are left alone here.
			if (!MainClass.ForceShutdown(processes.First().Id, new ParatextTrackerManager()))
			{
				MessageBox.Show("Paratext process could not be accessed, no report sent.",
					"Paratext Force Shutdown");
			}
		}
	}
}
