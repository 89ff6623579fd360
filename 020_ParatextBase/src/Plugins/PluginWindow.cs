/*
 * Hosts an embedded plugin control inside a Paratext window and turns window activity into
 * plugin-facing events for reference changes, project changes, saves, menu refreshes and closing.
 * SetEmbeddedControl installs the control and hands it its saved state. CreateMementoInternal and
 * SetState carry the control's type key, project, reference, title and state string across
 * sessions, and FinalizeInitialLoad then runs the control's load under a progress indicator. The
 * title is rebuilt from a base title, the project name and the reference whenever one of them
 * changes.
 */
using NetLoc;
using Paratext.Base.ParatextWindows;
using Paratext.Base.Properties;
using Paratext.Data;
using Paratext.Data.Plugins;
using Paratext.PluginInterfaces;
using PtxUtils;
using PtxUtils.Progress;
using SIL.Extensions;
using SIL.Scripture;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using static NetLoc.Localizer;
using ParatextPluginUtils = Paratext.Base.Plugins.PluginUtils;

namespace Paratext.Base.Plugins
{
	/// <summary>
	/// A wrapper for an embedded plugin.  This can run an embedded plugin as its content.
	/// This class only applies to embedded plugins.
	/// </summary>
	public class PluginWindow : ParatextWindow, IPluginChildWindow, IUpdateMenus
	{
		public PluginWindow()
			: base(useDarkMode: true)
		{
			AllowUserToChangeProject = true;
			Icon = Resources.plugin;
		}

		public PluginWindow(IProject project)
			: this()
		{
			// A null project leaves the window without a project, so ScriptureText stays null.
			if (project != null)
				loadedScrText = ScrTextCollection.GetById(HexId.FromStr(project.ID));
		}

		public event ChildWindowReferenceChangedHandler VerseRefChanged;
		public event ChildWindowClosingHandler WindowClosing;
		public event SaveRequestedHandler SaveRequested;
		public event ProjectChangedHandler ProjectChanged;
		public event MegaMenuShowingHandler MegaMenuShowing;

		public bool AllowUserToChangeProject { get; set; }

		public void UpdateMenuStatus()
		{
			MegaMenuShowing?.Invoke(this);
		}

		public void SetReference(IVerseRef newReference)
		{
			Reference = newReference.Convert();
		}

		/// <summary>
		/// This sets a more complex title for the window than simply .Text . Effectively it will
		/// just set the base title, as provided here, to be formatted further.
		/// </summary>
		/// <param name="title">The title part we want to use</param>
		/// <param name="appendReference">Whether to append the current reference to the title</param>
		/// <param name="appendProject">Whether to append the current project to the title</param>
		public void SetTitle(string title, bool appendReference = true, bool appendProject = true)
		{
			pluginBaseTitle = title;
			appendReferenceInTitle = appendReference;
			appendProjectInTitle = appendProject;

			UpdateWindowTitle();
		}

		public override IEnumerable<MenuStrip> Menus
		{
			get
			{
				// Each unnamed menu item, including those in drop-downs, gets a generated name
				// before its strip is handed out. The strips themselves stay hidden inside the
				// control.
				foreach (MenuStrip menu in embeddedControl.Controls.OfType<MenuStrip>())
				{
					foreach (ToolStripItem item in menu.Items)
						AddMissingNames(item);

					yield return menu;
				}
			}
		}

		public override ScrText ScriptureText
		{
			get
			{
				return loadedScrText;
			}
		}

		public override IEnumerable<ScrText> ProjectsToShowInProjectList
		{
			get
			{
				// Returning no projects keeps the user from picking a different project for this
				// window.
				if (!AllowUserToChangeProject)
					return Enumerable.Empty<ScrText>();
				return ScrTextCollection.ScrTexts(IncludeProjects.Editable | IncludeProjects.ResourcePermissions);
			}
		}

		public override void UpdateWindowTitle()
		{
			// Both append flags start false, so before SetTitle is called the title is just the
			// localized "Plugin". After SetTitle("Notes") with a project named ABC, it becomes
			// "Notes: ABC" followed by a space and the localized reference.
			if (pluginBaseTitle == null)
				pluginBaseTitle = Str("PluginWindow_1", "Plugin");

			Text = pluginBaseTitle
				+ (ScriptureText != null && appendProjectInTitle ? (": " + ScriptureText.Name) : "")
				+ (appendReferenceInTitle ? (" " + VerseRefX.ToLocalizedString(Reference)) : "");
		}

		public override void ChangeProject(ScrText newScrText)
		{
			loadedScrText = newScrText;

			// Subscribers see the new project before the title is rebuilt.
			if (ProjectChanged != null)
				ProjectChanged(this, newScrText.Convert());

			UpdateWindowTitle();
		}

		public override void Save()
		{
			SaveRequested?.Invoke(this);
		}

		public override bool PrepareToClose()
		{
			// Subscribers receive a fresh CancelEventArgs, and if any of them sets Cancel this
			// returns false.
			if (WindowClosing != null)
			{
				var e = new CancelEventArgs();
				WindowClosing(this, e);
				return !e.Cancel;
			}

			return true;
		}
		protected override void OnReferenceChanged(VerseRef oldReference, VerseRef newReference)
		{
			base.OnReferenceChanged(oldReference, newReference);

			if (VerseRefChanged != null)
				VerseRefChanged(this, oldReference.Convert(), newReference.Convert());
		}
		/// <summary>
		/// SetState later passes the control type key to GetEmbeddedPluginControl to recreate the
		/// same control. The base title is stored as NameInCaseOfError, which the memento reports
		/// as its LocalizedName.
		/// </summary>
		protected override ParatextWindowMemento CreateMementoInternal()
		{
			return new PluginWindowMemento()
			{
				ControlType = PluginManager.Default.GetPluginControlTypeKey(embeddedControl.GetPluginPath(), embeddedControl.GetType()),
				ScrTextId = ScriptureText?.Guid,
				ScrTextName = ScriptureText?.Name,
				Reference = Reference,
				NameInCaseOfError = pluginBaseTitle,
				State = embeddedControl.GetState()
			};
		}
		protected override void SetState(ParatextWindowMemento memento)
		{
			EnsureReferenceSet();
			var pluginMemento = (PluginWindowMemento)memento;
			// If the saved project no longer exists, the restore is aborted with
			// RestoreMementoException before any control is created.
			if (pluginMemento.ScrTextId != null)
			{
				loadedScrText = ScrTextCollection.FindById(pluginMemento.ScrTextId);
				if (loadedScrText == null)
					throw new RestoreMementoException();
			}

			SetEmbeddedControl(PluginManager.Default.GetEmbeddedPluginControl(pluginMemento.ControlType), pluginMemento.State);
		}
		protected override void LoadMemento(ParatextWindowMemento memento)
		{
		}
		protected override void FinalizeInitialLoad()
		{
			// The progress object's indefinite session lasts until DoLoad returns and the object
			// is disposed. Nothing runs when no control has been set.
			using var progInfo = new PluginProgress();

			embeddedControl?.DoLoad(progInfo);
		}

		public void SetEmbeddedControl(EmbeddedPluginControl embeddedControl, string state)
		{
			this.embeddedControl = embeddedControl;
			embeddedControl.Dock = DockStyle.Fill;
			Controls.Add(embeddedControl);

			// The control receives the host and the saved state string only after it has been
			// docked and added to this window.
			embeddedControl.OnAddedToParent(this, PluginManager.Host, state);
			UpdateWindowTitle();

			//remove the Paratext menu (the one at the top)
			foreach (var menu in embeddedControl.Controls.OfType<MenuStrip>())
				menu.Visible = false;
		}

		#region private members
		protected EmbeddedPluginControl embeddedControl;
		private ScrText loadedScrText;
		private string pluginBaseTitle;
		private bool appendReferenceInTitle;
		private bool appendProjectInTitle;
		#endregion

		#region overrides
		protected override void OnClosing(CancelEventArgs e)
		{
			base.OnClosing(e);

			// The form's own event args are passed through, so a subscriber can cancel the close.
			WindowClosing?.Invoke(this, e);
		}
		#endregion

		private static void AddMissingNames(ToolStripItem item)
		{
			var t = item as ToolStripMenuItem;
			if (t == null)
				return;
			if (string.IsNullOrEmpty(t.Name))
				t.Name = ParatextPluginUtils.GenerateMenuName();
			foreach (ToolStripItem dropDownItem in t.DropDownItems)
				AddMissingNames(dropDownItem);
		}
		Icon IPluginChildWindow.Icon { get => Icon; set => Icon = value; }
	}
}
