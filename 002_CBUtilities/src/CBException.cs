using System;
using System.Windows.Forms;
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

		/// <summary>
		/// Shows the message of the error to the user.
		/// </summary>
		public virtual void ReportToUser()
		{
			MessageBox.Show(Message, CBGlobal.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Error);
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
		/// The user cancelled the job himself, so there is nothing to tell him.
		/// </summary>
		public override void ReportToUser()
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
