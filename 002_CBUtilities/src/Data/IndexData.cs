using System.Collections.Generic;
using System.Globalization;
using System.Xml.Serialization;
using Paratext.Data;

namespace CBUtilities.Data
{
	/// <summary>
	/// What a concordance and a names index have in common: the project text they index, the model
	/// they were glossed from, the books they cover and the ids of their topics.
	/// </summary>
	public abstract class IndexData
	{
		/// <summary>
		/// Culture used to compare and lower-case the text of an index.
		/// </summary>
		public static CultureInfo CultureInfo = CultureInfo.InvariantCulture;

		public int FileVersion;
		public string TextName;
		public string ModelTextName;
		public string ModelPath;
		public string MorphologyType = "";

		/// <summary>
		/// The books this index covers.
		/// </summary>
		public CustomCanon Canon = new CustomCanon();

		/// <summary>
		/// The highest topic id in use (-1 when there are none).
		/// </summary>
		protected int maxTopicId = -1;

		private ScrText project;

		protected IndexData()
		{
		}

		[XmlIgnore]
		public HexId TextId;

		[XmlElement("TextId")]
		public string TextIdString
		{
			get { return TextId?.ToString(); }
			set { TextId = HexId.FromStrSafe(value); }
		}

		[XmlIgnore]
		public HexId ModelTextId;

		[XmlElement("ModelTextId")]
		public string ModelTextIdString
		{
			get { return ModelTextId?.ToString(); }
			set { ModelTextId = HexId.FromStrSafe(value); }
		}

		/// <summary>
		/// The file the index was loaded from or saved to.
		/// </summary>
		[XmlIgnore]
		public string Path;

		/// <summary>
		/// Set when the index is only shown (e.g. a model index), so it must not be changed.
		/// </summary>
		[XmlIgnore]
		public bool ReadOnly;

		/// <summary>
		/// The project whose text this index covers.
		/// </summary>
		[XmlIgnore]
		public ScrText Project
		{
			get
			{
				if (project == null || project.Name != TextName)
					project = ScrTextCollection.FindById(TextId, TextName);
				return project;
			}
		}

		/// <summary>
		/// Compares titles and names of the index (culture aware, ignoring case).
		/// </summary>
		[XmlIgnore]
		public IComparer<string> StringComparer
		{
			get { return System.StringComparer.Create(CultureInfo, true); }
		}

		public void SetCanon(CustomCanon canon)
		{
			Canon = canon;
		}

		/// <summary>
		/// Gives a topic id that no topic of this index has.
		/// </summary>
		public int CreateTopicId()
		{
			return ++maxTopicId;
		}

		public abstract void SaveIndex(string filename);
	}
}
