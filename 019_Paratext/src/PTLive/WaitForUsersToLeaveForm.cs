/*
 * Blocks the caller with a dialog until none of the given session managers is still an active
 * host, or until the user cancels. WaitForUsersToLeave is the entry point: it returns true at once
 * when nobody is hosting, otherwise it shows the form, which checks every 500 ms and closes itself
 * with OK.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using NetLoc;

namespace Paratext.PTLive
{
	/// <summary>Waits, until the user cancels, for the other users of the sessions this computer hosts to leave.</summary>
	public class WaitForUsersToLeaveForm : Form
	{
		private readonly List<PTLiveSessionManager> managers;
		private readonly Timer timer = new Timer { Interval = 500 };

		private WaitForUsersToLeaveForm(IEnumerable<PTLiveSessionManager> managers)
		{
			// Copied into a list so every tick re-checks the same managers without enumerating the
			// caller's sequence again.
			this.managers = managers.ToList();
			Text = Localizer.Str("WaitForUsersToLeaveForm_1", "Paratext Live");
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterScreen;
			ClientSize = new System.Drawing.Size(400, 100);
			var label = new Label
			{
				Text = Localizer.Str("WaitForUsersToLeaveForm_2", "Waiting for the other users to leave the sessions you host..."),
				Bounds = new System.Drawing.Rectangle(12, 12, 376, 40)
			};
			var cancelButton = new Button { Text = Localizer.Str("Cancel"), DialogResult = DialogResult.Cancel, Bounds = new System.Drawing.Rectangle(313, 62, 75, 26) };
			Controls.AddRange(new Control[] { label, cancelButton });
			CancelButton = cancelButton;
			// Setting DialogResult on a form shown with ShowDialog closes it, so the wait ends
			// with OK.
			timer.Tick += (s, e) => { if (!this.managers.Any(m => m.AmActiveSessionHost)) DialogResult = DialogResult.OK; };
			timer.Start();
		}

		/// <returns>false when the user stopped waiting</returns>
		public static bool WaitForUsersToLeave(IEnumerable<PTLiveSessionManager> managers)
		{
			if (!managers.Any(m => m.AmActiveSessionHost))
				return true;
			using (var form = new WaitForUsersToLeaveForm(managers))
				return form.ShowDialog() == DialogResult.OK;
		}

		protected override void Dispose(bool disposing)
		{
			// The timer is not in a components container, so it is disposed here, which also stops
			// its ticks.
			if (disposing)
				timer.Dispose();
			base.Dispose(disposing);
		}
	}
}
