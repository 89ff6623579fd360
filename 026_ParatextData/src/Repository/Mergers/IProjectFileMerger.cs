using System.Collections.Generic;

namespace Paratext.Data.Repository
{
	/// <summary>The three copies of a file a merge joins, and where it reports what it did. The merged result goes into
	/// Mine.</summary>
	public interface IProjectFileMergeData
	{
		ProjectFileClassifier Mine { get; }
		ProjectFileClassifier Parent { get; }
		ProjectFileClassifier Theirs { get; }
		string MyUserName { get; }
		string TheirUserName { get; }
		List<MergeMessage> Messages { get; }
	}

	/// <summary>The copies of a file to merge.</summary>
	public class ProjectFileMergeData : IProjectFileMergeData
	{
		public ProjectFileMergeData(ProjectFileClassifier mine, ProjectFileClassifier parent, ProjectFileClassifier theirs,
			string myUserName, string theirUserName, List<MergeMessage> messages)
		{
			Mine = mine;
			Parent = parent;
			Theirs = theirs;
			MyUserName = myUserName;
			TheirUserName = theirUserName;
			Messages = messages;
		}

		public ProjectFileClassifier Mine { get; }
		public ProjectFileClassifier Parent { get; }
		public ProjectFileClassifier Theirs { get; }
		public string MyUserName { get; }
		public string TheirUserName { get; }
		public List<MergeMessage> Messages { get; }
	}
}

namespace Paratext.Data.Repository.Mergers
{
	/// <summary>Joins the changes of two copies of a project file (see IProjectFileMergeData).</summary>
	public interface IProjectFileMerger
	{
		void Merge(IProjectFileMergeData mergeData);
	}
}
