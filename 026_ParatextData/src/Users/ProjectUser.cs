using System.Collections.Generic;
using System.Linq;
using PtxUtils;

namespace Paratext.Data.Users
{
	/// <summary>
	/// A user of a project: his role, the books and chapters he may edit (by hand or through task
	/// assignments) and the project-wide permissions he was given.
	/// </summary>
	public class ProjectUser
	{
		/// <summary>Chapter number standing for every chapter of a book</summary>
		internal const int AllChapters = 0;

		internal ProjectUser(string userName, UserRoles role)
		{
			UserName = userName;
			Role = role;
		}

		public string UserName { get; }

		public UserRoles Role { get; internal set; }

		/// <summary>Book number to the chapters that may be edited (AllChapters for the whole book),
		/// for the Manual and the Automatic set</summary>
		internal readonly Dictionary<int, HashSet<int>> ManualChapters = new Dictionary<int, HashSet<int>>();
		internal readonly Dictionary<int, HashSet<int>> AutomaticChapters = new Dictionary<int, HashSet<int>>();

		internal readonly HashSet<string> Permissions = new HashSet<string>();

		internal ProjectUser Clone()
		{
			var clone = new ProjectUser(UserName, Role);
			foreach (var kvp in ManualChapters)
				clone.ManualChapters[kvp.Key] = new HashSet<int>(kvp.Value);
			foreach (var kvp in AutomaticChapters)
				clone.AutomaticChapters[kvp.Key] = new HashSet<int>(kvp.Value);
			clone.Permissions.UnionWith(Permissions);
			return clone;
		}

		internal Dictionary<int, HashSet<int>> Chapters(PermissionSet set)
		{
			return set == PermissionSet.Automatic ? AutomaticChapters : ManualChapters;
		}

		/// <summary>Chapters of the book the set lets the user edit (AllChapters for all); empty for none</summary>
		internal HashSet<int> EditableChapters(int bookNum, PermissionSet set)
		{
			if (set == PermissionSet.Merged)
			{
				var merged = new HashSet<int>(EditableChapters(bookNum, PermissionSet.Manual));
				merged.UnionWith(EditableChapters(bookNum, PermissionSet.Automatic));
				return merged.Contains(AllChapters) ? new HashSet<int> { AllChapters } : merged;
			}
			return Chapters(set).TryGetValue(bookNum, out HashSet<int> chapters) ? chapters : new HashSet<int>();
		}

		internal bool HasPermission(Enum<PermissionType> type)
		{
			return Role == UserRoles.Administrator || Permissions.Contains(type.InternalValue);
		}
	}
}
