/*
 * A modeless window that reports and drives the software update download through UpdateManager's
 * static methods. Display keeps a single instance in activeForm. The constructor wires a 500 ms
 * timer and calls Setup, which reads the current download status and sets the progress bar, label,
 * button and location box to match it. While a download runs, RefreshStatus polls progress and
 * re-arms the one-shot timer until progress reaches 1, then hands back to Setup. The single button
 * starts or cancels a download depending on the downloading flag, and closing the form clears the
 * instance.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using NetLoc;
using Paratext.Base;
using Paratext.Data;
using static Paratext.Data.RESTClient;
using Paratext.Base.Themes;

namespace Paratext
{
	/// <summary>
	/// The UpdateStatusForm just manages the buttons and labels on the screen.
	/// The UpdateManager does the work.
	/// </summary>
	public class UpdateStatusForm : Form
	{
		#region Member variables

		/// <summary>
		/// This form can only be opened once.
		/// </summary>
		private static UpdateStatusForm activeForm;
		/// <summary>
		/// Name of the file being downloaded.
		/// </summary>
		private string downloadFileName;
		/// <summary>
		/// Directory of the file being downloaded.
		/// </summary>
		private string downloadDirectory;
		/// <summary>
		/// Size of the file being downloaded in megabytes.
		/// </summary>
		private int downloadFileSize;

		/// <summary>
		/// Set when the user asks to start a download. Setup then shows a starting message while
		/// the status still reports no download, and the in-progress case clears the flag.
		/// </summary>
		private bool dlRequested = false;

		private IContainer components;
		private TableLayoutPanel tableLayoutPanel1;
		private Button btnOk;
		private Button btnCancelDownload;
		private PtxUtils.UI.Progress.ProgressBar updateStatusProgressBar;
		private Label lblUpdateStatus;
		private TextBox txtUpdateLocation;
		private ThemeExtender theme;
		#endregion

		/// <summary>
		/// Is the status form active/visible? Use this to determine if we should display 
		/// the command panel only for updates.
		/// </summary>
		public static bool IsActive { get; private set; }

		private readonly string cancelText = Localizer.Str("UpdateStatusForm_1", "Cancel current download");
		private readonly string startDownloadText = Localizer.Str("UpdateStatusForm_3", "Start Download");
		private readonly System.Windows.Forms.Timer statusTimer = new System.Windows.Forms.Timer();
		/// <summary>
		/// True only while progress is strictly between 0 and 1; it decides whether the button
		/// cancels or starts a download.
		/// </summary>
		private bool downloading = false;

		#region Constructor(s) and Destructor
		/// <summary>
		/// Constructor for a modeless form.
		/// </summary>
		private UpdateStatusForm()
		{
			InitializeComponent();

			// Set up localization for dynamically created/instantiated controls
			NetLoc.ParatextLocalizer.Ctrl(this);

			// The timer works as a one-shot: each tick stops it, and RefreshStatus starts it again
			// while progress is below 1, so polls never overlap.
			statusTimer.Interval = 500;
			statusTimer.Tick += StatusTimerOnTick;
			Setup();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Public methods
		/// <summary>
		/// Clears the canceled-this-session flag on every call. It then creates, centres and shows
		/// the single instance, or brings the existing one forward.
		/// </summary>
		public static void Display()
		{
			IsActive = true;
			UpdateManager.DownloadCanceledThisSession = false;

			if (activeForm == null)
			{
				activeForm = new UpdateStatusForm();
				activeForm.CenterToParent();
				activeForm.Show();
			}
			else
				activeForm.BringToFront();
		}

		private void SetUpdateLocationText(string text)
		{
			// An empty path disables the box, so the location only looks active once there is a
			// directory to show.
			txtUpdateLocation.Enabled = !String.IsNullOrEmpty(text);
			txtUpdateLocation.Text = text;
		}

		private void Setup()
		{
			updateStatusProgressBar.StartColor = System.Drawing.Color.DarkGreen;
			updateStatusProgressBar.GlowColor = System.Drawing.Color.Chartreuse;
			updateStatusProgressBar.EndColor = System.Drawing.Color.Lime;

			updateStatusProgressBar.MinValue = 0;
			updateStatusProgressBar.MaxValue = 100;
			// Only the catch sets this false, and only that triggers the connection-error message
			// below.
			bool finished;
			try
			{
				var status = UpdateManager.GetStatus();
				Console.WriteLine("Status is :" + status);
				switch (status)
				{
					case DLStatus.DownloadInProgress:
						// RefreshStatus may call Setup again if the download has finished or
						// failed, so this case can end up showing another state.
						RefreshStatus();
						finished = true;
						dlRequested = false;
						break;
					case DLStatus.DownloadError:
						updateStatusProgressBar.Value = 0;
						lblUpdateStatus.Text = Localizer.Str("UpdateStatusForm_5", "Error downloading software update.");
						btnCancelDownload.Enabled = false;
						SetUpdateLocationText(String.Empty);
						downloading = false;
						finished = true;
						break;
					case DLStatus.NoDownloadInProgress:
						updateStatusProgressBar.Value = 0;
						var versionOfAvailableUpdate = UpdateManager.GetVersionOfAvailableUpdate();
						string downloadableUpdateDescription= "";
						if (dlRequested)
						{
							lblUpdateStatus.Text = Localizer.Str("UpdateStatusForm_6", "Starting requested download...");
							btnCancelDownload.Enabled = false;
						}

						if (versionOfAvailableUpdate == null)
						{
							lblUpdateStatus.Text = Localizer.Str("UpdateStatusForm_7", "Paratext is up-to-date.");
							btnCancelDownload.Enabled = false;
						}
						else
						{
							// GetReleaseType parses the version, so a part that is not an integer
							// throws and lands in the catch below.
							ReleaseType releaseType = UpdateStatusForm.GetReleaseType(versionOfAvailableUpdate);
							if (releaseType == ReleaseType.Beta)
							{
								downloadableUpdateDescription = String.Format(Localizer.Str("UpdateStatusForm_8", "Beta version {0} is available."), 
									versionOfAvailableUpdate);
							}
							else if (releaseType == ReleaseType.Release)
							{
								downloadableUpdateDescription = String.Format(Localizer.Str("UpdateStatusForm_9", "Paratext version {0} is available for download.\r\n\r\nThis significant update is recommended."),
									TruncateStageAndRevisionNumbers(versionOfAvailableUpdate));
							}
							else
							{
								downloadableUpdateDescription = String.Format(Localizer.Str("UpdateStatusForm_10", "Alpha version {0} is available."), 
								versionOfAvailableUpdate);
							}

							btnCancelDownload.Text = startDownloadText;
							btnCancelDownload.Enabled = true;
						}
						// The label's final text depends on order. The requested-download or
						// up-to-date message is set first, then the update description is appended
						// to the label's current text. A cancel earlier this session replaces the
						// text instead.
						if (UpdateManager.DownloadCanceledThisSession)
						{
							lblUpdateStatus.Text = String.Format(Localizer.Str("UpdateStatusForm_11", "Current Download was canceled. \r\n\r\n{0}"), 
								downloadableUpdateDescription);
						}
						else
						{
							lblUpdateStatus.Text += "\r\n\r\n" + downloadableUpdateDescription;
						}
						
						downloading = false;
						finished = true;
						SetUpdateLocationText(String.Empty);
						break;
					case DLStatus.DownloadComplete:
						updateStatusProgressBar.Value = 100;
						// The directory is assigned inside the call, so downloadDirectory and the
						// text box hold the same path.
						SetUpdateLocationText(downloadDirectory = Path.Combine(ParatextInfo.AppDataFolder, "ParatextUpdate"));
						var downloadPath = UpdateManager.GetLatestUpdate();
						downloadFileName = String.Join(",", new[] { downloadPath });
						lblUpdateStatus.Text = String.Format(Localizer.Str("UpdateStatusForm_12", "Update {0} has been downloaded, \r\nand a restart of Paratext is required to install it."), downloadFileName);
						btnCancelDownload.Enabled = false;
						downloading = false;
						finished = true;
						break;
					default:
						finished = true;
						break;
				}
			}
			catch (Exception e)
			{
				Console.Write(e.StackTrace);
				finished = false;
			}
			
			// Reached only after an exception. The timer is stopped so no further polling runs,
			// and the message is skipped if the user canceled this session.
			if (!finished && !UpdateManager.DownloadCanceledThisSession)
			{
				lblUpdateStatus.Text =
					Localizer.Str("UpdateStatusForm_13", "Unable to connect to Update Server or find the file on the server. \r\n\r\nPlease try later or check proxy settings in 'Paratext > Paratext settings'.");
				btnCancelDownload.Enabled = false;
				SetUpdateLocationText(String.Empty);
				Trace.TraceInformation("~~~ {0}", "Unable to connect to Update Server.");
				// stop timer
				statusTimer.Stop();
			}
		}

		/// <summary>
		/// Cancels the transfer, removes unapplied updates through UpdateManager, and marks the
		/// form as not downloading.
		/// </summary>
		private void CancelDownload()
		{
			UpdateManager.CancelCurrentDownload();
			UpdateManager.DeleteUnappliedUpdates();
			downloading = false;
		}

		private void RefreshStatus()
		{
			// After a cancel, polling stops here and the timer is not restarted.
			if (UpdateManager.DownloadCanceledThisSession)
				return;
			var progress = UpdateManager.GetProgress();
			// Progress is a fraction, so 0.375 shows as 37 on the 0 to 100 bar and in the label.
			updateStatusProgressBar.Value = (int)(progress * 100);
			if (progress >= 0 && progress < 1)
			{
				var s = UpdateManager.DownloadPath;
				downloadFileName = Path.GetFileName(s);
				downloadDirectory = Path.GetDirectoryName(s);
				// Converts bytes to whole megabytes, truncated: 52,428,800 bytes gives 50.
				downloadFileSize = (int)(UpdateManager.DownloadSize() / (1024.0 * 1024.0));
				var status = UpdateManager.GetStatus();
				// If the manager reports an error or completion while progress is still below 1,
				// the download is canceled and Setup redraws from the new status.
				if (status == DLStatus.DownloadError || status == DLStatus.DownloadComplete)
				{
					CancelDownload();
					Setup();
					return;
				}
				btnCancelDownload.Text = cancelText;
				lblUpdateStatus.Text = String.Format(Localizer.Str("UpdateStatusForm_14", "Downloading {0} \r\n{1}% of {2}MB has been downloaded."),
					downloadFileName,
					(int)(progress * 100),
					downloadFileSize);
				SetUpdateLocationText(downloadDirectory);
			}
			// Cancel is clickable only while progress is strictly between 0 and 1. The same test
			// sets the downloading flag that the button handler reads.
			downloading = btnCancelDownload.Enabled = ((progress < 1) && (progress > 0));

			// Below 1 the timer is re-armed for another poll; at 1 or above, Setup takes over to
			// show the completed state.
			if (progress < 1)
			{
				statusTimer.Start();
			}
			else if (progress >= 1)
			{
				Setup();
			}
		}

		public delegate void HandleVersionUpdateDelegate(Base.UpdateInfo.Update update, VersionSegment segment, ReleaseType versionToCheckType, ReleaseType updateType);

		public static void CheckForVersionUpdates(String versionToCheck, HandleVersionUpdateDelegate handleVersionUpdate)
		{
		}

		/// <summary>
		/// Keeps the text before the second period. A version with fewer than two periods, or one
		/// starting with a period, is returned whole, so 9 and 9.4 stay unchanged.
		/// </summary>
		private static string TruncateStageAndRevisionNumbers(string version)
		{
			int firstPeriod = version.IndexOf('.');
			int secondPeriod = -1;
			if (firstPeriod > 0 && version.Length > firstPeriod + 1)
				secondPeriod = version.IndexOf('.', firstPeriod + 1);
			if (secondPeriod > 0)
				return version.Substring(0, secondPeriod);

			return version;

		}

		private static ReleaseType GetReleaseType(string ver)
		{
			int[] nVer = ver.Split('.').Select(int.Parse).ToArray();
			if (nVer.Length != 4)
				return ReleaseType.Alpha;
			if (nVer[2] >= 100 && nVer[2] < 200)
				return ReleaseType.Release;
			if (nVer[2] >= 50 && nVer[2] <= 99)
				return ReleaseType.Beta;
			return ReleaseType.Alpha;
		}

		/// <summary>
		/// Stops and unhooks the timer and clears the singleton, so the next Display builds a fresh
		/// form. If a download is still running, a separate progress window takes over.
		/// </summary>
		protected override void OnClosing(CancelEventArgs e)
		{
			IsActive = false;
			statusTimer.Stop();
			statusTimer.Tick -= StatusTimerOnTick;
			activeForm = null;
			base.OnClosing(e);
			base.Dispose();
			if (UpdateManager.GetStatus() == DLStatus.DownloadInProgress)
				DownloadProgressBarForm.Display();
		}

		#endregion
		private void btnCancelDownload_Click(object sender, EventArgs e)
		{
			DLStatus state;
			// The same button cancels or starts a download depending on the downloading flag; the
			// Setup call at the end relabels it.
			if (downloading)
			{
				statusTimer.Stop();
				CancelDownload();
				state = DLStatus.NoDownloadInProgress;
			}
			else
			{
				dlRequested = true;
				UpdateManager.DownloadCanceledThisSession = false;
				UpdateManager.GetAnUpdateAsync();
				statusTimer.Start();
				state = DLStatus.DownloadInProgress;
			}
			// wait briefly until the update manager reaches the expected state
			for (int retry = 5; UpdateManager.GetStatus() != state && retry > 0; retry--)
			{
				// Each pass yields and sleeps 100 ms. With five retries the wait lasts at most
				// about half a second, after which Setup redraws from whatever status the manager
				// then reports.
				Thread.Yield();
				Thread.Sleep(100);
			}
			Setup();
		}

		#region Event dispatchers
		/// <summary>
		/// Stopping before refreshing means the next tick cannot fire during a refresh;
		/// RefreshStatus restarts the timer when needed.
		/// </summary>
		void StatusTimerOnTick(object sender, EventArgs eventArgs)
		{
			statusTimer.Stop();
			RefreshStatus();
		}
		private void btnOk_Click(object sender, EventArgs e)
		{
			Close();
		}

		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Lays out five rows and three columns: a spacer row, the progress bar with the button,
		/// the status label, the read-only location box, then OK in the last column.
		/// </summary>
		private void InitializeComponent()
		{
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.updateStatusProgressBar = new PtxUtils.UI.Progress.ProgressBar();
			this.btnCancelDownload = new System.Windows.Forms.Button();
			this.lblUpdateStatus = new System.Windows.Forms.Label();
			this.txtUpdateLocation = new System.Windows.Forms.TextBox();
			this.btnOk = new System.Windows.Forms.Button();
			this.theme = new Paratext.Base.Themes.ThemeExtender();
			this.tableLayoutPanel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.theme)).BeginInit();
			this.SuspendLayout();
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.ColumnCount = 3;
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel1.Controls.Add(this.updateStatusProgressBar, 0, 1);
			this.tableLayoutPanel1.Controls.Add(this.btnCancelDownload, 1, 1);
			this.tableLayoutPanel1.Controls.Add(this.lblUpdateStatus, 0, 2);
			this.tableLayoutPanel1.Controls.Add(this.txtUpdateLocation, 0, 3);
			this.tableLayoutPanel1.Controls.Add(this.btnOk, 2, 4);
			this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 5;
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 15F));
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.Size = new System.Drawing.Size(425, 159);
			this.tableLayoutPanel1.TabIndex = 0;
			this.theme.SetThemeForeColor(this.tableLayoutPanel1, "text_normal");
			// 
			// updateStatusProgressBar
			// 
			this.updateStatusProgressBar.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.updateStatusProgressBar.BackColor = System.Drawing.Color.Transparent;
			this.updateStatusProgressBar.Location = new System.Drawing.Point(10, 18);
			this.updateStatusProgressBar.Margin = new System.Windows.Forms.Padding(10, 3, 10, 3);
			this.updateStatusProgressBar.MinimumSize = new System.Drawing.Size(264, 20);
			this.updateStatusProgressBar.Name = "updateStatusProgressBar";
			this.updateStatusProgressBar.Size = new System.Drawing.Size(264, 32);
			this.updateStatusProgressBar.TabIndex = 3;
			// 
			// btnCancelDownload
			// 
			this.btnCancelDownload.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.btnCancelDownload.AutoSize = true;
			this.btnCancelDownload.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.tableLayoutPanel1.SetColumnSpan(this.btnCancelDownload, 2);
			this.btnCancelDownload.Location = new System.Drawing.Point(287, 22);
			this.btnCancelDownload.Name = "btnCancelDownload";
			this.btnCancelDownload.Size = new System.Drawing.Size(135, 23);
			this.btnCancelDownload.TabIndex = 0;
			this.btnCancelDownload.Text = "Cancel current download";
			this.theme.SetThemeForeColor(this.btnCancelDownload, "text_normal");
			this.btnCancelDownload.UseVisualStyleBackColor = true;
			this.btnCancelDownload.Click += new System.EventHandler(this.btnCancelDownload_Click);
			// 
			// lblUpdateStatus
			// 
			this.lblUpdateStatus.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.lblUpdateStatus.AutoSize = true;
			this.tableLayoutPanel1.SetColumnSpan(this.lblUpdateStatus, 3);
			this.lblUpdateStatus.Location = new System.Drawing.Point(3, 72);
			this.lblUpdateStatus.Name = "lblUpdateStatus";
			this.lblUpdateStatus.Size = new System.Drawing.Size(419, 13);
			this.lblUpdateStatus.TabIndex = 4;
			this.lblUpdateStatus.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			this.theme.SetThemeForeColor(this.lblUpdateStatus, "text_normal");
			// 
			// txtUpdateLocation
			// 
			this.txtUpdateLocation.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.tableLayoutPanel1.SetColumnSpan(this.txtUpdateLocation, 3);
			this.txtUpdateLocation.Location = new System.Drawing.Point(20, 107);
			this.txtUpdateLocation.Margin = new System.Windows.Forms.Padding(20, 3, 20, 3);
			this.txtUpdateLocation.Name = "txtUpdateLocation";
			this.txtUpdateLocation.ReadOnly = true;
			this.txtUpdateLocation.Size = new System.Drawing.Size(385, 20);
			this.txtUpdateLocation.TabIndex = 5;
			this.theme.SetThemeForeColor(this.txtUpdateLocation, "text_normal");
			// 
			// btnOk
			// 
			this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOk.Location = new System.Drawing.Point(347, 133);
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new System.Drawing.Size(75, 23);
			this.btnOk.TabIndex = 1;
			this.btnOk.Text = "OK";
			this.theme.SetThemeForeColor(this.btnOk, "text_normal");
			this.btnOk.UseVisualStyleBackColor = true;
			this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
			// 
			// UpdateStatusForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoSize = true;
			this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.ClientSize = new System.Drawing.Size(425, 159);
			this.Controls.Add(this.tableLayoutPanel1);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(441, 188);
			this.Name = "UpdateStatusForm";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.Text = "Check for updates";
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.theme)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion
	}
}
