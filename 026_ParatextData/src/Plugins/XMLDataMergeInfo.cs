using System.Collections.Generic;
using System.Xml.XPath;

namespace Paratext.Data.Plugins
{
	/// <summary>How an XML data file merges: the key definitions of its lists, level by level</summary>
	public class XMLDataMergeInfo
	{
		public XMLDataMergeInfo(IEnumerable<XMLListKeyDefinition> mergeLevels, bool requiresStrictMergeOrder = false)
		{
			MergeLevels = new List<XMLListKeyDefinition>(mergeLevels);
			RequiresStrictMergeOrder = requiresStrictMergeOrder;
		}

		public IReadOnlyList<XMLListKeyDefinition> MergeLevels { get; }

		/// <summary>True when the items of the lists must keep their order when merged</summary>
		public bool RequiresStrictMergeOrder { get; }
	}

	/// <summary>A list in an XML data file: the list's root and the key identifying its items (XPath)</summary>
	public class XMLListKeyDefinition
	{
		public XMLListKeyDefinition(string root, string listItemKey)
		{
			Root = XPathExpression.Compile(root);
			ListItemKeyExpression = XPathExpression.Compile(listItemKey);
		}

		public XPathExpression Root { get; }
		public XPathExpression ListItemKeyExpression { get; }
	}
}
