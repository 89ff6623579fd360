/*
 * Holds a Paratext WriteLock for a plugin and records the scope the plugin says it changed.
 * ObtainLock asks the lock manager for the lock, SetDataModified widens the recorded scope, and
 * SendNotifications reports it early. Dispose releases the lock, notifying with the recorded scope
 * when there is one.
 */
using System;

using Paratext.Data;
using Paratext.PluginInterfaces;

namespace Paratext.Base.Plugins
{
	internal class WriteLockWrapper : IWriteLock
	{
		public WriteLock Lock { get; private set; }

		public static WriteLockWrapper ObtainLock(IPluginObject obj,
			WriteScope scope,
			Action<IWriteLock> releaseRequested)
		{
			// The release callback is declared before the lock exists and assigned after the
			// wrapper is made, because it must reach the wrapper. It tells the plugin first, then
			// disposes the wrapper if the plugin has not.
			Action deferredReleaseRequest = null;

			WriteLock lk = WriteLockManager.Default.ObtainLock(scope,
				obj != null ? PluginManager.Default.GetPluginUniquePathKey(obj) : "A Plugin",
				(s, e) => deferredReleaseRequest(), false);

			if (lk == null)
			{
				return null;
			}

			WriteLockWrapper wrapper = new WriteLockWrapper(lk);

			deferredReleaseRequest = () =>
			{
				releaseRequested(wrapper);
				if (wrapper.Lock != null)
					wrapper.Dispose();
			};

			return wrapper;
		}

		private WriteLockWrapper(WriteLock writeLock)
		{
			Lock = writeLock ?? throw new ArgumentNullException(nameof(writeLock));
		}

		/// <inheritdoc />
		public void SetDataModified(WriteScope scope)
		{
			if (Lock == null)
				throw new ObjectDisposedException("WriteLock");

			if (!Lock.Scope.Contains(scope))
				throw new ArgumentOutOfRangeException(nameof(scope), scope, "Scope not contained in the locked scope.");

			// Scopes accumulate: a scope already inside the recorded one changes nothing,
			// otherwise the recorded scope becomes the smallest common container of both.
			if (scopeOfChanges == null)
				scopeOfChanges = scope;
			else if (!scopeOfChanges.Contains(scope))
				scopeOfChanges = WriteScope.SmallestCommonContainer(scope, scopeOfChanges);
		}

		public void Dispose()
		{
			VerifyActive();
			WriteLock lk = Lock;
			// Lock is cleared before releasing, so a second Dispose fails in VerifyActive.
			Lock = null;
			if (scopeOfChanges != null)
			{
				lk.ReleaseAndNotify(scopeOfChanges);
				scopeOfChanges = null;
			}
			else
				lk.Release();
		}

		/// <inheritdoc />
		public void SendNotifications()
		{
			VerifyActive();

			if (scopeOfChanges != null)
			{
				WriteScope scope = scopeOfChanges;
				scopeOfChanges = null;
				Lock.NotifyChange(scope);
			}
		}

		/// <inheritdoc />
		public void VerifyActive()
		{
			if (Lock == null)
				throw new ParatextPluginException(new ObjectDisposedException("WriteLock"));

			if (!Lock.Active)
				throw new InvalidOperationException("WriteLock is not active");
		}

		private WriteScope scopeOfChanges;
	}
}
