using Paratext.PluginInterfaces;
using System;
using System.Collections.Generic;
using Paratext.Base.Plugins;

namespace Paratext.Plugins
{
	#region ListWindow class
	////////////////////////////////////////////////////////////////////////////////////
	/// <summary>
	/// This is the default implementation for the <see cref="IReferenceListWindow"/>. A list
	/// window is a window that shows a list of strings, verse references, or a combination of
	/// those. This window allows the user to (double)select any of the items in the list.
	/// This window may or may not contain a search and/or replace panel.
	/// </summary>
	////////////////////////////////////////////////////////////////////////////////////
	internal sealed class ParatextReferenceListWindow : IReferenceListWindow
	{
		/// <summary>
		/// The current list form, or null when none is showing; members then return null, except
		/// IsItemDenied, which throws.
		/// </summary>
		private IReferenceListWindow listWindow;

		public ParatextReferenceListWindow()
		{
			// Subscribes to a static event with no matching unsubscribe, so this instance lives as
			// long as that event's source.
			EditMenu.ListForm.Opened += ListForm_Opened;
		}

		/// ------------------------------------------------------------------------------------
		public event System.Action ListChanged;

		/// ------------------------------------------------------------------------------------
		public event System.Action SelectedItemChanged;

		/// ------------------------------------------------------------------------------------
		public event ItemDoubleClickedHandler ItemDoubleClicked;

		/// ------------------------------------------------------------------------------------
		public IProject Project => listWindow?.Project;

		/// ------------------------------------------------------------------------------------
		public IReadOnlyList<IReferenceListItem> DisplayedListItems =>
			listWindow?.DisplayedListItems;

		/// ------------------------------------------------------------------------------------
		public IReadOnlyList<IReferenceListItem> AllListItems => listWindow?.AllListItems;

		/// ------------------------------------------------------------------------------------
		public IReadOnlyList<IReferenceListItem> SelectedItems
		{
			get => listWindow?.SelectedItems;
			set
			{
				if (listWindow != null)
					listWindow.SelectedItems = value;
			}
		}

		/// ------------------------------------------------------------------------------------
		public bool IsItemDenied(IReferenceListItem item)
		{
			if (listWindow == null)
			{
				throw new ParatextPluginException(new InvalidOperationException(
					"Can not get denied status when list window is not showing"));
			}

			return listWindow.IsItemDenied(item);
		}

		/// ------------------------------------------------------------------------------------
		public void Load(IProject project, string description,
			IReadOnlyList<IReferenceListItem> items, bool allowDeny, Action<IProgressInfo> rerun)
		{
			// Null when there is no main window; the form's Opened event then updates listWindow.
			IReferenceListWindow listForm = (EditMenu.ListForm)MainForm.Current?.Windows.FindOrCreateListWindow(true);
			if (listForm == null)
			{
				throw new ParatextPluginException(new InvalidOperationException(
					"Can not load list window before main window is shown"));
			}

			listForm.Load(project, description, items, allowDeny, rerun);
		}
		
		private void ListForm_Opened(EditMenu.ListForm newListForm)
		{
			newListForm.ListChanged += () => ListChanged?.Invoke();
			newListForm.SelectedItemChanged += () => SelectedItemChanged?.Invoke();
			newListForm.ItemDoubleClicked += (s, i) => ItemDoubleClicked?.Invoke(s, i);
			newListForm.Closed += (s, a) =>
			{
				// Set the listWindow to null before triggering the list changed event
				// because some listeners check the List Window when this event happens.

				listWindow = null;

				ListChanged?.Invoke();
			};
			// Handlers are attached before the form is stored and ListChanged is raised, so
			// listeners see a fully wired window.
			listWindow = newListForm;
			ListChanged?.Invoke();
		}
	}
	#endregion
}
