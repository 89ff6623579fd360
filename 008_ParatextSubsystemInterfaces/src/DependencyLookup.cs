/*
 * Keeps a static registry that maps each type either to a ready instance or to a factory, and Get
 * resolves that entry on demand.
 */
using System;
using System.Collections.Generic;

namespace Paratext.SubsystemInterfaces
{
	public static class DependencyLookup
	{
		private static readonly Dictionary<Type, object> implementations = new Dictionary<Type, object>();
		public static void Set<T>(T implementation)
		{
			if (Equals(implementation, null))
				throw new ArgumentNullException(nameof(implementation));
			// Dictionary.Add throws for a key that is already present, so each type can be set
			// only once.
			implementations.Add(typeof(T), implementation);
		}

		public static void Set<T>(Func<T> implementationCreator)
		{
			if (Equals(implementationCreator, null))
				throw new ArgumentNullException(nameof(implementationCreator));
			implementations.Add(typeof(T), implementationCreator);
		}

		public static T Get<T>()
		{
			implementations.TryGetValue(typeof(T), out object implementation);
			switch (implementation)
			{
				// An unregistered type gives default(T) rather than an exception.
				case null:
					return default(T);
				case T implement:
					return implement;
				default:
					// Any entry that is not a T was stored by the factory overload, so it is
					// invoked again on every Get.
					Func<T> implementationCreator = (Func<T>)implementation;
					return implementationCreator();
			}
		}
	}
}
