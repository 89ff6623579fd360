using System.Windows.Forms;
using PtxUtils.Progress;

namespace PtxUtils.UI.CustomAlert
{
	/// <summary/>
	public class CustomAlert : AlertImpl
	{
		/// <summary/>
		public static void SetLocalizedButtonLabels(string ok, string cancel, string abort, string retry, string ignore, string yes, string no)
		{
			CustomMessageBox.LabelOk = ok;
			CustomMessageBox.LabelCancel = cancel;
			CustomMessageBox.LabelAbort = abort;
			CustomMessageBox.LabelRetry = retry;
			CustomMessageBox.LabelIgnore = ignore;
			CustomMessageBox.LabelYes = yes;
			CustomMessageBox.LabelNo = no;
		}
		/// <summary/>
		protected override AlertResult ShowInternal(System.ComponentModel.IComponent owner, string text, string caption,

			AlertButtons alertButtons, AlertLevel alertLevel, AlertDefaultButton defaultButton, bool showInTaskbar)
		{
			if (showInTaskbar)
				return base.ShowInternal(owner, text, caption, alertButtons, alertLevel, defaultButton, true);

			#if TRACE
			// Log all alerts
			System.Diagnostics.Trace.TraceInformation($"~~~ {text}");
			#endif
			DialogResult result = DialogResult.None;
			ProgressUtils.InvokeOnUIThread(() =>
			{
				result = CustomMessageBox.Show(
					(IWin32Window)owner,
					text,
					caption,
					GetButtonsForButtons(alertButtons),
					GetIconForAlertLevel(alertLevel),
					GetDefaultButtonForDefaultButton(defaultButton),
					(MessageBoxOptions)0);
			});
			System.Diagnostics.Trace.TraceInformation($"~~~ Dialog result: {result}");
			switch (result)
			{
				case DialogResult.OK:
				case DialogResult.Retry:
				case DialogResult.Yes:
					return AlertResult.Yes;
				case DialogResult.Abort:
				case DialogResult.No:
					return AlertResult.No;
				default:
					return AlertResult.Cancel;
			}
		}

		/// <summary/>
		protected override void ShowLaterInternal(string text, string caption, AlertLevel alertLevel)
		{
			ProgressUtils.InvokeLaterOnUIThreadAllowingReEntry(() =>
			{
				#if TRACE
				// Log all alerts
				System.Diagnostics.Trace.TraceInformation($"~~~ (OK Msg) {text}");
				#endif
				CustomMessageBox.Show(text, caption, MessageBoxButtons.OK, GetIconForAlertLevel(alertLevel));
			});
		}
	}
}
