using System.Collections.Generic;
using System.Xml.Serialization;

namespace Linguistics.Morph
{
	/// <summary>
	/// An inflectional system
	/// </summary>
	public interface InflSystem
	{
		/// <summary>
		/// Analyzes the given word to determine its possible morphological parses.
		/// </summary>
		List<ParsedWord> ParseWord(string word);

		/// <summary>
		/// Limits the inflectional system to the given set of inflections.
		/// </summary>
		void LimitInfls(IEnumerable<Infl> infls);

		/// <summary>
		/// Limits the inflectional system to the given set of roots.
		/// </summary>
		void LimitRoots(IEnumerable<Root> roots);

		/// <summary>
		/// Minimum connectivity of roots
		/// </summary>
		int MinRootConnectivity { get; }

		/// <summary>
		/// Minimum connectivity of inflections
		/// </summary>
		int MinInflConnectivity { get; }
	}
}
