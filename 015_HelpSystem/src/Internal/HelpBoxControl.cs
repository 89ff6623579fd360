using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Paratext.SubsystemInterfaces;
using PtxUtils;
using PtxUtils.Extensions;
using PtxUtils.UI.Winforms;
using System.Threading;
using PtxUtils.Progress;
using HelpSystem.Properties;
using NetLoc;

namespace HelpSystem.Internal
{
	/// <summary>
	/// This user control lets you insert contextual help into your form. Help, if available, will show up in the text
	/// box. The control listens for mouse over events on the parent form and shows the help for the control under
	/// the mouse. HelpBoxControl is never visible by itself, the parent form has to contain this control.
	/// </summary>
	internal class HelpBoxControl : UserControl, IHelpBoxControl
	{
		#region Construction and destruction

		/// <summary>
		/// Construct.
		/// </summary>
		public HelpBoxControl()
		{
			InitializeComponent();

			this.Ctrl();
			uiTextBox.Text = Text;

			helpManager = HelpSystemAccess.HelpManagerInternal;

			uiShowGuide.Visible = false;

			// With no help manager there is nothing to search, so the More help link stays hidden.
			if (helpManager == null)
			{
				uiMoreHelp.Visible = false;
				return;
			}
		}

		/// <summary>
		/// Return true if the guide for the specified form is currently hidden.
		/// </summary>
		/// <param name="parentFormName"></param>
		/// <returns></returns>
		public static bool IsGuideHidden(string parentFormName)
		{
			// HiddenGuides is null until something has been stored, so it is created on first use.
			if (Settings.Default.HiddenGuides == null)
				Settings.Default.HiddenGuides = new StringCollection();
			return Settings.Default.HiddenGuides.Contains(parentFormName);
		}

		/// <summary>
		/// Mark the state of any existing guide associated with the named form (or clear the state).
		/// </summary>
		/// <param name="parentFormName"></param>
		/// <param name="state"></param>
		public static void SetGuideHidden(string parentFormName, bool state)
		{
			if (Settings.Default.HiddenGuides == null)
				Settings.Default.HiddenGuides = new StringCollection();
			var hg = Settings.Default.HiddenGuides;
			if (state)
			{
				// The check keeps each form name in the collection only once.
				if (!hg.Contains(parentFormName))
					hg.Add(parentFormName);
			}
			else
			{
				if (hg.Contains(parentFormName))
					hg.Remove(parentFormName);
			}
			// Every change is saved right away, so the hidden state carries across sessions.
			Settings.Default.SafeSave();
		}

		#endregion

		#region Properties

		/// <summary>
		/// Get or set the text contained in this control. Usually, you should leave this alone.
		/// </summary>
		[Localize]
		[Browsable(true)]
		[DefaultValue("")]
		[Editor("System.ComponentModel.Design.MultilineStringEditor, System.Design, Version=2.0.0.0, "
			+ "Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(System.Drawing.Design.UITypeEditor))]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public override string Text
		{
			get
			{
				return base.Text;
			}
			set
			{
				base.Text = value;
				if (value != null)
					uiTextBox.Lines = value.Split('\n');
				else
					uiTextBox.Text = base.Text;
			}
		}

		/// <summary>
		/// By default, while the guide is visible, the user is allowed to resize the parent form to enlarge to guide
		/// control. In some cases, you may not want that behavior: for example, the form is a full-screen form to
		/// begin with, or because all the guides are such that they need to resize your form so much that it is
		/// annoying. In those cases, set this to false.
		/// </summary>
		[Browsable(true)]
		[DefaultValue(true)]
		public bool AllowResizeGuidedForm
		{
			get
			{
				return allowResizeGuidedForm;
			}

			set
			{
				allowResizeGuidedForm = value;
			}
		}

		/// <summary>
		/// By default, it is a nice light yellow. Change that if you don't like it.
		/// </summary>
		[Browsable(true)]
		[DefaultValue(typeof(Color), "0xFFFFC0")]
		public Color OverrideBackgroundColor
		{
			get
			{
				return uiTextBox.BackColor;
			}

			set
			{
				uiTextBox.BackColor = value;
				tableLayoutPanel1.BackColor = value;
				uiMoreHelp.BackColor = value;
				uiShowGuide.BackColor = value;
			}
		}

		/// <summary>
		/// Most forms will not need this, since the default (use the parent form name) will just work. But
		/// in a UserControl, all the ancestors are penultimately containers, so the guide would not work as expected.
		/// In such cases, you could set the override form name to a unique string to use as the guide access key.
		/// </summary>
		[Browsable(false)]
		[DefaultValue("")]
		public string OverrideFormName
		{
			get
			{
				return overrideFormName;
			}

			set
			{
				// Setting the same name again does nothing, so an open guide is not closed and
				// reopened.
				if (overrideFormName == value)
					return;
				overrideFormName = value;

				// Before the parent form is shown, ParentForm_Shown will pick up the new name.
				// After that, the guide keyed to the old name is closed and the state is rebuilt.
				if (shown)
				{
					// don't want to DoEvents and cause this to be overriden by our parent
					ProgressUtils.InvokeLaterOnIdle(() => { HideGuide(); UpdateShowGuide(); });
				}
			}
		}

		/// <summary>
		/// Most forms will not need this. But a standalone control with its own Panel containing this control, and
		/// placed on a tab page, would not have a help message updated when you activated the control. In that case,
		/// you should set this the poller. Advanced winform developers can insert this control into a base form and
		/// customize the polling.
		/// </summary>
		[Browsable(true)]
		[DefaultValue(false)]
		public bool PollVisibility
		{
			get
			{
				return pollVisibility;
			}

			set
			{
				pollVisibility = value;
				// The timer's Interval is never set, so it ticks at the Timer default.
				uiVisiblePoller.Enabled = pollVisibility;
			}
		}

		/// <summary>
		/// This is the internal parent form name.
		/// </summary>
		private string ParentFormName
		{
			get
			{
				// An empty override means the parent form's name is used. With no parent form the
				// name is empty.
				if (overrideFormName == "")
				{
					if (ParentForm == null)
						return "";
					return ParentForm.Name;
				}
				return overrideFormName;
			}
		}

		/// <summary>
		/// Set or clear the guide hidden flag for the current parent form. Setting it here causes the showguide
		/// link to be visible and hidden as appropriate.
		/// </summary>
		public bool Hidden
		{
			get
			{
				return IsGuideHidden(ParentFormName);
			}

			set
			{
				SetGuideHidden(ParentFormName, value);
			}
		}

		/// <summary>
		/// Return the set of search keys that are appropriate for finding "more help" associated with the current
		/// parent form.
		/// </summary>
		private string[] MoreHelpTags
		{
			get
			{
				return new string[] {"form:" + ParentFormName};
			}
		}

		#endregion

		#region Private methods

		// Show doc browser with further help, if any
		private void uiMoreHelp_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			HelpBrowserForm form = new HelpBrowserForm("", "", ParentForm, ParentFormName, MoreHelpTags);
			form.Show(ParentForm);
			// The guide state is checked again when the help browser closes.
			form.FormClosed += form_FormClosed;
		}

		private void form_FormClosed(object sender, FormClosedEventArgs e)
		{
			UpdateShowGuide();
		}

		// Show guide
		private void uiShowGuide_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			ShowGuide();
		}

		// Show the actual guide
		private void ShowGuide()
		{
			guideForm = new GuideForm(this.ParentForm, ParentFormName, allowResizeGuidedForm);
			guideForm.FormClosed += guideForm_FormClosed;
			uiShowGuide.Visible = false;
			// Setting Hidden saves the settings, so opening the guide also clears a hidden mark
			// stored in an earlier session.
			Hidden = false;
			guideForm.Show(this);
		}

		// When the guide form closes, collapse back down to just a link unless the user manually closed the guide.
		private void guideForm_FormClosed(object sender, FormClosedEventArgs e)
		{
			// Only a close by the user marks the guide hidden. Any other close reason leaves the
			// stored hidden flag as it was.
			if (e.CloseReason == CloseReason.UserClosing)
			{
				Hidden = true;
				UpdateShowGuide();
				if (ParentForm != null)
					ParentForm.Refresh();

				Color existing = uiShowGuide.BackColor;
				// Five cycles of 120 ms on and 120 ms off block the UI thread for about 1.2 s
				// while the link flashes. This shows the user where to reopen the guide.
				for (int i = 0; i < 5; i++)
				{
					uiShowGuide.BackColor = Color.LightBlue;
					uiShowGuide.Refresh();
					Thread.Sleep(120);
					uiShowGuide.BackColor = existing;
					uiShowGuide.Refresh();
					Thread.Sleep(120);
				}
			}
			guideForm = null;
		}

		// On load, finally hook into the parent's shown event so that we know when to initialize.
		private void HelpBoxControl_Load(object sender, EventArgs e)
		{
			// Load comes before the parent's Shown event, so subscribing here catches the first
			// display.
			if (ParentForm != null)
				ParentForm.Shown += ParentForm_Shown;
		}

		// On load, display the guide, if indicated.
		private void ParentForm_Shown(object sender, EventArgs e)
		{
			UpdateShowGuide();
			shown = true;

			if (helpManager == null)
			{
				uiMoreHelp.Visible = false;
				return;
			}

			var found = helpManager.Search("", MoreHelpTags);
			// Holding Shift shows the More help link even when the search finds nothing.
			uiMoreHelp.Visible = (found != null && found.Count > 0) || ControlExtensions.PortableModifierKeys == Keys.Shift;
		}

		// This timer is used only if PollVisibility is true.
		// Standalone controls might sit on a tab control page
		// that is hidden from view. A typical FormShown event
		// will never be fired so they must be polled.
		private void uiVisiblePoller_Tick(object sender, EventArgs e)
		{
			if (ParentForm == null)
			{
				// Polling stops for good once there is no parent form. Only setting PollVisibility
				// again restarts it.
				uiVisiblePoller.Enabled = false;
				return;
			}

			UpdateShowGuide();
		}

		private void UpdateShowGuide()
		{
			if (helpManager == null)
			{
				uiShowGuide.Visible = false;
				return;
			}

			// A guide counts as available only when the control really is on screen, a parent form
			// exists, guides are enabled and a guide is found under the current name.
			guideAvailable = IsVisible(this) && ParentForm != null
				&& helpManager.GuidesEnabled
				&& helpManager.FindGuide(ParentFormName) != null;

			// The guide opens by itself when one exists and the user has not hidden it. The null
			// check stops a second guide form from being created on each poll tick.
			if (guideAvailable && !Hidden)
			{
				uiShowGuide.Visible = false;
				if (guideForm == null)
					ShowGuide();
			}
			else
			{
				uiShowGuide.Visible = guideAvailable;
				HideGuide();
			}
		}

		private void HideGuide()
		{
			if (guideForm != null && guideForm.Visible)
			{
				GuideForm p = guideForm;
				// The field is cleared before Close so that UpdateShowGuide, if it runs during the
				// close, sees no open guide.
				guideForm = null;
				// Unsubscribing before Close keeps guideForm_FormClosed from running, so a guide
				// closed here is never marked hidden and the Show Guide link does not flash.
				p.FormClosed -= guideForm_FormClosed;
				p.Close();
			}
			guideForm = null;
		}

		private static bool IsVisible(Control c)
		{
			while (c != null)
			{
				if (!c.Visible)
					return false;
				// A control with no parent is not on any form, so it counts as not visible. The
				// walk stops at the first Form ancestor and uses that form's visibility.
				if (c.Parent == null)
					return false;
				var frm = c.Parent as Form;
				if (frm != null)
					return frm.Visible;
				// A parent that no longer lists this control among its children means the control
				// has been detached.
				if (!c.Parent.Controls.Contains(c))
					return false;
				c = c.Parent;
			}
			return false;
		}
		#endregion

		/// <summary>
		/// Needed for the control to resize to a reasonable size.
		/// </summary>
		public override Size GetPreferredSize(Size proposedSize)
		{
			// The 15 px covers the link row plus margins. For example, a 13 px link reserves 28
			// px, so a proposed height of 100 leaves 72 for the text. Math.Max keeps the text
			// height at 0 when the proposed height is under 28.
			int linkLabelHeight = uiMoreHelp.Height + 15;
			var proposedTextSize = new Size(proposedSize.Width, Math.Max(0, proposedSize.Height - linkLabelHeight));
			var textSize = uiTextBox.GetPreferredSize(proposedTextSize);
			return new Size(textSize.Width, textSize.Height + linkLabelHeight);
		}

		protected override void OnParentChanged(EventArgs e)
		{
			// This code isn't triggered in Paratext probably since all UserControls use Ctrl() to set
			// these properties in the constructor. It is triggered in a test harness, though.
			base.OnParentChanged(e);
			if (Parent != null)
				RightToLeft = Parent.RightToLeft;
		}

		protected override void OnParentRightToLeftChanged(EventArgs e)
		{
			// This code isn't triggered in Paratext probably since all UserControls use Ctrl() to set
			// these properties in the constructor. It is triggered in a test harness, though.
			if (Parent != null)
				RightToLeft = Parent.RightToLeft;
			base.OnParentRightToLeftChanged(e);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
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
			this.components = new System.ComponentModel.Container();
			this.uiMoreHelp = new System.Windows.Forms.LinkLabel();
			this.uiTextBox = new System.Windows.Forms.TextBox();
			this.emptyContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.uiShowGuide = new System.Windows.Forms.LinkLabel();
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.uiVisiblePoller = new System.Windows.Forms.Timer(this.components);
			this.tableLayoutPanel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// uiMoreHelp
			// 
			this.uiMoreHelp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.uiMoreHelp.AutoSize = true;
			this.uiMoreHelp.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(192)))));
			this.uiMoreHelp.Location = new System.Drawing.Point(2, 189);
			this.uiMoreHelp.Margin = new System.Windows.Forms.Padding(2);
			this.uiMoreHelp.Name = "uiMoreHelp";
			this.uiMoreHelp.Size = new System.Drawing.Size(63, 13);
			this.uiMoreHelp.TabIndex = 5;
			this.uiMoreHelp.TabStop = true;
			this.uiMoreHelp.Text = "More help...";
			this.uiMoreHelp.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			this.uiMoreHelp.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.uiMoreHelp_LinkClicked);
			// 
			// uiTextBox
			// 
			this.uiTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
			this.uiTextBox.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(192)))));
			this.uiTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.tableLayoutPanel1.SetColumnSpan(this.uiTextBox, 2);
			this.uiTextBox.ContextMenuStrip = this.emptyContextMenu;
			this.uiTextBox.Location = new System.Drawing.Point(2, 2);
			this.uiTextBox.Margin = new System.Windows.Forms.Padding(2);
			this.uiTextBox.Multiline = true;
			this.uiTextBox.Name = "uiTextBox";
			this.uiTextBox.ReadOnly = true;
			this.uiTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.uiTextBox.Size = new System.Drawing.Size(410, 183);
			this.uiTextBox.TabIndex = 4;
			this.uiTextBox.TabStop = false;
			// 
			// emptyContextMenu
			// 
			this.emptyContextMenu.Name = "emptyContextMenu";
			this.emptyContextMenu.Size = new System.Drawing.Size(61, 4);
			// 
			// uiShowGuide
			// 
			this.uiShowGuide.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.uiShowGuide.AutoSize = true;
			this.uiShowGuide.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(192)))));
			this.uiShowGuide.Location = new System.Drawing.Point(347, 189);
			this.uiShowGuide.Margin = new System.Windows.Forms.Padding(2);
			this.uiShowGuide.Name = "uiShowGuide";
			this.uiShowGuide.Size = new System.Drawing.Size(65, 13);
			this.uiShowGuide.TabIndex = 6;
			this.uiShowGuide.TabStop = true;
			this.uiShowGuide.Text = "Show Guide";
			this.uiShowGuide.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			this.uiShowGuide.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.uiShowGuide_LinkClicked);
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(192)))));
			this.tableLayoutPanel1.ColumnCount = 2;
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.tableLayoutPanel1.Controls.Add(this.uiTextBox, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.uiShowGuide, 1, 1);
			this.tableLayoutPanel1.Controls.Add(this.uiMoreHelp, 0, 1);
			this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
			this.tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(2);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 2;
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.Size = new System.Drawing.Size(414, 204);
			this.tableLayoutPanel1.TabIndex = 7;
			// 
			// uiVisiblePoller
			// 
			this.uiVisiblePoller.Tick += new System.EventHandler(this.uiVisiblePoller_Tick);
			// 
			// HelpBoxControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.tableLayoutPanel1);
			this.Margin = new System.Windows.Forms.Padding(2);
			this.Name = "HelpBoxControl";
			this.Size = new System.Drawing.Size(414, 204);
			this.Load += new System.EventHandler(this.HelpBoxControl_Load);
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.ResumeLayout(false);

		}

		#endregion

		private bool guideAvailable;

		private bool allowResizeGuidedForm = true;

		private string overrideFormName = "";

		private readonly HelpManager helpManager;

		private GuideForm guideForm;

		private bool pollVisibility;

		/// <summary>
		/// True after we have found and displayed the guide. This causes button states to update correctly.
		/// </summary>
		private bool shown;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.LinkLabel uiMoreHelp;
		private System.Windows.Forms.TextBox uiTextBox;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		private System.Windows.Forms.LinkLabel uiShowGuide;
		private System.Windows.Forms.Timer uiVisiblePoller;
		private ContextMenuStrip emptyContextMenu;
	}
}
