using System;

namespace Paratext.Base
{
	/// <summary>Raised when the text shown cannot be edited because someone else holds its write lock.</summary>
	public class EditBlockedEventArgs : EventArgs
	{
	}
}
