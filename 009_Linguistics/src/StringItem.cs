/*
 * Equal only when the runtime types match and the Str values are equal, so different subclasses
 * with the same text differ though their hash codes match.
 */
using System;
using System.Xml.Serialization;

namespace Linguistics
{
	public class StringItem : Item, IComparable
	{
		[XmlAttribute("str")]
		public string Str;

		public StringItem()
		{
		}

		protected StringItem(string str)
		{
			Str = str;
		}

		public override int GetHashCode()
		{
			return Str.GetHashCode();
		}

		public override bool Equals(object obj)
		{
			return obj is StringItem item && item.GetType() == GetType() && item.Str.Equals(Str);
		}

		public override string ToString()
		{
			return Str;
		}

		/// <summary>
		/// Orders by Str regardless of subclass; any non-StringItem throws ArgumentException.
		/// </summary>
		public int CompareTo(object obj)
		{
			if (obj is StringItem item)
			{
				return Str.CompareTo(item.Str);
			}
			throw new ArgumentException("Object is not a StringItem");
		}
	}
}
