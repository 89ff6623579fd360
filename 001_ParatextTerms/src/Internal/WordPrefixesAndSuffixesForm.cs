/*
 * A dialog that loads the project's prefix and suffix settings into two boxes and writes them back
 * on OK. Each box and label is docked to the top and added bottom-up, so the prefixes label and
 * box end up above the suffixes.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using NetLoc;
using Paratext.Data;
using PtxUtils;
using Paratext.SubsystemInterfaces;
using PtxUtils.UI.Winforms;

namespace Paratext.Terms.Internal
{
	/// <summary>
	/// Edits the project's word prefixes and suffixes (separated by spaces), which let a rendering match a
	/// word with an affix. They are stored in the project settings on OK.
	/// </summary>
	internal sealed class WordPrefixesAndSuffixesForm : Form, IModalWindow
	{
		private readonly ScrText scrText;
		private readonly TextBox prefixesBox = new TextBox { Dock = DockStyle.Top };
		private readonly TextBox suffixesBox = new TextBox { Dock = DockStyle.Top };

		public WordPrefixesAndSuffixesForm(ScrText scrText)
		{
			this.scrText = scrText;
			Text = Localizer.Str("WordPrefixesAndSuffixesForm_1", "Word Prefixes and Suffixes");
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new System.Drawing.Size(380, 150);
			MinimizeBox = MaximizeBox = false;

			var ok = new Button { Text = Localizer.Str("WordPrefixesAndSuffixesForm_2", "OK") };
			ok.Click += Ok_Click;
			var cancel = new Button { Text = Localizer.Str("WordPrefixesAndSuffixesForm_3", "Cancel"), DialogResult = DialogResult.Cancel };
			var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true, FlowDirection = FlowDirection.RightToLeft };
			buttons.Controls.Add(cancel);
			buttons.Controls.Add(ok);
			Controls.Add(suffixesBox);
			Controls.Add(new Label { Dock = DockStyle.Top, AutoSize = true, Text = Localizer.Str("WordPrefixesAndSuffixesForm_4", "Suffixes (separated by spaces):") });
			Controls.Add(prefixesBox);
			Controls.Add(new Label { Dock = DockStyle.Top, AutoSize = true, Text = Localizer.Str("WordPrefixesAndSuffixesForm_5", "Prefixes (separated by spaces):") });
			Controls.Add(buttons);
			AcceptButton = ok;
			CancelButton = cancel;

			// The boxes show the settings exactly as stored; nothing is normalized until OK.
			prefixesBox.Text = scrText.Settings.WordPrefixes;
			suffixesBox.Text = scrText.Settings.WordSuffixes;
		}

		public AlertResult ShowModalWindow(IComponent owningControl = null)
		{
			return ShowDialog(owningControl as Control).ToAlertResult();
		}

		private void Ok_Click(object sender, EventArgs e)
		{
			// Splitting on spaces without empty entries, then rejoining with single spaces,
			// normalizes the list: '  un   re ' is stored as 'un re', and a blank box as an empty
			// string. Only spaces separate entries, so a tab stays inside an entry.
			scrText.Settings.WordPrefixes = string.Join(" ", prefixesBox.Text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
			scrText.Settings.WordSuffixes = string.Join(" ", suffixesBox.Text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
			DialogResult = DialogResult.OK;
		}
	}
}
