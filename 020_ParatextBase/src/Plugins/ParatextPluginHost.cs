using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Paratext.Base.ParatextWindows;
using Paratext.PluginInterfaces;
using Paratext.SubsystemInterfaces;
using IBiblicalTermsWindow = Paratext.PluginInterfaces.IBiblicalTermsWindow;
using PtxUtils;
using SIL.Scripture;

namespace Paratext.Base.Plugins
{
	/// <summary>
	/// The program as its plug-ins see it: the user settings, list window and biblical terms tool given at start,
	/// and the events of the main window (shutting down, reference and selection changes) passed on to plug-ins.
	/// </summary>
	internal sealed class ParatextPluginHost : IWindowPluginHost
	{
		public ParatextPluginHost(IUserSettings settings, IReferenceListWindow referenceList,
			IBiblicalTermsWindow btWindow, IEnhancedResourceProvider enhancedResourceProvider)
		{
			UserSettings = settings;
			ReferenceList = referenceList;
			BiblicalTermsWindow = btWindow;
			EnhancedResourceProvider = enhancedResourceProvider;
		}

		public IUserSettings UserSettings { get; }
		public IReferenceListWindow ReferenceList { get; }
		public IBiblicalTermsWindow BiblicalTermsWindow { get; }
		internal IEnhancedResourceProvider EnhancedResourceProvider { get; }

		public event ShuttingDownHandler ShuttingDown;
		public event VerseRefChangedHandler VerseRefChanged;
		public event Action ActiveWindowSelectionChanged;

		/// <summary>The state of the active window of the main window (null when there is none)</summary>
		public IParatextChildState ActiveWindowState =>
			Application.OpenForms.OfType<IActiveWindowProvider>().FirstOrDefault()?.ActiveWindow?.CurrentState;

		public void OnShuttingDown(CancelEventArgs e)
		{
			// Each plug-in's handler is guarded, so one failing plug-in does not stop the shutdown question.
			foreach (ShuttingDownHandler handler in ShuttingDown?.GetInvocationList() ?? new Delegate[0])
				PluginUtils.IgnorePluginCallbackErrors(() => handler(e));
		}

		public void OnVerseRefChanged(VerseRef newReference, Enum<ScrollGroup> scrollGroup)
		{
			IVerseRef reference = newReference.Convert();
			SyncReferenceGroup group = scrollGroup.Convert();
			foreach (VerseRefChangedHandler handler in VerseRefChanged?.GetInvocationList() ?? new Delegate[0])
				PluginUtils.IgnorePluginCallbackErrors(() => handler(reference, group));
		}

		public void OnChildWindowSelectionChanged()
		{
			foreach (Action handler in ActiveWindowSelectionChanged?.GetInvocationList() ?? new Delegate[0])
				PluginUtils.IgnorePluginCallbackErrors(handler);
		}
	}
}
