/*
 * Extension helpers for HTML elements: an input-tag test, adding and removing one CSS class within
 * a space-separated className, and a test for whether an attribute is present.
 */
using System.Linq;
using Adaptor;

namespace quavitra
{
	public static class IHTMLElementExtensions
	{
		public static bool IsInput(this IHTMLElement element)
		{
			return element.tagName.ToLowerInvariant() == "input";
		}

		public static void AppendClassName(this IHTMLElement element, string className)
		{
			if (string.IsNullOrEmpty(element.className))
			{
				element.className = className;
				return;
			}

			// Split() with no arguments splits on whitespace, so only whole class names match;
			// 'ab' is not found in 'abc def'.
			var existing = element.className.Split();
			if (existing.Contains(className))
				return;

			// append a new class name to the end -
			element.className = element.className + " " + className;
		}

		public static void RemoveClassName(this IHTMLElement element, string className)
		{
			if (string.IsNullOrEmpty(element.className))
				return;
			// The remaining names are rejoined with single spaces, so removing 'b' from 'a b c'
			// gives 'a c'.
			var existing = element.className.Split();
			if (!existing.Contains(className))
				return;

			// remove a specific class name -
			element.className = string.Join(" ", existing.Where(x => x != className));
		}

		public static bool HasAttribute(this IHTMLElement element, string attributeName)
		{
			// An attribute counts as present when GetAttribute returns anything other than
			// DBNull.Value.
			return (element.GetAttribute(attributeName, 0) != System.DBNull.Value);
		}
	}
}
