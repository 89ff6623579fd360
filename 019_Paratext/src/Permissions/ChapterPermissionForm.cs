using System;
using System.Windows.Forms;
using NetLoc;
using Paratext.Data;
using Paratext.Data.Users;
using SIL.Scripture;

namespace Paratext.Permissions
{
	/// <summary>
	/// Dialog in which the users of a project are granted or refused the editing of each chapter of one book. The
	/// changes go into the permissions given; the caller keeps them when the dialog ends with OK.
	/// </summary>
	public partial class ChapterPermissionForm : Form
	{
		public ChapterPermissionForm(ScrText scrText, PermissionManager permissions, int bookNum,
			Func<ScrText, bool> userChangesEnabled)
		{
			InitializeComponent();
			ParatextLocalizer.Ctrl(this);
			Text = string.Format(Localizer.Str("ChapterPermissionForm_1", "Chapter Permissions: {0} {1}"),
				scrText.Name, Canon.BookNumberToId(bookNum));
			var provider = new ChapterPermissionProvider(scrText, permissions, bookNum, userChangesEnabled);
			permissionsTable.Initialize(scrText, provider);
		}
	}
}
