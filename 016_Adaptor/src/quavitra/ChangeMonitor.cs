using System.Runtime.InteropServices;

namespace quavitra
{
	/// <summary>
	/// Notifies the editor when there are text content changes.
	/// managed version of NSIHTMLChangeSink
	/// </summary>
	[ComVisible(true)]
	public class ChangeMonitor : IHTMLChangeSink
	{
		private Adaptor.IHtmlEditorAdaptor mHtmlEditor;
		public ChangeMonitor(Adaptor.IHtmlEditorAdaptor he)
		{
			mHtmlEditor = he;
		}

		#region IHTMLChangeSink Members
		public void Notify()
		{
			// Every change notification is passed straight on to the editor, with no filtering or
			// batching.
			mHtmlEditor.InvokeContentChanged();
		}
		#endregion
	}
}
