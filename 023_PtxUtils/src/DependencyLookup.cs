using System;
using System.Collections.Generic;

namespace PtxUtils
{
	/// <summary>
	/// Dependency Lookup is a very basic dependency injection container
	/// You can use this to allow optional dependencies on other libraries
	/// </summary>
	public static class DependencyLookup
	{
		/// <summary>
		/// Keyed by the registered type T. The value is an instance, a Func&lt;T&gt; or a
		/// Func&lt;object, T&gt;, and all three share one key per type.
		/// </summary>
		static readonly Dictionary<Type, object> implementations = new Dictionary<Type, object>();

		/// <summary>
		/// Registers an instance of an object as an implementation
		/// </summary>
		/// <param name="implementation">The type of an implementation</param>
		/// <typeparam name="T">The type to register</typeparam>
		public static void Set<T>(T implementation)
		{
			if (Equals(implementation, null))
				throw new ArgumentNullException("implementation");

			// Dictionary.Add throws ArgumentException if anything is already registered for T,
			// whichever Set overload registered it.
			implementations.Add(typeof(T), implementation);
		}

		/// <summary>
		/// Registers a function that returns an instance of an implementation
		/// </summary>
		/// <param name="implementationCreator">a function to create an implementation</param>
		/// <typeparam name="T">the type to register</typeparam>
		public static void Set<T>(Func<T> implementationCreator)
		{
			if (Equals(implementationCreator, null))
				throw new ArgumentNullException("implementationCreator");

			implementations.Add(typeof(T), implementationCreator);
		}

		/// <summary>
		/// Registers a function that returns an instance of an implementation
		/// </summary>
		/// <param name="implementationCreator">a function to create an implementation based on some object</param>
		/// <typeparam name="T">the type to register</typeparam>
		public static void Set<T>(Func<object, T> implementationCreator)
		{
			if (Equals(implementationCreator, null))
				throw new ArgumentNullException("implementationCreator");

			implementations.Add(typeof(T), implementationCreator);
		}

		/// <summary>
		/// Gets an instance of an implementation
		/// </summary>
		/// <typeparam name="T">the type to lookup</typeparam>
		/// <returns>an instance of an implementation or default(T) if it hasn't been registered</returns>
		public static T Get<T>()
		{
			implementations.TryGetValue(typeof(T), out object implementation);

			if (implementation == null)
				return default;
			// An instance is returned as is. Anything else is taken to be a Func<T> and invoked on
			// every call. A type registered with Func<object, T> makes this cast throw
			// InvalidCastException.
			if (implementation is T t)
				return t;

			return ((Func<T>)implementation)();
		}

		/// <summary>
		/// Gets an instance of an implementation based on the passed in parameter
		/// </summary>
		/// <typeparam name="T">the type to lookup</typeparam>
		/// <typeparam name="TP">the type of the parameter</typeparam>
		/// <param name="param">the parameter to pass to the implementation</param>
		/// <exception cref="ArgumentException">
		/// Thrown if the implementation hasn't been registered
		/// </exception>
		/// <returns>an instance of an implementation</returns>
		public static T Get<T>(object param)
		{
			if (!implementations.TryGetValue(typeof(T), out object implementation))
				throw new ArgumentException("No implementation registered for type " + typeof(T).FullName);

			// Only a Func<object, T> registration works here. An instance or a Func<T> makes the
			// cast throw InvalidCastException.
			return ((Func<object, T>)implementation)(param);
		}

		/// <summary>
		/// Determines whether an implementation was registered for the type
		/// </summary>
		/// <typeparam name="T">the type to lookup</typeparam>
		/// <returns>true if the type has been registered, otherwise false</returns>
		public static bool Exists<T>()
		{
			return implementations.ContainsKey(typeof(T));
		}
	}
}
