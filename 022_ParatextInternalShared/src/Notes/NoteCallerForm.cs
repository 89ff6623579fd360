/*
 * Shows a small fixed dialog with one text box, filled with the current caller, and OK and Cancel
 * buttons that close it with the matching result; CallerText returns the trimmed entry.
 */
using System.Windows.Forms;

namespace Paratext.InternalShared.Notes
{
	/// <summary>Asks for the caller of a note (+, -, or a character); CallerText is the answer.</summary>
	public class NoteCallerForm : Form
	{
		private readonly TextBox callerBox = new TextBox { Dock = DockStyle.Top };

		public NoteCallerForm(string caller)
		{
			Text = NetLoc.Localizer.Str("NoteCallerForm_1", "Note Caller");
			callerBox.Text = caller;
			var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
			var cancel = new Button { Text = NetLoc.Localizer.Str("NoteCallerForm_2", "Cancel"), DialogResult = DialogResult.Cancel, Dock = DockStyle.Bottom };
			// Both buttons dock to the bottom; cancel is added last, so it docks first at the very
			// bottom, with OK above it.
			Controls.Add(callerBox);
			Controls.Add(ok);
			Controls.Add(cancel);
			AcceptButton = ok;
			CancelButton = cancel;
			ClientSize = new System.Drawing.Size(240, 80);
			FormBorderStyle = FormBorderStyle.FixedDialog;
		}

		public string CallerText
		{
			// Trimming makes an entry of only spaces read back as an empty string.
			get { return callerBox.Text.Trim(); }
		}
	}
}
