/*
 * Shows a checked list in which each choice is displayed by its text (the key) and returned by its
 * id (the value). Show builds the form, shows it modally, reads the checked ids after OK and
 * disposes the form. When allowMultiple is false, checking one item unchecks all the others, so at
 * most one id comes back.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using NetLoc;

namespace Paratext.Base.CommonForms
{
	/// <summary>
	/// Lets the user check items of a list (shown by their text, returned by their ids), e.g. the categories or
	/// semantic domains of biblical terms to show.
	/// </summary>
	public sealed class ListChooserForm : Form
	{
		private readonly CheckedListBox items = new CheckedListBox { Dock = DockStyle.Fill, CheckOnClick = true, IntegralHeight = false };

		private ListChooserForm(IEnumerable<KeyValuePair<string, string>> choices, ICollection<string> selectedIds, string title,
			string description, bool sortItems, bool allowMultiple)
		{
			Text = title;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new System.Drawing.Size(360, 320);
			MinimizeBox = MaximizeBox = false;
			// Sorting is by the displayed text; otherwise the caller's order is kept.
			var list = sortItems ? choices.OrderBy(c => c.Key) : choices;
			foreach (var choice in list)
				items.Items.Add(new Choice(choice), selectedIds?.Contains(choice.Value) == true);
			if (!allowMultiple)
				items.ItemCheck += (s, e) =>
				{
					if (e.NewValue == CheckState.Checked)
						foreach (int index in items.CheckedIndices.Cast<int>().Where(i => i != e.Index).ToList())
							items.SetItemChecked(index, false);
				};

			var ok = new Button { Text = Localizer.Str("ListChooserForm_1", "OK"), DialogResult = DialogResult.OK };
			var cancel = new Button { Text = Localizer.Str("ListChooserForm_2", "Cancel"), DialogResult = DialogResult.Cancel };
			var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true, FlowDirection = FlowDirection.RightToLeft };
			buttons.Controls.Add(cancel);
			buttons.Controls.Add(ok);
			// The Fill list is added first, so the Top label and Bottom buttons added after it are
			// docked first and the list takes the remaining space.
			Controls.Add(items);
			Controls.Add(new Label { Dock = DockStyle.Top, AutoSize = true, Text = description, Padding = new Padding(4) });
			Controls.Add(buttons);
			AcceptButton = ok;
			CancelButton = cancel;
		}

		/// <summary>
		/// Shows the items (text, id) with the selected ids checked; the ids checked, null when the user cancels.
		/// </summary>
		public static List<string> Show(IWin32Window owner, IEnumerable<KeyValuePair<string, string>> choices, List<string> selectedIds,
			string title, string description, string name, bool sortItems, bool allowMultiple)
		{
			using (var form = new ListChooserForm(choices, selectedIds, title, description, sortItems, allowMultiple) { Name = name })
			{
				if (form.ShowDialog(owner) != DialogResult.OK)
					return null;
				// The ids are read before the using block disposes the form, and they come back in
				// list order.
				return form.items.CheckedItems.Cast<Choice>().Select(c => c.Id).ToList();
			}
		}

		private sealed class Choice
		{
			private readonly string text;

			public Choice(KeyValuePair<string, string> choice)
			{
				text = choice.Key;
				Id = choice.Value;
			}

			public string Id { get; }

			/// <summary>
			/// The list box displays each Choice by this text.
			/// </summary>
			public override string ToString() => text;
		}
	}
}
