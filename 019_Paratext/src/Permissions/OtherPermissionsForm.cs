using System.Windows.Forms;
using NetLoc;
using Paratext.Data;
using Paratext.Data.Users;

namespace Paratext.Permissions
{
	/// <summary>
	/// Dialog in which the users of a project are given or refused the permissions other than editing books
	/// (spellings, biblical terms, progress ...). The changes go into the permissions given; the caller keeps them when
	/// the dialog ends with OK.
	/// </summary>
	public partial class OtherPermissionsForm : Form
	{
		public OtherPermissionsForm(ScrText scrText, PermissionManager permissions)
		{
			InitializeComponent();
			ParatextLocalizer.Ctrl(this);
			Text = string.Format(Localizer.Str("OtherPermissionsForm_1", "Other Permissions: {0}"), scrText.Name);
			var provider = new OtherPermissionProvider(scrText, permissions,
				Localizer.Str("OtherPermissionsForm_2", "Toggle all permissions of this user"));
			permissionsTable.Initialize(scrText, provider);
		}
	}
}
