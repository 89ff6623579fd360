using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Paratext.Data.Filters
{
	/// <summary>
	/// A compound filter as it is saved: its name and its conditions as settings. An adapter converts it to and
	/// from a <see cref="CompoundFilter{T}"/>.
	/// </summary>
	public class CustomCompoundFilter
	{
		public string Description { get; set; } = "";

		[XmlIgnore]
		public bool IsFactoryFilter { get; set; }

		public List<FilterSetting> Settings { get; set; } = new List<FilterSetting>();

		/// <summary>True when the other filter has the same conditions (and the same name, if asked)</summary>
		public bool Equals(CustomCompoundFilter other, bool compareDescription)
		{
			return other != null && other.IsFactoryFilter == IsFactoryFilter && other.Settings.SequenceEqual(Settings) &&
				(!compareDescription || other.Description == Description);
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as CustomCompoundFilter, true);
		}

		public override int GetHashCode()
		{
			return (Description ?? "").GetHashCode() ^ Settings.Count;
		}

		public override string ToString()
		{
			return Description;
		}
	}
}
