using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Paratext.Data.Archiving
{
	/// <summary>Helpers for building and reading the JSON of archive (DBL) metadata.</summary>
	public static class JsonServices
	{
		/// <summary>An object that gives the text of a template field (for the metadata templates).</summary>
		public interface IGetString
		{
			string GetString(string key);
		}

		/// <summary>An object holding the one key and value (an empty object for a null value unless includeNull).</summary>
		public static JObject CreateKeyValue(string key, object value, bool includeNull = true)
		{
			if (value == null && !includeNull)
				return new JObject();
			return new JObject { [key] = value == null ? JValue.CreateNull() : JToken.FromObject(value) };
		}

		/// <summary>Merges the source into the target; the source's values (arrays too) replace the target's.</summary>
		public static void MergeReplace(JObject target, JObject source)
		{
			if (source != null)
				target.Merge(source, new JsonMergeSettings { MergeArrayHandling = MergeArrayHandling.Replace });
		}

		/// <summary>A new object made by merging the objects in order (later ones replace values of earlier ones).</summary>
		public static JObject CreateWithMergeReplacements(params JObject[] objects)
		{
			var result = new JObject();
			foreach (JObject obj in objects)
				MergeReplace(result, obj);
			return result;
		}

		public static void AddIfNonEmptyValue(JObject obj, string key, string value)
		{
			if (!string.IsNullOrEmpty(value))
				obj[key] = value;
		}

		public static void AddValueIfTrue(JObject obj, string key, object value, bool condition)
		{
			if (condition)
				obj[key] = value == null ? JValue.CreateNull() : JToken.FromObject(value);
		}

		/// <summary>The text of the key (defaultValue when it is missing or null).</summary>
		public static string GetString(this JToken obj, string key, string defaultValue)
		{
			JToken value = obj?[key];
			return value == null || value.Type == JTokenType.Null ? defaultValue : (string)value;
		}

		public static bool GetBool(this JToken obj, string key, bool defaultValue = false)
		{
			JToken value = obj?[key];
			return value == null || value.Type == JTokenType.Null ? defaultValue : (bool)value;
		}

		/// <summary>The array of the key (null when it is missing or not an array).</summary>
		public static JArray GetArray(this JToken obj, string key)
		{
			return obj?[key] as JArray;
		}

		public static JObject GetObject(this JToken obj, string key)
		{
			return obj?[key] as JObject;
		}

		/// <summary>JSON text read as JSON objects (for the metadata templates).</summary>
		public static object DeserializeData(string json)
		{
			return JsonConvert.DeserializeObject(json);
		}

		/// <summary>JSON text read as the kind of token asked for.</summary>
		public static T RawParse<T>(string json) where T : JToken
		{
			return (T)JToken.Parse(json);
		}
	}
}
