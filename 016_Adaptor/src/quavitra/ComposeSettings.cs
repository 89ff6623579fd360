using System.Drawing;

namespace quavitra
{
	/// <summary>
	/// Colours and font an editor starts new content with, and whether composing with them is switched on.
	/// </summary>
	public class ComposeSettings
	{
		public ComposeSettings(Adaptor.IHtmlEditorAdaptor editor)
		{
			Editor = editor;
		}

		public Adaptor.IHtmlEditorAdaptor Editor { get; }

		public bool Enabled { get; set; }

		public Color BackColor { get; set; } = Color.White;

		public Color ForeColor { get; set; } = Color.Black;

		public Font DefaultFont { get; set; }
	}
}
