using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Linq;

namespace Paratext.Data.Checking
{
	/// <summary>
	/// The results of the checks last run on a project's books, kept in the project's CheckingStatus.xml:
	/// <c>&lt;CheckingStatuses&gt;&lt;CheckingStatus BookName="GEN" Check="ChapterVerse" MD5="..." Errors="2" Denials="1"/&gt;...</c>
	/// </summary>
	public class CheckingStatuses
	{
		public const string FileName = "CheckingStatus.xml";

		private static readonly ConditionalWeakTable<ScrText, CheckingStatuses> statusesForProject =
			new ConditionalWeakTable<ScrText, CheckingStatuses>();

		private readonly ScrText scrText;
		private readonly Dictionary<string, CheckingStatus> statuses = new Dictionary<string, CheckingStatus>();

		private CheckingStatuses(ScrText scrText)
		{
			this.scrText = scrText;
			if (!scrText.FileManager.Exists(FileName))
				return;
			XDocument doc = XDocument.Parse(scrText.FileManager.ReadAllText(FileName));
			foreach (XElement element in doc.Root?.Elements("CheckingStatus") ?? Enumerable.Empty<XElement>())
			{
				PutCheckingStatus(new CheckingStatus((string)element.Attribute("BookName"), (string)element.Attribute("Check"),
					(string)element.Attribute("MD5"), (int?)element.Attribute("Errors") ?? 0, (int?)element.Attribute("Denials") ?? 0));
			}
		}

		/// <summary>The checking statuses of the given project (read once, then shared)</summary>
		public static CheckingStatuses Get(ScrText scrText)
		{
			return statusesForProject.GetValue(scrText, s => new CheckingStatuses(s));
		}

		/// <summary>Sets the status of a check on a book, replacing the one before</summary>
		public void PutCheckingStatus(CheckingStatus status)
		{
			statuses[status.BookId + " " + status.CheckName] = status;
		}

		public void Save()
		{
			var root = new XElement("CheckingStatuses", statuses.Values.Select(s => new XElement("CheckingStatus",
				new XAttribute("BookName", s.BookId), new XAttribute("Check", s.CheckName), new XAttribute("MD5", s.MD5 ?? ""),
				new XAttribute("Errors", s.ErrorCount), new XAttribute("Denials", s.DeniedErrorCount))));
			scrText.FileManager.WriteAllText(FileName, "<?xml version=\"1.0\" encoding=\"utf-8\"?>" + Environment.NewLine + root);
		}
	}
}
