/*
 * Builds, once when the type loads, a list with one country per two-letter region code found among
 * the framework's specific cultures. Cultures whose name gives no region are skipped. Each country
 * takes the English name of the first region seen for its code.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Paratext.ScriptureBurrito.Metadata
{
	/// <summary>A country with its two-letter (ISO 3166) code, as the framework's regions know it</summary>
	public sealed class Country
	{
		public string TwoLetterCode { get; private set; }
		public string Name { get; private set; }

		public static readonly List<Country> List = CultureInfo.GetCultures(CultureTypes.SpecificCultures)
			.Select(c => { try { return new RegionInfo(c.Name); } catch { return null; } })
			.Where(r => r != null && r.TwoLetterISORegionName.Length == 2)
			.GroupBy(r => r.TwoLetterISORegionName)
			.Select(g => new Country { TwoLetterCode = g.Key, Name = g.First().EnglishName })
			.ToList();
	}
}
