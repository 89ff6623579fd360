using System;

namespace PtxUtils
{
	/// <summary>
	/// Abstracts the pattern for checking whether a member has been initialized already, and if not
	/// provides the logic for the initialization process, and stores the initialized value for future
	/// access.  The operator returns the initialized value.
	/// </summary>
	/// <typeparam name="T">The type of the value</typeparam>
	public sealed class LazyInitHelper<T>
	{
		private readonly Func<T> initValue;
		private T valueInternal;
		private readonly object syncObj = new object();

		/// <summary>
		/// Helper class for lazy initialization
		/// </summary>
		/// <param name="initValue">Action to initialize the value</param>
		public LazyInitHelper(Func<T> initValue)
		{
			this.initValue = initValue;
		}

		internal T InternalValue
		{
			get
			{
				lock (syncObj)
				{
					return valueInternal;
				}
			}
		}

		/// <summary>
		/// Returns true if the value has been initialized.
		/// </summary>
		public bool IsInitialized
		{
			get
			{
				lock (syncObj)
				{
					// A value equal to default(T), such as null or 0, counts as uninitialized. If
					// the factory returns it, the factory runs again on every Value access.
					return !Equals(valueInternal, default(T));
				}
			}
		}

		/// <summary>
		/// Returns the initialized value.
		/// </summary>
		public T Value
		{
			get
			{
				// lock is re-entrant on the same thread, so the nested lock inside IsInitialized
				// does not deadlock.
				lock (syncObj)
				{
					if (!IsInitialized)
						valueInternal = initValue();
					return valueInternal;
				}
			}
		}

		/// <summary>
		/// Changes the value to the given value
		/// </summary>
		public void Set(T value)
		{
			// The previous value is disposed even if it is the same object as the one being set.
			lock (syncObj)
			{
				(valueInternal as IDisposable)?.Dispose();
				valueInternal = value;
			}
		}

		/// <summary>
		/// Resets the initialized value.  The next access will recreate the value.
		/// </summary>
		public void Reset()
		{
			// Disposes the current value, so callers must not keep using a reference to it after
			// Reset.
			lock (syncObj)
			{
				(valueInternal as IDisposable)?.Dispose();
				valueInternal = default(T);
			}
		}

		/// <summary>
		/// Returns the initialized value
		/// </summary>
		public static implicit operator T(LazyInitHelper<T> lazy)
		{
			return lazy.Value;
		}
	}
}
