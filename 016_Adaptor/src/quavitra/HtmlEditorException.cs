/*
 * Declares a serializable ApplicationException subclass that only carries a message.
 */
using System;

namespace quavitra
{
	[Serializable]
	public class HtmlEditorException : System.ApplicationException
	{
		public HtmlEditorException(string message)
			: base(message)
		{
		}
	}
}
