namespace Paratext.Base
{
	/// <summary>
	/// A control (UserControls derived class or other) that implements this interface has user provided data that can
	/// be saved. The control wants the following prompt to appear:<br/>
	/// "[some prompt to save stuff] Save changes?"<br/>
	/// Use this when the control wants to save more data other than the base form (plugin) controlling the save prompt.
	/// For base reference forms that implement IPluginFormClosingRequested, use this when the form has controls that
	/// are prompted that it has unsaved data, other than the the base form controlling the dialog prompt.
	/// This interface is also useful for data entry controls of plugins, that do not implement IPluginFormClosingRequested.
	/// Normally the form where the controls exist will detect if the control needs saving. This technique is only needed
	/// for controls before the form is displayed, or to add additional save reasons.
	/// </summary>
	public interface ISaveRequested
	{
		/// <summary>
		/// If the user changes something, return true if changes should be saved without prompting the user.
		/// If the user has not changed anything, return false so no prompt happens.
		/// </summary>
		bool AutoSaveChanges { get; }

		/// <summary>
		/// If the user changes something, return true if changes should not be saved without prompting the user.
		/// Useful caching that never needs saving.
		/// </summary>
		bool AutoDoNotSaveChanges { get; }

		/// <summary>
		/// For display in the save requested prompt, a short phrase that identifies the data that can be saved, such as
		/// "Project Comments". <br />
		/// NOTE: Please use caching, because this property might be accessed often (for each form this control is on).
		/// </summary>
		string SaveRequestedMessageSubject { get; }
	}
}
