/*
 * Runs progress and alert UI on the test's STA thread. A WindowsFormsSynchronizationContext lets
 * timers and posted work run while a dialog's message loop is pumping. Each test queues a click
 * with OnUiThreadLater and then makes a blocking call that shows a window; the timer fires inside
 * that window's loop and answers it. TearDown restores the default progress and alert
 * implementations so later tests do not see the custom ones.
 */
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using NUnit.Framework;
using PtxUtils.Progress;
using PtxUtils;
using PtxUtils.UI.Progress;
using ProgressMgr = PtxUtils.Progress.Progress;

namespace PtxUtilsUI.Tests
{
	[TestFixture, Apartment(ApartmentState.STA)]
	public class ProgressAndAlertTests
	{
		[SetUp]
		public void SetUp()
		{
			SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
			ProgressUtils.Implementation = new ProgressUtilsImpl();
		}

		[TearDown]
		public void TearDown()
		{
			ProgressUtils.ResetImplementation();
			Alert.Implementation = new AlertImpl();
		}

		/// <summary>Does what a click does, once the UI thread runs its message loop.</summary>
		private static void OnUiThreadLater(int ms, System.Action action)
		{
			// The timer stops itself on its first tick, so the action runs once.
			var timer = new System.Windows.Forms.Timer { Interval = ms };
			timer.Tick += (sender, e) =>
			{
				timer.Stop();
				action();
			};
			timer.Start();
		}

		[Test]
		public void CancelledAbortableTaskStopsAndExecuteThrows()
		{
			int steps = 0;
			// The progress window's Cancel button calls Progress.Mgr.Cancel().
			OnUiThreadLater(400, () => ProgressMgr.Mgr.Cancel());
			Assert.Throws<ProgressCancelledException>(() => ProgressUtils.Execute("Counting", CancelModes.Abortable, () =>
			{
				using (var session = ProgressMgr.Mgr.StartTask(0, 200, "Counting"))
				{
					for (int i = 0; i < 200; i++)
					{
						Thread.Sleep(20);
						session.Incr();
						steps++;
					}
				}
			}));
			// Some steps ran but not all, so the abortable task was stopped partway.
			Assert.That(steps, Is.GreaterThan(0).And.LessThan(200));
		}

		[Test]
		public void CustomAlertShowsLocalizedButtonsAndReturnsTheChoice()
		{
			Alert.Implementation = new PtxUtils.UI.CustomAlert.CustomAlert();
			// The labels are German; the test clicks Nein, so finding that button shows the
			// localized No label was used, and the result must map to AlertResult.No.
			PtxUtils.UI.CustomAlert.CustomAlert.SetLocalizedButtonLabels("OK", "Abbrechen", "Abbruch", "Wiederholen", "Ignorieren", "Ja", "Nein");
			OnUiThreadLater(300, () =>
			{
				// The most recently opened form is the alert.
				var box = Application.OpenForms.Cast<Form>().Last();
				AllButtons(box).First(b => b.Text == "Nein").PerformClick();
			});
			var result = Alert.Show("Delete the file?", "Test", AlertButtons.YesNo, AlertLevel.Question);
			Assert.That(result, Is.EqualTo(AlertResult.No));
		}

		[Test]
		public void DualButtonFormWithCancelAsDefaultStartsOnTheSecondButton()
		{
			// The help editor's "Delete help topic" asks Delete or Cancel with Cancel as the default.
			OnUiThreadLater(300, () => ((Button)Application.OpenForms.Cast<Form>().Last().ActiveControl).PerformClick());
			var result = PtxUtils.UI.CustomDualButtonForm.Show("Delete help topic", "Delete", "Delete", "Cancel", AlertLevel.Warning,
				new PtxUtils.UI.CustomDualButtonFormOptions { DefaultButton = AlertDefaultButton.Cancel });
			Assert.That(result, Is.EqualTo(DialogResult.No));
		}

		/// <summary>
		/// Walks every nested control depth-first, since buttons may sit inside panels.
		/// </summary>
		private static System.Collections.Generic.IEnumerable<Button> AllButtons(Control parent)
		{
			foreach (Control child in parent.Controls)
			{
				if (child is Button button)
					yield return button;
				foreach (var inner in AllButtons(child))
					yield return inner;
			}
		}
	}
}
