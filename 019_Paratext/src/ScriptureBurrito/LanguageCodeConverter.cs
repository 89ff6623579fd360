namespace Paratext.ScriptureBurrito
{
    /// <summary>
    /// Json converter from a string to a LanguageCode
    /// Also will handle WritingSystemRepository.IetfLanguageTag,
    /// which converts the string into a deprecated LCID number when converting to
    /// the string. Everywhere in this code that uses this converter, we want the
    /// BCP-47 language tags.
    /// </summary>
    public sealed class LanguageCodeConverter : Newtonsoft.Json.JsonConverter<Metadata.LanguageCode>
    {
        /// <summary>
        /// Writes the tag form from BCP47Format rather than any numeric identifier, so every
        /// language field serializes as a BCP-47 string.
        /// </summary>
        public override void WriteJson(Newtonsoft.Json.JsonWriter writer, Metadata.LanguageCode value, Newtonsoft.Json.JsonSerializer serializer)
        {
            if (value is null)
            {
                writer.WriteNull();
                return;
            }
            writer.WriteValue(value.BCP47Format);
        }

        public override Metadata.LanguageCode ReadJson(Newtonsoft.Json.JsonReader reader, System.Type objectType,
                                                   Metadata.LanguageCode existingValue, bool hasExistingValue, Newtonsoft.Json.JsonSerializer serializer)
        {
            // A JSON null becomes a null LanguageCode instead of an error, matching how WriteJson
            // emits null.
            if (reader.TokenType == Newtonsoft.Json.JsonToken.Null)
                return null;

            // Numbers, objects and arrays are rejected here so the cast to string below cannot
            // fail on a non-string token.
            if (reader.TokenType != Newtonsoft.Json.JsonToken.String)
            {
                throw new Newtonsoft.Json.JsonSerializationException(
                    $"Unexpected token or value when parsing language ID. Token: {reader.TokenType}, Value: {reader.Value}");
            }

            // Any failure from the LanguageCode constructor is rewrapped so callers see one
            // serialization exception type, with the original kept as the inner exception.
            try
            {
                return new Metadata.LanguageCode((string)reader.Value);
            }
            catch (System.Exception e)
            {
                throw new Newtonsoft.Json.JsonSerializationException($"Error parsing language ID string: {reader.Value}", e);
            }
        }
    }
}
