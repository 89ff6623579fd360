using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Paratext.PluginInterfaces
{
	/// <summary>The state of a window of the program, given to plug-ins</summary>
	public interface IParatextChildState
	{
	}

	/// <summary>The state of a text collection window</summary>
	public interface ITextCollectionChildState : IParatextChildState
	{
		IReadOnlyList<IProject> AllProjects { get; }
	}

	public delegate void ChildWindowReferenceChangedHandler(IPluginChildWindow sender, IVerseRef oldReference, IVerseRef newReference);

	public delegate void ChildWindowClosingHandler(IPluginChildWindow sender, CancelEventArgs e);

	public delegate void SaveRequestedHandler(IPluginChildWindow sender);

	public delegate void ProjectChangedHandler(IPluginChildWindow sender, IProject newProject);

	public delegate void MegaMenuShowingHandler(IPluginChildWindow sender);

	/// <summary>The program's window holding a plug-in's control</summary>
	public interface IPluginChildWindow
	{
		event ChildWindowReferenceChangedHandler VerseRefChanged;
		event ChildWindowClosingHandler WindowClosing;
		event SaveRequestedHandler SaveRequested;
		event ProjectChangedHandler ProjectChanged;
		event MegaMenuShowingHandler MegaMenuShowing;

		bool AllowUserToChangeProject { get; set; }
		Icon Icon { get; set; }
		void SetReference(IVerseRef newReference);
		void SetTitle(string title, bool appendReference = true, bool appendProject = true);
	}

	/// <summary>A plug-in's control shown in a window of the program; its state is kept in the window layout</summary>
	public abstract class EmbeddedPluginControl : UserControl, IPluginObject
	{
		/// <summary>The control was put into its window; state is what <see cref="GetState"/> gave (or null)</summary>
		public abstract void OnAddedToParent(IPluginChildWindow parent, IWindowPluginHost host, string state);

		/// <summary>The control's state, to restore it later</summary>
		public abstract string GetState();

		/// <summary>Loads the control's content when the window is first shown</summary>
		public abstract void DoLoad(IProgressInfo progressInfo);
	}
}
