/*
 * Keeps two editor helpers: one copies a help item's link to the clipboard in braces, and one
 * records closed topic links in a settings list of at most 20 entries, saving it each time.
 */
using System;
using PtxUtils;
using PtxUtils.UI.Winforms;
using Paratext.SubsystemInterfaces;

namespace HelpEditor
{
	internal static class HelpEditorUtils
	{
		const int recentlyClosedMax = 20;

		public static void CopyLinkToClipboard(this IHelpItem item)
		{
			ClipboardEx.SetText(
				"{"
				+ (item.Type == HelpTopicType.Snippet ? "snippetlink" : "link")
				+ ":"
				+ item.TranslationLink
				+ "}", System.Windows.Forms.TextDataFormat.UnicodeText);
		}

		public static void UpdateRecentlyClosedList(string translationLink)
		{
			var recentlyClosed = Properties.Settings.Default.RecentlyClosed ?? new StringList();

			// Trimming from the front first leaves at most 19 entries, so the add below ends at 20
			// or fewer; a link already present keeps its place and is not moved.
			while (recentlyClosed.Count >= recentlyClosedMax)
			{
				recentlyClosed.RemoveAt(0);
			}

			if (!recentlyClosed.Contains(translationLink))
			{
				recentlyClosed.Add(translationLink);
			}

			Properties.Settings.Default.RecentlyClosed = recentlyClosed;
			Properties.Settings.Default.Save();
		}
	}
}
