using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;
using PtxUtils;

namespace CBUtilities
{
	/// <summary>
	/// This is meant to be a ListBox helper. It performs a type of string search on
	/// the items in a given list. Once a ListBox is assigned as the search target, its key press
	/// events update the text for searching and highlight the matching item in the list.
	/// Text updates are done through the UI via a tool tip, and search results are highlighted for selection.
	/// Searches always happen over letters, and backspace removes a letter from the search string.
	/// Escape clears search text entirely.
	/// </summary>
	/// <example>
	/// public void AssignSearchHelper
	///	{
	///		listboxSearchHelper.SearchTarget = this;
	///	}
	/// </example>
	/// <remarks>
	/// The search goes through the items in the list until it encounters a string that's
	/// greater than the search text, then it selects the one before it.
	/// </remarks>
	public class ListBoxSearch : Component
	{
		private ListBox searchTarget;
		private IComparer<string> stringComparer;
		private CultureInfo culture;
		/// <summary>
		/// The scan starts at this index, so items before it are never matched.
		/// </summary>
		private int searchStartIndex;
		private string searchText;
		private CustomToolTip uiToolTip;
		/// <summary>
		/// This flag is true only while PerformSearch is changing the selection.
		/// </summary>
		private bool indexUpdate = false;

		/// <summary>
		/// Initializes a new instance of the <see cref="ListBoxSearch"/> class.
		/// </summary>
		public ListBoxSearch( )
		{
			InitializeComponent();
			searchText = "";
			culture = CultureInfo.InvariantCulture;
			// Culture and comparer can be replaced through the setters; the constructor sets the
			// invariant culture and the comparer from PtxUtils.
			stringComparer = PtxUtils.StringUtils.CreateStringComparer();
		}

		/// <summary>
		/// Gets or sets the search target.
		/// </summary>
		/// <value>The search target.</value>
		public ListBox SearchTarget
		{
			get { return searchTarget; }

			set
			{
				searchTarget = value;
				// Handlers are attached each time a list is assigned, and none are removed from a
				// list assigned earlier.
				if ( searchTarget != null )
				{
					searchTarget.KeyPress += new KeyPressEventHandler( searchTarget_KeyPress );
					searchTarget.SelectedIndexChanged += new EventHandler( searchTarget_SelectedIndexChanged );
					uiToolTip.Font = searchTarget.Font;
				}
			}
		}

		/// <summary>
		/// Gets or sets the search start index.
		/// </summary>
		/// <value>The index at which the search starts.</value>
		public int SearchStartIndex
		{
			get { return searchStartIndex; }
			set { searchStartIndex = value; }
		}

		/// <summary>
		/// Sets the string comparer.
		/// </summary>
		/// <value>The string comparer.</value>
		public IComparer<string> StringComparer
		{
			set { stringComparer = value; }
		}

		/// <summary>
		/// Sets the culture.
		/// </summary>
		/// <value>The culture.</value>
		public CultureInfo Culture
		{
			set { culture = value; }
		}

		/// <summary>
		/// Handles the SelectedIndexChanged event of the searchTarget control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		private void searchTarget_SelectedIndexChanged( object sender, EventArgs e )
		{
			// the selected index changes before we can afford to throw away the search text,
			// so don't do anything if we've caused the change
			if (!indexUpdate)
			{
				// Any selection change that did not come from PerformSearch, such as a mouse click
				// or arrow key, starts a new search.
				searchText = "";
				if(!searchTarget.IsDisposed)
					uiToolTip.Hide( searchTarget );
			}
		}

		/// <summary>
		/// Handles the KeyPress event of the searchTarget control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.Forms.KeyPressEventArgs"/> instance containing the event data.</param>
		private void searchTarget_KeyPress( object sender, KeyPressEventArgs e )
		{
			// escape - clear search text
			if ( e.KeyChar == 27 )
			{
				e.Handled = true;
				searchText = "";
				uiToolTip.Hide( searchTarget );
				return;
			}
			// backspace - remove last letter
			else if ( e.KeyChar == 8 )
			{
				e.Handled = true;
				if ( searchText.Length > 0 )
					searchText = searchText.Substring( 0, searchText.Length - 1 );
			}
			// don't add enter/return or any other control characters, but they need to
			// pass through us and reach whatever might want to process them
			else if ( char.IsControl( e.KeyChar ) || e.KeyChar == '\r' || e.KeyChar == '\n' )
				return;
			// we're adding a letter or punctuation
			else
			{
				// don't let whoever owns the list process this key
				e.Handled = true;
				// add the letter to the current search text
				searchText += e.KeyChar.ToString(); // avoid automatic char->int conversion
			}
			// The tooltip sits one font height plus 2 pixels above the list; an empty search text
			// hides it instead.
			if ( searchText.Length > 0 )
				uiToolTip.Show( string.Format( "Finding:{0}", searchText ), searchTarget, new System.Drawing.Point( 0, -uiToolTip.Font.Height - 2 ) );
			else
				uiToolTip.Hide( searchTarget );
			// do the search and select whatever it matched
			PerformSearch();
		}

		/// <summary>
		/// Performs the various types of searces and indexing operations necessary
		/// to get the items and selection correct.
		/// </summary>
		private void PerformSearch()
		{
			// PerformSearch returns without doing anything when no list is assigned or the list is
			// empty, so the selection code below never runs with Count of 0.
			if ( searchTarget == null )
				return;
			if ( searchTarget.Items.Count == 0 )
				return;
			// typical search
			for ( int i = searchStartIndex; i < searchTarget.Items.Count; i++ )
			{
				// perform a more case insensitive search
				string text = searchTarget.GetItemText( searchTarget.Items[i] );
				// Both sides are upper-cased with the given culture before comparing, so "abc" and
				// "ABC" compare equal; the comparer then only sees upper-case text.
				int result = stringComparer.Compare( text.ToUpper( culture ), searchText.ToUpper( culture ) );
				// exact match - select it
				if ( result == 0 )
				{
					// The flag stays set while the selection changes, so the SelectedIndexChanged
					// handler keeps the search text instead of clearing it.
					indexUpdate = true;
					searchTarget.ClearSelected();
					searchTarget.SelectedIndex = i;
					searchTarget.TopIndex = i;
					indexUpdate = false;
					return;
				}
				// if we pass up the search text, we want to select the previous entry
				else if ( result > 0 )
				{
					// The first item that sorts after the search text ends the scan, and the item
					// just before it is chosen; with items "A","C" and search "B", "C" is the
					// first to sort after, so "A" is selected.
					indexUpdate = true;
					searchTarget.ClearSelected();
					// When the very first item scanned already sorts after the search text, index
					// 0 is used, since i - 1 would be -1.
					searchTarget.SelectedIndex = (i > 0 ? i - 1 : 0); // safety check
					searchTarget.TopIndex = (i > 0 ? i - 1 : 0); // safety check
					indexUpdate = false;
					return;
				}
			}
			// nothing matched, so scroll and select the bottom
			indexUpdate = true;
			searchTarget.ClearSelected();
			searchTarget.SelectedIndex = searchTarget.Items.Count - 1;
			searchTarget.TopIndex = searchTarget.Items.Count - 1;
			indexUpdate = false;
		}

		private void InitializeComponent( ) {
			this.uiToolTip = new CBUtilities.CustomToolTip();
		}
	}
}
