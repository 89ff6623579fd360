using Paratext.Data.ProjectFileAccess;
using Paratext.Data.Users;

namespace Paratext.Data
{
	/// <summary>A resource text: a read-only project installed in the resources folder.</summary>
	public class ResourceScrText : ScrText
	{
		public ResourceScrText()
		{
		}

		/// <summary>
		/// Opens the installed resource of the given name for the user. Resources are installed here as unpacked folders,
		/// so the password of their zipped form and the options of opening that form don't come into it.
		/// </summary>
		public ResourceScrText(string name, ParatextUser user, IZippedResourcePasswordProvider passwordProvider, params bool[] zipOptions)
			: this(System.IO.Path.Combine(ScrTextCollection.ResourcesDirectory, name))
		{
			this.user = user;
		}

		/// <summary>Opens the resource in the given folder (see ScrText).</summary>
		protected ResourceScrText(string projectPath) : base(projectPath)
		{
		}
	}
}
