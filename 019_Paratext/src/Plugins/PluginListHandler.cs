/*
 * Adapts a plugin-supplied rerun callback to the verse list reload mechanism, so reloading a
 * plugin's list runs that callback with a progress reporter.
 */
using System;
using Paratext.Base.Plugins;
using Paratext.Data.Find;
using Paratext.PluginInterfaces;

namespace Paratext.Plugins
{
	#region PluginListHandler class
	internal sealed class PluginListHandler : DefaultVerseListHandler
	{
		private readonly Action<IProgressInfo> rerunAction;

		/// ------------------------------------------------------------------------------------
		public PluginListHandler(string headerText, VerseListType type,
			Action<IProgressInfo> rerunAction) : base(headerText, type, null)
		{
			// A rerun action is required because ReloadList calls it without any check.
			this.rerunAction = rerunAction ?? throw new ArgumentNullException(nameof(rerunAction));
		}

		/// ------------------------------------------------------------------------------------
		public override bool SupportsReload => true;

		/// ------------------------------------------------------------------------------------
		public override void ReloadList(object owningForm)
		{
			// The owning form is ignored; the progress object is disposed once the callback
			// returns or throws.
			using (var progress = new PluginProgress())
				rerunAction(progress);
		}
	}
	#endregion
}
