using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Paratext.Repository
{
	/// <summary>
	/// Contains a struct that DateTimeOffset can be cast to that implements the IXmlSerializable interface for serialization
	/// Struct needs to be cast to/from C# DateTimeOffset (needs to be declared as DateTimeOffset in variables)
	/// </summary>
	public struct SerializableDateTimeOffset : IXmlSerializable, IFormattable
	{
		/// <summary>
		/// Stored as a DateTimeOffset so values convert implicitly in both directions and keep
		/// their offset.
		/// </summary>
		private DateTimeOffset value;

		public SerializableDateTimeOffset(DateTimeOffset value)
		{
			this.value = value;
		}

		//Functions for DateTimeOffset to implicitly cast back and forth
		public static implicit operator SerializableDateTimeOffset(DateTimeOffset value)
		{
			return new SerializableDateTimeOffset(value);
		}

		public static implicit operator DateTimeOffset(SerializableDateTimeOffset instance)
		{
			return instance.value;
		}

		//Functions for our struct to be able to remain equatable with C# DateTimeOffset
		public static bool operator ==(SerializableDateTimeOffset a, SerializableDateTimeOffset b)
		{
			return a.value == b.value;
		}

		public static bool operator !=(SerializableDateTimeOffset a, SerializableDateTimeOffset b)
		{
			return a.value != b.value;
		}

		public static bool operator <(SerializableDateTimeOffset a, SerializableDateTimeOffset b)
		{
			return a.value < b.value;
		}

		public static bool operator >(SerializableDateTimeOffset a, SerializableDateTimeOffset b)
		{
			return a.value > b.value;
		}

		public override bool Equals(object o)
		{
			if (o is SerializableDateTimeOffset)
				return value.Equals(((SerializableDateTimeOffset)o).value);

			if (o is DateTimeOffset)
				return value.Equals((DateTimeOffset)o);

			return false;
		}

		public override int GetHashCode()
		{
			// Hashes the wrapped value, matching Equals, which also accepts a plain
			// DateTimeOffset.
			return value.GetHashCode();
		}

		public string ToString(string format, IFormatProvider formatProvider)
		{
			return value.ToString(format, formatProvider);
		}

		//Overrides for Serialization

		/// <summary>
		/// This method is reserved and should not be used. When implementing the IXmlSerializable interface, 
		/// you should return null (Nothing in Visual Basic) from this method, and instead,
		/// if specifying a custom schema is required, apply the XmlSchemaProviderAttribute to the class.
		/// </summary>
		/// <returns>An XmlSchema that describes the XML representation of the object that is produced by 
		/// the WriteXml method and consumed by the ReadXml method.</returns>
		public XmlSchema GetSchema()
		{
			return null;
		}

		public void ReadXml(XmlReader reader)
		{
			var valString = reader.ReadElementString();
			// Accepts only the round-trip "o" format that WriteXml writes; any other text throws a
			// FormatException.
			value = DateTimeOffset.ParseExact(valString, "o", null);
		}

		public override string ToString()
		{
			return value.ToString("o"); //Round-trippable for serialization
		}

		public void WriteXml(XmlWriter writer)
		{
			// Writes the text only; the serializer supplies the enclosing element that ReadXml
			// consumes.
			writer.WriteString(value.ToString("o"));
		}
	}
}
