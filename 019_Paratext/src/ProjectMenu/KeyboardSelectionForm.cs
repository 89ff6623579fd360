/*
 * Both combos hold the same item objects: "(Default)" first, then the distinct keyboards by Id,
 * taken from the two initial keyboards and those known to the project's writing system. Choosing
 * "(Default)" makes the Selected properties null, because that item is a string. Format displays
 * each keyboard by its Id.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using NetLoc;
using Paratext.Data;
using Paratext.Data.Languages;
using Paratext.SubsystemInterfaces;
using PtxUtils;
using PtxUtils.UI.Winforms;
using SIL.Keyboarding;

namespace Paratext.ProjectMenu
{
	/// <summary>
	/// Chooses the keyboards for typing a project's text and its notes, among the keyboards known to the project's
	/// writing system and those chosen before ("Default" is the system's default keyboard).
	/// </summary>
	public class KeyboardSelectionForm : Form, IKeyboardSelectionWindow
	{
		private ComboBox cmbKeyboard;
		private ComboBox cmbNotesKeyboard;
		private Button cmdOK;
		private Button cmdCancel;

		public KeyboardSelectionForm(ScrText scrText, IKeyboardDefinition initialKeyboard, IKeyboardDefinition initialNotesKeyboard)
		{
			InitializeComponent();
			ParatextLocalizer.Ctrl(this);
			Text = string.Format(Text, scrText.Name);

			// The initial keyboards are included so they can be shown even when the writing system
			// does not know them.
			var keyboards = new List<IKeyboardDefinition> { initialKeyboard, initialNotesKeyboard };
			if (WritingSystemRepository.TryGet(scrText.Settings.LanguageID?.Id, out var writingSystem))
				keyboards.AddRange(writingSystem.KnownKeyboards);
			var items = new object[] { Localizer.Str("KeyboardSelectionForm_1", "(Default)") }
				.Concat(keyboards.Where(k => k != null).GroupBy(k => k.Id).Select(g => g.First())).ToArray();
			cmbKeyboard.Items.AddRange(items);
			cmbNotesKeyboard.Items.AddRange(items);
			cmbKeyboard.SelectedItem = Find(initialKeyboard);
			cmbNotesKeyboard.SelectedItem = Find(initialNotesKeyboard);
		}

		public IKeyboardDefinition SelectedKeyboard => cmbKeyboard.SelectedItem as IKeyboardDefinition;

		public IKeyboardDefinition SelectedNotesKeyboard => cmbNotesKeyboard.SelectedItem as IKeyboardDefinition;

		public AlertResult ShowModalWindow(IComponent owningControl = null)
		{
			return ShowDialog(owningControl as Control).ToAlertResult();
		}

		private object Find(IKeyboardDefinition keyboard)
		{
			// Matching is by Id. A null keyboard, or one not found, selects "(Default)". Searching
			// cmbKeyboard's items also serves the notes combo, since both combos hold the same
			// objects.
			return cmbKeyboard.Items.OfType<IKeyboardDefinition>().FirstOrDefault(k => k.Id == keyboard?.Id) ?? cmbKeyboard.Items[0];
		}

		private static void Format(object sender, ListControlConvertEventArgs e)
		{
			// Keyboards are shown by their Id; the "(Default)" string is shown as it is.
			if (e.ListItem is IKeyboardDefinition keyboard)
				e.Value = keyboard.Id;
		}

		private void InitializeComponent()
		{
			cmbKeyboard = new ComboBox { Name = "cmbKeyboard", DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(150, 12), Size = new Size(260, 21) };
			cmbNotesKeyboard = new ComboBox { Name = "cmbNotesKeyboard", DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(150, 42), Size = new Size(260, 21) };
			cmbKeyboard.Format += Format;
			cmbNotesKeyboard.Format += Format;
			cmdOK = new Button { Name = "cmdOK", Text = "OK", DialogResult = DialogResult.OK, Location = new Point(254, 80) };
			cmdCancel = new Button { Name = "cmdCancel", Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(335, 80) };
			SuspendLayout();
			AcceptButton = cmdOK;
			CancelButton = cmdCancel;
			ClientSize = new Size(422, 115);
			Controls.AddRange(new Control[]
			{
				new Label { Name = "lblKeyboard", Text = "Keyboard for text:", AutoSize = true, Location = new Point(12, 15) },
				new Label { Name = "lblNotesKeyboard", Text = "Keyboard for notes:", AutoSize = true, Location = new Point(12, 45) },
				cmbKeyboard, cmbNotesKeyboard, cmdOK, cmdCancel
			});
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Name = "KeyboardSelectionForm";
			Text = "Keyboards: {0}";
			ResumeLayout(false);
		}
	}
}
