/*
 * Dialog of two check boxes laid out by ChecklistDialogLayout. The caller sets ShowSectionHeadings
 * and ShowFootnotes before showing it and reads them afterwards.
 */
using System.Windows.Forms;
using NetLoc;

namespace Paratext.Checklists
{
	/// <summary>Settings of the verse text checklist: whether section headings and footnotes are shown with the verses</summary>
	public class VerseSettingsForm : Form
	{
		private readonly CheckBox chkSectionHeadings = new CheckBox { AutoSize = true };
		private readonly CheckBox chkFootnotes = new CheckBox { AutoSize = true };

		public VerseSettingsForm()
		{
			Text = Localizer.Str("VerseSettingsForm_1", "Verse Text Settings");
			chkSectionHeadings.Text = Localizer.Str("VerseSettingsForm_2", "Show section headings");
			chkFootnotes.Text = Localizer.Str("VerseSettingsForm_3", "Show footnotes");
			ChecklistDialogLayout.Build(this, chkSectionHeadings, chkFootnotes);
		}

		public bool ShowSectionHeadings
		{
			// The properties read the boxes directly, so after Cancel they still hold whatever the
			// user clicked.
			get { return chkSectionHeadings.Checked; }
			set { chkSectionHeadings.Checked = value; }
		}

		public bool ShowFootnotes
		{
			get { return chkFootnotes.Checked; }
			set { chkFootnotes.Checked = value; }
		}
	}
}
