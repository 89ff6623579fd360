/*
 * Shows a project's users in a grid: a read-only user column, a role column, then one checkbox
 * column for each permission, in the order of permissionInfos. On OK, every checkbox of every row
 * is written back through scrText.Permissions.SetPermission, and the permissions are saved.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using NetLoc;
using Paratext.Data;
using Paratext.Data.Users;
using Paratext.SubsystemInterfaces;
using PtxUtils;
using PtxUtils.UI.Winforms;

namespace Paratext.ProjectMenu
{
	/// <summary>
	/// Lists the users of a project with their roles, and sets which project-wide permissions (biblical terms,
	/// spelling, parallel passages, progress) each user has.
	/// </summary>
	public class ProjectUsersForm : Form, IModalWindow
	{
		private readonly ScrText scrText;
		/// <summary>
		/// This snapshot fixes the order of the permission columns. Cell i + 2 of each row always
		/// belongs to permissionInfos[i], both when rows are built and when they are read back.
		/// </summary>
		private readonly PermissionInfo[] permissionInfos = PermissionManager.AllPermissions.ToArray();
		private DataGridView dgvUsers;
		private Button cmdOK;
		private Button cmdCancel;

		public ProjectUsersForm(ScrText scrText)
		{
			this.scrText = scrText;
			InitializeComponent();
			ParatextLocalizer.Ctrl(this);
			Text = string.Format(Text, scrText.Name);

			dgvUsers.Columns.Add("colUser", Localizer.Str("ProjectUsersForm_1", "User"));
			dgvUsers.Columns.Add("colRole", Localizer.Str("ProjectUsersForm_2", "Role"));
			dgvUsers.Columns[0].ReadOnly = dgvUsers.Columns[1].ReadOnly = true;
			foreach (PermissionInfo info in permissionInfos)
				dgvUsers.Columns.Add(new DataGridViewCheckBoxColumn { HeaderText = info.LocalizedName, ToolTipText = info.ChangePermissionPrompt });

			foreach (ProjectUser user in scrText.Permissions.Users)
			{
				var values = new object[] { user.UserName, user.Role }
					.Concat(permissionInfos.Select(p => (object)scrText.Permissions.CanEdit(p.Type, user.UserName)));
				dgvUsers.Rows.Add(values.ToArray());
			}
		}

		public AlertResult ShowModalWindow(IComponent owningControl = null)
		{
			return ShowDialog(owningControl as Control).ToAlertResult();
		}

		private void cmdOK_Click(object sender, EventArgs e)
		{
			// This commits a checkbox edit that is still in progress, so the last click is
			// included in the cell values read below.
			dgvUsers.EndEdit();
			foreach (DataGridViewRow row in dgvUsers.Rows)
			{
				for (int i = 0; i < permissionInfos.Length; i++)
					scrText.Permissions.SetPermission((string)row.Cells[0].Value, permissionInfos[i].Type, (bool)row.Cells[i + 2].Value);
			}
			scrText.Permissions.Save();
			DialogResult = DialogResult.OK;
		}

		private void InitializeComponent()
		{
			dgvUsers = new DataGridView();
			cmdOK = new Button();
			cmdCancel = new Button();
			((ISupportInitialize)dgvUsers).BeginInit();
			SuspendLayout();

			dgvUsers.Name = "dgvUsers";
			dgvUsers.AllowUserToAddRows = dgvUsers.AllowUserToDeleteRows = false;
			dgvUsers.RowHeadersVisible = false;
			dgvUsers.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
			dgvUsers.Location = new Point(12, 12);
			dgvUsers.Size = new Size(600, 300);
			dgvUsers.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

			cmdOK.Name = "cmdOK";
			cmdOK.Text = "OK";
			cmdOK.Location = new Point(456, 322);
			cmdOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			cmdOK.Click += cmdOK_Click;

			cmdCancel.Name = "cmdCancel";
			cmdCancel.Text = "Cancel";
			cmdCancel.DialogResult = DialogResult.Cancel;
			cmdCancel.Location = new Point(537, 322);
			cmdCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;

			AcceptButton = cmdOK;
			CancelButton = cmdCancel;
			ClientSize = new Size(624, 357);
			Controls.AddRange(new Control[] { dgvUsers, cmdOK, cmdCancel });
			MinimizeBox = ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Name = "ProjectUsersForm";
			Text = "Project Users: {0}";
			((ISupportInitialize)dgvUsers).EndInit();
			ResumeLayout(false);
		}
	}
}
