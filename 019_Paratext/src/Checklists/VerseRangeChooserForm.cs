/*
 * Dialog with two radio buttons, all verses or a range, and two reference boxes parsed in the
 * project's versification. The caller sets FirstVerseRef and LastVerseRef, which also pick the
 * radio button, and after showing the form reads AllVersesChosen and the references. Closing with
 * OK on a range is refused until both boxes parse and are in order.
 */
using System.Windows.Forms;
using NetLoc;
using Paratext.Data.ProjectSettingsAccess;
using PtxUtils;
using SIL.Scripture;

namespace Paratext.Checklists
{
	/// <summary>Chooses the verses a checklist covers: all verses, or a range from one reference to another</summary>
	public class VerseRangeChooserForm : Form
	{
		private readonly ProjectSettings settings;
		private readonly RadioButton rbAll = new RadioButton { AutoSize = true, Checked = true };
		private readonly RadioButton rbRange = new RadioButton { AutoSize = true };
		private readonly TextBox txtFirst = new TextBox { Width = 140 };
		private readonly TextBox txtLast = new TextBox { Width = 140 };

		public VerseRangeChooserForm(ProjectSettings settings)
		{
			this.settings = settings;
			Text = Localizer.Str("VerseRangeChooserForm_1", "Choose Verses");
			rbAll.Text = Localizer.Str("VerseRangeChooserForm_2", "All verses");
			rbRange.Text = Localizer.Str("VerseRangeChooserForm_3", "From (e.g. MAT 1:1) to (e.g. MAT 28:20):");
			ChecklistDialogLayout.Build(this, rbAll, rbRange, txtFirst, txtLast);
			txtFirst.TextChanged += (s, e) => rbRange.Checked = true;
			txtLast.TextChanged += (s, e) => rbRange.Checked = true;
			FormClosing += (s, e) =>
			{
				// A range must be two valid references, the first not after the last
				if (DialogResult == DialogResult.OK && rbRange.Checked &&
					(!TryParse(txtFirst.Text, out VerseRef first) || !TryParse(txtLast.Text, out VerseRef last) || first.BBBCCCVVV > last.BBBCCCVVV))
				{
					Alert.Show(Localizer.Str("VerseRangeChooserForm_4", "Please enter a valid range of verses."), Text);
					e.Cancel = true;
				}
			};
		}

		public bool AllVersesChosen => rbAll.Checked;

		public VerseRef FirstVerseRef
		{
			// A box that does not parse yields a default VerseRef.
			get { TryParse(txtFirst.Text, out VerseRef vref); return vref; }
			set { SetRef(txtFirst, value); }
		}

		public VerseRef LastVerseRef
		{
			get { TryParse(txtLast.Text, out VerseRef vref); return vref; }
			set { SetRef(txtLast, value); }
		}

		private void SetRef(TextBox box, VerseRef value)
		{
			// Setting the text fires TextChanged, which checks the range button, so the two lines
			// below must come after it to put the right button back.
			box.Text = value.IsDefault ? "" : value.ToString();
			// Each set decides the radio buttons alone, so the last one set wins: setting a
			// default LastVerseRef after a real FirstVerseRef selects all verses.
			rbAll.Checked = value.IsDefault;
			rbRange.Checked = !value.IsDefault;
		}

		private bool TryParse(string text, out VerseRef vref)
		{
			vref = new VerseRef();
			try
			{
				vref = new VerseRef(text.Trim(), settings.Versification);
				// A reference that parsed to no book is rejected, and a parse exception also
				// counts as failure.
				return vref.BookNum > 0 && vref.Valid;
			}
			catch (VerseRefException)
			{
				return false;
			}
		}
	}
}
