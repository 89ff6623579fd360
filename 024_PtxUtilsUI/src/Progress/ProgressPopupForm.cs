/*
 * Shows a borderless modal progress popup in one of two modes. With a launcher, a timer polls
 * every 50 ms and closes the form once the launcher reports completion. With an action, the Shown
 * handler registers the form as the progress display and runs the action on the UI thread. Any
 * exception from the action is kept for the caller, and the form then closes. While the action
 * runs, its progress calls pump window messages through this form and can raise cancellation.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using PtxUtils.Progress;

namespace PtxUtils.UI.Progress
{
	[WMClass]
	internal class ProgressPopupForm : Form, ProgressDisplay
	{
		/// <summary>
		/// Non-null only in the action constructor, and it selects the run-in-Shown path over the
		/// timer path.
		/// </summary>
		private readonly ThreadStart action;
		private readonly CancelModes cancelMode;
		private readonly ProgressLauncher launcher;
		private Exception exception;
		private DateTime _lastUIUpdate;
		private const int MinTimeBetweenUIUpdatesMS = 100;
		private System.ComponentModel.IContainer components;
		private ProgressControl uiMiniProgressControl;
		private System.Windows.Forms.Timer uiTimer;

		/// <summary/>
		public ProgressPopupForm(ProgressLauncher launcher, CancelModes cancelMode, string title)
		{
			RightToLeftLayout = ProgressUtilsImpl.RightToLeft;
			RightToLeft = ProgressUtilsImpl.RightToLeft ? RightToLeft.Yes : RightToLeft.No;

			InitializeComponent();
			this.launcher = launcher;
			uiMiniProgressControl.Title = title;
			uiMiniProgressControl.Setup(launcher.Manager, cancelMode);
		}


		/// <summary/>
		public ProgressPopupForm(ThreadStart action, CancelModes cancelMode, string title)
		{
			RightToLeftLayout = ProgressUtilsImpl.RightToLeft;
			RightToLeft = ProgressUtilsImpl.RightToLeft ? RightToLeft.Yes : RightToLeft.No;

			InitializeComponent();
			uiMiniProgressControl.Title = title;
			uiMiniProgressControl.Setup(PtxUtils.Progress.Progress.Mgr, cancelMode);
			this.cancelMode = cancelMode;
			this.action = action;

			// Disable abortable because we're really executing Synchronously and the background thread we
			// spawn is really for responsiveness reasons only.
			PtxUtils.Progress.Progress.Mgr.AllowAbort = false;
		}

		public Exception Exception
		{
			get { return exception; }
		}

		#region ProgressDisplay members

		/// <summary/>
		private bool UpdateUI()
		{
			// Throttles pumping, so a call 40 ms after the last pump returns false and does
			// nothing. The first call always passes because _lastUIUpdate starts at
			// DateTime.MinValue.
			if ((DateTime.Now - _lastUIUpdate).TotalMilliseconds < MinTimeBetweenUIUpdatesMS)
				return false;

			// The action blocks the UI thread, so this is what lets the popup repaint and its
			// cancel button respond.
			Application.DoEvents();
			_lastUIUpdate = DateTime.Now;
			return true;
		}

		/// <summary/>
		public void SetProgressText(string text)
		{
			if (UpdateUI())
			{
				// Cancellation is only checked on calls that actually pumped, so it is noticed at
				// most once per 100 ms.
				if (PtxUtils.Progress.Progress.Mgr.Cancelled && cancelMode == CancelModes.Abortable)
					throw new ProgressCancelledException();
			}
		}

		/// <summary/>
		public void SetProgressValue(double val)
		{
			if (UpdateUI())
			{
				if (PtxUtils.Progress.Progress.Mgr.Cancelled && cancelMode == CancelModes.Abortable)
					throw new ProgressCancelledException();
			}
		}

		#endregion // ProgressDisplay members

		private void ProgressPopup2_Shown(object sender, EventArgs e)
		{
			if (action != null)
			{
				// Routes the action's progress calls to SetProgressText and SetProgressValue
				// above.
				PtxUtils.Progress.Progress.Mgr.SetDisplay(this);
				// Force our form to get painted before we start the potentially blocking action.
				Refresh();
				try
				{
					action();
				}
				catch (ProgressCancelledException)
				{
					// user cancelled. Just eat this exception so we don't crash the program.
				}
				catch (Exception caughtException)
				{
					// Kept rather than rethrown from the event handler, so the caller can read
					// Exception after ShowDialog returns.
					exception = caughtException;
				}
				finally
				{
					// Closing ends the modal loop on success, cancellation or failure alike.
					Close();
				}
			}
			else
			{
				uiTimer.Enabled = true;
			}
		}

		private void uiTimer_Tick(object sender, EventArgs e)
		{
			if (launcher != null && launcher.Completed)
			{
				uiTimer.Enabled = false;
				this.Close();
			}
		}

		private void ProgressPopupForm_Load(object sender, EventArgs e)
		{
			// Centers on the screen when there is no active form or the active form has this
			// form's name. Otherwise the CenterParent start position applies.
			if ((ActiveForm == null) || (ActiveForm != null && ActiveForm.Name == this.Name))
				CenterToScreen();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.uiTimer = new System.Windows.Forms.Timer(this.components);
			this.uiMiniProgressControl = new PtxUtils.UI.Progress.ProgressControl();
			this.SuspendLayout();
			// 
			// uiTimer
			// 
			this.uiTimer.Interval = 50;
			this.uiTimer.Tick += new System.EventHandler(this.uiTimer_Tick);
			// 
			// uiMiniProgressControl
			// 
			this.uiMiniProgressControl.AutoSize = true;
			this.uiMiniProgressControl.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.uiMiniProgressControl.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.uiMiniProgressControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.uiMiniProgressControl.Location = new System.Drawing.Point(0, 0);
			this.uiMiniProgressControl.Margin = new System.Windows.Forms.Padding(0);
			this.uiMiniProgressControl.Name = "uiMiniProgressControl";
			this.uiMiniProgressControl.Size = new System.Drawing.Size(394, 81);
			this.uiMiniProgressControl.TabIndex = 0;
			this.uiMiniProgressControl.Title = null;
			// 
			// ProgressPopupForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoSize = true;
			this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.ClientSize = new System.Drawing.Size(394, 81);
			this.ControlBox = false;
			this.Controls.Add(this.uiMiniProgressControl);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "ProgressPopupForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "#Replace at runtime (do not localize)";
			this.Load += new System.EventHandler(this.ProgressPopupForm_Load);
			this.Shown += new System.EventHandler(this.ProgressPopup2_Shown);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion
	}
}
