// Stand-in for the outside scripture controls library: the book/chapter/verse picker hosted in a tool strip.
using System.Windows.Forms;

namespace SIL.Windows.Forms.Scripture
{
	public class ToolStripVerseControl : ToolStripControlHost
	{
		public ToolStripVerseControl() : base(new VerseControl())
		{
		}

		public VerseControl VerseControl => (VerseControl)Control;
	}
}
