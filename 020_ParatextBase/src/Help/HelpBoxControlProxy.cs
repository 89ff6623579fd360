/*
 * Hosts a help box control that HelpSystemAccess creates at run time, while in a designer it stays
 * an empty user control. Properties set on the proxy are stored locally, and when the control is
 * first created they are copied to the real control, which is docked to fill the proxy with no
 * padding or margin. After that, setting Text or OverrideFormName also forwards the value to the
 * real control.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using HelpSystem;
using NetLoc;
using Paratext.SubsystemInterfaces;

namespace Paratext.Base.Help
{
	public class HelpBoxControlProxy : UserControl, IHelpBoxControl
	{
		/// <summary>
		/// Null until OnCreateControl runs outside a designer, so the Text and OverrideFormName
		/// setters only store values set before then.
		/// </summary>
		private IHelpBoxControl iHelpBoxControl = null;
		private string overrideFormName = "";

		[Browsable(true)]
		[DefaultValue(true)]
		public bool AllowResizeGuidedForm { get; set; } = true;

		public HelpBoxControlProxy()
		{
			Padding = new Padding(0);
			Margin = new Padding(0);
			Text = "";
		}

		public bool Hidden { get; set; }

		[Browsable(false)]
		[DefaultValue("")]
		public string OverrideFormName
		{
			get { return overrideFormName; }
			set
			{
				overrideFormName = value;
				if (iHelpBoxControl != null)
					iHelpBoxControl.OverrideFormName = overrideFormName;
			}
		}

		[Browsable(true)]
		[DefaultValue(false)]
		public bool PollVisibility { get; set; }

		[Localize]
		[Browsable(true)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Editor("System.ComponentModel.Design.MultilineStringEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(UITypeEditor))]
		public override string Text
		{
			get { return base.Text; }
			set
			{
				base.Text = value;
				if (iHelpBoxControl != null)
					iHelpBoxControl.Text = value;
			}
		}

		private bool ReallyInDesignMode
		{
			get
			{
				// Any one of the three checks counts as design time, so no real help box is
				// created inside a designer.
				return DesignMode || GetService(typeof(System.ComponentModel.Design.IDesignerHost)) != null ||
					LicenseManager.UsageMode == LicenseUsageMode.Designtime;
			}
		}

		protected override void OnCreateControl()
		{
			base.OnCreateControl();
			if (ReallyInDesignMode)
				return;
			var hb = HelpSystemAccess.CreateHelpBoxControl();
			iHelpBoxControl = hb;
			// The cast requires that the created help box is a UserControl; anything else throws
			// InvalidCastException here.
			var uc = (UserControl)hb;
			uc.Dock = DockStyle.Fill;
			uc.Padding = new Padding(0);
			uc.Margin = new Padding(0);
			uc.Font = Font;
			uc.Text = Text;
			uc.BorderStyle = BorderStyle;
			// AllowResizeGuidedForm, Hidden and PollVisibility are copied only at this point, so
			// changing them on the proxy afterwards does not reach the real control.
			iHelpBoxControl.AllowResizeGuidedForm = AllowResizeGuidedForm;
			iHelpBoxControl.Hidden = Hidden;
			iHelpBoxControl.OverrideFormName = OverrideFormName;
			iHelpBoxControl.PollVisibility = PollVisibility;
			Controls.Add(uc);
		}
	}
}
