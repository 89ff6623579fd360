/*
 * Mouse-wheel event object that sets its event type and records the wheel delta given to it.
 */
namespace Adaptor
{
	public class AdaptorHtmlEventObj4 : AdaptorHTMLEventObj, quavitra.IHTMLEventObj4
	{
		public AdaptorHtmlEventObj4(int wheelDelta)
		{
			EventType = "mousewheel";
			this.wheelDelta = wheelDelta;
		}

		public int wheelDelta { get; protected set; }
	}
}
