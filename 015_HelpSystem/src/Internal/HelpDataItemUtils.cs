/*
 * Helpers shared by the help code: tag parsing for HelpDataItem and IHelpItem, fixed choice lists
 * for topic type, status, priority and component, reads of nullable SqlDataReader columns, and
 * cleanup of answer text loaded from the database. Tags live in one space-separated string, so the
 * tag helpers split on spaces and drop empty entries. The answer cleanup escapes ampersands and
 * then moves line breaks that follow a double-backslash marker to before it. It writes through the
 * Answer setter, so an item whose answer changes is flagged as changed.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using Paratext.SubsystemInterfaces;
using PtxUtils;
using System.Linq;
using System.Text.RegularExpressions;
using PtxUtils.UI;
using NetLoc;

namespace HelpSystem.Internal
{
    internal static class HelpDataItemUtils
    {
        private static readonly char[] spaceSeparator = new[]{' '};
        /// <summary>
        /// Matches two backslashes followed by CRLF, unless the next text is another pair of
        /// backslashes or a pipe.
        /// </summary>
        private static readonly Regex removeInsignificantNewLineAfterBr = new Regex(@"\\\\\r\n(?!\\\\|\|)", RegexOptions.Compiled);
        /// <summary>
        /// Matches two backslashes not already preceded by CRLF or by a further backslash.
        /// </summary>
        private static readonly Regex ensureNewLineBeforeBr = new Regex(@"(?<!\r\n|\\)\\\\", RegexOptions.Compiled);

        /// <summary>
        /// Example: Tags "guide:Main  case:x" gives ["guide:Main", "case:x"]. An empty Tags gives
        /// an empty array.
        /// </summary>
        public static string[] GetTagList(this HelpDataItem item)
        {
            return (item.Tags.Split(spaceSeparator, StringSplitOptions.RemoveEmptyEntries));
        }

        public static bool IsGuide(this IHelpItem item)
        {
            return IsGuide(item.TagsList);
        }

        /// <summary>
        /// Case-insensitive prefix test, so "Guide:Main" counts. An empty sequence returns false.
        /// </summary>
        public static bool IsGuide(IEnumerable<string> tags)
        {
            return tags.Any(t => t.StartsWith("guide:", StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Each entry pairs a display label with its enum value.
        /// </summary>
        public static DisplayValueList GetTopicTypes()
        {
            var retval = new DisplayValueList();
            retval.Add("Help topic", HelpTopicType.HelpTopic);
            retval.Add("Dialog Guide", HelpTopicType.Guide);
            retval.Add("Dialog help (yellow text)", HelpTopicType.DialogHelp);
			retval.Add("Tech topic", HelpTopicType.TechTopic);
			retval.Add("Snippet", HelpTopicType.Snippet);
			return retval;
        }

        /// <summary>
        /// Get a list of the component names, for use as a tag in the database.
        /// </summary>
        public static List<string> GetComponentNames()
        {
            var retval = new List<string>();
            // A new list is built on each call, so a caller may modify it without affecting other
            // callers.
            retval.AddRange(new string[]
            {
                "Archiving/Digital Bible Library", "Assignments & Progress", "Audio/Video", "Bible Module",
                "Biblical Terms", "Checking", "Compare Versions", "Concordance Builder",
                "Confidential Project Support", "Convert Project", "Cross References/Footnotes",
                "Editing/List Window", "Enhanced Resources", "FLEx/WeSay Integration", "Glossary / Extra Books",
                "Help Authoring", "Installation", "Interlinearizer", "Links to TW/Logos etc", "PTLive",
                "Parallel Passages", "Plugins", "Printing/Exporting", "Project & Consultant Notes",
                "Project History", "Project Settings & Creation", "Python scripts", "Regex/Advanced Tools",
                "Registry", "Resource Authoring", "Resources", "Ruby Glossing", "Saved Layouts",
                "Send/Receive Server", "Send/Recv/Backup/Admin", "Source Language Tools", "Study Bible",
                "Style Sheets", "Support/Helps", "Text Collections", "Transliteration", "User Interface",
                "Website", "Wordlist/Spelling",
            });
            return retval;
        }


        public static DisplayValueList GetTopicStatuses()
        {
            var retval = new DisplayValueList();
            retval.Add("Draft", HelpTopicStatus.Draft);
            retval.Add("Reviewed", HelpTopicStatus.Reviewed);
            retval.Add("Complete", HelpTopicStatus.Complete);
            return retval;
        }

        public static DisplayValueList GetTopicPriorities()
        {
            var retval = new DisplayValueList();
            retval.Add("Essential", HelpTopicPriority.Essential);
            retval.Add("High", HelpTopicPriority.High);
            retval.Add("Medium", HelpTopicPriority.Medium);
            retval.Add("Low", HelpTopicPriority.Low);
            return retval;
        }

        /// <summary>
        /// Gets a List from a space separated string.
        /// </summary>
        public static List<string> GetValueList(string value)
        {
            // Same splitting rule as GetTagList: "a  b " gives ["a", "b"].
            return new List<string>(value.Split(spaceSeparator, StringSplitOptions.RemoveEmptyEntries));
        }

        /// <summary>
        /// A database NULL becomes DateTime.MinValue, so callers need no DBNull check; index is the
        /// column ordinal.
        /// </summary>
        public static DateTime GetDateTime(SqlDataReader reader, int index)
        {
            if (reader.IsDBNull(index))
                return DateTime.MinValue;
            return reader.GetDateTime(index);
        }

        /// <summary>
        /// A database NULL becomes an empty string instead of throwing.
        /// </summary>
        public static string GetString(SqlDataReader reader, int index)
        {
            if (reader.IsDBNull(index))
                return string.Empty;
            return reader.GetString(index);
        }

		public static void CleanAnswersFromDatabase(List<HelpDataItem> dataSet)
		{
			foreach (HelpDataItem item in dataSet)
			{
				// Assigning through the setter marks only items whose text actually changed.
				item.Answer = CleanAnswerFromDatabase(item.Answer);
			}
		}

	    public static string CleanAnswerFromDatabase(string answer)
	    {
			// Escaped "\&" is parked in a placeholder, the remaining bare "&" are XML-escaped, and
			// the placeholder is restored as a literal "&". This order is required: without the
			// placeholder, escaped ampersands would also become "&amp;".
			answer = answer.Replace("\\&", "(an ampersand to be replaced)");
			answer = answer.Replace("&", "&amp;");
			answer = answer.Replace("(an ampersand to be replaced)", "&");
			// Drops the CRLF after the marker: "a\\<CRLF>b" becomes "a\\b". A CRLF before "\\" or
			// "|" is kept.
			answer = removeInsignificantNewLineAfterBr.Replace(answer, @"\\");
			// Inserts CRLF before each marker without one, so "a\\b" from the previous step
			// becomes "a<CRLF>\\b". The break has moved from after the marker to before it.
			return ensureNewLineBeforeBr.Replace(answer, "\r\n" + @"\\");
	    }

		/// <summary>
		/// Gets the YouTrack cases tagged with the given topic.
		/// </summary>
		private static List<string> GetYouTrackCases(IHelpItem helpItem)
		{
			var youTrackCases = new List<string>();
			// Case-insensitive match on the prefix, so the tag "Case:abc" yields "abc".
			foreach (string tag in helpItem.TagsList.Where(tag => tag.StartsWith("case:", StringComparison.OrdinalIgnoreCase)))
			{
				youTrackCases.Add(tag.Substring(5)); // 5 == "case:".Length
			}
			return youTrackCases;
		}
    }
}
