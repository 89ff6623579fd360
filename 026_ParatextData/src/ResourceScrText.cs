namespace Paratext.Data
{
	/// <summary>A resource text: a read-only project installed in the resources folder.</summary>
	public class ResourceScrText : ScrText
	{
		public ResourceScrText()
		{
		}

		/// <summary>Opens the resource in the given folder (see ScrText).</summary>
		protected ResourceScrText(string projectPath) : base(projectPath)
		{
		}
	}
}
