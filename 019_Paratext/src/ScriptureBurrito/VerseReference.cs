/*
 * Wraps SIL.Scripture's VerseRef as VerseReference and lets it round-trip through its string form.
 * VerseReferenceConverter does this for Json.NET, and VerseReferenceTypeConverter, attached by the
 * class attribute, does it for component-model conversion. Text, hashing, equality and ordering
 * all delegate to the wrapped VerseRef.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Globalization;
using Newtonsoft.Json;
using Paratext.Data.Checking;
using SIL.Scripture;

namespace Paratext.ScriptureBurrito
{
	public sealed class VerseReferenceConverter : JsonConverter<VerseReference>
	{
		public override void WriteJson(JsonWriter writer, VerseReference value, JsonSerializer serializer)
		{
			if (value == null)
				writer.WriteNull();
			else
				writer.WriteValue(value.ToString());
		}

		public override VerseReference ReadJson(JsonReader reader, Type objectType, VerseReference existingValue,
			bool hasExistingValue, JsonSerializer serializer)
		{
			if (reader.TokenType == JsonToken.Null)
				return null;

			// Only JSON strings or null are accepted; numbers and objects fail instead of being
			// converted.
			if (reader.TokenType != JsonToken.String)
				throw new JsonSerializationException(
					$"Unexpected token or value when parsing VerseReference. Token: {reader.TokenType}, Value: {reader.Value}");

			// Parse errors from VerseRef are wrapped so Json.NET reports them as serialization
			// failures that include the offending text.
			try
			{
				return new VerseReference((string)reader.Value);
			}
			catch (Exception ex)
			{
				throw new JsonSerializationException($"Error parsing VerseReference string: {reader.Value}", ex);
			}
		}
	}

	public class VerseReferenceTypeConverter : TypeConverter
	{
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
			=> destinationType == typeof(string);

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value,
			Type destinationType)
		{
			if (destinationType != typeof(string))
				return base.ConvertTo(context, culture, value, destinationType);
			return ((VerseReference)value).ToString();
		}

		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
			=> sourceType == typeof(string);

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			// Null passes through as null, and non-string values go to the base converter, which
			// rejects them.
			if (value == null)
				return null;

			if (value.GetType() != typeof(string))
				return base.ConvertFrom(context, culture, value);
			return new VerseReference((string)value);
		}
	}

	[TypeConverter(typeof(VerseReferenceTypeConverter))]
	public class VerseReference : IComparable<VerseReference>
	{
		private readonly VerseRef verseRef;

		public VerseReference(VerseRef verseRef)
		{
			this.verseRef = verseRef;
		}

		public VerseReference(string verseRefStr)
		{
			verseRef = new VerseRef(verseRefStr);
		}

		public VerseReference(int bbbcccvvv)
		{
			verseRef = new VerseRef(bbbcccvvv);
		}

		public override string ToString() => verseRef.ToString();

		public override int GetHashCode() => verseRef.GetHashCode();

		/// <summary>
		/// Two VerseReference objects compare by their wrapped VerseRef; any other object is passed
		/// to VerseRef.Equals as is.
		/// </summary>
		public override bool Equals(object obj) =>
			obj is VerseReference other ? verseRef.Equals(other.verseRef) : verseRef.Equals(obj);

		public int CompareTo(VerseReference other)
		{
			return verseRef.CompareTo(other.verseRef);
		}
	}
}
