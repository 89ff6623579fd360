/*
 * Shows the process's memory use in kilobytes, lets the user force a garbage collection, and
 * writes the current figures to the trace log.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using NetLoc;

namespace Paratext
{
	/// <summary>Shows how much memory the program uses and writes it to the trace log.</summary>
	public class TraceMemForm : Form
	{
		public TraceMemForm()
		{
			InitializeComponent();
			ParatextLocalizer.Ctrl(this);
			UpdateMemory();
		}

		private void UpdateMemory()
		{
			// Each figure is divided by 1024 with integer division, so values are whole kilobytes
			// rounded down.
			using (Process process = Process.GetCurrentProcess())
				lblMemory.Text = string.Format(Localizer.Str("Managed memory: {0:N0} KB; working set: {1:N0} KB; private: {2:N0} KB"),
					GC.GetTotalMemory(false) / 1024, process.WorkingSet64 / 1024, process.PrivateMemorySize64 / 1024);
		}

		private void btnCollect_Click(object sender, EventArgs e)
		{
			GC.Collect();
			// Waiting for finalizers lets memory they free show in the figures read next.
			GC.WaitForPendingFinalizers();
			UpdateMemory();
		}

		private void btnTrace_Click(object sender, EventArgs e)
		{
			// Refreshing first makes the traced line match what the label now shows.
			UpdateMemory();
			Trace.TraceInformation(lblMemory.Text);
		}

		#region Windows Form Designer generated code

		private Label lblMemory;

		private void InitializeComponent()
		{
			lblMemory = new Label { Location = new System.Drawing.Point(12, 12), Size = new System.Drawing.Size(400, 40) };
			var btnRefresh = new Button { Text = "Refresh", Location = new System.Drawing.Point(12, 60) };
			btnRefresh.Click += (s, e) => UpdateMemory();
			var btnCollect = new Button { Text = "Collect", Location = new System.Drawing.Point(93, 60) };
			btnCollect.Click += btnCollect_Click;
			var btnTrace = new Button { Text = "Trace", Location = new System.Drawing.Point(174, 60) };
			btnTrace.Click += btnTrace_Click;
			ClientSize = new System.Drawing.Size(424, 95);
			Controls.AddRange(new Control[] { lblMemory, btnRefresh, btnCollect, btnTrace });
			Text = "Trace Memory";
		}

		#endregion
	}
}
