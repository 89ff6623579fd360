namespace Paratext.Data
{
	/// <summary>
	/// The short name of a project and the folder that holds it.
	/// </summary>
	public class ProjectName
	{
		/// <summary>Short name (also the name of the project folder).</summary>
		public string ShortName { get; set; }

		/// <summary>Full path of the project folder; null for a project not (yet) on disk.</summary>
		public string ProjectPath { get; set; }

		public override string ToString()
		{
			return ShortName;
		}
	}
}
