namespace Linguistics
{
	using System;
	using System.Xml;
	using System.Xml.Serialization;

	/// <summary>
	/// Represents a hyphenated sequence of one or more word items.
	/// </summary>
	[XmlRoot("phrase")]
	public class PhraseItem : Item
	{
		#region Member Variables
		/// <summary>The word items</summary>
		[XmlElement("words")]
		public WordItem[] Items;
		#endregion

		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="PhraseItem"/> class.
		/// </summary>
		public PhraseItem()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PhraseItem"/> class.
		/// </summary>
		/// <param name="items">The word items</param>
		public PhraseItem(WordItem[] items)
		{
			Items = items;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PhraseItem"/> class
		/// given a phrase, i.e., a string that contains one or more words
		/// separated by space characters. Each space character is converted into
		/// a hyphen in the internal representation of the PhraseItem for which
		/// the method GetHashCode is defined.
		/// </summary>
		/// <param name="phrase">The phrase.</param>
		public PhraseItem(string phrase)
		{
			// Splits on single spaces only, so two spaces in a row produce an empty word item.
			string[] strs = phrase.Split(' ');
			Items = new WordItem[strs.Length];
			for (int i = 0; i < strs.Length; i++)
				Items[i] = new WordItem(strs[i]);
		}
		#endregion

		/// <summary>
		/// Returns a <see cref="System.String"/> that represents this instance.
		/// </summary>
		/// <returns>A <see cref="System.String"/> that represents this instance.</returns>
		public override string ToString()
		{
			// Assumes at least one item; an empty Items array throws here.
			string ret = Items[0].ToString();
			for (int i = 1; i < Items.Length; i++)
				ret += "-" + Items[i];
			return ret;
		}

		/// <summary>
		/// Returns a simple <see cref="System.String"/> that represents this instance.
		/// </summary>
		/// <returns>A <see cref="System.String"/> that represents this instance.</returns>
		public override string ToSimpleString()
		{
			string ret = Items[0].ToSimpleString();
			for (int i = 1; i < Items.Length; i++)
				ret += " " + Items[i].ToSimpleString();
			return ret;
		}

		/// <summary>
		/// Determines whether this instance and a specified phrase are equivalent.
		/// </summary>
		/// <param name="obj">An object representing a phrase.</param>
		/// <returns>
		/// 	<c>true</c> if the implementation has the same parts as this instance; otherwise, <c>false</c>.
		/// </returns>
		public override bool Equals(object obj)
		{
			PhraseItem other = obj as PhraseItem;
			if (other == null)
				return false;
			// Order matters: the same words in a different order are not equal.
			if (other.Items.Length != Items.Length)
				return false;
			for (int i = 0; i < Items.Length; i++)
			{
				if (!other.Items[i].Equals(Items[i]))
					return false;
			}
			return true;
		}

		/// <summary>
		/// Gets the hash code for the parts of this instance.
		/// </summary>
		/// <returns>
		/// The hash code of the parts of this instance.
		/// </returns>
		public override int GetHashCode()
		{
			// XOR ignores order and cancels repeated words, so "a-b" and "b-a" hash alike; Equals
			// still tells them apart.
			int retVal = 0;
			for (int i = 0; i < Items.Length; i++)
				retVal = retVal ^ Items[i].GetHashCode();
			return retVal;
		}
	}
}
