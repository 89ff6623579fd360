/*
 * Holds one help topic as a mutable record whose change-tracking setters raise IsChanged only when
 * the new value differs, so callers can tell which items need saving. One public constructor
 * creates a new draft topic for a user; the other builds an item from stored values, and Clone
 * reuses it to copy an item. TagsList splits Tags on first use and keeps the result until Tags is
 * assigned again. The Xml attributes choose which members XmlSerializer writes, and
 * ClearChangedFlag or OnDeserialization reset IsChanged.
 */
using Paratext.SubsystemInterfaces;
using PtxUtils;
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;
using System.Runtime.Serialization;

namespace HelpSystem.Internal
{
	public sealed class HelpDataItem : IHelpItem, IDeserializationCallback
	{
		#region Member Variables

		private string question;
		private string answer;
		private string tags;
		private string keywords;
		private string modifiedBy;
		private DateTime modifiedOn;
		/// <summary>
		/// Cached result of splitting tags; null means it must be rebuilt on the next TagsList
		/// read.
		/// </summary>
		private string[] tagsList;
		private Enum<HelpTopicType> topicType;
		private Enum<HelpTopicStatus> topicStatus;
		private Enum<HelpTopicPriority> topicPriority;
		private string component;
		private string altSearchTerms;
		private string youTrackCases;
		private string dialogs;

		#endregion Member Variables

		/// <summary>
		/// Defaults shared by the new-topic constructor; the stored-values constructor does not
		/// chain here and takes every field from its arguments.
		/// </summary>
		private HelpDataItem()
		{
			tags = "";
			keywords = "";
			dialogs = "";
			component = "";
			altSearchTerms = "";
			youTrackCases = "";
			topicPriority = HelpTopicPriority.Medium;
		}

		/// <summary>
		/// A new topic starts as a Draft HelpTopic with empty question and answer and Medium
		/// priority from the chained constructor. IsChanged stays false because fields are written
		/// directly rather than through setters.
		/// </summary>
		public HelpDataItem(string id, string translationLink, string language, string currentUser) : this()
		{
			Id = id;
			TranslationLink = translationLink;
			Language = language;

			CreatedBy = currentUser;
			modifiedBy = currentUser;

			// The two timestamps come from separate clock reads, so they can differ by a few
			// ticks.
			CreatedOn = DateTime.Now;
			modifiedOn = DateTime.Now;

			topicType = HelpTopicType.HelpTopic;
			topicStatus = HelpTopicStatus.Draft;
			question = "";
			answer = "";
		}

		/// <summary>
		/// Used for rows loaded from storage and by Clone; Language is "en" here (Clone then copies
		/// its own) and IsChanged stays false because fields are set directly.
		/// </summary>
		public HelpDataItem(string id, string question, string answer, string translationLink,
							string tags, string keywords, string createdBy, DateTime createdOn,
							string modifiedBy, DateTime modifiedOn, string dialogs, string component,
							string altSearchTerms,  string youTrackCases,
							string topicType, string topicStatus, string topicPriority)
		{
			Id = id;
			TranslationLink = translationLink;
			CreatedBy = createdBy;
			CreatedOn = createdOn;
			Language = "en";

			this.question = question;
			this.answer = answer;
			this.tags = tags;
			this.keywords = keywords;
			this.modifiedBy = modifiedBy;
			this.modifiedOn = modifiedOn;
			this.dialogs = dialogs;
			this.component = component;
			this.altSearchTerms = altSearchTerms;
			this.youTrackCases = youTrackCases;

			// These strings are the same ToString forms that Clone passes back in, so a cloned
			// item gets the same type, status and priority.
			this.topicType = new Enum<HelpTopicType>(topicType);
			this.topicStatus = new Enum<HelpTopicStatus>(topicStatus);
			this.topicPriority = new Enum<HelpTopicPriority>(topicPriority);
		}

		#region Properties

		[XmlAttribute("id")]
		public string Id { get; set; }

		[XmlAttribute("translationLink")]
		public string TranslationLink { get; set; }

		[XmlAttribute("language")]
		public string Language { get; set; }

		[XmlAttribute("component")]
		[DefaultValue("")]
		public string Component
		{
			get { return component; }
			set
			{
				// Every change-tracking setter follows this pattern: assigning an equal value
				// returns early, so setting Component from "" to "" leaves IsChanged false, while
				// setting it to "x" sets it.
				if (component == value)
					return;
				component = value;
				IsChanged = true;
			}
		}

		[XmlElement("Question")]
		public string Question
		{
			get { return question; }
			set
			{
				if (question == value)
					return;
				question = value;
				IsChanged = true;
			}
		}

		[XmlElement("Answer")]
		public string Answer
		{
			get { return answer; }
			set
			{
				if (answer == value)
					return;
				answer = value;
				IsChanged = true;
			}
		}

		[XmlElement("Type")]
		public Enum<HelpTopicType> Type
		{
			get { return topicType; }
			set
			{
				if (topicType == value)
					return;
				topicType = value;
				IsChanged = true;
			}
		}

		[XmlElement("Tags")]
		[DefaultValue("")]
		public string Tags
		{
			get { return tags; }
			set
			{
				if (tags == value)
					return;
				tags = value;
				// Clearing the cache makes the next TagsList read split the new string, so "a b"
				// then "c" yields ["c"] rather than the stale pair.
				tagsList = null; // No longer valid.
				IsChanged = true;
			}
		}

		[XmlElement("Keywords")]
		[DefaultValue("")]
		public string Keywords
		{
			get { return keywords; }
			set
			{
				if (keywords == value)
					return;
				keywords = value;
				IsChanged = true;
			}
		}

		[XmlElement("AltSearchTerms")]
		[DefaultValue("")]
		public string AltSearchTerms
		{
			get { return altSearchTerms; }
			set
			{
				if (altSearchTerms == value)
					return;
				altSearchTerms = value;
				IsChanged = true;
			}
		}

		[XmlElement("Dialogs")]
		[DefaultValue("")]
		public string Dialogs
		{
			get { return dialogs; }
			set
			{
				if (dialogs == value)
					return;
				dialogs = value;
				IsChanged = true;
			}
		}
		/// <summary>
		/// Derived from Tags, so it is not serialized.
		/// </summary>
		[XmlIgnore]
		public string[] TagsList
		{
			get
			{
				if (tagsList == null)
					tagsList = HelpDataItemUtils.GetTagList(this);
				return tagsList;
			}
		}

		#endregion Properties

		#region IDeserializationCallback Members

		/// <summary>
		/// Clears IsChanged once an object graph has been deserialized, so a freshly loaded item
		/// starts unchanged.
		/// </summary>
		public void OnDeserialization(object sender)
		{
			IsChanged = false;
		}

		#endregion IDeserializationCallback Members

		#region IHelpItem Members

		/// <summary>
		/// Only the change-tracking setters set this. Id, TranslationLink, Language, CreatedBy and
		/// CreatedOn are plain auto-properties, so changing them never marks the item changed.
		/// </summary>
		[XmlIgnore]
		public bool IsChanged { get; private set; }

		[XmlIgnore]
		public Enum<HelpTopicPriority> Priority
		{
			get { return topicPriority; }
			set
			{
				if (topicPriority == value)
					return;
				topicPriority = value;
				IsChanged = true;
			}
		}

		[XmlIgnore]
		public Enum<HelpTopicStatus> Status
		{
			get { return topicStatus; }
			set
			{
				if (topicStatus == value)
					return;
				topicStatus = value;
				IsChanged = true;
			}
		}


		[XmlIgnore]
		public string YouTrackCases
		{
			get { return youTrackCases; }
			set
			{
				if (youTrackCases == value)
					return;
				youTrackCases = value;
				IsChanged = true;
			}
		}

		[XmlIgnore]
		public string CreatedBy { get; set; }

		[XmlIgnore]
		public DateTime CreatedOn { get; set; }

		[XmlIgnore]
		public string ModifiedBy
		{
			get { return modifiedBy; }
			set
			{
				if (modifiedBy == value)
					return;
				modifiedBy = value;
				IsChanged = true;
			}
		}

		[XmlIgnore]
		public DateTime ModifiedOn
		{
			get { return modifiedOn; }
			set
			{
				if (modifiedOn == value)
					return;
				modifiedOn = value;
				IsChanged = true;
			}
		}

		public void ClearChangedFlag()
		{
			IsChanged = false;
		}

		/// <summary>
		/// Going through the stored-values constructor gives the copy IsChanged false whatever the
		/// source's state. Language must be restored afterwards because that constructor forces
		/// "en". The tag cache is not copied and is rebuilt on demand.
		/// </summary>
		public HelpDataItem Clone()
		{
			return new HelpDataItem(Id, question, answer, TranslationLink, tags, keywords, CreatedBy, CreatedOn, modifiedBy, modifiedOn, dialogs, component, altSearchTerms, youTrackCases, topicType.ToString(), topicStatus.ToString(), topicPriority.ToString()) { Language = this.Language };
		}

		#endregion IHelpItem Member

	}
}
