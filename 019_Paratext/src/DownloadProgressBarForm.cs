using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Paratext.Base;
using Paratext.Data;
using PtxUtils;
using PtxUtils.UI.Progress;
using Localizer = NetLoc.ParatextLocalizer;
using static System.String;

namespace Paratext
{
	/// <summary>
	/// Borderless 140x20 form pinned near the main form's bottom-right corner. Only one instance
	/// exists at a time, held in activeForm.
	/// </summary>
	public class DownloadProgressBarForm : Form
	{
		/// <summary>
		/// Maintain a static singletone of the form so that we don't end
		/// up with multiple copies being created.
		/// </summary>
		private static DownloadProgressBarForm activeForm;
		private static Form parentForm;
		/// <summary>
		/// True while the form is being set up, so UpdateProgress does not close it before Display
		/// returns.
		/// </summary>
		private static bool creating;

		private IContainer components;
		private PtxUtils.UI.Progress.ProgressBar downloadProgressBar;

		private readonly Timer statusTimer = new Timer();

		private DownloadProgressBarForm()
		{
			InitializeComponent();

			downloadProgressBar.BarText = Localizer.Str("DownloadProgressBarForm_1", "Paratext Download");

			//
			// Apply localization
			//
			Localizer.Ctrl(this);
		}

		private void SetupDownloadProgressBarForm()
		{
			creating = true;
            parentForm = MainForm.Current;
			// These handlers must be removed in CloseProgressBar, or the main form keeps the
			// disposed form alive.
			parentForm.Closing += ParentFormOnClosing;
			parentForm.Move += ParentFormOnMove;
			parentForm.SizeChanged += ParentFormOnSizeChanged;

			// The timer is started only by UpdateProgress, and only while progress is below 1.0.
			statusTimer.Interval = 500;                 // start checking every 500 mSec
			statusTimer.Tick += StatusTimerOnTick;

			UpdatePosition();

			UpdateProgress();
		}

		public static DownloadProgressBarForm Display()
		{
			// Not created while the status form is open. In that case this returns null, so
			// callers must handle null.
			if (activeForm == null && !UpdateStatusForm.IsActive)
			{
				activeForm = new DownloadProgressBarForm();
				activeForm.SetupDownloadProgressBarForm();
			}

			if (activeForm != null)
			{
                activeForm.UpdatePosition();
			}

			creating = false;
			return activeForm;
		}

		/// <summary>
		/// Closes the progress bar and, when allowed and the download is complete, notifies the user that the
		/// updates are ready to install.
		/// </summary>
		public static void CloseProgressBar(bool allowNotify)
		{
			if (activeForm != null)

			{
                // here we are doing some processing, where we cannot depend on the form to be able to unregister some event handlers.
                // So simply hide the form so we don't perceive any odd behavior.
                activeForm.Hide();

				// Stop and unhook the timer before disposing so a tick cannot reach a disposed
				// form.
				activeForm.statusTimer.Stop();
				activeForm.statusTimer.Tick -= activeForm.StatusTimerOnTick;

			    parentForm = MainForm.Current;
                parentForm.Move -= activeForm.ParentFormOnMove;
				parentForm.SizeChanged -= activeForm.ParentFormOnSizeChanged;
				parentForm.Closing -= activeForm.ParentFormOnClosing;

				activeForm.Dispose();
				// Cleared so the next Display builds a new form.
				activeForm = null;
			}

			// Runs even when no form was open. GetProgress is a fraction, so 1.0 means the
			// download is complete.
			if (allowNotify && UpdateManager.GetProgress() >= 1.0)
			{
				string msg = Localizer.Str("DownloadProgressBarForm_2", "Software updates for Paratext are ready to install.\r\n\r\nPlease restart the application at your convenience.");
				string caption = Localizer.Str("DownloadProgressBarForm_3", "Software Updates");
                Alert.Show(msg, caption);

			}
		}

		private void UpdatePosition()
		{
			// The if statement here is necessary in order to avoid (RADR-1350) the ObjectDisposedException which might
			// have the following call stack:
			//
			// System.ObjectDisposedException: Cannot access a disposed object.
			// at Paratext.DownloadProgressBarForm.get_Location()
			// at Paratext.DownloadProgressBarForm.UpdatePosition()
			// at Paratext.DownloadProgressBarForm.ParentFormOnMove(Object sender, EventArgs eventArgs)
			// at System.Windows.Forms.Control.OnMove(EventArgs e)
			// at System.Windows.Forms.Control.WmWindowPosChanged(Message& m)

            if (activeForm != null && !activeForm.IsDisposed)
			{
				MainForm parentForm = MainForm.Current;

				if (parentForm == null || parentForm.IsDisposed)
				{
					return;
				}

				// For example, with parent Right 1000 and Bottom 800 and a 140x20 form, the
				// location is (852, 790).
				this.Location = new Point(parentForm.Right - (activeForm.Width + 8), parentForm.Bottom - (activeForm.Height - 10));

				if (!Visible)
				{
					// Shown as owned by the main form so it stays above it.
					Show(parentForm);
				}
			}
		}

		private void UpdateProgress()
		{
			double loaded = UpdateManager.GetProgress();
			var status = UpdateManager.GetStatus();
			// Close as soon as downloading stops, unless the form is still being created.
			if (status != RESTClient.DLStatus.busy && ! creating)
			{
				CloseProgressBar(true);
			}
			else
			{
				// Converts the fraction to a percent, truncating: 0.456 becomes 45.
				downloadProgressBar.Value = (int)(loaded * 100.0);

				if (loaded < 1.0)
				{
					statusTimer.Start();
				}

				if (loaded >= 1.0)
				{
					CloseProgressBar(true);
				}
			}
		}

		/// <summary>Respond to the owner form's SizeChanged event.</summary>
		private void ParentFormOnSizeChanged(object sender, EventArgs eventArgs)
		{
			UpdatePosition();
		}

		/// <summary>Respond to the owner form's Move event.</summary>
		private void ParentFormOnMove(object sender, EventArgs eventArgs)
		{
			UpdatePosition();
		}

		/// <summary>Respond to the owner form's Closing event.</summary>
		private void ParentFormOnClosing(object sender, CancelEventArgs cancelEventArgs)
		{
			CloseProgressBar(false);
		}

		private void StatusTimerOnTick(object sender, EventArgs e)
		{
			UpdateProgress();
		}

		private void downloadProgressBar_OnClick(object sender, EventArgs e)
		{
			CloseProgressBar(false);
			// Close first, because Display refuses to create the bar while the status form is
			// active.
			UpdateStatusForm.Display();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.downloadProgressBar = new PtxUtils.UI.Progress.ProgressBar();
			this.SuspendLayout();
			//
			// downloadProgressBar
			//
			this.downloadProgressBar.BackColor = Color.Transparent;
			this.downloadProgressBar.BarText = "Paratext Download";
			this.downloadProgressBar.Dock = DockStyle.Fill;
			this.downloadProgressBar.EndColor = Color.Lime;
			this.downloadProgressBar.GlowColor = Color.Chartreuse;
			this.downloadProgressBar.Location = new Point(0, 0);
			this.downloadProgressBar.MinimumSize = new Size(140, 20);
			this.downloadProgressBar.Name = "downloadProgressBar";
			this.downloadProgressBar.Size = new Size(140, 20);
			this.downloadProgressBar.StartColor = Color.FromArgb(0, 64, 0);
			this.downloadProgressBar.TabIndex = 0;
			this.downloadProgressBar.Click += new EventHandler(this.downloadProgressBar_OnClick);
			//
			// DownloadProgressBarForm
			//
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.ClientSize = new Size(140, 20);
			this.Controls.Add(this.downloadProgressBar);
			this.FormBorderStyle = FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MaximumSize = new Size(140, 20);
			this.MinimizeBox = false;
			this.Name = "DownloadProgressBarForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
		}
	}
}
