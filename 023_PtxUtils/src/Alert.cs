using System.ComponentModel;
using System.Windows.Forms;
using PtxUtils.Progress;

namespace PtxUtils
{
	/// <summary>How serious an alert is; decides its icon.</summary>
	public enum AlertLevel
	{
		Info,
		Information = Info,
		Question,
		Warning,
		Warn = Warning,
		Analysis = Warning,
		Error,
		Critical,
	}

	/// <summary>The buttons an alert offers.</summary>
	public enum AlertButtons
	{
		OK,
		Ok = OK,
		OKCancel,
		OkCancel = OKCancel,
		YesNo,
		AllowNo = YesNo,
		YesNoCancel,
	}

	/// <summary>The button chosen: Yes for OK/Yes, No for No, Cancel for Cancel or closing.</summary>
	public enum AlertResult
	{
		Yes,
		OK = Yes,
		Ok = Yes,
		Positive = Yes,
		Affirmative = Yes,
		Button1 = Yes,
		No,
		Negative = No,
		Button2 = No,
		Cancel,
	}

	/// <summary>The button that has the focus when an alert opens.</summary>
	public enum AlertDefaultButton
	{
		Button1,
		First = Button1,
		One = Button1,
		BtnOk = Button1,
		Button2,
		Second = Button2,
		No = Button2,
		Cancel = Button2,
		Button3,
		Button3Cancels = Button3,
	}

	/// <summary>
	/// Shows messages to the user through the installed <see cref="Implementation"/> (a plain message box
	/// unless the program installs its own).
	/// </summary>
	public static class Alert
	{
		public static AlertImpl Implementation { get; set; } = new AlertImpl();

		public static AlertResult Show(string text, string caption = "", AlertButtons buttons = AlertButtons.OK,
			AlertLevel icon = AlertLevel.Info, AlertDefaultButton defaultButton = AlertDefaultButton.Button1, bool showInTaskbar = false, AlertLevel? initialNotificationLevel = null,
			bool mandatory = false, bool suppressIfNotDebug = false)
		{
			// mandatory: the message must be seen; suppressIfNotDebug: held back outside debug builds. Every alert is shown here.
			return Show(null, text, caption, buttons, initialNotificationLevel ?? icon, defaultButton, showInTaskbar);
		}

		/// <summary>An OK message of the given level.</summary>
		public static AlertResult Show(string text, string caption, AlertLevel level)
		{
			return Show(null, text, caption, AlertButtons.OK, level);
		}

		public static AlertResult Show(IComponent owner, string text, string caption = "", AlertButtons buttons = AlertButtons.OK,
			AlertLevel icon = AlertLevel.Info, AlertDefaultButton defaultButton = AlertDefaultButton.Button1, bool showInTaskbar = false)
		{
			return Implementation.Show(owner, text, caption ?? "", buttons, icon, defaultButton, showInTaskbar);
		}

		/// <summary>Shows an OK message once the UI thread is free; returns at once.</summary>
		public static void ShowLater(string text, string caption = "", AlertLevel level = AlertLevel.Info)
		{
			Implementation.ShowLater(text, caption ?? "", level);
		}
	}

	/// <summary>
	/// The way alerts are shown: a standard message box. Programs install a subclass (e.g. with localized buttons)
	/// as <see cref="Alert.Implementation"/>.
	/// </summary>
	public class AlertImpl
	{
		internal AlertResult Show(IComponent owner, string text, string caption, AlertButtons buttons, AlertLevel level,
			AlertDefaultButton defaultButton, bool showInTaskbar)
		{
			return ShowInternal(owner, text, caption, buttons, level, defaultButton, showInTaskbar);
		}

		internal void ShowLater(string text, string caption, AlertLevel level)
		{
			ShowLaterInternal(text, caption, level);
		}

		protected virtual AlertResult ShowInternal(IComponent owner, string text, string caption, AlertButtons alertButtons,
			AlertLevel alertLevel, AlertDefaultButton defaultButton, bool showInTaskbar)
		{
			DialogResult result = DialogResult.None;
			ProgressUtils.InvokeOnUIThread(() =>
			{
				var window = showInTaskbar ? null : owner as IWin32Window;
				result = MessageBox.Show(window, text, caption, GetButtonsForButtons(alertButtons),
					GetIconForAlertLevel(alertLevel), GetDefaultButtonForDefaultButton(defaultButton));
			});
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

		protected virtual void ShowLaterInternal(string text, string caption, AlertLevel alertLevel)
		{
			ProgressUtils.InvokeLaterOnUIThread(() => ShowInternal(null, text, caption, AlertButtons.OK, alertLevel,
				AlertDefaultButton.Button1, false));
		}

		protected static MessageBoxButtons GetButtonsForButtons(AlertButtons buttons)
		{
			switch (buttons)
			{
				case AlertButtons.OKCancel:
					return MessageBoxButtons.OKCancel;
				case AlertButtons.YesNo:
					return MessageBoxButtons.YesNo;
				case AlertButtons.YesNoCancel:
					return MessageBoxButtons.YesNoCancel;
				default:
					return MessageBoxButtons.OK;
			}
		}

		protected static MessageBoxIcon GetIconForAlertLevel(AlertLevel level)
		{
			switch (level)
			{
				case AlertLevel.Question:
					return MessageBoxIcon.Question;
				case AlertLevel.Warning:
					return MessageBoxIcon.Warning;
				case AlertLevel.Error:
				case AlertLevel.Critical:
					return MessageBoxIcon.Error;
				default:
					return MessageBoxIcon.Information;
			}
		}

		protected static MessageBoxDefaultButton GetDefaultButtonForDefaultButton(AlertDefaultButton defaultButton)
		{
			switch (defaultButton)
			{
				case AlertDefaultButton.Button2:
					return MessageBoxDefaultButton.Button2;
				case AlertDefaultButton.Button3:
					return MessageBoxDefaultButton.Button3;
				default:
					return MessageBoxDefaultButton.Button1;
			}
		}
	}
}
