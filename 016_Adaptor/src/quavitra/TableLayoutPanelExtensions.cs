using System.Linq;
using System.Windows.Forms;

namespace quavitra
{
	public static class TableLayoutPanelExtensions
	{
		/// <summary>
		/// Reduce flicker by suspending the layout of a tableLayoutPanel until all of its
		/// html-based controls are ready, as suggested by
		/// https://stackoverflow.com/questions/12260060/tablelayoutpanel-auto-size-behavior.
		/// </summary>
		/// <param name="tableLayoutPanel">TableLayoutPanel containing html-based controls that are being made to not flicker</param>
		public static void ReduceFlickerCausedByHtmlBasedControls(this TableLayoutPanel tableLayoutPanel)
		{
			var numberOfHtmlBasedControlNotYetReady = 0;
			foreach (var htmlControl in tableLayoutPanel.Controls.OfType<HtmlBaseControl>())
			{
				// Each control adds one SuspendLayout and its ready event undoes one; only when
				// the shared counter reaches zero are the panel and its form laid out. A panel
				// without such controls is never suspended.
				htmlControl.AfterControlReady += (sender, args) =>
				{
					tableLayoutPanel.ResumeLayout();
					if (--numberOfHtmlBasedControlNotYetReady != 0)
						return;
					tableLayoutPanel.PerformLayout();
					var owningForm = tableLayoutPanel.FindForm();
					owningForm?.PerformLayout();
				};
				tableLayoutPanel.SuspendLayout();
				numberOfHtmlBasedControlNotYetReady++;
			}
		}
	}
}
