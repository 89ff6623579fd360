using System;
using System.Windows.Forms;
using Paratext.Data;

namespace Paratext.Base.CommonForms
{
	/// <summary>
	/// Interface to a simple dialog for entering text
	/// </summary>
	public interface IInputBoxForm : IDisposable
	{
		/// <summary>
		/// Rule to determine the validity of what is in the textbox
		/// </summary>
		Func<string, string> Validator { set; }

		/// <summary>
		/// Title text of the dialog
		/// </summary>
		string Text { set; }

		/// <summary>
		/// Prompt text above the textbox
		/// </summary>
		string PromptText { set; }

		/// <summary>
		/// Contents of the textbox
		/// </summary>
		string FieldText { get; set; }

		/// <summary>
		/// A class to hold different behaviors of the dialog
		/// </summary>
		InputBoxOptions Options { set; }

		/// <summary>
		/// Optional. Scripture text associated with the dialog
		/// </summary>
		ScrText ScrText { set; }

		///<summary>
		/// Shows the dialog box, returning when the box is dismissed
		///</summary>
		DialogResult ShowDialog(IWin32Window f);

		/// <summary>
		/// Sets input focus to the dialog
		/// </summary>
		bool Focus();

		/// <summary>
		/// Raised when the dialog is shown
		/// </summary>
		event EventHandler Shown;
	}
}
