namespace ExternalControlAdaptor
{
	/// <summary>
	/// Where IMarkupPointer.MoveAdjacentToElement places a pointer: before the start tag, just inside it, just
	/// inside the end tag, or after the end tag.
	/// </summary>
	public static class _ELEMENT_ADJACENCY
	{
		public const int ELEM_ADJ_BeforeBegin = 0;
		public const int ELEM_ADJ_AfterBegin = 1;
		public const int ELEM_ADJ_AfterEnd = 3;
	}

	/// <summary>The values of IHTMLDOMNode.nodeType the editor tells apart.</summary>
	public enum NODE_TYPE
	{
		NODE_TYPE_ELEMENT = 1,
		NODE_TYPE_TEXT = 3,
		NODE_TYPE_COMMENT = 8
	}
}
