/*
 * Orders note threads by the first verse they reference, by title, or by a code taken from the
 * thread id or title.
 */
using System;
using System.Linq;
using Paratext.Data.ProjectComments;
using Paratext.Data.ProjectComments.Filters;
using SIL.Scripture;

namespace Paratext.ProjectComments;

internal static class GlobalAnthroCommentComparer
{
	public static int VerseComparer(CommentThread a, CommentThread b, ThreadFilterSelectionAdapter filterAdapter)
	{
		// Only references the filter accepts are counted, taken in BBBCCCVVVS order; First throws
		// if a thread has none.
		var firstVerseWhereAIsReferenced = a.AllReferencedVerses()
			.Where(filterAdapter.AcceptReference)
			.OrderBy(v => v.BBBCCCVVVS)
			.First();

		var firstVerseWhereBIsReferenced = b.AllReferencedVerses()
			.Where(filterAdapter.AcceptReference)
			.OrderBy(v => v.BBBCCCVVVS)
			.First();

		var comparison = firstVerseWhereAIsReferenced.CompareTo(firstVerseWhereBIsReferenced);
		if (comparison != 0)
			return comparison;
		return TitleComparer(a, b);
	}

	public static int TitleComparer(CommentThread a, CommentThread b)
	{
		var titleA = GetTitleFromComment(a);
		var titleB = GetTitleFromComment(b);
		return string.CompareOrdinal(titleA, titleB);
	}

	public static int OcmComparer(CommentThread a, CommentThread b)
	{
		var ocmA = GetOcmFromThreadId(a);
		var ocmB = GetOcmFromThreadId(b);
		// Codes compare as strings, not numbers, so "100" sorts before "20".
		return ocmA.CompareTo(ocmB);
	}

	private static string GetOcmFromTitle(CommentThread thread)
	{
		var title = GetTitleFromComment(thread);
		var split = title.Split('(', ')');
		// A title such as "Name (123)" splits into three parts and gives "123"; a title with no
		// parentheses or with extra ones gives an empty code.
		return split.Length == 3 ? split[1] : "";
	}

	private static string GetOcmFromThreadId(CommentThread thread)
	{
		var split = thread.Id.Split(new[] {"OCM"}, StringSplitOptions.None);
		// An id containing "OCM" exactly once yields the trimmed text after it; otherwise the code
		// comes from the title.
		return split.Length != 2 ? GetOcmFromTitle(thread) : split[1].Trim();
	}

	private static string GetTitleFromComment(CommentThread t)
	{
		var title = t?.Comments[0].Contents?.InnerText ?? string.Empty;
		if (string.IsNullOrEmpty(title))
			return string.Empty;

		var bold = t.Comments[0].Contents.GetElementsByTagName("bold");
		if (bold.Count > 0)
			title = bold[0].InnerText;
		return title;
	}
}
