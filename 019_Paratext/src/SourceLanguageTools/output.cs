/*
 * Four radio buttons offer the merge modes. The OK handler maps the checked one to a
 * ListWindowLoadType and stores its name in Tag. Cancel closes through CancelButton without
 * setting Tag.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using NetLoc;
using Paratext.SubsystemInterfaces;

namespace Paratext.SourceLanguageTools
{
	/// <summary>
	/// Asks how references go into a verse list that already holds verses: in place of them, added, removed, or only
	/// those shared. On OK the Tag holds the choice as a ListWindowLoadType name (read by modSLT.GetLoadType).
	/// </summary>
	public class output : Form
	{
		internal RadioButton RadioButton1;
		internal RadioButton RadioButton2;
		internal RadioButton RadioButton3;
		internal RadioButton RadioButton4;
		internal Button buttonOK;
		internal Button buttonCancel;

		public output()
		{
			InitializeComponent();
		}

		private void buttonOK_Click(object sender, EventArgs e)
		{
			// Buttons 2, 3 and 4 are tested in turn; if RadioButton1 or no button is checked, the
			// choice falls back to Initial.
			ListWindowLoadType choice = RadioButton2.Checked ? ListWindowLoadType.Add :
				RadioButton3.Checked ? ListWindowLoadType.Remove :
				RadioButton4.Checked ? ListWindowLoadType.SharedWith : ListWindowLoadType.Initial;
			Tag = choice.ToString();
			DialogResult = DialogResult.OK;
			Close();
		}

		private void InitializeComponent()
		{
			RadioButton1 = NewChoice(Localizer.Str("output_1", "Replace the verses in the list"), 12);
			RadioButton2 = NewChoice(Localizer.Str("output_2", "Add to the verses in the list"), 36);
			RadioButton3 = NewChoice(Localizer.Str("output_3", "Remove from the verses in the list"), 60);
			RadioButton4 = NewChoice(Localizer.Str("output_4", "Keep only the verses also in the list"), 84);
			buttonOK = new Button { Text = Localizer.Str("output_5", "OK"), Location = new Point(136, 116), Size = new Size(75, 23) };
			buttonOK.Click += buttonOK_Click;
			buttonCancel = new Button { Text = Localizer.Str("output_6", "Cancel"), Location = new Point(217, 116), Size = new Size(75, 23),
				DialogResult = DialogResult.Cancel };
			AcceptButton = buttonOK;
			CancelButton = buttonCancel;
			ClientSize = new Size(304, 151);
			Controls.AddRange(new Control[] { RadioButton1, RadioButton2, RadioButton3, RadioButton4, buttonOK, buttonCancel });
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = Localizer.Str("output_7", "Display references");
		}

		/// <summary>
		/// Every choice sits at x 12, and the callers step the tops by 24 pixels: 12, 36, 60, 84.
		/// </summary>
		private static RadioButton NewChoice(string text, int top) =>
			new RadioButton { Text = text, Location = new Point(12, top), AutoSize = true };
	}
}
