/*
 * Swaps the global Hg.Default for a subclass whose Commit records the PTLive session's user list
 * as the author; AddDecorator and RemoveDecorator must be called in pairs.
 */
using System;
using Paratext.Data.Repository;

namespace Paratext.PTLive
{
	/// <summary>
	/// Decorator to overload Hg.Commit to defer to the current PTLive username.
	/// </summary>
	public class PTLiveHg : Hg
	{
		/// <summary>
		/// The previous Default; it is non-null exactly while the decorator is installed, so a
		/// second AddDecorator throws.
		/// </summary>
		private static Hg originalHg;

		private PTLiveHg()
		{
		}

		public static void AddDecorator()
		{
			if (originalHg != null)
			{
				var msg = "Hg already has the PTLive decorator.";
				throw new Exception(msg);
			}
			originalHg = Default;
			Default = new PTLiveHg();
		}

		public static void RemoveDecorator()
		{
			if (originalHg == null)
				return;
			Default = originalHg;
			originalHg = null;
		}

		public override bool Commit(string repository, string username, string message, DateTimeOffset date = default)
		{
			if (PTLiveControlCentre.Default != null)
			{
				PTLiveSessionManager manager = PTLiveControlCentre.Default.GetManager(repository);
				// Observers, repositories with no manager and a null UserList all keep the given
				// username.
				if (manager != null && !manager.AmObserver)
					username = manager.UserList ?? username;
			}
			return base.Commit(repository, username, message, date);
		}
	}
}
