using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using PtxUtils.Progress;

namespace Paratext.Base.ParatextWindows
{
	public abstract partial class ParatextWindow
	{
		private Task initialLoad;
		private readonly List<Action> afterLoadActions = new List<Action>();

		/// <summary>True: the window's content (BeginInitialLoad) loads on a background thread once the window is loaded</summary>
		protected bool DoAsyncLoad { get; set; }

		/// <summary>Runs the action now when the window finished loading, otherwise (on the UI thread) once it has</summary>
		protected void RunAfterLoadFinished(Action action)
		{
			lock (afterLoadActions)
			{
				if (!InitialLoadFinished)
				{
					afterLoadActions.Add(action);
					return;
				}
			}
			action();
		}

		private void StartInitialLoad()
		{
			if (DoAsyncLoad)
				initialLoad = Task.Run(() => BeginInitialLoad());
			else
				BeginInitialLoad();
		}

		/// <summary>Once the content loaded: FinalizeInitialLoad, then the actions waiting for the load</summary>
		private void FinishInitialLoad()
		{
			if (initialLoad != null && !initialLoad.IsCompleted)
			{
				initialLoad.ContinueWith(t => ProgressUtils.InvokeLaterOnUIThread(FinishInitialLoad));
				return;
			}
			if (InitialLoadFinished || IsDisposed)
				return;
			FinalizeInitialLoad();
			List<Action> actions;
			lock (afterLoadActions)
			{
				InitialLoadFinished = true;
				actions = new List<Action>(afterLoadActions);
				afterLoadActions.Clear();
			}
			foreach (Action action in actions)
				action();
		}
	}
}
