using System;

namespace PtxUtils
{
	/// <summary>
	/// Wherever data reference is needed, make it accessible through DataSettings, instead of expecting
	/// them to be thrown in a static class. It is important to Initialize it before using it, however.
	/// </summary>
	/// <typeparam name="T">The data object</typeparam>
	public class DataSettings<T>
	{
		/// <summary>
		/// Stays default(T) until Initialize is called; one value is shared per closed type T.
		/// </summary>
		public static T Default { get; private set; }

		public static void Initialize(T settings)
		{
			// Null is rejected so Default, once set, is never null.
			if (settings == null)
				throw new ArgumentNullException("settings");
			Default = settings;
		}
	}
}
