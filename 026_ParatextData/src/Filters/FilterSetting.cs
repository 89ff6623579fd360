namespace Paratext.Data.Filters
{
	/// <summary>
	/// One condition of a saved filter, as a name and a value (e.g. "SpellingStatus" = "2").
	/// </summary>
	public class FilterSetting
	{
		/// <summary>For reading from a file</summary>
		public FilterSetting()
		{
		}

		public FilterSetting(string name, string value)
		{
			Name = name;
			Value = value;
		}

		public string Name { get; set; }

		public string Value { get; set; }

		public override bool Equals(object obj)
		{
			return obj is FilterSetting other && other.Name == Name && other.Value == Value;
		}

		public override int GetHashCode()
		{
			return (Name ?? "").GetHashCode() ^ (Value ?? "").GetHashCode();
		}
	}
}
