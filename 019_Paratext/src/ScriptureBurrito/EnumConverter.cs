using System;
using PtxUtils;
using Paratext.ScriptureBurrito.Metadata;
using Newtonsoft.Json;

namespace Paratext.ScriptureBurrito
{
    /// <summary>
    /// Handles JSON serialization/deserialization of EnumWrappers, converting it
    /// to and from a simple string.
    /// </summary>
    public sealed class EnumConverter<T> : JsonConverter<EnumWrapper<T>> where T : class, EnumType
    {
        /// <summary>
        /// Writes an EnumWrapper into JSON
        /// </summary>
        public override void WriteJson(JsonWriter writer, EnumWrapper<T> value, JsonSerializer serializer)
        {
            // The wrapper is written as a bare JSON string with no object wrapper, so ReadJson
            // below only has to accept a string token.
            writer.WriteValue(value.ToString());
        }

        /// <summary>
        /// Reads an EnumWrapper from JSON
        /// </summary>
        public override EnumWrapper<T> ReadJson(JsonReader reader, Type objectType, EnumWrapper<T> existingValue,
                                                bool hasExistingValue, JsonSerializer serializer)
        {
            // Only string tokens are accepted. A JSON null, number or object throws, so an absent
            // value has to be left out of the JSON rather than written as null.
            if (reader.TokenType != JsonToken.String)
                throw new JsonSerializationException(string.Format("Unexpected token or value when parsing Paratext Enum. Token: {0}, Value: {1}",
                        reader.TokenType, reader.Value));
            
            // The wrapper is built from the raw text as read.
            return new EnumWrapper<T>((string)reader.Value);
        }
    }
}
