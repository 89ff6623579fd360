/*
 * Deletes every element child of a navigator's node, copying the child navigators into a list
 * before deleting any.
 */
using System.Xml;
using System.Xml.XPath;

namespace PtxUtils.Xml
{
    public static class XPathNavigatorExtensions
    {
        public static void DeleteChildren(this XPathNavigator t)
        {
	        var c = t.SelectChildren(XPathNodeType.Element); // this will change as data is deleted.
	        var list = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Cast<XPathNavigator>(c));
	        foreach(var node in list)
				node.DeleteSelf();
        }
    }
}
