/*
 * Gives a plugin a progress report backed by the host's progress manager. Construction starts an
 * indefinite task, and Initialize replaces it with a bounded one whose Value can then be read and
 * set. Dispose ends the current session and clears it, after which members that go through
 * ProgressSession throw a ParatextPluginException.
 */
using PtxUtils.Progress;
using System;
using PI = Paratext.PluginInterfaces;
using PU = Paratext.Base.Plugins.PluginUtils;

namespace Paratext.Base.Plugins
{
	/// <summary>
	/// Implementation of IProgressInfo for use by plugin instantiators
	/// </summary>
	public class PluginProgress : PI.IProgressInfo
	{
		public PluginProgress()
		{
			progressSession = Progress.Mgr.StartIndefiniteTask();
		}

		public void Dispose()
		{
			ProgressSession.Dispose();
			progressSession = null;
		}

		IProgressSessionBase ProgressSession
		{
			get
			{
				if (progressSession == null)
					throw new PI.ParatextPluginException(new ObjectDisposedException(nameof(PluginProgress), "Can not access a disposed progress"));
				return progressSession;
			}
		}

		public bool CancelRequested => progressSession.Cancelled;

		public string Message
		{
			get => ProgressSession.Text; 
			set => ProgressSession.Text = value;
		}

		public int Value
		{
			get
			{
				// Only the bounded session started by Initialize has a value; the indefinite
				// session from the constructor does not.
				if (ProgressSession is IProgressSession pSession)
					return pSession.Value;

				throw new PI.ParatextPluginException(new InvalidOperationException("Can not get value before Initialize is called"));
			}
			set
			{
				if (ProgressSession is IProgressSession pSession)
					pSession.Value = value;
				else
					throw new PI.ParatextPluginException(new InvalidOperationException("Can not set value before Initialize is called"));
			}
		}

		public void Initialize(string message, int maxValue, int minValue = 0)
		{
			if (minValue >= maxValue)
				throw new PI.ParatextPluginException(new ArgumentException("Min value must be less than max value"));

			// Ends the current session before starting a bounded task from minValue to maxValue,
			// for example 0 to 10.
			Dispose();
			progressSession = Progress.Mgr.StartTask(minValue, maxValue, message);
		}

		private IProgressSessionBase progressSession;
	}
}
