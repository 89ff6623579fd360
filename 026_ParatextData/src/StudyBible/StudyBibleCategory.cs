/*
 * Reads and writes a project's study Bible categories as Category elements under one root, through
 * the project's file manager. A missing file gives an empty list. SaveCategories replaces the
 * whole file with the list given, keeping its order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Paratext.Data.StudyBible
{
	/// <summary>
	/// A category (\cat) study Bible footnotes and sidebars can be given, and where it is offered; a project's
	/// categories are kept in its StudyBibleCategories.xml.
	/// </summary>
	public class StudyBibleCategory
	{
		private const string FileName = "StudyBibleCategories.xml";

		public string Name { get; set; }
		public bool ShowInFootnotes { get; set; } = true;
		public bool ShowInSidebars { get; set; } = true;

		public static List<StudyBibleCategory> GetCategories(ScrText scrText)
		{
			// With no file yet, the project simply has no categories; nothing is thrown.
			if (!scrText.FileManager.Exists(FileName))
				return new List<StudyBibleCategory>();
			return XDocument.Parse(scrText.FileManager.ReadAllText(FileName)).Root.Elements("Category")
				.Select(e => new StudyBibleCategory
				{
					Name = (string)e.Attribute("Name"),
					ShowInFootnotes = (bool?)e.Attribute("Footnotes") ?? true,
					ShowInSidebars = (bool?)e.Attribute("Sidebars") ?? true
				}).ToList();
		}

		public static void SaveCategories(ScrText scrText, List<StudyBibleCategory> categories)
		{
			var root = new XElement("StudyBibleCategories", categories.Select(c => new XElement("Category",
				new XAttribute("Name", c.Name ?? ""), new XAttribute("Footnotes", c.ShowInFootnotes),
				new XAttribute("Sidebars", c.ShowInSidebars))));
			// XElement's string form has no XML declaration, so one is prefixed by hand.
			scrText.FileManager.WriteAllText(FileName, "<?xml version=\"1.0\" encoding=\"utf-8\"?>" + Environment.NewLine + root);
		}
	}
}
