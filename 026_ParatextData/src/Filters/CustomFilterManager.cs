using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace Paratext.Data.Filters
{
	/// <summary>
	/// The filters a project's users saved by name (compound filters of one kind of item, or location filters),
	/// kept in a file of the project.
	/// </summary>
	public class CustomFilterManager<T> where T : class
	{
		private static readonly XmlSerializer serializer = new XmlSerializer(typeof(List<T>), new XmlRootAttribute("Filters"));

		private readonly string fileName;
		private List<T> filters = new List<T>();

		public CustomFilterManager(ScrText scrText, string fileName)
		{
			ScrText = scrText;
			this.fileName = fileName;
			ReloadFilters();
		}

		public ScrText ScrText { get; }

		public IEnumerable<T> Filters => filters;

		/// <summary>The saved filter of the given name (names match regardless of case), or null</summary>
		public T GetFilterWithName(string name)
		{
			return filters.FirstOrDefault(f => string.Equals(f.ToString(), name, StringComparison.OrdinalIgnoreCase));
		}

		public void AddFilter(T filter)
		{
			filters.Add(filter);
			Save();
		}

		public void DeleteFilter(T filter)
		{
			if (filters.Remove(filter))
				Save();
		}

		/// <summary>Deletes the filter from this project and from the saved filters of the other projects given</summary>
		public void DeleteFilter(T filter, IEnumerable<ScrText> scrTexts)
		{
			DeleteFilter(filter);
			foreach (ScrText other in scrTexts.Where(s => s != ScrText))
				new CustomFilterManager<T>(other, fileName).DeleteFilter(filter);
		}

		/// <summary>Reads the saved filters from the project again</summary>
		public void ReloadFilters()
		{
			filters = new List<T>();
			if (ScrText?.Directory == null || !ScrText.FileManager.Exists(fileName))
				return;
			using (var reader = new StringReader(ScrText.FileManager.ReadAllText(fileName)))
				filters = (List<T>)serializer.Deserialize(reader);
		}

		private void Save()
		{
			if (ScrText?.Directory == null)
				return;
			using (var writer = new StringWriter())
			{
				serializer.Serialize(writer, filters);
				ScrText.FileManager.WriteAllText(fileName, writer.ToString());
			}
		}
	}
}
