using System.Xml.Serialization;

namespace Linguistics
{
	/// <summary>
	/// A lemma item.
	/// </summary>
	[XmlRoot("lemma")]
	public class LemmaItem : StringItem
	{
		/// <summary>
		/// Construct an uninitialized object (required for serialization).
		/// </summary>
		public LemmaItem()
		{
		}

		/// <summary>
		/// Construct an object with the specified lemma.
		/// </summary>
		public LemmaItem(string word) : base(word)
		{
		}

		/// <summary>
		/// A human-readable displayable form for the object.
		/// </summary>
		public override string ToString()
		{
			// Brackets separate lemmas from plain words in display, while ToSimpleString gives the
			// bare text.
			return "[" + Str + "]";
		}

		/// <summary>
		/// A simpler human-readable form for the object, in this case the lemma itself.
		/// </summary>
		public override string ToSimpleString()
		{
			return Str;
		}
	}
}
