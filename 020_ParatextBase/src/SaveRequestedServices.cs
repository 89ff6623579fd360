/*
 * Decides whether a control's pending changes are saved, first from the control's own auto flags
 * and otherwise by asking the user a Yes/No/Cancel question titled with the project name.
 */
using System.Windows.Forms;
using NetLoc;
using Paratext.Data;

namespace Paratext.Base
{
	/// <summary>Asks whether the changes of an <see cref="ISaveRequested"/> control are to be saved.</summary>
	public static class SaveRequestedServices
	{
		public enum SaveRequestedResult
		{
			Save,
			DoNotSave,
			Cancel
		}

		public static SaveRequestedResult HandleSaveRequested(ISaveRequested control, ScrText scrText)
		{
			// AutoSaveChanges is checked before AutoDoNotSaveChanges, so the changes are saved
			// when both are set.
			if (control.AutoSaveChanges)
				return SaveRequestedResult.Save;
			if (control.AutoDoNotSaveChanges)
				return SaveRequestedResult.DoNotSave;
			string message = string.Format(Localizer.Str("SaveRequestedServices_1", "{0}: Save changes?"),
				control.SaveRequestedMessageSubject);
			switch (MessageBox.Show(message, scrText.Name, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question))
			{
				case DialogResult.Yes:
					return SaveRequestedResult.Save;
				case DialogResult.No:
					return SaveRequestedResult.DoNotSave;
				// Closing the box any other way counts as Cancel.
				default:
					return SaveRequestedResult.Cancel;
			}
		}
	}
}
