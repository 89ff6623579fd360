using System;
using PtxUtils.Progress;

namespace CBUtilities
{
	/// <summary>
	/// An error in a Concordance Builder or Names Index Tool job whose message is shown to the user.
	/// </summary>
	public class CBException : Exception
	{
		public CBException(string message) : base(message)
		{
		}

		public CBException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}

	/// <summary>
	/// Thrown when the user cancels a long job.
	/// </summary>
	public class CBCancelledException : CBException
	{
		public CBCancelledException() : base("The operation was cancelled.")
		{
		}

		/// <summary>
		/// Throws when the user has cancelled the running progress session.
		/// </summary>
		public static void CheckCancel()
		{
			if (Progress.Mgr.Cancelled)
				throw new CBCancelledException();
		}
	}
}
