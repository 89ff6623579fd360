using System;
using System.Collections;
using System.Windows.Forms;

namespace Paratext.Base.Languages
{
	/// <summary>
	/// Class StringColumnSorter - sorts a ListView on a string column
	/// </summary>
	internal sealed class StringColumnSorter : IComparer
	{
		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="StringColumnSorter"/> class.
		/// </summary>
		public StringColumnSorter()
		{
			Order = SortOrder.None;
		}
		#endregion

		#region IComparer Members

		/// <summary>
		/// Compares the specified x.
		/// </summary>
		/// <param name="x">The x.</param>
		/// <param name="y">The y.</param>
		/// <returns></returns>
		public int Compare(Object x, Object y)
		{
			// With no order set every pair compares equal, so a sort leaves items in whatever
			// order the sort routine produces rather than reordering by text.
			if (Order == SortOrder.None)
			{
				return 0;
			}

			ListViewItem itemX = (ListViewItem)x;
			ListViewItem itemY = (ListViewItem)y;

			// Ordinal comparison orders by character code, not culture, so "Z" sorts before "a".
			// SortColumn must be a valid subitem index for both items.
			int result =
				string.CompareOrdinal(itemX.SubItems[SortColumn].Text, itemY.SubItems[SortColumn].Text);

			switch (Order)
			{
				case SortOrder.Ascending:
					return result;

				case SortOrder.Descending:
					// Negating flips the sign for descending; CompareOrdinal returns a character
					// difference, never int.MinValue, so this cannot overflow.
					return -result;

				default:
					return 0;
			}
		}

		#endregion

		#region Public properties
		/// <summary>
		/// Gets or sets the index of the sort column.
		/// </summary>
		/// <value>The index of the sort column.</value>
		public int SortColumn
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the sort order.
		/// </summary>
		/// <value>The order.</value>
		public SortOrder Order
		{
			get;
			set;
		}

		#endregion
	}
}
