namespace Paratext.Data.Filters
{
	/// <summary>
	/// One condition of a filter of items (e.g. "spelling status is incorrect"). A compound filter accepts an
	/// item when all its conditions do.
	/// </summary>
	public abstract class FilterComponent<T>
	{
		public abstract FilterComponent<T> Clone();

		/// <summary>Order in which conditions are tried (lower first): cheap conditions get low numbers</summary>
		public abstract int Priority { get; }

		public abstract bool Accept(T item);

		/// <summary>Description of the condition shown to the user</summary>
		public abstract string Description { get; }

		/// <summary>True when the other condition is the same as this one</summary>
		protected abstract bool Equals(FilterComponent<T> other);

		public override bool Equals(object obj)
		{
			return obj is FilterComponent<T> other && other.GetType() == GetType() && Equals(other);
		}

		public override int GetHashCode()
		{
			return GetType().GetHashCode();
		}
	}
}
