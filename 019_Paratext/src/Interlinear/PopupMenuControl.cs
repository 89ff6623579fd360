/*
 * Shows a cached drop-down popup that renders XML through an XSLT-driven display control, and
 * reports navigation clicks and closing through events. Show builds the popup on first use, or
 * only updates its zoom, then loads the XML; setting Css disposes the popup so the next Show
 * rebuilds it with the new style. On opening, the control gets focus and an element with id
 * "inputbox" is selected if present, and GetInputBoxValue reads that element back. If the project
 * has autocorrect, the class registers as the editor's edit designer and corrects text on Space
 * key-down and after keypresses.
 */
using System;
using System.Drawing;
using System.Linq;
using Paratext.Base;
using Paratext.Base.AutoCorrect;
using Paratext.Base.Keyboarding;
using Paratext.Base.ScriptureEditor;
using Paratext.FormattedEditor;
using PtxUtils;
using PtxUtils.Progress;
using Paratext.Data;
using quavitra;
using HtmlUtilities = Paratext.FormattedEditor.HtmlUtilities;
using WebControl=System.Windows.Forms.Control;


namespace Paratext.Interlinear
{
	/// <summary>
	/// PopupMenuControl class
	/// Implements a popup menu that will display either a result child, or an edit
	/// box child based on the innerHTML contents of the element clicked in where
	/// event handles the click.
	/// </summary>
	class PopupMenuControl : IDisposable, IHTMLEditDesigner
	{
		public event BeforeNavigateEventHandler BeforeNavigate;
		public event EventHandler PopupClosed;

		private const int minScaledWidth = 160;
		private const int enterButtonWidth = 80;
		private const int xmlDisplayControlMinWidth = 240;
		private const int xmlDisplayControlMinHeight = 400;
		private SpecialToolStripDropDown popup;
		private string css;
		private readonly string xslt;
		private readonly string imagePath;
		private readonly ScrText scrText;
		private XmlDisplayControl popupXmlDisplayControl;
		private double popupZoom;

		public PopupMenuControl(string css, string xslt, string imagePath,
			ScrText scrText)
		{
			this.css = css;
			this.xslt = xslt;
			this.imagePath = imagePath;
			this.scrText = scrText;
		}

		public void Show(Point location, string xml, double zoom)
		{
			CreatePopup(zoom);
			popupXmlDisplayControl.Xml = xml;
			popup.Show(location);
		}

		public void Close()
		{
			// Close and GetInputBoxValue need a prior Show, since the popup and display control
			// are null until CreatePopup runs.
			popup.Close();
		}

		public string GetInputBoxValue()
		{
			var inputBox = (IHTMLInputElement)
				popupXmlDisplayControl.HtmlEditor.DocumentHTML.GetElementByID("inputbox");
			return inputBox.value ?? "";
		}

		/// <summary>
		/// Dispose cached resources.
		/// </summary>
		public void Dispose()
		{
			// Clearing the field lets Dispose run more than once and makes the next Show build a
			// fresh popup.
			if (popup != null)
				popup.Dispose();
			popup = null;
		}

		/// <summary>
		/// Changing the cascading style sheet disposes the cached popup menu...
		/// forcing it to be reconstructed if it is shown.
		/// </summary>
		public string Css
		{
			set
			{
				Dispose();
				css = value;
			}
		}

		#region Event Handlers:  popupHtmlEditor_BeforeNavigate, popup_Opened, popup_Closed

		private void popupHtmlEditor_BeforeNavigate(object s, BeforeNavigateEventArgs e)
		{
			if (BeforeNavigate != null)
				BeforeNavigate(this, e);
		}

		private void popup_Opened(object sender, EventArgs e)
		{
			popupXmlDisplayControl.Perform(delegate
			{
				popupXmlDisplayControl.Focus(); // Necessary!
				var inputBox = popupXmlDisplayControl.HtmlEditor.DocumentHTML.GetElementByID("inputbox")
					as IHTMLInputElement;
				popupXmlDisplayControl.Focus();
				if (inputBox != null)
					inputBox.select();
			});
		}

		private void popup_Closed(object sender, System.Windows.Forms.ToolStripDropDownClosedEventArgs e)
		{
			if (PopupClosed != null)
				PopupClosed(this, EventArgs.Empty);
		}

		#endregion Event Handlers:  popupHtmlEditor_BeforeNavigate, popup_Opened, popup_Closed
		private class SpecialToolStripDropDown : System.Windows.Forms.ToolStripDropDown
		{
			protected override bool ProcessDialogKey(System.Windows.Forms.Keys keyData)
			{
				// Home/End would otherwise close the popup without the keys being processed
				if (new[] {System.Windows.Forms.Keys.Home, System.Windows.Forms.Keys.End}.Contains(keyData) ||
					(keyData & System.Windows.Forms.Keys.Alt) == System.Windows.Forms.Keys.Alt)
				{
					// Returning false keeps the drop-down from handling Home, End and Alt
					// combinations, so they reach the hosted control.
					return false;
				}
				return base.ProcessDialogKey(keyData);
			}
		}

		/// <summary>
		/// Popup logic:  if no cached popup, create
		/// </summary>
		private void CreatePopup(double zoom)
		{
			// Stored first because CalculatePopupWidth reads it; a cached popup only gets the new
			// zoom and keeps the size it was built with.
			popupZoom = zoom;
			if (popup != null)
			{
				popupXmlDisplayControl.Zoom = popupZoom;
				return;
			}

			popup = new SpecialToolStripDropDown();
			popup.Opened += popup_Opened;
			popup.Closed += popup_Closed;

			popupXmlDisplayControl = new Paratext.FormattedEditor.XmlDisplayControl();
			// Minimum and starting size share one width, so the control can't be shrunk below its
			// zoom-based width.
			popupXmlDisplayControl.MinimumSize = new Size(
				CalculatePopupWidth(), xmlDisplayControlMinHeight);
			popupXmlDisplayControl.Size = new Size(
				CalculatePopupWidth(), xmlDisplayControlMinHeight);
			popupXmlDisplayControl.IsContextMenuEnabled = false;
			popupXmlDisplayControl.Setup(css, xslt);
			popupXmlDisplayControl.HtmlEditor.BeforeNavigate += popupHtmlEditor_BeforeNavigate;
			// The image path is given to the XSLT as an absolute URI in the ImagePath parameter.
			popupXmlDisplayControl.XslParams["ImagePath"] = UriHelper.CreateUri(imagePath).AbsoluteUri;
			popupXmlDisplayControl.Zoom = popupZoom;
			AltXHandler.Handle(popupXmlDisplayControl);

			// The display control is hosted as the drop-down's only item.
			var host = new System.Windows.Forms.ToolStripControlHost(popupXmlDisplayControl);
			popup.Items.Add(host);

			// The project's keyboard is activated for the popup's editor each time the popup is
			// built.
			var kbh = KeyboardHelper.Create((WebControl)popupXmlDisplayControl.HtmlEditor, scrText);
			kbh.ActivateKeyboard();

			// The edit designer is registered only here, and only when the project has
			// autocorrect.
			if (scrText.AutoCorrect != null)
			{
				popupXmlDisplayControl.Perform(delegate {
					popupXmlDisplayControl.HtmlEditor.SetEditDesigner(this);
				});
			}
		}

		/// <summary>
		/// Width is minScaledWidth scaled by zoom plus enterButtonWidth, raised to at least
		/// xmlDisplayControlMinWidth and capped at three quarters of the primary monitor width.
		/// </summary>
		private int CalculatePopupWidth()
		{
			// At zoom 1.5: 160 × 1.5 + 80 = 320, above the 240 floor; on a 1920-pixel monitor the
			// cap is 1440, so 320 is used.
			int width = (int)(minScaledWidth * popupZoom) + enterButtonWidth;
			width = Math.Max(width, xmlDisplayControlMinWidth);
			int actualScreenWidth = (int)(System.Windows.Forms.SystemInformation.PrimaryMonitorSize.Width * 0.75);
			return Math.Min(width, actualScreenWidth);
		}

		#region Autocorrect

		// Always allow editing
		int IHTMLEditDesigner.PostHandleEvent(int inEvtDispId, IHTMLEventObj e) { return 1; }
		int IHTMLEditDesigner.TranslateAccelerator(int inEvtDispId, IHTMLEventObj e) { return 1; }

		/// <summary>
		/// Do autocorrect when the space key is pressed.
		/// </summary>
		int IHTMLEditDesigner.PreHandleEvent(int inEvtDispId, IHTMLEventObj e)
		{
			if (e.EventType == "keydown" && e.keyCode == (int)System.Windows.Forms.Keys.Space)
				ApplyCorrections();
			return 1;
		}

		/// <summary>
		/// Make sure autocorrect is applied after the text changes.
		/// </summary>
		int IHTMLEditDesigner.PostEditorEventNotify(int inEvtDispId, IHTMLEventObj e)
		{
			// Don't do it on character deletion
			if (e.EventType == "keypress" && e.keyCode != (int)System.Windows.Forms.Keys.Back)
				ProgressUtils.InvokeLaterOnUIThread(ApplyCorrections);
			return 1;
		}

		private void ApplyCorrections()
		{
			// A focused input box is corrected directly; otherwise correction works on the
			// document's current selection, fetched through a delegate.
			var inputBox = popupXmlDisplayControl.HtmlEditor.HtmlDocument2.GetActiveElement() as IHTMLInputElement;
			if (inputBox != null)
				AutoCorrectAdapterUI.Correct(scrText.AutoCorrect, inputBox);
			else
			{
				Func<IHTMLTxtRange> getSelection =
					() => HtmlUtilities.GetSelection(popupXmlDisplayControl.HtmlEditor.HtmlDocument2);
				AutoCorrectAdapterUI.Correct(scrText.AutoCorrect, getSelection);
			}
		}

		#endregion Autocorrect
	}
}
