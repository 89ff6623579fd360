using System.Collections.Generic;
using System.Linq;

namespace Paratext.Data
{
	/// <summary>
	/// Tells whether a paragraph marker may stand where it is, from the markers it may occur under (\OccursUnder) and the
	/// context the paragraphs before it set up: the book (\id), a chapter (\c) or a sidebar (\esb).
	/// </summary>
	public static class TagValidator
	{
		/// <param name="stack">the context, outermost first; the caller keeps it from one paragraph to the next (empty: not known)</param>
		/// <param name="tag">the paragraph marker</param>
		/// <param name="updateStack">change the context as the marker does</param>
		public static bool IsParagraphTagValid(List<ScrTag> stack, ScrTag tag, bool updateStack)
		{
			if (tag == null || tag.StyleType == ScrStyleType.Unknown)
				return false;

			bool valid;
			List<string> occursUnder = tag.OccursUnderList;
			if (tag.Marker == "c")
				valid = stack.Count == 0 || stack.Any(t => t.Marker == "id" || t.Marker == "c");
			else
				valid = occursUnder.Count == 0 || stack.Count == 0 || stack.Any(t => occursUnder.Contains(t.Marker));

			if (updateStack && valid)
			{
				switch (tag.Marker)
				{
					case "id":
						stack.Clear();
						stack.Add(tag);
						break;
					case "c":
						// A chapter ends the introduction and any chapter before it
						stack.RemoveAll(t => t.Marker == "id" || t.Marker == "c" || t.Marker == "esb");
						stack.Add(tag);
						break;
					case "esb":
						stack.Add(tag);
						break;
					case "esbe":
						stack.RemoveAll(t => t.Marker == "esb");
						break;
				}
			}
			return valid;
		}
	}
}
