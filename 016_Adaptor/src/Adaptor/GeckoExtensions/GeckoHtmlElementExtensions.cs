using System;
using System.Text.RegularExpressions;

using Gecko;


namespace Adaptor.GeckoExtensions
{
  static public class GeckoHtmlElementExtensions
  {
    static public int GetStartOffset(this GeckoHtmlElement element)
    {
      // Offset is the text length from the start of the body up to the element's opening boundary,
      // so an element preceded by "ab" returns 2.
      var r = element.OwnerDocument.CreateRange();
      r.SetStart(element.OwnerDocument.Body, 0);
      r.SetEnd(element, 0);
      return r.GetRangeLength();
    }

    static public int GetEndOffset(this GeckoHtmlElement element)
    {
      // Same measure as the start offset but the range ends after the element, so the result
      // includes the element's own text length.
      var r = element.OwnerDocument.CreateRange();
      r.SetStart(element.OwnerDocument.Body, 0);
      r.SetEndAfter(element);
      return r.GetRangeLength();
    }

    static public GeckoHtmlElement GetDocumentOrderPreviousElement(this GeckoHtmlElement current)
    {
      if (current == null)
      {
        throw new ArgumentException("current");
      }
      // Walks backwards in document order, skipping text and comment nodes until an element or the
      // top of the tree is reached.
      var n = current.GetDocumentOrderPreviousNode();
      while (n != null && n.NodeType != NodeType.Element)
      {
        n = n.GetDocumentOrderPreviousNode();
      }

      return n as GeckoHtmlElement;
    }

    static public GeckoHtmlElement GetPreviousElement(this GeckoHtmlElement current)
    {
      if (current == null)
      {
        throw new ArgumentException("current");
      }
      // Falls back to the parent when no earlier sibling element exists, so this returns null only
      // when there is neither.
      var result = (GeckoHtmlElement)null;
      var node = (GeckoNode)current;
      do
      {
        node = node.PreviousSibling;
      }
      while (node != null && !(node is GeckoHtmlElement));

      if (node != null) result = (GeckoHtmlElement)node;
      return result ?? (GeckoHtmlElement)current.Parent;
    }


    static public GeckoHtmlElement GetNextElement(this GeckoHtmlElement current)
    {
      if (current == null)
      {
        throw new ArgumentException("current");
      }
      var result = (GeckoHtmlElement)null;
      var node = (GeckoNode)current;

      // With no next sibling element, climbs ancestors and takes the first one that has a next
      // sibling element; returns null if the top is reached.
      node = node.NextSiblingElement();

      if (node != null) result = (GeckoHtmlElement)node;
      if (result == null)
      {
        do
        {
          current = current.Parent;
          node = current.NextSiblingElement();
        }
        while (current != null && node == null);

        if (node != null) result = (GeckoHtmlElement)node;
      }
      return result;
    }

    /// <summary>
    /// Length counts text characters of descendants, with each br element counting as 1 and
    /// comments counting as 0.
    /// </summary>
    static public int GetElementLength(this GeckoHtmlElement element)
    {
      // Handle the special case where the native browser passes back element given an offset at the end of the element which contains a <br> tag.
      // In that case we want to return a length of 1 
      if (IsBr(element))
      {
        return 1;
      }

      return GetLengthOfNodes(element.ChildNodes);
    }

    static private int GetLengthOfNodes(GeckoNodeCollection collection)
    {
      var result = 0;
      foreach (var node in collection)
      {
        if (node is GeckoHtmlElement)
        {
          result += (node as GeckoHtmlElement).GetElementLength();
        }
        else if (!(node is GeckoComment))
        {
          result += node.TextContent.Length;
        }
      }

      return result;
    }
    static public bool IsBr(this GeckoHtmlElement current)
    {
      // Null-safe: a null element or a null tag name gives false.
      return (current?.TagName != null) && (current.TagName.ToLowerInvariant() == "br");
    }

    static public GeckoHtmlElement GetFirstContentEditableElement(this GeckoHtmlElement element)
    {
      // The nearest ancestor carrying contentEditable decides; any value other than "true"
      // (case-insensitive) stops the search and means not editable.
      while (element != null)
      {
        if (!element.HasAttribute("contentEditable"))
        {
          // no content editable atribute, continue with parent
          element = (GeckoHtmlElement)element.ParentElement;
        }
        else
        {
          // found the content editable attribute here take precedence of any higher levels.
          var editable = element.GetAttribute("contentEditable").ToLowerInvariant();
          if (editable == "true")
          {
            return element;
          }
          // if there is a content editable here the thing is not editable.
          return null;
        }
      }
      // if we ran out of parents then the element is not editable.
      return null;
    }

    /// <summary>
    /// Same rule as GetFirstContentEditableElement, returning a flag instead of the element.
    /// </summary>
    static public bool IsContentEditable(this GeckoHtmlElement element)
    {
      while (element != null)
      {
        if (!element.HasAttribute("contentEditable"))
        {
          // no content editable atribute, continue with parent
          element = (GeckoHtmlElement)element.ParentElement;
        }
        else
        {
          // found the content editable attribute here take precedence of any higher levels.
          var editable = element.GetAttribute("contentEditable").ToLowerInvariant();
          if (editable == "true")
          {
            return true;
          }
          // if there is a content editable here the thing is not editable.
          return false;
        }
      }
      // if we ran out of parents then the element is not editable.
      return false;
    }

    static public int ChildOffset(this GeckoHtmlElement element, GeckoNode child)
    {
      // An element with no children always throws, even before the child is searched for.
      if (!element.HasChildNodes)
      {
        throw new ArgumentException("element");
      }
      for (uint i = 0; i < element.ChildNodes.Length; i++)
      {
        if (element.ChildNodes[i].Equals(child)) return (int)i;
      }

      throw new ArgumentException("child not found in element");
    }

    static public int CountNumberOfBreakElements(this GeckoHtmlElement element)
    {
      // Counts br tags in the lowercased outer markup with line breaks removed, matching forms
      // such as "<br>", "<br/>" and "<br class=x>".
      return (new Regex(
        @"<[\s]*br(?:[\s][^>]*|[\s]*/*[\s]*)>")).Matches(
          element.OuterHtml.ToLowerInvariant().Replace("\r", String.Empty).Replace("\n", String.Empty))
        .Count;
    }

    /// <summary>
    /// Check if node is whitespace type character that is only used internally in kernel for annotations purposes.
    /// </summary>
    /// <param name="node">Node to be tested</param>
    /// <returns>True if the node is this special white space node</returns>
    public static bool IsNodeWhitespaceAnnotation(this GeckoNode node)
    {
      if (node == null)
      {
        return false;
      }
      GeckoHtmlElement element = node as GeckoHtmlElement;
      var nodeText = node.TextContent;
      var numberOfChacters = node.TextContent.Length;

      // For a whitespace character only single character is needed
      if (numberOfChacters != 1)
      {
        return false;
      }

      UnicodeHelper.UCodepoint character = UnicodeHelper.UCodepoint.ReadFromStr(nodeText, 0);

      // The span check comes after the length check, and only after it is the element cast used,
      // so non-element nodes reach here only with a single character and then fail on the name
      // test.
      if (node != null && string.Equals(node.NodeName, "span", StringComparison.OrdinalIgnoreCase) && element.ClassName.StartsWith("annot_autoReplace", true, System.Globalization.CultureInfo.InvariantCulture))
      {
        if (character.IsInvisibleCharOrWhitespace() || character.IsNonPrintingCharacter())
        {
          return true;
        }
      }

      return false;
    }
  }
}
