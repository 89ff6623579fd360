/*
 * Runs load tests against a sync server from a Windows form and can start and stop an external
 * test helper. SleepyUsers starts one thread per simulated user; each thread builds a server
 * through CreateServer from the selected radio button, joins a session and calls Sync about once a
 * second until the chosen minutes pass. Exceptions and per-thread call counts go into shared lists
 * under locks, then are grouped, traced and shown in an alert. A volatile flag stops the test
 * helper from being started twice, and StopTestHelper aborts it when the form closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Paratext.Base.ParatextWindows;
using PtxUtils;
using PTLiveBase;
using PtxUtils.Progress;

namespace Paratext.PTLive
{
	[ParatextWMClassAttribute]
	public class PTLiveEmbeddedTestsForm : Form
	{
		/// <summary>
		/// True from starting the coordinator until StopTestHelper; it blocks a second start and
		/// decides whether there is anything to abort.
		/// </summary>
		private volatile Boolean testHelperRunning = false;
		private TestCoordinator coordinator;

		public PTLiveEmbeddedTestsForm()
		{
			InitializeComponent();
			privateURLTextBox.Text = "192.168.0.243";
		}

		#region Sleep Test

		/// <summary>
		/// Create the requested SyncServer
		/// </summary>
		/// <param name="projectName">Project name for the SyncServer.</param>
		/// <param name="username">User name for the SyncServer.</param>
		/// <returns>A new SyncServer.</returns>
		private SyncServer CreateServer(String projectName, String username)
		{
			// Checked in order internet, development, local; if none is selected, the private
			// server is used.
			if (internetServerButton.Checked)
				return new InternetSyncServer(null, projectName, username, null, null);
			
			if (developmentlServerButton.Checked)
				return new InternetSyncServer("http://staging-host.example/ptlive/service/", projectName, username,
					"staging-host.example", "Development Internet Server");
			
			LocalSyncServer localSyncServer;
			
			if (localServerButton.Checked)
			{
				Thread.Sleep(1000);
				// Both fields get the new server. DestroyServer closes the thread-static copy, so
				// it must run on the thread that created the server. The instance field keeps
				// whichever thread's server was assigned last.
				this.localSyncServer = threadLocalSyncServer = localSyncServer = new LocalSyncServer(null, null);
				localSyncServer.InitiateWithDefaultServer();
				return new InternetSyncServer(localSyncServer.LocalServerURL, projectName, username,
					localSyncServer.ServerAddress, localSyncServer.ServerDisplayName);
			}
			
			var privateUrl =
				String.Format("http{0}://{1}{2}/ptlive/service/", 
					privateHTTPSButton.Checked ? "s" : "",
					privateURLTextBox.Text, 
					port8000CheckBox.Checked ? ":8000" : "");
			
			return new InternetSyncServer(privateUrl, projectName, username, privateURLTextBox.Text, "Private Server");
		}

		private void DestroyServer()
		{
			if (localServerButton.Checked)
				threadLocalSyncServer.CloseServer();
		}

		private LocalSyncServer localSyncServer;

		// Each user thread creates and closes its own local server.
		[ThreadStatic]
		private static LocalSyncServer threadLocalSyncServer;

		/// <summary>
		/// Adds exactly one call count per thread, even when creating or joining fails, in which
		/// case the count is 0. A failing Sync is recorded and the loop goes on.
		/// </summary>
		private void SleepyUser(int uniqueIndex, TimeSpan duration, 
						ICollection<Exception> exceptions, 
						ICollection<Int32> syncCalls,
						String projectName, String revision)
		{
			Int32 callCount = 0;
			SyncServer server = null;
			try
			{
				var testUsername = "User" + uniqueIndex;
				
				// unique Project+Revision so each user has his own Session
				server = CreateServer(projectName, testUsername);
				server.JoinSession(revision);
				var baseOrdinal = 0;
				int lastKVPState = -1;
				
				var syncRequest = new ServerSyncRequest
					{
						BaseOrdinal = baseOrdinal,
						ChangeSets = new ChangeSet[0],
						LastKVPState = -1,
						NewKVPs = new KVP[0],
						ObtainLock = false,
					};
				
				var startTime = DateTime.Now;
				while (DateTime.Now - startTime < duration)
				{
					try
					{
						// Each response moves the ordinal forward by the number of change sets
						// returned. Starting at 0, a reply with 3 change sets makes the next
						// request use 3.
						syncRequest.BaseOrdinal = baseOrdinal;
						syncRequest.LastKVPState = lastKVPState;
						ServerSyncResponse serverResponse = server.Sync(syncRequest);
						++callCount;
						if (serverResponse.ChangeSets != null)
							baseOrdinal += serverResponse.ChangeSets.Length;
						lastKVPState = serverResponse.NewKVPState;
					}
					catch(Exception ex)
					{
						lock (exceptions)
							exceptions.Add(ex);
					}
					// Staggers the users. User 0 waits 1000 ms and user 5 waits 995 ms, so their
					// calls drift apart instead of arriving together.
					Thread.Sleep(1000 - uniqueIndex);
				}

				server.LeaveSession(true);
			}
			catch (Exception ex)
			{
				lock (exceptions)
					exceptions.Add(ex);
			}
			finally
			{
				if (server != null)
					DestroyServer();
			}
			
			lock (syncCalls)
				syncCalls.Add(callCount);
		}

		private void SleepyUsers(int userCount, TimeSpan duration)
		{
			var exceptions = new List<Exception>();
			var calls = new List<Int32>();
			
			var threads = new List<Thread>();
			var exceptionTypeTextCount = new Dictionary<String, Int32>();
			
			String testDescription = "Sleepy Test with " + userCount + " users started:  " + DateTime.Now + "\r\n";

			// All threads get this same random project name and revision.
			var projectName = "Pro" + Path.GetRandomFileName();
			var revision = "Rev" + Path.GetRandomFileName();

			for (var index = 0; index < userCount; ++index)
			{
				// Throttle starting so everyone can join
				if (index > 0)
					Thread.Sleep(50);
				
				var i = index;
				threads.Add(new Thread(() => SleepyUser(i, duration, exceptions, calls, projectName, revision)));
				threads[index].Start();
			}
			
			using (var prog = Progress.Mgr.StartIndefiniteTask())
			{
				// Waits for the threads in the order they started. It polls every 50 ms so the
				// progress indicator keeps ticking while a thread runs.
				for (int i = 0; i < userCount; i++)
				{
					prog.Incr();
					while (threads[i].IsAlive)
					{
						Thread.Sleep(50);
						prog.Incr();
					}
					threads[i].Join();
				}
			}
			
			// See if there was any commonality in the exceptions
			foreach(var ex in exceptions)
			{
				// The grouping key is the exception type plus the first 100 characters of its
				// flattened text. Only the first five exceptions with the same key have their full
				// text traced.
				var text = ex.ToString();
				var exTypeText = text.Replace('\r', ' ').Replace('\n', ' ').Replace("  ", " ");
				if (exTypeText.Length > 100)
					exTypeText = exTypeText.Substring(0, 100);
				exTypeText = ex.GetType() + " " + exTypeText;
				if (!exceptionTypeTextCount.TryGetValue(exTypeText, out var count))
					count = 0;
				exceptionTypeTextCount[exTypeText] = count + 1;
				
				// only trace first few
				if (count < 5)
					Trace.TraceError("### " + text);
			}
			// Traces one summary line for each group with its count.
			foreach(var kvp in exceptionTypeTextCount)
				Trace.TraceError("### " + kvp.Value + " ### " + kvp.Key);
			
			// Inform the user
			testDescription += "Test stopped:  " + DateTime.Now + "\r\n";
			testDescription += String.Format("{0} synchronizer calls\r\n", calls.Sum());
			testDescription += String.Format("{0} exceptions\r\n", exceptions.Count);
			Trace.TraceInformation(testDescription);
			Alert.Show(testDescription);
		}

		private void sleepyUserButton_Click(object sender, EventArgs e)
		{
			// The user count comes from userUpDown. The duration is minuteUpDown, which allows 1
			// to 1500 minutes.
			ProgressUtils.ExecuteOnSameThread("Running Sleepy Users", CancelModes.None,
				() => SleepyUsers((int)userUpDown.Value, TimeSpan.FromMinutes((double)minuteUpDown.Value)));
		}

		#endregion Sleep Test
		
		#region TestHelper

		private void testHelperButton_Click(object sender, EventArgs e)
		{
			if (testHelperRunning)
				return;
			testHelperRunning = true;
			coordinator = new TestCoordinator();
			coordinator.StartProcess();
		}

		private void StopTestHelper()
		{
			if (testHelperRunning)
				coordinator.AbortProcess();
			testHelperRunning = false;
		}

		#endregion TestHelper

		/// <summary>
		/// closeButton has DialogResult.Cancel, so a click also closes the form. FormClosing then
		/// calls StopTestHelper again, which does nothing because the flag is already false.
		/// </summary>
		private void closeButton_Click(object sender, EventArgs e)
		{
			StopTestHelper();
		}

		private void PTLiveEmbeddedTestsForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			StopTestHelper();
		}

		#region Windows Form Designer generated code

		private IContainer components = null;
		private TableLayoutPanel tableLayoutPanel1;
		private Button sleepyUserButton;
		private NumericUpDown minuteUpDown;
		private Button closeButton;
		private NumericUpDown userUpDown;
		private Label label1;
		private Label label2;
		private GroupBox serverGroupBox;
		private RadioButton localServerButton;
		private RadioButton developmentlServerButton;
		private RadioButton internetServerButton;
		private TextBox privateURLTextBox;
		private Label label3;
		private CheckBox port8000CheckBox;
		private RadioButton privateServerButton;
		private CheckBox privateHTTPSButton;
		private Button testHelperButton;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
				components.Dispose();
			base.Dispose(disposing);
		}

		/// <summary>
		/// The table's row 0 holds the server choice and private URL options, row 1 the sleepy
		/// test, row 2 the test helper and row 3 Close.
		/// </summary>
		private void InitializeComponent()
		{
			this.tableLayoutPanel1 = new TableLayoutPanel();
			this.testHelperButton = new Button();
			this.closeButton = new Button();
			this.userUpDown = new NumericUpDown();
			this.sleepyUserButton = new Button();
			this.minuteUpDown = new NumericUpDown();
			this.label1 = new Label();
			this.label2 = new Label();
			this.serverGroupBox = new GroupBox();
			this.privateServerButton = new RadioButton();
			this.localServerButton = new RadioButton();
			this.developmentlServerButton = new RadioButton();
			this.internetServerButton = new RadioButton();
			this.privateURLTextBox = new TextBox();
			this.label3 = new Label();
			this.port8000CheckBox = new CheckBox();
			this.privateHTTPSButton = new CheckBox();
			this.tableLayoutPanel1.SuspendLayout();
			((ISupportInitialize)(this.userUpDown)).BeginInit();
			((ISupportInitialize)(this.minuteUpDown)).BeginInit();
			this.serverGroupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.ColumnCount = 5;
			this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
			this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 25F));
			this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 25F));
			this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 25F));
			this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 25F));
			this.tableLayoutPanel1.Controls.Add(this.testHelperButton, 0, 2);
			this.tableLayoutPanel1.Controls.Add(this.closeButton, 0, 3);
			this.tableLayoutPanel1.Controls.Add(this.userUpDown, 2, 1);
			this.tableLayoutPanel1.Controls.Add(this.sleepyUserButton, 0, 1);
			this.tableLayoutPanel1.Controls.Add(this.minuteUpDown, 4, 1);
			this.tableLayoutPanel1.Controls.Add(this.label1, 1, 1);
			this.tableLayoutPanel1.Controls.Add(this.label2, 3, 1);
			this.tableLayoutPanel1.Controls.Add(this.serverGroupBox, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.privateURLTextBox, 2, 0);
			this.tableLayoutPanel1.Controls.Add(this.label3, 1, 0);
			this.tableLayoutPanel1.Controls.Add(this.port8000CheckBox, 3, 0);
			this.tableLayoutPanel1.Controls.Add(this.privateHTTPSButton, 4, 0);
			this.tableLayoutPanel1.Dock = DockStyle.Fill;
			this.tableLayoutPanel1.Location = new Point(0, 0);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 4;
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
			this.tableLayoutPanel1.Size = new Size(966, 262);
			this.tableLayoutPanel1.TabIndex = 0;
			// 
			// testHelperButton
			// 
			this.testHelperButton.Location = new Point(3, 150);
			this.testHelperButton.Name = "testHelperButton";
			this.testHelperButton.Size = new Size(153, 25);
			this.testHelperButton.TabIndex = 11;
			this.testHelperButton.Text = "Run Test Helper";
			this.testHelperButton.UseVisualStyleBackColor = true;
			this.testHelperButton.Click += new EventHandler(this.testHelperButton_Click);
			// 
			// closeButton
			// 
			this.closeButton.DialogResult = DialogResult.Cancel;
			this.closeButton.Location = new Point(3, 234);
			this.closeButton.Name = "closeButton";
			this.closeButton.Size = new Size(153, 25);
			this.closeButton.TabIndex = 1;
			this.closeButton.Text = "Close";
			this.closeButton.UseVisualStyleBackColor = true;
			this.closeButton.Click += new EventHandler(this.closeButton_Click);
			// 
			// userUpDown
			// 
			this.userUpDown.Location = new Point(365, 121);
			this.userUpDown.Margin = new Padding(5);
			this.userUpDown.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
			this.userUpDown.Name = "userUpDown";
			this.userUpDown.Size = new Size(100, 20);
			this.userUpDown.TabIndex = 3;
			this.userUpDown.Value = new decimal(new int[] { 1, 0, 0, 0 });
			// 
			// sleepyUserButton
			// 
			this.sleepyUserButton.Location = new Point(3, 119);
			this.sleepyUserButton.Name = "sleepyUserButton";
			this.sleepyUserButton.Size = new Size(153, 25);
			this.sleepyUserButton.TabIndex = 0;
			this.sleepyUserButton.Text = "Run Sleepy Users";
			this.sleepyUserButton.UseVisualStyleBackColor = true;
			this.sleepyUserButton.Click += new EventHandler(this.sleepyUserButton_Click);
			// 
			// minuteUpDown
			// 
			this.minuteUpDown.Location = new Point(767, 121);
			this.minuteUpDown.Margin = new Padding(5);
			this.minuteUpDown.Maximum = new decimal(new int[] { 1500, 0, 0, 0 });
			this.minuteUpDown.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
			this.minuteUpDown.Name = "minuteUpDown";
			this.minuteUpDown.Size = new Size(100, 20);
			this.minuteUpDown.TabIndex = 2;
			this.minuteUpDown.Value = new decimal(new int[] { 1, 0, 0, 0 });
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Dock = DockStyle.Fill;
			this.label1.Location = new Point(162, 116);
			this.label1.Name = "label1";
			this.label1.Size = new Size(195, 31);
			this.label1.TabIndex = 4;
			this.label1.Text = "users:    ";
			this.label1.TextAlign = ContentAlignment.MiddleRight;
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Dock = DockStyle.Fill;
			this.label2.Location = new Point(564, 116);
			this.label2.Name = "label2";
			this.label2.Size = new Size(195, 31);
			this.label2.TabIndex = 5;
			this.label2.Text = "minutes:    ";
			this.label2.TextAlign = ContentAlignment.MiddleRight;
			// 
			// serverGroupBox
			// 
			this.serverGroupBox.Controls.Add(this.privateServerButton);
			this.serverGroupBox.Controls.Add(this.localServerButton);
			this.serverGroupBox.Controls.Add(this.developmentlServerButton);
			this.serverGroupBox.Controls.Add(this.internetServerButton);
			this.serverGroupBox.Dock = DockStyle.Fill;
			this.serverGroupBox.Location = new Point(3, 3);
			this.serverGroupBox.Name = "serverGroupBox";
			this.serverGroupBox.Size = new Size(153, 110);
			this.serverGroupBox.TabIndex = 6;
			this.serverGroupBox.TabStop = false;
			this.serverGroupBox.Text = "Server";
			// 
			// privateServerButton
			// 
			this.privateServerButton.AutoSize = true;
			this.privateServerButton.Location = new Point(16, 83);
			this.privateServerButton.Name = "privateServerButton";
			this.privateServerButton.Size = new Size(58, 17);
			this.privateServerButton.TabIndex = 3;
			this.privateServerButton.Text = "Private";
			this.privateServerButton.UseVisualStyleBackColor = true;
			// 
			// localServerButton
			// 
			this.localServerButton.AutoSize = true;
			this.localServerButton.Location = new Point(16, 63);
			this.localServerButton.Name = "localServerButton";
			this.localServerButton.Size = new Size(51, 17);
			this.localServerButton.TabIndex = 2;
			this.localServerButton.Text = "Local";
			this.localServerButton.UseVisualStyleBackColor = true;
			// 
			// developmentlServerButton
			// 
			this.developmentlServerButton.AutoSize = true;
			this.developmentlServerButton.Location = new Point(16, 43);
			this.developmentlServerButton.Name = "developmentlServerButton";
			this.developmentlServerButton.Size = new Size(131, 17);
			this.developmentlServerButton.TabIndex = 1;
			this.developmentlServerButton.Text = "Internet (development)";
			this.developmentlServerButton.UseVisualStyleBackColor = true;
			// 
			// internetServerButton
			// 
			this.internetServerButton.AutoSize = true;
			this.internetServerButton.Checked = true;
			this.internetServerButton.Location = new Point(16, 23);
			this.internetServerButton.Name = "internetServerButton";
			this.internetServerButton.Size = new Size(61, 17);
			this.internetServerButton.TabIndex = 0;
			this.internetServerButton.TabStop = true;
			this.internetServerButton.Text = "Internet";
			this.internetServerButton.UseVisualStyleBackColor = true;
			// 
			// privateURLTextBox
			// 
			this.privateURLTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.privateURLTextBox.Location = new Point(363, 50);
			this.privateURLTextBox.Margin = new Padding(3, 50, 3, 3);
			this.privateURLTextBox.Name = "privateURLTextBox";
			this.privateURLTextBox.Size = new Size(195, 20);
			this.privateURLTextBox.TabIndex = 7;
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Dock = DockStyle.Fill;
			this.label3.Location = new Point(162, 0);
			this.label3.Name = "label3";
			this.label3.Size = new Size(195, 116);
			this.label3.TabIndex = 8;
			this.label3.Text = "Private URL:    ";
			this.label3.TextAlign = ContentAlignment.MiddleRight;
			// 
			// port8000CheckBox
			// 
			this.port8000CheckBox.AutoSize = true;
			this.port8000CheckBox.Checked = true;
			this.port8000CheckBox.CheckState = CheckState.Checked;
			this.port8000CheckBox.Location = new Point(601, 52);
			this.port8000CheckBox.Margin = new Padding(40, 52, 3, 3);
			this.port8000CheckBox.Name = "port8000CheckBox";
			this.port8000CheckBox.Size = new Size(108, 17);
			this.port8000CheckBox.TabIndex = 9;
			this.port8000CheckBox.Text = "Private Port 8000";
			this.port8000CheckBox.UseVisualStyleBackColor = true;
			// 
			// privateHTTPSButton
			// 
			this.privateHTTPSButton.AutoSize = true;
			this.privateHTTPSButton.Location = new Point(802, 52);
			this.privateHTTPSButton.Margin = new Padding(40, 52, 3, 3);
			this.privateHTTPSButton.Name = "privateHTTPSButton";
			this.privateHTTPSButton.Size = new Size(98, 17);
			this.privateHTTPSButton.TabIndex = 10;
			this.privateHTTPSButton.Text = "Private HTTPS";
			this.privateHTTPSButton.UseVisualStyleBackColor = true;
			// 
			// PTLiveEmbeddedTestsForm
			// 
			this.AcceptButton = this.closeButton;
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.CancelButton = this.closeButton;
			this.ClientSize = new Size(966, 262);
			this.Controls.Add(this.tableLayoutPanel1);
			this.Name = "PTLiveEmbeddedTestsForm";
			this.Text = "Paratext Live Embedded Tests";
			this.FormClosing += new FormClosingEventHandler(this.PTLiveEmbeddedTestsForm_FormClosing);
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			((ISupportInitialize)(this.userUpDown)).EndInit();
			((ISupportInitialize)(this.minuteUpDown)).EndInit();
			this.serverGroupBox.ResumeLayout(false);
			this.serverGroupBox.PerformLayout();
			this.ResumeLayout(false);
		}

		#endregion
	}
}
