using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using NetLoc;
using Paratext.Data;
using Paratext.Data.RegistryServerAccess;
using Paratext.Base.Themes;
using Paratext.Data.Themes;

namespace Paratext.Base.RegistryServerAccess
{
	/// <summary>
	/// Lets the user choose the registry record (registration) a project is to be connected to, from the registered
	/// projects they are a member of; where allowed, the user may instead confirm going on without one (offline).
	/// The records are read again when the form comes back to the front (e.g. after registering on the website).
	/// </summary>
	public class RegistrationSelectionControl : UserControl
	{
		public delegate void LoadingStateChangedDelegate(RegistrationLoadingState changedToLoading);

		private readonly ComboBox cmbRegistrations = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 320 };
		private readonly LinkLabel lnkManage = new LinkLabel { AutoSize = true };
		private readonly CheckBox chkOffline = new CheckBox { AutoSize = true, Visible = false };
		private List<ProjectMetadata> registrations = new List<ProjectMetadata>();
		private Paratext7ProjectInfo projInfo;
		private Form parentForm;
		private bool ignoreNextParentActivation;

		/// <summary>Raised when the user gives up choosing (Escape in the list)</summary>
		public event EventHandler HandleCancel;
		/// <summary>Raised when the chosen registration (or the offline confirmation) changes</summary>
		public event EventHandler ProjectRegistered;
		public event LoadingStateChangedDelegate LoadingStateChanged;

		public RegistrationSelectionControl()
		{
			lnkManage.Text = Localizer.Str("RegistrationSelectionControl_1", "Register or manage projects...");
			chkOffline.Text = Localizer.Str("RegistrationSelectionControl_2", "Continue without registering now (offline)");
			var panel = new FlowLayoutPanel { Dock = DockStyle.Fill, AutoSize = true, FlowDirection = FlowDirection.TopDown, WrapContents = false };
			panel.Controls.AddRange(new Control[] { cmbRegistrations, lnkManage, chkOffline });
			Controls.Add(panel);
			cmbRegistrations.SelectedIndexChanged += (s, e) => ProjectRegistered?.Invoke(this, EventArgs.Empty);
			cmbRegistrations.KeyDown += (s, e) =>
			{
				if (e.KeyCode == Keys.Escape)
					HandleCancel?.Invoke(this, EventArgs.Empty);
			};
			chkOffline.CheckedChanged += (s, e) => ProjectRegistered?.Invoke(this, EventArgs.Empty);
			lnkManage.LinkClicked += (s, e) => Process.Start(InternetAccess.RegistryServer + "/projects");
		}

		/// <summary>Theme colour name of the background</summary>
		public string BackColorName { get; set; }

		public bool HideManageRegistrationLink
		{
			get { return !lnkManage.Visible; }
			set { lnkManage.Visible = !value; }
		}

		/// <summary>True to offer going on without a registration</summary>
		public bool OfflineRegistrationAllowed
		{
			get { return chkOffline.Visible; }
			set
			{
				chkOffline.Visible = value;
				if (!value)
					chkOffline.Checked = false;
			}
		}

		/// <summary>True when the user confirmed going on without a registration</summary>
		public bool OfflineRegistrationConfirmed => chkOffline.Visible && chkOffline.Checked;

		/// <summary>The chosen registration (null when none is chosen)</summary>
		public ProjectMetadata ProjectRegistration =>
			cmbRegistrations.SelectedIndex >= 0 && cmbRegistrations.SelectedIndex < registrations.Count ? registrations[cmbRegistrations.SelectedIndex] : null;

		/// <summary>Reads the registrations the project can be connected to (its own first, when it has one).</summary>
		public void Initialize(Paratext7ProjectInfo projectInfo)
		{
			projInfo = projectInfo;
			if (!string.IsNullOrEmpty(BackColorName) && Theme.Current != null)
				BackColor = ThemeEx.GetColor(Theme.Current, BackColorName);
			LoadRegistrations();
		}

		/// <summary>The next time the form comes to the front (e.g. after a dialog this form opens) the registrations
		/// are not read again.</summary>
		public void IgnoreNextParentActivation()
		{
			ignoreNextParentActivation = true;
		}

		private void LoadRegistrations()
		{
			LoadingStateChanged?.Invoke(RegistrationLoadingState.StartedLoading);
			try
			{
				registrations = RegistryServer.Default?.GetMyProjects() ?? new List<ProjectMetadata>();
			}
			catch (Exception e)
			{
				Trace.TraceWarning("Registrations could not be read: " + e.Message);
				registrations = new List<ProjectMetadata>();
			}
			// the record already of this project (by its id) comes first
			registrations = registrations.OrderBy(r => projInfo?.Guid != null && r.GetString("paratext_guid") == projInfo.Guid.ToString() ? 0 : 1).ToList();
			cmbRegistrations.Items.Clear();
			foreach (ProjectMetadata registration in registrations)
				cmbRegistrations.Items.Add(registration.FullName + (registration.LanguageId != null ? " (" + registration.LanguageId.DisplayId + ")" : ""));
			if (registrations.Count > 0)
				cmbRegistrations.SelectedIndex = 0;
			LoadingStateChanged?.Invoke(RegistrationLoadingState.FinishedLoading);
		}

		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			if (parentForm != null)
				parentForm.Activated -= ParentForm_Activated;
			parentForm = FindForm();
			if (parentForm != null)
				parentForm.Activated += ParentForm_Activated;
		}

		private void ParentForm_Activated(object sender, EventArgs e)
		{
			if (ignoreNextParentActivation)
			{
				ignoreNextParentActivation = false;
				return;
			}
			if (projInfo != null)
				LoadRegistrations();
		}
	}
}
