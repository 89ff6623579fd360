namespace Paratext.Base.ParatextWindows
{
	/// <summary>
	/// All windows (forms) can implement additional interfaces to facilitate closing.<br/>
	/// Some examples may be handling of Undo, handling of cached changes.<br/>
	/// </summary>
	public interface IParatextWindowCloseExtensions
	{
		/// <summary>
		/// If the Form is not ready to close (such as a Find Usfm Search still running), call 
		/// CompleteNotReadyToCloseProcessing() when the form is actually ready to close.
		/// </summary>
		int IssueCount { get; }

		/// <summary>
		/// Called only when IssueCount has returned a non zero value AND the user asked to close the window and complete the
		/// actions. Normally this should start a backgroundworker, subscribe to events, or whatever asynchronous work this
		/// window has to do, that will require ParatextWindow to ask if it is ready to close again.
		/// </summary>
		void CompleteNotReadyToCloseProcessing();


	}
}
