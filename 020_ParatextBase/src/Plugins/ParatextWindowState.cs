using Paratext.Base.ParatextWindows;
using Paratext.PluginInterfaces;

namespace Paratext.Base.Plugins
{
	/// <summary>The state of a window (its project and reference) given to plug-ins</summary>
	public class ParatextWindowState : IParatextChildState
	{
		public ParatextWindowState(ParatextWindow window)
		{
			Project = window.ScriptureText?.Convert();
			VerseRef = window.Reference.Convert();
		}

		public IProject Project { get; }
		public IVerseRef VerseRef { get; }
	}
}
