using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Paratext.Base.Plugins;
using Paratext.Data.Plugins;
using Paratext.Data.Terms;
using Paratext.PluginInterfaces;
using Paratext.Terms;
using ISubsystemBiblicalTermsWindow = Paratext.SubsystemInterfaces.IBiblicalTermsWindow;

namespace Paratext.Plugins
{
	#region ParatextBiblicalTermsWindow class
	////////////////////////////////////////////////////////////////////////////////////
	/// <summary>
	/// The Biblica Terms window exposed through the plugin interface.
	/// </summary>
	////////////////////////////////////////////////////////////////////////////////////
	internal class ParatextBiblicalTermsWindow : IBiblicalTermsWindow, IDisposable
	{
		#region Member data
		/// <summary>
		/// Tracks whichever terms window opened last; cleared when it closes or on Dispose.
		/// </summary>
		private ISubsystemBiblicalTermsWindow btWindow;
		#endregion

		public ParatextBiblicalTermsWindow()
		{
			// Subscribes to a static event; Dispose must run to release this instance.
			BiblicalTermsAccess.ToolWindowOpened += BtWindow_ToolWindowOpened;
		}

		#region Overrides of IDisposable

		public void Dispose()
		{
			BiblicalTermsAccess.ToolWindowOpened -= BtWindow_ToolWindowOpened;
			this.btWindow = null;
		}

		#endregion

		#region IBiblicalTermsWindow overrides
		/// ------------------------------------------------------------------------------------
		public event System.Action SelectedItemChanged;

		/// ------------------------------------------------------------------------------------
		public IReadOnlyList<IBiblicalTerm> SelectedItems =>
			btWindow?.SelectedTerms.Select(t => t.Convert()).ToList();

		/// ------------------------------------------------------------------------------------
		public IProject Project => btWindow?.ScriptureText.Convert();

		/// ------------------------------------------------------------------------------------
		public async Task Load(IProject project, IBiblicalTerm termToSelect = null,
			IBiblicalTermList listToShow = null)
		{
			// The window is created with empty verse references; the opened handler is expected to
			// assign btWindow as well.
			btWindow = BiblicalTermsAccess.CreateToolWindow(termToSelect?.Convert().Id,
				new SIL.Scripture.VerseRef(), new SIL.Scripture.VerseRef(),
				new SIL.Scripture.VerseRef(), project.Convert(),
				MainForm.Current.Windows.GlobalScrollingGroup, listToShow?.Convert().Info,
				true);

			// Ensure we are loaded before returning

			if (!btWindow.InitialLoadFinished)
			{
				// Set from the LoadFinished handler and polled from a worker thread, so the UI
				// thread stays free to finish loading.
				var loadFinished = false;

				// If the initial load is not finished, then wait to be notified when the load is
				// finished. We can't just check the bool property in a loop on the run because
				// that blocks the loading of the window.

				btWindow.LoadFinished += () => loadFinished = true;

				// Wait until the inital load has completed.

				await Task.Run(() =>
				{
					// Polls every 10 ms and never times out; if LoadFinished never fires the
					// returned task never completes.
					while (!loadFinished)
						Thread.Sleep(10);
				});
			}
		}

		/// ------------------------------------------------------------------------------------
		public async Task LoadFilteredList(IProject project,
			IReadOnlyList<IBiblicalTerm> termsToInclude, IBiblicalTermList listToShow = null)
		{
			// Load runs first so btWindow refers to the window to filter.
			if (termsToInclude == null)
				throw new ParatextPluginException(new ArgumentNullException(nameof(termsToInclude)));
			await Load(project, null, listToShow);

			// The regex escape is supposed to escape all the regex
			btWindow.UpdateTextFilter(
			"regex:^(" + string.Join("|",
				termsToInclude.Select(t => Regex.Escape(t.Lemma))) + ")$",
			TextFilterType.OrListOfRegex);
		}

		#endregion

		#region Private helper methods
		/// ------------------------------------------------------------------------------------
		private void BtWindow_ToolWindowOpened(ISubsystemBiblicalTermsWindow newBtForm)
		{
			newBtForm.SelectedItemChanged += () => this.SelectedItemChanged?.Invoke();
			newBtForm.Closed += (s, a) => this.btWindow = null;
			this.btWindow = newBtForm;
		}
		#endregion
	}
	#endregion
}
