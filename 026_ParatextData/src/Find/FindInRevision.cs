using Paratext.Data.Filters;
using SIL.Scripture;

namespace Paratext.Data.Find
{
	/// <summary>
	/// Finds text in a revision of a project: the books are read from what versionGetter gives. A revision can only be
	/// searched, nothing is replaced in it.
	/// </summary>
	public class FindInRevision : FindReplaceInFiles
	{
		private readonly IGetText versionGetter;

		public FindInRevision(ScrText scrText, IGetText versionGetter) : base(scrText, false, false)
		{
			this.versionGetter = versionGetter;
		}

		protected override string GetBookText(int bookNum)
		{
			return versionGetter.GetText(new VerseRef(bookNum, 1, 0, scrText.Settings.Versification), false, false);
		}

		public override int DoReplace(string findText, string replaceText, FindReplaceOptions options, SelectedPassages passages,
			bool isRegex, bool showProgress, bool suspendNotifications)
		{
			return 0;
		}
	}
}
