using System;
namespace Paratext.Base.ScriptureEditor
{
	/// <summary>
	/// Event arguments that supply additional options when a Focus Notify is
	/// fired.
	/// </summary>
	public class FocusNotifyEventArgs : EventArgs
	{
		/// <summary>
		/// True if the control gaining focus is an Edit Window or dictionary
		/// editing view where changes can be made.  If false, then the new
		/// control may be used for navigation or viewing only.
		/// </summary>
		public readonly bool IsEditActivity;
		/// <summary>
		/// Indicates whether permissions which determine whether the control
		/// can gain focus should be checked (not checked for
		/// programmatic/internal use).
		/// </summary>
		public bool ValidatePermissions;
		/// <summary>
		/// Indicates whether checking locking is required for the control to
		/// gain focus (not checked for programmatic/internal use).
		/// </summary>
		public bool ValidateLocking;
		/// <summary>
		/// Indicates whether the control gaining focus is blocked and cannot be
		/// set as current.
		/// </summary>
		public bool FocusBlocked;
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="isEditActivity">True when this instance is created for
		/// <see cref="IsEditActivity"/></param>
		public FocusNotifyEventArgs(bool isEditActivity)
		{
			// IsEditActivity is readonly, so it can only be set here and stays fixed for the whole
			// notification. The other three flags are left false, so no permission or lock checks
			// happen unless the caller sets them. FocusBlocked stays writable so handlers can
			// report a refused focus change back.
			IsEditActivity = isEditActivity;
		}
	}
}
