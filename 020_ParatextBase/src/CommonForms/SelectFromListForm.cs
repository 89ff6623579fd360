/*
 * Shows a modal list box built from a DisplayValueList and returns the values behind the items the
 * user chose. ShowListForm builds the private form, shows it, and reads the selection only after
 * OK. The constructor docks the controls and preselects the first item, so OK with no click still
 * returns something.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using NetLoc;
using PtxUtils.UI;

namespace Paratext.Base.CommonForms
{
	/// <summary>Lets the user choose one or more items of a list.</summary>
	public class SelectFromListForm : Form
	{
		private readonly ListBox lstItems = new ListBox { Dock = DockStyle.Fill };

		private SelectFromListForm(DisplayValueList items, string title, string help, SelectionMode mode)
		{
			Text = title;
			lstItems.SelectionMode = mode;
			items.AddToListBox(lstItems);
			var lblHelp = new Label { Text = help ?? "", Dock = DockStyle.Top, AutoSize = true };
			var btnOk = new Button { Text = Localizer.Str("SelectFromListForm_1", "OK"), DialogResult = DialogResult.OK, Dock = DockStyle.Right };
			var btnCancel = new Button { Text = Localizer.Str("SelectFromListForm_2", "Cancel"), DialogResult = DialogResult.Cancel, Dock = DockStyle.Right };
			var buttons = new Panel { Dock = DockStyle.Bottom, Height = 30 };
			buttons.Controls.Add(btnOk);
			buttons.Controls.Add(btnCancel);
			Controls.Add(lstItems);
			Controls.Add(lblHelp);
			Controls.Add(buttons);
			AcceptButton = btnOk;
			CancelButton = btnCancel;
			// Preselecting index 0 lets Enter at once return the first item; an empty list leaves
			// nothing selected, and then OK yields an empty list rather than null.
			if (lstItems.Items.Count > 0)
				lstItems.SelectedIndex = 0;
		}

		/// <summary>Shows the list; the values of the items chosen, null when the user cancels.</summary>
		public static List<T> ShowListForm<T>(DisplayValueList items, string title, string help, SelectionMode mode)
		{
			using (var form = new SelectFromListForm(items, title, help, mode))
			{
				if (form.ShowDialog() != DialogResult.OK)
					return null;
				// Each chosen item's Value is cast to T, so a value of another type throws
				// InvalidCastException here.
				return form.lstItems.SelectedItems.Cast<DisplayValue>().Select(d => (T)d.Value).ToList();
			}
		}
	}
}
