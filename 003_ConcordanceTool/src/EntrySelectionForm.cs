using System.Drawing;
using System.Windows.Forms;
using CBUtilities;
using NetLoc;

namespace ConcordanceTool
{
	/// <summary>
	/// Lets the user select the phrase of a verse to index: the verse is shown with the given range selected, and
	/// SelStart/SelLen give the selection when the dialog closes with OK.
	/// </summary>
	public class EntrySelectionForm : Form
	{
		private readonly TextBox uiVerse;

		public EntrySelectionForm(TextSource textSource, string verse, Font font, int selStart, int selLen)
		{
			Text = Localizer.Str("EntrySelectionForm_1", "Select the phrase to index");
			Width = 480;
			Height = 220;
			StartPosition = FormStartPosition.CenterParent;
			MinimizeBox = MaximizeBox = ShowInTaskbar = false;
			uiVerse = new TextBox { Multiline = true, ReadOnly = true, HideSelection = false, Dock = DockStyle.Fill, Font = font,
				ScrollBars = ScrollBars.Vertical, Text = verse };
			uiVerse.Select(selStart, selLen);
			var uiOk = new Button { Text = Localizer.Str("EntrySelectionForm_OK", "OK"), DialogResult = DialogResult.OK, Dock = DockStyle.Right };
			var uiCancel = new Button { Text = Localizer.Str("EntrySelectionForm_Cancel", "Cancel"), DialogResult = DialogResult.Cancel, Dock = DockStyle.Right };
			var buttons = new Panel { Dock = DockStyle.Bottom, Height = 30 };
			buttons.Controls.Add(uiOk);
			buttons.Controls.Add(uiCancel);
			Controls.Add(uiVerse);
			Controls.Add(buttons);
			AcceptButton = uiOk;
			CancelButton = uiCancel;
		}

		/// <summary>Start of the selected phrase in the verse.</summary>
		public int SelStart => uiVerse.SelectionStart;

		/// <summary>Length of the selected phrase.</summary>
		public int SelLen => uiVerse.SelectionLength;
	}
}
