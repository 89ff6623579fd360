namespace Paratext.Data.Linguistics
{
	/// <summary>
	/// The lexical project (of a lexicon plug-in) a project uses in place of its own lexicon,
	/// kept in the project settings as "ApplicationType:ProjectId".
	/// </summary>
	public sealed class AssociatedLexicalProject
	{
		public AssociatedLexicalProject(string applicationType, string projectId)
		{
			ApplicationType = applicationType ?? "";
			ProjectId = projectId ?? "";
		}

		/// <summary>Reads the form ToString writes.</summary>
		public AssociatedLexicalProject(string setting)
		{
			int colon = (setting ?? "").IndexOf(':');
			ApplicationType = colon < 0 ? "" : setting.Substring(0, colon);
			ProjectId = colon < 0 ? "" : setting.Substring(colon + 1);
		}

		/// <summary>The id of the plug-in that keeps the lexicon</summary>
		public string ApplicationType { get; }
		public string ProjectId { get; }

		public bool IsValid => ApplicationType != "" && ProjectId != "";

		public override string ToString()
		{
			return IsValid ? ApplicationType + ":" + ProjectId : "";
		}
	}
}
