using System.AddIn.Contract;

namespace Contracts
{
	/// <summary>
	/// Extracts the text of a range of references from a project.
	/// </summary>
	public interface IScrExtractorContract : IContract
	{
		bool IncludeVerseNumbers { set; }
		bool IncludeNotes { set; }
		string Extract(int startBBBCCCVVV, int endBBBCCCVVV);
	}
}
