using System;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Collections.Generic;

using CBUtilities;
using CBUtilities.Data;
using PtxUtils;

namespace ConcordanceTool.Data
{
	/// <summary>
	/// Stores a Scripture Concordance.
	/// </summary>
	public class Concordance : IndexData
	{
		/// <summary>
		/// The writing system approximation of the text. Used for collation and sorting.
		/// </summary>
		[XmlElement("Culture")]
		public string Culture = "Paratext";
		/// <summary>
		/// The the metadata of the concordance
		/// </summary>
		public DateTime TextLoadDate;

		/// <summary>
		/// The string used for "See" when generating the index in a different
		/// language.
		/// </summary>
		[XmlElement("SeeString")]
		public string SeeString = "See";
		/// <summary>
		/// The string used for "See also" when generating the index in a
		/// different language.
		/// </summary>
		[XmlElement("SeeAlsoString")]
		public string SeeAlsoString = "See Also";

		/// <summary>
		/// The ExactContent of the intro material
		/// </summary>
		[XmlElement("USFMIntroText")]
		public string USFMIntroText = "\\\\mt Concordance\\r\\n\\\\ip Introductory paragraph";

		public ConcFormat Format = new ConcFormat();

		public List<string> IgnoredWarnings = new List<string>();

		/// <summary>
		/// The list keeps insertion order and the dictionary gives lookup by Id; AddTopic,
		/// RemoveTopic and the Topics setter must update both together.
		/// </summary>
		private List<ConcTopic> topics = new List<ConcTopic>();
		private Dictionary<int, ConcTopic> topicsById = new Dictionary<int, ConcTopic>();

		/// <summary>
		/// Parameterless constructor needed by XmlSerializer
		/// </summary>
		public Concordance()
		{
		}

		#region Topic List Methods

		/// <summary>
		/// Throws ArgumentException on a duplicate Id, in which case the topic has already been
		/// appended to the list.
		/// </summary>
		public void AddTopic(ConcTopic topic)
		{
			topics.Add(topic);
			topicsById.Add(topic.Id, topic);
		}

		/// <summary>
		/// An unknown id does nothing.
		/// </summary>
		public void RemoveTopic(int topicId)
		{
			if (topicsById.ContainsKey(topicId))
			{
				ConcTopic topic = topicsById[topicId];
				topics.Remove(topic);
				topicsById.Remove(topicId);
			}
		}

		/// <summary>
		/// Throws KeyNotFoundException for an unknown id.
		/// </summary>
		public ConcTopic this[int id]
		{
			get
			{
				return topicsById[id];
			}
		}

		/// <summary>
		/// The getter returns a copy, so changing the array does not change the concordance. The
		/// setter replaces all topics and recomputes maxTopicId.
		/// </summary>
		[XmlElement("Topics")]
		public ConcTopic[] Topics
		{
			get
			{
				return topics.ToArray();
			}
			set
			{
				// Clear current content
				topicsById.Clear();
				topics.Clear();
				// With no topics, maxTopicId stays -1.
				maxTopicId = -1;

				// Add the new content
				if (value != null)
				{
					foreach (ConcTopic topic in value)
					{
						topics.Add(topic);
						topicsById.Add(topic.Id, topic);
						if (topic.Id > maxTopicId)
							maxTopicId = topic.Id;
					}
				}
			}
		}

		#endregion

		#region Additional Functions

		/// <summary>
		/// Returns the referenced topics that have entries, sorted by title. As a side effect, ids
		/// of deleted topics are pruned from topic.See.
		/// </summary>
		public List<ConcTopic> GetSeeTopics(ConcTopic topic)
		{
			// Filter out the Topics that don't have any content and are only
			// there to help with the navigation of the index
			List<ConcTopic> seeTopics = new List<ConcTopic>(topic.See.Count);

			List<int> validSees = new List<int>();

			for (int i = 0; i < topic.See.Count; i++)
			{
				if (topicsById.ContainsKey(topic.See[i]))
				{
					validSees.Add(topic.See[i]);
					ConcTopic seeTopic = this[topic.See[i]];
					if (seeTopic.Entries.Count > 0)
					{
						seeTopics.Add(seeTopic);
					}
				}
			}

			// Sort the topics
			seeTopics.Sort(new TopicComparer(this));

			// Ids of empty topics are kept and only left out of the result.
			topic.See = validSees;

			return seeTopics;
		}

		#endregion

		#region Save/Load

		public override void SaveIndex(string filename)
		{
			Concordance.Save(this, filename);
		}

		/// <summary>
		/// Returns null if the file reads as null or on an IOException. Other exceptions propagate.
		/// On success the loaded concordance becomes CBGlobal.CurrentIndex.
		/// </summary>
		public static Concordance Load(string path)
		{
			try
			{
				Concordance newConc = Memento.GetGZipXml<Concordance>(path);
				if (newConc == null)
					return null;

				newConc.Path = path;

				// Convert the entries verse refs from a previous version of the program
				foreach (ConcTopic topic in newConc.Topics)
				{
					foreach (ConcEntry entry in topic.Entries)
					{
						// Verse references are upgraded on every load, so files saved in an older
						// reference format are read correctly.
						entry.VerseRef = IndexUtilities.UpgradeVerseRef(entry.VerseRef);
					}
				}

				CBGlobal.CurrentIndex = newConc;
				return newConc;
			}
			catch (IOException)
			{
				return null;
			}
		}

		public static void Save(Concordance conc, string path)
		{
			Memento.SetGZipXml<Concordance>(conc, path);
		}

		public static void SaveXml(Concordance conc, string path)
		{
			Memento.SetXml<Concordance>(conc, path);
		}
		
		public static Concordance LoadXml(string path)
		{
			return Memento.GetXml<Concordance>(path);
		}

		#endregion
	}
}
