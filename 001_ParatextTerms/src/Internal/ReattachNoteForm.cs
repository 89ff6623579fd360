using System.Text.RegularExpressions;
using System.Windows.Forms;
using NetLoc;
using Paratext.Data;
using SIL.Scripture;

namespace Paratext.Terms.Internal
{
	/// <summary>
	/// Marks where in a verse a note goes: the verse's text is shown, a click marks the word under it and a drag
	/// marks several words (widened to whole words).
	/// </summary>
	internal sealed class ReattachNoteForm : Form
	{
		private readonly ScrText scrText;
		private readonly VerseRef verseRef;
		private readonly Label helpPanel = new Label { Dock = DockStyle.Top, AutoSize = true, Padding = new Padding(4) };
		private readonly TextBox verseText = new TextBox { Dock = DockStyle.Fill, ReadOnly = true, Multiline = true, HideSelection = false };
		private readonly Button ok = new Button { DialogResult = DialogResult.OK, Enabled = false };

		public ReattachNoteForm(ScrText scrText, VerseRef verseRef)
		{
			this.scrText = scrText;
			this.verseRef = verseRef;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new System.Drawing.Size(460, 220);
			MinimizeBox = MaximizeBox = false;
			verseText.Text = scrText.Parser.GetVerseUsfmText(verseRef);
			verseText.MouseUp += (s, e) => MarkSelection();

			ok.Text = Localizer.Str("ReattachNoteForm_1", "OK");
			var cancel = new Button { Text = Localizer.Str("ReattachNoteForm_2", "Cancel"), DialogResult = DialogResult.Cancel };
			var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true, FlowDirection = FlowDirection.RightToLeft };
			buttons.Controls.Add(cancel);
			buttons.Controls.Add(ok);
			Controls.Add(verseText);
			Controls.Add(helpPanel);
			Controls.Add(buttons);
			AcceptButton = ok;
			CancelButton = cancel;
		}

		/// <summary>The text telling the user what to do, above the verse</summary>
		public string HelpPanelText
		{
			get => helpPanel.Text;
			set => helpPanel.Text = value;
		}

		/// <summary>The place marked (null until one is)</summary>
		public ScriptureSelection Selection { get; private set; }

		/// <summary>Marks the text of the selection given (where it is found in the verse) to begin with.</summary>
		public void InitialSelection(ScriptureSelection selection)
		{
			int start = string.IsNullOrEmpty(selection.SelectedText) ? -1 : verseText.Text.IndexOf(selection.SelectedText);
			if (start < 0)
				return;
			verseText.Select(start, selection.SelectedText.Length);
			MarkSelection();
		}

		private void MarkSelection()
		{
			int before = verseText.SelectionStart;
			string beforeText = verseText.Text.Substring(0, before);
			string selected = verseText.SelectedText;
			string after = verseText.Text.Substring(before + selected.Length);
			// The verse number (\v n) at the start is not part of a word.
			Match verseNumber = Regex.Match(beforeText, @"(\\v\s\d+)[^\\]*$");
			ScriptureSelection.ExpandToNearestWord(scrText.CharacterCategorizer, ref before, ref beforeText, ref selected, ref after,
				verseNumber.Success ? verseNumber.Value.Length : 0);

			verseText.Select(beforeText.Length, selected.Length);
			Selection = new ScriptureSelection(verseRef, selected, beforeText.Length, beforeText, after);
			ok.Enabled = selected.Trim().Length > 0;
		}
	}
}
