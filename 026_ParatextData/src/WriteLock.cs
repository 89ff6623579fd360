using System;

namespace Paratext.Data
{
	/// <summary>What the holder of a lock answered when asked to release it.</summary>
	public enum LockRequestResult
	{
		/// <summary>The holder saved its changes and released the lock (or will not stand in the way).</summary>
		Success,
		/// <summary>The holder keeps the lock; the one asking must wait for it.</summary>
		RequestForeLockHolders,
		/// <summary>The holder could not save its changes.</summary>
		Failed
	}

	/// <summary>A request to the holder of a lock to release it.</summary>
	public class LockRequestArgs : EventArgs
	{
		public LockRequestArgs(WriteScope requestedScope, bool trackHistory)
		{
			RequestedScope = requestedScope;
			TrackHistory = trackHistory;
		}

		/// <summary>The scope someone else wants to lock.</summary>
		public WriteScope RequestedScope { get; }

		/// <summary>Whether changes saved because of the request are to be recorded in the project history.</summary>
		public bool TrackHistory { get; }

		/// <summary>The holder's answer.</summary>
		public LockRequestResult LockResult { get; set; } = LockRequestResult.Success;
	}

	/// <summary>Called on the holder of a lock when someone else asks for an overlapping one.</summary>
	public delegate void LockRequestHandler(object sender, LockRequestArgs e);

	/// <summary>
	/// A lock on a scope of the projects, obtained from <see cref="WriteLockManager"/>. Whoever holds it may write in
	/// its scope; releasing it with notification tells the change listeners what changed.
	/// </summary>
	public class WriteLock : IDisposable
	{
		private readonly WriteLockManager manager;
		private WriteScope changedScope;

		internal WriteLock(WriteLockManager manager, WriteScope scope, string owner, LockRequestHandler releaseRequested)
		{
			this.manager = manager;
			Scope = scope;
			Owner = owner;
			ReleaseRequested = releaseRequested;
			Active = true;
		}

		public WriteScope Scope { get; internal set; }

		public string Owner { get; }

		/// <summary>Called when another part of the program asks the holder to release the lock.</summary>
		public LockRequestHandler ReleaseRequested { get; }

		/// <summary>False once the lock is released.</summary>
		public bool Active { get; private set; }

		/// <summary>Records a change within the lock's scope, to be notified on release (the whole scope when null).</summary>
		public void NotifyChange(WriteScope scope = null)
		{
			changedScope = WriteScope.SmallestCommonContainer(changedScope, scope ?? Scope);
		}

		/// <summary>Releases the lock without notifying anyone (changes recorded with NotifyChange are still notified).</summary>
		public void Release()
		{
			if (!Active)
				return;
			Active = false;
			manager.Release(this);
			if (changedScope != null)
				manager.NotifyListeners(this, changedScope);
		}

		/// <summary>Releases the lock and tells the listeners that the given scope (the lock's scope when null) changed.</summary>
		public void ReleaseAndNotify(WriteScope scopeOfChanges = null)
		{
			NotifyChange(scopeOfChanges);
			Release();
		}

		/// <summary>Throws unless this lock is active and covers the text of the given book and chapter.</summary>
		public void VerifyTextLock(ScrText scrText, int bookNum, int chapterNum)
		{
			if (!Active || !Scope.Contains(WriteScope.ProjectText(scrText, bookNum, chapterNum)))
				throw new InvalidOperationException("Write lock does not cover the text of " + scrText.Name);
		}

		public void Dispose()
		{
			Release();
		}

		public override string ToString()
		{
			return Scope + " (" + Owner + ")";
		}
	}
}
