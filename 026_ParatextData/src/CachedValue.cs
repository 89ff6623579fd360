using System;

namespace Paratext.Data
{
	/// <summary>
	/// A value made when first asked for (by the given function), or set directly; thread safe.
	/// </summary>
	public class CachedValue<T> where T : class
	{
		private readonly object sync = new object();
		private readonly Func<T> create;
		private T value;

		public CachedValue(Func<T> create)
		{
			this.create = create;
		}

		public T Value
		{
			get
			{
				lock (sync)
					return value ?? (value = create());
			}
		}

		public void Set(T newValue)
		{
			lock (sync)
				value = newValue;
		}

		/// <summary>Forgets the value, so that it is made again when next asked for.</summary>
		public void Reset()
		{
			Set(null);
		}
	}
}
