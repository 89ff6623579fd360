using System;

namespace Paratext.PluginInterfaces
{
	/// <summary>
	/// An error of a plug-in's use of the host (bad argument, wrong state, object from another source); the
	/// host's own error is the inner exception.
	/// </summary>
	public class ParatextPluginException : Exception
	{
		public ParatextPluginException(Exception innerException)
			: base(innerException?.Message, innerException)
		{
		}
	}
}
