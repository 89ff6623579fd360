using System.Windows.Forms;
using Gecko;
using Gecko.DOM;
namespace Adaptor
{
	/// <summary>
	/// On linux, if you raise the ContextMenu event, any control can handle it first
	/// After that, it defaults back to the current control to handle.
	/// This structure is pushed into the BeginInvoke call when it get the event on linux
	/// </summary>
	internal class DelayedLinuxContextMenuEvent
	{
		private AdaptorHTMLEventObj _adaptor;
		private DomMouseEventArgs _arg;
		private DoEvent _method;

		public delegate void DoEvent(AdaptorHTMLEventObj adaptor, DomEventArgs arg);
		/// <summary>
		/// Captures the event object, the mouse arguments and the handler so they can be run later
		/// as one unit through BeginInvoke.
		/// </summary>
		public DelayedLinuxContextMenuEvent(AdaptorHTMLEventObj adaptor, DomMouseEventArgs arg, DoEvent method)
		{
			_adaptor = adaptor;
			_arg = arg;
			_method = method;
		}

		public void Run()
		{
			_method(_adaptor, _arg);
		}
	}
}
