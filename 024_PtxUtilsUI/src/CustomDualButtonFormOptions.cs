using System;
using System.Drawing;

namespace PtxUtils.UI
{
	/// <summary>Optional settings of a <see cref="CustomDualButtonForm"/>.</summary>
	public class CustomDualButtonFormOptions
	{
		/// <summary>When set, a "More help" button shows and runs it.</summary>
		public Action DisplayHelp { get; set; }

		public bool ShowCancelButton { get; set; }

		/// <summary>Button2 makes the second (No) button the default.</summary>
		public AlertDefaultButton DefaultButton { get; set; } = AlertDefaultButton.Button1;

		/// <summary>When set, a check box with this text must be ticked before the first button is enabled.</summary>
		public string CheckBoxConfirmText { get; set; }

		/// <summary>Image shown on the first button.</summary>
		public Image Button1Image { get; set; }
	}
}
