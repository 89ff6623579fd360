using System;
using System.Linq;
using Paratext.Data;
using PtxUtils;
using Paratext.Data.Users;
using SIL.Scripture;
using Paratext.Data.ProjectProgress;

namespace Paratext.Permissions
{
	/// <summary>
	/// This class provides functions that are accessible to the ProjectUsers.xslt
	/// </summary>
	public class ProjectUsersXsltExtensions
	{
		/// <summary> True if every present book of the specified project is assigned to the user or is completed at all stages </summary>
		public static bool AreAllBooksAssignedToUser(string scrTextId, string userName)
		{
			ScrText scrText = ScrTextCollection.GetById(HexId.FromStr(scrTextId));
			if (scrText.Permissions.AreAllBooksAssigned(userName, scrText.Settings.BooksPresentSet, PermissionSet.Manual))
				return true;

			// Books the user can't edit still count when they are complete at all stages
			return scrText.Settings.BooksPresentSet.SelectedBookNumbers
				.Where(b => !scrText.Permissions.CanEdit(b, 0, userName, PermissionSet.Merged))
				.All(b => scrText.Progress.IsCompleteAtAllStages(b));
		}
	}
}
