using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Paratext.Data.Filters
{
	/// <summary>
	/// A filter of items made of conditions (<see cref="FilterComponent{T}"/>): it accepts an item when every
	/// condition does (no conditions: every item).
	/// </summary>
	public class CompoundFilter<T> : IFilter<T>
	{
		private readonly List<FilterComponent<T>> filters;

		/// <summary>A filter with no conditions</summary>
		public CompoundFilter()
			: this(false, null, "")
		{
		}

		/// <param name="forceRenderingArray">true for the factory (built-in) filters of an adapter</param>
		/// <param name="owner">what the filter belongs to (null for none)</param>
		/// <param name="description">name of the filter ("" for a filter with no name)</param>
		/// <param name="filters">the conditions</param>
		public CompoundFilter(bool forceRenderingArray, object owner, string description, params FilterComponent<T>[] filters)
			: this(forceRenderingArray, owner, description, (IEnumerable<FilterComponent<T>>)filters)
		{
		}

		public CompoundFilter(bool forceRenderingArray, object owner, string description, IEnumerable<FilterComponent<T>> filters)
		{
			IsFactoryFilter = forceRenderingArray;
			Owner = owner;
			CustomDescription = description ?? "";
			this.filters = (filters ?? Enumerable.Empty<FilterComponent<T>>()).Where(f => f != null).ToList();
		}

		/// <summary>True for the factory (built-in) filters of an adapter</summary>
		public bool IsFactoryFilter { get; }

		public object Owner { get; }

		/// <summary>Name given to the filter ("" when it has none)</summary>
		public string CustomDescription { get; set; }

		/// <summary>Name of the filter, else the descriptions of its conditions</summary>
		public string Description => !string.IsNullOrEmpty(CustomDescription) ? CustomDescription :
			string.Join(", ", filters.Select(f => f.Description));

		/// <summary>Icon shown beside the filter in a menu (null for none)</summary>
		public Image Icon { get; set; }

		/// <summary>The conditions, cheapest first</summary>
		public IEnumerable<FilterComponent<T>> ActiveFilters => filters.OrderBy(f => f.Priority);

		public bool Accept(T item)
		{
			return ActiveFilters.All(f => f.Accept(item));
		}

		/// <summary>The first condition of the given kind, or null</summary>
		public TFilter GetFilterComponent<TFilter>() where TFilter : FilterComponent<T>
		{
			return filters.OfType<TFilter>().FirstOrDefault();
		}

		/// <summary>
		/// A copy of this filter where the conditions of the given kind are replaced by the given condition (or
		/// removed when it is null)
		/// </summary>
		public CompoundFilter<T> WithFilterComponent<TFilter>(TFilter filter) where TFilter : FilterComponent<T>
		{
			var newFilters = filters.Where(f => !(f is TFilter)).Select(f => f.Clone()).ToList();
			if (filter != null)
				newFilters.Add(filter);
			return new CompoundFilter<T>(false, Owner, "", newFilters);
		}

		public CompoundFilter<T> Clone()
		{
			return new CompoundFilter<T>(IsFactoryFilter, Owner, CustomDescription, filters.Select(f => f.Clone()));
		}

		public override bool Equals(object obj)
		{
			return obj is CompoundFilter<T> other && other.CustomDescription == CustomDescription &&
				other.IsFactoryFilter == IsFactoryFilter && other.filters.Count == filters.Count &&
				filters.All(f => other.filters.Contains(f));
		}

		public override int GetHashCode()
		{
			return CustomDescription.GetHashCode() ^ filters.Count;
		}

		public override string ToString()
		{
			return Description;
		}
	}
}
