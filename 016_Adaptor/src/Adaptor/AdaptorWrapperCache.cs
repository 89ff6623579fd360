using System;
using System.Collections.Generic;

namespace Adaptor
{
	/// <summary>
	/// This is useful for when a stateless gecko object needs to be converted to a stateful adaptor
	/// object which persists while the gecko object may only be around once (e.g., when you
	/// call property getter that returns a wrapped COM object, you get a new wrapper each time).  
	/// </summary>
	/// <typeparam name="TGecko"></typeparam>
	/// <typeparam name="TWrapper"></typeparam>
	internal class AdaptorWrapperCache<TGecko, TWrapper> where TGecko : class
	{
		public delegate TWrapper CreateWrapper(FirefoxHtmlEditor editor, TGecko instance);

		private readonly CreateWrapper m_creator;
		/// <summary>
		/// Wrappers are held weakly, so a collected wrapper is recreated. The Gecko keys are held
		/// strongly until Clear().
		/// </summary>
		private readonly Dictionary<TGecko,WeakReference> m_cache= new Dictionary<TGecko, WeakReference>();
		public AdaptorWrapperCache(CreateWrapper creator)
		{
			m_creator = creator;
		}

		public TWrapper Get(FirefoxHtmlEditor editor, TGecko instance)
		{
			if (instance == null)
				return default(TWrapper);

			WeakReference weakReference;
			// The dictionary uses TGecko equality, so only equal Gecko objects share a wrapper.
			if (m_cache.TryGetValue(instance, out weakReference))
			{
				object o = weakReference.Target;
				if (o != null)
					return (TWrapper) o;
			}


			TWrapper newOne = m_creator(editor, instance);
			m_cache[instance] = new WeakReference(newOne);
			return newOne;
		}
		public void Clear()
		{
			m_cache.Clear();
		}


	}
}
