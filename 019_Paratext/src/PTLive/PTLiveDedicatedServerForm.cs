/*
 * Hosts a dedicated live-collaboration server in a window and lists the clients connected to it.
 * On load it builds an HTML virtual list, starts the server with SetPrimaryStatus as its status
 * callback, and stops the server when the form closes. Once the form is shown, a 20-second timer
 * and the Refresh button both call RefreshUserList. That method asks the server for status, stores
 * it in userStatus and sets the list's item count. The list then asks uiUserList_RenderItem for
 * each row's HTML by index, read from that stored status.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using NetLoc;
using Paratext.Base;
using Paratext.Base.ParatextWindows;
using Paratext.Data;
using Paratext.Data.Feedback;
using Paratext.Data.Themes;
using PtxUtils;
using PtxUtils.Extensions;
using PtxUtils.Progress;
using PtxUtils.UI;
using PtxUtils.UI.Winforms;
using SIL.Windows.Forms;
using Paratext.Base.Themes;
using Paratext.Properties;
using static NetLoc.ParatextLocalizer;

namespace Paratext.PTLive
{
	[ParatextWMClass]
	public partial class PTLiveDedicatedServerForm : Form
	{
		private PTLiveDedicatedServer server;
		/// <summary>
		/// Last status given to the list; rows render from it by index, so it must hold at least
		/// ItemCount clients whenever the list draws.
		/// </summary>
		private ServerStatusResponse userStatus;
		private HtmlVirtualListControl uiUserList;
		private readonly WCFServiceConfiguration wcfConfiguration;

		public PTLiveDedicatedServerForm(WCFServiceConfiguration wcfConfiguration)
		{
			InitializeComponent();

			Ctrl(this);
			this.wcfConfiguration = wcfConfiguration;
		}

		private void PTLiveServerForm_Load(object sender, EventArgs e)
		{
			// In ad hoc mode the menu is hidden and the title bar has no close box.
			if (wcfConfiguration.adHocSlaveMode)
			{
				menuStrip1.Visible = false;
				Text = Localizer.Str("PTLiveDedicatedServerForm_1", "Ad hoc Paratext Live Server");
				ControlBox = false;
			}

			// The list must exist before the server starts, because the status callback handed to
			// the server sets uiUserList.ItemCount.
			PrepareUserListControl();
			server = new PTLiveDedicatedServer(SetPrimaryStatus, wcfConfiguration, this);
			server.StartProcess(false);
		}

		private void PrepareUserListControl()
		{
			// The stylesheet is an embedded resource; theme tokens in it are replaced before it is
			// applied.
			var reader = new System.IO.StreamReader(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("Paratext.PTLive.UserList.css"));
			var css = reader.ReadToEnd();
			uiUserList = new HtmlVirtualListControl
			{
				BackColor = Theme.Current.GetColor("background_window"),
				BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle,
				Css = Theme.Current.ReplaceTokens(css, true),
				HeaderHtml = "",
				ItemCount = 0,
				Location = new System.Drawing.Point(21, 66),
				Margin = new System.Windows.Forms.Padding(2),
				MinItemHeight = 12,
				Name = "uiUserList",
				SelectionMode = System.Windows.Forms.SelectionMode.One,
				Size = new System.Drawing.Size(598, 204),
				TabIndex = 4
			};
			uiUserList.RenderItem += uiUserList_RenderItem;
			Controls.Add(uiUserList);

			// The five header columns match the five cells built in uiUserList_RenderItem.
			uiUserList.HeaderHtml = "<th>Project</th><th>User</th><th>Active</th><th>Computer</th><th>Version</th>";
		}

		private void SetPrimaryStatus(string message, bool enableRefresh)
		{
			// The server may report status from another thread, so the update is marshalled to the
			// UI thread. Setting the count to zero empties the list until the next refresh.
			ProgressUtils.InvokeOnUIThread(new ThreadStart(() =>
			{
				uiStatusLabel.Text = message;
				uiStatusLabel.Refresh();
				uiRefreshButton.Enabled = enableRefresh;
				uiUserList.ItemCount = 0;
			}));
		}

		private void PTLiveServerForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			server.StopProcess();
		}

		private void registrationInformationToolStripMenuItem_Click(object sender, EventArgs e)
		{
			using (var registration = new RegistrationForm(false, true))
			{
				registration.ShowDialog();
			}
		}

		private void PTLiveServerForm_Shown(object sender, EventArgs e)
		{
			if (InternetAccess.Status != InternetUse.Never)
				MainForm.CheckForUpdatesAsync();
			// The timer starts only once the form is shown, so the first automatic refresh comes
			// about 20 seconds later.
			userListTimer.Enabled = true;
		}

		private void helpToolStripMenuItem_DropDownOpening(object sender, EventArgs e)
		{
			UpdateMenuState();
		}

		private void UpdateMenuState()
		{
			var canCheckForUpdates = InternetAccess.Status != InternetUse.Never;
			// The Advanced submenu shows only if Shift alone is held as Help opens; Shift plus
			// Ctrl does not match.
			var advancedKeyDown = ControlExtensions.PortableModifierKeys == Keys.Shift;
			enableAutomaticUpdatesToolStripMenuItem.Checked = Settings.Default.AutomaticUpdates;
			enableAutomaticUpdatesToolStripMenuItem.Enabled = canCheckForUpdates;
			uiHelpAdvancedToolStripMenuItem.Visible = advancedKeyDown;
		}

		private void checkForUpdatesToolStripMenuItem_Click(object sender, EventArgs e)
		{
			MainForm.CheckForUpdates();
		}

		private void aboutParatextToolStripMenuItem_Click(object sender, EventArgs e)
		{
			Program.ShowSplashScreen(true, false);
		}

		private void viewTraceLogToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// Flushing first makes the log file hold the latest trace output before it is opened.
			Trace.Flush();
			Process.Start(Platform.IsWindows ? "notepad.exe" : "/usr/bin/gedit",
				Program.Logger.LogFilePath);
		}

		private void exitToolStripMenuItem_Click(object sender, EventArgs e)
		{
			Close();
		}

		private void uiUserList_RenderItem(object sender, HtmlVirtualListItemRenderEventArgs e)
		{
			// Text cells are HTML-encoded; Active is rendered as Yes or No.
			e.Html = "<td>" +
					 WebUtility.HtmlEncode(userStatus.Clients[e.Index].Project) +
					 "</td>" +
					 "<td>" +
					 WebUtility.HtmlEncode(userStatus.Clients[e.Index].User) +
					 "</td>" +
					 "<td>" +
					 (userStatus.Clients[e.Index].Active ? "Yes" : "No") +
					 "</td>" +
					 "<td>" +
					 WebUtility.HtmlEncode(userStatus.Clients[e.Index].Computer) +
					 "</td>" +
					 "<td>" +
					 WebUtility.HtmlEncode(userStatus.Clients[e.Index].PtVersion) +
					 "</td>";
		}

		private void uiRefreshButton_Click(object sender, EventArgs e)
		{
			RefreshUserList();
		}

		private void RefreshUserList()
		{
			ProgressUtils.AssertOnMainUiThread();
			ServerStatusResponse currentStatus;
			int itemCount;
			try
			{
				currentStatus = server.Status();
			}
			catch (CannotConnectException)
			{
				// On a failed connection the previous status is kept, and a placeholder row
				// describing the problem is put first. This can change the stored userStatus
				// object in place.
				currentStatus = userStatus ?? new ServerStatusResponse();
				var noClient = new ServerClientStatus
				{
					Active = false,
					Project = Localizer.Str("PTLiveDedicatedServerForm_2", "N/A"),
					User = Localizer.Str("PTLiveDedicatedServerForm_3", "There's a connection problem.")
				};
				if (currentStatus.Clients == null || currentStatus.Clients.Length == 0)
				{
					currentStatus.Clients = new[] { noClient };
				}
				else if (!currentStatus.Clients[0].User.Contains(noClient.User))
				{
					var clients = currentStatus.Clients.ToList();
					clients.Insert(0, noClient);
					currentStatus.Clients = clients.ToArray();
				}
			}

			itemCount = currentStatus.Clients?.Length ?? 0;

			// The count shrinks before userStatus is replaced. Going from 5 rows to 2, the list
			// first drops to 2 rows drawn from the old data, so no index beyond the new array is
			// ever requested.
			if (uiUserList.ItemCount > itemCount)
				uiUserList.ItemCount = itemCount;

			userStatus = currentStatus;
			uiUserList.ItemCount = itemCount;
		}

		private void timer1_Tick(object sender, EventArgs e)
		{
			// Each tick flushes the trace so the log file stays current.
			Trace.Flush();
			RefreshUserList();
		}

		private void reportAProblemToolStripMenuItem_Click(object sender, EventArgs e)
		{
			ReportProblemForm.Display(null, FeedbackType.PtLiveIssue, null, false, false);
		}
	}
}
