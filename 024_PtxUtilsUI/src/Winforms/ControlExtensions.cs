using System.Windows.Forms;
using PtxUtils.Progress;

namespace PtxUtils.UI.Winforms
{
	public static class ControlExtensions
	{
		public static Keys PortableModifierKeys => Control.ModifierKeys;

		/// <summary>
		/// A null control is ignored, and an unchanged text skips the UI-thread invoke.
		/// </summary>
		public static void SetCaptionText(this Control control, string newText)
		{
			if (control == null)
				return;

			// If no change, do nothing. (thread-safe check)
			if (control.Text == newText)
				return;

			// Invoke the text change on the main UI thread (if necessary) to avoid InvalidOperation exception
			// if text set from non UI thread.
			ProgressUtils.InvokeOnUIThread(() => control.Text = newText);
		}

		/// <summary>
		/// Runs the action on a background thread, showing its progress over this control (see
		/// <see cref="ProgressUtils.ExecuteInBackground(System.ComponentModel.IComponent, string, CancelModes, System.Action{IProgressControl}, System.Threading.ThreadStart, ProgressUtils.ExceptionHandlerDelegate, ProgressBarOptions)"/>).
		/// </summary>
		public static BackgroundExecution ExecuteInBackground(this Control control, string title, CancelModes cancelMode,
			System.Action<IProgressControl> action, System.Threading.ThreadStart cancelAction,
			ProgressUtils.ExceptionHandlerDelegate exceptionHandler, ProgressBarOptions options = null)
		{
			return ProgressUtils.ExecuteInBackground(control, title, cancelMode, action, cancelAction, exceptionHandler, options);
		}

		public static Form FindTopLevelFormForm(this Control c)
		{
			var form = c.FindForm();
			// Climbs ParentForm links to the outermost form. Returns null when the control is on
			// no form.
			while (form?.ParentForm != null)
				form = form.ParentForm;
			return form;
		}

		/// <summary>
		/// Ensure the control is created and its handle is created. Some operations (invoking delegates on UI thread)
		/// require a control for which the handle exists. It's safe to call this more than once.
		/// </summary>
		public static void ForceCreateControl(this Control c)
		{
			c.CreateControl();
		}

		/// <summary>
		/// <para>
		/// For a ComboBox, automatically sizes the DropDownWidth so that the longest item in the list fits the width.
		/// </para>
		/// <para>
		/// Note: this is doing non-trivial work measuring the string width, so it should be used judiciously.
		/// </para>
		/// </summary>
		/// <param name="combo"></param>
		/// <param name="maxSize">Optional. Maximum width to expand to, in case of crazy long strings. Defaults to 3000</param>
		/// <param name="addToWidth">Optional. Extra width added to the measured width. The result is never smaller
		/// than the width of the ComboBox</param>
		public static void AutoSizeDropDownWidth(this ComboBox combo, int maxSize = 3000, int addToWidth = 0)
		{
			if (combo == null)
				return;

			var maxWidth = 0;
			foreach (var item in combo.Items)
			{
				// Each item is measured through ToString with the combo's font.
				var itemWidth = TextRenderer.MeasureText(item.ToString(), combo.Font).Width;
				if (itemWidth > maxWidth)
					maxWidth = System.Math.Min(itemWidth, maxSize);
			}
			// The cap applies to the measured text only. For example, longest 180, addToWidth 10
			// and Width 150 give 195. An empty list still leaves at least Width.
			combo.DropDownWidth = System.Math.Max(maxWidth + 5 + addToWidth, combo.Width);
		}
	}
}
