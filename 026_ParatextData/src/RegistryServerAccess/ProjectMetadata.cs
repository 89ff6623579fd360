using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Paratext.Data.Languages;

namespace Paratext.Data.RegistryServerAccess
{
	/// <summary>
	/// Kinds of system a project is identified in (the "type" of an entry of identification_systemId).
	/// </summary>
	public static class SystemTypeOptions
	{
		public const string DBL = "dbl";
		public const string Paratext = "paratext";
		public const string TMS = "tms";
	}

	/// <summary>
	/// A project's record on the registry server (or a catalogue like it): its JSON fields.
	/// </summary>
	public class ProjectMetadata
	{
		protected JObject data;

		public ProjectMetadata(JObject data)
		{
			this.data = data ?? new JObject();
		}

		public JObject Data => data;

		public string Copyright => GetString("copyright");

		/// <summary>The project's full name as registered</summary>
		public string FullName => GetString("identification_name");

		/// <summary>True when the registration holds a licence that is in force</summary>
		public bool ValidLicense => GetBool("license_valid");

		/// <summary>Language of the project (null if the record names none)</summary>
		public LanguageId LanguageId
		{
			get
			{
				string code = GetString("language_ldml");
				return code.Length == 0 ? null : LanguageId.FromEthnologueCode(code);
			}
		}

		/// <summary>The record as JSON text</summary>
		public string GetSerialized()
		{
			return data.ToString(Formatting.None);
		}

		/// <summary>The field as text ("" if it is missing)</summary>
		public string GetString(string field)
		{
			return (string)data[field] ?? "";
		}

		public bool GetBool(string field)
		{
			JToken value = data[field];
			return value != null && value.Type == JTokenType.Boolean && (bool)value;
		}

		/// <summary>A field ("text", "name") of the project's identification in the given system ("" if none)</summary>
		public string GetIdentification(string systemType, string field)
		{
			var ids = data["identification_systemId"] as JArray;
			JToken id = ids?.FirstOrDefault(i => (string)i["type"] == systemType);
			return (string)id?[field] ?? "";
		}
	}

	/// <summary>
	/// A project's progress as the registry server keeps it.
	/// </summary>
	public class ProgressMetadata : ProjectMetadata
	{
		public ProgressMetadata(JObject data) : base(data)
		{
		}

		/// <summary>When the project is expected to be completed (null if not known)</summary>
		public System.DateTime? DateExpectedCompletion => (System.DateTime?)data["dateExpectedCompletion"];
	}
}
