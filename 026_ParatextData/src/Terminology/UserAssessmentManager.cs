using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

namespace Paratext.Data.Terminology
{
	/// <summary>
	/// The user's yes/no assessments ("Was this helpful?") of help topics and terms, kept by id in a small XML
	/// file in the user's settings folder.
	/// </summary>
	public sealed class UserAssessmentManager
	{
		private const string fileName = "UserAssessments.xml";
		private static readonly object syncRoot = new object();
		private static UserAssessmentManager instance;

		private readonly string filePath;
		private readonly Dictionary<string, bool> assessments = new Dictionary<string, bool>();

		private UserAssessmentManager(string filePath)
		{
			this.filePath = filePath;
			if (!File.Exists(filePath))
				return;
			try
			{
				foreach (XElement element in XDocument.Load(filePath).Root.Elements("Assessment"))
				{
					string id = (string)element.Attribute("Id");
					bool? helpful = (bool?)element.Attribute("Helpful");
					if (id != null && helpful.HasValue)
						assessments[id] = helpful.Value;
				}
			}
			catch (Exception e)
			{
				// An unreadable file only loses the earlier answers.
				System.Diagnostics.Trace.TraceWarning("Could not read " + filePath + ": " + e.Message);
			}
		}

		/// <summary>
		/// Gets the assessments of the current user.
		/// </summary>
		public static UserAssessmentManager Get()
		{
			lock (syncRoot)
			{
				if (instance == null)
					instance = new UserAssessmentManager(Path.Combine(ParatextInfo.AppDataFolder, fileName));
				return instance;
			}
		}

		/// <summary>
		/// Gets the user's assessment of the item: true helpful, false not helpful, null not yet assessed.
		/// </summary>
		public bool? GetAssessment(string id)
		{
			lock (assessments)
				return assessments.TryGetValue(id, out bool helpful) ? helpful : (bool?)null;
		}

		/// <summary>
		/// Records the user's assessment of the item (kept on disk by <see cref="Save"/>).
		/// </summary>
		public void SetAssessment(string id, bool helpful)
		{
			lock (assessments)
				assessments[id] = helpful;
		}

		/// <summary>
		/// Writes the assessments to the user's settings folder.
		/// </summary>
		public void Save()
		{
			XElement root = new XElement("Assessments");
			lock (assessments)
			{
				foreach (KeyValuePair<string, bool> pair in assessments)
					root.Add(new XElement("Assessment", new XAttribute("Id", pair.Key), new XAttribute("Helpful", pair.Value)));
			}
			new XDocument(root).Save(filePath);
		}
	}
}
