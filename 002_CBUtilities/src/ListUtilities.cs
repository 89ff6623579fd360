using System.Collections.Generic;

namespace CBUtilities
{
	/// <summary>
	/// Static utilities for operating on lists.
	/// </summary>
	public static class ListUtilities
	{
		/// <summary>
		/// Finds the smallest item in a list of comparable items.
		/// </summary>
		/// <typeparam name="T">Type of elements stored in list.</typeparam>
		/// <param name="list">The list to to find the smallest item in.</param>
		/// <returns>The smallest item in the list.</returns>
		public static T FindSmallestItem<T>( List<T> list ) where T : System.IComparable
		{
			// An empty list makes list[0] throw, and null items throw on CompareTo.
			T smallest = list[0];
			for ( int i = 1; i < list.Count; i++ )
			{
				T current = list[i];
				// Only a strictly smaller item replaces the current one, so among equal items the
				// first one wins.
				if ( current.CompareTo( smallest ) < 0 )
					smallest = current;
			}
			return smallest;
		}

		/// <summary>
		/// Finds the largest item in a list of comparable items.
		/// </summary>
		/// <typeparam name="T">Type of elements stored in list.</typeparam>
		/// <param name="list">The list to to find the largest item in.</param>
		/// <returns>Returns the largest item in the list.</returns>
		public static T FindLargestItem<T>( List<T> list ) where T : System.IComparable
		{
			T largest = list[0];
			for ( int i = 1; i < list.Count; i++ )
			{
				T current = list[i];
				// Only a strictly larger item replaces the current one, so among equal items the
				// first one wins.
				if ( current.CompareTo( largest ) > 0 )
					largest = current;
			}
			return largest;
		}

		/// <summary>
		/// Finds a unique set of the items in a list.
		/// </summary>
		/// <typeparam name="T">Type of elements stored in list.</typeparam>
		/// <param name="list">The list to to find the unique items in.</param>
		/// <returns>The unique items in the list.</returns>
		public static List<T> FindUniqueItems<T>( List<T> list )
		{
			// The dictionary keys use default equality for T; a null entry throws when used as a
			// key.
			Dictionary<T, T> useDictionary = new Dictionary<T, T>();

			foreach ( T entry in list )
				useDictionary[entry] = entry;

			// The order of the result follows the dictionary keys and is not promised to match the
			// input.
			return new List<T>( useDictionary.Keys );
		}
	}
}
