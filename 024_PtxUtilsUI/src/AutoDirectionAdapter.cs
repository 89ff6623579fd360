using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using UnicodeHelper;

namespace PtxUtils.UI
{
	public sealed class AutoDirectionAdapter
	{
		public static void Adapt(params Control[] controls)
		{
			foreach (Control control in controls)
				Adapt(control);
		}

		/// <summary>
		/// The control's event handlers keep the adapter alive; the params overload discards the
		/// returned instances.
		/// </summary>
		public static AutoDirectionAdapter Adapt(Control control)
		{
			return new AutoDirectionAdapter(control);
		}

		/// <summary>
		/// Determines the reading direction of the specified text.
		/// </summary>
		public static RightToLeft DetermineDirection(string text, RightToLeft defaultDirection)
		{
			RightToLeft direction = DetermineDirection(text);
			return direction == RightToLeft.Inherit ? defaultDirection : direction;
		}

		/// <summary>
		/// Determines the reading direction to use based on the first non-neutral character from a list of
		/// specified texts.
		/// </summary>
		public static RightToLeft DetermineDirection(IEnumerable<string> texts, RightToLeft defaultDirection)
		{
			// The first text with a strong direction wins; later texts are not examined.
			foreach (string text in texts)
			{
				RightToLeft direction = DetermineDirection(text);
				if (direction != RightToLeft.Inherit)
					return direction;
			}
			return defaultDirection;
		}

		/// <summary>
		/// Gets the reading direction of a string, in a form used by <see cref="T:Control.RightToLeft"/>.
		/// </summary>
		/// <param name="text">The string to analyze.</param>
		/// <returns>The reading direction, taken from the first character that is not classified as neutral; or
		/// <see cref="T:Control.RightToLeft.Inherit"/>, if the reading direction is neutral or neutral
		/// formatting characters only occur.</returns>
		private static RightToLeft DetermineDirection(string text)
		{
			try
			{
				// Any other enum value falls through to Inherit.
				switch (text.DetermineDirection())
				{
					case TextDirection.LTR:
						return RightToLeft.No;
					case TextDirection.RTL:
						return RightToLeft.Yes;
					case TextDirection.Neutral:
						return RightToLeft.Inherit;
				}
			}
			catch (ArgumentException)
			{ /* Text contained an unpaired surrogate; ignore it */ }
			return RightToLeft.Inherit;
		}

		private readonly Control control;
		private bool changingRtlSetting;
		private RightToLeft defaultDirection;

		private AutoDirectionAdapter(Control control)
		{
			this.control = control;

			// The direction the control has when attached is the fallback for neutral text.
			this.defaultDirection = control.RightToLeft;
			control.TextChanged += Ctrl_TextChanged;
			control.RightToLeftChanged += Ctrl_RightToLeftChanged;
		}

		private void Ctrl_TextChanged(object sender, EventArgs e)
		{
			RightToLeft direction = DetermineDirection(control.Text);
			if (direction == RightToLeft.Inherit)
				direction = defaultDirection;

			// Marks this change as the adapter's own, so Ctrl_RightToLeftChanged keeps the
			// default. The finally block clears the flag even if the setter throws.
			changingRtlSetting = true;
			try
			{
				control.RightToLeft = direction;
			}
			finally
			{
				changingRtlSetting = false;
			}
		}

		private void Ctrl_RightToLeftChanged(object sender, EventArgs e)
		{
			// Only outside changes set a new default. For example, with default No, Arabic text
			// sets Yes and the default stays No. Once the text turns neutral, the control goes
			// back to No.
			if (!changingRtlSetting)
				defaultDirection = control.RightToLeft;
		}
	}
}
