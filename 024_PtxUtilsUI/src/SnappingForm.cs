using System.Windows.Forms;
using PtxUtils.UI.Winforms;

namespace PtxUtils.UI
{
	/// <summary>
	/// This class adds the capability for a form to have it's bottom and right edge to snap to the bottom and
	/// right edge of another form. This is to be used in Reference1Forms and Reference2Forms.
	/// </summary>
	public class SnappingForm : ProtectedForm
	{
		private readonly SnappingFormHelper snappingHelper;

		protected SnappingForm()
		{
			snappingHelper = new SnappingFormHelper(this, true);
		}

		protected override void WndProc(ref Message m)
		{
			// The helper sees each message first and gets it by ref, so it can change it before
			// default processing.
			snappingHelper.HandleWndProc(ref m);
			base.WndProc(ref m);
		}
	}
}
