using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using PtxUtils;
using Paratext.Data.Checking;
using SIL.Scripture;

namespace Paratext.Data.Find
{
	/// <summary>
	/// The items a list window shows, with their header and the project they are about; lists can be combined
	/// (added, removed, shared by verse) and saved to a file and read back:
	/// <c>&lt;VerseList ScrTextName=".." ScrTextId=".." Lemma=".." BaseIndex="0" MeaningIndex="0" BookNum="0"&gt;
	/// &lt;Header&gt;..&lt;/Header&gt;&lt;Item Ref="MAT 1:1" Text=".." Start="8" Message=".." Type="Error" Id=".."/&gt;...</c>
	/// </summary>
	public class VerseListItemCollection
	{
		public VerseListItemCollection()
			: this("", null, "", new List<VerseListItem>(), null, 0, 0, 0)
		{
		}

		public VerseListItemCollection(string scrTextName, HexId scrTextId, string headerText, List<VerseListItem> list,
			string lemma, int baseIndex, int meaningIndex, int bookNum)
		{
			ScrTextName = scrTextName;
			ScrTextId = scrTextId;
			HeaderText = headerText;
			List = list;
			Lemma = lemma;
			BaseIndex = baseIndex;
			MeaningIndex = meaningIndex;
			BookNum = bookNum;
		}

		public string ScrTextName { get; set; }

		public HexId ScrTextId { get; set; }

		public string HeaderText { get; set; }

		public string HeaderToolTipText { get; set; }

		public List<VerseListItem> List { get; set; }

		/// <summary>How the list was made (and can be made again)</summary>
		public VerseListHandler ListHandler { get; set; }

		/// <summary>The word of a source language dictionary whose occurrences are listed (null for none)</summary>
		public string Lemma { get; set; }

		public int BaseIndex { get; set; }

		public int MeaningIndex { get; set; }

		public int BookNum { get; set; }

		/// <summary>Sets the header as the project's name followed by the header text</summary>
		public void SetHeaderText(string scrTextName, string headerText)
		{
			HeaderText = string.IsNullOrEmpty(scrTextName) ? headerText : scrTextName + ": " + headerText;
		}

		/// <summary>Sets the tool tip as the project's name followed by the tool tip text</summary>
		public void SetTooltipText(string scrTextName, string tooltipText)
		{
			HeaderToolTipText = string.IsNullOrEmpty(scrTextName) ? tooltipText : scrTextName + ": " + tooltipText;
		}

		/// <summary>The reference of the first item that has one, or null</summary>
		public VerseRef? FirstValidVerseRef()
		{
			return List.FirstOrDefault(item => item.ValidVerseRef)?.VerseReference;
		}

		/// <summary>Adds the items of the other list for verses this list does not hold</summary>
		public void AddToList(VerseListItemCollection other)
		{
			var verses = Verses(this);
			List.AddRange(other.List.Where(item => item.ValidVerseRef && !verses.Contains(VerseKey(item))));
		}

		/// <summary>Removes the items for verses the other list holds</summary>
		public void RemoveFromList(VerseListItemCollection other)
		{
			var verses = Verses(other);
			List.RemoveAll(item => item.ValidVerseRef && verses.Contains(VerseKey(item)));
		}

		/// <summary>Keeps only the items for verses the other list holds too</summary>
		public void SharedWithList(VerseListItemCollection other)
		{
			var verses = Verses(other);
			List.RemoveAll(item => !item.ValidVerseRef || !verses.Contains(VerseKey(item)));
		}

		public void Save(string fileName)
		{
			var root = new XElement("VerseList",
				new XAttribute("ScrTextName", ScrTextName ?? ""),
				new XAttribute("ScrTextId", ScrTextId?.ToString() ?? ""),
				new XAttribute("Lemma", Lemma ?? ""),
				new XAttribute("BaseIndex", BaseIndex),
				new XAttribute("MeaningIndex", MeaningIndex),
				new XAttribute("BookNum", BookNum),
				new XElement("Header", HeaderText ?? ""),
				List.Select(item => new XElement("Item",
					new XAttribute("Ref", item.ValidVerseRef ? item.Selection.VerseRef.ToString() : ""),
					new XAttribute("Text", item.Selection?.SelectedText ?? ""),
					new XAttribute("Start", item.Selection?.StartPosition ?? 0),
					new XAttribute("Message", item.Message ?? ""),
					new XAttribute("Type", item.Type),
					new XAttribute("Id", item.MessageID.InternalValue ?? ""))));
			new XDocument(root).Save(fileName);
		}

		/// <summary>The list saved in the file; null when the file is missing or can't be read</summary>
		public static VerseListItemCollection Get(string fileName)
		{
			XElement root;
			try
			{
				root = XDocument.Load(fileName).Root;
			}
			catch (Exception e) when (e is IOException || e is System.Xml.XmlException || e is UnauthorizedAccessException)
			{
				return null;
			}
			if (root == null || root.Name != "VerseList")
				return null;

			var items = new List<VerseListItem>();
			foreach (XElement element in root.Elements("Item"))
			{
				string reference = (string)element.Attribute("Ref") ?? "";
				Enum.TryParse((string)element.Attribute("Type"), out VerseListItemType type);
				ScriptureSelection selection = VerseRef.TryParse(reference, out VerseRef verseRef)
					? new ScriptureSelection(verseRef, (string)element.Attribute("Text") ?? "", (int?)element.Attribute("Start") ?? 0)
					: null;
				items.Add(new VerseListItem(selection, (string)element.Attribute("Message") ?? "",
					new Enum<MessageId>((string)element.Attribute("Id") ?? ""), type));
			}
			return new VerseListItemCollection((string)root.Attribute("ScrTextName") ?? "",
				HexId.FromStrSafe((string)root.Attribute("ScrTextId") ?? ""), (string)root.Element("Header") ?? "", items,
				(string)root.Attribute("Lemma"), (int?)root.Attribute("BaseIndex") ?? 0, (int?)root.Attribute("MeaningIndex") ?? 0,
				(int?)root.Attribute("BookNum") ?? 0);
		}

		private static HashSet<string> Verses(VerseListItemCollection list)
		{
			return new HashSet<string>(list.List.Where(item => item.ValidVerseRef).Select(VerseKey));
		}

		private static string VerseKey(VerseListItem item)
		{
			return item.Selection.VerseRef.ToString();
		}
	}
}
