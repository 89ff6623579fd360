using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Adaptor;

namespace quavitra
{
	/// <summary>
	/// This is a text box for viewing and editing html in WinForms applications. This is an alternative
	/// to Microsoft's WebBrowser. It uses Firefox instead of IE's Trident. It can support several commands
	/// with respect to enabling an external spell checker to check the text in the box.
	/// Text can be arbitrary HTML.
	/// IMPORTANT, call Dispose() when you're done with this ComponentManager, otherwise the Hwnd from the browser
	/// is left around which causes Access Violations.
	/// </summary>
	/// <TargetFW>3.5</TargetFW>
	/// <TargetPlatform>WinForms</TargetPlatform>
	public class HtmlEditableTextBox : HtmlEditorAdaptor
	{
		/// <summary>
		/// These sizes are used until UpdateSize first measures the content.
		/// </summary>
		private int preferredHeight = 20;
		private int preferredWidth = 30;

		public HtmlEditableTextBox()
			: base()
		{
		}

		public override Size GetPreferredSize(Size proposedSize)
		{
			return new Size(preferredWidth, preferredHeight);
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
			//it would be really beneficial if we had methods to measure
			//an element below (just as you can measure a string) so we
			//could get the actual preferred size rather than doing this
			if (AutoSize)
			{
				// The size is measured now and again once, on the next "resized" message. The
				// listener removes itself so it runs only once.
				Perform(UpdateSize);
				Perform(() => AddMessageEventListener("resized",
					(s) => { UpdateSize(); RemoveMessageEventListener("resized"); }));
			}
		}

		private void UpdateSize()
		{
			if (HtmlDocument2 == null || HtmlDocument2.GetBody() == null)
				return;
			var maxWidth = 0;
			foreach (var div in HtmlDocument2.GetAll("//div").OfType<IHTMLElement>())
			{
				if (div.offsetWidth > maxWidth)
					maxWidth = div.offsetWidth;
			}
			// The width is the widest div plus 6 pixels, and the height is the body height plus 20
			// pixels.
			maxWidth = maxWidth + 6;//padding
			preferredHeight = HtmlDocument2.GetBody().offsetHeight + 20;
			preferredWidth = maxWidth;
			// Layout is only asked for when the size has changed, which keeps it from repeating
			// when nothing has moved.
			if (Width != preferredWidth || Height != preferredHeight)
			{
				//really I need something here which says "finished, my best size guess was XXX"
				//but I can't figure out when all the plumbing has been finished.
				PerformLayout();
			}
		}
	}
}
