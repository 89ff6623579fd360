// Stand-in for the enumerable extension methods of SIL.Linq (SIL core library) that callers use.
using System;
using System.Collections.Generic;

namespace SIL.Linq
{
	public static class EnumerableExtensions
	{
		/// <summary>Runs the action on each item in turn.</summary>
		public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
		{
			foreach (T item in items)
				action(item);
		}
	}
}
