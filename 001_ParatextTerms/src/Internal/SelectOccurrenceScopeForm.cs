/*
 * A dialog of four radio buttons, each holding a GlossaryOccurrenceScope in its Tag. It preselects
 * the scope saved last time and saves the new one only when closed with OK. Scope reads the value
 * back from whichever button is checked.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using NetLoc;
using PtxUtils;
using Paratext.SubsystemInterfaces;
using PtxUtils.UI.Winforms;

namespace Paratext.Terms.Internal
{
	/// <summary>
	/// Asks which occurrences of the selected terms to mark for the glossary (first in each paragraph,
	/// section or chapter, or all); the choice is remembered for next time.
	/// </summary>
	internal sealed class SelectOccurrenceScopeForm : Form, IModalWindow
	{
		/// <summary>
		/// The array order is the on-screen order; each button's Tag is the only link between the
		/// button and its scope.
		/// </summary>
		private readonly RadioButton[] scopeButtons;

		public SelectOccurrenceScopeForm(int termCount)
		{
			Text = Localizer.Str("SelectOccurrenceScopeForm_1", "Mark Glossary Occurrences");
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MinimizeBox = MaximizeBox = false;
			StartPosition = FormStartPosition.CenterParent;
			AutoSize = true;
			AutoSizeMode = AutoSizeMode.GrowAndShrink;

			var panel = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, Dock = DockStyle.Fill, Padding = new Padding(10) };
			panel.Controls.Add(new Label { AutoSize = true,
				Text = string.Format(Localizer.Str("SelectOccurrenceScopeForm_2", "Mark the occurrences of {0} terms:"), termCount) });
			scopeButtons = new[]
			{
				new RadioButton { AutoSize = true, Tag = GlossaryOccurrenceScope.FirstInParagraph, Text = Localizer.Str("SelectOccurrenceScopeForm_3", "First in each paragraph") },
				new RadioButton { AutoSize = true, Tag = GlossaryOccurrenceScope.FirstInSection, Text = Localizer.Str("SelectOccurrenceScopeForm_4", "First in each section") },
				new RadioButton { AutoSize = true, Tag = GlossaryOccurrenceScope.FirstInChapter, Text = Localizer.Str("SelectOccurrenceScopeForm_5", "First in each chapter") },
				new RadioButton { AutoSize = true, Tag = GlossaryOccurrenceScope.All, Text = Localizer.Str("SelectOccurrenceScopeForm_6", "All occurrences") },
			};
			panel.Controls.AddRange(scopeButtons);

			var saved = Memento.Get<SelectOccurrenceScopeFormMemento>(typeof(SelectOccurrenceScopeFormMemento));
			// First throws if the saved scope matches no button, so every scope the memento can
			// hold needs a button here. Checking one button clears the others because they share
			// the panel.
			scopeButtons.First(b => (GlossaryOccurrenceScope)b.Tag == saved.Scope).Checked = true;

			var ok = new Button { Text = Localizer.Str("SelectOccurrenceScopeForm_7", "OK"), DialogResult = DialogResult.OK };
			var cancel = new Button { Text = Localizer.Str("SelectOccurrenceScopeForm_8", "Cancel"), DialogResult = DialogResult.Cancel };
			var buttons = new FlowLayoutPanel { AutoSize = true };
			buttons.Controls.Add(ok);
			buttons.Controls.Add(cancel);
			panel.Controls.Add(buttons);
			Controls.Add(panel);
			AcceptButton = ok;
			CancelButton = cancel;
		}

		/// <summary>The chosen scope</summary>
		public GlossaryOccurrenceScope Scope => (GlossaryOccurrenceScope)scopeButtons.First(b => b.Checked).Tag;

		public AlertResult ShowModalWindow(IComponent owningControl = null)
		{
			AlertResult result = ShowDialog(owningControl as Control).ToAlertResult();
			// The scope is saved here because the OK button only sets DialogResult; Cancel leaves
			// the remembered scope as it was.
			if (result == AlertResult.OK)
				Memento.Set(typeof(SelectOccurrenceScopeFormMemento), new SelectOccurrenceScopeFormMemento { Scope = Scope });
			return result;
		}
	}
}
