using System.Collections.Generic;

namespace PtxUtils
{
	/// <summary>Extension methods to IDictionary{TKey, TValue}.</summary>
	public static class DictionaryExtensions
	{
		/// <summary>Get the value associated with a key.</summary>
		/// <param name="d">The dictionary.</param>
		/// <param name="key">The key to look for.</param>
		/// <param name="defaultValue">A value to use if the
		///     <paramref name="key"/> is not defined.</param>
		/// <param name="addDefault">Should the defaultValue be added to the dictionary?</param>
		/// <typeparam name="TKey">The type of a key in the dictionary.</typeparam>
		/// <typeparam name="TValue">The type of value in the dictionary.</typeparam>
		/// <returns>The value associated with the key if defined, otherwise
		///     <paramref name="defaultValue"/>.</returns>
		public static TValue Get<TKey, TValue>(this IDictionary<TKey, TValue> d, TKey key,
			TValue defaultValue, bool addDefault = false)
		{
			// A null dictionary acts as empty, and addDefault has no effect then.
			if (d == null)
				return defaultValue;

			if (d.TryGetValue(key, out var value))
			{
				return value;
			}

			// The default is stored only when the key was missing, so later calls return it even
			// if they pass a different default.
			if (addDefault)
				d.Add(key, defaultValue);

			return defaultValue;
		}

		/// <summary>Get the value associated with a key.</summary>
		/// <param name="d">The dictionary.</param>
		/// <param name="key">The key to look for.</param>
		/// <param name="defaultValue">A value to use if the
		///     <paramref name="key"/> is not defined.</param>
		/// <typeparam name="TKey">The type of a key in the dictionary.</typeparam>
		/// <typeparam name="TValue">The type of value in the dictionary.</typeparam>
		/// <returns>The value associated with the key if defined, otherwise
		///     <paramref name="defaultValue"/>.</returns>
		public static TValue Get<TKey, TValue>(this IReadOnlyDictionary<TKey, TValue> d, TKey key,
			TValue defaultValue)
		{
			// A Dictionary implements both interfaces. A three-argument call binds to this
			// overload because the other one would need its optional argument filled in.
			if (d == null)
				return defaultValue;

			if (d.TryGetValue(key, out var value))
			{
				return value;
			}

			return defaultValue;
		}

		/// <summary>The value associated with a key, or the type's default (e.g. null) when it is not defined.</summary>
		public static TValue Get<TKey, TValue>(this IDictionary<TKey, TValue> d, TKey key)
		{
			return d.Get(key, default(TValue), false);
		}

		public static SerializableDictionary<TKey, TValue> ToSerializableDictionary<TKey, TValue>(
			this IDictionary<TKey, TValue> d)
		{
			var dict = new SerializableDictionary<TKey, TValue>();
			// A null d throws when enumerated.
			foreach (var kvp in d)
			{
				dict.Add(kvp.Key, kvp.Value);
			}
			return dict;
		}
	}
}
