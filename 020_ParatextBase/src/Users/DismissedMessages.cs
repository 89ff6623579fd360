using System.Collections.Generic;
using System.Linq;
using PtxUtils;

namespace Paratext.Base.Users
{
	/// <summary>
	/// Used for displaying messages to the user with an option for the user to indicate "don't show again".
	/// </summary>
	public static class DismissedMessages
	{
		/// <summary>
		/// Loaded once per process. A missing saved value starts an empty set, and keys compare
		/// case-sensitively.
		/// </summary>
		private static readonly HashSet<string> dismissedMessages;

		static DismissedMessages()
		{
			dismissedMessages = new HashSet<string>();
			List<string> savedDismissedMessages = Memento.Get<List<string>>(typeof(DismissedMessages)) ?? new List<string>();
			dismissedMessages.UnionWith(savedDismissedMessages);
		}

		/// <summary>
		/// Check if a message has been dismissed.  This accepts a key rather than relying on the actual message text because
		/// the message text is localized.
		/// </summary>
		/// <param name="key">Unique name of the message</param>
		public static bool IsMessageDismissed(string key)
		{
			return dismissedMessages.Contains(key);
		}

		/// <summary>
		/// Persist message to the dismissed collection if its unique key isn't already persisted there.
		/// Message gets memento'd to disk automatically.
		/// </summary>
		public static void AddDismissedMessage(string key)
		{
			// Adding a key that is already present changes nothing, but the set is still saved.
			dismissedMessages.Add(key);
			Save();
		}

		public static void RemoveDismissedMessage(string key)
		{
			dismissedMessages.Remove(key);
			Save();
		}

		public static void ClearAllDismissedMessages()
		{
			dismissedMessages.Clear();
			Save();
		}

		private static void Save()
		{
			// Saves a list copy of the set, so later changes to the set need another Save.
			Memento.Set(typeof(DismissedMessages), dismissedMessages.ToList());
		}
	}
}
