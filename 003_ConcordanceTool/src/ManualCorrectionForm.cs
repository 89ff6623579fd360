using System.Linq;
using System.Windows.Forms;
using CBUtilities;
using ConcordanceTool.Data;
using NetLoc;

namespace ConcordanceTool
{
	/// <summary>
	/// Lets the user place again, by hand, the quotations whose words verifying could not find in the changed text:
	/// each such entry is shown with its verse, and the words selected in the verse become its selection.
	/// </summary>
	public class ManualCorrectionForm : Form
	{
		private readonly TextSource textSource;
		private readonly ListBox uiEntries = new ListBox { Dock = DockStyle.Top, Height = 160, FormattingEnabled = true };
		private readonly TextBox uiVerse = new TextBox { Dock = DockStyle.Fill, Multiline = true, ReadOnly = true, HideSelection = false };

		public ManualCorrectionForm(Concordance conc, TextSource textSource)
		{
			this.textSource = textSource;
			Text = Localizer.Str("ManualCorrectionForm_Title", "Correct quotations");
			Width = 500;
			Height = 400;
			uiEntries.Items.AddRange(conc.Topics.SelectMany(t => t.Entries).Where(e => e.SelStart == ConcEntry.None).ToArray());
			uiEntries.Format += (s, e) => { var entry = (ConcEntry)e.ListItem; e.Value = entry.VerseRef + " " + entry.SelText; };
			uiEntries.SelectedIndexChanged += (s, e) =>
				uiVerse.Text = uiEntries.SelectedItem is ConcEntry entry ? textSource.GetVerse(entry.VerseRef) : "";
			var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 32 };
			var set = new Button { Text = Localizer.Str("ManualCorrectionForm_Set", "Use selected words") };
			set.Click += (s, e) => SetSelection();
			var ok = new Button { Text = Localizer.Str("ManualCorrectionForm_OK", "OK"), DialogResult = DialogResult.OK };
			buttons.Controls.Add(set);
			buttons.Controls.Add(ok);
			Controls.Add(uiVerse);
			Controls.Add(uiEntries);
			Controls.Add(buttons);
			AcceptButton = ok;
		}

		/// <summary>
		/// True when every entry shown has been given a selection.
		/// </summary>
		public bool FullyCorrected
		{
			get { return uiEntries.Items.Cast<ConcEntry>().All(e => e.SelStart != ConcEntry.None); }
		}

		private void SetSelection()
		{
			if (!(uiEntries.SelectedItem is ConcEntry entry) || uiVerse.SelectionLength == 0)
				return;
			entry.SelStart = uiVerse.SelectionStart;
			entry.SelLen = uiVerse.SelectionLength;
			entry.SelText = uiVerse.SelectedText;
			entry.VerseHash = textSource.GetVerseHash(entry.VerseRef);
			uiEntries.Items[uiEntries.SelectedIndex] = entry;
		}
	}
}
