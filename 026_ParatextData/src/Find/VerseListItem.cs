using PtxUtils;
using Paratext.Data.Checking;
using SIL.Scripture;

namespace Paratext.Data.Find
{
	/// <summary>
	/// One item of a list of verses (find results, check results, ...): the text selected in a verse and a
	/// message about it, or a message alone (a message shown as a heading starts with '#').
	/// </summary>
	public class VerseListItem : System.IComparable<VerseListItem>
	{
		public VerseListItem()
			: this(null, "", MessageId.None, VerseListItemType.Message)
		{
		}

		/// <summary>A message with no reference</summary>
		public VerseListItem(string message)
			: this(null, message, MessageId.None, VerseListItemType.Message)
		{
		}

		public VerseListItem(ScriptureSelection selection, string message, VerseListItemType type = VerseListItemType.Normal)
			: this(selection, message, MessageId.None, type)
		{
		}

		public VerseListItem(VerseRef verseRef, string message, VerseListItemType type = VerseListItemType.Normal)
			: this(new ScriptureSelection(verseRef), message, MessageId.None, type)
		{
		}

		public VerseListItem(ScriptureSelection selection, IExtendedItemData extendedData)
			: this(selection, "", MessageId.None, VerseListItemType.Normal)
		{
			ExtendedData = extendedData;
		}

		public VerseListItem(ScriptureSelection selection, string message, Enum<MessageId> messageId,
			VerseListItemType type = VerseListItemType.Normal)
		{
			Selection = selection;
			Message = message ?? "";
			MessageID = messageId;
			Type = type;
		}

		/// <summary>Text selected in a verse (null for a message alone)</summary>
		public ScriptureSelection Selection { get; set; }

		public string Message { get; set; }

		/// <summary>Kind of message (denials are kept by it)</summary>
		public Enum<MessageId> MessageID { get; set; }

		public VerseListItemType Type { get; set; }

		/// <summary>True when the user denied the message (it is then hidden or shown as denied)</summary>
		public bool Denied { get; set; }

		public IExtendedItemData ExtendedData { get; set; }

		/// <summary>True when the item has a reference</summary>
		public bool ValidVerseRef => Selection != null && !Selection.VerseRef.IsDefault;

		/// <summary>Reference of the item, null when it has none</summary>
		public VerseRef? VerseReference => ValidVerseRef ? Selection.VerseRef : (VerseRef?)null;

		/// <summary>Reference of the item as book, chapter and verse number (bbbcccvvv), 0 when it has none</summary>
		public int BBBCCCVVV()
		{
			return ValidVerseRef ? Selection.VerseRef.BBBCCCVVV : 0;
		}

		/// <summary>Items in the order of their references (items without one first), then of where they start in the verse</summary>
		public int CompareTo(VerseListItem other)
		{
			int result = BBBCCCVVV().CompareTo(other.BBBCCCVVV());
			if (result == 0 && ValidVerseRef && other.ValidVerseRef)
				result = Selection.StartPosition.CompareTo(other.Selection.StartPosition);
			return result;
		}

		public override string ToString()
		{
			return ValidVerseRef ? Selection.VerseRef + " " + Message : Message;
		}
	}
}
