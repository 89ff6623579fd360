namespace Adaptor
{
  using System;
  using System.Linq;
  using Adaptor.GeckoExtensions;
  using Gecko;
  using PtxUtils;
  using quavitra;


  /// <summary>
  /// Implements the IMarkupPointer interface providing utility functions for the MarkupText class
  /// Use this class to manipulate and retrieve information about a marked up text object...
  /// For more information see <see cref="http://msdn.microsoft.com/en-us/library/aa741384(VS.85).aspx">here</see>
  /// </summary>
  /// <see cref="http://msdn.microsoft.com/en-us/library/aa741384(VS.85).aspx"/>
  public sealed class MarkupPointerAdaptor : quavitra.IMarkupPointer, ICloneable
  {


    /// <summary>
    /// used internally by the MarkupPointerLocation for performance optimization "caching" the calculations behind
    /// Gecko node properties
    /// </summary>
    internal class CachedGeckoNode
    {
      /// <summary>
      /// Initializes a new instance of the <see cref="CachedGeckoNode"/> class.
      /// </summary>
      /// <param name="node">The node.</param>
      private CachedGeckoNode(GeckoNode node)
      {
        m_node = node;
      }

      private readonly GeckoNode m_node;

      private bool m_hasParentElement;
      private GeckoHtmlElement m_parentElement;

      private bool m_hasTextContent;
      private string m_textContent;

      /// <summary>
      /// Determines whether the specified <see cref="System.Object" /> is equal to this instance.
      /// </summary>
      /// <param name="obj">The <see cref="System.Object" /> to compare with this instance.</param>
      /// <returns>
      ///   <c>true</c> if the specified <see cref="System.Object" /> is equal to this instance; otherwise, <c>false</c>.
      /// </returns>
      public override bool Equals(object obj)
      {
        // Equality is only defined against a raw GeckoNode. Passing another CachedGeckoNode as
        // object returns false even if it wraps the same node.
        if (obj == null) return false;
        if (!(obj is GeckoNode)) return false;
        return m_node.Equals(obj);
      }

      /// <summary>
      /// Determines whether the specified <see cref="Gecko.GeckoNode"/> is equal to this instance.
      /// </summary>
      /// <param name="node">The node.</param>
      /// <returns>
      ///   <c>true</c> if the specified <see cref="Gecko.GeckoNode"/> is equal to this instance; otherwise, <c>false</c>.
      /// </returns>
      public bool Equals(GeckoNode node)
      {
        if (node == null) return false;
        return m_node.Equals(node);
      }

      /// <summary>
      /// Serves as a hash function for a particular type. 
      /// </summary>
      /// <returns>
      /// A hash code for the current <see cref="T:System.Object"/>.
      /// </returns>
      public override int GetHashCode()
      {
        // Uses the wrapped node's hash so it agrees with the equality above. A null wrapped node
        // throws here.
        return m_node.GetHashCode();
      }

      /// <summary>
      /// Performs an implicit conversion from <see cref="Gecko.GeckoNode"/> to <see cref="CachedGeckoNode"/>.
      /// </summary>
      /// <param name="node">The node.</param>
      /// <returns>
      /// The result of the conversion.
      /// </returns>
      public static implicit operator CachedGeckoNode(GeckoNode node)
      {
        // Each conversion creates a fresh wrapper with an empty cache. Caching only pays off while
        // the same wrapper instance is passed around. A null node gives a wrapper whose Node is
        // null, not a null wrapper.
        return new CachedGeckoNode(node);
      }

      /// <summary>
      /// Performs an implicit conversion from <see cref="CachedGeckoNode"/> to <see cref="Gecko.GeckoNode" />.
      /// </summary>
      /// <param name="cacheNode">The cache node.</param>
      /// <returns>
      /// The result of the conversion.
      /// </returns>
      public static implicit operator GeckoNode(CachedGeckoNode cacheNode)
      {
        // A null wrapper throws NullReferenceException here.
        return cacheNode.Node;
      }

      /// <summary>
      /// Gets the node.
      /// </summary>
      /// <value>The node.</value>
      public GeckoNode Node { get { return m_node; } }


      /// <summary>
      /// Gets the parrent element, uses internal caching to prevent unneeded COM calls into native code
      /// </summary>
      public GeckoHtmlElement ParentElement
      {
        get
        {
          if (m_hasParentElement)
            return m_parentElement;
          m_hasParentElement = true;
          // The cast assumes the parent is an HTML element. A parent of another element type
          // throws InvalidCastException.
          return m_parentElement = (GeckoHtmlElement)m_node.ParentElement;
        }
      }

      /// <summary>
      /// Gets the text content, uses internal caching to prevent unneeded COM calls into native code
      /// </summary>
      public string TextContent
      {
        get
        {
          if (m_hasTextContent)
            return m_textContent;
          m_hasTextContent = true;
          return m_textContent = m_node.TextContent;
        }
      }
    }




    /// <summary>
    /// used internaly by MarkupPointerAdaptor to "encapsulate" the internal notion of current position
    /// </summary>
    /// <remarks>
    /// The basi operations of MarkupPointerAdaptor are implemented in the class
    /// </remarks>
    internal sealed class MarkupPointerLocation : ICloneable
    {
      internal struct GeckoNodeAndScope
      {
        public CachedGeckoNode CachedNode;
        public MARKUP_CONTEXT_TYPE Scope;
      }

      private int m_leftNodeLocalOffset;

      private int m_characterOffset;

      /// <summary>
      /// Gets or sets the left node.
      /// </summary>
      /// <value>The left node.</value>
      public GeckoNodeAndScope LeftNode { get; set; }


      /// <summary>
      /// Gets or sets the right node.
      /// </summary>
      /// <value>The right node.</value>
      public GeckoNodeAndScope RightNode { get; set; }

      /// <summary>
      /// Flips only the two directional scopes and returns true. Text, NoScope and any other value
      /// are left unchanged and it returns false. Callers use this to turn a scope read in one
      /// walking direction into the same boundary seen from the other direction.
      /// </summary>
      internal static bool FlipScope(ref MARKUP_CONTEXT_TYPE scope)
      {
        if (scope != MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_ExitScope
            && scope != MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_EnterScope)
        {
          return false;
        }
        switch (scope)
        {
          case MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_EnterScope:
            scope = MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_ExitScope;
            break;
          case MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_ExitScope:
            scope = MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_EnterScope;
            break;
        }
        return true;
      }


      private Heading m_heading;

      /// <summary>
      /// Gets or sets the heading.
      /// </summary>
      /// <value>The heading.</value>
      public Heading Heading
      {
        get
        {
          return m_heading;
        }
        set
        {
          // Scopes are stored relative to the walking direction. Crossing a start tag reads as
          // EnterScope when heading right but as ExitScope when heading left, so both stored
          // scopes are flipped on every real change of heading. Assigning the same heading again
          // must not flip them, hence the early return.
          if (m_heading == value)
            return;
          m_heading = value;

          // If the scopes are the wrong way around flip them
          MARKUP_CONTEXT_TYPE scope = LeftNode.Scope;
          if (FlipScope(ref scope))
            LeftNode = new GeckoNodeAndScope { CachedNode = LeftNode.CachedNode, Scope = scope };
          scope = RightNode.Scope;
          if (FlipScope(ref scope))
            RightNode = new GeckoNodeAndScope { CachedNode = RightNode.CachedNode, Scope = scope };

        }
      }

      /// <summary>
      /// Gets or sets the offset in characters from the start of the Body to the current Cursor
      /// </summary>
      /// <value>The offset in characters from the start of the Body to the current Cursor</value>
      public int CharacterOffset
      {
        get { return m_characterOffset; }
        set
        {
          if (value < 0)
            throw new ArgumentException("CharacterOffset < 0");
          m_characterOffset = value;

        }
      }

      /// <summary>
      /// Gets or sets the offset of the cursor from the start of the left node. Normally a positive integer unless the
      /// left node is a text node in which case it becomes the offset in the left node from the start of the text node.
      /// </summary>
      /// <value>The local offset.</value>
      public int LeftNodeLocalOffset
      {
        get { return m_leftNodeLocalOffset; }
        set
        {
          if (value < 0)
            throw new ArgumentException("LeftNodeLocalOffset < 0");
          m_leftNodeLocalOffset = value;
        }
      }

      /// <summary>
      /// Updates the position.
      /// </summary>
      /// <param name="newContext">The new context.</param>
      /// <param name="newNode">The new node.</param>
      /// <param name="moveDistance">The move distance.</param>
      public void UpdatePosition(MARKUP_CONTEXT_TYPE newContext, GeckoNode newNode, int moveDistance)
      {
        // The CharacterOffset setter rejects negative values, so a leftward move larger than the
        // current offset throws ArgumentException. This happens before any node is shifted.
        if (Heading == Heading.Right)
          CharacterOffset = CharacterOffset + moveDistance;
        else
          CharacterOffset = CharacterOffset - moveDistance;

        // The new local offset is worked out from the old LeftNode and RightNode, so it must be
        // computed before the shift at the end of this method. Reordering would test the
        // already-moved nodes.
        int leftNodeLocalOffset = LeftNodeLocalOffset;
        if (Heading == Heading.Right)
        {
          // Both sides are different text nodes, so the cursor sat at the end of one and the start
          // of the next. After reading 3 characters into the next node, the local offset is 3.
          if (LeftNode.Scope == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_Text
               && RightNode.Scope == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_Text
               && !RightNode.CachedNode.Equals(LeftNode.CachedNode))
          {
            // If we have moved from the end of one text node to the start of the next
            // Then we have put the cursor at the start of the next
            // So LeftNodeLocalOffset == moveDistance
            leftNodeLocalOffset = moveDistance;
          }
          else if (newContext == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_Text
                   && RightNode.Scope == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_Text
                   && RightNode.CachedNode.Equals(newNode))
          {
            // This it the text node case, increment the cursor
            leftNodeLocalOffset += moveDistance;
          }
          else if (RightNode.Scope == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_Text
                    && newContext != MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_Text)
          {
            // Exiting a text node, increment the cursor (ie we are leaving the node entirely)
            leftNodeLocalOffset += moveDistance;
          }
          else if (RightNode.Scope == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_Text
                    && !RightNode.CachedNode.Equals(newNode)
                    && newContext == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_Text)
          {
            // The cursor leaves one text node for a different text node. The running offset may
            // never pass the length of the node just read. For example, an offset of 4 plus a move
            // of 3 throws if that node has only 6 characters.
            leftNodeLocalOffset += moveDistance;
            if (leftNodeLocalOffset > RightNode.CachedNode.TextContent.Length)
            {
              throw new ArgumentOutOfRangeException("leftNodeLocalOffset has been set to greater than node length!");
            }
          }
          else if (RightNode.Scope == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_Text)
          {
            // Reached only when newContext is Text and the same text node is the new right node
            // but the earlier branches did not match. The offset restarts at the distance moved.
            leftNodeLocalOffset = moveDistance;
          }
          else
          {
            // Any non-text boundary on the right leaves the cursor at local offset 0 of the new
            // left node.
            leftNodeLocalOffset = 0;
          }
        }
        else
        {
          // Moving left inside the same text node only shrinks the offset. For example, 7 minus 2
          // gives 5.
          if (newContext == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_Text
               && LeftNode.Scope == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_Text
               && LeftNode.CachedNode.Equals(newNode))
          {
            // This it the text node case, decrement the cursor
            leftNodeLocalOffset -= moveDistance;
          }
          else if (newContext == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_Text
                   && !newNode.Equals(LeftNode.CachedNode))
          {
            // its the next node back so leftNodeLocalOffset is at the end of the new left node (ie the old right node)
            leftNodeLocalOffset = newNode.GetNodeLength();
          }
          else
            leftNodeLocalOffset = 0;
        }

        // Heading right, the old right node becomes the left node and the node moved past becomes
        // the new right node. Heading left, the roles are mirrored. The offset is assigned last so
        // it belongs to the new left node.
        if (Heading == Heading.Right)
        {
          LeftNode = RightNode;
          RightNode = new GeckoNodeAndScope { CachedNode = newNode, Scope = newContext };
          LeftNodeLocalOffset = leftNodeLocalOffset;
        }
        else
        {
          RightNode = LeftNode;
          LeftNode = new GeckoNodeAndScope { CachedNode = newNode, Scope = newContext };
          LeftNodeLocalOffset = leftNodeLocalOffset;
        }
      }

      /// <summary>
      /// Maps a DOM node to the scope it has when the walk arrives at it. Text is Text. Comments,
      /// doctypes and single (tagless-content) elements have no inside, so they are NoScope. Other
      /// elements take the caller's default. Any other node type throws.
      /// </summary>
      private static MARKUP_CONTEXT_TYPE GetScopeFromNode(GeckoNode node, MARKUP_CONTEXT_TYPE defaultScopeForElement)
      {
        if (node == null)
          throw new ArgumentNullException("node");

        if (node.NodeType == NodeType.Text) return MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_Text; // Text node
        if (node.NodeType == NodeType.Comment) return MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_NoScope; // Comment
        if (node.NodeType == NodeType.Element && GeckoNodeExtensions.IsSingleElement(node))
          return MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_NoScope;

        // Element
        if (node.NodeType == NodeType.Element) return defaultScopeForElement;
        if (node.NodeType == NodeType.DocumentType) return MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_NoScope; // DTD
        throw new NotImplementedException(string.Format("node.NodeType = {0}", node.NodeType));
      }

      /// <summary>
      /// One step of the rightward tree walk. After a node with no inside (Exit, NoScope, Text), go
      /// to the next sibling. If there is none, go to the parent's end tag. After a start tag, go
      /// to the first child. An element with no children goes straight to its own end tag.
      /// </summary>
      private static GeckoNodeAndScope CalculateNextRightNode(GeckoNode currentNode, MARKUP_CONTEXT_TYPE currentScope)
      {
        if (currentNode == null)
          throw new ArgumentNullException("currentNode");

        // Start by looking at what the next sibling is
        if (currentScope == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_ExitScope ||
            currentScope == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_NoScope ||
            currentScope == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_Text)
        {
          GeckoNode potentialNode = currentNode.NextSibling;
          if (potentialNode != null)
            return new GeckoNodeAndScope { CachedNode = potentialNode, Scope = GetScopeFromNode(potentialNode, MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_EnterScope) };
          // At the root, ParentElement yields null. The implicit conversion then wraps a null
          // node, so callers detect the end through CachedNode.Node == null, not CachedNode ==
          // null.
          return new GeckoNodeAndScope { CachedNode = currentNode.ParentElement, Scope = MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_ExitScope };
        }

        if (currentScope == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_EnterScope)
        {
          // no sibling and just entering so check for child
          if (currentNode.HasChildNodes)
          {
            GeckoNode n = currentNode.FirstChild;
            return new GeckoNodeAndScope { CachedNode = n, Scope = GetScopeFromNode(n, MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_EnterScope) };
          }
          return new GeckoNodeAndScope { CachedNode = currentNode, Scope = MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_ExitScope };
        }

        // None and other scopes have no defined next step.
        throw new NotImplementedException();
      }

      /// <summary>
      /// Calculates the next right node based on the position of the cursor.
      /// </summary>
      /// <returns></returns>
      public GeckoNodeAndScope CalculateNextRightNode()
      {
        // Only valid while heading right, because the stored right scope is only
        // rightward-relative then.
        if (Heading != Heading.Right)
          throw new NotImplementedException();
        return CalculateNextRightNode(RightNode.CachedNode, RightNode.Scope);
      }

      /// <summary>
      /// Calculates the next left node.
      /// </summary>
      /// <param name="nodeAndScope">The node and scope.</param>
      /// <returns></returns>
      public static GeckoNodeAndScope CalculateNextLeftNode(GeckoNodeAndScope nodeAndScope)
      {
        return CalculateNextLeftNode(nodeAndScope.CachedNode, nodeAndScope.Scope);
      }

      /// <summary>
      /// Calculates the next left node.
      /// </summary>
      /// <param name="currentNode">The node to calculate the next for.</param>
      /// <param name="currentScope">The current scope.</param>
      /// <returns>Returns the GeckoNode to the left of the current node taking into account scopes</returns>
      public static GeckoNodeAndScope CalculateNextLeftNode(GeckoNode currentNode,
                                                            MARKUP_CONTEXT_TYPE currentScope)
      {
        // Start by looking at what the next sibling is
        if (currentScope == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_ExitScope ||
            currentScope == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_NoScope ||
            currentScope == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_Text)
        {
          GeckoNode potentialNode = currentNode.PreviousSibling;
          if (potentialNode != null)
            return new GeckoNodeAndScope { CachedNode = potentialNode, Scope = GetScopeFromNode(potentialNode, MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_EnterScope) };
          return new GeckoNodeAndScope { CachedNode = (GeckoNode)currentNode.ParentElement, Scope = MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_ExitScope };
        }

        if (currentScope == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_EnterScope)
        {
          // no sibling and just entering so check for child

          if (currentNode.HasChildNodes)
          {
            GeckoNode n = currentNode.LastChild;
            return new GeckoNodeAndScope { CachedNode = n, Scope = GetScopeFromNode(n, MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_EnterScope) };
          }
          return new GeckoNodeAndScope { CachedNode = currentNode, Scope = MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_ExitScope };
        }

        throw new NotImplementedException();
      }

      /// <summary>
      /// Calculates the next left node.
      /// </summary>
      /// <returns></returns>
      public GeckoNodeAndScope CalculateNextLeftNode()
      {
        // Only valid while heading left, because the stored left scope is only leftward-relative
        // then.
        if (Heading != Heading.Left)
          throw new NotImplementedException();
        return CalculateNextLeftNode(LeftNode.CachedNode, LeftNode.Scope);
      }


      /// <summary>
      /// Calculates the other end of the range if only one end is defined...
      /// Returns this for chaining...
      /// </summary>
      internal MarkupPointerLocation AutoCalculateRightNode()
      {
        // A GeckoNodeAndScope that was never assigned has a null CachedNode. That is the only
        // state this method accepts.
        if (RightNode.CachedNode != null)
          throw new ApplicationException("Programmer Error AutoCalculateRightNode should only be used to calculate an undefined initial RightNode");

        // the only time the next right node is the same node on the same scope iff we are a text node
        if (LeftNode.Scope != MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_Text || LeftNode.CachedNode.TextContent.Length == LeftNodeLocalOffset)
        {
          RightNode = CalculateNextRightNode(LeftNode.CachedNode, LeftNode.Scope);
        }
        else
        {
          RightNode = new GeckoNodeAndScope { CachedNode = LeftNode.CachedNode, Scope = LeftNode.Scope };
        }
        return this;
      }

      /// <summary>
      /// Creates a new object that is a copy of the current instance.
      /// </summary>
      public object Clone()
      {
        // Heading is assigned before the nodes, so its flip acts on the still-empty defaults. The
        // copied scopes therefore keep their stored orientation. The node structs are copied, but
        // they still share the same CachedGeckoNode instances and caches.
        var result = new MarkupPointerLocation
                       {
                         CharacterOffset = CharacterOffset,
                         Heading = Heading,
                         LeftNode = LeftNode,
                         RightNode = RightNode,
                         LeftNodeLocalOffset = LeftNodeLocalOffset
                       };
        return result;
      }
    }

    /// <summary>
    /// Right is the first value, so a new MarkupPointerLocation starts heading right unless told
    /// otherwise.
    /// </summary>
    internal enum Heading { Right, Left }

    private readonly FirefoxHtmlEditor m_firefoxHtmlEditor;
    private MarkupPointerLocation m_location;


    /// <summary>
    /// Initializes a new instance of the <see cref="MarkupPointerAdaptor"/> class.
    /// </summary>
    /// <param name="adaptor">The editor adaptor.</param>
    public MarkupPointerAdaptor(FirefoxHtmlEditor adaptor)
    {
      m_firefoxHtmlEditor = adaptor;
    }

    /// <summary>
    /// Copies the string into caller memory starting at charArray. The caller's buffer must hold at
    /// least value.Length characters. An empty string writes nothing, and no terminator is written.
    /// </summary>
    private static unsafe void UnsafeWriteCharPtr(ref char charArray, string value)
    {
      fixed (char* destination = &charArray)
      {
        for (int index = 0; index < value.Length; index++)
        {
          destination[index] = value[index];
        }
      }
    }

    /// <summary>
    /// Rebuilds the position from a range pointer. With no left node the position must be the very
    /// start (offset 0) and is placed just inside the body start tag. Any other offset throws.
    /// </summary>
    internal void SetLocation(int offset, HtmlRangeObjectAdaptor.RangePointer rangePointer)
    {
      if (rangePointer.LeftNode == null && offset != 0)
        throw new ArgumentException("rangePointer");

      if (rangePointer.LeftNode == null)
      {
        // Start
        MarkupPointerLocation.GeckoNodeAndScope startNode = new MarkupPointerLocation.GeckoNodeAndScope
                                                              {
                                                                CachedNode = (CachedGeckoNode)m_firefoxHtmlEditor.Document.Body,
                                                                Scope = MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_EnterScope
                                                              };
        m_location = new MarkupPointerLocation { CharacterOffset = offset, LeftNode = startNode, LeftNodeLocalOffset = 0, Heading = Heading.Right }.AutoCalculateRightNode();
      }
      else if (rangePointer.LeftNodeIsAnEndTag)
      {
        // Tricky bit!!
        if (rangePointer.LeftNode.NodeType != NodeType.Element)
          throw new ArgumentException("node is not Element");

        // Trying to say this is the end... meaning its elso the start of the next node...
        MarkupPointerLocation.GeckoNodeAndScope endNode = new MarkupPointerLocation.GeckoNodeAndScope
                                                            {
                                                              CachedNode = (CachedGeckoNode)rangePointer.LeftNode,
                                                              Scope = MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_ExitScope
                                                            };
        m_location = new MarkupPointerLocation { CharacterOffset = offset, LeftNode = endNode, LeftNodeLocalOffset = 0, Heading = Heading.Right }.AutoCalculateRightNode();
      }
      else
      {
        GeckoNode leftNode = rangePointer.LeftNode;
        int leftNodeLocalOffset = rangePointer.LocalTextOffset;
        // Node types other than Text and Element keep NoScope and the given local offset.
        MARKUP_CONTEXT_TYPE context = MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_NoScope;
        switch (rangePointer.LeftNode.NodeType)
        {
          case NodeType.Text:
            context = MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_Text;
            // Offset 0 inside a text node is expressed as "just after the preceding node". The
            // leftward walk reports that node's scope in leftward terms, so it is flipped to match
            // the rightward heading set below.
            if (leftNodeLocalOffset == 0)
            {
              // have to move left
              var leftNodeAndScope = MarkupPointerLocation.CalculateNextLeftNode(rangePointer.LeftNode, context);
              leftNode = leftNodeAndScope.CachedNode;
              context = leftNodeAndScope.Scope;
              MarkupPointerLocation.FlipScope(ref context);
            }
            break;
          case NodeType.Element:
            if (rangePointer.LeftNode.IsSingleElement())
            {
              context = MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_NoScope;
            }
            else if (leftNodeLocalOffset == 0)
            {
              // For a non-single element, offset 0 means just after its start tag. Any other
              // offset means just after its end tag, and the local offset is reset because it only
              // counts characters inside text.
              context = MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_EnterScope;
            }
            else
            {
              context = MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_ExitScope;
              leftNodeLocalOffset = 0;
            }
            break;
        }

        m_location = new MarkupPointerLocation
                       {
                         CharacterOffset = offset,
                         LeftNode =
                           new MarkupPointerLocation.GeckoNodeAndScope { CachedNode = leftNode, Scope = context },
                         LeftNodeLocalOffset = leftNodeLocalOffset,
                         Heading = Heading.Right
                       }.AutoCalculateRightNode();
      }
    }

    internal int GetCharaterOffset()
    {
      return m_location.CharacterOffset;
    }

    /// <summary>
    /// Text and None have no element, so the result is null. Comments get a comment adaptor. Every
    /// other boundary casts the node to GeckoHtmlElement, so a doctype or other non-HTML element
    /// node throws InvalidCastException.
    /// </summary>
    private IHTMLElement GetHtmlElement(MARKUP_CONTEXT_TYPE newContext, GeckoNode movedPastNode)
    {
      IHTMLElement htmlElement = null;
      switch (newContext)
      {
        case MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_None:
        case MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_Text:
          break;
        case MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_EnterScope:
        case MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_ExitScope:
        case MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_NoScope:
          if (movedPastNode is GeckoComment)
          {
            htmlElement = new HTMLCommentAdaptor(m_firefoxHtmlEditor, (GeckoComment)movedPastNode);
          }
          else
          {
            htmlElement = HTMLElementAdaptor.CreateElementAdaptor(m_firefoxHtmlEditor, (GeckoHtmlElement)movedPastNode);
          }
          break;
        default:
          htmlElement = HTMLElementAdaptor.CreateElementAdaptor(m_firefoxHtmlEditor, (GeckoHtmlElement)movedPastNode);
          break;
      }
      return htmlElement;
    }



    internal GeckoNode LeftNode
    {
      get { return m_location.LeftNode.CachedNode.Node; }
    }

    internal HtmlRangeObjectAdaptor.RangePointer GetRangeDefinition()
    {

      // Because scopes flip with the heading, "is an end tag" means ExitScope heading right but
      // EnterScope heading left. Both readings describe the same boundary.
      bool leftNodeIsAnEndTag = (m_location.Heading == Heading.Right && m_location.LeftNode.Scope == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_ExitScope)
                                || (m_location.Heading == Heading.Left && m_location.LeftNode.Scope == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_EnterScope);

      bool rightNodeIsAndEndTag = (m_location.Heading == Heading.Right && m_location.RightNode.Scope == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_ExitScope)
                                  || (m_location.Heading == Heading.Left && m_location.RightNode.Scope == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_EnterScope);
      return new HtmlRangeObjectAdaptor.RangePointer
               {
                 LeftNode = m_location.LeftNode.CachedNode,
                 LeftNodeIsAnEndTag = leftNodeIsAnEndTag,
                 RightNode = m_location.RightNode.CachedNode,
                 RightNodeIsAndEndTag = rightNodeIsAndEndTag,
                 LocalTextOffset = m_location.LeftNodeLocalOffset
               };

    }

    internal Heading CurrentHeading
    {
      get { return m_location.Heading; }
    }



    /// <summary>
    /// Reads everything from the start of the text node up to the cursor and moves on to the next
    /// node on the left. The distance subtracts the characters dropped by normalizing. When the
    /// substring has all localTextPos characters, this equals chars.Length. For example, 6 raw
    /// characters normalized to 4 give a move of 4.
    /// </summary>
    private MarkupPointerLocation.GeckoNodeAndScope ReadRestOfTextNode(out string chars, out int moveDistance,
     string textContext, int localTextPos)
    {
      MarkupPointerLocation.GeckoNodeAndScope nextLeftNode = m_location.CalculateNextLeftNode();
      string subtext = PtxUtils.StringUtils.SubstringSafe(textContext, 0, localTextPos);
      chars = subtext.FastNormalizeSpacesWithoutTrim(); // INCLUDE The current position ...
      moveDistance = localTextPos - (subtext.Length - chars.Length);
      return nextLeftNode;
    }

    /// <summary>
    /// Reads up to pcch chars backwards from the current position and places in chars moving the marker
    /// moveDistance left (ie up to pcch)
    /// </summary>
    /// <param name="pcch"></param>
    /// <param name="chars"></param>
    /// <param name="moveDistance"></param>
    private MarkupPointerLocation.GeckoNodeAndScope LeftReadText(int pcch, out string chars, out int moveDistance)
    {
      //Allocate space for the new string
      int textPositionLocalToLeftNode = m_location.LeftNodeLocalOffset;
      // Takes the smaller of the request and the characters left of the cursor. For example, a
      // local offset of 5 and pcch 3 gives 3. If the request reaches the node start, the rest of
      // the node is read instead.
      int shortfall = pcch > textPositionLocalToLeftNode ? textPositionLocalToLeftNode : pcch;
      string text = m_location.LeftNode.CachedNode.TextContent;

      if (shortfall >= textPositionLocalToLeftNode)
        return ReadRestOfTextNode(out chars, out moveDistance, text, textPositionLocalToLeftNode);
      // Strip space stuff from end
      string subtext = text.Substring(0, m_location.LeftNodeLocalOffset);
      subtext = subtext.FastNormalizeSpacesWithoutTrim(); // INCLUDE The current position ...
      // The tail is cut from the normalized text, so normalizing may leave fewer characters than
      // requested. If it leaves none to spare, the whole remainder is read.
      int textPos = subtext.Length - shortfall;
      if (textPos <= 0)
        return ReadRestOfTextNode(out chars, out moveDistance, text, textPositionLocalToLeftNode);

      chars = subtext.SubstringSafe(textPos, shortfall);
      moveDistance = chars.Length;
      return new MarkupPointerLocation.GeckoNodeAndScope
               {
                 CachedNode = m_location.LeftNode.CachedNode,
                 Scope = MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_Text
               };
    }

    /// <summary>
    /// The caret indexes the normalized text of the right node. When the left and right are
    /// different text nodes, the cursor is at the right node's start, so the caret is 0 there.
    /// </summary>
    private MarkupPointerLocation.GeckoNodeAndScope RightReadText(int pcch, out int moveDistance, out string chars)
    {
      MarkupPointerLocation.GeckoNodeAndScope result;

      int localCaretPos = m_location.LeftNodeLocalOffset;
      string text = m_location.RightNode.CachedNode.TextContent;
      text = text.FastNormalizeSpacesWithoutTrim(); // INCLUDE The current position ...

      if (m_location.RightNode.Scope == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_Text
          && m_location.LeftNode.Scope == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_Text
          && !m_location.LeftNode.CachedNode.Equals(m_location.RightNode.CachedNode))
      {
        localCaretPos = 0;
      }

      int textLength = text.Length;
      // Delivers the smaller of the request and the characters after the caret. For example,
      // length 10, caret 4 and pcch 20 deliver 6 and leave the node. Reading everything that
      // remains also steps to the next node.
      int delivered = pcch > textLength - localCaretPos ? textLength - localCaretPos : pcch;

      if (delivered >= textLength - localCaretPos)
      {
        // We are goint to move off this node
        result = m_location.CalculateNextRightNode();
        moveDistance = textLength - localCaretPos;
        try
        {
          // A caret at or past the normalized length yields an empty read. That can happen when
          // normalizing shortened the text below the stored offset.
          if (localCaretPos >= textLength || moveDistance < 0 || localCaretPos + moveDistance > textLength)
            chars = "";
          else
            chars = text.Substring(localCaretPos, moveDistance);
        }
        catch (ArgumentOutOfRangeException ex)
        {
          throw new ApplicationException(
            string.Format("call to Substring (A) throw ArgumentOutOfRangeException text = {0} args = {1} {2}", text,
                          localCaretPos, moveDistance), ex);
        }
      }
      else
      {
        // no need to move
        moveDistance = delivered;
        try
        {
          chars = text.Substring(localCaretPos, moveDistance);
        }
        catch (ArgumentOutOfRangeException ex)
        {
          throw new ApplicationException(
            string.Format("call to Substring (B) throw ArgumentOutOfRangeException text = {0} args = {1} {2}", text,
                          localCaretPos, moveDistance), ex);
        }
        result = new MarkupPointerLocation.GeckoNodeAndScope
                   {
                     CachedNode = m_location.RightNode.CachedNode,
                     Scope = MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_Text
                   };
      }
      return result;
    }


    #region IMarkupPointer Members

    /// <summary>
    /// Returns the document that owns the current markup pointer
    /// </summary>
    /// <param name="ppDoc"></param>
    /// <returns></returns>
    public int OwningDoc(out IHTMLDocument2 ppDoc)
    {
      // Each call returns a new adaptor over the same editor.
      ppDoc = new MarkupServicesAdaptor(m_firefoxHtmlEditor);
      return 0;
    }

    /// <summary>
    /// Gets the position of the pointer relative to non-text content (character) nodes in the tree. 
    /// </summary>
    /// <param name="pGravity">A pointer to a MARKUP_GRAVITY value that is the current position of the pointer
    /// relative to non-text character nodes in the tree. (No layout. Simply node crossing.)</param>
    /// <returns>See https://msdev.microsoft.com/library/default.asp?url=/library/en-us/mshtml/htm/ifrmct_markupcursorgeneral_3.asp </returns>
    public int Gravity(out int pGravity)
    {
      throw new NotImplementedException();
    }

    /// <summary>
    /// Sets the position of the pointer relative to non-text content (character) nodes in the tree. 
    /// </summary>
    /// <param name="gravity">A MARKUP_GRAVITY value that defines the new relative position. 
    /// (No layout. Simply node crossing.)</param>
    /// <returns>See https://msdev.microsoft.com/library/default.asp?url=/library/en-us/mshtml/htm/ifrmct_markupcursorgeneral_5.asp</returns>
    public int SetGravity(int gravity)
    {
      throw new NotImplementedException();
    }

    /// <summary>
    /// Gets the aspect of the markup pointer that determines whether the pointer moves with its current content.
    /// </summary>
    /// <param name="pfCling">A pointer to a Boolean variable that receives the state of the cling aspect of the pointer. 
    /// If the value is true, the pointer indeed clings to its current position.</param>
    /// <returns>See https://msdev.microsoft.com/library/default.asp?url=/library/en-us/mshtml/htm/ifrmct_markupcursorgeneral_6.asp</returns>
    public int Cling(out bool pfCling)
    {
      throw new NotImplementedException();
    }

    /// <summary>
    /// Sets the aspect of the markup pointer that determines whether the pointer moves with its current content.
    /// </summary>
    /// <param name="fCLing">A Boolean value that specifies whether the pointer clings to its current content when 
    /// changes occur. If the value is true, the pointer indeed clings to its current position.</param>
    /// <returns>See https://msdev.microsoft.com/library/default.asp?url=/library/en-us/mshtml/htm/ifrmct_markupcursorgeneral_8.asp</returns>
    public int SetCling(bool fCLing)
    {
      throw new NotImplementedException();
    }

    /// <summary>
    /// Discharges the position of a markup pointer but leaves it connected to its owning markup container.
    /// </summary>
    /// <returns></returns>
    /// <remarks>See https://msdev.microsoft.com/library/default.asp?url=/library/en-us/mshtml/htm/ifrmct_markupcursorgeneral_9.asp</remarks>
    public int Unposition()
    {
      throw new NotImplementedException();
    }


    /// <summary>
    /// Determines whether a markup pointer is positioned or unpositioned.
    /// </summary>
    /// <param name="pfPositioned">A pointer to a Boolean value that receives the value true if the pointer is 
    /// positioned (which means that its Left and Right value cannot be MARKUP_CONTEXT_TYPE_None), 
    /// and false if the pointer is unpositioned.</param>
    /// <returns>See https://msdev.microsoft.com/library/default.asp?url=/library/en-us/mshtml/htm/ifrmct_markupcursorgeneral_10.asp</returns>
    public int IsPositioned(out bool pfPositioned)
    {
      throw new NotImplementedException();
    }

    /// <summary>
    /// Gets the markup container that is the scope for the pointer.
    /// </summary>
    /// <param name="ppContainer">A pointer to a IMarkupContainer pointer that receives the markup container that 
    /// owns the markup pointer.</param>
    public int GetContainer(out IMarkupContainer ppContainer)
    {
      throw new NotImplementedException();
    }

    /// <summary>
    /// Moves the markup pointer to a position adjacent to the specified element on the left, right, inside, or 
    /// outside depending on the setting of the eAdj parameter.
    /// </summary>
    /// <param name="pElement">The element to which to attach the specified markup pointer.</param>
    /// <param name="eAdj">A value from 0 to 3 that specifies the position to which to move the markup pointer.</param>
    public int MoveAdjacentToElement(IHTMLElement pElement, int eAdj)
    {
      // Only HTMLDOMNodeAdaptor elements can be placed. Any other IHTMLElement throws.
      if (pElement is HTMLDOMNodeAdaptor)
      {
        return MoveAdjacentToElementInner<HTMLDOMNodeAdaptor>(pElement, eAdj);
      }
      throw new NotImplementedException(string.Format("MoveAdjacentToElement is not implemented for IHTMLElements of type {0}", pElement.GetType()));
    }

    private int MoveAdjacentToElementInner<T>(IHTMLElement pElement, int eAdj)
      where T : HTMLDOMNodeAdaptor
    {
      if (pElement == null)
        throw new ArgumentException("pElement");
      if (eAdj < 0 || eAdj > 3)
        throw new ArgumentException("eAdj");

      T dom = (T)pElement;

      // The character position from the body start is measured once and stored on the element
      // adaptor. Later placements at the same element reuse it.
      if (!dom.CachedCharacterPosition.HasValue)
      {
        int cp = m_firefoxHtmlEditor.Measure(m_firefoxHtmlEditor.Document.Body, 0, dom.m_wrappedNode, 0);
        dom.CachedCharacterPosition = cp;
      }

      int nodeLength = dom.m_wrappedNode.GetNodeLength();

      // 0 is before the start tag, 1 is just inside it, 2 is just inside the end tag and 3 is
      // after the end tag. The values 2 and 3 add the element's length to reach its end.
      switch (eAdj)
      {
        case 0:
          {
            // Set heading left with nodes given in leftward terms. The left local offset is the
            // end of a preceding text node, or 0 otherwise.
            MarkupPointerLocation.GeckoNodeAndScope startNode = new MarkupPointerLocation.GeckoNodeAndScope { CachedNode = (CachedGeckoNode)dom.m_wrappedNode, Scope = MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_ExitScope };
            MarkupPointerLocation.GeckoNodeAndScope leftNode = MarkupPointerLocation.CalculateNextLeftNode(startNode);
            m_location = new MarkupPointerLocation
                           {
                             CharacterOffset = dom.CachedCharacterPosition.Value,
                             Heading = Heading.Left,
                             LeftNode = leftNode,
                             RightNode = startNode,
                             LeftNodeLocalOffset = leftNode.Scope == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_Text ? leftNode.CachedNode.Node.GetNodeLength() : 0
                           };
          }
          break;
        case 1:
          {
            MarkupPointerLocation.GeckoNodeAndScope node = new MarkupPointerLocation.GeckoNodeAndScope { CachedNode = (CachedGeckoNode)dom.m_wrappedNode, Scope = MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_EnterScope };
            m_location = new MarkupPointerLocation
                           {
                             CharacterOffset = dom.CachedCharacterPosition.Value,
                             LeftNode = node,
                             LeftNodeLocalOffset = 0,
                             Heading = Heading.Right
                           }.AutoCalculateRightNode();
          }
          break;
        case 2:
          {
            MarkupPointerLocation.GeckoNodeAndScope startNode = new MarkupPointerLocation.GeckoNodeAndScope { CachedNode = (CachedGeckoNode)dom.m_wrappedNode, Scope = MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_ExitScope };
            MarkupPointerLocation.GeckoNodeAndScope leftNode = MarkupPointerLocation.CalculateNextLeftNode(dom.m_wrappedNode, MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_EnterScope);
            MARKUP_CONTEXT_TYPE leftScope = leftNode.Scope;
            MarkupPointerLocation.FlipScope(ref leftScope);
            leftNode.Scope = leftScope;
            // Heading is not set here, so it stays Right.
            m_location = new MarkupPointerLocation
                           {
                             CharacterOffset = dom.CachedCharacterPosition.Value + nodeLength,
                             LeftNode = leftNode,
                             RightNode = startNode,
                             LeftNodeLocalOffset = leftNode.Scope == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_Text ? leftNode.CachedNode.Node.GetNodeLength() : 0
                           };
          }
          break;
        case 3:
          {
            MarkupPointerLocation.GeckoNodeAndScope node = new MarkupPointerLocation.GeckoNodeAndScope { CachedNode = (CachedGeckoNode)dom.m_wrappedNode, Scope = MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_ExitScope };
            // Heading is not set here, so it stays Right before the right node is derived.
            m_location = new MarkupPointerLocation
                           {
                             CharacterOffset = dom.CachedCharacterPosition.Value + nodeLength,
                             LeftNodeLocalOffset = 0,
                             LeftNode = node
                           }.AutoCalculateRightNode();
          }
          break;
      }

      return 0;
    }

    /// <summary>
    /// Moves a markup pointer to the same position as another markup pointer.
    /// </summary>
    /// <param name="pPointer"></param>
    public int MoveToPointer(IMarkupPointer pPointer)
    {
      // Only another MarkupPointerAdaptor is accepted, because the cast throws otherwise. The
      // location is cloned so later moves of either pointer do not affect the other.
      MarkupPointerAdaptor target = (MarkupPointerAdaptor)pPointer;
      m_location = (MarkupPointerLocation)target.m_location.Clone();
      return 0;
    }

    /// <summary>
    /// Moves the markup pointer to the start or the end of the markup text container.
    /// </summary>
    /// <param name="pContainer">A IMarkupContainer that specifies the markup text container to search for the markup pointer.</param>
    /// <param name="fAtStart">A Boolean that indicates whether to move the markup pointer to the start or the end of the specified markup text container.</param>
    /// <returns></returns>
    public int MoveToContainer(IMarkupContainer pContainer, bool fAtStart)
    {
      throw new System.NotImplementedException();
    }

    /// <summary>
    /// Reads multiple characters to the left of a pointer leaving it to the left
    /// </summary>
    /// <param name="fMove">Move the cursor or leave it where it is</param>
    /// <param name="pContext">A pointer to a MARKUP_CONTEXT_TYPE value t
    /// hat receives the context for the text being read.</param>
    /// <param name="ppElement">T pointer that receives a IHTMLElement. If the scope of the pointer is to the left of an 
    /// element, that element is returned for the scope of the markup pointer. If the scope of the returned text is to 
    /// the left of an element, that element is returned; otherwise, ppElement is set to Nothing.</param>
    /// <param name="pcch">(in) A pointer to the maximum number of characters to read. If -1, requests all available characters.
    /// (out) A pointer to the number of characters in the read context.</param>
    /// <param name="pchText">A pointer to a character variable that receives the characters to the left for the pointer.</param>
    /// <returns></returns>
    public int Left(bool fMove, out MARKUP_CONTEXT_TYPE pContext, out IHTMLElement ppElement, ref int pcch, ref char pchText)
    {
      // set the output parameter defaults
      bool pcchNeg1 = pcch == -1;
      // The heading switches to Left here and stays left even when fMove is false.
      ppElement = null;

      m_location.Heading = Heading.Left;

      if (m_location.LeftNode.CachedNode.Node == null)
        throw new ApplicationException("m_currentNode == null");

      // No characters lie left of a position whose right side is missing or is the end of the body
      // or the head. The call reports None, leaving pcch and the buffer untouched.
      if (m_location.RightNode.CachedNode.Node == null ||

          (m_location.RightNode.CachedNode.Equals(m_firefoxHtmlEditor.Document.Body)
          && m_location.RightNode.Scope == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_ExitScope) ||

          (m_location.RightNode.CachedNode.Equals(m_firefoxHtmlEditor.Document.Head)
          && m_location.RightNode.Scope == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_ExitScope))
      {
        pContext = MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_None;
        return 0;
      }
      // A request of -1 reads without limit but writes nothing to pchText. pcch still returns the
      // length read.
      if (pcchNeg1) pcch = int.MaxValue;
      string chars = string.Empty;
      int moveDistance = 0;
      MarkupPointerLocation.GeckoNodeAndScope nextLeftNode;
      if (m_location.LeftNode.Scope == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_Text)
      {
        pContext = MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_Text;
        nextLeftNode = LeftReadText(pcch, out chars, out moveDistance);
      }
      else if (m_location.LeftNode.Scope == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_NoScope
               && m_location.LeftNode.CachedNode.Node.IsBr())
      {
        nextLeftNode = m_location.CalculateNextLeftNode();
        pContext = m_location.LeftNode.Scope;
        // A br has no text but counts as one character of movement, keeping CharacterOffset in
        // step with measured positions.
        moveDistance = 1;
      }
      else
      {
        nextLeftNode = m_location.CalculateNextLeftNode();
        pContext = m_location.LeftNode.Scope;
      }
      // Normalizing spaces can return fewer characters than requested, so pcch is reported from
      // what was actually read.
      pcch = chars.Length; // May have got shorter because of trimming...
      if (!pcchNeg1)
        UnsafeWriteCharPtr(ref pchText, chars);

      // The element is taken from the left node before any move, so it is the one just passed.
      ppElement = this.GetHtmlElement(pContext, m_location.LeftNode.CachedNode);
      if (fMove)
        this.m_location.UpdatePosition(nextLeftNode.Scope, nextLeftNode.CachedNode, moveDistance);

      if (m_location.LeftNode.CachedNode.Node == null)
        throw new ApplicationException("Internal error! m_currentNode == null");
      return 0;
    }

    /// <summary>
    /// Reads multiple characters to the right of a pointer leaving it to the right
    /// </summary>
    /// <param name="fMove">Move the cursor or leave it where it is</param>
    /// <param name="pContext">A pointer to a MARKUP_CONTEXT_TYPE value  that receives the context for the text being read.</param>
    /// <param name="ppElement">T pointer that receives a IHTMLElement. If the scope of the pointer is to the right of an element, that element is returned for the scope of the markup pointer. If the scope of the returned text is to the right of an element, that element is returned; otherwise, ppElement is set to Nothing.</param>
    /// <param name="pcch">(in) A pointer to the maximum number of characters to read. If -1, requests all available characters.
    /// (out) A pointer to the number of characters in the read context.</param>
    /// <param name="pchText">A pointer to a character variable that receives the characters to the left for the pointer.</param>
    /// <returns></returns>
    public int Right(bool fMove, out MARKUP_CONTEXT_TYPE pContext, out IHTMLElement ppElement, ref int pcch, ref char pchText)
    {
      // set the output parameter defaults
      bool pcchNeg1 = pcch == -1;
      ppElement = null;
      if (m_location.LeftNode.CachedNode.Node == null)
        throw new ApplicationException("m_currentNode == null");
      // None marks a pointer that has run past the end of the document. That state is set at the
      // end of this method.
      if (m_location.RightNode.Scope == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_None)
      {
        pContext = MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_None;
        return 0;
      }

      if (pcchNeg1) pcch = int.MaxValue;
      // Reading without moving must not change the heading, so the original one is restored when
      // fMove is false.
      Heading origHead = m_location.Heading;
      m_location.Heading = Heading.Right;
      string chars = string.Empty;
      int moveDistance = 0;
      MarkupPointerLocation.GeckoNodeAndScope nextRightNode;
      if (m_location.RightNode.Scope == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_Text)
      {
        pContext = MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_Text;
        nextRightNode = RightReadText(pcch, out moveDistance, out chars);
      }
      else if (m_location.RightNode.Scope == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_NoScope
               && m_location.RightNode.CachedNode.Node.IsBr())
      {
        nextRightNode = m_location.CalculateNextRightNode();
        pContext = m_location.RightNode.Scope;
        // A br moves the position by one character but returns no text.
        moveDistance = 1;
      }
      else
      {
        try
        {
          nextRightNode = m_location.CalculateNextRightNode();
        }
        catch (Exception ex)
        {
          throw new FirefoxHtmlEditorException(ex, m_firefoxHtmlEditor);
        }
        pContext = m_location.RightNode.Scope;
      }
      pcch = chars.Length; // May have got shorter because of trimming...

      if (!pcchNeg1)
        UnsafeWriteCharPtr(ref pchText, chars);

      ppElement = GetHtmlElement(pContext, m_location.RightNode.CachedNode);
      if (fMove)
        m_location.UpdatePosition(nextRightNode.Scope, nextRightNode.CachedNode, moveDistance);
      else
        m_location.Heading = origHead;


      // The walk climbed past the root. The right side becomes None so the next call stops early.
      if (m_location.RightNode.CachedNode.Node == null)
      {
        m_location.RightNode = new MarkupPointerLocation.GeckoNodeAndScope { CachedNode = m_location.RightNode.CachedNode, Scope = MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_None };
      }
      return 0;
    }

    /// <summary>
    /// Gets the IHTMLElement nearest the pointer as returned by Right or Left.
    /// </summary>
    /// <param name="ppElemCurrent">he element nearest the pointer. This can be NULL if the pointer is not in or adjacent to an element.</param>
    public int CurrentScope(out IHTMLElement ppElemCurrent)
    {
      GeckoHtmlElement element;
      // Just after an end tag, the element containing the cursor is that element's parent, not the
      // element itself. The same holds for the mirrored boundary when heading left.
      if (m_location.LeftNode.Scope == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_ExitScope
          && m_location.Heading == Heading.Right)
      {
        element = (GeckoHtmlElement)m_location.LeftNode.CachedNode.ParentElement;
      }
      else if (m_location.RightNode.Scope == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_ExitScope
               && m_location.Heading == Heading.Left)
      {
        element = (GeckoHtmlElement)m_location.RightNode.CachedNode.ParentElement;
      }
      else
      {
        element = m_location.LeftNode.CachedNode.Node as GeckoHtmlElement
                  ?? (GeckoHtmlElement)m_location.LeftNode.CachedNode.ParentElement;
      }
      ppElemCurrent = HTMLElementAdaptor.CreateElementAdaptor(m_firefoxHtmlEditor, element);
      return 0;
    }

    /// <summary>
    /// Determines whether a specified markup pointer is to the left of the current markup pointer.
    /// </summary>
    /// <param name="pPointerThat">The IMarkupPointer to test.</param>
    /// <param name="pfResult">A pointer to a Boolean value that receives true if the passed pointer is to the left of the current markup pointer; 
    /// otherwise, false.</param>
    public void IsLeftOf(IMarkupPointer pPointerThat, out bool pfResult)
    {
      MarkupPointerLocation otherLocation = ((MarkupPointerAdaptor)pPointerThat).m_location;
      // Tags take no characters, so equal offsets can still be different positions. In that case
      // the node structure decides the answer.
      if (m_location.CharacterOffset == otherLocation.CharacterOffset)
      {
        // Both pointers, including the one passed in, are switched to heading left so their scopes
        // compare in the same terms.
        otherLocation.Heading = Heading.Left;
        m_location.Heading = Heading.Left;

        if (otherLocation.RightNode.Scope == m_location.RightNode.Scope
            && otherLocation.LeftNode.Scope == m_location.LeftNode.Scope
            && otherLocation.RightNode.CachedNode.Node.Equals(m_location.RightNode.CachedNode.Node)
            && otherLocation.LeftNode.CachedNode.Node.Equals(m_location.LeftNode.CachedNode.Node))
        {
          // They are the same position then this is not to the left...
          pfResult = false;
        }
        else
          if (otherLocation.LeftNode.Scope == m_location.RightNode.Scope
              && otherLocation.LeftNode.CachedNode.Node.Equals(m_location.RightNode.CachedNode.Node)) // they are on either side of the same node
        {
          // THIS is the easy case...
          pfResult = true;
        }
        else
        {
          // Walks left from the other pointer until its step matches this pointer's right side in
          // both scope and node. Meeting text, a br or the end of the tree first returns false.
          var moveResult = MarkupPointerLocation.CalculateNextLeftNode(otherLocation.LeftNode.CachedNode.Node,
                                                                       otherLocation.LeftNode.Scope);
          while (moveResult.CachedNode.Node == null
                 || moveResult.Scope != m_location.RightNode.Scope
                 || !moveResult.CachedNode.Node.Equals(m_location.RightNode.CachedNode.Node))
          {
            if (moveResult.Scope == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_Text
                || moveResult.CachedNode.Node == null || moveResult.CachedNode.Node.IsBr())
            {
              pfResult = false;
              return;
            }
            moveResult = MarkupPointerLocation.CalculateNextLeftNode(moveResult.CachedNode.Node, moveResult.Scope);
          }
          pfResult = true;
        }
      }
      else
      {
        // use charater offsets
        pfResult = m_location.CharacterOffset < otherLocation.CharacterOffset;
      }
    }

    /// <summary>
    /// Determines whether a specified markup pointer is to the left of or is equal to the current markup pointer.
    /// </summary>
    /// <param name="pPointerThat">The IMarkupPointer to test.</param>
    /// <param name="pfResult">A pointer to a Boolean value that receives true if the passed pointer is to the left of or equal to the current markup pointer; 
    /// otherwise, false.</param>
    public void IsLeftOfOrEqualTo(IMarkupPointer pPointerThat, out bool pfResult)
    {
      throw new System.NotImplementedException();
    }

    /// <summary>
    /// Determines whether a specified markup pointer is to the right of the current markup pointer.
    /// </summary>
    /// <param name="pPointerThat">The IMarkupPointer to test.</param>
    /// <param name="pfResult">A pointer to a Boolean value that receives true if the passed pointer is to the right of the current markup pointer; 
    /// otherwise, false.</param>
    public void IsRightOf(IMarkupPointer pPointerThat, out bool pfResult)
    {
      // Answered by asking the other pointer whether this one is left of it. That call switches
      // both pointers to heading left when their offsets are equal.
      pPointerThat.IsLeftOf(this, out pfResult);
    }

    /// <summary>
    /// Determines whether a specified markup pointer is to the right of or is equal to the current markup pointer.
    /// </summary>
    /// <param name="pPointerThat">The IMarkupPointer to test.</param>
    /// <param name="pfResult">A pointer to a Boolean value that receives true if the passed pointer is to the right of or is equal to the current markup pointer; 
    /// otherwise, false.</param>
    public void IsRightOfOrEqualTo(IMarkupPointer pPointerThat, out bool pfResult)
    {
      throw new System.NotImplementedException();
    }

    /// <summary>
    /// Determines whether two markup pointers are equal.
    /// </summary>
    /// <param name="pPointerThat">The IMarkupPointer to test.</param>
    /// <param name="pfAreEqual">A pointer to a Boolean value receives true if the pointers are equal; otherwise, false.</param>
    public void IsEqualTo(IMarkupPointer pPointerThat, out bool pfAreEqual)
    {
      throw new System.NotImplementedException();
    }

    /// <summary>
    /// Moves a markup pointer by the specified move type.
    /// </summary>
    /// <param name="muAction">A MARKUP_MOVE_ACTION value that indicates how to move the pointer. ie MOVEUNIT_PREVCHAR
    /// or MOVEUNIT_NEXTCHAR see<see cref="https://msdev.microsoft.com/library/default.asp?url=/library/en-us/mshtml/htm/enumerationsofconstants_markup_move_action.asp">here</see>
    /// for more possible enumeration values</param>
    /// <returns>A value of S_OK means the operation is successful</returns>
    public int MoveUnit(int muAction)
    {
      throw new System.NotImplementedException();
    }

    /// <summary>
    /// Finds the specified text anywhere in the current markup text scope.
    /// </summary>
    /// <param name="pchFindText">The text to search for.</param>
    /// <param name="dwFlags">One of the FINDTEXT_FLAGS bitflag enumeration values that specify how to search. 
    /// See https://msdev.microsoft.com/library/default.asp?url=/library/en-us/mshtml/htm/65f7d69c-7c1a-4cdc-ba48-0757d63acd50.asp
    ///  </param>
    /// <param name="pIEndMatch">A pointer to a IMarkupPointer interface where to that receives the end location of the matching text.</param>
    /// <param name="pIEndSearch">A pointer to a IMarkupPointer interface where to that receives the end location of the search.</param>
    public int FindText(string pchFindText, uint dwFlags, IMarkupPointer pIEndMatch, IMarkupPointer pIEndSearch)
    {
      throw new System.NotImplementedException();
    }



    #endregion

    #region ICloneable Members

    /// <summary>
    /// Creates a new object that is a copy of the current instance.
    /// </summary>
    public object Clone()
    {
      // The new pointer shares the editor but gets its own copy of the location.
      return new MarkupPointerAdaptor(m_firefoxHtmlEditor) { m_location = (MarkupPointerLocation)m_location.Clone() };
    }

    #endregion

  }
}
