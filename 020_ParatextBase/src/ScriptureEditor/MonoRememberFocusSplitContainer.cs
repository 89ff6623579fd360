using Adaptor;
using PtxUtils;
using System;
using System.Windows.Forms;

namespace Paratext.Base.ScriptureEditor
{
	/// <summary>
	/// Mono workaround to make the splitter remember which panel had focus
	/// </summary>
	/// <remarks>
	/// On Mono, when we refresh the the splitter, it always gives focus
	/// to panel 1.  This class remembers the last panel with focus and ensures
	/// that it is re-focused when the splitter is refreshed.
	/// </remarks>
	internal class MonoRememberFocusSplitContainer : PtxUtils.UI.Winforms.ProportionSplitContainer
	{
		/// <summary>
		/// Updated by GotFocus of either panel's HTML control, and by nested splitters passing
		/// focus up to this one.
		/// </summary>
		Control _lastFocusedControl;
		Control _panel1HtmlControl;
		Control _panel2HtmlControl;


		public void SetupFocusListeners()
		{
			// On .NET the base splitter already keeps focus, so no handlers are attached and none
			// need removing.
			if (Platform.IsDotNet)
				return; // MONO only

			// Find the HTML controls and set up the event handler to track which one has focus
			_panel1HtmlControl = FindHtmlControl(this.Panel1);
			// Either panel may hold no HTML editor; that side then stays null and is never
			// tracked.
			_panel2HtmlControl = FindHtmlControl(this.Panel2);

			if (_panel1HtmlControl != null)
				_panel1HtmlControl.GotFocus += HandleGotFocus;
			if (_panel2HtmlControl != null)
				_panel2HtmlControl.GotFocus += HandleGotFocus;
		}

		public void RemoveFocusListeners()
		{
			if (_panel1HtmlControl != null)
				_panel1HtmlControl.GotFocus -= HandleGotFocus;
			if (_panel2HtmlControl != null)
				_panel2HtmlControl.GotFocus -= HandleGotFocus;
		}

		private void HandleGotFocus(Object sender, EventArgs e)
		{
			if (IsDisposed)
				return;
			UpdateParentSplitPanel((Control)sender);
		}

		private void UpdateParentSplitPanel(Control focusedControl)
		{
			_lastFocusedControl = focusedControl;
			// A nested splitter sits inside a SplitterPanel, so its grandparent is the outer
			// splitter; passing the control up lets every enclosing splitter restore the same
			// inner control.
			if (this.Parent != null && this.Parent.Parent is MonoRememberFocusSplitContainer)
				((MonoRememberFocusSplitContainer)this.Parent.Parent).UpdateParentSplitPanel(focusedControl);
		}


		/// <summary>
		/// Normally, this method would be called when the splitter gained the focus.
		/// Since the splitter never gains the focus we use it to remember which panel
		/// had the focus and restore it.
		/// </summary>
		protected override void Select(bool directed, bool forward)
		{
			if (Platform.IsDotNet)
			{
				base.Select(directed, forward);
				return;
			}

			// Before any panel has had focus nothing is focused, and the base Select is not called
			// on Mono.
			if (_lastFocusedControl != null)
				_lastFocusedControl.Focus();
		}

		protected override void Dispose(bool disposing)
		{
			if (Platform.IsDotNet)
			{
				base.Dispose(disposing);
				return;
			}
			// Handlers are removed only on explicit disposal; the finalizer path must not touch
			// other managed controls.
			if (disposing)
				RemoveFocusListeners();
			base.Dispose(disposing);
		}

		private static Control FindHtmlControl(SplitterPanel panel)
		{
			IHtmlEditorAdaptor htmlAdaptor = null;
			foreach (Control control in panel.Controls)
			{
				// Only the first top-level child whose subtree holds an editor counts; later
				// editors in the panel are ignored.
				htmlAdaptor = FindChildHtmlEdtiorAdaptor(control);
				if (htmlAdaptor != null)
					break;
			}
			
			if (htmlAdaptor != null)
				return htmlAdaptor.Control;
			return null;
		}

		private static IHtmlEditorAdaptor FindChildHtmlEdtiorAdaptor(Control control)
		{
			// Depth-first search that returns the first adaptor found, checking the control itself
			// before its children.
			if (control is IHtmlEditorAdaptor)
				return (IHtmlEditorAdaptor)control;
			foreach (Control childControl in control.Controls)
			{
				IHtmlEditorAdaptor a = FindChildHtmlEdtiorAdaptor(childControl);
				if (a != null)
					return a;
			}
			return null;
		}

	}
}
