/*
 * Puts the given controls, in the order passed, into one top-down flow panel and adds a row of OK
 * and Cancel buttons under them. It also makes the form a fixed dialog, auto-sized and centred on
 * its parent.
 */
using System.Windows.Forms;
using NetLoc;

namespace Paratext.Checklists
{
	/// <summary>Lays out the checklist settings dialogs: their controls one under the other, then OK and Cancel</summary>
	internal static class ChecklistDialogLayout
	{
		public static void Build(Form form, params Control[] controls)
		{
			var panel = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, Dock = DockStyle.Fill, Padding = new Padding(10) };
			panel.Controls.AddRange(controls);
			var ok = new Button { Text = Localizer.Str("OK"), DialogResult = DialogResult.OK };
			var cancel = new Button { Text = Localizer.Str("Cancel"), DialogResult = DialogResult.Cancel };
			var buttons = new FlowLayoutPanel { AutoSize = true };
			buttons.Controls.Add(ok);
			buttons.Controls.Add(cancel);
			panel.Controls.Add(buttons);
			form.Controls.Add(panel);
			// Enter and Esc press these buttons, and their DialogResult closes the form with that
			// result without any Click handler.
			form.AcceptButton = ok;
			form.CancelButton = cancel;
			form.FormBorderStyle = FormBorderStyle.FixedDialog;
			form.MinimizeBox = form.MaximizeBox = false;
			form.ShowInTaskbar = false;
			form.StartPosition = FormStartPosition.CenterParent;
			// GrowAndShrink fits the form to the panel, so callers set no size.
			form.AutoSize = true;
			form.AutoSizeMode = AutoSizeMode.GrowAndShrink;
		}
	}
}
