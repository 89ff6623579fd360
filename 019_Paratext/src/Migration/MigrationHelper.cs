using System.Xml.Linq;
using Paratext.Data;

namespace Paratext.Migration
{
	/// <summary>XML edits the migration steps share</summary>
	public static class MigrationHelper
	{
		public static void AddAttribute(this XElement element, string name, string value)
		{
			element.Add(new XAttribute(name, value));
		}

		/// <summary>Replaces a field element by a child of the comment holding its value (or the given flag value)</summary>
		public static void MoveFieldToElement(XElement commentElement, XElement fieldElement, string elementName, string value = null)
		{
			commentElement.Add(new XElement(elementName, value ?? fieldElement.Value));
			fieldElement.Remove();
		}

		/// <summary>Writes the document to the project file (path relative to the project folder)</summary>
		public static void Save(XDocument doc, ScrText scrText, string fileName)
		{
			using (var writer = scrText.FileManager.OpenFileForWrite(fileName))
				doc.Save(writer);
		}
	}
}
