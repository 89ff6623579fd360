using HelpSystem;
using PtxUtils;
using Paratext.SubsystemInterfaces;
using PtxUtils.Progress;
using System;
using System.Data.SqlClient;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using System.Xml.Serialization;
using NetLoc;
using PtxUtils.UI;
using PtxUtils.UI.Winforms;

namespace HelpSystem.Internal
{
    /// <summary>
    /// Wraps a Button or ToolStripButton so a click toggles the dialog guide, or opens a help
    /// browser when Shift alone is held; any other component type throws.
    /// </summary>
    internal sealed class HelpButtonAdapter : IHelpGuideButtonAdapter
    {
        #region Member Variables

        private readonly IComponent adaptedButton;

        private GuideForm guideForm;
        private IHelpBrowserWindow helpForm;
        private Form owningForm;
        private string owningFormName;
        private bool updateStateOnClose;
        private readonly ToolTip toolTips = new ToolTip();

        #endregion Member Variables

        public HelpButtonAdapter(IComponent adaptedButton, bool updateStateOnClose=false)
        {
            this.adaptedButton = adaptedButton;
            this.updateStateOnClose = updateStateOnClose;

            switch (this.adaptedButton)
            {
                case Button b:
						// A Button can initialize from its own handle; a ToolStripButton has no
						// handle, so it waits for an owner instead.
						b.HandleCreated += (s, a) => Initialize(); // Initialize once we know the parent HWND is created.
					b.Click += Button_Click;
                    break;

                case ToolStripButton tsb:
						tsb.OwnerChanged += TsButton_OwnerChanged;
                    tsb.Click += Button_Click;
                    break;

                default:
                    throw new InvalidOperationException("Unexpected adapted component");
            }
            // Sets the tooltip before any guide is open, so it starts as "Show guide".
            UpdateToolTip();

        }

		private static bool ReallyInDesignMode
		{
			get
			{
				return LicenseManager.UsageMode == LicenseUsageMode.Designtime;
			}
		}

		/// <summary>
		/// A ToolStripButton resolves through its Owner, which is null until the button is placed
		/// on a strip.
		/// </summary>
		private Control AdaptedControl => adaptedButton switch
        {
            Button b => b,
            ToolStripButton tsb => tsb.Owner,
            _ => throw new InvalidOperationException("Unexpected adapted component")
        };

		/// <summary>
		/// Normally the form name is obtained by finding the nearest ancestor form of the button. However,
		/// buttons in the corners of composite UIs need to set this explicitly.
		/// </summary>
		public string OverrideFormName
		{
			set
			{
                // Skipping an unchanged name avoids needlessly closing and reopening an open
                // guide.
                if (owningFormName == value)
					return;
				owningFormName = value;

				if (guideForm != null)
				{
					// If we are open, close and reopen the guide to get the guide with the new name.
					ProgressUtils.InvokeLaterOnIdle(() => { // give the tab panels a chance to get into position.
						// The first call closes the current guide and the second opens the one for
						// the new name. Close raises FormClosed, which clears guideForm, so the
						// second call takes the open branch.
						ToggleGuide();
						ToggleGuide();
					});
				}
			}
		}

		private void TsButton_OwnerChanged(object sender, EventArgs e)
		{
			// Mono also raises this while the button is disposed and taken off its strip: no owner is left to initialize
			if (AdaptedControl == null)
				return;
			if (AdaptedControl.IsHandleCreated)
				Initialize();
			else // Initialize once we know the parent HWND is created.
				AdaptedControl.HandleCreated += (s, a) => Initialize();
		}

		private void Button_Click(object sender, EventArgs e)
		{
			// This is an exact match, so Shift combined with Ctrl or Alt still toggles the guide.
			bool shiftKeyDown = ControlExtensions.PortableModifierKeys == Keys.Shift;

			if (!shiftKeyDown) // show/hide guide
				ToggleGuide();
			else // Show help in a Help Browser form
				ShowHelpForm();
		}

		private void guideForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            guideForm = null;
			UpdateToolTip();

			// Only a close by the user is recorded as hidden; closes from other causes leave the
			// stored state as it is.
			if (updateStateOnClose)
			{
				if (e.CloseReason == CloseReason.UserClosing)
					// User closed the guide by clicking the X instead of waveaway.
					HelpBoxControl.SetGuideHidden(owningFormName, true);
			}
        }

        private void Initialize()
        {
			// Skipped in the designer so that no theme or help-system lookups run at design time.
			if (ReallyInDesignMode)
				return;

			// Set the info icon.
			var themeExtender = DependencyLookup.Get<IThemeExtender>();
			if (themeExtender != null)
			{
				themeExtender.SetThemeForeColor(adaptedButton, "text_normal");
				themeExtender.SetThemeImage(adaptedButton, "info");
				themeExtender.EndInit();
			}

			// Determine the parent form name.
			owningForm = AdaptedControl.FindForm();
			// An explicit OverrideFormName wins; the form's type name is only a fallback.
			if (string.IsNullOrEmpty(owningFormName))
                owningFormName = owningForm?.GetType().Name;

            // If there is a guide for owningFormName, open it.
            if (!HelpSystemAccess.IsGuideHidden(owningFormName) &&
                HelpSystemAccess.HelpManagerInternal.FindGuide(owningFormName) != null)
                ToggleGuide();
        }

        private void ShowHelpForm()
        {
            // Only one help browser per button; the handler below clears the field so a later
            // Shift-click can open a new one.
            if (helpForm != null)
                return;

            helpForm = HelpSystemAccess.CreateAndShowHelp("", "", // empty link and tags
				owningForm, owningFormName); 
			helpForm.WindowClosed += () => helpForm = null;
        }

		private void ToggleGuide()
        {
            if (guideForm != null)
            {
                guideForm.Close(); // hide/close the help panels
				HelpBoxControl.SetGuideHidden(owningFormName, true);
            }
            else
            {
                // With no guide for this name, an alert is shown and nothing is opened or marked
                // as shown.
                if (HelpSystemAccess.HelpManagerInternal.FindGuide(owningFormName) == null)
                {
                    Alert.Show(owningForm, Localizer.Str("HelpButtonAdapter_1", "Guide has not been created."),
	                    Localizer.Str("HelpButtonAdapter_2", "Paratext"));
					return;
                }
				guideForm = new GuideForm(owningForm, owningFormName, allowResizeGuidedForm: true);
				guideForm.FormClosed += guideForm_FormClosed;
				guideForm.Show(owningForm);
				HelpBoxControl.SetGuideHidden(owningFormName, false);

				UpdateToolTip();
			}
        }

        private void UpdateToolTip()
        {
            string tip = guideForm == null ? Localizer.Str("HelpButtonAdapter_3", "Show guide") : Localizer.Str("HelpButtonAdapter_4", "Hide guide");

			switch (adaptedButton)
			{
				case Button b:
					toolTips.SetToolTip(b, tip);
					break;

				case ToolStripButton tsb:
					tsb.ToolTipText = tip;
					break;

				default:
					throw new InvalidOperationException("Unexpected adapted component");
			}
		}
    }
}
