/*
 * Holds the field values of a help-database search query and reports whether the query is empty or
 * title-only. When SimpleSearch is set, the getters for every text field except
 * TitleContentDoesNotHave and CreatedModified return that single string instead of their own
 * backing fields, so one simple search is applied to all of those fields at once. The event-args
 * class carries one query instance to event handlers.
 */
using System;
using Paratext.SubsystemInterfaces;

namespace HelpEditor
{
	/// <summary>
	/// Encapsulation of the search fields available in the help database.
	/// </summary>
	internal class HelpSearchAdvancedQuery : IHelpSearchAdvancedQuery
	{
		private string titleContent;
		private string keyWords;
		private string dialogs;
		private string userViews;
		private string youTrackCases;
		private string component;

		public string SimpleSearch { get; set; }
		/// <summary>
		/// This is true for any non-null SimpleSearch, including an empty string, and that empty
		/// string would also hide every backing field in the getters below.
		/// </summary>
		public bool IsSimpleSearch
		{
			get
			{
				return SimpleSearch != null;
			}
		}
		public string TitleContent
		{
			get
			{
				return SimpleSearch ?? titleContent;
			}
			set
			{
				titleContent = value;
			}
		}
		public string TitleContentDoesNotHave { get; set; }
		public string Keywords
		{
			get
			{
				return SimpleSearch ?? keyWords;
			}
			set
			{
				keyWords = value;
			}
		}
		/// <summary>
		/// Reads the same backing field as Keywords, so it always mirrors that value, and setting
		/// it throws.
		/// </summary>
		public string AlternateSearchTerms
		{
			get
			{
				return SimpleSearch ?? keyWords;
			}
			set
			{
				throw new NotImplementedException("Currently no way to set alternate search terms");
			}
		}
		public string Dialogs
		{
			get
			{
				return SimpleSearch ?? dialogs;
			}
			set
			{
				dialogs = value;
			}
		}
		public string UserViews
		{
			get
			{
				return SimpleSearch ?? userViews;
			}
			set
			{
				userViews = value;
			}
		}
		public string YouTrackCases
		{
			get
			{
				return SimpleSearch ?? youTrackCases;
			}
			set
			{
				youTrackCases = value;
			}
		}

		public string CreatedModified { get; set; }
		public PtxUtils.Enum<HelpTopicStatus>? Status { get; set; }
		public PtxUtils.Enum<HelpTopicPriority>? Priority { get; set; }
		public string Component
		{
			get
			{
				return SimpleSearch ?? component;
			}
			set
			{
				component = value;
			}
		}

		/// <summary>
		/// searches for user view or web searches can be done with titles only
		/// </summary>
		public bool OnlyTitleContentQuery()
		{
			// The getters substitute SimpleSearch, so a non-blank simple search also makes
			// Keywords, Dialogs and the other fields non-blank. That means this returns false
			// whenever a non-blank SimpleSearch is set.
			if (!String.IsNullOrWhiteSpace(TitleContent) &&
					String.IsNullOrWhiteSpace(TitleContentDoesNotHave) &&
					String.IsNullOrWhiteSpace(Keywords) &&
					String.IsNullOrWhiteSpace(Dialogs) &&
					String.IsNullOrWhiteSpace(UserViews) &&
					String.IsNullOrWhiteSpace(YouTrackCases) &&
					String.IsNullOrWhiteSpace(CreatedModified) &&
					String.IsNullOrWhiteSpace(Component) &&
					!Status.HasValue &&
					!Priority.HasValue)
				return true;
			return false;
		}

		/// <summary>
		/// Checks that the query is not empty
		/// </summary>
		/// <returns>True if there is no query otherwise false</returns>
		public bool IsQueryEmpty()
		{
			// Status and Priority count as query content whenever they hold any value, whatever
			// that value is.
			if (!String.IsNullOrWhiteSpace(TitleContent) ||
					!String.IsNullOrWhiteSpace(TitleContentDoesNotHave) ||
					!String.IsNullOrWhiteSpace(Keywords) ||
					!String.IsNullOrWhiteSpace(Dialogs) ||
					!String.IsNullOrWhiteSpace(UserViews) ||
					!String.IsNullOrWhiteSpace(YouTrackCases) ||
					!String.IsNullOrWhiteSpace(CreatedModified) ||
					!String.IsNullOrWhiteSpace(Component) ||
					Status.HasValue ||
					Priority.HasValue)
			{
				return false;
			}
			return true;
		}
	}

	/// <summary>
	/// An instance of this class passed to the AdvancedSearchStarted event specifies a HelpSearchAdvancedQuery
	/// </summary>
	class HelpEditorAdvanceSearchStartedEventArgs : EventArgs
	{
		private HelpSearchAdvancedQuery query;

		public HelpEditorAdvanceSearchStartedEventArgs(HelpSearchAdvancedQuery query)
		{
			this.query = query;
		}

		public HelpSearchAdvancedQuery Query { get { return this.query; } }
	}
}
