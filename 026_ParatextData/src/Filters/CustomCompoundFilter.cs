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

		public override bool Equals(object obj)
		{
			return obj is CustomCompoundFilter other && other.Description == Description && other.IsFactoryFilter == IsFactoryFilter &&
				other.Settings.SequenceEqual(Settings);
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
