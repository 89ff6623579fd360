using System;
using System.Windows.Forms;

namespace PtxUtils.UI
{
	/// <summary>
	/// This class is used as a helper to tell when the combo box value changed because one
	/// can't get an event that happens only when the dropdown list is closed.
	/// Another problem is that the SelectionChanged event occurs when just pressing enter,
	/// but not when clicking in the text field (and pressing enter).
	/// </summary>
	public class ToolStripComboBoxHelper
	{
		private readonly ToolStripComboBox comboBox;
		private readonly EventHandler onComboBoxValueChanged;
		private int prevSelectedIndex;
		private bool escapePressed;

		/// <summary>
		/// The comboBox passed to this constructor will have its DropDownClosed event hooked up
		/// to this class.
		/// </summary>
		/// <param name="comboBox"></param>
		/// <param name="onComboBoxValueChanged"></param>
		public ToolStripComboBoxHelper(ToolStripComboBox comboBox, EventHandler onComboBoxValueChanged)
		{
			// Only the callback is checked; a null comboBox fails at the first access below.
			if (onComboBoxValueChanged == null)
				throw new ArgumentNullException("onComboBoxValueChanged");
			this.comboBox = comboBox;
			UpdateSelectedIndex();
			this.comboBox.DropDownClosed += CheckIndexChanged;
			this.comboBox.Leave += CheckIndexChanged;
			this.comboBox.KeyDown += comboBox_KeyDown;
			this.onComboBoxValueChanged = onComboBoxValueChanged;
		}

		public int SelectedIndex {
			get { return comboBox.SelectedIndex; }
			// Setting here also moves the baseline, so this change never raises the callback.
			set {
				comboBox.SelectedIndex = value;
				prevSelectedIndex = value;
			}
		}

		private void comboBox_KeyDown(object sender, KeyEventArgs e)
		{
			// Enter runs the same check as closing the list or leaving the box.
			if (e.KeyCode == Keys.Return)
				CheckIndexChanged(sender, EventArgs.Empty);
			if (e.KeyCode == Keys.Escape)
				escapePressed = true;
		}

		private void CheckIndexChanged(object sender, EventArgs e)
		{
			// Escape puts back the last recorded index and always raises the callback, even when
			// nothing changed.
			if (escapePressed) {
				escapePressed = false;
				comboBox.SelectedIndex = prevSelectedIndex;
				onComboBoxValueChanged(sender, e);
			}
			// The callback fires only when the index differs from the last recorded one;
			// re-confirming the same choice is ignored.
			if (comboBox.SelectedIndex == prevSelectedIndex)
				return;
			UpdateSelectedIndex();
			onComboBoxValueChanged(sender, e);
		}

		private void UpdateSelectedIndex()
		{
			prevSelectedIndex = comboBox.SelectedIndex;
		}
	}
}
