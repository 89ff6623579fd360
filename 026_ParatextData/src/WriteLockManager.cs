using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace Paratext.Data
{
	/// <summary>Called when something in a scope changed and the lock on it was released.</summary>
	public delegate void ChangeListenerDelegate(WriteLock writeLock, WriteScope writeScope);

	/// <summary>Thrown when a write lock could not be obtained because another holder has an overlapping lock.</summary>
	public class LockNotObtainedException : Exception
	{
		public LockNotObtainedException(string message) : base(message)
		{
		}
	}

	/// <summary>
	/// Hands out write locks on scopes of the projects (no two overlapping locks at one time) and tells
	/// registered listeners about the changes made under them.
	/// </summary>
	public class WriteLockManager
	{
		/// <summary>Which changes a listener hears about, besides those overlapping its scope.</summary>
		[Flags]
		public enum ListenerScopeTypes
		{
			None = 0,
			/// <summary>Only changes contained in the listener's scope.</summary>
			DataUnit = 1,
			/// <summary>Changes in any scope within the listener's scope.</summary>
			AllDescendantScopes = 2
		}

		private class Listener
		{
			public ChangeListenerDelegate Handler;
			public WriteScope Scope;
			public ListenerScopeTypes ScopeTypes;
			public int Priority;
			public SynchronizationContext Context;
		}

		private static WriteLockManager defaultManager;

		/// <summary>When set, every lock obtained and released is written to the trace.</summary>
		public static bool ExhaustiveDebugging { get; set; }

		private readonly object sync = new object();
		private readonly List<WriteLock> locks = new List<WriteLock>();
		private readonly List<Listener> listeners = new List<Listener>();

		public static WriteLockManager Default
		{
			get { return defaultManager ?? (defaultManager = new WriteLockManager()); }
			set { defaultManager = value; }
		}

		/// <summary>
		/// Obtains a lock on the scope. When an overlapping lock is held, its holder is asked to release it; if it
		/// still is held, gives null (and tells the user when showMessage is set).
		/// </summary>
		public WriteLock ObtainLock(WriteScope scope, string owner = "", LockRequestHandler releaseRequested = null, bool showMessage = true,
			bool trackHistory = true)
		{
			WriteLock conflict = FindConflict(scope, null);
			if (conflict != null)
			{
				conflict.ReleaseRequested?.Invoke(conflict, new LockRequestArgs(scope, trackHistory));
				conflict = FindConflict(scope, null);
			}
			if (conflict != null)
			{
				if (showMessage)
					PtxUtils.Alert.Show(string.Format(NetLoc.Localizer.Str("This data is being edited elsewhere ({0}). Please try again later."), conflict.Owner));
				return null;
			}
			var writeLock = new WriteLock(this, scope, owner, releaseRequested);
			lock (sync)
				locks.Add(writeLock);
			if (ExhaustiveDebugging)
				System.Diagnostics.Trace.TraceInformation("Lock obtained: " + writeLock);
			return writeLock;
		}

		/// <summary>Moves a held lock to another scope; gives false when the new scope is locked by someone else.</summary>
		public bool ChangeScope(WriteLock writeLock, WriteScope newScope, string owner = "")
		{
			if (FindConflict(newScope, writeLock) != null)
				return false;
			writeLock.Scope = newScope;
			return true;
		}

		/// <summary>True when no lock overlapping the scope is held.</summary>
		public bool IsUnlocked(WriteScope scope)
		{
			return FindConflict(scope, null) == null;
		}

		private WriteLock FindConflict(WriteScope scope, WriteLock except)
		{
			lock (sync)
				return locks.FirstOrDefault(l => l != except && l.Scope.Overlaps(scope));
		}

		internal void Release(WriteLock writeLock)
		{
			lock (sync)
				locks.Remove(writeLock);
			if (ExhaustiveDebugging)
				System.Diagnostics.Trace.TraceInformation("Lock released: " + writeLock);
		}

		#region Change listeners
		/// <summary>
		/// Registers a listener for changes overlapping the scope (all projects when null). When onUIThread is set,
		/// the listener is called through the synchronization context of the registering thread.
		/// </summary>
		public void AddChangeListener(ChangeListenerDelegate handler, bool onUIThread, WriteScope scope = null,
			ListenerScopeTypes scopeTypes = ListenerScopeTypes.None, bool replaceExisting = true)
		{
			AddPriorityChangeListener(handler, onUIThread, scope, scopeTypes, 0, replaceExisting);
		}

		/// <summary>As AddChangeListener; listeners of higher priority are called first.</summary>
		public void AddPriorityChangeListener(ChangeListenerDelegate handler, bool onUIThread = true, WriteScope writescope = null,
			ListenerScopeTypes scopeTypes = ListenerScopeTypes.None, int priority = 0, bool replaceExisting = true)
		{
			lock (sync)
			{
				if (replaceExisting)
					listeners.RemoveAll(l => l.Handler == handler);
				listeners.Add(new Listener
				{
					Handler = handler,
					Scope = writescope ?? WriteScope.AllProjects(),
					ScopeTypes = scopeTypes,
					Priority = priority,
					Context = onUIThread ? SynchronizationContext.Current : null
				});
			}
		}

		/// <summary>Registers a listener for as long as the control lives.</summary>
		public void AddFormChangeListener(Control control, ChangeListenerDelegate handler)
		{
			AddChangeListener(handler, true);
			control.Disposed += (s, e) => RemoveChangeListener(handler);
		}

		public void RemoveChangeListener(ChangeListenerDelegate handler)
		{
			lock (sync)
				listeners.RemoveAll(l => l.Handler == handler);
		}

		internal void NotifyListeners(WriteLock writeLock, WriteScope changedScope)
		{
			List<Listener> toCall;
			lock (sync)
			{
				toCall = listeners.Where(l => Hears(l, changedScope)).OrderByDescending(l => l.Priority).ToList();
			}
			foreach (Listener listener in toCall)
			{
				if (listener.Context != null && listener.Context != SynchronizationContext.Current)
					listener.Context.Send(s => listener.Handler(writeLock, changedScope), null);
				else
					listener.Handler(writeLock, changedScope);
			}
		}

		private static bool Hears(Listener listener, WriteScope changedScope)
		{
			if ((listener.ScopeTypes & ListenerScopeTypes.DataUnit) != 0)
				return listener.Scope.Contains(changedScope);
			return listener.Scope.Overlaps(changedScope);
		}
		#endregion
	}
}
