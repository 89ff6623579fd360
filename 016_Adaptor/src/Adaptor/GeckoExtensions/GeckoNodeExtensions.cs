using System;
using System.Text;
using System.Security;
using Gecko;


namespace Adaptor.GeckoExtensions
{
  public static class GeckoNodeExtensions
  {

    /// <summary>
    /// A br counts as 1 character so offsets line up with GetElementLength; other nodes use their
    /// text length, or 0 when it is null.
    /// </summary>
    public static int GetNodeLength(this GeckoNode node)
    {
      if (IsBr(node))
        return 1;
      var nodeText = node.TextContent;
      return nodeText?.Length ?? 0;
    }

    internal static GeckoHtmlElement NextSiblingElement(this GeckoNode node)
    {
      // Returns null when no later sibling is an element; text and comment siblings are skipped.
      while (node != null)
      {
        node = node.NextSibling;
        if (node is GeckoHtmlElement) break;
      }

      return node as GeckoHtmlElement;
    }
    internal static GeckoHtmlElement PreviousSiblingElement(this GeckoNode node)
    {
      while (node != null)
      {
        node = node.PreviousSibling;
        if (node is GeckoHtmlElement) break;
      }

      return node as GeckoHtmlElement;
    }

    /// <summary>
    /// Returns the deepest last descendant, or the node itself when it has no children.
    /// </summary>
    internal static GeckoNode GetDocumentOrderRightMostChildOfNode(this GeckoNode node)
    {
      if (!node.HasChildNodes)
      {
        return node;
      }
      var result = node.LastChild;
      while (result.LastChild != null)
      {
        result = result.LastChild;
      }

      return result;
    }

    /// <summary>
    /// Follows first children downward, stopping at the first text node or at a leaf, which is
    /// returned even if it is not text.
    /// </summary>
    public static GeckoNode GetChildTextNode(this GeckoNode current)
    {
      // assumes there is only one text node at each level.
      while (true)
      {
        var child = current.FirstChild;
        if (child == null)
        {
          break;
        }
        current = child;
        if (current.NodeType == NodeType.Text)
        {
          break;
        }
      }
      return current;
    }

    /// <summary>
    /// A previous sibling with children yields its deepest last descendant, which is the node just
    /// before this one in document order.
    /// </summary>
    public static GeckoNode GetDocumentOrderPreviousNode(this GeckoNode node)
    {
      var prev = node.PreviousSibling;
      if (prev != null && !prev.HasChildNodes)
      {
        return prev;
      }
      else if (prev != null)
      {
        return prev.GetDocumentOrderRightMostChildOfNode();
      }

      var parent = node.ParentElement;
      if (parent == null)
      {
        return null;
      }
      // With no previous sibling the node must be its parent's first child, so the parent is the
      // previous node.
      if (node.Equals(parent.FirstChild))
      {
        return parent;
      }
      {
        throw new ApplicationException("Unexpected!");
      }
    }

    public static GeckoNode GetDocumentOrderNextNode(this GeckoNode node)
    {
      // FromNode has children, next node should be the first child node
      if (node.HasChildNodes)
      {
        return node.FirstChild;
      }

      // No children but a next sibling, this is the next node
      var current = node.NextSibling;
      if (current != null)
      {
        return current;
      }

      // No next node, iterate through the parent nodes until one of the nodes has a next sibling which occurs
      // once we have reached a node that is past the LastChild of the node.
      var parent = node.ParentNode;
      // Climbs until an ancestor has a next sibling; when none does, the node is the last in the
      // document and null is returned.
      while (parent != null && parent.NextSibling == null)
        parent = parent.ParentNode;

      if (parent == null)
      {
        return null;
      }

      return parent.NextSibling;
    }

    public static GeckoNode GetDocumentOrderNextTextNode(this GeckoNode node)
    {
      var result = node;
      do
      {
        result = result.GetDocumentOrderNextNode();
      }
      while (result != null && !result.IsTextNode());

      return result;
    }

    public static GeckoNode GetDocumentOrderPreviousTextNode(this GeckoNode node)
    {
      var result = node;
      do
      {
        result = result.GetDocumentOrderPreviousNode();
      }
      while (result != null && !result.IsTextNode());

      return result;
    }

    public static GeckoNode GetPreviousNode(this GeckoNode node)
    {
      var prevSibling = node.PreviousSibling;
      return prevSibling ?? node.ParentNode;
    }

    public static GeckoNode GetNextNode(this GeckoNode node)
    {
      // if the node has a sibling return the sibing
      var sibling = node.NextSibling;
      if (sibling != null)
        return sibling;

      // if there is no sibling then return the first node that has a sibling
      // up the parent hierarchy. If we reach a body element, then there is
      // no next node 
      var parent = node.ParentNode;
      if (parent == null)
        return null;

      // Unlike GetDocumentOrderNextNode this stops at the body element, so nodes outside the body
      // are never returned.
      while (parent.NextSibling == null)
      {
        if (parent.NodeType == NodeType.Element && ((GeckoHtmlElement)parent).TagName.ToLowerInvariant() == "body")
          return null;
        parent = parent.ParentNode;
        if (parent == null)
          return null;

      }
      return parent.NextSibling;
    }

    /// <summary>
    /// Comments and childless br or img elements are treated as single units for cursor placement.
    /// </summary>
    public static bool IsSingleElement(this GeckoNode node)
    {
      // These elements can't have children but don't render any text.
      // This is a bit of a hack as it assumes that any other element will render text.
      // however this is what we need to make the adaptor work as cleanly as possible for
      // cursor placement and enumeration
      if (node.NodeType == Gecko.NodeType.Comment)
        return true;
      if (node.NodeType != NodeType.Element)
        return false;
      if (node.HasChildNodes)
        return false;

      var element = (GeckoHtmlElement)node;

      if (element.TagName.ToLowerInvariant() == "br")
        return true;
      if (element.TagName.ToLowerInvariant() == "img")
        return true;

      return false;
    }

    public static bool IsBr(this GeckoNode current)
    {
      return current is GeckoHtmlElement && current.NodeType == NodeType.Element && ((GeckoHtmlElement)current).IsBr();
    }

    public static bool IsTextNode(this GeckoNode current)
    {
      return current.NodeType == NodeType.Text;
    }

    public static bool IsBodyElement(this GeckoNode node)
    {
      return node.IsElement("body");
    }
    public static bool IsHtmlRootElement(this GeckoNode node)
    {
      return node.IsElement("html");
    }

    public static bool IsSelectElement(this GeckoNode node)
    {
      return node.IsElement("select");
    }

    public static bool IsElement(this GeckoNode node, string tag)
    {
      return node is GeckoHtmlElement && node.NodeType == NodeType.Element && ((GeckoHtmlElement)node).TagName.ToLowerInvariant() == tag.ToLowerInvariant();
    }

    public static GeckoNode FindNonFirstChildParent(this GeckoNode current)
    {
      if (current == null)
      {
        throw new ArgumentNullException("current");
      }

      var result = current;
      // For a document node the body is returned, reached through the first child's owner
      // document.
      if (current.ParentElement == null && current.NodeType == NodeType.Document)
      {
        return current.FirstChild.OwnerDocument.Body;
      }

      if (current.ParentElement == null)
      {
        return current;
      }

      // Climbs while the node is its parent's first child; if the climb reaches an element with no
      // parent element, the starting node is returned instead.
      while (current.Equals(current.ParentNode.FirstChild))
      {
        current = current.ParentNode;
        if (current.ParentElement == null)
        {
          return result;
        }
      }
      return current;
    }

    static public string SerializeToHtml(this GeckoNode documentFragmentNode)
    {
      var resultBuffer = new StringBuilder();
      // A fragment with no children is serialised from its text content alone, escaped, with
      // non-breaking spaces written as &nbsp;.
      var node = documentFragmentNode.FirstChild;
      if (node == null)
      {
        var text = documentFragmentNode.TextContent;
        return text != null ? SecurityElement.Escape(text).Replace("\u00A0", "&nbsp;") : null;
      }
      while (node != null)
      {
        switch (node.NodeType)
        {
          case NodeType.Text:
            resultBuffer.Append(SecurityElement.Escape(node.TextContent));
            break;
          case NodeType.Element:
            // A br is written as a bare "<br>" whatever its attributes.
            resultBuffer.Append(node.IsBr() ? "<br>" : ((GeckoHtmlElement)node).OuterHtml);
            break;
          case NodeType.Comment:
            resultBuffer.Append($"<!--{((GeckoComment)node).Data}-->");
            break;
        }
        node = node.NextSibling;
      }
      // Non-breaking spaces are turned into &nbsp; after escaping, so the entity's ampersand is
      // not escaped again.
      return resultBuffer.ToString().Replace("\u00A0", "&nbsp;");
    }

    static public bool IsBefore(this GeckoNode lhs, GeckoNode node)
    {
      // Bit 4 of CompareDocumentPosition means the argument node follows lhs.
      return (lhs.CompareDocumentPosition(node) & 4) != 0;
    }

    static public bool IsAfter(this GeckoNode lhs, GeckoNode node)
    {
      // Bit 2 means the argument node precedes lhs.
      return (lhs.CompareDocumentPosition(node) & 2) != 0;
    }
  }
}
