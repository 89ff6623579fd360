using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace PtxUtils.UI
{
	/// <summary>An item for a list or combo box: the text shown, and the value it stands for.</summary>
	public class DisplayValue : IComparable<DisplayValue>
	{
		public DisplayValue(IComparable display, object value)
		{
			Display = display;
			Value = value;
		}

		/// <summary>What is shown (its ToString) and sorted on.</summary>
		public IComparable Display { get; }

		public object Value { get; }

		public int CompareTo(DisplayValue other)
		{
			if (Display == null)
				return other?.Display == null ? 0 : -1;
			return other?.Display == null ? 1 : Display.CompareTo(other.Display);
		}

		public override string ToString()
		{
			return Display?.ToString() ?? "";
		}
	}

	/// <summary>A list of <see cref="DisplayValue"/>s, put into combo boxes.</summary>
	public class DisplayValueList : List<DisplayValue>
	{
		public DisplayValueList()
		{
		}

		public DisplayValueList(IEnumerable<DisplayValue> items)
			: base(items)
		{
		}

		public void Add(IComparable display, object value)
		{
			Add(new DisplayValue(display, value));
		}

		/// <summary>Index of the first item whose value equals value; -1 when there is none.</summary>
		public int LookupValueIndex(object value)
		{
			return FindIndex(dv => Equals(dv.Value, value));
		}

		/// <summary>Index of the first item whose value equals value; defaultIndex when there is none.</summary>
		public int LookupValueIndex(object value, int defaultIndex)
		{
			int index = LookupValueIndex(value);
			return index < 0 ? defaultIndex : index;
		}

		/// <summary>Fills the combo box with the items (sorted by what they show, when sort is set).</summary>
		public void AddToComboBox(ComboBox comboBox, bool sort = false)
		{
			if (sort)
				Sort();
			comboBox.BeginUpdate();
			comboBox.Items.Clear();
			comboBox.Items.AddRange(this.Cast<object>().ToArray());
			comboBox.EndUpdate();
		}

		public void AddToComboBox(ToolStripComboBox comboBox, bool sort = false)
		{
			AddToComboBox(comboBox.ComboBox, sort);
		}

		/// <summary>Fills the list box with the items (sorted by what they show, when sort is set).</summary>
		public void AddToListBox(ListBox listBox, bool sort = false)
		{
			if (sort)
				Sort();
			listBox.BeginUpdate();
			listBox.Items.Clear();
			listBox.Items.AddRange(this.Cast<object>().ToArray());
			listBox.EndUpdate();
		}
	}
}
