/*
 * Builds a fixed-size dialog with instructions, one text field and a prompt panel, and closes it
 * with OK only when the Validator accepts the text. Callers set PromptText, FieldText, Options
 * and, if needed, ScrText and Validator before showing it. Options resizes the form from its
 * starting 400 by 160. OK runs Accept instead of closing directly, so a message from the validator
 * shows an alert and keeps the dialog open.
 */
using System;
using System.Windows.Forms;
using NetLoc;
using Paratext.Data;
using PtxUtils;

namespace Paratext.Base.CommonForms
{
	/// <summary>An input box with a plain prompt: asks for one line of text; the validator's message (null when the
	/// text is good) keeps the box open.</summary>
	public class TextInputBoxForm : Form, IInputBoxForm
	{
		private readonly TextBox txtField = new TextBox { Dock = DockStyle.Top };
		private readonly Label lblInstructions = new Label { Dock = DockStyle.Top, AutoSize = true };
		protected readonly Panel pnlPrompt = new Panel { Dock = DockStyle.Top, Height = 24 };
		private readonly Label lblPrompt = new Label { Dock = DockStyle.Fill };

		public TextInputBoxForm()
		{
			// OK has no DialogResult of its own, so a click, or Enter through AcceptButton, goes
			// through Accept; giving it one would close the form even when validation fails.
			var btnOk = new Button { Text = Localizer.Str("InputBoxForm_1", "OK"), Dock = DockStyle.Right };
			var btnCancel = new Button { Text = Localizer.Str("InputBoxForm_2", "Cancel"), DialogResult = DialogResult.Cancel, Dock = DockStyle.Right };
			btnOk.Click += (s, e) => Accept();
			var buttons = new Panel { Dock = DockStyle.Bottom, Height = 30 };
			buttons.Controls.Add(btnOk);
			buttons.Controls.Add(btnCancel);
			pnlPrompt.Controls.Add(lblPrompt);
			// Top-docked controls added later dock first, so the prompt panel sits at the top, the
			// field under it and the instructions below the field.
			Controls.Add(lblInstructions);
			Controls.Add(txtField);
			Controls.Add(pnlPrompt);
			Controls.Add(buttons);
			AcceptButton = btnOk;
			CancelButton = btnCancel;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			MinimizeBox = MaximizeBox = false;
			Width = 400;
			Height = 160;
		}

		public Func<string, string> Validator { private get; set; }

		public virtual string PromptText
		{
			set { lblPrompt.Text = value; }
		}

		public string FieldText
		{
			get { return txtField.Text; }
			set { txtField.Text = value ?? ""; }
		}

		public virtual InputBoxOptions Options
		{
			set
			{
				lblInstructions.Text = value.HelpText ?? "";
				// The form grows by the label's height only when there is help text, so an empty
				// or null HelpText keeps the base height.
				if (!string.IsNullOrEmpty(lblInstructions.Text))
					Height += lblInstructions.PreferredHeight;
				if (value.MaxInputLength > 0)
					txtField.MaxLength = value.MaxInputLength;
				// Widens or narrows the form by the difference; e.g. a FieldWidth of 500 with a
				// 380-pixel field adds 120 to Width, and the docked field follows.
				if (value.FieldWidth > 0)
					Width += value.FieldWidth - txtField.Width;
			}
		}

		/// <summary>The project the text is for: the field uses its font.</summary>
		public ScrText ScrText
		{
			// Keeps the field's current point size and changes only the family, to the project's
			// default font.
			set { txtField.Font = new System.Drawing.Font(value.Settings.DefaultFont, txtField.Font.Size); }
		}

		private void Accept()
		{
			// With no Validator set, every text is accepted.
			string error = Validator?.Invoke(FieldText);
			if (error != null)
			{
				Alert.Show(this, error, Text, AlertButtons.OK, AlertLevel.Warning);
				return;
			}
			DialogResult = DialogResult.OK;
		}
	}
}
