using System;
using System.Drawing;
using System.Windows.Forms;
using Paratext.Base.ParatextWindows;

namespace Paratext.Base.ScriptureEditor
{
	/// <summary>
	/// Used to display string grid lookup in front of the parent.
	/// </summary>
	[ParatextWMClass]
	public class PopupForm : Form
	{
		private Control control;
		EventHandler formClosed;

		/// <summary>
		/// Display arbitrary control sans border at location provided with a fixed size.
		/// </summary>
		/// <param name="control">The control to be displayed.</param>
		/// <param name="parent">Where to display the control relative to.</param>
		/// <param name="x">X position relative to parent.</param>
		/// <param name="y">Y position relative to parent.</param>
		/// <param name="formClosed">A function to run after the form closes.</param>
		public static void Display(Control control, Control parent, int x, int y, EventHandler formClosed)
		{
			int left = parent.PointToScreen(Point.Empty).X + x;
			int top = parent.PointToScreen(Point.Empty).Y + y;

			//Create a empty form and add the control to the form
			PopupForm frmPopup = new PopupForm(control);
			// Location must be set first, because Right and Bottom come from Location plus Size.
			// The popup then shifts left or up to fit the parent's screen working area.
			frmPopup.Location = new Point(left, top);

			if (frmPopup.Right > (Screen.GetWorkingArea(parent)).Right)
			{
				left -= frmPopup.Right - Screen.GetWorkingArea(parent).Right;
			}

			if (frmPopup.Bottom > (Screen.GetWorkingArea(parent)).Bottom)
			{
				top -= frmPopup.Bottom - Screen.GetWorkingArea(parent).Bottom;
			}

			frmPopup.Location = new Point(left, top);

			frmPopup.formClosed = formClosed;
			Form frmParent = parent.FindForm();
			if (frmParent != null)
				frmParent.ActiveControl = parent;
			// Shown as a non-modal form owned by the parent.
			frmPopup.Show(parent);
			frmPopup.BringToFront();
		}

		public PopupForm(Control control)
		{
			InitializeComponent();

			this.control = control;
			Size = control.Size;
			control.Dock = DockStyle.Fill;
			Controls.Add(control);
			// Hiding the hosted control closes this form. MarkerDropdownControl relies on this
			// whenever it calls Hide.
			control.VisibleChanged += control_VisibleChanged;
		}

		void control_VisibleChanged(object sender, EventArgs e)
		{
			if (!control.Visible)
				Close();
		}

		private void PopupForm_Deactivate(object sender, EventArgs e)
		{
			// Close the popup when it loses focus.
			Close();
		}

		private void PopupForm_FormClosed(object sender, FormClosedEventArgs e)
		{
			// Cleared after the first call, so the callback runs at most once.
			if (formClosed != null)
			{
				formClosed(sender, e);
				formClosed = null;
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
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
			this.SuspendLayout();
			// 
			// PopupForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(184, 176);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
			this.Name = "PopupForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "#Replace at runtime (do not localize)";
			this.Deactivate += new System.EventHandler(this.PopupForm_Deactivate);
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.PopupForm_FormClosed);
			this.ResumeLayout(false);

		}

		#endregion

		private System.ComponentModel.IContainer components;
	}
}
