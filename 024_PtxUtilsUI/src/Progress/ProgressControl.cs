using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using PtxUtils.Progress;

namespace PtxUtils.UI.Progress
{
	#region ProgressControl class

	/// <summary>
	/// A version of ProgressBar with all the bells and whistles we need.
	/// </summary>
	public class ProgressControl : UserControl, IProgressControl
	{
		#region Static variables
		/// <summary>
		/// Shared by every instance and saved on each tick, so a newly created control resumes the
		/// glow animation where the last redrawn one left it.
		/// </summary>
		private static int glowPosition = -300;
		/// <summary>background start color when we can't tell how long a job will take</summary>
		public static Color IndefiniteStartColor = Color.Silver;
		/// <summary>background end color when we can't tell how long a job will take</summary>
		public static Color IndefiniteEndColor = Color.Silver;
		/// <summary>glow color when we can't tell how long a job will take</summary>
		public static Color IndefiniteGlowColor = Color.FromArgb(255, 0, 211, 40);
		/// <summary>background start color when we can tell how long a job will take</summary>
        public static Color StartColor = Color.FromArgb(255, 0, 211, 40);
		/// <summary>background end color when we can tell how long a job will take</summary>
		public static Color EndColor = Color.FromArgb(255, 0, 211, 40);
		/// <summary>glow color when we can tell how long a job will take</summary>
		public static Color GlowColor = Color.FromArgb(120, 255, 255, 255);
		/// <summary>colors of things outside the progress part of the control</summary>
		public static Color ControlColor = SystemColors.Control;
		/// <summary>for changing all text on all progress controls</summary>
		public static Color TextColor = SystemColors.ControlText;
		#endregion

		#region Member variables
		private PtxUtils.Progress.Progress mgr; //the Progress this control "belongs" to
		private string title;
		#endregion

		#region Designer variables
		private IContainer components;
		private Button uiCancel;
		private TableLayoutPanel tableLayoutPanel2;
		private Timer uiTimer;
		private ProgressBar progressBar1;
		private TableLayoutPanel pnlProgress;
		#endregion

		#region Construction
		/// <summary>
		/// Constructor
		/// </summary>
		public ProgressControl()
		{
			InitializeComponent();
			progressBar1.GlowPosition = glowPosition;
			BackColor = ControlColor;
			progressBar1.ForeColor = TextColor;
			progressBar1.BackgroundColor = ControlColor;
		}

		/// <summary>
		/// Title for the control
		/// </summary>
		public string Title
		{
			get { return title; }
			set { title = value; Invalidate(); }
			
		}
		/// <summary>
		/// The overridden AutoSize property
		/// </summary>
		public override bool AutoSize
		{
			get { return base.AutoSize; }
			set
			{
				base.AutoSize = value;
				tableLayoutPanel2.AutoSize = value;
			}
		}
		/// <summary>
		/// Sets up the progress control
		/// </summary>
		/// <param name="mgr">Progress Manager for this progress control</param>
		/// <param name="cancelMode">Indicates whether the job can be cancelled</param>
		public void Setup(PtxUtils.Progress.Progress mgr, CancelModes cancelMode)
		{
			this.mgr = mgr;
			// Hidden only for NoCancel; every other mode shows the button.
			uiCancel.Visible = (cancelMode != CancelModes.NoCancel);
			uiCancel.Enabled = true;
		}

		/// <summary>
		/// Allows callers to set the text of the cancel button.
		/// </summary>
		/// <param name="text"></param>
		public void SetCancelText(string text)
		{
			this.uiCancel.Text = text;
		}
		#endregion

		#region Event Handlers
		private void uiTimer_Tick(object sender, System.EventArgs e)
		{
			RedrawPopup();
		}

		/// <summary>
		/// Gets values from the manager and updates the control accordingly.
		/// </summary>
		private void RedrawPopup()
		{
			// A negative AbsValue means the job length is unknown: the bar is shown nearly full
			// (999 of MaxValue 1000) in the indefinite colors. With no manager, value and colors
			// stay as they are.
			if (mgr != null && mgr.AbsValue < 0)
			{
				progressBar1.Value = 999;
				progressBar1.StartColor = IndefiniteStartColor;
				progressBar1.EndColor = IndefiniteEndColor;
				progressBar1.GlowColor = IndefiniteGlowColor;
			}
			else if (mgr != null)
			{
				// AbsValue is a fraction scaled to MaxValue 1000, e.g. 0.257 gives 257. The cast
				// drops the remainder.
				progressBar1.Value = (int)(mgr.AbsValue * 1000);
				progressBar1.StartColor = StartColor;
				progressBar1.EndColor = EndColor;
				progressBar1.GlowColor = GlowColor;
			}

			// Copied back so the next control constructed starts from this glow position.
			glowPosition = progressBar1.GlowPosition;

			string newText = (mgr != null) ? mgr.Text : "";
			// Both parts are shown only when both are non-empty and differ, e.g. "Saving" and
			// "file 3" give "Saving: file 3". Text equal to the title shows the title once.
			if (!string.IsNullOrEmpty(newText) && !string.IsNullOrEmpty(title) && title != newText)
			{
				progressBar1.BarText = title + ": " + newText;
			}
			else if (!string.IsNullOrEmpty(title))
			{
				progressBar1.BarText = title;
			}
			else
			{
				// With no title this is the manager's text, or empty when there is no manager.
				progressBar1.BarText = newText;
			}
		}

		/// <summary>
		/// Click the cancel button
		/// </summary>
		private void uiCancel_Click(object sender, System.EventArgs e)
		{
			if (mgr != null)
			{
				UsageTrackingCallbacks.TrackButtonClick(uiCancel);
				mgr.Cancel();
				// Disabled so a click asks for cancellation only once; Setup enables it again.
				uiCancel.Enabled = false;
			}
		}
		#endregion

		#region Disposal
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion

		#region Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.uiCancel = new System.Windows.Forms.Button();
			this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
			this.pnlProgress = new System.Windows.Forms.TableLayoutPanel();
			this.uiTimer = new System.Windows.Forms.Timer(this.components);
			this.progressBar1 = new ProgressBar();
			this.tableLayoutPanel2.SuspendLayout();
			this.pnlProgress.SuspendLayout();
			this.SuspendLayout();
			// 
			// uiCancel
			// 
			this.uiCancel.Anchor = AnchorStyles.Right;
			this.uiCancel.AutoSize = true;
			this.uiCancel.Enabled = false;
			this.uiCancel.FlatAppearance.BorderColor = System.Drawing.Color.Black;
			this.uiCancel.Location = new System.Drawing.Point(318, 3);
			this.uiCancel.Name = "uiCancel";
			this.uiCancel.Size = new System.Drawing.Size(81, 24);
			this.uiCancel.TabIndex = 1;
			this.uiCancel.Text = "Cancel";
			this.uiCancel.Click += new System.EventHandler(this.uiCancel_Click);
			// 
			// tableLayoutPanel2
			// 
			this.tableLayoutPanel2.ColumnCount = 2;
			this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.tableLayoutPanel2.Controls.Add(this.pnlProgress, 0, 0);
			this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel2.Location = new System.Drawing.Point(0, 0);
			this.tableLayoutPanel2.Margin = new System.Windows.Forms.Padding(0);
			this.tableLayoutPanel2.Name = "tableLayoutPanel2";
			this.tableLayoutPanel2.RowCount = 1;
			this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 156F));
			this.tableLayoutPanel2.Size = new System.Drawing.Size(662, 156);
			this.tableLayoutPanel2.TabIndex = 3;
			// 
			// pnlProgress
			// 
			this.pnlProgress.Anchor = AnchorStyles.None;
			this.pnlProgress.AutoSize = true;
			this.pnlProgress.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.pnlProgress.ColumnCount = 2;
			this.tableLayoutPanel2.SetColumnSpan(this.pnlProgress, 2);
			this.pnlProgress.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.pnlProgress.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.pnlProgress.Controls.Add(this.progressBar1, 0, 0);
			this.pnlProgress.Controls.Add(this.uiCancel, 1, 0);
			this.pnlProgress.Location = new System.Drawing.Point(130, 63);
			this.pnlProgress.Margin = new System.Windows.Forms.Padding(0);
			this.pnlProgress.Name = "pnlProgress";
			this.pnlProgress.RowCount = 1;
			this.pnlProgress.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.pnlProgress.Size = new System.Drawing.Size(402, 30);
			this.pnlProgress.TabIndex = 3;
			// 
			// uiTimer
			// 
			this.uiTimer.Enabled = true;
			this.uiTimer.Tick += new System.EventHandler(this.uiTimer_Tick);
			// 
			// progressBar1
			// 
			this.progressBar1.Anchor = ((AnchorStyles)((AnchorStyles.Left | AnchorStyles.Right)));
			this.progressBar1.BackColor = System.Drawing.Color.Transparent;
			this.progressBar1.BackgroundColor = System.Drawing.Color.Silver;
			this.progressBar1.Location = new System.Drawing.Point(3, 3);
			this.progressBar1.MaxValue = 1000;
			this.progressBar1.Name = "progressBar1";
			this.progressBar1.Size = new System.Drawing.Size(309, 24);
			this.progressBar1.StartColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(211)))), ((int)(((byte)(40)))));
			this.progressBar1.TabIndex = 2;
			// 
			// ProgressControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.Controls.Add(this.tableLayoutPanel2);
			this.Name = "ProgressControl";
			this.Size = new System.Drawing.Size(662, 156);
			this.tableLayoutPanel2.ResumeLayout(false);
			this.tableLayoutPanel2.PerformLayout();
			this.pnlProgress.ResumeLayout(false);
			this.pnlProgress.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion
	}
	#endregion
}
