using System;
using System.Collections.Generic;
using System.Windows.Forms;
using NetLoc;
using Paratext.Data;
using NetMemento = PtxUtils.Memento;

namespace Paratext.WindowMenu
{
	/// <summary>
	/// A form that allows sharing a window layout with other Paratext projects that the user has access to.
	/// </summary>
	public partial class ShareLayoutWithProjectsForm: Form
	{
		#region Member variables

		readonly WindowCollectionManager	layoutManager;				// The WindowCollectionManager that contains the layout's name and window memento
		readonly string						layoutName;					// The name of the layout to share with other projects
		readonly WindowCollectionMemento	layout;						// The layout to share with other projects
		readonly List<ScrText>				initiallySharedProjects	= new List<ScrText>();	// The projects with which this layout is initially shared
		readonly List<ScrText>				sharedProjects			= new List<ScrText>();	// The list of projects with which this layout is currently shared
		#endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="ShareLayoutWithProjectsForm"/> class.
		/// </summary>
		private ShareLayoutWithProjectsForm()
		{
			InitializeComponent();

			// Localize the form's controls
			ParatextLocalizer.Ctrl(this);
		}


		/// <summary>
		/// Initializes a new instance of the <see cref="ShareLayoutWithProjectsForm"/> class.
		/// </summary>
		/// <param name="layoutManager">The WindowCollectionManager that contains the layout's name and window memento.</param>
		/// <param name="layoutName">The name of the layout</param>
		/// <param name="layout">The layout to share.</param>
		public ShareLayoutWithProjectsForm(WindowCollectionManager layoutManager, string layoutName, WindowCollectionMemento layout)
			: this()
		{
			this.layoutManager	= layoutManager;
			this.layoutName		= layoutName;
			this.layout			= layout;

			// Put the layout's name in the form's title
			Text = string.Format(Text, layoutName);

			// Get the list of projects with which this layout is shared
			initiallySharedProjects.AddRange(GetSharedProjects());
			// From here on, sharedProjects and the list box items must stay in the same order,
			// because both btnClose_Click and RefreshProjectList read a list box index as an index
			// into sharedProjects.
			sharedProjects.AddRange(initiallySharedProjects);
			
			// Fill the listing of projects with which to share
			cmbAvailableScrTexts.AllowNone = true;
			cmbAvailableScrTexts.SetNoneText(Localizer.Str("ShareLayoutWithProjectsForm_1", "Select project"));
			// CanShareWithProject reads initiallySharedProjects, so that list has to be filled
			// before this call. Projects that already hold the layout, note projects and
			// observer-only projects are left out.
			cmbAvailableScrTexts.Load(CanShareWithProject);
			// Index 0 is the "Select project" entry, which the change handler ignores.
			cmbAvailableScrTexts.SelectedIndex = 0;
			
			RefreshProjectList(true);
		}

		#region Event handlers

		/// <summary>
		/// Handles the Click event of the btnClose control.
		/// </summary>
		/// <param name="sender">The event sender.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		private void btnClose_Click(object sender, EventArgs e)
		{
			// Only projects whose state changed are written. One that was initially shared and is
			// now unchecked has its file removed, and one that was added and is left checked gets
			// the file. Projects that were shared and are still checked are not rewritten.
			for (int i = 0; i < sharedProjects.Count; i++)
			{
				bool initiallyShared	= initiallySharedProjects.Contains(sharedProjects[i]);
				bool currentlyChecked	= listSharedProjects.CheckedIndices.Contains(i);

				if (initiallyShared && !currentlyChecked)
				{
					SharedWindowCollectionManager.UpdateCollectionInProject(sharedProjects[i], layoutName, layout, false);
				}
				else if (!initiallyShared & currentlyChecked)
				{
					SharedWindowCollectionManager.UpdateCollectionInProject(sharedProjects[i], layoutName, layout, true);
				}
			}

			DialogResult = DialogResult.OK;
		}


		/// <summary>
		/// Handles the SelectedIndexChanged event of the cmbAvailableProjects control.
		/// </summary>
		/// <param name="sender">The event sender.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		private void cmbAvailableScrTexts_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (cmbAvailableScrTexts.SelectedIndex == 0)
				return;

			var scrText = cmbAvailableScrTexts.ScrText;
			if (scrText == null)
				return;

			// A project added earlier is still offered by the combo box and could be picked again,
			// so this check keeps it from being listed twice.
			if (sharedProjects.Contains(scrText))
				return;

			sharedProjects.Add(scrText);
			// The item has to be added before the refresh. RefreshProjectList reads CheckedIndices
			// against sharedProjects, and without this item the new project would have no matching
			// index and would come back unchecked.
			listSharedProjects.Items.Add(scrText.Name + " - " + scrText.FullName, true);

			RefreshProjectList(false);
		}

		#endregion

		#region Implementation methods
		/// <summary>
		/// Gets all of the projects with which this layout is shared.
		/// </summary>
		/// <returns></returns>
		private IEnumerable<ScrText> GetSharedProjects()
		{
			foreach (ScrText scrText in ScrTextCollection.ScrTexts(IncludeProjects.EditableNonResource))
			{
				// Uses the same observer check as CanShareWithProject, so a layout found in an
				// observer-only project is never listed as shared.
				if (scrText.Permissions.HaveRoleNotObserver && SharedWindowCollectionManager.IsCollectionInProject(scrText, layoutName))
					yield return scrText;
			}
		}


		/// <summary>
		/// Determines whether the layout can be shared with the project.
		/// </summary>
		/// <param name="scrText">The scrText.</param>
		/// <returns>
		/// 	<c>true</c> if this instance can share with the indicated project; otherwise, <c>false</c>.
		/// </returns>
		private bool CanShareWithProject(ScrText scrText)
		{
			return 
				(initiallySharedProjects.Contains(scrText) == false) &&
				(scrText.Settings.TranslationInfo.Type.IsNoteType() == false) &&
				(scrText.Permissions.HaveRoleNotObserver);
		}


		/// <summary>
		/// Refreshes the project list.
		/// </summary>
		/// <param name="checkAll">if set to <c>true</c> causes all of the projects to be checked; otherwise, does not reset the checked items in the list.</param>
		private void RefreshProjectList(bool checkAll)
		{
			// Checked state is kept by project Guid because sorting moves items to new indices.
			HashSet<HexId> checkedGuids = new HashSet<HexId>();
			foreach (int i in listSharedProjects.CheckedIndices)
				checkedGuids.Add(sharedProjects[i].Guid);

			// Sort the list
			sharedProjects.Sort(CompareProjects);

			// Update the checked list box
			listSharedProjects.Items.Clear();

			foreach (ScrText scrText in sharedProjects)
				listSharedProjects.Items.Add(scrText.Name + " - " + scrText.FullName, (checkAll || checkedGuids.Contains(scrText.Guid)));
		}


		/// <summary>
		/// Compares the scrTexts by name.
		/// </summary>
		/// <param name="project1">The project1.</param>
		/// <param name="project2">The project2.</param>
		/// <returns></returns>
		int CompareProjects(ScrText project1, ScrText project2)
		{
			// A culture-sensitive comparison of the short names. List.Sort is not stable, so
			// projects with equal names may swap places.
			return project1.Name.CompareTo(project2.Name);
		}
		#endregion
	}
}
