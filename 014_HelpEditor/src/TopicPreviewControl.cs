/*
 * Shows a help topic as HTML inside an embedded HTML editor that is not in design mode. The
 * constructor loads a page built from an empty help item. Setting HelpItemToShow later replaces
 * only that page's body, so the page is loaded once and reused. Every navigation is cancelled:
 * "link:" targets are raised through HelpLinkClicked, and all others go to the help manager. When
 * loading completes, scripts are preloaded and the user's saved zoom is applied.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using HelpEditor.Properties;
using HelpSystem.Internal;
using HelpSystem.Properties;
using Paratext.InternalShared;
using Paratext.SubsystemInterfaces;
using quavitra;

namespace HelpEditor
{
	/// <summary>
	/// Control for displaying a preview of a topic in the Help Editor window
	/// </summary>
	internal class TopicPreviewControl : UserControl
	{
		/// <summary>
		/// Builds the topic HTML and handles non-link navigation; it is assigned only in the
		/// constructor.
		/// </summary>
		readonly HelpManagerBase helpManager;
		private IContainer components;
		private HtmlEditorAdaptor htmlEditor;

		/// <summary>
		/// Raised when a help link is clicked
		/// </summary>
		public event Action<IHelpItem> HelpLinkClicked;

		#region Constructor and Dispose
		/// <summary>
		/// Instantiates a new TopicPreviewControl
		/// </summary>
		public TopicPreviewControl(HelpManagerBase helpManager)
		{
			InitializeComponent();
			this.helpManager = helpManager;
			HtmlZoomHelper.Setup(htmlEditor);
			// Renders a placeholder topic so that a document with a body exists before
			// HelpItemToShow writes into it.
			var emptyHtml = helpManager.HelpXmlToBrowserHtml(helpManager.HelpItemsToXml(
				new[] { helpManager.CreateHelpItem(null, null) }, true, false,
				helpManager.HelpItemToXmlWriterWithFallback, false), "", false, true, true);
			htmlEditor.LoadDocument(emptyHtml);
			// The HTML isn't loaded until the browsers ReadyStateChanged event is called.
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}
		#endregion

		/// <summary>
		/// Gets or sets the content to be displayed in this control from the specified help information
		/// </summary>
		public IHelpItem HelpItemToShow
		{
			set
			{
				// Unlike the placeholder, this passes the item's TranslationLink and true as the
				// fifth HelpItemsToXml argument.
				var html = helpManager.HelpXmlToBrowserHtml(helpManager.HelpItemsToXml(new[] { value }, true, false,
					helpManager.HelpItemToXmlWriterWithFallback, true), 
					value.TranslationLink, false, false, true);
				htmlEditor.Perform(() => htmlEditor.HtmlDocument2.GetBody().innerHTML = html);
			}
		}

		private void htmlEditor_BeforeNavigate(object s, BeforeNavigateEventArgs e)
		{
			e.Cancel = true; // All handled by the HelpManager
			if (e.Target.StartsWith("link:", StringComparison.Ordinal))
			{
				// Takes the text after "/" in the target. For example, "link:a/b" becomes "a/b",
				// which splits to "b". That value is looked up among English items.
				var item = helpManager.FindHelpItemByLink(e.Target.Substring(5).Split('/')[1], "en", true);
				HelpLinkClicked?.Invoke(item);
				return;
			}
			// The handler gets the already-cancelled event arguments.
			helpManager.HandleBrowserNavigate(this, htmlEditor, e, null);

		}

		private void htmlEditor_ReadyStateChanged(object sender, ReadyStateChangedEventArgs e)
		{
			// Runs on each completed load, so the zoom setting is reapplied every time.
			if (e.ReadyState == "complete")
			{
				htmlEditor.PreloadJavascript(JavascriptUtils.UsfmUtils);
				// Set the zoom percentage to the user's chosen zoom level (if different)
				htmlEditor.HtmlDocument2.GetBody().style.SetAttribute("zoom",
					HelpSystem.Properties.Settings.Default.Zoom.ToString(CultureInfo.InvariantCulture), 0);
			}
		}

		private void htmlEditor_HtmlEvent(object s, HtmlEventArgs e)
		{
			// Ctrl+Shift+Right click
			if (e.Event.EventType == "contextmenu" && e.Event.ShiftKey)
				HelpBrowserForm.ShowOpenInBrowserMenu(htmlEditor);
		}

		#region Component Designer generated code
		private void InitializeComponent()
		{
			this.htmlEditor = new HtmlEditorAdaptor();
			this.SuspendLayout();
			// 
			// htmlEditor
			// 
			this.htmlEditor.AcceptsReturn = false;
			this.htmlEditor.AcceptsTab = false;
			this.htmlEditor.AlwaysCancelDefaultNavigation = false;
			this.htmlEditor.BackColor = Color.White;
			this.htmlEditor.ChangeCookie = 0u;
			this.htmlEditor.ContentType = "text/html";
			this.htmlEditor.CurrentElement = null;
			this.htmlEditor.DefaultPreamble = EncodingType.Default;
			this.htmlEditor.Dock = DockStyle.Fill;
			this.htmlEditor.DocumentEncoding = EncodingType.Default;
			this.htmlEditor.IsActivationEnabled = true;
			this.htmlEditor.IsActiveContentEnabled = true;
			this.htmlEditor.IsAutoCompleteEnabled = false;
			this.htmlEditor.IsContextMenuEnabled = false;
			this.htmlEditor.IsDesignMode = false;
			this.htmlEditor.IsDivOnEnter = false;
			this.htmlEditor.IsScrollBarShown = true;
			this.htmlEditor.Location = new Point(0, 0);
			this.htmlEditor.MultiLineTextWraps = false;
			this.htmlEditor.Name = "htmlEditor";
			this.htmlEditor.NeedsActivation = false;
			this.htmlEditor.OpenLinksInNewWindow = false;
			this.htmlEditor.OptionKeyPath = null;
			this.htmlEditor.SelectionAlignment = HorizontalAlignment.Left;
			this.htmlEditor.SelectionBackColor = Color.Empty;
			this.htmlEditor.SelectionBullets = false;
			this.htmlEditor.SelectionFont = null;
			this.htmlEditor.SelectionForeColor = Color.Empty;
			this.htmlEditor.SelectionNumbering = false;
			this.htmlEditor.Size = new Size(374, 324);
			this.htmlEditor.TabIndex = 0;
			this.htmlEditor.WhiteSpacePreWrap = false;
			this.htmlEditor.Zoom = 1d;
			this.htmlEditor.ReadyStateChanged += new ReadyStateChangedHandler(this.htmlEditor_ReadyStateChanged);
			this.htmlEditor.HtmlEvent += new HtmlEventHandler(this.htmlEditor_HtmlEvent);
			this.htmlEditor.BeforeNavigate += new BeforeNavigateEventHandler(this.htmlEditor_BeforeNavigate);
			// 
			// TopicPreviewControl
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.htmlEditor);
			this.Name = "TopicPreviewControl";
			this.Size = new Size(374, 324);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
