/*
 * Maps DialogResult values onto AlertResult and finds a rectangle's center point.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PtxUtils;

namespace PtxUtils.UI.Winforms
{
	public static class FormUtils
	{
		/// <summary>
		/// OK, Retry and Yes are affirmative; Abort and No are negative. Any other value, such as
		/// None or Ignore, throws.
		/// </summary>
		public static AlertResult ToAlertResult(this DialogResult result)
		{
			switch (result)
			{
				case DialogResult.OK:
				case DialogResult.Retry:
				case DialogResult.Yes:
					return AlertResult.Affirmative;
				case DialogResult.Abort:
				case DialogResult.No:
					return AlertResult.Negative;
				case DialogResult.Cancel:
					return AlertResult.Cancel;
				default:
					throw new ArgumentOutOfRangeException(nameof(result), result, "Unknown value for result");
			}
		}

		public static Point Center(this Rectangle rect)
		{
			// Integer division truncates: a rectangle 5 wide at Left 0 centers at X 2.
			return new Point(rect.Left + rect.Width / 2, rect.Top + rect.Height / 2);
		}
	}
}
