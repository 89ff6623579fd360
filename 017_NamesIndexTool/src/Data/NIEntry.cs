/*
 * Holds one names-index entry as an XML-serialized record: its Id, names, descriptions, category,
 * display flags, the Ids of the entries it refers to, and its verse strings.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Text.RegularExpressions;

namespace NamesIndexTool.Data
{
	public class NIEntry
	{
		#region XmlText class members for settings

		[XmlElement("Id")]
		public int Id;

		[XmlElement("Name")]
		public string Name = "";

		[XmlElement("ModelName")]
		public string ModelName = "";

		[XmlElement("AlwaysShow")]
		public bool AlwaysShow = false;

		[XmlElement("Included")]
		public bool Included = true;

		[XmlElement("Description")]
		public string Description = "";

		[XmlElement("ModelDescription")]
		public string ModelDescription = "";

		[XmlElement("Category")]
		public string Category = "";

		[XmlElement("Sees")]
		public List<int> See = new List<int>();

		[XmlElement("Verses")]
		public List<string> Verses = new List<string>();
		#endregion

		#region Overridden Methods
		public override string ToString()
		{
			return this.Name;
		}
		#endregion

		/// <summary>
		/// Lazily matches the name up to an optional trailing number in parentheses: for "John
		/// (2)", group 1 is "John " and TrimEnd gives "John"; a name without that suffix comes back
		/// whole.
		/// </summary>
		static readonly Regex NameRegex = new Regex(@"^(.*?)(\(\d+\))?$");

		/// <summary>
		/// Retrieve name without optional number on the back.
		/// </summary>
		public string NameWithoutOptionalNumber
		{
			get
			{
				return NameRegex.Match(Name).Groups[1].Value.TrimEnd();
			}
		}
	}
}
