using System;
using SIL.Scripture;

namespace Paratext
{
	/// <summary>Sort key of a verse list item by its reference (VerseListControl.LoadVerseList)</summary>
	internal sealed class ReferenceComparable : IComparable<ReferenceComparable>
	{
		private readonly VerseRef verseRef;

		public ReferenceComparable(VerseRef verseRef)
		{
			this.verseRef = verseRef;
		}

		public int CompareTo(ReferenceComparable other)
		{
			return verseRef.CompareTo(other.verseRef);
		}
	}

	/// <summary>Sort key of a verse list item by its message, in the user's culture (VerseListControl.LoadVerseList)</summary>
	internal sealed class MessageComparable : IComparable<MessageComparable>
	{
		private readonly string message;

		public MessageComparable(string message)
		{
			this.message = message ?? "";
		}

		public int CompareTo(MessageComparable other)
		{
			return string.Compare(message, other.message, StringComparison.CurrentCulture);
		}
	}
}
