/*
 * Pairs a DOM node with a character offset into it, where a StartOffset of -1 means no offset was
 * given. GeckoHtmlElementInfo keeps its offset private, so the offset can only be read by
 * implicitly converting it to a new GeckoNodeInfo that carries the same element and offset.
 */
using Gecko;


namespace Adaptor.GeckoExtensions
{
  public class GeckoNodeInfo
  {
    public GeckoNodeInfo(GeckoNode node)
    {
      Node = node;
      StartOffset = -1;
    }

    public GeckoNodeInfo(GeckoNode node, int startOffset)
    {
      Node = node;
      StartOffset = startOffset;
    }

    #region properties

    public GeckoNode Node { get; private set; }
    public int StartOffset { get; private set; }
    #endregion
    
    #region public methods

    /// <summary>
    /// Replaces node and offset in one call, so the pair never holds a new node with an old offset.
    /// </summary>
    public void Set(GeckoNode node, int startOffset)
    {
      Node = node;
      StartOffset = startOffset;
    }

    #endregion
  }

  public class GeckoHtmlElementInfo
  {
    readonly int startOffset;
    
    public GeckoHtmlElementInfo(GeckoHtmlElement element, int startOffset)
    {
      Element = element;
      this.startOffset = startOffset;
    }

    #region properties

    public GeckoHtmlElement Element { get; private set; }
    #endregion

    #region operators

    public static implicit operator GeckoNodeInfo(GeckoHtmlElementInfo f)
    {
      return new GeckoNodeInfo(f.Element, f.startOffset);
    }

    #endregion
  }
}
