using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace PtxUtils.UI
{
	public class SafeComboBox : ComboBox
	{
		public event EventHandler<MouseEventArgs> BeforeMouseDown;

		/// <summary>
		/// BeforeMouseDown fires before base handling, so handlers see the press before the list
		/// reacts.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			if (BeforeMouseDown != null)
				BeforeMouseDown(this, e);
			base.OnMouseDown(e);
		}

		/// <summary>
		/// Fixes the .NET bug where trying to assign text to the combo that isn't in the list causes
		/// the control to throw an exception
		/// </summary>
		[Localizable(true)]
		[Bindable(true)]
		public override string Text {
			get {
				try {
					return base.Text;
				} catch (IndexOutOfRangeException) {
					// This happens sometimes in .net 3.0 even if the item is in the list.
				} catch (ArgumentOutOfRangeException) {
					// This happens in Mono
				}
				// A failed read returns an empty string instead of throwing.
				return "";
			}
			set {
				// The setter ignores the same two exceptions the getter catches, so a failed
				// assignment does not throw.
				ErrorUtils.IgnoreError<IndexOutOfRangeException, ArgumentOutOfRangeException>("Updating text sometimes fails", () => base.Text = value);
			}
		}

	}
}
