/*
 * Wraps a ScrText for the plug-in interface; equality, hashing and text all come from the wrapped
 * ScrText, so two wrappers of the same ScrText compare equal.
 */
using Paratext.Data;
using Paratext.PluginInterfaces;

namespace Paratext.Base.Plugins
{
	/// <summary>A project of the program given to plug-ins</summary>
	internal sealed class ProjectWrapper : IProject
	{
		public ProjectWrapper(ScrText scrText)
		{
			ScrText = scrText;
		}

		public ScrText ScrText { get; }

		/// <inheritdoc />
		public string ID => ScrText.Guid.ToString();

		public override bool Equals(object obj) => obj is ProjectWrapper other && other.ScrText == ScrText;

		public override int GetHashCode() => ScrText.GetHashCode();

		public override string ToString() => ScrText.ToString();
	}
}
